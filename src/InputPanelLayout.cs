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

    internal InputPanelLayout(XInputPanel a)
    {
        inputPanel = a;
        errorStyle = new C1.Framework.Style();
        errorStyle.GradientMode = GradientMode.ForwardDiagonal;
        HitTestable = true;
    }

    public override void Layout(System.Drawing.Graphics a)
    {
        // Children are laid out and rows aligned only when marked dirty, so repeated Layout calls
        // stay cheap.
        if (IsDirty)
        {
            LayoutChildren(a);
            AlignRows();
            SetDirty(false);
        }
    }

    public override void RenderContent(Graphics a, Rectangle b)
    {
        base.RenderContent(a, b);
        C1InputPanel a2 = inputPanel.InputPanel;
        int num = a2.errorThickness;
        // Error frames are drawn only at run time on a visible panel and when a non-zero thickness
        // is set.
        if (((Control)a2).Visible && !a2.IsDesignMode && num != 0)
        {
            errorStyle.BackColor = a2.errorColor;
            errorStyle.Corners = Corners.Empty;
            foreach (object current in Children)
            {
                XInputElement inputElement = current as XInputElement;
                if ((inputElement != null))
                {
                    RenderErrorFrame(a, inputElement, num);
                }
            }
        }
    }

    private void RenderErrorFrame(Graphics a, XInputElement b, int c)
    {
        InputGridPanelElement a2 = b as InputGridPanelElement;
        if ((a2 != null))
        {
            // Grid and flow panels are searched recursively, so nested items also get their frame.
            foreach (Element current in a2.GetCellElements())
            {
                XInputElement inputElement = current as XInputElement;
                if ((inputElement != null))
                {
                    this.RenderErrorFrame(a, inputElement, c);
                }
            }
        }
        InputFlowPanelElement flowPanel = b as InputFlowPanelElement;
        if ((flowPanel != null))
        {
            foreach (Element current2 in flowPanel.GetElementList())
            {
                XInputElement inputElement2 = current2 as XInputElement;
                if ((inputElement2 != null))
                {
                    this.RenderErrorFrame(a, inputElement2, c);
                }
            }
        }
        if (((b != null)))
        {
            XInputElement xinputElement = b;
            // A frame is drawn only for visible items with a non-empty error text, inflated by the
            // thickness on every side.
            if (((xinputElement).Visible) && (xinputElement.ErrorMessage).Length > 0)
            {
                Rectangle bounds = xinputElement.RootElement.GetBounds(null);
                bounds.Inflate(c, c);
                ((xinputElement)).RenderContent(this.errorStyle, a, null, bounds);
            }
        }
    }

    protected override void LayoutChildren(System.Drawing.Graphics a)
    {
        Size childSpacing = RenderStyle.ChildSpacing;
        C1InputPanel a2 = inputPanel.InputPanel;
        // num is the zoomed group indent; items under a group start this far right of the group
        // header.
        int num = a2.Zoom(a2.GroupIndent);
        bool flag = a2.IsDesignMode;
        Rectangle rectangle = base.ContentBounds;
        int i = rectangle.X;
        int num2 = i;
        int num3 = rectangle.Y;
        int num4 = num3;
        int num5 = num3;
        // flag2 marks the first shown item, so a leading group header gets no extra gap above it.
        bool flag2 = true;
        bool flag3 = false;
        ElementList children = Children;
        Point location = new Point(i + num, rectangle.Y);
        for (int j = 0; j < children.Count; j++)
        {
            XInputElement xinputElement = (XInputElement)(object)children[j];
            C1.Win.InputPanel.Visibility visibility = C1.Win.InputPanel.Visibility.Visible;
            // In design mode every item is laid out, whatever its run-time visibility.
            if (!flag)
            {
                visibility = xinputElement.InputComponent.Visibility;
            }
            if (visibility != C1.Win.InputPanel.Visibility.Collapsed)
            {
                bool flag4 = false;
                // Group headers and full-width items span the whole row and reset the column start
                // to the left edge.
                if ((xinputElement is GroupHeaderElement || xinputElement.IsFullWidth))
                {
                    xinputElement.Width = -1;
                    i = rectangle.X;
                    num2 = i;
                }
                GroupHeaderElement header = xinputElement as GroupHeaderElement;
                if ((header != null))
                {
                    flag4 = true;
                    location.X = rectangle.X;
                    location.Y = num4;
                    if (!flag2)
                    {
                        // Every group header after the first is moved down by half the group
                        // indent.
                        location.Y += num / 2;
                    }
                    num3 = (num4 = location.Y);
                    num5 = num3;
                    // Items following a collapsed header are hidden until the next header.
                    flag3 = header.Collapsed;
                }
                else
                {
                    if (flag3)
                    {
                        xinputElement.Visible = false;
                        continue;
                    }
                    // Hidden items keep their place in the layout but are not drawn; only
                    // Collapsed items are skipped.
                    xinputElement.Visible = (visibility == C1.Win.InputPanel.Visibility.Visible);
                }
                flag2 = false;
                // Placed first: flow and grid panels measure their width from their left edge.
                xinputElement.Location = location;
                if (xinputElement.IsDirty)
                {
                    xinputElement.Layout(a);
                }
                // num4 tracks the lowest point in the current group, num5 the lowest point in the
                // current column.
                num4 = System.Math.Max(num4, location.Y + xinputElement.Height);
                num5 = System.Math.Max(num5, location.Y + xinputElement.Height);
                BreakType breakType = xinputElement.BreakType;
                if (!flag4 && !xinputElement.IsFullWidth)
                {
                    num2 = System.Math.Max(num2, location.X + xinputElement.Width);
                    // An item followed by a header or full-width item must end its row, whatever
                    // its own break type.
                    if (NextStartsNewRow(children, j, flag))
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
                        if (!flag4 && !xinputElement.IsFullWidth)
                        {
                            num2 = System.Math.Max(num2, location.X + xinputElement.Width);
                        }
                        location.X = i + num;
                        // A new row starts below the tallest item of the current column, at the
                        // column's indented left.
                        location.Y = num5 + childSpacing.Height;
                        num4 = System.Math.Max(num4, location.Y);
                        break;
                    case BreakType.Column:
                        // A new column starts right of the widest item so far plus the spacing, at
                        // the group's top (num3).
                        i = num2 + childSpacing.Width;
                        num4 = System.Math.Max(num4, num5 + childSpacing.Height);
                        location = new Point(i + num, num3);
                        num5 = location.Y;
                        break;
                    case BreakType.Group:
                        // A group break goes back to the left edge, below everything laid out so
                        // far.
                        i = rectangle.X;
                        num2 = i;
                        location.X = i + num;
                        location.Y = num4;
                        num3 = num4;
                        num5 = location.Y;
                        break;
                }
                if (flag4)
                {
                    num3 = location.Y;
                }
            }
        }
        // Size once to find the content width, then stretch headers and full-width items to it.
        SizeToContent(a, false);
        rectangle = base.ContentBounds;
        int num6 = rectangle.Width;
        Rectangle rectangle2 = ((Element)inputPanel).RenderStyle.Deflate(((Control)a2).ClientRectangle);
        int num7 = rectangle2.Width;
        if (((Element)inputPanel.ScrollBarVertical).Visible)
        {
            // Leave room for a visible vertical scroll bar plus a 2-pixel gap.
            num7 -= ((Element)inputPanel.ScrollBarVertical).Width + 2;
            num6 -= 2;
        }
        if (!((Control)inputPanel.InputPanel).AutoSize)
        {
            // Without auto-size the items fill at least the client width; with auto-size the
            // content width alone is used.
            rectangle.Width = System.Math.Max(num6, num7);
        }
        int num8 = -1;
        foreach (XInputElement current in children)
        {
            if (((current is GroupHeaderElement && (flag || current.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)) || current.IsFullWidth))
            {
                if (num8 < 0)
                {
                    num8 = rectangle.Width;
                }
                if (current.IsFullWidth)
                {
                    // Full-width items are narrowed by the indent on both sides; headers take the
                    // whole width.
                    current.Width = num8 - 2 * num;
                }
                else
                {
                    current.Width = num8;
                }
                current.Layout(a);
            }
        }
        // Size again, since the resized items may have changed the content height.
        SizeToContent(a, false);
        if (((Control)inputPanel.InputPanel).AutoSize)
        {
            Size size = Size;
            size.Width += ((Element)inputPanel).Style.Margins.Width + ((Element)inputPanel).Style.Padding.Width + inputPanel.InputPanel.Padding.Size.Width;
            size.Height += ((Element)inputPanel).Style.Margins.Height + ((Element)inputPanel).Style.Padding.Height + inputPanel.InputPanel.Padding.Size.Height;
            if (size != ((Control)inputPanel.InputPanel).Size)
            {
                inputPanel.InputPanel.SetSizeInternal(size);
            }
        }
        if (a2.IsRightToLeft)
        {
            rectangle2 = Bounds;
            int num9 = rectangle2.Width + (((Element)inputPanel.ScrollBarVertical).Visible ? 2 : 0);
            foreach (XInputElement current2 in children)
            {
                if (flag || current2.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
                {
                    // Right-to-left mirrors each left edge, e.g. width 300, left 10, item width 50
                    // gives left 240.
                    current2.Left = num9 - current2.Left - current2.Width;
                }
            }
        }
        foreach (Element element in Children)
        {
            element.Layout(a);
        }
    }

    protected override void SizeToContent(Graphics a, bool b)
    {
        if (AutoSize)
        {
            Size size = Size.Empty;
            bool flag = false;
            foreach (XInputElement xinputElement in Children)
            {
                // Hidden items still take up space, so they count toward the auto size.
                if (((Element)xinputElement).Visible || xinputElement.InputComponent.Visibility == C1.Win.InputPanel.Visibility.Hidden)
                {
                    Rectangle bounds = ((Element)xinputElement).Bounds;
                    size.Width = System.Math.Max(size.Width, bounds.Right);
                    size.Height = System.Math.Max(size.Height, bounds.Bottom);
                    flag = true;
                }
            }
            if (flag)
            {
                Rectangle contentBounds = base.ContentBounds;
                // Bounds are absolute; subtract the content origin to get the content size.
                size.Width -= contentBounds.X;
                size.Height -= contentBounds.Y;
            }
            base.SizeToContent(a, b, size);
        }
    }

    private void AlignRows()
    {
        bool flag = inputPanel.InputPanel.IsDesignMode;
        C1.Framework.ElementList children = Children;
        for (int i = 0; i < children.Count - 1; i++)
        {
            XInputElement xinputElement = (XInputElement)(object)children[i];
            if (flag || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
            {
                BreakType breakType = xinputElement.BreakType;
                // Items in one row are centred vertically against the tallest item of that row.
                if (breakType != BreakType.Row && NextStartsNewRow(children, i, flag))
                {
                    breakType = BreakType.Row;
                }
                if (breakType == BreakType.None)
                {
                    int num = i + 1;
                    while (num < children.Count - 1)
                    {
                        xinputElement = (XInputElement)(object)children[num];
                        if (!(!flag && xinputElement.InputComponent.Visibility == C1.Win.InputPanel.Visibility.Collapsed))
                        {
                            breakType = xinputElement.BreakType;
                            if (breakType != BreakType.Row && NextStartsNewRow(children, num, flag))
                            {
                                breakType = BreakType.Row;
                            }
                            if (breakType != BreakType.None)
                            {
                                break;
                            }
                        }
                        num++;
                    }
                    int top = children[i].Top;
                    int num2 = top + children[i].Height;
                    // num is the index of the row's last item; the row spans i to num.
                    for (int j = i + 1; j <= num; j++)
                    {
                        xinputElement = (XInputElement)(object)children[j];
                        if (flag || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
                        {
                            top = System.Math.Min(top, xinputElement.Top);
                            num2 = System.Math.Max(num2, xinputElement.Top + xinputElement.Height);
                        }
                    }
                    for (int k = i; k <= num; k++)
                    {
                        xinputElement = (XInputElement)(object)children[k];
                        if (flag || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
                        {
                            // E.g. row from 10 to 40 and item height 20 gives top 15.
                            xinputElement.Top = top + (num2 - top - xinputElement.Height) / 2;
                        }
                    }
                    // Skip the row just aligned.
                    i = num;
                }
            }
        }
    }

    private static bool NextStartsNewRow(C1.Framework.ElementList a, int b, bool c)
    {
        for (int i = b + 1; i < a.Count; i++)
        {
            XInputElement xinputElement = (XInputElement)(object)a[i];
            if (c || xinputElement.InputComponent.Visibility != C1.Win.InputPanel.Visibility.Collapsed)
            {
                // Collapsed items are skipped at run time; the first shown item decides.
                return (xinputElement is GroupHeaderElement || xinputElement.IsFullWidth);
            }
        }
        return false;
    }
}
