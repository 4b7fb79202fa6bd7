<%@ Control Language="C#" Inherits="Welririx.Core.BatchProcessing.ScheduleOnce" %>
<wx:Label id="Label1" runat="server" Text="The task runs once, when the batch manager next takes it." />
