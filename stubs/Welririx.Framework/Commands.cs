// Stand-in for the Welririx page commands: an applet answers an event with commands to its page, applied to
// what the page shows before it renders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
    public abstract class Command
    {
        /// <summary>Applies the command to the page before it renders.</summary>
        internal virtual void Apply(Page page) { }
    }

    public class CommandList
    {
        public CommandList()
        {
            Items = new List<Command>();
        }

        public List<Command> Items { get; private set; }
    }

    /// <summary>Swaps a view (.ascx) into a container.</summary>
    public abstract class CmdSwapContentBase : Command
    {
        protected CmdSwapContentBase(string containerId, string url)
        {
            ContainerId = containerId;
            Url = url;
        }

        public string ContainerId { get; private set; }
        public string Url { get; private set; }
        public ControlCollection Controls { get; private set; }

        internal void Load(Page page)
        {
            Control container = VisualApplet.Find(page, c => c.ID == ContainerId || c.ClientID == ContainerId);
            if (container == null)
                return;
            container.Controls.Clear();
            Control view = page.LoadControl(Url);
            view.ID = container.ID + "_uc";
            container.Controls.Add(view);
            Controls = view.Controls;
        }
    }

    public class CmdSwapView : CmdSwapContentBase
    {
        public CmdSwapView(string containerId, string url) : base(containerId, url) { }
    }

    public class CmdShowMessageBox : Command
    {
        public enum MessageBoxType { Information, Confirmation, Error, Warning, YesNo, YESNO }

        public enum MessageBoxButton { OK, Yes, No, YES, NO, Delete, Continue, Cancel }

        public CmdShowMessageBox(string message, MessageBoxType type, MessageBoxButton[] buttons)
        {
            Message = message;
            Type = type;
            // The buttons given; a yes/no box given only its negative answers gets its "yes" too.
            List<MessageBoxButton> shown = new List<MessageBoxButton>(buttons ?? new MessageBoxButton[0]);
            bool onlyNegative = shown.All(b => b == MessageBoxButton.NO || b == MessageBoxButton.No || b == MessageBoxButton.Cancel);
            if (onlyNegative && type == MessageBoxType.YESNO) shown.Insert(0, MessageBoxButton.YES);
            if (onlyNegative && type == MessageBoxType.YesNo) shown.Insert(0, MessageBoxButton.Yes);
            if (shown.Count == 0) shown.Add(MessageBoxButton.OK);
            Buttons = shown.Distinct().ToArray();
        }

        public string Message { get; private set; }
        public MessageBoxType Type { get; private set; }
        public MessageBoxButton[] Buttons { get; private set; }
    }

    public class CmdSetFocus : Command
    {
        public CmdSetFocus(string controlId) { }
    }

    public class CmdUpdateRecordSuccess : Command { }

    public class CmdChangeGridColumnVisibility : Command
    {
        public CmdChangeGridColumnVisibility(string gridId, string columnId, bool hide)
        {
        }
    }

    public class CmdSetDropDownBoxSelections : Command { }

    public class CmdSetDropDownBoxSelectedValue : Command
    {
        public CmdSetDropDownBoxSelectedValue(string controlId, string value)
        {
            ControlId = controlId;
            Value = value;
        }

        public string ControlId { get; private set; }
        public string Value { get; private set; }

        internal override void Apply(Page page)
        {
            DropDownBox box = VisualApplet.Find(page, c => c.ID == ControlId || c.ClientID == ControlId) as DropDownBox;
            if (box != null) box.SelectedValue = Value;
        }
    }

    public class CmdSetInternalButtonDisabled : Command
    {
        public CmdSetInternalButtonDisabled(string buttonId, bool disabled)
        {
            ButtonId = buttonId;
            Disabled = disabled;
        }

        public string ButtonId { get; private set; }
        public bool Disabled { get; private set; }

        internal override void Apply(Page page)
        {
            Button button = VisualApplet.Find(page, c => c.ID == ButtonId) as Button;
            if (button != null) button.Enabled = !Disabled;
        }
    }

    /// <summary>Sets an attribute (enabled, visible, checked) of a control, found by its ClientID or ID.</summary>
    public class CmdSetControlAttribute : Command
    {
        public CmdSetControlAttribute(string controlClientId, string attribute, object value)
        {
            ControlId = controlClientId;
            Attribute = attribute;
            Value = value;
        }

        public string ControlId { get; private set; }
        public string Attribute { get; private set; }
        public object Value { get; private set; }

        internal override void Apply(Page page)
        {
            WebControlBase control = VisualApplet.Find(page, c => c.ClientID == ControlId || c.ID == ControlId) as WebControlBase;
            if (control == null) return;
            bool on = Convert.ToBoolean(Value);
            switch (Attribute.ToLowerInvariant())
            {
                case "enabled": control.Enabled = on; break;
                case "visible": control.Visible = on; break;
                case "checked": if (control is CheckBox) ((CheckBox)control).Checked = on; break;
            }
        }
    }

    public class CmdSetPageLevelMsg : Command
    {
        public CmdSetPageLevelMsg(string header, string message, bool flag)
        {
            Header = header;
            Message = message;
        }

        public string Header { get; private set; }
        public string Message { get; private set; }
    }

    /// <summary>Base of the commands that change a tree's nodes.</summary>
    public abstract class TreeCommand : Command
    {
        protected TreeCommand(string treeId, string nodeId)
        {
            TreeId = treeId;
            NodeId = nodeId;
        }

        public string TreeId { get; private set; }
        public string NodeId { get; private set; }

        internal override void Apply(Page page)
        {
            Tree tree = VisualApplet.Find(page, c => c.ID == TreeId) as Tree;
            if (tree != null) Apply(page.TreeModel(tree));
        }

        internal abstract void Apply(TreeModel model);
    }

    /// <summary>Removes the node's children, so that they can be added anew.</summary>
    public class CmdResetNode : TreeCommand
    {
        public CmdResetNode(string treeId, string nodeId) : base(treeId, nodeId) { }
        internal override void Apply(TreeModel model) { model.Remove(NodeId, false); model.Messages.Remove(NodeId); }
    }

    public class CmdAddTreeNode : TreeCommand
    {
        public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node) : base(treeId, parentNodeId) { Node = node; }
        public TreeNodeWeb Node { get; private set; }

        internal override void Apply(TreeModel model)
        {
            model.Remove(Node.NodeId, true);
            Node.ParentId = NodeId;
            model.Nodes.Add(Node);
        }
    }

    public class CmdTreeSelectNode : TreeCommand
    {
        public CmdTreeSelectNode(string treeId, string nodeId) : base(treeId, nodeId) { }
        internal override void Apply(TreeModel model) { model.Selected = NodeId; }
    }

    public class CmdTreeDeleteNode : TreeCommand
    {
        public CmdTreeDeleteNode(string treeId, string nodeId) : base(treeId, nodeId) { }
        internal override void Apply(TreeModel model) { model.Remove(NodeId, true); }
    }

    public class CmdTreeSetNodeText : TreeCommand
    {
        public CmdTreeSetNodeText(string treeId, string nodeId, string text) : base(treeId, nodeId) { Text = text; }
        public string Text { get; private set; }

        internal override void Apply(TreeModel model)
        {
            foreach (TreeNodeWeb node in model.Nodes.Where(n => n.NodeId == NodeId)) node.Text = Text;
        }
    }

    public class CmdTreeSetNodeMessage : TreeCommand
    {
        public CmdTreeSetNodeMessage(string treeId, string nodeId, string message) : base(treeId, nodeId) { Message = message; }
        public string Message { get; private set; }
        internal override void Apply(TreeModel model) { model.Messages[NodeId] = Message; }
    }

    public class CmdTreeReplaceNode : TreeCommand
    {
        public CmdTreeReplaceNode(string treeId, string nodeId, TreeNodeWeb node) : base(treeId, nodeId) { Node = node; }
        public TreeNodeWeb Node { get; private set; }

        internal override void Apply(TreeModel model)
        {
            int index = model.Nodes.FindIndex(n => n.NodeId == NodeId);
            if (index < 0) return;
            Node.ParentId = model.Nodes[index].ParentId;
            model.Nodes[index] = Node;
        }
    }
}
