using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// The root element of a <see cref="C1InputPanel"/>: it paints the panel's background,
    /// background image and border, holds the content (the laid-out component elements) in a
    /// scrollable panel, and shows scroll bars when the content does not fit.
    /// </summary>
    public class XInputPanel : Element
    {
        private const int WheelStep = 16;
        private const int SmoothSteps = 4;
        private static readonly Style NearStyle = new Style { HorizontalAlignment = Alignment.Near };

        private C1InputPanel _panel;
        private InputPanelStyleBuilder _styleBuilder;
        private InputScrollablePanel _scrollablePanel;
        private InputPanelLayout _layout;
        private ScrollBarElement _hScrollBar;
        private ScrollBarElement _vScrollBar;
        private ScrollBars _scrollBars = ScrollBars.Both;
        private bool _forceScrollBars;
        private Color _backColor = Color.Empty;
        private Color _foreColor = Color.Empty;
        private Color _borderColor = Color.Empty;
        private int _borderThickness;
        private Image _backgroundImage;
        private ImageLayout _backgroundImageLayout = ImageLayout.Tile;
        private bool _layingOut;
        private SolidBrush _borderBrush;

        internal XInputPanel(C1InputPanel panel)
        {
            _panel = panel;
            _styleBuilder = new InputPanelStyleBuilder(panel);
            _scrollablePanel = new InputScrollablePanel(this);
            _layout = new InputPanelLayout(this);
            _hScrollBar = new ScrollBarElement(this, Orientation.Horizontal);
            _vScrollBar = new ScrollBarElement(this, Orientation.Vertical);
            _hScrollBar.Visible = false;
            _vScrollBar.Visible = false;
            _scrollablePanel.Children.Add(_layout);
            Children.Add(_scrollablePanel);
            Children.Add(_vScrollBar);
            Children.Add(_hScrollBar);
            HitTestable = true;
            HostControl = panel;
        }

        #region Parts

        /// <summary>
        /// The panel this element is the root of.
        /// </summary>
        internal C1InputPanel InputPanel
        {
            get { return _panel; }
        }

        /// <summary>
        /// The builder of the panel's named styles.
        /// </summary>
        internal InputPanelStyleBuilder StyleBuilder
        {
            get { return _styleBuilder; }
        }

        /// <summary>
        /// The element that holds and lays out the component elements.
        /// </summary>
        internal InputPanelLayout ContentElement
        {
            get { return _layout; }
        }

        /// <summary>
        /// The scrolling viewport around the content.
        /// </summary>
        internal InputScrollablePanel ScrollablePanel
        {
            get { return _scrollablePanel; }
        }

        /// <summary>
        /// The horizontal scroll bar.
        /// </summary>
        internal ScrollBarElement ScrollBarHorizontal
        {
            get { return _hScrollBar; }
        }

        /// <summary>
        /// The vertical scroll bar.
        /// </summary>
        internal ScrollBarElement ScrollBarVertical
        {
            get { return _vScrollBar; }
        }

        #endregion

        #region Appearance

        /// <summary>
        /// Which scroll bars may appear when the content does not fit.
        /// </summary>
        internal ScrollBars ScrollBars
        {
            get { return _scrollBars; }
            set
            {
                if (_scrollBars != value)
                {
                    _scrollBars = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// The allowed scroll bars are shown even when the content fits.
        /// </summary>
        internal bool ForceScrollBars
        {
            get { return _forceScrollBars; }
            set
            {
                if (_forceScrollBars != value)
                {
                    _forceScrollBars = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// The background colour; empty takes the theme's panel brush.
        /// </summary>
        internal Color BackColor
        {
            get { return _backColor; }
            set
            {
                if (_backColor != value)
                {
                    _backColor = value;
                    // The back colour is only painted, so a repaint is enough here, while the fore
                    // colour marks the elements dirty.
                    Invalidate();
                    _panel.RaiseBackColorChanged();
                }
            }
        }

        /// <summary>
        /// The text colour; empty takes the theme's colours.
        /// </summary>
        internal Color ForeColor
        {
            get { return _foreColor; }
            set
            {
                if (_foreColor != value)
                {
                    _foreColor = value;
                    InputUtil.SetElementDirty(this);
                    _panel.RaiseForeColorChanged();
                }
            }
        }

        /// <summary>
        /// The image drawn over the background.
        /// </summary>
        internal Image BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                if (_backgroundImage != value)
                {
                    _backgroundImage = value;
                    Invalidate();
                    _panel.RaiseBackgroundImageChanged();
                }
            }
        }

        /// <summary>
        /// How the background image is laid out.
        /// </summary>
        internal ImageLayout BackgroundImageLayout
        {
            get { return _backgroundImageLayout; }
            set
            {
                if (_backgroundImageLayout != value)
                {
                    _backgroundImageLayout = value;
                    Invalidate();
                    _panel.RaiseBackgroundImageLayoutChanged();
                }
            }
        }

        /// <summary>
        /// The width of the border, in pixels before zoom (0: none).
        /// </summary>
        internal int BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                // A negative thickness is stored as 0, so no border is drawn.
                if (value < 0)
                {
                    value = 0;
                }
                if (_borderThickness != value)
                {
                    _borderThickness = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// The colour of the border; empty takes the theme's border colour.
        /// </summary>
        internal Color BorderColor
        {
            // An empty colour is what is stored; the getter falls back to the theme's border
            // colour, and the border brush is made from that value.
            get { return _borderColor.IsEmpty ? _panel.InputStyle.BorderColor : _borderColor; }
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// True when the theme gives checked check boxes and radio buttons a background of their
        /// own (the checked brush differs from the unchecked one), so the checked look overrides
        /// the hot and pressed ones.
        /// </summary>
        internal bool HasCheckedBackground
        {
            get
            {
                StyleBrushSet brushes = _panel.InputStyle.BrushSet;
                IBrushProvider check = brushes.GetBrushProvider(StyleBrush.CheckBox);
                IBrushProvider chk = brushes.GetBrushProvider(StyleBrush.CheckBoxChecked);
                // This is false when the theme lacks either brush.
                return chk != null && check != null && chk.GetBrushColor() != check.GetBrushColor();
            }
        }

        #endregion

        #region Styles and layout

        /// <summary>
        /// Builds the styles again when the panel's style or zoom changed, applies them to every
        /// component, lays the panel out and repaints it.
        /// </summary>
        internal void PerformLayout()
        {
            // Styles are rebuilt only when the panel marked its layout dirty or none have been
            // built yet; ordinary layouts reuse them.
            if (_panel.LayoutDirty || _styleBuilder.CurrentStyle == null)
            {
                ApplyStyles();
                _panel.LayoutDirty = false;
            }
            // ChildSpacing changes without the styles being built again.
            _layout.Style.ChildSpacing = _panel.ZoomSize(_panel.ChildSpacing);
            SetDirty();
            _panel.PerformElementLayout();
            _panel.RaiseLayoutCompleted();
        }

        private void ApplyStyles()
        {
            _styleBuilder.BuildStyles();
            Style = _styleBuilder[XElementStyles.InputPanel];
            // The clone matters because PerformLayout writes ChildSpacing into this style on every
            // layout; without it, that value would be written into the builder's shared named
            // style.
            Style inner = _styleBuilder[XElementStyles.InnerPanel].Clone();
            _layout.Style = inner;
            // LayoutChildren sets this style again on every layout, to NearStyle while the panel
            // is auto-sized.
            _scrollablePanel.Style = null;
            _hScrollBar.ApplyStyle(_styleBuilder);
            _vScrollBar.ApplyStyle(_styleBuilder);
            foreach (InputComponent component in _panel.Items)
            {
                XInputElement element = component.XInputElement;
                if (element != null)
                {
                    element.ApplyStyle(_styleBuilder);
                }
            }
            InputUtil.SetElementDirty(this);
        }

        /// <summary>
        /// Gives the panel its theme colours, the panel's own colours, padding and border.
        /// </summary>
        protected override bool UpdateStyle(DynamicStyle style, Element element)
        {
            // Before the styles are first built, CurrentStyle is null and the panel's own
            // InputStyle is used.
            InputStyle inputStyle = _styleBuilder.CurrentStyle ?? _panel.InputStyle;
            StyleColorSet colors = inputStyle.ColorSet;
            StyleBrushSet brushes = inputStyle.BrushSet;
            switch (style.Name)
            {
                case "InputPanel":
                    if (_backColor.IsEmpty)
                    {
                        style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.Panel);
                    }
                    else
                    {
                        style.BackColor = _backColor;
                    }
                    if (!_foreColor.IsEmpty)
                    {
                        style.ForeColor = _foreColor;
                    }
                    style.Padding = _panel.ZoomThickness(_panel.Padding.Left, _panel.Padding.Top, _panel.Padding.Right, _panel.Padding.Bottom);
                    if (_borderThickness > 0)
                    {
                        style.Border = new Thickness(_panel.Zoom(_borderThickness));
                        Color borderColor = BorderColor;
                        // The border brush is made again only when the colour changes; the old
                        // brush is disposed first, and Release disposes the last one.
                        if (_borderBrush == null || _borderBrush.Color != borderColor)
                        {
                            if (_borderBrush != null)
                            {
                                _borderBrush.Dispose();
                            }
                            _borderBrush = new SolidBrush(borderColor);
                        }
                        style.BorderBrush = _borderBrush;
                    }
                    if (_backgroundImage != null)
                    {
                        style.BackImage = _backgroundImage;
                        style.BackImageScaling = ToScaling(_backgroundImageLayout);
                        // Only Center centres the image; every other layout anchors it at the top
                        // left.
                        style.BackImageAlignment = _backgroundImageLayout == ImageLayout.Center ? ImageAlignment.MiddleCenter : ImageAlignment.TopLeft;
                    }
                    style.RightToLeft = _panel.IsRightToLeft;
                    return true;
                case "VScrollBar":
                case "HScrollBar":
                case "VScrollBarPage":
                case "HScrollBarPage":
                    style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.ScrollBarTrack);
                    return true;
                case "VScrollBarThumb":
                case "HScrollBarThumb":
                    style.Border = new Thickness(1);
                    if (element.IsPressed)
                    {
                        style.BorderBrush = colors.GetBrush(StyleColor.ScrollBarThumbPressedBorder);
                        style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.ScrollBarThumbPressed);
                    }
                    else if (element.IsHot)
                    {
                        style.BorderBrush = colors.GetBrush(StyleColor.ScrollBarThumbHotBorder);
                        style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.ScrollBarThumbHot);
                    }
                    else
                    {
                        style.BorderBrush = colors.GetBrush(StyleColor.ScrollBarThumbBorder);
                        style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.ScrollBarThumb);
                    }
                    return true;
                case "VScrollBarButton":
                case "HScrollBarButton":
                    style.Border = new Thickness(1);
                    if (!element.IsEnabled)
                    {
                        style.BorderBrush = colors.GetBrush(StyleColor.ScrollBarButtonDisabledBorder);
                        style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.ScrollBarButtonDisabled);
                    }
                    else if (element.IsPressed)
                    {
                        style.BorderBrush = colors.GetBrush(StyleColor.ScrollBarButtonPressedBorder);
                        style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.ScrollBarButtonPressed);
                    }
                    else if (element.IsHot)
                    {
                        style.BorderBrush = colors.GetBrush(StyleColor.ScrollBarButtonHotBorder);
                        style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.ScrollBarButtonHot);
                    }
                    else
                    {
                        style.BorderBrush = colors.GetBrush(StyleColor.ScrollBarButtonBorder);
                        style.BackBrushProvider = brushes.GetBrushProvider(StyleBrush.ScrollBarButton);
                    }
                    return true;
                case "VScrollArrow":
                case "HScrollArrow":
                    {
                        ScrollBarElement.ArrowElement arrow = element as ScrollBarElement.ArrowElement;
                        // An element that is not an ArrowElement is drawn with the down arrow.
                        StyleGlyph glyph = arrow == null ? StyleGlyph.ArrowDown : arrow.Glyph;
                        Color color = colors[element.IsEnabled ? StyleColor.ScrollBarArrow : StyleColor.ScrollBarArrowDisabled];
                        style.BackImage = inputStyle.GlyphSet.GetColored(glyph, color, false);
                        return true;
                    }
            }
            return false;
        }

        private static ImageScaling ToScaling(ImageLayout layout)
        {
            switch (layout)
            {
                case ImageLayout.Stretch:
                    return ImageScaling.Stretch;
                case ImageLayout.Zoom:
                    return ImageScaling.Scale;
                case ImageLayout.Tile:
                    return ImageScaling.Tile;
                // Center and None are drawn clipped at the image's own size.
                default:
                    return ImageScaling.Clip;
            }
        }

        /// <summary>
        /// Lays the panel out (taking the host's element area when the host has not sized it
        /// yet); the children are placed by <see cref="LayoutChildren"/>.
        /// </summary>
        public override void Layout(Graphics g)
        {
            // Setting Size below can lead back into Layout; the flag makes such a nested call
            // return, and the finally block clears it even when layout throws.
            if (_layingOut)
            {
                return;
            }
            _layingOut = true;
            try
            {
                if (AutoWidth || AutoHeight)
                {
                    // An auto-sized panel takes the host's element area as its size before laying
                    // out.
                    Size = _panel.ElementArea.Size;
                }
                base.Layout(g);
            }
            finally
            {
                _layingOut = false;
            }
        }

        /// <summary>
        /// Places the viewport and decides which scroll bars are needed; the content is laid out
        /// again when a scroll bar appears or goes.
        /// </summary>
        protected override void LayoutChildren(Graphics g)
        {
            Rectangle view = ContentBounds;
            // An auto-sized panel takes the content's own size, so the content is not spread
            // over the view then.
            _scrollablePanel.Style = _panel.AutoSize ? NearStyle : null;
            // The system's vertical bar width is used as the thickness of both bars.
            int barSize = SystemInformation.VerticalScrollBarWidth;
            bool vertical = false;
            bool horizontal = false;
            // The passes clamp the scroll position to their own sizes; it is set back afterwards.
            Point scroll = _scrollablePanel.ScrollPosition;
            // At most three passes: showing one bar narrows or shortens the viewport, which can
            // make the content overflow in the other direction, and grid and flow panels reflow to
            // the new width. The loop stops as soon as a pass asks for the same bars it was laid
            // out with, and never runs more than three times, so bars that keep appearing and
            // going cannot loop forever.
            for (int pass = 0; pass < 3; pass++)
            {
                Rectangle port = view;
                if (vertical)
                {
                    port.Width -= barSize;
                }
                if (horizontal)
                {
                    port.Height -= barSize;
                }
                _vScrollBar.Visible = vertical;
                _hScrollBar.Visible = horizontal;
                // The viewport can be narrower than a scroll bar; its size is kept at zero or
                // more.
                _scrollablePanel.Bounds = new Rectangle(port.Location, new Size(Math.Max(0, port.Width), Math.Max(0, port.Height)));
                _layout.SetDirty(true);
                // Grid and flow panels take their width from the viewport, so they measure again.
                foreach (Element child in _layout.Children)
                {
                    XInputElement item = child as XInputElement;
                    if (item != null && item.IsLayoutPanel)
                        item.SetDirty(true, false);
                }
                _scrollablePanel.Layout(g);
                Size content = _scrollablePanel.ScrollSize;
                // An auto-sized panel grows to its content, so it never shows scroll bars, even
                // when they are forced.
                bool allowV = (_scrollBars & ScrollBars.Vertical) != 0 && !_panel.AutoSize;
                bool allowH = (_scrollBars & ScrollBars.Horizontal) != 0 && !_panel.AutoSize;
                bool needV = allowV && (_forceScrollBars || content.Height > port.Height);
                bool needH = allowH && (_forceScrollBars || content.Width > port.Width);
                if (needV == vertical && needH == horizontal)
                {
                    break;
                }
                vertical = needV;
                horizontal = needH;
            }
            _scrollablePanel.ScrollPosition = scroll;
            Rectangle sp = _scrollablePanel.Bounds;
            // The bars sit just right of and below the viewport. A hidden bar still gets bounds,
            // and their sizes leave the bottom-right corner uncovered.
            _vScrollBar.Bounds = new Rectangle(sp.Right, sp.Top, barSize, sp.Height);
            _hScrollBar.Bounds = new Rectangle(sp.Left, sp.Bottom, sp.Width, barSize);
            _vScrollBar.Layout(g);
            _hScrollBar.Layout(g);
            UpdateScrollBars();
        }

        /// <summary>
        /// Brings the scroll bars' range and position in line with the viewport.
        /// </summary>
        internal void UpdateScrollBars()
        {
            Size content = _scrollablePanel.ScrollSize;
            Rectangle port = _scrollablePanel.ContentBounds;
            Point pos = _scrollablePanel.ScrollPosition;
            // The scroll position is the content's offset, so it is zero or negative, while a bar
            // value counts up from zero; hence the negation. With content 500 high and a viewport
            // 200 high, Maximum is 300, and a ScrollPosition.Y of -120 gives a value of 120.
            _vScrollBar.SetRange(Math.Max(0, content.Height - port.Height), port.Height, -pos.Y);
            _hScrollBar.SetRange(Math.Max(0, content.Width - port.Width), port.Width, -pos.X);
        }

        /// <summary>
        /// Paints the panel, with the scroll bars brought in line with a scroll position set from
        /// outside (ScrollIntoView, the panel's ScrollPosition).
        /// </summary>
        public override void Render(Graphics g, Rectangle clip)
        {
            UpdateScrollBars();
            base.Render(g, clip);
        }

        /// <summary>
        /// Scrolls the content; with smooth scrolling the view moves there in a few repainted
        /// steps.
        /// </summary>
        internal void ScrollTo(Point position)
        {
            Point start = _scrollablePanel.ScrollPosition;
            // Painting the steps in between needs a window handle and a visible control; otherwise
            // the position is simply set.
            if (_scrollablePanel.SmoothScrolling && _panel.IsHandleCreated && _panel.Visible)
            {
                // The steps run from 1 to SmoothSteps - 1, and the exact target is set after the
                // loop. From Y 0 to -100 in 4 steps, the view shows -25, -50 and -75, each painted
                // at once by Update, and then -100.
                for (int i = 1; i < SmoothSteps; i++)
                {
                    _scrollablePanel.ScrollPosition = new Point(
                        start.X + (position.X - start.X) * i / SmoothSteps,
                        start.Y + (position.Y - start.Y) * i / SmoothSteps);
                    _panel.Update();
                }
            }
            _scrollablePanel.ScrollPosition = position;
            UpdateScrollBars();
        }

        /// <summary>
        /// The wheel scrolls the content vertically (horizontally when there is no vertical
        /// scroll bar).
        /// </summary>
        public override bool OnMouseWheel(MouseEventArgs e)
        {
            // MouseWheelScrollLines can be 0 or negative; those count as one line here.
            int lines = Math.Max(1, SystemInformation.MouseWheelScrollLines);
            // One wheel notch is 120 units of Delta. The integer division drops a partial notch,
            // so a device that reports smaller deltas gives 0 here. With Delta 120, 3 lines and
            // zoom 1, delta is -1 * 3 * 16 = -48, and ScrollPosition.Y grows by 48 towards 0,
            // which shows earlier content.
            int delta = -e.Delta / 120 * lines * _panel.Zoom(WheelStep);
            // A delta below one notch still moves one zoomed step in its own direction, so small
            // wheel input is not lost.
            if (delta == 0)
            {
                delta = e.Delta > 0 ? -_panel.Zoom(WheelStep) : _panel.Zoom(WheelStep);
            }
            Point pos = _scrollablePanel.ScrollPosition;
            // The wheel scrolls horizontally only when the horizontal bar is the only one shown.
            if (_vScrollBar.Visible || !_hScrollBar.Visible)
            {
                pos.Y -= delta;
            }
            else
            {
                pos.X -= delta;
            }
            Point before = _scrollablePanel.ScrollPosition;
            ScrollTo(pos);
            // This reports whether the wheel actually moved the content, so a wheel at the end of
            // the range returns false.
            return _scrollablePanel.ScrollPosition != before;
        }

        /// <summary>
        /// Lets go of the panel when it is disposed.
        /// </summary>
        internal void Release()
        {
            // Children are cleared and the host is dropped, so the panel is no longer held by this
            // element.
            Children.Clear();
            _scrollablePanel.Children.Clear();
            HostControl = null;
            if (_borderBrush != null)
            {
                _borderBrush.Dispose();
                _borderBrush = null;
            }
        }

        #endregion

        #region Nested elements

        /// <summary>
        /// The viewport of the panel's content.
        /// </summary>
        internal class InputScrollablePanel : C1.Framework.ScrollablePanel
        {
            private XInputPanel _owner;
            private bool _smoothScrolling;

            internal InputScrollablePanel(XInputPanel owner)
            {
                _owner = owner;
                HitTestable = true;
            }

            /// <summary>
            /// Scroll moves are shown in a few steps instead of at once.
            /// </summary>
            internal bool SmoothScrolling
            {
                get { return _smoothScrolling; }
                set { _smoothScrolling = value; }
            }

            public override bool OnMouseWheel(MouseEventArgs e)
            {
                return _owner.OnMouseWheel(e);
            }
        }

        /// <summary>
        /// A scroll bar drawn as elements: two arrow buttons, the track and the thumb.
        /// </summary>
        internal class ScrollBarElement : Element
        {
            private XInputPanel _owner;
            private Orientation _orientation;
            private RepeatButtonElement _less;
            private RepeatButtonElement _more;
            private Element _thumb;
            private int _maximum;
            private int _page;
            private int _value;
            private bool _dragging;
            private int _dragOffset;

            internal ScrollBarElement(XInputPanel owner, Orientation orientation)
            {
                _owner = owner;
                _orientation = orientation;
                bool vertical = orientation == Orientation.Vertical;
                _less = new RepeatButtonElement();
                _more = new RepeatButtonElement();
                _less.Children.Add(new ArrowElement(vertical ? StyleGlyph.ArrowUp : StyleGlyph.ArrowLeft));
                _more.Children.Add(new ArrowElement(vertical ? StyleGlyph.ArrowDown : StyleGlyph.ArrowRight));
                // An arrow click moves the content by one zoomed wheel step, not by a page.
                _less.Click += delegate { Step(-_owner.InputPanel.Zoom(WheelStep)); };
                _more.Click += delegate { Step(_owner.InputPanel.Zoom(WheelStep)); };
                _thumb = new ThumbElement();
                _thumb.HitTestable = true;
                Children.Add(_less);
                Children.Add(_more);
                Children.Add(_thumb);
                HitTestable = true;
            }

            /// <summary>
            /// The largest scroll position (the content size less the visible size).
            /// </summary>
            internal int Maximum
            {
                get { return _maximum; }
            }

            /// <summary>
            /// The current scroll position.
            /// </summary>
            internal int Value
            {
                get { return _value; }
            }

            internal void ApplyStyle(InputPanelStyleBuilder builder)
            {
                bool vertical = _orientation == Orientation.Vertical;
                Style = builder[vertical ? XDropDownStyles.VScrollBar : XDropDownStyles.HScrollBar];
                Style button = builder[vertical ? XDropDownStyles.VScrollBarButton : XDropDownStyles.HScrollBarButton];
                _less.Style = button;
                _more.Style = button;
                Style arrow = builder[vertical ? XDropDownStyles.VScrollArrow : XDropDownStyles.HScrollArrow];
                _less.Children[0].Style = arrow;
                _more.Children[0].Style = arrow;
                _thumb.Style = builder[vertical ? XDropDownStyles.VScrollBarThumb : XDropDownStyles.HScrollBarThumb];
            }

            internal void SetRange(int maximum, int page, int value)
            {
                maximum = Math.Max(0, maximum);
                // The page is at least 1, so maximum + page in PlaceThumb is never 0 once a range
                // has been set.
                page = Math.Max(1, page);
                value = Math.Max(0, Math.Min(value, maximum));
                // Render calls UpdateScrollBars on every paint, so nothing is re-placed when the
                // range and the position are unchanged.
                if (maximum == _maximum && page == _page && value == _value)
                {
                    return;
                }
                _maximum = maximum;
                _page = page;
                _value = value;
                // An arrow button is disabled at its end of the range.
                _less.Enabled = _value > 0;
                _more.Enabled = _value < _maximum;
                PlaceThumb();
            }

            protected override void LayoutChildren(Graphics g)
            {
                PlaceButtons();
                PlaceThumb();
            }

            private bool Vertical
            {
                get { return _orientation == Orientation.Vertical; }
            }

            private void PlaceButtons()
            {
                int w = Width;
                int h = Height;
                if (Vertical)
                {
                    _less.Bounds = new Rectangle(0, 0, w, w);
                    // In a bar shorter than two buttons, the second button starts right after the
                    // first one instead of overlapping it. With w 17 and h 20, h - w is 3, so the
                    // button is placed at 17.
                    _more.Bounds = new Rectangle(0, Math.Max(w, h - w), w, w);
                }
                else
                {
                    _less.Bounds = new Rectangle(0, 0, h, h);
                    _more.Bounds = new Rectangle(Math.Max(h, w - h), 0, h, h);
                }
                foreach (Element button in new Element[] { _less, _more })
                {
                    Element arrow = button.Children[0];
                    arrow.Bounds = new Rectangle(Point.Empty, button.Size);
                }
            }

            private Rectangle Track
            {
                get
                {
                    // The track is what remains between the two buttons; it is empty when the
                    // buttons take the whole bar.
                    return Vertical
                        ? new Rectangle(0, _less.Height, Width, Math.Max(0, Height - _less.Height - _more.Height))
                        : new Rectangle(_less.Width, 0, Math.Max(0, Width - _less.Width - _more.Width), Height);
                }
            }

            private void PlaceThumb()
            {
                Rectangle track = Track;
                int length = Vertical ? track.Height : track.Width;
                int total = _maximum + _page;
                // The thumb takes the viewport's share of the track, but is never shorter than 8
                // pixels (or the whole track when that is shorter). With a track of 100, page 200
                // and maximum 300, total is 500 and the thumb is 100 * 200 / 500 = 40; free is 60,
                // and a value of 150 puts it at 60 * 150 / 300 = 30. Before the first SetRange,
                // page and maximum are both 0, so the thumb fills the track.
                int thumb = total <= 0 ? length : Math.Max(Math.Min(8, length), length * _page / total);
                int free = length - thumb;
                int offset = _maximum <= 0 ? 0 : free * _value / _maximum;
                // The thumb is hidden when there is nothing to scroll or no room for it on the
                // track.
                _thumb.Visible = _maximum > 0 && length > 0;
                Rectangle bounds = Vertical
                    ? new Rectangle(track.X, track.Y + offset, track.Width, thumb)
                    : new Rectangle(track.X + offset, track.Y, thumb, track.Height);
                if (_thumb.Bounds != bounds || _thumb.AutoWidth || _thumb.AutoHeight)
                {
                    _thumb.Bounds = bounds;
                }
            }

            private void Step(int delta)
            {
                Point pos = _owner.ScrollablePanel.ScrollPosition;
                if (Vertical)
                {
                    pos.Y -= delta;
                }
                else
                {
                    pos.X -= delta;
                }
                _owner.ScrollTo(pos);
            }

            private void ScrollToValue(int value)
            {
                Point pos = _owner.ScrollablePanel.ScrollPosition;
                if (Vertical)
                {
                    pos.Y = -value;
                }
                else
                {
                    pos.X = -value;
                }
                // A drag sets the position directly, without smooth steps, so the thumb follows
                // the pointer.
                _owner.ScrollablePanel.ScrollPosition = pos;
                _owner.UpdateScrollBars();
            }

            private int Along(Point p)
            {
                Rectangle bounds = GetBounds(null);
                return Vertical ? p.Y - bounds.Y : p.X - bounds.X;
            }

            public override void OnMouseDown(MouseEventArgs e)
            {
                if (e.Button != MouseButtons.Left)
                {
                    return;
                }
                int at = Along(e.Location);
                Rectangle thumb = _thumb.Bounds;
                int start = Vertical ? thumb.Top : thumb.Left;
                int end = Vertical ? thumb.Bottom : thumb.Right;
                // A press on the thumb starts a drag. _dragOffset keeps the grab point inside the
                // thumb, so the thumb does not jump to the pointer. A press on the track before or
                // after the thumb moves by one page.
                if (_thumb.Visible && at >= start && at < end)
                {
                    _dragging = true;
                    _dragOffset = at - start;
                    _thumb.IsPressed = true;
                }
                else if (_thumb.Visible && at < start)
                {
                    // Step subtracts its delta from the position, so a negative page moves towards
                    // the start of the content.
                    Step(-_page);
                }
                else if (_thumb.Visible && at >= end)
                {
                    Step(_page);
                }
            }

            public override void OnMouseMove(MouseEventArgs e)
            {
                if (!_dragging)
                {
                    return;
                }
                Rectangle track = Track;
                int length = Vertical ? track.Height : track.Width;
                int thumb = Vertical ? _thumb.Height : _thumb.Width;
                int free = length - thumb;
                // When the thumb fills the track there is nothing to drag, and this also keeps the
                // division below from dividing by zero.
                if (free <= 0)
                {
                    return;
                }
                int offset = Along(e.Location) - _dragOffset - (Vertical ? track.Y : track.X);
                offset = Math.Max(0, Math.Min(free, offset));
                // This is the inverse of PlaceThumb: an offset of 30 out of 60 free pixels with a
                // maximum of 300 gives a value of 150.
                ScrollToValue(_maximum * offset / free);
            }

            public override void OnMouseUp(MouseEventArgs e)
            {
                if (_dragging)
                {
                    _dragging = false;
                    _thumb.IsPressed = false;
                }
            }

            public override bool OnMouseWheel(MouseEventArgs e)
            {
                return _owner.OnMouseWheel(e);
            }

            /// <summary>
            /// The thumb: lit under the pointer, it hands presses and drags on to its bar.
            /// </summary>
            private class ThumbElement : Element
            {
                /// <summary>
                /// The thumb is hit-testable so that it can show its hot and pressed looks; the
                /// presses and drags themselves are handled by the bar.
                /// </summary>
                public override void OnMouseDown(MouseEventArgs e)
                {
                    Parent.OnMouseDown(e);
                }

                public override void OnMouseMove(MouseEventArgs e)
                {
                    Parent.OnMouseMove(e);
                }

                public override void OnMouseUp(MouseEventArgs e)
                {
                    Parent.OnMouseUp(e);
                }
            }

            /// <summary>
            /// The arrow glyph of a scroll button.
            /// </summary>
            internal class ArrowElement : Element
            {
                private StyleGlyph _glyph;

                internal ArrowElement(StyleGlyph glyph)
                {
                    _glyph = glyph;
                }

                internal StyleGlyph Glyph
                {
                    get { return _glyph; }
                }
            }
        }

        #endregion
    }
}
