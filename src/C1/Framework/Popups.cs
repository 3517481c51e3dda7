using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// The element a drop-down popup belongs to (an element with a drop-down button). The popup
    /// shows the owner's <see cref="DropPanel"/> and reports its dismissal through
    /// <see cref="IsDroppedDown"/>.
    /// </summary>
    public interface IPopupOwner
    {
        /// <summary>The content the popup shows.</summary>
        DropDownBase DropPanel { get; }

        /// <summary>True when the popup opens beside the anchor (a submenu) rather than below it.</summary>
        bool IsOutside { get; }

        /// <summary>True while the drop-down is open; the popup sets it false when it is
        /// dismissed.</summary>
        bool IsDroppedDown { get; set; }

        /// <summary>The element the popup opens under (or beside).</summary>
        Element PopupAnchor { get; }

        /// <summary>Applies the owner's visual style to the <see cref="DropPanel"/>.</summary>
        void ApplyPopupStyle();
    }

    /// <summary>
    /// The content of a drop-down popup: a panel that stacks its children top to bottom and knows
    /// the element it drops down from.
    /// </summary>
    public partial class DropDownBase : StackPanel
    {
        private readonly Element _owner;

        public DropDownBase(Element owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The element the drop-down belongs to.
        /// </summary>
        internal Element Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// The item elements of the drop-down; by default its children.
        /// </summary>
        internal virtual ElementList GetElements()
        {
            return Children;
        }

        /// <summary>
        /// Lays the drop-down out again after its children changed and repaints its popup.
        /// </summary>
        internal void RefreshLayout()
        {
            SetDirty();
            XView view = HostControl as XView;
            if (view != null)
            {
                view.PerformElementLayout();
            }
        }
    }

    /// <summary>
    /// A borderless top-level window that shows the drop-down content of an element (see
    /// <see cref="IPopupOwner"/>) under it, or beside it for a submenu, kept on the screen. It
    /// closes on a click outside the open popups, on Escape (and Enter), when the application
    /// leaves it, or when its owner closes it; each closing is reported by
    /// <see cref="NotifyDismissed"/>, which sets the owner's IsDroppedDown to false.
    /// </summary>
    [ToolboxItem(false)]
    public class PopupFormBase : Form
    {
        private const int FrameWidth = 2;

        private static readonly List<PopupFormBase> _openPopups = new List<PopupFormBase>();
        private static DismissFilter _filter;

        private readonly Element _ownerElement;
        private XView _view;
        private Form _hostForm;
        private bool _shown;
        private bool _isOpen;
        private bool _activatable;
        private bool _ignoresEnter;
        private bool _ignoresEscape;
        private bool _blocksDismissal;
        private bool _hasFrame;
        private Image _borderImage;
        private bool _isPositioning;
        private bool _isUpdating;
        private bool _focusMarked;

        public PopupFormBase(Element owner)
        {
            _ownerElement = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            ControlBox = false;
            MinimizeBox = false;
            MaximizeBox = false;
            KeyPreview = true;
            Text = string.Empty;
        }

        /// <summary>
        /// Removes the popup from the open ones before its window goes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _shown)
            {
                Unregister();
            }
            base.Dispose(disposing);
        }

        #region Properties

        /// <summary>
        /// The popup open on top of the others, or null when none is open.
        /// </summary>
        public static PopupFormBase Current
        {
            get { return _openPopups.Count > 0 ? _openPopups[_openPopups.Count - 1] : null; }
        }

        /// <summary>
        /// The element the popup belongs to.
        /// </summary>
        public new IPopupOwner Owner
        {
            get { return _ownerElement as IPopupOwner; }
        }

        /// <summary>
        /// The view that shows the owner's drop-down panel, filling the popup.
        /// </summary>
        public XView View
        {
            get
            {
                if (_view == null)
                {
                    _view = CreateView();
                    _view.AutoSizeElement = AutoSizeElement.Both;
                    _view.Dock = DockStyle.Fill;
                    Controls.Add(_view);
                }
                return _view;
            }
        }

        /// <summary>
        /// Makes the view of the popup.
        /// </summary>
        internal virtual XView CreateView()
        {
            return new XView();
        }

        /// <summary>
        /// True while the popup is open (shown or being opened).
        /// </summary>
        [Browsable(false)]
        public bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; }
        }

        /// <summary>
        /// True when the popup takes the activation and the keyboard focus when it opens (a menu);
        /// false leaves the focus with the owner (a list).
        /// </summary>
        public bool Activatable
        {
            get { return _activatable; }
            set { _activatable = value; }
        }

        /// <summary>
        /// True when Enter does not close the popup (the content handles it).
        /// </summary>
        public bool IgnoresEnter
        {
            get { return _ignoresEnter; }
            set { _ignoresEnter = value; }
        }

        /// <summary>
        /// True when Escape does not close the popup (the content handles it).
        /// </summary>
        public bool IgnoresEscape
        {
            get { return _ignoresEscape; }
            set { _ignoresEscape = value; }
        }

        /// <summary>
        /// True when the popup stays open on a click outside it and when the application leaves
        /// it; it then closes only when asked (CloseSelf, CloseAll, Escape).
        /// </summary>
        public bool BlocksDismissal
        {
            get { return _blocksDismissal; }
            set { _blocksDismissal = value; }
        }

        /// <summary>
        /// True when the popup draws a frame around its content (2 pixels on each side).
        /// </summary>
        public bool HasFrame
        {
            get { return _hasFrame; }
            set
            {
                _hasFrame = value;
                UpdateFrame();
            }
        }

        /// <summary>
        /// An image stretched behind the content as the popup's frame (2 pixels on each side), or
        /// null.
        /// </summary>
        public Image BorderImage
        {
            get { return _borderImage; }
            set
            {
                _borderImage = value;
                UpdateFrame();
            }
        }

        /// <summary>
        /// True while the popup is being moved or resized (by its grip): it is then not
        /// dismissed, and its view keeps the mouse capture.
        /// </summary>
        [Browsable(false)]
        public bool IsPositioning
        {
            get { return _isPositioning; }
            set { _isPositioning = value; }
        }

        /// <summary>
        /// True while the content is being changed in several steps: the view does not paint
        /// until it is set back to false, and then repaints once.
        /// </summary>
        [Browsable(false)]
        public bool IsUpdating
        {
            get { return _isUpdating; }
            set
            {
                _isUpdating = value;
                View.PaintSuspended = value;
            }
        }

        /// <summary>
        /// True while the popup holds the keyboard focus on behalf of its owner (an activatable
        /// popup, from opening until the focus is given back): the owner's focus changes in that
        /// time are not focus changes of the owner.
        /// </summary>
        [Browsable(false)]
        public bool FocusMarked
        {
            get { return _focusMarked; }
        }

        protected override bool ShowWithoutActivation
        {
            get { return !_activatable; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                const int WS_EX_TOOLWINDOW = 0x00000080;
                const int WS_EX_NOACTIVATE = 0x08000000;
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= WS_EX_TOOLWINDOW;
                if (!_activatable)
                {
                    cp.ExStyle |= WS_EX_NOACTIVATE;
                }
                return cp;
            }
        }

        #endregion

        #region Opening

        /// <summary>
        /// Opens the popup: it shows the owner's drop-down panel under the anchor element (beside
        /// it when the owner IsOutside), sized to the panel and kept on the screen, or where
        /// <see cref="TryPositionCustom"/> puts it.
        /// </summary>
        public void ShowPopup()
        {
            IPopupOwner owner = Owner;
            XView view = View;
            if (owner != null && owner.DropPanel != null && view.Element != owner.DropPanel)
            {
                view.Element = owner.DropPanel;
            }
            Rectangle bounds = GetAnchorBounds();
            int x = bounds.X;
            int y = bounds.Bottom;
            int width = 0;
            int height = 0;
            if (!TryPositionCustom(ref x, ref y, ref width, ref height, bounds))
            {
                Size size = MeasureContent();
                width = size.Width + FrameSize;
                height = size.Height + FrameSize;
                PlaceAt(ref x, ref y, width, height, bounds);
            }

            Control host = _ownerElement == null ? null : _ownerElement.HostControl;
            Form hostForm = host == null ? null : host.FindForm();
            if (hostForm != null && hostForm != this && base.Owner != hostForm)
            {
                base.Owner = hostForm;
            }
            SetBounds(x, y, width, height);
            _isOpen = true;
            Register(hostForm);
            UpdateRegion();
            _focusMarked = _activatable;
            Show();
            if (_activatable)
            {
                Activate();
                view.Focus();
            }
            else if (ContainsFocus && host != null && host.CanFocus)
            {
                // A window system that focuses it anyway: the owner keeps the keyboard.
                host.Focus();
            }
            view.PerformElementLayout();
            OnOpened();
        }

        /// <summary>
        /// Lets a popup place itself: sets the screen position and size from the anchor's screen
        /// bounds and returns true; false (the default) uses the standard placement.
        /// </summary>
        protected virtual bool TryPositionCustom(ref int x, ref int y, ref int width, ref int height, Rectangle bounds)
        {
            return false;
        }

        /// <summary>
        /// Called after the popup has opened.
        /// </summary>
        protected virtual void OnOpened()
        {
        }

        /// <summary>
        /// The frame's share of the popup's width and height.
        /// </summary>
        internal int FrameSize
        {
            get { return (_hasFrame || _borderImage != null) ? 2 * FrameWidth : 0; }
        }

        /// <summary>
        /// The anchor element's bounds on the screen.
        /// </summary>
        internal Rectangle GetAnchorBounds()
        {
            IPopupOwner owner = Owner;
            Element anchor = owner != null && owner.PopupAnchor != null ? owner.PopupAnchor : _ownerElement;
            Control host = anchor == null ? null : anchor.HostControl;
            if (host == null)
            {
                return new Rectangle(Control.MousePosition, Size.Empty);
            }
            return host.RectangleToScreen(anchor.GetBounds(null));
        }

        /// <summary>
        /// Measures the drop-down panel at its natural size.
        /// </summary>
        internal Size MeasureContent()
        {
            Element panel = View.Element;
            if (panel == null)
            {
                return Size.Empty;
            }
            panel.Width = -1;
            panel.Height = -1;
            using (Graphics g = View.CreateGraphics())
            {
                panel.Layout(g);
            }
            return panel.Size;
        }

        /// <summary>
        /// Places a popup of the given size under the anchor (flipped above it when there is no
        /// room below) or, for an owner that IsOutside, beside it (flipped to the left when there
        /// is no room on the right), inside the screen's working area.
        /// </summary>
        internal void PlaceAt(ref int x, ref int y, int width, int height, Rectangle bounds)
        {
            Rectangle work = Screen.FromRectangle(bounds).WorkingArea;
            IPopupOwner owner = Owner;
            if (owner != null && owner.IsOutside)
            {
                x = bounds.Right;
                if (x + width > work.Right)
                {
                    x = bounds.Left - width;
                }
                y = bounds.Top;
                if (y + height > work.Bottom)
                {
                    y = work.Bottom - height;
                }
            }
            else
            {
                // Right to left, it lines up with the anchor's right edge.
                x = _ownerElement != null && _ownerElement.RightToLeft ? bounds.Right - width : bounds.Left;
                if (x + width > work.Right)
                {
                    x = work.Right - width;
                }
                y = bounds.Bottom;
                if (y + height > work.Bottom && bounds.Top - height >= work.Top)
                {
                    y = bounds.Top - height;
                }
            }
            x = Math.Max(work.Left, x);
            y = Math.Max(work.Top, y);
        }

        /// <summary>
        /// Clips the window to its current size, with the rounded corners of the drop-down
        /// panel's style when it has them.
        /// </summary>
        public void UpdateRegion()
        {
            Rectangle r = new Rectangle(0, 0, Width, Height);
            Element panel = _view == null ? null : _view.Element;
            Corners corners = panel == null ? Corners.None : panel.RenderStyle.Corners;
            Region old = Region;
            if (corners.IsRounded && FrameSize == 0)
            {
                using (GraphicsPath path = corners.GetPath(r))
                {
                    Region = new Region(path);
                }
            }
            else
            {
                Region = new Region(r);
            }
            if (old != null)
            {
                old.Dispose();
            }
        }

        /// <summary>
        /// Applies the owner's style to the drop-down panel again and lays the popup's view out
        /// with the host view's text quality.
        /// </summary>
        public void ApplyInputPanelStyle()
        {
            IPopupOwner owner = Owner;
            if (owner != null)
            {
                owner.ApplyPopupStyle();
            }
            XView host = _ownerElement == null ? null : _ownerElement.HostControl as XView;
            XView view = View;
            if (host != null)
            {
                view.TextRenderingHint = host.TextRenderingHint;
                view.RightToLeft = host.RightToLeft;
            }
            if (view.Element == null && owner != null && owner.DropPanel != null)
            {
                // The first opening: the view is given the panel it shows only later.
                view.BackColor = Color.FromArgb(255, Element.GetBackColor(owner.DropPanel));
            }
            if (view.Element != null)
            {
                view.BackColor = Color.FromArgb(255, Element.GetBackColor(view.Element));
                view.Element.SetDirty();
            }
            view.PerformElementLayout();
        }

        private void UpdateFrame()
        {
            int f = FrameSize / 2;
            Padding = new Padding(f);
            Invalidate();
        }

        /// <summary>
        /// Paints the frame: the border image, or a dark line with a light line inside it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = ClientRectangle;
            if (_borderImage != null)
            {
                e.Graphics.DrawImage(_borderImage, r);
            }
            else if (_hasFrame)
            {
                using (Pen dark = new Pen(SystemColors.ControlDark))
                using (Pen light = new Pen(SystemColors.Window))
                {
                    e.Graphics.DrawRectangle(dark, r.X, r.Y, r.Width - 1, r.Height - 1);
                    e.Graphics.DrawRectangle(light, r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3);
                }
            }
        }

        #endregion

        #region Closing

        /// <summary>
        /// Closes this popup (and the popups opened after it) and gives the focus back to the
        /// owner when the popup held it.
        /// </summary>
        public void CloseSelf()
        {
            CloseCore(true);
        }

        /// <summary>
        /// Closes this popup (and the popups opened after it) without giving the focus back (the
        /// application has left).
        /// </summary>
        public void CloseWithoutFocus()
        {
            CloseCore(false);
        }

        /// <summary>
        /// Closes every open popup.
        /// </summary>
        public static void CloseAll()
        {
            while (_openPopups.Count > 0)
            {
                PopupFormBase popup = _openPopups[0];
                popup.CloseSelf();
                _openPopups.Remove(popup);
            }
        }

        private void CloseCore(bool restoreFocus)
        {
            if (!_shown)
            {
                _isOpen = false;
                return;
            }
            // The popups opened after this one (its submenus) close first.
            int index = _openPopups.IndexOf(this);
            for (int i = _openPopups.Count - 1; i > index; i--)
            {
                if (i < _openPopups.Count)
                {
                    _openPopups[i].CloseCore(false);
                }
            }
            Unregister();
            _isOpen = false;
            _isPositioning = false;
            // A popup that took the focus though it should not (a window system may activate it
            // anyway) gives it back too.
            bool hadFocus = ContainsFocus;
            if (!IsDisposed)
            {
                Hide();
            }
            if (restoreFocus && (_focusMarked || hadFocus) && _ownerElement != null)
            {
                Control host = _ownerElement.HostControl;
                if (host != null && host.CanFocus)
                {
                    host.Focus();
                }
            }
            _focusMarked = false;
            NotifyDismissed();
        }

        /// <summary>
        /// Called after the popup has closed; tells the owner that its drop-down is no longer
        /// open.
        /// </summary>
        protected virtual void NotifyDismissed()
        {
            IPopupOwner owner = Owner;
            if (owner != null && owner.IsDroppedDown)
            {
                owner.IsDroppedDown = false;
            }
        }

        /// <summary>
        /// Escape, and Enter, close the popup unless it ignores them. The arrow keys go on to the
        /// content (they move through its items), not to the form's control navigation.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if ((keyData == Keys.Escape && !_ignoresEscape) || (keyData == Keys.Enter && !_ignoresEnter))
            {
                CloseSelf();
                return true;
            }
            Keys code = keyData & Keys.KeyCode;
            if (code == Keys.Left || code == Keys.Right || code == Keys.Up || code == Keys.Down)
            {
                return false;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// An activatable popup closes, with the popups over it, when the activation leaves the
        /// open popups.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            if (_shown && _activatable && IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(DismissIfInactive));
            }
        }

        private void OnHostFormDeactivate(object sender, EventArgs e)
        {
            if (_shown && IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(DismissIfInactive));
            }
        }

        private void OnHostFormMove(object sender, EventArgs e)
        {
            Dismiss();
        }

        private void DismissIfInactive()
        {
            if (!_shown)
            {
                return;
            }
            Form active = Form.ActiveForm;
            if (active == _hostForm || (active is PopupFormBase && _openPopups.Contains((PopupFormBase)active)))
            {
                return;
            }
            Dismiss();
        }

        /// <summary>
        /// Closes the popup as dismissed by the user, unless it blocks dismissal or is being
        /// positioned.
        /// </summary>
        private void Dismiss()
        {
            if (_shown && !_blocksDismissal && !_isPositioning)
            {
                CloseSelf();
            }
        }

        private void Register(Form hostForm)
        {
            if (_shown)
            {
                return;
            }
            _shown = true;
            _openPopups.Add(this);
            _hostForm = hostForm;
            if (_hostForm != null)
            {
                _hostForm.Deactivate += OnHostFormDeactivate;
                _hostForm.Move += OnHostFormMove;
            }
            if (_filter == null)
            {
                _filter = new DismissFilter();
                Application.AddMessageFilter(_filter);
            }
        }

        private void Unregister()
        {
            _shown = false;
            _openPopups.Remove(this);
            if (_hostForm != null)
            {
                _hostForm.Deactivate -= OnHostFormDeactivate;
                _hostForm.Move -= OnHostFormMove;
                _hostForm = null;
            }
            if (_openPopups.Count == 0 && _filter != null)
            {
                Application.RemoveMessageFilter(_filter);
                _filter = null;
            }
        }

        /// <summary>
        /// A mouse button went down somewhere in the application: the open popups that the click
        /// is outside of are dismissed, from the top, except when the click is on the anchor of
        /// the popup (its owner then opens or closes it itself).
        /// </summary>
        private static void OnMouseDownAnywhere(IntPtr hwnd)
        {
            Control target = Control.FromChildHandle(hwnd);
            Control top = target == null ? null : target.TopLevelControl;
            Point pt = Control.MousePosition;
            for (int i = _openPopups.Count - 1; i >= 0; i--)
            {
                if (i >= _openPopups.Count)
                {
                    continue;
                }
                PopupFormBase popup = _openPopups[i];
                if (popup == top || popup.Bounds.Contains(pt))
                {
                    // The click is in this popup: the ones below it stay open.
                    return;
                }
                if (popup.GetAnchorBounds().Contains(pt))
                {
                    return;
                }
                popup.Dismiss();
            }
        }

        /// <summary>
        /// Watches the mouse presses of the application while popups are open.
        /// </summary>
        private sealed class DismissFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                switch (m.Msg)
                {
                    case 0x0201: // WM_LBUTTONDOWN
                    case 0x0204: // WM_RBUTTONDOWN
                    case 0x0207: // WM_MBUTTONDOWN
                    case 0x00A1: // WM_NCLBUTTONDOWN
                    case 0x00A4: // WM_NCRBUTTONDOWN
                    case 0x00A7: // WM_NCMBUTTONDOWN
                        OnMouseDownAnywhere(m.HWnd);
                        break;
                }
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// A drop-down popup for a list: at least as wide as its anchor, and no higher than the room
    /// below (or above) the anchor, so that a longer list scrolls inside its panel.
    /// </summary>
    public class ScrollablePopup : PopupFormBase
    {
        public ScrollablePopup(Element owner)
            : base(owner)
        {
        }

        protected override bool TryPositionCustom(ref int x, ref int y, ref int width, ref int height, Rectangle bounds)
        {
            Size content = MeasureContent();
            int frame = FrameSize;
            width = Math.Max(content.Width + frame, bounds.Width);
            Rectangle work = Screen.FromRectangle(bounds).WorkingArea;
            int room = Math.Max(work.Bottom - bounds.Bottom, bounds.Top - work.Top);
            height = Math.Min(content.Height + frame, Math.Max(room, frame + 1));
            Element panel = View.Element;
            if (panel != null)
            {
                panel.Size = new Size(width - frame, height - frame);
            }
            PlaceAt(ref x, ref y, width, height, bounds);
            return true;
        }
    }

    /// <summary>
    /// A drop-down popup sized to its content (a calendar), opened under its anchor. It takes the
    /// focus, given back to the owner when it closes; its content takes Enter and Escape (to
    /// accept or cancel the pick).
    /// </summary>
    public class SimpleDropDownPopup : PopupFormBase
    {
        public SimpleDropDownPopup(Element owner)
            : base(owner)
        {
            Activatable = true;
            IgnoresEnter = true;
            IgnoresEscape = true;
        }
    }
}
