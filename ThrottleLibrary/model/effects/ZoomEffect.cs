/*
 * Shrinks the images inside a macro while it is pressed or selected, and restores them when it
 * leaves those states. The constructor subscribes to the macro's status changes. Entering Pressed
 * or Selected walks the macro's container tree, attaches a zoom transformation to each eligible
 * image and records it in Transformations. Leaving either state reverts and detaches the recorded
 * transformations still attached to their objects, then empties the list.
 */
using System;
using System.Collections.Generic;
using ThrottleLibrary.model.inst;

namespace ThrottleLibrary.model.effects
{
    class ZoomEffect
    {
        IMacro macro;
        public List<Transformation> Transformations = new List<Transformation>();

        public ZoomEffect(IMacro macro)
        {
            this.macro = macro;
            macro.StatusChanged +=new TLStatusChangedEventHandler(macro_StatusChanged);
                
        }

        /// <summary>
        /// Entering a pressed or selected state is checked before leaving one, so a
        /// Pressed-to-Selected change applies again; SetScale skips images that already carry a
        /// transformation, so none stacks.
        /// </summary>
        void macro_StatusChanged(RootObject sender, TLStatusChangedArgs args)
        {
            if (args.NewState == States.Pressed ||args.NewState == States.Selected )
            {                
                SetScale(macro);
            }
            else if (args.OldState == States.Pressed || args.OldState == States.Selected)
            {                
                ResetScale(macro);
            }
            
        }
        
        private void ResetScale(IMacro macro)
        {

            foreach (Transformation tr in Transformations)
            {
                // An object whose transformation was replaced after this effect set it is left
                // alone; only transformations still attached by this effect are reverted and
                // cleared.
                if (tr.Object.Transformation == tr)
                {
                    tr.RevertState();
                    tr.Object.Transformation = null;
                }
            }
            Transformations.Clear();
            
        }

        private void SetScale(IContainer parent)
        {
            foreach (RootObject o in parent.Items)
            {
                // Auto-sized images and images that already carry a transformation are skipped;
                // any container is searched in turn, whether or not it is an image.
                if (o is model.inst.Image && !o.AutoSize && o.Transformation == null )
                {
                    o.Transformation = new ZoomTransformation(o, macro.Skin.ClickedReduction);
                    Transformations.Add(o.Transformation);
                    o.Transformation.Apply();
                }
                if( o  is IContainer )
                {
                    SetScale(o as IContainer);
                }
            }
        }

    }
}
