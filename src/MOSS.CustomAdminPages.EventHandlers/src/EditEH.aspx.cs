/*
 * Lets a site administrator change the sequence number of one event receiver on the current site
 * or on one of its lists. On the first request OnLoad reads level, erid and list from the query
 * string and fills the read-only literals and the sequence text box. On Save, the handler
 * validates the number, finds the receiver again from litLevel and litEventID, stores the new
 * sequence and redirects to the listing page. Cancel redirects without changes.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

namespace MOSS.CustomAdminPages.EventHandlers
{
    public class EditEHPage : WebAdminPageBase
    {
        private const string LISTVIEWPAGE = "ViewEHList.aspx";

        protected Literal litAsm;
        protected Literal litEventID;
        protected Literal litClass;
        protected Literal litEventType;
        protected Literal litLevel;
        protected TextBox TxtSequence;

        protected override bool RequireSiteAdministrator
        {
            get
            {
                return true;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The controls are filled only once. On postback the literals keep their text through
            // view state, and TxtSequence carries the user's edit.
            if (!Page.IsPostBack)
            {
                string level = Request.QueryString["level"].ToString();
                string EventReceiverId = Request.QueryString["erid"].ToString();
                // The listing page appends an empty "list=" to site-level links, so this read
                // finds the key at site level too.
                string listname = Request.QueryString["list"].ToString();

                if (level == "site")
                {
                    PopSite(EventReceiverId);
                }
                if (level == "list")
                {
                    PopList(EventReceiverId, listname);
                }

            }
        }

        private void PopSite(string erid)
        {
            SPWeb web = SPContext.GetContext(this.Context).Web;
            {
                Guid eWebHandlerId = new Guid(erid);
                SPEventReceiverDefinition d = web.EventReceivers[eWebHandlerId];

                // populate Event Receiver tab
                litAsm.Text = HttpUtility.HtmlEncode(d.Assembly);
                litClass.Text = HttpUtility.HtmlEncode(d.Class);
                // Here the prefix is "Site : " with a space, and the save handler tests only
                // StartsWith("Site").
                litLevel.Text = "Site : " + HttpUtility.HtmlEncode(web.Title);
                litEventID.Text = d.Id.ToString();
                litEventType.Text = d.Type.ToString();
                TxtSequence.Text = d.SequenceNumber.ToString();
            }
        }

        private void PopList(string erid, string listname)
        {
            SPWeb web = SPContext.GetContext(this.Context).Web;
            {
                Guid eListHandlerId = new Guid(erid);

                // populate Web Event Receiver tab
                SPList list = web.Lists[listname];
                SPEventReceiverDefinition d = list.EventReceivers[eListHandlerId];
                litAsm.Text = HttpUtility.HtmlEncode(d.Assembly);
                litClass.Text = HttpUtility.HtmlEncode(d.Class);
                // HandleSaveButtonClick strips exactly "List : " and HTML-decodes the rest to find
                // this list by title again.
                litLevel.Text = "List : " + HttpUtility.HtmlEncode(list.Title);
                litEventID.Text = d.Id.ToString();
                litEventType.Text = d.Type.ToString();
                TxtSequence.Text = d.SequenceNumber.ToString();
            }
        }

        protected void HandleSaveButtonClick(Object sender, EventArgs e)
        {
            // An empty box is rejected before parsing, with its own message.
            if (TxtSequence.Text == null || TxtSequence.Text.Length == 0)
            {
                throw new SPException("Sequence Number is missing.");
            }
            // Every failure inside this try ends in the catch. A non-number such as "abc"
            // (FormatException), a value too large for an int (OverflowException) and "500" (the
            // SPException for being below 10000) all reach the user as the single "greater than
            // 9999" message. "10000" passes.
            try
            {
                if (Int32.Parse(TxtSequence.Text) < 10000)
                {
                    throw new SPException("Sequence numbers below 10000 are reserved for Microsoft.Please specify a value higher than 9999.");
                }
            }
            catch
            {
                throw new SPException("Sequence Number invalid. Please specify a value greater than 9999.");
            }

            if (litLevel.Text.StartsWith("Site"))
            {
                SPWeb web = SPContext.GetContext(this.Context).Web;
                {
                    Guid erid = new Guid(litEventID.Text);

                    SPEventReceiverDefinition d = web.EventReceivers[erid];
                    // The number is parsed again; validation above guarantees an int of at least
                    // 10000.
                    d.SequenceNumber = Int32.Parse(TxtSequence.Text);
                    d.Update();
                    // d.Update saves the new sequence on the definition, then the owning web is
                    // updated.
                    web.Update();
                }
            }
            if (litLevel.Text.StartsWith("List"))
            {
                SPWeb web = SPContext.GetContext(this.Context).Web;
                {
                    string listname = HttpUtility.HtmlDecode(litLevel.Text.Replace("List : ",""));
                    Guid erid = new Guid(litEventID.Text);
                    SPList list = web.Lists[listname];

                    // The list title is recovered from litLevel as described for PopList, then the
                    // receiver is found by its Guid in that list.
                    SPEventReceiverDefinition d = list.EventReceivers[erid];
                    d.SequenceNumber = Int32.Parse(TxtSequence.Text);
                    d.Update();
                    list.Update();
                }
            }

            // send them back to the admin page.
            SPUtility.Redirect(EditEHPage.LISTVIEWPAGE, SPRedirectFlags.CheckUrl | SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
        }

        /// <summary>
        /// Leaves without touching the receiver; nothing from the form is read.
        /// </summary>
        protected void HandleCancelButtonClick(Object sender, EventArgs e)
        {
            // send them back to the admin page.
            SPUtility.Redirect(EditEHPage.LISTVIEWPAGE, SPRedirectFlags.CheckUrl | SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
        }
    }
}
