/*
 * Layout engine with a shared Default instance. InitLayout keeps the base behavior, and Layout
 * always returns false, which tells Windows Forms that the container's parent needs no further
 * layout.
 */
using System.Windows.Forms;
using System.Windows.Forms.Layout;

namespace EvroVio.UI.Docking.Layout
{
    class CompactLayoutEngine : LayoutEngine
    {
        static public CompactLayoutEngine Default = new CompactLayoutEngine();
        
        public override void InitLayout(object child, BoundsSpecified specified)
        {
            base.InitLayout(child, specified);
        }

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            if (container is ICompactContainer)
            {
                ICompactContainer cc = container as ICompactContainer;
            }

            return false;
        }
    }
}
