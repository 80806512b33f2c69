/*
 * Tests ViewEHList.aspx: grouping receivers under Lists, Site and Content Type headings, the rows,
 * links and cells each receiver gets, and the filters by level and by maker. It reads receivers
 * that the other test classes in the shared site neither remove nor look up by sequence number.
 */
using System;
using Xunit;

namespace MOSS.CustomAdminPages.EventHandlers.Tests
{
    [Collection("site")]
    public class ViewEHListTests
    {
        private readonly Site site;

        public ViewEHListTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void ListsTheReceiversOfListsSiteAndContentTypes()
        {
            string html = site.Get("ViewEHList.aspx");

            // The three heading positions bound each section; InRange proves a receiver sits under
            // the right heading. A missing heading gives -1 and breaks the ranges.
            int lists = html.IndexOf(">Lists</h3>");
            int siteTitle = html.IndexOf(">Site</h3>");
            int contentTypes = html.IndexOf(">Content Type</h3>");
            Assert.InRange(html.IndexOf(">Contoso.Receivers.AnnouncementMailer<"), lists, siteTitle);
            // A Microsoft receiver is listed with its own sequence number, 1000.
            Assert.InRange(html.IndexOf(Site.Row("Shared Documents", "Microsoft.Office.Policy.AuditReceiver", "ItemUpdated", "1000")), lists, siteTitle);
            Assert.InRange(html.IndexOf(">Contoso.Receivers.WebGuard<"), siteTitle, contentTypes);
            Assert.True(html.IndexOf(Site.Row("Document", "Contoso.Receivers.DocumentStamp", "ItemCheckedIn", "10000")) > contentTypes);

            // Edit and Remove links carry the level, the receiver id and the list title; for a
            // site receiver the list part is empty.
            Assert.StartsWith("EditEH.aspx?level=list&erid=5e0c2a41-7f3b-4b8e-9d61-0a1f3c6b2e03&list=Announcements", Site.Link(html, "Contoso.Receivers.AnnouncementMailer", "Edit"));
            Assert.StartsWith("DelEH.aspx?level=site&erid=5e0c2a41-7f3b-4b8e-9d61-0a1f3c6b2e01&list=", Site.Link(html, "Contoso.Receivers.WebGuard", "Remove"));
            // After the four Row cells come the assembly cell and the actions cell.
            Assert.Contains(Site.Row("Shared Documents", "Microsoft.Office.Policy.AuditReceiver", "ItemUpdated", "1000") + "<TD class='ms-vb2'>Microsoft.Office.Policy, Version=12.0.0.0, Culture=neutral, PublicKeyToken=null</TD><TD class='ms-vb2'>Edit | Remove</TD>", html);
            Assert.Contains(Site.Row("Document", "Contoso.Receivers.DocumentStamp", "ItemCheckedIn", "10000") + "<TD class='ms-vb2'>Contoso.Receivers, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null</TD><TD class='ms-vb2'>Edit | Remove</TD>", html);
            // Neither this list nor this receiver may appear anywhere in the listing.
            Assert.DoesNotContain("Workflow History", html);
            Assert.DoesNotContain("HistoryTrimmer", html);
        }

        [Fact]
        public void FiltersByLevelAndByMaker()
        {
            string html = site.Get("ViewEHList.aspx");

            // Every filter post reuses the first fetched form, so each one starts from the
            // unfiltered state. __EVENTTARGET names the drop-down that causes the postback.
            string siteOnly = site.Post("ViewEHList.aspx", html, "__EVENTTARGET", "FilterByType", "FilterByType", "SIT", "FilterByCo", "ALL");
            Assert.Contains(">Contoso.Receivers.WebGuard<", siteOnly);
            Assert.DoesNotContain(">Lists</h3>", siteOnly);
            Assert.DoesNotContain("Announcements", siteOnly);
            Assert.DoesNotContain(">Content Type</h3>", siteOnly);

            // CON keeps content types only, so the list and site sections go.
            string contentTypes = site.Post("ViewEHList.aspx", html, "__EVENTTARGET", "FilterByType", "FilterByType", "CON", "FilterByCo", "ALL");
            Assert.Contains(">Contoso.Receivers.DocumentStamp<", contentTypes);
            Assert.DoesNotContain(">Site</h3>", contentTypes);
            Assert.DoesNotContain("Announcements", contentTypes);

            // MIC keeps Microsoft receivers at every level, so no Contoso class may show.
            string microsoft = site.Post("ViewEHList.aspx", html, "__EVENTTARGET", "FilterByCo", "FilterByType", "ALL", "FilterByCo", "MIC");
            Assert.Contains(">Microsoft.Office.Policy.AuditReceiver<", microsoft);
            Assert.DoesNotContain(">Contoso.", microsoft);

            // The two filters combine: LIS with CUS leaves only the non-Microsoft receivers of
            // lists.
            string custom = site.Post("ViewEHList.aspx", html, "__EVENTTARGET", "FilterByCo", "FilterByType", "LIS", "FilterByCo", "CUS");
            Assert.Contains(">Contoso.Receivers.AnnouncementMailer<", custom);
            Assert.DoesNotContain(">Microsoft.", custom);
            Assert.DoesNotContain(">Site</h3>", custom);
        }
    }
}
