/*
 * Builds a search URL from a template and opens it when a "Search" message arrives. Init fills the
 * language placeholder %l once and subscribes. Each message then asks the user for text through a
 * dialog, puts it in place of %s and starts either the URL itself or the configured app with the
 * URL as its argument.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

namespace UtilPlugins {
    using ThrottleLauncher.PluginFrameWork;
    using ThrottleControls.Dialog;

    public class Search : DataSource {
        string query="http://www.google.es/search?hl=%l&q=%s";
        string app=null;

        enum Messages { Search };

        public override void Init(Dictionary<string, string> arguments) {
            if (arguments.ContainsKey("url")) {                
                query=arguments["url"];
            }
            if (arguments.ContainsKey("app")) {
                app=arguments["app"];
            }
            // The language is filled in once here, so a later culture change does not reach the
            // template.
            query=query.Replace("%l",System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
            MessageReceived+=new RowPlugin.ThrottleMessage(Search_MessageReceived);
        }

        void Search_MessageReceived(Dictionary<string, string> arguments) {
            string param=arguments["parameters"];
            // Turns "search()" into "search", which is parsed case-insensitively to
            // Messages.Search.
            param=param.Substring(0,param.Length-1);
            string[] parts=param.Split('(');
            Messages method=(Messages)Enum.Parse(typeof(Messages),parts[0],true);
            switch (method) {
                case Messages.Search:
                    TextInputDialog input=new TextInputDialog();
                    input.ShowDialog();
                    if (input.DialogResult==DialogResult.OK) {
                        // Escaping keeps spaces and symbols from breaking the URL, e.g. "a b"
                        // becomes "a%20b".
                        string text=input.Value==null?"":Uri.EscapeDataString(input.Value);
                        string url=query.Replace("%s",text);
                        try {
                            if (app==null) {
                                Process.Start(url,"");
                            }else{
                                // The URL is quoted so the app receives it as a single argument.
                                Process.Start(app,"\""+url+"\"");
                            }
                        } catch (Exception ex) {
                            Debug.WriteLine(ex,"Exception");
                        }
                    }
                    input.Dispose();
                    break;
                default: break;
            }
        }
    }
}
