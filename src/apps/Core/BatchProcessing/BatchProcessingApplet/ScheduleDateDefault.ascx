<%@ Control Language="C#" %>
<wx:Grid id="ScheduleDates" runat="server" AddEvent="OnAddScheduledDate" EditEvent="OnEditScheduledDate" DeleteEvent="OnDeleteScheduledDate">
  <wx:GridColumn id="JOBKEY" runat="server" Text="Row" />
  <wx:GridColumn id="SCHEDULED" runat="server" Text="Scheduled" DataType="Timestamp" />
</wx:Grid>
