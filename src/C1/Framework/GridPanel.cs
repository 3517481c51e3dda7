using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Lays elements out in a grid of rows and columns. Each row is a <see cref="GridRow"/>
    /// element (a child of the panel) holding the elements of its cells; <c>panel[row, col]</c>
    /// gives a cell, whose Element, RowSpan and ColSpan can be set. Rows and columns are sized to
    /// their cells when automatic (the default) or take the size set on them; ChildSpacing
    /// separates them. A cell element that sizes to its content is spread over its cell unless the
    /// style aligns it.
    /// </summary>
    public class GridPanel : BasePanel
    {
        private readonly GridColumnCollection _columns;
        private bool _uniformColumnWidths;
        private bool _showFocusRectangle = true;

        public GridPanel()
        {
            _columns = new GridColumnCollection(this);
        }

        /// <summary>
        /// Creates a grid with the given numbers of rows and columns.
        /// </summary>
        public GridPanel(int rows, int columns)
            : this()
        {
            for (int i = 0; i < columns; i++)
            {
                _columns.Add(new GridColumn());
            }
            for (int i = 0; i < rows; i++)
            {
                Children.Add(new GridRow());
            }
        }

        /// <summary>
        /// The rows (the panel's children).
        /// </summary>
        public ElementList Rows
        {
            get { return Children; }
        }

        public Collection<GridColumn> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// The cell at a row and a column.
        /// </summary>
        public GridCell this[int row, int column]
        {
            get { return ((GridRow)Rows[row]).GetCell(column); }
        }

        /// <summary>
        /// When true, every automatic column takes the width of the widest one.
        /// </summary>
        public bool UniformColumnWidths
        {
            get { return _uniformColumnWidths; }
            set
            {
                _uniformColumnWidths = value;
                SetDirty();
            }
        }

        /// <summary>
        /// When true, a focus rectangle is drawn inside the panel while it has the focus.
        /// </summary>
        public bool ShowFocusRectangle
        {
            get { return _showFocusRectangle; }
            set
            {
                _showFocusRectangle = value;
                Invalidate();
            }
        }

        protected override void LayoutChildren(Graphics g)
        {
            ElementList rows = Rows;
            int columnCount = _columns.Count;
            Size spacing = RenderStyle.ChildSpacing;

            // Measure the cells.
            foreach (GridRow row in rows)
            {
                foreach (GridCell cell in row.Cells)
                {
                    if (cell.Element != null && cell.Element.Visible)
                    {
                        cell.Element.Layout(g);
                    }
                }
            }

            // Column widths: automatic columns take their widest single-column cell, then grow
            // (the last automatic one of the span) for cells spanning several columns.
            int[] widths = new int[columnCount];
            for (int c = 0; c < columnCount; c++)
            {
                widths[c] = _columns[c].AutoWidth ? 0 : _columns[c].Width;
            }
            foreach (GridRow row in rows)
            {
                if (!row.Visible)
                {
                    continue;
                }
                foreach (GridCell cell in row.Cells)
                {
                    if (cell.IsShown && cell.Column < columnCount && ClampSpan(cell.Column, cell.ColSpan, columnCount) == 1
                        && _columns[cell.Column].AutoWidth)
                    {
                        widths[cell.Column] = Math.Max(widths[cell.Column], cell.Element.Width);
                    }
                }
            }
            foreach (GridRow row in rows)
            {
                if (!row.Visible)
                {
                    continue;
                }
                foreach (GridCell cell in row.Cells)
                {
                    int span = cell.Column < columnCount ? ClampSpan(cell.Column, cell.ColSpan, columnCount) : 0;
                    if (cell.IsShown && span > 1)
                    {
                        int have = Sum(widths, cell.Column, span) + spacing.Width * (span - 1);
                        int last = LastAuto(cell.Column, span);
                        if (have < cell.Element.Width && last >= 0)
                        {
                            widths[last] += cell.Element.Width - have;
                        }
                    }
                }
            }
            if (_uniformColumnWidths)
            {
                int max = 0;
                for (int c = 0; c < columnCount; c++)
                {
                    if (_columns[c].AutoWidth)
                    {
                        max = Math.Max(max, widths[c]);
                    }
                }
                for (int c = 0; c < columnCount; c++)
                {
                    if (_columns[c].AutoWidth)
                    {
                        widths[c] = max;
                    }
                }
            }

            // Row heights: automatic rows take their tallest single-row cell; a hidden row or an
            // automatic row with no shown cell takes no space.
            int rowCount = rows.Count;
            int[] heights = new int[rowCount];
            bool[] shown = new bool[rowCount];
            for (int r = 0; r < rowCount; r++)
            {
                GridRow row = (GridRow)rows[r];
                shown[r] = row.Visible;
                if (!row.Visible)
                {
                    continue;
                }
                if (!row.AutoHeight)
                {
                    heights[r] = row.Height;
                    continue;
                }
                bool any = false;
                foreach (GridCell cell in row.Cells)
                {
                    if (cell.IsShown)
                    {
                        any = true;
                        if (ClampSpan(r, cell.RowSpan, rowCount) == 1)
                        {
                            heights[r] = Math.Max(heights[r], cell.Element.Height);
                        }
                    }
                }
                shown[r] = any;
            }
            for (int r = 0; r < rowCount; r++)
            {
                GridRow row = (GridRow)rows[r];
                foreach (GridCell cell in row.Cells)
                {
                    int span = ClampSpan(r, cell.RowSpan, rowCount);
                    if (shown[r] && cell.IsShown && span > 1)
                    {
                        int have = Sum(heights, r, span) + spacing.Height * (span - 1);
                        int last = r + span - 1;
                        if (have < cell.Element.Height && ((GridRow)rows[last]).AutoHeight)
                        {
                            heights[last] += cell.Element.Height - have;
                        }
                    }
                }
            }

            // Positions.
            Rectangle bounds = ContentBounds;
            int x = 0;
            for (int c = 0; c < columnCount; c++)
            {
                _columns[c].SetLayout(bounds.X + x, widths[c]);
                x += widths[c] + (c < columnCount - 1 ? spacing.Width : 0);
            }
            int totalWidth = x;
            int y = 0;
            int totalHeight = 0;
            for (int r = 0; r < rowCount; r++)
            {
                GridRow row = (GridRow)rows[r];
                row.SetFlags(ElementFlags.IsOffsetValid, true, false);
                row.Location = new Point(bounds.X, bounds.Y + y);
                row.SetSize(totalWidth, shown[r] ? heights[r] : 0);
                if (shown[r])
                {
                    totalHeight = y + heights[r];
                    y += heights[r] + spacing.Height;
                }
            }
            SizeToContent(g, false, new Size(totalWidth, totalHeight));

            // Place the cell elements in their cells (relative to their row).
            Style rs = RenderStyle;
            bool rtl = RightToLeft;
            Rectangle content = ContentBounds;
            for (int r = 0; r < rowCount; r++)
            {
                GridRow row = (GridRow)rows[r];
                foreach (GridCell cell in row.Cells)
                {
                    if (!cell.IsShown || cell.Column >= columnCount)
                    {
                        continue;
                    }
                    int colSpan = ClampSpan(cell.Column, cell.ColSpan, columnCount);
                    int rowSpan = ClampSpan(r, cell.RowSpan, rowCount);
                    GridColumn first = _columns[cell.Column];
                    GridColumn last = _columns[cell.Column + colSpan - 1];
                    int left = first.Left;
                    int width = last.Left + last.Width - first.Left;
                    if (rtl)
                    {
                        left = content.X + content.Right - (left + width);
                    }
                    int height = 0;
                    for (int i = r; i < r + rowSpan; i++)
                    {
                        if (shown[i])
                        {
                            height = rows[i].Top + rows[i].Height - row.Top;
                        }
                    }
                    Rectangle area = new Rectangle(left - row.Left, 0, width, height);
                    FitChild(g, cell.Element, area, rs.HorizontalAlignment, true);
                    FitChild(g, cell.Element, area, rs.VerticalAlignment, false);
                }
                row.SetDirty(false);
            }
        }

        /// <summary>
        /// The cells are placed by <see cref="LayoutChildren"/>; no further alignment.
        /// </summary>
        protected override void AlignChildren(Graphics g)
        {
        }

        public override void Render(Graphics g, Rectangle clip)
        {
            base.Render(g, clip);
            if (_showFocusRectangle && Focused && Visible)
            {
                Rectangle r = RenderStyle.Deflate(GetBounds(null));
                r.Inflate(-1, -1);
                ControlPaint.DrawFocusRectangle(g, r);
            }
        }

        private static int ClampSpan(int start, int span, int count)
        {
            return Math.Max(1, Math.Min(span, count - start));
        }

        private static int Sum(int[] values, int start, int count)
        {
            int sum = 0;
            for (int i = start; i < start + count && i < values.Length; i++)
            {
                sum += values[i];
            }
            return sum;
        }

        private int LastAuto(int start, int count)
        {
            for (int i = start + count - 1; i >= start; i--)
            {
                if (_columns[i].AutoWidth)
                {
                    return i;
                }
            }
            return -1;
        }

        private class GridColumnCollection : Collection<GridColumn>
        {
            private readonly GridPanel _owner;

            internal GridColumnCollection(GridPanel owner)
            {
                _owner = owner;
            }

            protected override void InsertItem(int index, GridColumn item)
            {
                item.Owner = _owner;
                base.InsertItem(index, item);
                _owner.SetDirty();
            }

            protected override void SetItem(int index, GridColumn item)
            {
                item.Owner = _owner;
                base.SetItem(index, item);
                _owner.SetDirty();
            }

            protected override void RemoveItem(int index)
            {
                this[index].Owner = null;
                base.RemoveItem(index);
                _owner.SetDirty();
            }

            protected override void ClearItems()
            {
                foreach (GridColumn column in this)
                {
                    column.Owner = null;
                }
                base.ClearItems();
                _owner.SetDirty();
            }
        }
    }

    /// <summary>
    /// A column of a <see cref="GridPanel"/>: its width is automatic (measured from its cells, the
    /// default) until a width is set.
    /// </summary>
    public class GridColumn
    {
        private int _left;
        private int _width;
        private bool _autoWidth = true;

        public GridColumn()
        {
        }

        internal GridPanel Owner { get; set; }

        /// <summary>
        /// Left edge relative to the grid's origin, after layout.
        /// </summary>
        public int Left
        {
            get { return _left; }
        }

        /// <summary>
        /// Width of the column; setting it fixes the width.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set
            {
                _width = Math.Max(0, value);
                _autoWidth = false;
                Changed();
            }
        }

        /// <summary>
        /// True when the width is measured from the cells.
        /// </summary>
        public bool AutoWidth
        {
            get { return _autoWidth; }
            set
            {
                _autoWidth = value;
                Changed();
            }
        }

        internal void SetLayout(int left, int width)
        {
            _left = left;
            _width = width;
        }

        private void Changed()
        {
            if (Owner != null)
            {
                Owner.SetDirty();
            }
        }
    }

    /// <summary>
    /// A row of a <see cref="GridPanel"/>: an element whose children are the elements of its
    /// cells. Its height is automatic until a height is set; hiding it hides its cells.
    /// </summary>
    public class GridRow : Element
    {
        private readonly System.Collections.Generic.List<GridCell> _cells = new System.Collections.Generic.List<GridCell>();

        public GridRow()
        {
        }

        /// <summary>
        /// The cells created so far, in column order.
        /// </summary>
        internal System.Collections.Generic.IEnumerable<GridCell> Cells
        {
            get { return _cells; }
        }

        internal GridCell GetCell(int column)
        {
            foreach (GridCell cell in _cells)
            {
                if (cell.Column == column)
                {
                    return cell;
                }
            }
            GridCell created = new GridCell(this, column);
            int index = 0;
            while (index < _cells.Count && _cells[index].Column < column)
            {
                index++;
            }
            _cells.Insert(index, created);
            return created;
        }

        internal override void OnChildRemoved(Element child)
        {
            foreach (GridCell cell in _cells)
            {
                if (cell.Element == child)
                {
                    cell.ClearElement();
                }
            }
            base.OnChildRemoved(child);
        }

        /// <summary>
        /// The grid lays the cells out; a row has no layout of its own.
        /// </summary>
        public override void Layout(Graphics g)
        {
            SetDirty(false);
        }
    }

    /// <summary>
    /// A cell of a <see cref="GridPanel"/>: the element shown in it and how many rows and columns
    /// it spans.
    /// </summary>
    public class GridCell
    {
        private readonly GridRow _row;
        private readonly int _column;
        private Element _element;
        private int _rowSpan = 1;
        private int _colSpan = 1;

        internal GridCell(GridRow row, int column)
        {
            _row = row;
            _column = column;
        }

        internal int Column
        {
            get { return _column; }
        }

        /// <summary>
        /// The element in the cell (it becomes a child of the row), or null.
        /// </summary>
        public Element Element
        {
            get { return _element; }
            set
            {
                if (_element == value)
                {
                    return;
                }
                Element old = _element;
                _element = null;
                if (old != null && old.Parent == _row)
                {
                    _row.Children.Remove(old);
                }
                _element = value;
                if (value != null)
                {
                    _row.Children.Add(value);
                }
            }
        }

        public int RowSpan
        {
            get { return _rowSpan; }
            set
            {
                _rowSpan = Math.Max(1, value);
                _row.SetDirty();
            }
        }

        public int ColSpan
        {
            get { return _colSpan; }
            set
            {
                _colSpan = Math.Max(1, value);
                _row.SetDirty();
            }
        }

        internal bool IsShown
        {
            get { return _element != null && _element.Visible; }
        }

        internal void ClearElement()
        {
            _element = null;
        }
    }
}
