/*
 * Drives the batch log, its search filters and the common-date window through a Browser on the
 * shared web host. Each test first builds its own servers, tasks, schedules and log entries in the
 * database. It then posts the window's buttons and message box answers, and checks both the grid's
 * row keys and the database rows.
 */
using System;
using Welririx.Core.BatchProcessing;
using Welririx.Resources;
using Xunit;

namespace Welririx.Tests
{
    [Collection("web")]
    public class BatchLogTests
    {
        /// <summary>
        /// Prefix of the form names that controls inside the search view get.
        /// </summary>
        private const string View = "SearchView_uc_";
        private readonly WebHostFixture web;

        public BatchLogTests(WebHostFixture web)
        {
            this.web = web;
        }

        /// <summary>
        /// Adds a server and a task with the given status and takes the task's first schedule; with
        /// no expiry date, its time schedule is left as the task created it.
        /// </summary>
        private static Schedule NewSchedule(BatchScheduleStatus status, DateTime? expires)
        {
            Server server = TestData.AddServer("log");
            Task task = TestData.AddTask(server, "logged", status);
            Schedule schedule = (Schedule)task.Schedule[0];
            if (expires.HasValue)
            {
                ((TimeSchedule)schedule.TimeSchedule).ExpireDate = expires.Value;
                // The time schedule is added before the schedule itself is updated.
                schedule.TimeSchedule.Add();
                schedule.Update();
            }
            return schedule;
        }

        /// <summary>
        /// Saves an entry for the schedule with its status name as the message, and fails the test
        /// if the save fails.
        /// </summary>
        private static TaskLog Log(Schedule schedule, BatchTaskLastInvocationStatus status)
        {
            TaskLog log = new TaskLog { ScheduleKey = schedule.ScheduleKey, Status = status, Message = status.ToString() };
            Assert.True(log.Add().IsSuccess);
            return log;
        }

        /// <summary>
        /// The position of the entry's row among the shown rows, or -1 if it isn't shown; posted as
        /// the grid's selected row.
        /// </summary>
        private static int Index(Browser browser, TaskLog log)
        {
            return Array.IndexOf(browser.GridKeys(), log.TaskLogKey.ToString());
        }

        /// <summary>
        /// Reads the entry again by key from the database; NoDataFound means it was deleted.
        /// </summary>
        private static bool Exists(TaskLog log)
        {
            return !new TaskLog { TaskLogKey = log.TaskLogKey }.LoadByKey().IsNoDataFound;
        }

        [Fact]
        public void TheLogIsSearchedAndItsEntriesDeletedSelectedOneByOneOrAll()
        {
            Schedule schedule = NewSchedule(BatchScheduleStatus.Scheduled, null);
            TaskLog first = Log(schedule, BatchTaskLastInvocationStatus.Completed);
            TaskLog second = Log(schedule, BatchTaskLastInvocationStatus.Completed);
            TaskLog third = Log(schedule, BatchTaskLastInvocationStatus.Completed);
            Browser browser = web.NewBrowser();
            browser.Open("/?applet=Welririx.Core.BatchProcessing.BatchLogApplet");
            Assert.Contains(first.TaskLogKey.ToString(), browser.GridKeys());

            // Selects the first entry's row; answering No to the confirmation must keep it.
            browser.Post("OnDeleteSelectedLogs|actionButton|", View + "Grid1", Index(browser, first).ToString());
            browser.Answer("No");
            Assert.True(Exists(first));
            // No row is posted here, so the grid's selection comes from the form as the page now
            // shows it, and the test expects it still to be the first entry.
            browser.Post("OnDeleteSelectedLogs|actionButton|");
            browser.Answer("Yes");
            Assert.False(Exists(first));
            Assert.DoesNotContain(first.TaskLogKey.ToString(), browser.GridKeys());

            // The key as the event argument deletes just that one entry without asking; the third
            // entry shows the others are kept.
            browser.Post("OnDelete|" + View + "Grid1|" + second.TaskLogKey);
            Assert.False(Exists(second));
            Assert.True(Exists(third));

            // Deleting all entries first shows a warning that must be confirmed.
            browser.Post("OnDeleteAllLogs|" + View + "btnDeleteAll|");
            Assert.Contains("you are permanently deleting the batch manager log.", browser.Html);
            browser.Answer("Yes");
            Assert.False(Exists(third));
            Assert.Empty(browser.GridKeys());
        }

        [Fact]
        public void TheStatusFiltersAndExpiredOrDisabledEntriesShowOnlyWhenAsked()
        {
            // An expiry five days ahead is still current; the entries below come from one expired
            // schedule and one disabled schedule.
            Schedule active = NewSchedule(BatchScheduleStatus.Scheduled, DateTime.Today.AddDays(5));
            TaskLog failed = Log(active, BatchTaskLastInvocationStatus.Failed);
            TaskLog completed = Log(active, BatchTaskLastInvocationStatus.Completed);
            TaskLog expired = Log(NewSchedule(BatchScheduleStatus.Scheduled, DateTime.Today.AddDays(-5)), BatchTaskLastInvocationStatus.Failed);
            TaskLog disabled = Log(NewSchedule(BatchScheduleStatus.Disabled, null), BatchTaskLastInvocationStatus.Failed);
            Browser browser = web.NewBrowser();
            browser.Open("/?applet=Welririx.Core.BatchProcessing.BatchLogApplet");

            // By default, entries of expired or disabled schedules are left out.
            string[] shown = browser.GridKeys();
            Assert.Contains(failed.TaskLogKey.ToString(), shown);
            Assert.DoesNotContain(expired.TaskLogKey.ToString(), shown);
            Assert.DoesNotContain(disabled.TaskLogKey.ToString(), shown);

            browser.Post("OnSearch|btnSearch|", View + "SearchCombo_ddStatus", "Failed");
            shown = browser.GridKeys();
            Assert.Contains(failed.TaskLogKey.ToString(), shown);
            Assert.DoesNotContain(completed.TaskLogKey.ToString(), shown);

            // Checked boxes post Y. The status chosen before is posted again from the form, so the
            // completed entry stays out.
            browser.Post("OnSearch|btnSearch|", View + "cbShowExpiredLogs", "Y", View + "showDisabled", "Y");
            shown = browser.GridKeys();
            Assert.Contains(expired.TaskLogKey.ToString(), shown);
            Assert.Contains(disabled.TaskLogKey.ToString(), shown);
            Assert.DoesNotContain(completed.TaskLogKey.ToString(), shown);
        }

        [Fact]
        public void SetCommonDateSetsItOnEveryServer()
        {
            Server first = TestData.AddServer("common");
            Server second = TestData.AddServer("common");
            Browser browser = web.NewBrowser();
            browser.Open("/?applet=Welririx.Core.BatchProcessing.SetCommonDateApplet");

            // After saving, the window returns to the page headed Batch Manager.
            browser.Post("DefaultSaveRule|btnSave|", "CommonDate", "2026-12-24");
            Assert.Contains("<h1>Batch Manager</h1>", browser.Html);

            foreach (Server server in new[] { first, second })
            {
                // A fresh instance loaded by key reads the date the database holds.
                Server loaded = new Server { ServerKey = server.ServerKey };
                loaded.LoadByKey();
                Assert.Equal(new DateTime(2026, 12, 24), loaded.CommonDate);
            }
        }
    }
}
