using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using C1.Win.Themes;

namespace C1.Framework
{
    /// <summary>
    /// Reads named values from the theme object that a theme controller hands to a control's
    /// ThemeChanged. Keys are paths such as "C1InputPanel\Content\Default\Background"; a theme
    /// of another kind than <see cref="Theme"/> has no values.
    /// </summary>
    internal class ThemeReader
    {
        private readonly Theme _theme;

        public ThemeReader(object theme)
        {
            _theme = theme as Theme;
        }

        /// <summary>
        /// Tells whether the theme has a value under the key.
        /// </summary>
        public bool HasValue(string key)
        {
            return _theme != null && _theme.Contains(key);
        }

        /// <summary>
        /// Returns the value under the key converted to T, or defaultValue when the theme has
        /// none. Enums convert from another enum or a number by value, and from a string by name,
        /// so a theme may store any enum whose members line up with T's. A value that can't be
        /// converted throws.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            if (!HasValue(key))
                return defaultValue;
            object value = _theme[key];
            if (value is T)
                return (T)value;

            Type type = typeof(T);
            if (type.IsEnum)
            {
                if (value is string)
                    return (T)Enum.Parse(type, (string)value, true);
                return (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public Color GetColor(string key)
        {
            return GetValue(key, Color.Empty);
        }

        public Font GetFont(string key)
        {
            return GetValue<Font>(key, null);
        }

        public Image GetImage(string key)
        {
            return GetValue<Image>(key, null);
        }

        public int GetInt(string key)
        {
            return GetValue(key, 0);
        }

        public bool GetBool(string key)
        {
            return GetValue(key, false);
        }
    }

    /// <summary>
    /// Turns theme values into the framework's value types.
    /// </summary>
    internal static class ThemeValues
    {
        /// <summary>
        /// Returns the brush under the key: a <see cref="ColorValue"/> for a colour, a
        /// <see cref="GradientValue"/> for a gradient, or null when the key holds no brush.
        /// </summary>
        public static BrushValue GetBrush(ThemeReader theme, string key)
        {
            object value = theme.GetValue<object>(key, null);
            if (value is BrushValue)
                return (BrushValue)value;
            if (value is Color)
                return new ColorValue((Color)value);
            ThemeGradient gradient = value as ThemeGradient;
            if (gradient != null)
                return new GradientValue(gradient.Color1, gradient.Color2, gradient.Mode);
            return null;
        }
    }

    /// <summary>
    /// An immutable brush description that gives elements their brushes. Each brush it makes is
    /// new, and the element that asked for it disposes it after use.
    /// </summary>
    public abstract class BrushValue : IBrushProvider
    {
        public bool DisposeBrushAfterUse
        {
            get { return true; }
        }

        public abstract Brush GetBrush(Rectangle rect);

        /// <summary>
        /// The one colour that best stands for the brush (for focus rectangles and the like).
        /// </summary>
        public abstract Color GetBrushColor();
    }

    /// <summary>
    /// A solid colour brush.
    /// </summary>
    public class ColorValue : BrushValue
    {
        public ColorValue(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public override Brush GetBrush(Rectangle rect)
        {
            return new SolidBrush(Color);
        }

        public override Color GetBrushColor()
        {
            return Color;
        }
    }

    /// <summary>
    /// A linear gradient between two colours across the painted rectangle.
    /// </summary>
    public class GradientValue : BrushValue
    {
        public GradientValue(Color color1, Color color2, LinearGradientMode mode)
        {
            Color1 = color1;
            Color2 = color2;
            Mode = mode;
        }

        public Color Color1 { get; }
        public Color Color2 { get; }
        public LinearGradientMode Mode { get; }

        public override Brush GetBrush(Rectangle rect)
        {
            // A gradient needs an area; an empty rectangle paints nothing anyway.
            if (rect.Width <= 0 || rect.Height <= 0)
                return new SolidBrush(Color1);
            return new LinearGradientBrush(rect, Color1, Color2, Mode);
        }

        /// <summary>
        /// The colour half-way between the two ends.
        /// </summary>
        public override Color GetBrushColor()
        {
            return Color.FromArgb(
                (Color1.A + Color2.A) / 2,
                (Color1.R + Color2.R) / 2,
                (Color1.G + Color2.G) / 2,
                (Color1.B + Color2.B) / 2);
        }
    }
}
