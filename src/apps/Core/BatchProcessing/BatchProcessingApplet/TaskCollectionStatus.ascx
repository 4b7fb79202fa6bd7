<%@ Control Language="C#" Inherits="Welririx.Core.BatchProcessing.TaskCollectionStatus" %>
<wx:Grid id="tasks" runat="server" EmptyMessage="The batch manager has no tasks.">
  <wx:GridColumn id="taskID" runat="server" Text="Task" DataField="TaskID" />
  <wx:GridColumn id="taskName" runat="server" Text="Name" DataField="TaskName" />
  <wx:GridColumn id="status" runat="server" Text="Status" DataField="Status" />
  <wx:GridColumn id="queuePosition" runat="server" Text="Position" DataField="QueuePosition" />
  <wx:GridColumn id="started" runat="server" Text="Started" DataField="Started" />
  <wx:GridColumn id="runningTime" runat="server" Text="Running time" DataField="RunningTime" />
  <wx:GridColumn id="completed" runat="server" Text="Completed" DataField="Completed" />
  <wx:GridColumn id="lastInvocationStatus" runat="server" Text="Last run" DataField="LastInvocationStatus" />
  <wx:GridColumn id="createdBy" runat="server" Text="By" DataField="CreatedBy" />
</wx:Grid>
