// Stand-in for the theme object that a theme controller hands to C1InputPanel.ThemeChanged(object).
// The real theme belongs to another product and can't be had here. This one is a plain collection
// of named values (colours, brushes (a Color for a solid brush, a ThemeGradient for a gradient),
// fonts, images, ints, bools and enum values) keyed by the paths C1InputPanel.cs uses, e.g.
// @"C1InputPanel\Elements\Buttons\Default\Background". A program or test fills it; ThemeReader
// (C1.Framework, own code) reads it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.Win.Themes
{
    /// <summary>
    /// A theme: named values keyed by their paths (case-insensitive).
    /// </summary>
    public class Theme
    {
        private readonly Dictionary<string, object> _values =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets or sets the value under a path; null when there is none. Setting null removes it.
        /// </summary>
        public object this[string path]
        {
            get
            {
                object value;
                return _values.TryGetValue(path, out value) ? value : null;
            }
            set
            {
                if (value == null)
                    _values.Remove(path);
                else
                    _values[path] = value;
            }
        }

        /// <summary>
        /// Tells whether the theme has a value under the path.
        /// </summary>
        public bool Contains(string path)
        {
            return _values.ContainsKey(path);
        }
    }

    /// <summary>
    /// A linear gradient brush of a theme, between two colours.
    /// </summary>
    public class ThemeGradient
    {
        public ThemeGradient(Color color1, Color color2, LinearGradientMode mode)
        {
            Color1 = color1;
            Color2 = color2;
            Mode = mode;
        }

        public Color Color1 { get; }
        public Color Color2 { get; }
        public LinearGradientMode Mode { get; }
    }
}
