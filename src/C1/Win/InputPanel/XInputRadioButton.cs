namespace C1.Win.InputPanel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

/// <summary>
/// Represents an X implementation of the <see cref="InputRadioButton"/> UI element.
/// </summary>
internal class XInputRadioButton : XInputElement
{

    #region Initialization

    internal XInputRadioButton( InputRadioButton inputRadioButton )
        : base( inputRadioButton )
    {
    }

    /// <summary>
    /// Initializes the members of this instance.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        // Focus is drawn by DrawFocus around the label. The tab-stop flag starts off and is then
        // kept equal to the checked state by RadioButtonBehavior.Checked, so within a group only
        // the checked button is reached by Tab.
        DrawsCustomFocus = true;
        SetFlags( ElementFlags.xTabStop, false );

        // Element tree: this, then the behavior, then a dock panel holding the box cell and the
        // label cell. Styles, state and clicks live on the behavior.
        _radioButton = new RadioButtonBehavior( this );

        _panel = new DockPanel();
        _imagePanel = new RowPanel();
        _labelPanel = new RowPanel();
        _imageholderPanel = new RowPanel();
        _radioBoxImage = new Element();

        _textElement = new EllipsisTextElement( this );
        _textElement.Text = string.Empty;


        _imageholderPanel.Children.Add( _radioBoxImage );
        _imagePanel.Children.Add( _imageholderPanel );
        _labelPanel.Children.Add( _textElement );

        // The box starts docked left; ApplyStyles redocks it to match TextAlignment.
        _panel.AddChild( _imagePanel, DockStyle.Left );
        _panel.AddChild( _labelPanel, DockStyle.Fill );


        _radioButton.Children.Add( _panel );
        this.Children.Add( _radioButton );
    }

    #endregion

    #region Internal Properties

    /// <summary>
    /// Gets a value indicating if this <b>InputRadioButton</b> is read only.
    /// </summary>
    internal bool ReadOnly
    {
        get
        {
            var inputPanel = InputComponent.InputPanel;
            // A radio button with no hosting panel is never read-only.
            return inputPanel == null ? false : inputPanel.ReadOnly;
        }
    }

    /// <summary>
    /// Gets or sets a value that determines if this radio button is checked.
    /// </summary>
    internal bool Checked
    {
        get
        {
            return _radioButton.Checked;
        }
        set
        {
            _radioButton.Checked = value;
        }
    }

    /// <summary>
    /// Gets or sets the group name of this <see cref="InputRadioButton"/>.
    /// </summary>
    internal string GroupName
    {
        get
        {
            return _text;
        }
        set
        {
            // Null is stored as an empty string, so the getter never returns null.
            _text = value ?? string.Empty;
        }
    }

    /// <summary>
    /// Gets or sets the mnemonic text of this <see cref="InputRadioButton"/>.
    /// </summary>
    internal string Text
    {
        get
        {
            return _textElement.Text;
        }
        set
        {
            _textElement.Text = value;
        }
    }

    /// <summary>
    /// Gets the radio box of this <see cref="InputRadioButton"/>.
    /// </summary>
    internal Element RadioBox
    {
        get
        {
            // The outer box cell, not the inner mark, is what gets invalidated when the state
            // changes.
            return _imageholderPanel;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this element is a tab stop.
    /// </summary>
    internal override bool Focusable
    {
        get
        {
            // Returns the last value set here, which can differ from the tab-stop flag because
            // Checked also sets that flag. PerformAction skips validation when this is false.
            return _autoChange;
        }
        set
        {
            SetFlags( ElementFlags.xTabStop, value );
            _autoChange = value;
        }
    }

    /// <summary>
    /// Gets or sets the horizontal alignment of the members of a group of <see cref="InputRadioButton"/>.
    /// </summary>
    internal HorizontalAlignment TextAlignment
    {
        get
        {
            return _alignment;
        }
        set
        {
            // Setting the same value does not restyle.
            if ( value != _alignment )
            {
                _alignment = value;
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// Gets or sets element height.
    /// </summary>
    internal override int ElementHeight
    {
        get
        {
            // -1 means the height is sized automatically.
            return _radioButton.AutoHeight ? -1 : _radioButton.Height;
        }
        set
        {
            _radioButton.Height = value;
        }
    }

    /// <summary>
    /// Gets or sets element width.
    /// </summary>
    internal override int ElementWidth
    {
        get
        {
            return _radioButton.AutoWidth ? -1 : _radioButton.Width;
        }
        set
        {
            _radioButton.Width = value;
        }
    }

    /// <summary>
    /// Gets the main element.
    /// </summary>
    internal override Element ContentElement
    {
        get
        {
            return _imageholderPanel;
        }
    }

    /// <summary>
    /// Gets the inner element.
    /// </summary>
    internal override Element RootElement
    {
        get
        {
            return _radioButton;
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Updates the style.
    /// </summary>
    /// <param name="style">The <see cref="DynamicStyle"/> object.</param>
    /// <param name="element">The <see cref="Element"/> object.</param>
    /// <returns>
    /// If the style does not include the target element,
    /// return <c>false</c>, otherwise <c>true</c>.
    /// </returns>
    protected override bool UpdateStyle( DynamicStyle style, Element element )
    {
        // Assumes every style routed here is owned by an InputPanelStyleBuilder; any other owner
        // makes the cast throw.
        var inputStyle = ( ( InputPanelStyleBuilder )style.Owner ).CurrentStyle;
        var colorSet = inputStyle.ColorSet;

        switch ( style.Name )
        {
            case "RadioInnerImage":
                // When unchecked, the mark's brush is left untouched. Precedence is disabled, then
                // pressed, then hot, then normal.
                if ( _radioButton.Checked )
                {
                    StyleColor foreColor;
                    if ( !_radioButton.IsEnabled )
                    {
                        foreColor = StyleColor.CheckMarkDisabled;
                    }
                    else if ( _radioButton.IsPressed )
                    {
                        foreColor = StyleColor.CheckMarkPressed;
                    }
                    else if ( _radioButton.IsHot )
                    {
                        foreColor = StyleColor.CheckMarkHot;
                    }
                    else
                    {
                        foreColor = StyleColor.CheckMark;
                    }
                    style.BackBrushProvider = colorSet.GetBrushProvider( foreColor );
                }
                break;

            case "RadioButtonImage":
                StyleColor color;
                StyleBrush styleBrush;

                style.Border = new Thickness( 1 );
                if ( _radioButton.IsEnabled )
                {
                    if ( _radioButton.IsPressed )
                    {
                        color = StyleColor.ButtonPressedBorder;
                        styleBrush = StyleBrush.ButtonPressed;
                    }
                    else if ( _radioButton.IsHot )
                    {
                        color = StyleColor.ButtonHotBorder;
                        styleBrush = StyleBrush.ButtonHot;
                    }
                    else
                    {
                        color = StyleColor.ButtonBorder;
                        styleBrush = StyleBrush.CheckBox;
                    }
                }
                else
                {
                    color = StyleColor.ButtonDisabledBorder;
                    styleBrush = StyleBrush.CheckBoxDisabled;
                }
                // A checked button uses the checked look when the theme gives it a background of its
                // own, whatever its pressed, hot or enabled state.
                if ( _radioButton.Checked && this.InputComponent.InputPanel.HasCheckedBackground )
                {
                    color = StyleColor.ButtonPressedBorder;
                    styleBrush = StyleBrush.CheckBoxChecked;
                }
                style.BorderBrush = colorSet.GetBrush( color );
                style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider( styleBrush );
                break;

            case "NormalText":
                if ( this.IsEnabled )
                {
                    style.ForeColor = InputComponent.StyleFactory.AdjustForeColor( colorSet[ StyleColor.Text ] );
                }
                else
                {
                    style.ForeColor = colorSet[ StyleColor.DisabledText ];
                }
                break;

            default:
                // Other style names are not handled here and report false.
                return false;
        }
        return true;
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Update this element with specified style.
    /// </summary>
    /// <param name="style">The <see cref="InputPanelStyleBuilder"/> object.</param>
    internal override void ApplyStyle( InputPanelStyleBuilder style )
    {
        // Old registrations are cleared first, because this can run again on every theme change.
        ResetStyle();

        var inputStyle = style.CurrentStyle;
        var factory = InputComponent.StyleFactory;

        this.Style = factory.GetElementStyle( this, style[ XElementStyles.CheckRadio ] );

        _radioButton.Style = style[ XCoreStyles.SpreadContents ];
        _panel.Style = style[ XCoreStyles.SpreadContents ];
        _imagePanel.Style = style[ XCoreStyles.ImageCell ];

        _imageholderPanel.Style = style[ XElementStyles.RadioButtonImage ];
        _imageholderPanel.Width = style.ZoomValue( inputStyle.ConstSet[ StyleConst.RadioBoxSize ] );
        _imageholderPanel.Height = style.ZoomValue( inputStyle.ConstSet[ StyleConst.RadioBoxSize ] );

        _radioBoxImage.Style = style[ XElementStyles.RadioInnerImage ];
        _radioBoxImage.Width = style.ZoomValue( inputStyle.ConstSet[ StyleConst.RadioMarkSize ] );
        _radioBoxImage.Height = style.ZoomValue( inputStyle.ConstSet[ StyleConst.RadioMarkSize ] );

        // Keeps the mark centered on whole pixels. For example, a box of 13 and a mark of 6 leave
        // 7, which cannot be split evenly, so the mark grows to 7 and leaves 3 on each side.
        if ( _imageholderPanel.Width > 0 && _radioBoxImage.Width > 0 && ( _imageholderPanel.Width - _radioBoxImage.Width ) % 2 == 1 )
        {
            _radioBoxImage.Width++;
            _radioBoxImage.Height++;
        }

        var inputPanel = style.Panel;
        var gap = inputPanel.ZoomSize( inputPanel.ChildSpacing );

        switch ( _alignment )
        {
            case HorizontalAlignment.Left:
                // The shared style is cloned before its padding is set, so other elements using it
                // keep their own padding.
                _labelPanel.Style = style[ XElementStyles.CheckRadioLeft ].Clone();
                // The gap separates the label from the box: horizontal for left or right
                // alignment, vertical for center alignment, where the box sits on top.
                _labelPanel.Style.Padding = new Thickness( gap.Width, 0, 0, 0 );

                // The dock is changed only when it differs, so an unchanged layout is not rebuilt.
                if ( _panel.GetDock( _imagePanel ) != DockStyle.Left )
                {
                    _panel.SetDock( _imagePanel, DockStyle.Left );
                }
                break;

            case HorizontalAlignment.Right:
                _labelPanel.Style = style[ XElementStyles.CheckRadioRight ].Clone();
                _labelPanel.Style.Padding = new Thickness( 0, 0, gap.Width, 0 );

                if ( _panel.GetDock( _imagePanel ) != DockStyle.Right )
                {
                    _panel.SetDock( _imagePanel, DockStyle.Right );
                }
                break;

            case HorizontalAlignment.Center:
                _labelPanel.Style = style[ XElementStyles.CheckRadioTop ].Clone();
                _labelPanel.Style.Padding = new Thickness( 0, gap.Height, 0, 0 );

                if ( _panel.GetDock( _imagePanel ) != DockStyle.Top )
                {
                    _panel.SetDock( _imagePanel, DockStyle.Top );
                }
                break;
        }

        _textElement.Style = factory.GetDerivedStyle( style[ XCoreStyles.NormalText ], false );
    }

    /// <summary>
    /// Draws the focus rectangle around the text of this element.
    /// </summary>
    /// <param name="graphics">The graphics.</param>
    /// <param name="panel">The panel.</param>
    internal override void DrawFocusRectangle( Graphics graphics, C1InputPanel panel )
    {
        var inputStyle = panel.InputStyle;
        var foreColor = inputStyle.ColorSet[ StyleColor.Text ];
        var backColor = inputStyle.BrushSet.GetBrushProvider( StyleBrush.Panel ).GetBrushColor();
        var focusRect = panel.GetBounds( _textElement );

        // Only the text is boxed, widened 2 px on each side and grown 1 px. OnLostFocus
        // invalidates a slightly larger area, and the two must stay in step or traces of the box
        // remain.
        focusRect.Inflate( 2, 0 );
        focusRect.Height += 1;
        ControlPaint.DrawFocusRectangle( graphics, focusRect, foreColor, backColor );
    }

    public override void OnGotFocus( EventArgs e )
    {
        // Focus selects the button, as with standard radio buttons, unless the panel is read-only.
        if ( !this.Checked && !this.ReadOnly )
        {
            this.Checked = true;
            this.RadioButton.RaiseCheckedChangedEvent( true );
        }
        // Keeps the button highlighted while it has focus; OnMouseLeave does not clear the
        // highlight while the button is focused.
        _radioButton.IsHot = true;

        base.OnGotFocus( e );

        var panel = this.HostControl as C1.Win.InputPanel.C1InputPanel;
        // The component is not notified when the host panel reports that it has lost focus.
        if ( panel is null || !panel.HasLostFocus )
        {
            InputComponent.DoOnFocus();
        }
    }

    public override void OnLostFocus( EventArgs e )
    {
        _radioButton.IsHot = false;
        var panel = this.InputComponent.InputPanel;
        if ( panel != null )
        {
            var rect = panel.GetBounds( _textElement );
            rect.Inflate( 2, 1 );
            rect.Height += 1;
            panel.Invalidate( rect );
        }
        InputComponent.DoOnLostFocus();
    }

    public override bool IsInputKey( Keys keyData )
    {
        // Claims Up and Down so they reach OnKeyDown instead of being taken for panel navigation.
        if ( keyData == Keys.Up || keyData == Keys.Down )
        {
            return true;
        }
        return base.IsInputKey( keyData );
    }

    public override void OnKeyDown( KeyEventArgs e )
    {
        // Component handlers run first; if they handle the key, the button does not move.
        InputComponent.DoOnKeyDown( e );
        if ( e.Handled )
        {
            return;
        }

        // Exact key data is matched, so arrows pressed with a modifier are not handled here.
        switch ( e.KeyData )
        {
            case Keys.Up:
                MoveToPrevButton();
                e.Handled = true;
                break;

            case Keys.Down:
                MoveToNextButton();
                e.Handled = true;
                break;
        }
    }

    public override void OnKeyPress( KeyPressEventArgs e )
    {
        InputComponent.DoOnKeyPress( e );
        base.OnKeyPress( e );
    }

    /// <summary>
    /// Processes a mnemonic character and returns a value that indicates whether the mnemonic was processed.
    /// </summary>
    /// <param name="charCode">The mnemonic character to process.</param>
    /// <returns>
    /// true if the character was processed as a mnemonic by this element; otherwise, false.
    /// </returns>
    internal override bool IsMnemonicMatch( char charCode )
    {
        // Hidden or disabled buttons never match a mnemonic.
        return IsVisible && IsEnabled && Control.IsMnemonic( charCode, this.Text );
    }

    /// <summary>
    /// Perform an action defined by the mnemonic.
    /// </summary>
    /// <param name="charCode">Mnemonic for the action.</param>
    /// <returns>
    /// true if the character was processed as a mnemonic by this element; otherwise, false.
    /// </returns>
    internal override bool ProcessMnemonic( char charCode )
    {
        // Runs the same path as a click, so read-only and validation rules still apply.
        _radioButton.ExecuteAction();
        return true;
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// Gets the <see cref="InputRadioButton"/> instance that uses this.
    /// </summary>
    internal InputRadioButton RadioButton
    {
        get
        {
            return ( InputRadioButton )InputComponent;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Move to the previous radio button within this group.
    /// </summary>
    private void MoveToPrevButton()
    {
        // In read-only mode the arrow keys do not move the selection.
        if ( ReadOnly )
        {
            return;
        }

        var inputRadio = RadioButton;
        // The group list must be current before GroupIndex is read.
        inputRadio.EnsureGroupList();
        var prevIndex = inputRadio.GroupIndex - 1;
        var buttonList = inputRadio.GroupList;
        XInputElement element = null;
        // Hidden and disabled buttons are skipped. At the first usable button nothing happens;
        // there is no wraparound.
        for ( ; prevIndex >= 0; prevIndex-- )
        {
            element = buttonList[ prevIndex ].XInputElement;
            if ( element.IsVisible && element.IsEnabled )
            {
                break;
            }
        }
        if ( prevIndex >= 0 )
        {
            element.Focus();
        }
    }

    /// <summary>
    /// Move to the next radio button within this group.
    /// </summary>
    private void MoveToNextButton()
    {
        if ( ReadOnly )
        {
            return;
        }

        var inputRadio = RadioButton;
        inputRadio.EnsureGroupList();
        var nextIndex = inputRadio.GroupIndex + 1;
        var buttonList = inputRadio.GroupList;
        XInputElement element = null;
        for ( ; nextIndex < buttonList.Count; nextIndex++ )
        {
            element = buttonList[ nextIndex ].XInputElement;
            if ( element.IsVisible && element.IsEnabled )
            {
                break;
            }
        }
        if ( nextIndex < buttonList.Count )
        {
            element.Focus();
        }
    }

    #endregion

    #region RadioButtonBehavior

    /// <summary>
    /// The element which holds the radio button value.
    /// </summary>
    private class RadioButtonBehavior : InputComponentPanel
    {
        #region Private Fields

        private XInputRadioButton _owner;
        private bool _checked;

        #endregion

        internal RadioButtonBehavior( XInputRadioButton owner )
            : base( owner.InputComponent )
        {
            _owner = owner;
        }

        #region Internal Properties

        /// <summary>
        /// Gets or sets a value that determines if the radiobutton is checked.
        /// </summary>
        internal bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                // Setting the same value does nothing, so repeated sets raise no group updates.
                if ( value == _checked )
                {
                    return;
                }

                _checked = value;
                // Only a checked button is a tab stop.
                _owner.SetFlags( ElementFlags.xTabStop, value );
                // When a button other than the focused one is checked, focus is cleared from the
                // view.
                if ( value && HostView != null && _owner != HostView.FocusedElement )
                {
                    HostView.Focus( null );
                }
                // While the form is loading, other buttons are not unchecked and the group lists
                // are not rebuilt.
                if ( !_owner.InputComponent.IsInitializing )
                {
                    var inputRadio = _owner.RadioButton;
                    if ( value )
                    {
                        inputRadio.EnsureGroupList();
                        var currIndex = inputRadio.GroupIndex;
                        var buttonList = inputRadio.GroupList;
                        // Unchecking the others keeps at most one checked button per group.
                        for ( var i = 0; i < buttonList.Count; i++ )
                        {
                            if ( i != currIndex )
                            {
                                buttonList[ i ].Checked = false;
                            }
                        }
                        // The highlight is cleared before the group is rebuilt and is restored
                        // below only if the button is focused or under the mouse.
                        IsHot = false;
                        inputRadio.ResetGroupList();
                        for ( var i = 0; i < buttonList.Count; i++ )
                        {
                            buttonList[ i ].InitValue();
                        }
                        if ( _owner.Focused || InputUtil.IsElementHot( this ) )
                        {
                            IsHot = true;
                        }
                        else
                        {
                            // Invalidated directly so the new checked mark is drawn even when the
                            // highlight does not change.
                            UpdateIconStyle();
                        }
                    }
                    else
                    {
                        inputRadio.ResetGroupList();
                        UpdateIconStyle();
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// called when element is activated
        /// </summary>
        protected override void PerformAction()
        {
            // A read-only click never changes the selection: on a checked button it only
            // validates, and on an unchecked button it does nothing. Clicking a checked button
            // that is not read-only also does nothing, so a click never unchecks a radio button.
            if ( IsClickable() )
            {
                if ( _owner.ReadOnly )
                {
                    if ( _checked )
                    {
                        _owner.ValidateValue( true );
                    }
                }
                else if ( !_checked )
                {
                    // Validation is skipped when Focusable is false; otherwise a failed validation
                    // leaves the button unchecked.
                    if ( !_owner.Focusable || _owner.ValidateValue( false ) )
                    {
                        Checked = true;
                        _owner.RadioButton.RaiseCheckedChangedEvent( true );
                    }
                }
            }
        }

        /// <summary>
        /// Handles the MouseUp event of this element.
        /// </summary>
        /// <param name="e">A <see cref="MouseEventArgs"/> object.</param>
        public override void OnMouseUp( MouseEventArgs e )
        {
            // Acts only when the left-button press also began on this element.
            if ( IsPressed && e.Button == MouseButtons.Left )
            {
                PerformAction();
                IsPressed = false;
            }
        }

        /// <summary>
        /// Handles the MouseLeave event of this element.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> object.</param>
        public override void OnMouseLeave( EventArgs e )
        {
            if ( !_owner.Focused )
            {
                IsHot = false;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when the state of this element is changed.
        /// </summary>
        /// <param name="state">The state of this element before the change is made.</param>
        protected override void OnStateChanged( ElementFlags state )
        {
            // _owner is null while the base constructor runs, so state changes made during
            // construction are ignored.
            if ( _owner != null )
            {
                // state holds the flags before the change. The XOR is true only when the pressed
                // flag actually flipped, and only then is it mirrored to the owner and the theme
                // reapplied.
                if ( IsPressed ^ ( ( int )state & ( int )ElementFlags.xPressed ) == ( int )ElementFlags.xPressed )
                {
                    _owner.IsPressed = IsPressed;
                    _owner.Invalidate();
                }
                // The hot flag is mirrored to the owner the same way.
                if ( IsHot ^ ( ( int )state & ( int )ElementFlags.xMouseOver ) == ( int )ElementFlags.xMouseOver )
                {
                    _owner.IsHot = IsHot;
                    _owner.InvalidateElement();
                }
                UpdateIconStyle();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Update the radioIcon style.
        /// </summary>
        private void UpdateIconStyle()
        {
            if ( _owner.RadioBox != null )
            {
                _owner.RadioBox.Invalidate();
            }
        }

        #endregion
    }

    #endregion

    #region Private Fields

    private RadioButtonBehavior _radioButton;
    private DockPanel _panel;
    private RowPanel _imagePanel;
    private RowPanel _labelPanel;
    private RowPanel _imageholderPanel;
    private Element _radioBoxImage;
    private TextElement _textElement;
    private string _text = string.Empty;
    private HorizontalAlignment _alignment = HorizontalAlignment.Left;
    private bool _autoChange = true;

    #endregion
}
