<%@ Control Language="C#" %>
<%-- Example of a calling module: the job grid of the Billing calendar (bound columns from the job, the rest computed or conditions). --%>
<wx:Grid id="grdJobs" runat="server" EmptyMessage="No jobs.">
  <wx:GridColumn id="JOBKEY" runat="server" Text="Job" Bind="Job.JobKey" Moniker="Welririx.Core.BatchProcessing.Job" />
  <wx:GridColumn id="JOBNAME" runat="server" Text="Name" Bind="Job.JobName" Moniker="Welririx.Core.BatchProcessing.Job" />
  <wx:GridColumn id="MONIKER" runat="server" Text="Task type" Bind="Job.Moniker" Moniker="Welririx.Core.BatchProcessing.Job" />
  <wx:GridColumn id="SCHEDULEDDATE" runat="server" Text="Scheduled" Bind="Job.ScheduledDate" Moniker="Welririx.Core.BatchProcessing.Job" ZoomEvent="OnZoomScheduled" />
  <wx:GridColumn id="STATUS" runat="server" Bind="Job.Status" Moniker="Welririx.Core.BatchProcessing.Job" HideAlways="true" />
  <wx:GridColumn id="JOBSTATUS" runat="server" Text="Status" />
  <wx:GridColumn id="RUNNUMBER" runat="server" Text="Run" Bind="Job.RunNumber" Moniker="Welririx.Core.BatchProcessing.Job" ZoomEvent="OnZoomRunNo" />
  <wx:GridColumn id="DaysToKeep" runat="server" Text="Days to keep" />
</wx:Grid>
