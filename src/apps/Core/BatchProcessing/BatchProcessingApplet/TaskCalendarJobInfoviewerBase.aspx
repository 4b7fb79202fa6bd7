<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.TaskCalendarJobInfoviewerBase" %>
<html>
<head runat="server"><title>Job</title></head>
<body>
<form id="Form1" runat="server">
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="btnPrevious" runat="server" Text="Previous" Event="InfoPreviousButtonClicked" />
    <wx:Button id="btnNext" runat="server" Text="Next" Event="InfoNextButtonClicked" />
    <wx:Button id="btnEdit" runat="server" Text="Edit" Event="InfoEditButtonClicked" />
    <wx:Button id="btnUpdate" runat="server" Text="Update" Event="DefaultUpdateRule" />
    <wx:Button id="btnRunInfo" runat="server" Text="Run Info" Event="OnDisplayRunInfoViewer" />
    <wx:Button id="btnClose" runat="server" Text="Close" Event="DefaultCloseRule" />
  </wx:NavigationBar>
  <wx:EditBox id="ebTaskType" runat="server" Caption="Task type" Enabled="false" />
  <wx:EditBox id="ebRunNumber" runat="server" Caption="Run number" Enabled="false" />
  <wx:GroupBox id="gbConditions" runat="server" Text="Conditions">
    <wx:UserControlContainer id="Swap_Condition" runat="server" />
  </wx:GroupBox>
</form>
</body>
</html>
