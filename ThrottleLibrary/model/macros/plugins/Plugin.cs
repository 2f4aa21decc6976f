/*
 * Wraps a plugin described by an XML node. The constructor reads the class, an optional assembly
 * path, a name and the param children, then GetFromAssembly creates the class either as a
 * RowPlugin control or as a plain ActionPlugin. A RowPlugin is created on the global container's
 * thread, reparented under a native window and kept hidden until Show. Its position, size and
 * visibility go through properties that marshal to the control's thread with Invoke and cache the
 * last read value in rt fields. Init calls Load, which reparents the window again and forwards the
 * control's Resize as Resized events, and AssemblyLoader caches assemblies by path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Diagnostics;
using System.IO;
using ThrottleLibrary.Util;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ThrottleLauncher.PluginFrameWork;

namespace ThrottleLibrary.model.macros.plugins
{
    public class Plugin:IPlugin,ActionPlugin,IDisposable,PluginParent
    {
        /// <summary>
        /// For a RowPlugin, ap and tp refer to the same object; for other classes only ap is set
        /// and tp stays null, so the geometry members fall back to cached or zero values.
        /// </summary>
        private ActionPlugin ap = null;
        private RowPlugin tp = null;
        /// <summary>
        /// Holds the result of the last read through Invoke; Invoke waits for the delegate, so the
        /// field is written before the getter returns. When tp is null the getters return these
        /// fields as they stand, so X reads 0 and Visible reads true.
        /// </summary>
        private int rtX;
        private bool rtVisible = true;

        /// <summary>
        /// Reports the control's own Visible, which can differ from the visible flag that Hide and
        /// Show check.
        /// </summary>
        public bool Visible { get {
            if (tp!=null) {
            if (tp.InvokeRequired)
                tp.Invoke(new PluginPool.VoidDelegate(delegate()
                {
                    this.rtVisible = tp.Visible;
                }));
            else
            {
                 rtVisible = tp.Visible ;
            }
            }
            return rtVisible; 
        } }
        public int Y { set { SetTop(value); } get { return GetTop();} }


        public int X { set { if (tp != null) {
      
            if (tp.InvokeRequired)
                tp.Invoke(new PluginPool.VoidDelegate(delegate()
                {
                    tp.Left = value;
                }));
            else
                tp.Left = value;
      } }



            get
            {
                if (tp != null)
                {
                if (tp.InvokeRequired)
                    tp.Invoke(new PluginPool.VoidDelegate(delegate() { 
                        this.rtX = tp.Left;
                    }));
                else
                    this.rtX = tp.Left;
                }
                return rtX; 
            } 
        }

        /// <summary>
        /// Native SetParent from the Windows CE core library, which moves a window under a new
        /// parent window.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr child, IntPtr newParent); 

        /// <summary>
        /// Runs from Init: puts the plugin's window under the parent handle given to the
        /// constructor and subscribes to the control's Resize, taking its current size as the
        /// starting old size.
        /// </summary>
        private void Load() {
            SetParent(Handle, parentHandle);
           
            if (tp != null)
            {
                tp.Resize += new EventHandler(tp_Resize);
                size = tp.Size;
            }
        }
        /// <summary>
        /// The component's size as of its last Resize, the old size of the next one.
        /// </summary>
        private Size size;

        /// <summary>
        /// Keeps the old size, stores the new one, pushes the control's height and width back
        /// through the setters, then raises Resized with a null sender. Example: stored 200x50 and
        /// the control resized to 200x80 give an event with old 200x50 and new 200x80.
        /// </summary>
        void tp_Resize(object sender, EventArgs e)
        {
           
            System.Drawing.Size old = size;
            size = new Size(tp.Width, tp.Height);
            this.Height = this.tp.Height;
            this.Width = this.tp.Width;
            Debug.WriteLine("Plugin resized " + tp.Height);
            if (Resized != null)
                Resized(null, new TLResizedEventArgs(old, new Size(tp.Width, tp.Height)));
        }
        private int rtTop;
        public int Height { set { SetHeight(value); } get { return GetHeight(); } }
        private int rtWidth;
        public int Width
        {
            get
            {
                if (tp != null)
                {
                if (tp.InvokeRequired)
                    tp.Invoke(new PluginPool.VoidDelegate(delegate()
                    {
                        this.rtWidth = tp.Width;
                    }));
                else 
                {
                    this.rtWidth = tp.Width; 
                }
                }
                return rtWidth;
            }
            set
            {
               if (tp != null)
                {
                    if (tp.InvokeRequired)
                        tp.Invoke(new PluginPool.VoidDelegate(delegate()
                        {
                            tp.Width = value;
                        }));
                    else
                        tp.Width = value;
                }
            }
        }
        private string DllPath;
        private string ClassName;
        private string name;
        private Dictionary<string, string> arguments;

        public void Reload(IntPtr parent) {
            GetFromAssembly(parent);
        }
        
        /// <summary>
        /// Takes the assembly from DllPath through AssemblyLoader, or this library's own assembly
        /// when no path was given, then looks up ClassName in it.
        /// </summary>
        private void GetFromAssembly(IntPtr parent) {
               Assembly pluginAssembly;
            //Load the dll
            if (DllPath != null)
                pluginAssembly = AssemblyLoader.Load(Config.Current.parse(Tools.ParsePath(DllPath)));
            else
                pluginAssembly = Assembly.GetExecutingAssembly();
            //Load the main class, and parent
            
            Type type = pluginAssembly.GetType(ClassName);
            // A RowPlugin subclass is a control: each call builds a new instance and replaces tp
            // and ap, so Reload can put it under a new parent.
            if (type.IsSubclassOf(typeof(RowPlugin)))
            {
               

                // Creation runs on the global container's thread so the control belongs to that
                // thread; the later InvokeRequired checks on tp marshal back to it.
                PageContainerWrapper.VoidDelegate addControl = () =>
                {
                    tp = (RowPlugin)Activator.CreateInstance(type);
                    if (tp is TodayPluginWrapper)
                        (tp as TodayPluginWrapper).GlobalContainer = globalContainer;

                    ap = tp;
                    tp.SetParent(this);

                    Debug.WriteLine("Settings plugin parent: " + parent);
                    // Reparented under the parent passed to this method; Load later calls
                    // SetParent again with the constructor's parent handle.
                    SetParent(tp.Handle, parent);
                    // The handle is stored after the control has been shown once, then the control
                    // is hidden until this wrapper's Show runs.
                    tp.Show();

                    handle = tp.Handle;
                    tp.Hide();
                    
                    tp.Init(arguments);
                   
                };
                if (globalContainer.InvokeRequired)
                    globalContainer.Invoke(addControl);
                else
                    addControl();

            }
            else if (ap == null)
            {
                //Create the object
                try
                {
                    // Other classes must implement ActionPlugin and are created only while ap is
                    // null, so Reload keeps an existing one. A failed cast, construction or Init
                    // is caught and logged; ap stays null if the cast fails but is already set if
                    // Init fails.
                    ap = ((ActionPlugin)Activator.CreateInstance(type));
                    //initialize it with its arguments
                    if (ap is DataSource)
                        ((DataSource)ap).SetStore(new PluginStore(name, globalContainer));
                    // A DataSource gets a PluginStore under this plugin's name before Init sees
                    // its arguments.
                    ap.Init(arguments);
                    Debug.WriteLine("ACtionPlugin loaded");
                }
                catch (Exception)
                {
                    Debug.WriteLine("Class " + type + " is not valid.");
                }
            }
            
           
            
            Debug.WriteLine("Plugin loaded" + DllPath);

        }

        /// <summary>
        /// Window handle of the RowPlugin control, taken during creation; it stays zero for action
        /// plugins, which TakeShot checks.
        /// </summary>
        private IntPtr handle;

        public IntPtr Handle
        {

            get
            {
                return this.handle;
            }

        }
        private IntPtr parentHandle;

        /// <summary>
        /// Tracks what Hide and Show last did; it starts false, so Hide has no effect until Show
        /// has run once.
        /// </summary>
        private bool visible;
        private PageContainerWrapper globalContainer;
        /// <summary>
        /// The class attribute is required, path is optional and name falls back to the class name.
        /// Each param child becomes an argument, and a repeated param name makes Dictionary.Add
        /// throw. The plugin object is built before the constructor returns, but its window is
        /// reparented with the stored parent and watched for resizes only once Init is called.
        /// </summary>
        public Plugin(XmlNode xn,IntPtr parent,PageContainerWrapper GlobalContainer)
        {
            this.globalContainer = GlobalContainer;
            this.parentHandle = parent;
           
            //Load path, if necessary
            if (xn.Attributes["path"] != null)
                DllPath = xn.Attributes["path"].InnerText;
            ClassName = xn.Attributes["class"].InnerText;
            name = xn.Attributes["name"] == null ? ClassName : Config.Current.parse(xn.Attributes["name"].InnerText);
            
            //Create a dictionary with the arguments passed
            arguments = new Dictionary<string, string>();
            
            //Fill in dictionary and initialize object
            
           
            foreach (XmlNode c in xn.ChildNodes)
            {
                if (c.Name == "param")
                {
                    arguments.Add(c.Attributes["name"].InnerText, (Config.Solve(Tools.ParsePath(c.Attributes["value"].InnerText))).ReplaceSpecial());
                }
            }


            GetFromAssembly(parent);
           
          

        }


        /// <summary>
        /// Last captured image of the plugin window, replaced by TakeShot and owned by this object.
        /// </summary>
        private Bitmap shot;
        public Bitmap Shot {  get { return shot; } }

        /// <summary>
        /// Copies the window's pixels into shot with BitBlt. The bitmap is reused while its size
        /// matches the current Width and Height; otherwise a new one replaces it and the old one is
        /// disposed. Example: a 100x40 shot with the control now 100x60 gives a new 100x60 bitmap.
        /// Errors are only logged.
        /// </summary>
        public void TakeShot()
        {
            try
            {
                if (tp != null && Handle != IntPtr.Zero)
                {
                    var bmp = shot;
                    if (shot == null || shot.Height != Height || shot.Width != Width)
                    {
                        bmp = new Bitmap(Width,Height);
                        if (shot != null)
                        {
                            shot.Dispose();

                        }
                        shot = bmp;


                    }
                    Graphics g = Graphics.FromImage(bmp);

                    IntPtr pDC = g.GetHdc();

                    IntPtr handleDC = PlatformAPIs.GetDC(Handle);

                    PlatformAPIs.BitBlt(pDC, 0, 0, bmp.Width, bmp.Height,
                        handleDC, 0, 0, PlatformAPIs.TernaryRasterOperations.SRCCOPY);

                    // Both device contexts are released after the copy, the window DC with the
                    // same handle it was taken from.
                    g.ReleaseHdc(pDC);
                    PlatformAPIs.ReleaseDC(Handle, handleDC);



                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e, "Exception");
            }
        }






        /// <summary>
        /// The shot is taken before hiding, while the window still shows its content, so Shot keeps
        /// the last visible look; the control is then hidden on its own thread.
        /// </summary>
        public void Hide() { if (visible) {
            try
            {
                Debug.WriteLine("-> Hide plugin");
                TakeShot();
                visible = false;

                if (tp != null)
                {
                    if (tp.InvokeRequired)
                        tp.Invoke(new PageContainerWrapper.VoidDelegate(tp.Hide));
                    else
                        tp.Hide();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("-> Hide plugin"+e);
            }
        } }

        /// <summary>
        /// Acts only when the flag says hidden, and sets the flag even when there is no control to
        /// show.
        /// </summary>
        public void Show() { if (!visible) {
              Debug.WriteLine("-> Show plugin");

            visible = true;
            if (tp != null)
            {
            if (tp.InvokeRequired)
                tp.Invoke(new PageContainerWrapper.VoidDelegate(tp.Show));
            else
                tp.Show();
            }
        } }

     /* This syncronizes Top value between plugin and panel*/
        private int rtHeight;
        private void SetTop(int i)
        {
            if (tp != null)
            {
            if (tp.InvokeRequired)
                tp.Invoke(new PageContainerWrapper.VoidDelegate(delegate()
                {
                    tp.Top = i;
                }));
            else
                tp.Top = i;
            }
        }

        /// <summary>
        /// Returns 0, not the cached rtTop, when there is no control; GetHeight does the same.
        /// </summary>
        private int GetTop()
        {
            if (tp != null)
            {
            if (tp.InvokeRequired)
                tp.Invoke(new PageContainerWrapper.VoidDelegate(delegate()
                {
                    this.rtTop = tp.Top;
                }));
            else
                this.rtTop = tp.Top; 
            
            return rtTop;
            }
            return 0;
        }
        private void SetHeight(int i)
        {
            if (tp != null)
            {
            if (tp.InvokeRequired)
                tp.Invoke(new PluginPool.VoidDelegate(delegate()
                {
                    tp.Height = i;
                }));
            else
                tp.Height = i;
            }
        }

        private int GetHeight()
        {
            if (tp != null)
            {
            if (tp.InvokeRequired)
                tp.Invoke(new PluginPool.VoidDelegate(delegate()
                {
                    this.rtHeight = tp.Height;
                }));
            else
               this.rtHeight = tp.Height;
            return rtHeight;
            }
            return 0;
        }

        /// <summary>
        /// Forwards to ap; any exception, including the one raised when no plugin object was
        /// created and ap is null, is caught and logged.
        /// </summary>
        public void SendMessage(Dictionary<string, string> arguments)
        {
            try
            {
                ap.SendMessage(arguments);
            }
            catch (Exception e)
            {
                Debug.WriteLine("Exception: "+e);

            }
        }
        public event TLResizedEventHandler Resized;
        public event RowPlugin.BackChangedEvent BackgroundChanged;
       

        public int Top
        {
            get { return this.Y; }
        }

        public int Left
        {
            get { return this.X; }
        }

        /// <summary>
        /// Lets the child plugin, which received this object through SetParent, read the global
        /// container's background.
        /// </summary>
        public Image GetBackground()
        {

            return this.globalContainer.Background;
        }

        /// <summary>
        /// Disposes the plugin object, then destroys the control's native window and disposes the
        /// control; an exception from DestroyWindow is swallowed so the control is still disposed.
        /// </summary>
        public void Dispose()
        {
            if (ap != null)
                ap.Dispose();
            if (tp != null)
            {
                try
                {
                    PlatformAPIs.DestroyWindow(tp.Handle);
                }
                catch { }
                tp.Dispose();
            }
        }

        public void Init()
        {
            Init(null);
        }

        /// <summary>
        /// The arguments are not used here: the plugin already got its params during creation, and
        /// this only runs Load.
        /// </summary>
        public void Init(Dictionary<string, string> arguments)
        {
            Load();
        }

        /// <summary>
        /// Process-wide cache of assemblies keyed by the path string as passed in; the single
        /// instance is created on first Load.
        /// </summary>
        internal class AssemblyLoader
        {

            private Dictionary<string,Assembly> assemblies;
            private AssemblyLoader() {
                this.assemblies = new Dictionary<string, Assembly>();
            }

            /// <summary>
            /// Loads a path once. A failed load is logged, returns null and is not cached, so a
            /// later call tries again. On a first, non-recursive load every .dll in the same folder
            /// is loaded too, with recurring set so those loads do not scan the folder again.
            /// Example: loading a.dll from folder A also loads each other .dll in A.
            /// </summary>
            public Assembly _Load(string path,bool recurring) {
                if (!this.assemblies.ContainsKey(path))
                {
                    try
                    {
                        // Backslashes become the platform separator for the load, while the cache
                        // key keeps the original string.
                        this.assemblies[path] = Assembly.LoadFrom(path.Replace('\\', Path.DirectorySeparatorChar));
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine("Warning: exception loading assemby" + path+" - "+e.Message);
                        return null;
                    }
                    if (!recurring) {
                        // The other assemblies in the plugin's folder are loaded with it.
                        foreach (var p in Directory.GetFiles(Path.GetDirectoryName(assemblies[path].Location), "*.dll"))
                        {
                            _Load(p, true);
                        }
                    }
                }
                return assemblies[path];
            }

            private static AssemblyLoader al;
            
            private static AssemblyLoader GetInstance()
            {
                if (al == null)
                    al = new AssemblyLoader();
                return al;

            }

            public static Assembly Load(string path)
            {
                return GetInstance()._Load(path,false);
            }
        }
    }
}
