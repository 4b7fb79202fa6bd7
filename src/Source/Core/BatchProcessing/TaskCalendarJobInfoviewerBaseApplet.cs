/*
 * Shows one existing job in an info viewer. InitView loads the job by key into the component
 * registered under JOB and opens the window. InitialLoad and the next and previous handlers then
 * fill the task type and run number boxes, rebuild the task's controls through TaskTypeChanged and
 * set the condition controls up for viewing. OnDisplayRunInfoViewer opens the task's run viewer
 * for the job's run number. DefaultUpdateRule saves the job's conditions in a transaction.
 */
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using System;
using System.Web.UI;

namespace Welririx.Core.BatchProcessing
{
	public abstract class TaskCalendarJobInfoviewerBaseApplet : TaskCalendarJobBaseApplet
	{
        protected override string PageUrl
        {
            get
            {
                return (string.Format("{0}/Core/BatchProcessing/BatchProcessingApplet/TaskCalendarJobInfoviewerBase.aspx", VContext.AppPath));
            }
        }


        /// <summary>
        /// Opens the run viewer only when the job has a run number above IntDefault, its task is
        /// found by moniker and the task names a RunViewerMoniker. Otherwise it returns success
        /// without doing anything. The run number is passed to the child applet as an int.
        /// </summary>
        public Result OnDisplayRunInfoViewer()
        {
            Result result = Result.Success;

            IJob job = (IJob)CompList.GetByID(JOB);

            if (job != null)
            {
                if (job.RunNumber != null && job.RunNumber.Length > 0)
                {
                    int runId = int.Parse(job.RunNumber);

                    if (runId > NullDefault.IntDefault)
                    {
						Core.ConfigurationNew.Derived.BatchProcessing.TaskConfigElement taskConfigElm = null;

                        if (TaskHelper.GetTaskByMoniker(job.Moniker, out taskConfigElm))
                        {
							if (taskConfigElm != null)
							{
								String moniker = taskConfigElm.RunViewerMoniker;
								if (moniker != null && moniker.Length > 0)
								{
									result = CallChildApplet(moniker, null, runId, false);
								}
							}
                        }
                    }
                }
            }
            else
            {
                string nullJobMsg = NullDefault.StringDefault;
                ServerApplication.Strings.LoadLocalString(ref nullJobMsg, GetType().BaseType, NULL_JOB, "OnDisplayRunInfoViewer()");
                result += new Result(0, ResultSeverity.Error, nullJobMsg);
            }

            return result;
        }


        public override Result InfoEditButtonClicked(string editID)
        {
            return (base.InfoEditButtonClicked(editID));
        }

        public override Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            // After paging to another job, refills the job controls, and only if that succeeds
            // sets up the condition controls.
            Result result = base.InfoNextButtonClicked(val, windowClosed);

            if (result.IsSuccess)
            {
                result += InitJobControls();
				if (result.IsSuccess)
				{
					InitConditionControlsForInfoViewer();
				}
            }

            return result;
        }

        public override Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            Result result = base.InfoPreviousButtonClicked(val, windowClosed);

            if (result.IsSuccess)
            {
                result += InitJobControls();
                if (result.IsSuccess)
                {
                    InitConditionControlsForInfoViewer();
                }
            }

            return result;
        }



        protected override Result SetDefaultValues()
        {
            Result result = base.SetDefaultValues();
			// Date fields among the condition controls are shown here, unlike in the add-jobs
			// applet.
			ShowConditionDateFields = true;
            return result;
        }

        public override Result InitView(object objKey)
        {
            return InitView(objKey, NullDefault.StringDefault);
        }

        /// <summary>
        /// InitInfoViewer runs before the JOB lookup. The key is cast to an int and the job is
        /// loaded by it, and the window opens only if the load succeeded. An exception shows an
        /// error box and returns an error result.
        /// </summary>
        public Result InitView(object objKey, string title)
        {
            Result retVal = Result.Success;

            try
            {
                PageTitle = title;

                InitInfoViewer(objKey, JOB);

                int intKey = Converter.CastToInt(objKey);
                IJob job = (IJob)CompList.GetByID(JOB);
                if (job != null)
                {
                    job.JobKey = intKey;
                    retVal=job.LoadByKey();
                }
                else
                {
                    string nullJobMsg = NullDefault.StringDefault;
                    ServerApplication.Strings.LoadLocalString(ref nullJobMsg, GetType().BaseType, NULL_JOB, "InitView()");
                    retVal += new Result(0, ResultSeverity.Error, nullJobMsg);
                }

                if (retVal.IsSuccess)
                {
                    //Open the infoviewer window
                    retVal += OpenWindow(PageUrl, 800, 736);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
                retVal = new Result(-1, ResultSeverity.Error, ex);
            }

            return retVal;
        }



        /// <summary>
        /// Looks up the job's task by moniker and puts the task name in the task type box. The run
        /// number box is blank when the task has no run viewer or the run number is empty or not
        /// above IntDefault. TaskTypeChanged then rebuilds the controls for that task. An unknown
        /// moniker leaves everything untouched and returns success.
        /// </summary>
        protected Result InitJobControls()
        {
            Result result = Result.Success;

            IJob job = (IJob)CompList.GetByID(JOB);

            if (job != null)
            {
				// Set TaskType and RunNumber
				Core.ConfigurationNew.Derived.BatchProcessing.TaskConfigElement taskConfigElmt = null;
				if (TaskHelper.GetTaskByMoniker(job.Moniker, out taskConfigElmt))
				{
					if (taskConfigElmt != null)
					{
						result += SetControlValue(TASK_TYPE_EDITBOX, taskConfigElmt.Name);
						// The tests short-circuit, so Convert.ToInt64 runs only on a non-empty run
						// number from a task that has a run viewer.
						if (taskConfigElmt.RunViewerMoniker == null || taskConfigElmt.RunViewerMoniker.Length == 0 || String.IsNullOrEmpty(job.RunNumber) || Convert.ToInt64(job.RunNumber) <= NullDefault.IntDefault)
						{
							result += SetControlValue(RUN_NUMBER_EDITBOX, NullDefault.StringDefault);
						}
						else
						{
							result += SetControlValue(RUN_NUMBER_EDITBOX, job.RunNumber.ToString());
						}
						result += TaskTypeChanged(taskConfigElmt.Name);
					}
				}
            }
            else
            {
                string nullJobMsg = NullDefault.StringDefault;
                ServerApplication.Strings.LoadLocalString(ref nullJobMsg, GetType().BaseType, NULL_JOB, "InitTaskTypeDropDownBox()");
                result += new Result(0, ResultSeverity.Error, nullJobMsg);
            }

            return result;
        }

        protected override Result InitialLoad()
        {
            Result retVal = Result.Success;

            try
            {
                // Sets the header before the base load, then fills the job controls and the
                // condition controls, each only if the step before succeeded.
                Page.HeaderTitle = PageTitle;

                retVal = base.InitialLoad();
                if (retVal.IsSuccess)
                {
                    retVal += InitJobControls();

                    if (retVal.IsSuccess)
                    {
						InitConditionControlsForInfoViewer();
                    }
				}
            }
            catch (Exception ex)
            {
                retVal = new Result(-1, ResultSeverity.Error, ex);
            }

            return retVal;
        }

		/// <summary>
		/// For each condition control, finds the page control by GetControlName(child.id) and
		/// switches it to info-viewer display; ids with no matching control are skipped.
		/// </summary>
		public void InitConditionControlsForInfoViewer()
		{
			if (ConditionControls != null && ConditionControls.Count > 0)
			{
				foreach (CtrlInfoBase child in ConditionControls)
				{
					System.Web.UI.Control control = this.FindControl(GetControlName(child.id));
					if (control != null)
					{
						InfoViewerPage.InitControlForInfoViewer(control);
					}
				}
			}
		}

        /// <summary>
        /// Validates the page and the child applets, where a warning also stops the update, then
        /// updates only the job's conditions inside a transaction. The job is updated only when the
        /// task yields a non-null condition. On success it queues CmdUpdateRecordSuccess.
        /// </summary>
        public override Result DefaultUpdateRule()
        {
			Result result = Result.Success;

			if (ValidatePageControls())
			{
				result = ValidateChildApplets();
				
				if (result.IsSuccess && result.Severity != ResultSeverity.Warning)
				{
					IJob job = (IJob)CompList.GetByID(JOB);

					if (job != null)
					{
						result = CurrentUser.BeginTransaction();
						if (result.IsSuccess)
						{
							try
							{
								string taskName = GetCurrentTaskName();
								string taskMoniker = TaskHelper.GetTaskMoniker(taskName, this, CurrentUser);

								Object condition = null;
								result += GetTaskConditions(taskName, out condition);
								if (result.IsSuccess && condition != null)
								{
									job.Conditions.SetCondition(condition);
									result += job.Update();
								}

								if (result.IsSuccess)
								{
									// Commit replaces the accumulated result, while rollback adds
									// to it, keeping the earlier errors.
									result = CurrentUser.CommitTransaction();
								}
								else
								{
									result += CurrentUser.RollBackTransaction();
								}

								if (result.IsSuccess)
								{
									result += Page.AddCommand(new CmdUpdateRecordSuccess());
								}
							}
							catch (Exception ex)
							{
								result += CurrentUser.RollBackTransaction();
								// Any exception rolls back and adds a Fatal result with code 30161
								// naming the job's type.
								result += new Result(this, 30161L, ResultSeverity.Fatal, string.Format("Exception attempting to update {0}", job.GetType().FullName), ex);
							}
						}
					}
					else
					{
						string nullJobMsg = NullDefault.StringDefault;
						ServerApplication.Strings.LoadLocalString(ref nullJobMsg, GetType().BaseType, NULL_JOB, "DefaultUpdateRule()");
						result += new Result(0, ResultSeverity.Error, nullJobMsg);
					}
                }
            }

            return result;
        }
	}
}
