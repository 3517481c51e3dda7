/*
 * Draws a group header row in an input panel: an outer row panel holds an inner row of three
 * cells, which are a collapse glyph, an optional image and the header text. Property setters store
 * their values in fields and call ReapplyTheme. ApplyStyle reads those fields to pick menu or
 * element styles, resolve the shown image and size the glyph, and UpdateStyle fills in the named
 * dynamic styles for glyph, text colour and background. A press and release inside the collapse
 * cell, or a double click, toggles Collapsed, which refreshes the panel layout and raises the
 * owner's change event.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// Acts as its own IBrushProvider for a custom back colour and as the IImageLayout handed to its
/// ImageStyleElement.
/// </summary>
internal class GroupHeaderElement : XInputElement, IImageLayout, IBrushProvider
{
    // flow outer, header inner, collapsing cell, collapse, image cell, image, text cell, text
    private RowPanel _flowOuterPanel;
    /// <summary>
    /// HeaderAlignment clears and rebuilds this panel's child order, so a new cell must be added
    /// both there and in Initialize.
    /// </summary>
    private RowPanel _headerInnerPanel;
    // button
    private RowPanel _cellCollapsingPanel;
    private ImageElement _imgCollapse;
    // image
    private RowPanel _cellImagePanel;
    private ImageStyleElement _imgElement;
    // text
    private RowPanel _cellTextPanel;
    private TextElement _txtText;
    // background
    private Brush _brBackground;
    // mouse
    private Point _ptMouseDown;
    /// <summary>
    /// Color.Empty means no custom background: no brush exists then, and the GroupHeaderOuter style
    /// falls back to the theme brush.
    /// </summary>
    private Color _clrBackground = Color.Empty;
    private HotkeyPrefix _enumHotkey = HotkeyPrefix.Show;

    private Size _szImage = InputUtil.NotSetSize;
    private InputImageAlignment _enumImagePos = InputImageAlignment.MiddleCenter;
    private InputImageScaling _enumViewMode = InputImageScaling.Scale;
    private HorizontalAlignment _enumTextAlign = HorizontalAlignment.Left;
    private Image _imgCollapseCustom;
    private bool _isCollapsible;
    private bool _isCollapsed;
    /// <summary>
    /// _imgCountOverride and _navigationHintOverride back ImageIndex and ImageKey, where -1 and the
    /// empty string mean unset; setting one of them to a used value clears the other, so at most
    /// one is in effect at a time.
    /// </summary>
    private int _imgCountOverride = -1;
    private string _navigationHintOverride = string.Empty;

    internal GroupHeaderElement(InputGroupHeader component)
        : base(component)
    {
    }

    /// <summary>
    /// Builds outer panel, inner panel, three cells and one child per cell; the order added here is
    /// the same glyph, image, text order that HeaderAlignment restores for Left and Center.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        // The header itself never takes focus.
        Focusable = false;

        // main panel
        _flowOuterPanel = new RowPanel();

        // header
        _headerInnerPanel = new RowPanel();

        // collapse cell
        _cellCollapsingPanel = new RowPanel();
        _imgCollapse = new ImageElement();

        // image cell
        _cellImagePanel = new RowPanel();
        // The image element is given this element, which supplies ImageSize, ImageAlignment and
        // ImageScaling through IImageLayout.
        _imgElement = new ImageStyleElement(this, false);

        // text cell
        _cellTextPanel = new RowPanel();
        _txtText = new TextElement { Text = string.Empty };

        // cell children
        _cellCollapsingPanel.Children.Add(_imgCollapse);
        _cellImagePanel.Children.Add(_imgElement);
        _cellTextPanel.Children.Add(_txtText);

        // add panel children
        _headerInnerPanel.Children.Add(_cellCollapsingPanel);
        _headerInnerPanel.Children.Add(_cellImagePanel);
        _headerInnerPanel.Children.Add(_cellTextPanel);

        // add to outer
        _flowOuterPanel.Children.Add(_headerInnerPanel);

        // Add to parent
        Children.Add(_flowOuterPanel);

        // default
        _cellCollapsingPanel.Visible = false;
        _cellImagePanel.Visible = false;
    }

    /// <summary>
    /// Disposes the brush that BackColor created and nulls it, so GetBrush returns null afterwards
    /// instead of a disposed brush.
    /// </summary>
    internal override void ReleaseResources()
    {
        if (_brBackground != null)
        {
            _brBackground.Dispose();
            _brBackground = null;
        }
    }

#region IBrushProvider

    /// <summary>
    /// The brush belongs to this element (BackColor creates and replaces it), so painting code must
    /// not dispose it after use.
    /// </summary>
    bool IBrushProvider.DisposeBrushAfterUse => false;

    /// <summary>
    /// The rectangle is ignored; the same solid brush is returned for any area.
    /// </summary>
    Brush IBrushProvider.GetBrush(Rectangle rect)
    {
        return _brBackground;
    }

    Color IBrushProvider.GetBrushColor()
    {
        return _clrBackground;
    }

#endregion

#region IImageLayout

    Size IImageLayout.ImageSize => ImageSize;

    InputImageAlignment IImageLayout.ImageAlignment => ImageAlignment;

    InputImageScaling IImageLayout.ImageScaling => ImageScaling;

#endregion

#region Public methods

    internal string HeaderText
    {
        get { return _txtText.Text; }
        set { _txtText.Text = value; }
    }

    /// <summary>
    /// ApplyStyle copies this value into the header text style, which is why a change triggers
    /// ReapplyTheme.
    /// </summary>
    internal HotkeyPrefix HotkeyPrefix
    {
        get { return _enumHotkey; }
        set
        {
            if (_enumHotkey != value)
            {
                _enumHotkey = value;
                // update items
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// Right puts the glyph cell after the text (image, text, glyph); Left and Center keep glyph,
    /// image, text. ApplyStyle also aligns the outer panel for any value other than Left.
    /// </summary>
    internal HorizontalAlignment HeaderAlignment
    {
        get { return _enumTextAlign; }
        set
        {
            if (_enumTextAlign != value)
            {
                _enumTextAlign = value;

                // reload children based on new align
                _headerInnerPanel.Children.Clear();

                if (value == HorizontalAlignment.Right)
                {
                    _headerInnerPanel.Children.Add(_cellImagePanel);
                    _headerInnerPanel.Children.Add(_cellTextPanel);
                    _headerInnerPanel.Children.Add(_cellCollapsingPanel);
                }
                else
                {
                    _headerInnerPanel.Children.Add(_cellCollapsingPanel);
                    _headerInnerPanel.Children.Add(_cellImagePanel);
                    _headerInnerPanel.Children.Add(_cellTextPanel);
                }

                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// A null image also hides the image cell. ApplyStyle overwrites this each time it runs with
    /// the image it resolves.
    /// </summary>
    internal Image CellImage
    {
        get { return _imgElement.Image; }
        set
        {
            _imgElement.Image = value;
            _cellImagePanel.Visible = value != null;
        }
    }

    /// <summary>
    /// ApplyStyle passes this value to ResolveImage together with ImageIndex and ImageKey, and the
    /// result becomes CellImage.
    /// </summary>
    internal Image BackgroundImage
    {
        get { return _imgCollapseCustom; }
        set
        {
            if (_imgCollapseCustom != value)
            {
                _imgCollapseCustom = value;
                // reload
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// A value of 0 or more clears ImageKey. For example, with ImageKey "a", setting ImageIndex to
    /// 2 leaves the key empty and the index 2.
    /// </summary>
    internal int ImageIndex
    {
        get { return _imgCountOverride; }
        set
        {
            if (value != _imgCountOverride)
            {
                if (value >= 0)
                {
                    _navigationHintOverride = string.Empty;
                }
                _imgCountOverride = value;
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// A non-empty key resets ImageIndex to -1. Setting an empty key clears only the key.
    /// </summary>
    internal string ImageKey
    {
        get { return _navigationHintOverride; }
        set
        {
            if (value != _navigationHintOverride)
            {
                if (value.Length > 0)
                {
                    _imgCountOverride = -1;
                }
                _navigationHintOverride = value;
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// Width and height are compared, so assigning an equal size does not call ReapplyTheme.
    /// </summary>
    internal Size ImageSize
    {
        get { return _szImage; }
        set
        {
            if (_szImage.Width != value.Width || _szImage.Height != value.Height)
            {
                _szImage = value;
                ReapplyTheme();
            }
        }
    }

    internal InputImageAlignment ImageAlignment
    {
        get { return _enumImagePos; }
        set
        {
            if (_enumImagePos != value)
            {
                _enumImagePos = value;
                ReapplyTheme();
            }
        }
    }

    internal InputImageScaling ImageScaling
    {
        get { return _enumViewMode; }
        set
        {
            if (_enumViewMode != value)
            {
                _enumViewMode = value;
                ReapplyTheme();
            }
        }
    }

    /// <summary>
    /// The old brush is disposed before the colour changes, and a new SolidBrush is made only for a
    /// non-empty colour. Setting Color.Empty therefore leaves no brush, and UpdateStyle uses the
    /// theme brush. The owner's BackColorChanged is raised after ReapplyTheme.
    /// </summary>
    internal Color BackColor
    {
        get { return _clrBackground; }
        set
        {
            if (_clrBackground != value)
            {
                if (_brBackground != null)
                {
                    _brBackground.Dispose();
                    _brBackground = null;
                }
                _clrBackground = value;
                // create brush
                if (!value.IsEmpty)
                {
                    _brBackground = new SolidBrush(value);
                }
                // update
                ReapplyTheme();
                OwnerHeader.RaiseBackColorChanged();
            }
        }
    }

    /// <summary>
    /// Only the glyph cell's visibility follows this value. ApplyStyle forces the field back to
    /// false for headers in a menu or drop-down.
    /// </summary>
    internal bool Collapsible
    {
        get { return _isCollapsible; }
        set
        {
            if (_isCollapsible != value)
            {
                _isCollapsible = value;
                _cellCollapsingPanel.Visible = value;
                ReapplyTheme();
            }
        }
    }

    internal bool Collapsed
    {
        get { return _isCollapsed; }
        set
        {
            if (_isCollapsed != value)
            {
                _isCollapsed = value;
                // Without a panel, only the field and the owner's event change.
                var panel = InputComponent.InputPanel;
                if (panel != null)
                {
                    if (value)
                    {
                        // Focus is cleared only when collapsing, and before RefreshLayout;
                        // expanding leaves focus as it is.
                        panel.Focus((Element)null);
                    }
                    panel.RefreshLayout();
                }
                OwnerHeader.RaiseCollapsedChanged();
            }
        }
    }

#endregion

    /// <summary>
    /// -1 reports auto height. A set value goes straight to the outer panel.
    /// </summary>
    internal override int ElementHeight
    {
        get
        {
            return _flowOuterPanel.AutoHeight ? -1 : _flowOuterPanel.Height;
        }
        set { _flowOuterPanel.Height = value; }
    }

    internal override Element RootElement => _flowOuterPanel;

    /// <summary>
    /// Returns true for the four style names handled here and false for any other name.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        var inputStyle = ((InputPanelStyleBuilder)style.Owner).CurrentStyle;
        var colorSet = inputStyle.ColorSet;
        var name = style.Name;

        switch (name)
        {
            case "CollapsingGlyph":
                // Shows the expand glyph while collapsed and the collapse glyph while expanded, in
                // the disabled colour when the header is disabled.
                var glyph = _isCollapsed ? StyleGlyph.ExpandGroup : StyleGlyph.CollapseGroup;
                var glyphColor = IsEnabled ? StyleColor.HeaderGlyph : StyleColor.HeaderGlyphDisabled;
                style.BackImage = inputStyle.GlyphSet.GetColored(glyph, colorSet[glyphColor], style.RightToLeft);
                return true;
            case "HeaderText":
                if (IsEnabled)
                {
                    // Enabled text goes through AdjustForeColor; disabled text takes the theme
                    // colour unchanged.
                    style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(colorSet[StyleColor.HeaderText]);
                }
                else
                {
                    style.ForeColor = colorSet[StyleColor.HeaderDisabledText];
                }
                return true;
            case "MenuHeaderText":
                if (IsEnabled)
                {
                    style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(colorSet[StyleColor.MenuHeaderText]);
                }
                else
                {
                    style.ForeColor = colorSet[StyleColor.MenuDisabledText];
                }
                return true;
            case "GroupHeaderOuter":
                // A custom BackColor wins over the theme. InBar, set in ApplyStyle, picks the menu
                // header brush or the group header brush.
                if (_brBackground != null)
                {
                    style.BackBrushProvider = this;
                }
                else
                {
                    // group header background
                    style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(InBar ? StyleBrush.MenuHeader : StyleBrush.GroupHeader);
                }
                return true;
        }

        return false;
    }

    /// <summary>
    /// Resets the style, then applies either the menu style set or the element style set, then
    /// layers alignment, the collapse cell and the image cell on top.
    /// </summary>
    internal override void ApplyStyle(InputPanelStyleBuilder style)
    {
        ResetStyle();

        var inputStyle = style.CurrentStyle;

        // effective image
        CellImage = ResolveImage(BackgroundImage, ImageIndex, ImageKey);

        var factory = InputComponent.StyleFactory;

        // Headers in a menu or drop-down never collapse. The glyph cell is hidden and the field is
        // cleared directly, which bypasses the Collapsible setter and its ReapplyTheme.
        if (IsMenuItem || IsInDropDown)
        {
            InBar = true;
            _cellCollapsingPanel.Visible = false;
            _isCollapsible = false;
            // style
            Style = style[XMenuStyles.GroupHeader];
            _headerInnerPanel.Style = style[XMenuStyles.GroupHeaderInner];
            _cellTextPanel.Style = style[XMenuStyles.HeaderTextCell];
            var textStyle = factory.GetDerivedStyle(style[XCoreStyles.MenuHeaderText], true);
            // The hotkey prefix is set on the style returned by GetDerivedStyle, not on the style
            // table entry itself.
            textStyle.HotkeyPrefix = _enumHotkey;
            _txtText.Style = textStyle;
            _flowOuterPanel.Style = style[XMenuStyles.GroupHeaderOuter];
        }
        else
        {
            InBar = false;
            Style = factory.GetElementStyle(
                this,
                style[XCoreStyles.TopAlignedContents]);
            _headerInnerPanel.Style = style[XElementStyles.GroupHeaderInner];
            _cellTextPanel.Style = style[XElementStyles.HeaderTextCell];
            var textStyle = factory.GetDerivedStyle(style[XCoreStyles.HeaderText], true);
            textStyle.HotkeyPrefix = _enumHotkey;
            _txtText.Style = textStyle;
            _flowOuterPanel.Style = style[XElementStyles.GroupHeaderOuter];
        }

        // custom layout styling
        if (_enumTextAlign != HorizontalAlignment.Left)
        {
            var tempStyle = _flowOuterPanel.Style.Clone();
            tempStyle.HorizontalAlignment = _enumTextAlign == HorizontalAlignment.Right ? Alignment.Right : Alignment.Middle;
            _flowOuterPanel.Style = tempStyle;
        }

        // collapse cell
        if (_isCollapsible)
        {
            _cellCollapsingPanel.Style = style[XElementStyles.CollapsingCell];
            _imgCollapse.Style = style[XElementStyles.CollapsingGlyph];
            // The glyph size is the theme's CollapseGroup glyph size, scaled by the builder and
            // then inflated by the glyph style.
            _imgCollapse.Size = _imgCollapse.Style.Inflate(
                style.ScaleSize(
                    inputStyle.GlyphSet.GetSize(StyleGlyph.CollapseGroup)));
        }

        // image
        _cellImagePanel.Style = style[XCoreStyles.ImageCell];
        _imgElement.ApplyImageStyle(style);
    }

    public override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        // Stores the press point so that OnMouseUp can require the press and the release to fall
        // in the same cell.
        _ptMouseDown = e.Location;
    }

    public override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);

        // up in collapse area
        if (Collapsible)
        {
            var panel = InputComponent.InputPanel;
            if (panel != null)
            {
                var rect = panel.GetBounds(_cellCollapsingPanel);
                // A press that starts outside the glyph cell and ends inside it, or the reverse,
                // does not toggle.
                if (rect.Contains(_ptMouseDown) && rect.Contains(e.Location))
                {
                    Collapsed = !Collapsed;
                }
            }
        }

        // Resets the stored point so a later release does not reuse an old press location.
        _ptMouseDown = Point.Empty;
    }

    public override void OnClick(System.EventArgs e)
    {
        InputComponent.DoOnClick(true);
    }

    /// <summary>
    /// Toggles on a double click anywhere on the header, not only on the glyph cell.
    /// </summary>
    public override void OnDoubleClick(System.EventArgs e)
    {
        if (Collapsible)
        {
            Collapsed = !Collapsed; // state changed
        }
    }

    /// <summary>
    /// A collapsed, hidden or disabled header does not answer its mnemonic.
    /// </summary>
    internal override bool IsMnemonicMatch(char cMnemonic)
    {
        return IsEnabled && IsVisible && !Collapsed
            && Control.IsMnemonic(cMnemonic, HeaderText);
    }

    /// <summary>
    /// Scans only the siblings after this header, in order, and returns true at the first
    /// XInputElement whose TestKeyMatch(true) succeeds. A header not found in its parent returns
    /// false.
    /// </summary>
    internal override bool MatchesMnemonicInGroup(char cMnemonic)
    {
        var children = Parent.Children;
        var parentIndex = children.IndexOf(this);
        if (parentIndex >= 0)
        {
            parentIndex++;
            for (; parentIndex < children.Count; parentIndex++)
            {
                var child = children[parentIndex] as XInputElement;
                if (child != null && child.TestKeyMatch(true))
                {
                    return true;
                }
            }
        }

        return false;
    }

#region Private properties

    /// <summary>
    /// The constructor accepts only an InputGroupHeader and passes it to the base.
    /// </summary>
    private InputGroupHeader OwnerHeader
    {
        get { return (InputGroupHeader)InputComponent; }
    }

#endregion
}
