<%@ Page Language="C#" Inherits="MOSS.CustomAdminPages.EventHandlers.DelEHPage" %>
<html>
<head><title>Remove Event Handler</title></head>
<body>
<form runat="server">
<table>
<tr><td>Sequence Number</td><td><asp:Literal ID="litSeq" runat="server" /></td></tr>
<tr><td>Assembly</td><td><asp:Literal ID="litAsm" runat="server" /></td></tr>
<tr><td>Event Receiver Id</td><td><asp:Literal ID="litEventID" runat="server" /></td></tr>
<tr><td>Class</td><td><asp:Literal ID="litClass" runat="server" /></td></tr>
<tr><td>Event Type</td><td><asp:Literal ID="litEventType" runat="server" /></td></tr>
<tr><td>Level</td><td><asp:Literal ID="litLevel" runat="server" /></td></tr>
</table>
<p><asp:Literal ID="litWarning" runat="server" /></p>
<asp:Button ID="BtnDelete" runat="server" Text="Delete" OnClick="BtnDelete_Click" />
<a href="ViewEHList.aspx">Cancel</a>
</form>
</body>
</html>
