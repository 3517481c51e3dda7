using System;
using System.Drawing;

namespace C1.Framework
{
    /// <summary>
    /// Base of the elements that lay out children: <see cref="Layout"/> runs
    /// <see cref="Element.LayoutChildren"/> (which places the children and sizes the panel) and
    /// then <see cref="AlignChildren"/> (which aligns them in the content rectangle by the style's
    /// alignments).
    /// </summary>
    /// <remarks>
    /// Alignment of a child that is alone on an axis: Near and Far keep its size; Middle centres
    /// it; Center centres it too, but a child that sizes to its content is spread over the whole
    /// space (as with Default); Stretch always spreads it.
    /// </remarks>
    public class BasePanel : Element
    {
        [ThreadStatic]
        private static Graphics _measureGraphics;

        public BasePanel()
        {
        }

        public override void Layout(Graphics g)
        {
            if (IsDirty)
            {
                LayoutChildren(g);
                AlignChildren(g);
                SetDirty(false);
            }
        }

        /// <summary>
        /// Lays out the visible children, places them at the content origin and sizes the panel
        /// to the largest.
        /// </summary>
        protected override void LayoutChildren(Graphics g)
        {
            Rectangle bounds = ContentBounds;
            Size content = Size.Empty;
            foreach (Element child in Children)
            {
                if (child.Visible)
                {
                    child.Layout(g);
                    child.Location = bounds.Location;
                    content.Width = Math.Max(content.Width, child.Width);
                    content.Height = Math.Max(content.Height, child.Height);
                }
            }
            SizeToContent(g, false, content);
        }

        /// <summary>
        /// Aligns each child on its own, horizontally and vertically, by the render style.
        /// </summary>
        protected virtual void AlignChildren(Graphics g)
        {
            if (!HasChildren)
            {
                return;
            }
            Style rs = RenderStyle;
            Rectangle bounds = ContentBounds;
            for (int i = 0; i < Children.Count; i++)
            {
                AlignHorizontally(bounds, rs.HorizontalAlignment, i, 1);
                AlignVertically(bounds, rs.VerticalAlignment, i, 1);
            }
        }

        /// <summary>
        /// Moves the visible children from <paramref name="start"/> to
        /// <paramref name="start"/> + <paramref name="count"/> - 1 horizontally as one block, so
        /// that the block is aligned in <paramref name="bounds"/>; a single child may be spread
        /// over the width (see the class remarks).
        /// </summary>
        protected void AlignHorizontally(Rectangle bounds, Alignment alignment, int start, int count)
        {
            AlignBlock(bounds, alignment, start, count, true);
        }

        /// <summary>
        /// As <see cref="AlignHorizontally"/>, vertically.
        /// </summary>
        protected void AlignVertically(Rectangle bounds, Alignment alignment, int start, int count)
        {
            AlignBlock(bounds, alignment, start, count, false);
        }

        private void AlignBlock(Rectangle bounds, Alignment alignment, int start, int count, bool horizontal)
        {
            ElementList children = Children;
            int end = Math.Min(children.Count, start + count);
            int first = int.MaxValue;
            int last = int.MinValue;
            int visible = 0;
            Element single = null;
            for (int i = start; i < end; i++)
            {
                Element child = children[i];
                if (child.Visible)
                {
                    first = Math.Min(first, horizontal ? child.Left : child.Top);
                    last = Math.Max(last, horizontal ? child.Left + child.Width : child.Top + child.Height);
                    visible++;
                    single = child;
                }
            }
            if (visible == 0)
            {
                return;
            }
            if (visible == 1)
            {
                FitChild(MeasureGraphics, single, bounds, alignment, horizontal);
                return;
            }
            int space = horizontal ? bounds.Width : bounds.Height;
            int origin = horizontal ? bounds.X : bounds.Y;
            int shift = origin + AlignOffset(alignment, space - (last - first)) - first;
            if (shift == 0 || alignment == Alignment.Default || alignment == Alignment.Stretch)
            {
                return;
            }
            for (int i = start; i < end; i++)
            {
                Element child = children[i];
                if (child.Visible)
                {
                    child.Location = horizontal ? new Point(child.Left + shift, child.Top) : new Point(child.Left, child.Top + shift);
                }
            }
        }

        /// <summary>
        /// Places one child on one axis of an area: spread over it (Stretch, or Default and
        /// Center for a child that sizes to its content), else aligned in it with its own size.
        /// </summary>
        internal static void FitChild(Graphics g, Element child, Rectangle area, Alignment alignment, bool horizontal)
        {
            bool auto = horizontal ? child.AutoWidth : child.AutoHeight;
            bool spread = alignment == Alignment.Stretch
                || (auto && (alignment == Alignment.Default || alignment == Alignment.Center));
            int space = horizontal ? area.Width : area.Height;
            if (spread)
            {
                int size = horizontal ? child.Width : child.Height;
                if (size != space)
                {
                    if (horizontal)
                    {
                        child.SetSize(space, child.Height);
                    }
                    else
                    {
                        child.SetSize(child.Width, space);
                    }
                    child.RelayoutInPlace(g);
                    // Measured again from its content at the parent's next layout, not at this
                    // spread size.
                    child.SetFlags(ElementFlags.Dirty, true, false);
                }
            }
            int own = horizontal ? child.Width : child.Height;
            int pos = (horizontal ? area.X : area.Y) + (spread ? 0 : AlignOffset(alignment, space - own));
            child.SetFlags(ElementFlags.IsOffsetValid, true, false);
            child.Location = horizontal ? new Point(pos, child.Top) : new Point(child.Left, pos);
        }

        /// <summary>
        /// Lays the visible children out in a line (across when <paramref name="horizontal"/>,
        /// else down) from the content origin, with the style's child spacing between them (none
        /// after a child of zero length), and sizes the panel to the line.
        /// </summary>
        internal void LayoutLine(Graphics g, bool horizontal)
        {
            Rectangle bounds = ContentBounds;
            Size spacing = RenderStyle.ChildSpacing;
            int gap = horizontal ? spacing.Width : spacing.Height;
            int pos = 0;
            int cross = 0;
            bool any = false;
            foreach (Element child in Children)
            {
                if (!child.Visible)
                {
                    continue;
                }
                child.Layout(g);
                child.SetFlags(ElementFlags.IsOffsetValid, true, false);
                int length = horizontal ? child.Width : child.Height;
                child.Location = horizontal ? new Point(bounds.X + pos, bounds.Y) : new Point(bounds.X, bounds.Y + pos);
                if (length > 0)
                {
                    pos += length + gap;
                    any = true;
                }
                cross = Math.Max(cross, horizontal ? child.Height : child.Width);
            }
            if (any)
            {
                pos -= gap;
            }
            SizeToContent(g, false, horizontal ? new Size(pos, cross) : new Size(cross, pos));
        }

        /// <summary>
        /// Aligns a line laid out by <see cref="LayoutLine"/>: the whole line along its direction,
        /// each child across it; in right-to-left layout a line across is then mirrored in the
        /// panel's width, so that it runs from the right and its padding and alignment swap sides.
        /// </summary>
        internal void AlignLine(bool horizontal)
        {
            if (!HasChildren)
            {
                return;
            }
            Style rs = RenderStyle;
            Rectangle bounds = ContentBounds;
            int count = Children.Count;
            if (horizontal)
            {
                AlignHorizontally(bounds, rs.HorizontalAlignment, 0, count);
                for (int i = 0; i < count; i++)
                {
                    AlignVertically(bounds, rs.VerticalAlignment, i, 1);
                    if (RightToLeft && Children[i].Visible)
                    {
                        Children[i].Left = Width - Children[i].Left - Children[i].Width;
                    }
                }
            }
            else
            {
                AlignVertically(bounds, rs.VerticalAlignment, 0, count);
                for (int i = 0; i < count; i++)
                {
                    AlignHorizontally(bounds, rs.HorizontalAlignment, i, 1);
                }
            }
        }

        /// <summary>
        /// A graphics for measuring text when a layout step has none at hand.
        /// </summary>
        internal static Graphics MeasureGraphics
        {
            get
            {
                if (_measureGraphics == null)
                {
                    _measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
                }
                return _measureGraphics;
            }
        }
    }
}
