<%@ Control Language="C#" %>
<%-- Example of a calling module: the schedule dates of a Cleanup job, each with its own days to keep. --%>
<wx:Grid id="ScheduleDates" runat="server" AddEvent="OnAddScheduledDate" EditEvent="OnEditScheduledDate" DeleteEvent="OnDeleteScheduledDate">
  <wx:GridColumn id="JOBKEY" runat="server" Text="Row" />
  <wx:GridColumn id="SCHEDULED" runat="server" Text="Scheduled" DataType="Timestamp" />
  <wx:GridColumn id="DaysToKeep" runat="server" Text="Days to keep" />
</wx:Grid>
