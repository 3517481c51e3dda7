/*
 * Hosts a GridPanel whose columns, rows and cells are built from an InputGridPanel's column
 * definitions, row definitions and items. RebuildGrid clears the grid and fills it again. Layout,
 * when dirty, lays out the grid, computes absolute, auto and percent column widths and row
 * heights, applies any fixed size and sizes this element to the grid. HitTestCell maps a panel
 * point to a column and row index, and Render draws dashed cell borders in design mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using C1.Framework;
using C1.Win.InputPanel;

internal class InputGridPanelElement : LayoutPanelElement
{
    private readonly InputGridPanel _grid;
    private readonly GridPanel _panel;

    internal InputGridPanelElement(InputGridPanel component)
        : base(component)
    {
        _grid = component;
        _panel = new GridPanel();
        Children.Add(_panel);
    }

    internal ElementList GetElements()
    {
        return null;
    }

    /// <summary>
    /// Collects each row's child elements in row order.
    /// </summary>
    internal List<Element> GetCellElements()
    {
        var list = new List<Element>();
        foreach (object row in _panel.Rows)
        {
            foreach (Element cell in ((Element)row).Children)
            {
                list.Add(cell);
            }
        }
        return list;
    }

    internal void RebuildGrid()
    {
        // Clearing must come first, because AddItems appends columns and rows and would otherwise
        // add them to the old ones.
        ClearGrid();
        AddItems();
    }

    /// <summary>
    /// Lays out first if dirty, so column and row positions are current. Returns the column as X
    /// and the row as Y. A coordinate outside every column or row gives index 0, and a point on a
    /// shared border matches the earlier cell because both edges count.
    /// </summary>
    internal Point HitTestCell(Point pt)
    {
        if (IsDirty)
        {
            using (var g = InputComponent.InputPanel.CreateGraphics())
            {
                this.Layout(g);
            }
        }

        var panelRect = InputComponent.InputPanel.GetBounds(this);

        // x
        var columns = _panel.Columns;
        var xIndex = 0;
        for (var i = 0; i < columns.Count; i++)
        {
            var left = columns[i].Left + panelRect.X;
            if (left <= pt.X && pt.X <= columns[i].Width + left)
            {
                xIndex = i;
                break;
            }
        }

        //y
        var rows = _panel.Rows;
        var yIndex = 0;
        for (var i = 0; i < rows.Count; i++)
        {
            var top = rows[i].Top + panelRect.Y;
            if (top <= pt.Y && pt.Y <= rows[i].Height + top)
            {
                yIndex = i;
                break;
            }
        }

        return new Point(xIndex, yIndex);
    }

    public override void Render(Graphics g, Rectangle clipRect)
    {
        base.Render(g, clipRect);

        // in design mode draw separators
        if (IsDesignMode)
        {
            var c1Panel = InputComponent.InputPanel;
            var realBounds = c1Panel.GetBounds(this);
            var inflation = c1Panel.Zoom(1);
            // The bounds grow by one zoomed unit on each side before the lines are drawn across
            // them.
            realBounds.Inflate(inflation, inflation);

            using (var pen = new Pen(SystemColors.ControlDark, 1))
            {
                pen.DashStyle = DashStyle.Dash;
                // vertical lines
                var columns = _panel.Columns;
                // Only interior borders are drawn: n columns give n - 1 vertical lines, one at
                // each column's right edge.
                for (var i = 0; i < columns.Count - 1; i++)
                {
                    var x = columns[i].Left + columns[i].Width + realBounds.X;
                    g.DrawLine(pen, new Point(x, realBounds.Top), new Point(x, realBounds.Bottom));
                }
                // horizontal lines
                var rows = _panel.Rows;
                for (var i = 0; i < rows.Count - 1; i++)
                {
                    var y = rows[i].Top + rows[i].Height + realBounds.Y;
                    g.DrawLine(pen, new Point(realBounds.Left, y), new Point(realBounds.Right, y));
                }
            }
        }
    }

    public override void Layout(Graphics g)
    {
        if (IsDirty)
        {
            var builder = _grid.InputPanel.StyleBuilder;
            // This first layout measures the AutoSize columns and rows, whose widths and heights
            // CalculateColumns and CalculateRows then read.
            _panel.Layout(g);

            CalculateColumns();
            CalculateRows();

            if (_grid.Height != -1)
            {
                _panel.Height = builder.ZoomValue(_grid.Height);
            }
            if (_grid.Width != -1)
            {
                _panel.Width = builder.ZoomValue(_grid.Width);
            }

            _panel.Layout(g);

            // This element takes the panel's size, and the panel is then laid out again.
            SetSize(_panel.Size);
            _panel.Layout(g);

            SetDirty(false);
        }
    }

    /// <summary>
    /// The total width is the client width minus X minus a visible scrollbar plus 2, or the zoomed
    /// fixed Width. Absolute and AutoSize columns are subtracted from it, and Percent columns share
    /// the rest.
    /// </summary>
    private void CalculateColumns()
    {
        var panel = _grid.InputPanel;
        var xPanel = panel.XInputPanel;
        var builder = panel.StyleBuilder;

        // spread width calculation
        // count the available area width
        var width = xPanel.RenderStyle.Deflate(panel.ClientRectangle).Width - Location.X;
        if (xPanel.ScrollBarVertical.Visible)
        {
            width -= xPanel.ScrollBarVertical.Width + 2;
        }
        if (_grid.Width != -1)
        {
            width = builder.ZoomValue(_grid.Width);
        }
        // width without the * columns
        var widthForStar = 0;
        for (var i = 0; i < _grid.ColumnDefinitions.Count; i++)
        {
            var colDef = _grid.ColumnDefinitions[i];
            // auto/specified, subtract them from the width
            if (colDef.SizeType == SizeType.Absolute)
            {
                int colWidth = builder.ZoomValue(colDef.Width);
                widthForStar += colWidth;
                _panel.Columns[i].Width = colWidth;
            }
            if (colDef.SizeType == SizeType.AutoSize)
            {
                widthForStar += _panel.Columns[i].Width;
            }
        }
        width -= widthForStar;

        // width for * columns
        var singleWidth = width / 100.0;
        var itemSpread = new Dictionary<int, int>();
        for (var i = 0; i < _grid.ColumnDefinitions.Count; i++)
        {
            var entry = _grid.ColumnDefinitions[i];
            if (entry.SizeType == SizeType.Percent)
            {
                // Each Percent column gets Width percent of the remaining width, rounded down. For
                // example, 301 left with two 50 percent columns gives 150 each.
                itemSpread.Add(i, (int)Math.Floor(entry.Width * singleWidth));
            }
        }
        // apply to the columns
        var sum = width - itemSpread.Values.Sum();
        if (itemSpread.Count > 0) // add diff to last
        {
            var lastColIndex = itemSpread.Keys.Last();
            itemSpread[lastColIndex] += sum;
        }
        foreach (var key in itemSpread.Keys)
        {
            _panel.Columns[key].Width = itemSpread[key];
        }
    }

    /// <summary>
    /// Works like CalculateColumns, but the total comes only from the grid's zoomed Height, with no
    /// client-area fallback.
    /// </summary>
    private void CalculateRows()
    {
        var builder = _grid.InputPanel.StyleBuilder;
        var height = builder.ZoomValue(_grid.Height);

        // auto-height
        var heightForStar = 0;
        for (var i = 0; i < _grid.RowDefinitions.Count; i++)
        {
            var rowDef = _grid.RowDefinitions[i];
            // auto/specified, subtract them from the height
            if (rowDef.SizeType == SizeType.Absolute)
            {
                int rowHeight = builder.ZoomValue(rowDef.Height);
                heightForStar += rowHeight;
                _panel.Rows[i].Height = rowHeight;
            }
            if (rowDef.SizeType == SizeType.AutoSize)
            {
                heightForStar += _panel.Rows[i].Height;
            }
        }
        height -= heightForStar;

        // height of * rows
        var singleHeight = height / 100.0;
        var itemSpread = new Dictionary<int, int>();
        for (var i = 0; i < _grid.RowDefinitions.Count; i++)
        {
            var entry = _grid.RowDefinitions[i];
            if (entry.SizeType == SizeType.Percent)
            {
                itemSpread.Add(i, (int)Math.Floor(entry.Height * singleHeight));
            }
        }
        var sum = height - itemSpread.Values.Sum();
        if (itemSpread.Count > 0) // add diff to last
        {
            var lastRowIndex = itemSpread.Keys.Last();
            itemSpread[lastRowIndex] += sum;
        }
        foreach (var key in itemSpread.Keys)
        {
            _panel.Rows[key].Height = itemSpread[key];
        }
    }

    /// <summary>
    /// Adds one column and one row per definition. Each item is placed at its RowIndex and
    /// ColumnIndex only if that cell is in range and still empty, so a later item aimed at a filled
    /// cell is not placed.
    /// </summary>
    private void AddItems()
    {
        for (var i = 0; i < _grid.ColumnDefinitions.Count; i++)
        {
            _panel.Columns.Add(new GridColumn());
        }
        for (var i = 0; i < _grid.RowDefinitions.Count; i++)
        {
            _panel.Rows.Add(new GridRow());
        }

        foreach (InputComponent item in _grid.Items)
        {
            var row = item.RowIndex;
            var col = item.ColumnIndex;
            if (_panel.Columns.Count > col && _panel.Rows.Count > row && _panel[row, col].Element == null)
            {
                _panel[row, col].Element = item.XInputElement;
                // span
                var rowSpan = item.RowSpan;
                // A span is clipped at the grid edge. For example, with 3 rows, an item in row 2
                // with RowSpan 4 gets a span of 1.
                if (row + rowSpan > _panel.Rows.Count)
                {
                    rowSpan = _panel.Rows.Count - row;
                }
                _panel[row, col].RowSpan = rowSpan;
                var colSpan = item.ColumnSpan;
                if (col + colSpan > _panel.Columns.Count)
                {
                    colSpan = _panel.Columns.Count - col;
                }
                _panel[row, col].ColSpan = colSpan;
            }
        }
    }

    /// <summary>
    /// Each row's children are cleared before the rows are removed, and then the panel's own
    /// children are cleared.
    /// </summary>
    private void ClearGrid()
    {
        _panel.Columns.Clear();
        foreach (GridRow row in _panel.Rows)
        {
            row.Children?.Clear();
        }
        _panel.Rows.Clear();
        _panel.Children.Clear();
    }
}
