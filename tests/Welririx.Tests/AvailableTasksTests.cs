using System.Text.RegularExpressions;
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

        private static string[] Listed(string html)
        {
            MatchCollection rows = Regex.Matches(html, "<tr data-key=\"([^\"]*)\"");
            string[] names = new string[rows.Count];
            for (int i = 0; i < rows.Count; i++) names[i] = rows[i].Groups[1].Value;
            return names;
        }

        [Fact]
        public void TheWindowListsTheLicensedTaskTypesByNameAndFiltersByPattern()
        {
            Browser browser = web.NewBrowser();
            browser.Open("/?applet=Welririx.Core.BatchProcessing.AvailableTasksApplet&arg=");
            Assert.Equal(new[] { "Cleanup", "Cleanup Archive" }, Listed(browser.Html));

            browser.Post("OnSearch|btnSearch|", "ebName", "%arch%");
            Assert.Equal(new[] { "Cleanup Archive" }, Listed(browser.Html));

            browser.Post("OnSearch|btnSearch|", "ebName", "Licensed%");
            Assert.Empty(Listed(browser.Html));
        }

        [Fact]
        public void ACalendarTypeListsOnlyItsTaskTypes()
        {
            Browser browser = web.NewBrowser();
            browser.Open("/?applet=Welririx.Core.BatchProcessing.AvailableTasksApplet&arg=&arg=Billing");
            Assert.Equal(new[] { "Cleanup" }, Listed(browser.Html));
        }
    }
}
