<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.BatchProcessing" %>
<html>
<head runat="server"><title>Batch Manager</title></head>
<body>
<form id="Form1" runat="server">
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="btn_Save" runat="server" Text="Save" Event="OnSaveInfo" />
    <wx:Button id="button1" runat="server" Text="Refresh" Event="OnRefresh" />
    <wx:Button id="button2" runat="server" Text="Task:">
      <wx:MenuCommand id="mnuRun" runat="server" Text="Run Now" Handler="OnRun" />
      <wx:MenuCommand id="mnuComplete" runat="server" Text="Halt" Handler="OnHalt" />
    </wx:Button>
    <wx:Button id="button3" runat="server" Text="Batch Manager:">
      <wx:MenuCommand id="menuCommand1" runat="server" Text="Delete All Expired Tasks" Handler="OnDeleteAllExpiredTasks" />
      <wx:MenuCommand id="menuCommand2" runat="server" Text="Batch Manager Status" Handler="OnCheckBatchManagerStatus" />
    </wx:Button>
  </wx:NavigationBar>
  <wx:Splitter id="Splitter1" runat="server">
    <wx:GroupBox id="GroupBox1" runat="server" Text="Batch Servers">
      <wx:Tree id="Tree" runat="server" SelectEvent="OnTreeSelect" ExpandEvent="OnTreeNeedsChildren" />
    </wx:GroupBox>
    <wx:GroupBox id="GroupBox2" runat="server" Text="Details">
      <wx:UserControlContainer id="UserControlContainer" runat="server" />
    </wx:GroupBox>
  </wx:Splitter>
</form>
</body>
</html>
