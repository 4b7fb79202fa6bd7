<%@ Control Language="C#" %>
<wx:Label id="lblCalendar" runat="server" Text="The task calendar gives this task's conditions." />
