namespace C1.Framework
{
    /// <summary>
    /// A style computed on demand over a base style: the values set on it (typically the
    /// theme-dependent colours, brushes, border and images) override the base style's, and every
    /// other value is read from the base style. The element that renders with a style that is not
    /// frozen gets a new DynamicStyle each time and fills it in <see cref="Element.UpdateStyle"/>,
    /// choosing by <see cref="Style.Name"/> and reading the builder through
    /// <see cref="Style.Owner"/>.
    /// </summary>
    public class DynamicStyle : Style
    {
        /// <summary>
        /// Sets no value: freezing a style with it fixes the style as it is.
        /// </summary>
        public static readonly DynamicStyle Empty = new DynamicStyle(null);

        public DynamicStyle(Style baseStyle)
        {
            _base = baseStyle;
        }
    }
}
