<%@ Control Language="C#" Inherits="Welririx.Core.BatchProcessing.AddServers" %>
<wx:GroupBox id="GroupBox1" runat="server" Text="Server">
  <wx:EditBox id="ebServerName" runat="server" Caption="Name" Required="true" Bind="Server.Name" Moniker="Welririx.Core.BatchProcessing.Server" />
  <wx:EditBox id="ebPort" runat="server" Caption="Port" Bind="Server.Port" Moniker="Welririx.Core.BatchProcessing.Server" />
  <wx:EditBox id="ebPath" runat="server" Caption="Path" Bind="Server.Path" Moniker="Welririx.Core.BatchProcessing.Server" />
  <wx:CheckBox id="cbDefaultServer" runat="server" Caption="Default server" Bind="Server.IsDefault" Moniker="Welririx.Core.BatchProcessing.Server" />
</wx:GroupBox>
