using System.Drawing;

namespace EvroVio.UI
{
    /// <summary>
    /// A table of colours indexed by <see cref="SkinColors"/>; an entry never set reads
    /// <see cref="Color.Empty"/>.
    /// </summary>
    public class ColorTable
    {
        private Color[] _Colors = new Color[(int)SkinColors.TotalColorsCount];

        public Color this[SkinColors color]
        {
            get { return _Colors[(int)color]; }
            set { _Colors[(int)color] = value; }
        }
    }
}
