/*
 * Lays out the panel's top-level input elements in reading order, as rows inside columns inside
 * groups. It then stretches group headers and full-width items to the final width, mirrors
 * positions for right-to-left, and centres items that share a row vertically. Layout runs only
 * when the layout is dirty: LayoutChildren places the items, AlignRows centres the rows, and then
 * the dirty flag is cleared. SizeToContent sizes the layout to the outer edge of visible or Hidden
 * items and, when the panel's AutoSize is on, also resizes the owning control. RenderContent draws
 * frames around elements that have an error message, including those nested in grid and flow
 * panels.
 */
using System.Drawing;
using C1.Framework;
using C1.Win.InputPanel;
using System.Windows.Forms;

// --------------------------------------------------------------------------
//
//  Content panel.
//
// --------------------------------------------------------------------------

internal class InputPanelLayout : BasePanel
{
    private XInputPanel inputPanel;
    private C1.Framework.Style errorStyle;

    internal InputPanelLayout(XInputPanel panel)
    {
        inputPanel = panel;
        errorStyle = new C1.Framework.Style();
        // One style is reused for every error frame; its colour is set on each render.
        errorStyle.GradientMode = GradientMode.ForwardDiagonal;
        HitTestable = true;
    }

    public override void Layout(System.Drawing.Graphics g)
    {
        if (IsDirty)
        {
            LayoutChildren(g);
            AlignRows();
            SetDirty(false);
        }
    }

    public override void RenderContent(Graphics g, Rectangle contentBounds)
    {
        base.RenderContent(g, contentBounds);
        C1InputPanel panel = inputPanel.InputPanel;
        int thickness = panel.errorThickness;
        // A thickness of 0 turns error frames off, and frames are never drawn in design mode.
        if (panel.Visible && !panel.IsDesignMode && thickness != 0)
        {
            errorStyle.BackColor = panel.errorColor;
            errorStyle.Corners = Corners.Empty;
            foreach (object child in Children)
            {
                XInputElement inputElement = child as XInputElement;
                if (inputElement != null)
                {
                    RenderErrorFrame(g, inputElement, thickness);
                }
            }
        }
    }

    /// <summary>
    /// Grid and flow panels recurse into their cells first and then fall through to their own
    /// check, so a panel with an error is framed as well as its cells.
    /// </summary>
    private void RenderErrorFrame(Graphics g, XInputElement element, int thickness)
    {
        InputGridPanelElement gridPanel = element as InputGridPanelElement;
        if (gridPanel != null)
        {
            foreach (Element cell in gridPanel.GetCellElements())
            {
                XInputElement inputElement = cell as XInputElement;
                if (inputElement != null)
                {
                    this.RenderErrorFrame(g, inputElement, thickness);
                }
            }
        }
        InputFlowPanelElement flowPanel = element as InputFlowPanelElement;
        if (flowPanel != null)
        {
            foreach (Element item in flowPanel.GetElementList())
            {
                XInputElement inputElement = item as XInputElement;
                if (inputElement != null)
                {
                    this.RenderErrorFrame(g, inputElement, thickness);
                }
            }
        }
        if (element != null)
        {
            if (element.Visible && element.ErrorMessage.Length > 0)
            {
                Rectangle bounds = element.RootElement.GetBounds(null);
                // The frame extends thickness pixels past the root bounds on every side. For
                // example, thickness 2 turns a 100×20 rectangle into 104×24.
                bounds.Inflate(thickness, thickness);
                element.RenderContent(this.errorStyle, g, null, bounds);
            }
        }
    }

    protected override void LayoutChildren(System.Drawing.Graphics g)
    {
        Size childSpacing = RenderStyle.ChildSpacing;
        C1InputPanel panel = inputPanel.InputPanel;
        // groupIndent is the zoomed group indent; items under a group start this far right of the
        // group header.
        int groupIndent = panel.Zoom(panel.GroupIndent);
        bool designMode = panel.IsDesignMode;
        Rectangle contentBounds = base.ContentBounds;
        int columnLeft = contentBounds.X;
        int columnRight = columnLeft;
        int groupTop = contentBounds.Y;
        int groupBottom = groupTop;
        int columnBottom = groupTop;
        // isFirst marks the first shown item, so a leading group header gets no extra gap above it.
        bool isFirst = true;
        bool inCollapsedGroup = false;
        ElementList children = Children;
        // Ordinary items start indented by groupIndent from the current column's left edge.
        Point location = new Point(columnLeft + groupIndent, contentBounds.Y);
        for (int j = 0; j < children.Count; j++)
        {
            XInputElement xinputElement = (XInputElement)children[j];
            C1.Win.InputPanel.Visibility visibility = C1.Win.InputPanel.Visibility.Visible;
            // In design mode every item is treated as Visible, so Collapsed and Hidden items still
            // take space.
            if (!designMode)
            {
                visibility = xinputElement.InputComponent.Visibility;
            }
            if (visibility != C1.Win.InputPanel.Visibility.Collapsed)
            {
                bool isHeader = false;
                if (xinputElement is GroupHeaderElement || xinputElement.IsFullWidth)
                {
                    // Headers and full-width items start again at the content's left edge. Their
                    // width is cleared here, and the real width is assigned after this pass.
                    xinputElement.Width = -1;
                    columnLeft = contentBounds.X;
                    columnRight = columnLeft;
                }
                GroupHeaderElement header = xinputElement as GroupHeaderElement;
                if (header != null)
                {
                    isHeader = true;
                    location.X = contentBounds.X;
                    location.Y = groupBottom;
                    // Only a group header after earlier items gets a gap of half the indent. For
                    // example, a zoomed indent of 20 gives 10 pixels.
                    if (!isFirst)
                    {
                        location.Y += groupIndent / 2;
                    }
                    groupTop = (groupBottom = location.Y);
                    columnBottom = groupTop;
                    inCollapsedGroup = header.Collapsed;
                }
                else
                {
                    // Items under a collapsed header are hidden and are not placed at all.
                    if (inCollapsedGroup)
                    {
                        xinputElement.Visible = false;
                        continue;
                    }
                    // Hidden items are made invisible but still placed, so they keep their space;
                    // SizeToContent counts them too.
                    xinputElement.Visible = (visibility == C1.Win.InputPanel.Visibility.Visible);
                }
                isFirst = false;
                // Placed first: flow and grid panels measure their width from their left edge.
                xinputElement.Location = location;
                if (xinputElement.IsDirty)
                {
                    xinputElement.Layout(g);
                }
                // groupBottom tracks the lowest point in the current group, columnBottom the lowest
                // point in the current column.
                groupBottom = System.Math.Max(groupBottom, location.Y + xinputElement.Height);
                columnBottom = System.Math.Max(columnBottom, location.Y + xinputElement.Height);
                BreakType breakType = xinputElement.BreakType;
                if (!isHeader && !xinputElement.IsFullWidth)
                {
                    columnRight = System.Math.Max(columnRight, location.X + xinputElement.Width);
                    // If the next shown item is a header or full-width item, this item is treated
                    // as ending its row, so that item starts on a fresh row.
                    if (NextStartsNewRow(children, j, designMode))
                    {
                        breakType = BreakType.Row;
                    }
                }
                switch (breakType)
                {
                    case BreakType.None:
                        location.X += xinputElement.Width + childSpacing.Width;
                        break;
                    case BreakType.Row:
                        if (!isHeader && !xinputElement.IsFullWidth)
                        {
                            columnRight = System.Math.Max(columnRight, location.X + xinputElement.Width);
                        }
                        // The next row starts at the column's indent, below the lowest item in the
                        // column. For example, with spacing 4 and a row of items 30 and 20 high at
                        // y 0, the next row starts at y 34.
                        location.X = columnLeft + groupIndent;
                        location.Y = columnBottom + childSpacing.Height;
                        groupBottom = System.Math.Max(groupBottom, location.Y);
                        break;
                    case BreakType.Column:
                        // A new column starts right of the widest item so far plus the spacing, at
                        // the group's top (groupTop).
                        columnLeft = columnRight + childSpacing.Width;
                        // The spacing is added so that a later Group break starts below the
                        // tallest column.
                        groupBottom = System.Math.Max(groupBottom, columnBottom + childSpacing.Height);
                        location = new Point(columnLeft + groupIndent, groupTop);
                        columnBottom = location.Y;
                        break;
                    case BreakType.Group:
                        // A Group break starts a new group at the content's left edge, below
                        // everything in the current group.
                        columnLeft = contentBounds.X;
                        columnRight = columnLeft;
                        location.X = columnLeft + groupIndent;
                        location.Y = groupBottom;
                        groupTop = groupBottom;
                        columnBottom = location.Y;
                        break;
                }
                if (isHeader)
                {
                    // After a header, groupTop moves to where the next item goes, so Column breaks
                    // in this group return to just under the header.
                    groupTop = location.Y;
                }
            }
        }
        // The first sizing measures the items as placed, before full-width items get their final
        // widths.
        SizeToContent(g, false);
        contentBounds = base.ContentBounds;
        int contentWidth = contentBounds.Width;
        Rectangle clientBounds = inputPanel.RenderStyle.Deflate(panel.ClientRectangle);
        int clientWidth = clientBounds.Width;
        if (inputPanel.ScrollBarVertical.Visible)
        {
            // A visible vertical scroll bar takes its width plus 2 from the client width and 2
            // from the content width.
            clientWidth -= inputPanel.ScrollBarVertical.Width + 2;
            contentWidth -= 2;
        }
        if (!inputPanel.InputPanel.AutoSize)
        {
            // Without AutoSize, the content is at least as wide as the visible client area, so
            // stretched items fill the panel.
            contentBounds.Width = System.Math.Max(contentWidth, clientWidth);
        }
        int fullWidth = -1;
        foreach (XInputElement item in children)
        {
            // Outside design mode, collapsed headers are skipped, but full-width items are
            // stretched whatever their visibility.
            if ((item is GroupHeaderElement && (designMode || item.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)) || item.IsFullWidth)
            {
                if (fullWidth < 0)
                {
                    fullWidth = contentBounds.Width;
                }
                if (item.IsFullWidth)
                {
                    // Full-width items sit at the group indent and are inset by it on both sides.
                    // For example, a width of 300 with an indent of 20 gives 260.
                    item.Width = fullWidth - 2 * groupIndent;
                }
                else
                {
                    item.Width = fullWidth;
                }
                item.Layout(g);
            }
        }
        // The content is sized again because the stretched widths can change its extent.
        SizeToContent(g, false);
        if (inputPanel.InputPanel.AutoSize)
        {
            Size size = Size;
            // The control's size is the content size plus the element style's margins and padding
            // and the control's own Padding. It is set only when it differs from the current size.
            size.Width += inputPanel.Style.Margins.Width + inputPanel.Style.Padding.Width + inputPanel.InputPanel.Padding.Size.Width;
            size.Height += inputPanel.Style.Margins.Height + inputPanel.Style.Padding.Height + inputPanel.InputPanel.Padding.Size.Height;
            if (size != inputPanel.InputPanel.Size)
            {
                inputPanel.InputPanel.SetSizeInternal(size);
            }
        }
        if (panel.IsRightToLeft)
        {
            int mirrorWidth = Bounds.Width + (inputPanel.ScrollBarVertical.Visible ? 2 : 0);
            foreach (XInputElement item in children)
            {
                if (designMode || item.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
                {
                    // Each placed item's position is mirrored across the layout width. For
                    // example, with a width of 300, an item at 20 that is 100 wide moves to 180. A
                    // visible scroll bar adds 2 to the width.
                    item.Left = mirrorWidth - item.Left - item.Width;
                }
            }
        }
        // Every child is laid out once more at its final width and position.
        foreach (Element element in Children)
        {
            element.Layout(g);
        }
    }

    protected override void SizeToContent(Graphics g, bool force)
    {
        // The size is the greatest right and bottom edge of the counted items, made relative to
        // the content origin. For example, an edge at (210, 95) with the origin at (10, 5) gives
        // 200×90. With no items, the size stays empty.
        if (AutoSize)
        {
            Size size = Size.Empty;
            bool hasItems = false;
            foreach (XInputElement xinputElement in Children)
            {
                if (xinputElement.Visible || xinputElement.InputComponent.Visibility == C1.Win.InputPanel.Visibility.Hidden)
                {
                    Rectangle bounds = xinputElement.Bounds;
                    size.Width = System.Math.Max(size.Width, bounds.Right);
                    size.Height = System.Math.Max(size.Height, bounds.Bottom);
                    hasItems = true;
                }
            }
            if (hasItems)
            {
                Rectangle contentBounds = base.ContentBounds;
                size.Width -= contentBounds.X;
                size.Height -= contentBounds.Y;
            }
            base.SizeToContent(g, force, size);
        }
    }

    /// <summary>
    /// A row is a run of shown items linked by BreakType.None. It ends at the first item with
    /// another break type, or an item forced to end its row by NextStartsNewRow. Each item in the
    /// row is centred in the union of the row's heights: top + (bottom − top − height) / 2. For
    /// example, an item 20 high in a row spanning 0 to 40 gets a top of 10. The outer loop never
    /// starts a row at the last child, and it skips past each row it aligns.
    /// </summary>
    private void AlignRows()
    {
        bool designMode = inputPanel.InputPanel.IsDesignMode;
        C1.Framework.ElementList children = Children;
        for (int i = 0; i < children.Count - 1; i++)
        {
            XInputElement xinputElement = (XInputElement)children[i];
            if (designMode || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
            {
                BreakType breakType = xinputElement.BreakType;
                if (breakType != BreakType.Row && NextStartsNewRow(children, i, designMode))
                {
                    breakType = BreakType.Row;
                }
                if (breakType == BreakType.None)
                {
                    int last = i + 1;
                    // If no item breaks before the end, last stops at the final child and that
                    // child joins the row.
                    while (last < children.Count - 1)
                    {
                        xinputElement = (XInputElement)children[last];
                        if (designMode || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
                        {
                            breakType = xinputElement.BreakType;
                            if (breakType != BreakType.Row && NextStartsNewRow(children, last, designMode))
                            {
                                breakType = BreakType.Row;
                            }
                            if (breakType != BreakType.None)
                            {
                                break;
                            }
                        }
                        last++;
                    }
                    int top = children[i].Top;
                    int bottom = top + children[i].Height;
                    // last is the index of the row's last item; the row spans i to last.
                    for (int j = i + 1; j <= last; j++)
                    {
                        xinputElement = (XInputElement)children[j];
                        if (designMode || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
                        {
                            top = System.Math.Min(top, xinputElement.Top);
                            bottom = System.Math.Max(bottom, xinputElement.Top + xinputElement.Height);
                        }
                    }
                    for (int k = i; k <= last; k++)
                    {
                        xinputElement = (XInputElement)children[k];
                        if (designMode || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
                        {
                            xinputElement.Top = top + (bottom - top - xinputElement.Height) / 2;
                        }
                    }
                    i = last;
                }
            }
        }
    }

    private static bool NextStartsNewRow(C1.Framework.ElementList children, int index, bool designMode)
    {
        // Returns whether the next shown child (any child in design mode) is a group header or
        // full-width item; returns false when no such child follows.
        for (int i = index + 1; i < children.Count; i++)
        {
            XInputElement xinputElement = (XInputElement)children[i];
            if (designMode || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
            {
                return xinputElement is GroupHeaderElement || xinputElement.IsFullWidth;
            }
        }
        return false;
    }
}
