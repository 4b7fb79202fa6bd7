<%@ Control Language="C#" %>
<%-- Example of a calling module: the search parameters of the Billing calendar. --%>
<wx:EditBox id="JobName" runat="server" Caption="Job name (% or ?)" Bind="Job.JobName" Moniker="Welririx.Core.BatchProcessing.Job" />
<wx:EditBox id="Moniker" runat="server" Caption="Task type" Bind="Job.Moniker" Moniker="Welririx.Core.BatchProcessing.Job" LookupEvent="OnShowAvailableTasks" />
<wx:SearchRange id="ScheduledDate" runat="server" Caption="Scheduled from / to" Bind="Job.ScheduledDate" Moniker="Welririx.Core.BatchProcessing.Job">
  <wx:EditBox id="ScheduledFrom" runat="server" FormatType="Date" />
  <wx:EditBox id="ScheduledTo" runat="server" FormatType="Date" />
</wx:SearchRange>
<wx:DropDownBox id="Status" runat="server" Caption="Status" Bind="Job.Status" Moniker="Welririx.Core.BatchProcessing.Job">
  <wx:DropDownItem runat="server" Text="Any" Value="" />
  <wx:DropDownItem runat="server" Text="Not Run" Value="NotRun" />
  <wx:DropDownItem runat="server" Text="Completed" Value="Completed" />
  <wx:DropDownItem runat="server" Text="Failed" Value="Failed" />
</wx:DropDownBox>
<wx:CheckBox id="IsExpired" runat="server" Caption="Include expired jobs" />
<wx:EditBox id="DaysToKeep" runat="server" Caption="Days to keep" />
