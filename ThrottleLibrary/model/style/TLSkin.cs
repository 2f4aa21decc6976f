/*
 * Declares the look of rendered items: button and row backgrounds, fonts and colours for text and
 * icon captions, the selection image and its position. Subclasses supply the values; the static
 * helpers create and copy skins and always produce an OldSkinWrapper.
 */
using System.Drawing;
using ThrottleLibrary.Util;
using ThrottleLibrary.Util.Images;

namespace ThrottleLibrary.model.style
{
    public abstract class TLSkin
    {
        #region Abstract members

        public abstract ThrottleImage ButtonBack
        {
            get;
        }

        public abstract int ButtonBackMargin
        {
            get;
        }

        public abstract int ClickedReduction
        {
            get;
        }

        public abstract Font TextFont
        {
            get;
        }

        public abstract Color TextColor
        {
            get;
        }

        public abstract int IconTextSpacing
        {
            get;
        }

        public abstract int IconMaxText
        {
            get;
        }

        public abstract Font IconTextFont
        {
            get;
        }

        public abstract Color IconTextColor
        {
            get;
        }

        public abstract Color LineColor
        {
            get;
        }
       

        public abstract ThrottleImage SelImage
        {
            get;
        }

        public abstract Rectangle SelPos
        {
            get;
        }

        public abstract Image BackgroundImage
        {
            get;
        }

        public abstract ThrottleImage RowBackImage
        {
            get;
        }

        public abstract Image RowBackgroundImage
        {
            get;
        }

        public abstract bool IsBase
        {
            get;
        }
        #endregion

        #region Static members
        /// <summary>
        /// The root skin wraps null instead of a loaded skin.
        /// </summary>
        public static TLSkin GetRoot()
        {
            return new OldSkinWrapper(null);
        }

        /// <summary>
        /// The skin is looked up by name through Tools and wrapped.
        /// </summary>
        public static TLSkin GetSkin(string name)
        {
            return new OldSkinWrapper(Tools.GetSkin(name));
        }

        /// <summary>
        /// Only an OldSkinWrapper is copied, through its copy constructor with the selection flag.
        /// Any other skin comes back as the same instance, so changes to the result also change the
        /// source.
        /// </summary>
        public static TLSkin CloneSkin(TLSkin skin, bool InheritSelection)
        {
            if (skin is OldSkinWrapper)
            {
                return new OldSkinWrapper((OldSkinWrapper)skin, InheritSelection);
            }
            return skin;
        }
        #endregion
    }
}
