/*
 * Drives a batch-job search page: InitialLoad swaps in a search-parameter control and a grid
 * control, then records each one's control descriptions in PageControls, which SearchControls and
 * GridControls filter by type. DefaultSearchRule builds a FreeFormPager SQL query, taking the
 * select list from the grid columns and the where clause from the search control values. It loads
 * the first page, keeps the statement parts in PagerSetting and hooks the paging callbacks.
 * AfterLoad then fills each loaded row with status text, task names and job condition values.
 * Delete and reset go through a confirmation message box whose callback receives the clicked
 * button. Per-page values live in applet state and are cleared in CleanUpStateSettings.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using DrawerControl = Welririx.UI.Web.Controls.Drawer;
using ContainerControl = Welririx.UI.Web.Controls.Container;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Code;
using Welririx.Core.ConfigurationNew.Derived.BatchManager;
using Welririx.Core.ConfigurationNew.Derived.BatchProcessing;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Extensions;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Core.BatchProcessing
{
    public abstract class TaskCalendarSearchBaseApplet : VisualApplet
    {
        /// <summary>
        /// Keys under which the title, page control list, condition names and pager statement parts
        /// are kept in applet state; CleanUpStateSettings clears the same four keys.
        /// </summary>
        private const string _Title             = "Title";       
        private const string _PageControls      = "PageControls";
        private const string _Conditions        = "Conditions";
        private const string _pagerSettings     = "pager";

        /// <summary>
        /// Fixed starting pieces of the search query. The select list and from list start empty
        /// here and are filled by BuildSelectOps, AddJobConditionParam and DefaultSearchRule. The
        /// where clause keeps only non-expired jobs with keys above 1, and every added filter is
        /// appended with a leading " AND ".
        /// </summary>
        private const string _PrimarySelect     = "SELECT ";
        private const string _PrimaryFrom       = " FROM ";
        private const string _PrimaryWhere      = " JOB.JOBKEY > 1 AND JOB.ISEXPIRED='N'";
        private const string _PrimaryOrderBy    = " ORDER BY JOB.JOBKEY";
        
        /// <summary>
        /// Used when the grid is sorted on a column that is not bound to the JOB table: a left
        /// outer join pulls in that job condition, and the order-by sorts on its readable value.
        /// The {0} placeholder receives the grid column id, which is also the condition property
        /// name.
        /// </summary>
        private const string _SortJoin          = " LEFT OUTER JOIN CORE_BATCHPROCESSING.JOBCONDITION JOBCONDITION ON JOBCONDITION.JOB = JOB.JOBKEY AND JOBCONDITION.PROPERTYNAME = '{0}'";
        private const string _SortAsc           = " ORDER BY CASE WHEN JOBCONDITION.PROPERTYNAME = '{0}' THEN JOBCONDITION.READABLEVALUE END ASC ";
        private const string _SortDesc          = " ORDER BY CASE WHEN JOBCONDITION.PROPERTYNAME = '{0}' THEN JOBCONDITION.READABLEVALUE END DESC ";

        #region Statement enum
	
        /// <summary>
        /// Indexes the slots of PagerSetting: Select, From, Where and OrderBy are saved by
        /// DefaultSearchRule, and Select and From are read back by BeforeDataSourcePage.
        /// </summary>
        public enum Statement
        {
            Select = 0,
            From   = 1, 
            Where  = 2,
            OrderBy= 3,
            Params = 4
        };
	
        #endregion
        
        #region Abstract properties and methods
            
        /// <summary>
        /// Paths of the user controls that InitialLoad swaps into the Swap_SearchParams and
        /// Swap_Grid containers.
        /// </summary>
        protected abstract string SearchParamsUrl { get;}
        protected abstract string GridUrl { get;}

        public abstract Result OnAddJobs();
        protected abstract ConfigurationNew.Derived.BatchProcessing.BatchProcessingConfig.UseCalendarType UseCalendarType { get; }
        /// <summary>
        /// Called by InitialLoad with the swap containers before their content is loaded, so
        /// derived applets can set container properties first.
        /// </summary>
        protected abstract Result SetSwapSearchParamsUccProperties(UserControlContainer container);
        protected abstract Result SetSwapGridUccProperties(UserControlContainer container);
        #endregion

        #region Custom Properties

        /// <summary>
        /// Holds the four SQL statement parts of the last search that returned rows;
        /// SetDefaultValues creates it with four empty slots.
        /// </summary>
        protected string[] PagerSetting
		{
            get { return GetStateValue<string[]>(_pagerSettings); }
			set { SaveStateValue( _pagerSettings, value );}
		}

        /// <summary>
        /// Names of the job condition properties used as filters in the current search. The count
        /// drives the JC1, JC2, ... table aliases and the commas in the from list, so
        /// DefaultSearchRule clears it before each build.
        /// </summary>
        protected System.Collections.ArrayList Conditions
        {
            get { return GetStateValue<ArrayList>(_Conditions); }
            set { SaveStateValue(_Conditions, value); }
        }

        /// <summary>
        /// Common date of the default batch server for the current user, or DateTime.MinValue when
        /// no default server is returned.
        /// </summary>
        protected virtual DateTime CommonDate
        {
            get
            {
                DateTime dt = DateTime.MinValue;
                IServer server;

                server = BatchManagerConfig.GetDefaultServer(this.CurrentUser);
                if (server != null)
                {
                    dt = server.CommonDate;
                }
                return dt;
            }
        }

        /// <summary>
        /// Both lists are taken from PageControls by control-info type. They stay empty until
        /// InitialLoad has recorded the swapped controls, and code below indexes GridControls[0] as
        /// the result grid.
        /// </summary>
        public List<CtrlInfoBase> SearchControls
        {
            get { return PageControls.FindAll<SearchCtrlInfo>(); }
        }

        public List<CtrlInfoBase> GridControls
        {
            get { return PageControls.FindAll<GridCtrlInfo>(); }
        }


        protected CtrlInfoList PageControls
        {
            get { return GetStateValue<CtrlInfoList>(_PageControls); }
            set { SaveStateValue(_PageControls, value); }
        }

        private string PageTitle
        {
            get { return GetStateValue<string>(_Title); }
            set { SaveStateValue(_Title, value); }
        }

        #endregion

        #region Page Properties


        protected override string PageUrl
        {
            // Every derived applet shares this one page, built under the application root path.
            get { return string.Format("{0}/Core/BatchProcessing/BatchProcessingApplet/TaskCalendarSearchBase.aspx", VContext.AppPath); }
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Message-box callback from OnDeleteJobs. The first value is the clicked button's name,
        /// and only the Delete button goes on. One job component is reused: it is cleared, given
        /// the row's JOBKEY and deleted for each selected row. The loop stops at the first failure,
        /// and the search is then rerun so the grid drops the deleted rows.
        /// </summary>
        public virtual Result DeleteJobs( params object[] vals)
        {
            Result result = Result.Success;

            if (vals != null && vals.Length > 0 && (string)vals[0] == CmdShowMessageBox.MessageBoxButton.Delete.ToString())
            {
                GridState grdResult = this.GetControlValueContaining<GridState>(GridControls[0].id);
                IJob job = ServerApplication.NewComponent<IJob>();

                if (grdResult != null)
                {
                    foreach (GridState.GridRow row in grdResult.SelectedRows)
                    {
                        result = job.Clear();
                        if (!result.IsSuccess)
                        {
                            break;
                        }
                        job.JobKey = int.Parse(row.Cells["JOBKEY"].Value.ToString());

                        result = job.Delete();
                        if (!result.IsSuccess)
                        {
                            break;
                        }
                    }
                    result += DefaultSearchRule();
                }
                job.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Looks for selected jobs that have already run. Each row's job is loaded by key. At the
        /// first job whose status is not NotRun, a Continue/Cancel warning names the task, using
        /// JOBNAME or MONIKER when the name is empty, and shows its scheduled date. The method then
        /// returns a Confirmation result, so OnDeleteJobs does not also show its delete prompt.
        /// Load failures and exceptions come back as error results.
        /// </summary>
        private Result CheckBeforeDelete(GridState grid)
        {
            Result result = Result.Success;

            try
            {
                if (grid.SelectedRows.Count > 0)
                {
                    using (IJob job = ServerApplication.NewComponent<IJob>())
                    {
                        foreach (GridState.GridRow row in grid.SelectedRows)
                        {
                            int jbKey = int.Parse(row.Cells["JOBKEY"].Value.ToString());

                            result = job.Clear();
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                            job.JobKey = jbKey;
                            result = job.LoadByKey();
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                            if (job.Status != BatchTaskLastInvocationStatus.NotRun)
                            {
                                string taskName = row.Cells["JOBNAME"].Value.ToString().Length > 0 ? row.Cells["JOBNAME"].Value.ToString() : row.Cells["MONIKER"].Value.ToString() ;
                                result = OpenMessageBox(LoadLocalString("JobAlreadyRun", this.GetType().BaseType, new string[] { taskName, job.ScheduledDate.Date.ToString("d") }),
                                                        CmdShowMessageBox.MessageBoxType.Warning,
                                                        null,
                                                        CmdShowMessageBox.MessageBoxButton.Continue, 
                                                        CmdShowMessageBox.MessageBoxButton.Cancel);
                                if (!result.IsSuccess)
                                {
                                    break;
                                }
                                // Replaces the message box result with a Confirmation marker;
                                // OnDeleteJobs checks this severity to tell "warning shown" apart
                                // from "nothing found".
                                result = new Result(0, ResultSeverity.Confirmation, "");
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);
            }

            return result;
        }

        /// <summary>
        /// Starts deletion only when grid rows are selected. If CheckBeforeDelete shows a warning
        /// or fails, no delete prompt follows. Otherwise a singular or plural prompt is chosen by
        /// the selected count. DeleteJobs runs as its callback with the button clicked.
        /// </summary>
        public virtual Result OnDeleteJobs()
        {
            Result result = Result.Success;
            GridState grdResult = this.GetControlValueContaining<GridState>(GridControls[0].id);
            if (grdResult != null && grdResult.SelectedRows.Count > 0)
            {
                result = CheckBeforeDelete(grdResult);
                if (result.IsSuccess && result.Severity != ResultSeverity.Confirmation)
                {
                    switch (grdResult.SelectedRows.Count)
                    {
                        case 0:
                            result = OpenMessageBox( LoadLocalString("NoJobsToDelete",this.GetType().BaseType,null),
                                                    CmdShowMessageBox.MessageBoxType.Warning,
                                                    null,
                                                    CmdShowMessageBox.MessageBoxButton.Continue, 
                                                    CmdShowMessageBox.MessageBoxButton.Cancel);
                            break;
                        case 1:
                            result = OpenMessageBox( LoadLocalString("DeleteJobsPromptSingle",this.GetType().BaseType, new string[] { grdResult.SelectedRows.Count.ToString() }),
                                                     CmdShowMessageBox.MessageBoxType.YesNo, 
                                                     new EventDelegate(this.DeleteJobs),
                                                     CmdShowMessageBox.MessageBoxButton.Delete,
                                                     CmdShowMessageBox.MessageBoxButton.Continue,
                                                     CmdShowMessageBox.MessageBoxButton.No
                                                     );
                            break;
                        default:
                            result = OpenMessageBox( LoadLocalString("DeleteJobsPrompt",this.GetType().BaseType, new string[] { grdResult.SelectedRows.Count.ToString() }),
                                                     CmdShowMessageBox.MessageBoxType.YesNo, 
                                                     new EventDelegate(this.DeleteJobs),
                                                     CmdShowMessageBox.MessageBoxButton.Delete,
                                                     CmdShowMessageBox.MessageBoxButton.Continue,
                                                     CmdShowMessageBox.MessageBoxButton.No
                                                     );
                            break;
                    } 
                }
            }

            return result;
        }

        /// <summary>
        /// Message-box callback from OnResetJobs. It reacts to the Delete button name, the same
        /// button offered by that prompt. Each selected job is loaded by its JOBKEY and reset, the
        /// loop stops at the first failure, and the search is rerun afterwards.
        /// </summary>
        public virtual Result ResetJobs(params object[] vals)
        {
            Result result = Result.Success;
            if (vals != null && vals.Length > 0 && (string)vals[0] == CmdShowMessageBox.MessageBoxButton.Delete.ToString())
            {
                GridState grdResult = this.GetControlValueContaining<GridState>(GridControls[0].id);
                using (IJob job = ServerApplication.NewComponent<IJob>())
                {
                    if (grdResult != null)
                    {
                        foreach (GridState.GridRow row in grdResult.SelectedRows)
                        {

                            result = job.Clear();
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                            job.JobKey = Converter.CastToInt(row.Cells["JOBKEY"].Value);
                            result = job.LoadByKey();
                            if (!result.IsSuccess)
                            {
                                break;
                            }

                            result = job.Reset();
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                        }
                        result += DefaultSearchRule();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Picks a message by the number of selected rows. With zero rows a warning is shown and no
        /// callback is attached. With one or more rows a singular or plural prompt calls ResetJobs.
        /// </summary>
        public virtual Result OnResetJobs()
        {
            Result result = Result.Success;
            GridState grdResult = this.GetControlValueContaining<GridState>(GridControls[0].id);
            if (grdResult != null)
            {
                switch (grdResult.SelectedRows.Count)
                {
                    case 0:
                        result = OpenMessageBox( LoadLocalString("NoJobsToReset",this.GetType().BaseType,null),
                                                 CmdShowMessageBox.MessageBoxType.Warning,
                                                 null,
                                                 CmdShowMessageBox.MessageBoxButton.Continue, 
                                                 CmdShowMessageBox.MessageBoxButton.Cancel);
                        break;
                    case 1:
                        result = OpenMessageBox( LoadLocalString("ResetJobsPromptSingle",this.GetType().BaseType, new string[] { grdResult.SelectedRows.Count.ToString() }), 
                                                 CmdShowMessageBox.MessageBoxType.YesNo, 
                                                 new EventDelegate(this.ResetJobs), 
                                                 CmdShowMessageBox.MessageBoxButton.Delete, 
                                                 CmdShowMessageBox.MessageBoxButton.Continue,
                                                 CmdShowMessageBox.MessageBoxButton.No);
                        break;
                    default:
                        result = OpenMessageBox( LoadLocalString("ResetJobsPrompt",this.GetType().BaseType, new string[] { grdResult.SelectedRows.Count.ToString() }), 
                                                 CmdShowMessageBox.MessageBoxType.YesNo, 
                                                 new EventDelegate(this.ResetJobs), 
                                                 CmdShowMessageBox.MessageBoxButton.Delete, 
                                                 CmdShowMessageBox.MessageBoxButton.Continue,
                                                 CmdShowMessageBox.MessageBoxButton.No);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Runs when the common-date child applet closes. Any returned value is taken to mean the
        /// date may have changed, so the CommonDate control is refreshed from the default server.
        /// </summary>
        public virtual Result OnSetCommonDateClosed(params object[] vals)
        {
            Result result = Result.Success;

            try
            {
                if (vals.Length > 0) 
                {
                    this.SetControlValueContaining("CommonDate", this.CommonDate);
                }
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);
            }

            return result;
        }

        public virtual Result OnSetCommonDate()
        {
            return this.CallChildApplet("Welririx.Core.BatchProcessing.SetCommonDateApplet", new EventDelegate(this.OnSetCommonDateClosed), null);
        }

        /// <summary>
        /// The first value is the job key as a string; it is parsed to int and passed to the job
        /// viewer, and closing the viewer refreshes the grid through JobViewerClosed.
        /// </summary>
        public virtual Result OnZoomScheduled(params object[] vals)
        {
            Result result = Result.Success;

            if (vals != null && vals.Length > 0)
            {
                int jobKey = int.Parse((string)vals[0]);
                result += CallChildApplet("Welririx.Billing.BillingCalendarJobInfoviewerApplet", new EventDelegate(this.JobViewerClosed), new Object[] { jobKey, "Billing Calendar Job InfoViewer" });
            }
            return result;
        }

        /// <summary>
        /// Reloads the current page from the pager before refreshing the grid, so rows changed by a
        /// child applet show their new values without a new search.
        /// </summary>
        protected virtual Result ResetGrid()
        {
            Result result = Result.Success;
            GridState grdResult = this.GetControlValContaining<GridState>(GridControls[0].id);
            if (grdResult != null)
            {
                DataViewPager pager = grdResult.DataSource as DataViewPager;
                if (pager != null)
                {
                    pager.RefreshPage();
                }
                result = grdResult.Refresh(true);
            }

            return result;
        }

        public virtual Result JobViewerClosed(params object[] vals)
        {
            return ResetGrid();
        }
        /// <summary>
        /// Opens the run viewer of the job whose key is in the first value. Nothing opens unless
        /// the job loads, has a non-empty run number, and its task config names a run viewer
        /// moniker. The run number is parsed to int and passed with false. Exceptions, including a
        /// parse failure, come back as an error result.
        /// </summary>
        public virtual Result OnZoomRunNo(params object[] vals)
        {
            Result result = Result.Success;

            try
            {
                if (vals != null && vals.Length > 0)
                {
                    using (IJob job = ServerApplication.NewComponent<IJob>())
                    {
                        job.JobKey = int.Parse(vals[0].ToString());
                        result = job.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound && (job.RunNumber != null && job.RunNumber.Length > 0))
                        {
                            TaskConfigElement task = TaskHelper.GetTaskByMoniker(job.Moniker);
                            if (task != null)
                            {
                                string runViewer = task.RunViewerMoniker;
                                if (runViewer != null)
                                {
                                    int numRun = int.Parse(job.RunNumber);
                                    result = this.CallChildApplet(runViewer, null, new Object[] { numRun, false });
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                result = new Result(-1, ResultSeverity.Error, ex);

            }
            return result;
        }
        #endregion

        /// <summary>
        /// Creates the state objects before base.SetDefaultValues runs. PagerSetting gets four
        /// slots, one per Select, From, Where and OrderBy. The Job component is registered in the
        /// component list.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result tmpResult = Result.Success;
            PageControls = new CtrlInfoList();
            Conditions = new System.Collections.ArrayList();
            this.PageValidationMode             = PageValidationMode.Client;
            this.PagerSetting                   = new string[4];
            
            tmpResult = base.SetDefaultValues();
            
            this.CompList.Add("Welririx.Core.BatchProcessing.Job", "Job");

            return tmpResult;
        }
        
        protected override void CleanUpStateSettings()
        {         
            base.ClearStateValue(_Title);
            base.ClearStateValue(_PageControls);
            base.ClearStateValue(_Conditions);
            base.ClearStateValue(_pagerSettings);
            
            base.CleanUpStateSettings();
        }

        #region InitView Methods

        /// <summary>
        /// Stores the title in state; InitialLoad later shows it as the page header.
        /// </summary>
        public virtual Result InitView(string title)
        {
            this.PageTitle = title;

            return SetViewPage(PageUrl);
        }

        /// <summary>
        /// Hooks for derived applets, called by InitialLoad right after each swapped control is
        /// loaded and before its controls are recorded.
        /// </summary>
        protected virtual Result AfterParamsLoad()
        {
            return Result.Success;
        }

        protected virtual Result AfterGridLoad()
        {
            return Result.Success;
        }

        #endregion

        #region Initial Load Methods

        /// <summary>
        /// The order of steps matters. The container properties are set before swapping. After each
        /// SwapView, the swap command found holds the controls of the content just loaded, and they
        /// are recorded as search controls and then as grid controls. All later code that reads
        /// SearchControls or GridControls[0] depends on this having run.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            try
            {
                Page.HeaderTitle = this.PageTitle;
                result = base.InitialLoad();

                result += SetSwapSearchParamsUccProperties(FindControl<UserControlContainer>("Swap_SearchParams"));
                result += SetSwapGridUccProperties(FindControl<UserControlContainer>("Swap_Grid"));
                        
                result += SwapView("Swap_SearchParams", this.SearchParamsUrl);
                result += AfterParamsLoad();

                CmdSwapContentBase swapCommand = this.FindCommandByType<CmdSwapContentBase>();
                if (swapCommand != null)
                {
                    result += PageControls.Add<SearchCtrlInfo>(swapCommand.Controls);
                }

                result += SwapView("Swap_Grid", this.GridUrl);
                result += AfterGridLoad();

                swapCommand = this.FindCommandByType<CmdSwapContentBase>();
                if (swapCommand != null)
                {
                    result += PageControls.Add<GridCtrlInfo>(swapCommand.Controls);

                }
            }
            catch (Exception ex)
            {
                result = new Result(-1, ResultSeverity.Error, ex);
            }

            return result;
        }

        #endregion

        #region Search methods

        /// <summary>
        /// Turns one edit box into a filter. Dates filter by equality unless empty (MinValue).
        /// General text is trimmed and uppercased. Text with % or ? becomes a LIKE pattern with ?
        /// turned into _, so "AB?C%" becomes "AB_C%". Other text is compared with equality, and
        /// empty text or any other format adds no filter. Columns with a bind go against the JOB
        /// table, and the rest go through a job condition join.
        /// </summary>
        protected virtual Result AddEditBoxParam(FreeFormPager pager, SearchCtrlInfo ctrl)
        {
            Result result = Result.Success;

            try
            {
                object value = null;
                ComparisonOperator op = ComparisonOperator.HasData;

                switch (ctrl.format)
                {
                    case "DateTime":
                    case "Date":
                        {
                            value = this.GetControlValueContaining<DateTime>(ctrl.id);
                            if (((DateTime)value) != DateTime.MinValue)
                                op = ComparisonOperator.Equal;
                        }
                        break;
                    case "General":
                        {
                            value = this.GetControlValueContaining<string>(ctrl.id).Trim().ToUpper();

                            if (((string)value).Length > 0)
                            {
                                if (((string)value).Contains("%") || ((string)value).Contains("?"))
                                {
                                    value = ((string)value).Replace("?", "_");
                                    op = ComparisonOperator.Like;
                                }
                                else
                                {
                                    op = ComparisonOperator.Equal;
                                }
                            }
                        }
                        break;
                }

                // The moniker box holds a task name, not a moniker, so the raw text is read again.
                // For equality the name is mapped to its task's moniker when a task matches. For a
                // pattern, every matching moniker is added to an IN list with parameters such as
                // MONIKER_M0 and MONIKER_M1, and op becomes HasData so no second filter is added.
                // When nothing matches, op becomes Equal and the pattern text itself is compared.
                if (ctrl.id.ToUpper() == "MONIKER" && op != ComparisonOperator.HasData)
                {
                    value = this.GetControlValueContaining<string>(ctrl.id).Trim().ToUpper();

                    if (op == ComparisonOperator.Equal)
                    {
                        TaskConfigElement task;
                        if (TaskHelper.GetTaskWithName((string)value, out task, CurrentUser))
                        {
                            value = task.Moniker.ToUpper();
                        }
                    }
                    else
                    {
                        List<string> monikers = TaskHelper.GetTaskByWildCard((string)value);
                        string upper = CurrentUser.GetProvider().Dialect.RenderUpperFunction(string.Format("JOB.{0}",ctrl.id.ToUpper()));
                        if(monikers != null && monikers.Count > 0)
                        {
                            pager.Where += string.Format(" AND {0} IN (", upper);

                            for(int i=0; i < monikers.Count; i++)
                            {
                                string monikerParam = string.Format("{0}_M{1}", ctrl.id, i);
                                pager.Params.Add(new DBParameter(monikerParam, monikers[i].ToUpper()));
                                pager.Where += string.Format("{0}{1}", CurrentUser.GetProvider().Dialect.CreateParameterName(monikerParam), (i< monikers.Count-1) ? "," : "");
                            }
                            
                            pager.Where += ")";
                        }

                        op = (monikers == null || monikers.Count == 0) ? ComparisonOperator.Equal : ComparisonOperator.HasData;
                    }

                }

                if (op != ComparisonOperator.HasData)
                {
                    if (ctrl.bind.Length > 0)
                    {
                        //Render the filter operator for the Job table column
                        string column = CurrentUser.GetProvider().Dialect.RenderUpperFunction(string.Format("JOB.{0}", ctrl.id.ToUpper()));

                        //Create the filter parameter for the single value string
                        string queryValue = CurrentUser.GetProvider().Dialect.CreateParameterName(ctrl.id);

                        //Now we add the Filter parameter to the search Parameters for the search to be performed
                        pager.Params.Add(new DBParameter(ctrl.id, value));

                        //Now we add the filter where clause so that it can be filtered
                        if (op == ComparisonOperator.Equal)
                        {
                            pager.Where += string.Format(" AND {0} = {1}", column, queryValue);
                        }
                        else
                        {
                            pager.Where += string.Format(" AND {0} like {1}", column, queryValue);
                        }
                    }
                    else
                    {
                        // Columns without a bind are job condition properties; the value goes to
                        // the condition join, which uppercases it to match the uppercased column.
                        result += AddJobConditionParam(pager, op, ctrl.id, value.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);

            }

            return result;
        }

        /// <summary>
        /// A checked box adds no filter. An unchecked box limits results to jobs whose matching JOB
        /// column is 'N'.
        /// </summary>
        protected virtual Result AddCheckBoxParam(FreeFormPager pager, SearchCtrlInfo ctrl)
        {
            Result result = Result.Success;

            try
            {
                bool value = this.GetControlValContaining<bool>(ctrl.id);

                if (!value)
                {
                    pager.Where += string.Format(" AND JOB.{0} = 'N'", ctrl.id.ToUpper());
                }
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);

            }

            return result;
        }

        /// <summary>
        /// Empty and "0" mean no selection. Otherwise the enumeration type is looked up from the
        /// control's moniker and bind, the value is parsed as an enum name or number, and its int
        /// value is compared to the JOB column. A parse or cast failure is caught and returned as
        /// an error result.
        /// </summary>
        protected virtual Result AddDropDownParam(FreeFormPager pager, SearchCtrlInfo ctrl)
        {
            Result result = Result.Success;

            try
            {
                string value = this.GetControlValContaining<string>(ctrl.id);

                if (value != null && value.Length > 0 && value != "0")
                {

                    Type type;
                    bool flags;

                    result = EnumerationUtil.GetEnumerationTypeInfo(ctrl.moniker, ctrl.bind, out type, out flags);

                    if (result.IsSuccess)
                    {
                        //Create the filter parameter for the single value string
                        string queryValue = CurrentUser.GetProvider().Dialect.CreateParameterName(ctrl.id);

                        //Now we convert the current test value into an enum
                        object enumValue = Enum.Parse(type, value);

                        //Now we add the Filter parameter to the search Parameters for the search to be performed
                        pager.Params.Add(new DBParameter(ctrl.id, (int)enumValue));

                        //Now we add the filter where clause so that it can be filtered
                        pager.Where += string.Format(" AND JOB.{0} = {1}", ctrl.id.ToUpper(), queryValue);
                    }
                }
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);

            }

            return result;
        }

        /// <summary>
        /// The first range item is the lower bound, compared with the date part of its value. The
        /// second item is the upper bound, compared with MaxTime() of its value. With only one item
        /// that same box supplies both bounds. Either bound is skipped when its text is empty, and
        /// each parameter is named after its own edit box ID.
        /// </summary>
        protected virtual Result AddSearchRangeParam(FreeFormPager pager, SearchCtrlInfo ctrl)
        {
            Result result = Result.Success;

            try
            {
                SearchRange range = this.GetControlValueContaining<SearchRange>(ctrl.id);

                if (range != null && range.Items.Count > 0)
                {
                    EditBox editBoxFrom = range.Items[0];
                    string value;
                    string queryValue;

                    value = (string)editBoxFrom.Value;
                    if (value.Length > 0)
                    {
                        queryValue = CurrentUser.GetProvider().Dialect.CreateParameterName(editBoxFrom.ID);

                        pager.Params.Add(new DBParameter(editBoxFrom.ID, DateTime.Parse(value).Date));
                        pager.Where += string.Format(" AND JOB.{0} >= {1}", ctrl.id.ToUpper(), queryValue);
                    }

                    if (range.Items.Count > 1)
                    {
                        editBoxFrom = range.Items[1];
                    }

                    value = (string)editBoxFrom.Value;
                    if (value.Length > 0)
                    {
                        queryValue = CurrentUser.GetProvider().Dialect.CreateParameterName(editBoxFrom.ID);

                        pager.Params.Add(new DBParameter(editBoxFrom.ID, DateTime.Parse(value).MaxTime()));
                        pager.Where += string.Format(" AND JOB.{0} <= {1}", ctrl.id.ToUpper(), queryValue);
                    }
                }
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);

            }

            return result;
        }
        
        /// <summary>
        /// Dispatches each search control by type and stops at the first failing one. Unknown types
        /// add nothing. Every added filter is appended to pager.Where and pager.Params, so the
        /// order of controls sets the order of clauses.
        /// </summary>
        protected virtual Result BuildWhereOps(FreeFormPager pager)
        {
            Result result = Result.Success;

            foreach (SearchCtrlInfo ctrl in this.SearchControls)
            {
                switch (ctrl.type)
                {
                    case "EditBox":
                        result = AddEditBoxParam(pager, ctrl);
                        break;
                    case "SearchRange":
                        result = AddSearchRangeParam(pager, ctrl);
                        break;
                    case "CheckBox":
                        result = AddCheckBoxParam(pager, ctrl);
                        break;
                    case "DropDownBox":
                        result = AddDropDownParam(pager, ctrl);
                        break;
                }

                if (!result.IsSuccess)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds each grid column that has a product family to the select list. The first column
        /// gets a leading space and the rest a comma, so two columns A and B give "SELECT  A,B".
        /// This must run before BuildWhereOps, whose condition columns are appended with a leading
        /// comma.
        /// </summary>
        protected virtual Result BuildSelectOps(FreeFormPager pager)
        {
            Result result = Result.Success;
            try
            {
                int ctr = 0;
                
                foreach (GridCtrlInfo ctrl in GridControls[0].children)
                {
                    if (ctrl.productFamily.Length > 0)
                    {
                        ctr++;
                        pager.Select += string.Format("{0}{1}", ctr == 1 ? " " : ",", ctrl.name.ToUpper());
                    }
                }
            }
            catch (Exception e)
            {

                result = new Result(-1, ResultSeverity.Error, e);

            }

            return result;
        }

        #endregion

        #region AfterLoad Methods

        /// <summary>
        /// Prepares one loaded row for display. STATUS is turned into the display text of the
        /// Job.Status enumeration and written to JOBSTATUS. RUNNUMBER is blanked when the task has
        /// no run viewer or the number is at or below NullDefault.IntDefault. MONIKER is replaced
        /// by the task name last, because the earlier lookups need the moniker.
        /// </summary>
        protected virtual Result ModifyGridRow(DataRow row)
        {
            Result result = Result.Success;


            Type type;
            bool flags = false;
            result = EnumerationUtil.GetEnumerationTypeInfo("Welririx.Core.BatchProcessing.Job", "Job.Status", out type, out flags);

            if (result.IsSuccess)
            {
                int lastStatus = Converter.CastToInt(row["STATUS"]);
                EnumerationUtil util = ServerApplication.EnumerationsConfig.GetEnumerationUtil(type);

                row["JOBSTATUS"] = util.GetDisplayText((BatchTaskLastInvocationStatus)lastStatus);
            }

            if (result.IsSuccess)
            {
                int? runNumber = Converter.CastToInt(row["RUNNUMBER"]);
                if (runNumber != null)
                {

                    TaskConfigElement task = TaskHelper.GetTaskByMoniker(Converter.CastToString(row["MONIKER"]));
                    if (task != null)
                    {
                        if (
                            (task.RunViewerMoniker == null || task.RunViewerMoniker.Length == 0) ||
                            ((runNumber <= NullDefault.IntDefault) && (runNumber !=null))
                           )
                        {
                         row["RUNNUMBER"] = "";
                        }
                    }
                }
            }

            if (result.IsSuccess)
            {
                TaskConfigElement task = TaskHelper.GetTaskByMoniker(Converter.CastToString(row["MONIKER"]));
                if (task != null)
                {
                    row["MONIKER"] = task.Name;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies job conditions into grid columns that have no bind and whose id matches the
        /// condition property name, ignoring case. When the condition has a value moniker and its
        /// value is "0" or "1", the cell is left empty. Otherwise the readable value is shown.
        /// </summary>
        protected virtual Result ModifyConditions(DataRow row, IJobConditionCollection conditions, List<CtrlInfoBase> searchControls)
        {
            Result result = Result.Success;
            
            foreach (IJobCondition condition in conditions)
            {
                foreach (GridCtrlInfo  ctrl in GridControls[0].children)
                {
                    if (ctrl.bind.Length <= 0 && condition.PropertyName.ToUpper() == ctrl.id.ToUpper())
                    {
                        string val = condition.ReadableValue;

                        if (!String.IsNullOrEmpty(condition.ValueMoniker))
                        {
                            if (condition.Value != "0" && condition.Value != "1")
                            {
                                val = condition.ReadableValue;
                            }
                            else
                            {
                                val = String.Empty;
                            }
                        }

                        row[condition.PropertyName.ToUpper()] = val;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs for each row of the loaded page: it loads that row's job conditions by JOBKEY, then
        /// applies ModifyGridRow and ModifyConditions, and stops at the first failure. One
        /// condition collection is cleared and reused per row. AcceptChanges marks the edited cells
        /// as unchanged, so the display edits are not reported as pending row changes.
        /// </summary>
        protected virtual Result AfterLoad()
        {
            Result result = Result.Success;

            try
            {
                using (IJobConditionCollection conditions = ServerApplication.NewComponent<IJobConditionCollection>())
                {
                    GridState grdResult = this.GetControlValContaining<GridState>(GridControls[0].id);
                    if (grdResult != null)
                    {
                        DataViewPager records = (DataViewPager)grdResult.DataSource;
                        for (int i = 0; i < records.Table.Rows.Count; i++)
                        {
                            DataRow row = records.Table.Rows[i];

                            conditions.Clear();
                            conditions.Job = Converter.CastToInt(row["JOBKEY"]);
                            result = conditions.Load();
                            if (!result.IsSuccess)
                            {
                                break;
                            }

                            result = ModifyGridRow(row);
                            if (!result.IsSuccess)
                            {
                                break;
                            }

                            result = ModifyConditions(row, conditions, this.SearchControls);
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                        }
                        records.Table.AcceptChanges();
                    }
                }
            }

            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);
            }

            return result;
        }

        #endregion

        #region Pager Callback

        /// <summary>
        /// Paging callback run before a page loads. When the pager has a sort, Select and From are
        /// first reset to the saved values from the last search, so sort joins do not pile up over
        /// repeated sorts. A column bound to the JOB table keeps the pager's own ordering. A
        /// condition column, such as "Region" sorted ascending, gets the condition join and a CASE
        /// order-by on its readable value. The handler returns void, so failures are thrown as
        /// ResultException.
        /// </summary>
        public virtual void BeforeDataSourcePage(object sender, PagerEventArgs e)
        {
            Result result = Result.Success;

            try
            {
                FreeFormPager pager = sender as FreeFormPager;
                if (pager != null && pager.CurrentSort != null && pager.CurrentSort.Length > 0)
                {
                    pager.Select = PagerSetting[(int)Statement.Select];
                    pager.From = PagerSetting[(int)Statement.From];

                    string fieldSort = pager.CurrentSort[0].Field;
                    
                    foreach (CtrlInfoBase ctrl in GridControls[0].children)
                    {
                        if (fieldSort == ctrl.id)
                        {
                            if (ctrl.bind.Length > 0)
                            {
                                break;
                            }

                            pager.From += string.Format(_SortJoin, ctrl.id);

                            if (pager.CurrentSort[0].Direction == OrderByDirection.Ascending)
                            {
                                pager.OrderBy = string.Format(_SortAsc, ctrl.id);
                            }
                            else
                            {
                                pager.OrderBy = string.Format(_SortDesc, ctrl.id);
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = new Result(-1, ResultSeverity.Error, ex);
            }

            if (!result.IsSuccess)
            {
                throw new ResultException(result);
            }
        }

        /// <summary>
        /// After each page load the new rows get the same decoration as the first page; failures
        /// are thrown because the event handler cannot return a result.
        /// </summary>
        public virtual void AfterDataSourcePage(object sender, PagerEventArgs e)
        {
            Result result = AfterLoad();
            if (!result.IsSuccess)
            {
                throw new ResultException(result);
            }
        }

        /// <summary>
        /// Runs a fresh search. Conditions are cleared so aliases restart at JC1, and the grid is
        /// emptied. The pager is built from the fixed pieces, the select list, then the filters,
        /// and only then is the JOB table appended, because the leading comma depends on how many
        /// condition tables were added first. For example, one condition filter gives a from list
        /// of " FROM  CORE_BATCHPROCESSING.JOBCONDITION JC1, CORE_BATCHPROCESSING.JOB JOB".
        /// </summary>
        public override Result DefaultSearchRule()
        {
            Result result = Result.Success;
            try
            {
                this.Conditions.Clear();
                GridState grdResult = this.GetControlValContaining<GridState>(GridControls[0].id);
                grdResult.DataSource = new DataTable();
                grdResult.ClearSelections();
                result = grdResult.Refresh(true);
                FreeFormPager pager = new FreeFormPager(_PrimarySelect, _PrimaryFrom, _PrimaryWhere, _PrimaryOrderBy, CurrentUser.GetProvider());
                //As the description is too long for sorting in the Where Clause for Large Oracle databases,
                //so we added the Description_search field with 500 characters which will be only used for sorting
                pager.SetSortFieldTransformation(column => !string.IsNullOrWhiteSpace(column) && column.ToLower() == "job.description" ? "Job.Description_Search" : column);
                result += BuildSelectOps(pager);
                result += BuildWhereOps(pager);

                pager.From += string.Format("{0} CORE_BATCHPROCESSING.JOB JOB", Conditions.Count > 0 ? "," : "");

                // Loads the first page. When the search succeeds and returns rows, the statement
                // parts are saved for BeforeDataSourcePage. Unbound grid columns are added to the
                // data table so ModifyConditions has cells to write into. The paging callbacks are
                // attached and the grid is bound. Zero rows leave the grid bound to the empty
                // table.
                int recCount = pager.LoadPage(0, pager.MaxRecords);
                if (result.IsSuccess && recCount > 0)
                {
                    PagerSetting[(int)Statement.Select]     = pager.Select;
                    PagerSetting[(int)Statement.From]       = pager.From;
                    PagerSetting[(int)Statement.Where]      = pager.Where;
                    PagerSetting[(int)Statement.OrderBy]    = pager.OrderBy;

                    foreach (CtrlInfoBase ctrl in GridControls[0].children)
                    {
                        if (ctrl.bind.Length == 0)
                        {
                            pager.DataTable.Columns.Add(ctrl.id.ToUpper());
                        }
                    }
                    grdResult.Columns["STATUS"].DataType = DataType.STRING_TYPE;

                    pager.AfterPage += new EventHandler<PagerEventArgs>(this.AfterDataSourcePage);
                    pager.BeforePage += new EventHandler<PagerEventArgs>(this.BeforeDataSourcePage);

                    grdResult.AddData(pager);
                    // The callbacks were attached after the first page had already loaded, so that
                    // page is decorated here directly.
                    result = AfterLoad();
                }
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);
            }

            return result;
        }

        /// <summary>
        /// Adds one job condition filter through its own JOBCONDITION alias, JC followed by the
        /// condition count, so a second filter uses JC2. The alias's columns are added to the
        /// select list. Its table goes into the from list, with a comma from the second alias on.
        /// It is joined to JOB by key and property name, then compared with the uppercased readable
        /// value by = or LIKE.
        /// </summary>
        protected virtual Result AddJobConditionParam(FreeFormPager pager, ComparisonOperator op, string name, string val)
        {
            Result result = Result.Success;
            
            try
            {
                this.Conditions.Add(name);
                string queryJoin = string.Format("JC{0}", Conditions.Count.ToString());
                
                string queryValue = CurrentUser.GetProvider().Dialect.CreateParameterName(queryJoin + "_VALUE");
                string upperValueColumn = CurrentUser.GetProvider().Dialect.RenderUpperFunction(string.Format("{0}.READABLEVALUE", queryJoin));

                pager.Select += string.Format(", {0}.JOB AS {0}JOB, {0}.PROPERTYNAME AS {0}PROPERTYNAME, {0}.READABLEVALUE AS {0}VALUE", queryJoin);
                pager.From += string.Format("{0} CORE_BATCHPROCESSING.JOBCONDITION {1}", Conditions.Count > 1 ? "," : "", queryJoin);
                pager.Where += string.Format(" AND JOB.JOBKEY = {0}.JOB AND {0}.PROPERTYNAME = '{1}'", queryJoin, name);

                if (op == ComparisonOperator.Equal)
                {
                    pager.Where += string.Format(" AND {0} = {1}", upperValueColumn, queryValue);
                }
                else
                {
                    pager.Where += string.Format(" AND {0} LIKE {1}", upperValueColumn, queryValue);
                }

                //we uppercase the value as the where clause is uppercasing this
                pager.Params.Add(new DBParameter(queryJoin + "_VALUE", val.ToUpper()));
            }
            catch (Exception e)
            {
                result = new Result(-1, ResultSeverity.Error, e);
            }

            return result;
        }

        #endregion

        #region Display Task Options Methods

        /// <summary>
        /// Runs when the available-tasks child applet closes; a returned task is written into the
        /// Moniker box, and focus goes back to that box in either case.
        /// </summary>
        public virtual Result OnAvailableTasksClosed(params Object[] vals)
        {
            Result result = Result.Success;

            if (vals != null && vals.Length > 0)
            {
                result = SetControlValueContaining("Moniker", vals[0]);
            }
            result += Page.AddCommand(new CmdSetFocus("Moniker"));

            return result;
        }

        /// <summary>
        /// Passes the text of the control that fired the command, along with the calendar type of
        /// the derived applet, so the task list opens filtered for it.
        /// </summary>
        public virtual Result OnShowAvailableTasks()
        {
            Result result = Result.Success;
            string taskName = this.GetControlValContaining<string>(this.VContext.SourceID);
            result = this.CallChildApplet("Welririx.Core.BatchProcessing.AvailableTasksApplet", new EventDelegate(this.OnAvailableTasksClosed), new object[] { taskName, UseCalendarType });
            return result;
        }

        #endregion

        #region Other public methods and commands

        /// <summary>
        /// Sets the common date through the server collection component; the component is disposed
        /// when the call returns.
        /// </summary>
        protected virtual Result SetCommonDate(DateTime dt)
        {
            Result result = Result.Success;

            using (IServerCollection baseServers = ServerApplication.NewComponent<IServerCollection>())
            {
                result = baseServers.SetCommonDate(dt);
            }

            return result;
        }

        /// <summary>
        /// Takes a table whose keys are menu command IDs and whose values are access codes. Each
        /// command under the btnAction button of NavigationBar1 is removed from its context menu
        /// when the current user lacks that access, while commands not in the table stay. Commands
        /// are collected first and removed after the loop, so the menu is not changed while it is
        /// being enumerated.
        /// </summary>
        protected virtual void SetActionMenuAccess(System.Collections.Hashtable AccessItems)
        {
            Button actionBtn = null;
            System.Collections.ArrayList accessList = new System.Collections.ArrayList();
            NavigationBar toolBarNavBar;

            toolBarNavBar = FindControl<NavigationBar>("NavigationBar1");

            foreach (Button tmpActionBtn in toolBarNavBar.Items)
            {
                if (tmpActionBtn.ID == "btnAction")
                {
                    actionBtn = tmpActionBtn;
                    break;
                }
            }

            foreach (MenuCommand cmd in actionBtn.ContextMenu)
            {
                foreach (DictionaryEntry item in AccessItems)
                {
                    if (cmd.ID == (string)item.Key)
                    {
                        if (!this.CurrentUser.HasAccess((int)item.Value))
                        {
                            accessList.Add(cmd);
                        }
                        break;
                    }
                }
            }

            foreach (MenuCommand item in accessList)
            {
                actionBtn.ContextMenu.Remove(item);
            }
        }
        #endregion
    }
}
