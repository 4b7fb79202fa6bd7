// Stand-in for the framework's own configuration (Welririx8): the run mode.
using System.Xml;

namespace Welririx.Core.ConfigurationNew.Derived.Welririx8
{
    public class Welririx8Config
    {
        public enum RuntimeModes { Production, DevDebug }

        public Welririx8Config(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            RuntimeMode = (RuntimeModes)System.Enum.Parse(typeof(RuntimeModes), doc.DocumentElement.GetAttribute("runtimeMode"));
        }

        public RuntimeModes RuntimeMode { get; private set; }
    }
}
