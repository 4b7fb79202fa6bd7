/*
 * Tests running, halting, resetting and cleaning up batch tasks through the web UI and through
 * BatchManagerProxy. ScheduleOf and LogsOf re-read the stored schedule and its log rows after each
 * action, so every check sees what was persisted rather than the objects the test holds.
 * SelectTask opens a fresh browser, expands the server node and then selects the task node, which
 * is the state the Run and Halt buttons act on.
 */
using System;
using System.Linq;
using Welririx.Core.BatchProcessing;
using Welririx.Resources;
using Xunit;

namespace Welririx.Tests
{
    [Collection("web")]
    public class RunTests
    {
        private readonly WebHostFixture web;

        public RunTests(WebHostFixture web)
        {
            this.web = web;
        }

        private static Schedule ScheduleOf(Task task)
        {
            Task loaded = new Task { TaskKey = task.TaskKey };
            loaded.LoadByKey();
            // Only the first schedule is used; the tasks created here are checked through it
            // alone.
            return (Schedule)loaded.Schedule[0];
        }

        private static TaskLog[] LogsOf(Schedule schedule)
        {
            TaskLogCollection logs = new TaskLogCollection();
            logs.Load();
            // Loads every log row and keeps those of this schedule, so rows from other tests do
            // not interfere.
            return logs.Cast<TaskLog>().Where(l => l.ScheduleKey == schedule.ScheduleKey).ToArray();
        }

        private Browser SelectTask(Server server, Task task)
        {
            Browser browser = web.NewBrowser();
            browser.Open("/");
            browser.Node("OnTreeNeedsChildren", TestData.Node(server));
            browser.Node("OnTreeSelect", TestData.Node(server, task));
            return browser;
        }

        [Fact]
        public void ARunQueuesTheTaskWhichIsNotResetUntilHaltedThenResetToIdle()
        {
            Server server = TestData.AddServer("run");
            Task task = TestData.AddTask(server, "queued", BatchScheduleStatus.Scheduled);
            Browser browser = SelectTask(server, task);

            browser.Post("OnRun|button2|");
            Assert.Contains("The task was queued on its server", browser.Html);
            Assert.Equal(BatchTaskStatus.Queued, ScheduleOf(task).TaskStatus);

            // Reset to idle is refused while the batch manager holds the queued task, and the
            // status stays Queued.
            browser.Node("OnResetToIdle", TestData.Node(server, task));
            Assert.Contains("The task cannot be reset: the batch manager has it.", browser.Html);
            Assert.Equal(BatchTaskStatus.Queued, ScheduleOf(task).TaskStatus);

            // A fresh browser re-selects the task so its node is rendered again, now labelled with
            // the Queued status.
            browser = SelectTask(server, task);
            Assert.Contains(">queued (Queued)</button>", browser.Html);
            browser.Post("OnHalt|button2|");
            // Halting writes exactly one log line naming the schedule key and returns the status
            // to Idle.
            Assert.Equal(new[] { "Schedule " + ScheduleOf(task).ScheduleKey + " was halted." }, LogsOf(ScheduleOf(task)).Select(l => l.Message).ToArray());
            Assert.Equal(BatchTaskStatus.Idle, ScheduleOf(task).TaskStatus);

            Schedule stuck = ScheduleOf(task);
            // Running is written straight to the store; after the halt the batch manager no longer
            // has the task, so reset to idle now succeeds.
            stuck.TaskStatus = BatchTaskStatus.Running;
            stuck.Update();
            browser.Node("OnResetToIdle", TestData.Node(server, task));
            Assert.Equal(BatchTaskStatus.Idle, ScheduleOf(task).TaskStatus);
        }

        [Fact]
        public void RunAndHaltNeedASavedSelectedTask()
        {
            Browser browser = web.NewBrowser();
            browser.Open("/");
            browser.Post("OnRun|button2|");
            Assert.Contains("Select a task to run.", browser.Html);
            browser.Post("OnHalt|button2|");
            Assert.Contains("Select a task to halt.", browser.Html);
        }

        [Fact]
        public void InProcessTheTaskClassRunsAndWritesTheLog()
        {
            Server server = TestData.AddServer("inprocess");
            Task task = TestData.AddTask(server, "cleanup", BatchScheduleStatus.Scheduled);
            // The condition string is parsed into the task's setting: entries older than 10 days
            // are to be removed.
            task.Condition = "DaysToKeep=10";
            task.Update();
            Schedule schedule = ScheduleOf(task);
            // This entry is 11 days old, so the cleanup run must delete it.
            TaskLog old = new TaskLog { ScheduleKey = schedule.ScheduleKey, Completed = DateTime.Now.AddDays(-11), Message = "old" };
            old.Add();

            BatchManagerProxy.ExecuteBatchTaskInProcess(schedule, task);

            // After the run only the new log row is left, so the old entry was removed and the run
            // logged its result.
            TaskLog run = LogsOf(schedule).Single();
            Assert.Equal(BatchTaskLastInvocationStatus.Completed, run.Status);
            Assert.StartsWith("Removed ", run.Message);
            Assert.Equal(BatchTaskStatus.Idle, ScheduleOf(task).TaskStatus);
        }

        [Fact]
        public void DeleteAllExpiredTasksClearsTheLogsOfTheExpiredSchedulesAndDisablesThemOnYesOnly()
        {
            Server server = TestData.AddServer("expired");
            Task expired = TestData.AddTask(server, "expired", BatchScheduleStatus.Scheduled);
            Task other = TestData.AddTask(server, "other", BatchScheduleStatus.Scheduled);
            Schedule expiredSchedule = ScheduleOf(expired);
            ((TimeSchedule)expiredSchedule.TimeSchedule).ExpireDate = DateTime.Today.AddDays(-30);
            // The expiry date 30 days in the past is stored with the time schedule before the
            // schedule itself is updated; the other task gets a date 30 days ahead.
            expiredSchedule.TimeSchedule.Add();
            expiredSchedule.Update();
            Schedule otherSchedule = ScheduleOf(other);
            ((TimeSchedule)otherSchedule.TimeSchedule).ExpireDate = DateTime.Today.AddDays(30);
            otherSchedule.TimeSchedule.Add();
            otherSchedule.Update();
            expiredSchedule.AddLogEntry("to go");
            otherSchedule.AddLogEntry("to stay");
            Browser browser = web.NewBrowser();
            browser.Open("/");

            browser.Post("OnDeleteAllExpiredTasks|button3|");
            Assert.Contains("By deleting all expired tasks, you are", browser.Html);
            // "NO" cancels, and the expired schedule keeps its log entry.
            browser.Answer("NO");
            Assert.Single(LogsOf(expiredSchedule));

            browser.Post("OnDeleteAllExpiredTasks|button3|");
            // "YES" clears the expired schedule's logs and disables it, while the unexpired
            // schedule keeps its log and status.
            browser.Answer("YES");
            Assert.Empty(LogsOf(expiredSchedule));
            Assert.Equal(BatchScheduleStatus.Disabled, ScheduleOf(expired).ScheduleStatus);
            Assert.Single(LogsOf(otherSchedule));
            Assert.Equal(BatchScheduleStatus.Scheduled, ScheduleOf(other).ScheduleStatus);
        }
    }
}
