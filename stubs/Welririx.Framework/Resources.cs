// Stand-in for the resources module (Welririx.Resources): its time schedule component and the applet that
// edits one. Called members only.
using System;
using Welririx.Core;

namespace Welririx.Resources
{
    public enum TimeScheduleType { None, Once, Recurring }

    public interface ITimeSchedule
    {
        int TimeScheduleKey { get; set; }
        TimeScheduleType ScheduleType { get; set; }
        DateTime StartingDate { get; }
        DateTime NextScheduleDate { set; }
        Result LoadByKey();
        Result Add();
        Result Update();
    }

    public class TimeSchedule : Welririx.Core.Business.BusinessComponent, ITimeSchedule
    {
        public TimeSchedule() : base("TIMESCHEDULE") { }

        public int TimeScheduleKey { get { return Key; } set { Key = value; } }
        public TimeScheduleType ScheduleType { get { return (TimeScheduleType)GetInt("SCHEDULETYPE"); } set { Set("SCHEDULETYPE", value); } }
        public DateTime StartingDate { get { return GetDate("STARTINGDATE"); } set { Set("STARTINGDATE", value); } }
        public DateTime NextScheduleDate { get { return GetDate("NEXTSCHEDULEDATE"); } set { Set("NEXTSCHEDULEDATE", value); } }
        public DateTime ExpireDate { get { return GetDate("EXPIREDATE"); } set { Set("EXPIREDATE", value); } }
        public int IntervalDays { get { return GetInt("INTERVALDAYS"); } set { Set("INTERVALDAYS", value); } }
    }
}

namespace Welririx.Resources
{
    using Welririx.Core.Business;
    using Welririx.UI.Web;

    /// <summary>
    /// Serves the time-schedule fields of the view it sits in (bound to "TimeSchedule.*"): the time schedule of
    /// its parent's "Schedule" component; OnValidate updates the saved time schedule it was shown with, or else
    /// adds a new one.
    /// </summary>
    public class TimeSchedulingApplet : ContainedVisualApplet
    {
        private TimeSchedule Schedule { get { return (TimeSchedule)CompList.GetByID("TimeSchedule"); } }

        /// <summary>The key of the time schedule saved.</summary>
        public int PrimaryKey { get { return Schedule.TimeScheduleKey; } }

        protected override Result SetDefaultValues()
        {
            object owner = Parent == null ? null : Parent.CompList.GetByID("Schedule");
            object schedule = owner == null ? null : Welririx.Core.MethodSet.GetObjectProperty(owner, "TimeSchedule");
            CompList.Add(schedule as TimeSchedule ?? new TimeSchedule { User = CurrentUser }, "TimeSchedule");
            SaveStateValue("ShownKey", Schedule.TimeScheduleKey);
            return base.SetDefaultValues();
        }

        public Result OnValidate()
        {
            TimeSchedule schedule = Schedule;
            if (schedule.StartingDate == DateTime.MinValue)
                return new Result(-1, ResultSeverity.Error, "The time schedule needs a starting date.");
            schedule.ScheduleType = TimeScheduleType.Recurring;
            schedule.NextScheduleDate = schedule.StartingDate;
            Result result = schedule.TimeScheduleKey > NullDefault.IntDefault && schedule.TimeScheduleKey == (int)GetStateValue("ShownKey")
                ? schedule.Update() : schedule.Add();
            return result.IsSuccess ? new Result(0, ResultSeverity.Information, "The time schedule was saved.") : result;
        }
    }
}
