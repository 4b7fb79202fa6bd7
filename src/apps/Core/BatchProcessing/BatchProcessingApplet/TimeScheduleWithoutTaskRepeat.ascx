<%@ Control Language="C#" %>
<wx:AppletHost runat="server" id="TimeScheduling" Moniker="Welririx.Resources.TimeSchedulingApplet" />
<wx:EditBox id="ebStartingDate" runat="server" Caption="Starting" FormatType="DateTime" Bind="TimeSchedule.StartingDate" Moniker="Welririx.Resources.TimeSchedule" />
<wx:EditBox id="ebExpireDate" runat="server" Caption="Expires" FormatType="Date" Bind="TimeSchedule.ExpireDate" Moniker="Welririx.Resources.TimeSchedule" />
