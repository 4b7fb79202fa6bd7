// Stand-in for the Welririx framework's server application services: settings, localized strings,
// configuration context and system configuration. Called members only.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Web;
using System.Xml;

namespace Welririx.Core.ServerApplication
{
    /// <summary>Where the running application finds its files and data (settings).</summary>
    public static class Settings
    {
        /// <summary>The web application's root (src/apps).</summary>
        public static string AppRoot
        {
            get
            {
                return (AppDomain.CurrentDomain.GetData("AppRoot") as string) ?? HttpRuntime.AppDomainAppPath;
            }
        }

        /// <summary>The database folder: the host's --data, else the DataFolder setting under the root.</summary>
        public static string DataFolder
        {
            get
            {
                string folder = (AppDomain.CurrentDomain.GetData("DataFolder") as string) ?? Get("DataFolder", "App_Data");
                return Path.Combine(AppRoot, folder);
            }
        }

        public static string Get(string name, string defaultValue)
        {
            return ConfigurationManager.AppSettings[name] ?? defaultValue;
        }

        public static string ConfigFile(string name)
        {
            return Path.Combine(Path.Combine(AppRoot, "Config"), name);
        }
    }

    public class Strings
    {
        private static Dictionary<string, string> texts;

        public static Result LoadLocalString(ref string text, string key)
        {
            return LoadLocalString(ref text, null, key);
        }

        /// <summary>Puts the text for key (formatted with args) into text; an unknown key leaves text as it was.</summary>
        public static Result LoadLocalString(ref string text, object owner, string key, params object[] args)
        {
            string found;
            if (!Texts.TryGetValue(key, out found))
                return Result.NoDataFound;
            text = args != null && args.Length > 0 ? string.Format(found, args) : found;
            return Result.Success;
        }

        private static Dictionary<string, string> Texts
        {
            get
            {
                if (texts == null)
                {
                    Dictionary<string, string> loaded = new Dictionary<string, string>();
                    XmlDocument doc = new XmlDocument();
                    doc.Load(Settings.ConfigFile("Strings.xml"));
                    foreach (XmlElement e in doc.DocumentElement.SelectNodes("string"))
                        loaded[e.GetAttribute("key")] = e.InnerText;
                    texts = loaded;
                }
                return texts;
            }
        }
    }

    public class ConfigContext
    {
        private static readonly Dictionary<string, object> configs = new Dictionary<string, object>();

        /// <summary>
        /// The configuration object for name, from Config/{name}.config; its root element's type attribute
        /// names the class, created with the file's path.
        /// </summary>
        public static object GetConfig(string name)
        {
            lock (configs)
            {
                object config;
                if (!configs.TryGetValue(name, out config))
                {
                    string path = Settings.ConfigFile(name + ".config");
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    Type type = ComponentFactory.FindType(doc.DocumentElement.GetAttribute("type"));
                    config = Activator.CreateInstance(type, path);
                    configs[name] = config;
                }
                return config;
            }
        }
    }

    public class SysConfig
    {
        public static int MaximumUnPagedLookups
        {
            get { return int.Parse(Settings.Get("MaximumUnPagedLookups", "500")); }
        }
    }

    /// <summary>Creates components and applets by moniker (their full class name), from any loaded assembly.</summary>
    public static class ComponentFactory
    {
        private static bool binLoaded;

        public static Type FindType(string fullName)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName, false, true);
                if (type != null)
                    return type;
            }
            if (!binLoaded)
            {
                binLoaded = true;
                string bin = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;
                foreach (string file in Directory.GetFiles(bin.Split(';')[0], "*.dll"))
                {
                    try { System.Reflection.Assembly.LoadFrom(file); }
                    catch (BadImageFormatException) { }
                }
                return FindType(fullName);
            }
            throw new TypeLoadException("No class for moniker " + fullName);
        }

        public static object Create(string moniker, Welririx.Core.AccessControl.IAccessUser user)
        {
            object component = Activator.CreateInstance(FindType(moniker));
            Welririx.Core.Business.BusinessComponent business = component as Welririx.Core.Business.BusinessComponent;
            if (business != null)
                business.User = user;
            return component;
        }

        /// <summary>The class X beside the interface IX.</summary>
        public static T Create<T>(Welririx.Core.AccessControl.IAccessUser user)
        {
            Type interfaceType = typeof(T);
            return (T)Create(interfaceType.Namespace + "." + interfaceType.Name.Substring(1), user);
        }
    }
}
