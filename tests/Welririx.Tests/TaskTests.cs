using System.Linq;
using Welririx.Core.BatchProcessing;
using Welririx.Resources;
using Xunit;

namespace Welririx.Tests
{
    [Collection("web")]
    public class TaskTests
    {
        private const string Form = "UserControlContainer_uc_";
        private readonly WebHostFixture web;

        public TaskTests(WebHostFixture web)
        {
            this.web = web;
        }

        private static Task TaskNamed(string name)
        {
            TaskCollection tasks = new TaskCollection();
            tasks.Load();
            return tasks.Cast<Task>().Single(t => t.TaskName == name);
        }

        [Fact]
        public void ATaskIsAddedWithItsTypeScheduleAndConditionsThenShownLockedAndUpdated()
        {
            Server server = TestData.AddServer("tasks");
            Browser browser = web.NewBrowser();
            browser.Open("/");
            browser.Node("OnAddNewTask", TestData.Node(server));
            browser.Post("OnShowAvailableTasks|x|");
            Assert.Contains(">Cleanup</td>", browser.Html);
            // Row 0 of Grid1 is Cleanup, the first listed type.
            browser.Post("OnSelect|btnSelect|", "Grid1", "0");
            Assert.Equal("Cleanup", browser.Value("ebAvailableTasks"));

            // DaysToKeep 0 is refused and nothing is saved. The retry posts only the corrected
            // field, and the saved task still has the name and interval posted before, so the form
            // keeps its earlier values.
            browser.Post("OnSaveInfo|btn_Save|", Form + "ebTaskName", "weekly cleanup",
                Form + "uccTimeSchedule_uc_ebStartingDate", "2026-12-11 02:00", Form + "uccTimeSchedule_uc_ebIntervalDays", "7",
                Form + "TaskScheduleControl_uc_ebDaysToKeep", "0");
            Assert.Contains("Keep at least one day of entries.", browser.Html);
            browser.Post("OnSaveInfo|btn_Save|", Form + "TaskScheduleControl_uc_ebDaysToKeep", "14");

            Task task = TaskNamed("weekly cleanup");
            Assert.Equal("Welririx.Examples.CleanupTask", task.Moniker);
            // Cleanup is type "1", and the moniker is stored without the type suffix.
            Assert.Equal("1", task.TaskType);
            Assert.Equal("DaysToKeep=14", task.Condition);
            ISchedule schedule = task.Schedule[0];
            Assert.Equal(server.ServerKey, schedule.Server.ServerKey);
            Assert.Equal(BatchScheduleStatus.Scheduled, schedule.ScheduleStatus);
            Assert.Equal(7, ((TimeSchedule)schedule.TimeSchedule).IntervalDays);
            Assert.Contains(TestData.Node(server, task), browser.Nodes());

            // Saving again with a new name adds a second task instead of renaming the first,
            // because the form stays in add mode. The check after it shows the first task still
            // has interval 7.
            browser.Post("OnSaveInfo|btn_Save|", Form + "ebTaskName", "second cleanup", Form + "uccTimeSchedule_uc_ebIntervalDays", "3");
            Task second = TaskNamed("second cleanup");
            Assert.Equal(3, ((TimeSchedule)second.Schedule[0].TimeSchedule).IntervalDays);
            Assert.Equal(7, ((TimeSchedule)TaskNamed("weekly cleanup").Schedule[0].TimeSchedule).IntervalDays);
            // Running the second task hands it to the batch manager, which is why the reset below
            // is refused.
            browser.Post("OnRun|button2|");
            browser.Node("OnResetToIdle", TestData.Node(server, second));
            Assert.Contains("The task cannot be reset: the batch manager has it.", browser.Html);

            // Selecting an existing task opens it for editing, and its task type can no longer be
            // changed.
            browser.Node("OnTreeSelect", TestData.Node(server, task));
            Assert.Equal("weekly cleanup", browser.Value("ebTaskName"));
            Assert.Equal("14", browser.Value("ebDaysToKeep"));
            Assert.Equal("2026-12-11 02:00", browser.Value("ebStartingDate"));
            Assert.Matches("ebAvailableTasks\" value=\"Cleanup\" readonly", browser.Html);

            browser.Post("OnSaveInfo|btn_Save|", Form + "ebTaskName", "daily cleanup", Form + "TaskScheduleControl_uc_ebDaysToKeep", "21",
                Form + "uccTimeSchedule_uc_ebExpireDate", "2029-03-03");
            Task updated = TaskNamed("daily cleanup");
            // The save from the edit form updates the same task rather than adding one.
            Assert.Equal(task.TaskKey, updated.TaskKey);
            Assert.Equal("DaysToKeep=21", updated.Condition);
            Assert.Equal(new System.DateTime(2029, 3, 3), ((TimeSchedule)updated.Schedule[0].TimeSchedule).ExpireDate);

            browser.Node("OnTreeSelect", TestData.Node(server, task));
            // An empty expire date is stored as DateTime.MinValue.
            browser.Post("OnSaveInfo|btn_Save|", Form + "uccTimeSchedule_uc_ebExpireDate", "");
            Assert.Equal(System.DateTime.MinValue, ((TimeSchedule)TaskNamed("daily cleanup").Schedule[0].TimeSchedule).ExpireDate);
        }

        [Fact]
        public void ATypedTaskTypeShowsItsFormsAndAnUnknownOneIsRefused()
        {
            Server server = TestData.AddServer("typed");
            Browser browser = web.NewBrowser();
            browser.Open("/");
            browser.Node("OnAddNewTask", TestData.Node(server));

            browser.Post("AvailableTaskChanged|x|", Form + "ebAvailableTasks", "Cleanup");
            Assert.Contains("ebDaysToKeep", browser.Html);
            Assert.Contains("ebIntervalDays", browser.Html);
            // The frequency and calendar choices change which fields the form shows. With the
            // calendar on, ebDaysToKeep is gone.
            browser.Post("OnChangeFrequency|x|", Form + "ddFrequency", "Once");
            Assert.Contains("runs once", browser.Html);
            browser.Post("OnUseCalendarChanged|x|", Form + "chkUseCalendar", "Y");
            Assert.DoesNotContain("ebDaysToKeep", browser.Html);

            // Licensed Export is a type the licence hides, so saving it reports that the type does
            // not exist and adds no task.
            browser.Post("OnSaveInfo|btn_Save|", Form + "ebAvailableTasks", "Licensed Export", Form + "ebTaskName", "refused");
            Assert.Contains("The task type Licensed Export does not exist.", browser.Html);
            TaskCollection tasks = new TaskCollection();
            tasks.Load();
            Assert.DoesNotContain(tasks.Cast<Task>(), t => t.TaskName == "refused");
        }

        [Fact]
        public void ATaskWithSubtasksIsNotDisabledAndOneWithoutIs()
        {
            Server server = TestData.AddServer("disable");
            Task parent = TestData.AddTask(server, "parent", BatchScheduleStatus.Scheduled);
            Task child = TestData.AddTask(server, "child", BatchScheduleStatus.Scheduled);
            TestData.AddSubTask(parent, child);
            Task lone = TestData.AddTask(server, "lone", BatchScheduleStatus.Scheduled);
            Browser browser = web.NewBrowser();
            browser.Open("/");
            // The server node is expanded so that the task nodes can be acted on.
            browser.Node("OnTreeNeedsChildren", TestData.Node(server));

            browser.Node("OnDisableTask", TestData.Node(server, parent));
            Assert.Contains("The task cannot be disabled: it has subtasks.", browser.Html);
            Assert.Equal(BatchScheduleStatus.Scheduled, Reloaded(parent).Schedule[0].ScheduleStatus);

            browser.Node("OnDisableTask", TestData.Node(server, lone));
            Assert.Equal(BatchScheduleStatus.Disabled, Reloaded(lone).Schedule[0].ScheduleStatus);
            // The node label shows the run state and the schedule status, for example "lone (Idle,
            // Disabled)".
            Assert.Contains(">lone (Idle, Disabled)</button>", browser.Html);
        }

        /// <summary>
        /// A fresh load by key reads the stored schedule status, not the state held by the test's
        /// own object.
        /// </summary>
        private static Task Reloaded(Task task)
        {
            Task loaded = new Task { TaskKey = task.TaskKey };
            loaded.LoadByKey();
            return loaded;
        }
    }
}
