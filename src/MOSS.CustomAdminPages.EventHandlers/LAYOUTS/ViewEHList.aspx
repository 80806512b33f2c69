<%@ Page Language="C#" Inherits="MOSS.CustomAdminPages.EventHandlers.ViewEHListPage" %>
<html>
<head><title>Event Handlers</title></head>
<body>
<form runat="server">
<p><a href="AddEHPage.aspx">Add Event Handler</a></p>
<p>
Level:
<asp:DropDownList ID="FilterByType" runat="server" AutoPostBack="true">
    <asp:ListItem Value="ALL" Text="All" />
    <asp:ListItem Value="LIS" Text="Lists" />
    <asp:ListItem Value="SIT" Text="Site" />
    <asp:ListItem Value="CON" Text="Content Types" />
</asp:DropDownList>
Classes:
<asp:DropDownList ID="FilterByCo" runat="server" AutoPostBack="true">
    <asp:ListItem Value="ALL" Text="All" />
    <asp:ListItem Value="CUS" Text="Custom" />
    <asp:ListItem Value="MIC" Text="Microsoft" />
</asp:DropDownList>
</p>
<table>
<tr><th>Title</th><th>Class</th><th>Event Type</th><th>Sequence</th><th>Assembly</th><th></th></tr>
<asp:Literal ID="litlist" runat="server" />
</table>
</form>
</body>
</html>
