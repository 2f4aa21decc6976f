/*
 * Builds a group's child components from the entries of a folder. The folder path is resolved
 * through the config and may name a registry value that holds the real path. The entries found,
 * sorted when patterns are given, are each run through an XML template whose #@Key# placeholders
 * are filled with that entry's path, name and index. The filled nodes are filtered by the current
 * config and turned into components, which are added to Derivates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ThrottleLibrary.Util;
using System.Resources;


namespace ThrottleLibrary.model.macros.groups
{
    public class FolderFilesGroup : IGroup
    {
        public int type;
        bool showtext;

        public void Dispose() {
           
        }

        public FolderFilesGroup(XmlNode xn, PageContainerWrapper GlobalContainer)
            : base(xn, GlobalContainer) {
            
        }


        /// <summary>
        /// If the path cannot be read or listed, the exception is only logged, apps stays null and
        /// no components are made.
        /// </summary>
        public override void CreateDerivates(Dictionary<string, RootObject> Pool)
        {
              
            FileSystemInfo[] apps=null;
            try
            {
                string searchpath = ThrottleLibrary.Util.Config.Solve(Tools.ParsePath(Node.Attributes["path"].InnerText));
                string searchPattern = null;
                if (Node.Attributes["pattern"] != null)
                {
                    searchPattern = ThrottleLibrary.Util.Config.Solve(Node.Attributes["pattern"].InnerText);
                }
                // A path beginning with HKEY is read as a registry value, and its text becomes the
                // folder path.
                if (searchpath.StartsWith("HKEY"))
                {
                    searchpath = RegHelper.readKey(searchpath).ToString();
                }
                DirectoryInfo destpath = new DirectoryInfo(searchpath);
                if (destpath != null)
                {
                    if(searchPattern!=null){
                        List<FileSystemInfo> flist = new List<FileSystemInfo>();
                        // Several patterns may be comma separated; a file matching two patterns is
                        // listed twice. They pick files; folders come below.
                        foreach (string pat in searchPattern.Split(','))
                        {
                            flist.AddRange(destpath.GetFiles(pat));
                        }
                        // When patterns are given, every subfolder is still added whatever its
                        // name, and the merged list is sorted by name with case ignored.
                        flist.AddRange(destpath.GetDirectories());
                        flist.Sort(delegate(FileSystemInfo x, FileSystemInfo y) { return string.Compare(x.Name, y.Name, true); });
                        apps = flist.ToArray();
                    }
                    else
                    {
                         // Without a pattern, files and folders come in the order the file system
                         // returns them.
                         apps = destpath.GetFileSystemInfos();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex, "Exception");
            }

            if (apps != null)
            {
                XmlNode proto_node = Node;               
                // A group with no children gets a default template: one icon whose name and exec
                // are the entry's name and full path.
                if (!proto_node.HasChildNodes)
                {
                    XmlElement dummy = Node.OwnerDocument.CreateElement("items");
                    XmlElement icon_dummy = Node.OwnerDocument.CreateElement("icon");
                    icon_dummy.SetAttribute("name", "#@Name#");
                    icon_dummy.SetAttribute("exec", "#@Execute#");
                    dummy.AppendChild(icon_dummy);
                    proto_node = dummy;
                }
                XmlNodeList items = proto_node.ChildNodes;



                int i = 0;
                foreach (FileSystemInfo file in apps)
                {
                    // The index counts entries in list order, starting at 0, and fills the
                    // #@Index# placeholder.
                    Derivates.AddRange(GetComponentsForApp(file, i++, items));
                }
            }
        }

        public List<RootObject> GetComponentsForApp(FileSystemInfo app, int index, XmlNodeList items)
        {
            Dictionary<string, string> Config = new Dictionary<string, string>();
            Config["Parameters"] = "";
            Config["Execute"] = app.FullName;
            // The extension is cut from the name, so "notes.txt" gives "notes".
            Config["Name"] = app.Name.Substring(0, app.Name.Length - app.Extension.Length);
            Config["Title"] = Config["Name"];
            Config["Icon"] = app.FullName;
            Config["Index"] = index + "";
            // A shallow clone keeps the group's attributes without its children and collects the
            // filled copies of each template node.
            XmlNode virtual_group = Node.CloneNode(false);
            try
            {
                foreach (XmlNode n in items)
                {
                    string inner = n.InnerXml;
                    XmlNode NewNode = n.CloneNode(false);
                    foreach (string s in Config.Keys)
                    {
                        foreach (XmlAttribute a in NewNode.Attributes)
                        {
                            // Attribute values take the raw text, because setting InnerText
                            // escapes it.
                            a.InnerText = a.InnerText.Replace("#@" + s + "#", Config[s]);
                        }
                        // Inner XML is parsed again as markup, so the value is escaped first; a
                        // name holding "&" or "<" would otherwise break the parse.
                        inner = inner.Replace("#@" + s + "#", System.Security.SecurityElement.Escape(Config[s]));
                    }
                    NewNode.InnerXml = inner;
                    virtual_group.AppendChild(NewNode);
                }
            }
            catch (Exception e)
            {
                // On failure the nodes already appended are kept and the rest of the template is
                // skipped.
                System.Diagnostics.Debug.WriteLine(e + "");
            }
            List<XmlNode> nodes = FlowStatements.Filter(virtual_group.ChildNodes, ThrottleLibrary.Util.Config.Current);
            return Tools.GetComponents(nodes, GlobalContainer);
        }
    }
}
