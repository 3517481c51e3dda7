/*
 * Builds and styles a split button whose main part (MainButtonPanel) runs the click and whose
 * inherited DropDownElement opens the drop-down. The hover and press states of the two parts are
 * merged into the element's own hot and pressed flags, and UpdateStyle reads those flags to choose
 * border, background, text and arrow colors for each named style. MainButtonPanel pushes its
 * pressed and hot changes up to the owner through OnStateChanged, and the owner's SetHot,
 * RefreshState and RefreshLayout set the hot flags of the parts. On the keyboard, Space, F4 and
 * Alt+Down open the drop-down, Enter runs the main action, and Shift+Space acts either at once or
 * across KeyDown and KeyUp, depending on ElementsShown. BuildLayout must run before the other
 * members, since they use the parts it creates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// Split button element. The MainButtonPanel fills the root as the main button and DropDownElement is
/// docked to the right as the arrow part. ApplyStyle picks menu or standalone styles depending on
/// InMenu.
/// </summary>
internal class SplitButtonElement : MenuItemElement
{
    /// <summary>
    /// Main clickable part; it is created in BuildLayout and is null before that.
    /// </summary>
    private MainButtonPanel _splitButton;

    #region SplitButtonElement

    internal SplitButtonElement(
        InputSplitButton component) : base(component)
    {
    }

    protected override void BuildLayout()
    {
        this.Root = new DockPanel();

        this._splitButton = new MainButtonPanel(this);

        ImageCell = new RowPanel();

        PictureElement = new ImageStyleElement(this, false);

        this.TextCell = new RowPanel();

        this.Label = new EllipsisTextElement(this);
        // The label starts empty; the styles set in ApplyStyle decide how its text looks.
        this.Label.Text = String.Empty;

        ArrowElement = new RowPanel();

        Children.Add(this.Root);
        this.Root.AddChild(base.DropDownElement, DockStyle.Right);
        this.Root.AddChild(_splitButton, DockStyle.Fill);

        _splitButton.Children.Add(ImageCell);
        _splitButton.Children.Add(this.TextCell);

        ImageCell.Children.Add(PictureElement);
        this.TextCell.Children.Add(this.Label);
        this.DropDownElement.Children.Add(ArrowElement);

        // Both content cells start hidden.
        this.ImageCell.Visible = false;
        this.TextCell.Visible = false;
    }

    internal MainButtonPanel ButtonPart
    {
        get { return _splitButton; }
    }

    internal override int ElementHeight
    {
        get
        {
            // -1 marks auto size; the root's dimensions stand for the whole element.
            return (this.Root.AutoHeight == false) ?
                this.Root.Height : -1;
        }
        set
        {
            this.Root.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get
        {
            return (this.Root.AutoWidth == false) ?
                this.Root.Width : -1;
        }
        set
        {
            this.Root.Width = value;
        }
    }

    internal override Element RootElement
    {
        get { return this.Root; }
    }

    protected override bool UpdateStyle(DynamicStyle style, Element owner)
    {
        InputStyle inputStyle = ((InputPanelStyleBuilder)style.Owner).
            CurrentStyle;
        StyleColorSet colorSet = inputStyle.ColorSet;

        switch (style.Name)
        {
            // Outer frame priority is pressed, then hot, then enabled, then disabled; for example,
            // an element that is pressed while its main part is hovered gets the pressed colors,
            // because Pressed is checked first.
            case "SplitOuter":
                style.Border = new Thickness(1, 1, 1, 1);
                if (this.Pressed == true)
                {
                    style.BorderBrush = colorSet.GetBrush(
                        StyleColor.ButtonPressedBorder);
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(
                        StyleBrush.ButtonPressed);
                }
                else if (_splitButton.IsHot == true ||
                    this.DropDownElement.IsHot == true)
                {
                    style.BorderBrush = colorSet.GetBrush(
                        StyleColor.ButtonHotBorder);
                    style.BackBrushProvider =
                        inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                }
                else if (IsEnabled == true)
                {
                    style.BorderBrush = colorSet.GetBrush(
                        StyleColor.ButtonBorder);
                    style.BackBrushProvider =
                        inputStyle.BrushSet.GetBrushProvider(StyleBrush.Button);
                }
                else
                {
                    style.BorderBrush = colorSet.GetBrush(
                        StyleColor.ButtonDisabledBorder);
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(
                        StyleBrush.ButtonDisabled);
                }
                return true;
            case "SplitButton":
                // The main part gets its own background only when the whole element is enabled and
                // not pressed; when only the drop-down is hovered, the main part gets the plain
                // button brush. If no branch applies, the style is left as it is but still
                // reported as handled.
                if (this.Pressed == false && IsEnabled == true)
                {
                    if (_splitButton.IsPressed == true)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(
                            StyleBrush.ButtonPressed);
                    }
                    else if (_splitButton.IsHot == true)
                    {
                        style.BackBrushProvider =
                            inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                    }
                    else if (this.DropDownElement.IsHot == true)
                    {
                        style.BackBrushProvider =
                            inputStyle.BrushSet.GetBrushProvider(StyleBrush.Button);
                    }
                }
                return true;
            case "SplitDropDown":
                if (this.Pressed == false && IsEnabled == true)
                {
                    // Either hovered half gives the drop-down a left-only border as a divider, but
                    // the hot background appears only when the drop-down itself is hovered.
                    if (this.DropDownElement.IsHot == true)
                    {
                        style.Border = new Thickness(1, 0, 0, 0);
                        style.BorderBrush = colorSet.GetBrush(
                            StyleColor.ButtonHotBorder);
                        style.BackBrushProvider =
                            inputStyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                    }
                    else if (_splitButton.IsHot == true)
                    {
                        style.Border = new Thickness(1, 0, 0, 0);
                        style.BorderBrush = colorSet.GetBrush(
                            StyleColor.ButtonHotBorder);
                        style.BackBrushProvider =
                            inputStyle.BrushSet.GetBrushProvider(StyleBrush.Button);
                    }                        
                }
                return true;
            case "NormalText":
                // NormalText checks the main part's hot flag, while MenuText below checks the
                // element's own hot flag.
                if (this.Pressed == true)
                {
                    style.ForeColor =
                        InputComponent.StyleFactory
                        .AdjustForeColor(
                        colorSet[StyleColor.ButtonPressedText]);
                }
                else if (_splitButton.IsHot == true)
                {
                    style.ForeColor =
                        InputComponent.StyleFactory
                        .AdjustForeColor(
                        colorSet[StyleColor.ButtonHotText]);
                }
                else if (IsEnabled == true)
                {
                    style.ForeColor =
                        InputComponent.StyleFactory
                        .AdjustForeColor(
                        colorSet[StyleColor.ButtonText]);
                }
                else
                {
                    style.ForeColor =
                        colorSet[StyleColor.ButtonDisabledText];
                }
                break;
            case "MenuText":
                if (this.Pressed == true)
                {
                    style.ForeColor =
                        InputComponent.StyleFactory
                        .AdjustForeColor(
                        colorSet[StyleColor.MenuPressedText]);
                }
                else if (base.IsHot == true)
                {
                    style.ForeColor =
                        InputComponent.StyleFactory
                        .AdjustForeColor(
                        colorSet[StyleColor.MenuHotText]);
                }
                else if (IsEnabled == true)
                {
                    style.ForeColor =
                        InputComponent.StyleFactory
                        .AdjustForeColor(
                        colorSet[StyleColor.MenuText]);
                }
                else
                {
                    style.ForeColor =
                        colorSet[StyleColor.MenuDisabledText];
                }
                break;
            case "DropDownArrow":
                // Arrow color priority is pressed, disabled, drop-down hovered, then default; for
                // example, an enabled, unpressed element hovered over its main part gets the
                // default arrow color.
                style.BackImage = inputStyle.GlyphSet.GetColored(
                    StyleGlyph.SmallArrowDown,
                    colorSet[this.Pressed ? StyleColor.DropDownArrowPressed :
                        !IsEnabled ? StyleColor.DropDownArrowDisabled :
                        this.DropDownElement.IsHot ? StyleColor.DropDownArrowHot :
                        StyleColor.DropDownArrow],
                    false);
                break;
            case "MenuSplit":
                if (this.Pressed == true)
                {
                    style.BackBrushProvider =
                        inputStyle.BrushSet.GetBrushProvider(StyleBrush.MenuPressed);
                }
                else if (base.IsHot == true)
                {
                    style.BackBrushProvider =
                        inputStyle.BrushSet.GetBrushProvider(StyleBrush.MenuHot);
                }
                break;
            case "MenuSplitDropDown":
                if (this.Pressed == false && IsEnabled == true)
                {
                    // Border on top, right and bottom only, applied just when the element is
                    // enabled and not pressed.
                    style.Border = new Thickness(0, 1, 1, 1);
                    if (this.DropDownElement.IsHot == true)
                    {
                        style.BackBrushProvider =
                            inputStyle.BrushSet.GetBrushProvider(StyleBrush.MenuHot);
                    }
                    else
                    {
                        style.BackBrushProvider = colorSet.GetBrushProvider(
                            StyleColor.DropDownBackground);
                    }
                }
                break;
            case "SubmenuArrowElement":
                StyleColor arrowColor;
                if (this.Pressed == true)
                {
                    arrowColor = StyleColor.PressedSubmenuArrow;
                }
                else if (IsEnabled == false)
                {
                    arrowColor = StyleColor.DisabledSubmenuArrow;
                }
                else if (this.DropDownElement.IsHot == true)
                {
                    arrowColor = StyleColor.HotSubmenuArrow;
                }
                else
                {
                    arrowColor = StyleColor.SubmenuArrow;
                }
                // The third argument takes the style's RightToLeft here, while the drop-down arrow
                // glyph above always passes false.
                style.BackImage = inputStyle.GlyphSet.GetColored(
                    StyleGlyph.SubmenuArrow, colorSet[arrowColor],
                    style.RightToLeft);
                break;
            // Unknown names return false; every handled name returns true, either directly or
            // through the shared return after the switch.
            default:
                return false;
        }
        return true;
    }

    internal override void ApplyStyle(InputPanelStyleBuilder styleBuilder)
    {
        this.ResetStyle();

        InputStyle inputStyle = styleBuilder.CurrentStyle;

        // The picture is resolved once before the mode split; the menu branch then scales it down.
        this.Picture = this.ResolveImage(this.BackgroundImage,
            this.GlyphIndex, this.GlyphName);

        StyleFactory factory = InputComponent.StyleFactory;

        if (this.IsMenuItem == true)
        {
            this.ShowElements();

            this.Picture = InputUtil.ScaleImageToSmall(this.Picture);

            this.Style = styleBuilder[XCoreStyles.SpreadContents];

            this.Root.Style = styleBuilder[XMenuStyles.MenuSplit];

            _splitButton.Style =
                styleBuilder[XMenuStyles.MenuSplitButton];

            this.DropDownElement.Style =
                styleBuilder[XMenuStyles.MenuSplitDropDown];

            ImageCell.Style = styleBuilder[XMenuStyles.MenuImageCell];
            // In menu mode the image cell is a scaled 16x16 size passed through its style's
            // Inflate.
            ImageCell.Size = ImageCell.Style.Inflate(
                styleBuilder.ScaledSize(16, 16));

            this.TextCell.Style = styleBuilder[XMenuStyles.MenuLabelCell];

            ArrowElement.Style = styleBuilder[
                XMenuStyles.SubmenuArrowElement];

            // The menu arrow uses the scaled glyph size without Inflate, unlike the drop-down
            // arrow in the standalone branch.
            ArrowElement.Size = styleBuilder.ScaleSize(
                inputStyle.GlyphSet.GetSize(StyleGlyph.SubmenuArrow));

            this.Label.Style = factory.GetDerivedStyle(
                styleBuilder[XCoreStyles.MenuText], false);
        }
        else
        {
            // Standalone mode routes the base style through GetElementStyle for this element,
            // while menu mode uses the SpreadContents style directly.
            this.Style = factory.GetElementStyle(this,
                styleBuilder[XCoreStyles.SpreadContents]);
            this.Root.Style = styleBuilder[XElementStyles.SplitOuter];

            _splitButton.Style =
                styleBuilder[XElementStyles.SplitButton];
            this.DropDownElement.Style =
                styleBuilder[XElementStyles.SplitDropDown];

            ImageCell.Style = styleBuilder[XElementStyles.MenuImageCell];
            this.TextCell.Style = styleBuilder[XElementStyles.MenuTextCell];

            ArrowElement.Style = styleBuilder[
                XCoreStyles.DropDownArrow];

            ArrowElement.Size = ArrowElement.Style.Inflate(
                styleBuilder.ScaleSize(
                inputStyle.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));

            this.Label.Style = factory.GetDerivedStyle(
                styleBuilder[XCoreStyles.NormalText], false);
        }
        // The image style is applied in both modes, after Picture has been set.
        PictureElement.ApplyImageStyle(styleBuilder);
    }

    internal override void DrawFocusRectangle(System.Drawing.Graphics g,
       C1InputPanel inputPanelOwner)
    {
        // The focus rectangle is drawn only when ElementsShown is false, and it is inset by one
        // pixel around the main part only, so the drop-down half is outside it.
        if (this.ElementsShown == false)
        {
            System.Drawing.Rectangle splitButtonBounds = 
                inputPanelOwner.GetBounds(this._splitButton);
            splitButtonBounds.Inflate(-1, -1);
            ControlPaint.DrawFocusRectangle(g, splitButtonBounds,
                System.Drawing.Color.Black,
                System.Drawing.Color.White);
        }
    }

    #region XInputElementFocusable

    internal override void OnClick()
    {
        base.OnClick();

        // The owning component's click is raised after the base handling.
        this.OwnerComponent.DoOnClick(true);
    }

    #endregion XInputElementFocusable

    internal override void RefreshState()
    {
        // The main part's hot flag is recomputed from the pointer before the base refresh; the
        // element is then forced hot if ElementsShown is true.
        this.ButtonPart.IsHot = InputUtil.IsElementHot(this.ButtonPart);

        base.RefreshState();

        this.UpdateHotState(true);
    }

    internal override void RefreshLayout()
    {
        base.RefreshLayout();

        // When the drop-down opens by keyboard, the main part becomes hot, the drop-down does not,
        // and the shared last-hot element is cleared.
        if (this.IsOpeningByKeyboard == true)
        {
            this.DropDownElement.IsHot = false;
            this.ButtonPart.IsHot = true;
            XInputElement.SetLastHot(null);
        }

        this.UpdateHotState(false);
    }

    internal override void InvalidateElement()
    {
        base.InvalidateElement();

        // Passing Pressed keeps a pressed element hot after invalidation while ElementsShown is
        // true.
        this.UpdateHotState(this.Pressed);
    }

    /// <summary>
    /// The element's own hot flag is derived from its parts only when ElementsShown is true. It is hot
    /// if component is true or either part is hot.
    /// </summary>
    internal void UpdateHotState(bool component)
    {
        if (this.ElementsShown == true)
        {
            base.IsHot = component ||
                this.ButtonPart.IsHot == true ||
                this.DropDownElement.IsHot == true;
        }
    }

    protected override void SetHot(bool component)
    {
        // The pointer decides which part is hot, with the main part taking precedence; with the
        // pointer over neither, the drop-down is cleared and the main part takes the component
        // value. For example, component true with the pointer outside both makes the main part
        // hot.
        if (InputUtil.IsElementHot(this.ButtonPart) == true)
        {
            this.DropDownElement.IsHot = false;
            this.ButtonPart.IsHot = true;
        }
        else if (
            InputUtil.IsElementHot(this.DropDownElement) == true)
        {
            this.ButtonPart.IsHot = false;
            this.DropDownElement.IsHot = true;
        }
        else
        {
            this.DropDownElement.IsHot = false;
            this.ButtonPart.IsHot = component;
        }
    }

    public override bool IsInputKey(Keys keyData)
    {
        // Shift+Escape is claimed only while Shift+Space has pressed the main part with
        // ElementsShown false, so that HandleKeyUp can release it.
        if (keyData == (Keys.Shift | Keys.Escape) &&
            this.ElementsShown == false && this.ButtonPart.IsPressed == true)
        {
            return true;
        }
        else
        {
            return base.IsInputKey(keyData);
        }
    }

    protected override void HandleEnterKey(KeyEventArgs e)
    {
        // These comparisons use KeyData, so they need the exact key with no modifiers; Shift+Space
        // has KeyData Space|Shift, fails the Space test, and falls to the next branch.
        if (e.KeyData == Keys.Space || e.KeyData == Keys.F4 ||
            (e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt))
        {
            this.DropDownElement.ExecuteAction();
            e.Handled = true;
        }
        // Space with shift
        else if (e.KeyCode == Keys.Space &&
            e.Modifiers == Keys.Shift)
        {
            // With ElementsShown true, Shift+Space runs the main action at once; otherwise it only
            // presses the part, and HandleKeyUp finishes the action.
            if (this.ElementsShown == true)
            {
                this.ButtonPart.ExecuteAction();
            }
            else
            {
                this.ButtonPart.IsPressed = true;
            }
            e.Handled = true;
        }
        else if (e.KeyData == Keys.Enter)
        {
            this.ButtonPart.ExecuteAction();
            e.Handled = true;
        }
    }

    protected override void HandleKeyUp(KeyEventArgs e)
    {
        // Space with shift
        if (this.ElementsShown == false && this.ButtonPart.IsPressed == true
            && e.Modifiers == Keys.Shift)
        {
            // Releasing Space runs the main action, while releasing Escape un-presses the part
            // without running it.
            if (e.KeyCode == Keys.Space)
            {
                this.ButtonPart.ExecuteAction();
                e.Handled = true;
            }
            // Escape
            else if (e.KeyCode == Keys.Escape)
            {
                this.ButtonPart.IsPressed = false;
                e.Handled = true;
            }
        }
    }

    internal override bool IsMnemonicMatch(char charCode)
    {
        // A mnemonic matches only for a visible, enabled element whose Text contains that
        // mnemonic.
        return base.IsVisible == true && this.IsEnabled == true &&
            Control.IsMnemonic(charCode, this.Text);
    }

    internal override bool ProcessMnemonic(char charCode)
    {
        // A mnemonic opens the drop-down rather than running the main action, and it always
        // reports the key as handled.
        this.DropDownElement.ExecuteAction();
        return true;
    }

    internal InputSplitButton OwnerComponent
    {
        // The cast relies on InputComponent being the InputSplitButton passed to the constructor.
        get { return (InputSplitButton)InputComponent; }
    }
    #endregion SplitButtonElement
}

/// <summary>
/// Main clickable half of a split button; it tracks a mouse press in _pushed and mirrors its
/// pressed and hot changes onto the owning SplitButtonElement.
/// </summary>
internal class MainButtonPanel : InputComponentPanel
{
    private SplitButtonElement _owner;
    /// <summary>
    /// True from a left-button press on this part until the left release, so that MouseMove and
    /// MouseUp act only on presses that began here.
    /// </summary>
    private bool _pushed;

    #region MainButtonPanel

    internal MainButtonPanel(
        SplitButtonElement commandOwner)
        : base(commandOwner.InputComponent)
    {
        this._owner = commandOwner;
    }

    internal SplitButtonElement Owner
    {
        get { return this._owner; }
    }

    public override void OnMouseLeave(EventArgs e)
    {
        // The part stays hot while the owner has focus; otherwise leaving the part clears its hot
        // flag and rebuilds the owner's hot state.
        if (this._owner.Focused == false)
        {
            base.IsHot = false;
            this._owner.UpdateHotState(this._owner.Pressed);
        }
    }

    public override void OnMouseDown(
        System.Windows.Forms.MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left &&
            this.IsClickable() == true)
        {
            _pushed = true;
            base.IsPressed = true;
        }
    }

    public override void OnMouseMove(
        System.Windows.Forms.MouseEventArgs e)
    {
        if (this._pushed == true)
        {
            // While pushed, the pressed look follows the pointer; for example, dragging off the
            // part shows it unpressed, and dragging back shows it pressed again.
            base.IsPressed = InputUtil.IsElementHot(this);
        }
    }

    public override void OnMouseUp(
        System.Windows.Forms.MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left && this._pushed)
        {
            this._pushed = false;

            // A release counts as a click only when the pointer is still over the part.
            if (InputUtil.IsElementHot(this))
            {
                this._owner.TestKeyMatch(true);

                this.PerformAction();
            }

            // The pressed flag is cleared on every left release after a push, whether or not the
            // click ran.
            base.IsPressed = false;
        }
    }

    protected override void PerformAction()
    {
        SplitButtonElement commandOwner = this._owner;

        if (this.IsClickable() == false)
        {
            return;
        }

        // The action runs when ElementsShown is true, when the owner does not require focus, or
        // when it already has it; otherwise the click is ignored.
        if (commandOwner.ElementsShown == true ||
            commandOwner.RequiresFocus == false ||
            commandOwner.Focused == true)
        {
            base.IsPressed = false;
            if (commandOwner.ElementsShown == false)
            {
                // With ElementsShown false, hot is cleared before the click and recomputed
                // afterwards from focus and pointer position; the recompute is skipped if the
                // click disposed the component.
                base.IsHot = false;
            }

            commandOwner.OnClick();

            if (commandOwner.ElementsShown == false &&
                commandOwner.InputComponent.IsDisposed == false)
            {
                base.IsHot = commandOwner.Focused ||
                    InputUtil.IsElementHot(this);
            }
        }
    }

    protected override void OnStateChanged(Element.ElementFlags oldState)
    {
        // _owner is assigned only after the base constructor has run, so it is null in any state
        // change raised before that.
        if (this._owner != null)
        {
            // The pressed flag is pushed to the owner only when it actually changed compared with
            // the old flags.
            if (base.IsPressed != 
                ((oldState & Element.ElementFlags.Pressed) ==
                Element.ElementFlags.Pressed))
            {
                this._owner.IsPressed = base.IsPressed;
                this._owner.Invalidate();
            }

            if (base.IsHot != ((oldState & Element.ElementFlags.MouseHover) ==
                Element.ElementFlags.MouseHover))
            {
                this._owner.IsHot = base.IsHot;
                // InvalidateElement on the owner also re-derives its hot state from both parts
                // through UpdateHotState.
                this._owner.InvalidateElement();
            }
        }
    }

    #endregion MainButtonPanel
}
