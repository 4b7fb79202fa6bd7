<%@ Control Language="C#" Inherits="Welririx.Core.BatchProcessing.TaskMain" %>
<wx:GroupBox id="GroupBox1" runat="server" Text="Task">
  <wx:EditBox id="ebAvailableTasks" runat="server" Caption="Task type" Required="true" />
  <wx:Button id="btnAvailableTasks" runat="server" Text="..." Event="OnShowAvailableTasks" />
  <wx:Button id="btnTaskTypeChanged" runat="server" Text="Apply" Event="AvailableTaskChanged" />
  <wx:EditBox id="ebTaskName" runat="server" Caption="Name" Required="true" Bind="Task.TaskName" Moniker="Welririx.Core.BatchProcessing.Task" />
  <wx:CheckBox id="chkUseCalendar" runat="server" Caption="Use calendar" ChangeEvent="OnUseCalendarChanged" Bind="Task.UseCalendar" Moniker="Welririx.Core.BatchProcessing.Task" />
</wx:GroupBox>
<wx:GroupBox id="gbRecurrence" runat="server" Text="Schedule">
  <wx:DropDownBox id="ddFrequency" runat="server" Caption="Frequency" ChangeEvent="OnChangeFrequency">
    <wx:DropDownItem runat="server" Text="Recurring" Value="Recurring" />
    <wx:DropDownItem runat="server" Text="Once" Value="Once" />
  </wx:DropDownBox>
  <wx:DropDownBox id="scheduleDisabled" runat="server" Caption="Schedule">
    <wx:DropDownItem runat="server" Text="Enabled" Value="Enabled" />
    <wx:DropDownItem runat="server" Text="Disabled" Value="Disabled" />
  </wx:DropDownBox>
  <wx:CheckBox id="disableAfterError" runat="server" Caption="Disable after an error" />
  <wx:EditBox id="ebTimeout" runat="server" Caption="Timeout (minutes)" />
  <wx:Label id="nextRunDateLabel" runat="server" Text="Next run:" />
  <wx:Label id="nextRunDateDate" runat="server" />
  <wx:Label id="nextRunDateTime" runat="server" />
  <wx:UserControlContainer id="uccTimeSchedule" runat="server" />
</wx:GroupBox>
<wx:GroupBox id="GroupBox2" runat="server" Text="Conditions">
  <wx:UserControlContainer id="TaskScheduleControl" runat="server" />
</wx:GroupBox>
