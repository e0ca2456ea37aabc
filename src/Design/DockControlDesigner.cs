using System.ComponentModel;
using System.Windows.Forms.Design;

namespace EvroVio.UI.Design
{
    /// <summary>
    /// Designer of a DockControl: a parent control designer, so that content can be dropped into a
    /// pane at design time.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DockControlDesigner : ParentControlDesigner
    {
    }
}
