<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.TaskCalendarAddJobsBase" %>
<html>
<head runat="server"><title>Add Jobs</title></head>
<body>
<form id="Form1" runat="server">
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="btnSave" runat="server" Text="Save" Event="DefaultSaveRule" />
    <wx:Button id="btnSaveAndClose" runat="server" Text="Save and Close" Event="OnClickSaveAndClose" />
    <wx:Button id="btnClose" runat="server" Text="Close" Event="DefaultCloseRule" />
  </wx:NavigationBar>
  <wx:GroupBox id="gbJob" runat="server" Text="Jobs">
    <wx:EditBox id="ebTaskType" runat="server" Caption="Task type" Required="true" LookupEvent="OnShowAvailableTasks" ChangeEvent="OnChangeTaskType" />
    <wx:EditBox id="ebJobName" runat="server" Caption="Job name" Required="true" />
    <wx:EditBox id="ebDescription" runat="server" Caption="Description" />
    <wx:EditBox id="ebOrder" runat="server" Caption="Run order" />
  </wx:GroupBox>
  <wx:GroupBox id="gbConditions" runat="server" Text="Conditions">
    <wx:UserControlContainer id="Swap_Condition" runat="server" />
  </wx:GroupBox>
  <wx:GroupBox id="gbDates" runat="server" Text="Schedule dates">
    <wx:UserControlContainer id="Swap_ScheduleDates" runat="server" />
  </wx:GroupBox>
</form>
</body>
</html>
