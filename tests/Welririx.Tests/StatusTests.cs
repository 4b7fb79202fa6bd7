/*
 * Checks the status pages that show batch manager entries. Queue opens a fresh browser, expands
 * the server and runs each given task in turn, so tasks enter the queue in argument order; with no
 * tasks it just returns a browser with the server expanded. The tests then open the server,
 * schedule or overall status and compare the grid's keys and column headers.
 */
using Welririx.Core.BatchProcessing;
using Xunit;

namespace Welririx.Tests
{
    [Collection("web")]
    public class StatusTests
    {
        private readonly WebHostFixture web;

        public StatusTests(WebHostFixture web)
        {
            this.web = web;
        }

        private Browser Queue(Server server, params Task[] tasks)
        {
            Browser browser = web.NewBrowser();
            browser.Open("/");
            browser.Node("OnTreeNeedsChildren", TestData.Node(server));
            foreach (Task task in tasks)
            {
                browser.Node("OnTreeSelect", TestData.Node(server, task));
                // Run acts on the node selected just before it, so selecting and running must
                // alternate.
                browser.Post("OnRun|button2|");
            }
            return browser;
        }

        [Fact]
        public void TheServerStatusListsItsEntriesAndTheScheduleStatusThoseOfTheTask()
        {
            Server server = TestData.AddServer("status");
            Task first = TestData.AddTask(server, "first", BatchScheduleStatus.Scheduled);
            Task second = TestData.AddTask(server, "second", BatchScheduleStatus.Scheduled);
            Browser browser = Queue(server, first, second);

            browser.Node("OnShowServerStatus", TestData.Node(server));
            Assert.Contains("<h1>Batch Manager Status</h1>", browser.Html);
            // Server status lists the queued tasks in the order they were queued, with a Position
            // column.
            Assert.Equal(first.TaskKey + ";" + second.TaskKey, string.Join(";", browser.GridKeys()));
            Assert.Contains("<th>Position</th>", browser.Html);

            browser = Queue(server);
            // Schedule status lists only the entry of the chosen task; Refresh rebuilds the same
            // single row.
            browser.Node("OnShowScheduleStatus", TestData.Node(server, second));
            Assert.Equal(second.TaskKey.ToString(), string.Join(";", browser.GridKeys()));
            browser.Post("OnRefresh|btnRefresh|");
            Assert.Equal(second.TaskKey.ToString(), string.Join(";", browser.GridKeys()));
        }

        [Fact]
        public void AScheduleTheBatchManagerDoesNotHaveShowsItsLastLogOrThatItNeverRan()
        {
            Server server = TestData.AddServer("log");
            Task never = TestData.AddTask(server, "never", BatchScheduleStatus.Scheduled);
            Task ran = TestData.AddTask(server, "ran", BatchScheduleStatus.Scheduled);
            ran.Schedule[0].AddLogEntry("done");
            Browser browser = Queue(server);

            browser.Node("OnShowScheduleStatus", TestData.Node(server, never));
            // A schedule that is not queued and has no log reports that it has not run yet.
            Assert.Contains("The task never has not run yet.", browser.Html);

            browser = Queue(server);
            browser.Node("OnShowScheduleStatus", TestData.Node(server, ran));
            Assert.Equal(ran.TaskKey.ToString(), string.Join(";", browser.GridKeys()));
            // With a log entry the page shows the last run instead of a queue position.
            Assert.Contains("<th>Last run</th>", browser.Html);
            Assert.DoesNotContain("<th>Position</th>", browser.Html);
        }

        [Fact]
        public void TheOverallStatusIsTheDefaultServersOrOnlySaysThereIsNone()
        {
            Server server = TestData.AddServer("default");
            server.IsDefault = true;
            server.Update();
            // Setting and clearing the flag ensures this server is not the default and, as the
            // message shows, no default is set.
            server.IsDefault = false;
            server.Update();
            Task task = TestData.AddTask(server, "on default", BatchScheduleStatus.Scheduled);
            Browser browser = Queue(server, task);
            browser.Post("OnCheckBatchManagerStatus|button3|");
            Assert.Contains("No default server is set.", browser.Html);
            // With no default the page only shows a message and no null reference error text.
            Assert.DoesNotContain("Object reference", browser.Html);

            server.IsDefault = true;
            server.Update();
            browser = Queue(server);
            browser.Post("OnCheckBatchManagerStatus|button3|");

            // Once this server is the default, the overall status shows its queued task.
            Assert.Equal(task.TaskKey.ToString(), string.Join(";", browser.GridKeys()));
        }
    }
}
