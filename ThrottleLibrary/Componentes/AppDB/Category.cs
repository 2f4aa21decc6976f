/*
 * Keeps a named group of apps and subcategories, each in a Hashtable keyed by name, plus an order
 * list of app ids that decides how the apps sort. MoveAppUp and MoveAppDown edit that list.
 * GetOrderedAppList sorts the apps with it. GetOrderList and GetNode write the resulting order
 * back out as a comma-separated string. Adding an app notifies subscribers of Changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ThrottleLibrary.Componentes.AppDB {
    public class Category {
        /// <summary>
        /// Is raised when something changes in the category or its sub elements
        /// </summary>
        public event AppDB.AppDBChangedEventHandler Changed {
            add {
                Changed_ += value;
            }
            remove {
                Changed_ -= value;
            }
        }

        /// <summary>
        /// Apps whose Id is in the order list come first, in list order, and the rest follow sorted
        /// by ToString; with order list b,a and apps with ids a, b, c the result is b, a, c.
        /// </summary>
        private class AppComparer : IComparer<App> {
            List<string> orderlist = new List<string>();

            public AppComparer(List<string> orderlist) {
                this.orderlist = orderlist;
            }
#region IComparer<App> Membros
            public int Compare(App x, App y) {
                if (orderlist.Contains(x.Id) && orderlist.Contains(y.Id)) {
                    return orderlist.IndexOf(x.Id).CompareTo(orderlist.IndexOf(y.Id));
                }
                else if (orderlist.Contains(x.Id)) { 
                    return -1;
                }
                else if (orderlist.Contains(y.Id)) {
                    return 1;
                }
                return x.ToString().CompareTo(y.ToString());
            }
#endregion IComparer<App> Membros
        }

        public	Hashtable subcategories = new Hashtable();
        public	Hashtable	apps = new Hashtable();
        List<string>	orderlist = new List<string>();
        private string	name = "";
        AppDB.AppDBChangedEventHandler Changed_ = null;

        public	Category(string name) {
            this.name = name;
        }

        public void SetOrderList(string s) {
            // An empty string gives a list with one empty entry, which GetOrderList treats the
            // same as no list.
            orderlist = new List<string>(s.Split(','));
        }
        public string GetOrderList() {
            List<App> orderedlist = GetOrderedAppList();
            // Every app is written, including ones not yet in the order list, so order list b with
            // apps a and b yields b,a.
            if (orderlist.Count == 0 || (orderlist.Count == 1 && orderlist[0].Length == 0))
                return "";
            string s = "";
            foreach (App app in orderedlist) {
                s += app.Id + ",";
            }
            return s.Length == 0 ? "" : s.Substring(0, s.Length - 1);
        }
        public System.Xml.XmlNode GetNode(System.Xml.XmlDocument xd) {
            // The element is created from the document but not appended to it; the caller places
            // it.
            System.Xml.XmlElement n = xd.CreateElement("cat");
            n.SetAttribute("name", name);
            n.SetAttribute("order", GetOrderList());
            return n;
        }
        public	void	MoveAppUp(App app) {
            int	ind;
				
            // An app not yet listed is appended, which moves it to the last listed place, ahead of
            // every unlisted app.
            if (orderlist.Contains(app.Id)) {
                ind = orderlist.IndexOf(app.Id);
                if (ind > 0) {
                    orderlist.Remove(app.Id);
                    orderlist.Insert(ind	- 1, app.Id);
                }
            }
            else {
                orderlist.Add(app.Id);
            }
        }
        public	void	MoveAppDown(App app) {
            int	ind;
				
            if (orderlist.Contains(app.Id)) {
                ind = orderlist.IndexOf(app.Id);
                // The last app stays where it is.
                if (ind < orderlist.Count - 1) {
                    orderlist.Remove(app.Id);
                    orderlist.Insert(ind	+ 1, app.Id);
                }
            }
            else {
                orderlist.Add(app.Id);
            }
        }
        public	List<App> GetOrderedAppList() {
            ArrayList vals = new ArrayList(apps.Values);
            List<App> list = new List<App>();
            foreach (App app in vals) 
                list.Add(app);
            list.Sort(new AppComparer(orderlist));
            return list;
        }
        public	string	GetName() {
            return name;
        }
        public	string	GetPartialName() {
            // For a/b/c this returns c; a name without a slash is returned whole.
            string[] strs = GetName().Split('/');
            return strs[strs.Length - 1];
        }
        public	void	addSubCategory(Category c) {
            // A second subcategory with the same name is ignored and raises no change.
            if (!subcategories.ContainsKey(c.GetName())) {
                subcategories.Add(c.GetName(), c);
            }
        }
        public void RaiseChange() {
            if (Changed_ != null)
                Changed_();
        }
        public	void	addApp(App app) {
            // Apps are keyed by GetName while ordering uses Id; a duplicate name keeps the first
            // app but still raises Changed.
            if (!apps.ContainsKey(app.GetName())) 
                apps.Add(app.GetName(), app);
            RaiseChange();
        }
    }
}
