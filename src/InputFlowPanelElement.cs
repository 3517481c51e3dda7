/*
 * Lays out an input flow panel's child elements in a horizontal FlowPanel sized from the owning
 * component. RefreshItems rebuilds the flow's children from the owner's Items. Layout runs only
 * while dirty: it lays out the children, chooses a width and height, sizes both the flow and this
 * element, lays the flow out at that size and clears the dirty flag.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using C1.Framework;
using C1.Framework.Html;
using C1.Win.InputPanel;

internal class InputFlowPanelElement : LayoutPanelElement
{
    private readonly InputFlowPanel _ownerFlow;
    private readonly FlowPanel _flow;

    internal InputFlowPanelElement(InputFlowPanel component)
        : base(component)
    {
        _ownerFlow = component;
        _flow = new FlowPanel
        {
            Orientation = Orientation.Horizontal,
            Style = new C1.Framework.Style()
        };
        Children.Add(_flow);
    }

    internal ElementList GetElements()
    {
        return _flow.Children;
    }

    internal List<Element> GetElementList()
    {
        var list = new List<Element>();
        foreach (Element el in _flow.Children)
        {
            list.Add(el);
        }
        return list;
    }

    /// <summary>
    /// Clears the flow and re-adds each item's XInputElement in Items order.
    /// </summary>
    internal void RefreshItems()
    {
        _flow.Children?.Clear();
        foreach (InputComponent item in _ownerFlow.Items)
        {
            _flow.Children.Add(item.XInputElement);
        }
    }

    public override void Layout(Graphics g)
    {
        if (IsDirty)
        {
            var panel = _ownerFlow.InputPanel;
            var builder = panel.StyleBuilder;
            var xPanel = panel.XInputPanel;

            _flow.Style.ChildSpacing = builder.ScaleSize(_ownerFlow.ChildSpacing);

            int maxWidth = 0;

            foreach (Element element in _flow.Children)
            {
                element.Layout(g);
                if (element.Width > maxWidth)
                {
                    maxWidth = element.Width;
                }
            }

            // width
            int w = builder.ZoomValue(_ownerFlow.Width);
            if (_ownerFlow.Width == -1)
            {
                w = xPanel.RenderStyle.Deflate(panel.ClientRectangle).Width - Location.X;
                if (xPanel.ScrollBarVertical.Visible)
                {
                    w -= xPanel.ScrollBarVertical.Width + 2;
                }
                if (maxWidth > w)
                {
                    w = maxWidth;
                }
            }

            // height
            int h = builder.ZoomValue(_ownerFlow.Height);
            if (_ownerFlow.Height == -1)
            {
                // The flow is laid out once at its natural size to learn the content height; it
                // wraps at the width chosen above.
                _flow.SetSize(w, _flow.Height);
                _flow.Layout(g);
                h = _flow.Height;
                // When this is the panel's only item, it stretches to the client height, less a
                // visible horizontal scrollbar plus 2, whenever that is taller than its content.
                if (panel.Items.Count == 1) // only this element, use whole available area if it is larger
                {
                    int areaHeight = xPanel.RenderStyle.Deflate(panel.ClientRectangle).Height;
                    if (xPanel.ScrollBarHorizontal.Visible)
                    {
                        areaHeight -= xPanel.ScrollBarHorizontal.Height + 2;
                    }
                    if (areaHeight > h)
                    {
                        h = areaHeight;
                    }
                }
            }

            _flow.SetSize(w, h);

            SetSize(w, h);
            // The flow is laid out again at the final size, after both it and this element have
            // been sized.
            _flow.Layout(g);

            SetDirty(false);
        }
    }
}
