/*
 * Builds a group's widgets from the comma-separated name attribute of its XML node.
 * CreateDerivates reads the resize flags and expands the name through Config.Current.parse. For
 * each entry it takes the existing object from the pool, removing it there, or creates a Widget
 * with those flags and the entry as its hash code. Widgets left in the pool afterwards have their
 * info file removed.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using ThrottleLibrary.Util;

using ThrottleLibrary.model.macros;

namespace ThrottleLibrary.model.macros.groups
{
    public class WidgetGroup : IGroup, ThrottleLibrary.Componentes.Events.Reloadable 
    {
        public WidgetGroup(XmlNode Node, PageContainerWrapper GlobalContainer)
            : base(Node, GlobalContainer)
        {
            
            string name = Node.Attributes["name"].InnerText;
            // The stored Name swaps '#' for '¬'; the raw attribute text is what gets parsed.
            Name = name.Replace('#', '¬');
            System.Diagnostics.Debug.WriteLine("Widgets: " + Name);
        }

        public override void CreateDerivates(Dictionary<string, RootObject> Pool)
        {
            if (Node.Attributes["name"] != null)
            {
                string name = Node.Attributes["name"].InnerText;
                bool resizeX = true;
                if (Node.Attributes["containerresizex"] != null)
                {
                    // Both resize flags default to true. Each is parsed after config expansion, so
                    // bool.Parse throws unless the result reads true or false.
                    resizeX = bool.Parse(Config.Current.parse(Node.Attributes["containerresizex"].InnerText));
                }

                bool resizeY = true;
                if (Node.Attributes["containerresizey"] != null)
                {
                    resizeY = bool.Parse(Config.Current.parse(Node.Attributes["containerresizey"].InnerText));
                }

                Name = name.Replace('#', '¬');

                name = Config.Current.parse(name);

                if (name.Length > 0)
                {
                    foreach (string s in name.Split(','))
                    {
                        // An entry that throws is skipped silently, and the remaining entries are
                        // still added.
                        try
                        {
                            RootObject selected;
                            if (Pool.ContainsKey(s))
                            {
                                selected = Pool[s];
                                Pool.Remove(s);
                            }
                            else
                            {
                                Widget wdg = new Widget(s, GlobalContainer);
                                selected = wdg;                                
                                wdg.ResizeX = resizeX;
                                wdg.ResizeY = resizeY;
                                (selected as IMacro).HashCode = s;
                            }
                            Derivates.Add(selected);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    
                    // Pool objects not named in the list lose their widget info file; this happens
                    // only when the expanded name is not empty.
                    foreach(RootObject ro in Pool.Values)
                    {
                        if(ro is Widget)
                        {
                            (ro as Widget).RemoveInfoFile();
                        }
                    }
                }
            }
        }
    }
}
