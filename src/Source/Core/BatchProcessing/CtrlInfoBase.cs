/*
 * Builds a flat record of bound web controls. A ControlCollection is walked recursively, and each
 * control implementing IBinding gets a new CtrlInfoBase subclass instance filled from that control
 * by reflection. The entries collect in a list that can be searched by type or ID. A failure stops
 * the walk and is returned as a Result rather than thrown.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Collections.Generic;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.BatchProcessing;

namespace Welririx.Core.BatchProcessing
{
    public abstract class CtrlInfoBase
    {
        public CtrlInfoListBase children;
        public string id = "";
        public string type = "";
        public string bind = "";
        public string moniker = "";
        public string productFamily = "";
        public string name = "";

        public CtrlInfoBase()
        {
        }
        public virtual void SetControlProperties(Control ctrl)
        {
            this.id = ctrl.ID;

            this.type = ctrl.GetType().ToString();
            // Keeps only the short type name, so "System.Web.UI.WebControls.TextBox" becomes
            // "TextBox".
            this.type = this.type.Substring(this.type.LastIndexOf(".") + 1);

            // Bind and Moniker are read by reflection, so any control type with a property of that
            // name contributes; other controls keep the empty defaults.
            if (HasProperty("Bind", ctrl))
            {
                this.bind = (string)MethodSet.GetObjectProperty(ctrl, "Bind");
            }

            if (HasProperty("Moniker", ctrl))
            {
                this.moniker = (string)MethodSet.GetObjectProperty(ctrl, "Moniker");
            }

            if (bind != null && moniker != null && bind.Length > 0 && moniker.Length > 0)
            {
                // Product family is the text between the first and last dot of the moniker. Name
                // joins the moniker's last segment with everything in bind after its first dot, so
                // moniker "A.B.C" with bind "X.Y" gives "B" and "C.Y".
                this.productFamily = moniker.Substring(moniker.IndexOf(".") + 1, moniker.LastIndexOf(".") - moniker.IndexOf(".") - 1);
                this.name = moniker.Substring(moniker.LastIndexOf(".") + 1) + "." + bind.Substring(bind.IndexOf(".") + 1);
            }
        }
        protected bool HasProperty(string propName, Control ctrl)
        {
            Type type = ctrl.GetType();
            PropertyInfo prop = type.GetProperty(propName);
            return prop != null; // true or false
        }
    }
    public abstract class CtrlInfoListBase : List<CtrlInfoBase>
    {
        public virtual Result Add<T>(ControlCollection controls) where T : CtrlInfoBase, new()
        {
            Result r = Result.Success;
            try
            {
                // Controls implementing IBinding are recorded and their children are not visited.
                // Other controls are searched only through their children, and the loop ends at
                // the first failed Result.
                foreach (Control control in controls)
                {
                    if (control is IBinding)
                    {
                        r = this.Add<T>(control);
                    }
                    else if (control.HasControls())
                    {
                        r = this.Add<T>(control.Controls);
                    }
                    if (!r.IsSuccess)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                r = new Result(-1, ResultSeverity.Critical, ex);
            }
            return r;
        }
        public virtual Result Add<T>(Control control) where T : CtrlInfoBase
        {
            Result r = Result.Success;
            try
            {
                // Any exception while building or filling the entry becomes a critical Result with
                // code -1.
                T ctrlInfo = System.Activator.CreateInstance<T>();
                ctrlInfo.SetControlProperties(control);
                this.Add(ctrlInfo);
            }
            catch (Exception ex)
            {
                r = new Result(-1, ResultSeverity.Critical, ex);
            }
            return r;
        }
        public List<CtrlInfoBase> FindAll<T>()
        {
            return this.FindAll(delegate(CtrlInfoBase ctrl) { return ctrl is T; });
        }
        public CtrlInfoBase this[string id]
        {
            get 
            { 
                // Returns the first entry with a matching ID, or null when none matches.
                return this.Find(delegate(CtrlInfoBase ctrl) { return ctrl.id == id; });
            }
        }
    }
}
