/*
 * Shows the batch tasks known to a batch server, optionally narrowed to one task and to entries
 * created by the current user. InitView stores the task key, server key and user filter in applet
 * state and opens the status page. InitialLoad swaps the status user control into "ucc" and calls
 * OnRefresh, which resolves the server through GetServer, fetches task proxies, filters them, and
 * binds the result to the "tasks" grid. When a selected task has no live entries, a single entry
 * built from the task's log is shown instead, and SetBatchManagerColumnVisibility switches the
 * grid between live-queue columns and last-run columns. CleanUpStateSettings clears the three
 * state values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Linq;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.ConfigurationNew.Derived;
using Welririx.Core.ConfigurationNew.Derived.BatchManager;
using Welririx.Core.BatchManager;
using Welririx.Core.BatchManager.BatchTasks;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.BatchProcessing
{
	/// <summary>
	/// Summary description for BatchManagerStatusApplet.
	/// </summary>
	public class BatchManagerStatusApplet : ChildVisualApplet
	{
		#region Constants
		/// <summary>
		/// Monikers passed to ServerApplication.NewComponent to create server and task components
		/// for the current user.
		/// </summary>
		private const string ServerMoniker = "Welririx.Core.BatchProcessing.Server";
		private const string TaskMoniker = "Welririx.Core.BatchProcessing.Task";
		private const string TaskLogCollectionMoniker = "Welririx.Core.BatchProcessing.TaskLogCollection";
		private const string StartPage = "BatchManagerStatus.aspx";
		private const string BatchManagerStatusPage = "TaskCollectionStatus.ascx";
		#endregion

		#region Internal State
		private const string TaskKeyStateKey = "taskKey";
		private const string ServerKeyStateKey = "serverKey";
		private const string FilterByUserStateKey = "filterByUser";

		/// <summary>
		/// Per-request caches of values kept in applet state; null means the state has not been
		/// read yet, or holds nothing.
		/// </summary>
		private int? _taskKey = null;
		private int? _serverKey = null;
		private bool? _filterByUser;
		private ITask _task;
		#endregion

		#region Properties

		/// <summary>
		/// Gets and sets the task key property used when filtering the status results.
		/// </summary>
		public int? TaskKey
		{
			get
			{
				// State is read only while the cache is empty, so once a value is cached later
				// reads return it without consulting state again.
				if (!_taskKey.HasValue)
				{
					object o = GetStateValue(TaskKeyStateKey);
					if (o != null)
					{
						_taskKey = (int)o;
					}
				}
				return _taskKey;
			}
			set
			{
				_taskKey = value;
				SaveStateValue(TaskKeyStateKey, value);
			}
		}

		/// <summary>
		/// Gets and sets the server key property used when filtering the status results.
		/// If TaskKey is specified, ServerKey must have a value, the default or an actual key.
		/// </summary>
		public int? ServerKey
		{
			get
			{
				if (!_serverKey.HasValue)
				{
					object o = GetStateValue(ServerKeyStateKey);
					if (o != null)
					{
						_serverKey = (int)o;
					}
				}
				return _serverKey;
			}
			set
			{
				_serverKey = value;
				SaveStateValue(ServerKeyStateKey, value);
			}
		}

		public bool? FilterByUser
		{
			get
			{
				if (!_filterByUser.HasValue)
				{
					// The cast accepts a stored null, in which case the state is read again on the
					// next call.
					_filterByUser = (bool?)GetStateValue(FilterByUserStateKey);
				}
				// Never returns null: a missing or false stored value yields false, so callers can
				// rely on .Value.
				return _filterByUser.HasValue && _filterByUser.Value ? true : false;
			}
			set
			{
				_filterByUser = value;
				SaveStateValue(FilterByUserStateKey, value);
			}
		}

		/// <summary>
		/// Gets and sets the task entry being filtered for.
		/// </summary>
		public ITask Task
		{
			get
			{
				// Tests the backing field rather than the TaskKey property; OnRefresh reads
				// TaskKey through IsTaskSpecified first, which fills the field from state. A
				// failed load throws instead of returning a result.
				if (_task == null && _taskKey != null)
				{
					// Task key has been specified and task isn't already loaded
					ITask task = (ITask)ServerApplication.NewComponent(TaskMoniker, CurrentUser);
					task.TaskKey = TaskKey.Value;
					Result result = task.LoadByKey();
					if (result.HasFailed)
					{
						throw new ResultException(result);
					}
					_task = task;
				}
				return _task;
			}
		}
		private GridState GridState
		{
			get
			{
				GridState ret = null;
				// Inside the view page the grid control holds the state; otherwise the state comes
				// from ControlValues under the decorated control name. Both paths throw a
				// localized error when nothing is found.
				if (InViewPage)
				{
					Grid grid = this.FindControl("tasks") as Grid;
					ret = grid.State;
				}
				else
				{
					ret = ControlValues[GetDecoratedName("tasks")] as GridState;
				}

				if (ret == null)
				{
					string msg = null;
					ServerApplication.Strings.LoadLocalString(ref msg, this, "CantFindGridControl");
					Result result = new Result(0, ResultSeverity.Error, string.Format(msg, "tasks"));
					throw new ResultException(result);
				}
				return ret;
			}
		}

		public bool IsTaskSpecified
		{
			// A key equal to or below NullDefault.IntDefault counts as no task, so the default
			// sentinel does not trigger filtering.
			get { return (TaskKey != null) && (TaskKey > NullDefault.IntDefault); }
		}
		#endregion
		#region Public

		/// <summary>
		/// Initializes this view by presenting all batch collections and their status.
		/// </summary>
		override public Result InitView()
		{
			return this.OpenWindow(PagePath + "/" + StartPage);
		}

		/// <summary>
		/// Initializes this view for a particular Task entry.
		/// </summary>
		override public Result InitView(object taskKey)
		{
			return InitView(taskKey, null);
		}

		/// <summary>
		/// Initializes this view for a particular server.
		/// Note that both server and task key must be specified when a task key is specified.
		/// </summary>
		/// <param name="serverKey">
		/// Use null to specify the default server.
		/// </param>
		public Result InitView(object taskKey, object serverKey)
		{
			return InitView(taskKey, serverKey, null);
		}

		public Result InitView(object taskKey, object serverKey, object filterByUser)
		{
			// Every argument is stored, so passing null for one clears any earlier value for that
			// setting.
			TaskKey = Parse<int>(taskKey);
			ServerKey = Parse<int>(serverKey);
			FilterByUser = Parse<Boolean>(filterByUser);
			return this.OpenWindow(PagePath + "/" + StartPage, 700, 436);
		}

		#endregion
		#region Private
		protected override Result InitialLoad()
		{
			// The status control is swapped in before refreshing so the grid exists when OnRefresh
			// binds to it; later steps run only while the result is still successful.
			Result result = SwapView("ucc", PagePath + "/" + BatchManagerStatusPage);
			if (result.IsSuccess)
			{
				result += OnRefresh();
			}
			if (result.IsSuccess)
			{
				result += base.InitialLoad();
			}
			return result;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(TaskKeyStateKey);
			ClearStateValue(ServerKeyStateKey);
			ClearStateValue(FilterByUserStateKey);
		}

		public Result OnRefresh()
		{
			Result result = Result.Success;

			IList<IBatchTaskProxy> list;
			result = GetBatchManagerStatus(out list);

			if (result.IsSuccess)
			{
				if (IsTaskSpecified)
				{
					// filter for only a certain task
                    if (list != null)
                    {
                        // Keeps entries whose TaskID matches the key and, when FilterByUser is
                        // true, whose CreatedBy equals the current user name. The result is copied
                        // into a new List so Count can be checked below.
                        list = 
                            new List<IBatchTaskProxy>(
                            FilterByUser != null && FilterByUser.Value ?
                                list.Where(t => t.TaskID.Equals(TaskKey.Value) && t.CreatedBy == CurrentUser.UserName) :
                                list.Where(t => t.TaskID.Equals(TaskKey.Value)));
                    }
					 
					// No live entries: the task's log is converted into one proxy so its last run
					// can be shown. If there is no log data, the message goes into the grid's
					// empty text, or is added as an Info result when no grid is found.
					if (list != null && list.Count == 0)
					{
						list = new List<IBatchTaskProxy>();
						IBatchTaskProxy status = null;
						result += Task.ConvertLogToTaskProxy(ref status);
						if (result.IsNoDataFound)
						{
							// no log entries found for this task - most likely because it never ran
							string msg = null;
							ServerApplication.Strings.LoadLocalString(ref msg, this, "NoTaskLog");
							msg = string.Format(msg, Task.TaskName);
							Grid grid = GridState.Columns[0].ParentGrid;
							if ( grid != null )
							{
								grid.EmptyMessage = msg;
							}
							else
							{
								result += new Result(0,ResultSeverity.Info,msg);
							}
						}
						else if (result.IsSuccess && status != null)
						{
							list.Add(status);
							// true hides the queue columns and shows the last-run columns that
							// suit a log-derived entry.
							SetBatchManagerColumnVisibility(true);
						} 
					}
					else
					{
						SetBatchManagerColumnVisibility(false);
					}
				}
				else
				{
					SetBatchManagerColumnVisibility(false);
				}
			}

			// list stays null when the server lookup reports an error or fetching tasks throws, so
			// the grid is left unbound.
			if (result.IsSuccess && list != null)
			{
				BindListToGrid(list);
			}

			return result;
		}

		private Result GetBatchManagerStatus(out IList<IBatchTaskProxy> tasks)
		{
			IServer server;
			Result result = GetServer(ServerKey, out server);

			tasks = null;
			if (result.IsSuccess)
			{
				// A server key that loads with no data is turned into an error naming the key.
				if (result.IsNoDataFound)
				{
					string msg = null;
					ServerApplication.Strings.LoadLocalString(ref msg, this, "InvalidServerKey");
					result += new Result(0, ResultSeverity.Error, string.Format(msg, ServerKey.Value.ToString()));
				}
				else
				{
					try
					{
						tasks = BatchManagerProxy.GetBatchTasks(server);
					}
					catch (Exception e)
					{
						// Fetch failures are shown to the user in a message box; tasks stays null.
						result += OpenMessageBox(e.Message, CmdShowMessageBox.MessageBoxType.Error);
					}
				}
			}
			return result;
		}

		private Result GetServer(int? serverKey, out IServer server)
		{
			Result result = Result.Success;
			// A null key means the configured default server; if none exists, an Info result
			// carries the message and server is null.
			if (serverKey != null)
			{
				server = (IServer)ServerApplication.NewComponent(ServerMoniker, CurrentUser);
				// load the specific server
				server.ServerKey = serverKey.Value;
				result = server.LoadByKey();
			}
			else
			{
				server = BatchManagerConfig.GetDefaultServer(CurrentUser);
				if (server == null)
				{
					string msg = null;
					ServerApplication.Strings.LoadLocalString(ref msg, this, "NoDefaultServer");
					result = new Result(0, ResultSeverity.Info, msg);
				}
			}

			return result;
		}

		private T? Parse<T>(object value) where T : struct
		{
			if (value == null)
			{
				return null;
			}
			else
			{
				// Null maps to null; otherwise Convert.ChangeType converts, e.g. "42" becomes 42
				// for int and "true" becomes true for Boolean. Values that cannot be converted
				// throw.
				return (T)Convert.ChangeType(value, typeof(T));
			}
		}

		private void BindListToGrid(IList<IBatchTaskProxy> list)
		{
			GridState.AddData(list);
		}

		/// <summary>
		/// hide = true hides queuePosition, started and runningTime and shows lastInvocationStatus
		/// and completed; false does the reverse.
		/// </summary>
		private void SetBatchManagerColumnVisibility(bool hide)
		{
			GridState state = GridState;

			// Within the view page the grid state is changed directly; otherwise commands are
			// queued on the page so the client grid changes column visibility.
			if (InViewPage)
			{
				state.Columns["queuePosition"].HideAlways = hide;
				state.Columns["started"].HideAlways = hide;
				state.Columns["runningTime"].HideAlways = hide;

				state.Columns["lastInvocationStatus"].HideAlways = !hide;
				state.Columns["completed"].HideAlways = !hide;
			}
			else
			{
				Page.AddCommand(new CmdChangeGridColumnVisibility(state.ID, "queuePosition", hide));
				Page.AddCommand(new CmdChangeGridColumnVisibility(state.ID, "started", hide));
				Page.AddCommand(new CmdChangeGridColumnVisibility(state.ID, "runningTime", hide));

				Page.AddCommand(new CmdChangeGridColumnVisibility(state.ID, "lastInvocationStatus", !hide));
				Page.AddCommand(new CmdChangeGridColumnVisibility(state.ID, "completed", !hide));
			}
		}
		#endregion
	}
}
