<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.BatchManagerStatus" %>
<html>
<head runat="server"><title>Batch Manager Status</title></head>
<body>
<form id="form1" runat="server">
  <wx:NavigationBar id="navBar" runat="server">
    <wx:Button id="btnRefresh" runat="server" Text="Refresh" Event="OnRefresh" />
  </wx:NavigationBar>
  <wx:UserControlContainer id="ucc" runat="server" />
  <wx:UserControlContainer id="uccDetails" runat="server" />
</form>
</body>
</html>
