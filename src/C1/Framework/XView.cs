using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using C1.Win.SuperTooltip;

namespace C1.Framework
{
    /// <summary>
    /// Which sizes of the root element follow the size of its <see cref="XView"/>.
    /// </summary>
    [Flags]
    public enum AutoSizeElement
    {
        /// <summary>The root element keeps its own size (sized to its content, or fixed); the
        /// view scrolls when it is larger.</summary>
        None = 0,
        /// <summary>The root element is as wide as the view.</summary>
        Width = 1,
        /// <summary>The root element is as high as the view.</summary>
        Height = 2,
        /// <summary>The root element fills the view.</summary>
        Both = Width | Height,
    }

    /// <summary>
    /// The Windows Forms control that hosts a tree of elements: it paints its root
    /// <see cref="Element"/>, lays it out when the view or the tree changes, and feeds the
    /// elements with input. The mouse goes to the element under the pointer (which becomes hot),
    /// or to the element that was pressed while the button is held (<see cref="CapturedElement"/>);
    /// a press and release over the same element clicks it. The keyboard goes to the
    /// <see cref="FocusedElement"/>, and Tab moves the element focus when
    /// <see cref="HandleElementFocus"/> is on. The view also scrolls its root element when it is
    /// larger than the view, and shows the elements' tooltips.
    /// </summary>
    [ToolboxItem(false)]
    public class XView : Control
    {
        private const int ScrollStep = 16;

        private Element _element;
        private AutoSizeElement _autoSizeElement;
        private bool _layoutPending = true;
        private bool _paintSuspended;

        private Element _hovered;
        private Element _captured;
        private Element _pressed;
        private Element _focused;
        private bool _handleElementFocus;
        private bool _settingFocus;

        private Cursor _savedCursor;
        private bool _cursorOverridden;

        private bool _showToolTips;
        private C1SuperTooltipBase _innerTooltip;
        private C1SuperTooltipBase _superTooltip;
        private string _shownToolTip = string.Empty;

        private Point _scrollPosition;
        private ScrollBars _scrollBars = ScrollBars.None;
        private Size _scrollSize = Size.Empty;
        private bool _scrollTrack = true;
        private HScrollBar _hScrollBar;
        private VScrollBar _vScrollBar;

        private BorderStyle _borderStyle = BorderStyle.None;
        private Color _borderColor = SystemColors.ControlDark;
        private TextRenderingHint _textRenderingHint = TextRenderingHint.SystemDefault;

        public XView()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.Selectable, true);
            _innerTooltip = new C1SuperTooltipBase();
        }

        /// <summary>
        /// Releases the tooltip and detaches the root element.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_innerTooltip != null)
                {
                    _innerTooltip.SetToolTip(this, string.Empty);
                    _innerTooltip.Dispose();
                }
                if (_superTooltip != null)
                {
                    _superTooltip.SetToolTip(this, string.Empty);
                }
            }
            base.Dispose(disposing);
            if (disposing && _element != null)
            {
                _element.HostControl = null;
                _hovered = _captured = _pressed = _focused = null;
            }
        }

        #region Root element

        /// <summary>
        /// The root element the view hosts (the view becomes its <see cref="C1.Framework.Element.HostControl"/>).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Element Element
        {
            get { return _element; }
            set
            {
                if (_element == value)
                {
                    return;
                }
                if (_element != null)
                {
                    Focus((Element)null);
                    SetHovered(null);
                    _element.HostControl = null;
                }
                _captured = _pressed = null;
                _element = value;
                if (_element != null)
                {
                    _element.HostControl = this;
                    _element.RightToLeft = RightToLeft == RightToLeft.Yes;
                    _element.SetDirty();
                }
                _layoutPending = true;
                Invalidate();
            }
        }

        /// <summary>
        /// The root element takes the view's direction.
        /// </summary>
        protected override void OnRightToLeftChanged(EventArgs e)
        {
            base.OnRightToLeftChanged(e);
            if (_element != null)
            {
                _element.RightToLeft = RightToLeft == RightToLeft.Yes;
            }
        }

        /// <summary>
        /// Which sizes of the root element follow the view's size.
        /// </summary>
        [DefaultValue(AutoSizeElement.None)]
        public AutoSizeElement AutoSizeElement
        {
            get { return _autoSizeElement; }
            set
            {
                if (_autoSizeElement != value)
                {
                    _autoSizeElement = value;
                    RequestLayout();
                }
            }
        }

        /// <summary>
        /// The part of the client area where the root element is shown: inside the border and
        /// beside the visible scroll bars.
        /// </summary>
        internal Rectangle ElementArea
        {
            get
            {
                Rectangle r = ClientRectangle;
                int b = BorderWidth;
                r.Inflate(-b, -b);
                if (_vScrollBar != null && _vScrollBar.Visible)
                {
                    r.Width -= _vScrollBar.Width;
                }
                if (_hScrollBar != null && _hScrollBar.Visible)
                {
                    r.Height -= _hScrollBar.Height;
                }
                r.Width = Math.Max(0, r.Width);
                r.Height = Math.Max(0, r.Height);
                return r;
            }
        }

        /// <summary>
        /// While true, painting is held back; the view repaints as a whole when it is cleared.
        /// </summary>
        internal bool PaintSuspended
        {
            get { return _paintSuspended; }
            set
            {
                if (_paintSuspended != value)
                {
                    _paintSuspended = value;
                    if (!value)
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Lays the root element out now (sizing it to the view as <see cref="AutoSizeElement"/>
        /// says) and updates the scroll bars.
        /// </summary>
        internal void PerformElementLayout()
        {
            _layoutPending = true;
            if (_element == null)
            {
                return;
            }
            if (IsHandleCreated)
            {
                using (Graphics g = CreateGraphics())
                {
                    LayoutElement(g);
                }
            }
            else
            {
                LayoutElement(BasePanel.MeasureGraphics);
            }
            Invalidate();
        }

        private void EnsureLayout(Graphics g)
        {
            if (_element != null && (_layoutPending || _element.IsDirty))
            {
                LayoutElement(g);
            }
        }

        private void EnsureLayout()
        {
            if (_element != null && (_layoutPending || _element.IsDirty))
            {
                PerformElementLayout();
            }
        }

        private void LayoutElement(Graphics g)
        {
            _layoutPending = false;
            // A second pass is needed when showing or hiding a scroll bar changed the area.
            for (int pass = 0; pass < 3; pass++)
            {
                Rectangle area = ElementArea;
                if ((_autoSizeElement & AutoSizeElement.Width) != 0 && (_element.AutoWidth || _element.Width != area.Width))
                {
                    _element.Width = area.Width;
                }
                if ((_autoSizeElement & AutoSizeElement.Height) != 0 && (_element.AutoHeight || _element.Height != area.Height))
                {
                    _element.Height = area.Height;
                }
                _element.Layout(g);
                if (!UpdateScrollBars())
                {
                    break;
                }
            }
            SetScrollPosition(_scrollPosition);
        }

        #endregion

        #region Painting

        /// <summary>
        /// Paints the root element, and the border.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_paintSuspended)
            {
                return;
            }
            Graphics g = e.Graphics;
            g.TextRenderingHint = _textRenderingHint;
            if (_element != null)
            {
                EnsureLayout(g);
                Rectangle area = ElementArea;
                Region clip = g.Clip;
                g.SetClip(area, System.Drawing.Drawing2D.CombineMode.Intersect);
                _element.Render(g, Rectangle.Intersect(e.ClipRectangle, area));
                g.Clip = clip;
            }
            PaintBorder(g);
            base.OnPaint(e);
        }

        private void PaintBorder(Graphics g)
        {
            Rectangle r = ClientRectangle;
            switch (_borderStyle)
            {
                case BorderStyle.FixedSingle:
                    using (Pen pen = new Pen(_borderColor))
                    {
                        g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
                    }
                    break;
                case BorderStyle.Fixed3D:
                    ControlPaint.DrawBorder3D(g, r, Border3DStyle.Sunken);
                    break;
            }
            if (_hScrollBar != null && _hScrollBar.Visible && _vScrollBar != null && _vScrollBar.Visible)
            {
                // The corner between the two scroll bars.
                g.FillRectangle(SystemBrushes.Control, _vScrollBar.Left, _hScrollBar.Top, _vScrollBar.Width, _hScrollBar.Height);
            }
        }

        private int BorderWidth
        {
            get
            {
                switch (_borderStyle)
                {
                    case BorderStyle.FixedSingle: return 1;
                    case BorderStyle.Fixed3D: return 2;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// The border drawn around the view.
        /// </summary>
        [DefaultValue(BorderStyle.None)]
        public virtual BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                if (_borderStyle != value)
                {
                    _borderStyle = value;
                    RequestLayout();
                }
            }
        }

        /// <summary>
        /// Colour of the single-line border (<see cref="BorderStyle"/> FixedSingle).
        /// </summary>
        public virtual Color BorderColor
        {
            get { return _borderColor; }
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
        /// The quality of the text the elements draw.
        /// </summary>
        [DefaultValue(TextRenderingHint.SystemDefault)]
        public virtual TextRenderingHint TextRenderingHint
        {
            get { return _textRenderingHint; }
            set
            {
                if (_textRenderingHint != value)
                {
                    _textRenderingHint = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Repaints an element's area.
        /// </summary>
        public void Invalidate(Element element)
        {
            if (element != null)
            {
                Rectangle r = GetBounds(element);
                r.Inflate(1, 1);
                Invalidate(r);
            }
        }

        /// <summary>
        /// The bounds of an element in the view's client coordinates.
        /// </summary>
        public Rectangle GetBounds(Element element)
        {
            return element == null ? Rectangle.Empty : element.GetBounds(null);
        }

        #endregion

        #region Layout and scrolling

        /// <summary>
        /// Lays the root element out in the new size (at the next paint or hit test).
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RequestLayout();
        }

        /// <summary>
        /// Marks the root element for a layout at the next paint (or hit test) and repaints.
        /// </summary>
        private void RequestLayout()
        {
            _layoutPending = true;
            Invalidate();
        }

        /// <summary>
        /// Which scroll bars the view shows when its root element is larger than the view.
        /// </summary>
        [DefaultValue(ScrollBars.None)]
        public virtual ScrollBars ScrollBars
        {
            get { return _scrollBars; }
            set
            {
                if (_scrollBars != value)
                {
                    _scrollBars = value;
                    RequestLayout();
                }
            }
        }

        /// <summary>
        /// Size of the scrolled area; empty means the root element's size.
        /// </summary>
        public virtual Size ScrollSize
        {
            get { return _scrollSize; }
            set
            {
                if (_scrollSize != value)
                {
                    _scrollSize = value;
                    RequestLayout();
                }
            }
        }

        /// <summary>
        /// True when the content follows the scroll box while it is dragged; false scrolls only
        /// when it is released.
        /// </summary>
        [DefaultValue(true)]
        public virtual bool ScrollTrack
        {
            get { return _scrollTrack; }
            set { _scrollTrack = value; }
        }

        /// <summary>
        /// Offset of the root element from the top-left corner of the view: (0, 0) or negative as
        /// the content scrolls.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Point ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                EnsureLayout();
                SetScrollPosition(value);
            }
        }

        private Size ContentSize
        {
            get
            {
                if (!_scrollSize.IsEmpty)
                {
                    return _scrollSize;
                }
                return _element == null ? Size.Empty : _element.Size;
            }
        }

        private void SetScrollPosition(Point value)
        {
            Rectangle area = ElementArea;
            Size content = ContentSize;
            int minX = Math.Min(0, area.Width - content.Width);
            int minY = Math.Min(0, area.Height - content.Height);
            value.X = Math.Max(minX, Math.Min(0, value.X));
            value.Y = Math.Max(minY, Math.Min(0, value.Y));
            bool moved = value != _scrollPosition;
            _scrollPosition = value;
            if (_element != null)
            {
                _element.Location = new Point(area.X + value.X, area.Y + value.Y);
            }
            if (_hScrollBar != null && _hScrollBar.Visible)
            {
                _hScrollBar.Value = Math.Min(-value.X, Math.Max(0, _hScrollBar.Maximum - _hScrollBar.LargeChange + 1));
            }
            if (_vScrollBar != null && _vScrollBar.Visible)
            {
                _vScrollBar.Value = Math.Min(-value.Y, Math.Max(0, _vScrollBar.Maximum - _vScrollBar.LargeChange + 1));
            }
            if (moved)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Shows the scroll bars that the content needs; returns true when one was shown or
        /// hidden.
        /// </summary>
        private bool UpdateScrollBars()
        {
            Rectangle area = ElementArea;
            Size content = ContentSize;
            bool needH = (_scrollBars & ScrollBars.Horizontal) != 0 && content.Width > area.Width;
            bool needV = (_scrollBars & ScrollBars.Vertical) != 0 && content.Height > area.Height;
            bool changed = false;
            if (needH && _hScrollBar == null)
            {
                _hScrollBar = new HScrollBar();
                _hScrollBar.Visible = false;
                _hScrollBar.Scroll += OnScrollBarScroll;
                Controls.Add(_hScrollBar);
            }
            if (needV && _vScrollBar == null)
            {
                _vScrollBar = new VScrollBar();
                _vScrollBar.Visible = false;
                _vScrollBar.Scroll += OnScrollBarScroll;
                Controls.Add(_vScrollBar);
            }
            if (_hScrollBar != null && _hScrollBar.Visible != needH)
            {
                _hScrollBar.Visible = needH;
                changed = true;
            }
            if (_vScrollBar != null && _vScrollBar.Visible != needV)
            {
                _vScrollBar.Visible = needV;
                changed = true;
            }
            Rectangle client = ClientRectangle;
            int b = BorderWidth;
            client.Inflate(-b, -b);
            area = ElementArea;
            if (needH)
            {
                _hScrollBar.SetBounds(client.X, client.Bottom - _hScrollBar.Height, area.Width, _hScrollBar.Height);
                SetRange(_hScrollBar, content.Width, area.Width);
            }
            if (needV)
            {
                _vScrollBar.SetBounds(client.Right - _vScrollBar.Width, client.Y, _vScrollBar.Width, area.Height);
                SetRange(_vScrollBar, content.Height, area.Height);
            }
            return changed;
        }

        private static void SetRange(ScrollBar bar, int content, int page)
        {
            bar.Minimum = 0;
            bar.Maximum = Math.Max(0, content - 1);
            bar.LargeChange = Math.Max(1, page);
            bar.SmallChange = ScrollStep;
        }

        private void OnScrollBarScroll(object sender, ScrollEventArgs e)
        {
            if (e.Type == ScrollEventType.ThumbTrack && !_scrollTrack)
            {
                return;
            }
            if (sender == _hScrollBar)
            {
                SetScrollPosition(new Point(-e.NewValue, _scrollPosition.Y));
            }
            else
            {
                SetScrollPosition(new Point(_scrollPosition.X, -e.NewValue));
            }
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// The deepest hit-testable element under a point of the client area, or null.
        /// </summary>
        public Element HitTest(Point point)
        {
            EnsureLayout();
            if (_element == null || !ElementArea.Contains(point))
            {
                return null;
            }
            return _element.HitTest(point);
        }

        /// <summary>
        /// The element under the mouse pointer, or null.
        /// </summary>
        public Element HitTest()
        {
            return HitTest(PointToClient(Control.MousePosition));
        }

        private Element HitTestEnabled(Point point)
        {
            Element e = HitTest(point);
            return e != null && e.IsEnabled ? e : null;
        }

        #endregion

        #region Mouse

        /// <summary>
        /// The element the mouse is over (the hot element).
        /// </summary>
        [Browsable(false)]
        public Element HoveredElement
        {
            get { return _hovered; }
        }

        /// <summary>
        /// The element that gets the mouse input while the left button is held: the element that
        /// was pressed. Setting null releases it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Element CapturedElement
        {
            get { return _captured; }
            set { _captured = value; }
        }

        /// <summary>
        /// Makes an element the hot one: the old one gets OnMouseLeave, the new one becomes hot
        /// and gets OnMouseEnter.
        /// </summary>
        private void SetHovered(Element element)
        {
            if (_hovered == element)
            {
                return;
            }
            Element old = _hovered;
            _hovered = element;
            if (old != null)
            {
                old.OnMouseLeave(EventArgs.Empty);
            }
            if (element != null && _hovered == element)
            {
                element.IsHot = true;
                element.OnMouseEnter(EventArgs.Empty);
            }
            UpdateCursor();
            UpdateToolTip();
        }

        private void UpdateCursor()
        {
            Cursor cursor = null;
            for (Element e = _hovered; e != null && cursor == null; e = e.Parent)
            {
                if (e.Style != null)
                {
                    cursor = e.Style.Cursor;
                }
            }
            if (cursor != null)
            {
                if (!_cursorOverridden)
                {
                    _savedCursor = base.Cursor;
                    _cursorOverridden = true;
                }
                base.Cursor = cursor;
            }
            else if (_cursorOverridden)
            {
                _cursorOverridden = false;
                base.Cursor = _savedCursor;
            }
        }

        /// <summary>
        /// True when the mouse pointer is over the view (used to keep the hot element while the
        /// pointer moves onto a hosted child control).
        /// </summary>
        protected virtual bool IsMouseInsideXView()
        {
            return RectangleToScreen(ClientRectangle).Contains(Control.MousePosition);
        }

        /// <summary>
        /// Sends the move to the captured element, or tracks the hot element under the pointer
        /// and sends it the move.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_element == null || IsDisposed)
            {
                return;
            }
            if (_captured != null)
            {
                _captured.OnMouseMove(e);
                return;
            }
            SetHovered(HitTestEnabled(e.Location));
            if (_hovered != null)
            {
                _hovered.OnMouseMove(e);
            }
        }

        /// <summary>
        /// Presses the element under the pointer: it becomes hot, takes the focus when it (or an
        /// ancestor) is focusable, captures the mouse for a left press, and gets the press.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_element == null || IsDisposed)
            {
                return;
            }
            EffectiveTooltip.Hide();
            Element target = HitTestEnabled(e.Location);
            SetHovered(target);
            if (_handleElementFocus)
            {
                Element focusable = GetFocusable(target);
                if (focusable != null)
                {
                    Focus(focusable);
                }
                else if (CanFocus && !ContainsFocus)
                {
                    // A press beside the elements focuses the view without picking an element.
                    _settingFocus = _focused == null;
                    try
                    {
                        Focus();
                    }
                    finally
                    {
                        _settingFocus = false;
                    }
                }
            }
            if (target == null || IsDisposed)
            {
                return;
            }
            if (e.Button == MouseButtons.Left)
            {
                _captured = target;
                _pressed = target;
            }
            target.OnMouseDown(e);
        }

        /// <summary>
        /// Releases the mouse: the captured element (or the one under the pointer) gets the
        /// release, and the pressed element is clicked when the pointer is still over it.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_element == null || IsDisposed)
            {
                return;
            }
            Element hit = HitTestEnabled(e.Location);
            Element target = _captured ?? hit;
            Element pressed = null;
            if (e.Button == MouseButtons.Left)
            {
                pressed = _pressed;
                _captured = null;
                _pressed = null;
            }
            if (target != null)
            {
                target.OnMouseUp(e);
            }
            if (pressed != null && pressed == hit && !IsDisposed)
            {
                pressed.OnClick(EventArgs.Empty);
            }
            if (!IsDisposed)
            {
                SetHovered(HitTestEnabled(e.Location));
            }
        }

        /// <summary>
        /// Sends the double click to the element under the pointer.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (_element != null && !IsDisposed)
            {
                Element target = HitTestEnabled(PointToClient(Control.MousePosition));
                if (target != null)
                {
                    target.OnDoubleClick(e);
                }
            }
        }

        /// <summary>
        /// Clears the hot element when the pointer has really left the view.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_captured == null && !IsDisposed && !IsMouseInsideXView())
            {
                SetHovered(null);
            }
        }

        /// <summary>
        /// Offers the wheel to the element under the pointer and its ancestors, and scrolls the
        /// view vertically when none takes it.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (_element == null || IsDisposed)
            {
                return;
            }
            for (Element el = HitTestEnabled(e.Location); el != null; el = el.Parent)
            {
                if (el.OnMouseWheel(e))
                {
                    return;
                }
            }
            if (_vScrollBar != null && _vScrollBar.Visible)
            {
                SetScrollPosition(new Point(_scrollPosition.X, _scrollPosition.Y + e.Delta / 120 * ScrollStep * 3));
            }
        }

        #endregion

        #region Focus and keyboard

        /// <summary>
        /// True when the view moves the focus among its elements (mouse presses and Tab).
        /// </summary>
        [DefaultValue(false)]
        public bool HandleElementFocus
        {
            get { return _handleElementFocus; }
            set { _handleElementFocus = value; }
        }

        /// <summary>
        /// The element that has the focus in the view (it gets the keyboard input), or null.
        /// </summary>
        [Browsable(false)]
        public Element FocusedElement
        {
            get { return _focused; }
        }

        /// <summary>
        /// Moves the element focus to <paramref name="element"/> (null clears it). The old element
        /// is validated first (a cancelled validation keeps the focus) and gets OnLostFocus; the
        /// view takes the keyboard focus (from a hosted control too), then the new element gets
        /// OnGotFocus.
        /// </summary>
        public void Focus(Element element)
        {
            if (element == _focused)
            {
                return;
            }
            Element old = _focused;
            if (old != null && element != null)
            {
                CancelEventArgs ce = new CancelEventArgs();
                old.OnValidating(ce);
                if (ce.Cancel)
                {
                    return;
                }
                old.OnValidated(EventArgs.Empty);
            }
            _focused = null;
            if (old != null)
            {
                old.Focused = false;
                old.OnLostFocus(EventArgs.Empty);
            }
            if (element == null)
            {
                return;
            }
            if (!Focused && CanFocus)
            {
                _settingFocus = true;
                try
                {
                    Focus();
                }
                finally
                {
                    _settingFocus = false;
                }
            }
            _focused = element;
            element.Focused = true;
            element.OnGotFocus(EventArgs.Empty);
        }

        /// <summary>
        /// The element that takes the focus for a press on <paramref name="element"/>: the element
        /// itself or its nearest focusable ancestor.
        /// </summary>
        private static Element GetFocusable(Element element)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                if (e.Focusable && e.IsEnabled && e.IsVisible)
                {
                    return e;
                }
            }
            return null;
        }

        private void CollectTabStops(Element e, List<Element> list)
        {
            if (!e.Visible || !e.Enabled)
            {
                return;
            }
            if (e == _focused || (e.Focusable && e.TabStop))
            {
                list.Add(e);
            }
            if (e.HasChildren)
            {
                foreach (Element child in e.Children)
                {
                    CollectTabStops(child, list);
                }
            }
        }

        /// <summary>
        /// Moves the element focus to the next (or previous) focusable tab stop in tree order and
        /// scrolls it into view. Returns false when there is none left in that direction.
        /// </summary>
        internal bool SelectNextElement(bool forward)
        {
            if (_element == null)
            {
                return false;
            }
            List<Element> list = new List<Element>();
            CollectTabStops(_element, list);
            int i = _focused == null ? -1 : list.IndexOf(_focused);
            if (i < 0)
            {
                i = forward ? -1 : list.Count;
            }
            i += forward ? 1 : -1;
            while (i >= 0 && i < list.Count)
            {
                Element next = list[i];
                if (next != _focused)
                {
                    Focus(next);
                    ScrollablePanel scroller = next.GetParentOfType(typeof(ScrollablePanel)) as ScrollablePanel;
                    if (scroller != null && _focused == next)
                    {
                        scroller.ScrollIntoView(next);
                    }
                    return _focused == next;
                }
                i += forward ? 1 : -1;
            }
            return false;
        }

        /// <summary>
        /// Tab and Shift+Tab move the element focus while there is a next element; otherwise the
        /// key goes on to the form. An arrow key with Alt is no dialog key (Alt+Down opens a
        /// drop-down): it goes to the focused element.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (_handleElementFocus && (keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab)))
            {
                if (SelectNextElement(keyData == Keys.Tab))
                {
                    return true;
                }
                // Backward from a control hosted in the view the form would select the view, its
                // parent, which gives the focus straight back: the move starts at the view.
                if (keyData != Keys.Tab && ContainsFocus && !Focused && TopLevelControl != null
                    && TopLevelControl.SelectNextControl(this, false, true, true, true))
                {
                    return true;
                }
            }
            Keys code = keyData & Keys.KeyCode;
            if ((keyData & Keys.Alt) != 0 && (code == Keys.Up || code == Keys.Down))
            {
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// A key is an input key of the view when the focused element takes it.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (_focused != null && _focused.IsInputKey(keyData))
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Asked by a control hosted in the view for Tab, Shift+Tab, Enter and Escape: true when
        /// the key is handled as input by the elements rather than by the dialog processing (which
        /// moves the focus through <see cref="ProcessDialogKey"/> of the view).
        /// </summary>
        public virtual bool IsInputKey(Control ctl, Keys keyData)
        {
            return IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && _focused != null)
            {
                _focused.OnKeyDown(e);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!e.Handled && _focused != null)
            {
                _focused.OnKeyPress(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (!e.Handled && _focused != null)
            {
                _focused.OnKeyUp(e);
            }
        }

        /// <summary>
        /// Gives the focus back to the focused element, or, when there is none and the view
        /// handles the element focus, to the first (last with Shift) focusable element.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (_settingFocus || _element == null)
            {
                return;
            }
            if (_focused != null)
            {
                _focused.OnGotFocus(e);
                Invalidate(_focused);
            }
            else if (_handleElementFocus)
            {
                SelectNextElement((Control.ModifierKeys & Keys.Shift) == 0);
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate(_focused);
        }

        #endregion

        #region Tooltips

        /// <summary>
        /// True when the view shows the tooltip of the element under the pointer.
        /// </summary>
        [DefaultValue(false)]
        public bool ShowToolTips
        {
            get { return _showToolTips; }
            set
            {
                if (_showToolTips != value)
                {
                    _showToolTips = value;
                    UpdateToolTip();
                }
            }
        }

        /// <summary>
        /// The view's own tooltip.
        /// </summary>
        protected C1SuperTooltipBase InnerTooltip
        {
            get { return _innerTooltip; }
        }

        /// <summary>
        /// An external tooltip that replaces the inner one, or null.
        /// </summary>
        [DefaultValue(null)]
        public C1SuperTooltipBase SuperTooltip
        {
            get { return _superTooltip; }
            set
            {
                if (_superTooltip != value)
                {
                    C1SuperTooltipBase old = EffectiveTooltip;
                    old.SetToolTip(this, string.Empty);
                    _superTooltip = value;
                    _shownToolTip = string.Empty;
                    ResubscribeTooltip(old, EffectiveTooltip);
                    UpdateToolTip();
                }
            }
        }

        /// <summary>
        /// The tooltip in use: the external one when set, else the inner one.
        /// </summary>
        protected C1SuperTooltipBase EffectiveTooltip
        {
            get { return _superTooltip ?? _innerTooltip; }
        }

        /// <summary>
        /// Called when the tooltip in use changes, to move event handlers from the old one to the
        /// new one.
        /// </summary>
        protected virtual void ResubscribeTooltip(C1SuperTooltipBase oldTooltip, C1SuperTooltipBase newTooltip)
        {
        }

        /// <summary>
        /// Sets the tooltip text of a control: of the view itself (its root element's tooltip) or
        /// of a control it hosts.
        /// </summary>
        public virtual void SetToolTip(Control control, string text)
        {
            if (control == this && _element != null)
            {
                _element.ToolTipText = text;
                UpdateToolTip();
            }
            else
            {
                EffectiveTooltip.SetToolTip(control, text);
            }
        }

        /// <summary>
        /// Gets the tooltip text of a control (see <see cref="SetToolTip"/>).
        /// </summary>
        public virtual string GetToolTip(Control control)
        {
            if (control == this && _element != null)
            {
                return _element.ToolTipText;
            }
            return EffectiveTooltip.GetToolTip(control);
        }

        /// <summary>
        /// Gives the tooltip the text of the hot element (or of its nearest ancestor that has
        /// one); it shows it after its delay while the pointer stays.
        /// </summary>
        private void UpdateToolTip()
        {
            string text = string.Empty;
            if (_showToolTips)
            {
                for (Element e = _hovered ?? _element; e != null; e = e.Parent)
                {
                    string t = e.HoverToolTipText;
                    if (!string.IsNullOrEmpty(t))
                    {
                        text = t;
                        break;
                    }
                }
            }
            if (text != _shownToolTip)
            {
                _shownToolTip = text;
                EffectiveTooltip.SetToolTip(this, text);
            }
        }

        #endregion
    }
}
