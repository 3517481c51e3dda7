/*
 * Builds the drop-down month calendar of a date picker as a 9-by-7 grid: a header row with year
 * and month arrows around a title, a row of day names, six rows of day cells and a bottom row
 * holding a today button. BuildMonth fills the day names and the 42 cell dates from displayDate.
 * ApplyStyles then picks each cell's static style from those dates, so BuildMonth has to run
 * first. Arrow buttons, the mouse wheel and ShiftView move only the displayed month, while keys
 * and clicks write the picker's DateValue. Dynamic styles are resolved by name in the UpdateStyle
 * overrides.
 */
using C1.Framework;
using C1.Win.InputPanel.Localization;
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace C1.Win.InputPanel
{
    internal class CalendarPanel : GridPanel
    {
        /// <summary>
        /// Content of the header row: lays out its five children in a single horizontal line,
        /// mirrored under right-to-left, and sizes itself to them.
        /// </summary>
        private class CalendarHeader : BasePanel
        {
            private CalendarPanel calendar;

            /// <summary>
            /// Widest month-year title of the display year under the header font; Layout measures
            /// with it so the header keeps one width as months change.
            /// </summary>
            private string longestTitle = "";

            private readonly HeaderTitle title;

            private MonthNavButton prevMonthButton;

            private MonthNavButton nextMonthButton;

            private YearNavButton prevYearButton;

            private YearNavButton nextYearButton;

            /// <summary>
            /// Children are added in visual order for left-to-right layout: previous year, previous
            /// month, title, next month, next year. When RightToLeft is set, LayoutChildren walks
            /// the same order from the right edge, which mirrors it.
            /// </summary>
            public CalendarHeader(CalendarPanel calendar)
            {
                this.calendar = calendar;
                this.prevMonthButton = new MonthNavButton(calendar, -1);
                this.nextMonthButton = new MonthNavButton(calendar, 1);
                this.prevYearButton = new YearNavButton(calendar, -1);
                this.nextYearButton = new YearNavButton(calendar, 1);
                this.title = new HeaderTitle(calendar);
                this.prevMonthButton.ToolTipText = DesignStrings.Misc.PreviousMonth;
                this.nextMonthButton.ToolTipText = DesignStrings.Misc.NextMonth;
                this.prevYearButton.ToolTipText = DesignStrings.Misc.PreviousYear;
                this.nextYearButton.ToolTipText = DesignStrings.Misc.NextYear;
                this.Children.Add(this.prevYearButton);
                this.Children.Add(this.prevMonthButton);
                this.Children.Add(this.Title);
                this.Children.Add(this.nextMonthButton);
                this.Children.Add(this.nextYearButton);
            }

            public HeaderTitle Title
            {
                get { return this.title; }
            }

            /// <summary>
            /// Formats each of the 12 months of the display year with the year-month pattern "Y" of
            /// the picker's FormatInfo and measures each with the header font. It keeps the text
            /// with the largest width; on a tie the earlier month stays. The result is only stored
            /// here and is used by Layout.
            /// </summary>
            private void FindLongestTitle()
            {
                this.longestTitle = "";
                Style renderStyle = base.RenderStyle;
                Size maxSize = Size.Empty;
                for (int i = 1; i <= 12; i++)
                {
                    // Day 10 exists in every month; only the year and month reach the "Y" text.
                    DateTime month = new DateTime(this.calendar.DisplayDate.Year, i, 10);
                    string text = month.ToString("Y", this.calendar.DatePicker.FormatInfo);
                    Size size = TextRenderer.MeasureText(text, renderStyle.Font);
                    if (size.Width > maxSize.Width)
                    {
                        maxSize = size;
                        this.longestTitle = text;
                    }
                }
            }

            /// <summary>
            /// Recomputes the longest title first, because the display year and FormatInfo may have
            /// changed since the last styling. It then styles the title and the four arrow buttons.
            /// </summary>
            internal void ApplyStyle(InputPanelStyleBuilder builder)
            {
                this.FindLongestTitle();
                this.Title.Style = builder[XCalendarStyles.HeaderText];
                this.prevMonthButton.ApplyStyle(builder);
                this.nextMonthButton.ApplyStyle(builder);
                this.prevYearButton.ApplyStyle(builder);
                this.nextYearButton.ApplyStyle(builder);
            }

            /// <summary>
            /// Runs only while dirty. The title is first given the longest possible text so that
            /// LayoutChildren sizes it, and the header, for the widest month. RefreshText then puts
            /// back the real month text, and the dirty flags of all children and of the header are
            /// cleared.
            /// </summary>
            public override void Layout(Graphics g)
            {
                if (base.IsDirty)
                {
                    this.Title.Text = this.longestTitle;
                    this.LayoutChildren(g);
                    this.AlignChildren(g);
                    this.Title.RefreshText();
                    foreach (Element child in this.Children) child.SetDirty(false);
                    base.SetDirty(false);
                }
            }

            /// <summary>
            /// Places each visible child in one row, laying out dirty children first, and passes
            /// the resulting width and tallest height to SizeToContent. A child with zero width
            /// gets a location but takes no space and adds no spacing.
            /// </summary>
            protected override void LayoutChildren(Graphics g)
            {
                Rectangle bounds = base.ContentBounds;
                Point location = bounds.Location;
                Size contentSize = Size.Empty;
                Style renderStyle = this.RenderStyle;
                int spacing = renderStyle.ChildSpacing.Width;
                foreach (Element child in this.Children)
                {
                    child.SetFlags(ElementFlags.IsOffsetValid, true);
                }

                bool noWidth = true;
                if (!base.RightToLeft)
                {
                    foreach (Element child in (ArrayList)this.Children)
                    {
                        if (child.Visible)
                        {
                            if (child.IsDirty)
                            {
                                bool stretched = false;
                                // When the header has a fixed height but the child sizes itself,
                                // the child is given the full content height before Layout and has
                                // SizeToContent set on it afterwards.
                                if (!base.AutoHeight && child.AutoHeight)
                                {
                                    stretched = true;
                                    child.Height = bounds.Height;
                                }

                                child.Layout(g);
                                if (stretched) child.SetFlags(ElementFlags.SizeToContent, true, false);
                            }

                            child.Location = location;
                            if (child.Width > 0)
                            {
                                noWidth = false;
                                location.X += child.Width + spacing;
                            }

                            if (child.Height > contentSize.Height) contentSize.Height = child.Height;
                        }
                    }

                    // Removes the spacing added after the last child with width. Example: widths
                    // 20, 20, 100, 20 and 20 with spacing 4 leave location.X at start + 200, so
                    // the width becomes 196.
                    if (!noWidth) location.X -= spacing;
                    contentSize.Width = location.X - bounds.X;
                }
                else
                {
                    // Right-to-left: starts at the right edge of the content and places each child
                    // to the left of the previous one. minLeft records the leftmost position,
                    // which drops below bounds.X when the children are wider than the content.
                    location.X += bounds.Width;
                    int minLeft = location.X;
                    foreach (Element child in this.Children)
                    {
                        if (child.Visible)
                        {
                            if (child.IsDirty)
                            {
                                bool stretched = false;
                                if (!base.AutoHeight && child.AutoHeight)
                                {
                                    stretched = true;
                                    child.Height = bounds.Height;
                                }

                                child.Layout(g);
                                if (stretched) child.SetFlags(ElementFlags.SizeToContent, true, false);
                            }

                            int left = location.X - child.Width;
                            child.Location = new Point(left, location.Y);
                            if (left < minLeft) minLeft = left;
                            if (child.Width > 0)
                            {
                                noWidth = false;
                                location.X -= child.Width + spacing;
                            }

                            if (child.Height > contentSize.Height) contentSize.Height = child.Height;
                        }
                    }

                    if (!noWidth) location.X += spacing;
                    contentSize.Width = bounds.Right - location.X;
                    // With AutoWidth the row is shifted so the leftmost child starts at bounds.X.
                    // Example: bounds.X 0, width 100 and 196 pixels of children give minLeft -96,
                    // so every visible child moves 96 pixels right.
                    if (base.AutoWidth)
                    {
                        int shift = bounds.X - minLeft;
                        if (shift != 0)
                        {
                            foreach (Element child in (ArrayList)this.Children)
                            {
                                if (child.Visible) child.Location = new Point(child.Left + shift, child.Top);
                            }
                        }
                    }
                }

                base.SizeToContent(g, false, contentSize);
            }

            /// <summary>
            /// Applies the render style's alignments inside the content bounds; Default and Stretch
            /// leave the positions from LayoutChildren unchanged.
            /// </summary>
            protected override void AlignChildren(Graphics g)
            {
                if (!base.HasChildren) return;
                Style renderStyle = this.RenderStyle;
                Rectangle bounds = base.ContentBounds;
                Alignment alignment = renderStyle.VerticalAlignment;
                if (alignment != Alignment.Default && alignment != Alignment.Stretch)
                {
                    for (int i = 0; i < this.Children.Count; i++)
                    {
                        // Vertical alignment is done per child, on a range of one, so each child
                        // is placed by its own height.
                        base.AlignVertically(bounds, alignment, i, 1);
                    }
                }

                alignment = renderStyle.HorizontalAlignment;
                if (alignment != Alignment.Default && alignment != Alignment.Stretch)
                {
                    // Horizontal alignment treats all children as one range.
                    base.AlignHorizontally(bounds, alignment, 0, this.Children.Count);
                }
            }
        }

        /// <summary>
        /// Arrow button that moves the displayed month by direction, -1 or 1, without changing the
        /// picker's value; it holds a single arrow child drawn from a glyph.
        /// </summary>
        private class MonthNavButton : RepeatButtonElement
        {
            private CalendarPanel calendar;

            private Element arrow;

            private int direction;

            internal MonthNavButton(CalendarPanel calendar, int direction)
            {
                this.calendar = calendar;
                this.direction = direction;
                this.arrow = new Element();
                this.Children.Add(this.arrow);
            }

            /// <summary>
            /// Resolves the arrow's dynamic style. The glyph colour follows the button's pressed
            /// state first, then hot, then normal, and the glyph is the previous or next month
            /// arrow for the direction, with the style's RightToLeft passed to the glyph set. Other
            /// style names return false.
            /// </summary>
            protected override bool UpdateStyle(DynamicStyle style, Element element)
            {
                InputStyle inputStyle = ((InputPanelStyleBuilder)style.Owner).CurrentStyle;
                if (style.Name == "PrevNextArrow")
                {
                    StyleColor color;
                    if (base.IsPressed) color = StyleColor.CalendarArrowGlyphPressed;
                    else if (base.IsHot) color = StyleColor.CalendarArrowGlyphHot;
                                    else color = StyleColor.CalendarArrowGlyph;
                    if (this.direction < 0) style.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.PrevMonthArrow, inputStyle.ColorSet[color], style.RightToLeft);
                               else style.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.NextMonthArrow, inputStyle.ColorSet[color], style.RightToLeft);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// The glyph size is scaled by the builder and the arrow child takes exactly that size.
            /// The button's size is its style inflated around it, so the two stay in step at any
            /// scale.
            /// </summary>
            internal void ApplyStyle(InputPanelStyleBuilder builder)
            {
                InputStyle inputStyle = builder.CurrentStyle;
                Size glyphSize;
                if (this.direction < 0)
                {
                    base.Style = builder[XCalendarStyles.PrevButton];
                    glyphSize = inputStyle.GlyphSet.GetSize(StyleGlyph.PrevMonthArrow);
                }
                else
                {
                    base.Style = builder[XCalendarStyles.NextButton];
                    glyphSize = inputStyle.GlyphSet.GetSize(StyleGlyph.NextMonthArrow);
                }

                glyphSize = builder.ScaleSize(glyphSize);
                base.Size = base.Style.Inflate(glyphSize);
                this.arrow.Style = builder[XCalendarStyles.PrevNextArrow];
                this.arrow.Size = glyphSize;
            }

            /// <summary>
            /// Moves by one month; ShiftView checks the year bounds.
            /// </summary>
            protected override void OnClick()
            {
                this.calendar.ShiftView(this.direction, false);
            }

            protected override void OnStateChanged(Element.ElementFlags changed)
            {
                if (base.IsHot ^ (changed & Element.ElementFlags.IsHot) == Element.ElementFlags.IsHot) this.arrow.IsHot = base.IsHot;
            }
        }

        /// <summary>
        /// Works like MonthNavButton but uses year glyphs, and a click shifts the displayed month
        /// by a whole year.
        /// </summary>
        private class YearNavButton : RepeatButtonElement
        {
            private CalendarPanel calendar;

            private Element arrow;

            private int direction;

            internal YearNavButton(CalendarPanel calendar, int direction)
            {
                this.calendar = calendar;
                this.direction = direction;
                this.arrow = new Element();
                this.Children.Add(this.arrow);
            }

            protected override bool UpdateStyle(DynamicStyle style, Element element)
            {
                InputStyle inputStyle = ((InputPanelStyleBuilder)style.Owner).CurrentStyle;
                if (style.Name == "PrevNextArrow")
                {
                    StyleColor color;
                    if (base.IsPressed) color = StyleColor.CalendarArrowGlyphPressed;
                    else if (base.IsHot) color = StyleColor.CalendarArrowGlyphHot;
                                    else color = StyleColor.CalendarArrowGlyph;
                    if (this.direction < 0) style.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.PrevYearArrow, inputStyle.ColorSet[color], style.RightToLeft);
                               else style.BackImage = inputStyle.GlyphSet.GetColored(StyleGlyph.NextYearArrow, inputStyle.ColorSet[color], style.RightToLeft);
                    return true;
                }

                return false;
            }

            internal void ApplyStyle(InputPanelStyleBuilder builder)
            {
                InputStyle inputStyle = builder.CurrentStyle;
                Size glyphSize;
                if (this.direction < 0)
                {
                    base.Style = builder[XCalendarStyles.PrevButton];
                    glyphSize = inputStyle.GlyphSet.GetSize(StyleGlyph.PrevYearArrow);
                }
                else
                {
                    base.Style = builder[XCalendarStyles.NextButton];
                    glyphSize = inputStyle.GlyphSet.GetSize(StyleGlyph.NextYearArrow);
                }

                glyphSize = builder.ScaleSize(glyphSize);
                base.Size = base.Style.Inflate(glyphSize);
                this.arrow.Style = builder[XCalendarStyles.PrevNextArrow];
                this.arrow.Size = glyphSize;
            }

            protected override void OnClick()
            {
                this.calendar.ShiftView(this.direction, true);
            }

            protected override void OnStateChanged(Element.ElementFlags changed)
            {
                if (base.IsHot ^ (changed & Element.ElementFlags.IsHot) == Element.ElementFlags.IsHot) this.arrow.IsHot = base.IsHot;
            }
        }

        private class HeaderTitle : TextElement
        {
            private CalendarPanel calendar;

            internal HeaderTitle(CalendarPanel calendar)
            {
                this.calendar = calendar;
            }

            /// <summary>
            /// Shows the display month, not the selected date, with the "Y" year-month pattern of
            /// the picker's FormatInfo; called by BuildMonth and at the end of
            /// CalendarHeader.Layout.
            /// </summary>
            internal void RefreshText()
            {
                base.Text = this.calendar.DisplayDate.ToString("Y", this.calendar.DatePicker.FormatInfo);
            }
        }

        /// <summary>
        /// Clickable day in the grid; it is HitTestable but not Focusable, so keyboard focus stays
        /// on the CalendarPanel, which handles keys.
        /// </summary>
        internal class DayCell : ValueElement
        {
            private CalendarPanel calendar;

            private DateTime date;

            public DayCell(CalendarPanel calendar)
            {
                this.calendar = calendar;
                base.HitTestable = true;
                base.Focusable = false;
            }

            /// <summary>
            /// The displayed Value is only the day number; the full date is kept for clicks and
            /// styling.
            /// </summary>
            public DateTime Date
            {
                get { return this.date; }
                set
                {
                    base.Value = value.Day;
                    this.date = value;
                }
            }

            public override void OnMouseUp(MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left)
                {
                    base.IsPressed = false;
                    DateTime selected = this.Date;
                    // && binds before ||, so the click is taken when the year is between 3 and
                    // 9997, or, in any year, when the cell's month equals the displayed month.
                    if (selected.Year > 2 && selected.Year < 9998 || selected.Month == this.calendar.displayDate.Month)
                    {
                        // Writes the date into the picker, then closes the drop-down as accepted.
                        DatePickerElement picker = this.calendar.DatePicker;
                        picker.DateValue = selected;
                        picker.OnDropDownAccepted();
                    }
                }
            }
        }

        /// <summary>
        /// Bottom-row button with a small swatch styled like the today cell and a text naming
        /// today's date; clicking selects today.
        /// </summary>
        private class TodayButton : ButtonElement
        {
            private CalendarPanel calendar;

            private RowPanel sample;

            private TextElement text;

            internal TodayButton(CalendarPanel calendar)
            {
                this.calendar = calendar;
                this.sample = new RowPanel();
                this.text = new TextElement();
                this.Children.Add(this.sample);
                this.Children.Add(this.text);
            }

            protected override bool UpdateStyle(DynamicStyle style, Element element)
            {
                StyleColorSet colorSet = ((InputPanelStyleBuilder)style.Owner).CurrentStyle.ColorSet;
                if (style.Name == "DayToday")
                {
                    style.Border = new Thickness(1, 1, 1, 1);
                    style.BorderBrush = colorSet.GetBrush(StyleColor.DayTodayBorder);
                    return true;
                }

                return false;
            }

            /// <summary>
            /// The swatch gets the DayToday style, whose border UpdateStyle supplies, at a scaled
            /// 24 by 15 size. The date in the text uses the picker's Format when it is non-empty
            /// and the short date pattern otherwise, and is inserted into the TodayX string.
            /// </summary>
            internal void ApplyStyle(InputPanelStyleBuilder builder)
            {
                base.Style = builder[XCalendarStyles.TodayDemo];
                this.sample.Style = builder[XCalendarStyles.DayToday];
                this.sample.Size = builder.ScaledSize(24, 15);
                this.text.Style = builder[XCalendarStyles.TodayDemoText];
                string format = this.calendar.DatePicker.Format;
                DateTime now = DateTime.Now;
                if (format.Length != 0) format = now.Date.ToString(format); else format = now.Date.ToShortDateString();
                this.text.Text = string.Format(DesignStrings.Misc.TodayX, format);
            }

            protected override void OnClick()
            {
                this.calendar.SelectToday();
            }
        }

        private CalendarHeader header;

        private RowPanel bottomRow;

        private TodayButton todayButton;

        /// <summary>
        /// Any date inside the displayed month; BuildMonth uses only its year and month, and
        /// ApplyStyles only its month.
        /// </summary>
        private DateTime displayDate;

        /// <summary>
        /// Sets up the fixed 9-row, 7-column grid. Row 0 is the header spanning all columns and row
        /// 1 holds seven TextElements for day names. Rows 2 to 7 each hold seven RowPanels wrapping
        /// one DayCell, and row 8 is the bottom row spanning all columns. BuildMonth and
        /// ApplyStyles rely on these positions and casts.
        /// </summary>
        internal CalendarPanel(DatePickerElement owner) : base(9, 7)
        {
            this.datePicker = owner;
            this.UniformColumnWidths = true;
            this.ShowFocusRectangle = false;
            this.HitTestable = true;
            this.Focusable = true;
            this.header = new CalendarHeader(this);
            this.bottomRow = new RowPanel();
            this.todayButton = new TodayButton(this);
            this.bottomRow.Children.Add(this.todayButton);
            base[0, 0].Element = this.header;
            base[0, 0].ColSpan = 7;
            for (int i = 0; i < 7; i++)
            {
                base[1, i].Element = new TextElement();
            }

            for (int j = 2; j < 8; j++)
            {
                for (int k = 0; k < 7; k++)
                {
                    RowPanel cellPanel = new RowPanel();
                    cellPanel.Children.Add(new DayCell(this));
                    base[j, k].Element = cellPanel;
                }
            }

            base[8, 0].Element = this.bottomRow;
            base[8, 0].ColSpan = 7;
        }

        /// <summary>
        /// Selects today's date; when the value is null or another date, today is written to the
        /// picker.
        /// </summary>
        internal void SelectToday()
        {
            DateTime date = DateTime.Now.Date;
            if (this.datePicker.ValueIsNull || this.datePicker.DateValue != date)
            {
                this.datePicker.DateValue = date;
            }
            else
            {
                // When today is already the value, the grid is rebuilt with reset so the display
                // month returns to the value's month, and styles are reapplied through the popup
                // form.
                this.BuildMonth(true);
                this.datePicker.PopupForm.ApplyInputPanelStyle();
            }
        }

        /// <summary>
        /// Fills the grid for the month of displayDate; with reset, displayDate is first taken from
        /// the picker's value. The first cell is the nearest day on or before the 1st that falls on
        /// FormatInfo.FirstDayOfWeek, and the 42 cells follow day by day, so days of the
        /// neighbouring months fill the gaps.
        /// </summary>
        internal void BuildMonth(bool reset)
        {
            if (reset)
            {
                this.displayDate = this.datePicker.DateValue;
                // Out-of-range values fall back to today, so the walk back before the 1st and the
                // 42-day run stay inside DateTime's range of years 1 to 9999.
                if (this.displayDate.Year < 2 || this.displayDate.Year > 9998) this.displayDate = DateTime.Now.Date;
            }

            this.header.Title.RefreshText();
            DateTime firstShown = this.displayDate;
            DateTimeFormatInfo formatInfo = this.datePicker.FormatInfo;
            firstShown = new DateTime(firstShown.Year, firstShown.Month, 1);
            DayOfWeek firstDayOfWeek;
            // Steps back one day at a time, at most six. Example: for a month whose 1st is a
            // Wednesday, with Monday as the first day, the grid starts two days earlier, on the
            // Monday.
            for (firstDayOfWeek = formatInfo.FirstDayOfWeek; firstShown.DayOfWeek != firstDayOfWeek; firstShown = firstShown.AddDays(-1.0))
            {
            }

            DateTime day = firstShown;
            // Day names come from the first seven grid dates, so the name row starts on the same
            // weekday as the grid.
            for (int i = 0; i < 7; i++)
            {
                ((TextElement)base[1, i].Element).Text = formatInfo.GetShortestDayName(day.DayOfWeek);
                day = day.AddDays(1.0);
            }

            day = firstShown;
            // 42 cells always cover the month: at most six days before the 1st plus 31 days is 37.
            for (int j = 2; j < 8; j++)
            {
                for (int k = 0; k < 7; k++)
                {
                    (((RowPanel)base[j, k].Element).Children[0] as DayCell).Date = day;
                    day = day.AddDays(1.0);
                }
            }
        }

        /// <summary>
        /// Resolves the calendar's dynamic styles by name. For the DayCell names, element is the
        /// RowPanel around the DayCell. Unknown names return false.
        /// </summary>
        protected override bool UpdateStyle(DynamicStyle style, Element element)
        {
            InputStyle inputStyle = ((InputPanelStyleBuilder)style.Owner).CurrentStyle;
            StyleColorSet colorSet = inputStyle.ColorSet;
            switch (style.Name)
            {
                case "Day":
                    style.ForeColor = colorSet[StyleColor.CalendarText];
                    return true;
                case "DayToday":
                    style.Border = new Thickness(1, 1, 1, 1);
                    style.BorderBrush = colorSet.GetBrush(StyleColor.DayTodayBorder);
                    style.ForeColor = colorSet[StyleColor.CalendarText];
                    return true;
                case "DayTrail":
                    style.ForeColor = colorSet[StyleColor.CalendarTextInactive];
                    return true;
                // Leaves BackBrushProvider unset when the cell is neither pressed nor hot.
                case "DayCell":
                    // Children[0] of a DayCell panel is its DayCell. Pressed beats hover for the
                    // background.
                    if (element.Children[0].IsPressed)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.CalendarPressedDay);
                    }
                    else if (element.IsHot)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.CalendarHotDay);
                    }

                    return true;
                // For the selected cell: pressed shows the pressed brush, hot adds a one-pixel
                // border over the hot brush, and otherwise the toggled brush marks the selection.
                case "DayCellFocused":
                    if (element.Children[0].IsPressed)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.CalendarPressedDay);
                    }
                    else if (element.IsHot)
                    {
                        style.Border = new Thickness(1, 1, 1, 1);
                        style.BorderBrush = colorSet.GetBrush(StyleColor.CalendarHotToggledBorder);
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.CalendarHotDay);
                    }
                    else
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.CalendarToggledDay);
                    }

                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Assigns static styles to the whole grid. It reads the dates stored by BuildMonth, so
        /// BuildMonth must run before it whenever displayDate or the value changes.
        /// </summary>
        internal void ApplyStyles(InputPanelStyleBuilder builder)
        {
            base.Style = builder[XCalendarStyles.PaneGrid];
            this.header.Style = builder[XCalendarStyles.Header];
            this.header.ApplyStyle(builder);
            for (int i = 0; i < 7; i++)
            {
                base[1, i].Element.Style = builder[XCalendarStyles.DayHeader];
                base.Columns[i].AutoWidth = true;
            }

            DateTime selected = this.datePicker.DateValue;
            DateTime date = DateTime.Now.Date;
            for (int j = 2; j < 8; j++)
            {
                for (int k = 0; k < 7; k++)
                {
                    RowPanel rowPanel = (RowPanel)base[j, k].Element;
                    DayCell cell = (DayCell)rowPanel.Children[0];
                    DateTime dateTime = cell.Date;
                    // The first matching rule wins: days outside the displayed month get DayTrail
                    // even when one is today, and the today mark is used only when
                    // EnableSegmentEditing is set.
                    if (dateTime.Month != this.displayDate.Month)
                    {
                        cell.Style = builder[XCalendarStyles.DayTrail];
                    }
                    else if (dateTime == date && this.datePicker.EnableSegmentEditing)
                    {
                        cell.Style = builder[XCalendarStyles.DayToday];
                    }
                    else
                    {
                        cell.Style = builder[XCalendarStyles.Day];
                    }

                    // The selection style goes on the wrapping RowPanel, apart from the day's text
                    // style, so a trailing day can also show as selected.
                    if (dateTime == selected)
                    {
                        rowPanel.Style = builder[XCalendarStyles.DayCellFocused];
                    }
                    else
                    {
                        rowPanel.Style = builder[XCalendarStyles.DayCell];
                    }
                }
            }

            // The today button row is shown only with EnableSegmentEditing, the same condition as
            // the today mark above.
            if (this.datePicker.EnableSegmentEditing)
            {
                this.bottomRow.Visible = true;
                this.bottomRow.Style = builder[XCalendarStyles.BottomCell];
                this.todayButton.ApplyStyle(builder);
            }
            else
            {
                this.bottomRow.Visible = false;
            }
        }

        /// <summary>
        /// Keys change the picker's value rather than the display month. Arrows move by a day or a
        /// week, Page Up and Page Down by a month, or by a year with Ctrl, and Home selects today.
        /// Enter accepts the drop-down and Escape cancels it.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            Keys keyData = e.KeyData;
            switch (keyData)
            {
                case Keys.Return:
                    this.datePicker.OnDropDownAccepted();
                    break;
                case Keys.Escape:
                    this.datePicker.OnDropDownCancelled();
                    break;
                case Keys.Prior:
                    this.MoveMonths(-1);
                    break;
                case Keys.Next:
                    this.MoveMonths(1);
                    break;
                case Keys.Home:
                    this.SelectToday();
                    break;
                case Keys.Left:
                    // Left and Right swap under RightToLeft so the arrow follows the mirrored
                    // grid.
                    this.MoveDays(base.RightToLeft ? 1 : -1);
                    break;
                case Keys.Up:
                    this.MoveDays(-7);
                    break;
                case Keys.Right:
                    this.MoveDays(base.RightToLeft ? -1 : 1);
                    break;
                case Keys.Down:
                    this.MoveDays(7);
                    break;
                case Keys.Prior | Keys.Control:
                    this.MoveYears(-1);
                    break;
                case Keys.Next | Keys.Control:
                    this.MoveYears(1);
                    break;
                // Other keys leave e.Handled unset.
                default:
                    return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Scrolling down, with a negative Delta, shows the next month, and scrolling up shows the
        /// previous one; with Ctrl it moves by a year. Other modifier combinations do nothing, and
        /// the wheel is always reported as handled.
        /// </summary>
        public override bool OnMouseWheel(MouseEventArgs e)
        {
            switch (Control.ModifierKeys)
            {
                case Keys.None:
                    this.ShiftView((e.Delta < 0) ? 1 : -1, false);
                    break;
                case Keys.Control:
                    this.ShiftView((e.Delta < 0) ? 1 : -1, true);
                    break;
            }

            return true;
        }

        private DateTime DisplayDate
        {
            get { return this.displayDate; }
            set { this.displayDate = value; }
        }

        /// <summary>
        /// Moves only the displayed month, by step months or years. It then rebuilds without reset,
        /// so the picker's value is kept, and restyles through the popup form. Nothing happens when
        /// CanMove refuses.
        /// </summary>
        private void ShiftView(int step, bool byYear)
        {
            if (CanMove(this.displayDate, step))
            {
                this.displayDate = byYear ? this.displayDate.AddYears(step) : this.displayDate.AddMonths(step);
                this.BuildMonth(false);
                this.datePicker.PopupForm.ApplyInputPanelStyle();
            }
        }

        /// <summary>
        /// MoveYears, MoveMonths and MoveDays change the picker's value starting from its current
        /// value, and do nothing when CanMove refuses.
        /// </summary>
        private void MoveYears(int step)
        {
            DateTime current = this.datePicker.DateValue;
            if (CanMove(current, step)) this.datePicker.DateValue = current.AddYears(step);
        }

        private void MoveMonths(int step)
        {
            DateTime current = this.datePicker.DateValue;
            if (CanMove(current, step)) this.datePicker.DateValue = current.AddMonths(step);
        }

        private void MoveDays(int step)
        {
            DateTime current = this.datePicker.DateValue;
            if (CanMove(current, step)) this.datePicker.DateValue = current.AddDays(step);
        }

        /// <summary>
        /// Guards date arithmetic using only the year and the sign of step. Moving back needs a
        /// year above 2 and moving forward a year below 9998; a zero step is always allowed.
        /// Example: year 9998 with step 1 is refused, while year 9997 with a step of 7 days is
        /// allowed.
        /// </summary>
        private static bool CanMove(DateTime date, int step)
        {
            int year = date.Year;
            bool result = true;
            if (step < 0) result = year > 2;
                  else if (step > 0) result = year < 9998;
            return result;
        }

        /// <summary>
        /// Owning date picker; supplies the value, FormatInfo, Format and the popup form, and
        /// receives accept and cancel.
        /// </summary>
        private readonly DatePickerElement datePicker;

        private DatePickerElement DatePicker
        {
            get { return this.datePicker; }
        }
    }
}
