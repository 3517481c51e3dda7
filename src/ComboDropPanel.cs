/*
 * Builds the body of a drop-down: a scroll stack whose content is a column of items, plus a resize
 * grip placed below the stack or, when IsTopGrip is set, above it. ApplyStyle styles the panel,
 * each XInputElement item, the scroll buttons with their arrow cells, and the grip, which is shown
 * only when the host enables it. MinimumHeight is the lower limit that ResizeGripPanel enforces
 * while dragging.
 */
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// Defines the drop-down panel with a scrollable item list and a resize grip.
/// </summary>
internal class ComboDropPanel : DropDownBase
{
	//-?------------------------------------------------------------
	// Constructor
	//-?------------------------------------------------------------
	#region Constructor

	internal ComboDropPanel(MenuItemElement host)
		:
		base( host )
	{ 
		_scrollStack = new ScrollStackPanel(host);
		_scrollStack.ForceScrollButtons = false;
		_scrollStack.ScrollStep = 5;
		_scrollStack.ScrollDelay = 200;
		_scrollStack.ScrollInterval = 50;
		_scrollStack.ScrollDelayHover = 200;

		_scrollablePanel = new C1.Framework.ColumnPanel();
		_menuGrip = new ResizeGripPanel(this);
		_gripHandle = new RowPanel();
		_arrowUp = new RowPanel();
		_arrowDown = new RowPanel();

		// create scrollable stack
		_scrollStack.ButtonPrevious.Children.Clear();
		_scrollStack.ButtonPrevious.Children.Add(_arrowUp);

		_scrollStack.ButtonNext.Children.Clear();
		_scrollStack.ButtonNext.Children.Add(_arrowDown);

		Children.Add(_scrollStack);

		// Items go into _scrollablePanel, which becomes the scroll stack's content; ColumnElements
		// exposes its children.
		_scrollStack.ContentElement = _scrollablePanel;

		Children.Add(_menuGrip);
		_menuGrip.Children.Add(_gripHandle);
	}

	#endregion

	//-?------------------------------------------------------------
	// Properties
	//-?------------------------------------------------------------
	#region Properties

	internal MenuItemElement Host
	{
		get { return (MenuItemElement)base.Owner; }
	}

	internal ElementList ColumnElements
	{
		get { return _scrollablePanel.Children; }
	}

	internal int MinimumHeight
	{
		get { return _comboMinHeight; }
		set { _comboMinHeight = value; }
	}

	internal int ContentOffset
	{
		get { return _spaceBelow; }
		set { _spaceBelow = value; }
	}

	internal ScrollStackPanel ScrollStack
	{
		get { return _scrollStack; }
	}

	internal C1.Framework.ScrollablePanel ScrollablePanel
	{
		get { return _scrollStack.ScrollablePanel; }
	}

	internal C1.Framework.ColumnPanel ColumnPanel
	{
		get { return _scrollablePanel; }
	}

	internal ResizeGripPanel GripPanel
	{
		get { return _menuGrip; }
	}

	internal bool IsTopGrip
	{
		get { return _isFlippedUpwards; }
		set
		{
			// An unchanged value returns early, which skips the child rebuild and the layout
			// refresh.
			if (_isFlippedUpwards == value)
				return;

			Children.Clear();

			_isFlippedUpwards = value;
			// Child order sets the grip's position: first puts it above the stack, last puts it
			// below. The grip's style follows on the next ApplyStyle, which picks the top or
			// bottom grip style.
			if (value)
			{
				Children.Add(_menuGrip);
				Children.Add(_scrollStack);
			}
			else
			{
				Children.Add(_scrollStack);
				Children.Add(_menuGrip);
			}

			RefreshLayout();
		}
	}

	internal override ElementList GetElements()
	{
		// Returns the items inside the scrolling column, not the panel's direct children.
		return ColumnElements;
	}

	#endregion

	//-?------------------------------------------------------------
	// Style
	//-?------------------------------------------------------------
	#region Style

	protected override bool UpdateStyle(DynamicStyle ds, Element e)
	{
		InputStyle input = ((InputPanelStyleBuilder)ds.Owner).CurrentStyle;
		StyleColorSet cSet = input.ColorSet;

		switch (ds.Name)
		{
			case "StackScrollButton":
				ds.Border = new Thickness(1, 1, 1, 1);
				// A hot scroll button gets the hot border and brush; otherwise only the border is
				// set.
				if( e.IsHot )
				{
					ds.BorderBrush = cSet.GetBrush(StyleColor.ButtonBoxHotBorder);
					ds.BackBrushProvider = input.BrushSet.GetBrushProvider( StyleBrush.ButtonHot );
				}
				else
				{
					ds.BorderBrush = cSet.GetBrush(StyleColor.ButtonBoxBorder);						
				}
				break;

			case "StackScrollArrowVPrev":
				// Each arrow's color follows the hot state of its own button, not the hot state of
				// the arrow cell.
				ds.BackImage = input.GlyphSet.GetColored(StyleGlyph.SmallArrowUp,
					_scrollStack.ButtonPrevious.IsHot ? cSet[StyleColor.ButtonHotText] : cSet[StyleColor.ButtonText], false);
				break;

			case "StackScrollArrowVNext":
				ds.BackImage = input.GlyphSet.GetColored(StyleGlyph.SmallArrowDown,
					_scrollStack.ButtonNext.IsHot ? cSet[StyleColor.ButtonHotText] : cSet[StyleColor.ButtonText], false);
				break;

			case "ComboGripHandle":
				ds.BackImage = input.GlyphSet.GetColored(StyleGlyph.PopupResizeGripper,
					input.ColorSet[StyleColor.MenuResizeGripper], ds.RightToLeft);
				break;

			default:
				return false;
		}

		return true;
	}

	internal override void ApplyStyle(InputPanelStyleBuilder style)
	{
		InputStyle inputStyle = style.CurrentStyle;

		// set style for main elements
		Style = style[XDropDownStyles.Panel];
		_scrollStack.Style = style[XMenuStyles.ScrollableStack];
		ColumnPanel.Style = style[XDropDownStyles.Panel];

		// init all menu elements
		foreach (Element e in ColumnElements)
		{
			// Only XInputElement items are styled; any other element in the column is left as it
			// is.
			XInputElement xe = e as XInputElement;
			if (xe != null)
				xe.ApplyStyle(style);
		}

		// set style for scroll buttons
		Style scrollButtonStyle = style[XMenuStyles.StackScrollButton];
		_scrollStack.ButtonPrevious.Style = scrollButtonStyle;
		_scrollStack.ButtonNext.Style = scrollButtonStyle;
		// Both scroll buttons share one height, taken from the style constant and zoomed.
		_scrollStack.ButtonSize = style.ZoomValue(inputStyle.ConstSet[StyleConst.StackScrollButtonHeight]);

		// set style for scroll arrows
		_arrowUp.Style = style[XMenuStyles.StackScrollArrowVPrev];
		_arrowUp.Size = _arrowUp.Style.Inflate( style.ScaleSize( inputStyle.GlyphSet.GetSize( StyleGlyph.SmallArrowUp ) ) );

		_arrowDown.Style = style[XMenuStyles.StackScrollArrowVNext];
		_arrowDown.Size = _arrowDown.Style.Inflate( style.ScaleSize( inputStyle.GlyphSet.GetSize( StyleGlyph.SmallArrowDown ) ) );

		// Without Host.GripHandleVisible the grip is hidden and left unstyled.
		if (!Host.GripHandleVisible)
		{
			_menuGrip.Visible = false;
			return;
		}

		// The style is chosen by the grip's current position; after IsTopGrip changes, the old
		// style stays until ApplyStyle runs again.
		Style gripPanelStyle = 
			(IsTopGrip ? style[XDropDownStyles.ComboGripTopPanel] : style[XDropDownStyles.ComboGripPanel]);

		_menuGrip.Style		 = gripPanelStyle;
		_menuGrip.Height	 = style.ZoomValue(inputStyle.ConstSet[StyleConst.GripPanelHeight]);

		_gripHandle.Style	 = style[XDropDownStyles.ComboGripHandle];
		_gripHandle.Size	 = style.ScaleSize( inputStyle.GlyphSet.GetSize( StyleGlyph.PopupResizeGripper ) );

		_menuGrip.Visible = true;
	}

	#endregion

	//-?------------------------------------------------------------
	// Fields
	//-?------------------------------------------------------------
	#region Fields

	private ScrollStackPanel _scrollStack;
	private RowPanel _arrowUp;
	private RowPanel _arrowDown;
	private C1.Framework.ColumnPanel _scrollablePanel;

	// Menu grip & drag logic

	private bool _isFlippedUpwards;
	private ResizeGripPanel _menuGrip;
	private RowPanel _gripHandle;

	int _comboMinHeight;
	int _spaceBelow;
	
	#endregion
}
