<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.AvailableTasks" %>
<html>
<head runat="server"><title>Available Tasks</title></head>
<body>
<form id="Form1" runat="server">
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="btnSelect" runat="server" Text="Select" Event="OnSelect" />
    <wx:Button id="btnSearch" runat="server" Text="Search" Event="OnSearch" />
  </wx:NavigationBar>
  <wx:GroupBox id="GroupBox1" runat="server" Text="Available Tasks">
    <wx:EditBox id="ebName" runat="server" Caption="Name (% for any text)" />
    <wx:Grid id="Grid1" runat="server">
      <wx:GridColumn id="Key" runat="server" Text="Task type" DataField="Name" />
    </wx:Grid>
  </wx:GroupBox>
</form>
</body>
</html>
