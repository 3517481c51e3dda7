using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.Framework
{
    /// <summary>
    /// Radii of the four corners of an element's background and border. <see cref="Empty"/> means
    /// not set (the base style decides); <see cref="None"/> means square corners.
    /// </summary>
    public struct Corners
    {
        private const int DefaultRadius = 3;

        private readonly int _topLeft;
        private readonly int _topRight;
        private readonly int _bottomRight;
        private readonly int _bottomLeft;
        private readonly bool _isSet;

        public Corners(int topLeft, int topRight, int bottomRight, int bottomLeft)
        {
            _topLeft = topLeft;
            _topRight = topRight;
            _bottomRight = bottomRight;
            _bottomLeft = bottomLeft;
            _isSet = true;
        }

        /// <summary>
        /// Not set.
        /// </summary>
        public static readonly Corners Empty = new Corners();

        /// <summary>
        /// Square corners.
        /// </summary>
        public static readonly Corners None = new Corners(0, 0, 0, 0);

        /// <summary>
        /// All four corners rounded.
        /// </summary>
        public static readonly Corners Rounded = new Corners(DefaultRadius, DefaultRadius, DefaultRadius, DefaultRadius);

        /// <summary>
        /// Only the two bottom corners rounded.
        /// </summary>
        public static readonly Corners Bottom = new Corners(0, 0, DefaultRadius, DefaultRadius);

        public int TopLeft { get { return _topLeft; } }
        public int TopRight { get { return _topRight; } }
        public int BottomRight { get { return _bottomRight; } }
        public int BottomLeft { get { return _bottomLeft; } }

        /// <summary>
        /// True when the value is not set.
        /// </summary>
        public bool IsEmpty
        {
            get { return !_isSet; }
        }

        /// <summary>
        /// True when at least one corner is rounded.
        /// </summary>
        public bool IsRounded
        {
            get { return _topLeft > 0 || _topRight > 0 || _bottomRight > 0 || _bottomLeft > 0; }
        }

        /// <summary>
        /// Outline of a rectangle with these corners.
        /// </summary>
        public GraphicsPath GetPath(Rectangle rect)
        {
            GraphicsPath path = new GraphicsPath();
            AddCorner(path, rect.Left, rect.Top, _topLeft, 180);
            AddCorner(path, rect.Right - 1, rect.Top, _topRight, 270);
            AddCorner(path, rect.Right - 1, rect.Bottom - 1, _bottomRight, 0);
            AddCorner(path, rect.Left, rect.Bottom - 1, _bottomLeft, 90);
            path.CloseFigure();
            return path;
        }

        private static void AddCorner(GraphicsPath path, int x, int y, int radius, float startAngle)
        {
            if (radius <= 0)
            {
                path.AddLine(x, y, x, y);
                return;
            }
            int d = radius * 2;
            // The arc's box sits inside the rectangle at the given corner.
            int left = (startAngle == 180 || startAngle == 90) ? x : x - d;
            int top = (startAngle == 180 || startAngle == 270) ? y : y - d;
            path.AddArc(left, top, d, d, startAngle, 90);
        }

        public static bool operator ==(Corners a, Corners b)
        {
            return a._isSet == b._isSet && a._topLeft == b._topLeft && a._topRight == b._topRight
                && a._bottomRight == b._bottomRight && a._bottomLeft == b._bottomLeft;
        }

        public static bool operator !=(Corners a, Corners b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Corners && (Corners)obj == this;
        }

        public override int GetHashCode()
        {
            return _topLeft ^ (_topRight << 8) ^ (_bottomRight << 16) ^ (_bottomLeft << 24);
        }

        public override string ToString()
        {
            return _isSet ? string.Format("{0},{1},{2},{3}", _topLeft, _topRight, _bottomRight, _bottomLeft) : "Empty";
        }
    }
}
