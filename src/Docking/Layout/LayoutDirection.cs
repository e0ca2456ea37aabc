/*
 * Axis along which a container splits its first and second panels.
 */
namespace EvroVio.UI.Docking.Layout
{
    public enum LayoutDirection
    {
        None,

        Horizontal,

        Vertical
    }
}
