/*
 * Tests adding, renaming and deleting subtasks under a task node in the tree, and refusing to
 * delete a subtask that has subtasks of its own. SubTasksOf loads every stored parent-child link
 * and keeps those of one parent, so each check sees the persisted links; tree node paths come from
 * TestData.Node with server, parent and child.
 */
using System.Linq;
using Welririx.Core.BatchProcessing;
using Xunit;

namespace Welririx.Tests
{
    [Collection("web")]
    public class SubTaskTests
    {
        private const string Form = "UserControlContainer_uc_";
        private readonly WebHostFixture web;

        public SubTaskTests(WebHostFixture web)
        {
            this.web = web;
        }

        private static SubBatchTask[] SubTasksOf(Task parent)
        {
            SubBatchTaskCollection links = new SubBatchTaskCollection();
            links.Load();
            // Filters on the parent key so links created by other tests are ignored.
            return links.Cast<SubBatchTask>().Where(l => l.ParentKey == parent.TaskKey).ToArray();
        }

        [Fact]
        public void ASubtaskIsAddedUpdatedAndDeleted()
        {
            Server server = TestData.AddServer("subtasks");
            Task parent = TestData.AddTask(server, "parent", BatchScheduleStatus.Scheduled);
            Browser browser = web.NewBrowser();
            browser.Open("/");
            browser.Node("OnTreeNeedsChildren", TestData.Node(server));

            browser.Node("OnAddNewSubTask", TestData.Node(server, parent));
            // Choosing an available task fills the form for that task type, including its
            // DaysToKeep field.
            browser.Post("AvailableTaskChanged|x|", Form + "ebAvailableTasks", "Cleanup Archive");
            // The "Y" value sets ContinueOnError, and DaysToKeep 9 is stored in the child's
            // condition as "DaysToKeep=9".
            browser.Post("OnSaveInfo|btn_Save|", Form + "ebTaskName", "archive step", Form + "chkContinueOnError", "Y",
                Form + "TaskScheduleControl_uc_ebDaysToKeep", "9");
            SubBatchTask link = SubTasksOf(parent).Single();
            // The link's child key is cast to the child Task, whose first schedule must use the
            // parent's server.
            Task child = (Task)link.ChildKey;
            Assert.Equal("archive step", child.TaskName);
            Assert.True(child.ContinueOnError);
            Assert.Equal("DaysToKeep=9", child.Condition);
            Assert.Equal(server.ServerKey, child.Schedule[0].Server.ServerKey);
            Assert.Contains(TestData.Node(server, parent, child), browser.Nodes());

            browser.Node("OnTreeSelect", TestData.Node(server, parent, child));
            Assert.Equal("archive step", browser.Value("ebTaskName"));
            // Renaming updates the stored task while its node path stays the same.
            browser.Post("OnSaveInfo|btn_Save|", Form + "ebTaskName", "archive step 2");
            Task renamed = new Task { TaskKey = child.TaskKey };
            renamed.LoadByKey();
            Assert.Equal("archive step 2", renamed.TaskName);
            Assert.Contains(TestData.Node(server, parent, child), browser.Nodes());

            browser.Node("OnDeleteSubTask", TestData.Node(server, parent, child));
            // "NO" keeps the link; "YES" removes both the link and the child task, and drops its
            // node from the tree.
            browser.Answer("NO");
            Assert.Single(SubTasksOf(parent));
            browser.Node("OnDeleteSubTask", TestData.Node(server, parent, child));
            browser.Answer("YES");
            Assert.Empty(SubTasksOf(parent));
            Assert.True(new Task { TaskKey = child.TaskKey }.LoadByKey().IsNoDataFound);
            Assert.DoesNotContain(TestData.Node(server, parent, child), browser.Nodes());
        }

        [Fact]
        public void ASubtaskWithItsOwnSubtasksIsNotDeleted()
        {
            Server server = TestData.AddServer("nested");
            Task parent = TestData.AddTask(server, "parent", BatchScheduleStatus.Scheduled);
            Task child = TestData.AddTask(server, "child", BatchScheduleStatus.Scheduled);
            Task grandchild = TestData.AddTask(server, "grandchild", BatchScheduleStatus.Scheduled);
            TestData.AddSubTask(parent, child);
            TestData.AddSubTask(child, grandchild);
            Browser browser = web.NewBrowser();
            browser.Open("/");
            browser.Node("OnTreeNeedsChildren", TestData.Node(server));
            // Both levels are expanded so the child's node exists before the delete is posted.
            browser.Node("OnTreeNeedsChildren", TestData.Node(server, parent));

            browser.Node("OnDeleteSubTask", TestData.Node(server, parent, child));
            browser.Answer("YES");

            // The child has its own subtask, so even after "YES" the deletion is refused and the
            // link stays.
            Assert.Contains("The subtask cannot be deleted", browser.Html);
            Assert.Single(SubTasksOf(parent));
        }
    }
}
