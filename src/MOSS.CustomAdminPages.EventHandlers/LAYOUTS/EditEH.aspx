<%@ Page Language="C#" Inherits="MOSS.CustomAdminPages.EventHandlers.EditEHPage" %>
<html>
<head><title>Edit Event Handler</title></head>
<body>
<form runat="server">
<table>
<tr><td>Assembly</td><td><asp:Literal ID="litAsm" runat="server" /></td></tr>
<tr><td>Class</td><td><asp:Literal ID="litClass" runat="server" /></td></tr>
<tr><td>Level</td><td><asp:Literal ID="litLevel" runat="server" /></td></tr>
<tr><td>Event Receiver Id</td><td><asp:Literal ID="litEventID" runat="server" /></td></tr>
<tr><td>Event Type</td><td><asp:Literal ID="litEventType" runat="server" /></td></tr>
<tr><td>Sequence Number</td><td><asp:TextBox ID="TxtSequence" runat="server" /></td></tr>
</table>
<asp:Button ID="BtnSave" runat="server" Text="Save" OnClick="HandleSaveButtonClick" />
<asp:Button ID="BtnCancel" runat="server" Text="Cancel" OnClick="HandleCancelButtonClick" />
</form>
</body>
</html>
