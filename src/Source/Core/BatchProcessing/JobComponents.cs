/*
 * Implements task calendar jobs and their conditions on the business component base. A job loads
 * its conditions on first access. After its own add or update, it saves them only if SetCondition
 * has replaced them: the job's stored condition rows are deleted and the current items are added.
 * Adding a job first checks the scheduled date against the default server's common date. Deleting
 * a job removes its conditions before the job row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.BatchManager;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>A job of a task calendar: a task type to run on a scheduled date, with its conditions.</summary>
    public class Job : BusinessComponent, IJob
    {
        private JobConditionCollection conditions;

        public Job() : base("JOB") { }

        public int JobKey { get { return Key; } set { Key = value; } }
        public string JobName { get { return GetString("JOBNAME"); } set { Set("JOBNAME", value); } }
        public string Moniker { get { return GetString("MONIKER"); } set { Set("MONIKER", value); } }
        public int RunOrder { get { return GetInt("RUNORDER"); } set { Set("RUNORDER", value); } }
        public string RunNumber { get { return GetString("RUNNUMBER"); } set { Set("RUNNUMBER", value); } }
        public DateTime ScheduledDate { get { return GetDate("SCHEDULEDDATE"); } set { Set("SCHEDULEDDATE", value); } }
        public BatchTaskLastInvocationStatus Status { get { return (BatchTaskLastInvocationStatus)GetInt("STATUS"); } set { Set("STATUS", value); } }

        public string Description
        {
            get { return GetString("DESCRIPTION"); }
            set
            {
                Set("DESCRIPTION", value);
                // The search copy holds at most 500 characters. A 620-character description stores
                // all 620 in DESCRIPTION and the first 500 in DESCRIPTION_SEARCH.
                Set("DESCRIPTION_SEARCH", value == null || value.Length <= 500 ? value : value.Substring(0, 500));
            }
        }

        /// <summary>The job's conditions, loaded on first use.</summary>
        public IJobConditionCollection Conditions
        {
            get
            {
                if (conditions == null)
                {
                    conditions = new JobConditionCollection { User = User, Job = JobKey };
                    // The collection is loaded only when JobKey is above NullDefault.IntDefault;
                    // otherwise it starts empty. Save later receives the key explicitly, so
                    // conditions set before the job had its key still reach the right job.
                    if (JobKey > NullDefault.IntDefault)
                        conditions.Load();
                }
                return conditions;
            }
        }

        /// <summary>A job is not scheduled before the common date (the calendar's today).</summary>
        public override Result Add()
        {
            IServer server = BatchManagerConfig.GetDefaultServer(User ?? Welririx.Core.AccessControl.AccessUser.Current);
            // The check compares against the date part only, so a job at any time on the common
            // day passes and one on an earlier day is refused. With no default server, the check
            // is skipped.
            if (server != null && ScheduledDate < server.CommonDate.Date)
                return new Result(-1, ResultSeverity.Error, string.Format(CultureInfo.InvariantCulture,
                    "The job {0} of {1:yyyy-MM-dd} is scheduled before the common date {2:yyyy-MM-dd}.", JobName, ScheduledDate, server.CommonDate));
            Set("ISEXPIRED", false);
            Result result = base.Add();
            // conditions stays null until Conditions has been read, and then no condition rows are
            // touched. Even when it is set, Save writes nothing unless SetCondition ran.
            return result.IsSuccess && conditions != null ? result + conditions.Save(JobKey) : result;
        }

        public override Result Update()
        {
            Result result = base.Update();
            return result.IsSuccess && conditions != null ? result + conditions.Save(JobKey) : result;
        }

        public override Result Delete()
        {
            // deleteOnly removes every stored condition of the job whether or not SetCondition
            // ran. The job row is deleted only if that removal succeeds.
            Result result = new JobConditionCollection { User = User }.Save(JobKey, true);
            return result.IsSuccess ? result + base.Delete() : result;
        }

        public override Result Clear()
        {
            conditions = null;
            return base.Clear();
        }

        /// <summary>Back to not run: the job runs again.</summary>
        public Result Reset()
        {
            Status = BatchTaskLastInvocationStatus.NotRun;
            RunNumber = null;
            return Update();
        }
    }

    public class JobCollection : BusinessCollection<Job>, IJobCollection
    {
    }

    /// <summary>One condition of a job: a property of the task type's condition object and its value.</summary>
    public class JobCondition : BusinessComponent, IJobCondition
    {
        public JobCondition() : base("JOBCONDITION") { }

        public int JobKey { get { return GetInt("JOB"); } set { Set("JOB", value); } }
        public string PropertyName { get { return GetString("PROPERTYNAME"); } set { Set("PROPERTYNAME", value); } }
        public string Value { get { return GetString("VALUE"); } set { Set("VALUE", value); } }
        public string ReadableValue { get { return GetString("READABLEVALUE"); } set { Set("READABLEVALUE", value); } }
        public string ValueMoniker { get { return GetString("VALUEMONIKER"); } set { Set("VALUEMONIKER", value); } }
    }

    public class JobConditionCollection : BusinessCollection<JobCondition>, IJobConditionCollection
    {
        private bool replaced;

        public int Job { set { Filters["JOB"] = value; } }

        /// <summary>The conditions become the public properties of the condition object.</summary>
        public Result SetCondition(object condition)
        {
            // Earlier items are discarded. The values are written in the invariant culture, and a
            // null value becomes an empty string. For example, a CleanupCondition with DaysToKeep
            // 7 becomes one row named DaysToKeep whose value and readable value are both 7.
            Items.Clear();
            foreach (PropertyInfo property in condition.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                string value = Convert.ToString(property.GetValue(condition, null), CultureInfo.InvariantCulture);
                Items.Add(new JobCondition { User = User, PropertyName = property.Name, Value = value, ReadableValue = value });
            }
            // Marks these items as replacing the stored ones; without this flag Save does nothing.
            replaced = true;
            return Result.Success;
        }

        /// <summary>Replaces the job's stored conditions with these.</summary>
        internal Result Save(int jobKey, bool deleteOnly = false)
        {
            if (!replaced && !deleteOnly)
                return Result.Success;
            Result result = Result.Success;
            JobConditionCollection stored = new JobConditionCollection { User = User, Job = jobKey };
            // The stored rows are loaded into a separate collection, so the new items in Items are
            // never among the rows deleted.
            stored.Load();
            foreach (JobCondition old in stored)
                result += old.Delete();
            if (!deleteOnly)
                foreach (JobCondition condition in Items)
                {
                    condition.JobKey = jobKey;
                    result += condition.Add();
                }
            return result;
        }
    }
}
