/*
 * Base element for layout-panel components. It reports itself as a layout panel and, in design
 * mode, draws a dashed outline one zoomed pixel outside its bounds. When styled, it attaches any
 * contained item without a parent element to the panel, then styles every item.
 */
using C1.Framework;
using C1.Win.InputPanel;
using System.Drawing;
using System.Windows.Forms;

// --------------------------------------------------------------------------
//
//  Input layout panel elements.
//
// --------------------------------------------------------------------------

// apearance elements for layout panel components.

internal abstract class LayoutPanelElement : XInputElement
{
    private InputLayoutPanelBase layoutPanel;

    internal LayoutPanelElement(InputLayoutPanelBase panel) : base(panel)
    {
        layoutPanel = panel;
    }

    public override bool IsLayoutPanel
    {
        get
        {
            return true;
        }
    }

    public override void Render(System.Drawing.Graphics g, System.Drawing.Rectangle clip)
    {
        base.Render(g, clip);
        if (IsDesignMode)
        {
            C1InputPanel inputPanel = InputComponent.InputPanel;
            // The clip is reset so that the outline outside the element's bounds is not cut off.
            // It is restored afterwards, and the saved region, a copy from Graphics.Clip, is
            // disposed.
            Region clipRegion = g.Clip;
            g.ResetClip();
            Rectangle bounds = InputComponent.InputPanel.GetBounds(this);
            int width = inputPanel.Zoom(1);
            bounds.Inflate(width, width);
            System.Windows.Forms.ControlPaint.DrawBorder(g, bounds, SystemColors.ControlDark, ButtonBorderStyle.Dashed);
            g.Clip = clipRegion;
            clipRegion.Dispose();
        }
    }

    internal override void ApplyStyle(InputPanelStyleBuilder builder)
    {
        foreach (InputComponent component in layoutPanel.Items)
        {
            // An item whose element has no parent is attached to the panel before it is styled.
            if (component.XInputElement.Parent == null)
            {
                component.AttachToPanel(layoutPanel.InputPanel);
            }
            component.XInputElement.ApplyStyle(builder);
        }
    }
}
