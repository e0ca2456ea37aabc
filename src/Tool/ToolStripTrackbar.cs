using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace EvroVio.UI.Tool
{
    /// <summary>
    /// The designer offers this item only on tool strips and status strips, never on menus or
    /// context menus.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripTrackbar : ToolStripControlHost
    {
        private TrackBar _TrackBar;
        /// <summary>
        /// Handlers attach directly to the hosted TrackBar, so the sender they receive is the
        /// TrackBar rather than this item.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { _TrackBar.ValueChanged += value; }
            remove { _TrackBar.ValueChanged -= value; }
        }
        public int LargeChange
        {
            get { return _TrackBar.LargeChange; }
            set { _TrackBar.LargeChange = value; }
        }
        public int Minimum
        {
            get { return _TrackBar.Minimum; }
            set { _TrackBar.Minimum = value; }
        }
        public int Maximum
        {
            get { return _TrackBar.Maximum; }
            set { _TrackBar.Maximum = value; }
        }
        public int SmallChange
        {
            get { return _TrackBar.SmallChange; }
            set { _TrackBar.SmallChange = value; }
        }
        public int TickFrequency
        {
            get { return _TrackBar.TickFrequency; }
            set { _TrackBar.TickFrequency = value; }
        }
        public TickStyle TickStyle
        {
            get { return _TrackBar.TickStyle; }
            set { _TrackBar.TickStyle = value; }
        }
        /// <summary>
        /// Setting a value outside Minimum..Maximum is passed straight to the TrackBar, which
        /// rejects it.
        /// </summary>
        public int Value
        {
            get { return _TrackBar.Value; }
            set { _TrackBar.Value = value; }
        }
        public ToolStripTrackbar() :
            base(new TrackBar())
        {
            // The base constructor has already stored the TrackBar in Control, so this cast always
            // succeeds here.
            _TrackBar = Control as TrackBar;
            _TrackBar.TickStyle = TickStyle.None;
            // AutoSize is turned off so the strip's sizing, not the TrackBar's own height rule,
            // sets the item's bounds.
            _TrackBar.AutoSize = false;
        }
    }
}
