using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Welririx.Tests
{
    /// <summary>The running program: the web host on a free loopback port with its own database folder.</summary>
    public class WebHostFixture : IDisposable
    {
        private readonly Process host;

        public WebHostFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // The tests must run inside the repository tree. Otherwise GetDirectoryName reaches
            // null and Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "Welririx.slnx")))
                root = Path.GetDirectoryName(root);
            AppRoot = Path.Combine(root, "src", "apps");
            // A new folder for every fixture, so each run starts with an empty database.
            DataFolder = Path.Combine(Path.GetTempPath(), "welririx-tests-" + Guid.NewGuid().ToString("N"));
            // The test process reaches the same database as the host, through the module's own components.
            AppDomain.CurrentDomain.SetData("AppRoot", AppRoot);
            AppDomain.CurrentDomain.SetData("DataFolder", DataFolder);

            // Port 0 lets the system pick a free loopback port. The listener is stopped so that
            // the host can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            host = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppRoot, "bin", "WebHost.exe") + "\" --port " + port + " --data \"" + DataFolder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // ReadLine blocks until the host prints its first line, which must be "Listening on "
            // followed by the base address.
            string line = host.StandardOutput.ReadLine();
            Assert.StartsWith("Listening on ", line);
            BaseAddress = line.Substring("Listening on ".Length).Trim();
            // Keep reading what the host prints, so that it never blocks on a full pipe.
            new System.Threading.Thread(() => host.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
        }

        public string AppRoot { get; private set; }
        public string DataFolder { get; private set; }
        public string BaseAddress { get; private set; }

        public Browser NewBrowser()
        {
            return new Browser(BaseAddress);
        }

        public void Dispose()
        {
            // The host is killed only if it is still running, and the wait is at most 10 seconds.
            if (!host.HasExited) host.Kill();
            host.WaitForExit(10000);
        }
    }

    /// <summary>
    /// xUnit creates one WebHostFixture for every class marked with the "web" collection and
    /// disposes it after the last one.
    /// </summary>
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<WebHostFixture>
    {
    }
}
