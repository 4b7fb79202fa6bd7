// Stand-in for the Welririx page: binds its applet, rebuilds the swapped views, reads the posted values, calls
// the applet method an event names, applies the commands it issued, and renders. Plus the start handler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.ServerApplication;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Controls
{
    public class Page : System.Web.UI.Page
    {
        private readonly StringBuilder messages = new StringBuilder();

        public Page()
        {
            Commands = new CommandList();
        }

        public string HeaderTitle { get; set; }
        public CommandList Commands { get; private set; }

        /// <summary>The applet whose page this is.</summary>
        public VisualApplet Applet { get; private set; }

        public Result AddCommand(Command command)
        {
            Commands.Items.Add(command);
            return Result.Success;
        }

        internal TreeModel TreeModel(Tree tree)
        {
            string key = "Welririx.Tree." + tree.ClientID;
            TreeModel model = Applet.GetStateValue(key) as TreeModel;
            if (model == null)
                Applet.SaveStateValue(key, model = new TreeModel());
            return model;
        }

        private bool IsEvent { get { return Request.HttpMethod == "POST" && Request.Form["__event"] != null; } }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnableViewState = false;
            string id = (Context.Items["Welririx.Applet"] as string) ?? Request.QueryString["aid"];
            VisualApplet applet;
            lock (VisualApplet.Applets)
                VisualApplet.Applets.TryGetValue(id ?? "", out applet);
            if (applet == null)
                throw new HttpException(404, "No applet " + id);
            Applet = applet;
            if (IsEvent)
                applet.VContext = new ViewContext();
            Attach(applet);
            foreach (var swap in applet.Swaps.ToList())
                new CmdSwapView(swap.Key, swap.Value).Load(this);
            foreach (DropDownBox box in VisualApplet.All<DropDownBox>(this))
            {
                List<DropDownItem> items = applet.GetStateValue("Welririx.Items." + box.ClientID) as List<DropDownItem>;
                if (items != null) { box.Items.Clear(); box.Items.AddRange(items); }
            }
            foreach (NavigationBar bar in VisualApplet.All<NavigationBar>(this))
            {
                List<string[]> buttons = applet.GetStateValue("Welririx.NavBar." + bar.ClientID) as List<string[]>;
                if (buttons != null) bar.Restore(buttons);
            }
        }

        private void Attach(VisualApplet applet)
        {
            applet.Page = this;
            foreach (VisualApplet child in applet.Children.Where(c => c.ContainerId != null))
            {
                child.VContext = applet.VContext;
                Attach(child);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (Grid grid in VisualApplet.All<Grid>(this))
                grid.State.DataSource = Applet.GetStateValue("Welririx.Grid." + grid.ClientID);
            Result result = null;
            try
            {
                if (IsEvent)
                {
                    foreach (IValueControl control in VisualApplet.All<Control>(this).OfType<IValueControl>())
                    {
                        control.ReadPosted(Request.Form);
                        Applet.ControlValues[((Control)control).ClientID] = control.Value;
                    }
                    BindIn();
                    string[] parts = Request.Form["__event"].Split('|');
                    string argument = parts.Length > 2 ? parts[2] : null;
                    Applet.VContext.SourceID = parts.Length > 1 ? parts[1] : null;
                    Control source = VisualApplet.Find(this, c => c.ClientID == Applet.VContext.SourceID);
                    if (source is Grid && argument != "" && parts[0] != "__sort")
                        ((Grid)source).State.DeletedKeys.Add(argument);
                    if (source is Tree)
                    {
                        Applet.ControlValues[source.ClientID] = new TreeSelectionState(argument);
                        if (parts[0] != ((Tree)source).ExpandEvent)
                            TreeModel((Tree)source).Selected = argument;
                    }
                    VisualApplet target = Target(source) ?? Applet;
                    target.RunRetrieveState();
                    if (parts[0] == "__sort")
                    {
                        Welririx.Core.Data.Paging.DataViewPager pager = ((Grid)source).State.DataSource as Welririx.Core.Data.Paging.DataViewPager;
                        if (pager != null) pager.Sort(argument);
                    }
                    else if (parts[0] == "__msgbox")
                    {
                        EventDelegate callback = Applet.MessageBoxCallback;
                        Applet.MessageBoxCallback = null;
                        if (callback != null) result = callback(argument);
                    }
                    else
                        result = target.Invoke(parts[0], argument);
                    target.RunSaveState();
                }
                else
                {
                    foreach (IValueControl control in VisualApplet.All<Control>(this).OfType<IValueControl>())
                        if (Applet.ControlValues.Contains(((Control)control).ClientID))
                            control.Value = Applet.ControlValues[((Control)control).ClientID];
                    if (!Applet.Loaded)
                        result = Applet.RunInitialLoad();
                    else if (Applet.PendingClose != null)
                    {
                        object[] pending = Applet.PendingClose;
                        Applet.PendingClose = null;
                        result = ((EventDelegate)pending[0])((object[])pending[1]);
                    }
                }
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                Console.Error.WriteLine(ex);
                result = new Result(-1, ResultSeverity.Error, ex);
            }
            if (result != null && result.Exception != null)
                Console.Error.WriteLine(result.Exception);
            if (result != null && (result.HasFailed || result.Severity == ResultSeverity.Info || result.Severity == ResultSeverity.Warning))
                AddCommand(new CmdShowMessageBox(result.Message, result.HasFailed ? CmdShowMessageBox.MessageBoxType.Error : CmdShowMessageBox.MessageBoxType.Information, null));
            VisualApplet show = Context.Items["Welririx.Show"] as VisualApplet;
            if (show != null && show != Applet)
                Response.Redirect(show.ViewUrl + "?aid=" + show.Id, true);
            bool closed;
            lock (VisualApplet.Applets)
                closed = !VisualApplet.Applets.ContainsKey(Applet.Id);
            if (show == null && closed)
                Response.Redirect("~/", true);
        }

        /// <summary>The contained child applet whose view holds the control, if any.</summary>
        private VisualApplet Target(Control source)
        {
            for (Control c = source; c != null; c = c.Parent)
            {
                VisualApplet child = Applet.Children.FirstOrDefault(a => a.ContainerId != null && (a.ContainerId == c.ClientID || a.ContainerId == c.ID));
                if (child != null) return child;
            }
            return null;
        }

        private static object Component(VisualApplet applet, string id)
        {
            object component = applet.CompList.GetByID(id);
            foreach (VisualApplet child in applet.Children)
                component = component ?? Component(child, id);
            return component;
        }

        private PropertyInfo Bound(IBinding control, out object component)
        {
            component = null;
            if (string.IsNullOrEmpty(control.Bind) || control.Bind.IndexOf('.') < 0) return null;
            string[] parts = control.Bind.Split('.');
            component = Component(Applet, parts[0]);
            return component == null ? null : component.GetType().GetProperty(parts[1]);
        }

        /// <summary>The posted values go back into the components the controls are bound to.</summary>
        private void BindIn()
        {
            foreach (IBinding control in VisualApplet.All<Control>(this).OfType<IBinding>())
            {
                object component;
                PropertyInfo property = Bound(control, out component);
                if (property == null || !property.CanWrite || control.Value == null)
                    continue;
                Type type = property.PropertyType;
                if (control.Value is string && type != typeof(string))
                {
                    string text = ((string)control.Value).Trim();
                    if (text.Length == 0)
                        property.SetValue(component, type.IsValueType ? Activator.CreateInstance(type) : null, null);
                    else
                        property.SetValue(component, type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture), null);
                }
                else
                    property.SetValue(component, Convert.ChangeType(control.Value, type, System.Globalization.CultureInfo.InvariantCulture), null);
            }
        }

        /// <summary>Bound controls take their values from their components.</summary>
        private void BindOut()
        {
            foreach (IBinding control in VisualApplet.All<Control>(this).OfType<IBinding>())
            {
                object component;
                PropertyInfo property = Bound(control, out component);
                Welririx.Core.Business.BusinessComponent business = component as Welririx.Core.Business.BusinessComponent;
                if (property != null && (business == null || business.State != "new"))
                    control.Value = property.GetValue(component, null);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            BindOut();
            foreach (Command command in Commands.Items)
            {
                command.Apply(this);
                CmdShowMessageBox box = command as CmdShowMessageBox;
                if (box != null)
                {
                    messages.AppendFormat("<div class=\"messagebox {0}\"><p>{1}</p>", box.Type, HttpUtility.HtmlEncode(box.Message));
                    foreach (CmdShowMessageBox.MessageBoxButton button in box.Buttons)
                        messages.AppendFormat("<button type=\"submit\" name=\"__event\" value=\"__msgbox||{0}\">{0}</button>", button);
                    messages.Append("</div>");
                }
                if (command is CmdUpdateRecordSuccess)
                    messages.Append("<div class=\"pagemessage\">The record was updated.</div>");
                CmdSetPageLevelMsg message = command as CmdSetPageLevelMsg;
                if (message != null)
                    messages.AppendFormat("<div class=\"pagemessage\"><b>{0}</b> {1}</div>", HttpUtility.HtmlEncode(message.Header), HttpUtility.HtmlEncode(message.Message));
            }
            foreach (Grid grid in VisualApplet.All<Grid>(this))
                Applet.SaveStateValue("Welririx.Grid." + grid.ClientID, grid.State.DataSource);
            foreach (DropDownBox box in VisualApplet.All<DropDownBox>(this))
                Applet.SaveStateValue("Welririx.Items." + box.ClientID, box.Items.ToList());
            foreach (NavigationBar bar in VisualApplet.All<NavigationBar>(this))
                Applet.SaveStateValue("Welririx.NavBar." + bar.ClientID, bar.Describe());
            foreach (Tree tree in VisualApplet.All<Tree>(this))
                tree.Model = TreeModel(tree);
            HeaderTitle = HeaderTitle ?? Applet.GetStateValue<string>("Welririx.Title") ?? Applet.WindowTitle ?? Title;
            Applet.SaveStateValue("Welririx.Title", HeaderTitle);
            if (Form != null)
            {
                Form.Action = Applet.ViewUrl + "?aid=" + Applet.Id;
                Form.Controls.AddAt(0, new LiteralControl("<h1>" + HttpUtility.HtmlEncode(HeaderTitle) + "</h1>" + messages));
            }
            Title = HeaderTitle;
        }
    }

    /// <summary>The page of an info viewer: its fields are read-only until Edit.</summary>
    public class InfoViewerPage : Page
    {
        public static void InitControlForInfoViewer(Control control)
        {
            Page page = control.Page as Page;
            InfoViewerApplet viewer = page == null ? null : page.Applet as InfoViewerApplet;
            WebControlBase field = control as WebControlBase;
            if (field != null && viewer != null && !viewer.Editing)
                field.Enabled = false;
        }
    }
}

namespace Welririx.UI.Web
{
    /// <summary>
    /// The start: creates the applet (?applet=moniker, default the DefaultApplet setting) with the InitView
    /// arguments (?arg=...) and shows the page it opened.
    /// </summary>
    public class StartHandler : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string moniker = context.Request.QueryString["applet"] ?? Settings.Get("DefaultApplet", null);
            string[] args = context.Request.QueryString.GetValues("arg") ?? new string[0];
            VisualApplet applet = VisualApplet.Start(moniker, null, args);
            context.Items["Welririx.Applet"] = applet.Id;
            context.Server.Transfer(applet.ViewUrl + "?aid=" + applet.Id, false);
        }
    }
}
