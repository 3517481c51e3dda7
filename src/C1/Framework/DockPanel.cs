using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Docks its children to its sides in the order they were added, as WinForms docks controls:
    /// each Top, Bottom, Left or Right child takes a strip of the space left by the children
    /// before it, and Fill (or None) children take the rest. Across its strip a docked child that
    /// sizes to its content is stretched; a fixed one is aligned by the style (centred by
    /// default). An automatic size is the size the docked children need.
    /// </summary>
    public class DockPanel : BasePanel
    {
        private readonly Dictionary<Element, DockStyle> _docks = new Dictionary<Element, DockStyle>();

        public DockPanel()
        {
        }

        /// <summary>
        /// Adds a child docked to a side.
        /// </summary>
        public void AddChild(Element element, DockStyle dock)
        {
            SetDock(element, dock);
            Children.Add(element);
        }

        /// <summary>
        /// How a child is docked (Fill when not set).
        /// </summary>
        public DockStyle GetDock(Element element)
        {
            DockStyle dock;
            return _docks.TryGetValue(element, out dock) ? dock : DockStyle.Fill;
        }

        public void SetDock(Element element, DockStyle dock)
        {
            _docks[element] = dock;
            SetDirty();
        }

        internal override void OnChildRemoved(Element child)
        {
            _docks.Remove(child);
            base.OnChildRemoved(child);
        }

        protected override void LayoutChildren(Graphics g)
        {
            ElementList children = Children;
            foreach (Element child in children)
            {
                if (child.Visible)
                {
                    child.Layout(g);
                }
            }

            // The needed size is built from the last child back to the first: each docked child
            // adds its strip to the space needed by the children after it.
            Size need = Size.Empty;
            for (int i = children.Count - 1; i >= 0; i--)
            {
                Element child = children[i];
                if (!child.Visible)
                {
                    continue;
                }
                // A height from the row (RowSized) or a width from the column (ColumnSized) is the
                // panel's to give, so it adds nothing to the need.
                int width = child.GetFlags(ElementFlags.ColumnSized) ? 0 : child.Width;
                int height = child.GetFlags(ElementFlags.RowSized) ? 0 : child.Height;
                switch (GetDock(child))
                {
                    case DockStyle.Left:
                    case DockStyle.Right:
                        need.Width += width;
                        need.Height = Math.Max(need.Height, height);
                        break;
                    case DockStyle.Top:
                    case DockStyle.Bottom:
                        need.Height += height;
                        need.Width = Math.Max(need.Width, width);
                        break;
                    default:
                        need.Width = Math.Max(need.Width, width);
                        need.Height = Math.Max(need.Height, height);
                        break;
                }
            }
            SizeToContent(g, false, need);

            Style rs = RenderStyle;
            Rectangle rest = ContentBounds;
            bool rtl = RightToLeft;
            foreach (Element child in children)
            {
                if (!child.Visible)
                {
                    continue;
                }
                DockStyle dock = GetDock(child);
                // Left and right swap in right-to-left layout.
                if (rtl && dock == DockStyle.Left)
                {
                    dock = DockStyle.Right;
                }
                else if (rtl && dock == DockStyle.Right)
                {
                    dock = DockStyle.Left;
                }
                Rectangle area;
                switch (dock)
                {
                    case DockStyle.Left:
                        area = new Rectangle(rest.X, rest.Y, Math.Min(child.Width, rest.Width), rest.Height);
                        rest.X += area.Width;
                        rest.Width -= area.Width;
                        PlaceDocked(g, child, area, rs, false);
                        break;
                    case DockStyle.Right:
                        area = new Rectangle(rest.Right - Math.Min(child.Width, rest.Width), rest.Y, Math.Min(child.Width, rest.Width), rest.Height);
                        rest.Width -= area.Width;
                        PlaceDocked(g, child, area, rs, false);
                        break;
                    case DockStyle.Top:
                        area = new Rectangle(rest.X, rest.Y, rest.Width, Math.Min(child.Height, rest.Height));
                        rest.Y += area.Height;
                        rest.Height -= area.Height;
                        PlaceDocked(g, child, area, rs, true);
                        break;
                    case DockStyle.Bottom:
                        area = new Rectangle(rest.X, rest.Bottom - Math.Min(child.Height, rest.Height), rest.Width, Math.Min(child.Height, rest.Height));
                        rest.Height -= area.Height;
                        PlaceDocked(g, child, area, rs, true);
                        break;
                    default:
                        FitChild(g, child, rest, Alignment.Stretch, true);
                        FitChild(g, child, rest, Alignment.Stretch, false);
                        break;
                }
            }
        }

        private static void PlaceDocked(Graphics g, Element child, Rectangle area, Style style, bool horizontal)
        {
            // Along the dock direction the child keeps its size; across it, it is stretched or
            // aligned.
            Alignment along = Alignment.Near;
            Alignment across = horizontal ? style.HorizontalAlignment : style.VerticalAlignment;
            if (across == Alignment.Default)
            {
                across = Alignment.Center;
            }
            FitChild(g, child, area, along, !horizontal);
            FitChild(g, child, area, across, horizontal);
        }

        /// <summary>
        /// The children are placed by <see cref="LayoutChildren"/>; no further alignment.
        /// </summary>
        protected override void AlignChildren(Graphics g)
        {
        }
    }
}
