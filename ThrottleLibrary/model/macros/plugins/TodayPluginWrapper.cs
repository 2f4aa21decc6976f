/*
 * Hosts a native Today-screen plugin window inside a RowPlugin control. Init creates a TodayHost
 * that answers the plugin's watermark-drawing and text-color requests. It then looks up the
 * plugin's DLL in the registry and loads it through CallTodayPlugin, whose window handle is kept
 * in plugin.hwndCustom. Handlers on the container and the control then keep that window's size in
 * step, refresh its height when the container updates, and close or destroy it when the control or
 * container goes away. GlobalContainer must be set before Init.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;
using System.Drawing;
using ThrottleLibrary.Util;
using ThrottleLauncher.PluginFrameWork;
using ThrottleLibrary.model.style;


namespace ThrottleLibrary.model.macros.plugins
{
    public class TodayPluginWrapper : RowPlugin
    {       
        string name = "";
        /// <summary>
        /// hwndCustom is zero when no plugin window exists; cyp is the height the plugin reports
        /// after an update.
        /// </summary>
        public TODAYLISTITEM plugin;
        TodayHost Host;
        private PageContainerWrapper globalContainer;
        public PageContainerWrapper GlobalContainer
        {
            get
            {
                return globalContainer;
            }
            set
            {
                globalContainer = value;
            }
        }
        

        [DllImport("TDLTools2.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr CallTodayPlugin(IntPtr hwnd, string dll, string name);

        [DllImport("TDLTools2.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetHeight(TODAYLISTITEM tdl); 

        /// <summary>
        /// The arguments must contain "todayplugin", or the dictionary lookup throws.
        /// </summary>
        public override void Init(Dictionary<string,string> arguments)
        {
            Host = new TodayHost(Handle);
            Host.DrawWatterMark = new TodayHost.DrawWatterMarkHandler(Host_DrawWatterMark);
            Host.GetColor = new TodayHost.GetColorHandler(Host_GetColor);
            
            GlobalContainer.Updated += new EventHandler(PageContainerWrapper_Updated);
            this.Resize += new EventHandler(TodayPluginWrapper_Resize);
            name = arguments["todayplugin"];
            // The plugin window is first sized to the control's current Width and Height.
            Reload(Handle);
            Update();
            this.HandleDestroyed += new EventHandler(TodayPluginWrapper_HandleDestroyed);
            GlobalContainer.Closed += new EventHandler(PageContainerWrapper_Closed);
        }

        void PageContainerWrapper_Closed(object sender, EventArgs e)
        {
            if (plugin.hwndCustom != IntPtr.Zero)
            {                
                PlatformAPIs.DestroyWindow(plugin.hwndCustom);
            }
        }

        void Host_DrawWatterMark(IntPtr hWnd, PlatformAPIs.TODAYDRAWWATERMARKINFO info)
        {
            // rc is in the plugin window's coordinates; adding Left and Top maps it onto the
            // container background, so rc at (0,0) with Top 120 copies from background row 120.
            Rectangle source = info.rc.ToRectangle();
            source.Offset(Left, Top);

            // if the Draw method of the embedded object is called with an hwnd
            // that doesn't belong to it then we need to correct the background
            // position
            if (info.hwnd != plugin.hwndCustom)
            {

                PlatformAPIs.RECT r1, r2;

                PlatformAPIs.GetWindowRect(info.hwnd, out r1);
                PlatformAPIs.GetWindowRect(this.Handle, out r2);

                // Adds the drawing window's offset inside this control, taken from both windows'
                // screen rectangles.
                source.Offset(r1.Left - r2.Left, r1.Top - r2.Top);
            }

            // The background bitmap's HDC is released before the Graphics is disposed.
            Graphics gfx = Graphics.FromImage(GlobalContainer.Background);

            IntPtr hdc = gfx.GetHdc();

            PlatformAPIs.BitBlt(info.hdc, info.rc.Left, info.rc.Top, info.rc.Width,
                info.rc.Height, hdc, source.Left, source.Top, PlatformAPIs.TernaryOperationCode.SRCCOPY);


            gfx.ReleaseHdc(hdc);
            gfx.Dispose();
        }

        IntPtr Host_GetColor(IntPtr hWnd)
        {
            // A COLORREF: red in the low byte, then green and blue, and no alpha.
            System.Drawing.Color c = Util.Config.Current.skin.textColor;
            return (IntPtr)(c.R | (c.G << 8) | (c.B << 16));
        }

        void PageContainerWrapper_Updated(object sender, EventArgs e)
        {
            UpdatePlugin();
        }

        void TodayPluginWrapper_Resize(object sender, EventArgs e)
        {
            // Keeps the height at least 1 pixel.
            if (Height <= 0)
            {
                Height = 1;
            }
            if (plugin.hwndCustom != IntPtr.Zero)
            {
                // SWP_NOMOVE keeps the child window at its position, so only its size follows the
                // control.
                PlatformAPIs.SetWindowPos(plugin.hwndCustom, Handle, 0, 0, Width, Height, PlatformAPIs.SetWindowPosFlags.SWP_NOACTIVATE | PlatformAPIs.SetWindowPosFlags.SWP_NOMOVE | PlatformAPIs.SetWindowPosFlags.SWP_NOOWNERZORDER);
            }
        }

        void TodayPluginWrapper_HandleDestroyed(object sender, EventArgs e)
        {
            close();
        }
        public void Reload(IntPtr handle)
        {
            // The DLL path is read first from value "Dll", then from "DLL".
            string strDLLFile = RegHelper.readKey(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Today\Items\" + name + @"\Dll").ToString();
            if (strDLLFile == null || strDLLFile.Length <= 0)
            {
                strDLLFile = RegHelper.readKey(@"HKEY_LOCAL_MACHINE\Software\Microsoft\Today\Items\" + name + @"\DLL").ToString();
            }
            System.Diagnostics.Debug.WriteLine("Calling " + strDLLFile + ".");
            if (strDLLFile != null && strDLLFile.Length > 0)
            {
                plugin.hwndCustom = CallTodayPlugin(handle, strDLLFile, name);
                PlatformAPIs.SetWindowPos(plugin.hwndCustom, IntPtr.Zero, 0, 0, Width, Height, 
                    PlatformAPIs.SetWindowPosFlags.SWP_NOACTIVATE | PlatformAPIs.SetWindowPosFlags.SWP_NOZORDER | PlatformAPIs.SetWindowPosFlags.SWP_NOMOVE);
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("Registry key for plugin " + name + " at " + strDLLFile + " not found. Please ensure that plugin is correctly installed.");
            }

        }

        private void close()
        {
            GlobalContainer.Updated -= new EventHandler(PageContainerWrapper_Updated);
            PlatformAPIs.SendMessage((IntPtr)(uint)plugin.hwndCustom, PlatformAPIs.WindowsMessages.CLOSE, 0, 0);
        }

        public unsafe void UpdatePlugin()
        {
            if (plugin.hwndCustom == IntPtr.Zero)
                return;
            try
            {
                // Works on a local copy whose address is sent as wParam, which is why the method
                // is unsafe; the result is copied back into plugin afterwards.
                TODAYLISTITEM tdl = plugin;
                PlatformAPIs.SendMessage(tdl.hwndCustom, 0x4F3, (uint)(&tdl), 0);
                if (tdl.cyp != Height)
                {
                    // Changing Height raises Resize, which resizes the plugin window to match.
                    this.Height = (int)tdl.cyp ;
                }
                plugin = tdl;

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
        }
       
    }

}
