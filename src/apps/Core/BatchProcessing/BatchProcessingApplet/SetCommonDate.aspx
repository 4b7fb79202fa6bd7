<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.SetCommonDate" %>
<html>
<head runat="server"><title>Set Common Date</title></head>
<body>
<form id="Form1" runat="server">
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="btnSave" runat="server" Text="Save" Event="DefaultSaveRule" />
    <wx:Button id="btnClose" runat="server" Text="Close" Event="DefaultCloseRule" />
  </wx:NavigationBar>
  <wx:EditBox id="CommonDate" runat="server" Caption="Common date" FormatType="Date" Required="true" />
</form>
</body>
</html>
