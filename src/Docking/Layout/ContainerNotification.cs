/*
 * Kinds of change a layout container reports: a container change or a position change.
 */
namespace EvroVio.UI.Docking.Layout
{
    public enum ContainerNotification
    {
        ContainerChanged,

        PositionChanged
    }
}
