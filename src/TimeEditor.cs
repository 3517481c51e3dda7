/*
 * Implements a masked time-of-day editor made of a text box and optional up and down spin buttons,
 * with the text split into hour, minute, second, AM/PM, separator and literal fields parsed from a
 * format mask. ReparseMask turns the mask into a list of TimeField objects that all share one
 * TimeState. UpdateText asks each field to append its text and records where it landed. Key,
 * wheel, spin and mouse handlers choose a current field and send it digits or steps. A field's
 * edits reach the shared state when it commits, and the state becomes the component's committed
 * value (validDateTime and NullableValue) through CommitValue. The tChangeMode flag is set only
 * while UpdateText writes the text, so the text-changed handler can tell those writes apart from
 * outside text, which it parses instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// Editor element hosted by an InputTimePicker. Its tree is a dock panel holding the text box,
/// which fills the space, and a spin panel docked to the right with an up and a down button, each
/// holding an arrow panel.
/// </summary>
internal class TimeEditor : XInputElement
{
    /// <summary>
    /// Root element returned by RootElement; its size feeds ElementWidth and ElementHeight and the
    /// spin button layout.
    /// </summary>
    private DockPanel wrapperPanel;
    private InputTextElement boxPanel;
    private DockPanel spinPanel;
    private HotRepeatButton spinUpButton;
    private HotRepeatButton spinDownButton;
    private RowPanel spinUpArrowPanel;
    private RowPanel spinDownArrowPanel;

    /// <summary>
    /// Mapped onto the text style's horizontal alignment in ApplyStyle.
    /// </summary>
    private HorizontalAlignment textAlign;

    /// <summary>
    /// Committed value; when it is set through Time or CommitValue its date part is the year-1 base
    /// date. MaybeUpdateValue copies it into info and CommitValue replaces it.
    /// </summary>
    private DateTime validDateTime;

    /// <summary>
    /// Raw mask as given; empty, "t" and "T" are swapped for culture patterns only while parsing,
    /// so the getter returns exactly what was set.
    /// </summary>
    private string formatMask = string.Empty;
    /// <summary>
    /// Fields in display order, rebuilt by ReparseMask; UpdateText concatenates their text in this
    /// order.
    /// </summary>
    private List<TimeField> currSegments = new List<TimeField>();
    /// <summary>
    /// Index of currSegment in currSegments, -1 when nothing is being edited; the navigation
    /// methods keep it in step with currSegment.
    /// </summary>
    private int currSegmentIdx = -1;
    /// <summary>
    /// Field that receives digits and steps; while set, the field is active and renders its own
    /// working value instead of the shared state.
    /// </summary>
    private TimeField currSegment;

    /// <summary>
    /// Working value shared by every field through its state reference; it can differ from
    /// validDateTime until CommitValue copies it across.
    /// </summary>
    private TimeState info;

    /// <summary>
    /// Holds a mode only for the length of a text assignment in UpdateText; Unknown means the text
    /// changed from somewhere else, such as a paste, a keystroke the editor left unhandled or code
    /// setting TextBox.Text.
    /// </summary>
    private DateTimeTextChangeMode tChangeMode = DateTimeTextChangeMode.Unknown;

    /// <summary>
    /// The working state starts out null at DateTime.MinValue, and no fields exist until
    /// ReparseMask parses the mask.
    /// </summary>
    internal TimeEditor(InputTimePicker component)
        : base(component)
    {
        this.validDateTime = InputUtil.TimeAsDateTime;
        this.info = new TimeState();
    }

    /// <summary>
    /// Creates every child element and hooks the text box; the spin and text properties read these
    /// fields, so they are null until this runs.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();

        this.wrapperPanel = new InputDockPanel(this);

        this.boxPanel = new InputTextElement(this);

        // spin panel
        this.spinPanel = new DockPanel();

        // The Delay and Interval set here are what SpinDelay and SpinInterval later read from the
        // up button and write to both buttons.
        this.spinUpButton = new HotRepeatButton();
        this.spinUpButton.Click += this.SpinUpButton_Click;
        this.spinUpButton.Delay = InputDefaults.LongDelay;
        this.spinUpButton.Interval = InputDefaults.ShortInterval;

        this.spinDownButton = new HotRepeatButton();
        this.spinDownButton.Click += this.SpinDownButton_Click;
        this.spinDownButton.Delay = InputDefaults.LongDelay;
        this.spinDownButton.Interval = InputDefaults.ShortInterval;

        this.spinUpArrowPanel = new RowPanel();
        this.spinDownArrowPanel = new RowPanel();

        // Up docks to the top and down to the bottom; LayoutChildren later gives them explicit
        // heights that split the panel.
        this.spinPanel.AddChild(this.spinUpButton, DockStyle.Top);
        this.spinPanel.AddChild(this.spinDownButton, DockStyle.Bottom);

        this.spinUpButton.Children.Add(this.spinUpArrowPanel);
        this.spinDownButton.Children.Add(this.spinDownArrowPanel);

        // align
        this.wrapperPanel.AddChild(this.spinPanel, DockStyle.Right);
        this.wrapperPanel.AddChild(this.boxPanel, DockStyle.Fill);

        this.Children.Add(this.wrapperPanel);

        // Time edit.
        var tb = this.boxPanel.TextBox;
        // Tab and Return are not consumed by the inner text box; Return is handled in
        // OnTextBox_KeyDown, and the inner box is not a tab stop itself.
        tb.AcceptsTab = false;
        tb.TabStop = false;

        tb.AcceptsReturn = false;
        tb.Multiline = false;

        // Keys the editor does not mark handled still reach the text box; the text change that
        // follows arrives in OnTextBox_TextChanged with tChangeMode Unknown and is parsed or
        // reverted there.
        tb.Click += this.OnTextBox_Click;
        tb.DoubleClick += this.OnTextBox_DoubleClick;
        tb.TextChanged += this.OnTextBox_TextChanged;
        tb.GotFocus += this.OnTextBox_GotFocus;
        tb.LostFocus += this.OnTextBox_LostFocus;
        tb.KeyDown += this.OnTextBox_KeyDown;
        tb.KeyUp += this.OnTextBox_KeyUp;
        tb.KeyPress += this.OnTextBox_KeyPress;
        tb.MouseDown += this.OnTextBox_MouseDown;
        tb.MouseMove += this.OnTextBox_MouseMove;
        tb.MouseUp += this.OnTextBox_MouseUp;
    }

    #region Editing

    protected override Control HostedControl
    {
        get { return this.boxPanel.TextBox; }
    }

    /// <summary>
    /// The getter joins the date from GetCurrentDate with the time from the working state, so
    /// uncommitted edits are included; the setter keeps only the time of day.
    /// </summary>
    internal DateTime Time
    {
        get
        {
            DateTime date = this.GetCurrentDate();
            return date.Add(this.TimeOfDay);
        }
        set
        {
            // A field in progress is dropped without committing, so half-typed digits cannot
            // overwrite the new value.
            this.EndEdit(false);
            // For example, 14:30 on any date becomes 14:30 on the year-1 base date.
            var baseDate = new DateTime(1, 1, 1, 0, 0, 0, 0);
            value = baseDate.Add(value.TimeOfDay);

            // Assigning a time always makes the value non-null before MaybeUpdateValue copies it
            // into the working state and redraws.
            this.NullableValue = false;
            this.validDateTime = value;
            this.MaybeUpdateValue();
        }
    }

    /// <summary>
    /// Commits the current field without clearing its modified flag, so digits typed so far count
    /// toward the result while the field keeps showing them as typed. A null state gives MinValue,
    /// so the time of day is zero.
    /// </summary>
    internal TimeSpan TimeOfDay
    {
        get
        {
            if (this.currSegment != null)
            {
                this.currSegment.Commit(false);
            }

            return this.info.ToDateTime().TimeOfDay;
        }
    }

    /// <summary>
    /// While editing or focused the working state answers, so a just-cleared box reads as null
    /// before validation commits it; otherwise the committed NullableValue answers.
    /// </summary>
    internal bool ValueIsNull
    {
        get { return (this.IsEditing || this.HasFocus) ? this.info.isNull : this.NullableValue; }
        set
        {
            this.EndEdit(false);
            // Leaving null reseeds the committed value from InputUtil.TimeAsDateTime instead of
            // reusing whatever time was kept while null.
            if (this.NullableValue && !value)
            {
                this.validDateTime = InputUtil.TimeAsDateTime;
            }

            this.NullableValue = value;

            this.MaybeUpdateValue();
        }
    }

    internal string FormatString
    {
        get { return this.formatMask; }
        set
        {
            if (value == null)
            {
                value = string.Empty;
            }

            if (value != this.formatMask)
            {
                this.formatMask = value;

                // Parsing is skipped while the component initializes, and ResetFormat runs
                // ReparseMask; the layout is invalidated either way because the text width may
                // change.
                if (!this.InputComponent.IsInitializing)
                {
                    this.ReparseMask();
                }

                this.Picker.MaybeInvalidateLayout();
            }
        }
    }

    /// <summary>
    /// ApplyStyle and LayoutChildren style and size the spin parts only when they are visible, so a
    /// change reapplies the theme.
    /// </summary>
    internal bool SpinVisible
    {
        get { return this.spinPanel.Visible; }
        set
        {
            if (this.spinPanel.Visible != value)
            {
                this.spinPanel.Visible = value;
                this.ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// Read from the up button; a write goes to both buttons so they stay equal.
    /// </summary>
    internal int SpinDelay
    {
        get { return this.spinUpButton.Delay; }
        set
        {
            this.spinUpButton.Delay = value;
            this.spinDownButton.Delay = value;
        }
    }

    internal int SpinInterval
    {
        get { return this.spinUpButton.Interval; }
        set
        {
            this.spinUpButton.Interval = value;
            this.spinDownButton.Interval = value;
        }
    }

    internal HorizontalAlignment TextAlignment
    {
        get { return this.textAlign; }
        set
        {
            if (this.textAlign != value)
            {
                this.textAlign = value;
                this.ReapplyTheme();
            }
        }
    }

    internal DateTimeFormatInfo FormatInfo
    {
        get { return this.info.FormatInfo; }
    }

    internal TextBox TextBox
    {
        get { return this.boxPanel.TextBox; }
    }

    /// <summary>
    /// Read-only also disables the spin panel; TryIncrease, TryDecrease and the navigation keys
    /// check this property as well.
    /// </summary>
    internal bool ReadOnly
    {
        get { return this.boxPanel.ReadOnly; }
        set
        {
            this.spinPanel.Enabled = !value;
            this.boxPanel.ReadOnly = value;
        }
    }

    internal string DisplayText
    {
        get { return this.boxPanel.CueBanner; }
        set { this.boxPanel.CueBanner = value; }
    }

    internal InitialSelection InitialSelectionMode
    {
        get { return this.boxPanel.InitialSelection; }
        set { this.boxPanel.InitialSelection = value; }
    }

    /// <summary>
    /// Returns -1 when the wrapper sizes itself automatically, otherwise its fixed height.
    /// </summary>
    internal override int ElementHeight
    {
        get { return this.wrapperPanel.AutoHeight ? -1 : this.wrapperPanel.Height; }
        set { this.wrapperPanel.Height = value; }
    }

    internal override int ElementWidth
    {
        get { return this.wrapperPanel.AutoWidth ? -1 : this.wrapperPanel.Width; }
        set { this.wrapperPanel.Width = value; }
    }

    internal override Element RootElement
    {
        get { return this.wrapperPanel; }
    }
    #endregion

    /// <summary>
    /// Resolves a dynamic style by name against the current enabled, hot, focused and pressed
    /// states; returns true for the names of this editor's parts and false for any other name.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle ds, Element element)
    {
        InputStyle style = ((InputPanelStyleBuilder)ds.Owner).CurrentStyle;
        StyleColorSet colorSet = style.ColorSet;

        switch (ds.Name)
        {
            // X-Elements
            case "BoxElement":
                // The box border is 1 on every side. Disabled takes precedence over hot or
                // focused, which takes precedence over the normal look.
                ds.Border = new Thickness(1, 1, 1, 1);
                if (!this.IsEnabled)
                {
                    ds.BorderBrush = colorSet.GetBrush(StyleColor.BoxDisabledBorder);
                    ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
                }
                else if (this.wrapperPanel.IsHot || this.HasFocus)
                {
                    ds.BorderBrush = colorSet.GetBrush(StyleColor.BoxHotBorder);
                    ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
                }
                else
                {
                    ds.BorderBrush = colorSet.GetBrush(StyleColor.BoxBorder);
                    ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
                }
                return true;
            case "UpDownTextBox":
                if (!this.IsEnabled)
                {
                    ds.ForeColor = colorSet[StyleColor.BoxDisabledText];
                    ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
                }
                else
                {
                    ds.ForeColor = this.InputComponent.StyleFactory.AdjustForeColor(colorSet[StyleColor.BoxText]);
                    ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxBackground);
                }
                return true;

            // SpinButton
            case "SpinPanel":
                // The spin panel gets a background only while it is enabled and hot; otherwise the
                // dynamic style is left untouched.
                if (this.spinPanel.IsEnabled && this.spinPanel.IsHot)
                {
                    ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxHotBorder);
                }
                return true;

            case "SpinUpButton":
                if (!this.spinUpButton.IsEnabled)
                {
                    ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
                }
                else
                {
                    // Pressed takes precedence over hot, which takes precedence over the plain box
                    // background.
                    ds.BackBrushProvider = this.spinUpButton.IsPressed ?
                        style.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed) :
                        this.spinUpButton.IsHot ?
                        style.BrushSet.GetBrushProvider(StyleBrush.ButtonHot) :
                        colorSet.GetBrushProvider(StyleColor.BoxBackground);
                }
                return true;
            case "SpinDownButton":
                if (!this.spinDownButton.IsEnabled)
                {
                    ds.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
                }
                else
                {
                    ds.BackBrushProvider = this.spinDownButton.IsPressed ?
                        style.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed) :
                        this.spinDownButton.IsHot ?
                        style.BrushSet.GetBrushProvider(StyleBrush.ButtonHot) :
                        colorSet.GetBrushProvider(StyleColor.BoxBackground);
                }
                return true;

            // Images
            case "SpinUpArrow":
                // The arrow glyph is tinted with the disabled text color first, then the pressed,
                // hot or normal arrow color, in that order of precedence.
                ds.BackImage = style.GlyphSet.GetColored(
                    StyleGlyph.SmallArrowUp,
                    colorSet[!this.spinUpButton.IsEnabled ?
                    StyleColor.BoxDisabledText :
                    this.spinUpButton.IsPressed ?
                    StyleColor.DropDownArrowPressed :
                    this.spinUpButton.IsHot ?
                    StyleColor.DropDownArrowHot :
                    StyleColor.DropDownArrow],
                    false);
                return true;
            case "SpinDownArrow":
                ds.BackImage = style.GlyphSet.GetColored(
                    StyleGlyph.SmallArrowDown,
                    colorSet[!this.spinDownButton.IsEnabled ?
                    StyleColor.BoxDisabledText :
                    this.spinDownButton.IsPressed ?
                    StyleColor.DropDownArrowPressed :
                    this.spinDownButton.IsHot ?
                    StyleColor.DropDownArrowHot :
                    StyleColor.DropDownArrow],
                    false);
                return true;

            default:
                // This dynamic style is not a part of the elements.
                return false;
        }
    }

    /// <summary>
    /// Assigns styles from the builder. The spin parts are styled only while the spin panel is
    /// visible, which is why SpinVisible reapplies the theme.
    /// </summary>
    internal override void ApplyStyle(InputPanelStyleBuilder builder)
    {
        base.ResetStyle();
        InputStyle style = builder.CurrentStyle;
        StyleFactory factory = this.InputComponent.StyleFactory;
        this.Style = factory.GetElementStyle(this, builder[XCoreStyles.TopAlignedContents]);
        this.wrapperPanel.Style = builder[XCoreStyles.BoxElement];
        if (this.spinPanel.Visible)
        {
            this.spinPanel.Style = builder[XElementStyles.SpinPanel];
            this.spinUpButton.Width = -1;
            this.spinUpButton.Style = builder[XElementStyles.SpinUpButton];
            this.spinDownButton.Width = -1;
            this.spinDownButton.Style = builder[XElementStyles.SpinDownButton];
            this.spinUpArrowPanel.Style = builder[XElementStyles.SpinUpArrow];
            // Each arrow panel takes the glyph's size scaled by the builder, then inflated by the
            // arrow style.
            this.spinUpArrowPanel.Size = this.spinUpArrowPanel.Style.Inflate(builder.ScaleSize(style.GlyphSet.GetSize(StyleGlyph.SmallArrowUp)));
            this.spinDownArrowPanel.Style = builder[XElementStyles.SpinDownArrow];
            this.spinDownArrowPanel.Size = this.spinDownArrowPanel.Style.Inflate(builder.ScaleSize(style.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));
        }

        // The alignment below is set on a style derived from the shared text box style.
        Style textStyle = factory.GetDerivedStyle(builder[XElementStyles.UpDownTextBox], true);
        // Left maps to Near, Center to Center and Right to Far; any other value leaves the derived
        // style's alignment unchanged.
        switch (this.TextAlignment)
        {
            case HorizontalAlignment.Left:
                textStyle.HorizontalAlignment = Alignment.Near;
                break;
            case HorizontalAlignment.Center:
                textStyle.HorizontalAlignment = Alignment.Center;
                break;
            case HorizontalAlignment.Right:
                textStyle.HorizontalAlignment = Alignment.Far;
                break;
        }

        this.boxPanel.Style = textStyle;
    }

    /// <summary>
    /// Lays out twice when the spin panel is visible: once to find the box height, then again after
    /// that height is split between the two buttons.
    /// </summary>
    protected override void LayoutChildren(Graphics g)
    {
        if (this.spinPanel.Visible)
        {
            // The spin parts are marked dirty before the base layout so they are laid out again
            // against the new box size.
            // Their heights go back to automatic, so the box can shrink again (a smaller font).
            this.spinUpButton.SetFlags(ElementFlags.Dirty | ElementFlags.AutoHeight, true, false);
            this.spinDownButton.SetFlags(ElementFlags.Dirty | ElementFlags.AutoHeight, true, false);
            this.spinPanel.SetFlags(ElementFlags.Dirty | ElementFlags.AutoHeight, true, false);
        }

        base.LayoutChildren(g);

        if (this.spinPanel.Visible)
        {
            // Example: if the wrapper is 24 high and its style removes 2, the spin panel gets 22;
            // if the spin style removes nothing, the minus one leaves 21, so the up button gets 21
            // - 10 = 11 and the down button 10. On odd heights the up button takes the extra
            // pixel.
            int height = this.wrapperPanel.Height;
            height = this.wrapperPanel.RenderStyle.DeflateHeight(height);
            this.spinPanel.Height = height;
            height = this.spinPanel.Style.DeflateHeight(height) - 1;
            this.spinUpButton.Height = height - (height >> 1);
            this.spinDownButton.Height = height >> 1;
            // Laid out again with these heights.
            base.LayoutChildren(g);
        }
    }

    internal override void InvalidateElement()
    {
        base.Invalidate();
    }

    /// <summary>
    /// Repaints only when the enabled state flipped. The XOR is true when Enabled is now true and
    /// the old flags held Disabled, or Enabled is false and they did not. The boxPanel check skips
    /// calls made before Initialize created the children.
    /// </summary>
    protected override void OnStateChanged(ElementFlags oldFlags)
    {
        if (this.boxPanel != null && this.Enabled ^ ((oldFlags & ElementFlags.Disabled) == ElementFlags.Disabled))
        {
            base.Invalidate();
        }
    }

    /// <summary>
    /// Commits the current field first so its digits are in the state. The validation events are
    /// raised only with uncommitted changes or after an earlier cancelled validation. A cancel
    /// keeps the pending flag set so the next attempt raises them again, and nothing is committed.
    /// </summary>
    public override void OnValidating(CancelEventArgs e)
    {
        this.EndEdit(true);
        this.Validated = true;
        if (this.info.isDirty || this.IsValidationPending)
        {
            this.IsValidationPending = false;
            base.OnValidating(e);
            if (e.Cancel)
            {
                this.IsValidationPending = true;
                this.Validated = false;
                return;
            }

            if (this.info.isDirty)
            {
                this.CommitValue();
            }
        }
    }

    /// <summary>
    /// Arrow keys, Delete, Home and End count as input keys whenever the editor is not read-only,
    /// so they reach OnTextBox_KeyDown. Return and Escape count only while focused with uncommitted
    /// changes; otherwise they go to the base handling.
    /// </summary>
    public override bool IsInputKey(Keys keyData)
    {
        if (!this.ReadOnly)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Delete:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
        }

        if (this.HasFocus && this.info.isDirty &&
            (keyData == Keys.Return || keyData == Keys.Escape))
        {
            return true;
        }

        return base.IsInputKey(keyData);
    }

    /// <summary>
    /// Passes focus on to the inner text box. The component's focus notification is skipped when
    /// the host panel reports HasLostFocus.
    /// </summary>
    public override void OnGotFocus(EventArgs e)
    {
        base.OnGotFocus(e);
        C1InputPanel panel = this.HostControl as C1InputPanel;
        if (panel == null || !panel.HasLostFocus)
        {
            this.InputComponent.DoOnFocus();
        }

        this.boxPanel.TextBox.Focus();
    }

    /// <summary>
    /// Only notifies the component; committing the current field and collapsing the selection
    /// happen in OnTextBox_LostFocus.
    /// </summary>
    public override void OnLostFocus(EventArgs e)
    {
        this.InputComponent.DoOnLostFocus();
    }

    /// <summary>
    /// Wheel down decreases and wheel up increases the current field. A zero delta returns false
    /// without changing anything, and read-only mode returns false as well.
    /// </summary>
    internal override bool HandleMouseWheel(MouseEventArgs e)
    {
        if (e.Delta < 0)
        {
            return this.TryDecrease();
        }

        return e.Delta > 0 && this.TryIncrease();
    }

    internal override void ResetFormat()
    {
        this.ReparseMask();
    }

    #region Internal implementation

    private InputTimePicker Picker
    {
        get { return (InputTimePicker)this.InputComponent; }
    }

    #region Button handlers

    /// <summary>
    /// The owner's spin event runs first with direction +1. The current field is increased only if
    /// no handler marks the event handled and TestKeyMatch(false) passes.
    /// </summary>
    internal void HandleSpinUpClick()
    {
        SpinButtonClickEventArgs se = new SpinButtonClickEventArgs(1);
        this.Picker.PerformOwnerSpinButtonClick(se);
        if (!se.Handled)
        {
            if (this.TestKeyMatch(false))
            {
                this.TryIncrease();
            }
        }
    }

    internal void HandleSpinDownClick()
    {
        SpinButtonClickEventArgs se = new SpinButtonClickEventArgs(-1);
        this.Picker.PerformOwnerSpinButtonClick(se);
        if (!se.Handled)
        {
            if (this.TestKeyMatch(false))
            {
                this.TryDecrease();
            }
        }
    }

    /// <summary>
    /// Returns true whenever the editor is not read-only, even if no field changed. When the value
    /// was null, MakeValid fills in the current time and that counts as the step, so the first
    /// click shows the current time rather than one unit past it.
    /// </summary>
    private bool TryIncrease()
    {
        bool result = false;
        if (!this.ReadOnly)
        {
            bool formatTextChanged = this.MakeValid();

            // With no current field the first editable one becomes current; if there is none,
            // nothing is stepped but the text is still redrawn.
            if (this.currSegment == null)
            {
                // No current segment, start editing from the beginning
                this.MoveFirstSegmentAsCurrent();
            }

            if (!formatTextChanged && this.currSegment != null)
            {
                this.currSegment.Increment();
            }

            // ValueUpdated makes the text-changed handler raise the picker's date-changed
            // notification.
            this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
            result = true;
        }

        return result;
    }

    private bool TryDecrease()
    {
        bool result = false;
        if (!this.ReadOnly)
        {
            bool formatTextChanged = this.MakeValid();

            if (this.currSegment == null)
            {
                // No active segment, start editing from the beginning
                this.MoveFirstSegmentAsCurrent();
            }

            if (!formatTextChanged && this.currSegment != null)
            {
                this.currSegment.Decrement();
            }

            this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
            result = true;
        }

        return result;
    }
    #endregion

    #region Value management

    /// <summary>
    /// Copies the working state into the committed value and its nullability, clears the dirty flag
    /// and redraws with TextUpdated, so the redraw raises no date-changed notification. It does not
    /// commit the current field; the callers here call EndEdit(true) before it.
    /// </summary>
    private void CommitValue()
    {
        this.NullableValue = this.info.isNull;
        this.validDateTime = this.info.ToDateTime();
        this.info.isDirty = false;
        this.UpdateText(DateTimeTextChangeMode.TextUpdated);
        this.InputComponent.DoFinishEditing();
    }

    /// <summary>
    /// Reloads the working state from the committed value, which also clears the dirty flag, then
    /// notifies the component and reapplies the initial selection.
    /// </summary>
    private void CancelEdition()
    {
        this.MaybeUpdateValue();
        this.InputComponent.DoOnCancelEditing();
        this.boxPanel.ApplyInitialSelection();
    }

    /// <summary>
    /// Finds the date to pair with the time. The BoundValue binding's source and member are looked
    /// up. A sibling InputDatePicker in the same panel, bound to the same source and member,
    /// supplies its base date, or today's date when its value is null. Failing that, the binding's
    /// current item is used if it is a DateTime. Otherwise the year-1 base date is returned, and
    /// Time then carries only the time of day.
    /// </summary>
    private DateTime GetCurrentDate()
    {
        // First, try with the BoundValue member and data-source
        object boundDataSource = null;
        string boundDataMember = null;
        foreach (Binding b in this.Picker.DataBindings)
        {
            if (b.PropertyName == "BoundValue" && b.IsBinding)
            {
                boundDataSource = b.DataSource;
                boundDataMember = b.BindingMemberInfo.BindingMember;
                break;
            }
        }

        // Both the source and the member must have been found; with no active BoundValue binding
        // the search is skipped.
        if (boundDataSource != null && boundDataMember != null)
        {
            var picker = this.Picker.InputPanel;
            if (picker != null)
            {
                // try find in siblings
                int j = 0;
                // Scans in panel order, and the first matching sibling wins even if a later one
                // also matches.
                for (; j < picker.Items.Count; j++)
                {
                    var siblingDatePicker = picker.Items[j] as InputDatePicker;
                    if (siblingDatePicker != null)
                    {
                        bool isOurBoundSibling = false;
                        foreach (Binding b in siblingDatePicker.DataBindings)
                        {
                            if (b.IsBinding && (
                                b.PropertyName == "BoundValue" || b.PropertyName == "Value"))
                            {
                                object ds = b.DataSource;
                                string dm = b.BindingMemberInfo.BindingMember;
                                // The source is compared by reference and the member by string
                                // equality, so a sibling bound to the same member through another
                                // source object does not match.
                                if (ds == boundDataSource && dm == boundDataMember)
                                {
                                    isOurBoundSibling = true;
                                    break;
                                }
                            }
                        }

                        if (isOurBoundSibling)
                        {
                            if (siblingDatePicker.ValueIsNull)
                            {
                                return DateTime.Now.Date;
                            }

                            return siblingDatePicker.DatePickerElement.BaseDate;
                        }
                    }
                }

                // try to find data source
                BindingManagerBase bm = picker.BindingContext[boundDataSource, boundDataMember];
                // Asks the panel's binding context for the manager of the same source and member;
                // its current item is used only when it is a DateTime, and only its date part.
                if (bm != null && bm.Current is DateTime)
                {
                    return ((DateTime)bm.Current).Date;
                }
            }
        }

        return new DateTime(1, 1, 1, 0, 0, 0, 0);
    }

    /// <summary>
    /// Turns a null working value into the current time, marks it dirty and returns true only when
    /// it did so; the step callers use that result to skip the step they were about to apply.
    /// Read-only mode leaves the state alone.
    /// </summary>
    private bool MakeValid()
    {
        bool result = false;
        if (this.info.isNull && !this.ReadOnly)
        {
            this.info.SetTime(DateTime.Now);
            this.info.isNull = false;
            this.info.isDirty = true;
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Synchronize internal logic with the base-class value properties.
    /// </summary>
    private void MaybeUpdateValue()
    {
        // SetValue clears the dirty flag, so any uncommitted edit in the working state is
        // discarded here.
        this.info.SetValue(this.validDateTime, this.NullableValue);

        // update text only
        this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
    }
    #endregion

    #region Text management

    /// <summary>
    /// Rebuilds the whole text from the fields, which also refreshes each field's start and length,
    /// then selects the current field's range so typing replaces it. Example: "h:mm tt" at 21:05
    /// appends "9", ":", "05", " " and "PM", so the minute field gets start 2 and length 2. A null
    /// state gives empty text and leaves the selection alone.
    /// </summary>
    private void UpdateText(DateTimeTextChangeMode changeMode)
    {
        if (this.info.isNull)
        {
            // The mode is in force only during this assignment and is reset straight after, so the
            // text-changed handler sees it for this write alone.
            this.tChangeMode = changeMode;
            this.boxPanel.Text = string.Empty;
            this.tChangeMode = DateTimeTextChangeMode.Unknown;
            return;
        }

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < this.currSegments.Count; i++)
        {
            this.currSegments[i].AppendText(sb);
        }

        this.tChangeMode = changeMode;
        this.boxPanel.Text = sb.ToString();
        this.tChangeMode = DateTimeTextChangeMode.Unknown;

        // Select current text range.
        if (this.currSegment != null)
        {
            this.TextBox.Select(this.currSegment.start, this.currSegment.length);
        }
        else
        {
            this.TextBox.Select(0, 0);
        }
    }

    /// <summary>
    /// Rebuilds the field list from the mask with the current culture, then clears the current
    /// field and redraws. Example: "h:mm tt" becomes hour (12-hour, no leading zero), separator,
    /// minute (leading zero), literal " " and AM/PM with the full designator.
    /// </summary>
    private void ReparseMask()
    {
        // Culture data is refreshed on each parse, so the separator and the AM/PM designators
        // follow the current culture at parse time.
        this.info.SetCulture(CultureInfo.CurrentCulture);

        this.Picker.UpdateNotNullableStateDependencies();

        string mask = this.formatMask;
        // Empty or "t" selects the culture's short time pattern and "T" the long one, in line with
        // the standard format letters.
        if (mask.Length == 0 || mask == "t")
        {
            mask = this.info.FormatInfo.ShortTimePattern;
        }
        else if (mask == "T")
        {
            mask = this.info.FormatInfo.LongTimePattern;
        }

        this.currSegments.Clear();

        StringBuilder sbInput = new StringBuilder(mask);
        StringBuilder sbDelimiter = new StringBuilder(30);
        int nLen = sbInput.Length;
        // Each pass builds one field from the front of the remaining mask and then removes the
        // nMatches characters it consumed, so the loop ends once the mask is used up.
        while (nLen > 0)
        {
            // Ensure a custom delimiter like "Hour %t o'clock".
            if (sbInput[0] == '%' && nLen > 1)
            {
                // Only a '%' followed by 't' or 'T' is stripped. "%t" then reads as a one-letter
                // AM/PM field.
                if (sbInput[1] == 't' || sbInput[1] == 'T')
                {
                    sbInput.Remove(0, 1);
                    nLen--;
                }
            }

            TimeField seg;
            int nMatches = 1;
            switch (sbInput[0])
            {
                case 'h':
                    // Runs of the same letter are counted. One letter means no leading zero and
                    // two or more add one; a longer run such as "hhh" is still one field.
                    for (; nMatches < nLen && sbInput[nMatches] == 'h'; nMatches++) ;
                    seg = new HourField(false, nMatches > 1);
                    break;

                case 'H':
                    for (; nMatches < nLen && sbInput[nMatches] == 'H'; nMatches++) ;
                    seg = new HourField(true, nMatches > 1);
                    break;

                case 'm':
                    for (; nMatches < nLen && sbInput[nMatches] == 'm'; nMatches++) ;
                    seg = new MinuteField(nMatches > 1);
                    break;

                case 's':
                    for (; nMatches < nLen && sbInput[nMatches] == 's'; nMatches++) ;
                    seg = new SecondField(nMatches > 1);
                    break;

                case 't':
                    for (; nMatches < nLen && sbInput[nMatches] == 't'; nMatches++) ;
                    // A single 't' selects the one-character designator, and two or more select
                    // the full designator.
                    seg = new AmPmField(nMatches == 1);
                    break;

                // Each ':' becomes a separator that renders the culture's time separator, not a
                // literal colon.
                case ':':
                    seg = new SeparatorField();
                    break;

                // Collects literal text up to the next field letter, ':' or '%'. The first
                // character is always taken, so each pass consumes at least one character. A
                // backslash copies the next character as is, quoted text in double or single
                // quotes is copied without its quotes, and an unclosed quote runs to the end of
                // the mask. Example: "H\h mm" gives hour, literal "h " and minute.
                default:
                    // Not a DateTimeFormat field; compose a delimiter.

                    sbDelimiter.Length = 0;
                    nMatches = 0;
                    while (nMatches < nLen)
                    {
                        char ch = sbInput[nMatches];
                        if (nMatches > 0 &&
                            (ch == 'h' || ch == 'H' || ch == 'm' || ch == 's' || ch == 't' || ch == ':' || ch == '%'))
                        {
                            break;
                        }

                        nMatches++;
                        if (ch == '\\' && nMatches < nLen)
                        {
                            sbDelimiter.Append(sbInput[nMatches]);
                            nMatches++;
                        }
                        else if (ch == '"')
                        {
                            for (; nMatches < nLen && sbInput[nMatches] != '"'; nMatches++)
                            {
                                sbDelimiter.Append(sbInput[nMatches]);
                            }

                            if (nMatches < nLen)
                            {
                                nMatches++;
                            }
                        }
                        else if (ch == '\'')
                        {
                            for (; nMatches < nLen && sbInput[nMatches] != '\''; nMatches++)
                            {
                                sbDelimiter.Append(sbInput[nMatches]);
                            }

                            if (nMatches < nLen)
                            {
                                nMatches++;
                            }
                        }
                        else
                        {
                            sbDelimiter.Append(ch);
                        }
                    }

                    seg = new LiteralField(sbDelimiter.ToString());
                    break;
            }

            // Every field shares the one working state, and fields read and write hour, minute and
            // second through it.
            seg.state = this.info;
            this.currSegments.Add(seg);

            sbInput.Remove(0, nMatches);
            nLen -= nMatches;
        }

        // The old current field belonged to the discarded list, so it is dropped without Leave.
        this.currSegmentIdx = -1;
        this.currSegment = null;
        this.UpdateText(DateTimeTextChangeMode.TextUpdated);
    }

    /// <summary>
    /// Leaves the current field, committing its working value into the shared state when commit is
    /// true and discarding it otherwise, then clears currSegment.
    /// </summary>
    private void EndEdit(bool commit)
    {
        if (this.currSegment != null)
        {
            this.currSegment.Leave(commit);
            this.currSegment = null;
        }
    }

    /// <summary>
    /// Makes the first editable field current and enters it. currSegment is assigned during the
    /// scan, so the tail must reset it to null when no field is editable. No previous field is left
    /// here; each caller either has none or calls EndEdit first.
    /// </summary>
    private void MoveFirstSegmentAsCurrent()
    {
        for (int i = 0; i < this.currSegments.Count; i++)
        {
            this.currSegment = this.currSegments[i];
            if (this.currSegment.IsEditable)
            {
                this.currSegmentIdx = i;
                this.currSegment.Enter();
                return;
            }
        }

        this.currSegmentIdx = -1;
        this.currSegment = null;
    }

    private void MoveLastSegmentAsCurrent()
    {
        for (int i = this.currSegments.Count - 1; i >= 0; i--)
        {
            this.currSegment = this.currSegments[i];
            if (this.currSegment.IsEditable)
            {
                this.currSegmentIdx = i;
                this.currSegment.Enter();
                return;
            }
        }

        this.currSegmentIdx = -1;
        this.currSegment = null;
    }

    /// <summary>
    /// Moves to the next editable field on the right and commits the field being left. Past the
    /// last one it wraps to the first when wrap is true and stays on the last when it is false; the
    /// Right key wraps, while a completed keystroke entry does not. Example in "h:mm tt": from
    /// minutes the move skips the literal space and lands on AM/PM, and from AM/PM with wrap set it
    /// returns to the hour.
    /// </summary>
    private void SetNextSegmentAsCurrent(bool wrap)
    {
        if (this.currSegment == null)
        {
            // Nothing is being edited, so just move to the first segment
            this.MoveFirstSegmentAsCurrent();
            return;
        }

        for (int i = this.currSegmentIdx + 1; i < this.currSegments.Count; i++)
        {
            if (this.currSegments[i].IsEditable)
            {
                this.EndEdit(true);
                this.currSegment = this.currSegments[i];
                this.currSegmentIdx = i;
                this.currSegment.Enter();
                return;
            }
        }

        // Nothing is left to edit.
        this.EndEdit(true);
        if (wrap)
        {
            // Go back to the beggining.
            this.MoveFirstSegmentAsCurrent();
        }
        else
        {
            this.MoveLastSegmentAsCurrent();
        }
    }

    /// <summary>
    /// Works like SetNextSegmentAsCurrent toward the left; without wrap it lands on the first
    /// editable field.
    /// </summary>
    private void SetPrevSegmentAsCurrent(bool wrap)
    {
        if (this.currSegment == null)
        {
            // Nothing is being edited, so just move to last segment
            this.MoveLastSegmentAsCurrent();
            return;
        }

        for (int i = this.currSegmentIdx - 1; i >= 0; i--)
        {
            if (this.currSegments[i].IsEditable)
            {
                this.EndEdit(true);
                this.currSegment = this.currSegments[i];
                this.currSegmentIdx = i;
                this.currSegment.Enter();
                return;
            }
        }

        // Nothing to edit.
        this.EndEdit(true);
        if (wrap)
        {
            // Go back to the end.
            this.MoveLastSegmentAsCurrent();
        }
        else
        {
            this.MoveFirstSegmentAsCurrent();
        }
    }

    /// <summary>
    /// Picks the field under a caret position using the lengths from the last UpdateText; the first
    /// editable field whose running end is at or past the position wins. Example for "9:05 PM":
    /// lengths 1, 1, 2, 1, 2 give ends 1, 2, 4, 5, 7, so position 1 selects the hour and 3 the
    /// minutes. A field that is already current is kept, and the text is redrawn in every case so
    /// the field's range is selected.
    /// </summary>
    private void SetCurrentSegment(int editTextPos)
    {
        int totalLen = 0;
        for (int i = 0; i < this.currSegments.Count; i++)
        {
            TimeField seg = this.currSegments[i];
            totalLen += seg.length;
            if (editTextPos <= totalLen && seg.IsEditable)
            {
                if (seg == this.currSegment)
                {
                    break;
                }

                this.EndEdit(true);
                this.currSegment = seg;
                this.currSegmentIdx = i;
                this.currSegment.Enter();
                break;
            }
        }

        this.UpdateText(DateTimeTextChangeMode.TextUpdated);
    }

    /// <summary>
    /// Runs the component's validation at once. A cancel leaves Validated false and nothing
    /// committed; otherwise the value is committed when commit is true and the validated event
    /// follows. Escape passes false, so validation runs on the restored value without another
    /// commit.
    /// </summary>
    private void EnsureExitNow(bool commit)
    {
        this.Validated = true;
        CancelEventArgs e2 = new CancelEventArgs(false);
        this.InputComponent.DoOnValidating(e2);
        if (e2.Cancel)
        {
            // back off.
            this.Validated = false;
        }
        else
        {
            if (commit)
            {
                this.CommitValue();
                this.boxPanel.ApplyInitialSelection();
            }

            this.InputComponent.DoOnValidated(EventArgs.Empty);
        }
    }
    #endregion

    #endregion

    #region Event handlers
    private void SpinUpButton_Click(object sender, EventArgs e)
    {
        this.HandleSpinUpClick();
    }

    private void SpinDownButton_Click(object sender, EventArgs e)
    {
        this.HandleSpinDownClick();
    }

    private void OnTextBox_Click(object sender, EventArgs e)
    {
        this.InputComponent.DoOnClick(true);
    }

    private void OnTextBox_DoubleClick(object sender, EventArgs e)
    {
        this.InputComponent.DoOnDoubleClick(true);
    }

    /// <summary>
    /// Every text change goes to the component first. A change written by UpdateText with
    /// TextUpdated needs nothing more, one with ValueUpdated tells the picker the date changed, and
    /// any other change is handled as typed or pasted text.
    /// </summary>
    private void OnTextBox_TextChanged(object sender, EventArgs e)
    {
        this.InputComponent.DoOnTextChanged();
        if (this.tChangeMode == DateTimeTextChangeMode.Unknown)
        {
            string text = this.TextBox.Text;
            // Empty text means null. Without focus it is committed at once through ValueIsNull;
            // with focus only the working state is nulled and marked dirty, so the commit waits
            // for validation or Return.
            if (text.Length == 0)
            {
                if (!this.HasFocus)
                {
                    this.ValueIsNull = true;
                }
                else
                {
                    this.EndEdit(false);
                    this.info.isNull = true;
                    this.info.isDirty = true;
                    this.Picker.HandleDateChanged();
                }

                return;
            }

            DateTime result;
            // Parsed with the editor's own format info; NoCurrentDateDefault keeps the date at the
            // year-1 base when the text holds only a time. Focus again decides between committing
            // at once through Time and updating only the working state.
            if (DateTime.TryParse(text, this.FormatInfo, DateTimeStyles.NoCurrentDateDefault, out result))
            {
                if (!this.HasFocus)
                {
                    this.Time = result;
                }
                else
                {
                    this.EndEdit(false);
                    this.info.SetValue(result, false);
                    this.info.isDirty = true;
                    this.Picker.HandleDateChanged();
                    this.boxPanel.ApplyInitialSelection();
                }

                return;
            }

            // Text that does not parse is replaced with the text the fields render, undoing the
            // change.
            this.UpdateText(DateTimeTextChangeMode.TextUpdated);
        }
        else if (this.tChangeMode == DateTimeTextChangeMode.ValueUpdated)
        {
            this.Picker.HandleDateChanged();
        }
    }

    /// <summary>
    /// The component sees the key first and can mark it handled, which skips the editor's own
    /// handling.
    /// </summary>
    private void OnTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        this.InputComponent.DoOnKeyDown(e);

        if (e.Handled)
        {
            return;
        }

        Keys keyData = e.KeyData;
        switch (keyData)
        {
            case Keys.Return:
                // Return commits the current field, then validates and commits only if something
                // changed; it is marked handled either way.
                this.EndEdit(true);
                if (this.info.isDirty)
                {
                    this.EnsureExitNow(true);
                }

                e.Handled = true;
                break;

            case Keys.Escape:
                // Escape discards the current field. If other changes were uncommitted, the
                // committed value is restored, and when an earlier validation was cancelled,
                // validation runs again on the restored value.
                this.EndEdit(false);
                if (this.info.isDirty)
                {
                    this.CancelEdition();
                    if (this.IsValidationPending)
                    {
                        this.EnsureExitNow(false);
                    }
                }

                e.Handled = true;
                break;

            // Ctrl+A commits the current field and applies the box's initial selection instead of
            // the text box's own select-all.
            case Keys.A | Keys.Control:
                this.EndEdit(true);
                this.boxPanel.ApplyInitialSelection();
                e.Handled = true;
                break;

            // Up and Down step the current field; as with the spin buttons, a null value first
            // becomes the current time.
            case Keys.Up:
                this.TryIncrease();
                e.Handled = true;
                break;

            case Keys.Down:
                this.TryDecrease();
                e.Handled = true;
                break;

            // Left and Right wrap around the editable fields. In read-only mode they are not
            // marked handled, so the text box moves its caret as usual.
            case Keys.Left:
                if (!this.ReadOnly)
                {
                    this.SetPrevSegmentAsCurrent(true);
                    this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
                    e.Handled = true;
                }

                break;

            case Keys.Right:
                if (!this.ReadOnly)
                {
                    this.SetNextSegmentAsCurrent(true);
                    this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
                    e.Handled = true;
                }

                break;

            // Home and End commit the current field and fill a null value with the current time
            // before jumping to the first or last editable field.
            case Keys.Home:
                if (!this.ReadOnly)
                {
                    this.EndEdit(true);
                    this.MakeValid();
                    this.MoveFirstSegmentAsCurrent();
                    this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
                    e.Handled = true;
                }

                break;

            case Keys.End:
                if (!this.ReadOnly)
                {
                    this.EndEdit(true);
                    this.MakeValid();
                    this.MoveLastSegmentAsCurrent();
                    this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
                    e.Handled = true;
                }

                break;

            // Delete clears the value only when the entire text is selected from position 0. The
            // key is marked handled in every case, read-only included, so the text box never
            // deletes part of the text.
            case Keys.Delete:
                if (!this.ReadOnly)
                {
                    if (this.TextBox.SelectionStart == 0)
                    {
                        int length = this.TextBox.Text.Length;
                        if (length > 0 && this.TextBox.SelectionLength == length)
                        {
                            this.EndEdit(false);
                            this.info.isNull = true;
                            this.info.isDirty = true;
                            this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
                        }
                    }
                }

                e.Handled = true;
                break;
        }
    }

    /// <summary>
    /// The component sees the character first and can mark it handled to stop field handling.
    /// </summary>
    private void OnTextBox_KeyPress(object sender, KeyPressEventArgs e)
    {
        this.InputComponent.DoOnKeyPress(e);

        if (e.Handled)
        {
            return;
        }

        switch (e.KeyChar)
        {
            // Carriage return and escape are swallowed here because KeyDown already acted on them;
            // (char)1 is swallowed the same way.
            case (char)13:
            case (char)1:
            case (char)27:
                e.Handled = true;
                break;

            default:
                // (char)3 and read-only mode skip field handling. While the value is null, control
                // characters are skipped as well, so backspace in an empty box does not bring in
                // the current time; a printable key does, through MakeValid.
                if (e.KeyChar != (char)3 && !this.ReadOnly &&
                    (!this.info.isNull || !char.IsControl(e.KeyChar)))
                {
                    this.MakeValid();

                    // Perform segment-specific key handling
                    if (this.currSegment == null)
                    {
                        this.MoveFirstSegmentAsCurrent();
                    }

                    if (this.currSegment != null)
                    {
                        // Partial keeps the field current for more input; Completed commits it and
                        // moves right without wrapping; any other result falls through to the
                        // checks below.
                        var res = this.currSegment.HandleKeyPress(e);
                        switch (res)
                        {
                            case KeyResult.Partial:
                                this.info.isDirty = true;
                                e.Handled = true;
                                break;

                            case KeyResult.Completed:
                                this.info.isDirty = true;
                                this.SetNextSegmentAsCurrent(false);
                                e.Handled = true;
                                break;

                            default:
                                // Control characters the field did not use return before the
                                // redraw. Backspace is marked handled so the text box does not
                                // delete a character itself.
                                if (char.IsControl(e.KeyChar))
                                {
                                    if (e.KeyChar == (char)8)
                                    {
                                        e.Handled = true;
                                    }

                                    return;
                                }

                                // A character that starts the next field moves there. Example in
                                // "h:mm": after "1", typing ":" is unused by the hour, the
                                // separator matches it, and editing moves on to the minutes. An
                                // unmatched character stays unhandled for the text box, and the
                                // resulting text change is parsed or reverted in
                                // OnTextBox_TextChanged.
                                if (this.currSegmentIdx + 1 < this.currSegments.Count &&
                                    this.currSegments[this.currSegmentIdx + 1].MatchesChar(e.KeyChar))
                                {
                                    this.SetNextSegmentAsCurrent(false);
                                    e.Handled = true;
                                }

                                break;
                        }
                    }

                    // Redrawn with ValueUpdated so the picker hears of the change and the current
                    // field's range is selected again.
                    this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
                }

                break;
        }
    }

    private void OnTextBox_KeyUp(object sender, KeyEventArgs e)
    {
        this.InputComponent.DoOnKeyUp(e);
    }

    /// <summary>
    /// Returns early while focus is locked or captured. Otherwise it marks the element focused and
    /// chooses when to select: deferred to mouse-up when focus arrives during IsEnter or through a
    /// mouse press in the box, otherwise at once.
    /// </summary>
    private void OnTextBox_GotFocus(object sender, EventArgs e)
    {
        if (this.IsFocusLocked || this.DoFocusCapture())
        {
            return;
        }

        if (!this.HasFocus)
        {
            // In case focus comes in unpredictable conditions, like keybd-nav.
            // This will highlight box border, etc.
            this.HasFocus = true;
            this.InvalidateElement();
        }

        if (this.IsEnter)
        {
            this.DeferredFocusSelect = true;
            return;
        }

        if (!InputUtil.IsMouseDownInControl(this.TextBox))
        {
            this.boxPanel.ApplyInitialSelection();
        }
        else
        {
            // If mouse-down (focus) occurs in the text box, select on mouse-up.
            this.DeferredFocusSelect = true;
        }
    }

    /// <summary>
    /// Commits the field being edited into the working state, not the committed value, and
    /// collapses the selection.
    /// </summary>
    private void OnTextBox_LostFocus(object sender, EventArgs e)
    {
        this.EndEdit(true);
        this.TextBox.Select(0, 0);
        if (this.HasFocus)
        {
            this.HasFocus = false;
            this.InvalidateElement();
        }
    }

    /// <summary>
    /// A multi-click commits the current field, fills a null value with the current time, applies
    /// the initial selection and asks mouse-up to apply it again after the text box's own click
    /// handling. A single click on a non-null value makes the field under the caret current.
    /// </summary>
    private void OnTextBox_MouseDown(object sender, MouseEventArgs e)
    {
        this.RaisePanelMouseDown(e, this.TextBox);

        // Cleared on every press so a select-all request from an earlier multi-click is not
        // carried over.
        this.pendingFocusSelectAll = false;
        if (e.Button == MouseButtons.Left)
        {
            // Mark for mouse-up. It's only necessary to catch focus
            // sel-all on mouse-up for the left button.
            // The right button can invoke the cmenu for the
            // edit; which may mistakenly catch as a mouse-up though
            // the edit hadn't been yet clicked.
            this.pendingMouseButtonCheck = true;

            if (!this.DeferredFocusSelect)
            {
                if (e.Clicks > 1)
                {
                    this.EndEdit(true);
                    if (this.MakeValid())
                    {
                        this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
                    }

                    this.boxPanel.ApplyInitialSelection();
                    this.pendingFocusSelectAll = true; // show edit's sel-all
                    return;
                }
                else if (!this.info.isNull)
                {
                    this.SetCurrentSegment(this.TextBox.SelectionStart);
                }
            }
        }
    }

    private void OnTextBox_MouseMove(object sender, MouseEventArgs e)
    {
        this.RaisePanelMouseMove(e, this.TextBox);
    }

    /// <summary>
    /// Only a left release that follows a left press acts. It reapplies the initial selection when
    /// one was deferred or requested, and otherwise redraws so the current field's range replaces
    /// whatever the click selected. DeferredFocusSelect is cleared on every release.
    /// </summary>
    private void OnTextBox_MouseUp(object sender, MouseEventArgs e)
    {
        this.RaisePanelMouseUp(e, this.TextBox);

        if (this.pendingMouseButtonCheck &&
            e.Button == MouseButtons.Left)
        {
            this.pendingMouseButtonCheck = false;
            if (this.DeferredFocusSelect || this.pendingFocusSelectAll)
            {
                this.boxPanel.ApplyInitialSelection();
                this.pendingFocusSelectAll = false;
            }
            else if (!this.info.isNull)
            {
                this.UpdateText(DateTimeTextChangeMode.TextUpdated);
            }
        }

        this.DeferredFocusSelect = false;
    }
    #endregion

    /// <summary>
    /// Working time shared by the fields. hour, minute and second hold the edited parts, dateValue
    /// holds the last DateTime passed to SetTime, and two flags mark null and uncommitted states,
    /// alongside the culture data.
    /// </summary>
    private class TimeState
    {
        private TextInfo textInfo;
        private DateTimeFormatInfo formatInfo;

        /// <summary>Current DateTime.
        /// </summary>
        internal DateTime dateValue;

        /// <summary>Hour (Range: [0..23])
        /// </summary>
        internal int hour;

        /// <summary>Minute (Range: [0..59])
        /// </summary>
        internal int minute;

        /// <summary>Second (Range: [0..59])
        /// </summary>
        internal int second;

        /// <summary>
        /// When set, ToDateTime returns MinValue and UpdateText shows empty text.
        /// </summary>
        internal bool isNull;
        /// <summary>
        /// Set by field steps, keys and text changes that alter the value, and cleared by SetValue
        /// and CommitValue; Return and validation check it to decide whether to commit.
        /// </summary>
        internal bool isDirty;

        /// <summary>
        /// Starts null at DateTime.MinValue with the current culture and the dirty flag clear.
        /// </summary>
        internal TimeState()
        {
            this.SetCulture(CultureInfo.CurrentCulture);
            this.SetValue(DateTime.MinValue, true);
        }

        internal TextInfo TextInfo
        {
            get { return this.textInfo; }
        }

        internal DateTimeFormatInfo FormatInfo
        {
            get { return this.formatInfo; }
        }

        internal void SetCulture(CultureInfo cultureInfo)
        {
            this.textInfo = cultureInfo.TextInfo;
            // The format info is cloned, so the editor holds its own copy rather than the
            // culture's instance.
            this.formatInfo = (DateTimeFormatInfo)cultureInfo.DateTimeFormat.Clone();
        }

        /// <summary>
        /// Replaces the whole value and clears the dirty flag; callers that mean an edit set
        /// isDirty afterwards.
        /// </summary>
        internal void SetValue(DateTime dt, bool isNull)
        {
            this.SetTime(dt);

            this.isNull = isNull;
            this.isDirty = false;
        }

        /// <summary>
        /// Copies only hour, minute and second into the parts; the date and milliseconds survive
        /// only in dateValue.
        /// </summary>
        internal void SetTime(DateTime dt)
        {
            this.hour = dt.Hour;
            this.minute = dt.Minute;
            this.second = dt.Second;
            this.dateValue = dt;
        }

        internal DateTime ToDateTime()
        {
            if (this.isNull)
            {
                return DateTime.MinValue;
            }

            // Always on the year-1 base date with zero milliseconds. An out-of-range part makes
            // the DateTime constructor throw ArgumentOutOfRangeException, which TimeField.Commit
            // catches.
            return new DateTime(1, 1, 1, this.hour, this.minute, this.second, 0);
        }

        internal bool CharsEqual(char ch1, char ch2)
        {
            // Case-insensitive match through the culture's upper-casing, so 'p' matches 'P'.
            return (ch1 == ch2) || (this.TextInfo.ToUpper(ch1) == this.TextInfo.ToUpper(ch2));
        }
    }

    /// <summary>
    /// One piece of the displayed text. AppendText writes it and records its start and length.
    /// Enter, Leave and Commit manage a field-local working value that is written into the shared
    /// state on commit, and Increment, Decrement and HandleKeyPress change that value. The base
    /// versions do nothing, so literals and separators ignore steps and keys.
    /// </summary>
    private abstract class TimeField
    {
        /// <summary>
        /// Set by ReparseMask right after construction; the members that read state expect it to be
        /// set.
        /// </summary>
        internal TimeState state;
        /// <summary>
        /// Position and length within the text as of the last AppendText; UpdateText uses them to
        /// select the field, and SetCurrentSegment uses them to hit-test the caret.
        /// </summary>
        internal int start;
        internal int length;

        /// <summary>
        /// Each boolean property below is one bit of this vector; not every subclass uses every
        /// bit.
        /// </summary>
        private BitVector32 flags;
        private const int flagEditable = 0x00000001;
        private const int flagActive = 0x00000002;
        private const int flagModified = 0x00000004;
        private const int flagPendingZero = 0x00000008;
        private const int flagTwentyFourHour = 0x00000010;
        private const int flagLeadingZero = 0x00000020;
        private const int flagPm = 0x00000040;
        private const int flagShortDesignator = 0x00000080;

        internal abstract void AppendText(StringBuilder sb);

        internal bool IsEditable
        {
            get { return this.flags[flagEditable]; }
            set { this.flags[flagEditable] = value; }
        }

        internal bool IsActive
        {
            get { return this.flags[flagActive]; }
            set { this.flags[flagActive] = value; }
        }

        internal bool IsModified
        {
            get { return this.flags[flagModified]; }
            set { this.flags[flagModified] = value; }
        }

        internal bool IsPendingZero
        {
            get { return this.flags[flagPendingZero]; }
            set { this.flags[flagPendingZero] = value; }
        }

        internal bool IsTwentyFourHour
        {
            get { return this.flags[flagTwentyFourHour]; }
            set { this.flags[flagTwentyFourHour] = value; }
        }

        internal bool HasLeadingZero
        {
            get { return this.flags[flagLeadingZero]; }
            set { this.flags[flagLeadingZero] = value; }
        }

        internal bool IsPm
        {
            get { return this.flags[flagPm]; }
            set { this.flags[flagPm] = value; }
        }

        internal bool UseShortDesignator
        {
            get { return this.flags[flagShortDesignator]; }
            set { this.flags[flagShortDesignator] = value; }
        }

        /// <summary>
        /// Entering clears modified and pending-zero, so the first digit typed starts a new number.
        /// </summary>
        internal virtual void Enter()
        {
            this.IsActive = true;
            this.IsModified = false;
            this.IsPendingZero = false;
        }

        /// <summary>
        /// Commits only when asked; either way the field stops being active and goes back to
        /// rendering from the shared state.
        /// </summary>
        internal void Leave(bool commit)
        {
            if (commit)
            {
                this.Commit(true);
            }

            this.IsActive = false;
            this.IsModified = false;
            this.IsPendingZero = false;
        }

        /// <summary>
        /// Subclasses write their part into the state and then call this, which rebuilds a DateTime
        /// and syncs the parts and dateValue from it. If the parts do not form a valid time, the
        /// last dateValue is used and the parts revert to it.
        /// </summary>
        internal virtual void Commit(bool resetModified)
        {
            if (resetModified)
            {
                this.IsModified = false;
            }

            DateTime dt;
            try
            {
                dt = this.state.ToDateTime();
            }
            catch (ArgumentOutOfRangeException)
            {
                dt = this.state.dateValue;
            }

            this.state.SetTime(dt);
            this.IsPendingZero = false;
        }

        /// <summary>
        /// Non-editable fields ignore steps; the editable fields override both methods.
        /// </summary>
        internal virtual void Increment()
        {
        }

        internal virtual void Decrement()
        {
        }

        internal virtual KeyResult HandleKeyPress(KeyPressEventArgs e)
        {
            return KeyResult.Unchanged;
        }

        /// <summary>
        /// KeyPress asks the next field whether a typed character belongs to it before moving
        /// there.
        /// </summary>
        internal virtual bool MatchesChar(char ch)
        {
            return false;
        }
    }

    /// <summary>
    /// Fixed text taken from the mask; it cannot be edited.
    /// </summary>
    private class LiteralField : TimeField
    {
        private string text;

        internal LiteralField(string text)
        {
            this.text = text;
        }

        internal override void AppendText(StringBuilder sb)
        {
            this.start = sb.Length;
            sb.Append(this.text);
            this.length = sb.Length - this.start;
        }

        /// <summary>
        /// Matches the first character, or the first non-blank character when the text starts with
        /// white space. Example: " o'clock" matches a space, 'o' or 'O', while a literal made only
        /// of blanks matches only the blank characters themselves.
        /// </summary>
        internal override bool MatchesChar(char ch)
        {
            if (string.IsNullOrEmpty(this.text))
            {
                return false;
            }

            if (this.state.CharsEqual(ch, this.text[0]))
            {
                return true;
            }

            if (char.IsWhiteSpace(this.text, 0))
            {
                int i;
                int len;
                for (i = 1, len = this.text.Length; i < len && char.IsWhiteSpace(this.text, i); i++) ;
                if (i < len && this.state.CharsEqual(ch, this.text[i]))
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Shows the culture's time separator, read at render time from the state's format info, so a
    /// culture refresh in ReparseMask changes it.
    /// </summary>
    private class SeparatorField : TimeField
    {
        internal override void AppendText(StringBuilder sb)
        {
            this.start = sb.Length;
            sb.Append(this.state.FormatInfo.TimeSeparator);
            this.length = sb.Length - this.start;
        }

        internal override bool MatchesChar(char ch)
        {
            string timeSeparator = this.state.FormatInfo.TimeSeparator;
            // Only the separator's first character is compared.
            return !string.IsNullOrEmpty(timeSeparator) && this.state.CharsEqual(ch, timeSeparator[0]);
        }
    }

    /// <summary>
    /// Edits the hour with its own 0-23 hour and a display hour that runs 1-12 in 12-hour masks.
    /// </summary>
    private class HourField : TimeField
    {
        private int hour; // [0..23]
        private int displayHour; // [1..12] or [0..23]

        internal HourField(bool twentyFourHour, bool leadingZero)
        {
            this.IsTwentyFourHour = twentyFourHour;
            this.HasLeadingZero = leadingZero;
            this.IsEditable = true;
        }

        /// <summary>
        /// 12-hour mapping: 0 shows 12 AM, 11 shows 11 AM, 12 shows 12 PM, 13 shows 1 PM and 23
        /// shows 11 PM. IsPm is updated only in 12-hour mode.
        /// </summary>
        private void UpdateDisplayHour()
        {
            if (this.IsTwentyFourHour)
            {
                this.displayHour = this.hour;
                return;
            }

            if (this.hour < 12)
            {
                this.IsPm = false;
                this.displayHour = this.hour;
            }
            else
            {
                this.IsPm = true;
                this.displayHour = this.hour - 12;
            }

            if (this.displayHour == 0)
            {
                this.displayHour = 12;
            }
        }

        internal override void AppendText(StringBuilder sb)
        {
            this.start = sb.Length;

            // An inactive field reloads from the shared state on every render, so changes made
            // through another field, such as AM/PM, show up here.
            if (!this.IsActive)
            {
                this.hour = this.state.hour;
                this.UpdateDisplayHour();
            }

            // While modified, digits are shown exactly as typed, so "1" appears as "1" rather than
            // "01" until the field commits.
            if (!this.IsModified && this.HasLeadingZero && this.displayHour < 10)
            {
                sb.Append('0');
            }

            sb.Append(this.displayHour);
            this.length = sb.Length - this.start;
        }

        internal override void Enter()
        {
            base.Enter();
            this.hour = this.state.hour;
            this.UpdateDisplayHour();
        }

        internal override void Commit(bool resetModified)
        {
            if (this.IsModified)
            {
                this.state.hour = this.hour;

                base.Commit(resetModified);
                this.hour = this.state.hour;
                this.UpdateDisplayHour();
            }
        }

        /// <summary>
        /// Wraps 23 to 0 and commits at once, so the state and the AM/PM field follow each step.
        /// </summary>
        internal override void Increment()
        {
            if (this.hour < 23)
            {
                this.hour++;
            }
            else
            {
                this.hour = 0;
            }

            this.IsModified = true;
            this.state.isDirty = true;
            this.Commit(true);
        }

        /// <summary>
        /// Wraps 0 to 23 and commits at once.
        /// </summary>
        internal override void Decrement()
        {
            if (this.hour > 0)
            {
                this.hour--;
            }
            else
            {
                this.hour = 23;
            }

            this.IsModified = true;
            this.state.isDirty = true;
            this.Commit(true);
        }

        /// <summary>
        /// Builds the hour from up to two digits. A digit joins the previous one only when the
        /// field is already modified and the pair is under 24; otherwise it starts over. A lone 0
        /// sets pending-zero so the next digit completes, and a value above 2 completes at once.
        /// Example in 24-hour mode: "2","3" gives 23, "2","5" gives 5 because 25 is too large, and
        /// "0","7" gives 7.
        /// </summary>
        internal override KeyResult HandleKeyPress(KeyPressEventArgs e)
        {
            KeyResult result = KeyResult.Partial;
            bool validHour = false;
            bool change = true;

            if ((e.KeyChar >= '0') && (e.KeyChar <= '9'))
            {
                int value = e.KeyChar - '0';

                // In 12-hour mode an afternoon hour is reduced first so digits combine with the
                // 1-12 number; the 12 is added back further down.
                if (!this.IsTwentyFourHour && this.hour > 12)
                {
                    this.hour -= 12;
                }

                int combined = this.hour * 10 + value;
                bool wasPadZero = this.IsPendingZero;

                if (this.IsModified && combined < 24)
                {
                    this.hour = combined;
                }
                else
                {
                    this.hour = value;
                    if (value == 0)
                    {
                        wasPadZero = false;
                        this.IsPendingZero = true;
                    }
                }

                this.IsModified = true;

                if (wasPadZero || this.hour > 2)
                {
                    this.IsPendingZero = false;
                    result = KeyResult.Completed;
                }

                validHour = true;
            }
            else if (e.KeyChar == (char)8/*backspace*/ && this.IsModified)
            {
                this.IsPendingZero = false;

                // In 12-hour mode backspace works on the displayed number.
                if (!this.IsTwentyFourHour)
                {
                    this.hour = this.displayHour;
                }

                // Values above 10 keep their first digit, so 12 becomes 1; 10 and below reset to
                // the stored hour and clear modified.
                if (this.hour > 10)
                {
                    this.hour = this.hour / 10;
                    validHour = true;
                }
                else
                {
                    // Reset value to blank.
                    this.IsModified = false;
                    this.hour = this.state.hour;
                }
            }
            else
            {
                change = false;
                result = KeyResult.Unchanged;
            }

            // Keeps a PM value in the afternoon. Example with the state at 15 (3 PM): "1" turns 3
            // into 1 and then 13, and "0" turns 13 into 1, then 10, then 22, completing on the
            // second digit as 10 PM.
            if (validHour && !this.IsTwentyFourHour && this.IsPm)
            {
                // Ensure AM/PM setting remains continuous.
                if (this.hour < 12)
                {
                    this.hour += 12;
                }
            }

            if (change)
            {
                this.UpdateDisplayHour();
            }

            return result;
        }
    }

    /// <summary>
    /// Edits the minute through a field-local copy that reaches the shared state on commit.
    /// </summary>
    private class MinuteField : TimeField
    {
        private int min; // [0..59]

        internal MinuteField(bool leadingZero)
        {
            this.HasLeadingZero = leadingZero;
            this.IsEditable = true;
        }

        internal override void AppendText(StringBuilder sb)
        {
            this.start = sb.Length;
            if (!this.IsActive)
            {
                this.min = this.state.minute;
            }

            if (!this.IsModified && this.HasLeadingZero && this.min < 10)
            {
                sb.Append('0');
            }

            sb.Append(this.min);
            this.length = sb.Length - this.start;
        }

        internal override void Enter()
        {
            base.Enter();
            this.min = this.state.minute;
        }

        internal override void Commit(bool resetModified)
        {
            if (this.IsModified)
            {
                this.state.minute = this.min;
                base.Commit(resetModified);
                this.min = this.state.minute;
            }
        }

        /// <summary>
        /// Wraps 59 to 0, and Decrement wraps 0 to 59; the hour does not carry.
        /// </summary>
        internal override void Increment()
        {
            if (this.min < 59)
            {
                this.min++;
            }
            else
            {
                this.min = 0;
            }

            this.IsModified = true;
            this.state.isDirty = true;
            this.Commit(true);
        }

        internal override void Decrement()
        {
            if (this.min > 0)
            {
                this.min--;
            }
            else
            {
                this.min = 59;
            }

            this.IsModified = true;
            this.state.isDirty = true;
            this.Commit(true);
        }

        /// <summary>
        /// Same digit entry as the hour, with a limit of 59: a first digit above 5 completes at
        /// once, "0" waits for one more digit, and a modified pair under 60 combines. Example:
        /// "3","7" gives 37 and "7" gives 7 straight away.
        /// </summary>
        internal override KeyResult HandleKeyPress(KeyPressEventArgs e)
        {
            KeyResult result = KeyResult.Partial;
            if ((e.KeyChar >= '0') && (e.KeyChar <= '9'))
            {
                int value = e.KeyChar - '0';
                int combined = this.min * 10 + value;
                bool wasPadZero = this.IsPendingZero;
                if (this.IsModified && combined < 60)
                {
                    this.min = combined;
                }
                else
                {
                    this.min = value;
                    if (value == 0)
                    {
                        wasPadZero = false;
                        this.IsPendingZero = true;
                    }
                }

                this.IsModified = true;

                // Since zero was padded, and we've received another digit, this
                // completes the minute segment.
                // Completion also occurs when the next numeral would be invalid.
                if (wasPadZero || (this.min > 5))
                {
                    this.IsPendingZero = false;
                    result = KeyResult.Completed;
                }
            }
            else if ((e.KeyChar == (char)8/*backspace*/) && this.IsModified)
            {
                this.IsPendingZero = false;
                // A modified value above 10 keeps its first digit, so 37 becomes 3; 10 and below
                // reset to the stored minute.
                if (this.min > 10)
                {
                    this.min = this.min / 10;
                }
                else
                {
                    // Reset value to blank.
                    this.IsModified = false;
                    this.min = this.state.minute;
                }
            }
            else
            {
                result = KeyResult.Unchanged;
            }

            return result;
        }
    }

    /// <summary>
    /// Edits seconds with the same 0-59 range, wrap without carry and two-digit entry rules as the
    /// minute field.
    /// </summary>
    private class SecondField : TimeField
    {
        private int sec; // [0..59]

        internal SecondField(bool leadingZero)
        {
            this.HasLeadingZero = leadingZero;
            this.IsEditable = true;
        }

        internal override void AppendText(StringBuilder sb)
        {
            this.start = sb.Length;
            if (!this.IsActive)
            {
                this.sec = this.state.second;
            }

            if (!this.IsModified && this.HasLeadingZero && this.sec < 10)
            {
                sb.Append('0');
            }

            sb.Append(this.sec);
            this.length = sb.Length - this.start;
        }

        internal override void Enter()
        {
            base.Enter();
            this.sec = this.state.second;
        }

        internal override void Commit(bool resetModified)
        {
            if (this.IsModified)
            {
                this.state.second = this.sec;
                base.Commit(resetModified);
                this.sec = this.state.second;
            }
        }

        internal override void Increment()
        {
            if (this.sec < 59)
            {
                this.sec++;
            }
            else
            {
                this.sec = 0;
            }

            this.IsModified = true;
            this.state.isDirty = true;
            this.Commit(true);
        }

        internal override void Decrement()
        {
            if (this.sec > 0)
            {
                this.sec--;
            }
            else
            {
                this.sec = 59;
            }

            this.IsModified = true;
            this.state.isDirty = true;
            this.Commit(true);
        }

        /// <summary>
        /// Example: "0" sets pending-zero and "5" then completes with 5; "4","2" gives 42.
        /// </summary>
        internal override KeyResult HandleKeyPress(KeyPressEventArgs e)
        {
            KeyResult result = KeyResult.Partial;
            if ((e.KeyChar >= '0') && (e.KeyChar <= '9'))
            {
                int value = e.KeyChar - '0';
                int combined = this.sec * 10 + value;
                bool wasPadZero = this.IsPendingZero;

                if (this.IsModified && (combined < 60))
                {
                    this.sec = combined;
                }
                else
                {
                    this.sec = value;
                    if (value == 0)
                    {
                        wasPadZero = false;
                        this.IsPendingZero = true;
                    }
                }

                this.IsModified = true;

                if (wasPadZero || (this.sec > 5))
                {
                    this.IsPendingZero = false;
                    result = KeyResult.Completed;
                }
            }
            else if ((e.KeyChar == (char)8/*backspace*/) && this.IsModified)
            {
                this.IsPendingZero = false;

                if (this.sec > 10)
                {
                    this.sec = this.sec / 10;
                }
                else
                {
                    // Reset value to blank.
                    this.IsModified = false;
                    this.sec = this.state.second;
                }
            }
            else
            {
                result = KeyResult.Unchanged;
            }

            return result;
        }
    }

    /// <summary>
    /// Edits the AM/PM half of the day by adding or removing 12 on its own copy of the hour,
    /// writing the full hour back to the state on commit.
    /// </summary>
    private class AmPmField : TimeField
    {
        private int hour; // [0..23]

        internal AmPmField(bool isOneChar)
        {
            this.UseShortDesignator = isOneChar;
            this.IsEditable = true;
        }

        internal override void AppendText(StringBuilder sb)
        {
            this.start = sb.Length;

            if (!this.IsActive)
            {
                this.hour = this.state.hour;
            }

            DateTimeFormatInfo dtfi = this.state.FormatInfo;
            // Renders nothing when the culture has no AM designator, so the field then has length
            // 0; a one-letter mask uses only the designator's first character.
            if (!string.IsNullOrEmpty(dtfi.AMDesignator))
            {
                string sign = (this.hour < 12 ? dtfi.AMDesignator : dtfi.PMDesignator);
                if (this.UseShortDesignator)
                {
                    sb.Append(sign[0]);
                }
                else
                {
                    sb.Append(sign);
                }
            }

            this.length = sb.Length - this.start;
        }

        internal override void Enter()
        {
            base.Enter();
            this.hour = this.state.hour;
        }

        internal override void Commit(bool resetModified)
        {
            if (this.IsModified)
            {
                this.state.hour = this.hour;
                base.Commit(resetModified);
                this.hour = this.state.hour;
            }
        }

        internal override void Increment()
        {
            // Both directions toggle the half: 9 becomes 21 and 21 becomes 9.
            this.hour += ((this.hour < 12) ? 12 : -12);
            this.IsModified = true;
            this.state.isDirty = true;
            this.Commit(true);
        }

        internal override void Decrement()
        {
            this.hour += ((this.hour < 12) ? 12 : -12);
            this.IsModified = true;
            this.state.isDirty = true;
            this.Commit(true);
        }

        /// <summary>
        /// Accepts the first letter of the AM or PM designator, case-insensitively, falling back to
        /// 'A' and 'P' when the culture has no AM designator. Example: 'p' at hour 9 sets 21 and
        /// completes; 'a' at hour 21 sets 9.
        /// </summary>
        internal override KeyResult HandleKeyPress(KeyPressEventArgs e)
        {
            char aLetter = 'A';
            char pLetter = 'P';
            DateTimeFormatInfo dtfi = this.state.FormatInfo;
            if (!string.IsNullOrEmpty(dtfi.AMDesignator))
            {
                aLetter = dtfi.AMDesignator[0];
                pLetter = dtfi.PMDesignator[0];
            }

            KeyResult result = KeyResult.Unchanged;
            if (this.state.CharsEqual(e.KeyChar, aLetter))
            {
                if (this.hour >= 12)
                {
                    this.hour -= 12;
                }

                this.IsModified = true;
                result = KeyResult.Completed;
            }
            else if (this.state.CharsEqual(e.KeyChar, pLetter))
            {
                if (this.hour < 12)
                {
                    this.hour += 12;
                }

                this.IsModified = true;
                result = KeyResult.Completed;
            }
            else if (e.KeyChar == (char)8/*backspace*/ && this.IsModified)
            {
                // Reset value to blank.
                this.IsModified = false;
                this.hour = this.state.hour;
                // Partial keeps the AM/PM field current instead of moving on.
                result = KeyResult.Partial;
            }

            return result;
        }
    }
}
