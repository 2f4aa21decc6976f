/*
 * Plays a frame-based picture on a paint-driven object. A shared timer callback, registered at
 * construction and again by DoAnimation, works out the frame from the milliseconds elapsed since
 * TickBase. When the frame changes it drops the cached frame image and invalidates the object. The
 * paint handler then decodes the current frame lazily into imagen and draws it at the object's
 * bounds plus the paint offset. Without Loop, playback stops on the last frame after Times passes
 * and the timer removes itself; FreeResources and disposal release the cached image and the
 * picture.
 */
using System;
using ThrottleLibrary.Util.Images;
using ThrottleLibrary.Util;
using System.Drawing;

namespace ThrottleLibrary.model.inst
{
    public class Animation : RootObject
    {

        ThrottleLibrary.Imaging.AnimatedPicture animation;
        public ThrottleLibrary.Imaging.AnimatedPicture AnimatedImage
        {
            get
            {
                return animation;
            }
            set
            {
                // A different picture restarts the clock at frame 0 and takes TimePerFrame from
                // its fps field, which the timer uses as the divisor of elapsed milliseconds.
                if (value != animation)
                {                   
                    TickBase = Environment.TickCount;
                    CurrentFrame = 0;

                    animation = value;
                
                    if(animation != null)
                    {
                        TimePerFrame = animation.fps;
                    }
                }
            }
        }

        bool loop= false;
        public bool Loop
        {
            get
            {
                return this.loop;
            }
            set
            {
                loop = value;

                // Turning looping off with no passes left falls back to one pass, so the timer's
                // stop limit is positive.
                if (!value && times <= 0)
                {
                    times = 1;
                }
            }
        }

        private int times = 1;
        public int Times
        {
            get
            {
                return this.times;
            }
            set
            {
                times = value;
                // Zero or fewer passes means endless play: the count is stored as 0 and Loop is
                // switched on.
                if (times <= 0)
                {
                    times = 0;
                    this.Loop = true;
                }
            }
        }

        /// <summary>
        /// Milliseconds per frame. TickBase holds the TickCount at which playback started, and 0
        /// means not yet started.
        /// </summary>
        int TimePerFrame = 55;
        long TickBase;
        int CurrentFrame;
        /// <summary>
        /// Decoded image of CurrentFrame; null means it is decoded again before the next draw.
        /// </summary>
        ThrottleLibrary.Util.Images.ThrottleImage imagen = null;

        public Animation()
            : base()
        {
            this.Paint += new TLPaintEventHandler(Animation_Paint);
            this.Disposed +=new TLEventHandler(Animation_Disposed);

            ThrottleLibrary.model.physics.Timer.AddTimer(Animation_CheckTime);
        }

        void Animation_Disposed(RootObject sender, TLEventArgs args)
        {
            if (imagen != null)
            {
                imagen.Dispose();
            }
            imagen = null;
            animation = null;
        }

        /// <summary>
        /// With direct draw, the frame's stream becomes an OpenGL texture. Otherwise the stream's
        /// buffer is decoded through the imaging COM object, which is drawn into a new Png of the
        /// same size through its device context and then released.
        /// </summary>
        ThrottleImage getFrame(int frame)
        {
            ThrottleLibrary.Util.Images.ThrottleImage retVal;
            if (GlobalSettings.UseDirectDraw)
            {
                System.IO.MemoryStream bufferStream = animation.ToStream(frame);
                OpenGLES.Texture oglTexture = OpenGLES.Texture.LoadStream(bufferStream, true);
                retVal = new ThrottleLibrary.Util.Images.OpenGLImage(oglTexture);
            }
            else
            {
                System.IO.MemoryStream bufferStream = animation.ToStream(frame);
                Byte[] buffer = bufferStream.GetBuffer();
                ThrottleLibrary.Util.IImage oImage;
                ThrottleLibrary.Util.IImageWrapper.Factory.CreateImageFromBuffer(buffer, (uint)buffer.Length, ThrottleLibrary.Util.BufferDisposalFlag.BufferDisposalFlagNone, out oImage);

                ThrottleLibrary.Util.ImageInfo images;
                oImage.GetImageInfo(out images);
                ThrottleLibrary.Util.Images.Png png = new ThrottleLibrary.Util.Images.Png((int)images.Width, (int)images.Height);
                Rectangle rectangle = new Rectangle(0, 0, (int)images.Width, (int)images.Height);

                oImage.Draw(png.png.innerpng.hDC,ref rectangle,System.IntPtr.Zero);                
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oImage);
                
                retVal = png;
            }
            return retVal;
        }

        void loadNextFrame()
        {
            // Decodes only when nothing is cached, so repeated paints of the same frame reuse one
            // image.
            if (imagen == null && animation != null)
            {
                imagen = getFrame(CurrentFrame);
            }
        }

        void Animation_Paint(RootObject sender, TLPaintEventArgs args)
        {
            loadNextFrame();

            if (imagen != null)
            {
                System.Drawing.Rectangle r = Bounds;
                Point p = args.OffSet;
                r.Offset(p.X, args.OffSet.Y);
                args.G.DrawImage(imagen, r);
            }
        }

        private void stop()
        {
            ThrottleLibrary.model.physics.Timer.RemoveTimer(Animation_CheckTime);
            CurrentFrame = 0;
            TickBase = 0;
        }

        /// <summary>
        /// Removing the timer first keeps it from being registered twice. The direct call then sets
        /// TickBase to now, so playback restarts from frame 0 without waiting for the first tick.
        /// </summary>
        public void DoAnimation()
        {
            stop();          
            ThrottleLibrary.model.physics.Timer.AddTimer(Animation_CheckTime);
            Animation_CheckTime(this, new EventArgs());
            
        }

        /// <summary>
        /// Stops the timer and drops the cached frame. The frame is then decoded once more and
        /// disposed again only when it reports that it can be recovered, and the picture reference
        /// is cleared.
        /// </summary>
        override public bool FreeResources()
        {
            stop();
            
            if (animation != null)
            {
                if (imagen != null)
                {
                    imagen.Dispose();
                    imagen = null;
                }

                loadNextFrame();
                if ( imagen != null && imagen.CanBeRecovered  )
                {
                    imagen.Dispose();
                    imagen = null;
                }
                animation = null;
            }

            return base.FreeResources();
        }      
        
        void Animation_CheckTime(object sender, EventArgs args)
        {
            if (animation != null)
            {
                if (TickBase == 0)
                {
                    TickBase = Environment.TickCount;
                }
                // Example: TimePerFrame 55, 10 frames and delta 1200 give frame 21 and next 1.
                // With Times 2 and no loop the limit is 55*10*2 = 1100, so 1200 pins next to frame
                // 9.
                long delta = (Environment.TickCount - TickBase);
                long frame = delta / TimePerFrame;
                int next = (int)(frame % animation.NumEmbeddedPNG);

                if (!loop )
                {
                    if (delta > TimePerFrame * animation.NumEmbeddedPNG * times)
                    {
                        next = animation.NumEmbeddedPNG - 1;
                    }
                }

                // A missing cached image also counts as a change, so a frame dropped elsewhere is
                // repainted.
                if (next != CurrentFrame || imagen == null)
                {
                    if (imagen != null)
                    {
                        imagen.Dispose();
                        imagen = null;
                    }

                    CurrentFrame = next;
                    this.Invalidate();
                }

                if (!loop)
                {
                    // Past the limit, the timer removes itself and the final frame is decoded at
                    // once.
                    if (delta > TimePerFrame * animation.NumEmbeddedPNG * times)
                    {
                        ThrottleLibrary.model.physics.Timer.RemoveTimer(Animation_CheckTime);
                        loadNextFrame();
                    }
                }
            }
        }        
    }
}
