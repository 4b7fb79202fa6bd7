/*
 * Connects the module's schedules to the batch manager service and keeps each schedule's stored
 * TaskStatus in step with what the service does. The service is reached by a server id built from
 * the schedule's server and by the schedule key. Enqueueing sends a Queued entry and marks the
 * schedule Queued. Halting resets the schedule to Idle only when the service confirms it. Running
 * in process bypasses the service: it executes the task's class here, moves the schedule from
 * Running to Idle and adds one task log entry per run.
 */
using System;
using System.Collections.Generic;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchManager;
using Welririx.Core.BatchManager.BatchTasks;
using Welririx.Core.ServerApplication;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// The module's client of the batch manager service; it records in the schedule what the service does with it.
    /// </summary>
    public static class BatchManagerProxy
    {
        /// <summary>
        /// Name, port and path joined with no separator between port and path: name "srv", port
        /// 8080 and path "/batch" give "srv:8080/batch".
        /// </summary>
        private static string ServerId(IServer server)
        {
            return server.Name + ":" + server.Port + server.Path;
        }

        public static IList<IBatchTaskProxy> GetBatchTasks(IServer server)
        {
            // A null server gives an empty list without asking the service.
            return server == null ? new List<IBatchTaskProxy>() : BatchManagerService.Entries(ServerId(server));
        }

        public static void HaltWelririxBatchTask(ISchedule schedule, ITask task)
        {
            // If the service does not report the halt, the schedule is left as it was.
            if (BatchManagerService.Halt(ServerId(schedule.Server), schedule.ScheduleKey))
            {
                schedule.TaskStatus = BatchTaskStatus.Idle;
                schedule.Update();
            }
        }

        /// <summary>What the batch manager does with the schedule, or null when it does not have it.</summary>
        public static BatchTaskStatus? GetRunningScheduleStatus(ISchedule schedule, ITask task)
        {
            BatchTaskProxy entry = BatchManagerService.Find(ServerId(schedule.Server), schedule.ScheduleKey);
            // The entry holds the status as the name of a BatchTaskStatus member (enqueueing
            // writes Queued.ToString()), so Enum.Parse turns it back; text that names no member
            // makes Enum.Parse throw.
            return entry == null ? (BatchTaskStatus?)null : (BatchTaskStatus)Enum.Parse(typeof(BatchTaskStatus), entry.Status);
        }

        public static void EnqueueWelririxBatchTask(ISchedule schedule)
        {
            // The single-argument overloads take the task from the schedule.
            EnqueueWelririxBatchTask(schedule, schedule.Task);
        }

        public static void EnqueueWelririxBatchTask(ISchedule schedule, ITask task)
        {
            BatchManagerService.Enqueue(ServerId(schedule.Server), new BatchTaskProxy
            {
                TaskID = task.TaskKey,
                TaskName = task.TaskName,
                ScheduleKey = schedule.ScheduleKey,
                Status = BatchTaskStatus.Queued.ToString(),
                CreatedBy = AccessUser.Current.UserName
            });
            // The schedule is marked Queued and saved after the entry is handed to the service.
            schedule.TaskStatus = BatchTaskStatus.Queued;
            schedule.Update();
        }

        public static void ExecuteBatchTaskInProcess(ISchedule schedule)
        {
            ExecuteBatchTaskInProcess(schedule, schedule.Task);
        }

        /// <summary>Runs the task's class in this process and writes the task log.</summary>
        public static void ExecuteBatchTaskInProcess(ISchedule schedule, ITask task)
        {
            TaskLog log = new TaskLog { ScheduleKey = schedule.ScheduleKey, Started = DateTime.Now, CreatedBy = AccessUser.Current.UserName };
            // The stored status is Running for as long as Execute runs.
            schedule.TaskStatus = BatchTaskStatus.Running;
            schedule.Update();
            Result result;
            try
            {
                // The moniker names the class created for the current user; it must implement
                // IBatchTask, and Execute receives the task's condition text, such as
                // "DaysToKeep=30" for the cleanup task.
                result = ((IBatchTask)ComponentFactory.Create(task.Moniker, AccessUser.Current)).Execute(task.Condition);
            }
            catch (Exception e)
            {
                // Any exception, including a failed cast, becomes an error result, so the log
                // entry is still added and the schedule reset.
                result = new Result(-1, ResultSeverity.Error, e);
            }
            log.Status = result.IsSuccess ? BatchTaskLastInvocationStatus.Completed : BatchTaskLastInvocationStatus.Failed;
            log.Message = result.Message;
            log.Completed = DateTime.Now;
            log.Add();
            // The schedule returns to Idle whether the run succeeded or failed.
            schedule.TaskStatus = BatchTaskStatus.Idle;
            schedule.Update();
        }
    }
}
