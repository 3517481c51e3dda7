/*
 * Implements a check box inside an input panel as a small element tree: a nested button holds a
 * dock panel whose image cell shows the check glyph and whose text cell shows the caption. The
 * nested button owns the check state, raises the checked-changed notification on the input
 * component and copies its pressed and hot flags onto the outer element. ApplyStyle sizes the
 * check image and docks it left, right or top according to the alignment. UpdateStyle answers the
 * inline styles named "CheckImage" and "NormalText" from the current state. Space pressed then
 * released, a left click released over the button, and a mnemonic key all end in the button's
 * action, which advances the check state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel
{
    internal class CheckBoxElement : XInputElement
    {
        /// <summary>
        /// Holds the check state and handles mouse input; the outer element's Checked and
        /// CheckState read and write through it.
        /// </summary>
        CheckBoxButton button;
        DockPanel dockPanel;
        RowPanel imageCell;
        RowPanel textCell;
        Element checkImage;
        TextElement textElement;

        /// <summary>
        /// The default value is Left, so until Alignment is set ApplyStyle docks the image on the
        /// left.
        /// </summary>
        System.Windows.Forms.HorizontalAlignment alignment;
        /// <summary>
        /// Read only by the button's PerformAction to choose between a two-way toggle and a
        /// three-way cycle; setting it does not restyle anything.
        /// </summary>
        bool threeState;

        internal CheckBoxElement(InputCheckBox inputCheckBox)
            : base(inputCheckBox)
        {
        }

        /// <summary>
        /// Base initialization runs first. The tree built here is button &gt; dockPanel &gt;
        /// {imageCell docked Left holding checkImage, textCell filling the rest holding
        /// textElement}, and ApplyStyle later re-docks imageCell by alignment.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            this.AutoEllipsis = true;
            this.button = new CheckBoxButton(this);

            this.dockPanel = new DockPanel();
            this.imageCell = new RowPanel();
            this.checkImage = new Element();

            this.textCell = new RowPanel();
            this.textElement = new EllipsisTextElement(this);
            this.textElement.Text = string.Empty;

            imageCell.Children.Add(this.checkImage);
            textCell.Children.Add(this.textElement);

            this.dockPanel.AddChild(this.imageCell, System.Windows.Forms.DockStyle.Left);
            this.dockPanel.AddChild(this.textCell, System.Windows.Forms.DockStyle.Fill);

            button.Children.Add(this.dockPanel);
            this.Children.Add(this.button);
        }

        #region Properties

        internal InputCheckBox CheckBoxItem
        {
            get { return (InputCheckBox)this.InputComponent; }
        }

        /// <summary>
        /// Gives false when the component is not hosted in a panel; a true value makes
        /// PerformAction ignore clicks, keys and mnemonics.
        /// </summary>
        internal bool ReadOnly
        {
            get
            {
                C1InputPanel inputPanel = this.InputComponent.InputPanel;
                return (inputPanel == null) ? false : inputPanel.ReadOnly;
            }
        }

        internal bool ThreeState
        {
            get
            {
                return this.threeState;
            }
            set
            {
                this.threeState = value;
            }
        }

        /// <summary>
        /// Reading gives true only for Checked, so Indeterminate reads as false; writing false from
        /// Indeterminate moves the state to Unchecked.
        /// </summary>
        internal bool Checked
        {
            get { return this.button.Checked; }
            set { this.button.Checked = value; }
        }


        internal System.Windows.Forms.CheckState CheckState
        {
            get { return this.button.CheckState; }
            set { this.button.CheckState = value; }
        }

        internal string Text
        {
            get { return this.textElement.Text; }
            set { this.textElement.Text = value; }
        }

        internal Element CheckImage
        {
            get { return this.checkImage; }
        }


        /// <summary>
        /// Only a real change triggers ReapplyTheme; the dock side and text padding are derived
        /// from this value in ApplyStyle.
        /// </summary>
        internal System.Windows.Forms.HorizontalAlignment Alignment
        {
            get { return this.alignment; }
            set
            {
                if (value != this.alignment)
                {
                    this.alignment = value;
                    this.ReapplyTheme();
                }
            }
        }

        /// <summary>
        /// -1 signals that the button sizes its height automatically; the setter writes the button
        /// height directly.
        /// </summary>
        internal override int ElementHeight
        {
            get { return (this.button.AutoHeight) ? -1 : this.button.Height; }
            set { this.button.Height = value; }
        }


        internal override int ElementWidth
        {
            get { return (this.button.AutoWidth) ? -1 : this.button.Width; }
            set { this.button.Width = value; }
        }

        /// <summary>
        /// The check image is treated as the content, while the button is the root that receives
        /// input.
        /// </summary>
        internal override Element ContentElement
        {
            get { return this.checkImage; }
        }

        internal override Element RootElement
        {
            get { return this.button; }
        }

        #endregion

        /// <summary>
        /// Returns true when the named inline style was filled here and false for any other name.
        /// The border brush, background brush and glyph color come from the first matching state in
        /// the order disabled, pressed, hot, normal.
        /// </summary>
        protected override bool UpdateStyle(DynamicStyle inlineStyle, Element element)
        {
            InputStyle inputStyle = ((InputPanelStyleBuilder)(inlineStyle.Owner)).CurrentStyle;
            StyleColorSet colors = inputStyle.ColorSet;

            switch (inlineStyle.Name)
            {
                case "CheckImage":
                    inlineStyle.Border = new Thickness(1, 1, 1, 1);
                    StyleBrush brush;
                    StyleColor color;
                    if (this.button.IsEnabled == false)
                    {
                        inlineStyle.BorderBrush = colors.GetBrush(StyleColor.ButtonDisabledBorder);

                        brush = StyleBrush.CheckBoxDisabled;
                        color = StyleColor.CheckMarkDisabled;
                    }
                    else if (this.button.IsPressed)
                    {
                        inlineStyle.BorderBrush = colors.GetBrush(StyleColor.ButtonPressedBorder);

                        brush = StyleBrush.ButtonPressed;
                        color = StyleColor.CheckMarkPressed;
                    }
                    else if (this.button.IsHot)
                    {
                        inlineStyle.BorderBrush = colors.GetBrush(StyleColor.ButtonHotBorder);

                        brush = StyleBrush.ButtonHot;
                        color = StyleColor.CheckMarkHot;
                    }
                    else
                    {
                        inlineStyle.BorderBrush = colors.GetBrush(StyleColor.ButtonBorder);

                        brush = StyleBrush.CheckBox;
                        color = StyleColor.CheckMark;
                    }

                    // While checked buttons have a background of their own, any non-Unchecked
                    // state, including Indeterminate, overrides the background with the checked
                    // brush and uses the pressed border, whatever the enabled, pressed or hot state.
                    if (this.InputComponent.InputPanel.HasCheckedBackground &&
                        this.button.CheckState != CheckState.Unchecked)
                    {
                        inlineStyle.BorderBrush = colors.GetBrush(StyleColor.ButtonPressedBorder);
                        brush = StyleBrush.CheckBoxChecked;
                    }

                    // Unchecked has no case here, so no glyph is assigned as the back image in
                    // that state.
                    switch (this.button.CheckState)
                    {
                        case CheckState.Checked:
                            inlineStyle.BackImage = inputStyle.GlyphSet.GetColored(
                                StyleGlyph.CheckMark, colors[color], false);
                            break;

                        case CheckState.Indeterminate:
                            inlineStyle.BackImage = inputStyle.GlyphSet.GetColored(
                                StyleGlyph.IndeterminateMark, colors[color], false);
                            break;
                    }
                    // The background brush is assigned after the override above so the checked
                    // brush wins when it applies.
                    inlineStyle.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(brush);
                    return true;
                // Enabled text uses the style factory's adjusted text color; disabled text uses
                // the DisabledText color unchanged.
                case "NormalText":
                    if (this.IsEnabled)
                        inlineStyle.ForeColor = this.InputComponent.StyleFactory.AdjustForeColor(colors[StyleColor.Text]);
                    else
                        inlineStyle.ForeColor = colors[StyleColor.DisabledText];
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Styles are reset first so values left from an earlier alignment or theme do not carry
        /// over. The check image size is the zoomed CheckBoxSize constant plus the image style's
        /// margins; for example, if ZoomValue gives 20 and the margins total 2 horizontally, the
        /// width is 22.
        /// </summary>
        internal override void ApplyStyle(InputPanelStyleBuilder inputElementStyles)
        {
            this.ResetStyle();

            var inputStyle = inputElementStyles.CurrentStyle;
            var styleFactory = this.InputComponent.StyleFactory;

            base.Style = styleFactory.GetElementStyle(this, inputElementStyles[XElementStyles.CheckRadio]);
            this.button.Style = inputElementStyles[XCoreStyles.SpreadContents];
            this.dockPanel.Style = inputElementStyles[XCoreStyles.SpreadContents];
            this.imageCell.Style = inputElementStyles[XCoreStyles.ImageCell];

            Style imageStyle = inputElementStyles[XElementStyles.CheckImage];
            this.checkImage.Style = imageStyle;
            this.checkImage.Width = inputElementStyles.ZoomValue(inputStyle.ConstSet[StyleConst.CheckBoxSize]) + imageStyle.Margins.Width;
            this.checkImage.Height = inputElementStyles.ZoomValue(inputStyle.ConstSet[StyleConst.CheckBoxSize]) + imageStyle.Margins.Height;

            var inputPanel = this.InputComponent.InputPanel;
            // The panel's child spacing is scaled and then used as the gap between the image and
            // the text.
            Size spacing = inputElementStyles.ScaleSize(inputPanel.ChildSpacing);

            // Left docks the image left and pads the text on the left by the spacing width; Right
            // mirrors that on the right; Center docks the image on top and pads the text on top by
            // the spacing height. The text styles are cloned so that setting Padding does not
            // change the shared style.
            switch (this.alignment)
            {
                case System.Windows.Forms.HorizontalAlignment.Left:
                    this.textCell.Style = inputElementStyles[XElementStyles.CheckRadioLeft].Clone();
                    this.textCell.Style.Padding = new Thickness(spacing.Width, 0, 0, 0);

                    // The dock side is compared first so SetDock is called only when the side
                    // actually changes.
                    if (this.dockPanel.GetDock(this.imageCell) != System.Windows.Forms.DockStyle.Left)
                        this.dockPanel.SetDock(this.imageCell, System.Windows.Forms.DockStyle.Left);
                    break;

                case System.Windows.Forms.HorizontalAlignment.Right:
                    this.textCell.Style = inputElementStyles[XElementStyles.CheckRadioRight].Clone();
                    this.textCell.Style.Padding = new Thickness(0, 0, spacing.Width, 0);

                    if (this.dockPanel.GetDock(this.imageCell) != System.Windows.Forms.DockStyle.Right)
                        this.dockPanel.SetDock(this.imageCell, System.Windows.Forms.DockStyle.Right);
                    break;

                case System.Windows.Forms.HorizontalAlignment.Center:
                    this.textCell.Style = inputElementStyles[XElementStyles.CheckRadioTop].Clone();
                    this.textCell.Style.Padding = new Thickness(0, spacing.Height, 0, 0);

                    if (this.dockPanel.GetDock(this.imageCell) != System.Windows.Forms.DockStyle.Top)
                        this.dockPanel.SetDock(this.imageCell, System.Windows.Forms.DockStyle.Top);
                    break;
            }
            this.textElement.Style = styleFactory.GetDerivedStyle(inputElementStyles[XCoreStyles.NormalText], false);
        }

        /// <summary>
        /// Draws the focus cue around the text only, not the glyph, widened by 2 pixels on each
        /// side and made 1 pixel taller, using the text color over the panel background color.
        /// </summary>
        internal override void DrawFocusRectangle(Graphics graphics, C1InputPanel inputPanel)
        {
            InputStyle inputStyle = inputPanel.InputStyle;

            Color color = inputStyle.ColorSet[StyleColor.Text];
            Color backColor = inputStyle.BrushSet.GetBrushProvider(StyleBrush.Panel).GetBrushColor();
            Rectangle bounds = inputPanel.GetBounds(this.textElement);
            bounds.Inflate(2, 0);
            bounds.Height += 1; // Bottom += 1;

            ControlPaint.DrawFocusRectangle(graphics, bounds, color, backColor);
        }

        /// <summary>
        /// Hot is set before the base handler so the focused box stays highlighted. The component's
        /// focus handler is skipped only when the host is a panel whose HasLostFocus is true.
        /// </summary>
        public override void OnGotFocus(EventArgs e)
        {
            this.button.IsHot = true;
            base.OnGotFocus(e);

            var inputPanel = this.HostControl as C1InputPanel;
            if (inputPanel == null || inputPanel.HasLostFocus == false)
                this.InputComponent.DoOnFocus();
        }

        /// <summary>
        /// The invalidated area is the text bounds grown by 2 pixels horizontally and 1 vertically
        /// plus one more row, which covers the focus rectangle drawn by DrawFocusRectangle so it is
        /// erased.
        /// </summary>
        public override void OnLostFocus(EventArgs e)
        {
            this.button.IsHot = false;
            C1InputPanel inputPanel = this.InputComponent.InputPanel;
            if (inputPanel != null)
            {
                Rectangle invalidateRect = inputPanel.GetBounds(this.textElement);
                invalidateRect.Inflate(2, 1);
                invalidateRect.Height += 1; // Bottom += 1
                inputPanel.Invalidate(invalidateRect);
            }
            this.InputComponent.DoOnLostFocus();
        }

        /// <summary>
        /// Escape is claimed as an input key only while the button is pressed, so OnKeyUp can
        /// receive it and cancel the press.
        /// </summary>
        public override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Escape || keyData == (Keys.Shift | Keys.Escape))
            {
                if (this.button.IsPressed)
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// The component's own key handlers run first and can mark the key handled to block the
        /// default behavior. Space with no modifier or with Shift only presses the button; the
        /// action runs on key up.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            this.InputComponent.DoOnKeyDown(e);
            if (e.Handled)
                return;
            if (e.KeyCode == Keys.Space)
            {
                if (e.Modifiers == 0 || e.Modifiers == Keys.Shift)
                {
                    this.button.IsPressed = true;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Nothing happens unless the button is still pressed, so a key up with no matching Space
        /// down is ignored. Releasing Space runs the action, while Escape releases the press
        /// without running it.
        /// </summary>
        public override void OnKeyUp(KeyEventArgs e)
        {
            this.InputComponent.DoOnKeyUp(e);
            if (e.Handled || this.button.IsPressed == false)
                return;

            if (e.Modifiers == Keys.None || e.Modifiers == Keys.Shift)
            {
                if (e.KeyCode == Keys.Space)
                {
                    this.button.IsPressed = false;
                    this.button.ExecuteAction();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    this.button.IsPressed = false;
                    e.Handled = true;
                }
            }
        }

        public override void OnKeyPress(KeyPressEventArgs e)
        {
            this.InputComponent.DoOnKeyPress(e);
        }

        /// <summary>
        /// A mnemonic matches only when the element is visible and enabled and the character
        /// follows an ampersand in Text, as Control.IsMnemonic decides.
        /// </summary>
        internal override bool IsMnemonicMatch(char ch)
        {
            return this.IsVisible &&
                this.IsEnabled &&
                Control.IsMnemonic(ch, this.Text);
        }

        /// <summary>
        /// Runs the action straight away with no pressed phase and always reports the mnemonic as
        /// handled, even when PerformAction then declines because of read-only or focus rules.
        /// </summary>
        internal override bool ProcessMnemonic(char ch)
        {
            this.TestKeyMatch(true);
            this.button.ExecuteAction();
            return true;
        }

        /// <summary>
        /// The button's hot and pressed state drives the check image styling, and it holds the
        /// check state.
        /// </summary>
        class CheckBoxButton : InputComponentPanel
        {
            private CheckBoxElement owner;

            CheckState checkState;
            bool isMouseDown;

            internal CheckBoxButton(CheckBoxElement input)
                : base(input.InputComponent)
            {
                this.owner = input;

            }

            internal bool Checked
            {
                get { return (this.checkState == CheckState.Checked); }
                set { this.CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
            }

            internal CheckState CheckState
            {
                get { return this.checkState; }
                set
                {
                    // Only an actual change has any effect, and during component initialization
                    // the new value is stored silently. Otherwise hot is cleared, CheckedChanged
                    // is raised, and hot is set again if the owner has focus or the pointer is
                    // over the button; if neither holds, the check image is invalidated directly.
                    if (value != this.checkState)
                    {
                        this.checkState = value;
                        if (((IInputComponent)(this.owner.InputComponent)).Initializing == false)
                        {
                            base.IsHot = false;
                            this.owner.CheckBoxItem.RaiseCheckedChanged(EventArgs.Empty);
                            if (this.owner.Focused || InputUtil.IsElementHot(this))
                                base.IsHot = true;
                            else
                                this.InvalidateCheckImage();
                        }
                    }
                }
            }

            /// <summary>
            /// The state changes only when the button is clickable, the panel is not read-only, and
            /// the owner has focus whenever it requires focus. Three-state mode cycles Checked to
            /// Indeterminate to Unchecked and back to Checked. Two-state mode goes through Checked,
            /// so Indeterminate becomes Checked. The click notification is sent after the state has
            /// changed.
            /// </summary>
            protected override void PerformAction()
            {
                if (this.IsClickable() && !this.owner.ReadOnly)
                {
                    if (!this.owner.RequiresFocus || this.owner.Focused)
                    {
                        if (!this.owner.ThreeState)
                            this.Checked = !this.Checked;
                        else
                        {
                            switch (this.CheckState)
                            {
                                case CheckState.Checked:
                                    this.CheckState = CheckState.Indeterminate;
                                    break;

                                case CheckState.Indeterminate:
                                    this.CheckState = CheckState.Unchecked;
                                    break;

                                case CheckState.Unchecked:
                                    this.CheckState = CheckState.Checked;
                                    break;
                            }
                        }
                        this.owner.CheckBoxItem.DoOnClick(true);
                    }
                }
            }

            /// <summary>
            /// Each XOR is true only when the current flag differs from the matching bit in
            /// stateValues, so the owner's pressed or hot flag is copied and repainted only when
            /// that flag changed. The check image is invalidated on every call.
            /// </summary>
            protected override void OnStateChanged(ElementFlags stateValues)
            {
                if (this.owner != null)
                {
                    if (base.IsPressed ^ ((stateValues & ElementFlags.IsPressed) == ElementFlags.IsPressed))
                    {
                        this.owner.IsPressed = base.IsPressed;
                        this.owner.Invalidate();
                    }

                    if (base.IsHot ^ ((stateValues & ElementFlags.IsHot) == ElementFlags.IsHot))
                    {
                        this.owner.IsHot = base.IsHot;
                        this.owner.InvalidateElement();
                    }
                    this.InvalidateCheckImage();
                }
            }

            /// <summary>
            /// Only a left press on a clickable button starts tracking; isMouseDown then drives the
            /// move and release logic.
            /// </summary>
            public override void OnMouseDown(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left && this.IsClickable())
                {
                    this.isMouseDown = true;
                    base.IsPressed = true;
                }
            }

            /// <summary>
            /// While tracking, the pressed look follows whether the pointer is over the button, so
            /// dragging off it shows the box released.
            /// </summary>
            public override void OnMouseMove(MouseEventArgs e)
            {
                if (this.isMouseDown)
                    base.IsPressed = InputUtil.IsElementHot(this);
            }

            /// <summary>
            /// The action runs only when the left button is released over the button; the pressed
            /// flag is cleared either way, so a release elsewhere cancels the click.
            /// </summary>
            public override void OnMouseUp(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left && this.isMouseDown)
                {
                    this.isMouseDown = false;
                    if (InputUtil.IsElementHot(this))
                    {
                        this.owner.TestKeyMatch(true);
                        this.PerformAction();
                    }
                    base.IsPressed = false;
                }
            }

            /// <summary>
            /// A focused box keeps its hot look when the pointer leaves, which matches OnGotFocus
            /// setting hot.
            /// </summary>
            public override void OnMouseLeave(EventArgs e)
            {
                if (this.owner.Focused == false)
                    base.IsHot = false;
            }

            private void InvalidateCheckImage()
            {
                if (this.owner.CheckImage != null)
                    this.owner.CheckImage.Invalidate();
            }
        }
    }
}
