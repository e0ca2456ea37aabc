using System;

namespace EvroVio.UI.Docking.Layout
{
    /// <summary>
    /// The CompactPosition is to describe a index path of sequence of ILayoutElement. The current structure can support
    /// a nested level of 32 (CompactPosition.MaxNestedLevel), and each element in the sequence has only 4 choices, 0x00
    /// (Left), 0x01 (Right), 0x02 (Top) or 0x03 (Bottom).
    /// 
    /// For example, if being root, then
    ///    { Value=0, Level=0 } means Left
    ///    { Value=1, Level=0 } means Right
    ///    { Value=2, Level=0 } means Top
    ///    { Value=3, Level=0 } means Bottom
    /// 
    /// If LeftPart of ILayoutElement is another ILayoutPane, then a path of {Level=1, Value=X (X has 2 bits only) and 0}
    /// means Left inner, X + 1 means Right inner, X + 2 means Top inner and X + 3 is bottom inner. For example, a path
    /// {Level=1, Value=1} means Left of ILayouOrientationPane then Right of inner pane.
    /// 
    /// Lastly, some invalid/meanful positions also defined, for example, CompactPosition.Self (Level=-1) means self
    /// CompactPosition.Invalid(Level=-2) means invalid position that cannot find any mapping.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverter(typeof(CompactPositionConverter))]
    public struct CompactPosition
    {
        /// <summary>
        /// Value equality on both fields, the same rule as Equals.
        /// </summary>
        public static bool operator ==(CompactPosition left, CompactPosition right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CompactPosition left, CompactPosition right)
        {
            return !left.Equals(right);
        }

        // Defining constants only
        internal const int MaxNestedLevel = 32;
        /// <summary>
        /// The choice values are 2-bit codes stored directly into Value, so they must stay within 0
        /// to 3.
        /// </summary>
        internal const ulong LeftValue = 0UL;
        internal const ulong RightValue = 1UL;
        internal const ulong TopValue = 2UL;
        internal const ulong BottomValue = 3UL;

        // Encoding of position, each 64 bit depicts 32 levels (2 bits for each left, right, top or bottom)
        private ulong _Pos;

        // Presenting how many levels for position depicts, it could be -1 if Self or -2 if Invalid
        private int _Level;

        /// <summary>
        /// The encoding of position, each 64 bit depicts 32 levels (2 bits for each left, right, top or bottom)
        /// </summary>
        public ulong Value
        {
            get
            {
                return _Pos;
            }
            internal set
            {
                _Pos = value;
            }
        }

        /// <summary>
        /// How many number of levels for position depicts, it could be -1 if Self or -2 if Invalid
        /// </summary>
        public int Level
        {
            get
            {
                return _Level;
            }
            internal set
            {
                _Level = value;
            }
        }

        /// <summary>
        /// Constructor for copying a given position
        /// </summary>
        /// <param name="position">Another postion to be copied</param>
        public CompactPosition(CompactPosition position)
        {
            _Pos = position._Pos;
            _Level = position._Level;
        }

        /// <summary>
        /// Constructor of building a position
        /// </summary>
        /// <param name="pos">Encoding of position, each 64 bit depicts 32 levels (2 bits for each left, right, top or bottom)</param>
        /// <param name="level">How many number of levels for position depicts, it could be -1 if Self or -2 if Invalid</param>
        public CompactPosition(ulong pos, int level)
        {
            // Nothing checks these values. Callers must keep pos within the bits that level uses.
            _Pos = pos;
            _Level = level;
        }

        /// <summary>
        /// Defining equality by defining <see cref="Object.Equals(object)"/>.
        /// </summary>
        /// <param name="obj">Another position to be compared for</param>
        /// <returns>True if both positions are equal</returns>
        public override bool Equals(object obj)
        {
            // A boxed CompactPosition is the only type that can compare equal. Null or any other
            // type gives false.
            if (obj is CompactPosition)
            {
                CompactPosition another = (CompactPosition)obj;
                // Both fields must match. Self, Invalid and None all have Value 0, so they are
                // told apart only by Level.
                if (another._Level == _Level && another._Pos == _Pos)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Return the hash code built from the components of the structure.
        /// </summary>
        /// <returns>Hash code built from the components of the structure.</returns>
        public override int GetHashCode()
        {
            // Folds the high and low 32 bits of the path together with the level, so paths that
            // differ only in their upper levels still tend to hash apart.
            return ((int)_Pos) ^ ((int)(_Pos >> MaxNestedLevel)) ^ _Level;
        }

        /// <summary>
        /// Returning a human readable string about this positional structure.
        /// </summary>
        /// <returns>A human readable string about this positional structure</returns>
        public override string ToString()
        {
            return "{Level=" + _Level + ",Value=" + _Pos + "}";
        }

        /// <summary>
        /// The four root positions are single choices at Level 0, one for each choice value.
        /// </summary>
        public static CompactPosition Left = new CompactPosition(LeftValue, 0);

        public static CompactPosition Right = new CompactPosition(RightValue, 0);

        public static CompactPosition Top = new CompactPosition(TopValue, 0);

        public static CompactPosition Bottom = new CompactPosition(BottomValue, 0);

        public static CompactPosition Self = new CompactPosition(0, -1);

        public static CompactPosition Invalid = new CompactPosition(0, -2);

        /// <summary>
        /// For handling default floating position.
        /// </summary>
        public static CompactPosition None = new CompactPosition(0, -MaxNestedLevel);

        /// <summary>
        /// Converting position to left relatively
        /// </summary>
        /// <returns>New converted position</returns>
        public CompactPosition ToLeft()
        {
            return ToPos(LeftValue);
        }

        /// <summary>
        /// Converting position to right relatively
        /// </summary>
        /// <returns>New converted position</returns>
        public CompactPosition ToRight()
        {
            return ToPos(RightValue);
        }

        /// <summary>
        /// Converting position to top relatively
        /// </summary>
        /// <returns>New converted position</returns>
        public CompactPosition ToTop()
        {
            return ToPos(TopValue);
        }

        /// <summary>
        /// Converting position to bottom relatively
        /// </summary>
        /// <returns>New converted position</returns>
        public CompactPosition ToBottom()
        {
            return ToPos(BottomValue);
        }

        /// <summary>
        /// Common logic for converting position
        /// </summary>
        /// <param name="pos">It has to be LeftValue, RightValue, TopValue or BottomValue (defined as 0x00, 0x01, 0x02, 0x03)</param>
        /// <returns>New converted position</returns>
        private CompactPosition ToPos(ulong pos)
        {
            // Works on a copy, so this position is never changed. Each To* call returns a new
            // value.
            CompactPosition newPosition = new CompactPosition(this);
            // Self (-1) steps to Level 0, so Self.ToRight() equals Right, {Value=1, Level=0}.
            newPosition._Level = newPosition._Level + 1;
            if (newPosition._Level > -1)
            {
                // Clear the two bits for the new level first, so the OR below replaces an earlier
                // choice instead of merging with it.
                newPosition._Pos = newPosition._Pos & ~(((ulong)0x03) << (newPosition._Level * 2));
                // Level n uses bits 2n and 2n+1. Right.ToTop() gives Value 1 | (2 << 4)... that
                // is, 1 | (2 << 2) = 9 at Level 1. Only levels 0 to 31 get their own bit pair
                // within the 64 bits.
                newPosition._Pos = newPosition._Pos | (pos << (newPosition._Level * 2));
            }
            else
            {
                // The old level was below -1 (Invalid, None or another negative level). The level
                // stays negative, so Value becomes just this one choice, with no path prefix.
                newPosition._Pos = pos;
            }
            return newPosition;
        }
    }
}
