/*
 * Integer track bar element: a dock panel holds a minus and a plus repeat button around a slider
 * panel that contains a draggable thumb. Button clicks, arrow and page keys, the mouse wheel and
 * presses or drags on the slider compute a new value, assign it through Value, which checks it
 * against the range and pushes it to the owning InputTrackBar, and then raise NotifyValueChanged
 * if it changed. Render depends on the styles and sizes ApplyStyle sets: it turns the value into a
 * padding offset, relays out when that offset changes, and then draws tick marks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.InputPanel;
using C1.Win.InputPanel.Localization;
using C1.Framework;

internal class InputTrackBarElement : XInputElement
{
	private DockPanel _panel;
	private HotRepeatButton _buttonMinus;
	private HotRepeatButton _buttonPlus;
    private TrackBarSliderPanel _sliderPanel;
	private ThumbButtonElement _sliderElement;
    /// <summary>
    /// The range starts as 0 to 10 with the value at 0; keys and buttons move by one step and a
    /// tick is drawn every five units. The setters keep _minIndex not above _maxIndex and send
    /// out-of-range values to the InputUtil constraint checks.
    /// </summary>
    int _minIndex;
    int _maxIndex = 10;
    int _stepFrequency = 1;
    int _tickFrequency = 5;
    int _currentIndex;

	internal InputTrackBarElement(InputTrackBar obj)
		: base(obj)
	{ }

	/// <summary>
	/// _panel is this element's only child and the thumb lives inside the slider panel;
	/// UpdateDockChildren then docks both buttons and the slider panel into _panel according to
	/// Orientation.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();
		_panel = new DockPanel();
		_buttonMinus = new HotRepeatButton();
		_buttonMinus.Click += new EventHandler(OnButtonMinusClick);
		_buttonMinus.Delay = InputDefaults.LongDelay;
		_buttonMinus.Interval = InputDefaults.ShortInterval;
		_buttonPlus = new HotRepeatButton();
		_buttonPlus.Click += new EventHandler(OnButtonPlusClick);
		_buttonPlus.Delay = InputDefaults.LongDelay;
		_buttonPlus.Interval = InputDefaults.ShortInterval;
		_sliderPanel = new TrackBarSliderPanel(this);
		_sliderElement = new ThumbButtonElement(this);
        Children.Add(_panel);
        _sliderPanel.Children.Add(_sliderElement);
		UpdateDockChildren();
	}

    internal ThumbButtonElement ThumbButton
    {
        get
        {
            return _sliderElement;
        }
    }

    internal TrackBarSliderPanel SliderPanel
    {
        get
        {
            return _sliderPanel;
        }
    }

    /// <summary>
    /// Hides the base ReadOnly with the host panel's setting, and is false while the element is not
    /// on a panel. Every value-changing helper below checks it first.
    /// </summary>
    internal new bool ReadOnly
    {
        get
        {
            var panel = InputComponent.InputPanel;
            return (panel == null) ? false : panel.ReadOnly;
        }
    }

    internal Orientation TrackOrientation
    {
        get
        {
            return Orientation;
        }
        set
        {
            // In design mode with layout not suspended, the element turns in place: alignments,
            // offsets and size swap axes, so a 200 by 30 horizontal bar becomes 30 by 200. Either
            // way docking and theme are rebuilt, since both depend on orientation.
            if (Orientation != value)
            {
                var panel = InputComponent.InputPanel;
                if (!(panel == null) && !panel.IsLayoutSuspended && panel.IsDesignMode)
                {
                    InputContentAlignment hAlign = HorizontalAlign;
                    InputContentAlignment vAlign = VerticalAlign;
                    int offsetX = OffsetX;
                    int offsetY = OffsetY;
                    int width = Width;
                    int height = Height;
                    Orientation = value;
                    HorizontalAlign = vAlign;
                    VerticalAlign = hAlign;
                    OffsetX = offsetY;
                    OffsetY = offsetX;
                    Width = height;
                    Height = width;
                }
                else
                    Orientation = value;
                UpdateDockChildren();
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// The getter reads only the plus button; the setter writes both so they stay equal.
    /// </summary>
    internal int ButtonDelay
	{
		get
		{
			return _buttonPlus.Delay;
		}
		set
		{
			_buttonMinus.Delay = value;
			_buttonPlus.Delay = value;
		}
	}

    internal int ButtonInterval
	{
		get
		{
			return _buttonPlus.Interval;
		}
		set
		{
            _buttonMinus.Interval = value;
            _buttonPlus.Interval = value;
		}
	}

    internal int Value
    {
        get
        {
            return _currentIndex;
        }
        set
        {
            // Only a real change is stored, marked dirty and pushed to TrackBar.UpdateValue.
            // NotifyValueChanged is not raised here; the user-input helpers raise it after
            // assigning, so programmatic assignments do not.
            if (_currentIndex != value)
            {
                if (value < _minIndex)
                    InputUtil.ConstraintGE(value, _minIndex, "InputTrackBar.Value");
                if (value > _maxIndex)
                    InputUtil.ConstraintLE(value, _maxIndex, "InputTrackBar.Value");
                _currentIndex = value;
                SetDirty();
                TrackBar.UpdateValue();
            }
        }
    }

    internal int MinimumValue
    {
        get
        {
            return _minIndex;
        }
        set
        {
            // Raising the minimum past the maximum drags the maximum along, and a smaller current
            // value is pulled up through Value, which marks dirty itself. Example: range 0 to 10
            // at value 3, new minimum 12 gives range 12 to 12 and value 12.
            if (_minIndex != value)
            {
                _minIndex = value;

                if (_maxIndex < value)
                    _maxIndex = value;

                if (_currentIndex < value)
                    Value = value;
                else
                    SetDirty();
            }
        }
    }

    internal int MaximumValue
    {
        get
        {
            return _maxIndex;
        }
        set
        {
            // Mirror of MinimumValue: the minimum follows a lower maximum, and a larger current
            // value is pulled down through Value.
            if (_maxIndex != value)
            {
                _maxIndex = value;

                if (_minIndex > value)
                    _minIndex = value;

                if (_currentIndex > value)
                    Value = value;
                else
                    SetDirty();
            }
        }
    }

    internal int StepFrequency
    {
        get
        {
            return _stepFrequency;
        }
        set
        {
            if (_stepFrequency != value)
            {
                // The step is the divisor in the increment and decrement helpers, so zero and
                // negative values go to the positivity check. No redraw is requested since drawing
                // ignores the step.
                if (value <= 0)
                    InputUtil.ConstraintPositive("InputTrackBar.StepFrequency");

                _stepFrequency = value;
            }
        }
    }

    internal int TickFrequency
    {
        get
        {
            return _tickFrequency;
        }
        set
        {
            if (_tickFrequency != value)
            {
                // Zero is accepted and turns tick drawing off, because Render stops when the
                // frequency is not positive.
                if (value < 0)
                    InputUtil.ConstraintGE(value, 0, "InputTrackBar.TickFrequency");

                _tickFrequency = value;
                SetDirty();
            }
        }
    }

    internal override int ElementWidth
	{
		get
		{
			return (_panel.AutoWidth) ? -1 : _panel.Width;
		}
		set
		{
			_panel.Width = value;
        }
	}

	internal override int ElementHeight
	{
		get
		{
			return (_panel.AutoHeight) ? -1 : _panel.Height;
		}
		set
		{
			_panel.Height = value;
		}
	}

    internal override Element ContentElement
    {
        get
        {
            return _sliderElement;
        }
    }

    internal override Element RootElement
    {
        get
        {
            return _sliderPanel;
        }
    }

	/// <summary>
	/// Resolves the dynamic styles of the buttons, track line and thumb, returning false for any
	/// other name. Pressed wins over hot, and disabled overrides both; the thumb's disabled state
	/// follows this element, not the thumb.
	/// </summary>
	protected override bool UpdateStyle(DynamicStyle style, Element owner)
	{
		InputPanelStyleBuilder builder = (InputPanelStyleBuilder)style.Owner;
		InputStyle inputStyle = builder.CurrentStyle;
		StyleColor color;
		switch (style.Name)
		{
			case "TrackBarButton":
				color = (owner.IsEnabled)
					? ((owner.IsPressed)
					? StyleColor.TrackBarGlyphPressed
					: ((owner.IsHot)
					? StyleColor.TrackBarGlyphHot
					: StyleColor.TrackBarGlyph))
					: StyleColor.TrackBarGlyphDisabled;
				// Both buttons share the TrackBarButton style, so the owner is compared with
				// _buttonMinus to pick the glyph.
				style.BackImage = inputStyle.GlyphSet.GetColored(
					(owner == _buttonMinus) ? StyleGlyph.MinusButton : StyleGlyph.PlusButton,
					inputStyle.ColorSet[color],
					style.RightToLeft);
				break;
			case "TrackBarSliderHorizontal":
				{
					// The borders leave a track line one zoomed pixel thick in the middle: height
					// 21 at zoom 1 gives offset 10 and borders of 10 above and below.
					int totalWidth = _sliderPanel.Height;
					int smallColumn = builder.ZoomValue(1);
					int offset = (totalWidth - smallColumn) >> 1;
					style.Border = new Thickness(0, offset, 0, totalWidth - offset - smallColumn);
					color = (_sliderPanel.IsEnabled)
						? StyleColor.TrackBarSlider
						: StyleColor.TrackBarSliderDisabled;
				}
				style.BackBrushProvider = inputStyle.ColorSet.GetBrushProvider(color);
				break;
            case "TrackBarSliderVertical":
                {
                    int totalHeight = _sliderPanel.Width;
                    int smallRow = builder.ZoomValue(1);
                    int offset = (totalHeight - smallRow) >> 1;
                    style.Border = new Thickness(offset, 0, totalHeight - offset - smallRow, 0);
                    color = (_sliderPanel.IsEnabled)
                        ? StyleColor.TrackBarSlider
                        : StyleColor.TrackBarSliderDisabled;
                }
                style.BackBrushProvider = inputStyle.ColorSet.GetBrushProvider(color);
                break;
            case "TrackBarThumb":
				color = (IsEnabled)
					? ((owner.IsPressed)
					? StyleColor.TrackBarGlyphPressed
					: ((owner.IsHot)
					? StyleColor.TrackBarGlyphHot
					: StyleColor.TrackBarGlyph))
					: StyleColor.TrackBarGlyphDisabled;
				style.BackBrushProvider = inputStyle.ColorSet.GetBrushProvider(color);
				break;
			default:
				return false;
		}
		return true;
	}


	/// <summary>
	/// The button and thumb sizes computed here are what Render subtracts to find the thumb travel.
	/// </summary>
	internal override void ApplyStyle(InputPanelStyleBuilder builder)
	{
		base.ResetStyle();
        InputStyle inputStyle = builder.CurrentStyle;
        StyleFactory factory = InputComponent.StyleFactory;

        // Measure appropriate glyphs to adjust the size of the track bar buttons
        Size sixe = inputStyle.GlyphSet.GetSize(StyleGlyph.MinusButton);
        _buttonMinus.Style = builder[XElementStyles.TrackBarButton];
        Size buttonSize = builder.ScaleSize(sixe);
        _buttonMinus.Size = _buttonMinus.Style.Inflate(buttonSize);
        sixe = inputStyle.GlyphSet.GetSize(StyleGlyph.PlusButton);
        _buttonPlus.Style = builder[XElementStyles.TrackBarButton];
        buttonSize = builder.ScaleSize(sixe);
        _buttonPlus.Size = _buttonPlus.Style.Inflate(buttonSize);
        Size thumbSize;
        if (Orientation == Orientation.Horizontal)
        {
            Style = factory.GetElementStyle(this, builder[XElementStyles.TrackBarHorizontal]);
            _panel.Style = builder[XElementStyles.TrackBarDockHorizontal];
            // A clone gives the slider panel its own style object, because Render writes its
            // Padding.
            _sliderPanel.Style = builder[XElementStyles.TrackBarSliderHorizontal].Clone();
            _sliderPanel.SetFlags(ElementFlags.RowSized, true);
            thumbSize = builder.ScaledSize(
                inputStyle.ConstSet[StyleConst.TrackBarThumbWidth],
                inputStyle.ConstSet[StyleConst.TrackBarThumbHeight]
            );
        }
        else
        {
            Style = factory.GetElementStyle(this, builder[XElementStyles.TrackBarVertical]);
            _panel.Style = builder[XElementStyles.TrackBarDockVertical];
            _sliderPanel.Style = builder[XElementStyles.TrackBarSliderVertical].Clone();
            _sliderPanel.SetFlags(ElementFlags.ColumnSized, true);
            thumbSize = builder.ScaledSize(
                inputStyle.ConstSet[StyleConst.TrackBarThumbHeight],
                inputStyle.ConstSet[StyleConst.TrackBarThumbWidth]
            );
        }
        // Slider

        _sliderElement.Style = builder[XElementStyles.TrackBarThumb];
        _sliderElement.Size = thumbSize;
	}

	/// <summary>
	/// Thumb travel is the dock panel length less its margins, both buttons and the thumb; the
	/// value's share of the range becomes left padding, or top padding counted from the maximum
	/// when vertical. Example: width 200, margins 0, buttons 20 each, thumb 10 gives 150, and range
	/// 0 to 10 at value 4 gives padding 60.
	/// </summary>
	public override void Render(Graphics g, Rectangle clipRectangle)
	{
        C1InputPanel panel = InputComponent.InputPanel;
		if (panel == null) return;
        // Domain is zero when minimum equals maximum. The thumb then stays at the start.
        int domain = _maxIndex - _minIndex;
		double linearCoefficient;
		double size;
        int currentPosition;
		Thickness padding;
		if (Orientation == Orientation.Horizontal)
		{
			currentPosition = _sliderElement.Width;
			linearCoefficient = _panel.Width - _panel.Style.Margins.Width - _buttonMinus.Width - _buttonPlus.Width - currentPosition;
			size = (this._currentIndex - _minIndex) * linearCoefficient;
			if (domain != 0)
				size /= (double)domain;
			currentPosition = (int)(size);
			padding = new Thickness(currentPosition, 0, 0, 0);
		}
		else
		{
            currentPosition = _sliderElement.Height;
			linearCoefficient = _panel.Height - _panel.Style.Margins.Height - _buttonMinus.Height - _buttonPlus.Height - currentPosition;
			size = (_maxIndex - this._currentIndex) * linearCoefficient;
			if (domain != 0)
				size = size / (double)domain;
			currentPosition = (int)(size);
			padding = new Thickness(0, currentPosition, 0, 0);
		}
        // The padding moves the thumb, so the whole tree is laid out again from its root before
        // base.Render draws; an unchanged padding skips this.
        if (_sliderPanel.Style != null && _sliderPanel.Style.Padding != padding)
		{
			// Update Style
			_sliderPanel.Style.Padding = padding;
			_sliderPanel.SetDirty();
			Element p = this;
			while (p.Parent != null)
				p = p.Parent;
			p.Layout(g);
		}
		base.Render(g, clipRectangle);

		// No ticks when the frequency spans the whole range or more; this also covers a zero
		// domain, which the spacing below divides by.
		if (_tickFrequency <= 0) return;
		if (_tickFrequency >= domain) return;
		//Tick rendering
        bool isRTL = RightToLeft;
        Rectangle sliderBounds = panel.GetBounds(_sliderPanel);
        Rectangle sliderElementBounds = panel.GetBounds(_sliderElement);
        double tick = 0;
		if (Orientation == Orientation.Horizontal)
		{
            int offsetX = sliderElementBounds.Width / 2;
            int y = sliderElementBounds.Height / 2 + sliderElementBounds.Y;
			// Pixels per unit over the slider less the thumb, so ticks line up with thumb centres.
			// Example: slider 160, thumb 10, domain 10 gives 15, and frequency 5 puts ticks at 5,
			// 80 and 155 pixels.
			linearCoefficient = (sliderBounds.Width - offsetX - offsetX) / (double)domain;
            InputStyle sliderStyle = CurrentInputStyle;
            int width = panel.Zoom(sliderStyle.ConstSet[StyleConst.TrackBarTickWidth]);
            int height = panel.Zoom(sliderStyle.ConstSet[StyleConst.TrackBarTickHeight]);
            int posityY = (sliderBounds.Height - height) / 2 + sliderBounds.Y;
            // If adjacent ticks would be no farther apart than a tick is wide, none are drawn.
            if ((int)(_tickFrequency * linearCoefficient) <= width)
				return;
			// Ticks run from 0 to the domain inclusive, mirrored from the right edge in
			// right-to-left layout and centred on their position.
			while ((int)(domain - tick) >= 0)
			{
				int x = offsetX + (int)(linearCoefficient * tick);
                x = (isRTL)
					? sliderBounds.Right - x
					: sliderBounds.X + x;
				x -= width >> 1;
				// A tick is skipped when either end lies under the thumb on the thumb's centre
				// line.
				if (!sliderElementBounds.Contains(x, y)
					&& !sliderElementBounds.Contains(x + width - 1, y))
				{
					StyleColor color = (_sliderPanel.IsEnabled) ? StyleColor.TrackBarSlider : StyleColor.TrackBarSliderDisabled;
					g.FillRectangle(sliderStyle.ColorSet.GetBrush(color), x, posityY, width, height);
                }
				tick += _tickFrequency;
			}
		}
		else
		{
			int offsetY = sliderElementBounds.Height / 2;
            int x = sliderElementBounds.Width / 2 + sliderElementBounds.X;
			linearCoefficient = (sliderBounds.Height - offsetY - offsetY) / (double)domain;
            InputStyle sliderStyle = CurrentInputStyle;
            int width = panel.Zoom(sliderStyle.ConstSet[StyleConst.TrackBarTickHeight]);
            int height = panel.Zoom(sliderStyle.ConstSet[StyleConst.TrackBarTickWidth]);
            int posityX = (sliderBounds.Width - width) / 2 + sliderBounds.X;
            if ((int)(_tickFrequency * linearCoefficient) <= height)
				return;
			while ((int)(domain - tick) >= 0)
			{
				// Vertical ticks are counted from the minimum at the bottom, as the inverted
				// thumb position is.
				int y = offsetY + (int)(linearCoefficient * (domain - tick));
				y = sliderBounds.Y + y;
				y -= height >> 1;
				if (!sliderElementBounds.Contains(x, y)
					&& !sliderElementBounds.Contains(x, y + height - 1))
				{
					StyleColor color = (_sliderPanel.IsEnabled) ? StyleColor.TrackBarSlider : StyleColor.TrackBarSliderDisabled;
					g.FillRectangle(sliderStyle.ColorSet.GetBrush(color), posityX, y, width, height);
				}
				tick += _tickFrequency;
			}
		}
	}

    /// <summary>
    /// Outlines the dock panel grown 2 pixels per side; OnLostFocus invalidates the same rectangle
    /// to erase it.
    /// </summary>
    internal override void DrawFocusRectangle(Graphics g, C1InputPanel panel)
    {
        InputStyle style = panel.InputStyle;
        Color foreColor = style.ColorSet[StyleColor.Text];
        Color panelBackColor = style.BrushSet.GetBrushProvider(StyleBrush.Panel).GetBrushColor();
        Rectangle dockBounds = panel.GetBounds(_panel);
        dockBounds.Inflate(2, 2);
        ControlPaint.DrawFocusRectangle(g, dockBounds, foreColor, panelBackColor);
    }

    /// <summary>
    /// Claims the arrow, Home, End and page keys so they reach OnKeyDown.
    /// </summary>
    public override bool IsInputKey(Keys key)
    {
        switch (key)
        {
            case Keys.Left:
            case Keys.Down:
            case Keys.Up:
            case Keys.Right:
            case Keys.Home:
            case Keys.End:
            case Keys.PageUp:
            case Keys.PageDown:
                return true;
        }
        return base.IsInputKey(key);
    }

    /// <summary>
    /// The thumb stays hot while focused, which the thumb's OnMouseLeave and the slider panel's
    /// OnStateChanged respect. The component focus handler is skipped only when a C1InputPanel host
    /// reports HasLostFocus.
    /// </summary>
    public override void OnGotFocus(EventArgs e)
    {
        _sliderElement.IsHot = true;
        base.OnGotFocus(e);
        C1InputPanel panel = HostControl as C1InputPanel;
        if (panel == null || !panel.HasLostFocus)
            InputComponent.DoOnFocus();
    }

    public override void OnLostFocus(EventArgs e)
    {
        _sliderElement.IsHot = false;
        C1InputPanel panel = InputComponent.InputPanel;
        if (panel != null)
        {
            Rectangle rect = panel.GetBounds(_panel);
            rect.Inflate(2, 2);
            panel.Invalidate(rect);
        }
        InputComponent.DoOnLostFocus();
    }

    /// <summary>
    /// Component handlers see the key first; marking it handled stops the move. KeyData includes
    /// modifiers, so Shift+Left matches no case.
    /// </summary>
    public override void OnKeyDown(KeyEventArgs e)
    {
        InputComponent.DoOnKeyDown(e);
        if (!e.Handled)
        {
            switch (e.KeyData)
            {
                case Keys.Left:
                case Keys.Down:
                    DecrementValue();
                    e.Handled = true;
                    break;
                case Keys.Up:
                case Keys.Right:
                    IncrementValue();
                    e.Handled = true;
                    break;
                case Keys.PageUp:
                    IncreaseValue();
                    e.Handled = true;
                    break;
                case Keys.PageDown:
                    DecreaseValue();
                    e.Handled = true;
                    break;
                case Keys.Home:
                    Home();
                    e.Handled = true;
                    break;
                case Keys.End:
                    End();
                    e.Handled = true;
                    break;
            }
        }
    }

    public override void OnKeyUp(KeyEventArgs e)
    {
        InputComponent.DoOnKeyUp(e);
    }

    public override void OnKeyPress(KeyPressEventArgs e)
    {
        InputComponent.DoOnKeyPress(e);
    }

    /// <summary>
    /// Control alone with the wheel moves five steps, otherwise one. The result is true unless
    /// read-only; a zero delta returns false.
    /// </summary>
    internal override bool HandleMouseWheel(MouseEventArgs e)
    {
        if (e.Delta < 0)
        {
            if (Control.ModifierKeys == Keys.Control)
                return DecreaseValue();
            return DecrementValue();
        }
        if (e.Delta > 0)
        {
            if (Control.ModifierKeys == Keys.Control)
                return IncreaseValue();
            return IncrementValue();
        }
        return false;
    }

    internal InputTrackBar TrackBar
    {
        get
        {
            return (InputTrackBar)InputComponent;
        }
    }

    #region Private Implementation
    /// <summary>
    /// The buttons are docked before the filling slider panel so it takes the space between them.
    /// Vertically plus sits at the top, where Render puts the maximum.
    /// </summary>
    void UpdateDockChildren()
    {
        _panel.Children.Clear();
        if (Orientation == Orientation.Horizontal)
        {
            _panel.AddChild(_buttonMinus, DockStyle.Left);
            _panel.AddChild(_buttonPlus, DockStyle.Right);
            _panel.AddChild(_sliderPanel, DockStyle.Fill);
        }
        else
        {
            _panel.AddChild(_buttonMinus, DockStyle.Bottom);
            _panel.AddChild(_buttonPlus, DockStyle.Top);
            _panel.AddChild(_sliderPanel, DockStyle.Fill);
        }
    }

	void OnButtonMinusClick(object sender, EventArgs e)
	{
		// A focusable track bar moves only when ValidateValue(false) returns true.
		if (!Focusable || ValidateValue(false))
			DecrementValue();
	}

	void OnButtonPlusClick(object sender, EventArgs e)
	{
		if (!Focusable || ValidateValue(false))
			IncrementValue();
	}

	bool IncrementValue()
	{
		bool result = false;
		if (!ReadOnly)
		{
            // Moves to the next step multiple above the value, counted from the minimum. Example:
            // minimum 0, step 3: 4 gives 6, 6 gives 9, and 9 gives 12, clamped to a maximum of 10.
            // Returns true whenever not read-only, even if nothing moved.
            int index = (_currentIndex - _minIndex) / _stepFrequency;
            index = ((index + 1) * _stepFrequency) + _minIndex;
            if (index > _maxIndex)
                index = _maxIndex;
            if (Value != index)
            {
                Value = index;
                TrackBar.NotifyValueChanged();
            }
			result = true;
		}
		return result;
	}

	bool DecrementValue()
	{
		bool result = false;
		if (!ReadOnly)
		{
            // On a grid point it moves one step down, otherwise it snaps to the grid point below.
            // Example: step 3: 6 gives 3, 10 gives 9. At the minimum the target falls below it and
            // nothing moves.
            int index = (_currentIndex - _minIndex) / _stepFrequency;
            if (index * _stepFrequency + _minIndex == _currentIndex)
                index--;
            index = index * _stepFrequency + _minIndex;
            if (index >= _minIndex && Value != index)
            {
                Value = index;
                TrackBar.NotifyValueChanged();
            }
			result = true;
		}
		return result;
	}

	bool IncreaseValue()
	{
		bool result = false;
		if (!ReadOnly)
		{
            // Five steps above the grid point at or below the value, clamped to the maximum.
            // Example: step 3, value 4 gives index 1, then (1 + 5) * 3 = 18.
            int index = (_currentIndex - _minIndex) / _stepFrequency;
            index = ((index + 5) * _stepFrequency) + _minIndex;
            if (index > _maxIndex)
                index = _maxIndex;
            if (Value != index)
            {
                Value = index;
                TrackBar.NotifyValueChanged();
            }
			result = true;
		}
		return result;
	}

	bool DecreaseValue()
	{
		bool result = false;
		if (!ReadOnly)
		{
            // The grid point below, as in DecrementValue, then four more steps, clamped to the
            // minimum. Example: step 3, value 18 gives index 6, 5, then 1, so 3; value 4 gives 1,
            // then -3, so -9, clamped to 0.
            int index = (_currentIndex - _minIndex) / _stepFrequency;
            if (index * _stepFrequency + _minIndex == _currentIndex)
                index--;
            index -= 4;
            index = index * _stepFrequency + _minIndex;
            if (index < _minIndex)
                index = _minIndex;
            if (Value != index)
            {
                Value = index;
                TrackBar.NotifyValueChanged();
            }
			result = true;
		}
		return result;
	}

	void Home()
    {
        if (!ReadOnly && Value != _minIndex)
        {
            Value = _minIndex;
            TrackBar.NotifyValueChanged();
        }
	}

	void End()
    {
        if (!ReadOnly && Value != _maxIndex)
        {
            Value = _maxIndex;
            TrackBar.NotifyValueChanged();
        }
	}
	#endregion

	#region ThumbButtonElement
	/// <summary>
	/// Thumb inside the slider panel; hover entry is suppressed while the left button is held on
	/// the slider panel, and it stays hot on leave while the track bar has focus.
	/// </summary>
	internal class ThumbButtonElement : ButtonElement
	{
		private InputTrackBarElement _trackBar;
		private bool _disableEnterHover;

		internal ThumbButtonElement(InputTrackBarElement trackBar)
		{
			_trackBar = trackBar;
		}

		internal void SetHoverSuppressed(bool disableEnterHover)
		{
			_disableEnterHover = disableEnterHover;
		}

		#region Overridden Methods
		public override void OnMouseEnterHover(EventArgs e)
		{
			if (!_disableEnterHover)
				base.OnMouseEnterHover(e);
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if (e.Button == MouseButtons.Left)
			{
				_trackBar.ValidateValue(true);
				IsPressed = true;
			}
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			if (e.Button == MouseButtons.Left)
			{
				IsPressed = false;
			}
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			if (e.Button == MouseButtons.Left)
			{
                // With the keyboard allowed, dragging counts only while the track bar has focus.
                if (!_trackBar.Focusable || _trackBar.Focused)
					_trackBar.SliderPanel.SetValueFromPoint(e.X, e.Y);
			}
		}

		public override void OnMouseEnter(EventArgs e)
		{
			IsHot = true;
		}

		public override void OnMouseLeave(EventArgs e)
		{
			if (!_trackBar.Focused)
				IsHot = false;
		}
		#endregion
	}

	internal class TrackBarSliderPanel : RowPanel
	{
		private InputTrackBarElement _trackBar;
		internal TrackBarSliderPanel(InputTrackBarElement trackBar)
		{
			_trackBar = trackBar;
			HitTestable = true;
		}

	
		public override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			if (e.Button == MouseButtons.Left)
			{
				// A left click jumps the value to the point and suppresses thumb hover entry until
				// OnMouseUp restores it.
				if (!_trackBar.Focusable || _trackBar.ValidateValue(true))
				{
					_trackBar.ThumbButton.SetHoverSuppressed(true);
					SetValueFromPoint(e.X, e.Y);
				}
			}
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				_trackBar.ThumbButton.SetHoverSuppressed(false);
			}
				base.OnMouseUp (e);
		}

		protected override void OnStateChanged(ElementFlags oldFlags)
		{
			// Copies a change of the panel's hot state to the thumb, except while focused, when
			// the thumb stays hot.
			if (this.IsHot != ((oldFlags & ElementFlags.Hot) != 0) && !_trackBar.Focused)
				_trackBar.ThumbButton.IsHot = this.IsHot;
		}

        /// <summary>
        /// The flag for the main axis (set by ApplyStyle for the other orientation) is cleared only
        /// for the duration of the base layout and then restored.
        /// </summary>
        protected override void LayoutChildren(Graphics g)
 		{
 			bool isVertical = _trackBar.Orientation == Orientation.Vertical;
            bool f;
            if (!isVertical)
            {
                f = GetFlags(ElementFlags.ColumnSized);
                SetFlags(ElementFlags.ColumnSized, false);
            }
            else
            {
                f = GetFlags(ElementFlags.RowSized);
                SetFlags(ElementFlags.RowSized, false);
            }

 			base.LayoutChildren(g);

            if (!isVertical)
 			    SetFlags(ElementFlags.ColumnSized, f);
            else
                SetFlags(ElementFlags.RowSized, f);
 		}

		/// <summary>
		/// Ignores points outside the slider panel and read-only panels. Half the thumb is inset at
		/// both ends: bounds X 20, width 160, thumb 10, x = 100 gives (100 - 20 - 5) / 150 = 0.5,
		/// so value 5 over 0 to 10. Vertical always flips so the top is the maximum.
		/// </summary>
		internal void SetValueFromPoint(int x, int y)
		{
			var panel = _trackBar.InputComponent.InputPanel;
			if (panel != null && !panel.ReadOnly)
			{
                Rectangle clientBounds = panel.GetBounds(this);
                if (clientBounds.Contains(x, y))
                {
                    Rectangle sliderBounds = panel.GetBounds(_trackBar.ThumbButton);
                    double pos;
                    int halfSlider;
                    if (_trackBar.Orientation == Orientation.Horizontal)
                    {
                        halfSlider = sliderBounds.Width / 2;
                        pos = (double)(x - clientBounds.X - halfSlider) / (double)(clientBounds.Width - halfSlider - halfSlider);
                        if (RightToLeft)
                            pos = 1.0D - pos;
                    }
                    else
                    {
                        halfSlider = sliderBounds.Height / 2;
                        pos = (double)(y - clientBounds.Y - halfSlider) / (double)(clientBounds.Height - halfSlider - halfSlider);
                        pos = 1.0D - pos;
                    }
                    // Math.Round rounds halves to even, so 2.5 gives 2; points within the insets
                    // give fractions outside 0 to 1, which the clamps below bring back into range.
                    int position = (int)Math.Round(pos * (_trackBar.MaximumValue - _trackBar.MinimumValue));
                    position += _trackBar.MinimumValue;
                    if (position < _trackBar.MinimumValue)
                        position = _trackBar.MinimumValue;
                    if (position > _trackBar.MaximumValue)
                        position = _trackBar.MaximumValue;
                    if (_trackBar.Value != position)
                    {
                        _trackBar.Value = position;
                        _trackBar.TrackBar.NotifyValueChanged();
                    }
                }
			}
		}

	}
	#endregion
}
