/*
 * Builds and styles an input-panel element that works either as a drop-down button or as a row
 * inside a menu, chosen by IsMenuItem when ApplyStyle runs. Its layout is a DockPanel nested
 * inside the drop-down content element, with an image cell on the left, an arrow cell on the right
 * and the label filling the middle. The ElementsShown flag separates the two modes: before
 * ShowElements the image and text cells appear only when they have content and the element's own
 * image settings go to the layout, and afterwards both cells stay visible and the layout gets
 * default image settings. Key presses, mnemonics and the adapter's Commit all act through the
 * drop-down element.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

#region ** class MenuItemElement
internal class MenuItemElement : InputElementBase, IImageLayout
{
  // ** fields
  protected DockPanel Root;
  protected RowPanel ImageCell;
  protected ImageStyleElement PictureElement;
  protected RowPanel TextCell;
  protected TextElement Label;
  protected RowPanel ArrowCell;
  protected RowPanel ArrowElement;
  int _id;
  /// <summary>
  /// Holds the image given through BackgroundImage, which ApplyStyle passes to ResolveImage
  /// together with the glyph settings to produce Picture.
  /// </summary>
  Image _subMenuImage;
  Size _imageSize = InputUtil.NotSetSize;
  InputImageAlignment _imageAlignment = InputImageAlignment.MiddleCenter;
  InputImageScaling _imageScaling = InputImageScaling.Scale;
  /// <summary>
  /// The glyph index and glyph name exclude each other: -1 and an empty name mean unset, and each
  /// setter clears the other when it receives a used value.
  /// </summary>
  int _glyphIndex = -1;
  string _glyphName = string.Empty;
  #region ** ctor
  internal MenuItemElement(InputMenu owner)
    : base(owner)
  {
  }
  #endregion

  #region ** layout
  protected override void Initialize()
  {
    base.Initialize();
    // BuildLayout reads DropDownElement, so it runs after the base initialization and after
    // HasDropDown is set.
    HasDropDown = true;
    BuildLayout();
  }

  protected virtual void BuildLayout()
  {
    Root = new DockPanel();
    ImageCell = new RowPanel();
    PictureElement = new ImageStyleElement(this, false);
    TextCell = new RowPanel();
    Label = new EllipsisTextElement(this);
    Label.Text = string.Empty;
    ArrowCell = new RowPanel();
    ArrowElement = new RowPanel();
    Children.Add(DropDownElement);
    // Root sits inside the drop-down element, so hover, pressed state and Commit apply to the
    // whole row through that element.
    DropDownElement.Children.Add(Root);
    Root.AddChild(ImageCell, DockStyle.Left);
    Root.AddChild(ArrowCell, DockStyle.Right);
    Root.AddChild(TextCell, DockStyle.Fill);
    ImageCell.Children.Add(PictureElement);
    TextCell.Children.Add(Label);
    ArrowCell.Children.Add(ArrowElement);
    // Both cells start hidden; in button mode the Text and Picture setters show each cell only
    // when it has content.
    ImageCell.Visible = false;
    TextCell.Visible = false;
  }

  protected override void ShowElements()
  {
    // Runs its body once, because ElementsShown then stays true; this stops the Text and Picture
    // setters from toggling cell visibility.
    if (!ElementsShown)
    {
      TextCell.Visible = true;
      ImageCell.Visible = true;
      ElementsShown = true;
    }
  }
  #endregion

  #region ** IImageLayout
  Size IImageLayout.ImageSize
  {
    get
    {
      // Before ShowElements the layout gets the element's own ImageSize; afterwards it gets
      // NotSetSize, so menu rows ignore the setting, just as the alignment and scaling getters
      // below fall back to MiddleCenter and Scale.
      if (!ElementsShown)
        return ImageSize;
      return InputUtil.NotSetSize;
    }
  }

  InputImageAlignment IImageLayout.ImageAlignment
  {
    get
    {
      if (!ElementsShown)
        return ImageAlignment;
      return InputImageAlignment.MiddleCenter;
    }
  }

  InputImageScaling IImageLayout.ImageScaling
  {
    get
    {
      if (!ElementsShown)
        return ImageScaling;
      return InputImageScaling.Scale;
    }
  }
  #endregion

  #region **internal properties
  internal int Index
  {
    get
    {
      return _id;
    }
    set
    {
      _id = value;
    }
  }

  internal string Text
  {
    get
    {
      return Label.Text;
    }
    set
    {
      Label.Text = value;
      // In button mode an empty string hides the text cell. The value must be non-null, since its
      // Length is read.
      if (!ElementsShown)
        TextCell.Visible = value.Length > 0;
      SetDirty();
    }
  }

  internal Image Picture
  {
    get { return PictureElement.Image; }
    set
    {
      // Assigning the image already shown does nothing, so SetDirty is not repeated.
      if (PictureElement.Image != value)
      {
        PictureElement.Image = value;
        if (!ElementsShown)
          ImageCell.Visible = value != null;
        SetDirty();
      }
    }
  }

  internal Image BackgroundImage
  {
    get { return _subMenuImage; }
    set
    {
      if (_subMenuImage != value)
      {
        _subMenuImage = value;
        // Changing this does not set Picture directly; ApplyStyle derives Picture from it and the
        // glyph settings.
        ReapplyTheme();
      }
    }
  }

  internal int GlyphIndex
  {
    get
    {
      return _glyphIndex;
    }
    set
    {
      if (value != _glyphIndex)
      {
        // A non-negative index clears the name; assigning a negative index leaves the name
        // unchanged.
        if (value >= 0)
          _glyphName = string.Empty;
        _glyphIndex = value;
        ReapplyTheme();
      }
    }
  }

  internal string GlyphName
  {
    get
    {
      return _glyphName;
    }
    set
    {
      if (value != _glyphName)
      {
        // A non-empty name resets the index to -1. The value must be non-null, since its Length is
        // read.
        if (value.Length > 0)
          _glyphIndex = -1;
        _glyphName = value;
        ReapplyTheme();
      }
    }
  }

  internal Size ImageSize
  {
    get
    {
      return _imageSize;
    }
    set
    {
      if (_imageSize.Width != value.Width || _imageSize.Height != value.Height)
      {
        _imageSize = value;
        ReapplyTheme();
      }
        
    }
  }

  internal InputImageAlignment ImageAlignment
  {
    get
    {
      return _imageAlignment;
    }
    set
    {
      if (_imageAlignment != value)
      {
        _imageAlignment = value;
        ReapplyTheme();
      }
    }
  }

  internal InputImageScaling ImageScaling
  {
    get
    {
      return _imageScaling;
    }
    set
    {
      if (_imageScaling != value)
      {
        _imageScaling = value;
        ReapplyTheme();
      }
    }
  }

  internal InputMenu Menu
  {
    get { return (InputMenu)InputComponent; }
  }

  internal override bool IsOutside
  {
    get { return ElementsShown; }
  }

  internal ComboDropPanel OwnerElement
  {
    // These casts match the types that CreateDropDown and CreatePopupForm below return.
    get { return (ComboDropPanel)DropPanel; }
  }

  internal DropDownNavigator DetailHost
  {
    get { return (DropDownNavigator)PopupForm; }
  }
  #endregion

  #region ** helpers
  internal override ContentPanel CreateDropDownElement()
  {
    return new MenuItemAdapter(this);
  }

  internal override DropDownBase CreateDropDown()
  {
    return new ComboDropPanel(this);
  }

  internal override PopupFormBase CreatePopupForm()
  {
    return new DropDownNavigator(this);
  }
  #endregion

  #region ** style
  /// <summary>
  /// Maps each known style name to state-dependent brushes, colors or glyphs and returns false for
  /// any other name, leaving that style untouched.
  /// </summary>
  protected override bool UpdateStyle(DynamicStyle style, Element element)
  {
    InputStyle istyle = ((InputPanelStyleBuilder)style.Owner).CurrentStyle;
    StyleColorSet cset = istyle.ColorSet;
    string name = style.Name;
    // Hover and the drop-down's keys make the drop-down element hot, not this one.
    bool hot = DropDownElement.IsHot;
    switch (name)
    {
      case "MenuDockPanel":
        style.Border = new Thickness(1, 1, 1, 1);
        // For the border and text cases the order of precedence is pressed, then hot, then
        // enabled, then disabled.
        if (Pressed)
        {
          style.BorderBrush = cset.GetBrush(StyleColor.ButtonPressedBorder);
          style.BackBrushProvider = istyle.BrushSet.GetBrushProvider(StyleBrush.ButtonPressed);
        }
        else if (hot)
        {
          style.BorderBrush = cset.GetBrush(StyleColor.ButtonHotBorder);
          style.BackBrushProvider = istyle.BrushSet.GetBrushProvider(StyleBrush.ButtonHot);
        }
        else if (IsEnabled)
        {
          style.BorderBrush = cset.GetBrush(StyleColor.ButtonBorder);
          style.BackBrushProvider = istyle.BrushSet.GetBrushProvider(StyleBrush.Button);
        }
        else
        {
          style.BorderBrush = cset.GetBrush(StyleColor.ButtonDisabledBorder);
          style.BackBrushProvider = istyle.BrushSet.GetBrushProvider(StyleBrush.ButtonDisabled);
        }
        break;
      case "MenuItem":
        // When the item is neither pressed nor hot, the MenuItem back brush keeps whatever value
        // it already had.
        if (Pressed)
          style.BackBrushProvider = istyle.BrushSet.GetBrushProvider(StyleBrush.MenuPressed);
        else if (hot)
          style.BackBrushProvider = istyle.BrushSet.GetBrushProvider(StyleBrush.MenuHot);
        break;
      case "NormalText":
        if (Pressed)
          style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cset[StyleColor.ButtonPressedText]);
        else if (hot)
          style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cset[StyleColor.ButtonHotText]);
        else if (IsEnabled)
          style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cset[StyleColor.ButtonText]);
        else
          style.ForeColor = cset[StyleColor.ButtonDisabledText];
        break;
      case "MenuText":
        if (Pressed)
          style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cset[StyleColor.MenuPressedText]);
        else if (hot)
          style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cset[StyleColor.MenuHotText]);
        else if (IsEnabled)
          style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cset[StyleColor.MenuText]);
        else
          style.ForeColor = cset[StyleColor.MenuDisabledText];
        break;
      case "DropDownArrow":
        StyleColor color;
        // For arrows the disabled check comes before hot, so a hot but disabled item gets the
        // disabled arrow, whereas in the border and text cases hot takes precedence over disabled.
        if (Pressed)
          color = StyleColor.DropDownArrowPressed;
        else if (!IsEnabled)
          color = StyleColor.DropDownArrowDisabled;
        else if (hot)
          color = StyleColor.DropDownArrowHot;
        else
          color = StyleColor.DropDownArrow;
        // The last argument is false, so the down arrow is never mirrored, unlike the submenu
        // arrow below, which follows style.RightToLeft.
        style.BackImage = istyle.GlyphSet.GetColored(StyleGlyph.SmallArrowDown, cset[color], false);
        break;
      case "SubmenuArrowElement":
        StyleColor arrowColor;
        if (Pressed)
          arrowColor = StyleColor.PressedSubmenuArrow;
        else if (!IsEnabled)
          arrowColor = StyleColor.DisabledSubmenuArrow;
        else if (hot)
          arrowColor = StyleColor.HotSubmenuArrow;
        else
          arrowColor = StyleColor.SubmenuArrow;
        style.BackImage = istyle.GlyphSet.GetColored(StyleGlyph.SubmenuArrow, cset[arrowColor], style.RightToLeft);
        break;
      default:
        return false;
    }
    return true;
  }

  internal override void ApplyStyle(InputPanelStyleBuilder builder)
  {
    // Picture is rebuilt on every pass from BackgroundImage and the glyph settings, so a value
    // assigned to Picture directly lasts only until the next style pass.
    ResetStyle();
    InputStyle style = builder.CurrentStyle;
    Picture = ResolveImage(BackgroundImage, GlyphIndex, GlyphName);
    StyleFactory factory = InputComponent.StyleFactory;
    // Menu mode switches to fixed visibility, shrinks the picture to small size, and sizes the
    // image cell as a builder-scaled 16x16 box grown by the cell style.
    if (IsMenuItem)
    {
      ShowElements();
      Picture = InputUtil.ScaleImageToSmall(Picture);
      Style = builder[XCoreStyles.SpreadContents];
      DropDownElement.Style = builder[XMenuStyles.MenuItem];
      Root.Style = builder[XCoreStyles.SpreadContents];
      ImageCell.Style = builder[XMenuStyles.MenuImageCell];
      ImageCell.Size = ImageCell.Style.Inflate(builder.ScaledSize(16, 16));
      TextCell.Style = builder[XMenuStyles.MenuLabelCell];
      ArrowCell.Style = builder[XMenuStyles.SubmenuArrowCell];
      ArrowElement.Style = builder[XMenuStyles.SubmenuArrowElement];
      ArrowElement.Size = builder.ScaleSize(style.GlyphSet.GetSize(StyleGlyph.SubmenuArrow));
      Label.Style = factory.GetDerivedStyle(builder[XCoreStyles.MenuText], false);
    }
    else
    {
      // Button mode gives the dock panel the bordered button look from the MenuDockPanel case of
      // UpdateStyle and puts the small down arrow in the arrow cell.
      Style = factory.GetElementStyle(this, builder[XCoreStyles.SpreadContents]);
      DropDownElement.Style = builder[XCoreStyles.SpreadContents];
      Root.Style = builder[XElementStyles.MenuDockPanel];
      ImageCell.Style = builder[XElementStyles.MenuImageCell];
      TextCell.Style = builder[XElementStyles.MenuTextCell];
      ArrowCell.Style = builder[XElementStyles.MenuDropDownCell];
      ArrowElement.Style = builder[XCoreStyles.DropDownArrow];
      ArrowElement.Size =
        ArrowElement.Style.Inflate(builder.ScaleSize(style.GlyphSet.GetSize(StyleGlyph.SmallArrowDown)));
      Label.Style = factory.GetDerivedStyle(builder[XCoreStyles.NormalText], false);
    }
    PictureElement.ApplyImageStyle(builder);
  }

  internal override void DrawFocusRectangle(Graphics g, C1InputPanel panel)
  {
    // Only button mode draws a focus rectangle. It covers Root minus the arrow cell, is shifted
    // past the arrow when right-to-left, and is then shrunk by 2 on each side: for a 100x24 Root
    // with a 16-wide arrow cell, relative to Root it becomes 80x20 at (2,2), or at (18,2) when
    // right-to-left.
    if (!ElementsShown)
    {
      Rectangle rc = panel.GetBounds(Root);
      rc.Width -= ArrowCell.Width;
      if (RightToLeft)
        rc.Offset(ArrowCell.Width, 0);
      rc.Inflate(-2, -2);
      ControlPaint.DrawFocusRectangle(g, rc, Color.Black, Color.White);
    }
  }
  #endregion

  #region ** focus and keyboard
  public override void OnGotFocus(EventArgs e)
  {
    SetHot(true);
    base.OnGotFocus(e);
    C1InputPanel panel = HostControl as C1InputPanel;
    // Component focus events are skipped while the popup form has focus marked, and DoOnFocus is
    // also skipped while the panel reports HasLostFocus.
    if (PopupForm == null || !PopupForm.FocusMarked)
    {
      if (panel == null || !panel.HasLostFocus)
        InputComponent.DoOnFocus();
    }
  }

  public override void OnLostFocus(EventArgs e)
  {
    SetHot(false);
    if (PopupForm == null || !PopupForm.FocusMarked)
      InputComponent.DoOnLostFocus();
  }

  public override bool IsInputKey(Keys keyData)
  {
    // Treating Enter as an input key lets it reach OnKeyDown and HandleEnterKey.
    if (keyData == Keys.Enter)
      return true;
    return base.IsInputKey(keyData);
  }

  public override void OnKeyDown(KeyEventArgs e)
  {
    // The component's handlers run first; if they set Handled, the drop-down is not committed.
    InputComponent.DoOnKeyDown(e);
    if (!e.Handled)
      HandleEnterKey(e);
  }

  public override void OnKeyUp(KeyEventArgs e)
  {
    InputComponent.DoOnKeyUp(e);
    if (!e.Handled)
      HandleKeyUp(e);
  }

  public override void OnKeyPress(KeyPressEventArgs e)
  {
    InputComponent.DoOnKeyPress(e);
  }

  internal override void RefreshState()
  {
    base.RefreshState();
    Invalidate();
  }

  internal override void RefreshLayout()
  {
    base.RefreshLayout();
    Invalidate();
  }

  protected virtual void SetHot(bool hot)
  {
    // In menu mode the hot state is not changed by focus.
    if (!ElementsShown)
      DropDownElement.IsHot = hot;
  }

  protected virtual void HandleEnterKey(KeyEventArgs e)
  {
    // KeyData is compared exactly, so modified keys such as Shift+Enter do not match, and the
    // Alt+Down test likewise requires Alt and no other modifier.
    if (e.KeyData == Keys.Enter || e.KeyData == Keys.Space || e.KeyData == Keys.F4 ||
        e.KeyCode == Keys.Down && e.Modifiers == Keys.Alt)
    {
      DropDownElement.Commit();
      e.Handled = true;
    }
  }

  /// <summary>
  /// Empty hook for subclasses, called only for key-ups that the component leaves unhandled.
  /// </summary>
  protected virtual void HandleKeyUp(KeyEventArgs e)
  {
  }

  internal override bool IsMnemonicMatch(char charCode)
  {
    // Control.IsMnemonic matches the character that follows an ampersand in Text, ignoring case.
    return IsVisible && IsEnabled && Control.IsMnemonic(charCode, Text);
  }

  internal override bool ProcessMnemonic(char charCode)
  {
    // Once a mnemonic matches, it commits the drop-down element and always reports the key as
    // processed.
    DropDownElement.Commit();
    return true;
  }
  #endregion
}
#endregion

#region ** class MenuItemAdapter
internal class MenuItemAdapter : ContentPanel
{
  internal MenuItemAdapter(MenuItemElement element)
    : base(element)
  {
  }

  internal MenuItemElement Element
  {
    get { return (MenuItemElement)Source; }
  }

  internal override void Commit()
  {
    base.Commit();
    // After the base commit, a pressed item selects the first entry of its DropDownNavigator.
    if (Source.Pressed)
      Element.DetailHost.SelectFirst();
  }
}
#endregion
