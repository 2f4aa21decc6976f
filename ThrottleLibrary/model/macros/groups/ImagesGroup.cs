/*
 * Fills the parent with Picture controls, one per entry of a directory, loading them a few at a
 * time. CreateDerivates reads path, pattern and max, lists the directory, queues at most max
 * entries in reverse order and starts a 70 ms timer. Each tick builds icon XML for the queue head,
 * creates and initialises a Picture, adds it to the parent and dequeues it. The timer stops when
 * the queue is empty. Disposal stops the timer and clears the queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using ThrottleLibrary.Util;

using System.Diagnostics;


namespace ThrottleLibrary.model.macros.groups {
	public class ImagesGroup : IGroup {
		System.Windows.Forms.Timer loadTimer = new System.Windows.Forms.Timer();
		List<FileSystemInfo> fsi = new List<FileSystemInfo>();
		public ImagesGroup(XmlNode Node, PageContainerWrapper GlobalContainer) : base(Node, GlobalContainer) {
			loadTimer.Interval = 70;
			loadTimer.Tick += loadTimer_Tick;
			Disposed+=ImagesGroup_Disposed;
		}

		void ImagesGroup_Disposed(RootObject sender, TLEventArgs args) {
			loadTimer.Enabled = false;
			fsi.Clear();
		}
		
		void loadTimer_Tick(object sender, EventArgs e) {
			if (fsi.Count > 0) {
				LoadNext(fsi[0]);
				fsi.RemoveAt(0);	
			}
			if (fsi.Count <= 0) {
				loadTimer.Enabled = false;
			}
		}
		
		void LoadNext(FileSystemInfo fsi) {
		   XmlElement sub = GetXML(fsi, Width / Config.Current.VGACompat, Height / Config.Current.VGACompat);
            Picture pic = new Picture(sub, GlobalContainer);
            Derivates.Add(pic);
            Parent.Add(pic);
            pic.Init(ListenerPool);
		}

		public override void CreateDerivates(Dictionary<string, RootObject> Pool) {
			string path = "";
			string pattern = null;
			int max = 100;
			if (Node.Attributes["path"] != null) {
				path = Config.Solve(Tools.ParsePath(Node.Attributes["path"].InnerText));
			}
			if (Node.Attributes["pattern"] != null) {
				pattern = Config.Solve(Node.Attributes["pattern"].InnerText);
			}
			if (Node.Attributes["max"] != null) {
				max = Int32.Parse(Config.Solve(Node.Attributes["max"].InnerText));
			}
			if (Node.Attributes["showtext"] != null) {
				bool.Parse(Node.Attributes["showtext"].InnerText);
			}
			
			FileSystemInfo [] alldirs = loadDirectory(path, pattern);
			if (alldirs != null) {
				// Keeps the last max entries, newest index first: 150 entries with max 100 queues
				// indexes 149 down to 50.
				int nonFrecuent = alldirs.Length - max; 
				if (nonFrecuent < 0) {
					nonFrecuent = 0;
				}
				for (int i = (alldirs.Length-1); i >= nonFrecuent; i--) {
					fsi.Add(alldirs[i]);
				}
			}
			loadTimer.Enabled = true;
		}

		public static FileSystemInfo[] loadDirectory(string pth, string pattern) {
			DirectoryInfo di;
			FileSystemInfo[] alldirs;
			try {
				// create DirectoryInfo if it's not null and exists
				di = new DirectoryInfo(pth);
				if (di != null && di.Exists) {
					if (pattern!=null) {
						List<FileSystemInfo> lfs = new List<FileSystemInfo>();
						// The pattern is comma-separated, each part matched on its own. All
						// subdirectories are then appended whatever the pattern. A missing
						// directory or any error gives null.
						foreach (string subpattern in pattern.Split(',')) {
							lfs.AddRange( di.GetFileSystemInfos(subpattern));	
						}
						lfs.AddRange(di.GetDirectories());
						alldirs = lfs.ToArray();
					} else {
					//Get Array of Directories in path
					alldirs = di.GetFileSystemInfos();
					}
				} else {
					alldirs = null;
				}
			} catch (Exception e) {
				Debug.WriteLine(""+e, "Exception");
				alldirs = null;
			}
			return alldirs;

		}
		
		public static XmlElement GetXML(FileSystemInfo path, int Width, int Height) {
			// The same full name serves as both the exec action and the image path of the
			// generated icon.
			XmlElement xe=DummyXML.CreateElement("icon");
		    xe.SetAttribute("width", "" + Width);
			xe.SetAttribute("height", "" + Height);
			xe.SetAttribute("exec",path.FullName);
			xe.SetAttribute("name",path.Name);
			xe.SetAttribute("path",path.FullName);
			return xe;
		}
	}
}
