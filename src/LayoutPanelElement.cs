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

    internal LayoutPanelElement(InputLayoutPanelBase a) : base(a)
    {
        layoutPanel = a;
    }

    public override bool IsLayoutPanel
    {
        get
        {
            return true;
        }
    }

    public override void Render(System.Drawing.Graphics a, System.Drawing.Rectangle b)
    {
        base.Render(a, b);
        // Layout panels get a dashed outline one zoomed pixel outside their bounds; the clip is
        // cleared so the outline is not cut, then restored.
        if ((IsDesignMode))
        {
            C1InputPanel inputPanel = InputComponent.InputPanel;
            Region clip = a.Clip;
            a.ResetClip();
            Rectangle bounds = InputComponent.InputPanel.GetBounds(this);
            int num = inputPanel.Zoom(1);
            bounds.Inflate(num, num);
            System.Windows.Forms.ControlPaint.DrawBorder(a, bounds, SystemColors.ControlDark, ButtonBorderStyle.Dashed);
            a.Clip = clip;
            clip.Dispose();
        }
    }

    internal override void ApplyStyle(InputPanelStyleBuilder a)
    {
        foreach (InputComponent component in layoutPanel.Items)
        {
            // Items not yet attached to an element tree are attached to the panel before their
            // style is applied.
            if ((component.XInputElement.Parent == null))
            {
                component.AttachToPanel(layoutPanel.InputPanel);
            }
            component.XInputElement.ApplyStyle(a);
        }
    }
}
