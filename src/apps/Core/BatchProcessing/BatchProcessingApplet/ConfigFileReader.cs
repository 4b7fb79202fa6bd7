/*
 * Wraps System.Xml for reading and editing an XML configuration file. ConfigFileReader loads the
 * file into an XmlDocument with no resolver, selects nodes by XPath into a list of ConfigFileNode
 * wrappers, creates new elements and nodes, and saves the document back. A FileSystemWatcher on
 * the file sets HasChanges and raises UnderlyingDocumentChanged when the file's last-write time
 * changes. ConfigFileNode wraps one XmlNode, exposes its attributes and children, and inserts
 * comments, nodes or parsed XML fragments around or inside it. It converts implicitly to XmlNode,
 * so wrappers can be passed straight to System.Xml calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Welririx.Core.Reports
{
    public class ConfigFileNode
    {
        private XmlNode xnode;
        private ConfigFileReader xchildnodes;

        public ConfigFileNode(XmlNode node)
        {
            xnode = node;
        }

        public string Name
        {
            get { return xnode.Name; }
        }

        public string Value
        {
            get { return xnode.Value; }
        }

        public XmlAttributeCollection Attributes
        {
            get { return xnode.Attributes; }
        }

        public ConfigFileReader ChildNodes
        {
            get
            {
                // Children are wrapped on first access and cached, so nodes added or removed
                // afterwards do not appear in this list.
                if (xchildnodes == null)
                {
                    xchildnodes = new ConfigFileReader(xnode.ChildNodes);
                }
                return xchildnodes;
            }
        }

        public string OuterXml
        {
            get { return xnode.OuterXml; }
        }

        /// <summary>
        /// Attribute access by name. On non-element nodes the setter does nothing and the getter
        /// returns an empty string.
        /// </summary>
        public string this[string name]
        {
            get { return GetAttribute(name); }
            set { SetAttribute(name, value); }
        }

        public XmlAttribute this[int index]
        {
            get { return xnode.Attributes[index]; }
        }

        public static implicit operator XmlNode(ConfigFileNode node)
        {
            return node.xnode;
        }

        public ConfigFileNode Parent
        {
            // Each call builds a new wrapper around the parent node.
            get { return new ConfigFileNode(xnode.ParentNode); }
        }

        public string GetAttribute(string name)
        {
            if (xnode.NodeType == XmlNodeType.Element)
            {
                // XmlElement.GetAttribute also returns an empty string for a missing attribute, so
                // callers cannot tell an absent attribute from an empty one.
                return ((XmlElement)xnode).GetAttribute(name);
            }
            return "";
        }

        public void SetAttribute(string name, string value)
        {
            if (xnode.NodeType == XmlNodeType.Element)
            {
                ((XmlElement)xnode).SetAttribute(name, value);
            }
        }

        public void RemoveAttribute(string name)
        {
            if (xnode.NodeType == XmlNodeType.Element)
            {
                ((XmlElement)xnode).RemoveAttribute(name);
            }
        }

        public void RemoveAllAttributes()
        {
            int count = xnode.Attributes.Count;
            // Removes the attribute at index 0 on every pass, because each removal shifts the rest
            // down; the count is taken beforehand for that reason.
            for (int i = 0; i < count; i++)
            {
                RemoveAttribute(xnode.Attributes[0].Name);
            }
        }

        public void Remove()
        {
            try
            {
                // Failures here, such as a node with no parent, are swallowed and the node stays
                // where it is.
                xnode.ParentNode.RemoveChild(xnode);
            }
            catch (Exception)
            {
            }
        }

        public void InsertCommentAfter(string comment)
        {
            // The comment is created in the node's own document so it can be inserted as a
            // sibling.
            XmlComment xcomment = xnode.OwnerDocument.CreateComment(comment);
            InsertAfter(xcomment);
        }

        public void InsertCommentBefore(string comment)
        {
            XmlComment xcomment = xnode.OwnerDocument.CreateComment(comment);
            InsertBefore(xcomment);
        }

        public void InsertAfter(XmlNode newnode)
        {
            try
            {
                xnode.ParentNode.InsertAfter(newnode, xnode);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InsertBefore(XmlNode newnode)
        {
            try
            {
                xnode.ParentNode.InsertBefore(newnode, xnode);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void AppendChild(ConfigFileNode newnode)
        {
            try
            {
                xnode.AppendChild(newnode);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InsertChild(ConfigFileNode newnode)
        {
            try
            {
                // Inserting before the first child makes the new node the first child; when there
                // are no children the reference is null and the node is appended.
                xnode.InsertBefore(newnode, xnode.FirstChild);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InsertElementBefore(string xmlfrag)
        {
            XmlDocumentFragment fragment = xnode.OwnerDocument.CreateDocumentFragment();
            // Setting InnerXml parses the text, which may hold several top-level nodes. Inserting
            // the fragment moves all of those nodes into place, not the fragment itself.
            fragment.InnerXml = xmlfrag;
            InsertBefore(fragment);
        }

        public void InsertElementAfter(string xmlfrag)
        {
            XmlDocumentFragment fragment = xnode.OwnerDocument.CreateDocumentFragment();
            fragment.InnerXml = xmlfrag;
            InsertAfter(fragment);
        }

        public void InsertElement(string xmlfrag)
        {
            XmlDocumentFragment fragment = xnode.OwnerDocument.CreateDocumentFragment();
            fragment.InnerXml = xmlfrag;
            // InsertAfter with a null reference puts the fragment at the start of this node's
            // children, whereas AppendElement adds at the end.
            xnode.InsertAfter(fragment, null);
        }

        public void InsertElement(XmlNode newnode)
        {
            xnode.InsertAfter(newnode, null);
        }

        public void AppendElement(string xmlfrag)
        {
            XmlDocumentFragment fragment = xnode.OwnerDocument.CreateDocumentFragment();
            fragment.InnerXml = xmlfrag;
            xnode.AppendChild(fragment);
        }
    }

    public class ConfigFileReader
    {
        private string xfilename;
        private XmlNodeList nodelist;
        private FileSystemWatcher xwatcher;
        public bool HasChanges;
        /// <summary>
        /// A null resolver means external DTDs and entities are not fetched while loading.
        /// </summary>
        private XmlDocument doc = new XmlDocument() { XmlResolver = null };
        private ArrayList xnodelist = new ArrayList();

        public event EventHandler UnderlyingDocumentChanged;

        public ConfigFileReader()
        {
        }

        public ConfigFileReader(string filename)
        {
            try
            {
                if (filename.Length <= 0)
                {
                    // An empty file name is rejected with the same message as a missing file.
                    throw new Exception("File [" + filename + "] not found.");
                }
                xfilename = filename;
                xwatcher = new FileSystemWatcher();
                HasChanges = false;
                // Events stay off during the load and are switched on once the document has
                // parsed. If Load throws, the exception is rethrown and the watcher stays off.
                EnableFileChanges = false;
                doc.Load(xfilename);
                EnableFileChanges = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public ConfigFileReader(XmlNodeList nodelist)
        {
            // A reader built from a node list has no file and no watcher, and its own document is
            // empty; it only holds the wrapped element nodes.
            ResolveNodes(nodelist);
        }

        public int Count
        {
            get { return xnodelist.Count; }
        }

        public bool EnableFileChanges
        {
            get { return xwatcher.EnableRaisingEvents; }
            set
            {
                if (value)
                {
                    FileInfo fileInfo = new FileInfo(xfilename);
                    xwatcher.Path = fileInfo.DirectoryName;
                    xwatcher.Filter = fileInfo.Name;
                    // Only last-write changes to the single file named by the filter are reported.
                    xwatcher.NotifyFilter = NotifyFilters.LastWrite;
                    // Removing the handler before adding it keeps repeated enabling from
                    // subscribing ConfigFileChanged more than once.
                    xwatcher.Changed -= new FileSystemEventHandler(ConfigFileChanged);
                    xwatcher.Changed += new FileSystemEventHandler(ConfigFileChanged);
                    xwatcher.EnableRaisingEvents = true;
                }
                else
                {
                    xwatcher.EnableRaisingEvents = false;
                }
            }
        }

        public XmlNode FirstChild
        {
            get { return doc.FirstChild; }
        }

        public XmlNode LastChild
        {
            get { return doc.LastChild; }
        }

        public ConfigFileNode this[int index]
        {
            get { return (ConfigFileNode)xnodelist[index]; }
        }

        public void SelectNodes(string xpath)
        {
            try
            {
                xnodelist.Clear();
                // Normalize merges adjacent text nodes before the query. Any XPath error is
                // swallowed, and because the list was cleared first, it leaves the list empty.
                doc.Normalize();
                nodelist = doc.SelectNodes(xpath);
                ResolveNodes(nodelist);
            }
            catch (Exception)
            {
            }
        }

        public void Save(string filename)
        {
            try
            {
                if (filename.Length <= 0)
                {
                    return;
                }
                doc.Save(filename);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Save()
        {
            try
            {
                if (xfilename.Length <= 0)
                {
                    return;
                }
                // Saving to the loaded file while watching is enabled also changes its last-write
                // time, which the watcher reports like any other write.
                doc.Save(xfilename);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void InsertCommentAfter(ConfigFileNode cnode, string comment)
        {
            XmlComment xcomment = doc.CreateComment(comment);
            cnode.InsertAfter(xcomment);
        }

        public void InsertCommentBefore(ConfigFileNode cnode, string comment)
        {
            XmlComment xcomment = doc.CreateComment(comment);
            cnode.InsertBefore(xcomment);
        }

        public void InsertElementBefore(ConfigFileNode cnode, string xmlfrag)
        {
            XmlDocumentFragment fragment = doc.CreateDocumentFragment();
            fragment.InnerXml = xmlfrag;
            cnode.InsertBefore(fragment);
        }

        public void InsertElementAfter(ConfigFileNode cnode, string xmlfrag)
        {
            XmlDocumentFragment fragment = doc.CreateDocumentFragment();
            fragment.InnerXml = xmlfrag;
            cnode.InsertAfter(fragment);
        }

        public void InsertElementAfter(ConfigFileNode newnode, XmlNode refnode)
        {
            refnode.ParentNode.InsertAfter(newnode, refnode);
        }

        public void InsertElementAfter(XmlElement newnode, XmlNode refnode)
        {
            try
            {
                refnode.ParentNode.InsertAfter(newnode, refnode);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public ConfigFileNode CreateElement(params object[] tags)
        {
            if (tags == null || tags.Length == 0)
            {
                return null;
            }
            XmlNode firstChild = doc.FirstChild;
            // Attributes get the default namespace in scope at the document's first child; the
            // element itself is created without a namespace.
            string namespaceUri = firstChild.GetNamespaceOfPrefix("");
            XmlElement element = doc.CreateElement(tags[0].ToString());
            for (int i = 1; i < tags.Length; i++)
            {
                // Each further tag is a "name=value" string, so "key=Timeout" becomes attribute
                // key with value Timeout. Strings with no '=' or with more than one are skipped.
                // The new element is not attached to the document.
                string[] pair = tags[i].ToString().Split(new char[] { '=' });
                if (pair.Length == 2)
                {
                    XmlNode attribute = doc.CreateNode(XmlNodeType.Attribute, pair[0], namespaceUri);
                    attribute.Value = pair[1];
                    element.Attributes.SetNamedItem(attribute);
                }
            }
            return new ConfigFileNode(element);
        }

        public XmlNode CreateNode(XmlNodeType nodetype, string name)
        {
            XmlNode firstChild = doc.FirstChild;
            string namespaceUri = firstChild.GetNamespaceOfPrefix("");
            XmlNode node = doc.CreateNode(nodetype, name, namespaceUri);
            return node;
        }

        private void ResolveNodes(XmlNodeList nodelist)
        {
            for (int i = 0; i < nodelist.Count; i++)
            {
                // Element nodes are wrapped and entity references are expanded by recursing into
                // their children. All other node types, such as text and comments, are dropped.
                switch (nodelist[i].NodeType)
                {
                    case XmlNodeType.Element:
                        xnodelist.Add(new ConfigFileNode(nodelist[i]));
                        break;
                    case XmlNodeType.EntityReference:
                        ResolveNodes(nodelist[i].ChildNodes);
                        break;
                }
            }
        }

        private void ConfigFileChanged(object source, FileSystemEventArgs e)
        {
            // Runs on a watcher thread; HasChanges stays true until a caller resets it.
            HasChanges = true;
            if (UnderlyingDocumentChanged != null)
            {
                UnderlyingDocumentChanged(this, EventArgs.Empty);
            }
        }
    }
}
