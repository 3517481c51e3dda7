using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// The text box of a <see cref="TextBoxElement"/>: Tab, Shift+Tab, Enter and Escape go to the
    /// hosting view for element navigation (when the view handles element focus) instead of being
    /// typed, and a grey <see cref="CueBanner"/> is shown while the box is empty and not focused.
    /// </summary>
    public class TextBoxWithTabHandling : TextBox
    {
        private const int WM_PAINT = 0x000F;

        private string _cueBanner = string.Empty;

        public TextBoxWithTabHandling()
        {
        }

        /// <summary>
        /// Hint text shown while the box is empty and not focused.
        /// </summary>
        public string CueBanner
        {
            get { return _cueBanner; }
            set
            {
                _cueBanner = value ?? string.Empty;
                Invalidate();
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            XView view = FindView();
            if (view != null && view.HandleElementFocus)
            {
                switch (keyData)
                {
                    case Keys.Tab:
                    case Keys.Tab | Keys.Shift:
                    case Keys.Enter:
                    case Keys.Escape:
                        return view.IsInputKey(this, keyData);
                }
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A Tab handled by the view must not also be typed into the box.
            if (e.KeyData == Keys.Tab || e.KeyData == (Keys.Tab | Keys.Shift))
            {
                e.SuppressKeyPress = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && _cueBanner.Length > 0 && TextLength == 0 && !Focused)
            {
                using (Graphics g = CreateGraphics())
                {
                    TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
                    if (TextAlign == HorizontalAlignment.Center)
                    {
                        flags |= TextFormatFlags.HorizontalCenter;
                    }
                    else if (TextAlign == HorizontalAlignment.Right)
                    {
                        flags |= TextFormatFlags.Right;
                    }
                    TextRenderer.DrawText(g, _cueBanner, Font, ClientRectangle, SystemColors.GrayText, BackColor, flags);
                }
            }
        }

        private XView FindView()
        {
            for (Control c = Parent; c != null; c = c.Parent)
            {
                XView view = c as XView;
                if (view != null)
                {
                    return view;
                }
            }
            return null;
        }
    }
}
