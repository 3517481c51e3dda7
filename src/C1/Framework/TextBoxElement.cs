using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Hosts a WinForms TextBox (made by <see cref="CreateTextBoxControl"/>, borderless) over the
    /// element's content rectangle; it sizes to one line of its text in the render style's font.
    /// </summary>
    public class TextBoxElement : ControlHostElement
    {
        public TextBoxElement()
        {
            TextBox textBox = CreateTextBoxControl();
            textBox.BorderStyle = BorderStyle.None;
            textBox.AutoSize = false;
            textBox.Margin = Padding.Empty;
            textBox.TabStop = false;
            textBox.Visible = false;
            Control = textBox;
        }

        /// <summary>
        /// Creates the hosted text box.
        /// </summary>
        protected virtual TextBox CreateTextBoxControl()
        {
            return new TextBoxWithTabHandling();
        }

        public TextBox TextBox
        {
            get { return (TextBox)Control; }
        }

        public string Text
        {
            get { return TextBox.Text; }
            set
            {
                TextBox.Text = value;
                if (AutoWidth)
                {
                    SetDirty();
                }
            }
        }

        protected override Size MeasureContent(Graphics g)
        {
            return Measure(RenderStyle, g, TextBox.Text.Length > 0 ? TextBox.Text : " ", -1);
        }

        public override void ApplyStyle()
        {
            base.ApplyStyle();
            UpdateAlignment();
        }

        /// <summary>
        /// Aligns the text box's text by the render style's horizontal alignment.
        /// </summary>
        protected void UpdateAlignment()
        {
            switch (RenderStyle.HorizontalAlignment)
            {
                case Alignment.Center:
                case Alignment.Middle:
                    TextBox.TextAlign = HorizontalAlignment.Center;
                    break;
                case Alignment.Far:
                    TextBox.TextAlign = HorizontalAlignment.Right;
                    break;
                default:
                    TextBox.TextAlign = HorizontalAlignment.Left;
                    break;
            }
        }
    }
}
