<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%-- Example of a calling module: the run viewer of its task type. --%>
<html>
<head runat="server"><title>Run</title></head>
<body>
<form id="Form1" runat="server">
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="btnClose" runat="server" Text="Close" Event="DefaultCloseRule" />
  </wx:NavigationBar>
  <wx:Label id="lblRun" runat="server" />
</form>
</body>
</html>
