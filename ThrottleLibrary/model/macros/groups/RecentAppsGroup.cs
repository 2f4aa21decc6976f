/*
 * Builds a group's child components from the list of recently used programs kept in the registry,
 * and rebuilds it when that list changes. ReadRegistry reads numbered values in order and puts a
 * watcher on each, and any watcher's change event calls Reload. Each program is filled into an XML
 * template through #@Key# placeholders, filtered by the current config and turned into components.
 * The watchers are dropped on each new read and when the group is disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ThrottleLibrary.Util;
using Microsoft.WindowsMobile.Status;

namespace ThrottleLibrary.model.macros.groups
{
    public class RecentAppsGroup : IGroup{
     
        public int type;

        /// <summary>
        /// Watchers from the latest read; they must be disposed and detached before they are
        /// replaced or the group goes away.
        /// </summary>
        private List<RegistryState> Regs = new List<RegistryState>();

        public RecentAppsGroup(XmlNode xn, PageContainerWrapper GlobalContainer)
            : base(xn, GlobalContainer) {
            this.Disposed += new TLEventHandler(RecentAppsGroup_Disposed);
        }

        void RecentAppsGroup_Disposed(RootObject sender, TLEventArgs args) {
            foreach (RegistryState rs in Regs) {
                rs.Dispose();
                rs.Changed -= new ChangeEventHandler(rs_Changed);
            }
        }
        
        public override void  CreateDerivates(Dictionary<string, RootObject> Pool)
        {
            FileSystemInfo[] apps = ReadRegistry();
            XmlNode proto_node = Node;
            if (!proto_node.HasChildNodes) { 
                // The default template is built in a shared helper document, not the group node's
                // own document.
                XmlElement dummy = ThrottleLibrary.Util.DummyXML.CreateElement("items");
                XmlElement icon_dummy = ThrottleLibrary.Util.DummyXML.CreateElement("icon");
                icon_dummy.SetAttribute("name", "#@Name#");
                icon_dummy.SetAttribute("exec", "#@Execute#");
                dummy.AppendChild(icon_dummy);
                proto_node = dummy;
            }
            XmlNodeList items = proto_node.ChildNodes;
            int i = 0;
            foreach (FileSystemInfo file in apps)
            {
                Derivates.AddRange(GetComponentsForApp(file, i++, items));
            }           
        }

        /// <summary>
        /// Reads values named "0", "1", "2" and on until one is missing. With "0" and "1" set and
        /// "2" absent, the loop runs three times, makes three watchers and returns two files.
        /// </summary>
        public FileSystemInfo[] ReadRegistry() {
            foreach (RegistryState rs in Regs) {
                rs.Dispose();
                rs.Changed -= new ChangeEventHandler(rs_Changed);
            }
            Regs.Clear();
            ArrayList al = new ArrayList();
            object val = "";
            // Only a missing value, for which GetValue returns null, ends the loop; an empty value
            // is skipped and reading goes on.
            for (int index = 0; val != null; index++) {
                // The watcher is made before the value is checked, so the first missing index is
                // watched too and a new entry there fires a change.
                RegistryState rs = new RegistryState(@"HKEY_CURRENT_USER\Software\Microsoft\Shell\TaskSwitch", index + "", true);
                Regs.Add(rs);
                val = Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Shell\TaskSwitch", index + "", null);
                if (val != null && !val.ToString().Equals(""))
                {
                    try
                    {
                        al.Add(new FileInfo(val.ToString()));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Handlers are attached only after the whole read, and each read detaches the ones
            // from the previous read first, so they do not pile up.
            foreach (RegistryState rs in Regs) {
                rs.Changed +=new ChangeEventHandler(rs_Changed);
            }
            // The FileInfo array is returned through array covariance as FileSystemInfo[].
            return (FileInfo[])al.ToArray(System.Type.GetType("System.IO.FileInfo"));
        }

        void rs_Changed(object sender, ChangeEventArgs args) {
            Reload();
        }

        public List<RootObject> GetComponentsForApp(FileSystemInfo app, int index, XmlNodeList items) {
            Dictionary<string, string> Config = new Dictionary<string, string>();
            Config["Parameters"] = "";
            Config["Execute"] = app.FullName;
            Config["Name"] = app.Name.Substring(0, app.Name.Length - app.Extension.Length);
            // Both "Tittle" and "Title" are filled, so templates that use either spelling get the
            // name.
            Config["Tittle"] = Config["Name"];
            Config["Title"] = Config["Name"];
            Config["Icon"] = app.FullName;
            Config["Index"] = index + "";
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
                            a.InnerText = a.InnerText.Replace("#@" + s + "#", Config[s]);
                        }
                        inner = inner.Replace("#@" + s + "#", System.Security.SecurityElement.Escape(Config[s]));
                    }
                    NewNode.InnerXml = inner;
                    virtual_group.AppendChild(NewNode);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e + "");
            }
            List<XmlNode> nodes = FlowStatements.Filter(virtual_group.ChildNodes, ThrottleLibrary.Util.Config.Current);
            return Tools.GetComponents(nodes, GlobalContainer);
        }
    }
}
