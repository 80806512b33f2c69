/*
 * Shows one event receiver attached to the current site or to one of its lists, and deletes it
 * when the user confirms. On the first request OnLoad reads level and erid (and list, at list
 * level) from the query string and passes them to PopSite or PopList. Those methods look the
 * receiver up and write its details into the literals. The literals then carry the state into the
 * delete postback: BtnDelete_Click takes the scope from the litLevel prefix, the receiver from
 * litEventID and, for lists, the list title from litLevel. It deletes the receiver, saves the site
 * or list and redirects to the listing page.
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
    public class DelEHPage : WebAdminPageBase
    {
        /// <summary>
        /// Redirect target after a delete; the redirect flags resolve it relative to the layouts
        /// folder.
        /// </summary>
        private const string LISTVIEWPAGE = "ViewEHList.aspx";

        protected Literal litSeq;
        protected Literal litAsm;
        protected Literal litEventID;
        protected Literal litClass;
        protected Literal litEventType;
        protected Literal litWarning;
        protected Literal litLevel;
		
        /// <summary>
        /// Returning true makes the base admin page restrict this page to site administrators,
        /// since the page removes receivers.
        /// </summary>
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

            // Populate only on the first request; on the delete postback the literals keep their
            // text through view state, and BtnDelete_Click depends on that text.
            if (!Page.IsPostBack)
            {
                string level = Request.QueryString["level"].ToString();
                // Any other level value leaves the literals empty, so a later delete matches
                // neither branch and only redirects.
                if (level == "site")
                {
                    PopSite(Request.QueryString["erid"].ToString());
                }
                if (level == "list")
                {
                    PopList(Request.QueryString["erid"].ToString(), Request.QueryString["list"].ToString());
                }
            }
        }

        private void PopSite(string erid)
        {
            SPWeb web = SPContext.GetContext(this.Context).Web;
            {
                Guid eWebHandlerId = new Guid(erid);

                // populate Web Event Receiver tab
                litLevel.Text = "Site: " + HttpUtility.HtmlEncode(web.Title);

                // The receiver is found by the Guid parsed from erid; a malformed erid already
                // throws in the Guid constructor.
                SPEventReceiverDefinition d = web.EventReceivers[eWebHandlerId];
                litSeq.Text = d.SequenceNumber.ToString();
                litAsm.Text = HttpUtility.HtmlEncode(d.Assembly);
                litEventID.Text = d.Id.ToString();
                litClass.Text = HttpUtility.HtmlEncode(d.Class);
                litEventType.Text = d.Type.ToString();
				
                // litLevel.Text is already HTML-encoded, so the warning reuses it without encoding
                // the title a second time.
                litWarning.Text = " Deleting this Event Handler association will stop the event handler from acting for the " + d.Type.ToString() + " event for the " + litLevel.Text + ".";
            }
        }

        private void PopList(string erid, string listname)
        {
            SPWeb web = SPContext.GetContext(this.Context).Web;
            {
                Guid eListHandlerId = new Guid(erid);

                // populate Web Event Receiver tab
                SPList list = web.Lists[listname];
                // The exact prefix "List : " matters: BtnDelete_Click strips this string to get
                // the list title back.
                litLevel.Text = "List : " + HttpUtility.HtmlEncode(list.Title);

                SPEventReceiverDefinition d = list.EventReceivers[eListHandlerId];
                litSeq.Text = d.SequenceNumber.ToString();
                litAsm.Text = HttpUtility.HtmlEncode(d.Assembly);
                litEventID.Text = d.Id.ToString();
                litClass.Text = HttpUtility.HtmlEncode(d.Class);
                litEventType.Text = d.Type.ToString();

                litWarning.Text = " Deleting this Event Handler association will stop the event handler from acting for the " + d.Type.ToString() + " event for the " + litLevel.Text + ".";
            }
        }


        private void PopCT(string id, string listname, string ctname)
        {
            SPWeb web = SPContext.GetContext(this.Context).Web;
            {
                Guid eCTHandlerId = new Guid(id);

                // populate Web Event Receiver tab
                litLevel.Text = "Content Type: " + HttpUtility.HtmlEncode(ctname);

                SPEventReceiverDefinition d = web.ContentTypes[ctname].EventReceivers[eCTHandlerId];
                litSeq.Text = d.SequenceNumber.ToString();
                litAsm.Text = HttpUtility.HtmlEncode(d.Assembly);
                litEventID.Text = d.Id.ToString();
                litClass.Text = HttpUtility.HtmlEncode(d.Class);
                litEventType.Text = d.Type.ToString();

                litWarning.Text = " Deleting this Event Handler association will stop the event handler from acting for the " + d.Type.ToString() + " event for the " + litLevel.Text + ".";
            }
        }
        protected void BtnDelete_Click(object sender, EventArgs e)
        {
            // The scope comes from the text PopSite or PopList wrote, "Site: ..." or "List : ...".
            // The prefixes differ, so at most one branch runs.
            if (litLevel.Text.StartsWith("Site"))
            {
                SPWeb web = SPContext.GetContext(this.Context).Web;
                {
                    try
                    {
                        Guid erid = new Guid(litEventID.Text);
                        
                        SPEventReceiverDefinition d = web.EventReceivers[erid];
                        // Delete removes the association, then the web is updated so the change is
                        // saved on the site.
                        d.Delete();
                        web.Update();
                    }
                    catch (Exception ex)
                    {
                        // Any failure is rethrown as an SPException carrying only the original
                        // message, and the redirect below is not reached.
                        throw new SPException(ex.Message);
                    }
                }
            }


            if (litLevel.Text.StartsWith("List"))
            {
                SPWeb web = SPContext.GetContext(this.Context).Web;
                {
                    try
                    {
                        // This reverses PopList's formatting: a list titled "A & B" was shown as
                        // "List : A &amp; B", and stripping the prefix and HTML-decoding gives "A
                        // & B" again for the Lists lookup.
                        string listname = HttpUtility.HtmlDecode(litLevel.Text.Replace("List : ", ""));
                        Guid erid = new Guid(litEventID.Text);
                        
                        SPList list = web.Lists[listname];

                        SPEventReceiverDefinition d = list.EventReceivers[erid];
                        d.Delete();
                        list.Update();
                    }
                    catch (Exception ex)
                    {
                        throw new SPException(ex.Message);
                    }
                }
            }

            // Reached after either branch, or after neither when litLevel is empty, and sends the
            // user back to the listing page.
            SPUtility.Redirect(DelEHPage.LISTVIEWPAGE, SPRedirectFlags.CheckUrl | SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
        }
    }
}
