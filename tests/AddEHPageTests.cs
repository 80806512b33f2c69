/*
 * Tests AddEHPage.aspx through the shared Site fixture: each test fetches the page, posts its form
 * back with chosen fields and checks the reply. After OK the reply is the receiver listing, and
 * the tests look for the new receivers' rows there with sequence number 10000. Receivers added
 * here stay in the site that the other test classes of the "site" collection read.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace MOSS.CustomAdminPages.EventHandlers.Tests
{
    [Collection("site")]
    public class AddEHPageTests
    {
        /// <summary>
        /// Posted as TxtAsmDescription; the class names posted with it differ per test, so each row
        /// can be told apart.
        /// </summary>
        private const string Assembly = "Fabrikam.Receivers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=null";

        private readonly Site site;

        public AddEHPageTests(Site site)
        {
            this.site = site;
        }

        // The name under which the page's check box list posts the given event.
        private static string Tick(string html, string eventType)
        {
            // Finds the check box whose value is the event type and returns its posted name. For
            // markup such as name="Chkboxlist$3" value="WebDeleted" it gives "Chkboxlist$3". If
            // the event is not offered, the failed match gives an empty string.
            return Regex.Match(html, "name=\"(Chkboxlist\\$\\d+)\" value=\"" + eventType + "\"").Groups[1].Value;
        }

        [Fact]
        public void AddsReceiversToTheSiteAListAndAContentType()
        {
            string html = site.Get("AddEHPage.aspx");
            // Fields are name and value pairs; ticking a box means posting its Chkboxlist name
            // with the event as value.
            string view = site.Post("AddEHPage.aspx", html, "Level", "RadSite", Tick(html, "WebDeleted"), "WebDeleted", Tick(html, "WebMoving"), "WebMoving",
                "TxtAsmDescription", Assembly, "TxtClassName", "Fabrikam.Receivers.SiteWatch", "BtnOK", "OK");
            Assert.Contains(Site.Row("Team Site", "Fabrikam.Receivers.SiteWatch", "WebDeleted", "10000"), view);
            Assert.Contains(Site.Row("Team Site", "Fabrikam.Receivers.SiteWatch", "WebMoving", "10000"), view);
            // Only the ticked events become receivers, so an event left unticked must have no row.
            Assert.DoesNotContain(Site.Row("Team Site", "Fabrikam.Receivers.SiteWatch", "SiteDeleted", "10000"), view);

            html = site.Get("AddEHPage.aspx");
            // Setting __EVENTTARGET to RadList makes this a postback that switches the form to
            // list level. The re-rendered html must be used for the next post: it holds the
            // list-level hidden fields and check box names that Tick reads.
            html = site.Post("AddEHPage.aspx", html, "__EVENTTARGET", "RadList", "Level", "RadList");
            // After the switch the form offers list events only, so site events such as WebDeleted
            // are gone.
            Assert.DoesNotContain("value=\"WebDeleted\"", html);
            view = site.Post("AddEHPage.aspx", html, "Level", "RadList", "SelLists", "Announcements", Tick(html, "ItemAdded"), "ItemAdded",
                "TxtAsmDescription", Assembly, "TxtClassName", "Fabrikam.Receivers.ListWatch", "BtnOK", "OK");
            Assert.Contains(Site.Row("Announcements", "Fabrikam.Receivers.ListWatch", "ItemAdded", "10000"), view);

            html = site.Get("AddEHPage.aspx");
            html = site.Post("AddEHPage.aspx", html, "__EVENTTARGET", "RadContentType", "Level", "RadContentType");
            view = site.Post("AddEHPage.aspx", html, "Level", "RadContentType", "SelCT", "Item", Tick(html, "ItemUpdating"), "ItemUpdating",
                "TxtAsmDescription", Assembly, "TxtClassName", "Fabrikam.Receivers.TypeWatch", "BtnOK", "OK");
            Assert.Contains(Site.Row("Item", "Fabrikam.Receivers.TypeWatch", "ItemUpdating", "10000"), view);

            // Cancel adds nothing and leads to the listing, which is recognised by its Lists
            // heading.
            Assert.Contains(">Lists</h3>", site.Post("AddEHPage.aspx", site.Get("AddEHPage.aspx"), "Level", "RadSite", "BtnCancel", "Cancel"));
        }

        [Fact]
        public void RefusesAMissingAssemblyOrClassName()
        {
            string html = site.Get("AddEHPage.aspx");

            // Both refused posts reuse one fetched form, since a refusal changes nothing that a
            // later post relies on.
            string error = site.Post("AddEHPage.aspx", html, "Level", "RadSite", Tick(html, "WebMoved"), "WebMoved", "TxtAsmDescription", Assembly, "TxtClassName", "", "BtnOK", "OK");
            // A refusal comes back as a server error page with the message in its text, not as the
            // form again.
            Assert.Equal(HttpStatusCode.InternalServerError, site.Status);
            Assert.Contains("Class name is missing.", error);

            error = site.Post("AddEHPage.aspx", html, "Level", "RadSite", Tick(html, "WebMoved"), "WebMoved", "TxtAsmDescription", "", "TxtClassName", "Fabrikam.Receivers.Nameless", "BtnOK", "OK");
            Assert.Equal(HttpStatusCode.InternalServerError, site.Status);
            Assert.Contains("Assembly information is missing.", error);

            // Neither refused post may have added a receiver, so its class name must be absent
            // from the listing.
            Assert.DoesNotContain("Fabrikam.Receivers.Nameless", site.Get("ViewEHList.aspx"));
        }
    }
}
