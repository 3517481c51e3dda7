/*
 * Implements a combo box element for the input panel that runs in one of two layouts: an editable
 * layout where a hosted TextBox takes typing, and a list layout where a read-only text cell shows
 * the choice and keystrokes drive an incremental search. The cached items are the visible, enabled
 * ComboItem children of the drop-down item panel; RebuildItemList fills the cache, and EnsureItems
 * refreshes it lazily whenever the list is flagged invalid. Two pointers hold the state.
 * _selectedItem is the committed choice, mirrored into the text, and _dropDownItem is the
 * highlighted row in the open list. ApplyComplete maps the current text back onto these pointers,
 * while SetSelectedItem and UpdateEditText push an item's display string into the text. Edits set
 * IsValueChanged and are committed by ResetEdit, through Enter or validation, or rolled back by
 * CancelEdit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.ComponentModel;
using System.Windows.Forms;
using C1.Framework;

using HA = System.Windows.Forms.HorizontalAlignment;
using AM = System.Windows.Forms.AutoCompleteMode;
using TB = System.Windows.Forms.TextBox;

using C1.Win.InputPanel;

/// <summary>
/// Owned by an InputComboBox, which it reaches through InputComponent (cast as ComboBox) for
/// events, item rebuilding and data-binding sync.
/// </summary>
internal class ComboBoxElement : InputElementBase
{
    #region ** fields

    /// <summary>
    /// Root of the visible layout in both modes. In editable mode it holds the drop-down button
    /// docked right and the edit box filling the rest. In list mode it sits inside the drop-down
    /// element and holds the arrow cell and the text cell.
    /// </summary>
    DockPanel _controlPanel;
    /// <summary>
    /// Outer container used only in list mode, where the drop-down element fills it and wraps
    /// _controlPanel.
    /// </summary>
    DockPanel _editPanel;
    InputTextElement _editBox;
    RowPanel _textPanel;
    /// <summary>
    /// Label that draws the text in list mode; SetShadowText and EditBox_TextChanged keep it equal
    /// to the text box contents.
    /// </summary>
    TextElement _shadowValue;
    RowPanel _dropDownPanel;
    RowPanel _dropDownArrow;
    HA _editValueAlignment;
    /// <summary>
    /// Text at the last focus entry or commit; CancelEdit puts it back when the combo is not data
    /// bound.
    /// </summary>
    string _curValue;
    /// <summary>
    /// Characters typed so far for the list-mode incremental search; ResetSearchText clears it on
    /// most state changes.
    /// </summary>
    string _searchText = string.Empty;
    /// <summary>
    /// Rows per page, used for the PageUp/PageDown step, the popup page height and the Ctrl+wheel
    /// scroll multiplier.
    /// </summary>
    int _visibleRowCount = 8;
    InputAutoCompleteMode _autoCompleteMode = InputAutoCompleteMode.Append;
    /// <summary>
    /// Error text shown when the typed text matches no item; exposed as NotFoundMessage, and may
    /// contain {0} for the typed text.
    /// </summary>
    string _duplicateMessage;
    /// <summary>
    /// UTC tick count stamped on activation and after each keyboard selection or search hit;
    /// exposed as LastInputTicks.
    /// </summary>
    long _continuousEditTimer;

    // items
    List<ComboItem> _items = new List<ComboItem>();
    // first and last visible elements
    Element _firstVisibleElement;
    /// <summary>
    /// Set by RebuildItemList from every visible item-panel element, disabled ones included;
    /// together with the first visible element they bound the heights measured by GetListHeight and
    /// GetPageHeight.
    /// </summary>
    Element _lastVisibleElement;
    /// <summary>
    /// Display strings of the cached items, handed to the TextBox as its custom source while the
    /// suggest list is on.
    /// </summary>
    AutoCompleteStringCollection _autoCompleteStringCol = new AutoCompleteStringCollection();
    // current
    ComboItem _selectedItem;
    // current drop down
    ComboItem _dropDownItem;
    #endregion


    internal ComboBoxElement(InputComboBox owner)
        : base(owner)
    {
    }


    /// <summary>
    /// Builds the editable layout by default, since IsEditable starts true here, and wires every
    /// text box event. It also creates the list-mode parts (_editPanel, _textPanel, _shadowValue)
    /// so that SetHostedMode can swap to them later.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        AutoEllipsis = true;

        _isDockFill = true;
        _isFill = true;
        IsEditable = true;

        _controlPanel = new InputDockPanel(this);
        _editPanel = new InputDockPanel(this);

        _editBox = new InputTextElement(this);
        _textPanel = new RowPanel();

        _shadowValue = new EllipsisTextElement(this);
        _shadowValue.Text = string.Empty;
        _dropDownPanel = new RowPanel();
        _dropDownArrow = new RowPanel();

        Children.Add(_controlPanel);

        _controlPanel.AddChild(DropDownElement, DockStyle.Right);
        _controlPanel.AddChild(_editBox, DockStyle.Fill);
        DropDownElement.Children.Add(_dropDownPanel);

        _textPanel.Children.Add(_shadowValue);
        _dropDownPanel.Children.Add(_dropDownArrow);

        _duplicateMessage = InputDefaults.ValueOutOfScopeMessage;

        TB tb = _editBox.TextBox;
        // Caps typed text at 250 characters and keeps the box single-line, with Enter and Tab not
        // accepted as text.
        tb.MaxLength = 250;
        tb.Multiline = false;
        tb.AcceptsReturn = false;
        tb.AcceptsTab = false;
        tb.TabStop = false;
        // Each text box event is routed back into this element through the handlers in the events
        // region.
        tb.Click += new EventHandler(EditBox_Click);
        tb.DoubleClick += new EventHandler(EditBox_DoubleClick);
        tb.KeyDown += new KeyEventHandler(EditBox_KeyDown);
        tb.KeyPress += new KeyPressEventHandler(EditBox_KeyPress);
        tb.KeyUp += new KeyEventHandler(EditBox_KeyUp);
        tb.GotFocus += new EventHandler(EditBox_GotFocus);
        tb.LostFocus += new EventHandler(EditBox_LostFocus);
        tb.TextChanged += new EventHandler(EditBox_TextChanged);
        tb.MouseWheel += new MouseEventHandler(EditBox_MouseWheel);
        tb.MouseDown += new MouseEventHandler(EditBox_MouseDown);
        tb.MouseMove += new MouseEventHandler(EditBox_MouseMove);
        tb.MouseUp += new MouseEventHandler(EditBox_MouseUp);
        tb.ParentChanged += new EventHandler(EditBox_ParentChanged);
    }

    /// <summary>
    /// Only editable mode exposes a hosted control; list mode returns null.
    /// </summary>
    protected override System.Windows.Forms.Control HostedControl
    {
        get { return IsEditable ? this._editBox.TextBox : null; }
    }

    /// <summary>
    /// Switches layouts: comboStyle true gives the editable layout and false gives the list layout.
    /// Every child collection is emptied and the tree is rebuilt from the same element objects, so
    /// ReapplyTheme at the end gives them the styles of the new mode. Nothing happens when the mode
    /// already matches.
    /// </summary>
    internal void SetHostedMode(bool comboStyle)
    {
        if (IsEditable != comboStyle)
        {
            this.IsEditable = comboStyle;

            // All four containers are emptied first so each element can be added back under a
            // single parent.
            this._controlPanel.Children.Clear();
            this._editPanel.Children.Clear();

            DropDownElement.Children.Clear();

            this.Children.Clear();

            // combostyle
            if (IsEditable)
            {
                this.Children.Add(this._controlPanel);

                this._controlPanel.AddChild(DropDownElement, DockStyle.Right);
                this._controlPanel.AddChild(_editBox, DockStyle.Fill);

                DropDownElement.Children.Add(_dropDownPanel);
                // Hit testing on the control panel is on here and turned off in list mode, where
                // the drop-down element wraps the control panel.
                _controlPanel.HitTestable = true;
            }
            // listbox
            else
            {
                this.Children.Add(_editPanel);

                _editPanel.AddChild(DropDownElement, DockStyle.Fill);
                DropDownElement.Children.Add(_controlPanel);

                _controlPanel.AddChild(_dropDownPanel, DockStyle.Right);
                _controlPanel.AddChild(_textPanel, DockStyle.Fill);
                _controlPanel.HitTestable = false;

                // Entering list mode starts a fresh search and marks the label dirty so it is laid
                // out again.
                ResetSearchText();
                _shadowValue.SetDirty();
            }

            ReapplyTheme();
        }
    }

    #region ** combobox options

    /// <summary>
    /// No range check is made. A value of 0 makes the page step a no-op in SelectNextPage, and
    /// GetPageHeight then falls back to the full list height.
    /// </summary>
    internal int PageSize
    {
        get { return _visibleRowCount; }
        set { _visibleRowCount = value; }
    }

    internal InputAutoCompleteMode AutoCompleteMode
    {
        get { return _autoCompleteMode; }
        // Turns the suggest list off before the mode changes and back on only if the new mode is
        // Suggest, so switching to Append or None leaves it off.
        set
        {
            if (_autoCompleteMode != value)
            {
                ResetAutoString();
                _autoCompleteMode = value;
                SetAutoString();
            }
        }
    }
    #endregion

    #region ** editbox options
    /// <summary>
    /// The getter reads the text box directly.
    /// </summary>
    internal string EditText
    {
        get
        {
            return EditBox.Text;
        }
        // While the panel is missing or initializing, the text is stored without touching items or
        // raising events. Otherwise the items are refreshed, and a changed value raises
        // TextChanged and marks the text out of sync. ApplyComplete then matches the text to an
        // item. In list mode the text is replaced by the matched item's display string, or cleared
        // when nothing matched. Finally the edit is committed without the FinishEditing
        // notification.
        set
        {
            C1InputPanel panel = InputComponent.InputPanel;
            if (panel == null || panel.IsInitializing)
            {
                SetShadowText(value);
                return;
            }

            EnsureItems(false);

            // Comparing first avoids a spurious TextChanged when the same text is assigned again.
            if (this.EditText != value)
            {
                SetShadowText(value);

                IsValueChanged = true;
                IsTextSynced = false;
                InputComponent.DoOnTextChanged();
            }

            // Runs even when the text is unchanged, so the selection and highlight are always
            // re-derived from the text.
            ApplyComplete();

            if (!IsEditable)
            {
                UpdateEditText(false, true);
            }

            ResetEdit(false);
        }
    }

    /// <summary>
    /// Changing the alignment re-runs the theme, because ApplyStyle turns Left into Near, Right
    /// into Far and any other value into Center.
    /// </summary>
    internal HA TextAlignment
    {
        get { return _editValueAlignment; }
        set
        {
            if (_editValueAlignment != value)
            {
                _editValueAlignment = value;
                ReapplyTheme();
            }
        }
    }
    #endregion
    #region ** selecteditem
    internal List<ComboItem> Items
    {
        get { return _items; }
    }

    /// <summary>
    /// Index within the owner's Items collection, found through the item's InputComponent, not the
    /// index within the filtered cache; -1 when nothing is selected.
    /// </summary>
    internal int SelectedIndex
    {
        get
        {
            EnsureItems(true);
            if (_selectedItem != null)
                return ComboBox.Items.IndexOf(_selectedItem.InputComponent);
            return -1;
        }
    }

    internal ComboItem SelectedItem
    {
        get
        {
            EnsureItems(true);
            return _selectedItem;
        }
        // Stores the item with no text update or notification. SetSelectedItem is the path that
        // syncs the text and raises events.
        set
        {
            _selectedItem = value;
        }
    }
    #endregion
    #region ** dropdown item
    /// <summary>
    /// Same lookup as SelectedIndex but for the highlighted row; items are refreshed without
    /// re-matching the text.
    /// </summary>
    internal int HighlightedIndex
    {
        get
        {
            EnsureItems(false);

            if (_dropDownItem != null)
                return ComboBox.Items.IndexOf(_dropDownItem.InputComponent);
            return -1;
        }
    }

    internal ComboItem HighlightedItem
    {
        get
        {
            EnsureItems(false);

            return _dropDownItem;
        }
        // Assigning a different item moves the highlight, scrolls it into view when the list is
        // open, and notifies the owner; assigning the current item does nothing.
        set
        {
            if (_dropDownItem != value)
            {
                SetHighlightedItem(value, true);
                ComboBox.NotifyHighlightedIndexChanged();
            }
        }
    }
    #endregion

    internal string NotFoundMessage
    {
        get { return _duplicateMessage; }
        set { _duplicateMessage = value; }
    }

    internal TB EditBox
    {
        get { return this._editBox.TextBox; }
    }

    internal bool ReadOnly
    {
        get { return this._editBox.ReadOnly; }
        // Read-only also disables the drop-down button and its hit testing; the keyboard paths
        // check ReadOnly on their own.
        set
        {
            DropDownElement.Enabled = !value;
            DropDownElement.HitTestable = !value;
            this._editBox.ReadOnly = value;
        }
    }

    /// <summary>
    /// Maps to the edit box cue banner, the hint shown while the box is empty.
    /// </summary>
    internal string EditorText
    {
        get { return this._editBox.CueBanner; }
        set { this._editBox.CueBanner = value; }
    }

    internal C1.Win.InputPanel.InitialSelection InitialSelection
    {
        get { return this._editBox.InitialSelection; }
        set { this._editBox.InitialSelection = value; }
    }

    /// <summary>
    /// -1 means automatic height; sizes are applied to _controlPanel, the root element in both
    /// modes.
    /// </summary>
    internal override int ElementHeight
    {
        get
        {
            return _controlPanel.AutoHeight ? -1 : _controlPanel.Height;
        }
        set
        {
            _controlPanel.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get
        {
            return _controlPanel.AutoWidth ? -1 : _controlPanel.Width;
        }
        set
        {
            _controlPanel.Width = value;
        }
    }

    internal override Element RootElement
    {
        get { return _controlPanel; }
    }

    #region ** override

    /// <summary>
    /// ItemPanel and ScrollPopup cast DropPanel and PopupForm to the types created by these two
    /// factories.
    /// </summary>
    internal override DropDownBase CreateDropDown()
    {
        return new ItemPanelElement(this);
    }

    internal override PopupFormBase CreatePopupForm()
    {
        return new ScrollablePopup(this);
    }

    /// <summary>
    /// Resolves dynamic style properties by style name, using the theme colors and this element's
    /// enabled, hot, focused and dropped-down states; returns false for names it does not handle.
    /// </summary>
    protected override bool UpdateStyle(C1.Framework.DynamicStyle pst, C1.Framework.Element e)
    {
        C1.Win.InputPanel.InputStyle style = ((InputPanelStyleBuilder)pst.Owner).CurrentStyle;
        StyleColorSet styleColorSet = style.ColorSet;
        ContentPanel owner = DropDownElement;

        switch (pst.Name)
        {
            // combobox3d
            case "BoxElement":
                // The box border is always one pixel; it takes the hot color while hovered,
                // focused or open.
                pst.Border = new Thickness(1, 1, 1, 1);

                if (!this.IsEnabled)
                {
                    pst.BorderBrush = styleColorSet.GetBrush(StyleColor.BoxDisabledBorder);
                    pst.BackBrushProvider = styleColorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
                }
                else
                {
                    pst.BorderBrush = (_controlPanel.IsHot || HasFocus || IsDroppedDown) ? styleColorSet.GetBrush(StyleColor.BoxHotBorder) : styleColorSet.GetBrush(StyleColor.BoxBorder);
                    pst.BackBrushProvider = styleColorSet.GetBrushProvider(StyleColor.BoxBackground);
                }
                return true;

            case "ComboTextBox":
                if (!this.IsEnabled)
                {
                    pst.ForeColor = styleColorSet[StyleColor.BoxDisabledText];
                    pst.BackBrushProvider = styleColorSet.GetBrushProvider(StyleColor.BoxDisabledBackground);
                }
                else
                {
                    pst.ForeColor = InputComponent.StyleFactory.AdjustForeColor(styleColorSet[StyleColor.BoxText]);
                    pst.BackBrushProvider = styleColorSet.GetBrushProvider(StyleColor.BoxBackground);
                }
                return true;

            // combodropdown
            case "ComboDropDown":
                // Button background is pressed while open, and hot with a one-pixel left separator
                // while hovered; otherwise it is left as the base style sets it.
                if (IsDroppedDown)
                {
                    pst.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
                }
                else if (owner.IsHot)
                {
                    pst.Border = new Thickness(1, 0, 0, 0);
                    pst.BorderBrush = styleColorSet.GetBrush(StyleColor.BoxHotBorder);
                    pst.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                }
                return true;

            // menu3d
            case "MenuDockPanel":

                // Button look for list mode. States are checked in this order: open, hot, enabled,
                // disabled.
                pst.Border = new Thickness(1, 1, 1, 1);

                if (IsDroppedDown)
                {
                    pst.BorderBrush = styleColorSet.GetBrush(StyleColor.ButtonPressedBorder);
                    pst.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
                }
                else if (this.IsHot)
                {
                    pst.BorderBrush = styleColorSet.GetBrush(StyleColor.ButtonHotBorder);
                    pst.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
                }
                else if (this.IsEnabled)
                {
                    pst.BorderBrush = styleColorSet.GetBrush(StyleColor.ButtonBorder);
                    pst.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.Button);
                }
                else
                {
                    pst.BorderBrush = styleColorSet.GetBrush(StyleColor.ButtonDisabledBorder);
                    pst.BackBrushProvider = style.BrushSet.GetBrushProvider(StyleBrush.ButtonDisabled);
                }

                return true;

            case "NormalText":
                if (IsDroppedDown)
                {
                    pst.ForeColor = InputComponent.StyleFactory.AdjustForeColor(styleColorSet[StyleColor.ButtonPressedText]);
                }
                else if (this.IsHot)
                {
                    pst.ForeColor = InputComponent.StyleFactory.AdjustForeColor(styleColorSet[StyleColor.ButtonHotText]);
                }
                else if (this.IsEnabled)
                {
                    pst.ForeColor = InputComponent.StyleFactory.AdjustForeColor(styleColorSet[StyleColor.ButtonText]);
                }
                else
                {
                    pst.ForeColor = styleColorSet[StyleColor.ButtonDisabledText];
                }
                return true;

            // glyph
            case "DropDownArrow":
                // The arrow glyph is tinted by state, checked in this order: open, disabled, hot,
                // normal.
                pst.BackImage = style.GlyphSet.GetColored
                (
                    StyleGlyph.SmallArrowDown,
                    IsDroppedDown
                    ? styleColorSet[StyleColor.DropDownArrowPressed]
                    : !owner.IsEnabled
                    ? styleColorSet[StyleColor.DropDownArrowDisabled]
                    : owner.IsHot
                    ? styleColorSet[StyleColor.DropDownArrowHot]
                    : styleColorSet[StyleColor.DropDownArrow],
                    false
                );
                return true;
        }
        return false;
    }

    /// <summary>
    /// Assigns named skin styles to each part for the current mode. Alignment is set on a style
    /// derived from the skin's, so the skin entry itself is not assigned to.
    /// </summary>
    internal override void ApplyStyle(InputPanelStyleBuilder skin)
    {
        ResetStyle();

        InputStyle style = skin.CurrentStyle;
        StyleFactory styleFactory = InputComponent.StyleFactory;

        this.Style = styleFactory.GetElementStyle(this, skin[XCoreStyles.TopAlignedContents]);

        // combobox
        if (IsEditable)
        {
            _controlPanel.Style = skin[XCoreStyles.BoxElement];
            Style textAlignStyle = styleFactory.GetDerivedStyle(skin[XElementStyles.ComboTextBox], true);
            switch (_editValueAlignment)
            {
                case HA.Left: textAlignStyle.HorizontalAlignment = Alignment.Near; break;
                case HA.Right: textAlignStyle.HorizontalAlignment = Alignment.Far; break;
                default: textAlignStyle.HorizontalAlignment = Alignment.Center; break;
            }
            _editBox.Style = textAlignStyle;
            DropDownElement.Style = skin[XCoreStyles.SpreadContents];
            _dropDownPanel.Style = skin[XElementStyles.ComboDropDown];
        }
        // listbox
        else
        {
            DropDownElement.Style = skin[XCoreStyles.SpreadContents];
            _controlPanel.Style = skin[XElementStyles.MenuDockPanel];
            _textPanel.Style = skin[XElementStyles.MenuTextCell];

            Style s = styleFactory.GetDerivedStyle(skin[XCoreStyles.NormalText], true);
            // Turns off hotkey-prefix handling so an '&' in item text draws as a literal
            // character.
            s.HotkeyPrefix = HotkeyPrefix.None;
            switch (_editValueAlignment)
            {
                case HA.Left: s.HorizontalAlignment = Alignment.Near; break;
                case HA.Right: s.HorizontalAlignment = Alignment.Far; break;
                default: s.HorizontalAlignment = Alignment.Center; break;
            }
            _shadowValue.Style = s;
            _dropDownPanel.Style = skin[XElementStyles.MenuDropDownCell];
        }

        _dropDownArrow.Style = skin[XCoreStyles.DropDownArrow];
        // The arrow cell is sized to the DPI-scaled glyph, grown by the style's Inflate.
        _dropDownArrow.Size = _dropDownArrow.Style.Inflate(
            skin.ScaleSize(style.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));
    }
    #endregion

    /// <summary>
    /// Only list mode draws a focus rectangle; editable mode draws none here.
    /// </summary>
    internal override void DrawFocusRectangle(System.Drawing.Graphics g, C1.Win.InputPanel.C1InputPanel panel)
    {
        if (!IsEditable)
        {
            Rectangle r = panel.GetBounds(_controlPanel);
            // Example: a 120 px wide panel with a 17 px button leaves 103 px. In right-to-left the
            // rectangle also shifts right by 17, and Inflate(-2, -2) then trims 2 px per side,
            // leaving 99 px.
            r.Width -= _dropDownPanel.Width; // skip drop down button
            if (this.RightToLeft)
                r.Offset(_dropDownPanel.Width, 0);
            r.Inflate(-2, -2);
            ControlPaint.DrawFocusRectangle(g, r, Color.Black, Color.White);
        }
    }

    protected override void OnStateChanged(Element.ElementFlags oldStates)
    {
        // to update textbox enabled state
        if (_editBox != null && (this.Enabled ^ ((oldStates & ElementFlags.Disabled) == ElementFlags.Disabled)))
        {
            base.Invalidate();
        }
    }

    internal override void InvalidateElement()
    {
        base.Invalidate();
    }

    /// <summary>
    /// Refreshes the items on deactivation without re-matching the text.
    /// </summary>
    internal override void OnDeactivate()
    {
        base.OnDeactivate();

        EnsureItems(false);
    }

    /// <summary>
    /// Stamps the input time and sets the editing flag, which turns the suggest list off. It then
    /// re-matches the text and applies the initial text selection, unless the list was opened by
    /// Alt+Down or the box is read-only.
    /// </summary>
    internal override void OnActivate()
    {
        base.OnActivate();

        _continuousEditTimer = DateTime.UtcNow.Ticks;
        SetEditing();
        ApplyComplete();
        if (!IsOpeningByKeyboard && !ReadOnly)
            this._editBox.ApplyInitialSelection();
    }

    /// <summary>
    /// Clears the editing flag, which lets UpdateAutoString turn suggestions back on if Suggest
    /// mode is set.
    /// </summary>
    internal override void OnDetach()
    {
        base.OnDetach();

        ResetEditing();
    }

    /// <summary>
    /// A child already in the item cache becomes the selection, and the change is validated and
    /// committed as a complete value change.
    /// </summary>
    internal override void OnChildAdded(C1.Framework.Element elem)
    {
        ComboItem item = elem as ComboItem;
        if (item != null && _items.IndexOf(item) >= 0)
            SetSelectedItem(item, false, true);
    }

    /// <summary>
    /// Raises Validating with the given initial cancel state. If the event stays cancelled,
    /// Validated is cleared and nothing is committed. Otherwise the value is optionally committed
    /// (raising FinishEditing) and the initial selection reapplied, and then Validated is raised.
    /// </summary>
    private void NotifyEditValueChanged(bool notifyOnChanged, bool cancel)
    {
        Validated = true;

        System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs(cancel);
        InputComponent.DoOnValidating(e);
        // is cancelled
        if (e.Cancel)
            Validated = false;
        // is applied
        else
        {
            if (notifyOnChanged)
            {
                ResetEdit(true);
                this._editBox.ApplyInitialSelection();
            }

            InputComponent.DoOnValidated(System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// Clears ErrorMessage only while an error is flagged; HasError itself is not changed here.
    /// </summary>
    private void ClearHelpText()
    {
        if (HasError)
            ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Checks only editable, data-bound combos. Non-empty text must equal some cached item's
    /// display string, ignoring case; otherwise ErrorMessage is set and false is returned. Empty
    /// text always passes.
    /// </summary>
    private bool ApplyValidText()
    {
        ClearHelpText();

        bool result = true;
        // editable
        if (IsEditable && ComboBox.UsesDataBinding)
        {
            string currentText = this.EditBox.Text;
            if (!string.IsNullOrEmpty(currentText))
            {
                result = false;
                for (int i = 0; i < _items.Count; i++)
                {
                    if (string.Compare(this._items[i].DisplayString, currentText, true) == 0)
                    {
                        result = true;
                        break;
                    }
                }
            }
            if (!result)
            {
                // Example: the message "'{0}' not found" with the text "abc" becomes "'abc' not
                // found"; a message without {0} is used as is.
                if (this._duplicateMessage.IndexOf("{0}") >= 0)
                {
                    ErrorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, this._duplicateMessage, currentText);
                }
                else
                {
                    ErrorMessage = this._duplicateMessage;
                }

                HasError = true;
            }
        }
        return result;
    }


    #region ** edit

    /// <summary>
    /// Closes the list. If the value changed, it saves the bound value, records the text as the new
    /// _curValue and, on request, raises FinishEditing. The search text is cleared either way.
    /// </summary>
    internal void ResetEdit(bool notifyCommitted)
    {
        IsDroppedDown = false;

        // notify value changed
        if (this.IsValueChanged)
        {
            this.IsValueChanged = false;

            if (ComboBox.UsesDataBinding)
            {
                ComboBox.SaveSelectedValue();
            }

            this._curValue = this.EditBox.Text;

            if (notifyCommitted)
                InputComponent.DoFinishEditing();
        }
        ResetSearchText();
    }

    /// <summary>
    /// Reverts only when the value changed. Bound combos restore the saved selected value; unbound
    /// ones put back _curValue and re-match items. After raising CancelEditing it reapplies the
    /// initial selection.
    /// </summary>
    internal override void CancelEdit()
    {
        ClearHelpText();

        if (this.IsValueChanged)
        {
            if (ComboBox.UsesDataBinding)
            {
                ComboBox.RestoreSelectedValue();
            }
            else
            {
                if (this.EditBox.Text != _curValue)
                {
                    SetShadowText(_curValue);
                    InputComponent.DoOnTextChanged();
                }
                ApplyComplete();
            }

            this.IsValueChanged = false;
            this.IsTextSynced = true;
            InputComponent.DoOnCancelEditing();
            this._editBox.ApplyInitialSelection();

            // When a validation is still pending, the reverted value is put through Validating and
            // Validated again without committing.
            if (IsValidationPending)
                NotifyEditValueChanged(false, false);
        }
        ResetSearchText();
    }

    /// <summary>
    /// Does nothing unless the value changed or an earlier validation was cancelled. Data-bound
    /// editable text that matches no item cancels. A cancel, whether from here or from the base
    /// handlers, sets IsValidationPending so the next validation runs again. A validation that
    /// succeeds commits a changed value with FinishEditing.
    /// </summary>
    public override void OnValidating(System.ComponentModel.CancelEventArgs e)
    {
        Validated = true;

        if (IsValueChanged || IsValidationPending)
        {
            if (IsEditable && !ApplyValidText())
                e.Cancel = true;

            IsValidationPending = false;
            base.OnValidating(e);

            if (e.Cancel)
            {
                IsValidationPending = true;
                Validated = false;
                return;
            }

            if (IsValueChanged)
                ResetEdit(true);
        }
    }

    /// <summary>
    /// Claims Enter and Escape while the list is open or an edit is pending, so they reach
    /// EditKeyDown rather than dialog-key processing. List mode also claims Up and Down for
    /// stepping through items.
    /// </summary>
    public override bool IsInputKey(Keys keyData)
    {
        if (IsDroppedDown || IsValueChanged)
        {
            if (keyData == Keys.Enter || keyData == Keys.Escape)
                return true;
        }
        if (!ReadOnly && !IsEditable)
        {
            if (keyData == Keys.Up || keyData == Keys.Down)
                return true;
        }
        return base.IsInputKey(keyData);
    }

    /// <summary>
    /// A real focus entry, one that is not a round trip through the popup, resets the search and
    /// snapshots the bound value and the text for CancelEdit. It also refreshes items and raises
    /// Focus unless the host panel reports HasLostFocus. Focus is then passed to the edit box when
    /// it is visible.
    /// </summary>
    public override void OnGotFocus(System.EventArgs e)
    {
        if (!IsEditable)
            DropDownElement.IsHot = true;

        base.OnGotFocus(e);

        if (!IsPopupFocusing)
        {
            if (PopupForm == null || !PopupForm.FocusMarked)
            {
                ResetSearchText();

                if (ComboBox.UsesDataBinding)
                    ComboBox.SaveSelectedValue();

                _curValue = this.EditBox.Text;
                EnsureItems(true);

                C1InputPanel panel = HostControl as C1InputPanel;
                if (panel == null || !panel.HasLostFocus)
                    InputComponent.DoOnFocus();
            }
        }

        if (_editBox.Visible)
            _editBox.TextBox.Focus();
    }

    /// <summary>
    /// LostFocus is not raised while the popup is FocusMarked.
    /// </summary>
    public override void OnLostFocus(System.EventArgs e)
    {
        if (!IsEditable)
            DropDownElement.IsHot = false;

        if (PopupForm == null || !PopupForm.FocusMarked)
            InputComponent.DoOnLostFocus();
    }

    /// <summary>
    /// Only list mode handles keys here; editable mode gets them through the EditBox_KeyDown and
    /// EditBox_KeyPress handlers.
    /// </summary>
    public override void OnKeyDown(KeyEventArgs e)
    {
        if (!IsEditable)
        {
            InputComponent.DoOnKeyDown(e);
            if (!e.Handled)
                EditKeyDown(e);
        }
    }

    public override void OnKeyUp(KeyEventArgs e)
    {
        if (!IsEditable)
            InputComponent.DoOnKeyUp(e);
    }

    public override void OnKeyPress(KeyPressEventArgs e)
    {
        if (!IsEditable)
        {
            InputComponent.DoOnKeyPress(e);
            if (!e.Handled)
                EditKeyPress(e);
        }
    }

    /// <summary>
    /// A negative delta (wheel down) steps to the next item and a positive one to the previous; a
    /// zero delta does nothing. Returns whether a step was made.
    /// </summary>
    internal override bool HandleMouseWheel(MouseEventArgs e)
    {
        if (e.Delta < 0)
            return SelectNext();
        return e.Delta > 0 && SelectPrevious();
    }

    internal override System.Windows.Forms.Control GetInputControl()
    {
        if (IsEditable)
            return EditBox;
        return null;
    }

    internal ItemPanelElement ItemPanel
    {
        get { return (ItemPanelElement)DropPanel; }
    }

    private ScrollablePopup ScrollPopup
    {
        get { return (ScrollablePopup)PopupForm; }
    }

    private InputComboBox ComboBox
    {
        get { return (InputComboBox)InputComponent; }
    }

    internal long LastInputTicks
    {
        get { return _continuousEditTimer; }
        set { _continuousEditTimer = value; }
    }

    #endregion
    #region ** auto string

    /// <summary>
    /// The text box suggest list is on only when Suggest mode is set, no editing is in progress and
    /// the box has a parent. The TextBox is touched only when that combined state differs from
    /// IsUpdatedAutoString, which records what was last applied.
    /// </summary>
    void UpdateAutoString()
    {
        TB textbox = _editBox.TextBox;

        bool isAutoString = this.IsAutoString &&
            !this.IsEditing &&
            textbox.Parent != null;

        if (isAutoString != this.IsUpdatedAutoString)
        {
            if (isAutoString)
            {
                this.IsUpdatedAutoString = true;
                textbox.AutoCompleteCustomSource = this._autoCompleteStringCol;
                textbox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                textbox.AutoCompleteMode = AM.Suggest;
            }
            else
            {
                this.IsUpdatedAutoString = false;
                textbox.AutoCompleteMode = AM.None;
                textbox.AutoCompleteSource = AutoCompleteSource.None;
                textbox.AutoCompleteCustomSource = null;
            }
        }
    }

    /// <summary>
    /// Each of these four helpers changes one flag only when it differs and then re-evaluates, so
    /// repeated calls are harmless.
    /// </summary>
    void SetEditing()
    {
        if (!this.IsEditing)
        {
            this.IsEditing = true;
            UpdateAutoString();
        }
    }

    void ResetEditing()
    {
        if (this.IsEditing)
        {
            this.IsEditing = false;
            UpdateAutoString();
        }
    }

    /// <summary>
    /// Sets the flag only in Suggest mode; Append completion is handled by TryAutoComplete instead.
    /// </summary>
    void SetAutoString()
    {
        if (!this.IsAutoString && this._autoCompleteMode == InputAutoCompleteMode.Suggest)
        {
            this.IsAutoString = true;
            UpdateAutoString();
        }
    }

    void ResetAutoString()
    {
        if (this.IsAutoString)
        {
            this.IsAutoString = false;
            UpdateAutoString();
        }
    }

    #endregion
    #region ** items

    /// <summary>
    /// Writes the text box and the list-mode label under IsSettingEdit, so EditBox_TextChanged
    /// ignores the write and does not mark the value as changed. Callers set IsValueChanged and
    /// raise TextChanged themselves when needed.
    /// </summary>
    internal void SetShadowText(string text)
    {
        ClearHelpText();

        // set textbox value to shadow
        this.IsSettingEdit = true;
        this.EditBox.Text = text;
        _shadowValue.Text = text;
        this.IsSettingEdit = false;
    }

    /// <summary>
    /// Works only when the list is invalid, and IsEnsuringItems blocks re-entry while a rebuild
    /// runs. The rebuild is skipped while the panel is missing, initializing or in design mode,
    /// which leaves the list invalid so a later call retries; the search text is still reset.
    /// </summary>
    internal void EnsureItems(bool applyComplete)
    {
        if (!this.IsEnsuringItems && !this.IsItemListValid)
        {
            this.IsEnsuringItems = true;

            C1InputPanel panel = InputComponent.InputPanel;
            if (panel != null && !panel.IsInitializing && !panel.IsDesignMode)
            {
                ComboBox.RebuildItems();

                // Rebuilt here only if the list is still flagged invalid after the owner's
                // RebuildItems.
                if (!this.IsItemListValid)
                    RebuildItemList();

                if (applyComplete)
                    ApplyComplete();

                panel.Invalidate();
            }

            this.IsEnsuringItems = false;
            ResetSearchText();
        }
    }

    /// <summary>
    /// Walks every item-panel element. Visible ones set the first and last bounds, and only
    /// visible, enabled ComboItems enter the cache and the suggest strings. Example: with A, B
    /// hidden, C disabled and D, first is A, last is D and the cache holds A and D. The suggest
    /// source is detached before the strings are cleared and reattached after they are refilled.
    /// </summary>
    internal void RebuildItemList()
    {
        _firstVisibleElement = null;
        _lastVisibleElement = null;

        _items.Clear();
        ResetAutoString();
        _autoCompleteStringCol.Clear();

        foreach (XInputElement xie in ItemPanel.GetItems())
        {
            if (xie.Visible)
            {
                if (_firstVisibleElement == null)
                    _firstVisibleElement = xie;
                _lastVisibleElement = xie;

                if (xie.Enabled)
                {
                    ComboItem rec = xie as ComboItem;
                    if (rec != null)
                    {
                        _items.Add(rec);
                        _autoCompleteStringCol.Add(rec.DisplayString);
                    }
                }
            }
        }

        SetAutoString();

        this.IsItemListValid = true;
    }

    #endregion
    #region ** selectedIndex

    /// <summary>
    /// Selects without the validate-and-commit step.
    /// </summary>
    internal void SetSelectedItem(ComboItem item, bool notifyValueChanged)
    {
        this.SetSelectedItem(item, notifyValueChanged, false);
    }

    /// <summary>
    /// A different item moves the highlight while the list is open, becomes the selection and has
    /// its text copied into the box (null clears it). The owner then gets SelectedIndexChanged and
    /// syncs its bound value and list position. Re-selecting the current item only resyncs text
    /// that drifted. notifyValueChanged commits through ResetEdit, while completeValueChanged runs
    /// full validation through NotifyEditValueChanged instead.
    /// </summary>
    internal void SetSelectedItem(ComboItem item, bool notifyValueChanged, bool completeValueChanged)
    {
        this.EnsureItems(false);

        // Selections driven by the search (SearchItem sets IsAutoComplete) keep the typed prefix;
        // all others clear it.
        if (!IsAutoComplete)
            ResetSearchText();

        if (this._selectedItem != item)
        {
            InputComboBox combobox = ComboBox;

            // notify drop down is changing.
            if (this.IsDroppedDown && this._dropDownItem != item)
            {
                // turn off old item's dropdown state
                if (this._dropDownItem != null)
                    this._dropDownItem.SetHighlighted(false);

                SetHighlightedItem(item, true);

                combobox.NotifyHighlightedIndexChanged();
            }
            // notify selected item changed.
            this._selectedItem = item;
            // Marked out of sync so UpdateEditText copies the new item's text.
            this.IsTextSynced = false;

            UpdateEditText(notifyValueChanged && !completeValueChanged, true);

            combobox.NotifySelectedIndexChanged();
            combobox.SyncSelectedValue();
            combobox.SyncListPosition();

            if (completeValueChanged)
                NotifyEditValueChanged(true, false);
        }
        else
        {
            string editValue = item != null ? item.DisplayString : string.Empty;

            if (this.EditBox.Text != editValue)
            {
                this.IsTextSynced = false;
                UpdateEditText(notifyValueChanged && !completeValueChanged, true);
            }

            // When re-selecting, validation runs only if there is an uncommitted change.
            if (completeValueChanged && this.IsValueChanged)
                NotifyEditValueChanged(true, false);
        }
    }

    /// <summary>
    /// Derives the selection from the current text. The old highlight is dropped first and set
    /// again only on a match. Data bound: empty text clears the selection, and an exact
    /// case-sensitive match selects that item; otherwise the previous selection stays and is
    /// highlighted again. Unbound: the selection starts null and is matched exactly, then
    /// case-insensitively on the whole string, then by case-insensitive prefix. Change
    /// notifications fire only for the pointers that actually changed.
    /// </summary>
    internal void ApplyComplete()
    {
        ComboItem oldSelectedItem = this._selectedItem;
        ComboItem oldDropDownItem = this._dropDownItem;

        if (oldDropDownItem != null)
        {
            oldDropDownItem.SetHighlighted(false);
            this._dropDownItem = null;
        }

        string newValue = this.EditBox.Text;
        InputComboBox combobox = ComboBox;
        if (combobox.UsesDataBinding)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                this._selectedItem = null;
            }
            else
            {
                bool exactFound = false;
                foreach (ComboItem t in this._items)
                {
                    if (t.DisplayString == newValue)
                    {
                        exactFound = true;
                        this.SetHighlightedItem(t, true);
                        this._selectedItem = t;
                        break;
                    }
                }
                if (!exactFound && this._selectedItem != null)
                    SetHighlightedItem(this._selectedItem, true);
            }
        }
        else
        {
            this._selectedItem = null;

            if (!string.IsNullOrEmpty(newValue))
            {
                foreach (ComboItem item in this._items)
                {
                    if (item.DisplayString == newValue)
                    {
                        SetHighlightedItem(item, true);
                        this._selectedItem = item;
                        break;
                    }
                }
                if (this._selectedItem == null)
                {
                    int valueLength = newValue.Length;

                    foreach (ComboItem item in this._items)
                    {
                        if (item.DisplayString.Length == valueLength &&
                            string.Compare(item.DisplayString, 0, newValue, 0, valueLength, true) == 0)
                        {
                            SetHighlightedItem(item, true);
                            this._selectedItem = item;
                            break;
                        }
                    }
                    if (this._selectedItem == null)
                    {
                        // Prefix match: compares the first valueLength characters ignoring case,
                        // so an item shorter than the text never matches. Example: the text "ap"
                        // with items "Apple" and "apricot" selects "Apple", the first one that
                        // begins with it.
                        foreach (ComboItem item in this._items)
                        {
                            if (string.Compare(item.DisplayString, 0, newValue, 0, valueLength, true) == 0)
                            {
                                SetHighlightedItem(item, true);
                                this._selectedItem = item;
                                break;
                            }
                        }
                    }
                }
            }
        }

        if (oldDropDownItem != this._dropDownItem)
            combobox.NotifyHighlightedIndexChanged();

        if (oldSelectedItem != this._selectedItem)
        {
            combobox.NotifySelectedIndexChanged();
            combobox.SyncSelectedValue();
            combobox.SyncListPosition();
        }
    }

    /// <summary>
    /// Moves the highlight flag from the old row to item; null just clears it. When the list is
    /// open and scrolling is requested, the bounds scrolled into view are widened to take in a
    /// group header directly above the item.
    /// </summary>
    internal void SetHighlightedItem(ComboItem item, bool scrollIntoView)
    {
        if (_dropDownItem != null)
            _dropDownItem.SetHighlighted(false);

        _dropDownItem = item;

        if (item != null)
        {
            if (this.IsDroppedDown & scrollIntoView)
            {
                ScrollablePanel scrollPanel = ItemPanel.ScrollPanel;
                Rectangle r = item.GetBounds(scrollPanel);

                ElementList items = ItemPanel.GetItems();
                int i = items.IndexOf(item);

                // Walks up to the nearest visible element. Only a group header is merged in; any
                // other visible element stops the walk, and hidden elements are skipped.
                while (i > 0)
                {
                    i--;
                    Element e = items[i];

                    if (e.Visible)
                    {
                        // include the group header above the item
                        if (e is GroupHeaderElement)
                            r = Rectangle.Union(r, e.GetBounds(scrollPanel));
                        break;
                    }
                }

                scrollPanel.ScrollIntoView(r);
            }
            item.SetHighlighted(true);
        }
    }

    /// <summary>
    /// Pushes the selected item's text into the box once per desync, since IsTextSynced guards
    /// repeats. The value is marked changed and TextChanged raised only when the text actually
    /// differs. With no selection the text is cleared only if clearIfNone is set. finish commits
    /// through ResetEdit(true) whatever the sync state.
    /// </summary>
    private void UpdateEditText(bool finish, bool clearIfNone)
    {
        if (!IsTextSynced)
        {
            IsTextSynced = true;

            if (this._selectedItem != null)
            {
                string newValue = this._selectedItem.DisplayString;
                if (this.EditBox.Text != newValue)
                {
                    // set textbox value to shadow
                    this.SetShadowText(newValue);
                    IsValueChanged = true;
                    InputComponent.DoOnTextChanged();
                }
            }
            // no item is selected, clear the text.
            else if (clearIfNone && this.EditBox.Text != string.Empty)
            {
                this.SetShadowText(string.Empty);
                IsValueChanged = true;
                InputComponent.DoOnTextChanged();
            }
        }
        if (finish)
        {
            this.ResetEdit(true);
        }
    }
    #endregion
    #region ** search

    internal void ResetSearchText()
    {
        _searchText = string.Empty;
    }

    /// <summary>
    /// Returns the first cached item whose display string starts with text, ignoring case. With
    /// fromSelected the scan starts at the selected item itself, so the current item wins if it
    /// still matches. Null or empty text returns null without refreshing the items.
    /// </summary>
    private ComboItem FindItem(string text, bool fromSelected)
    {
        if (!string.IsNullOrEmpty(text))
        {
            EnsureItems(true);

            int start = 0;
            if (fromSelected && _selectedItem != null)
                start = _items.IndexOf(_selectedItem);
            if (start < 0)
                start = 0;

            for (int i = start; i < _items.Count; i++)
            {
                ComboItem item = _items[i];
                if (string.Compare(item.DisplayString, 0, text, 0, text.Length, true) == 0)
                    return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Used for Append mode. Example: typing "ap" with "Apple" and "Apricot" cached and "Apricot"
    /// selected finds "Apricot" first, because the scan starts at the selection. The box then reads
    /// "Apricot" with "ricot" selected, which EditKeyPress deletes before the next character goes
    /// in.
    /// </summary>
    private bool TryAutoComplete()
    {
        string text = EditBox.Text;
        ComboItem item = FindItem(text, true);
        if (item == null)
            item = FindItem(text, false);

        if (item != null)
        {
            int length = text.Length;
            SetSelectedItem(item, false);
            EditBox.Select(length, EditBox.Text.Length - length);
            return true;
        }
        return false;
    }

    /// <summary>
    /// A prefix hit makes the whole typed string the new search text and selects the item with
    /// IsAutoComplete set, so the search text survives. A miss keeps the old search text, so "ba"
    /// plus 'x' with no item starting "bax" stays "ba". In Suggest mode a hit also opens the list.
    /// </summary>
    private void SearchItem(string text)
    {
        ComboItem item = FindItem(text, false);
        if (item != null)
        {
            _searchText = text;
            IsAutoComplete = true;
            SetSelectedItem(item, false);
            IsAutoComplete = false;

            if (_autoCompleteMode == InputAutoCompleteMode.Suggest)
                IsDroppedDown = true;

            _continuousEditTimer = DateTime.UtcNow.Ticks;
        }
    }

    /// <summary>
    /// Pixel height from the top of the first visible element to the bottom of the element at index
    /// PageSize - 1, counted over all panel elements, hidden ones included. When the list holds no
    /// more than a page, the bottom of the last visible element is used instead. Example: rows of
    /// 18 px starting at 0 with PageSize 8 give the bottom of index 7, which is 144. An empty list
    /// gives 0.
    /// </summary>
    internal int GetPageHeight()
    {
        XView view = PopupForm.View;
        if (_firstVisibleElement != null && _lastVisibleElement != null)
        {
            int top = view.GetBounds(_firstVisibleElement).Top;
            int bottom;
            ElementList items = ItemPanel.GetItems();
            if (_visibleRowCount > 0 && _visibleRowCount < items.Count)
                bottom = view.GetBounds(items[_visibleRowCount - 1]).Bottom;
            else
                bottom = view.GetBounds(_lastVisibleElement).Bottom;
            return bottom - top;
        }
        return 0;
    }

    /// <summary>
    /// Full height from the first to the last visible element; 0 when the list is empty.
    /// </summary>
    internal int GetListHeight()
    {
        XView view = PopupForm.View;
        if (_firstVisibleElement != null && _lastVisibleElement != null)
        {
            int top = view.GetBounds(_firstVisibleElement).Top;
            return view.GetBounds(_lastVisibleElement).Bottom - top;
        }
        return 0;
    }

    /// <summary>
    /// Moves the highlight by offset within the cache through HighlightedItem, which notifies the
    /// owner. An index out of range leaves item where it is and just marks it highlighted again.
    /// Example: with 5 items, index 3 plus 2 is 5, out of range, so the item stays. An item missing
    /// from the cache counts as index -1, so an offset of 1 lands on the first item.
    /// </summary>
    internal ComboItem OffsetHighlight(ComboItem item, int offset)
    {
        bool moved = false;
        if (_items.Count > 0)
        {
            int index = _items.IndexOf(item) + offset;
            if (index >= 0 && index < _items.Count)
            {
                item = _items[index];
                HighlightedItem = item;
                moved = true;
            }
        }
        if (!moved)
            item.SetHighlighted(true);
        return item;
    }

    #endregion
    #region ** navigation

    /// <summary>
    /// Ignored when read-only or when there are no items; used for Home in list mode and when the
    /// search text empties.
    /// </summary>
    internal void SelectFirst()
    {
        EnsureItems(false);
        if (!ReadOnly && _items.Count > 0)
        {
            SetSelectedItem(_items[0], false);
            _editBox.ApplyInitialSelection();
            _continuousEditTimer = DateTime.UtcNow.Ticks;
        }
    }

    internal void SelectLast()
    {
        EnsureItems(false);
        if (!ReadOnly && _items.Count > 0)
        {
            SetSelectedItem(_items[_items.Count - 1], false);
            _editBox.ApplyInitialSelection();
            _continuousEditTimer = DateTime.UtcNow.Ticks;
        }
    }

    /// <summary>
    /// Steps from the highlighted row while the list is open, otherwise from the selection; with
    /// neither, it picks the first item. At the end it stays on the last item, so it returns true
    /// even when nothing moves.
    /// </summary>
    internal bool SelectNext()
    {
        bool result = false;
        EnsureItems(true);
        if (!ReadOnly && _items.Count > 0)
        {
            int index = 0;
            ComboItem current = IsDroppedDown ? _dropDownItem : _selectedItem;
            if (current != null)
            {
                int next = _items.IndexOf(current) + 1;
                if (next < _items.Count)
                    index = next;
                else if (next == _items.Count)
                    index = _items.Count - 1;
            }
            SetSelectedItem(_items[index], false);
            _editBox.ApplyInitialSelection();
            _continuousEditTimer = DateTime.UtcNow.Ticks;
            result = true;
        }
        return result;
    }

    /// <summary>
    /// At the top, or with no current item, it lands on the first item.
    /// </summary>
    internal bool SelectPrevious()
    {
        bool result = false;
        EnsureItems(true);
        if (!ReadOnly && _items.Count > 0)
        {
            int index = 0;
            ComboItem current = IsDroppedDown ? _dropDownItem : _selectedItem;
            if (current != null)
            {
                int previous = _items.IndexOf(current) - 1;
                if (previous >= 0)
                    index = previous;
            }
            SetSelectedItem(_items[index], false);
            _editBox.ApplyInitialSelection();
            _continuousEditTimer = DateTime.UtcNow.Ticks;
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Example: PageSize 8 at index 5 of 10 items gives 13, past the end, so index 9 is used; with
    /// no current item, index 0 is used.
    /// </summary>
    internal void SelectNextPage()
    {
        EnsureItems(true);
        if (!ReadOnly && _items.Count > 0)
        {
            int index = 0;
            ComboItem current = IsDroppedDown ? _dropDownItem : _selectedItem;
            if (current != null)
            {
                int next = _items.IndexOf(current) + _visibleRowCount;
                if (next < _items.Count)
                    index = next;
                else
                    index = _items.Count - 1;
            }
            SetSelectedItem(_items[index], false);
            _editBox.ApplyInitialSelection();
            _continuousEditTimer = DateTime.UtcNow.Ticks;
        }
    }

    /// <summary>
    /// Example: index 5 with PageSize 8 gives -3, so index 0 is used.
    /// </summary>
    internal void SelectPreviousPage()
    {
        EnsureItems(true);
        if (!ReadOnly && _items.Count > 0)
        {
            int index = 0;
            ComboItem current = IsDroppedDown ? _dropDownItem : _selectedItem;
            if (current != null)
            {
                int previous = _items.IndexOf(current) - _visibleRowCount;
                if (previous >= 0)
                    index = previous;
            }
            SetSelectedItem(_items[index], false);
            _editBox.ApplyInitialSelection();
            _continuousEditTimer = DateTime.UtcNow.Ticks;
        }
    }

    /// <summary>
    /// Unmodified keys: Enter syncs the text without clearing it, then either just closes the list
    /// or validates and commits. Escape closes and cancels, and F4 toggles the list unless
    /// read-only. The arrow and paging keys step the selection, while Home and End act only in list
    /// mode and go to the text box caret otherwise. Alt+Up closes an open list and Alt+Down opens a
    /// closed one. Handled is set for every key acted on, and for Up, Down and the paging keys even
    /// when read-only.
    /// </summary>
    internal void EditKeyDown(KeyEventArgs e)
    {
        if (e.Modifiers == Keys.None)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    UpdateEditText(false, false);
                    if (!IsValueChanged)
                    {
                        IsDroppedDown = false;
                        ResetSearchText();
                    }
                    else
                    {
                        // Text that fails ApplyValidText starts Validating already cancelled; a
                        // handler can still let it through.
                        NotifyEditValueChanged(true, !ApplyValidText());
                    }
                    break;
                case Keys.Escape:
                    IsDroppedDown = false;
                    CancelEdit();
                    break;
                case Keys.F4:
                    if (ReadOnly)
                        return;
                    IsDroppedDown = !IsDroppedDown;
                    break;
                case Keys.Up:
                    SelectPrevious();
                    break;
                case Keys.Down:
                    SelectNext();
                    break;
                case Keys.PageUp:
                    SelectPreviousPage();
                    break;
                case Keys.PageDown:
                    SelectNextPage();
                    break;
                case Keys.Home:
                    if (!IsEditable)
                    {
                        SelectFirst();
                        e.Handled = true;
                    }
                    return;
                case Keys.End:
                    if (!IsEditable)
                    {
                        SelectLast();
                        e.Handled = true;
                    }
                    return;
                default:
                    return;
            }
            e.Handled = true;
        }
        else if (e.Modifiers == Keys.Alt)
        {
            if (IsDroppedDown)
            {
                if (e.KeyCode == Keys.Up)
                {
                    IsDroppedDown = false;
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Down && !ReadOnly)
            {
                // The flag is raised only around the open call; OnActivate checks it before
                // applying the initial text selection.
                IsOpeningByKeyboard = true;
                IsDroppedDown = true;
                IsOpeningByKeyboard = false;
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// List mode: typed characters extend the search text and Backspace shortens it, searching
    /// again or, once it is empty, going back to the first item. Space with no search in progress
    /// opens the list. Editable mode: a printable character first deletes the selected text, which
    /// is the appended completion tail, and in Append mode sets IsAutoComplete so the TextChanged
    /// that follows runs TryAutoComplete.
    /// </summary>
    internal void EditKeyPress(KeyPressEventArgs e)
    {
        int keyChar = e.KeyChar;
        if (keyChar == '\b')
        {
            if (!ReadOnly && !IsEditable && _searchText.Length > 0)
            {
                _searchText = _searchText.Substring(0, _searchText.Length - 1);
                if (_searchText.Length == 0)
                    SelectFirst();
                else
                    SearchItem(_searchText);
                e.Handled = true;
            }
            return;
        }
        if (keyChar == 9787)
        {
            e.Handled = true;
            return;
        }

        if (!ReadOnly)
        {
            // space opens the list when nothing is being searched
            if (e.KeyChar == ' ' && !IsEditable && _searchText.Length == 0)
            {
                if (!IsDroppedDown)
                    IsDroppedDown = true;
                e.Handled = true;
                return;
            }
            // Control characters below space, other than Backspace, fall through unhandled.
            if (e.KeyChar >= ' ')
            {
                if (IsEditable)
                {
                    IsSettingEdit = true;
                    // Deleted under IsSettingEdit, so this removal does not count as a user edit.
                    EditBox.SelectedText = string.Empty;
                    IsSettingEdit = false;
                    IsAutoComplete = _autoCompleteMode == InputAutoCompleteMode.Append;
                    return;
                }
                SearchItem(_searchText + e.KeyChar.ToString());
                e.Handled = true;
            }
        }
    }
    #endregion

    #region ** events

    //
    // edit box events
    //

    void EditBox_Click(object sender, EventArgs e)
    {
        InputComponent.DoOnClick(true);
    }

    void EditBox_DoubleClick(object sender, EventArgs e)
    {
        InputComponent.DoOnDoubleClick(true);
    }

    /// <summary>
    /// Suggestions require a parented text box, so they are re-evaluated whenever it is reparented.
    /// </summary>
    void EditBox_ParentChanged(object sender, EventArgs e)
    {
        this.UpdateAutoString();
    }

    /// <summary>
    /// Only user edits reach the body, because programmatic writes set IsSettingEdit. A successful
    /// Append completion has already selected the item and rewritten the text, and raised
    /// TextChanged if the text differed. Otherwise the owner is notified and the text is re-matched
    /// to an item. In both cases the label copies the text and the value is marked changed.
    /// </summary>
    void EditBox_TextChanged(object sender, EventArgs e)
    {
        if (!IsSettingEdit)
        {
            bool isAutocompleted = false;
            if (this.IsAutoComplete)
            {
                this.IsAutoComplete = false;
                isAutocompleted = this.TryAutoComplete(); // complete and select the appended part
            }
            if (!isAutocompleted)
            {
                // update value
                this.InputComponent.DoOnTextChanged();
                // update autocompletion
                this.ApplyComplete();
                // Marked out of sync so a later UpdateEditText rewrites the box from the matched
                // selection.
                this.IsTextSynced = false;
            }

            // set shadow's text
            _shadowValue.Text = this.EditBox.Text;

            this.IsValueChanged = true;
        }
    }

    /// <summary>
    /// Ignored while focus is locked or moving through the popup, or when DoFocusCapture takes it.
    /// Otherwise focus is recorded and the initial text selection is applied at one of three times.
    /// It is skipped when entering or with the list open. It is deferred to EditBox_MouseUp while a
    /// mouse button is down in the box. In every other case it is applied right away.
    /// </summary>
    void EditBox_GotFocus(object sender, EventArgs e)
    {
        if (IsFocusLocked || IsPopupFocusing || (PopupForm != null && PopupForm.FocusMarked))
        {
            return;
        }

        if (DoFocusCapture())
        {
            return;
        }

        HasFocus = true;
        InvalidateElement();

        if (IsEnter || IsDroppedDown)
        {
            DeferredFocusSelect = false;
        }
        else
        {
            // remember that the edit box has mouse capture
            if (InputUtil.IsMouseDownInControl(_editBox.TextBox))
            {
                DeferredFocusSelect = true;
            }
            else
            {
                _editBox.ApplyInitialSelection();
            }
        }
    }

    /// <summary>
    /// Ignored while focus moves through the popup. When the application has no active form, an
    /// open list is closed without refocusing and the owner's LostFocus is raised from here. The
    /// text selection is collapsed either way.
    /// </summary>
    void EditBox_LostFocus(object sender, EventArgs e)
    {
        if (IsPopupFocusing || (PopupForm != null && PopupForm.FocusMarked))
        {
            return;
        }

        bool notifyDeactivate = false;

        if (Form.ActiveForm == null)
        {
            if (this.IsDroppedDown)
            {
                PopupForm.CloseWithoutFocus();
            }
            notifyDeactivate = true;
        }

        _editBox.TextBox.Select(0, 0);

        if (HasFocus)
        {
            HasFocus = false;
            InvalidateElement();

            if (notifyDeactivate)
                InputComponent.DoOnLostFocus();
        }
    }

    /// <summary>
    /// Delete with an empty selection before the end of the text first selects the one character
    /// after the caret, which the text box then removes.
    /// </summary>
    void EditBox_KeyDown(object sender, KeyEventArgs e)
    {
        InputComponent.DoOnKeyDown(e);
        if (!e.Handled)
        {
            if (IsEditable && e.KeyData == Keys.Delete)
            {
                System.Windows.Forms.TextBox textbox = this.EditBox;
                if (textbox.SelectionLength == 0 && textbox.SelectionStart < textbox.Text.Length)
                    textbox.Select(textbox.SelectionStart, 1);
            }
            EditKeyDown(e);
        }
    }

    void EditBox_KeyPress(object sender, KeyPressEventArgs e)
    {
        InputComponent.DoOnKeyPress(e);
        if (!e.Handled)
        {
            EditKeyPress(e);

            // cancel windows beep.
            int keyChar = e.KeyChar;
            if (keyChar == (char)Keys.Enter || keyChar == (char)Keys.Escape)
                e.Handled = true;
        }
    }

    void EditBox_KeyUp(object sender, KeyEventArgs e)
    {
        InputComponent.DoOnKeyUp(e);
    }

    /// <summary>
    /// Scrolls the open popup 20 px per wheel event whatever the size of Delta, with the sign
    /// following Delta, multiplied by PageSize while Ctrl is held. Example: Ctrl+wheel up with
    /// PageSize 8 adds 160 to the scroll Y.
    /// </summary>
    internal void EditBox_MouseWheel(object sender, MouseEventArgs e)
    {
        ScrollablePopup popup = ScrollPopup;

        if (popup != null && popup.Visible && _items.Count > 0)
        {
            int delta = e.Delta < 0 ? -20 : 20;
            if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) == Keys.Control)
                delta *= _visibleRowCount;
            ScrollablePanel scrollPanel = ItemPanel.ScrollPanel;
            scrollPanel.ScrollPosition = new Point(0, scrollPanel.ScrollPosition.Y + delta);
        }
    }

    /// <summary>
    /// Mouse events are forwarded to the panel with the edit box as the source, so panel-level
    /// mouse handling also sees presses in the box.
    /// </summary>
    void EditBox_MouseDown(object sender, MouseEventArgs e)
    {
        RaisePanelMouseDown(e, this.EditBox);
    }

    void EditBox_MouseMove(object sender, MouseEventArgs e)
    {
        RaisePanelMouseMove(e, this.EditBox);
    }

    void EditBox_MouseUp(object sender, MouseEventArgs e)
    {
        RaisePanelMouseUp(e, this.EditBox);

        // Completes the selection deferred by EditBox_GotFocus on a left-button release; the flag
        // is cleared on any release.
        if ((e.Button == MouseButtons.Left) && DeferredFocusSelect)
        {
            this._editBox.ApplyInitialSelection();
        }
        DeferredFocusSelect = false;
    }

    #endregion
}
