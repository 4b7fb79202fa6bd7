/*
 * Builds a list of schedule dates in an editable grid and saves one job per date in a single
 * transaction. When the task type changes, ShowScheduleDatesUcc swaps in the task's schedule-date
 * control file, registers its grid as GridCtrlInfo and binds an empty DataTable with one column
 * per grid child. The add, edit and delete handlers copy the grid's client-side changes into that
 * table, matching rows by JOBKEY and then calling AcceptChanges. Save creates a job for each table
 * row through the job collection that SetDefaultValues registers. Each job's conditions come from
 * the task plus the row's unbound columns. Failed jobs are shown in a result applet.
 */
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.BatchProcessing;
using Welririx.Core.Ebd;
using Welririx.UI.Web.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;

namespace Welririx.Core.BatchProcessing
{
	public abstract class TaskCalendarAddJobsBaseApplet : TaskCalendarJobBaseApplet
	{
		/// <summary>
		/// Only index 0 of this list is ever read, so the schedule-dates grid must already be
		/// registered before a save or a table build; an empty list makes [0] throw.
		/// </summary>
		public List<CtrlInfoBase> GridControls
		{
			get
			{
				return (PageControls.FindAll<GridCtrlInfo>());
			}
		}

		protected override string PageUrl
		{
			get
			{
				return string.Format("{0}/Core/BatchProcessing/BatchProcessingApplet/TaskCalendarAddJobsBase.aspx", VContext.AppPath);
			}
		}

		/// <summary>
		/// For each updated grid row, finds the first table row with the same JOBKEY and overwrites
		/// every grid column in it. Updated rows with no matching key are ignored. Timestamp cells
		/// are cut to the date, so 14:30 on a day is stored as midnight of that day. Other cells
		/// are cast to string, so a non-string value throws and ends in the catch.
		/// </summary>
		public Result OnEditScheduledDate()
		{
			Result result = Result.Success;
			try
			{
				GridState gridState = GetControlValContaining<GridState>(SCHEDULE_DATES_GRID);
				if (gridState != null)
				{
					DataView dataView = (DataView)gridState.DataSource;
					if (dataView != null)
					{
						if (gridState.UpdatedRows != null && gridState.UpdatedRows.Count > 0)
						{
							string jobKey = NullDefault.StringDefault;
							DataRow row;
							IEnumerator itGridUpdateRows = gridState.UpdatedRows.GetEnumerator();
							while (itGridUpdateRows.MoveNext())
							{
								GridState.GridRow gridUpdateRow = (GridState.GridRow)itGridUpdateRows.Current;
								jobKey = (string)gridUpdateRow.Cells["JOBKEY"].Value;
								IEnumerator itRows = dataView.Table.Rows.GetEnumerator();
								while (itRows.MoveNext())
								{
									row = (DataRow)itRows.Current;
									if (jobKey == row["JOBKEY"].ToString())
									{
										foreach (GridColumn column in gridState.Columns)
										{
											switch (column.DataType.ToString())
											{
												case "Timestamp":
													row[column.ID] = DateTime.Parse(gridUpdateRow.Cells[column.ID].Value.ToString()).Date;
													break;
												default:
													row[column.ID] = (string)gridUpdateRow.Cells[column.ID].Value;
													break;
											}
										}
										// Stops after the first matching row, so a duplicate
										// JOBKEY leaves later rows untouched.
										break;
									}
								}
							}
							// Makes the edited values the table's unchanged baseline. Unlike add
							// and delete, this handler does not refresh the grid.
							dataView.Table.AcceptChanges();
						}
					}
					else
					{
						string nullGridDataSourceMsg = NullDefault.StringDefault;
						ServerApplication.Strings.LoadLocalString(ref nullGridDataSourceMsg, GetType().BaseType, "NullGridDataSource", "OnEditScheduledDate()");
						result += new Result(0, ResultSeverity.Error, nullGridDataSourceMsg);
					}
				}
				else
				{
					string nullGridMsg = NullDefault.StringDefault;
					ServerApplication.Strings.LoadLocalString(ref nullGridMsg, GetType().BaseType, NULL_GRID, "OnEditScheduledDate()");
					result += new Result(ResultCodesApplet.NULLGridState, ResultSeverity.Error, nullGridMsg);
				}
			}
			catch (Exception ex)
			{
				// An exception replaces the accumulated result instead of adding to it.
				result = new Result(-1L, ResultSeverity.Error, ex);
			}
			return result;
		}

		/// <summary>
		/// Appends one new table row for each row the grid reports as added, converting each column
		/// by its grid data type.
		/// </summary>
		public Result OnAddScheduledDate()
		{
			Result result = Result.Success;
			try
			{
				GridState gridState = GetControlValContaining<GridState>(SCHEDULE_DATES_GRID);
				if (gridState != null)
				{
					DataView dataView = (DataView)gridState.DataSource;
					if (dataView != null)
					{
						if (gridState.AddedRows != null)
						{
							IEnumerator itGridRows = gridState.AddedRows.GetEnumerator();
							while (itGridRows.MoveNext())
							{
								GridState.GridRow row = (GridState.GridRow)itGridRows.Current;
								DataRow newRow = dataView.Table.NewRow();
								foreach (GridColumn column in gridState.Columns)
								{
									switch (column.DataType.ToString())
									{
										case "Timestamp":
											// Timestamp cells must parse; an empty or malformed
											// value throws and the whole handler returns the
											// exception result.
											newRow[column.ID] = DateTime.Parse(row.Cells[column.ID].Value.ToString()).Date;
											break;
										default:
											if (row.Cells[column.ID].Value != null)
											{
												newRow[column.ID] = row.Cells[column.ID].Value.ToString();
											}
											else
											{
												// Null non-timestamp cells are stored as empty
												// strings rather than left as DBNull.
												newRow[column.ID] = "";
											}
											break;
									}
								}
								dataView.Table.Rows.Add(newRow);
							}
							// Runs whenever AddedRows is non-null, even if it is empty.
							dataView.Table.AcceptChanges();
						}
					}
					else
					{
						string nullGridDataSourceMsg = NullDefault.StringDefault;
						ServerApplication.Strings.LoadLocalString(ref nullGridDataSourceMsg, GetType().BaseType, "NullGridDataSource", "OnAddScheduledDate()");
						result += new Result(0, ResultSeverity.Error, nullGridDataSourceMsg);
					}
					// Refreshes the grid whenever grid state exists, including after the
					// null-data-source error.
					gridState.Refresh(true);
				}
				else
				{
					string nullGridMsg = NullDefault.StringDefault;
					ServerApplication.Strings.LoadLocalString(ref nullGridMsg, GetType().BaseType, NULL_GRID, "OnAddScheduledDate()");
					result += new Result(ResultCodesApplet.NULLGridState, ResultSeverity.Error, nullGridMsg);
				}
			}
			catch (Exception ex)
			{
				result = new Result(-1L, ResultSeverity.Error, ex);
			}
			return result;
		}

		/// <summary>
		/// For each deleted grid key, removes the first table row whose JOBKEY matches; keys not in
		/// the table are ignored.
		/// </summary>
		public Result OnDeleteScheduledDate()
		{
			Result result = Result.Success;
			try
			{
				GridState gridState = GetControlValContaining<GridState>(SCHEDULE_DATES_GRID);
				if (gridState != null)
				{
					DataView dataView = (DataView)gridState.DataSource;
					if (dataView != null)
					{
						if (gridState.DeletedKeys != null && gridState.DeletedKeys.Count > 0)
						{
							string jobKey = NullDefault.StringDefault;
							IEnumerator itGridDelKeys = gridState.DeletedKeys.GetEnumerator();
							while (itGridDelKeys.MoveNext())
							{
								Object gridDelKey = itGridDelKeys.Current;
								jobKey = gridDelKey.ToString();
								foreach (DataRow row in dataView.Table.Rows)
								{
									if (jobKey == row["JOBKEY"].ToString())
									{
										row.Delete();
										// Breaking right after Delete stops the enumeration of
										// Rows, so no later row in this pass is visited.
										break;
									}
								}
							}
							// AcceptChanges removes the rows marked deleted from the table, so
							// Save's loop over Rows never reads a deleted row, which would throw.
							dataView.Table.AcceptChanges();
						}
					}
					else
					{
						string nullGridDataSourceMsg = NullDefault.StringDefault;
						ServerApplication.Strings.LoadLocalString(ref nullGridDataSourceMsg, GetType().BaseType, "NullGridDataSource", "OnDeleteScheduledDate()");
						result += new Result(0, ResultSeverity.Error, nullGridDataSourceMsg);
					}
					gridState.Refresh(true);
				}
				else
				{
					string nullGridMsg = NullDefault.StringDefault;
					ServerApplication.Strings.LoadLocalString(ref nullGridMsg, GetType().BaseType, NULL_GRID, "OnDeleteScheduledDate()");
					result += new Result(ResultCodesApplet.NULLGridState, ResultSeverity.Error, nullGridMsg);
				}
			}
			catch (Exception ex)
			{
				result = new Result(-1L, ResultSeverity.Error, ex);
			}
			return result;
		}

		/// <summary>
		/// Rebuilds the schedule-dates grid for the new task, but only when the base handling
		/// succeeded.
		/// </summary>
		protected override Result TaskTypeChanged(string name)
		{
			Result result = Result.Success;

			result = base.TaskTypeChanged(name);

			if (result.IsSuccess)
			{
				result += ShowScheduleDatesUcc(name);
			}

			return result;
		}


		public Result OnClickSaveAndClose()
		{
			bool close = true;
			// Save can clear close when page validation fails or when per-job errors open the
			// result applet.
			Result result = Save(out close);

			if (result.IsSuccess)
			{
				if (close)
				{
					result += base.CloseView();
				}
			}

			return result;
		}

		/// <summary>
		/// Wraps the task condition in a builder. For every grid child with no bind, it applies the
		/// row's value under the child's id. Bound children are skipped. A Timestamp value is
		/// parsed and written back with DateTime.ToString, so it follows the current culture's
		/// format.
		/// </summary>
		private Object SetScheduledDateConditions(Object condition, DataRow row)
		{
			String strVal = String.Empty;
			ObjectConditionBuilder<Object> builder = new ObjectConditionBuilder<Object>();
			builder.BuildFor(condition);

			foreach (CtrlInfoBase child in GridControls[0].children)
			{
				if (String.IsNullOrEmpty(child.bind) == true)
				{
					switch (child.type)
					{
						case "Timestamp":
							strVal = DateTime.Parse(row[child.id].ToString()).ToString();
							break;
						default:
							strVal = row[child.id].ToString();
							break;
					}
					builder.Apply(child.id, strVal);
				}
			}

			return builder.GetCondition();
		}

		/// <summary>
		/// Fills the new job from the page values and the row. The row must have a SCHEDULED
		/// column, cut to its date, and the row's conditions are set on the job before Add is
		/// called.
		/// </summary>
		private Result AddJobRecord(IJob job, DataRow row, Object conditions, String jobName, String description, int order, String taskMoniker)
		{
			job.JobName = jobName;
			job.RunOrder = order;
			job.Moniker = taskMoniker;
			job.Description = description;
			job.ScheduledDate = DateTime.Parse(row["SCHEDULED"].ToString()).Date;
			SetScheduledDateConditions(conditions, row);
			job.Conditions.SetCondition(SetScheduledDateConditions(conditions, row));
			
			return job.Add();
		}


		/* VComponent handlers */

		public override Result DefaultSaveRule()
		{
			// The close flag is discarded here; only OnClickSaveAndClose acts on it.
			bool close = true;
			return(Save(out close));
		}

		/// <summary>
		/// Runs in this order: page validation, child applet validation, begin transaction, read
		/// the job fields and task conditions, add one job per table row, then commit or roll back.
		/// canClose is set false only by failed page validation or by the per-job error path at the
		/// end.
		/// </summary>
		private Result Save(out bool canClose)
		{
			canClose = true;
			Result result = Result.Success;

			IList<BulkUpdateError> errors = new List<BulkUpdateError>();

			if (ValidatePageControls())
			{
				result = ValidateChildApplets();

				// A warning from the child applets stops the save even though the result counts as
				// a success.
				if (result.IsSuccess && result.Severity != ResultSeverity.Warning)
				{
					try
					{
						result += CurrentUser.BeginTransaction("BatchProcessingApplet_AddJob");

						if (result.IsSuccess)
						{
							GridState grid = GetControlValContaining<GridState>(SCHEDULE_DATES_GRID);
							if (grid != null)
							{
								IJobCollection jobCol = (IJobCollection)CompList.GetByID(JOB_COLLECTION);
								if (jobCol != null)
								{
									string jobName = (string)GetControlValue(JOB_NAME_EDITBOX);
									int order = Converter.CastToInt(GetControlValue(ORDER_EDITBOX));
									string taskName = GetCurrentTaskName();
									string taskMoniker = TaskHelper.GetTaskMoniker(taskName, this, CurrentUser);
									string description = (string)GetControlValue(JOB_DESCRIPTION);

									Object condition = null;
									result += GetTaskConditions(taskName, out condition);

									if (result.IsSuccess)
									{
										DataView gridDataSource = (DataView)grid.DataSource;
										if (gridDataSource != null)
										{
											if (gridDataSource.Table.Rows.Count > 0)
											{
												foreach (DataRow row in gridDataSource.Table.Rows)
												{
													IJob job = (IJob)jobCol.NewChild();
													Result jobAddResult = AddJobRecord(job, row, condition, jobName, description, order, taskMoniker);
													// Each job's result is added and the loop continues,
													// so every row is attempted and each failed job is
													// recorded with its error.
													result += jobAddResult;

													if (jobAddResult.HasFailed)
													{
														errors.Add(new BulkUpdateError(jobAddResult, job));
													}
												}
											}
											else
											{
												string noScheduleDateMsg = null;
												ServerApplication.Strings.LoadLocalString(ref noScheduleDateMsg, GetType().BaseType, "NoScheduleDates");
												// An empty schedule table adds a warning instead of
												// creating jobs.
												result += new Result(-1, ResultSeverity.Warning, noScheduleDateMsg);
											}
										}
										else
										{
											string nullGridDataSourceMsg = NullDefault.StringDefault;
											ServerApplication.Strings.LoadLocalString(ref nullGridDataSourceMsg, GetType().BaseType, "NullGridDataSource", "DefaultSaveRule()");
											result += new Result(0, ResultSeverity.Error, nullGridDataSourceMsg);
										}
									}
									// Commits only if every step and every job succeeded; any
									// failure rolls back all jobs added in this save.
									if (result.IsSuccess)
									{
										result += CurrentUser.CommitTransaction("BatchProcessingApplet_AddJob");
									}
									else
									{
										result += CurrentUser.RollBackTransaction("BatchProcessingApplet_AddJob");
									}

									// Empties the collection after commit or rollback, so the next
									// save starts with no leftover child jobs.
									jobCol.Clear();
								}
								else
								{
									string nullJobColMsg = NullDefault.StringDefault;
									ServerApplication.Strings.LoadLocalString(ref nullJobColMsg, GetType().BaseType, NULL_JOB_COLLECTION, "DefaultSaveRule()");
									result += new Result(0, ResultSeverity.Error, nullJobColMsg);

									result += CurrentUser.RollBackTransaction("BatchProcessingApplet_AddJob");
								}
							}
							else
							{
								string nullGridMsg = NullDefault.StringDefault;
								ServerApplication.Strings.LoadLocalString(ref nullGridMsg, GetType().BaseType, NULL_GRID, "DefaultSaveRule()");
								result += new Result(ResultCodesApplet.NULLGridState, ResultSeverity.Error, nullGridMsg);

								result += CurrentUser.RollBackTransaction("BatchProcessingApplet_AddJob");
							}
						}
					}

					catch (Exception ex)
					{
						result += CurrentUser.RollBackTransaction("BatchProcessingApplet_AddJob");
						result += new Result(-1L, ResultSeverity.Error, ex);
					}
				}
			}
			else
			{
				canClose = false;
			}

			// When jobs failed, the result becomes the outcome of opening JobResultApplet with the
			// error list, dropping the earlier result. canClose is cleared so the window stays
			// open.
			if (result.HasFailed && errors.Count > 0)
			{
				result = CallChildApplet("Welririx.Core.BatchProcessing.JobResultApplet", null, errors);
				canClose = false;
			}
			return result;
		}


		/* VApplet methods */

		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();

			// Save looks up this collection under JOB_COLLECTION; if NewComponent returns null
			// nothing is registered, and Save then reports the null-collection error.
			IJobCollection jobCol = (IJobCollection)NewComponent(MONIKER_JOB_COLLECTION, CurrentUser);

			if (jobCol != null)
			{
				jobCol.AutoLoad = false; // Don't load this one because we just want a new job
				CompList.Add(jobCol, JOB_COLLECTION);
			}

			// The date fields among the condition controls are hidden here, while the info-viewer
			// applet shows them.
			ShowConditionDateFields = false;

			return result;
		}

		public override Result InitView()
		{
			return InitView(NullDefault.StringDefault);
		}

		public Result InitView(String title)
		{
			Result result = Result.Success;
			
			// InitialLoad later copies PageTitle into the page header, so the title must be set
			// before the window opens.
			PageTitle = title;
			result = OpenWindow(PageUrl, 800, 736);
			
			return result;
		}

		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			Page.HeaderTitle = PageTitle;

			return result;
		}



		/// <summary>
		/// Scans every page command and keeps the last CmdSwapContentBase in Items order; returns
		/// null when there is none.
		/// </summary>
		private CmdSwapContentBase GetLastSwapBase()
		{
			CmdSwapContentBase swap = null;

			foreach (Command cmd in Page.Commands.Items)
			{
				if (cmd is CmdSwapContentBase)
				{
					swap = cmd as CmdSwapContentBase;
				}
			}

			return swap;
		}



		/// <summary>
		/// Does nothing and succeeds when the task name is not found. Otherwise it uses the task's
		/// uccScheduleDate if it is not blank, or DEFAULT_SCHEDULE_DATE_GRID, joined to PagePath as
		/// "PagePath/file". It swaps that content in, registers its controls as grids and binds an
		/// empty table to the grid.
		/// </summary>
		protected virtual Result ShowScheduleDatesUcc(String taskName)
		{
			Result result = Result.Success;
			Core.ConfigurationNew.Derived.BatchProcessing.TaskConfigElement taskConfigElmt = null;

			if (TaskHelper.GetTaskWithName(taskName, out taskConfigElmt, CurrentUser))
			{
				String uccScheduleDateFile = DEFAULT_SCHEDULE_DATE_GRID;
				if (taskConfigElmt.uccScheduleDate != null && taskConfigElmt.uccScheduleDate.Trim().Length > 0)
				{
					uccScheduleDateFile = taskConfigElmt.uccScheduleDate;
				}

				string configPath = String.Format("{0}/{1}", PagePath, uccScheduleDateFile);

				result += SwapView(SWAP_SCHEDULE_DATES, configPath);
				if (result.IsSuccess)
				{
					CmdSwapContentBase swap = GetLastSwapBase();
					if (swap != null)
					{
						// Registers the swapped-in controls as GridCtrlInfo, which GridControls[0]
						// below depends on.
						result += PageControls.Add<GridCtrlInfo>(swap.Controls);
					}
				}

				if (result.IsSuccess)
				{
					//poplulating grid with data
					DataTable table = new DataTable();
					// One column per grid child, named by its id: Timestamp children get DateTime
					// columns and all others get String columns. The table starts empty, and rows
					// come only from the add handler.
					foreach (CtrlInfoBase tmpGridControl in GridControls[0].children)
					{
						switch (tmpGridControl.type)
						{
							case "Timestamp":
								table.Columns.Add(new DataColumn(tmpGridControl.id, Type.GetType("System.DateTime")));
								break;
							default:
								table.Columns.Add(new DataColumn(tmpGridControl.id, Type.GetType("System.String")));
								break;
						}
					}
					{
						Grid grid = FindControl(SCHEDULE_DATES_GRID) as Grid;
						if (grid != null)
						{
							grid.AddData(table);
						}
						else
						{
							string nullGridMsg = NullDefault.StringDefault;
							ServerApplication.Strings.LoadLocalString(ref nullGridMsg, GetType().BaseType, NULL_GRID, "ShowScheduleDatesUcc()");
							result += new Result(ResultCodesApplet.NULLGridState, ResultSeverity.Error, nullGridMsg);
						}
					}
				}
			}

			return result;
		}

	}
}
