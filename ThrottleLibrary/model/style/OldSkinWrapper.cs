/*
 * Exposes a Skin through TLSkin by returning the wrapped skin's matching field from each property.
 * A null skin falls back to the configuration's current skin. The copy constructor shares the same
 * skin and can switch off the selection image, which stays off once any wrapper in a chain of
 * copies disables it. IsBase reports whether the wrapped skin is the configuration's current skin.
 */
using ThrottleLibrary.Util;
using System.Drawing;
using ThrottleLibrary.Util.Images;
namespace ThrottleLibrary.model.style
{
    class OldSkinWrapper : TLSkin
    {
        Skin wrap;

        bool InheritSelection = true;
        
        public OldSkinWrapper(OldSkinWrapper olw, bool InheritSelection)
        {
            wrap = olw.wrap;
            // The flags combine with AND: copying a wrapper whose flag is false gives false even
            // when true is passed.
            this.InheritSelection = InheritSelection && olw.InheritSelection;
        }

        public OldSkinWrapper(Skin skin)
        {
            if (skin == null)
            {
                skin = ThrottleLibrary.Util.Config.Current.skin;
            }
            
            wrap = skin;
        }

        public override ThrottleImage ButtonBack
        {
            get { return wrap.buttonback; }
        }

        public override int ButtonBackMargin
        {
            get { return wrap.buttonbackmargin; }
        }

        public override int ClickedReduction
        {
            get { return wrap.clickedreduction; }
        }

       
        public override Font TextFont
        {
            get { return wrap.textfont; }
        }

        public override Color TextColor
        {
            get { return wrap.textColor; }
        }

        public override int IconTextSpacing
        {
            get { return wrap.icontextSpacing; }
        }

        public override int IconMaxText
        {
            get { return wrap.iconmaxtext; }
        }

        public override Font IconTextFont
        {
            get { return wrap.icontextfont; }
        }

        public override Color IconTextColor
        {
            get { return wrap.icontextColor; }
        }

        public override Color LineColor
        {
            get { return wrap.lineColor; }
        }
        public override ThrottleImage SelImage
        {
            get
            {
                // Without inherited selection SelImage is null, while SelPos still returns the
                // skin's value.
                if (!InheritSelection)
                {
                    return null;
                }
                return wrap.selImage;
            }
        }
        public override Rectangle SelPos
        {
            get { return wrap.selpos; }
        }

        public override Image BackgroundImage
        {
            get { return wrap.backgroundImage; }
        }

        public override ThrottleImage RowBackImage
        {
            get { return wrap.rowbackimage; }
        }

        public override Image RowBackgroundImage
        {
            get { return wrap.rowbackgroundImage; }
        }

        public override bool IsBase
        {
            // A reference comparison made on each read, so the result follows any replacement of
            // the configuration's skin.
            get { return wrap == ThrottleLibrary.Util.Config.Current.skin; }
        }
    }
}
