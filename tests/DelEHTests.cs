/*
 * Tests DelEH.aspx by following the Remove links of the listing, checking the confirmation details
 * and that Delete removes only the chosen receiver. The two receivers removed here are read by no
 * other test class in the shared "site" collection.
 */
using System;
using Xunit;

namespace MOSS.CustomAdminPages.EventHandlers.Tests
{
    [Collection("site")]
    public class DelEHTests
    {
        private readonly Site site;

        public DelEHTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void RemovesASiteAndAListReceiver()
        {
            string url = Site.Link(site.Get("ViewEHList.aspx"), "Contoso.Receivers.WebMoveLog", "Remove");
            string html = site.Get(url);
            Assert.Contains("<td>Contoso.Receivers.WebMoveLog</td>", html);
            // The confirmation page shows the receiver's stored sequence number.
            Assert.Contains("<td>10001</td>", html);
            Assert.Contains("acting for the WebMoved event for the Site: Team Site.", html);
            // Delete answers with the listing, so the next link is looked up in this reply.
            string view = site.Post(url, html, "BtnDelete", "Delete");
            Assert.DoesNotContain("Contoso.Receivers.WebMoveLog", view);
            // Another receiver of the same site must remain.
            Assert.Contains(">Contoso.Receivers.WebGuard<", view);

            url = Site.Link(view, "Contoso.Receivers.AnnouncementKeeper", "Remove");
            html = site.Get(url);
            Assert.Contains("acting for the ItemDeleting event for the List : Announcements.", html);
            view = site.Post(url, html, "BtnDelete", "Delete");
            Assert.DoesNotContain("Contoso.Receivers.AnnouncementKeeper", view);
            Assert.Contains(">Contoso.Receivers.AnnouncementMailer<", view);
            // Removing one list receiver leaves the others, including a Microsoft one.
            Assert.Contains(">Microsoft.Office.Policy.AuditReceiver<", view);
        }
    }
}
