/*
 * Covers server maintenance through the tree: adding, editing, making default and deleting
 * servers, plus refusing to delete a server that still has a scheduled task. Tree nodes are
 * addressed by comma-separated paths such as "Root,Servers,<key>", and Load and KeyOf re-read
 * stored servers to check what each action saved.
 */
using System.Linq;
using Welririx.Core.BatchProcessing;
using Xunit;

namespace Welririx.Tests
{
    [Collection("web")]
    public class ServerTests
    {
        private const string Name = "UserControlContainer_uc_ebServerName";
        private const string Port = "UserControlContainer_uc_ebPort";
        private readonly WebHostFixture web;

        public ServerTests(WebHostFixture web)
        {
            this.web = web;
        }

        private static Server Load(int key)
        {
            Server server = new Server { ServerKey = key };
            server.LoadByKey();
            return server;
        }

        private static int KeyOf(string name)
        {
            ServerCollection servers = new ServerCollection();
            servers.Load();
            // Single throws if no server or more than one has this name, so names used here must
            // be unique in the store.
            return servers.Cast<Server>().Single(s => s.Name == name).ServerKey;
        }

        [Fact]
        public void AServerIsAddedUpdatedMadeDefaultAndDeleted()
        {
            Browser browser = web.NewBrowser();
            browser.Open("/");
            browser.Node("OnAddNewServer", "Root,Servers");
            // Saving from the add form creates the server and adds its node under Servers.
            browser.Post("OnSaveInfo|btn_Save|", Name, "added-server", Port, "7000", "UserControlContainer_uc_ebPath", "/added");
            int key = KeyOf("added-server");
            Assert.Contains("Root,Servers," + key, browser.Nodes());
            Assert.Equal("7000", Load(key).Port);

            browser.Node("OnTreeSelect", "Root,Servers," + key);
            Assert.Equal("added-server", browser.Value(Name));
            browser.Post("OnSaveInfo|btn_Save|", Port, "7001");
            Assert.Equal("7001", Load(key).Port);

            Server other = TestData.AddServer("other");
            other.IsDefault = true;
            other.Update();
            // Making this server the default clears the flag on the server that held it.
            browser.Node("OnSetDefaultServer", "Root,Servers," + key);
            Assert.True(Load(key).IsDefault);
            Assert.False(Load(other.ServerKey).IsDefault);

            browser.Node("OnDeleteServer", "Root,Servers," + key);
            // "NO" leaves the server stored; only "YES" deletes it and removes its node.
            browser.Answer("NO");
            Assert.False(new Server { ServerKey = key }.LoadByKey().IsNoDataFound);

            browser.Node("OnDeleteServer", "Root,Servers," + key);
            browser.Answer("YES");
            Assert.DoesNotContain("Root,Servers," + key, browser.Nodes());
            Assert.True(new Server { ServerKey = key }.LoadByKey().IsNoDataFound);

            browser.Node("OnAddNewServer", "Root,Servers");
            browser.Post("OnSaveInfo|btn_Save|", Name, "next-server", Port, "7002", "UserControlContainer_uc_ebPath", "/next");
            // The next server gets a larger key, so a deleted key is not reused.
            Assert.True(KeyOf("next-server") > key);
        }

        [Fact]
        public void AServerWithAScheduledTaskIsNotDeleted()
        {
            Server server = TestData.AddServer("busy");
            TestData.AddTask(server, "busy task", BatchScheduleStatus.Scheduled);
            Browser browser = web.NewBrowser();
            browser.Open("/");

            browser.Node("OnDeleteServer", TestData.Node(server));

            // Deletion is refused up front with a message, without the YES/NO confirmation.
            Assert.Contains("The server cannot be deleted", browser.Html);
            Assert.DoesNotContain("__msgbox||YES", browser.Html);
            Assert.False(new Server { ServerKey = server.ServerKey }.LoadByKey().IsNoDataFound);
        }
    }
}
