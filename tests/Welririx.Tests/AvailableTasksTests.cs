/*
 * Drives the available-tasks window through a Browser on the shared web host: each test opens the
 * applet by class name in the query string and reads the task type names from the grid's row keys,
 * optionally after posting a search with a name pattern.
 */
using Xunit;

namespace Welririx.Tests
{
    [Collection("web")]
    public class AvailableTasksTests
    {
        private readonly WebHostFixture web;

        public AvailableTasksTests(WebHostFixture web)
        {
            this.web = web;
        }

        [Fact]
        public void TheWindowListsTheLicensedTaskTypesByNameAndFiltersByPattern()
        {
            Browser browser = web.NewBrowser();
            browser.Open("/?applet=Welririx.Core.BatchProcessing.AvailableTasksApplet");
            Assert.Equal(new[] { "Cleanup", "Cleanup Archive" }, browser.GridKeys());
            browser.Open("/?applet=Welririx.Core.BatchProcessing.AvailableTasksApplet&arg=");
            Assert.Equal(new[] { "Cleanup", "Cleanup Archive" }, browser.GridKeys());

            // A '%' matches any run of characters, and the expected result shows the match ignores
            // case.
            browser.Post("OnSearch|btnSearch|", "ebName", "%arch%");
            Assert.Equal(new[] { "Cleanup Archive" }, browser.GridKeys());

            browser.Post("OnSearch|btnSearch|", "ebName", "Licensed%");
            Assert.Empty(browser.GridKeys());
        }

        [Fact]
        public void ACalendarTypeListsOnlyItsTaskTypes()
        {
            Browser browser = web.NewBrowser();
            // The second arg, Billing, limits the list to that calendar type's task types.
            browser.Open("/?applet=Welririx.Core.BatchProcessing.AvailableTasksApplet&arg=&arg=Billing");
            Assert.Equal(new[] { "Cleanup" }, browser.GridKeys());
        }
    }
}
