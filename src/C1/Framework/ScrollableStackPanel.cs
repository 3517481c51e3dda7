using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// A vertical stack with a scroll button above and below a <see cref="ScrollablePanel"/> that
    /// shows <see cref="ContentElement"/>. When the content is taller than the stack (or when
    /// <see cref="ForceScrollButtons"/> is set) the buttons are shown, <see cref="ButtonSize"/>
    /// high; pressing one scrolls by <see cref="ScrollStep"/> pixels, repeating after
    /// <see cref="ScrollDelay"/> every <see cref="ScrollInterval"/> milliseconds, and hovering over
    /// one for <see cref="ScrollDelayHover"/> milliseconds scrolls the same way.
    /// </summary>
    public class ScrollableStackPanel : BasePanel
    {
        private readonly ScrollButton _buttonPrevious;
        private readonly ScrollButton _buttonNext;
        private readonly ScrollablePanel _scrollablePanel;
        private Element _contentElement;
        private bool _forceScrollButtons;
        private int _buttonSize = 16;
        private int _scrollStep = 16;
        private int _scrollDelayHover = 400;

        public ScrollableStackPanel()
        {
            _buttonPrevious = new ScrollButton(this, -1);
            _buttonNext = new ScrollButton(this, 1);
            _scrollablePanel = new ScrollablePanel();
            _buttonPrevious.Visible = false;
            _buttonNext.Visible = false;
            Children.Add(_buttonPrevious);
            Children.Add(_scrollablePanel);
            Children.Add(_buttonNext);
        }

        /// <summary>
        /// The button above the content, which scrolls up.
        /// </summary>
        public RepeatButtonElement ButtonPrevious
        {
            get { return _buttonPrevious; }
        }

        /// <summary>
        /// The button below the content, which scrolls down.
        /// </summary>
        public RepeatButtonElement ButtonNext
        {
            get { return _buttonNext; }
        }

        /// <summary>
        /// The panel that scrolls the content.
        /// </summary>
        public ScrollablePanel ScrollablePanel
        {
            get { return _scrollablePanel; }
        }

        /// <summary>
        /// The element shown in the scrolling area.
        /// </summary>
        public Element ContentElement
        {
            get { return _contentElement; }
            set
            {
                if (_contentElement != value)
                {
                    _scrollablePanel.Children.Clear();
                    _contentElement = value;
                    if (value != null)
                    {
                        _scrollablePanel.Children.Add(value);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the scroll buttons even when the content fits.
        /// </summary>
        public bool ForceScrollButtons
        {
            get { return _forceScrollButtons; }
            set
            {
                _forceScrollButtons = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Height of each scroll button.
        /// </summary>
        public int ButtonSize
        {
            get { return _buttonSize; }
            set
            {
                _buttonSize = Math.Max(0, value);
                SetDirty();
            }
        }

        /// <summary>
        /// Pixels scrolled per click of a button.
        /// </summary>
        public int ScrollStep
        {
            get { return _scrollStep; }
            set { _scrollStep = Math.Max(1, value); }
        }

        /// <summary>
        /// Milliseconds a button is held before it repeats.
        /// </summary>
        public int ScrollDelay
        {
            get { return _buttonPrevious.Delay; }
            set
            {
                _buttonPrevious.Delay = value;
                _buttonNext.Delay = value;
            }
        }

        /// <summary>
        /// Milliseconds between repeated scrolls.
        /// </summary>
        public int ScrollInterval
        {
            get { return _buttonPrevious.Interval; }
            set
            {
                _buttonPrevious.Interval = value;
                _buttonNext.Interval = value;
            }
        }

        /// <summary>
        /// Milliseconds the mouse rests over a button before it starts scrolling.
        /// </summary>
        public int ScrollDelayHover
        {
            get { return _scrollDelayHover; }
            set { _scrollDelayHover = Math.Max(1, value); }
        }

        public Point ScrollPosition
        {
            get { return _scrollablePanel.ScrollPosition; }
            set
            {
                _scrollablePanel.ScrollPosition = value;
                UpdateButtons();
            }
        }

        /// <summary>
        /// Scrolls so that an element of the content is shown.
        /// </summary>
        public void SetActiveElement(Element element)
        {
            if (element != null)
            {
                _scrollablePanel.ScrollIntoView(element);
                UpdateButtons();
            }
        }

        protected override void LayoutChildren(Graphics g)
        {
            Rectangle bounds = ContentBounds;
            // The content at its natural size decides whether the buttons are needed.
            _scrollablePanel.SetFlags(ElementFlags.SizeToContent, true, false);
            _scrollablePanel.SetFlags(ElementFlags.Dirty, true, false);
            _scrollablePanel.Layout(g);
            Size content = _scrollablePanel.Size;
            bool scroll = _forceScrollButtons || (!AutoHeight && content.Height > bounds.Height);
            _buttonPrevious.Visible = scroll;
            _buttonNext.Visible = scroll;
            int buttons = scroll ? _buttonSize * 2 : 0;

            int width = AutoWidth ? content.Width : bounds.Width;
            if (scroll)
            {
                _buttonPrevious.Layout(g);
                _buttonNext.Layout(g);
                if (AutoWidth)
                {
                    width = Math.Max(width, Math.Max(_buttonPrevious.Width, _buttonNext.Width));
                }
            }
            int height = AutoHeight ? content.Height + buttons : bounds.Height;
            SizeToContent(g, false, new Size(width, height));
            bounds = ContentBounds;

            int viewHeight = Math.Max(0, bounds.Height - buttons);
            _scrollablePanel.Location = new Point(bounds.X, bounds.Y + (scroll ? _buttonSize : 0));
            _scrollablePanel.SetSize(bounds.Width, viewHeight);
            _scrollablePanel.RelayoutInPlace(g);
            if (scroll)
            {
                PlaceButton(g, _buttonPrevious, new Rectangle(bounds.X, bounds.Y, bounds.Width, _buttonSize));
                PlaceButton(g, _buttonNext, new Rectangle(bounds.X, bounds.Bottom - _buttonSize, bounds.Width, _buttonSize));
            }
            UpdateButtons();
        }

        private static void PlaceButton(Graphics g, Element button, Rectangle area)
        {
            FitChild(g, button, area, Alignment.Stretch, true);
            FitChild(g, button, area, Alignment.Stretch, false);
        }

        protected override void AlignChildren(Graphics g)
        {
        }

        /// <summary>
        /// Scrolls by a number of steps (negative: up) and enables the buttons that can still
        /// scroll.
        /// </summary>
        internal void ScrollBy(int steps)
        {
            Point p = _scrollablePanel.ScrollPosition;
            p.Y -= steps * _scrollStep;
            ScrollPosition = p;
        }

        private void UpdateButtons()
        {
            Point p = _scrollablePanel.ScrollPosition;
            int max = Math.Max(0, _scrollablePanel.ScrollSize.Height - _scrollablePanel.ContentBounds.Height);
            _buttonPrevious.Enabled = p.Y < 0;
            _buttonNext.Enabled = -p.Y < max;
        }

        /// <summary>
        /// A scroll button: scrolls while pressed, or after the mouse has rested on it.
        /// </summary>
        private class ScrollButton : RepeatButtonElement
        {
            private readonly ScrollableStackPanel _owner;
            private readonly int _direction;
            private Timer _hoverTimer;
            private bool _hoverScrolling;

            internal ScrollButton(ScrollableStackPanel owner, int direction)
            {
                _owner = owner;
                _direction = direction;
            }

            protected override void OnClick()
            {
                base.OnClick();
                _owner.ScrollBy(_direction);
                if (!Enabled)
                {
                    StopHover();
                }
            }

            public override void OnMouseEnterHover(EventArgs e)
            {
                base.OnMouseEnterHover(e);
                if (_hoverTimer == null)
                {
                    _hoverTimer = new Timer();
                    _hoverTimer.Tick += OnHoverTick;
                }
                _hoverScrolling = false;
                _hoverTimer.Interval = _owner._scrollDelayHover;
                _hoverTimer.Start();
            }

            public override void OnMouseLeave(EventArgs e)
            {
                base.OnMouseLeave(e);
                StopHover();
            }

            public override void OnMouseDown(MouseEventArgs e)
            {
                StopHover();
                base.OnMouseDown(e);
            }

            private void OnHoverTick(object sender, EventArgs e)
            {
                if (!IsHot || !IsEnabled || IsPressed || HostControl == null)
                {
                    StopHover();
                    return;
                }
                if (!_hoverScrolling)
                {
                    _hoverScrolling = true;
                    _hoverTimer.Interval = Interval;
                }
                OnClick();
            }

            private void StopHover()
            {
                if (_hoverTimer != null)
                {
                    _hoverTimer.Stop();
                }
                _hoverScrolling = false;
            }
        }
    }
}
