/*
 * Builds a picture widget from an XML node, which may also be clickable. Init adds optional skin
 * layers and reads the path, exec and params attributes through Config.Solve. When exec is present
 * it wires a click Action, then scales the image to the widget height and widens the widget to
 * match. Icono_StatusChanged then shows the selection layer while the widget is pressed or
 * selected. The layers and the picture are only created in Init, so Init must run after
 * construction.
 */
using System;
using System.Xml;
using ThrottleLibrary.model.inst;
using ThrottleLibrary.Util;
using ThrottleLibrary.Componentes.Events;

namespace ThrottleLibrary.model.macros
{
    public class Picture : IMacro
    {
        /// <summary>
        /// Main picture layer. It is added to the widget last in Init, and only if nothing before
        /// that throws.
        /// </summary>
        private ThrottleLibrary.model.inst.Image Image = new ThrottleLibrary.model.inst.Image();
        /// <summary>
        /// Stays null when the skin has no SelImage; Icono_StatusChanged checks for that before
        /// using it.
        /// </summary>
        private ThrottleLibrary.model.inst.Image SelectionBackground;
        /// <summary>
        /// Always created and resized in Init, but only added to the widget when the skin has a
        /// ButtonBack image.
        /// </summary>
        private ThrottleLibrary.model.inst.Panel BackPanel = new ThrottleLibrary.model.inst.Panel();

        public Picture(System.Xml.XmlNode Node, ThrottleLibrary.Util.PageContainerWrapper GlobalContainer)
            :base(Node,GlobalContainer)
        {

        }

        public override void Init(ThrottleLibrary.Util.ListenerPool lp)
        {
            base.Init(lp);

            this.StatusChanged += new TLStatusChangedEventHandler(Icono_StatusChanged);

            if (Skin.SelImage != null)
            {
                this.SelectionBackground = new ThrottleLibrary.model.inst.Image();
                this.Add(this.SelectionBackground);
                this.SelectionBackground.Dock = ThrottleLibrary.model.Dock.Full;
                this.SelectionBackground.Picture = Skin.SelImage;
                this.SelectionBackground.Visible = false;
            }

            if (Skin.ButtonBack != null)
            {
                ThrottleLibrary.model.inst.Image AuxImage = new ThrottleLibrary.model.inst.Image();
                AuxImage.Dock = ThrottleLibrary.model.Dock.Full;
                AuxImage.Picture = Skin.ButtonBack;
                BackPanel.Add(AuxImage);
                this.Add(BackPanel);
            }


            try
            {
                System.String exec = null;
                System.String reqParams = "";

                // A missing path attribute throws here; the catch below logs it and the picture is
                // never added.
                System.String m_path = Tools.ParsePath(ThrottleLibrary.Util.Config.Solve(Node.Attributes["path"].InnerText));

                // Only an exec attribute makes the widget clickable; params without exec are read
                // but no Event is made from them.
                if (Node.Attributes["exec"] != null)
                {
                    this.Events.Clickable = true;
                    exec = ThrottleLibrary.Util.Config.Solve(Node.Attributes["exec"].InnerText);
                }
                if (Node.Attributes["params"] != null)
                {
                    reqParams = ThrottleLibrary.Util.Config.Solve(Node.Attributes["params"].InnerText);
                }

                if (exec != null)
                {
                    new ThrottleLibrary.Componentes.Events.Event(new ThrottleLibrary.Componentes.Events.Action(exec, reqParams), this.Events);
                }

                System.Drawing.Size size = Util.Imaging.getImageSize(m_path);

                int newWidth = this.Width;
                // Image height is the widget height minus the margin above and below. For example,
                // Height 60 and margin 5 give 50; a 200x100 image then gives aspect 2, newWidth
                // 100 and widget Width 110. If the result is not positive, the width stays as it
                // is.
                int newHeight = this.Height - (2 * Skin.ButtonBackMargin);
                if (newHeight > 0)
                {
                    float aspectRatio = (float)size.Width / size.Height;
                    newWidth = (int)(newHeight*aspectRatio);
                    this.Width = (newWidth + (2 * Skin.ButtonBackMargin));
                }

                Image.Picture = Util.Imaging.GetThumbnail(m_path, newWidth, newHeight);
                Image.Dock = ThrottleLibrary.model.Dock.None;
                Image.Anchor = ThrottleLibrary.model.Anchor.Center;

                BackPanel.Resize(this.Width, this.Height);
                this.Resize(this.Width, this.Height);

                this.Add(Image);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e + "", "Exception");
            }
        }

        private void Icono_StatusChanged(RootObject sender, TLStatusChangedArgs args)
        {
            bool action = (args.NewState == States.Pressed || args.NewState == States.Selected);

            if (SelectionBackground != null)
            {
                this.SelectionBackground.Visible = action;
            }
        }
    }
}
