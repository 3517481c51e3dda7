// Stand-in for the rich tooltip control of another product, which can't be had here. Only the
// members the panel calls are here, and they work: the tooltip shows its text (HTML, through the
// framework's HtmlElement) in a small window near the pointer after InitialDelay, hides it after
// AutoPopDelay, on Hide or when the pointer leaves, honours Active, and raises LinkClicked with the
// link's HRef and Target and the mouse button when a link in it is clicked.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using C1.Framework;
using C1.Framework.Html;
using HtmlElement = C1.Framework.Html.HtmlElement;
using C1.Win.InputPanel;

namespace C1.Win.SuperTooltip
{
    /// <summary>
    /// Data of a click on a link in a tooltip.
    /// </summary>
    public class C1SuperLabelLinkClickedEventArgs : EventArgs
    {
        private readonly MouseButtons _button;
        private readonly string _href;
        private readonly string _target;

        public C1SuperLabelLinkClickedEventArgs(MouseButtons button, string href, string target)
        {
            _button = button;
            _href = href;
            _target = target;
        }

        /// <summary>The mouse button that clicked the link.</summary>
        public MouseButtons Button
        {
            get { return _button; }
        }

        /// <summary>The address of the link.</summary>
        public string HRef
        {
            get { return _href; }
        }

        /// <summary>The target of the link.</summary>
        public string Target
        {
            get { return _target; }
        }
    }

    /// <summary>
    /// A tooltip that shows HTML text. Texts are attached to controls with
    /// <see cref="SetToolTip"/> and shown automatically while the pointer rests on the control, or
    /// shown at a point with <see cref="Show(string, Control, Point)"/>.
    /// </summary>
    [ToolboxItem(false)]
    public class C1SuperTooltipBase : Component
    {
        private readonly Dictionary<Control, string> _texts = new Dictionary<Control, string>();
        private readonly ImageCollection _images = new ImageCollection();

        private bool _active = true;
        private int _automaticDelay = 500;
        private int _autoPopDelay = 5000;
        private int _initialDelay = 500;
        private int _reshowDelay = 100;
        private bool _showAlways;
        private Color _backColor = SystemColors.Info;
        private Color _foreColor = SystemColors.InfoText;
        private Font _font = Control.DefaultFont;
        private Color _borderColor = Color.Gray;
        private bool _border = true;
        private bool _shadow = true;
        private bool _roundedCorners = true;
        private bool _useFading = true;
        private double _opacity = 1.0;
        private bool _hitTestVisible;
        private int _maximumWidth;
        private bool _isBalloon;
        private bool _stripAmpersands;
        private ToolTipGradient _backgroundGradient = ToolTipGradient.None;
        private Image _backgroundImage;
        private InputImageLayout _backgroundImageLayout = InputImageLayout.TileStretch;

        private TipWindow _window;
        private Timer _showTimer;
        private Timer _hideTimer;
        private Control _hoverControl;
        private bool _tracking;
        private DateTime _lastHidden = DateTime.MinValue;

        public C1SuperTooltipBase()
        {
        }

        /// <summary>
        /// Occurs when a link in the shown tooltip is clicked.
        /// </summary>
        public event EventHandler<C1SuperLabelLinkClickedEventArgs> LinkClicked;

        #region Settings

        /// <summary>
        /// False keeps the tooltip from showing (and hides it).
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (!value)
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// Sets the other delays from one value: InitialDelay to it, AutoPopDelay to ten times it
        /// and ReshowDelay to a fifth of it.
        /// </summary>
        public int AutomaticDelay
        {
            get { return _automaticDelay; }
            set
            {
                _automaticDelay = value;
                _initialDelay = value;
                _autoPopDelay = value * 10;
                _reshowDelay = value / 5;
            }
        }

        /// <summary>Milliseconds an automatic tooltip stays shown.</summary>
        public int AutoPopDelay
        {
            get { return _autoPopDelay; }
            set { _autoPopDelay = value; }
        }

        /// <summary>Milliseconds the pointer rests on a control before its tooltip shows.</summary>
        public int InitialDelay
        {
            get { return _initialDelay; }
            set { _initialDelay = value; }
        }

        /// <summary>The delay used instead of InitialDelay shortly after a tooltip was hidden.</summary>
        public int ReshowDelay
        {
            get { return _reshowDelay; }
            set { _reshowDelay = value; }
        }

        /// <summary>True shows tooltips also when the control's form is not active.</summary>
        public bool ShowAlways
        {
            get { return _showAlways; }
            set { _showAlways = value; }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        public Font Font
        {
            get { return _font; }
            set { _font = value ?? Control.DefaultFont; }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        /// <summary>True draws a border line around the tooltip.</summary>
        public bool Border
        {
            get { return _border; }
            set { _border = value; }
        }

        /// <summary>True draws a shadow along the right and bottom edges.</summary>
        public bool Shadow
        {
            get { return _shadow; }
            set { _shadow = value; }
        }

        public bool RoundedCorners
        {
            get { return _roundedCorners; }
            set { _roundedCorners = value; }
        }

        /// <summary>True fades the tooltip in.</summary>
        public bool UseFading
        {
            get { return _useFading; }
            set { _useFading = value; }
        }

        public double Opacity
        {
            get { return _opacity; }
            set { _opacity = Math.Max(0, Math.Min(1, value)); }
        }

        /// <summary>
        /// False lets the tooltip go when the pointer comes onto it (unless it has links, which
        /// must stay clickable).
        /// </summary>
        public bool HitTestVisible
        {
            get { return _hitTestVisible; }
            set { _hitTestVisible = value; }
        }

        /// <summary>Width at which the text wraps; 0 for none.</summary>
        public int MaximumWidth
        {
            get { return _maximumWidth; }
            set { _maximumWidth = Math.Max(0, value); }
        }

        /// <summary>True shows the tooltip as a balloon (strongly rounded).</summary>
        public bool IsBalloon
        {
            get { return _isBalloon; }
            set { _isBalloon = value; }
        }

        /// <summary>True removes the hotkey ampersands from the text ("&amp;&amp;" stays as one).</summary>
        public bool StripAmpersands
        {
            get { return _stripAmpersands; }
            set { _stripAmpersands = value; }
        }

        public ToolTipGradient BackgroundGradient
        {
            get { return _backgroundGradient; }
            set { _backgroundGradient = value; }
        }

        public Image BackgroundImage
        {
            get { return _backgroundImage; }
            set { _backgroundImage = value; }
        }

        public InputImageLayout BackgroundImageLayout
        {
            get { return _backgroundImageLayout; }
            set { _backgroundImageLayout = value; }
        }

        /// <summary>Images the tooltip texts may use, by key.</summary>
        public ImageCollection Images
        {
            get { return _images; }
        }

        /// <summary>
        /// True while a tooltip shown by Show (rather than automatically) is up.
        /// </summary>
        public bool TrackingMode
        {
            get { return _tracking && IsShown; }
        }

        private bool IsShown
        {
            get { return _window != null && !_window.IsDisposed && _window.Visible; }
        }

        #endregion

        #region Attached texts

        /// <summary>
        /// Attaches a text to a control; it shows after InitialDelay while the pointer rests on
        /// the control. An empty text detaches it. Changing the text while the pointer is on the
        /// control starts the delay again.
        /// </summary>
        public void SetToolTip(Control control, string text)
        {
            if (control == null)
            {
                return;
            }
            if (!_texts.ContainsKey(control))
            {
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
                control.MouseEnter += OnControlMouseEnter;
                control.MouseLeave += OnControlMouseLeave;
                control.MouseDown += OnControlMouseDown;
                control.Disposed += OnControlDisposed;
            }
            _texts[control] = text ?? string.Empty;
            if (_hoverControl == control || IsPointerOver(control))
            {
                _hoverControl = control;
                if (!_tracking)
                {
                    HideWindow();
                }
                StartShowTimer();
            }
        }

        /// <summary>
        /// The text attached to a control, or an empty string.
        /// </summary>
        public string GetToolTip(Control control)
        {
            string text;
            return control != null && _texts.TryGetValue(control, out text) ? text : string.Empty;
        }

        private static bool IsPointerOver(Control control)
        {
            return control.IsHandleCreated && control.Visible
                && control.RectangleToScreen(control.ClientRectangle).Contains(Control.MousePosition);
        }

        private void OnControlMouseEnter(object sender, EventArgs e)
        {
            _hoverControl = (Control)sender;
            StartShowTimer();
        }

        private void OnControlMouseLeave(object sender, EventArgs e)
        {
            if (_hoverControl != sender)
            {
                return;
            }
            _hoverControl = null;
            StopTimer(_showTimer);
            // The pointer may move onto the tooltip to click one of its links.
            if (!_tracking && !(IsShown && _window.Bounds.Contains(Control.MousePosition)))
            {
                HideWindow();
            }
        }

        private void OnControlMouseDown(object sender, MouseEventArgs e)
        {
            StopTimer(_showTimer);
            if (!_tracking)
            {
                HideWindow();
            }
        }

        private void OnControlDisposed(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            control.MouseEnter -= OnControlMouseEnter;
            control.MouseLeave -= OnControlMouseLeave;
            control.MouseDown -= OnControlMouseDown;
            control.Disposed -= OnControlDisposed;
            _texts.Remove(control);
            if (_hoverControl == control)
            {
                _hoverControl = null;
                StopTimer(_showTimer);
            }
        }

        private void StartShowTimer()
        {
            StopTimer(_showTimer);
            if (!_active || _hoverControl == null || GetToolTip(_hoverControl).Length == 0)
            {
                return;
            }
            if (_showTimer == null)
            {
                _showTimer = new Timer();
                _showTimer.Tick += OnShowTimerTick;
            }
            bool recent = (DateTime.UtcNow - _lastHidden).TotalMilliseconds < Math.Max(_autoPopDelay, 500);
            _showTimer.Interval = Math.Max(1, recent ? _reshowDelay : _initialDelay);
            _showTimer.Start();
        }

        private void OnShowTimerTick(object sender, EventArgs e)
        {
            StopTimer(_showTimer);
            Control control = _hoverControl;
            if (control == null || control.IsDisposed || !_active)
            {
                return;
            }
            string text = GetToolTip(control);
            Form form = control.FindForm();
            if (text.Length == 0 || (!_showAlways && form != null && Form.ActiveForm != form))
            {
                return;
            }
            Point pt = control.PointToClient(Control.MousePosition);
            // Below the pointer, or the tip comes under it and the control's MouseLeave hides it
            // (a cursor can report no size).
            int below = Cursor.Current != null ? Cursor.Current.Size.Height * 3 / 4 : 0;
            pt.Y += below > 0 ? below : 16;
            ShowCore(text, control, pt, _autoPopDelay, false);
        }

        #endregion

        #region Showing

        /// <summary>
        /// Shows a text at a point of a control until Hide is called.
        /// </summary>
        public void Show(string text, Control control, Point pt)
        {
            ShowCore(text, control, pt, -1, true);
        }

        /// <summary>
        /// Shows a text at a point of a control for a number of milliseconds (none when it is 0 or
        /// less).
        /// </summary>
        public void Show(string text, Control control, Point pt, int duration)
        {
            ShowCore(text, control, pt, duration, true);
        }

        public void Show(string text, Control control, int x, int y)
        {
            ShowCore(text, control, new Point(x, y), -1, true);
        }

        public void Show(string text, Control control, int x, int y, int duration)
        {
            ShowCore(text, control, new Point(x, y), duration, true);
        }

        /// <summary>
        /// Hides the tooltip.
        /// </summary>
        public void Hide()
        {
            StopTimer(_showTimer);
            HideWindow();
        }

        /// <summary>
        /// True when the control is the tooltip's window or a part of it.
        /// </summary>
        public bool IsTooltipWindow(Control control)
        {
            for (Control c = control; c != null; c = c.Parent)
            {
                if (c == _window && c != null)
                {
                    return true;
                }
            }
            return false;
        }

        private void ShowCore(string text, Control control, Point pt, int duration, bool tracking)
        {
            StopTimer(_hideTimer);
            if (!_active || string.IsNullOrEmpty(text) || control == null || control.IsDisposed)
            {
                HideWindow();
                return;
            }
            if (_window == null || _window.IsDisposed)
            {
                _window = new TipWindow(this);
            }
            _tracking = tracking;
            _window.ShowTip(PrepareText(text), control.PointToScreen(pt));
            if (duration > 0)
            {
                if (_hideTimer == null)
                {
                    _hideTimer = new Timer();
                    _hideTimer.Tick += delegate { HideWindow(); };
                }
                _hideTimer.Interval = duration;
                _hideTimer.Start();
            }
        }

        private string PrepareText(string text)
        {
            if (_stripAmpersands)
            {
                text = text.Replace("&&", "&amp;");
                text = Regex.Replace(text, "&(?!(?:[a-zA-Z]+|#[0-9]+|#[xX][0-9a-fA-F]+);)", string.Empty);
            }
            return text;
        }

        private void HideWindow()
        {
            StopTimer(_hideTimer);
            _tracking = false;
            if (IsShown)
            {
                _window.Hide();
                _lastHidden = DateTime.UtcNow;
            }
        }

        private static void StopTimer(Timer timer)
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        internal void RaiseLinkClicked(C1SuperLabelLinkClickedEventArgs e)
        {
            EventHandler<C1SuperLabelLinkClickedEventArgs> handler = LinkClicked;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Control control in new List<Control>(_texts.Keys))
                {
                    OnControlDisposed(control, EventArgs.Empty);
                }
                if (_showTimer != null)
                {
                    _showTimer.Dispose();
                }
                if (_hideTimer != null)
                {
                    _hideTimer.Dispose();
                }
                if (_window != null)
                {
                    _window.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The background colours of the gradients (top, bottom).
        /// </summary>
        private static void GetGradient(ToolTipGradient gradient, Color back, out Color c1, out Color c2)
        {
            switch (gradient)
            {
                case ToolTipGradient.Automatic:
                case ToolTipGradient.Vista:
                    c1 = Color.White; c2 = Color.FromArgb(228, 229, 240); break;
                case ToolTipGradient.Silver:
                    c1 = Color.White; c2 = Color.FromArgb(208, 211, 220); break;
                case ToolTipGradient.Blue:
                    c1 = Color.White; c2 = Color.FromArgb(201, 217, 239); break;
                case ToolTipGradient.Gold:
                    c1 = Color.FromArgb(255, 252, 235); c2 = Color.FromArgb(250, 228, 170); break;
                case ToolTipGradient.Olive:
                    c1 = Color.FromArgb(250, 252, 240); c2 = Color.FromArgb(214, 224, 186); break;
                default:
                    c1 = back; c2 = Color.Empty; break;
            }
        }

        #endregion

        /// <summary>
        /// The window of the tooltip: a view showing the text as HTML.
        /// </summary>
        private sealed class TipWindow : Form
        {
            private readonly C1SuperTooltipBase _owner;
            private readonly TipView _view;
            private readonly HtmlElement _html;
            private Timer _fadeTimer;
            private double _targetOpacity = 1.0;

            internal TipWindow(C1SuperTooltipBase owner)
            {
                _owner = owner;
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                TopMost = true;
                _html = new HtmlElement(new C1.Framework.Style(), true);
                _view = new TipView(this);
                _view.Dock = DockStyle.Fill;
                _view.AutoSizeElement = AutoSizeElement.None;
                _view.Element = _html;
                Controls.Add(_view);
            }

            protected override bool ShowWithoutActivation
            {
                get { return true; }
            }

            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    cp.ExStyle |= 0x00000080 | 0x08000000; // WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE
                    return cp;
                }
            }

            internal HtmlElement Html
            {
                get { return _html; }
            }

            internal C1SuperTooltipBase Owner2
            {
                get { return _owner; }
            }

            /// <summary>
            /// Styles the text from the tooltip's settings, sizes the window to it (wrapping at
            /// MaximumWidth) and shows it at a screen point, kept on the screen.
            /// </summary>
            internal void ShowTip(string text, Point screenPoint)
            {
                C1SuperTooltipBase o = _owner;
                C1.Framework.Style style = new C1.Framework.Style();
                style.Font = o.Font;
                style.ForeColor = o.ForeColor;
                Color c1;
                Color c2;
                GetGradient(o.BackgroundGradient, o.BackColor, out c1, out c2);
                style.BackColor = c1;
                if (!c2.IsEmpty)
                {
                    style.BackColor2 = c2;
                    style.GradientMode = GradientMode.Vertical;
                }
                if (o.BackgroundImage != null)
                {
                    style.BackImage = o.BackgroundImage;
                    style.BackImageScaling = GetScaling(o.BackgroundImageLayout);
                    style.BackImageAlignment = o.BackgroundImageLayout == InputImageLayout.Center ? ImageAlignment.MiddleCenter : ImageAlignment.TopLeft;
                }
                if (o.Border)
                {
                    style.Border = new Thickness(1);
                    style.BorderBrush = new SolidBrush(o.BorderColor);
                }
                int shadow = o.Shadow ? 2 : 0;
                style.Margins = new Thickness(0, 0, shadow, shadow);
                style.Padding = new Thickness(4, 2, 4, 2);
                int radius = o.IsBalloon ? 10 : (o.RoundedCorners ? 3 : 0);
                style.Corners = radius > 0 ? new Corners(radius, radius, radius, radius) : Corners.None;
                _html.Style = style;
                _html.Html = text;
                _view.BackColor = o.Shadow ? Color.FromArgb(160, 160, 160) : c1;

                Graphics g = C1.Framework.BasePanel.MeasureGraphics;
                _html.Width = -1;
                _html.Height = -1;
                _html.Layout(g);
                if (o.MaximumWidth > 0 && _html.Width > o.MaximumWidth)
                {
                    _html.Width = o.MaximumWidth;
                    _html.Layout(g);
                }
                Size size = _html.Size;
                Rectangle work = Screen.FromPoint(screenPoint).WorkingArea;
                int x = Math.Max(work.Left, Math.Min(screenPoint.X, work.Right - size.Width));
                int y = Math.Max(work.Top, Math.Min(screenPoint.Y, work.Bottom - size.Height));
                SetBounds(x, y, size.Width, size.Height);
                Region old = Region;
                if (radius > 0)
                {
                    using (System.Drawing.Drawing2D.GraphicsPath path = style.Corners.GetPath(new Rectangle(0, 0, size.Width, size.Height)))
                    {
                        Region = new Region(path);
                    }
                }
                else
                {
                    Region = null;
                }
                if (old != null)
                {
                    old.Dispose();
                }
                _view.PerformElementLayout();

                _targetOpacity = o.Opacity;
                if (o.UseFading && !Visible)
                {
                    Opacity = _targetOpacity / 4;
                    if (_fadeTimer == null)
                    {
                        _fadeTimer = new Timer();
                        _fadeTimer.Interval = 30;
                        _fadeTimer.Tick += OnFadeTick;
                    }
                    _fadeTimer.Start();
                }
                else
                {
                    Opacity = _targetOpacity;
                }
                if (!Visible)
                {
                    Show();
                }
                _view.Invalidate();
            }

            private void OnFadeTick(object sender, EventArgs e)
            {
                double next = Math.Min(_targetOpacity, Opacity + _targetOpacity / 4);
                Opacity = next;
                if (next >= _targetOpacity)
                {
                    _fadeTimer.Stop();
                }
            }

            private static ImageScaling GetScaling(InputImageLayout layout)
            {
                switch (layout)
                {
                    case InputImageLayout.Tile: return ImageScaling.Tile;
                    case InputImageLayout.Stretch: return ImageScaling.Stretch;
                    case InputImageLayout.Zoom: return ImageScaling.Scale;
                    case InputImageLayout.TileStretch: return ImageScaling.TileStretch;
                    default: return ImageScaling.Clip;
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && _fadeTimer != null)
                {
                    _fadeTimer.Dispose();
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// The view of the tooltip window: a press on a link raises LinkClicked.
        /// </summary>
        private sealed class TipView : XView
        {
            private readonly TipWindow _window;

            internal TipView(TipWindow window)
            {
                _window = window;
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                HyperlinkElement link = _window.Html.GetHyperlink(HitTest(e.Location));
                if (link != null)
                {
                    _window.Owner2.RaiseLinkClicked(new C1SuperLabelLinkClickedEventArgs(e.Button, link.HRef, link.Target));
                }
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                C1SuperTooltipBase owner = _window.Owner2;
                if (!owner.HitTestVisible && !HasLinks)
                {
                    owner.HideWindow();
                }
            }

            private bool HasLinks
            {
                get
                {
                    foreach (Element child in _window.Html.Children)
                    {
                        if (child is HyperlinkElement)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
        }
    }
}
