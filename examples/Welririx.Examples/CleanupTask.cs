// Example of a calling module's batch task types: the classes the batch manager runs for the configured task types.
using System;
using Welririx.Core;
using Welririx.Core.BatchManager.BatchTasks;
using Welririx.Core.BatchProcessing;

namespace Welririx.Examples
{
    /// <summary>Removes the task log entries that completed more than the condition's days ago.</summary>
    public class CleanupTask : IBatchTask
    {
        public Result Execute(string condition)
        {
            CleanupCondition cleanup = CleanupCondition.Parse(condition);
            DateTime before = DateTime.Now.AddDays(-cleanup.DaysToKeep);
            TaskLogCollection logs = new TaskLogCollection();
            Result result = logs.Load();
            int removed = 0;
            foreach (TaskLog log in logs)
                if (log.Completed.HasValue && log.Completed.Value < before)
                {
                    result += log.Delete();
                    removed++;
                }
            return result.IsSuccess
                ? new Result(0, ResultSeverity.Information, string.Format("Removed {0} task log entries older than {1} days.", removed, cleanup.DaysToKeep))
                : result;
        }
    }
}

namespace Welririx.Examples
{
    /// <summary>The class of the "Cleanup Archive" task type.</summary>
    public class CleanupArchiveTask : CleanupTask
    {
    }

    /// <summary>The class of the "Licensed Export" task type.</summary>
    public class LicensedExportTask : CleanupTask
    {
    }
}
