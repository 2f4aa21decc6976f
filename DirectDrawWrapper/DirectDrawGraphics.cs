using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;

namespace DirectDrawWrapper {
    /// <summary>
    /// Provides DirectDraw services to a control.
    /// </summary>
    public class DirectDrawGraphics : IDisposable {
        #region Fields

        /// <summary>
        /// DirectDraw object
        /// </summary>
        private IDirectDraw _ddraw;
        public IDirectDrawClipper _clipper;
        /// <summary>
        /// Backbuffer surface. This is where we will draw.
        /// In fullscreen it's also the automatically buffered backbuffer.
        /// </summary>
        private Surface _backbuffer;

        /// <summary>
        /// Primary surface. This is our buffer (in windowed mode).
        /// In fullscreen, this is our bouble buffered access to the grapghics device.
        /// </summary>
        private Surface _primarySurface;

        /// <summary>
        /// Host control.
        /// </summary>
        private Control _hostControl;

        /// <summary>
        /// Is fliping with a primary and backbuffer supported?
        /// </summary>
        private bool _supportHardwareFlip;

        /// <summary>
        /// Area of the screen.
        /// </summary>
        private tagRECT _screenArea;

        /// <summary>
        /// The method the Surface caps are created.
        /// </summary>
        private SurfaceCapsFlags _surfaceFlags;

        private bool _isDisposed = false;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates a new DirectDrawGraphics object for the specified control using the specifed flags.
        /// </summary>
        /// <param name="control">Object to bind to.</param>
        /// <param name="flags">Initialization flags.</param>
        public DirectDrawGraphics(Control control, CooperativeFlags flags, BackbufferMode backBufferMode) {
            System.Diagnostics.Debug.WriteLine("1");
            if (control == null) {
                throw new ArgumentNullException("control");
            }

            System.Diagnostics.Debug.WriteLine("2");
            //get us a ddraw object
            // If creation fails, this throws before any cooperative level or surface is set up.
            UInt32 result = NativeMethods.DirectDrawCreate(IntPtr.Zero, out _ddraw, IntPtr.Zero);
            if (result != 0) {
                throw ExceptionUtil.Create(result);
            }
            System.Diagnostics.Debug.WriteLine("3");
            // The cooperative level must be set on the host window before the caps query and
            // surface creation.
            result = _ddraw.SetCooperativeLevel(control.Handle, flags);
            if (result != 0) {
                throw ExceptionUtil.Create(result);
            }
            _hostControl = control;

            System.Diagnostics.Debug.WriteLine("4");

            DDCAPS ddsCAPS = new DDCAPS();
            DDCAPS ddsPrimaryCAPS = new DDCAPS();
            ddsCAPS.dwSize = (uint)Marshal.SizeOf(typeof(DDCAPS));
            ddsPrimaryCAPS.dwSize = ddsCAPS.dwSize;
            result = _ddraw.GetCaps(out ddsCAPS, out ddsPrimaryCAPS);
            if (result != 0) {
                throw ExceptionUtil.Create(result);
            }
            System.Diagnostics.Debug.WriteLine("5");
            //Flipping is only supported on fullscreen.
            _supportHardwareFlip = (ddsCAPS.ddsCaps.dwCaps & SurfaceCapsFlags.BACKBUFFER) == SurfaceCapsFlags.BACKBUFFER;
            _supportHardwareFlip &= (ddsCAPS.ddsCaps.dwCaps & SurfaceCapsFlags.FLIP) == SurfaceCapsFlags.FLIP;
            _supportHardwareFlip &= backBufferMode != BackbufferMode.None;
            // This check runs before the fullscreen mask below. So Hardware mode in a window does
            // not throw; it falls back to a software offscreen buffer.
            if (!_supportHardwareFlip && backBufferMode == BackbufferMode.Hardware) {
                throw new NotSupportedException("Device does not support the minimum hardware options.");
            }
            //Double buffered flip is only supported in fullscreen mode
            _supportHardwareFlip &= flags == CooperativeFlags.Fullscreen;
            System.Diagnostics.Debug.WriteLine("6");
            // Video memory is used when the device reports it, otherwise system memory. Every
            // later surface is created with the same flag.
            SurfaceCapsFlags vidMemMode = ((ddsCAPS.ddsCaps.dwCaps & SurfaceCapsFlags.VIDEOMEMORY) == SurfaceCapsFlags.VIDEOMEMORY) ? SurfaceCapsFlags.VIDEOMEMORY : SurfaceCapsFlags.SYSTEMMEMORY;
            _surfaceFlags = vidMemMode;

            DDSURFACEDESC surDesc = new DDSURFACEDESC();
            surDesc.dwFlags = SurfaceDescFlags.CAPS;
            surDesc.ddsCaps.dwCaps = SurfaceCapsFlags.PRIMARYSURFACE | _surfaceFlags;
            System.Diagnostics.Debug.WriteLine("7");
            if (_supportHardwareFlip && backBufferMode != BackbufferMode.None && backBufferMode != BackbufferMode.Software) {
                surDesc.dwFlags |= SurfaceDescFlags.BACKBUFFERCOUNT;
                surDesc.ddsCaps.dwCaps |= SurfaceCapsFlags.FLIP;
                // A single attached back buffer forms the flip chain with the primary surface.
                surDesc.dwBackBufferCount = 1;

                System.Diagnostics.Debug.WriteLine("8a");
                _primarySurface = this.CreateSurface(surDesc);
                System.Diagnostics.Debug.WriteLine("8b");
                //retrieve the backbuffer in two steps.
                EnumSurfacesCallback enumCallback = this.EnumAttachSurfacesCallback;
                IntPtr function = Marshal.GetFunctionPointerForDelegate(enumCallback);
                System.Diagnostics.Debug.WriteLine("8c");
                _primarySurface._surface.EnumAttachedSurfaces(IntPtr.Zero, function);
                System.Diagnostics.Debug.WriteLine("8d");
                //due to marshalling issues we make sure the delegate stays alive even when the JIT takes over.
                GC.KeepAlive(enumCallback);
            }
            else {
                System.Diagnostics.Debug.WriteLine("9a");
                _primarySurface = CreateSurface(surDesc);
                System.Diagnostics.Debug.WriteLine("9b");
                // In None mode no back buffer exists, and ScreenSurface returns null. Otherwise an
                // offscreen surface the same size as the primary is drawn into and blitted over by
                // Flip.
                if (backBufferMode != BackbufferMode.None) {
                    //Create an offscreen surface for us to use.
                    surDesc = new DDSURFACEDESC();
                    surDesc.ddsCaps.dwCaps |= _surfaceFlags;
                    surDesc.dwFlags = SurfaceDescFlags.CAPS | SurfaceDescFlags.WIDTH | SurfaceDescFlags.HEIGHT;
                    surDesc.dwHeight = (uint)this._primarySurface.Height;
                    surDesc.dwWidth = (uint)this._primarySurface.Width;
                    _backbuffer = CreateSurface(surDesc);
                    System.Diagnostics.Debug.WriteLine("9c");
                }
            }

            System.Diagnostics.Debug.WriteLine("10");
            //If we are in windowed mode we require a clipper.
            if (flags == CooperativeFlags.Normal) {
                System.Diagnostics.Debug.WriteLine("10a");
                result = _ddraw.CreateClipper(0, out _clipper, IntPtr.Zero);
                if (result != 0) {
                    throw ExceptionUtil.Create(result);
                }
                System.Diagnostics.Debug.WriteLine("10b" + _hostControl.Handle);
                result = _clipper.SetHWnd(0, _hostControl.Handle);
                if (result != 0) {
                    throw ExceptionUtil.Create(result);
                }
                System.Diagnostics.Debug.WriteLine("10c");
                result = _primarySurface._surface.SetClipper(_clipper);
                if (result != 0) {
                    throw ExceptionUtil.Create(result);
                }
            }
            System.Diagnostics.Debug.WriteLine("11");
            // This covers the whole primary surface. The non-flip path of Flip copies exactly this
            // rectangle from the back buffer.
            _screenArea = new Rectangle(0, 0, _primarySurface.Width, _primarySurface.Height);
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Creates an uninitialized directdraw surface.
        /// </summary>
        /// <param name="width">Width of the surface (in pixels)</param>
        /// <param name="height">Height of the surface (in pixels)</param>
        /// <param name="alpha">Does this surface support an alpha channel?</param>
        /// <returns></returns>
        public Surface CreateSurface(int width, int height, bool alpha) {
            DDSURFACEDESC surDesc = new DDSURFACEDESC();
            surDesc.dwSize = (uint)Marshal.SizeOf(typeof(DDSURFACEDESC));
            surDesc.dwHeight = (uint)height;
            surDesc.dwWidth = (uint)width;
            surDesc.ddsCaps.dwCaps |= this._surfaceFlags;
            if (alpha) {
                surDesc.ddpfPixelFormat.dwSize = (uint)Marshal.SizeOf(typeof(DDPIXELFORMAT));
                // This is 32-bit premultiplied ARGB: alpha in the top byte (0xff000000), then red
                // 0xff0000, green 0xff00 and blue 0xff.
                surDesc.ddpfPixelFormat.dwRGBBitCount = 32;
                surDesc.ddpfPixelFormat.dwFlags = PixelFormatFlags.RGB;
                surDesc.ddpfPixelFormat.dwFlags |= PixelFormatFlags.ALPHAPIXELS | PixelFormatFlags.ALPHAPREMULT;
                //Create the mask.
                surDesc.ddpfPixelFormat.dwRBitMask = 0xff0000;
                surDesc.ddpfPixelFormat.dwGBitMask = 0xff00;
                surDesc.ddpfPixelFormat.dwBBitMask = 0xff;
                surDesc.ddpfPixelFormat.dwRGBAlphaBitMask = 0xff000000;
                surDesc.dwFlags = SurfaceDescFlags.CAPS | SurfaceDescFlags.PIXELFORMAT | SurfaceDescFlags.WIDTH | SurfaceDescFlags.HEIGHT;
            }
            else {
                surDesc.dwFlags = SurfaceDescFlags.CAPS | SurfaceDescFlags.WIDTH | SurfaceDescFlags.HEIGHT;
            }

            return this.CreateSurface(surDesc);
        }

        /// <summary>
        /// Creates an uninitialized directdraw surface.
        /// </summary>
        /// <param name="surfaceDesc">Surface description.</param>
        /// <returns>new Surface object.</returns>
        public Surface CreateSurface(DDSURFACEDESC surfaceDesc) {
            DDSURFACEDESC surDesc = surfaceDesc;
            // dwSize is filled in here for every description, so callers need not set it.
            surDesc.dwSize = (uint)Marshal.SizeOf(typeof(DDSURFACEDESC));
            IDDrawSurface surDraw;
            uint result = _ddraw.CreateSurface(ref surDesc, out surDraw, IntPtr.Zero);
            if (result != 0) {
                throw ExceptionUtil.Create(result);
            }
            return new Surface(this, surDraw);
        }

        /// <summary>
        /// Creates and initializes an uninitialized directdraw surface.
        /// </summary>
        /// <param name="image">the image to be loaded.</param>
        /// <returns></returns>
        public Surface CreateSurfaceFromImage(Bitmap image) {
            DDSURFACEDESC surDesc = new DDSURFACEDESC();
            surDesc.dwSize = (uint)Marshal.SizeOf(typeof(DDSURFACEDESC));
            surDesc.dwHeight = (uint)image.Height;
            surDesc.dwWidth = (uint)image.Width;
            surDesc.ddsCaps.dwCaps |= _surfaceFlags;
            surDesc.dwFlags = SurfaceDescFlags.CAPS | SurfaceDescFlags.WIDTH | SurfaceDescFlags.HEIGHT;
            Surface surface = this.CreateSurface(surDesc);
            //Let's preload this surface.
            surface.LoadImage(image);
            return surface;
        }

        /// <summary>
        /// This function makes the backbuffer, or offscreenbuffer visible as the primary surface.
        /// This is not supported in windowed mod (we will however Blt and call Wait for vsync).
        /// </summary>
        public void Flip() {
            if (_supportHardwareFlip) {
                //flip and wait if we are running.
                uint res = this._primarySurface._surface.Flip(IntPtr.Zero, FlipFlags.WAITNOTBUSY);
                if (res != 0) {
                    throw ExceptionUtil.Create(res);
                }
            }
            else {
                // This is a copy, because Draw takes its rectangles by ref.
                tagRECT re = _screenArea;
                _primarySurface.Draw(ref re, _backbuffer, ref re, BltFlags.DDBLT_WAITNOTBUSY);
            }
        }
        #endregion Methods
        #region CLR

        public void Dispose() {
            // Repeated calls do nothing after the first.
            if (_isDisposed) {
                return;
            }
            _isDisposed = true;
            this.OnDispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees all DirectDraw resources held by this object.
        /// </summary>
        private void OnDispose() {
            // FinalReleaseComObject drops every runtime reference to each COM object at once.
            if (_ddraw != null) Marshal.FinalReleaseComObject(_ddraw);
            if (_clipper != null) Marshal.FinalReleaseComObject(_clipper);
            if (_primarySurface != null) _primarySurface.Dispose();
            this._ddraw = null;
            this._clipper = null;
        }

        #endregion CLR

        #region Callbacks

        /// <summary>
        /// Callback used to retrieve the backbuffer.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="surfaceDesc"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        private uint EnumAttachSurfacesCallback(IDDrawSurface surface, ref DDSURFACEDESC surfaceDesc, IntPtr context) {
            // Returning 0 ends the enumeration after the first attached surface.
            _backbuffer = new Surface(this, surface);
            return 0;
        }

        #endregion Callbacks

        #region Properties


        #endregion Properties

        /// <summary>
        /// This is the surface to draw into before calling Flip; it is null when the mode is None.
        /// </summary>
        public Surface ScreenSurface {
            get {
                    return this._backbuffer;
            }
        }
    }
}
