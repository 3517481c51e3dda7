using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// A row of child elements that acts as a button: it is hot while the mouse is over it,
    /// pressed while the left button is held on it, and raises <see cref="Click"/> when the
    /// button is released over it.
    /// </summary>
    public class ButtonElement : RowPanel
    {
        /// <summary>
        /// Raised when the button is clicked.
        /// </summary>
        public event EventHandler Click;

        public ButtonElement()
        {
            HitTestable = true;
        }

        /// <summary>
        /// Performs the click: raises <see cref="Click"/>.
        /// </summary>
        protected virtual void OnClick()
        {
            EventHandler handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override void OnMouseEnter(EventArgs e)
        {
            OnMouseEnterHover(e);
        }

        /// <summary>
        /// The mouse came over the button (on entering, or moving onto it while it was not hot):
        /// it becomes hot.
        /// </summary>
        public virtual void OnMouseEnterHover(EventArgs e)
        {
            IsHot = true;
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && IsEnabled)
            {
                IsPressed = true;
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (!IsHot && IsMouseOver(e.Location))
            {
                OnMouseEnterHover(e);
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && IsPressed)
            {
                IsPressed = false;
                if (IsEnabled && IsMouseOver(e.Location))
                {
                    OnClick();
                }
            }
        }

        /// <summary>
        /// True when a point of the root's space is over the button.
        /// </summary>
        internal bool IsMouseOver(Point point)
        {
            return GetBounds(null).Contains(point);
        }
    }
}
