using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// The date picker (typed segments, arrow keys, format, calendar drop-down, null value) and the
    /// time picker (typed fields, arrow keys, spin buttons, format), then their segment rules.
    /// </summary>
    public class DateTimeTests : IDisposable
    {
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_CHAR = 0x102;
        private const int WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202;

        /// <summary>
        /// Read when the field is initialized, before the constructor switches to the invariant
        /// culture, so Dispose can put the runner's culture back.
        /// </summary>
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly Form _form = new Form { Width = 400, Height = 300 };

        public DateTimeTests()
        {
            // The segments follow the current culture; the tests read the invariant one.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            // Popups are shared through the static PopupFormBase.Current. Closing them before the
            // form goes keeps a popup left open by one test from showing up in the next.
            PopupFormBase.CloseAll();
            _form.Dispose();
            Thread.CurrentThread.CurrentCulture = _culture;
        }

        /// <summary>
        /// A panel that takes the mouse as WinForms delivers it.
        /// </summary>
        private sealed class TestPanel : C1InputPanel
        {
            /// <summary>
            /// A press and release with the pointer on the point and the left button held, as the
            /// mouse gives them: the pointer is moved there, and the button state that WinForms
            /// reads (Control.MouseButtons) says the left button is down during the press.
            /// </summary>
            internal void PressAndRelease(Point p)
            {
                // The pointer is placed at the point in screen coordinates, for handlers that read
                // the cursor position rather than the event arguments.
                Cursor.Position = PointToScreen(p);
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
                // Assembly.GetType returns null outside the X11 backend of this WinForms, and the
                // chained GetField then throws NullReferenceException, so this helper works only
                // where that backend is loaded. MouseState is static and shared by every control
                // in the process.
                FieldInfo state = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11")
                    .GetField("MouseState", BindingFlags.Static | BindingFlags.NonPublic);
                state.SetValue(null, MouseButtons.Left);
                try
                {
                    OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                }
                finally
                {
                    // Reset in finally so that a press that throws does not leave the left button
                    // reported as held for the release and for later tests.
                    state.SetValue(null, MouseButtons.None);
                }
                // The release comes after the reset, so during OnMouseUp the button already reads
                // as up.
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            /// <summary>
            /// Unlike PressAndRelease, this neither moves the pointer nor reports the button as
            /// held. The drop-down button is clicked this way.
            /// </summary>
            internal void Click(Point p)
            {
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
        }

        private TestPanel CreatePanel(InputComponent component)
        {
            // PerformLayout, then DoEvents, so that GetItemBounds and Focus see the item laid out
            // and pending messages handled.
            var panel = PanelTests.CreatePanel<TestPanel>(_form);
            panel.Items.Add(component);
            panel.PerformLayout();
            Application.DoEvents();
            return panel;
        }

        /// <summary>
        /// Hands a window message to the control as the message loop dispatches it: key messages
        /// first go through the control's preprocessing (command and dialog keys).
        /// </summary>
        private static void Dispatch(Control control, int msg, int wParam, int lParam)
        {
            // Reading control.Handle creates the window if it does not exist yet.
            var m = Message.Create(control.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
            // PreProcessMessage returning true means the key was consumed as a command or dialog
            // key, and the message loop would not call WndProc then. Key-up messages skip
            // preprocessing here.
            if ((msg == WM_KEYDOWN || msg == WM_CHAR) && control.PreProcessMessage(ref m))
                return;
            var args = new object[] { m };
            // WndProc is protected, so it is reached through reflection. The Message travels boxed
            // in args, so whatever WndProc writes to it is not copied back into m.
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, args);
        }

        /// <summary>Presses and releases a key in the focused control of the form.</summary>
        private void Press(Keys key)
        {
            // ActiveControl is the focused child (after Focus, the picker's TextBox). If it is
            // null, Dispatch throws on control.Handle.
            PressIn(_form.ActiveControl, key);
        }

        /// <summary>Presses and releases a key in the control (a popup's view that has the focus).</summary>
        private static void PressIn(Control control, Keys key)
        {
            Dispatch(control, WM_KEYDOWN, (int)key, 0);
            Dispatch(control, WM_KEYUP, (int)key, 0);
        }

        /// <summary>Types the characters into the focused control of the form.</summary>
        private void Type(string text)
        {
            // Only WM_CHAR is sent, with no key-down before it, so typed characters reach the
            // character handling alone.
            foreach (char c in text)
                Dispatch(_form.ActiveControl, WM_CHAR, c, 0);
        }

        /// <summary>
        /// Types the script into the focused control: {UP}, {DOWN}, {LEFT}, {RIGHT}, {HOME} and
        /// {END} press those keys, any other character is typed.
        /// </summary>
        private void Play(string script)
        {
            for (int i = 0; i < script.Length; i++)
            {
                if (script[i] == '{')
                {
                    // An unmatched '{' gives end = -1, and Substring then throws
                    // ArgumentOutOfRangeException.
                    int end = script.IndexOf('}', i);
                    string name = script.Substring(i + 1, end - i - 1);
                    // Names are matched case-insensitively against the Keys enum, so any Keys name
                    // works, not only the ones listed in the summary.
                    Press((Keys)Enum.Parse(typeof(Keys), name, true));
                    // Jumping to the '}' lets the loop's i++ step past it.
                    i = end;
                }
                else
                {
                    Type(script[i].ToString());
                }
            }
        }

        private static void ClickIn(Control control, Point p)
        {
            // lParam holds y in the high word and x in the low word. For example, (20, 5) gives
            // 0x00050014. Coordinates must fit in 0..65535. wParam 1 is the left-button flag on
            // the press and 0 on the release.
            Dispatch(control, WM_LBUTTONDOWN, 1, (p.Y << 16) | p.X);
            Dispatch(control, WM_LBUTTONUP, 0, (p.Y << 16) | p.X);
        }

        private InputDatePicker CreateDatePicker(string format, DateTime value)
        {
            var picker = new InputDatePicker { Format = InputDateFormat.Custom, CustomFormat = format };
            CreatePanel(picker);
            picker.Value = value;
            // If focus fails, Press and Type would go to whatever control is active, so setup
            // stops here.
            Assert.True(picker.Focus());
            return picker;
        }

        private InputTimePicker CreateTimePicker(string format, TimeSpan value)
        {
            var picker = new InputTimePicker { Format = InputTimeFormat.Custom, CustomFormat = format };
            CreatePanel(picker);
            // The time picker holds a DateTime. The time sits on 0001-01-01, and the tests compare
            // only TimeOfDay; for example, 10:20:30 becomes 0001-01-01 10:20:30.
            picker.Value = new DateTime(1, 1, 1) + value;
            Assert.True(picker.Focus());
            return picker;
        }

        // Date picker

        [Fact]
        public void DigitsTypedIntoTheDateSegmentsSetTheValueAndRaiseValueChanged()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));
            int changed = 0;
            picker.ValueChanged += (s, e) => changed++;

            // Two digits complete a two-digit segment without a separator: 03 is the day, 02 the
            // month and 2021 the year.
            Type("03022021");

            Assert.Equal(new DateTime(2021, 2, 3), picker.Value);
            Assert.Equal("03.02.2021", picker.Text);
            // More than one event may be raised while the segments fill in, so only "at least
            // once" is checked.
            Assert.True(changed > 0);
        }

        [Fact]
        public void UpAndDownStepTheActiveDateSegment()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));

            Press(Keys.Up);
            Assert.Equal(new DateTime(2020, 1, 16), picker.Value);
            Press(Keys.Right);
            // In the month segment, Down from January wraps to December of the same year, 2020,
            // not 2019.
            Press(Keys.Down);
            Assert.Equal(new DateTime(2020, 12, 16), picker.Value);
        }

        [Fact]
        public void FormatShapesTheDateTextAndRaisesPrepareDateTimeFormat()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));
            int prepared = 0;
            picker.PrepareDateTimeFormat += (s, e) => prepared++;

            picker.Format = InputDateFormat.LongDate;
            // The invariant long date pattern is "dddd, dd MMMM yyyy".
            Assert.Equal("Wednesday, 15 January 2020", picker.Text);
            picker.Format = InputDateFormat.Custom;
            Assert.Equal("15.01.2020", picker.Text);
            picker.CustomFormat = "yyyy/MMM/d";
            Assert.Equal("2020/Jan/15", picker.Text);
            // The handler is attached after creation, so only these three assignments are counted.
            Assert.Equal(3, prepared);
        }

        [Fact]
        public void AClickOnACalendarDaySetsTheValueAndClosesTheDropDown()
        {
            var picker = new InputDatePicker { Format = InputDateFormat.Custom, CustomFormat = "dd.MM.yyyy" };
            var panel = CreatePanel(picker);
            picker.Value = new DateTime(2020, 1, 15);
            int changed = 0, accepted = 0;
            picker.ValueChanged += (s, e) => changed++;
            picker.DateAccepted += (s, e) => accepted++;
            Rectangle box = panel.GetItemBounds(picker);

            // Four pixels in from the right edge, at mid-height, is the drop-down button.
            panel.Click(new Point(box.Right - 4, box.Top + box.Height / 2));
            Application.DoEvents();
            PopupFormBase popup = PopupFormBase.Current;
            Assert.NotNull(popup);
            Assert.True(popup.Visible);

            ClickIn(popup.View, PanelTests.Find(popup.View, PanelTests.DayCell(20)));
            Application.DoEvents();

            Assert.Equal(new DateTime(2020, 1, 20), picker.Value);
            Assert.Equal("20.01.2020", picker.Text);
            Assert.Equal(1, changed);
            Assert.Equal(1, accepted);
            Assert.False(popup.Visible);
            Assert.Null(PopupFormBase.Current);
        }

        [Fact]
        public void TheArrowsOfTheCalendarPageItByMonthAndYear()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));

            Press(Keys.F4);
            XView calendar = PopupFormBase.Current.View;
            // Left to right: previous year, previous month, next month, next year.
            var arrows = PanelTests.FindAll(calendar, e => e is RepeatButtonElement);
            Assert.Equal(4, arrows.Count);
            // arrows[2] moves January 2020 to February 2020, and arrows[3] moves February 2020 to
            // February 2021. Paging alone leaves the value as it is.
            ClickIn(calendar, arrows[2]);
            ClickIn(calendar, arrows[3]);
            Assert.Equal(new DateTime(2020, 1, 15), picker.Value);
            ClickIn(calendar, PanelTests.Find(calendar, PanelTests.DayCell(20)));

            Assert.Equal(new DateTime(2021, 2, 20), picker.Value);
        }

        [Fact]
        public void TheCalendarHasItsBackgroundTheFirstTimeItOpens()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));

            Press(Keys.F4);
            Color first = PopupFormBase.Current.View.BackColor;
            // Escape closes the popup so that the second F4 opens it again.
            PressIn(PopupFormBase.Current.View, Keys.Escape);
            Press(Keys.F4);

            Assert.Equal(PopupFormBase.Current.View.BackColor, first);
        }

        [Fact]
        public void TheTodayButtonOfTheCalendarPicksToday()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));
            int changed = 0;
            picker.ValueChanged += (s, e) => changed++;

            Press(Keys.F4);
            PopupFormBase popup = PopupFormBase.Current;
            // The first ButtonElement that is not a RepeatButtonElement is taken as the Today
            // button. Picking today leaves the popup open.
            ClickIn(popup.View, PanelTests.Find(popup.View, e => e is ButtonElement && !(e is RepeatButtonElement)));

            Assert.Equal(DateTime.Today, picker.Value);
            Assert.Equal(1, changed);
            Assert.True(popup.Visible);
        }

        [Fact]
        public void EscapeInTheOpenCalendarRestoresTheDateFromBeforeItOpened()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));

            Press(Keys.F4);
            PopupFormBase popup = PopupFormBase.Current;
            ClickIn(popup.View, PanelTests.Find(popup.View, e => e is ButtonElement && !(e is RepeatButtonElement)));
            Assert.Equal(DateTime.Today, picker.Value);
            Assert.True(popup.View.Focused);
            // Escape restores the value from before the calendar opened, even though Today has
            // changed it since.
            PressIn(popup.View, Keys.Escape);

            Assert.Equal(new DateTime(2020, 1, 15), picker.Value);
            Assert.False(popup.Visible);
            Assert.Null(PopupFormBase.Current);
        }

        [Fact]
        public void ArrowKeysThenEnterInTheCalendarPickADay()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));
            int accepted = 0;
            picker.DateAccepted += (s, e) => accepted++;

            Press(Keys.F4);
            PopupFormBase popup = PopupFormBase.Current;
            Assert.True(popup.View.Focused);
            // From the 15th: Down +7 gives 22, Right twice gives 24, Up -7 gives 17, Left gives
            // 16. Enter accepts and closes.
            foreach (Keys key in new[] { Keys.Down, Keys.Right, Keys.Right, Keys.Up, Keys.Left, Keys.Enter })
                PressIn(popup.View, key);

            Assert.Equal(new DateTime(2020, 1, 16), picker.Value);
            Assert.Equal("16.01.2020", picker.Text);
            Assert.Equal(1, accepted);
            Assert.False(popup.Visible);
            Assert.Null(PopupFormBase.Current);
        }

        [Fact]
        public void AfterADayIsPickedInTheCalendarTheFocusIsBackInThePicker()
        {
            var picker = new InputDatePicker { Format = InputDateFormat.Custom, CustomFormat = "dd.MM.yyyy" };
            var panel = CreatePanel(picker);
            picker.Value = new DateTime(2020, 1, 15);
            Assert.True(picker.Focus());

            Press(Keys.F4);
            PopupFormBase popup = PopupFormBase.Current;
            Assert.True(popup.View.Focused);
            ClickIn(popup.View, PanelTests.Find(popup.View, PanelTests.DayCell(20)));
            Application.DoEvents();

            Assert.False(popup.View.Focused);
            Assert.Same(picker, panel.FocusedComponent);
            Assert.True(_form.ActiveControl is TextBox && _form.ActiveControl.Focused);
            // Typing right after the pick lands in the day segment, which shows the focus went
            // back to the picker's TextBox.
            Type("07");
            Assert.Equal(new DateTime(2020, 1, 7), picker.Value);
        }

        [Fact]
        public void ANullDateShowsNoTextUntilADigitIsTyped()
        {
            var picker = CreateDatePicker("dd.MM.yyyy", new DateTime(2020, 1, 15));
            picker.NullText = "no date";

            picker.ValueIsNull = true;
            Assert.True(picker.ValueIsNull);
            // The text is empty even though NullText is set.
            Assert.Equal("", picker.Text);
            Assert.Equal(DBNull.Value, picker.BoundValue);

            Type("7");
            Assert.False(picker.ValueIsNull);
            // Typing one digit into a null date fills the day and takes the other segments from
            // today.
            Assert.Equal(DateTime.Today.Month, picker.Value.Month);
            Assert.Equal(7, picker.Value.Day);
        }

        // Time picker

        [Fact]
        public void HoursMinutesSecondsAndAmPmTypedSetTheTime()
        {
            var picker = CreateTimePicker("hh:mm:ss tt", new TimeSpan(10, 20, 30));
            int changed = 0;
            picker.ValueChanged += (s, e) => changed++;

            // 07 is the hour, 45 the minutes, 12 the seconds, and P makes it PM, giving 19:45:12.
            Type("074512P");

            Assert.Equal(new TimeSpan(19, 45, 12), picker.Value.TimeOfDay);
            Assert.Equal("07:45:12 PM", picker.Text);
            Assert.True(changed > 0);
        }

        [Fact]
        public void UpAndDownStepTheActiveTimeField()
        {
            var picker = CreateTimePicker("HH:mm:ss", new TimeSpan(10, 20, 30));

            Press(Keys.Up);
            Assert.Equal(new TimeSpan(11, 20, 30), picker.Value.TimeOfDay);
            Press(Keys.Right);
            Press(Keys.Down);
            Assert.Equal(new TimeSpan(11, 19, 30), picker.Value.TimeOfDay);
            Assert.Equal("11:19:30", picker.Text);
        }

        [Fact]
        public void FormatShapesTheTimeText()
        {
            var picker = CreateTimePicker("HH:mm:ss", new TimeSpan(14, 5, 9));
            int prepared = 0;
            picker.PrepareDateTimeFormat += (s, e) => prepared++;

            picker.Format = InputTimeFormat.ShortTime;
            // The invariant short time pattern is "HH:mm".
            Assert.Equal("14:05", picker.Text);
            picker.CustomFormat = "h.mm t";
            picker.Format = InputTimeFormat.Custom;
            // h has no leading zero and t is the first letter of the designator, so 14:05 shows as
            // "2.05 P".
            Assert.Equal("2.05 P", picker.Text);
            // The seconds are kept in the value even though neither format shows them.
            Assert.Equal(new TimeSpan(14, 5, 9), picker.Value.TimeOfDay);
            // Three assignments, two events; this count pins which changes raise
            // PrepareDateTimeFormat.
            Assert.Equal(2, prepared);
        }

        [Fact]
        public void TheSpinButtonsStepTheActiveTimeFieldAndRaiseSpinButtonClick()
        {
            var picker = new InputTimePicker { Format = InputTimeFormat.Custom, CustomFormat = "HH:mm:ss" };
            var panel = CreatePanel(picker);
            picker.Value = new DateTime(1, 1, 1, 10, 20, 30);
            var clicks = new System.Collections.Generic.List<int>();
            picker.SpinButtonClick += (s, e) => clicks.Add(e.Direction);
            Rectangle box = panel.GetItemBounds(picker);

            // The top right corner is the up spin button (direction 1) and the bottom right is the
            // down one (-1): 10 goes to 11, then 10, then 9.
            panel.PressAndRelease(new Point(box.Right - 4, box.Top + 4));
            Assert.Equal(new TimeSpan(11, 20, 30), picker.Value.TimeOfDay);
            panel.PressAndRelease(new Point(box.Right - 4, box.Bottom - 4));
            panel.PressAndRelease(new Point(box.Right - 4, box.Bottom - 4));

            Assert.Equal(new TimeSpan(9, 20, 30), picker.Value.TimeOfDay);
            Assert.Equal(new[] { 1, -1, -1 }, clicks);
        }

        [Fact]
        public void TheTimePickerKeepsItsHeightWhenItsValueChanges()
        {
            var picker = CreateTimePicker("HH:mm", new TimeSpan(10, 20, 0));
            C1InputPanel panel = picker.InputPanel;
            int height = panel.GetItemBounds(picker).Height;

            for (int i = 0; i < 2; i++)
            {
                Press(Keys.Up);
                panel.PerformLayout();
                Application.DoEvents();
            }
            // Two Ups take 10:20 to 12:20. The item is laid out again after each one before its
            // height is compared.
            Assert.Equal(new TimeSpan(12, 20, 0), picker.Value.TimeOfDay);
            Assert.Equal(height, panel.GetItemBounds(picker).Height);
        }

        // The rules of the segments and fields

        [Theory]
        // Up and Down step the active segment, the day from the last day of its month to the
        // first and back, the month from December to January, within the same year.
        [InlineData("dd.MM.yyyy", "2020-01-31", "{UP}", "2020-01-01")]
        [InlineData("dd.MM.yyyy", "2020-03-01", "{DOWN}", "2020-03-31")]
        [InlineData("dd.MM.yyyy", "2020-12-31", "{HOME}{RIGHT}{UP}", "2020-01-31")]
        // A new month or year clamps the day to the days of that month.
        [InlineData("dd.MM.yyyy", "2020-01-31", "{HOME}{RIGHT}{UP}", "2020-02-29")]
        [InlineData("dd.MM.yyyy", "2020-02-29", "{END}{UP}", "2021-02-28")]
        [InlineData("dd.MM.yyyy", "2020-01-15", "31042020", "2020-04-30")]
        // A typed digit that no second digit can follow completes the segment; other digits wait
        // for a second one, or for the separator.
        [InlineData("dd.MM.yyyy", "2020-01-15", "45", "2020-05-04")]
        [InlineData("dd.MM.yyyy", "2020-01-15", "3112", "2020-12-31")]
        [InlineData("dd.MM.yyyy", "2020-01-15", "1.2", "2020-02-01")]
        // A two-digit year is read in the calendar's century window; a month name by its first
        // letters.
        [InlineData("dd.MM.yy", "2020-01-15", "{END}21", "2021-01-15")]
        [InlineData("MMM d, yyyy", "2020-01-15", "F", "2020-02-15")]
        public void DateSegmentRules(string format, string start, string script, string expected)
        {
            // Start and expected dates are written as yyyy-MM-dd and read with the invariant
            // culture.
            var picker = CreateDatePicker(format, DateTime.Parse(start, CultureInfo.InvariantCulture));

            Play(script);

            Assert.Equal(DateTime.Parse(expected, CultureInfo.InvariantCulture), picker.Value);
        }

        [Theory]
        // Up and Down wrap the active field round without carrying into the next one.
        [InlineData("HH:mm:ss", "23:59:59", "{UP}", "00:59:59")]
        [InlineData("HH:mm:ss", "10:59:30", "{HOME}{RIGHT}{UP}", "10:00:30")]
        [InlineData("HH:mm:ss", "10:20:00", "{END}{DOWN}", "10:20:59")]
        // Digits combine while they make a valid hour (minute); a digit that cannot be followed
        // completes the field, and so does the separator.
        [InlineData("HH:mm:ss", "10:20:30", "15", "15:20:30")]
        [InlineData("HH:mm:ss", "10:20:30", "27", "07:20:30")]
        [InlineData("HH:mm:ss", "10:20:30", "34", "03:04:30")]
        [InlineData("HH:mm:ss", "10:20:30", "1:5", "01:05:30")]
        // In 12-hour time the typed hour stays in its half of the day, and the AM/PM field flips
        // it.
        [InlineData("hh:mm tt", "15:00:00", "7", "19:00:00")]
        [InlineData("hh:mm tt", "09:15:00", "{END}{UP}", "21:15:00")]
        [InlineData("hh:mm tt", "21:15:00", "{END}A", "09:15:00")]
        public void TimeFieldRules(string format, string start, string script, string expected)
        {
            var picker = CreateTimePicker(format, TimeSpan.Parse(start, CultureInfo.InvariantCulture));

            Play(script);

            Assert.Equal(TimeSpan.Parse(expected, CultureInfo.InvariantCulture), picker.Value.TimeOfDay);
        }
    }
}
