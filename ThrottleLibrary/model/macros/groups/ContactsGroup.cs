/*
 * Builds a group's child components from the Pocket Outlook contacts whose categories contain the
 * ThrottlePhotoDial tag. CreateDerivates runs loadChildren, which reads the node's attributes and
 * sorts matching contacts into lists, one per category or a single "all" list. It then turns each
 * contact into components, either by reusing one from the caller's pool or by filling an item
 * template through GetComponentsForContact. LoadActions then appends any action components. The
 * constructor subscribes to the shared ContactsChange instance so that contact changes call
 * Reload, and the Disposed handler removes that subscription.
 */
using System;
using System.Collections.Generic;
using ThrottleLibrary.Componentes.Grupos;
using System.Collections;
using Microsoft.WindowsMobile.PocketOutlook;
using ThrottleLibrary.Util;
using System.Xml;
using System.Windows.Forms;


namespace ThrottleLibrary.model.macros.groups
{
    class ContactsGroup : IGroup
    {
        /// <summary>
        /// Contacts are shown only if their Categories string contains this tag, and the tag itself
        /// is never used as a display category.
        /// </summary>
        public static string THROTTLEPHOTODIAL = "ThrottlePhotoDial";

        /// <summary>
        /// When true, contacts are grouped per category with a Separator before each group; set
        /// from the "showcategories" attribute in loadChildren.
        /// </summary>
        private bool showcategories;

        public bool showtext = true;
        public bool changed = false;
        /// <summary>
        /// Used to tell rendering thread whether or not to paint the background.
        /// </summary>
        public bool paintback = false;

        public ContactsGroup(System.Xml.XmlNode Node, Util.PageContainerWrapper GlobalContainer)
            : base(Node, GlobalContainer)
        {
            // The shared ContactsChange instance holds a reference to the Changed handler, so it
            // must be removed when the group is disposed.
            Disposed+=new TLEventHandler(ContactsGroup_Disposed);
            ContactsChange.Instance.Changed += new ContactsChange.ContactsChanged(Instance_Changed);
        }

        void Instance_Changed()
        {
            Reload();
        }

        void ContactsGroup_Disposed(RootObject sender, TLEventArgs args)
        {
            // A new delegate for the same target and method compares equal, so this removes the
            // handler added in the constructor.
            ContactsChange.Instance.Changed -= new ContactsChange.ContactsChanged(Instance_Changed);
        }

       
        /// <summary>
        /// Pool holds components from an earlier build, keyed by contact ItemId plus category;
        /// loadChildren takes the ones it reuses out of it.
        /// </summary>
        public override void CreateDerivates(Dictionary<string, RootObject> Pool)
        {
            loadChildren(Node, Pool);
        }
        void Contacts_Change()
        {
            this.Reload();
        }

        /// <summary>
        /// Actions are added only when xn has at least one "icon" child, and then every child of xn
        /// is passed through FlowStatements.Filter and Tools.GetComponents.
        /// </summary>
        public void LoadActions(XmlNode xn)
        {
            //load actions
            bool catload = false;
            bool hasactions = false;
            foreach (XmlNode xactinstance in xn.ChildNodes)
            {
                if (xactinstance.Name == "icon")
                {
                    hasactions = true;
                    break;
                }
            }
            if (hasactions)
            {
                if (catload == false && showcategories == true)
                {
                    Derivates.Add(new Separator(Util.MultiHandler.Get("_ContactActions"), GlobalContainer));
                    catload = true;
                }
                Derivates.AddRange(Tools.GetComponents(Util.FlowStatements.Filter(xn.ChildNodes,Util.Config.Current), GlobalContainer));
            }
        }

        public static XmlNode GetXmlForContact(int Width, int Height, bool IncludeClick)
        {
            XmlElement xmlitems = Util.DummyXML.CreateElement("items");
            XmlElement xmlitem = Util.DummyXML.CreateElement("text");
            //add the name and title of the label
            if (IncludeClick)
            {
                xmlitem.SetAttribute("exec", "#@Execute#");
                xmlitem.SetAttribute("params", "#@Parameters#");
            }
            xmlitem.SetAttribute("name","#@Name#");
            xmlitem.SetAttribute("text", "#@Tittle#");
            xmlitem.SetAttribute("path", "#@Icon#");
            xmlitem.SetAttribute("width", Width.ToString());
            xmlitem.SetAttribute("height", Height.ToString());
            xmlitems.AppendChild(xmlitem);


            return xmlitems;
            
        }

		/// <summary>
		/// Runs in three stages: collect the matching contacts, build or reuse a component for each
		/// one, then append the actions.
		/// </summary>
		protected void loadChildren(XmlNode xn, Dictionary<string, RootObject> Pool)
        {
            string name = Name;
                             

            String icats = null;


            // Attribute values pass through Config.Solve before bool.Parse, which throws on
            // anything but true/false; X and Y are parsed as written.
            if (xn.Attributes["showcategories"] != null)
            {
                showcategories = bool.Parse(Util.Config.Solve(xn.Attributes["showcategories"].InnerText));
            }
            if (xn.Attributes["showtext"] != null)
            {
                showtext = bool.Parse(Util.Config.Solve(xn.Attributes["showtext"].InnerText));
            }

            if (xn.Attributes["X"] != null)
            {
                X = int.Parse(xn.Attributes["X"].InnerText);
            }
            if (xn.Attributes["Y"] != null)
            {
                Y = int.Parse(xn.Attributes["Y"].InnerText);
            }

            if (xn.Attributes["categoryfilter"] != null)
            {
                // A category is accepted when its trimmed name appears anywhere in this string,
                // since the check is IndexOf, not an exact list match.
                icats = Util.Config.Solve(xn.Attributes["categoryfilter"].InnerText);
            }

            if (xn.Attributes["name"] != null)
            {
                name = xn.Attributes["name"].InnerText;
            }

            // Maps a category name, or "all", to its List<Contact>; Hashtable key order is not
            // insertion order, so groups are not built in the order they were found.
            Hashtable matched = new Hashtable(100);
            Microsoft.WindowsMobile.PocketOutlook.OutlookSession outlookSession = null;

            outlookSession = new OutlookSession();
            

            ContactCollection con ;

            try
            {
                con = outlookSession.Contacts.Items;
                for (int i = 0; i < con.Count; i++)
                {
                    
                    if (con[i].Categories.IndexOf(THROTTLEPHOTODIAL) >= 0)
                    {
                        String[] lcat;
                        // A contact tagged only "ThrottlePhotoDial" goes under "Other"; for
                        // "Family, ThrottlePhotoDial" the split gives "Family" and "
                        // ThrottlePhotoDial", and the trimmed tag is skipped.
                        if (con[i].Categories.Trim().Equals(THROTTLEPHOTODIAL))
                            lcat = new string[] { "Other" };
                        else
                            lcat = con[i].Categories.Split(new char[] { ',' });
                        for (int j = 0; j < lcat.Length; j++)
                        {
                            if (!lcat[j].Trim().Equals(THROTTLEPHOTODIAL))
                            {

                                if (icats == null || icats.IndexOf(lcat[j].Trim()) >= 0)
                                {
                                    List<Contact> cnl;
                                    if (showcategories)
                                    {

                                        cnl = (List<Contact>)matched[lcat[j].Trim()];
                                        if (cnl == null)
                                        {
                                            cnl = new List<Contact>();
                                            matched.Add(lcat[j].Trim(), cnl);
                                        }

                                    }
                                    else
                                    {
                                        cnl = (List<Contact>)matched["all"];
                                        if (cnl == null)
                                        {
                                            cnl = new List<Contact>();
                                            matched.Add("all", cnl);
                                        }
                                        // Ends the inner loop so that a contact with several
                                        // categories is added to "all" only once.
                                        j = lcat.Length;
                                    }

                                    cnl.Add(con[i]);
                                }
                            }
                            
                       }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while reading contacts is shown to the user; contacts matched before
                // it are still built.
                MessageBox.Show("Exception loading contacts" + ex);

            }
            int index = 0;

            //maybe we should load from a node..perhaps)
            XmlNode items = null;
            bool evc = false;
            // If several "items" children exist the last one wins; any "event" child makes clicks
            // go through Events.
            foreach (XmlNode item in xn.ChildNodes)
            {
                if (item.Name.Equals("items"))
                {
                    items = item;
                }
                if (item.Name.Equals("event"))
                {
                    evc = true;
                }
            }
            // For example, a Width of 480 with VGACompat 2 gives a template width of 240, using
            // integer division.
            if (items == null)
            {
                // If the node has no items template, the default one is built with the group's own
                // size, as theme units.
                items = GetXmlForContact(Width / Util.Config.Current.VGACompat, Height / Util.Config.Current.VGACompat, !evc);
            }
            XmlNodeList xnlist = items.ChildNodes;
            // Clones and the dummy parent must belong to the template's own document to be
            // appended together.
            XmlDocument xd = items.OwnerDocument;


            foreach (String cat in matched.Keys)
            {
                if (showcategories)
                {
                    Derivates.Add(new Separator(cat, GlobalContainer));

                }
                foreach (Contact fs in (List<Contact>)matched[cat])
                {

                    // The key combines ItemId and category, so a contact listed in two categories
                    // gets two separate components.
                    String hash = fs.ItemId.ToString() + cat;
                    if (Pool.ContainsKey(hash))
                    {
                        Derivates.Add(Pool[hash]);
                        // Removing the entry stops one pooled component from being reused twice.
                        Pool.Remove(hash);
                    }
                    else
                    {
                        List<RootObject> lr = GetComponentsForContact(xd, fs, index++, xnlist);
                        // HashCode and click data are set only when the template yields exactly
                        // one IMacro component.
                        if (lr.Count == 1 && lr[0] is IMacro)
                        {
                            ((IMacro)lr[0]).HashCode = hash;
                            if (evc)
                            {
                                Dictionary<string, string> clicktag = new Dictionary<string, string>();
                                // Click handlers receive the contact's ItemId under "contactId".
                                clicktag["contactId"] = fs.ItemId.ToString();
                                ((IMacro)lr[0]).ClickTag = clicktag;
                                ((IMacro)lr[0]).Events = Events;
                            }
                        }
                        Derivates.AddRange(lr);
                    }

                }
            }

            if (outlookSession != null)
            {
                outlookSession.Dispose();
            }

            // Actions are appended after all contact components.
            LoadActions(xn);

        }

        public List<RootObject> GetComponentsForContact(XmlDocument doc, Contact app, int index, XmlNodeList xnlist)
        {
            Dictionary<string, string> vars = new Dictionary<string, string>();

            vars["Name"] = app.ToString();
            vars["Parameters"] =  app.ItemId.ToString();
            // The resulting "exec" value is ":" followed by ExecuteHFModule, with the ItemId as
            // its params.
            vars["Execute"] = ":" + ThrottleLibrary.Componentes.Events.Action.Actions.ExecuteHFModule;
            vars["Tittle"] = app.ToString();
            vars["Title"] = app.ToString();
            vars["Index"] = "" + index;
            // For example, ":Contact:<ItemId>:<Width>:<Height>", using this group's size rather
            // than the template's.
            vars["Icon"] = ":Contact:" + app.ItemId.ToString() + ":" + Width + ":" + Height;



            XmlElement xmldummy = doc.CreateElement("dummy");
            try
            {
                //string specific implementation
               
                foreach (XmlNode item in xnlist)
                {
                    string xmlitem = item.InnerXml;
                    // A shallow clone copies the element and its attributes but not its children;
                    // the children come back from the substituted InnerXml string.
                    XmlNode newitem = item.CloneNode(false);
                    //spec code
                    foreach (string key in vars.Keys)
                    {
                        foreach (XmlAttribute xat in newitem.Attributes)
                        {
                            // Attribute values take the raw value, because the DOM escapes them;
                            // the InnerXml string below needs SecurityElement.Escape so a name
                            // with & or < still parses.
                            xat.InnerText = xat.InnerText.Replace("#@" + key + "#", vars[key]);
                        }
                        xmlitem = xmlitem.Replace("#@" + key + "#", System.Security.SecurityElement.Escape(vars[key]));
                    }

                    newitem.InnerXml = xmlitem;
                    xmldummy.AppendChild(newitem);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining template nodes, but the nodes already appended
                // are still returned.
                System.Diagnostics.Debug.WriteLine(ex);
            }
             

            List<XmlNode> lnodes = Util.FlowStatements.Filter(xmldummy.ChildNodes,Util.Config.Current);

            return Tools.GetComponents(lnodes, GlobalContainer);


        }


    }
}
