using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Appearance and layout values of an element: fonts, colours, brushes, border, margins,
    /// padding, corners, alignment, images, text options and child spacing. A value that is not
    /// set is taken from the base style (for a <see cref="DynamicStyle"/>), and font, fore colour
    /// and right-to-left from the parent element's style; otherwise a default applies.
    /// </summary>
    /// <remarks>
    /// A style that is not frozen is computed again for each element that renders with it: the
    /// element and its ancestors get the chance to set its theme-dependent values in
    /// <see cref="Element.UpdateStyle"/>. <see cref="Freeze"/> fixes those values instead.
    /// </remarks>
    public class Style
    {
        private object _owner;
        private string _name;
        private DynamicStyle _frozen;
        private bool _locked;
        internal Style _base;
        internal Style _inherited;

        private Font _font;
        private bool? _fontPadding;
        private Color? _foreColor;
        private Color? _backColor;
        private Color? _backColor2;
        private GradientMode? _gradientMode;
        private IBrushProvider _backBrushProvider;
        private Brush _borderBrush;
        private Thickness? _border;
        private Thickness? _margins;
        private Thickness? _padding;
        private Corners? _corners;
        private Alignment? _horizontalAlignment;
        private Alignment? _verticalAlignment;
        private Size? _childSpacing;
        private bool? _wordWrap;
        private HotkeyPrefix? _hotkeyPrefix;
        private bool? _ellipse;
        private ImageAlignment? _imageAlignment;
        private ImageScaling? _imageScaling;
        private bool? _imageAllowFlip;
        private Image _backImage;
        private ImageAlignment? _backImageAlignment;
        private ImageScaling? _backImageScaling;
        private Thickness? _backImagePadding;
        private Cursor _cursor;
        private bool? _rightToLeft;
        private Style _hot;

        public Style()
        {
        }

        /// <summary>
        /// Creates a style that belongs to an owner (the object that builds the styles; the
        /// elements read it back in UpdateStyle through <see cref="DynamicStyle.Owner"/>).
        /// </summary>
        public Style(object owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The object that built this style.
        /// </summary>
        public object Owner
        {
            get { return _owner != null || _base == null ? _owner : _base.Owner; }
        }

        /// <summary>
        /// Name of the style; elements pick their dynamic values by it in UpdateStyle.
        /// </summary>
        public string Name
        {
            get { return _name != null || _base == null ? _name : _base.Name; }
            set { _name = value; }
        }

        /// <summary>
        /// True once <see cref="Freeze"/> has been called.
        /// </summary>
        public bool IsFrozen
        {
            get { return _frozen != null; }
        }

        /// <summary>
        /// The dynamic values fixed by <see cref="Freeze"/>, or null.
        /// </summary>
        internal DynamicStyle FrozenValues
        {
            get { return _frozen; }
        }

        /// <summary>
        /// Font of the text; when not set, the parent element's font is used.
        /// </summary>
        public Font Font
        {
            get
            {
                Font value;
                return TryGetFont(out value) ? value : Control.DefaultFont;
            }
            set { _font = value; }
        }

        /// <summary>
        /// Finds the value set on this style, its base style or (inherited) the parent's style.
        /// </summary>
        private bool TryGetFont(out Font value)
        {
            if (_font != null)
            {
                value = _font;
                return true;
            }
            if (_base != null && _base.TryGetFont(out value))
            {
                return true;
            }
            if (_inherited != null && _inherited.TryGetFont(out value))
            {
                return true;
            }
            value = default(Font);
            return false;
        }

        /// <summary>
        /// True when text keeps the font's own leading and trailing padding (GDI+ drawing); false draws tight GDI text.
        /// </summary>
        public bool FontPadding
        {
            get
            {
                if (_fontPadding.HasValue) return _fontPadding.Value;
                if (_base != null) return _base.FontPadding;
                return false;
            }
            set { _fontPadding = value; }
        }

        /// <summary>
        /// Colour of the text; when not set, the parent element's colour is used.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                Color value;
                return TryGetForeColor(out value) ? value : SystemColors.ControlText;
            }
            set { _foreColor = value.IsEmpty ? (Color?)null : value; }
        }

        /// <summary>
        /// Finds the value set on this style, its base style or (inherited) the parent's style.
        /// </summary>
        private bool TryGetForeColor(out Color value)
        {
            if (_foreColor.HasValue)
            {
                value = _foreColor.Value;
                return true;
            }
            if (_base != null && _base.TryGetForeColor(out value))
            {
                return true;
            }
            if (_inherited != null && _inherited.TryGetForeColor(out value))
            {
                return true;
            }
            value = default(Color);
            return false;
        }

        /// <summary>
        /// Colour of the background; empty paints none.
        /// </summary>
        public Color BackColor
        {
            get
            {
                if (_backColor.HasValue) return _backColor.Value;
                if (_base != null) return _base.BackColor;
                return Color.Empty;
            }
            set { _backColor = value.IsEmpty ? (Color?)null : value; }
        }

        /// <summary>
        /// Second colour of a gradient background (see <see cref="GradientMode"/>).
        /// </summary>
        public Color BackColor2
        {
            get
            {
                if (_backColor2.HasValue) return _backColor2.Value;
                if (_base != null) return _base.BackColor2;
                return Color.Empty;
            }
            set { _backColor2 = value.IsEmpty ? (Color?)null : value; }
        }

        /// <summary>
        /// Direction of the gradient from <see cref="BackColor"/> to <see cref="BackColor2"/>.
        /// </summary>
        public GradientMode GradientMode
        {
            get
            {
                if (_gradientMode.HasValue) return _gradientMode.Value;
                if (_base != null) return _base.GradientMode;
                return GradientMode.None;
            }
            set { _gradientMode = value; }
        }

        /// <summary>
        /// Supplies the background brush; it takes precedence over <see cref="BackColor"/>.
        /// </summary>
        public IBrushProvider BackBrushProvider
        {
            get
            {
                if (_backBrushProvider != null) return _backBrushProvider;
                if (_base != null) return _base.BackBrushProvider;
                return null;
            }
            set { _backBrushProvider = value; }
        }

        /// <summary>
        /// Brush of the border.
        /// </summary>
        public Brush BorderBrush
        {
            get
            {
                if (_borderBrush != null) return _borderBrush;
                if (_base != null) return _base.BorderBrush;
                return null;
            }
            set { _borderBrush = value; }
        }

        /// <summary>
        /// Widths of the border sides, inside the margins.
        /// </summary>
        public Thickness Border
        {
            get
            {
                if (_border.HasValue) return _border.Value;
                if (_base != null) return _base.Border;
                return Thickness.Empty;
            }
            set { _border = value; }
        }

        /// <summary>
        /// Space around the element, outside its border and background.
        /// </summary>
        public Thickness Margins
        {
            get
            {
                if (_margins.HasValue) return _margins.Value;
                if (_base != null) return _base.Margins;
                return Thickness.Empty;
            }
            set { _margins = value; }
        }

        /// <summary>
        /// Space between the border and the content.
        /// </summary>
        public Thickness Padding
        {
            get
            {
                if (_padding.HasValue) return _padding.Value;
                if (_base != null) return _base.Padding;
                return Thickness.Empty;
            }
            set { _padding = value; }
        }

        /// <summary>
        /// Rounding of the background and border corners.
        /// </summary>
        public Corners Corners
        {
            get
            {
                if (_corners.HasValue) return _corners.Value;
                if (_base != null) return _base.Corners;
                return Corners.None;
            }
            set { _corners = value.IsEmpty ? (Corners?)null : value; }
        }

        /// <summary>
        /// Horizontal placement of the text and the child elements.
        /// </summary>
        public Alignment HorizontalAlignment
        {
            get
            {
                if (_horizontalAlignment.HasValue) return _horizontalAlignment.Value;
                if (_base != null) return _base.HorizontalAlignment;
                return Alignment.Default;
            }
            set { _horizontalAlignment = value == Alignment.Default ? (Alignment?)null : value; }
        }

        /// <summary>
        /// Vertical placement of the text and the child elements.
        /// </summary>
        public Alignment VerticalAlignment
        {
            get
            {
                if (_verticalAlignment.HasValue) return _verticalAlignment.Value;
                if (_base != null) return _base.VerticalAlignment;
                return Alignment.Default;
            }
            set { _verticalAlignment = value == Alignment.Default ? (Alignment?)null : value; }
        }

        /// <summary>
        /// Space between neighbouring child elements of a panel, across and down.
        /// </summary>
        public Size ChildSpacing
        {
            get
            {
                if (_childSpacing.HasValue) return _childSpacing.Value;
                if (_base != null) return _base.ChildSpacing;
                return Size.Empty;
            }
            set { _childSpacing = value; }
        }

        /// <summary>
        /// True when text wraps at the content width.
        /// </summary>
        public bool WordWrap
        {
            get
            {
                if (_wordWrap.HasValue) return _wordWrap.Value;
                if (_base != null) return _base.WordWrap;
                return true;
            }
            set { _wordWrap = value; }
        }

        /// <summary>
        /// How an ampersand in the text is shown.
        /// </summary>
        public HotkeyPrefix HotkeyPrefix
        {
            get
            {
                if (_hotkeyPrefix.HasValue) return _hotkeyPrefix.Value;
                if (_base != null) return _base.HotkeyPrefix;
                return HotkeyPrefix.None;
            }
            set { _hotkeyPrefix = value; }
        }

        /// <summary>
        /// True when text that does not fit ends with an ellipsis.
        /// </summary>
        public bool Ellipse
        {
            get
            {
                if (_ellipse.HasValue) return _ellipse.Value;
                if (_base != null) return _base.Ellipse;
                return false;
            }
            set { _ellipse = value; }
        }

        /// <summary>
        /// Placement of an image element's image.
        /// </summary>
        public ImageAlignment ImageAlignment
        {
            get
            {
                if (_imageAlignment.HasValue) return _imageAlignment.Value;
                if (_base != null) return _base.ImageAlignment;
                return ImageAlignment.MiddleCenter;
            }
            set { _imageAlignment = value; }
        }

        /// <summary>
        /// Scaling of an image element's image.
        /// </summary>
        public ImageScaling ImageScaling
        {
            get
            {
                if (_imageScaling.HasValue) return _imageScaling.Value;
                if (_base != null) return _base.ImageScaling;
                return ImageScaling.Clip;
            }
            set { _imageScaling = value; }
        }

        /// <summary>
        /// True when images are mirrored in right-to-left layout.
        /// </summary>
        public bool ImageAllowFlip
        {
            get
            {
                if (_imageAllowFlip.HasValue) return _imageAllowFlip.Value;
                if (_base != null) return _base.ImageAllowFlip;
                return false;
            }
            set { _imageAllowFlip = value; }
        }

        /// <summary>
        /// Image painted over the background.
        /// </summary>
        public Image BackImage
        {
            get
            {
                if (_backImage != null) return _backImage;
                if (_base != null) return _base.BackImage;
                return null;
            }
            set { _backImage = value; }
        }

        /// <summary>
        /// Placement of <see cref="BackImage"/>.
        /// </summary>
        public ImageAlignment BackImageAlignment
        {
            get
            {
                if (_backImageAlignment.HasValue) return _backImageAlignment.Value;
                if (_base != null) return _base.BackImageAlignment;
                return ImageAlignment.MiddleCenter;
            }
            set { _backImageAlignment = value; }
        }

        /// <summary>
        /// Scaling of <see cref="BackImage"/>.
        /// </summary>
        public ImageScaling BackImageScaling
        {
            get
            {
                if (_backImageScaling.HasValue) return _backImageScaling.Value;
                if (_base != null) return _base.BackImageScaling;
                return ImageScaling.Clip;
            }
            set { _backImageScaling = value; }
        }

        /// <summary>
        /// Space around <see cref="BackImage"/> inside the element.
        /// </summary>
        public Thickness BackImagePadding
        {
            get
            {
                if (_backImagePadding.HasValue) return _backImagePadding.Value;
                if (_base != null) return _base.BackImagePadding;
                return Thickness.Empty;
            }
            set { _backImagePadding = value; }
        }

        /// <summary>
        /// Mouse cursor over the element; null keeps the host's cursor.
        /// </summary>
        public Cursor Cursor
        {
            get
            {
                if (_cursor != null) return _cursor;
                if (_base != null) return _base.Cursor;
                return null;
            }
            set { _cursor = value; }
        }

        /// <summary>
        /// True for right-to-left layout; when not set, the parent's value is used.
        /// </summary>
        public bool RightToLeft
        {
            get
            {
                bool value;
                return TryGetRightToLeft(out value) ? value : false;
            }
            set { _rightToLeft = value; }
        }

        /// <summary>
        /// Finds the value set on this style, its base style or (inherited) the parent's style.
        /// </summary>
        private bool TryGetRightToLeft(out bool value)
        {
            if (_rightToLeft.HasValue)
            {
                value = _rightToLeft.Value;
                return true;
            }
            if (_base != null && _base.TryGetRightToLeft(out value))
            {
                return true;
            }
            if (_inherited != null && _inherited.TryGetRightToLeft(out value))
            {
                return true;
            }
            value = default(bool);
            return false;
        }

        /// <summary>
        /// Style used instead of this one while the element is hot.
        /// </summary>
        public Style Hot
        {
            get
            {
                if (_hot != null) return _hot;
                if (_base != null) return _base.Hot;
                return null;
            }
            set { _hot = value; }
        }

        /// <summary>
        /// Fixes the theme-dependent values of this style to those set on
        /// <paramref name="dynamicStyle"/> (<see cref="DynamicStyle.Empty"/> for none); the
        /// elements are then no longer asked to update it.
        /// </summary>
        public void Freeze(DynamicStyle dynamicStyle)
        {
            _frozen = dynamicStyle ?? DynamicStyle.Empty;
        }

        /// <summary>
        /// Returns a copy that is not frozen and can be changed; the values fixed by Freeze are
        /// copied as its own values.
        /// </summary>
        public Style Clone()
        {
            Style clone = new Style(_owner);
            clone.CopyFrom(this);
            if (_frozen != null && _frozen != DynamicStyle.Empty)
            {
                clone.CopyOwnValues(_frozen);
            }
            return clone;
        }

        internal void CopyFrom(Style source)
        {
            _owner = source._owner;
            _name = source._name;
            _base = source._base;
            _inherited = source._inherited;
            CopyOwnValues(source);
        }

        /// <summary>
        /// Copies the values set on <paramref name="source"/> itself, leaving the others as they
        /// are.
        /// </summary>
        internal void CopyOwnValues(Style source)
        {
            _font = Pick(source._font, _font);
            _fontPadding = Pick(source._fontPadding, _fontPadding);
            _foreColor = Pick(source._foreColor, _foreColor);
            _backColor = Pick(source._backColor, _backColor);
            _backColor2 = Pick(source._backColor2, _backColor2);
            _gradientMode = Pick(source._gradientMode, _gradientMode);
            _backBrushProvider = Pick(source._backBrushProvider, _backBrushProvider);
            _borderBrush = Pick(source._borderBrush, _borderBrush);
            _border = Pick(source._border, _border);
            _margins = Pick(source._margins, _margins);
            _padding = Pick(source._padding, _padding);
            _corners = Pick(source._corners, _corners);
            _horizontalAlignment = Pick(source._horizontalAlignment, _horizontalAlignment);
            _verticalAlignment = Pick(source._verticalAlignment, _verticalAlignment);
            _childSpacing = Pick(source._childSpacing, _childSpacing);
            _wordWrap = Pick(source._wordWrap, _wordWrap);
            _hotkeyPrefix = Pick(source._hotkeyPrefix, _hotkeyPrefix);
            _ellipse = Pick(source._ellipse, _ellipse);
            _imageAlignment = Pick(source._imageAlignment, _imageAlignment);
            _imageScaling = Pick(source._imageScaling, _imageScaling);
            _imageAllowFlip = Pick(source._imageAllowFlip, _imageAllowFlip);
            _backImage = Pick(source._backImage, _backImage);
            _backImageAlignment = Pick(source._backImageAlignment, _backImageAlignment);
            _backImageScaling = Pick(source._backImageScaling, _backImageScaling);
            _backImagePadding = Pick(source._backImagePadding, _backImagePadding);
            _cursor = Pick(source._cursor, _cursor);
            _rightToLeft = Pick(source._rightToLeft, _rightToLeft);
            _hot = Pick(source._hot, _hot);
        }

        private static T Pick<T>(T sourceValue, T ownValue)
        {
            return sourceValue != null ? sourceValue : ownValue;
        }

        /// <summary>
        /// True for a style shared by several elements that must not be changed through one of
        /// them.
        /// </summary>
        public bool Locked
        {
            get { return _locked; }
            set { _locked = value; }
        }

        /// <summary>
        /// Height left for the content of an element of the given height.
        /// </summary>
        public int DeflateHeight(int height)
        {
            return height - Margins.Height - Border.Height - Padding.Height;
        }

        /// <summary>
        /// Grows a content rectangle by the padding, border and margins into the element's
        /// bounds.
        /// </summary>
        public Rectangle Inflate(Rectangle rect)
        {
            return Margins.Inflate(Border.Inflate(Padding.Inflate(rect)));
        }

        /// <summary>
        /// Grows a content size by the padding, border and margins.
        /// </summary>
        public Size Inflate(Size size)
        {
            return Inflate(new Rectangle(Point.Empty, size)).Size;
        }

        /// <summary>
        /// Shrinks the element's bounds by the margins, border and padding into its content
        /// rectangle.
        /// </summary>
        public Rectangle Deflate(Rectangle rect)
        {
            return Padding.Deflate(Border.Deflate(Margins.Deflate(rect)));
        }
    }
}
