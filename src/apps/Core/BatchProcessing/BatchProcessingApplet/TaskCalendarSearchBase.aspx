<%@ Page Language="C#" Inherits="Welririx.Core.BatchProcessing.TaskCalendarSearchBase" %>
<html>
<head runat="server"><title>Task Calendar</title></head>
<body>
<form id="Form1" runat="server">
  <wx:NavigationBar id="NavigationBar1" runat="server">
    <wx:Button id="btnSearch" runat="server" Text="Search" Event="DefaultSearchRule" />
    <wx:Button id="btnAddJobs" runat="server" Text="Add Jobs" Event="OnAddJobs" />
    <wx:Button id="btnAction" runat="server" Text="Action">
      <wx:MenuCommand id="mnuDeleteJobs" runat="server" Text="Delete Jobs" Handler="OnDeleteJobs" />
      <wx:MenuCommand id="mnuResetJobs" runat="server" Text="Reset Jobs" Handler="OnResetJobs" />
      <wx:MenuCommand id="mnuSetCommonDate" runat="server" Text="Set Common Date" Handler="OnSetCommonDate" />
    </wx:Button>
  </wx:NavigationBar>
  <wx:EditBox id="CommonDate" runat="server" Caption="Common date" FormatType="Date" Enabled="false" />
  <wx:UserControlContainer id="Swap_SearchParams" runat="server" />
  <wx:UserControlContainer id="Swap_Grid" runat="server" />
</form>
</body>
</html>
