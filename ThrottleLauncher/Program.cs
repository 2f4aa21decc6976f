/*
 * Starts the launcher full screen. Main reads the theme folder and the background from registry
 * values under KEY. When the stored folder does not exist, Main falls back to the alphabetically
 * first folder under the setups folder in program files. Open loads config.xml and the optional
 * vars.xml, resets and rebuilds Config, and sets RootObject.Multiply from it. Only after that does
 * Open create the PageContainerWrapper, so the page container is built with the new configuration
 * already in place.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ThrottleLibrary.model;
using ThrottleLibrary.Util;

namespace ThrottleLauncher
{
    public static class Program
    {
        const string KEY = "HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\";

        /// <summary>
        /// Shows the standalone theme (MainAppSetup, or the first theme installed when that names no
        /// theme folder) over the background (MainAppBackground), full screen.
        /// </summary>
        [STAThread]
        static void Main()
        {
            string theme = RegHelper.readKey(KEY + "MainAppSetup").ToString();
            if (!Directory.Exists(theme))
            {
                string[] themes = Directory.GetDirectories(PlatformAPIs.GetFolderPath(PlatformAPIs.CSIDL_PROGRAM_FILES) + "\\ThrottleLauncher\\setups");
                // Directory order is not fixed, so the list is sorted; when no theme folder exists
                // at all, themes[0] throws.
                Array.Sort(themes);
                theme = themes[0];
            }
            Application.Run(Open(theme, RegHelper.readKey(KEY + "MainAppBackground").ToString()));
        }

        /// <summary>
        /// The launcher's window on a theme: its config.xml and vars.xml become Config.Current.
        /// </summary>
        public static Form Open(string theme, string background)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(theme + "\\config.xml");
            XmlDocument vars = new XmlDocument();
            if (File.Exists(theme + "\\vars.xml"))
                vars.Load(theme + "\\vars.xml");
            Config.ResetConfig();
            // Only the first configuration element is used; without one, the indexer yields null.
            XmlNode configuration = doc.GetElementsByTagName("configuration")[0];
            // The new Config is not kept in a local; the next line reads it through
            // Config.Current.
            new Config(configuration, vars, theme);
            RootObject.Multiply = Config.Current.VGACompat;

            Form form = new Form();
            form.Text = "ThrottleLauncher";
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;
            // The borderless form covers the whole primary screen.
            form.Bounds = Screen.PrimaryScreen.Bounds;
            PageContainerWrapper window = new PageContainerWrapper(configuration, background);
            window.Dock = DockStyle.Fill;
            form.Controls.Add(window);
            return form;
        }
    }
}
