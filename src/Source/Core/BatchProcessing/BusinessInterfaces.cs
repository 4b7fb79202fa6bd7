/*
 * Declares the contracts of the batch processing layer: servers, tasks and their schedules,
 * subtask links, task log entries, and task calendar jobs with their conditions, along with the
 * status enums these expose. The collection interfaces are enumerated after loading their members.
 * Several single-item interfaces pair AutoLoad and LoadByKey with Add, Update, Delete and Clear. A
 * task type's condition applet implements ITaskApplet and ICalendarBasedTaskApplet, so its
 * conditions can be read either as a configuration string or as an object.
 */
using System;
using System.Collections;
using Welririx.Core.BatchManager.BatchTasks;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>How a task's last run ended (a task log entry, a calendar job).</summary>
    public enum BatchTaskLastInvocationStatus { NotRun, Completed, Failed }

    /// <summary>What the batch manager does with a scheduled task.</summary>
    public enum BatchTaskStatus { Idle, Queued, Running }

    /// <summary>
    /// The values start at 1, so a stored 0 casts to no named member. The schedules still to run
    /// are those marked Scheduled, which is the status ScheduleCollection.LoadScheduledTasks
    /// filters on.
    /// </summary>
    public enum BatchScheduleStatus { Scheduled = 1, Disabled = 2 }

    public interface IServer
    {
        int ServerKey { get; set; }
        string Name { get; }
        string Path { get; }
        string Port { get; }
        string State { get; }
        bool IsDefault { get; set; }
        /// <summary>
        /// CommonDate acts as the calendar's today. Job.Add refuses a job scheduled before the date
        /// part of the default server's CommonDate.
        /// </summary>
        DateTime CommonDate { get; }
        Result LoadByKey();
        Result Add();
        Result Update();
        Result Delete();
        Result Clear();
    }

    public interface IServerCollection : IEnumerable, IDisposable
    {
        Result Load();
        Result Add(IServer server);
        Result SetCommonDate(DateTime date);
    }

    public interface ITask
    {
        int TaskKey { get; set; }
        string TaskName { get; set; }
        string Moniker { get; set; }
        string TaskType { get; set; }
        string Condition { get; set; }
        bool UseCalendar { get; set; }
        bool ContinueOnError { set; }
        string UccappletName { set; }
        bool AutoLoad { set; }
        IScheduleCollection Schedule { get; }
        Result LoadByKey();
        Result Add();
        Result Update();
        Result Delete();
        Result Clear();
        Result GetAssociatedSchedule(ref ISchedule schedule);
        Result ConvertLogToTaskProxy(ref IBatchTaskProxy proxy);
    }

    public interface ITaskCollection : IEnumerable
    {
        Result Load(DBOperativeCollection select, DBOperativeCollection where, DBOperativeCollection orderBy, bool distinct, bool refresh);
    }

    public interface ISchedule
    {
        int ScheduleKey { get; }
        ITask Task { get; set; }
        IServer Server { get; }
        ITimeSchedule TimeSchedule { get; }
        BatchTaskStatus TaskStatus { get; set; }
        BatchScheduleStatus ScheduleStatus { get; set; }
        bool AutoLoad { set; }
        Result Add();
        Result Update();
        Result Delete();
        Result Clear();
        Result CopyFrom(ISchedule source, bool withTask, bool withServer, bool withTimeSchedule, bool withLogs);
        void AddLogEntry(string message);
    }

    public interface IScheduleCollection : IEnumerable
    {
        int Count { get; }
        ISchedule this[int index] { get; }
        int Task { set; }
        Result Load();
        Result Load(DBOperativeCollection where);
        Result LoadScheduledTasks(DBOperativeCollection where);
        Result GetDatabaseCount(ref int count);
    }

    public interface ISubBatchTask
    {
        int SubBatchTaskKey { get; set; }
        int ParentKey { set; }
        /// <summary>
        /// ChildKey gives the child task itself as an ITask, not a number, while ParentKey can only
        /// be set.
        /// </summary>
        ITask ChildKey { get; }
        bool AutoLoad { set; }
        Result LoadByKey();
        Result Add();
        Result Delete();
    }

    public interface ISubBatchTaskCollection : IEnumerable
    {
        int Count { get; }
        Result Load(DBOperativeCollection where);
        Result LoadSubBatchTasks(DBOperativeCollection where);
        Result Clear();
    }

    public interface ITaskLog
    {
        int TaskLogKey { set; }
        Result LoadByKey();
        Result Delete();
        Result BeginTransaction(string name);
        Result CommitTransaction(string name);
        Result RollBackTransaction(string name);
    }

    public interface ITaskLogCollection : IEnumerable
    {
        Result Load(DBOperativeCollection where);
    }

    public interface IJobCondition
    {
        string PropertyName { get; }
        string Value { get; }
        string ReadableValue { get; }
        string ValueMoniker { get; }
    }

    public interface IJobConditionCollection : IEnumerable, IDisposable
    {
        /// <summary>
        /// Job can only be set. It chooses whose conditions Load reads, so it must be set before
        /// Load.
        /// </summary>
        int Job { set; }
        Result Load();
        Result Clear();
        /// <summary>
        /// Replaces the items with one condition for each readable, non-indexed public property of
        /// the object. These conditions are stored only when the owning job is next added or
        /// updated.
        /// </summary>
        Result SetCondition(object condition);
    }

    public interface IJob : IDisposable
    {
        int JobKey { get; set; }
        string JobName { set; }
        string Description { set; }
        string Moniker { get; set; }
        int RunOrder { set; }
        string RunNumber { get; }
        DateTime ScheduledDate { get; set; }
        BatchTaskLastInvocationStatus Status { get; }
        bool AutoLoad { set; }
        IJobConditionCollection Conditions { get; }
        Result LoadByKey();
        Result Add();
        Result Update();
        Result Delete();
        Result Clear();
        /// <summary>
        /// Sets Status back to NotRun, clears RunNumber and saves the job at once.
        /// </summary>
        Result Reset();
    }

    public interface IJobCollection
    {
        bool AutoLoad { set; }
        object NewChild();
        Result Clear();
    }

    /// <summary>Implemented by the condition applet of a task type.</summary>
    public interface ITaskApplet
    {
        /// <summary>
        /// The condition as one string; the example cleanup applet returns text such as
        /// DaysToKeep=30.
        /// </summary>
        string TaskConfig { get; }
    }

    /// <summary>Implemented by the condition applet of a task type that the task calendar uses.</summary>
    public interface ICalendarBasedTaskApplet
    {
        /// <summary>
        /// Hands the condition object back through the ref parameter, so a job's conditions can
        /// then be built from it with IJobConditionCollection.SetCondition.
        /// </summary>
        Result GetCondition(int key, ref object condition);
    }
}
