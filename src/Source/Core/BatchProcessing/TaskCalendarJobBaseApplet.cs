using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Extensions;
using Welririx.Core.BatchProcessing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.BatchProcessing;

using Welririx.UI.Web.Events;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
    #region Class TaskCalendarJobBaseApplet
    /// <summary>
    /// Base for task calendar job pages. It tracks the selected task, swaps in that task's
    /// condition child applet, and keeps control snapshots and UI values in applet state across
    /// requests.
    /// </summary>
    public abstract class TaskCalendarJobBaseApplet : InfoViewerApplet
    {

        #region StateSaving

        /// <summary>
        /// Stored in applet state so the value survives postbacks. CleanUpStateSettings clears this
        /// key.
        /// </summary>
        protected string PageTitle
        {
            get
            {
                return base.GetStateValue<string>(TITLE);
            }

            set
            {
                SaveStateValue(TITLE, value);
            }
        }

        protected bool ShowConditionDateFields
        {
            get
            {
                return base.GetStateValue<bool>(SHOW_CONDITION_DATE_FIELDS);
            }

            set
            {
                SaveStateValue(SHOW_CONDITION_DATE_FIELDS, value);
            }
        }

        protected string uccTaskMoniker
        {
            get
            {
                return base.GetStateValue<string>(UCC_TASK_MONIKER);
            }

            set
            {
                SaveStateValue(UCC_TASK_MONIKER, value);
            }
        }

        /// <summary>
        /// Snapshots registered from the condition applet, recomputed on every call.
        /// </summary>
        public List<CtrlInfoBase> ConditionControls
        {
            get
            {
                return PageControls.FindAll<SearchCtrlInfo>();
            }
        }

        #endregion

        #region StateSaving

        /// <summary>
        /// Total collection of all controls on page
        /// </summary>
        protected CtrlInfoList PageControls
        {
            get
            {
                return base.GetStateValue<CtrlInfoList>(PAGE_CONTROLS);
            }
            set
            {
                SaveStateValue(PAGE_CONTROLS, value);
            }
        }
        #endregion

        #region Control Names
        protected const string SWAP_CONDITION_UCC = "Swap_Condition";

        protected string ConditionUcc
        {
            get
            {
                return SWAP_CONDITION_UCC;
            }
        }

        protected const string SWAP_SCHEDULE_DATES = "Swap_ScheduleDates";
        protected const string DEFAULT_SCHEDULE_DATE_GRID = "ScheduleDateDefault.ascx";

        protected const string TASK_TYPE_EDITBOX = "ebTaskType";
        protected const string JOB_NAME_EDITBOX = "ebJobName";
        protected const string JOB_DESCRIPTION = "ebDescription";
        protected const string RUN_NUMBER_EDITBOX = "ebRunNumber";

        protected const string SCHEDULE_DATES_GRID = "ScheduleDates";

        protected const string ORDER_EDITBOX = "ebOrder";

        #endregion

        #region State variables

        private const string TITLE = "Title";
        private const string SHOW_CONDITION_DATE_FIELDS = "ShowConditionDateFields";
        private const string PREVIOUS_TASK_STATE = "PreviousTask";
        private const string UCC_TASK_MONIKER = "uccTaskMoniker";
        protected const string PAGE_CONTROLS = "PageControls";

        #endregion

        #region Error codes
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0;
            public static long FAILEDOperation = 1;
            public static long NULLGridState = 2;
        }
        #endregion

        #region Key Values
        protected const string NULL_TASK_APPLET = "NullTaskApplet";
        protected const string NULL_JOB = "NullJob";
        protected const string NULL_GRID = "NullGrid";
        protected const string NULL_JOB_COLLECTION = "NullJobCollection";
        protected const string JOB = "Job";
        protected const string JOB_COLLECTION = "JobCollection";
        #endregion

        #region Monikers
        protected const string MONIKER_JOB = "Welririx.Core.BatchProcessing.Job";
        protected const string MONIKER_JOB_COLLECTION = "Welririx.Core.BatchProcessing.JobCollection";
        #endregion

        #region Applets
        protected const string AVAILABLE_TASKS_APPLET = "Welririx.Core.BatchProcessing.AvailableTasksApplet";
        #endregion

        /// <summary>
        /// Track the trigger to determine which sub ucc to display
        /// </summary>
        protected string _previousTask = string.Empty;

        #region UI Events

        /// <summary>
        /// event handling for onChange event of Task Type
        /// </summary>
        /// <returns>An object indicating success or failure</returns>
        public Result OnChangeTaskType()
        {
            // Empty names, names containing "%", and the task already shown are ignored. Because
            // the tasks dialog sets _previousTask, an onchange that follows a dialog selection
            // does not rebuild the applets again.
            Result result = Result.Success;

            //Only respond to a change in the trigger if the string length is > 0 and it's different than the current one
            string name = GetCurrentTaskName();
            if (name.Length > 0 && !name.Contains("%") && _previousTask != name) //the != name condition is to prevent firing twice onChange()
            {
                result = this.TaskTypeChanged(name);
            }

            return result;
        }

        /// <summary>
        /// Event handling for Show available tasks link
        /// </summary>
        /// <returns></returns>
        public virtual Result OnShowAvailableTasks()
        {
            Result result = Result.Success;

            // setNotification: - call the child applet to get the task type

            //Create delegate to handle the event of poulating the Task Type from a child applet
            EventDelegate delegateOnAvailableTasksClosed = new EventDelegate(this.OnAvailableTasksClosed);
            //Set the applet parameters
            string name = GetCurrentTaskName();
            // Recorded before the dialog opens, so an onchange for the unchanged name is ignored.
            _previousTask = name;
            result = base.CallChildApplet(AVAILABLE_TASKS_APPLET, delegateOnAvailableTasksClosed, name, this.UseCalendarType);
            return result;
        }

        /// <summary>
        /// Event hadnling for the close evnet of available tasks
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public virtual Result OnAvailableTasksClosed(params object[] args)
        {
            Result result = Result.Success;
            // Does nothing when the dialog returns no arguments.
            if (args != null && args.Length > 0)
            {
                result = base.SetControlValueContaining(TASK_TYPE_EDITBOX, (string)args[0]);
                if (result.IsSuccess)
                {
                    //Set the focus to the job name
                    result = result + base.Page.AddCommand(new CmdSetFocus(JOB_NAME_EDITBOX));

                    // Set before TaskTypeChanged, so a following onchange for the same name is
                    // skipped.
                    _previousTask = (string)args[0];
                    result += this.TaskTypeChanged((string)args[0]);
                }
            }
            return result;
        }

        /// <summary>
        /// Event handling for chnging the task type
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        protected virtual Result TaskTypeChanged(string name)
        {
            // Any ArgumentException inside the try is reported as an invalid task type. If it
            // comes from the moniker lookup, nothing has been cleared or stored yet.
            Result result = Result.Success;
            string newUccTaskMoniker = null;

            try
            {
                //Look for the task.
                newUccTaskMoniker = TaskHelper.GetUccMoniker(name, this, base.CurrentUser);

                // Cleared before the new applets register their controls, so snapshots from the
                // previous task are dropped.
                PageControls.Clear();

                _previousTask = name;
                // Stored before ShowConditionUcc, which reads it to find, remove and add the child
                // applet.
                uccTaskMoniker = newUccTaskMoniker;
                result = result + ShowConditionUcc(name);

            }
            catch (ArgumentException)
            {
                //Task name is not valid, throw an error
                result += base.SetValidationMessage(TASK_TYPE_EDITBOX, base.LoadLocalString("InvalidTaskType"));
            }

            return result;
        }

        #endregion

        #region Overrides
        
        /// <summary>
        /// This is to be overridden by the derived classes to set the appropriate
        /// calendar use type (from task config)
        /// </summary>
        protected abstract Welririx.Core.ConfigurationNew.Derived.BatchProcessing.BatchProcessingConfig.UseCalendarType UseCalendarType
        {
            get;
        }

        /// <summary>
        /// Sets the initial values when loading an applet
        /// </summary>
        /// <returns>An object containing success or failure information.</returns>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            result = base.SetDefaultValues();

            // A fresh list on each load. PageControls is used later without a null check.
            PageControls = new CtrlInfoList();

            IJob job = (IJob)base.NewComponent(MONIKER_JOB, base.CurrentUser);

            if (job != null)
            {
                // Stored under JOB. ShowConditionUcc passes it to the child only once its JobKey
                // is above NullDefault.IntDefault.
                job.AutoLoad = false;
                CompList.Add(job, JOB);
            }

            return result;
        }

        /// <summary>
        /// Retrieves the state settings
        /// </summary>
        /// <returns>An object containing success or failure information.</returns>
        protected override Result RetrieveStateSettings()
        {
            Result result = base.RetrieveStateSettings();
            // Restores the last shown task so change detection works across postbacks.
            // SaveStateSettings stores it.
            _previousTask = (string)GetStateValue(PREVIOUS_TASK_STATE);
            return result;
        }

        /// <summary>
        /// Saves the state settings
        /// </summary>
        protected override void SaveStateSettings(bool final)
        {
            SaveStateValue(PREVIOUS_TASK_STATE, _previousTask);
            base.SaveStateSettings(final);
        }

        /// <summary>
        /// Clean up applet state values
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Clears every state key this class writes.
            ClearStateValue(TITLE);
            ClearStateValue(PREVIOUS_TASK_STATE);
            ClearStateValue(SHOW_CONDITION_DATE_FIELDS);
            ClearStateValue(UCC_TASK_MONIKER);
            ClearStateValue(PAGE_CONTROLS);
            base.CleanUpStateSettings();
        }

        #endregion

        /// <summary>
        /// Returns the string representation of the current task name
        /// </summary>
        /// <returns></returns>
        protected string GetCurrentTaskName()
        {
            string name = (string)GetControlValue(TASK_TYPE_EDITBOX);
            return name;
        }

        /// <summary>
        /// Loads the appropriate applet for a task selected.  
        /// the condition sub applet ois loaded.  Since the currently loaded condition applet isn't known
        /// each time there is a need to load the condition applet the existing applet gets unloaded and the appropriate
        /// conditon applet gets loaded.  
        /// </summary>
        /// <param name="taskName"></param>
        /// <returns></returns>
        protected virtual Result ShowConditionUcc(string taskName)
        {
            // A failed cancel of the existing children stops the swap. A task missing from config
            // replaces the result with a validation message.
            Result result = Result.Success;
            result = CancelChildApplets();
            
            if (result.IsSuccess)
            {
                TaskConfigElement taskConfigElement = null;
                bool recordExists = TaskHelper.GetTaskWithName(taskName, out taskConfigElement ,base.CurrentUser);
                if(recordExists)
                {
                    string applicationType = null;
                    string monikerModule = null;
                    string taskTypeName = null;
                    // Example: Moniker "A.B.C" with TaskType 3 gives "A.B.C.3".
                    string moniker = taskConfigElement.Moniker + "." + ((int)taskConfigElement.TaskType).ToString();
                    TaskHelper.ExtractInfoFromMonikerTaskType(moniker, out applicationType, out monikerModule, out taskTypeName);

                    string newUccTaskMoniker = uccTaskMoniker;
                    //param used in updating an existing job
                    IJob job;

                    if (result.IsSuccess)
                    {
                        job = (IJob)CompList.GetByID(JOB);
                        //only pass in the job moniker if the job has been initialized
                        if (job.JobKey <= NullDefault.IntDefault)
                        {
                            job = null;
                        }

                        // check if a child applet for this UCC already exists.
                        VisualDelegate childApplet = FindChild(newUccTaskMoniker);

                        // An existing child for this moniker is removed first, so only one
                        // instance remains after the add.
                        if (childApplet != null)
                        {
                            base.RemoveChild(childApplet.AppletID);
                        }

                        //New code for Instpector CSR
                        if (TaskHelper.IsInspectionSchedule(moniker, applicationType))
                        {
                            // Checks run in order and a task takes the first branch it matches.
                            // The branches differ only in the extra arguments passed to the child.
                            result += base.AddChildAppletEx(null, newUccTaskMoniker, ConditionUcc, null,
                                NullDefault.Check(), TaskHelper.DetermineInspSource(applicationType));
                        }
                        else if (TaskHelper.IsGroupInspectionSchedule(moniker, applicationType))
                        {
                            result += base.AddChildAppletEx(null, newUccTaskMoniker, ConditionUcc, null,
                                NullDefault.Check(), TaskHelper.DetermineInspSource(applicationType));   
                        }
                        else if (TaskHelper.IsCassTask(moniker, applicationType))
                        {
                            result += base.AddChildAppletEx(null, newUccTaskMoniker, ConditionUcc, null,
                                NullDefault.Check(), applicationType);
                        }
                        else if (taskConfigElement.UseCalendarType != BatchProcessingConfig.UseCalendarType.None)
                        {
                            // Only applets with this flag receive ShowConditionDateFields and the
                            // trailing false.
                            if (taskConfigElement.uccAppletModifiedForTaskCalendar == true)
                            {
                                result += base.AddChildAppletEx(null, newUccTaskMoniker, ConditionUcc, null,
                                NullDefault.Check(), 1, job, ShowConditionDateFields, false);
                            }
                            else
                            {
                                result += base.AddChildAppletEx(null, newUccTaskMoniker, ConditionUcc, null,
                                NullDefault.Check(), 1, job);
                            }
                        }
                        else
                        {
                            result += base.AddChildAppletEx(null, newUccTaskMoniker, ConditionUcc, null,
                                NullDefault.Check());
                        }

                        //Grab the controls collection for later
                        for (int i = (base.Page.Commands.Items.Count - 1); i >= 0; i--)
                        {
                            if (base.Page.Commands.Items[i] is CmdSwapContentBase)
                            {
                                result += PageControls.Add<SearchCtrlInfo>(((CmdSwapContentBase)base.Page.Commands.Items[i]).Controls);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    result = base.SetValidationMessage(TASK_TYPE_EDITBOX, base.LoadLocalString("ConfigFileError"));
                }

            }


            return result;
        }

        /// <summary>
        /// Returns the task approriate applet
        /// </summary>
        /// <param name="taskName">The name of the task the applet is loaded for</param>
        /// <param name="taskApplet">The loaded applet</param>
        /// <returns>An object indicating success or failure</returns>
        protected Result GetTaskApplet(string taskName, out ICalendarBasedTaskApplet taskApplet)
        {
            Result result = Result.Success;

            VisualApplet vApplet = null;

            // get the condition UCC
            if (result.IsSuccess)
            {
                // The child is found by the stored uccTaskMoniker; taskName does not affect the
                // lookup.
                result += base.GetChildApplet(uccTaskMoniker, out vApplet);
            }

            // A null child gives null. A child that does not implement ICalendarBasedTaskApplet
            // makes the cast throw.
            taskApplet = (ICalendarBasedTaskApplet)vApplet;

            return result;
        }

        /// <summary>
        /// Returns the task conditions
        /// </summary>
        /// <param name="taskName"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        protected Result GetTaskConditions(string taskName, out object conditions)
        {
            Result result = Result.Success;
            
            // get the condition UCC
            object taskConditions = null;
            if (result.IsSuccess)
            {

                // check for valid Task Applet
                ICalendarBasedTaskApplet taskApplet = null;
                result = this.GetTaskApplet(taskName, out taskApplet);
                // Without a condition applet, an Error is added and conditions stays null.
                if (taskApplet != null)
                {
                    if (result.IsSuccess && taskApplet != null)
                        result += taskApplet.GetCondition(NullDefault.CheckInt(), ref taskConditions);
                }
                else
                {
                    string errMsg = NullDefault.Check();
                    ServerApplication.Strings.LoadLocalString(ref errMsg, this.GetType().BaseType, NULL_TASK_APPLET, "GetTaskConditions()");
                    result += new Result(0, ResultSeverity.Error, errMsg);
                }
            }

            conditions = taskConditions;
            return result;
        }

        /// <summary>
        /// Returns the first posted control key, in enumeration order, that ends with sName; for
        /// example "parent_ebOrder" for "ebOrder". Returns sName itself when none matches. A longer
        /// name such as "xebOrder" also matches.
        /// </summary>
        protected string GetControlName(string sName)
        {
            string controlName = sName;

            System.Collections.IDictionaryEnumerator controlValues = this.VContext.ControlValues.GetEnumerator();

            if (controlValues != null)
            {
                while (controlValues.MoveNext())
                {
                    if (controlValues.Key.ToString().EndsWith(sName))
                    {
                        controlName = controlValues.Key.ToString();
                        break;
                    }
                }
            }

            return controlName;
        }
    }
    #endregion
}
