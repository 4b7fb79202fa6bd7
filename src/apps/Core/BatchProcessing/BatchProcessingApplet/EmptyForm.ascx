<%@ Control Language="C#" Inherits="Welririx.Core.BatchProcessing.EmptyForm" %>
<wx:GroupBox id="GroupBox1" runat="server" Text="Select a server, a task or a subtask in the tree." />
