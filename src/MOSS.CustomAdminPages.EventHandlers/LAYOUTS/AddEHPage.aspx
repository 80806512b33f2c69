<%@ Page Language="C#" Inherits="MOSS.CustomAdminPages.EventHandlers.AddEHPage" %>
<html>
<head><title>Add Event Handler</title></head>
<body>
<form runat="server">
<p>
<asp:RadioButton ID="RadSite" runat="server" GroupName="Level" Text="Site" Checked="true" AutoPostBack="true" OnCheckedChanged="UpdateEHOptions" />
<asp:RadioButton ID="RadList" runat="server" GroupName="Level" Text="List" AutoPostBack="true" OnCheckedChanged="UpdateEHOptions" />
<asp:DropDownList ID="SelLists" runat="server" />
<asp:RadioButton ID="RadContentType" runat="server" GroupName="Level" Text="Content Type" AutoPostBack="true" OnCheckedChanged="UpdateEHOptions" />
<asp:DropDownList ID="SelCT" runat="server" />
</p>
<p>Events: <asp:CheckBoxList ID="Chkboxlist" runat="server" RepeatColumns="3" /></p>
<p>Assembly: <asp:TextBox ID="TxtAsmDescription" runat="server" Columns="80" /></p>
<p>Class: <asp:TextBox ID="TxtClassName" runat="server" Columns="80" /></p>
<p>
<asp:Button ID="BtnOK" runat="server" Text="OK" OnClick="HandleOKButtonClick" />
<asp:Button ID="BtnCancel" runat="server" Text="Cancel" OnClick="HandleCancelButtonClick" />
</p>
</form>
</body>
</html>
