/*
 * Keeps a single shared catalog of launchable apps, keyed by executable path and grouped into
 * slash-separated categories, stored in Apps.xml under a folder beside My Documents. Construction
 * creates the Pngs and Links folders, loads the XML, then merges Start Menu shortcuts in through
 * UpdateCatalog, which also drops imported apps whose file is gone. Counting shortcuts registers
 * each Start Menu folder with an UpdatingWindow, whose notifications call UpdateChanges to reload
 * and raise Changed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Collections;
using System.Diagnostics;
using ThrottleLibrary.Util;

using ThrottleLibrary.Componentes.AppDB;

namespace ThrottleLibrary.Componentes.AppDB
{
	public class AppDB
	{
		#region variables
		public delegate void AppDBChangedEventHandler();
		public event AppDBChangedEventHandler Changed;
		
		private string appDBPath = "";
		private const string APPDIR = "\\Apps.xml";
		private const string LNKDIR = "\\Links\\";
		private const string PNGDIR = "\\Pngs\\";
		public Hashtable categories = new System.Collections.Hashtable();
		public Dictionary<string, App> apps;
		private static AppDB instance = null;
		/// <summary>
		/// Write time of Apps.xml and Start Menu shortcut count as of the last load; UpdateChanges
		/// compares against both.
		/// </summary>
		private DateTime dt = DateTime.Now;
		private int SMCount = 0;
		private bool UpdatingChanges = false;
		private UpdatingWindow UpdatingWorker;

		#endregion
		#region constructor
		/// <summary>
		/// Creates each missing ancestor in turn, so the path must start and end with a backslash:
		/// \Data\Pngs\ is trimmed and split into Data and Pngs, creating \Data and then \Data\Pngs.
		/// </summary>
		private void EnsureDir(string path)
		{
			DirectoryInfo di = new DirectoryInfo(path);
			if (!(di.Exists))
			{
				String[] SubDirs = path.Substring(1, path.Length - 2).Split('\\');
				String strPath = "";
				foreach (String subdir in SubDirs)
				{
					strPath += "\\" + subdir;
					di = new DirectoryInfo(strPath);
					if (!(di.Exists)) di.Create();
				}
			}
		}
		private AppDB()
		{
			UpdatingWorker = new UpdatingWindow();
			// Set before loading because createApps reaches this object through GetInstance; while
			// instance is still null that call would build a second AppDB recursively.
			instance = this;
			// A missing registry value yields an empty string, which puts the data files under the
			// root folder, the one that holds My Documents.
			appDBPath = Path.GetDirectoryName(PlatformAPIs.GetFolderPath(PlatformAPIs.CSIDL_PERSONAL)).TrimEnd('\\') + readKey("HKEY_LOCAL_MACHINE\\Software\\ThrottleLauncher\\AppDBPath").ToString();
			EnsureDir(GetPngDir());
			EnsureDir(GetLnkDir());
			load(GetAppDir());
			UpdateCatalog();
			UpdatingWorker.Changed += new EventHandler(UpdatingWorker_Changed);
		}
		private void UpdatingWorker_Changed(object sender, EventArgs e)
		{
			UpdateChanges();
		}
		#endregion
		#region Paths
		public static object readKey(String key)
		{
			// Splits at the last backslash into key path and value name, so the value is read from
			// the key named by everything before it.
			String path = key.Substring(0, key.LastIndexOf("\\"));
			String cat = key.Substring(key.LastIndexOf("\\") + 1);
			object retorno = Microsoft.Win32.Registry.GetValue(path, cat, null);
			if (retorno != null) return retorno;
			else return "";
		}
		#endregion
		#region basicFunctions
		public String GetAppDir()
		{
			return appDBPath + APPDIR;
		}
		public String GetLnkDir()
		{
			return appDBPath + LNKDIR;
		}
		public String GetPngDir()
		{
			return appDBPath + PNGDIR;
		}
		public DateTime getTime()
		{
			return new FileInfo(GetAppDir()).LastWriteTime;
		}
		#endregion
		#region UpdatingChanges

		/// <summary>
		/// A changed shortcut count forces a full reload plus UpdateCatalog to import and prune;
		/// otherwise the XML is reloaded only if its write time moved.
		/// </summary>
		public void UpdateChanges()
		{
			if (countSMFiles() != SMCount)
			{
				load();
				UpdateCatalog();
				if (Changed != null)
				{
					Changed();
				}
			}
			else
			{
				if (!(getTime().Equals(dt)))
				{

					dt = getTime();
					load(GetAppDir());
					if (Changed != null)
					{
						Changed();
					}
				}
			}
		}
		private int countSMFiles()
		{
			String SMDir = PlatformAPIs.GetFolderPath(PlatformAPIs.CSIDL_STARTMENU);
			DirectoryInfo di = new DirectoryInfo(SMDir);
			return countFiles(di);
		}
		private int countFiles(DirectoryInfo di)
		{
			// Registering here means each counted folder, including newly created ones, gets
			// watched; AddFolder ignores repeats.
			UpdatingWorker.AddFolder(di.FullName);
			int nFiles = di.GetFileSystemInfos("*.lnk").Length;
			DirectoryInfo[] dirs = di.GetDirectories();
			for (int i = 0; i < dirs.Length; i++)
			{
				nFiles += countFiles(dirs[i]);
			}
			return nFiles;
		}

		#endregion
		public static AppDB GetInstance()
		{
			if (instance == null)
			{
				instance = new AppDB();
			}
			return instance;
		}
		#region basic db utils
		public void save()
		{
			pSave(true);
		}
		/// <summary>
		/// reload is false when called from load or UpdateCatalog, since reloading there would run
		/// load again from inside itself.
		/// </summary>
		void pSave(bool reload)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlNode docNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
			xmlDoc.AppendChild(docNode);
			XmlElement root = xmlDoc.CreateElement("root");
			xmlDoc.AppendChild(root);
			foreach (App app in apps.Values)
			{
				root.AppendChild(app.GetAppNode(xmlDoc));
			}
			IEnumerator iter = categories.Values.GetEnumerator();
			while (iter.MoveNext())
			{
				Category cat = (Category)iter.Current;
				root.AppendChild(cat.GetNode(xmlDoc));
			}
			xmlDoc.Save(GetAppDir());
			if (reload)
			{
				load();
				if (Changed != null)
				{
					Changed();
				}
			}
		}
		public bool addApp(App app)
		{
			// The first app per executable wins; the true/false result lets createApps report
			// whether anything was added.
			if (!(apps.ContainsKey(app.GetExec())))
			{
				apps.Add(app.GetExec(), app);
				foreach (String key in app.GetCategories())
				{
					if (key != null && !key.Equals("")) 
						LoadingCategory(key, true).addApp(app);
				}
				return true;
			}
			else return false;
		}
		public void removeApp(App app)
		{
			if (apps.ContainsKey(app.GetExec()))
			{
				apps.Remove(app.GetExec());
				foreach (String key in categories.Keys)
					if (((Category)categories[key]).apps.Contains(app.GetName()))
						((Category)categories[key]).apps.Remove(app.GetName());
			}
		}

		public void load()
		{
			load(GetAppDir());
		}

		private void load(String path)
		{
			try
			{
				// dt and SMCount are taken first so later UpdateChanges calls compare against this
				// load; both collections are cleared, so a missing file gets an empty root
				// written.
				dt = getTime();
				SMCount = countSMFiles();
				apps = new Dictionary<string, App>();
				categories = new Hashtable();
				if (!(File.Exists(path)))
				{
					pSave(false);
				}
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.Load(path);
				bool changes = false;
				foreach (XmlNode appNode in xmlDoc.GetElementsByTagName("app"))
				{
					// A node without an id marks the file for a rewrite at the end, regenerated
					// from each App's GetAppNode.
					changes |= appNode.Attributes["id"] == null;
					App app = new App(appNode);
					// Stray icon.lnk entries, entries with no executable at all and duplicate
					// executables are skipped; the first occurrence wins.
					if (!(app.GetExec() == null || app.GetExec().EndsWith("icon.lnk") || apps.ContainsKey(app.GetExec())))
						apps.Add(app.GetExec(), app);
				}
				foreach (App app in apps.Values)
				{
					foreach (String key in app.GetCategories())
					{
						if (key != null && !key.Equals("")) 
							LoadingCategory(key, true).addApp(app);
					}
				}
				// Only categories already created from app membership receive their saved order;
				// other cat entries are ignored.
				foreach (XmlNode catNode in xmlDoc.GetElementsByTagName("cat"))
				{
					Category cat = (Category)categories[catNode.Attributes["name"].InnerText];
					if (cat != null)
					{
						cat.SetOrderList(catNode.Attributes["order"].InnerText);
					}
				}
				if (changes) pSave(false);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e, "Exception");
			}
		}
		/// <summary>
		/// Returns the stored category or a new one, storing it only when add is true. For
		/// Games/Cards, the segments Games and Cards are each fetched or made unstored and get
		/// Games/Cards as a subcategory.
		/// </summary>
		private Category LoadingCategory(String cat, bool add)
		{
			Category retorno = null;
			if (!categories.ContainsKey(cat))
			{
				retorno = new Category(cat);
				if (add) categories.Add(cat, retorno);

				foreach (string s in cat.Split('/'))
				{
					if (!s.Equals(cat) && s.Length > 0)
					{
						LoadingCategory(s, false).addSubCategory(retorno);
					}
				}
			}
			else
			{
				retorno = (Category)categories[cat];
			}
			return retorno;
		}
		#endregion

		public String GetIconForExecutable(String execfile)
		{
			App app = apps[execfile];
			return app.GetIcon();
		}
		private String GetExecFileName(String file)
		{
			return file;
		}
		public Category GetCategory(String cat)
		{
			if (categories.ContainsKey(cat))
			{
				return (Category)categories[cat];
			}
			else
			{
				return null;
			}
		}
		#region Menu
		public void UpdateCatalog()
		{
			// Removals are gathered first because changing apps while enumerating its keys would
			// throw.
			List<App> toRemove = new List<App>();
			bool changes = false;
			// Import From the Start Menu
			changes |= ImportFromSM();
			// Check for destroyed applications
			foreach (String exec in apps.Keys)
			{
				// Only imported apps are pruned; entries not from the Start Menu stay even if
				// their path is missing.
				if (apps[exec].Imported)
				{
					if (!(File.Exists(exec)))
					{
						changes = true;
						toRemove.Add(apps[exec]);
					}
				}
			}
			// Remove Unused Applications
			foreach (App app in toRemove)
			{
				removeApp(app);
			}
			if (changes)
			{
				pSave(false);
			}
		}
		public bool ImportFromSM()
		{
			String SMDir = PlatformAPIs.GetFolderPath(PlatformAPIs.CSIDL_STARTMENU);
			DirectoryInfo di = new DirectoryInfo(SMDir);
			return createApps(di, "#");
		}
		private bool createApps(DirectoryInfo di, String cat)
		{
			// "#" marks the Start Menu root, giving ""; a top folder Games gives Games, and its
			// subfolder Cards gives Games/Cards.
			String thisCat = (cat.Equals("#")) ? "" : (cat.Length > 0) ? cat + "/" + di.Name : di.Name;
			bool changes = false;
			foreach (FileSystemInfo fi in di.GetFileSystemInfos("*.lnk"))
			{
				if (fi.Name != "icon.lnk")
				{
					App novo = App.CreateNewApp(fi, thisCat);
					novo.Used = true;
					novo.Imported = true;
					changes |= AppDB.GetInstance().addApp(novo);
				}
			}
			foreach (DirectoryInfo d in di.GetDirectories())
			{
				changes |= createApps(d, thisCat);
			}
			return changes;
		}
		#endregion
	}
}
