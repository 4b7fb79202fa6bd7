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
            Server server = new Server { Name = "start-server", Port = "9100", Path = "/batch" };
            Assert.True(server.Add().IsSuccess);

            Browser browser = web.NewBrowser();
            string html = browser.Open("/");

            Assert.Contains("Root,Servers", browser.Nodes());
            Assert.Contains("Root,Servers," + server.ServerKey, browser.Nodes());
            Assert.Contains(">start-server</button>", html);
        }
    }
}
