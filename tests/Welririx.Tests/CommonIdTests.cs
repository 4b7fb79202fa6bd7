using System.Collections.Generic;
using System.Linq;
using Welririx.Core.BatchProcessing;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Tests
{
    /// <summary>Common-ID paths as the applets write them, resolved through the schema's keys.</summary>
    [Collection("web")]
    public class CommonIdTests
    {
        private const string Family = "Core.BatchProcessing";

        private static DBOperativeCollection Where(params IDOperativeByCommonID[] operatives)
        {
            DBOperativeCollection where = new DBOperativeCollection();
            where.AddRange(operatives);
            return where;
        }

        private static List<int> TaskKeys(DBOperativeCollection where, DBOperativeCollection order = null)
        {
            TaskCollection tasks = new TaskCollection();
            tasks.Load(null, where, order, true, true);
            return tasks.Cast<Task>().Select(t => t.TaskKey).ToList();
        }

        [Fact]
        public void PathsThroughAChildTableAKeyColumnAndASubQuerySelectTheRightTasks()
        {
            Server server = TestData.AddServer("paths");
            Server other = TestData.AddServer("other");
            Task parent = TestData.AddTask(server, "parent", BatchScheduleStatus.Scheduled);
            Task child = TestData.AddTask(server, "child", BatchScheduleStatus.Scheduled);
            Task disabled = TestData.AddTask(server, "disabled", BatchScheduleStatus.Disabled);
            Task elsewhere = TestData.AddTask(other, "elsewhere", BatchScheduleStatus.Scheduled);
            TestData.AddSubTask(parent, child);

            IDOperativeByCommonID onServer = new IDOperativeByCommonID(Family, "Task.Schedule.Server", ComparisonOperator.Equal, server.ServerKey.ToString());
            Assert.Equal(new[] { parent.TaskKey, child.TaskKey, disabled.TaskKey }, TaskKeys(Where(onServer)));

            DBSubQuery children = new DBSubQuery(Where(new IDOperativeByCommonID(Family, "SubBatchTask.ChildKey.TaskKey")));
            IDOperativeByCommonID topLevel = new IDOperativeByCommonID(Family, "Task.TaskKey", ComparisonOperator.NotIn, children);
            IDOperativeByCommonID scheduled = new IDOperativeByCommonID(Family, "Task.Schedule.ScheduleStatus", ComparisonOperator.Equal, (int)BatchScheduleStatus.Scheduled);
            Assert.Equal(new[] { parent.TaskKey }, TaskKeys(Where(onServer, topLevel, scheduled)));

            DBOperativeCollection descending = Where(new IDOperativeByCommonID(Family, "Task.TaskKey", OrderByDirection.Descending));
            Assert.Equal(new[] { disabled.TaskKey, child.TaskKey, parent.TaskKey }, TaskKeys(Where(onServer), descending));
            Assert.DoesNotContain(elsewhere.TaskKey, TaskKeys(Where(onServer)));
        }

        [Fact]
        public void APathFromAnotherTableFiltersThroughTheKeyBetweenThem()
        {
            Server server = TestData.AddServer("schedules");
            TestData.AddTask(server, "scheduled", BatchScheduleStatus.Scheduled);
            TestData.AddTask(server, "disabled", BatchScheduleStatus.Disabled);

            ScheduleCollection schedules = new ScheduleCollection();
            schedules.Load(Where(
                new IDOperativeByCommonID(Family, "Schedule.Server", ComparisonOperator.Equal, server.ServerKey.ToString()),
                new IDOperativeByCommonID(Family, "Task.Schedule.ScheduleStatus", ComparisonOperator.Equal, (int)BatchScheduleStatus.Disabled)));

            Assert.Equal(new[] { "disabled" }, schedules.Cast<Schedule>().Select(s => s.Task.TaskName).ToArray());
        }
    }
}
