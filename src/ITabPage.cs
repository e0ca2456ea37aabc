/*
 * A tab's page: a link back to its tab, its placement, its display area and its selection state.
 */
using System.Drawing;

namespace EvroVio.UI
{
    public interface ITabPage
    {
        ITab Tab { get; }

        Rectangle DisplayArea { get; }

        Point Location { get; set; }

        Size Size { get; set; }

        bool Selected { get; set; }
    }
}
