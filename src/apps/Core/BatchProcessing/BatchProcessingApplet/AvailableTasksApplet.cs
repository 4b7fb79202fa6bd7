/*
 * Shows a modal list of configured batch tasks for the current user to pick from. InitView stores
 * a starting search text and a calendar-type filter in applet state, then opens the page.
 * InitialLoad copies the text into the name box and runs OnSearch. OnSearch filters the configured
 * tasks by applet, license and calendar type, then by a wildcard name pattern, and loads them into
 * the grid sorted by name. OnSelect closes the window with the selected key, and
 * CleanUpStateSettings drops both state values.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.BatchProcessing;
using Welririx.Core.ConfigurationNew.Derived.BatchProcessing;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using CmdShowMessageBox = Welririx.UI.Web.Controls.CmdShowMessageBox;
using Welririx.UI.Web.Events;

namespace Welririx.Core.BatchProcessing
{
    public class AvailableTasksApplet : ChildVisualApplet
    {
        private string _initValue = String.Empty;

        private const string m_PageUrl = "AvailableTasks.aspx";

        public override Result InitView()
        {
            return InitView((string)null);
        }

        public Result InitView(string initValue)
        {
            return InitView(initValue, BatchProcessingConfig.UseCalendarType.All);
        }

        public Result InitView(string initValue, BatchProcessingConfig.UseCalendarType useCalendarType)
        {
            Result r = Result.Success;
            SaveStateValue("initValue", initValue);
            SaveStateValue("useCalendarType", useCalendarType);

            // Opens AvailableTasks.aspx in a 450 by 450 modal window under the applet's page path.
            r = OpenModalWindow(this.PagePath + "/" + m_PageUrl, 450, 450, "Available Tasks");

            return r;
        }

        protected override Result InitialLoad()
        {
            base.InitialLoad();
            // A missing state value becomes an empty string, which later matches every task.
            _initValue = (string)GetStateValue("initValue") ?? String.Empty;

            EditBox eb = FindControl("ebName") as EditBox;
            if (eb != null)
            {
                eb.Text = _initValue;
            }
            return OnSearch();
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue("initValue");
            this.ClearStateValue("useCalendarType");
        }

        private void AddTaskToList(TaskConfigElement task, IList list)
        {
            string searchValue = _initValue;
            // Non-empty text in ebName takes precedence over the initial value.
            string typedName = ControlValues["ebName"] as string;
            if (!String.IsNullOrEmpty(typedName))
            {
                searchValue = typedName;
            }

            //Must escape possible special chars in search form
            searchValue = Regex.Escape(searchValue).Replace("%", ".*?");

            // Escaping makes the name match literally except for %, which becomes a lazy wildcard.
            // The pattern is anchored and case-insensitive, so "daily%" matches "Daily Backup" but
            // not "My Daily Backup". An empty search value adds every task.
            if (String.IsNullOrEmpty(searchValue) || Regex.IsMatch(task.Name, "^" + searchValue + "$", RegexOptions.IgnoreCase))
            {
                list.Add(task);
            }
        }

        public Result OnSelect()
        {
            Result r = Result.Success;
            GridState gs = GetControlValue("Grid1") as GridState;
            // The selected grid key is handed back to the opener as the modal result.
            CloseModalView(new object[] { gs.SelectedKey });
            return r;
        }

        public Result OnSearch()
        {
            Grid g = FindControl("Grid1") as Grid;
            BatchProcessingConfig config = ServerApplication.ConfigContext.GetConfig("BATCHPROCESSING") as BatchProcessingConfig;
            ArrayList tasks = new ArrayList();
            BatchProcessingConfig.UseCalendarType useCalendarType = (BatchProcessingConfig.UseCalendarType)GetStateValue("useCalendarType");
            // A task is listed only if it names a UccApplet, the user holds its License (if any),
            // the user does not hold its ExcludedLicense (if any), and its calendar type equals
            // the requested one unless All was requested.
            foreach (TaskConfigElement task in config.Tasks)
            {
                if (!String.IsNullOrWhiteSpace(task.UccApplet))
                {
                    if (string.IsNullOrWhiteSpace(task.License) || CurrentUser.HasLicense(task.License))
                    {
                        if (string.IsNullOrWhiteSpace(task.ExcludedLicense) || !CurrentUser.HasLicense(task.ExcludedLicense))
                        {
                            if (useCalendarType == BatchProcessingConfig.UseCalendarType.All || useCalendarType == task.UseCalendarType)
                            {
                                this.AddTaskToList(task, tasks);
                            }
                        }
                    }
                }
            }
            tasks.Sort(new TaskComparer());

            GridState state = null;
            // The grid control is used when it is on the page; otherwise its posted state is taken
            // from ControlValues.
            if (g != null)
            {
                state = g.State;
            }
            else
            {
                state = ControlValues["Grid1"] as GridState;
            }
            state.DataSource = tasks;
            // The stored initial value is removed from state once a search has run.
            ClearStateValue("initValue");
            return state.Refresh(true);
        }
    }

    class TaskComparer : IComparer
    {

        #region IComparer Members
        /// <summary>
        /// Orders tasks by Name using culture-sensitive string comparison; both arguments must be
        /// TaskConfigElement instances.
        /// </summary>
        int IComparer.Compare(object x, object y)
        {
            TaskConfigElement taskX = (TaskConfigElement)x;
            TaskConfigElement taskY = (TaskConfigElement)y;
            return taskX.Name.CompareTo(taskY.Name);
        }
        #endregion
    }
}
