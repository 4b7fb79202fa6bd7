using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Core.ServerApplication;
using Welririx.Core.ConfigurationNew.Derived.BatchProcessing;
using Welririx.Core.ConfigurationNew;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// Contains helpers for tasks
    /// </summary>
    public static class TaskHelper
    {
        #region Names Helpers

        /// <summary>
        /// Gets the task name from the moniker.
        /// </summary>
        /// <param name="moniker">The task moniker.</param>
        /// <param name="o">Sender object.</param>
        static public string GetTaskNameFromMoniker(string moniker, object o)
        {
            // The lookup ignores case, so "a.b.task" finds a task configured as "A.B.Task".
            TaskConfigElement selectedTask = null;
            bool result = GetTaskByMoniker(moniker, out selectedTask);

            if (!result)
            {
                // This always throws, so the dereference below only runs when a task was found.
                ThrowInvalidTaskError(moniker, o);
            }

            return selectedTask.Name;
        }

        /// <summary>
        /// Gets the task moniker from the name.
        /// </summary>
        /// <param name="taskName">The task name.</param>
        /// <param name="o">Sender object.</param>
        static public string GetTaskMoniker(string taskName, object o, IAccessUser currentUser)
        {
            TaskConfigElement selectedTask = null;
            // A task the user has no licence for counts as not found, so the caller gets the same
            // "TaskDoesNotExist" error as for an unknown name.
            bool result = GetTaskWithName(taskName, out selectedTask, currentUser);

            if (!result)
            {
                ThrowInvalidTaskError(taskName, o);
            }

            return selectedTask.Moniker;
        }

        /// <summary>
        /// Gets the task moniker with appended TaskTypeCode
        /// </summary>
        /// <param name="taskName">The task name.</param>
        /// <param name="o">Sender object.</param>
        static public string GetTaskMonikerWithTaskType(string taskName, object o, IAccessUser currentUser)
        {
            TaskConfigElement selectedTask = null;
            bool result = GetTaskWithName(taskName, out selectedTask, currentUser);

            if (!result)
            {
                ThrowInvalidTaskError(taskName, o);
            }

            // This appends the enum's integer value. For example, moniker "A.B.Task" with a
            // TaskType of value 3 gives "A.B.Task.3".
            return selectedTask.Moniker + "." + ((int)selectedTask.TaskType).ToString();
        }

        public static bool GetTaskByMoniker(string moniker, out TaskConfigElement selectedTask)
        {
            TasksConfigElement availableTasks = AvailableTasks;
            bool result = false;
            selectedTask = null;

            foreach (TaskConfigElement task in availableTasks)
            {
                if (task.Moniker.Equals(moniker, StringComparison.OrdinalIgnoreCase))
                {
                    selectedTask = task;
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Names are compared ignoring case. A same-named task the user lacks the licence for is
        /// skipped, so a later licensed task with that name can still match. currentUser is only
        /// dereferenced once a name matches.
        /// </summary>
        public static bool GetTaskWithName(string name, out TaskConfigElement selectedTask, IAccessUser currentUser)
        {
            TasksConfigElement availableTasks = AvailableTasks;
            bool result = false;
            selectedTask = null;

            foreach (TaskConfigElement task in availableTasks)
            {
                if (task.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    if (currentUser.HasLicense(task.License) == true)
                    {
                        selectedTask = task;
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The moniker is compared with == (ordinal, case-sensitive), unlike GetUccAppletName.
        /// TaskType must be the plain decimal text of the enum value: "2" matches, "02" does not.
        /// </summary>
        public static bool GetTaskRepeat(string MonikerName, string TaskType)
        {
            TasksConfigElement availableTasks = AvailableTasks;
            foreach (TaskConfigElement task in availableTasks)
            {
                if (task.Moniker == MonikerName)
                {
                    if (((int)task.TaskType).ToString() == TaskType)
                    {
                        return (task.TaskRepeat);
                    }
                }
                // The scan stops at the first task with an empty moniker, so tasks listed after it
                // are never looked at.
                if (task.Moniker.Length <= 0)
                {
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the universal command center application name from task's name, if any.
        /// </summary>
        public static string GetUccAppletName(string MonikerName, string TaskType)
        {
            TasksConfigElement availableTasks = AvailableTasks;
            foreach (TaskConfigElement task in availableTasks)
            {
                // Here the moniker is compared ignoring case, but the type text must match
                // exactly. No match returns null, which GetUccMoniker treats as "no UCC".
                if (task.Moniker.Equals(MonikerName, StringComparison.OrdinalIgnoreCase))
                {
                    if (((int)task.TaskType).ToString() == TaskType)
                    {
                        return (task.UccApplet);
                    }
                }
                if (task.Moniker.Length <= 0)
                {
                    break;
                }
            }

            return null;
        }

        public static string GetUccMoniker(string taskName, object o, IAccessUser currentUser)
        {
            string taskMoniker = GetTaskMonikerWithTaskType(taskName, o,currentUser);
            // The string always has at least one dot, because a type is appended, so Length - 2 is
            // never negative. For example, "A.B.Task.2" gives type "2", class "A.B.Task" and
            // moniker "A.B".
            var splitString = taskMoniker.Split('.');
            string taskType = splitString[splitString.Length - 1];
            string sMonikerClass = string.Join(".", splitString, 0, splitString.Length - 1);
            string sMoniker = string.Join(".", splitString, 0, splitString.Length - 2);
            return GetUccMoniker(sMonikerClass, taskType, sMoniker);
        }

        public static string GetUccMoniker(string sMonikerClass, string sTaskType, string sMoniker)
        {
            // If we find a UCC for the corresponding monikerClass and TaskType then fetch the right UCC moniker app

            string sUCCApplet = GetUccAppletName(sMonikerClass, sTaskType);

            // A task with no UCC applet gives null rather than an error.
            if (sUCCApplet == null)
            {
                return null;
            }

            string sUCCMoniker = string.Empty;

            // all UCC's are in Welririx
            if (sUCCApplet.StartsWith("Welririx."))
            {
                // A name already starting with "Welririx." is used as it stands. Any other name is
                // made relative to the moniker: moniker "A.B" with applet "Ucc" gives "A.B.Ucc".
                sUCCMoniker = sUCCApplet;
            }
            else
            {
                sUCCMoniker = sMoniker + "." + sUCCApplet;
            }

            return sUCCMoniker;
        }
        // Looks up the name of the available tasks given TaskMoniker and TaskType.
        public static Result GetAvlTaskName(string TaskMoniker, string sTaskType, out string TaskName)
        {
            // This always returns Success. When no moniker matches (compared case-sensitively),
            // TaskName stays "".
            Result result = Result.Success;
            TasksConfigElement availableTasks = AvailableTasks;
            TaskName = "";
            foreach (TaskConfigElement task in availableTasks)
            {
                string tmpTType = ((int)task.TaskType).ToString();
                tmpTType.Trim();
                if (tmpTType == null) tmpTType = "";
                // When several tasks share the moniker, the last one's name is kept. The exception
                // is a non-empty sTaskType that matches a task's type: the search stops on that
                // task. A null sTaskType throws once a moniker matches.
                if (task.Moniker == TaskMoniker)
                {
                    TaskName = task.Name;
                    if (sTaskType.Length > 0 && tmpTType == sTaskType)
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// TaskMoniker.TaskType are seen combined as sMonikerTaskType.
        /// TaskMonikers are already with full paths
        /// </summary>
        /// <param name="sMonikerTaskType"></param>
        /// <param name="sTaskType"></param>
        /// <param name="sMonikerClass"></param>
        /// <param name="sMoniker"></param>
        public static void ExtractInfoFromMonikerTaskType(string sMonikerTaskType, out string sTaskType, out string sMonikerClass, out string sMoniker)
        {
            // The input needs at least one dot. With none, Length - 2 is -1 and string.Join throws
            // ArgumentOutOfRangeException.
            var splitString = sMonikerTaskType.Split('.');

            sTaskType = splitString[splitString.Length - 1];
            sMonikerClass = string.Join(".", splitString, 0, splitString.Length - 1);
            sMoniker = string.Join(".", splitString, 0, splitString.Length - 2);
        }

        /// <summary>
        /// Determine the Inspection source based on the task id
        /// </summary>
        /// <param name="sTaskType"></param>
        /// <returns></returns>
        public static string DetermineInspSource(string sTaskType)
        {
            string sRetSource = string.Empty;

            // making use of task type values in Batch
            switch (sTaskType)
            {
                // Only the codes "1" to "4" map to a source. Any other value, null included, gives
                // string.Empty.
                case "1":
                    sRetSource = "Service";
                    break;
                case "2":
                    sRetSource = "Condition";
                    break;
                case "3":
                    sRetSource = "Component";
                    break;
                case "4":
                    sRetSource = "Feature";
                    break;
            }

            return sRetSource;
        }

        /// <summary>
        /// Determines if moniker.tasktype is a match for the given desired Task
        /// </summary>
        /// <param name="sMonikerTaskType"></param>
        /// <param name="strDesiredTask"></param>
        /// <returns></returns>
        private static bool IsTaskAMatch(string sMonikerTaskType, string strDesiredTask) {
            // A whole dot-separated segment must equal the wanted text exactly (case-sensitive).
            // This is why "InspectionSchedule" does not match a moniker segment
            // "GroupInspectionSchedule".
            string[] splitString = sMonikerTaskType.Split('.');
            bool bRetVal = false;
            foreach (string monikerPart in splitString) {
                if (monikerPart == strDesiredTask) {
                    bRetVal = true;
                    break;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Check if the Task based on passed moniker.tasktype is Inspection Schedule or not
        /// </summary>
        /// <param name="sMonikerTaskType"></param>
        /// <param name="sTaskType"></param>
        /// <returns></returns>
        public static bool IsInspectionSchedule(string sMonikerTaskType, string sTaskType)
        {
            return (IsTaskAMatch(sMonikerTaskType, "InspectionSchedule") &&
                (sTaskType == "1" || sTaskType == "2" || sTaskType == "3" || sTaskType == "4"));
        }

        /// <summary>
        /// Check if the Task based on passed moniker.tasktype is Group Inspection Schedule or not
        /// </summary>
        /// <param name="sMonikerTaskType"></param>
        /// <param name="sTaskType"></param>
        /// <returns></returns>
        public static bool IsGroupInspectionSchedule(string sMonikerTaskType, string sTaskType)
        {
            return (IsTaskAMatch(sMonikerTaskType, "GroupInspectionSchedule") &&
                (sTaskType == "1" || sTaskType == "2" || sTaskType == "3" || sTaskType == "4"));
        }

        /// <summary>
        /// Check if the Task based on passed moniker.tasktype is CASS or not
        /// </summary>
        /// <param name="sMonikerTaskType"></param>
        /// <param name="sTaskType"></param>
        /// <returns></returns>
        public static bool IsCassTask(string sMonikerTaskType, string sTaskType)
        {
            // Unlike the inspection checks, type "4" is not accepted here.
            return (IsTaskAMatch(sMonikerTaskType, "CASSSetup") && (sTaskType == "1"
                || sTaskType == "2" || sTaskType == "3"));
        }

        /// <summary>
        /// Shows the invalid UCC task message.
        /// </summary>
        static public Result ShowInvalidUCCError(object o)
        {
            // This returns a Fatal result rather than throwing, so the caller decides how to
            // report it.
            string error = NullDefault.StringDefault;
            Strings.LoadLocalString(ref error, o, "ConfigFileError");

            Result result = new Result(4539001, ResultSeverity.Fatal, error);

            return result;
        }

        /// <summary>
        /// Throws an invalid task error.
        /// </summary>
        /// <param name="task">The task name or moniker.</param>
        /// <param name="o">Sender object.</param>
        static private void ThrowInvalidTaskError(string task, object o)
        {
            string error = NullDefault.StringDefault;
            // The moniker or name is passed as the argument of the localised "TaskDoesNotExist"
            // text.
            Strings.LoadLocalString(ref error, o, "TaskDoesNotExist", task);
            throw new ArgumentException(error);
        }

        #endregion // Names Helpers

        #region Config Getters

        /// <summary>
        /// Gets the task from the moniker.
        /// </summary>
        /// <param name="moniker">The task moniker.</param>
        static public TaskConfigElement GetTaskByMoniker(string moniker)
        {
            // This returns null when nothing matches, unlike the bool/out overload. If the config
            // is not a BatchProcessingConfig, the "as" cast gives null and the loop throws
            // NullReferenceException.
            TaskConfigElement selectedTask = null;
            BatchProcessingConfig batchConfig = ConfigContext.GetConfig("BATCHPROCESSING") as BatchProcessingConfig;
            foreach (TaskConfigElement task in batchConfig.Tasks)
            {
                if (task.Moniker.Equals(moniker, StringComparison.OrdinalIgnoreCase))
                {
                    selectedTask = task;
                    break;
                }
            }

            return selectedTask;
        }

        /// <summary>
        /// Gets the task from the name.
        /// </summary>
        /// <param name="name">The task name.</param>
        static public TaskConfigElement GetTaskByName(string name)
        {
            TaskConfigElement selectedTask = null;
            BatchProcessingConfig batchConfig = ConfigContext.GetConfig("BATCHPROCESSING") as BatchProcessingConfig;
            foreach (TaskConfigElement task in batchConfig.Tasks)
            {
                // Names are compared ignoring case, and no licence check is made here, unlike
                // GetTaskWithName.
                if (task.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    selectedTask = task;
                    break;
                }
            }

            return selectedTask;
        }

        /// <summary>
        /// Find a task by complete or with wild card
        /// </summary>
        /// <param name="searchValue"></param>
        /// <returns></returns>
        static public List<string> GetTaskByWildCard(string searchValue)
        {
            List<string> lstTaskMoniker = new List<string>();
            // Regex.Escape leaves '%' alone, so it is the only wildcard and becomes a lazy ".*?".
            // Every other character, '*' included, matches literally. A null searchValue makes
            // Regex.Escape throw ArgumentNullException.
            searchValue = System.Text.RegularExpressions.Regex.Escape(searchValue).Replace("%", ".*?");

            BatchProcessingConfig batchConfig = ConfigContext.GetConfig("BATCHPROCESSING") as BatchProcessingConfig;
            foreach (TaskConfigElement task in batchConfig.Tasks)
            {
                // An empty search returns every task. Otherwise the whole name must match,
                // ignoring case: "insp%" matches "Inspection Schedule" but not "Group Inspection".
                // Monikers are returned, not names.
                if (String.IsNullOrEmpty(searchValue)
                        || System.Text.RegularExpressions.Regex.IsMatch(task.Name, "^" + searchValue + "$",
                                                          System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    lstTaskMoniker.Add(task.Moniker);
                }
            }

            return lstTaskMoniker;
        }

        /// <summary>
        /// Return the BatchProcessing tasks.
        /// </summary>
        static private TasksConfigElement AvailableTasks
        {
            get
            {
                // The config is read again on every use, so each lookup sees the current task
                // list.
                BatchProcessingConfig batchProcessing = ConfigContext.GetConfig("BATCHPROCESSING") as BatchProcessingConfig;
                return batchProcessing.Tasks;
            }
        }

        #endregion // Config Getters
    }
}
