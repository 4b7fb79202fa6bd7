<%@ Control Language="C#" Inherits="Welririx.Core.BatchProcessing.BatchLog" %>
<wx:DropDownBox id="SearchCombo_ddStatus" runat="server" Caption="Status" />
<wx:CheckBox id="cbShowExpiredLogs" runat="server" Caption="Show expired logs" />
<wx:CheckBox id="showDisabled" runat="server" Caption="Show disabled" />
<wx:Button id="btnDeleteAll" runat="server" Text="Delete All Logs" Event="OnDeleteAllLogs" />
<wx:Grid id="Grid1" runat="server" Moniker="Welririx.Core.BatchProcessing.TaskLogCollection" DeleteEvent="OnDelete" EmptyMessage="No log entries.">
  <wx:GridColumn id="TaskLogKey" runat="server" Text="Entry" />
  <wx:GridColumn id="TaskName" runat="server" Text="Task" />
  <wx:GridColumn id="Status" runat="server" Text="Status" />
  <wx:GridColumn id="Message" runat="server" Text="Message" />
  <wx:GridColumn id="Started" runat="server" Text="Started" />
  <wx:GridColumn id="Completed" runat="server" Text="Completed" />
  <wx:GridColumn id="CreatedBy" runat="server" Text="By" />
</wx:Grid>
