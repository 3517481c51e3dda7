using System;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// A button that clicks when it is pressed and then, while it stays pressed, again every
    /// <see cref="Interval"/> milliseconds after a first <see cref="Delay"/>.
    /// </summary>
    public class RepeatButtonElement : ButtonElement
    {
        private Timer _timer;
        private int _delay = 400;
        private int _interval = 50;

        public RepeatButtonElement()
        {
        }

        /// <summary>
        /// Milliseconds between the press and the first repeated click.
        /// </summary>
        public int Delay
        {
            get { return _delay; }
            set { _delay = Math.Max(1, value); }
        }

        /// <summary>
        /// Milliseconds between repeated clicks.
        /// </summary>
        public int Interval
        {
            get { return _interval; }
            set { _interval = Math.Max(1, value); }
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && IsEnabled)
            {
                IsPressed = true;
                OnClick();
                StartRepeat(_delay);
            }
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                StopRepeat();
                IsPressed = false;
            }
        }

        /// <summary>
        /// Starts clicking repeatedly after <paramref name="delay"/> milliseconds, for as long as
        /// the button is pressed.
        /// </summary>
        internal void StartRepeat(int delay)
        {
            if (_timer == null)
            {
                _timer = new Timer();
                _timer.Tick += OnTimerTick;
            }
            _timer.Interval = delay;
            _timer.Start();
        }

        internal void StopRepeat()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            if (!IsPressed || !IsEnabled || HostControl == null)
            {
                StopRepeat();
                return;
            }
            _timer.Interval = _interval;
            OnClick();
        }
    }
}
