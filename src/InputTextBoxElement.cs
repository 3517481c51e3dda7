/*
 * Hosts a single-line WinForms TextBox inside an input-panel element and sends the TextBox's
 * keyboard, mouse and focus events on to the owning component. It also tracks whether the user has
 * edited the text since the last committed value. Initialize creates the inner InputTextElement
 * and wires every handler, so the other members can rely on the TextBox only after it has run.
 * m_ctlLastValue holds the committed text: it is captured on focus gain when no edit is pending,
 * refreshed by FinishEditing and SetTextSilently, and written back by CancelEditing. Enter
 * validates and commits a pending edit, Escape rolls it back, and OnValidating commits during
 * focus-driven validation; a cancelled validation leaves IsValidationPending set so that a later
 * pass retries.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

internal class InputTextBoxElement : XInputElement
{
    /// <summary>
    /// Inner element that owns the real TextBox; it is null until Initialize runs, which is why
    /// OnStateChanged checks it.
    /// </summary>
    private InputTextElement  m_TextBox;
    /// <summary>
    /// ApplyStyle reads this and maps it onto the inner element's style; the setter reapplies the
    /// theme only when the value actually changes.
    /// </summary>
    private HorizontalAlignment _alignment;
    /// <summary>
    /// Revert target for Escape, updated only at commit points and on focus gain, not on every
    /// keystroke.
    /// </summary>
    private string  m_ctlLastValue;

    #region InputTextBoxElement

    internal InputTextBoxElement(
        InputTextBox component) : base(component)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        // The inner element is added as a child before the TextBox is configured, and
        // HostedControl, HostedTextBox and RootElement all resolve through it.
        m_TextBox = new InputTextElement(this);
        Children.Add(m_TextBox);

        TextBox textBox = m_TextBox.TextBox;
        // With AcceptsReturn false, the Enter branch in the KeyDown handler and the
        // carriage-return check in the KeyPress handler both stay active.
        textBox.MaxLength = 250;
        textBox.AcceptsTab = false;
        // The TextBox stays out of the form's own tab order; OnGotFocus on this element is what
        // moves focus into it.
        textBox.TabStop = false;
        textBox.AcceptsReturn = false;
        textBox.Multiline = false;

        textBox.Click += new EventHandler(this._TextBox_Click);
        textBox.DoubleClick += new EventHandler(this._TextBox_DoubleClick);
        textBox.TextChanged += new EventHandler(this._TextBox_TextChanged);
        textBox.GotFocus += new EventHandler(this._TextBox_GotFocus);
        textBox.LostFocus += new EventHandler(this._TextBox_LostFocus);
        textBox.KeyDown += new KeyEventHandler(this._TextBox_KeyDown);
        textBox.KeyUp += new KeyEventHandler(this._TextBox_KeyUp);
        textBox.KeyPress += new KeyPressEventHandler(
            this._TextBox_KeyPress);
        textBox.MouseDown += new MouseEventHandler(this._TextBox_MouseDown);
        textBox.MouseMove += new MouseEventHandler(this._TextBox_MouseMove);
        textBox.MouseUp += new MouseEventHandler(this._TextBox_MouseUp);
    }

    protected override Control HostedControl { get
        { return this.m_TextBox.TextBox; }
    }

    internal HorizontalAlignment TextAlignment {
        get {
            return _alignment;
        }
        set {
            if (_alignment != value)
            {
                _alignment = value;
                ReapplyTheme();
            }
        }
    }

    internal TextBox HostedTextBox
    {
        get {
            return this.m_TextBox.TextBox;
        }
    }

    internal bool ReadOnly {
        get {
            return this.m_TextBox.ReadOnly;
        }
        set {
            this.m_TextBox.ReadOnly = value;
        }
    }

    internal string InitialText {
        get {
            return this.m_TextBox.CueBanner;
        }
        set {
            this.m_TextBox.CueBanner = value;
        }
    }

    internal InitialSelection InitialSelectionMode
    {
        get
        {
            return this.m_TextBox.InitialSelection;
        }
        set
        {
            this.m_TextBox.InitialSelection = value;
        }
    }

    internal override int ElementHeight
    {
        get 
        { 
            // -1 marks an auto-sized height, so callers get a fixed value only when AutoHeight is
            // off.
            return (this.m_TextBox.AutoHeight == false) ? 
                this.m_TextBox.Height : -1;
        }
        set
        {
            this.m_TextBox.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get 
        { 
            return (this.m_TextBox.AutoWidth == false) ?
                this.m_TextBox.Width : -1;
        }
        set
        {
            this.m_TextBox.Width = value;
        }
    }

    internal override Element RootElement
    {
        get { return m_TextBox; }
    }

    public override void Render(System.Drawing.Graphics g,
        System.Drawing.Rectangle clipRect)
    {
        base.Render(g, clipRect);
        
        // The underline is drawn after the base render so that it sits on top, and it uses the
        // TextBox's focus state at paint time.
        this.DrawEditorUnderline(g, clipRect, this.HostedTextBox.Focused);
    }

    protected override bool UpdateStyle(DynamicStyle style, Element owner)
    {
        StyleColorSet colorSet = ((InputPanelStyleBuilder)
            style.Owner).CurrentStyle.ColorSet;

        // Only the "TextBoxElement" style name is handled here; any other name returns false.
        if (style.Name == "TextBoxElement")
        {
            style.Border = new Thickness(1, 1, 1, 1);

            if (IsEnabled == false)
            {
                style.BackBrushProvider = colorSet.GetBrushProvider(
                    StyleColor.BoxDisabledBackground);
                style.ForeColor = colorSet[StyleColor.BoxDisabledText];
                style.BorderBrush = colorSet.GetBrush(
                    StyleColor.BoxDisabledBorder);
            }
            else
            {
                style.BackBrushProvider = colorSet.GetBrushProvider(
                    StyleColor.BoxBackground);
                style.ForeColor =
                    InputComponent.StyleFactory.AdjustForeColor(
                    colorSet[StyleColor.BoxText]);
                // The border turns hot while the element is either focused or hovered; the
                // disabled branch above never shows a hot border.
                style.BorderBrush = colorSet.GetBrush(
                    (this.HasFocus == true || this.IsHot == true) ?
                    StyleColor.BoxHotBorder :
                    StyleColor.BoxBorder);
            }
            return true;
        }
        return false;
    }

    internal override void ApplyStyle(InputPanelStyleBuilder styleBuilder)
    {
        // The previous style is reset before new styles are built from the current style builder.
        this.ResetStyle();

        StyleFactory factory = InputComponent.StyleFactory;
        
        this.Style = factory.GetElementStyle(this,
            styleBuilder[XCoreStyles.TopAlignedContents]);
        // The inner element gets its own derived style, which the alignment switch below then
        // modifies.
        Style style = factory.GetDerivedStyle(
            styleBuilder[XElementStyles.TextBoxElement], true);

        // Converts the WinForms alignment to the framework's Alignment; with any other value, the
        // derived style keeps its own alignment.
        switch(this._alignment)
        {
            case HorizontalAlignment.Center:
                style.HorizontalAlignment = Alignment.Center;
                break;
            case HorizontalAlignment.Right:
                style.HorizontalAlignment = Alignment.Right;
                break;
            case HorizontalAlignment.Left:
                style.HorizontalAlignment = Alignment.Left;
                break;
        }
        m_TextBox.Style = style;
    }

    internal override void InvalidateElement()
    {
        this.Invalidate();
    }

    protected override void OnStateChanged(Element.ElementFlags oldState)
    {
        // The null check covers state changes that arrive before Initialize has created the inner
        // element.
        if (m_TextBox != null &&
            this.Enabled != ((oldState & Element.ElementFlags.Disabled) != 0))
        {
            this.Invalidate();
        }
    }

    public override void OnValidating(CancelEventArgs cea)
    {
        // Validated is set up front, so a pass with no edit and nothing pending still counts as
        // validated.
        this.Validated = true;

        if (this.IsValueChanged == true || this.IsValidationPending == true)
        {
            // The pending flag is cleared before calling the base, so a successful pass ends it;
            // on cancel it is set again below so that the next validation retries.
            this.IsValidationPending = false;

            base.OnValidating(cea);

            if (cea.Cancel == true)
            {
                this.IsValidationPending = true;
                this.Validated = false;
                return;
            }

            // A pass triggered only by a pending validation, with no new edit, does not commit.
            if (this.IsValueChanged == true)
            {
                this.FinishEditing();
            }
        }
    }

    public override bool IsInputKey(Keys keyData)
    {
        if (this.IsValueChanged == true)
        {
            // While an edit is pending, Enter and Escape are claimed as input keys so that they
            // reach the KeyDown handler, which commits or reverts; otherwise the base decides.
            if (keyData == Keys.Enter || keyData == Keys.Escape)
            {
                return true;
            }
        }
        return base.IsInputKey(keyData);
    }

    public override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        C1InputPanel panel = this.HostControl as C1InputPanel;
        // If the host is not a C1InputPanel, the component focus notification always runs; inside
        // a panel it is skipped while the panel reports HasLostFocus.
        if (panel == null || panel.HasLostFocus == false)
        {
            InputComponent.DoOnFocus();
        }

        // Focus
        this.m_TextBox.TextBox.Focus();
    }

    public override void OnLostFocus(EventArgs e)
    {
        // LostFocus always executes unconditionally

        InputComponent.DoOnLostFocus();
    }

    private void FinishEditing()
    {
        // The edit flag and the committed snapshot are updated before DoFinishEditing is raised.
        this.IsValueChanged = false;
        this.m_ctlLastValue = this.HostedTextBox.Text;
        InputComponent.DoFinishEditing();
    }

    private void CancelEditing()
    {
        // The text is restored through the component only when it differs; IsValueChanged is
        // cleared afterwards, so a TextChanged raised by the restore does not leave the edit
        // marked as pending.
        if (this.HostedTextBox.Text != this.m_ctlLastValue)
        {
            InputComponent.Text = this.m_ctlLastValue;
        }

        this.IsValueChanged = false;
        InputComponent.DoOnCancelEditing();
        this.m_TextBox.ApplyInitialSelection();
    }

    /// <summary>
    /// Runs the component's validation; on cancel, Validated goes back to false and no Validated
    /// event is raised. With finishEditing false (the Escape path), it validates without
    /// committing.
    /// </summary>
    private void Validate(bool finishEditing)
    {
        this.Validated = true;
        CancelEventArgs cea = new CancelEventArgs(false);
        InputComponent.DoOnValidating(cea);
        if (cea.Cancel == true)
        {
            this.Validated = false;
            return;
        }
        if (finishEditing == true)
        {
            this.FinishEditing();
            this.m_TextBox.ApplyInitialSelection();
        }
        InputComponent.DoOnValidated(EventArgs.Empty);
    }

    internal void SetTextSilently(string text)
    {
        // Updates the committed value first, so that a later Escape reverts to this text.
        this.m_ctlLastValue = text;

        this.IsValueChanged = false;

        // IsSettingEdit stops the TextChanged handler from marking this programmatic change as a
        // user edit.
        this.IsSettingEdit = true;

        this.HostedTextBox.Text = text;

        this.IsSettingEdit = false;
    }

    #region InputTextElement.TextBox events

    private void _TextBox_Click(object sender, EventArgs e)
    {
        InputComponent.DoOnClick(true);
    }

    private void _TextBox_DoubleClick(object sender, EventArgs e)
    {
        InputComponent.DoOnDoubleClick(true);
    }

    private void _TextBox_TextChanged(object sender, EventArgs e)
    {
        // Programmatic text changes do not count as edits, but DoOnTextChanged is raised for both
        // kinds.
        if (this.IsSettingEdit == false)
        {
            this.IsValueChanged = true;
        }
        InputComponent.DoOnTextChanged();
    }

    private void _TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        InputComponent.DoOnKeyDown(e);

        if (e.Handled == false)
        {
            // When nothing is selected, Delete first selects the character after the caret; for
            // example, with text "abc" and the caret at 1, "b" is selected. At the end of the text
            // nothing is selected.
            if (e.KeyData == Keys.Delete)
            {
                TextBoxBase textBox = this.HostedTextBox;
                if (textBox.Multiline == false && 
                    textBox.SelectionLength == 0 && 
                    textBox.SelectionStart < textBox.Text.Length)
                {
                    textBox.Select(textBox.SelectionStart, 1);
                }
            }
            else if (e.KeyData == Keys.Enter && HostedTextBox.AcceptsReturn == false)
            {
                // Enter is consumed even when no edit is pending; validation runs only when one
                // is.
                e.Handled = true;

                if (this.IsValueChanged == true)
                {
                    this.Validate(true);
                }
            }
            else if (e.KeyData == Keys.Escape)
            {
                e.Handled = true;

                if (this.IsValueChanged == true)
                {
                    this.CancelEditing();
                    // After reverting, a validation that was cancelled earlier is re-run against
                    // the restored text without committing it.
                    if (this.IsValidationPending == true)
                    {
                        this.Validate(false);
                    }
                }
            }
        }
    }

    private void _TextBox_KeyPress(object sender,
        KeyPressEventArgs e)
    {
        InputComponent.DoOnKeyPress(e);
        if (e.Handled == false)
        {
            // 0x1B (Escape) and carriage return are marked handled here as well, so the TextBox
            // does not act on the characters whose keys KeyDown already handled.
            if (e.KeyChar == '\x1B' || 
                (e.KeyChar == '\r' && HostedTextBox.AcceptsReturn == false))
            {
                e.Handled = true;
            }
        }
    }

    private void _TextBox_KeyUp(object sender, KeyEventArgs e)
    {
        InputComponent.DoOnKeyUp(e);
    }

    private void _TextBox_GotFocus(object sender, EventArgs e)
    {
        // When focus is locked or DoFocusCapture reports a capture, no state changes and no
        // selection is applied.
        if(this.IsFocusLocked || 
            this.DoFocusCapture() == true)
        {
            return;
        }
        
        if (this.HasFocus == false)
        {
            this.HasFocus = true;
            // The snapshot is taken only when no edit is pending, so an unfinished edit keeps its
            // original revert target across focus changes.
            if (this.IsValueChanged == false)
            {
                this.m_ctlLastValue = HostedTextBox.Text;
            }
            this.InvalidateElement();
        }

        // Keyboard focus applies the initial selection at once; focus gained by a mouse press
        // defers it to the left-button MouseUp.
        if (InputUtil.IsMouseDownInControl(this.m_TextBox.TextBox) == false)
        {
            this.m_TextBox.ApplyInitialSelection();
            return;
        }
        
        this.DeferredFocusSelect = true;
    }

    private void _TextBox_LostFocus(object sender, EventArgs e)
    {
        // Clear selection
        TextBoxBase hc = this.m_TextBox.TextBox;
        // Collapses the selection to the start and scrolls it into view, so an unfocused box shows
        // the start of its text.
        hc.Select(0, 0);
        hc.ScrollToCaret();

        if (this.HasFocus == true)
        {
            this.HasFocus = false;
            this.InvalidateElement();
        }
    }

    private void _TextBox_MouseDown(object sender,
        System.Windows.Forms.MouseEventArgs e)
    {
        RaisePanelMouseDown(e, HostedTextBox);
    }

    private void _TextBox_MouseMove(object sender,
        System.Windows.Forms.MouseEventArgs e)
    {
        RaisePanelMouseMove(e, HostedTextBox);
    }

    private void _TextBox_MouseUp(object sender,
        System.Windows.Forms.MouseEventArgs e)
    {
        RaisePanelMouseUp(e, HostedTextBox);

        // Only a left-button release applies the deferred selection, but the flag is cleared on
        // any release, so it fires at most once.
        if (e.Button == MouseButtons.Left && this.DeferredFocusSelect == true)
        {
            this.m_TextBox.ApplyInitialSelection();
        }
        this.DeferredFocusSelect = false;
    }
#endregion InputTextElement.TextBox events

    #endregion InputTextBoxElement
}
