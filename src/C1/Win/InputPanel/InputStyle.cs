using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// The visual style of C1InputPanel: the colours, brushes, fonts, constants, flags and glyphs
    /// that its elements are painted with. <see cref="Refresh"/> computes every set from a theme
    /// color and lightness; values set afterwards through the sets override the computed ones.
    /// One style can be shared by any number of panels; each repaints on <see cref="StyleChanged"/>.
    /// </summary>
    public class InputStyle : IDisposable
    {
        /// <summary>
        /// The theme color of a new style.
        /// </summary>
        public const ThemeColor DefaultThemeColor = ThemeColor.Blue;

        /// <summary>
        /// The theme lightness of a new style.
        /// </summary>
        public const ThemeLightness DefaultThemeLightness = ThemeLightness.LightGray;

        private static InputStyle _instance;

        private ThemeColor _themeColor;
        private ThemeLightness _themeLightness;
        private int _updateCount;
        private bool _changedInUpdate;

        /// <summary>
        /// Creates a style computed from <see cref="DefaultThemeColor"/> and
        /// <see cref="DefaultThemeLightness"/>.
        /// </summary>
        public InputStyle()
        {
            ColorSet = new StyleColorSet(this);
            BrushSet = new StyleBrushSet(this);
            FontSet = new StyleFontSet(this);
            ConstSet = new StyleConstSet(this);
            FlagSet = new StyleFlagSet(this);
            GlyphSet = new StyleGlyphSet(this);
            Refresh(DefaultThemeColor, DefaultThemeLightness, false);
        }

        /// <summary>
        /// The shared default style, used by every panel that has no style of its own.
        /// </summary>
        public static InputStyle Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new InputStyle();
                return _instance;
            }
        }

        /// <summary>
        /// Occurs when any value of the style changes (once per BeginUpdate/EndUpdate batch).
        /// </summary>
        public event EventHandler StyleChanged;

        /// <summary>
        /// The accent color of the style. Setting it recomputes the sets, keeping the values that
        /// were set explicitly.
        /// </summary>
        public ThemeColor ThemeColor
        {
            get { return _themeColor; }
            set
            {
                if (_themeColor != value)
                    Refresh(value, _themeLightness, true);
            }
        }

        /// <summary>
        /// The lightness of the style. Setting it recomputes the sets, keeping the values that
        /// were set explicitly.
        /// </summary>
        public ThemeLightness ThemeLightness
        {
            get { return _themeLightness; }
            set
            {
                if (_themeLightness != value)
                    Refresh(_themeColor, value, true);
            }
        }

        /// <summary>
        /// The default border color of a panel with this style.
        /// </summary>
        public Color BorderColor { get; private set; }

        /// <summary>
        /// The default color of the frame drawn around invalid input.
        /// </summary>
        public Color ErrorFrameColor { get; private set; }

        public StyleColorSet ColorSet { get; }

        public StyleBrushSet BrushSet { get; }

        public StyleFontSet FontSet { get; }

        public StyleConstSet ConstSet { get; }

        public StyleFlagSet FlagSet { get; }

        public StyleGlyphSet GlyphSet { get; }

        /// <summary>
        /// Recomputes every set from the theme color and lightness and raises StyleChanged. With
        /// keepCustomValues false the values set explicitly (e.g. by a theme) are dropped too.
        /// </summary>
        public void Refresh(ThemeColor themeColor, ThemeLightness themeLightness, bool keepCustomValues)
        {
            _themeColor = themeColor;
            _themeLightness = themeLightness;
            var p = new Palette(themeColor, themeLightness);
            BorderColor = p.Border;
            ErrorFrameColor = Color.Red;
            ColorSet.Reset(p, keepCustomValues);
            BrushSet.Reset(p, keepCustomValues);
            FontSet.Reset(keepCustomValues);
            ConstSet.Reset(keepCustomValues);
            FlagSet.Reset(keepCustomValues);
            GlyphSet.Reset(keepCustomValues);
            NotifyChanged();
        }

        /// <summary>
        /// Holds StyleChanged back until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            _updateCount++;
        }

        /// <summary>
        /// Ends a BeginUpdate; the last one raises StyleChanged once if anything changed.
        /// </summary>
        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0 && _changedInUpdate)
            {
                _changedInUpdate = false;
                OnStyleChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Releases the brushes, fonts and images the style made.
        /// </summary>
        public void Dispose()
        {
            ColorSet.Dispose();
            FontSet.Dispose();
            GlyphSet.Dispose();
            StyleChanged = null;
            if (_instance == this)
                _instance = null;
        }

        protected virtual void OnStyleChanged(EventArgs e)
        {
            StyleChanged?.Invoke(this, e);
        }

        internal void NotifyChanged()
        {
            if (_updateCount > 0)
                _changedInUpdate = true;
            else
                OnStyleChanged(EventArgs.Empty);
        }

        #region Palette

        /// <summary>
        /// The base colors of one theme color and lightness, from which every set is derived.
        /// </summary>
        internal sealed class Palette
        {
            public readonly Color Accent, AccentText;
            public readonly Color Back, Text, DisabledText, Box, BoxDisabled, Border, Face, FaceDisabled,
                DropDown, Separator, Track;
            public readonly Color Hot, Pressed, Toggled, HotBorder, PressedBorder;

            public Palette(ThemeColor color, ThemeLightness lightness)
            {
                Accent = GetAccent(color);
                bool dark = lightness == ThemeLightness.DarkGray;
                switch (lightness)
                {
                    case ThemeLightness.White:
                        Back = Color.White;
                        Text = Color.FromArgb(38, 38, 38);
                        DisabledText = Color.FromArgb(160, 160, 160);
                        Box = Color.White;
                        BoxDisabled = Color.FromArgb(244, 244, 244);
                        Border = Color.FromArgb(171, 171, 171);
                        Face = Color.FromArgb(253, 253, 253);
                        FaceDisabled = Color.FromArgb(244, 244, 244);
                        DropDown = Color.White;
                        Separator = Color.FromArgb(213, 213, 213);
                        break;
                    case ThemeLightness.DarkGray:
                        Back = Color.FromArgb(80, 80, 80);
                        Text = Color.FromArgb(240, 240, 240);
                        DisabledText = Color.FromArgb(150, 150, 150);
                        Box = Color.FromArgb(60, 60, 60);
                        BoxDisabled = Color.FromArgb(74, 74, 74);
                        Border = Color.FromArgb(122, 122, 122);
                        Face = Color.FromArgb(106, 106, 106);
                        FaceDisabled = Color.FromArgb(90, 90, 90);
                        DropDown = Color.FromArgb(68, 68, 68);
                        Separator = Color.FromArgb(110, 110, 110);
                        break;
                    default:
                        Back = Color.FromArgb(240, 240, 240);
                        Text = Color.FromArgb(38, 38, 38);
                        DisabledText = Color.FromArgb(141, 141, 141);
                        Box = Color.White;
                        BoxDisabled = Color.FromArgb(240, 240, 240);
                        Border = Color.FromArgb(171, 171, 171);
                        Face = Color.FromArgb(253, 253, 253);
                        FaceDisabled = Color.FromArgb(234, 234, 234);
                        DropDown = Color.FromArgb(252, 252, 252);
                        Separator = Color.FromArgb(198, 198, 198);
                        break;
                }
                // On the dark lightness the accent is lightened where it stands for text or glyphs.
                AccentText = dark ? Blend(Accent, Color.White, 0.45) : Accent;
                Hot = Blend(Accent, Face, 0.2);
                Pressed = Blend(Accent, Face, 0.4);
                Toggled = Blend(Accent, Face, 0.3);
                HotBorder = Blend(Accent, Border, 0.5);
                PressedBorder = AccentText;
                Track = Blend(Border, Back, 0.2);
            }

            private static Color GetAccent(ThemeColor color)
            {
                switch (color)
                {
                    case ThemeColor.Azure: return Color.FromArgb(0, 114, 198);
                    case ThemeColor.Green: return Color.FromArgb(33, 115, 70);
                    case ThemeColor.Orange: return Color.FromArgb(210, 71, 38);
                    case ThemeColor.Orchid: return Color.FromArgb(128, 57, 123);
                    case ThemeColor.Red: return Color.FromArgb(164, 55, 58);
                    case ThemeColor.Teal: return Color.FromArgb(7, 124, 119);
                    case ThemeColor.Violet: return Color.FromArgb(104, 33, 122);
                    default: return Color.FromArgb(43, 87, 154);
                }
            }

            /// <summary>
            /// Mixes amount (0..1) of color a into color b.
            /// </summary>
            public static Color Blend(Color a, Color b, double amount)
            {
                return Color.FromArgb(
                    (int)Math.Round(a.R * amount + b.R * (1 - amount)),
                    (int)Math.Round(a.G * amount + b.G * (1 - amount)),
                    (int)Math.Round(a.B * amount + b.B * (1 - amount)));
            }
        }

        #endregion
    }

    /// <summary>
    /// Values of one kind keyed by an enum's numeric value, each either computed by Refresh or set
    /// explicitly (custom).
    /// </summary>
    internal sealed class StyleValues<T>
    {
        private readonly T[] _values;
        private readonly bool[] _custom;

        public StyleValues(Type keyType)
        {
            int count = 0;
            foreach (object key in Enum.GetValues(keyType))
                count = Math.Max(count, Convert.ToInt32(key) + 1);
            _values = new T[count];
            _custom = new bool[count];
        }

        public int Count
        {
            get { return _values.Length; }
        }

        public T this[int key]
        {
            get { return _values[key]; }
        }

        public void Set(int key, T value)
        {
            _values[key] = value;
            _custom[key] = true;
        }

        /// <summary>
        /// Replaces the values by the computed ones, keeping the custom ones if asked.
        /// </summary>
        public void Reset(Func<int, T> compute, bool keepCustom)
        {
            for (int i = 0; i < _values.Length; i++)
            {
                if (keepCustom && _custom[i])
                    continue;
                _values[i] = compute(i);
                _custom[i] = false;
            }
        }
    }

    /// <summary>
    /// The colors of an InputStyle, with the solid brushes made from them.
    /// </summary>
    public class StyleColorSet
    {
        private readonly InputStyle _owner;
        private readonly StyleValues<Color> _colors = new StyleValues<Color>(typeof(StyleColor));
        // Brushes are kept by color value, so one that a style still holds stays valid after the
        // color changes; they are disposed with the InputStyle.
        private readonly Dictionary<int, SolidBrush> _brushes = new Dictionary<int, SolidBrush>();

        internal StyleColorSet(InputStyle owner)
        {
            _owner = owner;
        }

        public Color this[StyleColor key]
        {
            get { return _colors[(int)key]; }
            set
            {
                _colors.Set((int)key, value);
                _owner.NotifyChanged();
            }
        }

        /// <summary>
        /// Returns a solid brush of the color; the style owns it, so callers don't dispose it.
        /// </summary>
        public Brush GetBrush(StyleColor key)
        {
            Color color = this[key];
            int argb = color.ToArgb();
            SolidBrush brush;
            if (!_brushes.TryGetValue(argb, out brush))
            {
                brush = new SolidBrush(color);
                _brushes.Add(argb, brush);
            }
            return brush;
        }

        /// <summary>
        /// Returns a brush provider that paints the color.
        /// </summary>
        public IBrushProvider GetBrushProvider(StyleColor key)
        {
            return new ColorValue(this[key]);
        }

        internal void Reset(InputStyle.Palette p, bool keepCustom)
        {
            _colors.Reset(key => GetDefault((StyleColor)key, p), keepCustom);
        }

        internal void Dispose()
        {
            foreach (SolidBrush brush in _brushes.Values)
                brush.Dispose();
            _brushes.Clear();
        }

        private static Color GetDefault(StyleColor key, InputStyle.Palette p)
        {
            switch (key)
            {
                case StyleColor.Text:
                case StyleColor.ButtonText:
                case StyleColor.ButtonHotText:
                case StyleColor.ButtonPressedText:
                case StyleColor.ButtonToggledText:
                case StyleColor.BoxText:
                case StyleColor.DropDownArrow:
                case StyleColor.DropDownArrowHot:
                case StyleColor.DropDownArrowPressed:
                case StyleColor.TooltipText:
                case StyleColor.CalendarArrowGlyph:
                case StyleColor.CalendarHeaderText:
                case StyleColor.CalendarText:
                case StyleColor.SubmenuArrow:
                case StyleColor.HotSubmenuArrow:
                case StyleColor.PressedSubmenuArrow:
                case StyleColor.StackScrollArrow:
                case StyleColor.MenuHeaderText:
                case StyleColor.MenuText:
                case StyleColor.MenuHotText:
                case StyleColor.MenuPressedText:
                case StyleColor.MenuCheckMark:
                    return p.Text;
                case StyleColor.DisabledText:
                case StyleColor.HeaderDisabledText:
                case StyleColor.HeaderGlyphDisabled:
                case StyleColor.ButtonDisabledText:
                case StyleColor.BoxDisabledText:
                case StyleColor.CheckMarkDisabled:
                case StyleColor.DropDownArrowDisabled:
                case StyleColor.TrackBarGlyphDisabled:
                case StyleColor.CalendarTextInactive:
                case StyleColor.DisabledSubmenuArrow:
                case StyleColor.MenuDisabledText:
                case StyleColor.MenuResizeGripper:
                case StyleColor.ScrollBarArrowDisabled:
                    return p.DisabledText;
                case StyleColor.HeaderText:
                case StyleColor.HeaderGlyph:
                case StyleColor.CheckMark:
                case StyleColor.CheckMarkHot:
                case StyleColor.CheckMarkPressed:
                case StyleColor.TrackBarGlyph:
                case StyleColor.CalendarArrowGlyphHot:
                case StyleColor.CalendarArrowGlyphPressed:
                case StyleColor.StackScrollHotArrow:
                    return p.AccentText;
                case StyleColor.ButtonPressedBorder:
                case StyleColor.TrackBarGlyphPressed:
                case StyleColor.CalendarHotToggledBorder:
                case StyleColor.DayTodayBorder:
                case StyleColor.MenuCheckBoxBorder:
                case StyleColor.ScrollBarThumbPressedBorder:
                case StyleColor.ScrollBarButtonPressedBorder:
                    return p.PressedBorder;
                case StyleColor.ButtonHotBorder:
                case StyleColor.ButtonBoxHotBorder:
                case StyleColor.BoxHotBorder:
                case StyleColor.TrackBarGlyphHot:
                case StyleColor.ScrollBarThumbHotBorder:
                case StyleColor.ScrollBarButtonHotBorder:
                    return p.HotBorder;
                case StyleColor.ButtonBorder:
                case StyleColor.ButtonBoxBorder:
                case StyleColor.BoxBorder:
                case StyleColor.TextBoxBorder:
                case StyleColor.ProgressBarBorder:
                case StyleColor.TrackBarSlider:
                case StyleColor.TooltipBorder:
                case StyleColor.DropDownBorder:
                case StyleColor.ScrollBarThumbBorder:
                    return p.Border;
                case StyleColor.ItemSeparator:
                case StyleColor.ButtonDisabledBorder:
                case StyleColor.BoxDisabledBorder:
                case StyleColor.ProgressBarDisabledBorder:
                case StyleColor.TrackBarSliderDisabled:
                case StyleColor.MenuSeparator:
                    return p.Separator;
                case StyleColor.BoxBackground:
                    return p.Box;
                case StyleColor.BoxDisabledBackground:
                    return p.BoxDisabled;
                case StyleColor.DropDownBackground:
                case StyleColor.TooltipBackground:
                    return p.DropDown;
                case StyleColor.ScrollBarButtonBorder:
                case StyleColor.ScrollBarButtonDisabledBorder:
                    return p.Track;
                case StyleColor.ScrollBarArrow:
                    return InputStyle.Palette.Blend(p.Text, p.Back, 0.6);
                default:
                    return Color.Empty;
            }
        }
    }

    /// <summary>
    /// The background brushes of an InputStyle.
    /// </summary>
    public class StyleBrushSet
    {
        private readonly InputStyle _owner;
        private readonly StyleValues<BrushValue> _brushes = new StyleValues<BrushValue>(typeof(StyleBrush));

        internal StyleBrushSet(InputStyle owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Returns the brush provider of the key; null for StyleBrush.None.
        /// </summary>
        public IBrushProvider GetBrushProvider(StyleBrush key)
        {
            return _brushes[(int)key];
        }

        /// <summary>
        /// Sets the brush of the key (a solid color or a gradient), overriding the computed one.
        /// </summary>
        public void SetBrush(StyleBrush key, BrushValue brush)
        {
            _brushes.Set((int)key, brush);
            _owner.NotifyChanged();
        }

        internal void Reset(InputStyle.Palette p, bool keepCustom)
        {
            _brushes.Reset(key => GetDefault((StyleBrush)key, p), keepCustom);
        }

        private static BrushValue GetDefault(StyleBrush key, InputStyle.Palette p)
        {
            Color color;
            switch (key)
            {
                case StyleBrush.Panel:
                    color = p.Back;
                    break;
                case StyleBrush.GroupHeader:
                    return new GradientValue(InputStyle.Palette.Blend(p.Accent, p.Back, 0.15), p.Back,
                        LinearGradientMode.Horizontal);
                case StyleBrush.Button:
                    return new GradientValue(p.Face, InputStyle.Palette.Blend(p.Border, p.Face, 0.12),
                        LinearGradientMode.Vertical);
                case StyleBrush.ProgressBar:
                    return new GradientValue(InputStyle.Palette.Blend(Color.White, p.Accent, 0.3), p.Accent,
                        LinearGradientMode.Vertical);
                case StyleBrush.ButtonDisabled:
                    color = p.FaceDisabled;
                    break;
                case StyleBrush.ButtonHot:
                case StyleBrush.MenuHot:
                case StyleBrush.CalendarHotDay:
                case StyleBrush.ScrollBarButtonHot:
                    color = p.Hot;
                    break;
                case StyleBrush.ButtonPressed:
                case StyleBrush.MenuPressed:
                case StyleBrush.CalendarPressedDay:
                case StyleBrush.ScrollBarButtonPressed:
                    color = p.Pressed;
                    break;
                case StyleBrush.ButtonToggled:
                case StyleBrush.CheckBoxChecked:
                case StyleBrush.MenuCheckBox:
                case StyleBrush.CalendarToggledDay:
                    color = p.Toggled;
                    break;
                case StyleBrush.CheckBox:
                    color = p.Box;
                    break;
                case StyleBrush.CheckBoxDisabled:
                    color = p.BoxDisabled;
                    break;
                case StyleBrush.ProgressBarDisabled:
                    color = p.Separator;
                    break;
                case StyleBrush.MenuHeader:
                case StyleBrush.CalendarHeader:
                    color = InputStyle.Palette.Blend(p.Accent, p.DropDown, 0.12);
                    break;
                case StyleBrush.ScrollBarThumb:
                    color = InputStyle.Palette.Blend(p.Border, p.Back, 0.6);
                    break;
                case StyleBrush.ScrollBarThumbHot:
                    color = InputStyle.Palette.Blend(p.Border, p.Back, 0.85);
                    break;
                case StyleBrush.ScrollBarThumbPressed:
                    color = p.HotBorder;
                    break;
                case StyleBrush.ScrollBarButton:
                case StyleBrush.ScrollBarButtonDisabled:
                case StyleBrush.ScrollBarTrack:
                    color = p.Track;
                    break;
                default:
                    return null;
            }
            return new ColorValue(color);
        }
    }

    /// <summary>
    /// The fonts of an InputStyle.
    /// </summary>
    public class StyleFontSet
    {
        private readonly StyleFontInfo[] _fonts;

        internal StyleFontSet(InputStyle owner)
        {
            _fonts = new StyleFontInfo[Enum.GetValues(typeof(StyleFont)).Length];
            for (int i = 0; i < _fonts.Length; i++)
            {
                // Headers are the bold form of the base font; the other fonts are the base font.
                var key = (StyleFont)i;
                var style = key == StyleFont.HeaderText || key == StyleFont.MenuHeader
                    ? FontStyle.Bold : FontStyle.Regular;
                _fonts[i] = new StyleFontInfo(owner, style);
            }
        }

        public StyleFontInfo this[StyleFont key]
        {
            get { return _fonts[(int)key]; }
        }

        /// <summary>
        /// Forgets the fonts made so far, so the next GetFont makes them anew (after the base
        /// font or the zoom changed).
        /// </summary>
        public void ResetFonts()
        {
            foreach (StyleFontInfo font in _fonts)
                font.ClearCache(false);
        }

        internal void Reset(bool keepCustom)
        {
            foreach (StyleFontInfo font in _fonts)
                font.Reset(keepCustom);
        }

        internal void Dispose()
        {
            foreach (StyleFontInfo font in _fonts)
                font.ClearCache(true);
        }
    }

    /// <summary>
    /// One font of an InputStyle: a specific font, or else the base font given to GetFont (the
    /// panel's Font, or the system's default font) in this entry's font style.
    /// </summary>
    public class StyleFontInfo
    {
        private readonly InputStyle _owner;
        private readonly FontStyle _style;
        private Font _specificFont;
        private readonly Dictionary<(Font, float), Font> _cache = new Dictionary<(Font, float), Font>();
        private readonly List<Font> _made = new List<Font>();

        internal StyleFontInfo(InputStyle owner, FontStyle style)
        {
            _owner = owner;
            _style = style;
        }

        /// <summary>
        /// The font used as is (zoomed) instead of the base font; null for the base font.
        /// </summary>
        public Font SpecificFont
        {
            get { return _specificFont; }
            set
            {
                _specificFont = value;
                ClearCache(false);
                _owner.NotifyChanged();
            }
        }

        /// <summary>
        /// Returns the font for a base font and a zoom factor. The style keeps the font, so
        /// callers don't dispose it.
        /// </summary>
        public Font GetFont(Font baseFont, float zoomFactor)
        {
            Font source = _specificFont ?? baseFont ?? SystemFonts.DefaultFont;
            FontStyle style = _specificFont != null ? source.Style : source.Style | _style;
            if (zoomFactor == 1f && style == source.Style)
                return source;

            Font font;
            if (!_cache.TryGetValue((source, zoomFactor), out font))
            {
                font = new Font(source.FontFamily, source.Size * zoomFactor, style, source.Unit,
                    source.GdiCharSet, source.GdiVerticalFont);
                _cache.Add((source, zoomFactor), font);
                _made.Add(font);
            }
            return font;
        }

        internal void Reset(bool keepCustom)
        {
            if (!keepCustom && _specificFont != null)
            {
                _specificFont = null;
                ClearCache(false);
            }
        }

        /// <summary>
        /// Forgets the fonts made; disposes them only with the style, since panels may still
        /// paint with them until their styles are rebuilt.
        /// </summary>
        internal void ClearCache(bool dispose)
        {
            _cache.Clear();
            if (dispose)
            {
                foreach (Font font in _made)
                    font.Dispose();
                _made.Clear();
            }
        }
    }

    /// <summary>
    /// The integer constants of an InputStyle (sizes in pixels before zoom, and the tooltip
    /// gradient).
    /// </summary>
    public class StyleConstSet
    {
        private readonly InputStyle _owner;
        private readonly StyleValues<int> _values = new StyleValues<int>(typeof(StyleConst));

        internal StyleConstSet(InputStyle owner)
        {
            _owner = owner;
        }

        public int this[StyleConst key]
        {
            get { return _values[(int)key]; }
            set
            {
                _values.Set((int)key, value);
                _owner.NotifyChanged();
            }
        }

        internal void Reset(bool keepCustom)
        {
            _values.Reset(key => GetDefault((StyleConst)key), keepCustom);
        }

        private static int GetDefault(StyleConst key)
        {
            switch (key)
            {
                case StyleConst.CheckBoxSize: return 13;
                case StyleConst.RadioBoxSize: return 13;
                case StyleConst.RadioMarkSize: return 7;
                case StyleConst.NavigatorSeparatorWidth: return 6;
                case StyleConst.ProgressBarPadding: return 1;
                case StyleConst.TrackBarThumbWidth: return 8;
                case StyleConst.TrackBarThumbHeight: return 16;
                case StyleConst.TrackBarTickWidth: return 1;
                case StyleConst.TrackBarTickHeight: return 5;
                case StyleConst.GripPanelHeight: return 12;
                case StyleConst.StackScrollButtonHeight: return 16;
                case StyleConst.MenuSeparatorLeftPadding: return 26;
                case StyleConst.TooltipGradient: return (int)ToolTipGradient.None;
                default: return 0;
            }
        }
    }

    /// <summary>
    /// The on/off settings of an InputStyle.
    /// </summary>
    public class StyleFlagSet
    {
        private readonly InputStyle _owner;
        private readonly StyleValues<bool> _values = new StyleValues<bool>(typeof(StyleFlag));

        internal StyleFlagSet(InputStyle owner)
        {
            _owner = owner;
        }

        public bool this[StyleFlag key]
        {
            get { return _values[(int)key]; }
            set
            {
                _values.Set((int)key, value);
                _owner.NotifyChanged();
            }
        }

        internal void Reset(bool keepCustom)
        {
            _values.Reset(key => (StyleFlag)key == StyleFlag.TooltipBorder || (StyleFlag)key == StyleFlag.TooltipShadow,
                keepCustom);
        }
    }

    /// <summary>
    /// The glyphs of an InputStyle (arrows, check marks, plus and minus, ...). Each is drawn as a
    /// shape, or taken from an image a theme gave, and handed out in any color.
    /// </summary>
    public class StyleGlyphSet
    {
        private readonly InputStyle _owner;
        private readonly StyleValues<Image> _images = new StyleValues<Image>(typeof(StyleGlyph));
        private readonly bool[] _keepColors;
        private readonly Dictionary<(StyleGlyph, int, bool), Image> _colored =
            new Dictionary<(StyleGlyph, int, bool), Image>();
        private readonly List<Image> _made = new List<Image>();
        private static readonly Dictionary<StyleGlyph, bool[,]> _shapes = new Dictionary<StyleGlyph, bool[,]>();

        internal StyleGlyphSet(InputStyle owner)
        {
            _owner = owner;
            _keepColors = new bool[_images.Count];
        }

        /// <summary>
        /// Returns the glyph as an image in the color, mirrored when rightToLeft. The style keeps
        /// the image, so callers don't dispose it. Null for StyleGlyph.None.
        /// </summary>
        public Image GetColored(StyleGlyph glyph, Color color, bool rightToLeft)
        {
            if (glyph == StyleGlyph.None)
                return null;
            var key = (glyph, color.ToArgb(), rightToLeft);
            Image image;
            if (!_colored.TryGetValue(key, out image))
            {
                image = MakeColored(glyph, color, rightToLeft);
                _colored.Add(key, image);
                _made.Add(image);
            }
            return image;
        }

        /// <summary>
        /// Returns the size of the glyph in pixels before zoom.
        /// </summary>
        public Size GetSize(StyleGlyph glyph)
        {
            if (glyph == StyleGlyph.None)
                return Size.Empty;
            Image image = _images[(int)glyph];
            if (image != null)
                return image.Size;
            bool[,] shape = GetShape(glyph);
            return new Size(shape.GetLength(0), shape.GetLength(1));
        }

        /// <summary>
        /// Replaces the drawn glyph by an image (null goes back to the drawn one). With keepColors
        /// false only the image's alpha counts: the glyph is painted in the color asked for;
        /// with true the image is used with its own colors.
        /// </summary>
        public void Update(StyleGlyph glyph, Image image, bool keepColors)
        {
            _images.Set((int)glyph, image);
            _keepColors[(int)glyph] = keepColors;
            Forget(glyph);
            _owner.NotifyChanged();
        }

        internal void Reset(bool keepCustom)
        {
            _images.Reset(key => null, keepCustom);
            for (int i = 0; i < _keepColors.Length; i++)
            {
                if (_images[i] == null)
                {
                    _keepColors[i] = false;
                    Forget((StyleGlyph)i);
                }
            }
        }

        internal void Dispose()
        {
            _colored.Clear();
            foreach (Image image in _made)
                image.Dispose();
            _made.Clear();
        }

        // The colored images of the glyph are dropped from the cache but not disposed, since a
        // style may still paint with them.
        private void Forget(StyleGlyph glyph)
        {
            var keys = new List<(StyleGlyph, int, bool)>();
            foreach (var key in _colored.Keys)
            {
                if (key.Item1 == glyph)
                    keys.Add(key);
            }
            foreach (var key in keys)
                _colored.Remove(key);
        }

        private Image MakeColored(StyleGlyph glyph, Color color, bool rightToLeft)
        {
            Image image = _images[(int)glyph];
            Bitmap result;
            if (image != null && _keepColors[(int)glyph])
            {
                result = new Bitmap(image);
            }
            else if (image != null)
            {
                result = new Bitmap(image);
                for (int y = 0; y < result.Height; y++)
                {
                    for (int x = 0; x < result.Width; x++)
                    {
                        int alpha = result.GetPixel(x, y).A * color.A / 255;
                        result.SetPixel(x, y, Color.FromArgb(alpha, color));
                    }
                }
            }
            else
            {
                bool[,] shape = GetShape(glyph);
                result = new Bitmap(shape.GetLength(0), shape.GetLength(1));
                for (int y = 0; y < result.Height; y++)
                {
                    for (int x = 0; x < result.Width; x++)
                    {
                        result.SetPixel(x, y, shape[x, y] ? color : Color.Transparent);
                    }
                }
            }
            if (rightToLeft)
                result.RotateFlip(RotateFlipType.RotateNoneFlipX);
            return result;
        }

        #region Drawn glyphs

        private static bool[,] GetShape(StyleGlyph glyph)
        {
            lock (_shapes)
            {
                bool[,] shape;
                if (!_shapes.TryGetValue(glyph, out shape))
                {
                    shape = DrawShape(glyph);
                    _shapes.Add(glyph, shape);
                }
                return shape;
            }
        }

        /// <summary>
        /// Draws the plain shape of a glyph as a pixel mask, indexed [x, y].
        /// </summary>
        private static bool[,] DrawShape(StyleGlyph glyph)
        {
            switch (glyph)
            {
                case StyleGlyph.ArrowDown:
                case StyleGlyph.ExpandGroup:
                    return Triangle(9, false, false);
                case StyleGlyph.ArrowUp:
                case StyleGlyph.CollapseGroup:
                    return Triangle(9, false, true);
                case StyleGlyph.ArrowRight:
                    return Triangle(9, true, false);
                case StyleGlyph.ArrowLeft:
                    return Triangle(9, true, true);
                case StyleGlyph.SmallArrowDown:
                    return Triangle(7, false, false);
                case StyleGlyph.SmallArrowUp:
                    return Triangle(7, false, true);
                case StyleGlyph.SubmenuArrow:
                case StyleGlyph.NextMonthArrow:
                    return Triangle(7, true, false);
                case StyleGlyph.PrevMonthArrow:
                    return Triangle(7, true, true);
                case StyleGlyph.NextYearArrow:
                    return Twice(Triangle(7, true, false));
                case StyleGlyph.PrevYearArrow:
                    return Twice(Triangle(7, true, true));
                case StyleGlyph.CheckMark:
                case StyleGlyph.MenuCheckMark:
                    return CheckMark();
                case StyleGlyph.IndeterminateMark:
                    return Fill(new bool[7, 7], 0, 0, 7, 7);
                case StyleGlyph.MinusButton:
                    return Fill(new bool[9, 9], 0, 4, 9, 1);
                case StyleGlyph.PlusButton:
                    return Fill(Fill(new bool[9, 9], 0, 4, 9, 1), 4, 0, 1, 9);
                case StyleGlyph.CalendarDropDown:
                    return Calendar();
                case StyleGlyph.PopupResizeGripper:
                    return Gripper();
                default:
                    return new bool[0, 0];
            }
        }

        private static bool[,] Fill(bool[,] shape, int x, int y, int width, int height)
        {
            for (int i = x; i < x + width; i++)
                for (int j = y; j < y + height; j++)
                    shape[i, j] = true;
            return shape;
        }

        /// <summary>
        /// A solid triangle with a base of size pixels: pointing down (or up when flip), or, when
        /// sideways, pointing right (or left when flip).
        /// </summary>
        private static bool[,] Triangle(int size, bool sideways, bool flip)
        {
            int depth = (size + 1) / 2;
            var shape = sideways ? new bool[depth, size] : new bool[size, depth];
            for (int d = 0; d < depth; d++)
            {
                int row = flip ? depth - 1 - d : d;
                for (int i = d; i < size - d; i++)
                {
                    if (sideways)
                        shape[row, i] = true;
                    else
                        shape[i, row] = true;
                }
            }
            return shape;
        }

        /// <summary>
        /// Two copies of a shape side by side (the double arrows).
        /// </summary>
        private static bool[,] Twice(bool[,] single)
        {
            int width = single.GetLength(0), height = single.GetLength(1);
            var shape = new bool[width * 2, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    shape[x, y] = shape[x + width, y] = single[x, y];
            return shape;
        }

        /// <summary>
        /// A check mark two pixels thick, 9 by 8: down to the right, then up to the top right.
        /// </summary>
        private static bool[,] CheckMark()
        {
            var shape = new bool[9, 8];
            for (int x = 0; x < 9; x++)
            {
                int y = x <= 3 ? 3 + x : 9 - x;
                shape[x, y] = shape[x, y + 1] = true;
            }
            return shape;
        }

        /// <summary>
        /// A small calendar page, 12 by 12: outline, header band, two rings and six day cells.
        /// </summary>
        private static bool[,] Calendar()
        {
            var shape = new bool[12, 12];
            Fill(shape, 0, 1, 12, 3);
            Fill(shape, 0, 1, 1, 11);
            Fill(shape, 11, 1, 1, 11);
            Fill(shape, 0, 11, 12, 1);
            shape[3, 0] = shape[8, 0] = true;
            for (int x = 2; x <= 8; x += 3)
            {
                Fill(shape, x, 5, 2, 2);
                Fill(shape, x, 8, 2, 2);
            }
            return shape;
        }

        /// <summary>
        /// The resize gripper of a drop-down: 2 by 2 dots in the bottom right triangle of a 3 by 3
        /// grid, 8 by 8 in all.
        /// </summary>
        private static bool[,] Gripper()
        {
            var shape = new bool[8, 8];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    if (i + j >= 2)
                        Fill(shape, i * 3, j * 3, 2, 2);
            return shape;
        }

        #endregion
    }
}
