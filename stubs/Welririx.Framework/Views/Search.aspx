<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%-- Stand-in for the Welririx search window: navigation bar, the caller's search view, its result grid. --%>
<html>
<head runat="server"><title>Search</title></head>
<body>
<form id="SearchForm" runat="server">
  <wx:NavigationBar id="SearchDefaultNavBar" runat="server">
    <wx:Button id="btnClose" runat="server" Text="Close" Event="DefaultCloseRule" />
    <wx:Button id="btnSearch" runat="server" Text="Search" Event="OnSearch" />
  </wx:NavigationBar>
  <wx:UserControlContainer id="SearchView" runat="server" />
</form>
</body>
</html>
