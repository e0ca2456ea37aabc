using System.Drawing;

namespace EvroVio.Properties {
    
    /// <summary>
    /// The images that the dock selector draws, embedded in the assembly from the Resources folder
    /// (blank placeholders at the sizes the selector's geometry uses).
    /// </summary>
    internal static class Resources {
        
        private static Image _DockSel, _SelLeftSingle, _SelRightSingle, _SelTopSingle, _SelBottomSingle;
        
        internal static Image DockSel { get { return Load(ref _DockSel, "DockSel"); } }
        
        internal static Image SelLeftSingle { get { return Load(ref _SelLeftSingle, "SelLeftSingle"); } }
        
        internal static Image SelRightSingle { get { return Load(ref _SelRightSingle, "SelRightSingle"); } }
        
        internal static Image SelTopSingle { get { return Load(ref _SelTopSingle, "SelTopSingle"); } }
        
        internal static Image SelBottomSingle { get { return Load(ref _SelBottomSingle, "SelBottomSingle"); } }
        
        private static Image Load(ref Image image, string name) {
            if (image == null) {
                image = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("EvroVio.Resources." + name + ".png"));
            }
            return image;
        }
    }
}
