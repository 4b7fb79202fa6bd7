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
    }
}
