using System;
using System.Collections.Generic;
using Welririx.Core.BatchManager.BatchTasks;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>The module's client of the batch manager service.</summary>
    public static class BatchManagerProxy
    {
        public static IList<IBatchTaskProxy> GetBatchTasks(IServer server) { throw new NotImplementedException(); }
        public static void HaltWelririxBatchTask(ISchedule schedule, ITask task) { throw new NotImplementedException(); }
        public static BatchTaskStatus? GetRunningScheduleStatus(ISchedule schedule, ITask task) { throw new NotImplementedException(); }
        public static void ExecuteBatchTaskInProcess(ISchedule schedule, ITask task) { throw new NotImplementedException(); }
        public static void ExecuteBatchTaskInProcess(ISchedule schedule) { throw new NotImplementedException(); }
        public static void EnqueueWelririxBatchTask(ISchedule schedule, ITask task) { throw new NotImplementedException(); }
        public static void EnqueueWelririxBatchTask(ISchedule schedule) { throw new NotImplementedException(); }
    }
}
