// Stand-in for the Welririx applet framework: applets are the controllers. The framework creates one by its
// moniker, calls SetDefaultValues, then InitView(args), which opens a page; when the page first shows,
// InitialLoad runs; every later event of the page calls a public applet method by name. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.Core.ServerApplication;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Control = System.Web.UI.Control;

namespace Welririx.UI.Web.Events
{
    public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
    public enum PageValidationMode { Client, LockFields }

    /// <summary>A handle to a child applet.</summary>
    public class VisualDelegate
    {
        internal VisualDelegate(VisualApplet applet)
        {
            Applet = applet;
        }

        internal VisualApplet Applet { get; private set; }
        public string AppletID { get { return Applet.Id; } }
        public string Moniker { get { return Applet.GetType().FullName; } }
    }

    /// <summary>What the applet sees of the current request.</summary>
    public class ViewContext
    {
        public ViewContext()
        {
            ControlValues = new Hashtable();
        }

        public string AppPath { get { return (HttpRuntime.AppDomainAppVirtualPath ?? "").TrimEnd('/'); } }
        public IDictionary ControlValues { get; internal set; }
        public string SourceID { get; internal set; }
    }

    /// <summary>The applet's business components, by id.</summary>
    public class ComponentList
    {
        private readonly Dictionary<string, object> components = new Dictionary<string, object>();
        private readonly VisualApplet owner;

        internal ComponentList(VisualApplet owner)
        {
            this.owner = owner;
        }

        public void Add(object component, string id) { components[id] = component; }
        public void Add(string moniker, string id) { components[id] = ComponentFactory.Create(moniker, owner.CurrentUser); }
        public Result Clear() { components.Clear(); return Result.Success; }
        public object GetByID(string id) { object c; components.TryGetValue(id, out c); return c; }
        public T GetById<T>(string id) { return (T)GetByID(id); }
    }

    public abstract class VisualApplet
    {
        private static int lastId;
        internal static readonly Dictionary<string, VisualApplet> Applets = new Dictionary<string, VisualApplet>();

        private readonly Dictionary<string, object> state = new Dictionary<string, object>();
        internal readonly List<VisualApplet> Children = new List<VisualApplet>();
        internal readonly List<KeyValuePair<string, string>> Swaps = new List<KeyValuePair<string, string>>();
        internal VisualApplet Parent;
        internal EventDelegate OnClosed;
        internal string ContainerId;
        internal object[] PendingClose;
        internal EventDelegate MessageBoxCallback;
        internal bool Loaded;

        protected VisualApplet()
        {
            lock (Applets)
            {
                Id = (++lastId).ToString(CultureInfo.InvariantCulture);
                Applets[Id] = this;
            }
            CompList = new ComponentList(this);
            VContext = new ViewContext();
        }

        public string Id { get; private set; }

        /// <summary>The page (.aspx) this applet shows, or the view (.ascx) a contained child shows in its container.</summary>
        public string ViewUrl { get; internal set; }

        internal VisualApplet Root { get { return Parent != null && ContainerId != null ? Parent.Root : this; } }

        // ----- the framework's own calls -----

        /// <summary>Creates the applet by moniker, SetDefaultValues, then the InitView overload that fits the arguments.</summary>
        public static VisualApplet Start(string moniker, VisualApplet parent, object[] args)
        {
            VisualApplet applet = (VisualApplet)ComponentFactory.Create(moniker, AccessUser.Current);
            applet.Parent = parent;
            if (parent != null)
                parent.Children.Add(applet);
            Result result = applet.SetDefaultValues();
            if (result.IsSuccess)
                result = (Result)FindOverload(applet, "InitView", ref args).Invoke(applet, args);
            if (result != null && result.HasFailed)
                throw new ResultException(result);
            return applet;
        }

        /// <summary>The overload of the method that fits the arguments; text arguments (from a URL) are converted.</summary>
        private static MethodInfo FindOverload(object target, string name, ref object[] args)
        {
            int count = args == null ? 0 : args.Length;
            MethodInfo best = null;
            object[] bestArgs = null;
            int bestScore = -1;
            foreach (MethodInfo m in target.GetType().GetMethods().Where(x => x.Name == name && x.GetParameters().Length == count))
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] converted = new object[count];
                int score = 0;
                bool fits = true;
                for (int i = 0; i < count && fits; i++)
                {
                    converted[i] = args[i];
                    Type type = ps[i].ParameterType;
                    if (args[i] == null || type.IsInstanceOfType(args[i]))
                        score += args[i] != null && type == args[i].GetType() ? 2 : 0;
                    else
                        fits = TryConvert(args[i] as string, type, out converted[i]);
                }
                if (fits && score > bestScore) { best = m; bestScore = score; bestArgs = converted; }
            }
            if (best == null)
                throw new MissingMethodException(target.GetType().FullName, name);
            args = bestArgs;
            return best;
        }

        private static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (text == null) return false;
                value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException) { return false; }
            catch (ArgumentException) { return false; }
            catch (InvalidCastException) { return false; }
        }

        internal Result RunInitialLoad() { Loaded = true; return InitialLoad(); }
        internal Result RunRetrieveState() { return RetrieveStateSettings(); }
        internal void RunSaveState() { SaveStateSettings(false); }

        /// <summary>Calls the public method an event names, with the event's argument where it takes one.</summary>
        internal Result Invoke(string method, string argument)
        {
            MethodInfo m = GetType().GetMethods().Where(x => x.Name == method).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            if (m == null)
                return new Result(-1, ResultSeverity.Error, "No event " + method);
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = i > 0 ? (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null)
                    : ps[i].ParameterType == typeof(object[]) ? new object[] { argument } : (object)argument;
            return m.Invoke(this, args) as Result;
        }

        // ----- overridables -----

        protected virtual string PageUrl { get { return ViewUrl; } }
        public virtual Result InitView() { return Result.Success; }
        public virtual Result InitView(object key) { return InitView(); }
        protected virtual Result InitialLoad() { return Result.Success; }
        protected virtual Result SetDefaultValues() { return Result.Success; }
        protected virtual Result RetrieveStateSettings() { return Result.Success; }
        protected virtual void SaveStateSettings(bool final) { }
        protected virtual void CleanUpStateSettings() { }
        public virtual Result DefaultSaveRule() { return Result.Success; }
        public virtual Result DefaultCloseRule() { return CloseView(); }
        public virtual Result DefaultUpdateRule() { return Result.Success; }
        public virtual Result DefaultSearchRule() { return Result.Success; }

        // ----- context -----

        public IAccessUser CurrentUser { get { return AccessUser.Current; } }
        public Welririx.UI.Web.Controls.Page Page { get; internal set; }
        public ViewContext VContext { get; internal set; }
        public ComponentList CompList { get; private set; }
        public IDictionary ControlValues { get { return VContext.ControlValues; } }
        public string PagePath { get { return VContext.AppPath + "/Core/BatchProcessing/BatchProcessingApplet"; } }
        public bool InViewPage { get { return Page != null && Page.Applet == Root; } }
        public bool IsClean { get; set; }
        public PageValidationMode PageValidationMode { get; set; }
        public VisualDelegate ParentDelegate { get { return Parent == null ? null : new VisualDelegate(Parent); } }

        // ----- state -----

        public object GetStateValue(string key) { object v; state.TryGetValue(key, out v); return v; }
        public T GetStateValue<T>(string key) { object v = GetStateValue(key); return v == null ? default(T) : (T)v; }
        public void SaveStateValue(string key, object value) { state[key] = value; }
        public void ClearStateValue(string key) { state.Remove(key); }

        // ----- controls of the current page -----

        public Control FindControl(string id)
        {
            return Page == null ? null : Find(Page, c => c.ID == id || c.ClientID == id);
        }

        public T FindControl<T>(string id) where T : class { return FindControl(id) as T; }

        internal static Control Find(Control parent, Func<Control, bool> match)
        {
            foreach (Control c in parent.Controls)
            {
                if (c.ID != null && match(c)) return c;
                Control found = Find(c, match);
                if (found != null) return found;
            }
            return null;
        }

        public object GetControlValue(string id)
        {
            if (id != null && ControlValues.Contains(id))
                return ControlValues[id];
            IValueControl control = FindControl(id) as IValueControl;
            return control == null ? null : control.Value;
        }

        public Result SetControlValue(string id, object value)
        {
            ControlValues[id] = value;
            IValueControl control = FindControl(id) as IValueControl;
            if (control != null) control.Value = value;
            return Result.Success;
        }

        private string KeyContaining(string idPart)
        {
            foreach (object key in ControlValues.Keys)
                if (key.ToString().Contains(idPart)) return key.ToString();
            Control control = Page == null ? null : Find(Page, c => c is IValueControl && c.ClientID.Contains(idPart));
            return control == null ? null : control.ClientID;
        }

        public object GetControlValueContaining(string idPart)
        {
            string key = KeyContaining(idPart);
            return key == null ? null : GetControlValue(key);
        }

        public T GetControlValueContaining<T>(string idPart) { return To<T>(GetControlValueContaining(idPart)); }
        public T GetControlValContaining<T>(string idPart) { return To<T>(GetControlValueContaining(idPart)); }

        private static T To<T>(object value)
        {
            if (value == null || value is T) return value == null ? default(T) : (T)value;
            if (typeof(T) == typeof(DateTime)) return (T)(object)DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public Result SetControlValueContaining(string idPart, object value)
        {
            string key = KeyContaining(idPart);
            return key == null ? Result.NoDataFound : SetControlValue(key, value);
        }

        public void SetControlAttribute(string controlName, string attribute, object value)
        {
            Page.AddCommand(new CmdSetControlAttribute(controlName, attribute, value));
        }

        public Result SetValidationMessage(string id, string message)
        {
            IValueControl control = FindControl(id) as IValueControl;
            if (control != null) control.ValidationMessage = message;
            return Result.Success;
        }

        public string GetDecoratedName(string id)
        {
            Control control = FindControl(id);
            return control == null ? id : control.ClientID;
        }

        /// <summary>Checks the controls the view marks required; sets their validation messages.</summary>
        public bool ValidatePageControls()
        {
            bool valid = true;
            foreach (EditBox box in All<EditBox>(Page))
                if (box.Required && box.Visible && string.IsNullOrEmpty(box.Text))
                {
                    box.ValidationMessage = "Required";
                    valid = false;
                }
            return valid;
        }

        internal static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) yield return (T)c;
                foreach (T inner in All<T>(c)) yield return inner;
            }
        }

        public T FindCommandByType<T>() where T : Command
        {
            return Page.Commands.Items.OfType<T>().LastOrDefault();
        }

        // ----- views and windows -----

        public Result SetViewPage(string url)
        {
            ViewUrl = url;
            if (Parent != null && ContainerId != null)
                return Parent.SwapView(ContainerId, url);
            return Result.Success;
        }

        public Result SwapView(string containerId, string url)
        {
            CmdSwapView command;
            return SwapView(containerId, url, out command);
        }

        /// <summary>Places the view into the container of the current page now, and on every later showing.</summary>
        public Result SwapView(string containerId, string url, out CmdSwapView command)
        {
            VisualApplet root = Root;
            root.Swaps.RemoveAll(s => s.Key == containerId);
            root.Swaps.Add(new KeyValuePair<string, string>(containerId, url));
            command = new CmdSwapView(containerId, url);
            if (Page != null)
            {
                command.Load(Page);
                Page.AddCommand(command);
            }
            return Result.Success;
        }

        public Result OpenWindow(string url) { return OpenWindow(url, 0, 0); }

        public Result OpenWindow(string url, int width, int height)
        {
            ViewUrl = url;
            if (HttpContext.Current != null)
                HttpContext.Current.Items["Welririx.Show"] = this;
            return Result.Success;
        }

        public Result OpenModalWindow(string url, int width, int height, string title)
        {
            WindowTitle = title;
            return OpenWindow(url, width, height);
        }

        internal string WindowTitle { get; set; }

        /// <summary>Closes this applet's window; the parent's page shows again once its delegate has run (with no result).</summary>
        public Result CloseView()
        {
            return Close(ContainerId == null ? new object[0] : null);
        }

        public Result CloseModalView(params object[] returnValues)
        {
            return Close(returnValues);
        }

        /// <summary>Closes the applet; with return values, the parent runs the delegate it gave with them.</summary>
        private Result Close(object[] returnValues)
        {
            CleanUpStateSettings();
            lock (Applets) Applets.Remove(Id);
            if (Parent != null)
            {
                Parent.Children.Remove(this);
                if (HttpContext.Current != null && ContainerId == null)
                    HttpContext.Current.Items["Welririx.Show"] = Parent;
                if (OnClosed != null && returnValues != null)
                    Parent.PendingClose = new object[] { OnClosed, returnValues };
            }
            return Result.Success;
        }

        public void OpenErrorBox(Exception ex)
        {
            OpenMessageBox(ex.Message, CmdShowMessageBox.MessageBoxType.Error);
        }

        public Result OpenMessageBox(string message)
        {
            return OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Information);
        }

        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type)
        {
            return OpenMessageBox(message, type, null, CmdShowMessageBox.MessageBoxButton.OK);
        }

        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type, EventDelegate callback, params CmdShowMessageBox.MessageBoxButton[] buttons)
        {
            Root.MessageBoxCallback = callback;
            return Page.AddCommand(new CmdShowMessageBox(message, type, buttons));
        }

        public string LoadLocalString(string key)
        {
            return LoadLocalString(key, null, null);
        }

        public string LoadLocalString(string key, Type owner, string[] args)
        {
            string text = key;
            Strings.LoadLocalString(ref text, owner, key, args);
            return text;
        }

        // ----- components -----

        public object NewComponent(string moniker, IAccessUser user) { return ComponentFactory.Create(moniker, user); }
        public T NewComponent<T>(IAccessUser user) { return ComponentFactory.Create<T>(user); }

        /// <summary>Server application services, as the applets reach them.</summary>
        protected static class ServerApplication
        {
            public class Strings : Welririx.Core.ServerApplication.Strings { }
            public class ConfigContext : Welririx.Core.ServerApplication.ConfigContext { }

            public static EnumerationsConfig EnumerationsConfig { get { return new EnumerationsConfig(); } }
            public static string Path { get { return Settings.AppRoot; } }
            public static DateTime GetDateToday() { return DateTime.Today; }
            public static T NewComponent<T>() { return ComponentFactory.Create<T>(AccessUser.Current); }
            public static T NewComponent<T>(IAccessUser user) { return ComponentFactory.Create<T>(user); }
            public static object NewComponent(string moniker, IAccessUser user) { return ComponentFactory.Create(moniker, user); }

            public static Result GetProvider(string providerName, out CDBProvider provider)
            {
                provider = CDBProvider.Default;
                return Result.Success;
            }

            public static SchemaLoader GetSchemaLoader(CDBProvider provider) { return new SchemaLoader(provider); }
        }

        // ----- child applets -----

        public Result CallChildApplet(string moniker, EventDelegate onClosed, params object[] initArgs)
        {
            VisualApplet child = Start(moniker, this, initArgs);
            child.OnClosed = onClosed;
            return Result.Success;
        }

        public Result CallChildApplet(VisualDelegate child, string methodName, params object[] args)
        {
            MethodInfo method = FindOverload(child.Applet, methodName, ref args);
            return (Result)method.Invoke(child.Applet, args);
        }

        /// <summary>Places a child applet in a container of the current view.</summary>
        public Result AddChildAppletEx(string appletId, string moniker, string containerId, EventDelegate onClosed, params object[] initArgs)
        {
            VisualApplet child = (VisualApplet)ComponentFactory.Create(moniker, CurrentUser);
            child.Parent = this;
            child.ContainerId = containerId;
            child.Page = Page;
            child.VContext = VContext;
            child.OnClosed = onClosed;
            Children.Add(child);
            Result result = child.SetDefaultValues();
            if (result.IsSuccess)
                result = (Result)FindOverload(child, "InitView", ref initArgs).Invoke(child, initArgs);
            return result;
        }

        public VisualDelegate FindChild(string moniker)
        {
            VisualApplet child = Children.FirstOrDefault(c => c.GetType().FullName == moniker || c.GetType().FullName.StartsWith(moniker + "."));
            return child == null ? null : new VisualDelegate(child);
        }

        public void RemoveChild(string appletId)
        {
            VisualApplet child = Children.FirstOrDefault(c => c.Id == appletId);
            if (child != null) child.CloseView();
        }

        public Result GetChildApplet(string moniker, out VisualApplet applet)
        {
            applet = Children.FirstOrDefault(c => c.GetType().FullName == moniker);
            return applet == null ? Result.NoDataFound : Result.Success;
        }

        public object GetDelegateProperty(VisualDelegate child, string propertyName)
        {
            return MethodSet.GetObjectProperty(child.Applet, propertyName);
        }

        public Result CancelChildApplets()
        {
            foreach (VisualApplet child in Children.ToList())
                child.CloseView();
            return Result.Success;
        }

        /// <summary>Asks each child applet that validates (OnValidate) and answers with their results.</summary>
        public Result ValidateChildApplets()
        {
            Result result = Result.Success;
            foreach (VisualApplet child in Children.Where(c => c.GetType().GetMethod("OnValidate", Type.EmptyTypes) != null).ToList())
                result += CallChildApplet(new VisualDelegate(child), "OnValidate");
            return result;
        }
    }

    public abstract class ChildVisualApplet : VisualApplet { }

    public abstract class ContainedVisualApplet : VisualApplet { }

    /// <summary>An applet that views one record of a component at a time: next, previous, edit.</summary>
    public abstract class InfoViewerApplet : VisualApplet
    {
        private const string ComponentState = "Welririx.Info.Component";
        private const string EditingState = "Welririx.Info.Editing";

        /// <summary>True once Edit was pressed: the viewed fields can be changed.</summary>
        public bool Editing { get { return GetStateValue<bool>(EditingState); } }

        public void InitInfoViewer(object key, string componentId)
        {
            SaveStateValue(ComponentState, componentId);
        }

        public virtual Result InfoEditButtonClicked(string editID)
        {
            SaveStateValue(EditingState, true);
            return Result.Success;
        }

        public virtual Result InfoNextButtonClicked(object val, bool windowClosed) { return Move(true); }
        public virtual Result InfoPreviousButtonClicked(object val, bool windowClosed) { return Move(false); }

        /// <summary>Loads the record with the next (or previous) key.</summary>
        private Result Move(bool forward)
        {
            Welririx.Core.Business.BusinessComponent component = (Welririx.Core.Business.BusinessComponent)CompList.GetByID(GetStateValue<string>(ComponentState));
            TableInfo table = component.Table;
            object key = CurrentUser.GetProvider().Scalar(string.Format("SELECT {0}({1}) FROM {2} WHERE {1} {3} @key",
                forward ? "MIN" : "MAX", table.Key, table.FullName, forward ? ">" : "<"), new[] { new DBParameter("@key", component.Key) });
            if (key == null || key is DBNull)
                return Result.NoDataFound;
            SaveStateValue(EditingState, false);
            component.Clear();
            component.Key = Convert.ToInt32(key);
            return component.LoadByKey();
        }
    }

    /// <summary>A window listing the failures of a bulk update (the errors handed to InitView).</summary>
    public abstract class BulkUpdateResultApplet : VisualApplet
    {
        protected abstract string ErrorGridId { get; }
        protected abstract int Height { get; }
        protected abstract string Title { get; }
        protected abstract string ViewPage { get; }
        protected abstract int Width { get; }

        public Result InitView(IList<Welririx.Core.Business.BulkUpdateError> errors)
        {
            SaveStateValue("Welririx.Errors", errors);
            return OpenModalWindow(ViewPage, Width, Height, Title);
        }

        protected override Result InitialLoad()
        {
            Grid grid = FindControl<Grid>(ErrorGridId);
            grid.State.DataSource = GetStateValue<IList<Welririx.Core.Business.BulkUpdateError>>("Welririx.Errors")
                .Select(e => new { e.Result.Message, e.Result.Severity }).ToList();
            return base.InitialLoad();
        }
    }

    /// <summary>The display texts of enumerations.</summary>
    public class EnumerationsConfig
    {
        public Welririx.Core.Configuration.EnumerationUtil GetEnumerationUtil(Type enumType)
        {
            return new Welririx.Core.Configuration.EnumerationUtil(enumType);
        }
    }
}
