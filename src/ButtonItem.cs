/*
 * Builds and drives the visual for an InputButton. In the plain layout an inner button element
 * holds an image cell and a label cell. The first time it is styled as a menu item, that layout
 * becomes a docked row of image, label and submenu-arrow cells, and the ElementsShown flag records
 * the switch. ApplyStyle resolves the image from ButtonImage, ImageIndex and the key, then picks
 * plain or menu styles. UpdateStyle supplies state-dependent borders, brushes and text colors by
 * style name. Keyboard handlers pass each event to InputComponent first and then treat Enter and
 * Space as presses, with focus, Escape and dialog-result handling that applies only in the plain
 * layout.
 */
#nullable disable
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// Defines the element that renders an InputButton.
/// </summary>
internal class ButtonItem : XInputElement, IImageLayout
{
	//--------------------------------------------------------------
	// Constructor
	//--------------------------------------------------------------
	#region Constructor

	internal ButtonItem(C1.Win.InputPanel.InputButton inputElement)
	    : base(inputElement)
	{

	}

	/// <summary>
	/// Builds the plain tree: _extBtn holds _imageCell (with _imageCellBox) and _labelCell (with
	/// _label). InitAdvancedElements later re-parents these same cell objects, so they must be
	/// created here first.
	/// </summary>
	protected override void Initialize()
    {
		base.Initialize();

		// configure base element
		AutoEllipsis = true;

		// create children
		_extBtn = new InputEditorButton(this);

		_imageCell = new RowPanel();
		_imageCellBox = new ImageStyleElement(this, false);
		_imageCell.Children.Add(_imageCellBox);
		
		_labelCell = new RowPanel();
		_label = new EllipsisTextElement(this);
		// Starts the caption as an empty string, which is also what Caption reads back until it is
		// assigned.
		_label.Text = String.Empty;
		_labelCell.Children.Add(_label);

		// create child structure
		_extBtn.Children.Add(_imageCell);
		_extBtn.Children.Add(_labelCell);
		// Only _extBtn is a direct child; RootElement also returns it.
		Children.Add(_extBtn);
	}

	/// <summary>
	/// Called once, from ApplyStyle, the first time the item is styled as a menu item;
	/// ElementsShown keeps it from running again. It replaces _extBtn's direct children with a dock
	/// panel. The image and arrow cells are docked to the sides and the label fills the rest.
	/// </summary>
	private void InitAdvancedElements()
	{
		_textCell = new DockPanel();
		_arrowCell = new RowPanel();

		// reconfigure children
		_extBtn.Children.Clear();
		_extBtn.Children.Add(_textCell);

		_textCell.AddChild(_imageCell, DockStyle.Left);
		_textCell.AddChild(_arrowCell, DockStyle.Right);
		_textCell.AddChild(_labelCell, DockStyle.Fill);

		// A checked toggle shows its check state on the image cell rather than on the whole item,
		// so the outer pressed state is cleared.
		if( _extBtn.IsToggleMode && _extBtn.IsChecked )
			_imageCell.IsPressed = true;

		_extBtn.IsPressed = false;
		// In the menu layout the item itself does not take focus.
		Focusable = false;
	}

	#endregion

	//--------------------------------------------------------------
	// Interfaces
	//--------------------------------------------------------------
	#region Interfaces

	#region IImageLayout

	Size IImageLayout.ImageSize
	{
		// Once ElementsShown is set, the image layout ignores the user settings and uses a not-set size,
		// centered, with scaling.
		get { return !ElementsShown ? ImageSize : InputUtil.NotSetSize; }
	}

	/// <summary>
	/// Like ImageSize, the user alignment applies only in the plain layout; the menu layout always
	/// centers the image.
	/// </summary>
	InputImageAlignment IImageLayout.ImageAlignment
	{
		get { return !ElementsShown ? ImageAlignment : InputImageAlignment.MiddleCenter; }
	}

	/// <summary>
	/// The user scaling applies only in the plain layout; the menu layout always uses Scale.
	/// </summary>
	InputImageScaling IImageLayout.ImageScaling
	{
		get { return !ElementsShown ? ImageScaling : InputImageScaling.Scale; }
	}

	#endregion

	#endregion

	//--------------------------------------------------------------
	// Properties
	//--------------------------------------------------------------
	#region Properties

	internal C1.Win.InputPanel.InputButton InputButton
	{
		// The cast assumes InputComponent is the InputButton passed to the constructor.
		get { return (C1.Win.InputPanel.InputButton)InputComponent; }
	}

	internal InputEditorButton InnerPanel
	{
		get { return _extBtn; }
	}

	internal RowPanel ToggleImageCell
	{
		get { return _imageCell; }
	}

	internal string Caption
	{
		get { return _label.Text; }
		set { _label.Text = value; }
	}

	internal Image Image
	{
		get { return _imageCellBox.Image; }
		set { _imageCellBox.Image = value; }
	}

	internal Image ButtonImage
	{
		// A new value only takes effect when ApplyStyle next resolves Image. A change calls
		// ReapplyTheme; setting the same value does nothing.
		get { return _buttonImage; }
		set
		{
			if (_buttonImage != value)
			{
				_buttonImage = value;
				ReapplyTheme();
			}
		}
	}

	internal int ImageIndex
	{
		get { return _imageIndex; }
		set
		{
			// Index and key exclude each other. A non-negative index clears the key: setting 3
			// empties the key, while setting -1 leaves the key unchanged.
			if (value != _imageIndex)
			{
				if (value >= 0)
					_imageKey = string.Empty;
				_imageIndex = value;
				ReapplyTheme();
			}
		}
	}

	internal string ButtonText
	{
		get { return _imageKey; }
		set
		{
			// The reverse rule applies here: a non-empty key resets the index to -1, and an empty
			// key leaves the index as it is.
			if (value != _imageKey)
			{
				if (value.Length > 0)
					_imageIndex = -1;
				_imageKey = value;
				ReapplyTheme();
			}
		}
	}

	internal Size ImageSize
	{
		get { return _imageSize; }
		set
		{
			// Compares width and height separately, so only a real size change triggers
			// ReapplyTheme.
			if (_imageSize.Width != value.Width || _imageSize.Height != value.Height)
			{
				_imageSize = value;
				ReapplyTheme();
			}
		}
	}

	internal InputImageAlignment ImageAlignment
	{
		get { return _imageAlign; }
		set
		{
			if (_imageAlign != value)
			{
				_imageAlign = value;
				ReapplyTheme();
			}
		}
	}

	internal InputImageScaling ImageScaling
	{
		get { return _imageScaling; }
		set
		{
			if (_imageScaling != value)
			{
				_imageScaling = value;
				ReapplyTheme();
			}
		}
	}

	internal bool IsToggled
	{
		get { return _extBtn.IsToggleMode; }
		set { _extBtn.IsToggleMode = value; }
	}

	internal bool IsChecked
	{
		get { return _extBtn.IsChecked; }
		set { _extBtn.IsChecked = value; }
	}

	#endregion

	//--------------------------------------------------------------
	// Overridables
	//--------------------------------------------------------------
	#region Overridables

	internal override int ElementHeight
	{
		get
		{
			// Returns -1 while _extBtn sizes itself automatically. The setter writes Height
			// regardless of AutoHeight.
			if (!_extBtn.AutoHeight)
				return _extBtn.Height;
			else
				return -1;
		}
		set { _extBtn.Height = value; }
	}

	internal override int ElementWidth
	{
		get
		{
			// Returns -1 in auto-width mode, as ElementHeight does.
			if (!_extBtn.AutoWidth)
				return _extBtn.Width;
			else
				return -1;
		}
		set { _extBtn.Width = value; }
	}

	internal override Element RootElement
	{
		get { return _extBtn; }
	}

	#endregion

	//--------------------------------------------------------------
	// Style
	//--------------------------------------------------------------
	#region Style

	protected override bool UpdateStyle(DynamicStyle ds, Element e)
	{
		// Reads hot, pressed and toggle state from _extBtn, but IsEnabled from this element. It
		// returns true for the style names handled below and false for any other name.
		InputEditorButton elem = _extBtn;
		InputStyle input = ((InputPanelStyleBuilder)ds.Owner).CurrentStyle;
		StyleColorSet cSet = input.ColorSet;

		switch (ds.Name)
		{
			case "ButtonInner":
				ds.Border = new Thickness(1, 1, 1, 1);

				// Priority order: pressed, then checked toggle, then hot, then enabled, then
				// disabled.
				if( elem.IsPressed ) 
				{
					ds.BorderBrush = cSet.GetBrush(StyleColor.ButtonPressedBorder);
					ds.BackBrushProvider = input.BrushSet.GetBrushProvider( StyleBrush.ButtonPressed );
				}
				else if( elem.IsToggleMode && elem.IsChecked )
				{
					// A checked toggle under the mouse looks pressed. Otherwise it uses the
					// toggled brush with a pressed or disabled border, depending on IsEnabled.
					if( elem.IsHot )
					{
						ds.BorderBrush = cSet.GetBrush(StyleColor.ButtonPressedBorder);
						ds.BackBrushProvider = input.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
					}
					else
					{
						ds.BorderBrush = cSet.GetBrush(IsEnabled ? StyleColor.ButtonPressedBorder : StyleColor.ButtonDisabledBorder);
						ds.BackBrushProvider = input.BrushSet.GetBrushProvider(StyleBrush.ButtonToggled);
					}
				}
				else if( elem.IsHot )
				{
					ds.BorderBrush = cSet.GetBrush(StyleColor.ButtonHotBorder);
					ds.BackBrushProvider = input.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
				}
				else if( IsEnabled )
				{
					ds.BorderBrush = cSet.GetBrush(StyleColor.ButtonBorder);
					ds.BackBrushProvider = input.BrushSet.GetBrushProvider(StyleBrush.Button);
				}
				else
				{
					ds.BorderBrush = cSet.GetBrush(StyleColor.ButtonDisabledBorder);
					ds.BackBrushProvider = input.BrushSet.GetBrushProvider(StyleBrush.ButtonDisabled);
				}
				break;

			case "MenuItem":
				// Only the hot state changes the menu background; otherwise the style's own
				// settings are left unchanged.
				if( elem.IsHot )
					ds.BackBrushProvider = input.BrushSet.GetBrushProvider(StyleBrush.MenuHot);
				break;

			case "NormalText":
				// Text colors follow the same priority as ButtonInner, except that disabled text
				// skips the StyleFactory.AdjustForeColor mapping.
				if( elem.IsPressed )
				{
					ds.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cSet[StyleColor.ButtonPressedText]);
				}
				else if( elem.IsToggleMode && elem.IsChecked )
				{
					if( elem.IsHot )
						ds.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cSet[StyleColor.ButtonPressedText]);
					else if( IsEnabled )
						ds.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cSet[StyleColor.ButtonToggledText]);
					else
						ds.ForeColor = cSet[StyleColor.ButtonDisabledText];
				}
				else if( elem.IsHot )
				{
					ds.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cSet[StyleColor.ButtonHotText]);
				}
				else if( IsEnabled )
				{
					ds.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cSet[StyleColor.ButtonText]);
				}
				else
				{
					ds.ForeColor = cSet[StyleColor.ButtonDisabledText];
				}
				break;

			case "MenuText":
				// Unlike NormalText, the disabled state is checked first here, so a disabled hot
				// item still gets the disabled color.
				if( !IsEnabled )
					ds.ForeColor = cSet[StyleColor.MenuDisabledText];
				else if( elem.IsHot )
					ds.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cSet[StyleColor.MenuHotText]);
				else
					ds.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cSet[StyleColor.MenuText]);
				break;

			case "MenuToggleImageCell":
				if( elem.IsToggleMode )
				{
					// A check-mark glyph is drawn only when there is no image. With an image, the
					// border and background alone mark the checked state.
					if( elem.IsChecked || elem.IsPressed )
					{
						if( this.Image == null )
							ds.BackImage = input.GlyphSet.GetColored(StyleGlyph.MenuCheckMark, cSet[StyleColor.MenuCheckMark], false);
						ds.Border = new Thickness(1);
						ds.BorderBrush = cSet.GetBrush(StyleColor.MenuCheckBoxBorder);
						ds.BackBrushProvider = input.BrushSet.GetBrushProvider(StyleBrush.MenuCheckBox);
					}
				}
				break;

			default:
				return false;
		}

		return true;
	}

	#endregion

	//--------------------------------------------------------------
	// Base override
	//--------------------------------------------------------------
	#region Base override

	internal override void ApplyStyle(InputPanelStyleBuilder style)	
	{
		// The style is reset before anything else. Image is then resolved once before the branch,
		// so the menu branch can shrink it.
		ResetStyle();

		// common configuration
		InputStyle inputStyle = style.CurrentStyle;
		Image = ResolveImage(ButtonImage, ImageIndex, ButtonText);
		StyleFactory factory = InputComponent.StyleFactory;

		// ElementsShown latches: once the menu layout is built, nothing in this class switches
		// back to the plain layout.
		if (IsMenuItem)
		{
			// init advanced elements (they have three cell panels)
			if( !ElementsShown )
			{
				InitAdvancedElements();
				ElementsShown = true;
			}

			Image = InputUtil.ScaleImageToSmall(Image);

			// setup configuration
			Style = style[XCoreStyles.SpreadContents];
			_extBtn.Style = style[XMenuStyles.MenuItem];
			_textCell.Style = style[XCoreStyles.SpreadContents];

			_imageCell.Style = style[XMenuStyles.MenuToggleImageCell];
			// The image cell is a scaled 16×16 area grown by the style's insets through Inflate.
			_imageCell.Size = _imageCell.Style.Inflate(style.ScaledSize(16, 16));

			_labelCell.Style = style[XMenuStyles.MenuLabelCell];

			_arrowCell.Style = style[XMenuStyles.SubmenuArrowCell];
			// The arrow cell is sized to the scaled submenu-arrow glyph plus the style insets.
			_arrowCell.Size = _arrowCell.Style.Inflate(style.ScaleSize(inputStyle.GlyphSet.GetSize(StyleGlyph.SubmenuArrow)));

			_label.Style = factory.GetDerivedStyle(style[XCoreStyles.MenuText], false);
		}
		else
		{
			Style = factory.GetElementStyle(this, style[XCoreStyles.SpreadContents]);

			_extBtn.Style = style[XElementStyles.ButtonInner];

			_imageCell.Style = style[XCoreStyles.ImageCell];

			_labelCell.Style = style[XCoreStyles.TextCell];
			_label.Style = factory.GetDerivedStyle(style[XCoreStyles.NormalText], false);
		}

		// Runs after Image has its final value, so the image box is styled for the scaled or
		// unscaled image.
		_imageCellBox.ApplyImageStyle(style);
	}

	internal override void DrawFocusRectangle(Graphics graphics, C1InputPanel panel)
	{
		// Drawn only in the plain layout, inset by 2 pixels on every side; for example, 80×24
		// bounds become a 76×20 rectangle starting 2 pixels in.
		if( !ElementsShown )
		{	
			System.Drawing.Rectangle bounds = panel.GetBounds(_extBtn); 
			bounds.Inflate( -2, -2 );   
			ControlPaint.DrawFocusRectangle(graphics, bounds, Color.Black, Color.White);
		}
	}

	#endregion

	//--------------------------------------------------------------
	// Overrides (more like importat workarounds)
	//--------------------------------------------------------------
	#region Overrides

	internal override void InvalidateElement()	
	{
		// In the menu layout, the element's own hot state mirrors the inner button's hot state.
		if (ElementsShown)
			base.IsHot = _extBtn.IsHot;
	}

	protected override void OnStateChanged(Element.ElementFlags flags)
	{
		// Outside initialization, when the IsHot bit in flags differs from the current IsHot, the
		// current value is copied to the image cell so it highlights with the item.
		if (ElementsShown && !InputComponent.IsInitializing && IsHot != ((flags & Element.ElementFlags.IsHot) == Element.ElementFlags.IsHot))
			_imageCell.SetFlags(Element.ElementFlags.IsHot, IsHot, false);
	}

	/// <summary>
	/// Process OnClick event (fire DialogResult and base.OnClick).
	/// </summary>
	internal override void OnClick()
	{
		InputButton button = InputButton;

		// Only a plain button with a DialogResult and a host panel sets the parent form's
		// DialogResult. It does this before the click events run.
		if( !ElementsShown &&
			( button.DialogResult != DialogResult.None && button.InputPanel != null ) )
		{
			Form parentForm = button.InputPanel.FindForm();

			if (parentForm != null)
			{
				parentForm.DialogResult = button.DialogResult;
			}
		}

		base.OnClick();

		button.DoOnClick(true);
	}

	#endregion

	//--------------------------------------------------------------
	// Keyboard
	//--------------------------------------------------------------
	#region Keyboard

	public override void OnGotFocus(EventArgs e)
	{
		// A focused plain button shows as hot; in menu mode the hot state is driven by
		// InvalidateElement instead.
		if (!ElementsShown)
			_extBtn.IsHot = true;

		// DoOnFocus runs when the host is not a C1InputPanel or the panel reports that it has not
		// lost focus.
		base.OnGotFocus(e);

		C1InputPanel inputPanel = HostControl as C1InputPanel;
		if( inputPanel == null || !inputPanel.HasLostFocus )
			InputComponent.DoOnFocus();
	}

	public override void OnLostFocus(EventArgs e)
	{
		// Clears the states that OnGotFocus and a Space press set, so the button does not stay hot
		// or pressed after focus leaves.
		if (!ElementsShown)
		{
			_extBtn.IsHot = false;
			_extBtn.IsPressed = false;
		}

		InputComponent.DoOnLostFocus();
	}

	public override bool IsInputKey(Keys keyData)
	{
		switch(keyData)
		{
			// Enter is always taken as input. Escape is taken only while a plain button is held
			// down by Space, so that OnKeyUp can cancel the press.
			case Keys.Enter:
				return(true);
			case Keys.Escape:
			case Keys.Control | Keys.Escape:
				if (!ElementsShown && _extBtn.IsPressed)
				{
					return(true);
				}
				break;
		}

		return(base.IsInputKey (keyData));
	}

	public override void OnKeyDown(KeyEventArgs e)
	{
		// Component handlers run first; if one sets Handled, the built-in Enter and Space behavior
		// is skipped.
		InputComponent.DoOnKeyDown(e);

		if( !e.Handled )
		{
			// KeyData must equal Enter exactly, so Shift+Enter does not match. Enter runs the
			// action on key down.
			if( e.KeyData == Keys.Enter )
			{
				// press-toggle button
				_extBtn.ExecuteAction();
				e.Handled = true;
			}
			else if( e.KeyCode == Keys.Space )
			{
				// Space alone or with Control works. The menu layout runs the action at once; the
				// plain layout only presses, and the action waits for key up.
				if( e.Modifiers == Keys.None || e.Modifiers == Keys.Control )
				{
					if ( ElementsShown )	// click-toggle key
						_extBtn.ExecuteAction();
					else
						_extBtn.IsPressed = true;
					e.Handled = true;
				}
			}
		}
	}

	public override void OnKeyUp(KeyEventArgs e)
	{
		InputComponent.DoOnKeyUp(e);

		if( !e.Handled && !ElementsShown )
		{
			// Completes a Space press in the plain layout: Space runs the action and releases,
			// while Escape releases without running it.
			if( _extBtn.IsPressed && (e.Modifiers == Keys.None || e.Modifiers == Keys.Control) )
			{
				if( e.KeyCode == Keys.Space )
				{
					_extBtn.ExecuteAction();
					_extBtn.IsPressed = false;
					e.Handled = true;
				}
				else if( e.KeyCode == Keys.Escape )
				{
					_extBtn.IsPressed = false;
					e.Handled = true;
				}
			}
		}
	}

	public override void OnKeyPress(KeyPressEventArgs e)
	{
		InputComponent.DoOnKeyPress(e);
	}

	internal override bool IsMnemonicMatch(char ch)
	{
		// Control.IsMnemonic looks for an &-marked character in the caption; for example, "&Save"
		// matches 's' or 'S'.
		return IsVisible && IsEnabled && Control.IsMnemonic(ch, Caption);
	}

	internal override bool ProcessMnemonic(char ch)
	{
		// click-toggle key
		TestKeyMatch(true);
		// Runs the action without checking toggle mode or layout, and always reports the mnemonic
		// as handled.
		_extBtn.ExecuteAction();
		return true;
	}

	#endregion

	//--------------------------------------------------------------
	// Fields
	//--------------------------------------------------------------
	#region Fields

	private InputEditorButton _extBtn;
	private RowPanel _imageCell;
	private ImageStyleElement _imageCellBox;
	private TextElement _label;
	private RowPanel _labelCell;
	/// <summary>
	/// _textCell and _arrowCell stay null until InitAdvancedElements runs; only the menu branch of
	/// ApplyStyle uses them, after that call.
	/// </summary>
	private DockPanel _textCell;
	private RowPanel _arrowCell;
	private Image _buttonImage;
	/// <summary>
	/// These defaults are the same values that IImageLayout forces in the menu layout.
	/// </summary>
	private Size _imageSize = InputUtil.NotSetSize;
	private InputImageAlignment _imageAlign = InputImageAlignment.MiddleCenter;
	private InputImageScaling _imageScaling = InputImageScaling.Scale;
	/// <summary>
	/// -1 means no image index, and an empty string means no key.
	/// </summary>
	private int _imageIndex = -1;
	private string _imageKey = string.Empty;

	#endregion
}
