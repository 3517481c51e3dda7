using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// A lightweight visual element: a node in a tree of elements that one host control paints
    /// and feeds with mouse and keyboard input. An element has a location relative to its
    /// parent's origin, a size (fixed, or sized to its content), a <see cref="Style"/> that
    /// decides its margins, border, padding, background, text and alignment, and state flags
    /// (visible, enabled, hot, pressed, dirty, ...).
    /// </summary>
    /// <remarks>
    /// Coordinates: <see cref="Location"/> and <see cref="Bounds"/> are relative to the parent's
    /// origin (the top-left corner of the parent's bounds, moved by the parent's scroll position
    /// when the parent scrolls); <see cref="ContentBounds"/> is relative to the element's own
    /// origin, so a panel places its children inside it. <see cref="GetBounds"/> returns the
    /// bounds relative to an ancestor, or to the root's space (the host control's client area)
    /// for null. <see cref="Render"/>, <see cref="HitTest(Point)"/> and the mouse handlers work in
    /// the root's space.
    /// </remarks>
    public class Element
    {
        /// <summary>
        /// State bits of an element. Several names stand for the same bit.
        /// </summary>
        [Flags]
        public enum ElementFlags
        {
            None = 0,
            /// <summary>The element is shown.</summary>
            Visible = 0x0001,
            /// <summary>The element takes input.</summary>
            Enabled = 0x0002,
            /// <summary>The enabled bit (its name as some callers test it for a change).</summary>
            Disabled = Enabled,
            /// <summary>The mouse is over the element (or the element shows as if it were).</summary>
            Hot = 0x0004,
            /// <summary>Same as <see cref="Hot"/>.</summary>
            IsHot = Hot,
            /// <summary>Same as <see cref="Hot"/>.</summary>
            MouseHover = Hot,
            /// <summary>Same as <see cref="Hot"/>.</summary>
            xMouseOver = Hot,
            /// <summary>The element is pressed.</summary>
            Pressed = 0x0008,
            /// <summary>Same as <see cref="Pressed"/>.</summary>
            IsPressed = Pressed,
            /// <summary>Same as <see cref="Pressed"/>.</summary>
            xPressed = Pressed,
            /// <summary>The element needs a new layout.</summary>
            Dirty = 0x0010,
            /// <summary>The width is measured from the content.</summary>
            AutoWidth = 0x0020,
            /// <summary>The height is measured from the content.</summary>
            AutoHeight = 0x0040,
            /// <summary>Both sizes are measured from the content.</summary>
            SizeToContent = AutoWidth | AutoHeight,
            /// <summary>The height comes from the row (the parent); it is not measured from the
            /// content even when the height is automatic.</summary>
            RowSized = 0x0080,
            /// <summary>The width comes from the column (the parent); it is not measured from
            /// the content even when the width is automatic.</summary>
            ColumnSized = 0x0100,
            /// <summary>The location has been set by the parent's layout.</summary>
            IsOffsetValid = 0x0200,
            /// <summary>The element can be found by hit testing.</summary>
            HitTestable = 0x0400,
            /// <summary>The element can take the focus.</summary>
            Focusable = 0x0800,
            /// <summary>The element takes part in Tab navigation.</summary>
            xTabStop = 0x1000,
            /// <summary>The element has the focus in its host.</summary>
            Focused = 0x2000,
        }

        private const ElementFlags DefaultFlags = ElementFlags.Visible | ElementFlags.Enabled
            | ElementFlags.SizeToContent | ElementFlags.Dirty | ElementFlags.xTabStop;

        private Element _parent;
        private ElementList _children;
        private Style _style;
        private ElementFlags _flags = DefaultFlags;
        private Rectangle _bounds;
        private Control _hostControl;
        private string _toolTipText = string.Empty;
        private bool? _rightToLeft;

        public Element()
        {
        }

        #region Tree

        /// <summary>
        /// The element that contains this one, or null for a root.
        /// </summary>
        public Element Parent
        {
            get { return _parent; }
        }

        internal void SetParent(Element parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// The child elements; adding an element to it makes this element its parent.
        /// </summary>
        public ElementList Children
        {
            get
            {
                if (_children == null)
                {
                    _children = new ElementList(this);
                }
                return _children;
            }
        }

        public bool HasChildren
        {
            get { return _children != null && _children.Count > 0; }
        }

        /// <summary>
        /// Called after a child has been added to <see cref="Children"/>.
        /// </summary>
        internal virtual void OnChildAdded(Element child)
        {
            SetDirty();
        }

        /// <summary>
        /// Called after a child has been removed from <see cref="Children"/>.
        /// </summary>
        internal virtual void OnChildRemoved(Element child)
        {
            SetDirty();
        }

        /// <summary>
        /// Returns the nearest element of the given type among this element and its ancestors.
        /// </summary>
        public Element GetParentOfType(Type type)
        {
            for (Element e = this; e != null; e = e._parent)
            {
                if (type.IsInstanceOfType(e))
                {
                    return e;
                }
            }
            return null;
        }

        /// <summary>
        /// The control that hosts and paints the tree. It is set on the root by the host and read
        /// up the parent chain.
        /// </summary>
        public Control HostControl
        {
            get
            {
                for (Element e = this; e != null; e = e._parent)
                {
                    if (e._hostControl != null)
                    {
                        return e._hostControl;
                    }
                }
                return null;
            }
            set { _hostControl = value; }
        }

        /// <summary>
        /// The host control, when it is an element view.
        /// </summary>
        internal XView HostView
        {
            get { return HostControl as XView; }
        }

        #endregion

        #region Flags

        /// <summary>
        /// True when all the given flags are set.
        /// </summary>
        public bool GetFlags(ElementFlags flags)
        {
            return (_flags & flags) == flags;
        }

        /// <summary>
        /// Sets or clears flags, raising <see cref="OnStateChanged"/> when they change; returns
        /// true when they changed.
        /// </summary>
        public bool SetFlags(ElementFlags flags, bool value)
        {
            return SetFlags(flags, value, true);
        }

        /// <summary>
        /// Sets or clears flags; <paramref name="notify"/> false changes them silently (no
        /// OnStateChanged, no repaint). Returns true when they changed.
        /// </summary>
        public bool SetFlags(ElementFlags flags, bool value, bool notify)
        {
            ElementFlags oldFlags = _flags;
            ElementFlags newFlags = value ? (oldFlags | flags) : (oldFlags & ~flags);
            if (newFlags == oldFlags)
            {
                return false;
            }
            _flags = newFlags;
            if (notify)
            {
                ElementFlags changed = oldFlags ^ newFlags;
                if ((changed & (ElementFlags.Visible | ElementFlags.SizeToContent | ElementFlags.RowSized | ElementFlags.ColumnSized)) != 0)
                {
                    SetDirty();
                }
                if ((changed & (ElementFlags.Enabled | ElementFlags.Hot | ElementFlags.Pressed | ElementFlags.Focused)) != 0)
                {
                    Invalidate();
                }
                if ((changed & ElementFlags.Visible) != 0)
                {
                    NotifyTreeVisibility();
                }
                OnStateChanged(oldFlags);
            }
            return true;
        }

        /// <summary>
        /// Tells this element and its descendants that whether they are shown may have changed
        /// (a Visible flag changed, or the element joined or left a tree).
        /// </summary>
        internal void NotifyTreeVisibility()
        {
            OnTreeVisibilityChanged();
            if (HasChildren)
            {
                foreach (Element child in _children)
                {
                    child.NotifyTreeVisibility();
                }
            }
        }

        /// <summary>
        /// Called when whether the element is shown may have changed.
        /// </summary>
        internal virtual void OnTreeVisibilityChanged()
        {
        }

        /// <summary>
        /// Called when the flags change, with their values before the change.
        /// </summary>
        protected virtual void OnStateChanged(ElementFlags oldFlags)
        {
        }

        /// <summary>
        /// The element is shown (its own setting; see <see cref="IsVisible"/>).
        /// </summary>
        public bool Visible
        {
            get { return GetFlags(ElementFlags.Visible); }
            set { SetFlags(ElementFlags.Visible, value); }
        }

        /// <summary>
        /// The element takes input (its own setting; see <see cref="IsEnabled"/>).
        /// </summary>
        public bool Enabled
        {
            get { return GetFlags(ElementFlags.Enabled); }
            set { SetFlags(ElementFlags.Enabled, value); }
        }

        /// <summary>
        /// True when the element and all its ancestors are visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                for (Element e = this; e != null; e = e._parent)
                {
                    if (!e.Visible)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// True when the element and all its ancestors are enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                for (Element e = this; e != null; e = e._parent)
                {
                    if (!e.Enabled)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public bool IsHot
        {
            get { return GetFlags(ElementFlags.Hot); }
            set { SetFlags(ElementFlags.Hot, value); }
        }

        public bool IsPressed
        {
            get { return GetFlags(ElementFlags.Pressed); }
            set { SetFlags(ElementFlags.Pressed, value); }
        }

        /// <summary>
        /// True while the element shows as pressed; an element with a drop-down can report its
        /// open state here.
        /// </summary>
        public virtual bool Pressed
        {
            get { return IsPressed; }
        }

        /// <summary>
        /// The element can be found by <see cref="HitTest(Point)"/> (and so gets mouse input).
        /// </summary>
        public bool HitTestable
        {
            get { return GetFlags(ElementFlags.HitTestable); }
            set { SetFlags(ElementFlags.HitTestable, value); }
        }

        /// <summary>
        /// The element can take the focus.
        /// </summary>
        public bool Focusable
        {
            get { return GetFlags(ElementFlags.Focusable); }
            set { SetFlags(ElementFlags.Focusable, value); }
        }

        /// <summary>
        /// The element takes part in Tab navigation (when it is focusable).
        /// </summary>
        public bool TabStop
        {
            get { return GetFlags(ElementFlags.xTabStop); }
            set { SetFlags(ElementFlags.xTabStop, value); }
        }

        /// <summary>
        /// The element has the focus in its host; the host sets it before OnGotFocus and clears
        /// it before OnLostFocus.
        /// </summary>
        public bool Focused
        {
            get { return GetFlags(ElementFlags.Focused); }
            set { SetFlags(ElementFlags.Focused, value); }
        }

        /// <summary>
        /// Text of the tooltip the host shows over the element.
        /// </summary>
        public virtual string ToolTipText
        {
            get { return _toolTipText; }
            set { _toolTipText = value ?? string.Empty; }
        }

        /// <summary>
        /// Text the host shows while the pointer rests over the element (its tooltip text unless
        /// a subclass knows better).
        /// </summary>
        internal virtual string HoverToolTipText
        {
            get { return ToolTipText; }
        }

        #endregion

        #region Style

        /// <summary>
        /// The element's own style (may be null: the element then renders with default values
        /// and its parent's font and colours).
        /// </summary>
        public Style Style
        {
            get { return _style; }
            set
            {
                if (_style != value)
                {
                    _style = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// The style the element renders with: its own style (or its hot style while hot), with
        /// the dynamic values set by <see cref="UpdateStyle"/> of this element or an ancestor (or
        /// fixed by Style.Freeze), and the font, fore colour and right-to-left of the parent's
        /// render style where the element's style does not set them.
        /// </summary>
        public Style RenderStyle
        {
            get
            {
                Style style = _style;
                if (style != null && style.Hot != null && IsHot)
                {
                    style = style.Hot;
                }
                DynamicStyle ds = new DynamicStyle(style);
                if (_parent != null)
                {
                    ds._inherited = _parent.RenderStyle;
                }
                if (_rightToLeft.HasValue)
                {
                    ds.RightToLeft = _rightToLeft.Value;
                }
                if (style != null)
                {
                    DynamicStyle frozen = style.FrozenValues;
                    if (frozen != null)
                    {
                        ds.CopyOwnValues(frozen);
                    }
                    else if (style.Owner != null)
                    {
                        // Only styles made by an owner (a style builder) take dynamic values.
                        for (Element e = this; e != null; e = e._parent)
                        {
                            if (e.UpdateStyle(ds, this))
                            {
                                break;
                            }
                        }
                    }
                }
                return ds;
            }
        }

        /// <summary>
        /// Sets the dynamic values of <paramref name="style"/> (chosen by its Name) for
        /// <paramref name="element"/>, which is this element or a descendant rendering with a
        /// style that is not frozen. Returns true when the style was handled; the ancestors are
        /// then not asked.
        /// </summary>
        protected virtual bool UpdateStyle(DynamicStyle style, Element element)
        {
            return false;
        }

        /// <summary>
        /// True for right-to-left layout. Setting it overrides the style for this element and
        /// (through the inherited render style) its descendants; otherwise it comes from the
        /// render style.
        /// </summary>
        public bool RightToLeft
        {
            get { return _rightToLeft.HasValue ? _rightToLeft.Value : RenderStyle.RightToLeft; }
            set
            {
                if (_rightToLeft != value)
                {
                    _rightToLeft = value;
                    SetDescendantsDirty();
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Marks every descendant for a new layout (they take the direction from here).
        /// </summary>
        private void SetDescendantsDirty()
        {
            if (HasChildren)
            {
                foreach (Element child in _children)
                {
                    child._flags |= ElementFlags.Dirty;
                    child.SetDescendantsDirty();
                }
            }
        }

        /// <summary>
        /// Text colour of an element. With <paramref name="ownOnly"/> only the element's own style
        /// counts (Color.Empty when it sets none); otherwise the colour inherited from the parents
        /// is used.
        /// </summary>
        public static Color GetForeColor(Element element, bool ownOnly)
        {
            if (ownOnly)
            {
                return element._style == null ? Color.Empty : element._style.ForeColor;
            }
            return element.RenderStyle.ForeColor;
        }

        /// <summary>
        /// The colour seen behind an element: the first background colour (or brush colour) of the
        /// element and its ancestors, or the window colour.
        /// </summary>
        public static Color GetBackColor(Element element)
        {
            for (Element e = element; e != null; e = e._parent)
            {
                Style rs = e.RenderStyle;
                if (rs.BackBrushProvider != null)
                {
                    Color c = rs.BackBrushProvider.GetBrushColor();
                    if (!c.IsEmpty && c.A > 0)
                    {
                        return c;
                    }
                }
                if (!rs.BackColor.IsEmpty && rs.BackColor.A > 0)
                {
                    return rs.BackColor;
                }
            }
            return SystemColors.Window;
        }

        /// <summary>
        /// The font an element renders its text with.
        /// </summary>
        public static Font GetFont(Element element)
        {
            return element.RenderStyle.Font;
        }

        #endregion

        #region Geometry

        /// <summary>
        /// Position and size, relative to the parent's origin.
        /// </summary>
        public Rectangle Bounds
        {
            get { return _bounds; }
            set
            {
                Location = value.Location;
                Size = value.Size;
            }
        }

        public Point Location
        {
            get { return _bounds.Location; }
            set
            {
                if (_bounds.Location != value)
                {
                    Invalidate();
                    _bounds.Location = value;
                    Invalidate();
                }
            }
        }

        public int Left
        {
            get { return _bounds.X; }
            set { Location = new Point(value, _bounds.Y); }
        }

        public int Top
        {
            get { return _bounds.Y; }
            set { Location = new Point(_bounds.X, value); }
        }

        /// <summary>
        /// Size of the element. Setting it fixes both sizes (turns off AutoWidth and AutoHeight).
        /// </summary>
        public Size Size
        {
            get { return _bounds.Size; }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        /// <summary>
        /// Width of the element. Setting a value of 0 or more fixes it; -1 makes it automatic
        /// (measured from the content at the next layout).
        /// </summary>
        public int Width
        {
            get { return _bounds.Width; }
            set
            {
                if (value < 0)
                {
                    SetFlags(ElementFlags.AutoWidth, true, false);
                }
                else
                {
                    SetFlags(ElementFlags.AutoWidth, false, false);
                    _bounds.Width = value;
                }
                SetDirty();
            }
        }

        /// <summary>
        /// Height of the element; -1 makes it automatic, as for <see cref="Width"/>.
        /// </summary>
        public int Height
        {
            get { return _bounds.Height; }
            set
            {
                if (value < 0)
                {
                    SetFlags(ElementFlags.AutoHeight, true, false);
                }
                else
                {
                    SetFlags(ElementFlags.AutoHeight, false, false);
                    _bounds.Height = value;
                }
                SetDirty();
            }
        }

        /// <summary>
        /// True when the width is measured from the content.
        /// </summary>
        public bool AutoWidth
        {
            get { return GetFlags(ElementFlags.AutoWidth); }
            set { SetFlags(ElementFlags.AutoWidth, value); }
        }

        /// <summary>
        /// True when the height is measured from the content.
        /// </summary>
        public bool AutoHeight
        {
            get { return GetFlags(ElementFlags.AutoHeight); }
            set { SetFlags(ElementFlags.AutoHeight, value); }
        }

        /// <summary>
        /// True when the width or the height is measured from the content.
        /// </summary>
        public bool AutoSize
        {
            get { return (_flags & ElementFlags.SizeToContent) != 0; }
        }

        /// <summary>
        /// Sets the size as a layout result, keeping AutoWidth and AutoHeight.
        /// </summary>
        public void SetSize(Size size)
        {
            SetSize(size.Width, size.Height);
        }

        /// <summary>
        /// Sets the size as a layout result, keeping AutoWidth and AutoHeight and a width or
        /// height that was set; a new size marks the element (only) for a new layout of its
        /// children.
        /// </summary>
        public void SetSize(int width, int height)
        {
            Size size = new Size(AutoWidth ? Math.Max(0, width) : _bounds.Width, AutoHeight ? Math.Max(0, height) : _bounds.Height);
            if (_bounds.Size != size)
            {
                Invalidate();
                _bounds.Size = size;
                // The children are placed again in the new size at the next layout.
                _flags |= ElementFlags.Dirty;
                Invalidate();
            }
        }

        /// <summary>
        /// The content rectangle: the bounds less the style's margins, border and padding,
        /// relative to the element's own origin (where its children are placed).
        /// </summary>
        public Rectangle ContentBounds
        {
            get { return RenderStyle.Deflate(new Rectangle(Point.Empty, _bounds.Size)); }
        }

        /// <summary>
        /// Offset of the children's origin from the element's origin (a scrolling panel moves it
        /// by its scroll position).
        /// </summary>
        internal virtual Point ChildOrigin
        {
            get { return Point.Empty; }
        }

        /// <summary>
        /// The bounds relative to the origin of <paramref name="relativeTo"/> (an ancestor), or
        /// to the root's space (the host's client area) when it is null.
        /// </summary>
        public Rectangle GetBounds(Element relativeTo)
        {
            Rectangle rect = _bounds;
            for (Element p = _parent; p != null && p != relativeTo; p = p._parent)
            {
                Point origin = p.ChildOrigin;
                rect.Offset(p._bounds.X + origin.X, p._bounds.Y + origin.Y);
            }
            if (relativeTo != null && _parent != null)
            {
                Point origin = relativeTo.ChildOrigin;
                rect.Offset(origin);
            }
            return rect;
        }

        #endregion

        #region Layout

        /// <summary>
        /// True when the element needs a new layout.
        /// </summary>
        public bool IsDirty
        {
            get { return GetFlags(ElementFlags.Dirty); }
        }

        /// <summary>
        /// Marks the element and its ancestors for a new layout and repaints the host.
        /// </summary>
        public void SetDirty()
        {
            for (Element e = this; e != null; e = e._parent)
            {
                e._flags |= ElementFlags.Dirty;
            }
            Control host = HostControl;
            if (host != null)
            {
                host.Invalidate();
            }
        }

        /// <summary>
        /// Marks (true, as <see cref="SetDirty()"/>) or clears (false, this element only) the
        /// need for a new layout.
        /// </summary>
        public void SetDirty(bool dirty)
        {
            if (dirty)
            {
                SetDirty();
            }
            else
            {
                _flags &= ~ElementFlags.Dirty;
            }
        }

        /// <summary>
        /// Lays out the element when it is dirty: its children, then its size (for automatic
        /// sizes) and the children's alignment.
        /// </summary>
        public virtual void Layout(Graphics g)
        {
            if (IsDirty)
            {
                LayoutChildren(g);
                SetDirty(false);
            }
        }

        /// <summary>
        /// Lays out and places the children. The default sizes the element to the largest visible
        /// child (or to its own measured content when it has none) and places each child in the
        /// content rectangle by the style's alignments (see <see cref="BasePanel"/>), mirrored in
        /// the element's width in right-to-left layout, as a row is.
        /// </summary>
        protected virtual void LayoutChildren(Graphics g)
        {
            if (!HasChildren)
            {
                SizeToContent(g, false);
                return;
            }
            Size content = Size.Empty;
            foreach (Element child in Children)
            {
                if (child.Visible)
                {
                    child.Layout(g);
                    content.Width = Math.Max(content.Width, child.Width);
                    content.Height = Math.Max(content.Height, child.Height);
                }
            }
            SizeToContent(g, false, content);
            Style rs = RenderStyle;
            Rectangle bounds = ContentBounds;
            foreach (Element child in Children)
            {
                if (child.Visible)
                {
                    BasePanel.FitChild(g, child, bounds, rs.HorizontalAlignment, true);
                    BasePanel.FitChild(g, child, bounds, rs.VerticalAlignment, false);
                    if (RightToLeft)
                    {
                        child.Left = Width - child.Left - child.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Offset of an item in the free space left beside it, for an alignment.
        /// </summary>
        internal static int AlignOffset(Alignment alignment, int free)
        {
            switch (alignment)
            {
                case Alignment.Center:
                case Alignment.Middle:
                    return free / 2;
                case Alignment.Far:
                    return free;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Lays out the children again in the element's current size, keeping that size.
        /// </summary>
        internal void RelayoutInPlace(Graphics g)
        {
            ElementFlags auto = _flags & ElementFlags.SizeToContent;
            _flags &= ~ElementFlags.SizeToContent;
            try
            {
                Layout(g);
            }
            finally
            {
                _flags |= auto;
            }
        }

        /// <summary>
        /// Sizes the element to its own measured content (see <see cref="MeasureContent"/>).
        /// With <paramref name="force"/> both sizes are set even when they are fixed.
        /// </summary>
        protected virtual void SizeToContent(Graphics g, bool force)
        {
            SizeToContent(g, force, MeasureContent(g));
        }

        /// <summary>
        /// Sizes the element to a content size grown by the style's padding, border and margins,
        /// for each automatic size (every size with <paramref name="force"/>); a height that comes
        /// from the row (RowSized) or a width that comes from the column (ColumnSized) is kept.
        /// </summary>
        protected void SizeToContent(Graphics g, bool force, Size contentSize)
        {
            Size size = RenderStyle.Inflate(contentSize);
            int width = _bounds.Width;
            int height = _bounds.Height;
            if ((force || AutoWidth) && !GetFlags(ElementFlags.ColumnSized))
            {
                width = size.Width;
            }
            if ((force || AutoHeight) && !GetFlags(ElementFlags.RowSized))
            {
                height = size.Height;
            }
            SetSize(width, height);
        }

        /// <summary>
        /// Size of the element's own content (text, image, ...), without padding, border and
        /// margins. The default is the size of the style's back image when it sizes the element
        /// (ImageScaling.AutoSize), or nothing.
        /// </summary>
        protected virtual Size MeasureContent(Graphics g)
        {
            Style rs = RenderStyle;
            Image image = rs.BackImage;
            if (image != null && rs.BackImageScaling == ImageScaling.AutoSize)
            {
                return rs.BackImagePadding.Inflate(new Rectangle(Point.Empty, image.Size)).Size;
            }
            return Size.Empty;
        }

        /// <summary>
        /// Measures text as it would be drawn with a style: on one line when
        /// <paramref name="maxWidth"/> is negative, else wrapped (when the style wraps) at that
        /// width.
        /// </summary>
        protected Size Measure(Style style, Graphics g, string text, int maxWidth)
        {
            if (string.IsNullOrEmpty(text))
            {
                text = " ";
                Size empty = MeasureText(style, g, text, maxWidth);
                return new Size(0, empty.Height);
            }
            return MeasureText(style, g, text, maxWidth);
        }

        internal static Size MeasureText(Style style, Graphics g, string text, int maxWidth)
        {
            Font font = style.Font;
            if (style.FontPadding)
            {
                using (StringFormat format = CreateStringFormat(style, maxWidth >= 0))
                {
                    SizeF size = g.MeasureString(text, font, maxWidth >= 0 ? maxWidth : int.MaxValue, format);
                    return new Size((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
                }
            }
            TextFormatFlags flags = GetTextFormatFlags(style, maxWidth >= 0);
            Size proposed = new Size(maxWidth >= 0 ? maxWidth : int.MaxValue, int.MaxValue);
            return TextRenderer.MeasureText(g, text, font, proposed, flags);
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Paints the element (background, border and back image of its render style, then
        /// <see cref="RenderContent(Graphics, Rectangle)"/>) and its children. The graphics is in
        /// the root's space; <paramref name="clip"/> is the area to paint.
        /// </summary>
        public virtual void Render(Graphics g, Rectangle clip)
        {
            if (!Visible)
            {
                return;
            }
            Rectangle bounds = GetBounds(null);
            if (bounds.IntersectsWith(clip))
            {
                Style rs = RenderStyle;
                RenderBackground(g, rs, rs.Margins.Deflate(bounds));
                RenderContent(g, rs.Deflate(bounds));
            }
            RenderChildren(g, clip);
        }

        /// <summary>
        /// Paints the visible children.
        /// </summary>
        protected virtual void RenderChildren(Graphics g, Rectangle clip)
        {
            if (HasChildren)
            {
                foreach (Element child in Children)
                {
                    if (child.Visible)
                    {
                        child.Render(g, clip);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the element's own content (text, image) into its content rectangle, given in the
        /// root's space. The base paints nothing.
        /// </summary>
        public virtual void RenderContent(Graphics g, Rectangle contentBounds)
        {
        }

        /// <summary>
        /// Paints with a given style into a rectangle of the root's space: the text, when there is
        /// one, with the style's font, colour, alignment, wrapping, ellipsis and hotkey prefix;
        /// with no text (null), the style's back colour over the whole rectangle (as for a frame
        /// drawn behind an element).
        /// </summary>
        public void RenderContent(Style style, Graphics g, string text, Rectangle bounds)
        {
            if (text == null)
            {
                Color back = style.BackColor;
                if (!back.IsEmpty && back.A > 0)
                {
                    using (Brush brush = CreateBackBrush(style, bounds))
                    {
                        FillRectangle(g, brush, bounds, style.Corners);
                    }
                }
            }
            else if (text.Length > 0)
            {
                DrawText(g, style, text, bounds);
            }
        }

        /// <summary>
        /// Paints a style's background (brush, or colours with their gradient), border and back
        /// image into a rectangle (the bounds less the margins). A border without a brush is
        /// left unpainted: the background fills only the area inside it.
        /// </summary>
        internal static void RenderBackground(Graphics g, Style style, Rectangle rect)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            // A style with Ellipse (a radio button's circle and its mark) is painted round.
            int radius = (Math.Min(rect.Width, rect.Height) - 1) / 2;
            Corners corners = style.Ellipse ? new Corners(radius, radius, radius, radius) : style.Corners;
            IBrushProvider provider = style.BackBrushProvider;
            Rectangle back = style.BorderBrush == null ? style.Border.Deflate(rect) : rect;
            if (provider != null)
            {
                Brush brush = provider.GetBrush(back);
                if (brush != null)
                {
                    FillRectangle(g, brush, back, corners);
                    if (provider.DisposeBrushAfterUse)
                    {
                        brush.Dispose();
                    }
                }
            }
            else if (!style.BackColor.IsEmpty && style.BackColor.A > 0)
            {
                using (Brush brush = CreateBackBrush(style, back))
                {
                    FillRectangle(g, brush, back, corners);
                }
            }
            Thickness border = style.Border;
            Brush borderBrush = style.BorderBrush;
            if (!border.IsEmpty && borderBrush != null)
            {
                DrawBorder(g, borderBrush, rect, border, corners);
            }
            Image image = style.BackImage;
            if (image != null)
            {
                Rectangle imageRect = style.BackImagePadding.Deflate(border.Deflate(rect));
                DrawImage(g, image, imageRect, style.BackImageAlignment, style.BackImageScaling,
                    style.ImageAllowFlip && style.RightToLeft);
            }
        }

        private static Brush CreateBackBrush(Style style, Rectangle rect)
        {
            Color c2 = style.BackColor2;
            if (style.GradientMode == GradientMode.None || c2.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
            {
                return new SolidBrush(style.BackColor);
            }
            LinearGradientMode mode;
            switch (style.GradientMode)
            {
                case GradientMode.Horizontal: mode = LinearGradientMode.Horizontal; break;
                case GradientMode.Vertical: mode = LinearGradientMode.Vertical; break;
                case GradientMode.BackwardDiagonal: mode = LinearGradientMode.BackwardDiagonal; break;
                default: mode = LinearGradientMode.ForwardDiagonal; break;
            }
            return new LinearGradientBrush(rect, style.BackColor, c2, mode);
        }

        private static void FillRectangle(Graphics g, Brush brush, Rectangle rect, Corners corners)
        {
            if (corners.IsRounded)
            {
                SmoothingMode mode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (GraphicsPath path = corners.GetPath(rect))
                {
                    g.FillPath(brush, path);
                }
                g.SmoothingMode = mode;
            }
            else
            {
                g.FillRectangle(brush, rect);
            }
        }

        private static void DrawBorder(Graphics g, Brush brush, Rectangle rect, Thickness border, Corners corners)
        {
            if (corners.IsRounded && border.Left == 1 && border.Top == 1 && border.Right == 1 && border.Bottom == 1)
            {
                SmoothingMode mode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen pen = new Pen(brush, 1))
                using (GraphicsPath path = corners.GetPath(rect))
                {
                    g.DrawPath(pen, path);
                }
                g.SmoothingMode = mode;
                return;
            }
            if (border.Left > 0) g.FillRectangle(brush, rect.X, rect.Y, border.Left, rect.Height);
            if (border.Right > 0) g.FillRectangle(brush, rect.Right - border.Right, rect.Y, border.Right, rect.Height);
            if (border.Top > 0) g.FillRectangle(brush, rect.X, rect.Y, rect.Width, border.Top);
            if (border.Bottom > 0) g.FillRectangle(brush, rect.X, rect.Bottom - border.Bottom, rect.Width, border.Bottom);
        }

        /// <summary>
        /// Draws an image into an area with an alignment and a scaling, mirrored when
        /// <paramref name="flip"/> is true.
        /// </summary>
        internal static void DrawImage(Graphics g, Image image, Rectangle area, ImageAlignment alignment, ImageScaling scaling, bool flip)
        {
            if (area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            Size size = image.Size;
            switch (scaling)
            {
                case ImageScaling.Stretch:
                    size = area.Size;
                    break;
                case ImageScaling.Scale:
                case ImageScaling.Fit:
                    if (scaling == ImageScaling.Scale || size.Width > area.Width || size.Height > area.Height)
                    {
                        double f = Math.Min((double)area.Width / size.Width, (double)area.Height / size.Height);
                        size = new Size(Math.Max(1, (int)(size.Width * f)), Math.Max(1, (int)(size.Height * f)));
                    }
                    break;
                case ImageScaling.Tile:
                case ImageScaling.TileStretch:
                case ImageScaling.TileStretchHorizontal:
                case ImageScaling.TileStretchVertical:
                    TileImage(g, image, area, scaling);
                    return;
            }
            int col = (int)alignment % 3;
            int row = (int)alignment / 3;
            int x = area.X + (col == 0 ? 0 : col == 1 ? (area.Width - size.Width) / 2 : area.Width - size.Width);
            int y = area.Y + (row == 0 ? 0 : row == 1 ? (area.Height - size.Height) / 2 : area.Height - size.Height);
            if (flip)
            {
                x = area.X + area.Right - (x + size.Width);
            }
            Rectangle dest = new Rectangle(x, y, size.Width, size.Height);
            Region clip = g.Clip;
            g.SetClip(area, CombineMode.Intersect);
            if (flip)
            {
                g.DrawImage(image, new Point[] { new Point(dest.Right, dest.Top), new Point(dest.Left, dest.Top), new Point(dest.Right, dest.Bottom) });
            }
            else
            {
                g.DrawImage(image, dest);
            }
            g.Clip = clip;
        }

        private static void TileImage(Graphics g, Image image, Rectangle area, ImageScaling scaling)
        {
            int w = scaling == ImageScaling.TileStretchVertical ? area.Width : image.Width;
            int h = scaling == ImageScaling.TileStretchHorizontal ? area.Height : image.Height;
            Region clip = g.Clip;
            g.SetClip(area, CombineMode.Intersect);
            for (int y = area.Y; y < area.Bottom; y += h)
            {
                for (int x = area.X; x < area.Right; x += w)
                {
                    g.DrawImage(image, new Rectangle(x, y, w, h));
                }
            }
            g.Clip = clip;
        }

        /// <summary>
        /// Draws text into a rectangle with a style's font, colour, alignment, wrapping, ellipsis
        /// and hotkey prefix.
        /// </summary>
        internal static void DrawText(Graphics g, Style style, string text, Rectangle rect)
        {
            Color color = style.ForeColor;
            if (style.FontPadding)
            {
                using (StringFormat format = CreateStringFormat(style, true))
                using (Brush brush = new SolidBrush(color))
                {
                    g.DrawString(text, style.Font, brush, rect, format);
                }
                return;
            }
            TextRenderer.DrawText(g, text, style.Font, rect, color, GetTextFormatFlags(style, true));
        }

        private static TextFormatFlags GetTextFormatFlags(Style style, bool layout)
        {
            TextFormatFlags flags = TextFormatFlags.NoPadding;
            if (style.WordWrap && layout)
            {
                flags |= TextFormatFlags.WordBreak;
            }
            else
            {
                flags |= TextFormatFlags.SingleLine;
            }
            if (style.Ellipse)
            {
                flags |= TextFormatFlags.EndEllipsis;
            }
            switch (style.HotkeyPrefix)
            {
                case HotkeyPrefix.None: flags |= TextFormatFlags.NoPrefix; break;
                case HotkeyPrefix.Hide: flags |= TextFormatFlags.HidePrefix; break;
            }
            switch (style.HorizontalAlignment)
            {
                case Alignment.Center:
                case Alignment.Middle:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case Alignment.Far:
                    flags |= style.RightToLeft ? TextFormatFlags.Left : TextFormatFlags.Right;
                    break;
                default:
                    // As with a right-to-left string format, the start is at the right.
                    flags |= style.RightToLeft ? TextFormatFlags.Right : TextFormatFlags.Left;
                    break;
            }
            switch (style.VerticalAlignment)
            {
                case Alignment.Near:
                    break;
                case Alignment.Far:
                    flags |= TextFormatFlags.Bottom;
                    break;
                default:
                    flags |= TextFormatFlags.VerticalCenter;
                    break;
            }
            if (style.RightToLeft)
            {
                flags |= TextFormatFlags.RightToLeft;
            }
            return flags;
        }

        private static StringFormat CreateStringFormat(Style style, bool layout)
        {
            StringFormat format = new StringFormat();
            if (!style.WordWrap || !layout)
            {
                format.FormatFlags |= StringFormatFlags.NoWrap;
            }
            if (style.RightToLeft)
            {
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            format.HotkeyPrefix = style.HotkeyPrefix;
            format.Trimming = style.Ellipse ? StringTrimming.EllipsisCharacter : StringTrimming.None;
            switch (style.HorizontalAlignment)
            {
                case Alignment.Center:
                case Alignment.Middle:
                    format.Alignment = StringAlignment.Center;
                    break;
                case Alignment.Far:
                    format.Alignment = StringAlignment.Far;
                    break;
                default:
                    format.Alignment = StringAlignment.Near;
                    break;
            }
            switch (style.VerticalAlignment)
            {
                case Alignment.Near:
                    format.LineAlignment = StringAlignment.Near;
                    break;
                case Alignment.Far:
                    format.LineAlignment = StringAlignment.Far;
                    break;
                default:
                    format.LineAlignment = StringAlignment.Center;
                    break;
            }
            return format;
        }

        /// <summary>
        /// Repaints the element's area in the host control.
        /// </summary>
        public void Invalidate()
        {
            Control host = HostControl;
            if (host != null && Visible)
            {
                Rectangle r = GetBounds(null);
                r.Inflate(1, 1);
                host.Invalidate(r);
            }
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// Returns the deepest visible, hit-testable element of this element's subtree under a
        /// point of the root's space, or null. Children are tested before their parent, the
        /// last-added first.
        /// </summary>
        public Element HitTest(Point point)
        {
            Point origin = Point.Empty;
            if (_parent != null)
            {
                Rectangle parentBounds = _parent.GetBounds(null);
                Point childOrigin = _parent.ChildOrigin;
                origin = new Point(parentBounds.X + childOrigin.X, parentBounds.Y + childOrigin.Y);
            }
            return HitTest(point, origin);
        }

        /// <summary>
        /// Hit test with the absolute origin of the parent's coordinates.
        /// </summary>
        internal virtual Element HitTest(Point point, Point parentOrigin)
        {
            if (!Visible)
            {
                return null;
            }
            Rectangle bounds = new Rectangle(parentOrigin.X + _bounds.X, parentOrigin.Y + _bounds.Y, _bounds.Width, _bounds.Height);
            bool inside = bounds.Contains(point);
            if (!inside && ClipsChildren)
            {
                return null;
            }
            if (HasChildren)
            {
                Point childOrigin = ChildOrigin;
                Point origin = new Point(bounds.X + childOrigin.X, bounds.Y + childOrigin.Y);
                for (int i = _children.Count - 1; i >= 0; i--)
                {
                    Element hit = _children[i].HitTest(point, origin);
                    if (hit != null)
                    {
                        return hit;
                    }
                }
            }
            return inside && HitTestable ? this : null;
        }

        /// <summary>
        /// True when children outside the element's bounds are neither shown nor hit (a scrolling
        /// panel).
        /// </summary>
        internal virtual bool ClipsChildren
        {
            get { return false; }
        }

        #endregion

        #region Input

        /// <summary>
        /// A mouse button went down over the element (coordinates in the root's space).
        /// </summary>
        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        /// <summary>
        /// The mouse came over the element.
        /// </summary>
        public virtual void OnMouseEnter(EventArgs e)
        {
        }

        /// <summary>
        /// The mouse left the element: it is no longer hot.
        /// </summary>
        public virtual void OnMouseLeave(EventArgs e)
        {
            IsHot = false;
        }

        /// <summary>
        /// The mouse wheel turned over the element; returns true when it was handled.
        /// </summary>
        public virtual bool OnMouseWheel(MouseEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// The element was clicked (button pressed and released over it).
        /// </summary>
        public virtual void OnClick(EventArgs e)
        {
        }

        public virtual void OnDoubleClick(EventArgs e)
        {
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
        }

        public virtual void OnKeyPress(KeyPressEventArgs e)
        {
        }

        public virtual void OnKeyUp(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Returns true for keys the focused element handles itself (rather than the form, e.g.
        /// arrows or Enter).
        /// </summary>
        public virtual bool IsInputKey(Keys keyData)
        {
            return false;
        }

        /// <summary>
        /// The element got the focus.
        /// </summary>
        public virtual void OnGotFocus(EventArgs e)
        {
        }

        /// <summary>
        /// The element lost the focus.
        /// </summary>
        public virtual void OnLostFocus(EventArgs e)
        {
        }

        /// <summary>
        /// The focus is leaving the element; setting Cancel keeps it.
        /// </summary>
        public virtual void OnValidating(CancelEventArgs e)
        {
        }

        /// <summary>
        /// The focus left the element after validation.
        /// </summary>
        public virtual void OnValidated(EventArgs e)
        {
        }

        #endregion
    }
}
