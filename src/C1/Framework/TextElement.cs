using System.Drawing;

namespace C1.Framework
{
    /// <summary>
    /// Shows a text with its render style's font, colour, alignment, wrapping and hotkey prefix.
    /// It sizes to the text: on one line when its width is automatic, else wrapped at its width
    /// when the style wraps.
    /// </summary>
    public class TextElement : Element
    {
        private string _text = string.Empty;

        public TextElement()
        {
        }

        public virtual string Text
        {
            get { return _text; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (_text != value)
                {
                    _text = value;
                    SetDirty();
                }
            }
        }

        protected override Size MeasureContent(Graphics g)
        {
            Style rs = RenderStyle;
            int maxWidth = -1;
            if (!AutoWidth && rs.WordWrap)
            {
                maxWidth = ContentBounds.Width;
            }
            return Measure(rs, g, Text, maxWidth);
        }

        public override void RenderContent(Graphics g, Rectangle contentBounds)
        {
            RenderContent(RenderStyle, g, Text, contentBounds);
        }
    }

    /// <summary>
    /// A text element that shows a value; it is pressed while the left mouse button is held on
    /// it.
    /// </summary>
    public class ValueElement : TextElement
    {
        private object _value;

        public ValueElement()
        {
        }

        /// <summary>
        /// The value shown (as its string form).
        /// </summary>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Text = value == null ? string.Empty : value.ToString();
            }
        }

        public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left && IsEnabled)
            {
                IsPressed = true;
            }
        }

        public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                IsPressed = false;
            }
        }

        public override void OnMouseLeave(System.EventArgs e)
        {
            base.OnMouseLeave(e);
            IsPressed = false;
        }
    }
}
