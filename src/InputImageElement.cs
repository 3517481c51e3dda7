/*
 * Shows an InputImage component's picture through one clickable child image element and drives
 * frame animation for animated images. Setting Image stops any running animation, records whether
 * the new image can animate, stores it and raises the component's change event. Render then starts
 * System.Drawing.ImageAnimator on the first paint, advances frames on later paints, and
 * OnFrameChanged invalidates the panel so that another paint follows. Alignment and Scaling are
 * kept here and copied into the child's style by ApplyStyle, and ReleaseResources ends any running
 * animation.
 */
using C1.Framework;
using C1.Win.InputPanel;

// --------------------------------------------------------------------------
//
//  Image elements.
//
// --------------------------------------------------------------------------

// apearance elements for InputImage component.

internal class InputImageElement : XInputElement
{
    private ImageElement imageElement;
    private InputImageAlignment alignment;
    private bool canAnimate;
    private bool animating;
    /// <summary>
    /// Images are scaled by default.
    /// </summary>
    private InputImageScaling scaling = InputImageScaling.Scale;

    internal InputImageElement(InputImage image) : base(image)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        Focusable = false;
        // The child forwards clicks to the owning component, so a click on the picture counts as a
        // click on the InputImage.
        imageElement = new ClickableImageElement(this);
        this.Children.Add(imageElement);
    }

    internal override void ReleaseResources()
    {
        if (canAnimate)
        {
            StopAnimation();
        }
    }

    class ClickableImageElement : ImageElement
    {
        private InputImageElement owner;

        internal ClickableImageElement(InputImageElement owner)
        {
            this.owner = owner;
            HitTestable = true;
        }

        public override void OnClick(System.EventArgs e)
        {
            this.owner.InputComponent.DoOnClick(true);
        }
    }

    internal System.Drawing.Image Image
    {
        get
        {
            return imageElement.Image;
        }
        set
        {
            // This is a reference comparison, so assigning the same image again neither restarts
            // animation nor raises the event.
            if (Image != value)
            {
                // StopAnimate is given the current Image through the getter, so it must run while
                // the old image is still set. Otherwise the old image would keep calling
                // OnFrameChanged.
                StopAnimation();
                // A null image is treated as not animatable.
                canAnimate = value != null ? System.Drawing.ImageAnimator.CanAnimate(value) : false;
                imageElement.Image = value;
                ImageComponent.RaiseImageChanged();
            }
        }
    }

    internal InputImageAlignment Alignment
    {
        get
        {
            return alignment;
        }
        set
        {
            if (alignment != value)
            {
                alignment = value;
                ReapplyTheme();
                ImageComponent.RaiseImageAlignChanged();
            }
        }
    }

    internal InputImageScaling Scaling
    {
        get
        {
            return scaling;
        }
        set
        {
            if (scaling != value)
            {
                scaling = value;
                ReapplyTheme();
                ImageComponent.RaiseImageScalingChanged();
            }
        }
    }

    internal override int ElementHeight
    {
        get
        {
            // A value of -1 tells callers that this axis is auto-sized.
            return imageElement.AutoHeight ? -1 : imageElement.Height;
        }
        set
        {
            imageElement.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get
        {
            return imageElement.AutoWidth ? -1 : imageElement.Width;
        }
        set
        {
            imageElement.Width = value;
        }
    }

    private InputImage ImageComponent
    {
        get
        {
            return (InputImage)InputComponent;
        }
    }

    internal override C1.Framework.Element RootElement
    {
        get
        {
            return imageElement;
        }
    }

    internal override void ApplyStyle(InputPanelStyleBuilder builder)
    {
        ResetStyle();
        StyleFactory factory = InputComponent.StyleFactory;
        Style = factory.GetElementStyle(this, builder[XElementStyles.InputImage]);
        System.Drawing.Image image = imageElement.Image;
        InputComponent ic = InputComponent;
        // The image's natural size is applied only when there is an image and the component has no
        // explicit element size. On each axis, the component must also be auto-sized (negative) or
        // not spread. If either axis has a fixed size and Spread alignment, the child keeps its
        // current size.
        if (image != null && ic.ElementHeight < 0 && ic.ElementWidth < 0
             && (ic.Height < 0 || ic.EffectiveVerticalAlign != InputContentAlignment.Spread)
             && (ic.Width < 0 || ic.EffectiveHorizontalAlign != InputContentAlignment.Spread))
        {
            System.Drawing.Size size = builder.ScaleSize(image.Size);
            imageElement.Width = size.Width;
            imageElement.Height = size.Height;
        }
        C1.Framework.Style s = builder[XElementStyles.ImageElement].Clone();
        // Both casts go through the numeric value, so each component enum must keep the same
        // values as the framework enum it is cast to.
        s.ImageAlignment = (C1.Framework.ImageAlignment)(byte)alignment;
        s.ImageScaling = (C1.Framework.ImageScaling)(byte)scaling;
        imageElement.Style = s;
    }

    public override void Layout(System.Drawing.Graphics g)
    {
        // Auto-sized axes are reset to -1 before the base layout, so the framework measures them
        // again instead of keeping an earlier size.
        if (imageElement.AutoWidth)
        {
            imageElement.Width = -1;
        }
        if (imageElement.AutoHeight)
        {
            imageElement.Height = -1;
        }
        base.Layout(g);
        SetDirty(false);
    }

    public override void Render(System.Drawing.Graphics g, System.Drawing.Rectangle clip)
    {
        // Animation runs only outside design mode; design mode instead draws a dashed outline.
        bool designMode = IsDesignMode;
        if (canAnimate && !designMode)
        {
            // A disabled element stops animating. Because animating becomes false, the next
            // enabled paint registers the image again.
            if (!IsEnabled)
            {
                this.StopAnimation();
            }
            else if (animating)
            {
                System.Drawing.ImageAnimator.UpdateFrames();
            }
            else
            {
                // Registration happens once per run; the animating flag prevents repeated Animate
                // calls on every paint.
                System.Drawing.ImageAnimator.Animate(Image, new System.EventHandler(this.OnFrameChanged));
                animating = true;
            }
        }
        base.Render(g, clip);
        if (designMode)
        {
            this.DrawDesignBorder(g);
        }
    }

    private void DrawDesignBorder(System.Drawing.Graphics g)
    {
        System.Drawing.Rectangle rectangle = imageElement.GetBounds(null);
        System.Windows.Forms.ControlPaint.DrawBorder(g, rectangle, System.Drawing.Color.DarkCyan, System.Windows.Forms.ButtonBorderStyle.Dashed);
    }

    private void StopAnimation()
    {
        if (animating)
        {
            // A new delegate unregisters the earlier one because delegates compare equal when they
            // share the same target and method.
            System.Drawing.ImageAnimator.StopAnimate(Image, new System.EventHandler(this.OnFrameChanged));
            animating = false;
        }
    }

    private void OnFrameChanged(object sender, System.EventArgs e)
    {
        InputComponent component = InputComponent;
        // Animation stops when the component has left its panel or collection, was disposed, or
        // this element is hidden. A later Render restarts it, since animating is then false.
        if (component.InputPanel == null || component.IsDisposed || component.Collection == null || !IsVisible)
        {
            this.StopAnimation();
            return;
        }
        component.InputPanel.Invalidate();
    }
}
