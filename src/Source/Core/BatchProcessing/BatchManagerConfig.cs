/*
 * Reads the batch manager service's debug switch from an XML file and finds the default batch
 * server. The constructor parses the file once and keeps the result in Config. GetDefaultServer is
 * static: it loads the server collection for the given user and returns the first server flagged
 * as default.
 */
using System.Xml;
using Welririx.Core.AccessControl;
using Welririx.Core.BatchProcessing;

namespace Welririx.Core.ConfigurationNew.Derived.BatchManager
{
    /// <summary>The BATCHMANAGER configuration: the batch manager service's settings.</summary>
    public class BatchManagerConfig
    {
        public class ServerSettingsElement
        {
            public bool DebugMode { get; internal set; }
        }

        public class BatchManagerSettings
        {
            public ServerSettingsElement ServerSettings { get; internal set; }
        }

        public BatchManagerConfig(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement settings = (XmlElement)doc.SelectSingleNode("/configuration/serverSettings");
            // DebugMode is true only for the exact lowercase text true, so a missing attribute or
            // "True" gives false. Without a serverSettings element under configuration, settings
            // is null and this line throws.
            Config = new BatchManagerSettings { ServerSettings = new ServerSettingsElement { DebugMode = settings.GetAttribute("debugMode") == "true" } };
        }

        public BatchManagerSettings Config { get; private set; }

        /// <summary>The default server, or null when none is set.</summary>
        public static IServer GetDefaultServer(IAccessUser user)
        {
            ServerCollection servers = new ServerCollection { User = user };
            servers.Load();
            foreach (Server server in servers)
                if (server.IsDefault)
                    return server;
            return null;
        }
    }
}
