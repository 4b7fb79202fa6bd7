// Example of a calling module's batch task type: the condition applet of the "Cleanup" task type, which the
// Batch Manager places in its task form (ITaskApplet) and the task calendar in its job forms
// (ICalendarBasedTaskApplet).
using System;
using System.Globalization;
using Welririx.Core;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web;

namespace Welririx.Examples
{
    /// <summary>The conditions of a cleanup: how many days of entries to keep.</summary>
    public class CleanupCondition
    {
        public int DaysToKeep { get; set; }

        public override string ToString()
        {
            return "DaysToKeep=" + DaysToKeep.ToString(CultureInfo.InvariantCulture);
        }

        public static CleanupCondition Parse(string text)
        {
            CleanupCondition condition = new CleanupCondition { DaysToKeep = 30 };
            if (!string.IsNullOrEmpty(text) && text.StartsWith("DaysToKeep="))
                condition.DaysToKeep = int.Parse(text.Substring("DaysToKeep=".Length), CultureInfo.InvariantCulture);
            return condition;
        }
    }

    public class CleanupConditionApplet : ContainedVisualApplet, ITaskApplet, ICalendarBasedTaskApplet
    {
        private CleanupCondition Condition { get { return (CleanupCondition)CompList.GetByID("Condition"); } }

        public Result InitView(string condition)
        {
            CompList.Add(CleanupCondition.Parse(condition), "Condition");
            return SetViewPage(VContext.AppPath + "/Examples/CleanupCondition.ascx");
        }

        public Result InitView(string condition, int taskKey)
        {
            return InitView(condition);
        }

        /// <summary>The task calendar's forms: a job's conditions when a saved job is given.</summary>
        public Result InitView(string condition, int mode, IJob job)
        {
            Result result = InitView(condition);
            if (job != null)
                foreach (IJobCondition jobCondition in job.Conditions)
                    if (jobCondition.PropertyName == "DaysToKeep")
                        Condition.DaysToKeep = int.Parse(jobCondition.Value, CultureInfo.InvariantCulture);
            return result;
        }

        public Result InitView(string condition, int mode, IJob job, bool showDateFields, bool flag)
        {
            return InitView(condition, mode, job);
        }

        public Result OnValidate()
        {
            if (Condition.DaysToKeep < 1)
                return new Result(-1, ResultSeverity.Error, "Keep at least one day of entries.");
            return new Result(0, ResultSeverity.Information, "The conditions are valid.");
        }

        public Result OnValidate(int scheduleKey)
        {
            return OnValidate();
        }

        public string TaskConfig
        {
            get { return Condition.ToString(); }
        }

        public Result GetCondition(int key, ref object condition)
        {
            condition = Condition;
            return Result.Success;
        }
    }
}
