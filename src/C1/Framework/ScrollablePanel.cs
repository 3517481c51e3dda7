using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// A panel that shows its children through its content rectangle, moved by
    /// <see cref="ScrollPosition"/>: the children keep their natural size (one that sizes to its
    /// content is spread over the width), and only the part inside the content rectangle is drawn
    /// and hit.
    /// </summary>
    public class ScrollablePanel : BasePanel
    {
        private Point _scrollPosition;
        private Size _extent;

        public ScrollablePanel()
        {
        }

        /// <summary>
        /// How far the content is scrolled, as the content moves: from (0, 0) down to minus the
        /// content size less the visible size.
        /// </summary>
        public Point ScrollPosition
        {
            get { return new Point(-_scrollPosition.X, -_scrollPosition.Y); }
            set
            {
                Point p = Clamp(new Point(-value.X, -value.Y));
                if (p != _scrollPosition)
                {
                    _scrollPosition = p;
                    Control host = HostControl;
                    if (host != null)
                    {
                        host.Invalidate(GetBounds(null));
                    }
                }
            }
        }

        /// <summary>
        /// Size of the content (the children's extent) after layout.
        /// </summary>
        public Size ScrollSize
        {
            get { return _extent; }
        }

        internal override Point ChildOrigin
        {
            get { return new Point(-_scrollPosition.X, -_scrollPosition.Y); }
        }

        internal override bool ClipsChildren
        {
            get { return true; }
        }

        protected override void LayoutChildren(Graphics g)
        {
            Rectangle bounds = ContentBounds;
            Size content = Size.Empty;
            foreach (Element child in Children)
            {
                if (child.Visible)
                {
                    child.Layout(g);
                    child.SetFlags(ElementFlags.IsOffsetValid, true, false);
                    child.Location = bounds.Location;
                    content.Width = Math.Max(content.Width, child.Width);
                    content.Height = Math.Max(content.Height, child.Height);
                }
            }
            SizeToContent(g, false, content);
            bounds = ContentBounds;
            Alignment alignment = RenderStyle.HorizontalAlignment;
            _extent = Size.Empty;
            foreach (Element child in Children)
            {
                if (child.Visible)
                {
                    if (child.Width < bounds.Width)
                    {
                        FitChild(g, child, bounds, alignment, true);
                    }
                    _extent.Width = Math.Max(_extent.Width, child.Left + child.Width - bounds.X);
                    _extent.Height = Math.Max(_extent.Height, child.Top + child.Height - bounds.Y);
                }
            }
            _scrollPosition = Clamp(_scrollPosition);
        }

        protected override void AlignChildren(Graphics g)
        {
        }

        protected override void RenderChildren(Graphics g, Rectangle clip)
        {
            Rectangle view = RenderStyle.Deflate(GetBounds(null));
            view.Intersect(clip);
            if (view.IsEmpty)
            {
                return;
            }
            GraphicsState state = g.Save();
            g.SetClip(view, CombineMode.Intersect);
            base.RenderChildren(g, view);
            g.Restore(state);
        }

        /// <summary>
        /// Scrolls the least needed to show a rectangle given relative to this panel's origin as
        /// currently shown (as returned by GetBounds(panel) for a descendant).
        /// </summary>
        public void ScrollIntoView(Rectangle rect)
        {
            Rectangle view = ContentBounds;
            int dx = 0;
            int dy = 0;
            if (rect.Right > view.Right)
            {
                dx = rect.Right - view.Right;
            }
            if (rect.Left - dx < view.Left)
            {
                dx = rect.Left - view.Left;
            }
            if (rect.Bottom > view.Bottom)
            {
                dy = rect.Bottom - view.Bottom;
            }
            if (rect.Top - dy < view.Top)
            {
                dy = rect.Top - view.Top;
            }
            ScrollPosition = new Point(-_scrollPosition.X - dx, -_scrollPosition.Y - dy);
        }

        /// <summary>
        /// Scrolls the least needed to show a descendant element.
        /// </summary>
        public void ScrollIntoView(Element element)
        {
            ScrollIntoView(element.GetBounds(this));
        }

        private Point Clamp(Point p)
        {
            Rectangle view = ContentBounds;
            int maxX = Math.Max(0, _extent.Width - view.Width);
            int maxY = Math.Max(0, _extent.Height - view.Height);
            return new Point(Math.Max(0, Math.Min(p.X, maxX)), Math.Max(0, Math.Min(p.Y, maxY)));
        }
    }
}
