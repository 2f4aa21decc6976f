/*
 * Shows a text element inside an Icono, configured from the XML attributes of its node, either
 * drawn with a font through a child Text or laid out as one image per character from a path
 * template. Init reads the attributes, sizes and places the child, and collects the Changeable
 * sources that StateHelper.ReplaceSpecial returns for the font, the color and the text. Each
 * source's Changed event leads to pTextChanged, run on the container's thread, which evaluates
 * those strings again, rebuilds the character images and repaints. Disposal detaches those
 * handlers and unregisters the sources from the ListenerPool. LoadResources preloads the font for
 * direct drawing before deferring to the base class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ThrottleLibrary.Util;
using ThrottleLibrary.model.inst;
using ThrottleLibrary.model.macros;
using ThrottleLibrary.Util.Images;
using System.Diagnostics;

namespace ThrottleLibrary.model.macros
{
    public class Texto : Icono
    {
        /// <summary>
        /// Child element that draws the string; Init adds it to this container, and it is hidden
        /// when per-character images are used.
        /// </summary>
        private Text Text = new ThrottleLibrary.model.inst.Text();
        private enum RenderOptions
        {
            None = 0x0000,
            Clip = 0x0001
        }
        private int spacing = 2;

        /// <summary>
        /// Clipping stays on unless an options attribute is given without Clip.
        /// </summary>
        private RenderOptions options = RenderOptions.Clip;
        private Font textfont;
        private Color textColor;
        private String text = "";
        /// <summary>
        /// The raw font and color expressions are kept so pTextChanged can evaluate them again when
        /// a source changes; null means the attribute was absent.
        /// </summary>
        private String sTextColor;
        private String sTextFont;
        /// <summary>
        /// Margins are in scaled units, because Init multiplies the attribute by
        /// Config.Current.VGACompat: leftmargin="5" with VGACompat 2 gives 10.
        /// </summary>
        private int topmargin;
        private int leftmargin;

        private StringAlignment alignment = StringAlignment.Near;

        /// <summary>
        /// Copied to Text.Alignment once in Init, and SetTextImages reads it through that child, so
        /// a change after Init reaches neither.
        /// </summary>
        public StringAlignment Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }

        /// <summary>
        /// Path template for character images, in which #$char# is replaced for each character;
        /// null means plain font text is drawn.
        /// </summary>
        private String textimages = null;
        private float textimagesscale = 1.0F;

        /// <summary>
        /// Sources whose Changed event refreshes the text; set to null once the element is
        /// disposed.
        /// </summary>
        private List<Changeable> changeable = new List<Changeable>();


        /// <summary>
        /// Image children made by SetTextImages, kept so the next rebuild can remove them and
        /// dispose their pictures.
        /// </summary>
        private List<ThrottleLibrary.model.inst.Image> TextImages = new List<ThrottleLibrary.model.inst.Image>();

        public Texto(System.Xml.XmlNode Node, ThrottleLibrary.Util.PageContainerWrapper GlobalContainer) : base(Node, GlobalContainer){}

        /// <summary>
        /// Must run base.Init first, which supplies Skin, Node and ListenerPool; the skin's font
        /// and color are defaults that the attributes override.
        /// </summary>
        public override void Init(ThrottleLibrary.Util.ListenerPool lp)
        {
            base.Init(lp);
            textfont = this.Skin.TextFont;
            textColor = this.Skin.TextColor;
            this.changeable = new List<Changeable>();

            // Receives the sources of each ReplaceSpecial call before they are appended to the
            // field of the same name.
            List<Changeable> changeable;

            if (Node.Attributes["fonttype"] != null)
            {
                sTextFont = Config.Current.parse(Node.Attributes["fonttype"].InnerText);
                // Appending "" yields a string even when the substitution result is null.
                textfont = Tools.getFontFromString(StateHelper.ReplaceSpecial(sTextFont, out changeable, ListenerPool)+"");
                this.changeable.AddRange(changeable);
            }

            if (Node.Attributes["text"] != null)
            {
                text = Config.Current.parse(Node.Attributes["text"].InnerText);
                // A tilde in the attribute stands for a line break.
                text = text.Replace('~', '\n');
            }

            if (Node.Attributes["leftmargin"] != null)            
                leftmargin = Config.Current.VGACompat * Int32.Parse(Node.Attributes["leftmargin"].InnerText);                
            
            if (Node.Attributes["topmargin"] != null)            
                topmargin = Config.Current.VGACompat * Int32.Parse(Node.Attributes["topmargin"].InnerText);
            
            
                        
            

            // Starts from the child's current size; a dimension still at zero after the steps
            // below sizes itself.
            int newWidth = Text.Width;
            int newHeight = Text.Height;

            if (Node.Attributes["textwidth"] != null)
            {
                // The text width excludes the left margin: textwidth="100", leftmargin="10" and
                // VGACompat 1 give 90. The height attribute is not reduced by topmargin.
                newWidth = Config.Current.VGACompat * Int32.Parse(Config.Current.parse(Node.Attributes["textwidth"].InnerText)) - leftmargin;
            }

            if (Node.Attributes["textheight"] != null)
            {
                newHeight = Config.Current.VGACompat * Int32.Parse(Config.Current.parse(Node.Attributes["textheight"].InnerText));
            }

            if (Node.Attributes["fontcolor"] != null)
            {
                // A color that fails to parse is logged, and the skin's color stays in effect.
                try
                {
                    sTextColor = Config.Current.parse(Node.Attributes["fontcolor"].InnerText);                    
                    textColor = Tools.getColorFromString(StateHelper.ReplaceSpecial(sTextColor, out changeable, ListenerPool) + "");
                    this.changeable.AddRange(changeable);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Error parsing color " + Node.Attributes["fontcolor"].InnerText + " - from : " + sTextColor + " - " + ex);
                }
            }

            if (Node.Attributes["options"] != null)
            {
                string s = Node.Attributes["options"].InnerText;
                // The options given replace the default Clip, so "none" turns clipping off.
                this.options = RenderOptions.None;
                foreach (String param in s.Split(' '))
                {
                    // An unknown word throws from Init.
                    this.options |= (RenderOptions)Enum.Parse(typeof(RenderOptions), param, true);
                }
            }

            // Without the Clip flag the Text child gets NoClip, so its text may draw past its
            // bounds.
            if ((this.options & RenderOptions.Clip) != RenderOptions.Clip)
            {
                Text.Format |= StringFormatFlags.NoClip;
            }

            if (Node.Attributes["alignment"] != null)
            {
                // Parsed case-insensitively by name, such as near, center or far; any other value
                // throws from Init.
                alignment = (StringAlignment)System.Enum.Parse(typeof(StringAlignment), Node.Attributes["alignment"].InnerText, true);
            }

            if (Node.Attributes["textimages"] != null)
            {
                textimages = Config.Current.parse(Tools.ParsePath(Node.Attributes["textimages"].InnerText));

                // A path that does not start with a backslash is taken as relative to the
                // directory of the executing assembly.
                if (!textimages.StartsWith("\\"))
                {
                    string executingpath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    textimages = executingpath + "\\" + textimages;
                }

                // The font text is hidden because the images take its place, while Text.Value
                // still holds the string they are built from.
                Text.Visible = false;

            }

            if (Node.Attributes["textimagesscale"] != null)
            {
                string s = Config.Current.parse(Node.Attributes["textimagesscale"].InnerText);
                // Parsed with Tools._NumberFormatInfo rather than the current culture's number
                // format.
                textimagesscale = float.Parse(s, Tools._NumberFormatInfo);
            }


            if (Node.Attributes["spacing"] != null)
            {
                this.spacing = Config.Current.VGACompat * Int32.Parse(Node.Attributes["spacing"].InnerText);
            }

            // Hooked to every paint so that an unset height can be measured with that paint's
            // Graphics.
            this.BeforePaint += new ThrottleLibrary.model.TLPaintEventHandler(Texto_BeforePaint);

            // When no text size came from the attributes, falls back to the element's own size
            // minus the margin on that axis.
            if (newWidth == 0 && this.Width != 0)
            {
                newWidth = Width - leftmargin;
            }

            if (newHeight == 0 && this.Height != 0)
            {
                newHeight = Height-topmargin;
            }
                        
            // The child autosizes any dimension that is still zero.
            Text.AutosizeHeight = (newHeight == 0);
            Text.AutosizeWidth = (newWidth == 0);
            Text.Resize(newWidth, newHeight);

            this.Add(Text);                                    
            // The text's sources are collected here; those for the font and color were collected
            // above.
            Text.Value = StateHelper.ReplaceSpecial(text, out changeable, ListenerPool) + "";
            this.changeable.AddRange(changeable);

            Text.TextColor = new SolidBrush(textColor);
            Text.TextFont = textfont;
            Text.Alignment = Alignment;
           
            // Placement comes after the value and alignment are set, since SetTextImages reads
            // Text.Value and Text.Alignment.
            LocateText();
            SetTextImages();

            // Every source, whether from the font, the color or the text, triggers the same full
            // refresh.
            foreach(Changeable c in this.changeable)
            {
                c.Changed+=new ThrottleLibrary.Util.ThrottleChangedEventHandler(TextChanged);
            }
            
            this.Disposed += new ThrottleLibrary.model.TLEventHandler(Texto_Disposed);
        }

        /// <summary>
        /// Detaches from every source and clears the list, so a second Disposed event finds null
        /// and does nothing.
        /// </summary>
        private void Texto_Disposed(ThrottleLibrary.model.RootObject sender, ThrottleLibrary.model.TLEventArgs args)
        {
            if (changeable != null)
            {
                foreach (Changeable c in changeable)
                {
                    c.UnregisterUpdate(ListenerPool);
                    c.Changed -= new ThrottleLibrary.Util.ThrottleChangedEventHandler(TextChanged);
                }
                changeable = null;
            }
        }

        /// <summary>
        /// When the child neither autosizes nor has a height, measures the current value with the
        /// paint's Graphics and takes that height; once it is set, later paints skip this.
        /// </summary>
        private void Texto_BeforePaint(ThrottleLibrary.model.RootObject sender, ThrottleLibrary.model.TLPaintEventArgs args)
        {
            if (!Text.AutoSize && Text.Height == 0)
            {
                SizeF size = args.G.MeasureString(Text.Value, Text.TextFont);
                Text.Height = (int)(size.Height);
            }
        }

        private void LocateText()
        {
            Text.Move(this.leftmargin, this.topmargin);
        }

        /// <summary>
        /// Rebuilds the per-character images from Text.Value on each call, first removing the
        /// earlier images and disposing their pictures. Does nothing when no textimages template
        /// was given.
        /// </summary>
        private void SetTextImages()
        {
            if (textimages != null)
            {
                foreach (ThrottleLibrary.model.inst.Image i in TextImages)
                {
                    Remove(i);
                    i.Picture.Dispose();
                }

                TextImages.Clear();

                // height holds the x position passed to Move, starting at the left margin, and
                // width holds the y position, starting at the top margin; currentheight is the
                // tallest scaled image on the current line.
                int height = this.leftmargin;
                int width = this.topmargin;
                int currentheight = 0;
                bool aligned = false;

                ThrottleImage img = null;


                foreach (char s  in Text.Value.ToCharArray())
                {
                    string imagename;
                    switch (s)
                    {
                        case '\n':
                            if (img != null)
                            {
                                // A line break moves the pen down by the tallest scaled glyph of
                                // the line, and back to the left margin. If no image has loaded
                                // yet, the break is skipped.
                                width += currentheight;
                                height = this.leftmargin;
                                currentheight = 0;
                            }
                            continue;
                        // Colon and space map to the names dots and blank in the template instead
                        // of to the character itself.
                        case ':':
                            imagename = textimages.Replace("#$char#", "dots");
                            break;
                        case ' ':
                            imagename = textimages.Replace("#$char#", "blank");
                            break;
                        default:
                            imagename = textimages.Replace("#$char#", s.ToString());
                            break;
                    }
                    // A character whose image fails to load is logged and skipped, and the pen
                    // does not advance for it.
                    try
                    {
                        img = ImageFactory.GetInstance(imagename);
                        if (img != null)
                        {
                            ThrottleLibrary.model.inst.Image i = new ThrottleLibrary.model.inst.Image();
                            i.AutoSize = false;
                            i.Picture = img;
                            i.Width = (int)(img.Width * Config.Current.VGACompat * textimagesscale);
                            i.Height = (int)(img.Height * Config.Current.VGACompat * textimagesscale);

                            Add(i);
                            TextImages.Add(i);

                            // Alignment is applied once, from the first loaded image's width times
                            // Text.Value.Length, which also counts line breaks. With VGACompat 1,
                            // scale 1, Width 100 and five characters 10 wide, Far adds 50 to the
                            // starting x, Center adds 25 and Near adds nothing.
                            if (!aligned)
                            {
                                
                                aligned = true;


                                switch (Text.Alignment)
                                {
                                    case StringAlignment.Far:

                                        height += Width - Text.Value.Length * (int)(Config.Current.VGACompat * img.Width * textimagesscale);
                                        break;
                                    case StringAlignment.Center:
                                        height += (Width - Text.Value.Length * Config.Current.VGACompat * (int)(img.Width * textimagesscale)) / 2;
                                        break;                                    
                                }
                            }

                            
                            


                            // After each placement, x moves on by the scaled width, and the line
                            // height grows to the tallest scaled image seen on this line.
                            i.Move(height, width);
                            height += (int)(Config.Current.VGACompat * img.Width * textimagesscale);
                            currentheight = Math.Max(currentheight, (int)(Config.Current.VGACompat * img.Height * textimagesscale));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e + "");
                    }
                }
            }
        }

        /// <summary>
        /// Runs pTextChanged on the container's thread, since sources may raise Changed from
        /// another thread.
        /// </summary>
        public void TextChanged(ThrottleLibrary.Util.Changeable sender, ThrottleLibrary.Util.ThrottleChangedEventsArgs args)
        {
            if (GlobalContainer.InvokeRequired)
            {
                GlobalContainer.Invoke(new PlatformAPIs.VoidDelegate(pTextChanged));
            }
            else
            {
                pTextChanged();
            }
        }
        private void pTextChanged()
        {
            // An empty color expression leaves the current color in place.
            if (sTextColor != null && sTextColor.Length > 0)
            {
                textColor = Tools.getColorFromString(StateHelper.ReplaceSpecial(sTextColor) + "");
            }

            if (sTextFont != null)
            {
                // The previous font is disposed before a new one is built from the expression
                // evaluated again.
                textfont.Dispose();
                textfont = Tools.getFontFromString(StateHelper.ReplaceSpecial(sTextFont) + "");
            }

            
            // The images are rebuilt after the new value is set, because SetTextImages lays out
            // Text.Value.
            Text.Value = StateHelper.ReplaceSpecial(text) + "";
            SetTextImages();
            
            Text.TextColor = new SolidBrush(textColor);
            Text.TextFont = textfont;            

            // Repaints, then raises the TextChanged event with this element as the source.
            this.Invalidate();
            Events.RaiseEvent(ThrottleLibrary.Componentes.Events.Event.EventNames.TextChanged, this);
        }

        private void pLoadResources2()
        {
            // Preloads the font into OGLGraphics only when direct drawing is on and a font exists.
            if (GlobalSettings.UseDirectDraw && textfont != null)
            {
                OGLGraphics.GetFont(textfont);
            }

        }


        /// <summary>
        /// The font preload is run on the container's thread in the same way as TextChanged, and
        /// the base result is returned.
        /// </summary>
        public override bool LoadResources()
        {
            if (GlobalContainer.InvokeRequired)
            {
                GlobalContainer.Invoke(new ThrottleLibrary.Util.PageContainerWrapper.VoidDelegate(pLoadResources2));
            }
            else
            {
                pLoadResources2();
            }

            return base.LoadResources();
        }


    }
}
