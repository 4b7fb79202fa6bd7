<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.JobResult" %>
<html>
<head runat="server"><title>Errors</title></head>
<body>
<form id="Form1" runat="server">
  <wx:NavigationBar id="navigationbar" runat="server">
    <wx:Button id="btnClose" runat="server" Text="Close" Event="DefaultCloseRule" />
  </wx:NavigationBar>
  <wx:Grid id="specificErrors" runat="server">
    <wx:GridColumn id="GridColumn1" runat="server" Text="Error" DataField="Message" />
    <wx:GridColumn id="GridColumn3" runat="server" Text="Severity" DataField="Severity" />
  </wx:Grid>
</form>
</body>
</html>
