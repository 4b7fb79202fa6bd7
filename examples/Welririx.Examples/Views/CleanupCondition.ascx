<%@ Control Language="C#" %>
<%-- Example of a calling module: the view of the Cleanup task type's condition applet. --%>
<wx:EditBox id="ebDaysToKeep" runat="server" Caption="Days to keep" Bind="Condition.DaysToKeep" />
