/*
 * Search screen over the batch task log. InitialLoad rebuilds the navigation bar with an Action
 * menu and fills the status filter from the BatchTaskLastInvocationStatus enumeration.
 * PerformSearch turns the expired, disabled and status controls into database operatives for the
 * base search. Deletion comes in three forms: selected rows, a bulk SQL delete, and the grid's
 * deleted key. Each runs in a transaction and refreshes the search afterwards. Deletes that ask
 * the user first are split into a method that opens a confirmation box and a callback that acts
 * only on a Yes answer.
 */
using System;
using Welririx.Core;
using Welririx.Core.Configuration;
using Welririx.Core.Data;
using Welririx.Core.BatchProcessing;
using Welririx.Search;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Core.BatchProcessing
{
    public class BatchLogApplet : SearchApplet
    {
        private string m_PageUrl = "BatchLog.ascx";

        public BatchLogApplet()
        {
            this.DefaultTitle = "Batch Manager Log";
        }

        public override Result InitView(object key)
        {
            return InitView(false);
        }

        public override Result InitView()
        {
            return InitView(true, PagePath + "/" + m_PageUrl);
        }

        protected override Result InitialLoad()
        {
            NavigationBar navBar = FindControl("SearchDefaultNavBar") as NavigationBar;
            // Removes the first default navigation bar item and puts an Action button at index 1;
            // its menu entry calls OnDeleteSelectedLogs by name.
            navBar.Items.RemoveAt(0);
            Button abActionButton = new Button();
            abActionButton.ID = "actionButton";
            abActionButton.Enabled = true;
            abActionButton.PredefinedType = Button.PredefinedButtons.Action;
            abActionButton.ValidatesPageControls = true;
            navBar.Items.AddButtonAt(1, abActionButton);
            MenuCommand abActionDropDown1 = new MenuCommand("Delete Selected Logs", "OnDeleteSelectedLogs");
            abActionButton.ContextMenu.Add(abActionDropDown1);

            try
            {
                DropDownBox batchLogStatus = FindControl("SearchCombo_ddStatus") as DropDownBox;
                EnumerationUtil eType = ServerApplication.EnumerationsConfig.GetEnumerationUtil(typeof(BatchTaskLastInvocationStatus));
                // The "None" entry has an empty value. Each enum entry shows its display text but
                // posts the enum member name, which PerformSearch parses back.
                batchLogStatus.Items.Add(new DropDownItem("None", ""));
                string enumText;
                foreach (Enum value in eType)
                {
                    enumText = eType.GetDisplayText(value);
                    batchLogStatus.Items.Add(new DropDownItem(enumText, value.ToString()));
                }
            }
            catch (Exception)
            {
            }

            // Any failure while filling the status list is ignored, so the page still completes
            // its base initial load.
            return base.InitialLoad();
        }
        protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            Result r = Result.Success;
            DBOperativeCollection dbOps = new DBOperativeCollection();

            bool showExpired = false;
            bool showDisabled = false;

            // Both check boxes default to false when their values are missing. By default, expired
            // logs and logs whose schedule is not Scheduled are therefore filtered out.
            if (GetControlValueContaining("cbShowExpiredLogs") != null)
            {
                showExpired = (bool)GetControlValueContaining("cbShowExpiredLogs");
            }

            if (GetControlValueContaining("showDisabled") != null)
            {
                showDisabled = (bool)GetControlValueContaining("showDisabled");
            }

            if (!showExpired)
            {
                r = r + AddExpireOperative(dbOps, "Core.BatchProcessing", "TaskLog.Schedule.TimeSchedule", "ExpireDate");
            }
            if (!showDisabled)
            {
                dbOps.Add(new IDOperativeByCommonID("Core.BatchProcessing", "TaskLog.Schedule.ScheduleStatus", ComparisonOperator.EqualsTo, (int)BatchScheduleStatus.Scheduled));
            }

            #region Type

            string enumValue;
            string controlName = "SearchCombo_ddStatus";
            string column = "TaskLog.Status";

            // An empty value or "None" means no status filter. Otherwise the name is parsed back
            // to the enum and matched against TaskLog.Status with Like.
            if ((GetControlValueContaining(controlName) != null) && (GetControlValueContaining(controlName).ToString() != "") && (GetControlValueContaining(controlName).ToString() != "None"))
            {
                enumValue = GetControlValueContaining(controlName).ToString();
                BatchTaskLastInvocationStatus valEnum = (BatchTaskLastInvocationStatus)Enum.Parse(typeof(BatchTaskLastInvocationStatus), enumValue);
                IDOperativeByCommonID statusOperative = new IDOperativeByCommonID("Core.BatchProcessing", column, ComparisonOperator.Like, valEnum.ToString());
                dbOps.Add(statusOperative);
            }

            #endregion

            // When any operative was built, the incoming wheres are ignored and the new set is
            // searched with substitute false. The incoming wheres pass through unchanged only when
            // both check boxes are ticked and no status is chosen.
            if (dbOps.Count > 0)
            {
                return r = r + base.PerformSearch(dbOps, false);
            }
            else
            {
                return r = r + base.PerformSearch(wheres, substitute);
            }
        }

        public Result OnDeleteSelectedLogs()
        {
            string message = "By deleting the selected records, you are permanently deleting the batch manager log.  Do you wish to continue?";
            ServerApplication.Strings.LoadLocalString(ref message, "DeletingSelectedLogsConfirmation");
            this.OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Confirmation, new EventDelegate(OnDeleteSelectedLogs_Confirmed), CmdShowMessageBox.MessageBoxButton.Yes, CmdShowMessageBox.MessageBoxButton.No);
            return Result.Success;
        }

        public Result OnDeleteSelectedLogs_Confirmed(params object[] args)
        {
            Result r = Result.Success;
            // The callback receives the pressed button as its first argument; anything but Yes, in
            // any letter case, leaves the log untouched.
            if (args[0].ToString().ToUpper() != "YES")
                return r;

            // One TaskLog component is reused for every selected row and is reloaded by key each
            // time.
            ITaskLog batchTaskLog = (ITaskLog)ServerApplication.NewComponent("Welririx.Core.BatchProcessing.TaskLog", CurrentUser);

            GridState state = GetControlValueContaining("Grid1") as GridState;
            if (state.SelectedRows.Count > 0)
            {
                for (int i = 0; i < state.SelectedRows.Count; i++)
                {
                    int taskLogKey = 0;
                    // The key comes from the row's first cell; rows whose value does not parse as
                    // an integer are skipped without a Result.
                    if (int.TryParse(state.SelectedRows[i].Cells[0].Value.ToString(), out taskLogKey))
                    {
                        batchTaskLog.TaskLogKey = taskLogKey;
                        Result rowResult = batchTaskLog.LoadByKey();

                        if (rowResult.IsSuccess)
                        {
                            // Each row is deleted in its own DeleteTaskLogEntry transaction. A
                            // failure rolls back only that row, and its Result is still added to
                            // the total.
                            rowResult = batchTaskLog.BeginTransaction("DeleteTaskLogEntry");
                            rowResult = rowResult + batchTaskLog.Delete();
                            if (rowResult.IsSuccess)
                                batchTaskLog.CommitTransaction("DeleteTaskLogEntry");
                            else
                                batchTaskLog.RollBackTransaction("DeleteTaskLogEntry");
                        }
                        r = r + rowResult;
                    }
                }

                // The grid is refreshed only when at least one row was selected.
                r = r + PerformSearch();
            }
            return r;
        }

        public Result OnDeleteAllLogs()
        {
            string message = "By deleting all the records, you are permanently deleting the batch manager log.  Do you wish to continue?";
            ServerApplication.Strings.LoadLocalString(ref message, "DeletingExpiredLogsConfirmation");
            this.OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.Confirmation, new EventDelegate(OnDeleteAllLogs_Confirmed), CmdShowMessageBox.MessageBoxButton.Yes, CmdShowMessageBox.MessageBoxButton.No);
            return Result.Success;
        }

        public Result OnDeleteAllLogs_Confirmed(params object[] args)
        {
            Result r = Result.Success;
            if (args[0].ToString().ToUpper() != "YES")
                return r;

            CDBProvider provider;
            DataSource dataSource = new DataSource();
            CDBSchema SchemaReturned;
            SchemaTable sInfoTaskLog;

            string deleteQuery = "";

            // The provider, schema and TaskLog table information come from the current user's
            // default provider, so the raw SQL can name the table with its owner.
            r = ServerApplication.GetProvider(CurrentUser.UsersDefaultProvider.Name, out provider);
            SchemaLoader sl = ServerApplication.GetSchemaLoader(provider);
            sl.GetTableInfo("Core.BatchProcessing", "TaskLog", out sInfoTaskLog);

            r = r + sl.GenerateSchemaByCommonID("Core.BatchProcessing", "TaskLog", out SchemaReturned);
            r = r + sl.GetTableInfo("Core.BatchProcessing", "TaskLog", out sInfoTaskLog);

            if (r.IsSuccess && (sInfoTaskLog != null))
            {
                deleteQuery = " delete from ";
                deleteQuery = deleteQuery + sInfoTaskLog.Owner + "." + sInfoTaskLog.Name;
                // The subquery's limit means one confirmation removes at most 1000 log rows; with
                // 2500 rows, for example, 1500 remain.
                deleteQuery = deleteQuery + " where tasklogkey in ( select tasklogkey from " + sInfoTaskLog.Owner + "." + sInfoTaskLog.Name + " limit 1000) ";
            }

            if (r.IsSuccess)
                r = r + dataSource.Init(SchemaReturned, CurrentUser.UsersDefaultProvider);

            if (r.IsSuccess)
            {
                // The statement runs in a DeleteAllTaskLogs transaction, which is committed only
                // if every step so far succeeded.
                r = r + dataSource.BeginTransaction("DeleteAllTaskLogs");
                r = r + dataSource.ExecSQL(deleteQuery);
                if (r.IsSuccess)
                    dataSource.Commit("DeleteAllTaskLogs");
                else
                    dataSource.Rollback("DeleteAllTaskLogs");
            }

            // The search is refreshed even when the delete failed, and its Result is added to the
            // total.
            r = r + PerformSearch();

            return r;
        }

        public Result OnDelete()
        {
            Result r = Result.Success;

            ITaskLog batchTaskLog = (ITaskLog)ServerApplication.NewComponent("Welririx.Core.BatchProcessing.TaskLog", CurrentUser);

            GridState state = GetControlValueContaining("Grid1") as GridState;
            // Only the first deleted key is processed; any further keys in DeletedKeys are not
            // touched.
            if (state.DeletedKeys.Count > 0)
            {
                batchTaskLog.TaskLogKey = Convert.ToInt32(state.DeletedKeys[0]);
                r = r + batchTaskLog.LoadByKey();

                if (r.IsSuccess)
                {
                    r = batchTaskLog.BeginTransaction("DeleteTaskLogEntry");
                    r = r + batchTaskLog.Delete();
                    if (r.IsSuccess)
                        batchTaskLog.CommitTransaction("DeleteTaskLogEntry");
                    else
                        batchTaskLog.RollBackTransaction("DeleteTaskLogEntry");
                }
            }

            r = r + PerformSearch();
            return r;
        }
    }
}
