using System.Drawing;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// Makes the styles of one component's element from the shared styles of the panel's
    /// <see cref="InputPanelStyleBuilder"/>: the element's own style carries the component's
    /// alignment and offsets, text styles are copied when the element changes them, and the text
    /// colours follow the panel's ForeColor.
    /// </summary>
    internal class StyleFactory
    {
        private InputComponent _component;

        internal StyleFactory(InputComponent component)
        {
            _component = component;
        }

        /// <summary>
        /// Returns the style of the component's element based on <paramref name="template"/>:
        /// a copy that places the element's box in its cell by the component's horizontal and
        /// vertical alignment (when they are set), with the component's Padding (zoomed) and the
        /// element's offsets added to the margins.
        /// </summary>
        internal Style GetElementStyle(Element element, Style template)
        {
            Style style = template != null ? template.Clone() : new Style();
            Alignment horizontal;
            if (ToAlignment(_component.EffectiveHorizontalAlign, out horizontal))
            {
                style.HorizontalAlignment = horizontal;
            }
            Alignment vertical;
            if (ToAlignment(_component.EffectiveVerticalAlign, out vertical))
            {
                style.VerticalAlignment = vertical;
            }
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;
            System.Windows.Forms.Padding padding = _component.Padding;
            C1InputPanel panel = _component.InputPanel;
            if (padding != System.Windows.Forms.Padding.Empty)
            {
                left = Zoom(panel, padding.Left);
                top = Zoom(panel, padding.Top);
                right = Zoom(panel, padding.Right);
                bottom = Zoom(panel, padding.Bottom);
            }
            XInputElement xe = element as XInputElement;
            if (xe != null)
            {
                left += xe.OffsetX;
                top += xe.OffsetY;
            }
            if (left != 0 || top != 0 || right != 0 || bottom != 0)
            {
                Thickness margins = style.Margins;
                style.Margins = new Thickness(margins.Left + left, margins.Top + top, margins.Right + right, margins.Bottom + bottom);
            }
            return style;
        }

        /// <summary>
        /// Returns a text style based on <paramref name="template"/>: the shared style itself, or
        /// a copy of it when <paramref name="modifiable"/> is set, for the caller to change.
        /// </summary>
        internal Style GetDerivedStyle(Style template, bool modifiable)
        {
            if (template == null)
            {
                return new Style();
            }
            return modifiable ? template.Clone() : template;
        }

        /// <summary>
        /// Whether the component's texts get the extra padding for the descender area (the
        /// component's FontPadding).
        /// </summary>
        internal bool DoPadFonts
        {
            get { return _component.FontPadding; }
        }

        /// <summary>
        /// Returns the colour for enabled text: the panel's ForeColor when it is set, otherwise
        /// the theme's <paramref name="themeColor"/>.
        /// </summary>
        internal Color AdjustForeColor(Color themeColor)
        {
            C1InputPanel panel = _component.InputPanel;
            if (panel != null)
            {
                XInputPanel root = panel.XInputPanel;
                if (root != null && !root.ForeColor.IsEmpty)
                {
                    return root.ForeColor;
                }
            }
            return themeColor;
        }

        private static int Zoom(C1InputPanel panel, int value)
        {
            return panel != null ? panel.Zoom(value) : value;
        }

        private static bool ToAlignment(InputContentAlignment value, out Alignment alignment)
        {
            switch (value)
            {
                case InputContentAlignment.Near:
                    alignment = Alignment.Near;
                    return true;
                case InputContentAlignment.Far:
                    alignment = Alignment.Far;
                    return true;
                case InputContentAlignment.Center:
                    alignment = Alignment.Middle;
                    return true;
                case InputContentAlignment.Spread:
                    alignment = Alignment.Stretch;
                    return true;
            }
            alignment = Alignment.Default;
            return false;
        }
    }
}
