using System;
using System.Drawing;

namespace C1.Framework
{
    /// <summary>
    /// Widths of the four sides of a frame (margins, border or padding), in pixels.
    /// </summary>
    public struct Thickness
    {
        private int _left;
        private int _top;
        private int _right;
        private int _bottom;

        /// <summary>
        /// The same width on all four sides.
        /// </summary>
        public Thickness(int all)
            : this(all, all, all, all)
        {
        }

        /// <summary>
        /// One width for the left and right sides and one for the top and bottom.
        /// </summary>
        public Thickness(int horizontal, int vertical)
            : this(horizontal, vertical, horizontal, vertical)
        {
        }

        public Thickness(int left, int top, int right, int bottom)
        {
            _left = left;
            _top = top;
            _right = right;
            _bottom = bottom;
        }

        /// <summary>
        /// No width on any side.
        /// </summary>
        public static readonly Thickness Empty = new Thickness(0);

        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public int Right
        {
            get { return _right; }
            set { _right = value; }
        }

        public int Bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }

        /// <summary>
        /// Left plus right.
        /// </summary>
        public int Width
        {
            get { return _left + _right; }
        }

        /// <summary>
        /// Top plus bottom.
        /// </summary>
        public int Height
        {
            get { return _top + _bottom; }
        }

        public bool IsEmpty
        {
            get { return _left == 0 && _top == 0 && _right == 0 && _bottom == 0; }
        }

        /// <summary>
        /// Grows a rectangle outwards by this thickness.
        /// </summary>
        public Rectangle Inflate(Rectangle rect)
        {
            return new Rectangle(rect.X - _left, rect.Y - _top, rect.Width + Width, rect.Height + Height);
        }

        /// <summary>
        /// Shrinks a rectangle inwards by this thickness; the size never goes below zero.
        /// </summary>
        public Rectangle Deflate(Rectangle rect)
        {
            return new Rectangle(rect.X + _left, rect.Y + _top,
                Math.Max(0, rect.Width - Width), Math.Max(0, rect.Height - Height));
        }

        public static bool operator ==(Thickness a, Thickness b)
        {
            return a._left == b._left && a._top == b._top && a._right == b._right && a._bottom == b._bottom;
        }

        public static bool operator !=(Thickness a, Thickness b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Thickness && (Thickness)obj == this;
        }

        public override int GetHashCode()
        {
            return _left ^ (_top << 8) ^ (_right << 16) ^ (_bottom << 24);
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", _left, _top, _right, _bottom);
        }
    }
}
