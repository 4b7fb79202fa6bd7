// Stand-in for the Welririx web controls: every control renders plain HTML with name = its ClientID; buttons,
// menu commands and tree nodes are submit buttons naming the event (the applet method) and its argument.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core.Data;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A control whose value is bound to a component property ("Component.Property").</summary>
    public interface IBinding
    {
        string Bind { get; set; }
        string Moniker { get; set; }
        object Value { get; set; }
    }

    /// <summary>A control that posts a value, kept in ControlValues under its ClientID.</summary>
    public interface IValueControl
    {
        object Value { get; set; }
        string ValidationMessage { get; set; }
        void ReadPosted(NameValueCollection form);
    }

    public abstract class WebControlBase : Control
    {
        protected WebControlBase()
        {
            Enabled = true;
        }

        public string Caption { get; set; }
        public bool Enabled { get; set; }

        /// <summary>The component property the control shows ("Component.Property"), and the component's moniker.</summary>
        public string Bind { get { return bind ?? ""; } set { bind = value; } }
        public string Moniker { get { return moniker ?? ""; } set { moniker = value; } }
        private string bind;
        private string moniker;
        public bool IsVisible { set { Visible = value; } }
        public string ValidationMessage { get; set; }

        protected static string Encode(object text)
        {
            return HttpUtility.HtmlEncode(Convert.ToString(text, CultureInfo.InvariantCulture));
        }

        protected static string EventValue(string method, string source, string argument)
        {
            return Encode(method + "|" + source + "|" + argument);
        }

        /// <summary>A submit button that calls the applet method.</summary>
        protected static void WriteEventButton(HtmlTextWriter writer, string text, string method, string source, string argument, bool enabled)
        {
            writer.Write("<button type=\"submit\" name=\"__event\" value=\"{0}\"{1}>{2}</button>",
                EventValue(method, source, argument), enabled ? "" : " disabled=\"disabled\"", Encode(text));
        }

        protected void WriteCaption(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Caption))
                writer.Write("<label for=\"{0}\">{1}</label> ", ClientID, Encode(Caption));
        }

        protected void WriteValidation(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ValidationMessage))
                writer.Write(" <span class=\"validation\">{0}</span>", Encode(ValidationMessage));
        }

        protected string Disabled { get { return Enabled ? "" : " disabled=\"disabled\""; } }
    }

    public class EditBox : WebControlBase, IValueControl, IBinding
    {
        public EditBox()
        {
            FormatType = "General";
        }

        public string Text { get; set; }
        public string FormatType { get; set; }
        public bool Required { get; set; }

        /// <summary>The applet methods its lookup button and its change button call (the source is this box).</summary>
        public string LookupEvent { get; set; }
        public string ChangeEvent { get; set; }

        public object Value
        {
            get { return Text; }
            set
            {
                if (value is DateTime && (DateTime)value == DateTime.MinValue)
                    Text = "";
                else if (value is DateTime)
                    Text = ((DateTime)value).ToString(FormatType == "DateTime" ? "yyyy-MM-dd HH:mm" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
                else
                    Text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public void ReadPosted(NameValueCollection form)
        {
            if (form[ClientID] != null) Text = form[ClientID];
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<span class=\"field\">");
            WriteCaption(writer);
            writer.Write("<input type=\"text\" id=\"{0}\" name=\"{0}\" value=\"{1}\"{2}/>", ClientID, Encode(Text), Enabled ? "" : " readonly=\"readonly\"");
            if (!string.IsNullOrEmpty(LookupEvent))
                WriteEventButton(writer, "...", LookupEvent, ClientID, "", Enabled);
            if (!string.IsNullOrEmpty(ChangeEvent))
                WriteEventButton(writer, "Apply", ChangeEvent, ClientID, "", Enabled);
            WriteValidation(writer);
            writer.Write("</span>");
        }
    }

    public class CheckBox : WebControlBase, IValueControl, IBinding
    {
        public bool Checked { get; set; }
        public string ChangeEvent { get; set; }

        public object Value
        {
            get { return Checked; }
            set { Checked = value is bool ? (bool)value : "Y".Equals(value) || "true".Equals(Convert.ToString(value), StringComparison.OrdinalIgnoreCase); }
        }

        public void ReadPosted(NameValueCollection form)
        {
            Checked = form[ClientID] == "Y";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<span class=\"field\">");
            if (Enabled)
                writer.Write("<input type=\"checkbox\" id=\"{0}\" name=\"{0}\" value=\"Y\"{1}/>", ClientID, Checked ? " checked=\"checked\"" : "");
            else
                writer.Write("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/><input type=\"checkbox\" id=\"{0}\" disabled=\"disabled\"{2}/>", ClientID, Checked ? "Y" : "N", Checked ? " checked=\"checked\"" : "");
            WriteCaption(writer);
            if (!string.IsNullOrEmpty(ChangeEvent))
                WriteEventButton(writer, "Apply", ChangeEvent, ClientID, "", Enabled);
            writer.Write("</span>");
        }
    }

    public class RadioButton : WebControlBase
    {
    }

    public class Label : WebControlBase
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<span id=\"{0}\">{1}</span>", ClientID, Encode(Text));
        }
    }

    public class DropDownItem : Control
    {
        public DropDownItem()
        {
        }

        public DropDownItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class DropDownBox : WebControlBase, IValueControl, IBinding
    {
        private readonly List<DropDownItem> items = new List<DropDownItem>();

        public List<DropDownItem> Items { get { return items; } }
        public string SelectedValue { get; set; }
        public string ChangeEvent { get; set; }

        public string SelectedText
        {
            set
            {
                DropDownItem item = items.FirstOrDefault(i => i.Text == value);
                SelectedValue = item == null ? value : item.Value;
            }
        }

        public object Value
        {
            get { return SelectedValue; }
            set { SelectedValue = Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        protected override void AddParsedSubObject(object obj)
        {
            if (obj is DropDownItem) items.Add((DropDownItem)obj);
        }

        public void ReadPosted(NameValueCollection form)
        {
            if (form[ClientID] != null) SelectedValue = form[ClientID];
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<span class=\"field\">");
            WriteCaption(writer);
            writer.Write("<select id=\"{0}\" name=\"{0}\"{1}>", ClientID, Disabled);
            foreach (DropDownItem item in items)
                writer.Write("<option value=\"{0}\"{1}>{2}</option>", Encode(item.Value), item.Value == SelectedValue ? " selected=\"selected\"" : "", Encode(item.Text));
            writer.Write("</select>");
            if (!string.IsNullOrEmpty(ChangeEvent))
                WriteEventButton(writer, "Apply", ChangeEvent, ClientID, "", Enabled);
            writer.Write("</span>");
        }
    }

    public class GroupBox : WebControlBase
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<fieldset id=\"{0}\"><legend>{1}</legend>", ClientID, Encode(Text));
            RenderChildren(writer);
            writer.Write("</fieldset>");
        }
    }

    public class Splitter : WebControlBase
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\">", ClientID);
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    public class Drawer : WebControlBase { }

    public class Container : WebControlBase { }

    /// <summary>The place a view (.ascx) is swapped into.</summary>
    public class UserControlContainer : WebControlBase
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"{0}\">", ClientID);
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    public class MenuCommand : WebControlBase
    {
        public MenuCommand()
        {
        }

        public MenuCommand(string text, string handlerMethodName)
        {
            Text = text;
            Handler = handlerMethodName;
        }

        public string Text { get; set; }
        public string Handler { get; set; }

        internal void Render(HtmlTextWriter writer, string source, string argument)
        {
            WriteEventButton(writer, Text, Handler, source, argument, Enabled);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            Render(writer, ClientID, "");
        }
    }

    public class Button : WebControlBase
    {
        public enum PredefinedButtons { None, Action }

        private readonly List<MenuCommand> contextMenu = new List<MenuCommand>();

        public string Text { get; set; }
        public string Event { get; set; }
        public PredefinedButtons PredefinedType { get; set; }
        public bool ValidatesPageControls { get; set; }
        public List<MenuCommand> ContextMenu { get { return contextMenu; } }

        protected override void AddParsedSubObject(object obj)
        {
            if (obj is MenuCommand) contextMenu.Add((MenuCommand)obj);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<span class=\"button\" id=\"{0}\">", ClientID);
            if (!string.IsNullOrEmpty(Event))
                WriteEventButton(writer, Text, Event, ClientID, "", Enabled);
            else if (!string.IsNullOrEmpty(Text) || PredefinedType != PredefinedButtons.None)
                writer.Write("<b>{0}:</b>", Encode((Text ?? PredefinedType.ToString()).TrimEnd(':')));
            foreach (MenuCommand command in contextMenu)
                command.Render(writer, ClientID, "");
            writer.Write("</span> ");
        }
    }

    /// <summary>The buttons of a navigation bar, in order.</summary>
    public class ButtonList : IEnumerable
    {
        private readonly NavigationBar bar;
        internal readonly List<Button> Buttons = new List<Button>();

        internal ButtonList(NavigationBar bar)
        {
            this.bar = bar;
        }

        public void RemoveAt(int index) { bar.Controls.Remove(Buttons[index]); Buttons.RemoveAt(index); }

        public void AddButtonAt(int index, Button button)
        {
            Buttons.Insert(Math.Min(index, Buttons.Count), button);
            bar.Controls.Add(button);
        }

        public IEnumerator GetEnumerator() { return Buttons.GetEnumerator(); }
    }

    public class NavigationBar : WebControlBase
    {
        public NavigationBar()
        {
            Items = new ButtonList(this);
        }

        public ButtonList Items { get; private set; }

        /// <summary>What the bar shows (kept between events): a button's id, text, event, type and menu.</summary>
        internal List<string[]> Describe()
        {
            return Items.Buttons.Select(b => new[] { b.ID, b.Text, b.Event, b.PredefinedType.ToString() }
                .Concat(b.ContextMenu.SelectMany(m => new[] { m.Text, m.Handler })).ToArray()).ToList();
        }

        internal void Restore(List<string[]> buttons)
        {
            foreach (Button button in Items.Buttons.ToList())
                Controls.Remove(button);
            Items.Buttons.Clear();
            foreach (string[] d in buttons)
            {
                Button button = new Button { ID = d[0], Text = d[1], Event = d[2], PredefinedType = (Button.PredefinedButtons)Enum.Parse(typeof(Button.PredefinedButtons), d[3]) };
                for (int i = 4; i < d.Length; i += 2)
                    button.ContextMenu.Add(new MenuCommand(d[i], d[i + 1]));
                Items.AddButtonAt(Items.Buttons.Count, button);
            }
        }

        protected override void AddedControl(Control control, int index)
        {
            base.AddedControl(control, index);
            if (control is Button && !Items.Buttons.Contains((Button)control))
                Items.Buttons.Add((Button)control);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"navbar\" id=\"{0}\">", ClientID);
            foreach (Button button in Items.Buttons)
                button.RenderControl(writer);
            writer.Write("</div>");
        }
    }

    /// <summary>A from/to pair of edit boxes; its value is the range itself.</summary>
    public class SearchRange : WebControlBase, IValueControl
    {
        public SearchRange()
        {
            Items = new List<EditBox>();
        }

        public List<EditBox> Items { get; private set; }
        public object Value { get { return this; } set { } }
        public void ReadPosted(NameValueCollection form) { }

        protected override void AddParsedSubObject(object obj)
        {
            base.AddParsedSubObject(obj);
            if (obj is EditBox) Items.Add((EditBox)obj);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<span class=\"range\">");
            WriteCaption(writer);
            RenderChildren(writer);
            writer.Write("</span>");
        }
    }

    public class GridColumn : WebControlBase
    {
        public string Text { get; set; }
        public string DataField { get; set; }
        public DataType DataType { get; set; }
        public bool HideAlways { get; set; }
        public Grid ParentGrid { get { return Parent as Grid; } }
        public string Field { get { return DataField ?? ID; } }

        /// <summary>The applet method a cell's button calls with the row's key.</summary>
        public string ZoomEvent { get; set; }
    }

    /// <summary>A table of rows from its state's data source; a row is chosen with its check box.</summary>
    public class Grid : WebControlBase, IValueControl
    {
        private GridState state;

        public List<GridColumn> Columns { get { return Controls.OfType<GridColumn>().ToList(); } }
        public GridState State { get { return state ?? (state = new GridState(this)); } }
        public string EmptyMessage { get; set; }
        public object Value { get { return State; } set { } }

        /// <summary>The applet method a row's delete button calls (the key goes to DeletedKeys).</summary>
        public string DeleteEvent { get; set; }

        /// <summary>Editable grid: the methods that take the new row (AddedRows) and the changed rows (UpdatedRows).</summary>
        public string AddEvent { get; set; }
        public string EditEvent { get; set; }

        public void AddData(DataTable data) { State.AddData(new DataView(data)); }

        public void ReadPosted(NameValueCollection form)
        {
            State.Select(form.GetValues(ClientID));
            if (string.IsNullOrEmpty(AddEvent)) return;
            List<GridColumn> columns = Columns;
            GridState.GridRow added = new GridState.GridRow();
            bool any = false;
            foreach (GridColumn column in columns)
            {
                string value = column == columns[0] ? "N" + Guid.NewGuid().ToString("N").Substring(0, 8) : form[ClientID + "$new$" + column.ID];
                any |= column != columns[0] && !string.IsNullOrEmpty(value);
                added.Cells.Add(column.ID, value);
            }
            State.AddedRows = any ? new[] { added } : new GridState.GridRow[0];
            List<GridState.GridRow> rows = State.Rows;
            List<GridState.GridRow> updated = new List<GridState.GridRow>();
            for (int i = 0; i < rows.Count; i++)
            {
                GridState.GridRow row = new GridState.GridRow();
                foreach (GridColumn column in columns)
                    row.Cells.Add(column.ID, column == columns[0] ? Convert.ToString(rows[i].Key, CultureInfo.InvariantCulture) : form[ClientID + "$r" + i + "$" + column.ID]);
                updated.Add(row);
            }
            State.UpdatedRows = updated;
        }

        private static string Display(object value)
        {
            if (value is DateTime)
                return ((DateTime)value).ToString(((DateTime)value).TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            List<GridColumn> shown = Columns.Where(c => !c.HideAlways).ToList();
            bool editable = !string.IsNullOrEmpty(AddEvent);
            bool sortable = State.DataSource is Welririx.Core.Data.Paging.DataViewPager;
            writer.Write("<table class=\"grid\" id=\"{0}\"><tr><th></th>", ClientID);
            foreach (GridColumn column in shown)
            {
                writer.Write("<th>");
                if (sortable)
                    WriteEventButton(writer, column.Text ?? column.ID, "__sort", ClientID, column.Field, true);
                else
                    writer.Write(Encode(column.Text ?? column.ID));
                writer.Write("</th>");
            }
            writer.Write("</tr>");
            List<GridState.GridRow> rows = State.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                string key = Convert.ToString(rows[i].Key, CultureInfo.InvariantCulture);
                writer.Write("<tr data-key=\"{0}\"><td><input type=\"checkbox\" name=\"{1}\" value=\"{2}\"{3}/></td>", Encode(key), ClientID, i,
                    State.IsSelected(i) ? " checked=\"checked\"" : "");
                foreach (GridColumn column in shown)
                {
                    string value = Display(rows[i].Cells[column.ID].Value);
                    writer.Write("<td>");
                    if (editable && column != Columns[0])
                        writer.Write("<input type=\"text\" name=\"{0}$r{1}${2}\" value=\"{3}\"/>", ClientID, i, column.ID, Encode(value));
                    else if (!string.IsNullOrEmpty(column.ZoomEvent) && value.Length > 0)
                        WriteEventButton(writer, value, column.ZoomEvent, ClientID, key, true);
                    else
                        writer.Write(Encode(value));
                    writer.Write("</td>");
                }
                if (!string.IsNullOrEmpty(DeleteEvent))
                {
                    writer.Write("<td>");
                    WriteEventButton(writer, "Delete", DeleteEvent, ClientID, key, true);
                    writer.Write("</td>");
                }
                writer.Write("</tr>");
            }
            if (rows.Count == 0 && !string.IsNullOrEmpty(EmptyMessage))
                writer.Write("<tr><td colspan=\"{0}\" class=\"empty\">{1}</td></tr>", shown.Count + 1, Encode(EmptyMessage));
            if (editable)
            {
                writer.Write("<tr class=\"new\"><td></td>");
                foreach (GridColumn column in shown)
                    writer.Write(column == Columns[0] ? "<td></td>" : "<td><input type=\"text\" name=\"{0}$new${1}\" value=\"\"/></td>", ClientID, column.ID);
                writer.Write("<td>");
                WriteEventButton(writer, "Add", AddEvent, ClientID, "", true);
                WriteEventButton(writer, "Save changes", EditEvent, ClientID, "", true);
                writer.Write("</td></tr>");
            }
            writer.Write("</table>");
        }
    }

    /// <summary>The client state of a grid: its data, the rows the user selected, added, changed or deleted.</summary>
    public class GridState
    {
        public class GridCell
        {
            public object Value { get; set; }
        }

        public class GridCellList
        {
            private readonly Dictionary<string, GridCell> cells = new Dictionary<string, GridCell>();
            private readonly List<GridCell> ordered = new List<GridCell>();

            internal void Add(string columnId, object value)
            {
                GridCell cell = new GridCell { Value = value };
                cells[columnId] = cell;
                ordered.Add(cell);
            }

            public GridCell this[int index] { get { return ordered[index]; } }
            public GridCell this[string columnId] { get { return cells[columnId]; } }
        }

        public class GridRow
        {
            public GridRow()
            {
                Cells = new GridCellList();
            }

            public object Key { get; internal set; }
            public GridCellList Cells { get; private set; }
        }

        private readonly Grid grid;
        private readonly List<int> selected = new List<int>();

        public GridState(Grid grid)
        {
            this.grid = grid;
            DeletedKeys = new ArrayList();
        }

        private object dataSource;

        public string ID { get { return grid.ClientID; } }

        /// <summary>The rows shown; new rows drop the selection.</summary>
        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; selected.Clear(); }
        }

        internal bool IsSelected(int index) { return selected.Contains(index); }

        /// <summary>The data source's rows, a cell a column (by its field); the key is the first column's.</summary>
        public List<GridRow> Rows
        {
            get
            {
                List<GridRow> rows = new List<GridRow>();
                IEnumerable items = DataSource is DataTable ? ((DataTable)DataSource).DefaultView : DataSource as IEnumerable;
                if (items == null) return rows;
                foreach (object item in items)
                {
                    GridRow row = new GridRow();
                    foreach (GridColumn column in grid.Columns)
                        row.Cells.Add(column.ID, FieldOf(item, column.Field));
                    row.Key = grid.Columns.Count > 0 ? row.Cells[0].Value : null;
                    rows.Add(row);
                }
                return rows;
            }
        }

        private static object FieldOf(object item, string field)
        {
            if (item is DataRowView)
                return ((DataRowView)item).Row.Table.Columns.Contains(field) ? ((DataRowView)item)[field] : null;
            System.Reflection.PropertyInfo property = item.GetType().GetProperty(field);
            return property == null ? null : property.GetValue(item, null);
        }

        internal void Select(string[] indexes)
        {
            selected.Clear();
            if (indexes != null)
                selected.AddRange(indexes.Select(i => int.Parse(i, CultureInfo.InvariantCulture)));
        }

        public object SelectedKey { get { return SelectedRows.Select(r => r.Key).FirstOrDefault(); } }

        public List<GridRow> SelectedRows
        {
            get
            {
                List<GridRow> rows = Rows;
                return selected.Where(i => i < rows.Count).Select(i => rows[i]).ToList();
            }
        }

        public ICollection UpdatedRows { get; internal set; }
        public IEnumerable AddedRows { get; internal set; }
        public IList DeletedKeys { get; private set; }
        public GridColumnList Columns { get { return new GridColumnList(grid); } }
        public Welririx.Core.Result Refresh(bool x) { return Welririx.Core.Result.Success; }
        public void AddData(object data) { DataSource = data; }
        public void ClearSelections() { selected.Clear(); }
    }

    public class GridColumnList : IEnumerable
    {
        private readonly Grid grid;

        internal GridColumnList(Grid grid)
        {
            this.grid = grid;
        }

        public GridColumn this[int index] { get { return grid.Columns[index]; } }
        public GridColumn this[string id] { get { return grid.Columns.First(c => c.ID == id); } }
        public IEnumerator GetEnumerator() { return grid.Columns.GetEnumerator(); }
    }

    /// <summary>Places a child applet (by moniker) with the view that holds this control, as the view is shown.</summary>
    public class AppletHost : WebControlBase
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page page = Page as Page;
            if (page != null && page.Applet != null && page.Applet.FindChild(Moniker) == null)
                page.Applet.AddChildAppletEx(null, Moniker, ClientID, null);
        }

        protected override void Render(HtmlTextWriter writer)
        {
        }
    }

    /// <summary>The value of a Tree: the node an event concerns.</summary>
    public class TreeSelectionState
    {
        public TreeSelectionState(string actionNodeId)
        {
            ActionNodeId = actionNodeId;
        }

        public string ActionNodeId { get; private set; }
    }

    public class TreeNodeWeb
    {
        public TreeNodeWeb(string nodeId, string text)
        {
            NodeId = nodeId;
            Text = text;
            ContextMenu = new List<MenuCommand>();
        }

        public string NodeId { get; private set; }
        public string Text { get; set; }
        public string ParentId { get; internal set; }
        public bool IsSortedByText { get; set; }
        public bool MightHaveChildren { get; set; }
        public string ToolTip { get; set; }
        public string IconUrl { get; set; }
        public List<MenuCommand> ContextMenu { get; private set; }
    }

    /// <summary>The nodes a tree shows; kept in the applet's state between events.</summary>
    public class TreeModel
    {
        public readonly List<TreeNodeWeb> Nodes = new List<TreeNodeWeb>();
        public string Selected;
        public readonly Dictionary<string, string> Messages = new Dictionary<string, string>();

        public void Remove(string nodeId, bool itself)
        {
            foreach (TreeNodeWeb child in Nodes.Where(n => n.ParentId == nodeId).ToList())
                Remove(child.NodeId, true);
            if (itself) Nodes.RemoveAll(n => n.NodeId == nodeId);
        }
    }

    public class Tree : WebControlBase, IValueControl
    {
        public string SelectEvent { get; set; }
        public string ExpandEvent { get; set; }
        internal TreeModel Model { get; set; }

        public object Value { get; set; }

        public void ReadPosted(NameValueCollection form)
        {
            Value = new TreeSelectionState(form[ClientID]);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            TreeModel model = Model ?? new TreeModel();
            writer.Write("<div class=\"tree\" id=\"{0}\"><input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>", ClientID, Encode(model.Selected));
            RenderNodes(writer, model, model.Nodes.Where(n => !model.Nodes.Any(p => p.NodeId == n.ParentId)).ToList(), false);
            writer.Write("</div>");
        }

        private void RenderNodes(HtmlTextWriter writer, TreeModel model, List<TreeNodeWeb> nodes, bool sorted)
        {
            if (nodes.Count == 0) return;
            if (sorted) nodes = nodes.OrderBy(n => n.Text, StringComparer.OrdinalIgnoreCase).ToList();
            writer.Write("<ul>");
            foreach (TreeNodeWeb node in nodes)
            {
                List<TreeNodeWeb> children = model.Nodes.Where(n => n.ParentId == node.NodeId).ToList();
                writer.Write("<li class=\"node{0}\" data-node=\"{1}\" title=\"{2}\">", node.NodeId == model.Selected ? " selected" : "", Encode(node.NodeId), Encode(node.ToolTip));
                if (node.MightHaveChildren && children.Count == 0)
                    WriteEventButton(writer, "+", ExpandEvent, ClientID, node.NodeId, true);
                if (node.IconUrl == "checked")
                    writer.Write("[default] ");
                WriteEventButton(writer, node.Text, SelectEvent, ClientID, node.NodeId, true);
                foreach (MenuCommand command in node.ContextMenu)
                    command.Render(writer, ClientID, node.NodeId);
                string message;
                if (model.Messages.TryGetValue(node.NodeId, out message))
                    writer.Write(" <span class=\"message\">{0}</span>", Encode(message));
                RenderNodes(writer, model, children, node.IsSortedByText);
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }
    }
}
