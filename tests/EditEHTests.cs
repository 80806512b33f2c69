/*
 * Tests EditEH.aspx: changing a receiver's sequence number through its Edit link, and refusing bad
 * numbers without changing the stored one. The numbers are checked in the listing that the page
 * answers with or that is fetched afterwards.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace MOSS.CustomAdminPages.EventHandlers.Tests
{
    [Collection("site")]
    public class EditEHTests
    {
        private readonly Site site;

        public EditEHTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void ChangesTheSequenceNumberOfASiteAndAListReceiver()
        {
            string url = Site.Link(site.Get("ViewEHList.aspx"), "Contoso.Receivers.WebGuard", "Edit");
            string html = site.Get(url);
            Assert.Contains("<td>Contoso.Receivers.WebGuard</td>", html);
            // The level cell reads "Site : title" or "List : title", depending on where the
            // receiver is registered.
            Assert.Contains("<td>Site : Team Site</td>", html);
            Assert.Contains("<td>WebDeleting</td>", html);
            // A valid number is saved and the page replies with the listing, where the row must
            // show 10050.
            string view = site.Post(url, html, "TxtSequence", "10050", "BtnSave", "Save");
            Assert.Contains(Site.Row("Team Site", "Contoso.Receivers.WebGuard", "WebDeleting", "10050"), view);

            url = Site.Link(view, "Contoso.Receivers.AnnouncementMailer", "Edit");
            html = site.Get(url);
            Assert.Contains("<td>List : Announcements</td>", html);
            Assert.Contains("<td>ItemAdded</td>", html);
            view = site.Post(url, html, "TxtSequence", "10050", "BtnSave", "Save");
            Assert.Contains(Site.Row("Announcements", "Contoso.Receivers.AnnouncementMailer", "ItemAdded", "10050"), view);

            // Cancel after a fresh fetch leads back to the listing without saving.
            Assert.Contains(">Lists</h3>", site.Post(url, site.Get(url), "BtnCancel", "Cancel"));
        }

        [Fact]
        public void RefusesAMissingOrInvalidNumberOrOneBelow10000()
        {
            string url = Site.Link(site.Get("ViewEHList.aspx"), "Contoso.Receivers.AnnouncementMailer", "Edit");
            string html = site.Get(url);
            // Reads the number the form shows now; the attribute order value then name matches how
            // the page renders TxtSequence. It can already be 10050 if the other test ran first,
            // since xUnit does not fix the order of tests in a class.
            string before = Regex.Match(html, "value=\"(\\d+)\" name=\"TxtSequence\"").Groups[1].Value;

            // An empty field gets its own message, distinct from the one for an invalid number.
            Assert.Contains("Sequence Number is missing.", site.Post(url, html, "TxtSequence", "", "BtnSave", "Save"));
            Assert.Equal(HttpStatusCode.InternalServerError, site.Status);
            // 9999 is below the lowest accepted number and "ten thousand" is not a number; both
            // give the same message.
            foreach (string number in new[] { "9999", "ten thousand" })
            {
                Assert.Contains("Sequence Number invalid.", site.Post(url, html, "TxtSequence", number, "BtnSave", "Save"));
                Assert.Equal(HttpStatusCode.InternalServerError, site.Status);
            }

            // After the three refused posts, the row must still show the number read before them.
            Assert.Contains(Site.Row("Announcements", "Contoso.Receivers.AnnouncementMailer", "ItemAdded", before), site.Get("ViewEHList.aspx"));
        }
    }
}
