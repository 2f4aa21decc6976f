/*
 * Runs one configured event action. Run first expands "#$key#" placeholders in the parameters from
 * the tag dictionary, then applies ReplaceSpecial. It then either dispatches an internal command
 * or starts a file through Start. Any exception is written to debug output and reported as false
 * instead of being thrown. Internal commands find pages and plugins by name through the static
 * ScriptHandler, which must be set before such an action runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.WindowsMobile.PocketOutlook;
using ThrottleLibrary.model;
using ThrottleLibrary.model.macros;
using ThrottleLibrary.model.macros.plugins;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.Componentes.Events
{
    /// <summary>
    /// One thing an event does: start a program or file with its parameters, or, when execute
    /// starts with ':', an internal command: ":page" shows the page named by the parameters,
    /// ":Call" dials the number, ":ExecuteHFModule" shows the contact of that id, ":Script" runs
    /// "object:Command(args)" through the ScriptHandler, ":Plugin" sends "name:message" to the named
    /// plugin as {"parameters": message}.
    /// </summary>
    public class Action
    {
        /// <summary>
        /// FindObject resolves a name for :page and :Plugin, and ExecuteAction runs the line given
        /// to :Script.
        /// </summary>
        public interface BasicObjectScriptHandler
        {
            void ExecuteAction(string param);
            object FindObject(string name);
        }

        /// <summary>
        /// Text after ':' is matched to these names ignoring case, so ":page" selects Page; an
        /// unknown name makes Enum.Parse throw, which Run turns into false.
        /// </summary>
        public enum Actions
        {
            Page,
            Call,
            ExecuteHFModule,
            Script,
            Plugin
        }

        public static BasicObjectScriptHandler ScriptHandler;

        private string execute;
        private string parameters;

        public Action(string execute, string parameters)
        {
            // Null becomes empty so Run can call StartsWith and Replace without checks.
            this.execute = execute ?? "";
            this.parameters = parameters ?? "";
        }

        /// <summary>
        /// Returns whether it did something.
        /// </summary>
        public bool Run(Dictionary<string, string> tag)
        {
            string p = parameters;
            if (tag != null)
                foreach (KeyValuePair<string, string> t in tag)
                    p = p.Replace("#$" + t.Key + "#", t.Value);
            p = p.ReplaceSpecial();
            try
            {
                if (execute.StartsWith(":"))
                    return Internal((Actions)Enum.Parse(typeof(Actions), execute.Substring(1), true), p);
                // The program path also goes through ReplaceSpecial, but tag placeholders are
                // replaced only in the parameters.
                Start(execute.ReplaceSpecial(), p);
                return true;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, "Action " + execute + " " + p);
                return false;
            }
        }

        private bool Internal(Actions action, string p)
        {
            switch (action)
            {
                case Actions.Page:
                    // A name that finds nothing, or finds something that is not a Page, gives
                    // false.
                    Page page = ScriptHandler.FindObject(p) as Page;
                    if (page == null) return false;
                    // The page is shown by making it the CurrentPage of its own GlobalContainer.
                    page.GlobalContainer.CurrentPage = page;
                    return true;
                case Actions.Call:
                    // The number is appended to a tel: URL; true only means the program was
                    // started.
                    Start("\\Windows\\cprog.exe", "-n -url tel:" + p);
                    return true;
                case Actions.ExecuteHFModule:
                    // Contacts are scanned one by one and compared by the text of ItemId; the
                    // session is disposed on both return paths.
                    using (OutlookSession session = new OutlookSession())
                        foreach (Contact c in session.Contacts.Items)
                            if (c.ItemId.ToString() == p)
                            {
                                c.ShowDialog();
                                return true;
                            }
                    return false;
                case Actions.Script:
                    ScriptHandler.ExecuteAction(p);
                    return true;
                case Actions.Plugin:
                    // Example: "weather:refresh" finds the object named "weather" and sends
                    // {"parameters": "refresh"}. Without a ':', IndexOf gives -1, Substring
                    // throws, and Run returns false.
                    PluginMacro plugin = ScriptHandler.FindObject(p.Substring(0, p.IndexOf(':'))) as PluginMacro;
                    if (plugin == null) return false;
                    Dictionary<string, string> message = new Dictionary<string, string>();
                    message["parameters"] = p.Substring(p.IndexOf(':') + 1);
                    plugin.SendMessage(message);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a program or opens a file; a shortcut (.lnk, "length#target args") starts its
        /// target.
        /// </summary>
        private static void Start(string file, string args)
        {
            // Tools.ParsePath is applied here and again to a shortcut's target.
            file = Tools.ParsePath(file);
            if (file.ToLower().EndsWith(".lnk") && File.Exists(file))
            {
                string target = File.ReadAllText(file).Trim();
                target = target.Substring(target.IndexOf('#') + 1);
                // Example: a shortcut holding "23#\"\\Windows\\a.exe\" -x" has everything up to
                // the first '#' dropped. That gives target \Windows\a.exe, and "-x" is placed
                // before the caller's args.
                if (target.StartsWith("\""))
                {
                    int end = target.IndexOf('"', 1);
                    args = (target.Substring(end + 1).Trim() + " " + args).Trim();
                    target = target.Substring(1, end - 1);
                }
                else if (target.IndexOf(' ') > 0)
                {
                    args = (target.Substring(target.IndexOf(' ') + 1) + " " + args).Trim();
                    target = target.Substring(0, target.IndexOf(' '));
                }
                file = Tools.ParsePath(target);
            }
            // Paths starting with a slash are made absolute through FileInfo before Process.Start.
            if (file.StartsWith("\\") || file.StartsWith("/"))
                file = new FileInfo(file).FullName;
            Process.Start(file, args);
        }
    }
}
