using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// The drop-down content of a date picker: the month calendar.
    /// </summary>
    internal class DatePickerDropDown : DropDownBase
    {
        private CalendarPanel _calendar;

        internal DatePickerDropDown(DatePickerElement picker)
            : base(picker)
        {
            _calendar = new CalendarPanel(picker);
            Children.Add(_calendar);
        }

        /// <summary>
        /// The calendar shown in the drop-down.
        /// </summary>
        internal CalendarPanel Calendar
        {
            get { return _calendar; }
        }

        /// <summary>
        /// Gives the calendar the focus of the drop-down's view, so it takes the keys.
        /// </summary>
        internal void FocusCalendar()
        {
            XView view = _calendar.HostControl as XView;
            if (view != null)
            {
                view.Focus(_calendar);
            }
        }

        internal override void ApplyStyle(InputPanelStyleBuilder builder)
        {
            Style = builder[XDropDownStyles.Panel];
            _calendar.ApplyStyles(builder);
        }
    }
}
