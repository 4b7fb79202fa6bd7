<%@ Control Language="C#" Inherits="Welririx.Core.BatchProcessing.SubTask" %>
<wx:GroupBox id="GroupBox1" runat="server" Text="Subtask">
  <wx:EditBox id="ebAvailableTasks" runat="server" Caption="Task type" Required="true" />
  <wx:Button id="btnAvailableTasks" runat="server" Text="..." Event="OnShowAvailableTasks" />
  <wx:Button id="btnTaskTypeChanged" runat="server" Text="Apply" Event="AvailableTaskChanged" />
  <wx:EditBox id="ebTaskName" runat="server" Caption="Name" Required="true" Bind="Task.TaskName" Moniker="Welririx.Core.BatchProcessing.Task" />
  <wx:CheckBox id="chkContinueOnError" runat="server" Caption="Continue on error" Bind="Task.ContinueOnError" Moniker="Welririx.Core.BatchProcessing.Task" />
  <wx:CheckBox id="chkUseCalendar" runat="server" Caption="Use calendar" ChangeEvent="OnUseCalendarChanged" Bind="Task.UseCalendar" Moniker="Welririx.Core.BatchProcessing.Task" />
</wx:GroupBox>
<wx:GroupBox id="GroupBox2" runat="server" Text="Conditions">
  <wx:UserControlContainer id="TaskScheduleControl" runat="server" />
</wx:GroupBox>
