using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// An element that shows a real WinForms control over its content rectangle: the control
    /// (or the <see cref="HostPanel"/> holding it) is added to the host control and kept on the
    /// element's bounds by <see cref="UpdateControlBounds"/>, hidden while the element is not
    /// shown, enabled with the element and styled by <see cref="ApplyStyle"/>. The control's Tag
    /// is the element.
    /// </summary>
    public class ControlHostElement : Element
    {
        private Control _control;
        private bool _settingFont;
        private object _styled;
        private Rectangle _cut;

        public ControlHostElement()
        {
        }

        public ControlHostElement(Style style, Control control)
        {
            Style = style;
            Control = control;
        }

        /// <summary>
        /// The hosted control.
        /// </summary>
        public Control Control
        {
            get { return _control; }
            set
            {
                if (_control == value)
                {
                    return;
                }
                if (_control != null)
                {
                    if (_control.Tag == this)
                    {
                        _control.Tag = null;
                    }
                    Control outer = HostPanel ?? _control;
                    if (outer.Parent != null && outer.Parent == HostControl)
                    {
                        outer.Parent.Controls.Remove(outer);
                    }
                }
                _control = value;
                if (value != null)
                {
                    value.Tag = this;
                }
                SetDirty();
            }
        }

        /// <summary>
        /// A container placed in the host control that holds the hosted control (filling it), or
        /// null to place the control itself.
        /// </summary>
        protected virtual Control HostPanel
        {
            get { return null; }
        }

        /// <summary>
        /// True while the control's font is being set (setting it can raise events that apply the
        /// style again).
        /// </summary>
        protected internal bool SettingFont
        {
            get { return _settingFont; }
            set { _settingFont = value; }
        }

        /// <summary>
        /// Places the control over the element's content rectangle in the host control, adding
        /// it there the first time (and then applying the style); hides it while the element is
        /// not shown or has no host.
        /// </summary>
        public virtual void UpdateControlBounds()
        {
            if (_control == null)
            {
                return;
            }
            Control panel = HostPanel;
            if (panel != null && _control.Parent != panel)
            {
                _control.Dock = DockStyle.Fill;
                panel.Controls.Add(_control);
            }
            Control outer = panel ?? _control;
            Control host = HostControl;
            if (host == null || !IsVisible)
            {
                outer.Visible = false;
                return;
            }
            // Enabled state, colours (theme), font (zoom) and direction as last applied.
            object styled = Tuple.Create(IsEnabled, GetForeColor(this, false), GetBackColor(this), GetFont(this), RightToLeft);
            if (outer.Parent != host)
            {
                host.Controls.Add(outer);
                ApplyStyle();
            }
            else if (!styled.Equals(_styled))
            {
                // The element or an ancestor changed state or style since the style was applied.
                ApplyStyle();
            }
            _styled = styled;
            Rectangle bounds = RenderStyle.Deflate(GetBounds(null));
            if (outer.Bounds != bounds)
            {
                outer.Bounds = bounds;
            }
            // A scrolling ancestor shows only its inside: the control is cut to it, so it covers
            // neither the scroll bars nor what lies beyond.
            Rectangle visible = bounds;
            for (Element p = Parent; p != null; p = p.Parent)
            {
                if (p.ClipsChildren)
                {
                    visible.Intersect(p.GetBounds(null));
                }
            }
            visible.Offset(-bounds.X, -bounds.Y);
            if (visible != _cut || (outer.Region == null) != (visible.Size == bounds.Size))
            {
                _cut = visible;
                outer.Region = visible.Size == bounds.Size ? null : new Region(visible);
            }
            _control.Visible = true;
            outer.Visible = true;
        }

        /// <summary>
        /// Applies the element's state and render style to the control: enabled state, font,
        /// colours and direction.
        /// </summary>
        public virtual void ApplyStyle()
        {
            if (_control == null)
            {
                return;
            }
            _control.Enabled = IsEnabled;
            _control.ForeColor = Color.FromArgb(255, GetForeColor(this, false));
            _control.BackColor = Color.FromArgb(255, GetBackColor(this));
            _control.RightToLeft = RightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
            if (!_settingFont)
            {
                _settingFont = true;
                _control.Font = GetFont(this);
                _settingFont = false;
            }
        }

        /// <summary>
        /// Sizes to the control's current size.
        /// </summary>
        protected override Size MeasureContent(Graphics g)
        {
            return _control == null ? Size.Empty : _control.Size;
        }

        public override void Render(Graphics g, Rectangle clip)
        {
            base.Render(g, clip);
            UpdateControlBounds();
        }

        /// <summary>
        /// Hides the control when the element is no longer shown (it is placed again when the
        /// element is painted).
        /// </summary>
        internal override void OnTreeVisibilityChanged()
        {
            if (_control != null && (HostControl == null || !IsVisible))
            {
                Control outer = HostPanel ?? _control;
                outer.Visible = false;
            }
        }

        /// <summary>
        /// The element got the focus: the control takes it.
        /// </summary>
        public override void OnGotFocus(EventArgs e)
        {
            if (_control != null && _control.CanFocus && !_control.ContainsFocus)
            {
                _control.Focus();
            }
        }

        protected override void OnStateChanged(ElementFlags oldFlags)
        {
            if (((oldFlags & ElementFlags.Enabled) != 0) != Enabled && _control != null)
            {
                _control.Enabled = IsEnabled;
            }
        }
    }
}
