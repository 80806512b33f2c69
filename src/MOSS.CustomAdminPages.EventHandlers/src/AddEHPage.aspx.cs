/*
 * Lets a site administrator register one event receiver class, named by an assembly string and a
 * class name, on the current web, on one of its lists or on one of its content types, for
 * whichever events are ticked. On the first request the page fills the list and content type
 * dropdowns from the current web and shows the web-level events. Changing scope through
 * UpdateEHOptions refills the checkbox list with either web events or field, item and email
 * events, and enables only the dropdown that scope needs. HandleOKButtonClick checks that both
 * text boxes are filled, then passes the two strings to one of three save methods chosen by the
 * checked radio button. Each save method maps ticked checkbox texts to SPEventReceiverType values
 * and persists its target, and both OK and Cancel end by redirecting to the receiver list view
 * page.
 */
namespace MOSS.CustomAdminPages.EventHandlers
{

  using System;
  using System.Web.UI.WebControls;
  using Microsoft.SharePoint;
  using Microsoft.SharePoint.ApplicationPages;
  using Microsoft.SharePoint.Utilities;

  public class AddEHPage : WebAdminPageBase
  {
    /// <summary>
    /// Resolved relative to the layouts folder because both redirects pass RelativeToLayoutsPage;
    /// with UseSource, a Source value in the request's query string takes precedence over this
    /// page.
    /// </summary>
    private const string LISTVIEWPAGE = "ViewEHList.aspx";
    /// <summary>
    /// Holds list titles; each item is added from a plain string, so its Value equals its text, and
    /// SaveListEH uses that value as the title index into web.Lists.
    /// </summary>
    protected DropDownList SelLists;
    /// <summary>
    /// Holds content type names from web.ContentTypes; SaveCTEH looks the selection up by name in
    /// that same collection, so only content types of this web are offered and found.
    /// </summary>
    protected DropDownList SelCT;
    /// <summary>
    /// Entries are plain event names; the save methods match each ticked entry's Text against their
    /// switch cases, so a name added here without a matching case is silently ignored.
    /// </summary>
    protected CheckBoxList Chkboxlist;
    /// <summary>
    /// The three radio buttons pick the scope; UpdateEHOptions and HandleOKButtonClick test them
    /// with independent if statements, so if more than one were checked every matching branch would
    /// run.
    /// </summary>
    protected RadioButton RadList;
    protected RadioButton RadSite;
    protected RadioButton RadContentType;
    /// <summary>
    /// Both text boxes are passed unchanged as the class and assembly strings of every receiver
    /// registered in one click.
    /// </summary>
    protected TextBox TxtClassName;
    protected TextBox TxtAsmDescription;

    /// <summary>
    /// Tells WebAdminPageBase to admit only site administrators to this page.
    /// </summary>
    protected override bool RequireSiteAdministrator
    {
      get { return true; }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      // Fills the controls only on the first request; on postbacks their items come back from view
      // state, so filling them again would append duplicate entries and reset the user's choices.
      if (!this.IsPostBack)
      {
        SPWeb web = SPContext.GetContext(this.Context).Web;
        {
          // Populate Content Type dropdown box
          foreach (SPContentType ct in web.ContentTypes)
            SelCT.Items.Add(ct.Name);

          // Populate Lists dropdown box
          foreach (SPList l in web.Lists)
            SelLists.Items.Add(l.Title);
        }

        // Populate the CheckBoxList control
        this.PopWebEH();
      }
    }

    /// <summary>
    /// Shows the six web-scope events and disables both dropdowns, since a web scope needs no list
    /// or content type; this is the state shown on first load.
    /// </summary>
    private void PopWebEH()
    {
      // Clear all items in the Checklistbox
      Chkboxlist.Items.Clear();

      Chkboxlist.Items.Add("SiteDeleted");
      Chkboxlist.Items.Add("SiteDeleting");
      Chkboxlist.Items.Add("WebDeleted");
      Chkboxlist.Items.Add("WebDeleting");
      Chkboxlist.Items.Add("WebMoved");
      Chkboxlist.Items.Add("WebMoving");

      // Disabling here also covers a return to web scope from list or content type scope, because
      // UpdateEHOptions leaves the dropdowns to this method in that case.
      SelCT.Enabled = false;
      SelLists.Enabled = false;
    }

    /// <summary>
    /// Shows the field, item and email events shared by list and content type scope; unlike
    /// PopWebEH it leaves enabling the dropdowns to the caller. Clearing first drops any ticks made
    /// under the previous scope.
    /// </summary>
    private void PopItemEH()
    {
      // Clear all items in the Check List Box
      Chkboxlist.Items.Clear();

      Chkboxlist.Items.Add("FieldAdded");
      Chkboxlist.Items.Add("FieldAdding");
      Chkboxlist.Items.Add("FieldDeleted");
      Chkboxlist.Items.Add("FieldDeleting");
      Chkboxlist.Items.Add("FieldUpdated");
      Chkboxlist.Items.Add("FieldUpdating");
      Chkboxlist.Items.Add("EmailReceived");
      Chkboxlist.Items.Add("ItemAdded");
      Chkboxlist.Items.Add("ItemAdding");
      Chkboxlist.Items.Add("ItemAttachmentAdded");
      Chkboxlist.Items.Add("ItemAttachmentAdding");
      Chkboxlist.Items.Add("ItemAttachmentDeleted");
      Chkboxlist.Items.Add("ItemAttachmentDeleting");
      Chkboxlist.Items.Add("ItemCheckedIn");
      Chkboxlist.Items.Add("ItemCheckedOut");
      Chkboxlist.Items.Add("ItemCheckingIn");
      Chkboxlist.Items.Add("ItemCheckingOut");
      Chkboxlist.Items.Add("ItemDeleted");
      Chkboxlist.Items.Add("ItemDeleting");
      Chkboxlist.Items.Add("ItemFileMoved");
      Chkboxlist.Items.Add("ItemFileMoving");
      Chkboxlist.Items.Add("ItemFileConverted");
      Chkboxlist.Items.Add("ItemUncheckedOut");
      Chkboxlist.Items.Add("ItemUncheckingOut");
      Chkboxlist.Items.Add("ItemUpdated");
      Chkboxlist.Items.Add("ItemUpdating");
    }

    /// <summary>
    /// Rebuilds the checkbox list on every scope change, so switching from List to Site discards
    /// all ticked events. For List only the list dropdown is enabled, for ContentType only the
    /// content type dropdown, and for Site both are disabled inside PopWebEH.
    /// </summary>
    protected void UpdateEHOptions(Object sender, EventArgs e)
    {
      if (RadSite.Checked)
      {
        // Applying to the web, Populate the CheckBoxList with WEB-ONLY events.
        this.PopWebEH();
      }

      if (RadList.Checked)
      {
        // Applying to the selected list object, Populate the CheckBoxList with ITEM-ONLY events.
        this.PopItemEH();

        //Enable the corresponding controls on the page.
        SelCT.Enabled = false;
        SelLists.Enabled = true;
      }

      if (RadContentType.Checked)
      {
        // Applying to the selected content type object, Populate the CheckBoxList with ITEM-ONLY events.
        this.PopItemEH();

        //Enable the corresponding controls on the page.
        SelCT.Enabled = true;
        SelLists.Enabled = false;
      }
    }

    /// <summary>
    /// Both checks throw SPException before any receiver is added, so a missing value leaves
    /// everything unchanged; text made only of spaces has a nonzero length and passes.
    /// </summary>
    protected void HandleOKButtonClick(Object sender, EventArgs e)
    {
      // Validate the Assembly and Class Name are filled.
      if (TxtAsmDescription.Text == null || TxtAsmDescription.Text.Length == 0)
      {
        throw new SPException("Assembly information is missing.");
      }
      else if (TxtClassName.Text == null || TxtClassName.Text.Length == 0)
      {
        throw new SPException("Class name is missing.");
      }

      // One save method runs for the checked scope; if no event box is ticked, that method still
      // updates its target with no new receivers.
      if (RadSite.Checked)
      {
        // Apply the corresponding EventReceivers to the web site.
        this.SaveWebEH(TxtAsmDescription.Text, TxtClassName.Text);
      }

      if (RadList.Checked)
      {
        // Apply the corresponding EventReceivers to the selected list object.
        this.SaveListEH(TxtAsmDescription.Text, TxtClassName.Text);
      }

      if (RadContentType.Checked)
      {
        // Apply the corresponding EventReceivers to the selected content type object.
        this.SaveCTEH(TxtAsmDescription.Text, TxtClassName.Text);
      }

      // Reached only when no exception was thrown; the flags resolve LISTVIEWPAGE under the
      // layouts folder unless the request carries a Source value.
      SPUtility.Redirect (
        LISTVIEWPAGE,
        SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage | SPRedirectFlags.UseSource,
        Context);
    }

    /// <summary>
    /// Registers one web receiver per ticked web event, all pointing at the same assembly and
    /// class, then calls web.Update once after the loop. Example: ticking WebDeleting and WebMoving
    /// gives two Add calls, with SPEventReceiverType.WebDeleting and WebMoving, followed by one
    /// Update.
    /// </summary>
    private void SaveWebEH(string asmName, string className)
    {
      // Get the current web.
      SPWeb web = SPContext.GetContext(this.Context).Web;
      {
        // Loop through all checked events and register an event receiver
        // according to the user's input.
        foreach (ListItem chkboxitem in Chkboxlist.Items)
        {
          if (chkboxitem.Selected)
          {
            // Maps display text to the enum value; any text without a case here, such as an item
            // event, registers nothing.
            switch(chkboxitem.Text)
            {
              case ("SiteDeleted"):
                web.EventReceivers.Add(SPEventReceiverType.SiteDeleted, asmName, className);
                break;
              case ("SiteDeleting"):
                web.EventReceivers.Add(SPEventReceiverType.SiteDeleting, asmName, className);
                break;
              case ("WebDeleted"):
                web.EventReceivers.Add(SPEventReceiverType.WebDeleted, asmName, className);
                break;
              case ("WebDeleting"):
                web.EventReceivers.Add(SPEventReceiverType.WebDeleting, asmName, className);
                break;
              case ("WebMoved"):
                web.EventReceivers.Add(SPEventReceiverType.WebMoved, asmName, className);
                break;
              case ("WebMoving"):
                web.EventReceivers.Add(SPEventReceiverType.WebMoving, asmName, className);
                break;
            }
          }
        }
        web.Update();
      }
    }

    /// <summary>
    /// Resolves the selected list by title, because the dropdown items carry the title as their
    /// value; a list must be selected, since SelectedItem is null otherwise. Example: scope List,
    /// list Tasks, with ItemAdded and ItemDeleting ticked, gives two Add calls on the Tasks list's
    /// EventReceivers, then list.Update and web.Update.
    /// </summary>
    private void SaveListEH(string asmName, string className)
    {
      // Get the current web.
      SPWeb web = SPContext.GetContext(this.Context).Web;
      {
        // Reference to the selected list object in the current web.
        SPList list = web.Lists[SelLists.SelectedItem.Value];

        // Loop through all checked events and register an event receiver
        // according to the user's input.
        foreach (ListItem chkboxitem in Chkboxlist.Items)
        {
          if (chkboxitem.Selected)
          {
            // The cases here match those in SaveCTEH and the entries PopItemEH adds; an event
            // added to one of the three without the others is either never offered or never
            // registered.
            switch(chkboxitem.Text)
            {
              case ("EmailReceived"):
                list.EventReceivers.Add(SPEventReceiverType.EmailReceived, asmName, className);
                break;
              case ("FieldAdded"):
                list.EventReceivers.Add(SPEventReceiverType.FieldAdded, asmName, className);
                break;
              case ("FieldAdding"):
                list.EventReceivers.Add(SPEventReceiverType.FieldAdding, asmName, className);
                break;
              case ("FieldDeleted"):
                list.EventReceivers.Add(SPEventReceiverType.FieldDeleted, asmName, className);
                break;
              case ("FieldDeleting"):
                list.EventReceivers.Add(SPEventReceiverType.FieldDeleting, asmName, className);
                break;
              case ("FieldUpdated"):
                list.EventReceivers.Add(SPEventReceiverType.FieldUpdated, asmName, className);
                break;
              case ("FieldUpdating"):
                list.EventReceivers.Add(SPEventReceiverType.FieldUpdating, asmName, className);
                break;
              case ("ItemAdded"):
                list.EventReceivers.Add(SPEventReceiverType.ItemAdded, asmName, className);
                break;
              case ("ItemAdding"):
                list.EventReceivers.Add(SPEventReceiverType.ItemAdding, asmName, className);
                break;
              case ("ItemAttachmentAdded"):
                list.EventReceivers.Add(SPEventReceiverType.ItemAttachmentAdded, asmName, className);
                break;
              case ("ItemAttachmentAdding"):
                list.EventReceivers.Add(SPEventReceiverType.ItemAttachmentAdding, asmName, className);
                break;
              case ("ItemAttachmentDeleted"):
                list.EventReceivers.Add(SPEventReceiverType.ItemAttachmentDeleted, asmName, className);
                break;
              case ("ItemAttachmentDeleting"):
                list.EventReceivers.Add(SPEventReceiverType.ItemAttachmentDeleting, asmName, className);
                break;
              case ("ItemCheckedIn"):
                list.EventReceivers.Add(SPEventReceiverType.ItemCheckedIn, asmName, className);
                break;
              case ("ItemCheckedOut"):
                list.EventReceivers.Add(SPEventReceiverType.ItemCheckedOut, asmName, className);
                break;
              case ("ItemCheckingIn"):
                list.EventReceivers.Add(SPEventReceiverType.ItemCheckingIn, asmName, className);
                break;
              case ("ItemCheckingOut"):
                list.EventReceivers.Add(SPEventReceiverType.ItemCheckingOut, asmName, className);
                break;
              case ("ItemDeleted"):
                list.EventReceivers.Add(SPEventReceiverType.ItemDeleted, asmName, className);
                break;
              case ("ItemDeleting"):
                list.EventReceivers.Add(SPEventReceiverType.ItemDeleting, asmName, className);
                break;
              case ("ItemFileMoved"):
                list.EventReceivers.Add(SPEventReceiverType.ItemFileMoved, asmName, className);
                break;
              case ("ItemFileMoving"):
                list.EventReceivers.Add(SPEventReceiverType.ItemFileMoving, asmName, className);
                break;
              case ("ItemFileConverted"):
                list.EventReceivers.Add(SPEventReceiverType.ItemFileConverted, asmName, className);
                break;
              case ("ItemUncheckedOut"):
                list.EventReceivers.Add(SPEventReceiverType.ItemUncheckedOut, asmName, className);
                break;
              case ("ItemUncheckingOut"):
                list.EventReceivers.Add(SPEventReceiverType.ItemUncheckingOut, asmName, className);
                break;
              case ("ItemUpdated"):
                list.EventReceivers.Add(SPEventReceiverType.ItemUpdated, asmName, className);
                break;
              case ("ItemUpdating"):
                list.EventReceivers.Add(SPEventReceiverType.ItemUpdating, asmName, className);
                break;
            }
          }
        }

        // The receivers were added to the list's own collection, so the list is saved first,
        // followed by the web.
        list.Update();
        web.Update();
      }
    }

    /// <summary>
    /// Looks up the selected content type by name in web.ContentTypes, the same collection the
    /// dropdown was filled from; as in SaveListEH, a selection must exist or SelectedItem is null.
    /// </summary>
    private void SaveCTEH(string asmName, string className)
    {
      // Get the current web.
      SPWeb web = SPContext.GetContext(this.Context).Web;
      {
        // Reference to the selected content type object in the current web.
        SPContentType ct = web.ContentTypes[SelCT.SelectedItem.Value];

        // Loop through all checked events and register an event receiver
        // according to the user's input.
        foreach (ListItem chkboxitem in Chkboxlist.Items)
        {
          if (chkboxitem.Selected)
          {
            switch(chkboxitem.Text)
            {
              // Same name-to-enum mapping as SaveListEH, applied to the content type's receiver
              // collection instead of a list's.
              case ("EmailReceived"):
                ct.EventReceivers.Add(SPEventReceiverType.EmailReceived, asmName, className);
                break;
              case ("FieldAdded"):
                ct.EventReceivers.Add(SPEventReceiverType.FieldAdded, asmName, className);
                break;
              case ("FieldAdding"):
                ct.EventReceivers.Add(SPEventReceiverType.FieldAdding, asmName, className);
                break;
              case ("FieldDeleted"):
                ct.EventReceivers.Add(SPEventReceiverType.FieldDeleted, asmName, className);
                break;
              case ("FieldDeleting"):
                ct.EventReceivers.Add(SPEventReceiverType.FieldDeleting, asmName, className);
                break;
              case ("FieldUpdated"):
                ct.EventReceivers.Add(SPEventReceiverType.FieldUpdated, asmName, className);
                break;
              case ("FieldUpdating"):
                ct.EventReceivers.Add(SPEventReceiverType.FieldUpdating, asmName, className);
                break;
              case ("ItemAdded"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemAdded, asmName, className);
                break;
              case ("ItemAdding"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemAdding, asmName, className);
                break;
              case ("ItemAttachmentAdded"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemAttachmentAdded, asmName, className);
                break;
              case ("ItemAttachmentAdding"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemAttachmentAdding, asmName, className);
                break;
              case ("ItemAttachmentDeleted"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemAttachmentDeleted, asmName, className);
                break;
              case ("ItemAttachmentDeleting"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemAttachmentDeleting, asmName, className);
                break;
              case ("ItemCheckedIn"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemCheckedIn, asmName, className);
                break;
              case ("ItemCheckedOut"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemCheckedOut, asmName, className);
                break;
              case ("ItemCheckingIn"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemCheckingIn, asmName, className);
                break;
              case ("ItemCheckingOut"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemCheckingOut, asmName, className);
                break;
              case ("ItemDeleted"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemDeleted, asmName, className);
                break;
              case ("ItemDeleting"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemDeleting, asmName, className);
                break;
              case ("ItemFileMoved"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemFileMoved, asmName, className);
                break;
              case ("ItemFileMoving"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemFileMoving, asmName, className);
                break;
              case ("ItemFileConverted"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemFileConverted, asmName, className);
                break;
              case ("ItemUncheckedOut"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemUncheckedOut, asmName, className);
                break;
              case ("ItemUncheckingOut"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemUncheckingOut, asmName, className);
                break;
              case ("ItemUpdated"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemUpdated, asmName, className);
                break;
              case ("ItemUpdating"):
                ct.EventReceivers.Add(SPEventReceiverType.ItemUpdating, asmName, className);
                break;
            }
          }
        }

        // Update is called without arguments, so the change is written to this content type only
        // and is not pushed down to lists or child content types that use it.
        ct.Update();
        web.Update();
      }
    }

    /// <summary>
    /// Leaves without saving anything, using the same redirect as the OK path so a Source value in
    /// the query string is honoured in both cases.
    /// </summary>
    protected void HandleCancelButtonClick(object sender, EventArgs e)
    {
      SPUtility.Redirect(
        LISTVIEWPAGE,
        SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage | SPRedirectFlags.UseSource,
        Context);
    }
  }
}
