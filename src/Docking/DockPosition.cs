using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using EvroVio.UI.Docking.Layout;

namespace EvroVio.UI.Docking
{
    /// <summary>
    /// Serializable wrapper around a CompactPosition. Equality and hashing follow the wrapped
    /// position, so instances with the same value and level compare equal.
    /// </summary>
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [TypeConverter(typeof(DockPositionConverter))]
    public class DockPosition
    {
        public DockPosition()
            : this(CompactPosition.Self) { }
        public DockPosition(CompactPosition position)
        {
            SetPosition(position);
        }
        public DockPosition(ulong pos, int level)
        {
            SetPosition(new CompactPosition(pos, level));
        }

        internal CompactPosition GetPosition()
        {
            return _CompactPositon;
        }
        internal void SetPosition(CompactPosition position)
        {
            _CompactPositon = position;
        }

        private CompactPosition _CompactPositon;

        #region Access to Static ones...

        public ulong Value
        {
            get { return _CompactPositon.Value; }
        }

        public int Level
        {
            get { return _CompactPositon.Level; }
        }

        public override bool Equals(object obj)
        {
            return (
                obj is DockPosition && _CompactPositon.Equals(((DockPosition)obj)._CompactPositon) == true );
        }

        public override int GetHashCode()
        {
            return _CompactPositon.GetHashCode();
        }

        public override string ToString()
        {
            return _CompactPositon.ToString();
        }

        /// <summary>
        /// The To methods replace the wrapped value with the result from CompactPosition; this
        /// object changes in place.
        /// </summary>
        public void ToLeft()
        {
            _CompactPositon = _CompactPositon.ToLeft();
        }

        public void ToRight()
        {
            _CompactPositon = _CompactPositon.ToRight();
        }

        public void ToTop()
        {
            _CompactPositon = _CompactPositon.ToTop();
        }

        public void ToBottom()
        {
            _CompactPositon = _CompactPositon.ToBottom();
        }

        /// <summary>
        /// These shared instances are public mutable fields. Calling a To method on one changes it
        /// for every user.
        /// </summary>
        public static DockPosition Left =
            new DockPosition(CompactPosition.Left);
        public static DockPosition Right =
            new DockPosition(CompactPosition.Right);
        public static DockPosition Top =
            new DockPosition(CompactPosition.Top);
        public static DockPosition Bottom =
            new DockPosition(CompactPosition.Bottom);
        public static DockPosition Self =
            new DockPosition(CompactPosition.Self);
        public static DockPosition Invalid =
            new DockPosition(CompactPosition.Invalid);
        public static DockPosition None =
            new DockPosition(CompactPosition.None);

        #endregion
    }
}
