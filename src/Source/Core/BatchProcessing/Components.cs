/*
 * Implements the batch processing records as BusinessComponent subclasses. Each subclass is bound
 * to a table name and exposes its columns through typed properties, and BusinessCollection
 * subclasses load these records. After a successful add or update of a default server, the others
 * lose their default flag. A task loads its schedules on demand and can report its newest log
 * entry. A schedule writes log entries. Collections narrow what they load through their Filters
 * dictionary.
 */
using System;
using System.Collections.Generic;
using Welririx.Core.BatchManager.BatchTasks;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>A batch server: the batch manager service a schedule runs on (name, port, path).</summary>
    public class Server : BusinessComponent, IServer
    {
        public Server() : base("SERVER") { }

        public int ServerKey { get { return Key; } set { Key = value; } }
        public string Name { get { return GetString("NAME"); } set { Set("NAME", value); } }
        public string Port { get { return GetString("PORT"); } set { Set("PORT", value); } }
        public string Path { get { return GetString("PATH"); } set { Set("PATH", value); } }
        public bool IsDefault { get { return GetBool("ISDEFAULT"); } set { Set("ISDEFAULT", value); } }
        public DateTime CommonDate { get { return GetDate("COMMONDATE"); } set { Set("COMMONDATE", value); } }

        public override Result Add()
        {
            Result result = base.Add();
            // KeepOneDefault runs only after a successful save. A failed add or update returns its
            // own result and leaves the other servers unchanged.
            return result.IsSuccess ? result + KeepOneDefault() : result;
        }

        public override Result Update()
        {
            Result result = base.Update();
            return result.IsSuccess ? result + KeepOneDefault() : result;
        }

        /// <summary>One default server at a time: this one, when it is.</summary>
        private Result KeepOneDefault()
        {
            // Saving server 5 as default sets ISDEFAULT to N on every other row, so the server
            // saved as default most recently wins. Saving a server that is not default changes no
            // other row.
            if (IsDefault)
                Provider.Execute("UPDATE " + Table.FullName + " SET ISDEFAULT = 'N' WHERE SERVERKEY <> @key", new[] { new DBParameter("@key", Key) });
            return Result.Success;
        }
    }

    public class ServerCollection : BusinessCollection<Server>, IServerCollection
    {
        public Result Add(IServer server)
        {
            // The cast throws InvalidCastException for an IServer that is not a Server. The server
            // is only put in the item list; nothing here saves it.
            Items.Add((Server)server);
            return Result.Success;
        }

        public Result SetCommonDate(DateTime date)
        {
            Result result = Result.Success;
            // Each loaded server gets the date and is updated. The loop carries on after a failed
            // update, and every update result is added into the returned result.
            foreach (Server server in Items)
            {
                server.CommonDate = date;
                result += server.Update();
            }
            return result;
        }
    }

    /// <summary>A task: a configured task type (moniker and type) with its name and condition.</summary>
    public class Task : BusinessComponent, ITask
    {
        private ScheduleCollection schedules;

        public Task() : base("TASK") { }

        public int TaskKey { get { return Key; } set { Key = value; } }
        public string TaskName { get { return GetString("TASKNAME"); } set { Set("TASKNAME", value); } }
        public string Moniker { get { return GetString("MONIKER"); } set { Set("MONIKER", value); } }
        public string TaskType { get { return GetString("TASKTYPE"); } set { Set("TASKTYPE", value); } }
        public string Condition { get { return GetString("CONDITION"); } set { Set("CONDITION", value); } }
        public bool UseCalendar { get { return GetBool("USECALENDAR"); } set { Set("USECALENDAR", value); } }
        public bool ContinueOnError { get { return GetBool("CONTINUEONERROR"); } set { Set("CONTINUEONERROR", value); } }
        public string UccappletName { get { return GetString("UCCAPPLETNAME"); } set { Set("UCCAPPLETNAME", value); } }

        /// <summary>The task's schedules.</summary>
        public IScheduleCollection Schedule
        {
            get
            {
                // The cached collection is reused only while its TASK filter matches the current
                // TaskKey. After a key change or a Clear, the next access builds and loads a new
                // collection.
                if (schedules == null || schedules.TaskKey != TaskKey)
                {
                    schedules = new ScheduleCollection { User = User, Task = TaskKey };
                    schedules.Load();
                }
                return schedules;
            }
        }

        public override Result Clear()
        {
            schedules = null;
            return base.Clear();
        }

        public Result GetAssociatedSchedule(ref ISchedule schedule)
        {
            // Only the first loaded schedule counts. With no schedules, the ref value becomes null
            // and the result is NoDataFound.
            schedule = Schedule.Count > 0 ? Schedule[0] : null;
            return schedule == null ? Result.NoDataFound : Result.Success;
        }

        /// <summary>The task's last log entry, as the batch manager shows its entries.</summary>
        public Result ConvertLogToTaskProxy(ref IBatchTaskProxy proxy)
        {
            TaskLogCollection logs = new TaskLogCollection { User = User };
            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("Core.BatchProcessing", "TaskLog.Schedule.Task", ComparisonOperator.Equal, TaskKey));
            DBOperativeCollection order = new DBOperativeCollection();
            order.Add(new IDOperativeByCommonID("Core.BatchProcessing", "TaskLog.TaskLogKey", OrderByDirection.Descending));
            // Loads this task's log entries through their schedule, with the highest log key
            // first, so First is the latest entry.
            Result result = logs.Load(where, order);
            // NoDataFound is checked separately from IsSuccess. For a task with no log entries,
            // proxy keeps whatever it held and that result is returned.
            if (!result.IsSuccess || result.IsNoDataFound)
                return result;
            TaskLog log = (TaskLog)logs.First;
            proxy = new BatchTaskProxy
            {
                TaskID = TaskKey,
                TaskName = TaskName,
                ScheduleKey = log.ScheduleKey,
                Started = log.Started,
                Completed = log.Completed,
                LastInvocationStatus = log.Status.ToString(),
                CreatedBy = log.CreatedBy
            };
            return result;
        }
    }

    public class TaskCollection : BusinessCollection<Task>, ITaskCollection
    {
        public Result Load(DBOperativeCollection select, DBOperativeCollection where, DBOperativeCollection orderBy, bool distinct, bool refresh)
        {
            // select, distinct and refresh are not passed on; only where and orderBy reach the
            // base Load.
            return Load(where, orderBy);
        }
    }

    /// <summary>A task scheduled on a server with a time schedule; the batch manager runs it.</summary>
    public class Schedule : BusinessComponent, ISchedule
    {
        public Schedule() : base("SCHEDULE") { }

        public int ScheduleKey { get { return Key; } }
        /// <summary>
        /// The setter casts to Task, so any other ITask implementation makes it throw.
        /// </summary>
        public ITask Task { get { return Reference<Task>("TASK"); } set { SetReference("TASK", (Task)value); } }
        public IServer Server { get { return Reference<Server>("SERVER"); } }
        public ITimeSchedule TimeSchedule { get { return Reference<TimeSchedule>("TIMESCHEDULE"); } }
        public BatchTaskStatus TaskStatus { get { return (BatchTaskStatus)GetInt("TASKSTATUS"); } set { Set("TASKSTATUS", value); } }
        public BatchScheduleStatus ScheduleStatus { get { return (BatchScheduleStatus)GetInt("SCHEDULESTATUS"); } set { Set("SCHEDULESTATUS", value); } }

        public Result CopyFrom(ISchedule source, bool withTask, bool withServer, bool withTimeSchedule, bool withLogs)
        {
            CopyValues((Schedule)source);
            return Result.Success;
        }

        public void AddLogEntry(string message)
        {
            // Adds a log entry straight away, started now with no completion time set. It is
            // credited to the schedule's user or, if there is none, to the current user.
            new TaskLog { User = User, ScheduleKey = ScheduleKey, Message = message, Started = DateTime.Now, CreatedBy = (User ?? Welririx.Core.AccessControl.AccessUser.Current).UserName }.Add();
        }
    }

    public class ScheduleCollection : BusinessCollection<Schedule>, IScheduleCollection
    {
        public ISchedule this[int index] { get { return Items[index]; } }

        /// <summary>
        /// Reads back the TASK filter that the Task setter stores, and gives 0 while none is set.
        /// Task.Schedule compares this key to decide whether to reload.
        /// </summary>
        public int TaskKey { get { object key; return Filters.TryGetValue("TASK", out key) ? (int)key : 0; } }
        public int Task { set { Filters["TASK"] = value; } }

        /// <summary>The schedules the batch manager still has to run.</summary>
        public Result LoadScheduledTasks(DBOperativeCollection where)
        {
            // The SCHEDULESTATUS filter is added next to any filter already set, such as TASK. It
            // stays on the collection for later loads.
            Filters["SCHEDULESTATUS"] = (int)BatchScheduleStatus.Scheduled;
            return Load(where);
        }
    }

    /// <summary>A subtask link: the child task runs after its parent.</summary>
    public class SubBatchTask : BusinessComponent, ISubBatchTask
    {
        public SubBatchTask() : base("SUBBATCHTASK") { }

        public int SubBatchTaskKey { get { return Key; } set { Key = value; } }
        public int ParentKey { get { return GetInt("PARENTKEY"); } set { Set("PARENTKEY", value); } }
        public ITask ChildKey { get { return Reference<Task>("CHILDKEY"); } }
    }

    public class SubBatchTaskCollection : BusinessCollection<SubBatchTask>, ISubBatchTaskCollection
    {
        public Result LoadSubBatchTasks(DBOperativeCollection where)
        {
            return Load(where);
        }
    }

    /// <summary>An entry of the task log: one run of a schedule.</summary>
    public class TaskLog : BusinessComponent, ITaskLog
    {
        public TaskLog() : base("TASKLOG") { }

        public int TaskLogKey { get { return Key; } set { Key = value; } }
        public int ScheduleKey { get { return GetInt("SCHEDULE"); } set { Set("SCHEDULE", value); } }
        /// <summary>Kept by name: the log is searched by the status's name.</summary>
        public BatchTaskLastInvocationStatus Status
        {
            // An empty STATUS reads as NotRun. Any other text must be a member name or number, or
            // Enum.Parse throws. The setter stores the name, such as Failed, not the number.
            get { return (BatchTaskLastInvocationStatus)Enum.Parse(typeof(BatchTaskLastInvocationStatus), GetString("STATUS") == "" ? "NotRun" : GetString("STATUS")); }
            set { Set("STATUS", value.ToString()); }
        }

        /// <summary>
        /// Follows the SCHEDULE reference to its task, so the entry's schedule must have a task.
        /// </summary>
        public string TaskName { get { return Reference<Schedule>("SCHEDULE").Task.TaskName; } }
        public string Message { get { return GetString("MESSAGE"); } set { Set("MESSAGE", value); } }
        public DateTime? Started { get { return GetNullableDate("STARTED"); } set { Set("STARTED", value); } }
        public DateTime? Completed { get { return GetNullableDate("COMPLETED"); } set { Set("COMPLETED", value); } }
        public string CreatedBy { get { return GetString("CREATEDBY"); } set { Set("CREATEDBY", value); } }
    }

    public class TaskLogCollection : BusinessCollection<TaskLog>, ITaskLogCollection
    {
    }
}
