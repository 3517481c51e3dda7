using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Lays its children out in lines that wrap at the panel's current content size: across and
    /// then down (Orientation.Horizontal, the default), or down and then across
    /// (Orientation.Vertical). ChildSpacing separates the children in a line and the lines. Before
    /// the panel has a size, everything goes on one line.
    /// </summary>
    public class FlowPanel : BasePanel
    {
        private Orientation _orientation = Orientation.Horizontal;

        public FlowPanel()
        {
        }

        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    SetDirty();
                }
            }
        }

        protected override void LayoutChildren(Graphics g)
        {
            bool across = _orientation == Orientation.Horizontal;
            Rectangle bounds = ContentBounds;
            Size spacing = RenderStyle.ChildSpacing;
            int gap = across ? spacing.Width : spacing.Height;
            int lineGap = across ? spacing.Height : spacing.Width;
            int limit = across ? bounds.Width : bounds.Height;

            int pos = 0;
            int line = 0;
            int lineThickness = 0;
            int extent = 0;
            List<Element> current = new List<Element>();
            foreach (Element child in Children)
            {
                if (!child.Visible)
                {
                    continue;
                }
                child.Layout(g);
                int length = across ? child.Width : child.Height;
                int thickness = across ? child.Height : child.Width;
                // Wrap when the child would pass the end of a line that already holds a child.
                if (current.Count > 0 && limit > 0 && pos + length > limit)
                {
                    extent = Math.Max(extent, pos - gap);
                    line += lineThickness + lineGap;
                    pos = 0;
                    lineThickness = 0;
                    current.Clear();
                }
                child.SetFlags(ElementFlags.IsOffsetValid, true, false);
                child.Location = across ? new Point(bounds.X + pos, bounds.Y + line) : new Point(bounds.X + line, bounds.Y + pos);
                pos += length + gap;
                lineThickness = Math.Max(lineThickness, thickness);
                current.Add(child);
            }
            if (current.Count > 0)
            {
                extent = Math.Max(extent, pos - gap);
                line += lineThickness;
            }
            // Right to left keeps the width it wraps in, so the lines are mirrored to its right edge.
            SizeToContent(g, false, across ? new Size(RightToLeft && limit > 0 ? limit : extent, line) : new Size(line, extent));
            if (across && RightToLeft)
            {
                Rectangle content = ContentBounds;
                foreach (Element child in Children)
                {
                    if (child.Visible)
                    {
                        child.Left = content.X + content.Right - child.Left - child.Width;
                    }
                }
            }
        }

        /// <summary>
        /// The children are placed by <see cref="LayoutChildren"/>; no further alignment.
        /// </summary>
        protected override void AlignChildren(Graphics g)
        {
        }
    }
}
