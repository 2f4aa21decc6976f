/*
 * Builds a theme's settings dialog from its configuration file and saves the edited values. The
 * constructor loads vars.xml first, so GetValue can prefer saved values over each variable's
 * default. AddVariable then creates one control per var element, in document order, keyed by name
 * in controls. Save reads only that dictionary back, so a variable without a control, such as a
 * separator, is never written. OK saves and closes with DialogResult.OK; Cancel closes without
 * writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ThrottleControls;
using ThrottleControls.Controls;
using ThrottleControls.Dialog;
using ThrottleLibrary.Util;

namespace ThrottleLibrary.Conf
{
    /// <summary>
    /// The options of a theme: one control for each variable its configuration declares, showing
    /// the value from the theme's vars.xml or the variable's default. OK writes vars.xml.
    /// </summary>
    public class SetupConfig : TLDialog
    {
        private string themePath;
        private XmlDocument vars = new XmlDocument();
        private Dictionary<string, TLControl> controls = new Dictionary<string, TLControl>();

        public SetupConfig(string themePath, string configFile)
        {
            this.themePath = themePath;
            Text = "Theme options";
            // Ten divided by Scale, truncated: Scale 0.5 gives 20 and Scale 2 gives 5.
            MainPanel.PaddingX = (int)(10 / Scale);
            MainPanel.PaddingY = (int)(10 / Scale);
            // Without a vars.xml the document stays empty and every variable shows its default.
            if (File.Exists(themePath + "\\vars.xml"))
                vars.Load(themePath + "\\vars.xml");
            XmlDocument config = new XmlDocument();
            config.Load(themePath + "\\" + configFile);
            // The leading // finds configuration/variables/var paths at any depth.
            foreach (XmlNode var in config.SelectNodes("//configuration/variables/var"))
                AddVariable(var);

            MainMenu menu = new MainMenu();
            MenuItem ok = new MenuItem();
            ok.Text = "OK";
            ok.Click += new EventHandler(OK_Click);
            MenuItem cancel = new MenuItem();
            cancel.Text = "Cancel";
            cancel.Click += new EventHandler(Cancel_Click);
            menu.MenuItems.Add(ok);
            menu.MenuItems.Add(cancel);
            Menu = menu;
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            // A missing attribute reads as empty text, so callers never get null.
            return attribute == null ? "" : attribute.Value;
        }

        /// <summary>
        /// "#L:text#" is translated; any other description is shown as it is.
        /// </summary>
        private static string Label(string description)
        {
            // Example: "#L:Title#" has length 9, so Substring(3, 5) passes "Title" to
            // MultiHandler.Get.
            if (description.StartsWith("#L:") && description.EndsWith("#") && description.Length > 3)
                return MultiHandler.Get(description.Substring(3, description.Length - 4));
            return description;
        }

        private string GetValue(string name, string def)
        {
            // When no saved var has this name, the default from the configuration is used; a saved
            // var whose value attribute is empty overrides the default.
            XmlElement var = vars.SelectSingleNode("/vars/var[@name=" + XPathLiteral(name) + "]") as XmlElement;
            return var == null ? def : var.GetAttribute("value");
        }

        private static string XPathLiteral(string s)
        {
            // Names containing an apostrophe are wrapped in double quotes and others in single
            // quotes, so the name stays one XPath string.
            return s.Contains("'") ? "\"" + s + "\"" : "'" + s + "'";
        }

        private void AddVariable(XmlNode var)
        {
            string name = Attribute(var, "name");
            string type = Attribute(var, "type");
            string label = Label(Attribute(var, "description"));
            string value = GetValue(name, Attribute(var, "default"));
            TLControl control;
            // A separator adds a line and an optional label but no control, so it gets no entry in
            // controls and nothing is saved for it.
            if (type == "separator")
            {
                MainPanel.Add(new TLSeparator());
                AddLabel(label);
                return;
            }
            else if (type == "boolean")
            {
                TLCheckBox check = new TLCheckBox();
                check.Text = label;
                // Any saved text other than "true" in some case becomes "False"; the box always
                // holds bool.ToString text.
                check.Value = (value.ToLower() == "true").ToString();
                MainPanel.Add(check);
                control = check;
            }
            else if (type.StartsWith("integer"))
            {
                AddLabel(label);
                TLNumber number = new TLNumber();
                // Example: "integer(0,100)" yields "0,100", giving Min 0 and Max 100, parsed with
                // the library's number format. A type without two numbers makes Parse or range[1]
                // throw, which ends the dialog's construction.
                string[] range = type.Substring(type.IndexOf('(') + 1).TrimEnd(')').Split(',');
                number.Min = float.Parse(range[0], Tools._NumberFormatInfo);
                number.Max = float.Parse(range[1], Tools._NumberFormatInfo);
                MainPanel.Add(number);
                number.Value = value;
                control = number;
            }
            else if (type == "widgets")
            {
                AddLabel(label);
                TLAdvancedInput widgets = new TLAdvancedInput();
                widgets.Value = value;
                // The value is a comma-separated list of widget names, edited through
                // widgets_Clicked.
                widgets.Clicked += new MouseEventHandler(widgets_Clicked);
                MainPanel.Add(widgets);
                control = widgets;
            }
            else
            {
                // Any other type, including an unknown one, becomes a plain text box.
                AddLabel(label);
                TLTextBox text = new TLTextBox();
                text.Value = value;
                MainPanel.Add(text);
                control = text;
            }
            // A repeated name replaces the earlier entry, so Save writes it once, with the later
            // control's value.
            controls[name] = control;
        }

        private void AddLabel(string text)
        {
            // An empty description adds no label.
            if (text.Length == 0) return;
            TLLabel label = new TLLabel();
            label.Text = text;
            MainPanel.Add(label);
        }

        /// <summary>
        /// The widgets are ticked in WidgetManager, then put in order.
        /// </summary>
        private void widgets_Clicked(object sender, MouseEventArgs e)
        {
            TLControl control = (TLControl)sender;
            WidgetManager wm = new WidgetManager(control.Value, themePath);
            if (wm.ShowDialog() == DialogResult.OK)
            {
                List<string> chosen = new List<string>();
                // Widgets still ticked keep their previous order. The commas around both sides
                // make each match a whole name, so "clock" does not match "clock2". Example: old
                // "b,a" and ticked "a,b,c" give b, a, then c.
                foreach (string widget in control.Value.Split(','))
                    if (("," + wm.Value + ",").Contains("," + widget + ",") && widget.Length > 0)
                        chosen.Add(widget);
                // Newly ticked widgets are appended in WidgetManager's order, and empty names from
                // stray commas are skipped.
                foreach (string widget in wm.Value.Split(','))
                    if (!chosen.Contains(widget) && widget.Length > 0)
                        chosen.Add(widget);
                OrderListDialog order = new OrderListDialog();
                order.Text = "Widgets order";
                foreach (string widget in chosen)
                    order.Add(widget, true);
                // If the order dialog is cancelled, the merged list is still kept, joined with
                // commas.
                control.Value = order.ShowDialog() == DialogResult.OK ? order.Value : string.Join(",", chosen.ToArray());
                order.Dispose();
            }
            wm.Dispose();
        }

        /// <summary>
        /// Writes every variable's value to vars.xml, in the order of the configuration.
        /// </summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("vars");
            doc.AppendChild(root);
            // Each value is the control's Value text at the time of saving.
            foreach (KeyValuePair<string, TLControl> var in controls)
            {
                XmlElement element = doc.CreateElement("var");
                element.SetAttribute("name", var.Key);
                element.SetAttribute("value", var.Value.Value);
                root.AppendChild(element);
            }
            // The file is rebuilt from scratch, so saved vars no longer in the configuration are
            // dropped.
            doc.Save(themePath + "\\vars.xml");
        }

        private void OK_Click(object sender, EventArgs e)
        {
            Save();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
