/*
 * Checks the start page's tree of servers and tasks. Each test adds its rows through TestData,
 * opens the root page and presses tree node buttons. It then compares the node ids, built by
 * TestData.Node from the path of server and tasks, and the button captions in the HTML.
 */
using Welririx.Core.BatchProcessing;
using Xunit;

namespace Welririx.Tests
{
    [Collection("web")]
    public class BrowseTests
    {
        private readonly WebHostFixture web;

        public BrowseTests(WebHostFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void TheStartShowsTheServersNodeAndEachServerInTheDatabase()
        {
            Server server = TestData.AddServer("start");

            Browser browser = web.NewBrowser();
            string html = browser.Open("/");

            Assert.Contains("Root,Servers", browser.Nodes());
            Assert.Contains(TestData.Node(server), browser.Nodes());
            Assert.Contains(">" + server.Name + "</button>", html);
            Assert.Contains("<b>Task:</b>", html);
        }

        [Fact]
        public void ExpandingShowsScheduledTasksTheirSubtasksAndShowAllTasksAddsDisabledOnes()
        {
            Server server = TestData.AddServer("browse");
            Task nightly = TestData.AddTask(server, "nightly", BatchScheduleStatus.Scheduled);
            Task child = TestData.AddTask(server, "child", BatchScheduleStatus.Scheduled);
            Task old = TestData.AddTask(server, "old", BatchScheduleStatus.Disabled);
            TestData.AddSubTask(nightly, child);
            Browser browser = web.NewBrowser();
            browser.Open("/");

            // Expanding a server lists only its scheduled top-level tasks; the subtask and the
            // disabled task stay hidden.
            browser.Node("OnTreeNeedsChildren", TestData.Node(server));
            Assert.Contains(TestData.Node(server, nightly), browser.Nodes());
            Assert.Contains(">nightly (Idle)</button>", browser.Html);
            Assert.DoesNotContain(TestData.Node(server, child), browser.Nodes());
            Assert.DoesNotContain(TestData.Node(server, old), browser.Nodes());

            // Expanding the parent task shows its subtask under a three-part node id.
            browser.Node("OnTreeNeedsChildren", TestData.Node(server, nightly));
            Assert.Contains(TestData.Node(server, nightly, child), browser.Nodes());

            // Show all tasks adds the disabled tasks, and each caption then also shows the
            // schedule status.
            browser.Node("OnShowAllTasks", TestData.Node(server));
            Assert.Contains(">old (Idle, Disabled)</button>", browser.Html);
            Assert.Contains(">nightly (Idle, Scheduled)</button>", browser.Html);

            // Refresh collapses the tree back to the server nodes.
            browser.Post("OnRefresh|button1|");
            Assert.DoesNotContain(TestData.Node(server, nightly), browser.Nodes());
            Assert.Contains(TestData.Node(server), browser.Nodes());
        }
    }
}
