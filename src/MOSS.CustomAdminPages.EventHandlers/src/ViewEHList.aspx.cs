/*
 * Builds the event receiver overview for the current site as one HTML table string assigned to a
 * literal. OnLoad reads two drop-down filters: FilterByType picks the sections (lists, site,
 * content types, or all), and FilterByCo picks which receiver classes are shown. Each receiver
 * becomes a row from RenderEventHandler, and section headings come from RenderTitle. List and site
 * receivers whose class does not start with "microsoft" get Edit and Remove links to EditEH.aspx
 * and DelEH.aspx, carrying level, erid and list in the query string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

using Microsoft.SharePoint;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

namespace MOSS.CustomAdminPages.EventHandlers
{
    public class ViewEHListPage : WebAdminPageBase
    {
        /// <summary>
        /// Targets of the Edit and Remove links; both pages read level, erid and list from the
        /// query string.
        /// </summary>
        private const string EDITITEMPAGE = "EditEH.aspx";
        private const string DELITEMPAGE = "DelEH.aspx";

        protected Literal litlist;
        protected DropDownList FilterByType;
        protected DropDownList FilterByCo;
		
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

            // Read on every request, postbacks included, so the table follows the current
            // selection. An empty selection counts as ALL.
            string FilCo = FilterByCo.SelectedValue;
            string FilType = FilterByType.SelectedValue;
            if (FilCo == String.Empty) FilCo = "ALL";
            if (FilType == string.Empty) FilType = "ALL";

            // Flipped before each row is rendered. Starting at true, the first row gets the plain
            // style and the second the ms-alternating style.
            bool bAlternating = true;
            SPWeb web = SPContext.GetContext(this.Context).Web;
            {
                StringBuilder sb = new StringBuilder();
                string editUrl;
                string delUrl;

                // list level
                if (FilType == "LIS" || FilType == "ALL")
                {
                    sb.Append(RenderTitle("Lists"));
                    foreach (SPList curList in web.Lists)
                    {
                        // Hidden lists are skipped with all their receivers.
                        if (!curList.Hidden)
                        {
                            foreach (SPEventReceiverDefinition ed in curList.EventReceivers)
                            {
                                editUrl = "";
                                delUrl = "";
                                // Links are built only for receivers with a non-empty Id whose
                                // class does not start with "microsoft" in any letter case. The
                                // others render Edit and Remove as plain text.
                                if (ed.Id != Guid.Empty)
                                {
                                    if (!ed.Class.ToLower().StartsWith("microsoft"))
                                    {
                                        // The title is URL-encoded because it is a query value
                                        // that EditEH and DelEH use to find the list. For example
                                        // "A & B" becomes "A+%26+B".
                                        editUrl = ViewEHListPage.EDITITEMPAGE + "?level=list&erid=" + ed.Id.ToString() + "&list=" + HttpUtility.UrlEncode(curList.Title);
                                        delUrl = ViewEHListPage.DELITEMPAGE + "?level=list&erid=" + ed.Id.ToString() + "&list=" + HttpUtility.UrlEncode(curList.Title);
                                    }
                                }
                                bAlternating = !bAlternating;
                                sb.Append(RenderEventHandler("LIS", curList.Title, ed.Class, ed.Type.ToString(), ed.Assembly, ed.SequenceNumber.ToString(), editUrl, delUrl, bAlternating, FilCo));
                            }
                        }
                    }
                }

                // site level
                if (FilType == "SIT" || FilType == "ALL")
                {
                    // With ALL, a blank spacer row separates this section from the one before it.
                    if (FilType == "ALL") sb.Append(RenderTitle("&nbsp;"));
                    sb.Append(RenderTitle("Site"));
                    foreach (SPEventReceiverDefinition ed in web.EventReceivers)
                    {
                        bAlternating = !bAlternating;
                        editUrl = "";
                        delUrl = "";
                        if (ed.Id != Guid.Empty)
                        {
                            if (!ed.Class.ToLower().StartsWith("microsoft"))
                            {
                                // The empty "list=" keeps the key present for the target pages,
                                // which read it unconditionally or by level.
                                editUrl = ViewEHListPage.EDITITEMPAGE + "?level=site&erid=" + ed.Id.ToString() +"&list=";
                                delUrl = ViewEHListPage.DELITEMPAGE + "?level=site&erid=" + ed.Id.ToString() + "&list=";
                            }
                        }
                        sb.Append(RenderEventHandler("SIT", web.Title, ed.Class, ed.Type.ToString(), ed.Assembly, ed.SequenceNumber.ToString(), editUrl, delUrl, bAlternating, FilCo));
                    }
                }
                // ContentType level
                if (FilType == "CON" || FilType == "ALL")
                {
                    if (FilType == "ALL") sb.Append(RenderTitle("&nbsp;"));
                    sb.Append(RenderTitle("Content Type"));
                    // Content type receivers always get empty URLs, so their Edit and Remove show
                    // as plain text.
                    foreach (SPContentType ct in web.ContentTypes)
                    {
                        foreach (SPEventReceiverDefinition ed in ct.EventReceivers)
                        {
                            bAlternating = !bAlternating;
                            editUrl = "";
                            delUrl = "";
                            sb.Append(RenderEventHandler("CON", ct.Name, ed.Class, ed.Type.ToString(), ed.Assembly, ed.SequenceNumber.ToString(), editUrl, delUrl, bAlternating, FilCo));
                        }
                    }
                }
                // The rows are raw HTML and the literal outputs them as is, which is why
                // RenderEventHandler encodes every value it inserts.
                litlist.Text = sb.ToString();
            }
        }

        /// <summary>
        /// Turns one receiver into a six-column table row, or into an empty string when the class
        /// filter rejects it. An empty URL yields plain text in place of a link.
        /// </summary>
        private string RenderEventHandler(string level, string title, string className, string eventType, string assembly, string sequence, string EditUrl, string DelUrl, bool bAlternating, string filCo)
        {
            string EditString = string.Empty;
            string DelString = string.Empty;
            bool bDisplay = true;

            // CUS hides classes starting with "microsoft", and MIC keeps only those. Any other
            // value, ALL included, shows everything. The empty return adds nothing to the
            // StringBuilder.
            if (filCo == "CUS" && className.ToLower().StartsWith("microsoft")) bDisplay = false;
            if (filCo == "MIC" && !className.ToLower().StartsWith("microsoft")) bDisplay = false;
            if (!bDisplay) return "";

            title = HttpUtility.HtmlEncode(title);
            className = HttpUtility.HtmlEncode(className);
            eventType = HttpUtility.HtmlEncode(eventType);
            sequence = HttpUtility.HtmlEncode(sequence);
            assembly = HttpUtility.HtmlEncode(assembly);

            if (EditUrl.Length == 0)
            {
                EditString = "Edit";
            }
            else
            {
                // The URL is HTML-encoded for the attribute. Its "&" separators become "&amp;",
                // which the browser decodes back before following the link.
                EditString = "<a href=\"" + HttpUtility.HtmlEncode(EditUrl) + "\">Edit</a>";
            }
            if (DelUrl.Length == 0)
            {
                DelString = "Remove";
            }
            else
            {
                DelString = "<a href=\"" + HttpUtility.HtmlEncode(DelUrl) + "\">Remove</a>";
            }

            // The two branches differ only in the row class, ms-alternating or empty.
            if (bAlternating)
            {
                return "<TR class='ms-alternating'><TD class='ms-vb2'>" + title
                    + "</TD><TD class='ms-vb2'>" + className
                    + "</TD><TD class='ms-vb2'>" + eventType
                    + "</TD><TD class='ms-vb2'>" + sequence
                    + "</TD><TD class='ms-vb2'>" + assembly
                    + "</TD><TD class='ms-vb2'>" + EditString + " | " + DelString + "</TD></TR>";
            }
            else
            {
                return "<TR class=''><TD class='ms-vb2'>" + title
                    + "</TD><TD class='ms-vb2'>" + className
                    + "</TD><TD class='ms-vb2'>" + eventType
                    + "</TD><TD class='ms-vb2'>" + sequence
                    + "</TD><TD class='ms-vb2'>" + assembly
                    + "</TD><TD class='ms-vb2'>" + EditString + " | " + DelString + "</TD></TR>";
            }
         }

        /// <summary>
        /// The title is inserted unencoded so callers can pass markup such as "&amp;nbsp;" for the
        /// spacer row. OnLoad passes only fixed strings here.
        /// </summary>
        private string RenderTitle(string title)
        {
            return "<TR class=''><TD class='ms-vb2' style='padding-top:3px; padding-left:4px;'><B><h3 class='ms-standardheader'>" + title + "</h3></B></TD></TR>";
        }
    }
}
