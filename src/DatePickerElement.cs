/*
 * Edits a single date inside a WinForms text box as a row of segments: the display format is split
 * into literal, separator, day, day-name, month and year segments, and every segment reads and
 * writes one shared DateState. Key presses, arrow keys and the mouse wheel go to the active
 * segment. It buffers its own edit value and writes it into the shared state on Commit, after
 * which UpdateText rebuilds the whole text from each segment and selects the active one. The
 * committed value lives in baseDate and NullableValue: LoadValue copies it into the state,
 * CommitValue copies the edited state back after validation, and RevertValue reloads it.
 * textChangeMode is set around every text write the element makes, so the TextChanged handler can
 * tell those writes from outside edits.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;
using System.Text;
using System.ComponentModel;
using System.Collections.Specialized;
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// The committed null flag is kept in NullableValue, inherited from the base class, and paired with
/// baseDate; while the control is focused or being edited, the value shown comes from state
/// instead.
/// </summary>
internal class DatePickerElement : InputElementBase
{
	/// <summary>
	/// Holds the date under edit both as a DateTime and as year, month and day in the culture's
	/// calendar. Segments change the numeric fields directly. Commit then rebuilds the DateTime
	/// from them and splits it back, so the fields and dateTime can differ only while an edit is
	/// pending.
	/// </summary>
	private class DateState
	{
		private TextInfo textInfo;

		/// <summary>
		/// A clone of the culture's format info, so the separators, names and calendar used here
		/// come from one object that ApplyCulture replaces as a whole.
		/// </summary>
		private System.Globalization.DateTimeFormatInfo formatInfo;

		/// <summary>
		/// Last date accepted by SetDateClamped; Commit falls back to it when the numeric fields do
		/// not form a valid date.
		/// </summary>
		internal System.DateTime dateTime;

		internal int year;

		internal int month;

		internal int day;

		internal System.DayOfWeek dayOfWeek;

		/// <summary>
		/// Set by ParseFormat when a numeric day segment comes before the month in the pattern. The
		/// day can then be typed before the month is known, so day searches may also change the
		/// month.
		/// </summary>
		internal bool hasDay;

		/// <summary>
		/// Set by ParseFormat when the year segment comes before the month. The year is then
		/// already fixed, and day and month searches do not move it forward.
		/// </summary>
		internal bool hasYear;

		/// <summary>
		/// True when no date is shown; ToDateTime then returns DateTime.MinValue and UpdateText
		/// writes empty text.
		/// </summary>
		internal bool isEmpty;

		/// <summary>
		/// Raised by every edit and cleared by SetDate and CommitValue; validation and commit run
		/// only when it is set.
		/// </summary>
		internal bool isModified;

		/// <summary>
		/// Starts empty at DateTime.MinValue, clamped to the current calendar's supported range, so
		/// the fields hold a real date even before a value is loaded.
		/// </summary>
		internal DateState()
		{
			this.ApplyCulture(System.Globalization.CultureInfo.CurrentCulture);
			this.SetDate(System.DateTime.MinValue, true);
		}

		internal System.Globalization.TextInfo TextInfo
		{
			get
			{
				return this.textInfo;
			}
		}

		internal System.Globalization.DateTimeFormatInfo FormatInfo
		{
			get
			{
				return this.formatInfo;
			}
		}

		internal System.Globalization.Calendar CurrentCalendar
		{
			get
			{
				return this.formatInfo.Calendar;
			}
		}

		internal void ApplyCulture(System.Globalization.CultureInfo culture)
		{
			this.textInfo = culture.TextInfo;
			// The calendar, and with it every field conversion, follows the format info, so a
			// culture change must happen before any date is split into fields.
			this.formatInfo = (System.Globalization.DateTimeFormatInfo)culture.DateTimeFormat.Clone();
		}

		/// <summary>
		/// Replaces the whole date and clears isModified; loads use it, while edits call
		/// SetDateClamped and set the flags themselves.
		/// </summary>
		internal void SetDate(System.DateTime date, bool empty)
		{
			this.SetDateClamped(date);
			this.isEmpty = empty;
			this.isModified = false;
		}

		/// <summary>
		/// A date outside the calendar's supported range is pulled to the nearest bound before it
		/// is split. The weekday is recomputed here as well, and DayNameSegment reads it.
		/// </summary>
		internal void SetDateClamped(System.DateTime date)
		{
			System.Globalization.Calendar calendar = this.CurrentCalendar;
			if (date < calendar.MinSupportedDateTime)
			{
				date = calendar.MinSupportedDateTime;
			}
			else if (date > calendar.MaxSupportedDateTime)
			{
				date = calendar.MaxSupportedDateTime;
			}
			this.dateTime = date;
			this.year = calendar.GetYear(date);
			this.month = calendar.GetMonth(date);
			this.day = calendar.GetDayOfMonth(date);
			this.dayOfWeek = calendar.GetDayOfWeek(date);
		}

		/// <summary>
		/// Rebuilds a date from year, month and day in the current era (the trailing 0), with time
		/// of day zero. A combination the calendar rejects, such as day 30 of a 28-day month,
		/// throws ArgumentOutOfRangeException, which Commit catches.
		/// </summary>
		internal System.DateTime ToDateTime()
		{
			if (!this.isEmpty)
			{
				return this.CurrentCalendar.ToDateTime(this.year, this.month, this.day, 0, 0, 0, 0, 0);
			}
			return System.DateTime.MinValue;
		}

		/// <summary>
		/// Compares characters without regard to case by upper-casing both through the culture's
		/// TextInfo.
		/// </summary>
		internal bool CharsEqual(char first, char second)
		{
			return first == second || this.textInfo.ToUpper(first) == this.textInfo.ToUpper(second);
		}
	}

	/// <summary>
	/// One piece of the rendered text. Append records start and length each time the text is
	/// rebuilt, and the text box uses them to select the active segment and to hit-test clicks.
	/// Editable segments buffer a value while active and write it to the shared state in Commit.
	/// </summary>
	private abstract class DateSegment
	{
		internal DateState state;

		internal int start;

		internal int length;

		/// <summary>
		/// Bit flags stored in one BitVector32. Each constant below is a single-bit mask used
		/// directly as the indexer, and each mask has its own bit.
		/// </summary>
		private BitVector32 flags;

		private const int SelectableFlag = 1;

		private const int ActiveFlag = 2;

		private const int TypingFlag = 4;

		private const int LeadingZeroFlag = 8;

		private const int AbbreviationFlag = 16;

		private const int PadWithZeroFlag = 32;

		private const int NumericFlag = 64;

		private const int SearchingTextFlag = 128;

		private const int FourDigitFlag = 256;

		/// <summary>
		/// Each override must set start and length around what it appends, because selection and
		/// hit testing read them.
		/// </summary>
		internal abstract void Append(StringBuilder builder);

		internal bool IsSelectable
		{
			get
			{
				return this.flags[1];
			}
			set
			{
				this.flags[1] = value;
			}
		}

		internal bool IsActive
		{
			get
			{
				return this.flags[2];
			}
			set
			{
				this.flags[2] = value;
			}
		}

		internal bool IsTyping
		{
			get
			{
				return this.flags[4];
			}
			set
			{
				this.flags[4] = value;
			}
		}

		internal bool HasLeadingZero
		{
			get
			{
				return this.flags[8];
			}
			set
			{
				this.flags[8] = value;
			}
		}

		internal bool UseAbbreviation
		{
			get
			{
				return this.flags[16];
			}
			set
			{
				this.flags[16] = value;
			}
		}

		internal bool PadWithZero
		{
			get
			{
				return this.flags[32];
			}
			set
			{
				this.flags[32] = value;
			}
		}

		internal bool IsNumeric
		{
			get
			{
				return this.flags[64];
			}
			set
			{
				this.flags[64] = value;
			}
		}

		internal bool IsSearchingText
		{
			get
			{
				return this.flags[128];
			}
			set
			{
				this.flags[128] = value;
			}
		}

		internal bool IsFourDigit
		{
			get
			{
				return this.flags[256];
			}
			set
			{
				this.flags[256] = value;
			}
		}

		/// <summary>
		/// A newly active segment always starts a fresh entry, so the first digit typed replaces
		/// the value instead of being appended to it.
		/// </summary>
		internal virtual void Activate()
		{
			this.IsActive = true;
			this.IsTyping = false;
			this.HasLeadingZero = false;
		}

		/// <summary>
		/// With commit false, the segment's buffered value is dropped instead of being written to
		/// the state.
		/// </summary>
		internal virtual void Deactivate(bool commit)
		{
			if (commit)
			{
				this.Commit(true);
			}
			this.IsActive = false;
			this.IsTyping = false;
			this.HasLeadingZero = false;
		}

		internal void ResetFlags()
		{
			this.IsActive = false;
			this.IsTyping = false;
			this.HasLeadingZero = false;
		}

		/// <summary>
		/// Rebuilds the date from the numeric fields. If they are invalid, for example February 30,
		/// it falls back to the previous dateTime, so all fields return to that date.
		/// SetDateClamped then refreshes every field, including the weekday.
		/// </summary>
		internal virtual void Commit(bool endTyping)
		{
			if (endTyping)
			{
				this.IsTyping = false;
			}
			DateTime date;
			try
			{
				date = this.state.ToDateTime();
			}
			catch (System.ArgumentOutOfRangeException)
			{
				date = this.state.dateTime;
			}
			this.state.SetDateClamped(date);
			this.HasLeadingZero = false;
		}

		internal virtual void Increment()
		{
		}

		internal virtual void Decrement()
		{
		}

		/// <summary>
		/// Non-editable segments ignore keys; the key press handler then checks whether the next
		/// segment accepts the character.
		/// </summary>
		internal virtual KeyResult HandleKey(KeyPressEventArgs e)
		{
			return KeyResult.Unchanged;
		}

		/// <summary>
		/// Lets a typed character such as a separator move the caret past the current segment to
		/// the next one.
		/// </summary>
		internal virtual bool AcceptsChar(char c)
		{
			return false;
		}
	}

	/// <summary>
	/// Fixed text from the pattern, such as quoted or escaped characters and punctuation. It is
	/// never selectable, so it is skipped by navigation and hit testing.
	/// </summary>
	private class LiteralSegment : DateSegment
	{
		private string text;

		internal LiteralSegment(string text)
		{
			this.text = text;
		}

		internal override void Append(StringBuilder builder)
		{
			base.start = builder.Length;
			builder.Append(this.text);
			base.length = builder.Length - base.start;
		}

		/// <summary>
		/// Matches the first character of the text, or the first character after any leading
		/// whitespace. For example, with the text " - ", typing '-' matches at index 1.
		/// </summary>
		internal override bool AcceptsChar(char c)
		{
			if (string.IsNullOrEmpty(this.text))
			{
				return false;
			}
			if (base.state.CharsEqual(c, this.text[0]))
			{
				return true;
			}
			if (char.IsWhiteSpace(this.text, 0))
			{
				int index = 1;
				int count = this.text.Length;
				while (index < count && char.IsWhiteSpace(this.text, index))
				{
					index++;
				}
				if (index < count && base.state.CharsEqual(c, this.text[index]))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Created for each '/' in the pattern and rendered with the culture's own date separator.
	/// </summary>
	private class DateSeparatorSegment : DateSegment
	{
		internal override void Append(StringBuilder builder)
		{
			base.start = builder.Length;
			builder.Append(base.state.FormatInfo.DateSeparator);
			base.length = builder.Length - base.start;
		}

		internal override bool AcceptsChar(char c)
		{
			string separator = base.state.FormatInfo.DateSeparator;
			return !string.IsNullOrEmpty(separator) && base.state.CharsEqual(c, separator[0]);
		}
	}

	/// <summary>
	/// Shows the weekday for "ddd" (abbreviated) or longer runs of 'd'. It is not selectable and
	/// only follows state.dayOfWeek, so it changes after a Commit recomputes that field.
	/// </summary>
	private class DayNameSegment : DateSegment
	{
		internal DayNameSegment(bool abbreviated)
		{
			base.UseAbbreviation = abbreviated;
		}

		internal override void Append(StringBuilder builder)
		{
			base.start = builder.Length;
			builder.Append(this.GetDayName());
			base.length = builder.Length - base.start;
		}

		internal override bool AcceptsChar(char c)
		{
			string dayName = this.GetDayName();
			return !string.IsNullOrEmpty(dayName) && base.state.CharsEqual(c, dayName[0]);
		}

		private string GetDayName()
		{
			if (!base.UseAbbreviation)
			{
				return base.state.FormatInfo.GetDayName(base.state.dayOfWeek);
			}
			return base.state.FormatInfo.GetAbbreviatedDayName(base.state.dayOfWeek);
		}
	}

	private class DaySegment : DateSegment
	{
		/// <summary>
		/// Day being typed while the segment is active; it reaches state.day only on Commit.
		/// </summary>
		private int dayValue;

		/// <summary>
		/// Largest day number the entry could still reach, computed in Activate; it decides when a
		/// single digit already completes the day.
		/// </summary>
		private int maxDay;

		internal DaySegment(bool padWithZero)
		{
			base.PadWithZero = padWithZero;
			base.IsSelectable = true;
		}

		internal override void Append(StringBuilder builder)
		{
			base.start = builder.Length;
			// While inactive the segment mirrors state.day. While typing, zero padding is left
			// out, so a partial entry shows exactly what was typed.
			if (!base.IsActive)
			{
				this.dayValue = base.state.day;
			}
			if (!base.IsTyping && base.PadWithZero && this.dayValue < 10)
			{
				builder.Append('0');
			}
			builder.Append(this.dayValue);
			base.length = builder.Length - base.start;
		}

		/// <summary>
		/// Finds the largest month length the typed day could still match. Without hasDay only the
		/// current month counts; with it, every month of the year counts. Without hasYear the
		/// current year and the next three are checked, because typing may move the year forward.
		/// Example: February 2023 with neither flag set covers 2023 to 2026, and the Gregorian leap
		/// year 2024 gives maxDay 29.
		/// </summary>
		internal override void Activate()
		{
			base.Activate();
			this.dayValue = base.state.day;
			this.maxDay = 1;
			Calendar calendar = base.state.CurrentCalendar;
			for (int year = base.state.year; year - base.state.year < 4; year++)
			{
				int daysInMonth;
				if (!base.state.hasDay)
				{
					daysInMonth = calendar.GetDaysInMonth(year, base.state.month, 0);
					if (this.maxDay < daysInMonth)
					{
						this.maxDay = daysInMonth;
					}
				}
				else
				{
					for (int monthCount = calendar.GetMonthsInYear(year, 0), month = 1; month <= monthCount; month++)
					{
						daysInMonth = calendar.GetDaysInMonth(year, month, 0);
						if (this.maxDay < daysInMonth)
						{
							this.maxDay = daysInMonth;
						}
					}
				}
				if (base.state.hasYear)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Only a typed or stepped value is written back. dayValue is reread afterwards because
		/// base.Commit may have reverted an invalid day to the previous date.
		/// </summary>
		internal override void Commit(bool endTyping)
		{
			if (base.IsTyping)
			{
				base.state.day = this.dayValue;
				base.Commit(endTyping);
				this.dayValue = base.state.day;
			}
		}

		/// <summary>
		/// Wraps past the last day of the current month to 1, so January 31 becomes 1; the year and
		/// month never change here.
		/// </summary>
		internal override void Increment()
		{
			this.dayValue++;
			if (this.dayValue > base.state.CurrentCalendar.GetDaysInMonth(base.state.year, base.state.month, 0))
			{
				this.dayValue = 1;
			}
			base.IsTyping = true;
			base.state.isModified = true;
			this.Commit(true);
		}

		/// <summary>
		/// Wraps 0 to the month's last day. It also clamps a buffered value above the month length,
		/// for example 31 stepped down in a 28-day month gives 28.
		/// </summary>
		internal override void Decrement()
		{
			this.dayValue--;
			int daysInMonth = base.state.CurrentCalendar.GetDaysInMonth(base.state.year, base.state.month, 0);
			if (this.dayValue == 0 || this.dayValue > daysInMonth)
			{
				this.dayValue = daysInMonth;
			}
			base.IsTyping = true;
			base.state.isModified = true;
			this.Commit(true);
		}

		/// <summary>
		/// A digit is appended to the day while typing, for example 1 then 5 gives 15. When the
		/// result exceeds the current month, later months (when hasDay) and then up to three later
		/// years (when the year is open) are searched. Example: in February 2023 with neither flag
		/// set, typing 2 then 9 gives 29, which does not fit, so the year moves to 2024 where
		/// February has 29 days.
		/// </summary>
		internal override KeyResult HandleKey(KeyPressEventArgs e)
		{
			if (e.KeyChar >= '0' && e.KeyChar <= '9')
			{
				int digit = (int)(e.KeyChar - '0');
				int newDay = this.dayValue * 10 + digit;
				Calendar calendar = base.state.CurrentCalendar;
				int daysInMonth = calendar.GetDaysInMonth(base.state.year, base.state.month, 0);
				bool found = false;
				if (base.IsTyping)
				{
					if (newDay <= daysInMonth)
					{
						this.dayValue = newDay;
						found = true;
					}
					else
					{
						int year = base.state.year;
						int monthCount;
						if (base.state.hasDay)
						{
							monthCount = calendar.GetMonthsInYear(year, 0);
							for (int month = 1; month <= monthCount; month++)
							{
								if (newDay <= calendar.GetDaysInMonth(year, month, 0))
								{
									base.state.month = month;
									this.dayValue = newDay;
									found = true;
									break;
								}
							}
						}
						if (!base.state.hasYear)
						{
							while (!found && year - base.state.year < 3)
							{
								year++;
								if (!base.state.hasDay)
								{
									if (newDay <= calendar.GetDaysInMonth(year, base.state.month, 0))
									{
										base.state.year = year;
										this.dayValue = newDay;
										found = true;
									}
								}
								else
								{
									monthCount = calendar.GetMonthsInYear(year, 0);
									for (int month = 1; month <= monthCount; month++)
									{
										if (newDay <= calendar.GetDaysInMonth(year, month, 0))
										{
											base.state.month = month;
											base.state.year = year;
											this.dayValue = newDay;
											found = true;
											break;
										}
									}
								}
							}
						}
					}
				}
				// A digit that does not extend the entry starts a new one. A lone 0 is remembered
				// as a leading zero without changing the day, so the next digit completes the
				// segment: 0 then 7 gives day 7 and moves on.
				if (!found)
				{
					if (digit > 0 && digit <= daysInMonth)
					{
						this.dayValue = digit;
					}
					else
					{
						if (digit == 0)
						{
							base.HasLeadingZero = true;
							return KeyResult.Partial;
						}
						return KeyResult.Unchanged;
					}
				}
				base.IsTyping = true;
				// The entry is complete once no second digit could still give a valid day. With
				// maxDay 31, a 4 completes at once because 40 exceeds 31, while a 3 waits because
				// 30 still fits.
				if (base.HasLeadingZero || this.dayValue * 10 > this.maxDay)
				{
					base.HasLeadingZero = false;
					return KeyResult.Completed;
				}
			}
			else if (e.KeyChar == '\b' && base.IsTyping)
			{
				if (base.HasLeadingZero)
				{
					base.HasLeadingZero = false;
					base.IsTyping = false;
					return KeyResult.Partial;
				}
				if (this.dayValue > 10)
				{
					this.dayValue /= 10;
				}
				else
				{
					this.dayValue = base.state.day;
					base.IsTyping = false;
				}
			}
			else
			{
				return KeyResult.Unchanged;
			}
			return KeyResult.Partial;
		}
	}

	/// <summary>
	/// Month shown as digits ("M", "MM") or as an abbreviated ("MMM") or full name; name entry
	/// works by typed prefix search.
	/// </summary>
	private class MonthSegment : DateSegment
	{
		/// <summary>
		/// Upper-cased letters typed so far in the current name search.
		/// </summary>
		private string searchText;

		private string[] monthNames;

		private int monthValue;

		/// <summary>
		/// Day and year read when the segment was activated. Commit restores them after a month
		/// change clamped them. Example: Jan 31 stepped to February gives day 28, and stepping on
		/// to March brings back 31 because dayValue 31 fits again.
		/// </summary>
		private int dayValue;

		private int yearValue;

		internal MonthSegment(bool numeric, bool padWithZero, bool abbreviated)
		{
			base.IsNumeric = numeric;
			base.PadWithZero = padWithZero;
			base.UseAbbreviation = abbreviated;
			base.IsSelectable = true;
		}

		internal override void Append(StringBuilder builder)
		{
			base.start = builder.Length;
			if (!base.IsActive)
			{
				this.monthValue = base.state.month;
			}
			// Padding applies only to the numeric forms and, as for the day, is left out while a
			// number is being typed.
			if (!base.IsTyping && base.IsNumeric && base.PadWithZero && this.monthValue < 10)
			{
				builder.Append('0');
			}
			if (base.IsNumeric)
			{
				builder.Append(this.monthValue);
			}
			else
			{
				builder.Append(base.UseAbbreviation ? base.state.FormatInfo.GetAbbreviatedMonthName(this.monthValue) : base.state.FormatInfo.GetMonthName(this.monthValue));
			}
			base.length = builder.Length - base.start;
		}

		internal override void Activate()
		{
			base.Activate();
			this.monthValue = base.state.month;
			this.dayValue = base.state.day;
			this.yearValue = base.state.year;
			base.IsSearchingText = false;
			if (!base.IsNumeric)
			{
				// Names are upper-cased once here so that the search can compare them with the
				// upper-cased typed letters by prefix.
				this.monthNames = (base.UseAbbreviation ? base.state.FormatInfo.AbbreviatedMonthNames : base.state.FormatInfo.MonthNames);
				TextInfo textInfo = base.state.TextInfo;
				for (int index = 0; index < this.monthNames.Length; index++)
				{
					this.monthNames[index] = textInfo.ToUpper(this.monthNames[index]);
				}
			}
		}

		/// <summary>
		/// Writes the month and the snapshotted year into the state. When the stored day does not
		/// fit the new month, later years are tried if the day comes first in the pattern and the
		/// year is open; otherwise the day is clamped to the month's last day, so 31 in a 30-day
		/// month becomes 30. If it fits, the day from activation is restored when it fits too.
		/// </summary>
		internal override void Commit(bool endTyping)
		{
			if (base.IsTyping)
			{
				base.state.month = this.monthValue;
				base.state.year = this.yearValue;
				int daysInMonth = base.state.CurrentCalendar.GetDaysInMonth(base.state.year, this.monthValue, 0);
				if (base.state.day > daysInMonth)
				{
					bool found = false;
					if (base.state.hasDay && !base.state.hasYear)
					{
						for (int year = base.state.year + 1; year - base.state.year < 4; year++)
						{
							if (base.state.day <= base.state.CurrentCalendar.GetDaysInMonth(year, this.monthValue, 0))
							{
								base.state.year = year;
								found = true;
							}
						}
					}
					if (!found)
					{
						base.state.day = daysInMonth;
					}
				}
				else if (this.dayValue <= daysInMonth)
				{
					base.state.day = this.dayValue;
				}
				base.Commit(endTyping);
				this.monthValue = base.state.month;
				base.IsSearchingText = false;
			}
		}

		/// <summary>
		/// Wraps from the last month of the year to 1 without changing the year; calendars with 13
		/// months reach 13 first.
		/// </summary>
		internal override void Increment()
		{
			this.monthValue++;
			if (this.monthValue > base.state.CurrentCalendar.GetMonthsInYear(base.state.year, 0))
			{
				this.monthValue = 1;
			}
			base.IsTyping = true;
			base.state.isModified = true;
			this.Commit(true);
		}

		/// <summary>
		/// Wraps from 1 to the last month of the current year, as reported by the calendar.
		/// </summary>
		internal override void Decrement()
		{
			this.monthValue--;
			if (this.monthValue == 0)
			{
				this.monthValue = base.state.CurrentCalendar.GetMonthsInYear(base.state.year, 0);
			}
			base.IsTyping = true;
			base.state.isModified = true;
			this.Commit(true);
		}

		/// <summary>
		/// Digits follow the same rules as the day. With 12 months, typing 1 waits, because 10 to
		/// 12 are still possible, and a following 2 completes 12. Typing 2 completes at once,
		/// because 20 exceeds 12.
		/// </summary>
		internal override KeyResult HandleKey(KeyPressEventArgs e)
		{
			if (e.KeyChar >= '0' && e.KeyChar <= '9')
			{
				base.IsSearchingText = false;
				int digit = (int)(e.KeyChar - '0');
				int newMonth = this.monthValue * 10 + digit;
				int monthCount = base.state.CurrentCalendar.GetMonthsInYear(base.state.year, 0);
				if (base.IsTyping && newMonth <= monthCount)
				{
					this.monthValue = newMonth;
				}
				else if (digit >= 1 && digit <= monthCount)
				{
					this.monthValue = digit;
				}
				else
				{
					if (digit == 0)
					{
						base.HasLeadingZero = true;
						return KeyResult.Partial;
					}
					return KeyResult.Unchanged;
				}
				base.IsTyping = true;
				if (base.HasLeadingZero || this.monthValue * 10 > monthCount)
				{
					base.HasLeadingZero = false;
					return KeyResult.Completed;
				}
			}
			else
			{
				// Letters narrow the month names by prefix. A single match completes the segment.
				// Several matches (-1) keep the search open, and no match ends it, so the next
				// letter starts over. In English, J matches three months, JU matches two and JUL
				// selects July.
				if (!base.IsNumeric && char.IsLetter(e.KeyChar))
				{
					if (!base.IsSearchingText)
					{
						base.IsSearchingText = true;
						this.searchText = "";
					}
					this.searchText += base.state.TextInfo.ToUpper(e.KeyChar).ToString();
					int monthCount = base.state.CurrentCalendar.GetMonthsInYear(base.state.year, 0);
					int match = 0;
					for (int index = 0; index < monthCount; index++)
					{
						if (this.monthNames[index].StartsWith(this.searchText))
						{
							if (match == 0)
							{
								match = index + 1;
							}
							else
							{
								match = -1;
								break;
							}
						}
					}
					if (match > 0)
					{
						this.monthValue = match;
						base.IsSearchingText = false;
						base.IsTyping = true;
						return KeyResult.Completed;
					}
					if (match == 0)
					{
						base.IsSearchingText = false;
					}
					return KeyResult.Partial;
				}
				// Backspace first abandons a name search; otherwise it removes a typed digit as in
				// the day segment.
				if (e.KeyChar == '\b')
				{
					if (base.IsSearchingText)
					{
						base.IsSearchingText = false;
					}
					else if (base.IsTyping)
					{
						if (base.HasLeadingZero)
						{
							base.HasLeadingZero = false;
							base.IsTyping = false;
							return KeyResult.Partial;
						}
						if (this.monthValue > 10)
						{
							this.monthValue /= 10;
						}
						else
						{
							this.monthValue = base.state.month;
							base.IsTyping = false;
						}
					}
					else
					{
						return KeyResult.Unchanged;
					}
				}
				else
				{
					return KeyResult.Unchanged;
				}
			}
			return KeyResult.Partial;
		}
	}

	/// <summary>
	/// Year as two digits ("y", "yy", with "yyy" treated as "yy") or four digits ("yyyy"). Typed
	/// digits are buffered as text and turned into a year by ParseYear.
	/// </summary>
	private class YearSegment : DateSegment
	{
		/// <summary>
		/// Day and month read at activation. As in the month segment, AdjustMonthAndDay restores
		/// them once the new year can hold them again.
		/// </summary>
		private int dayValue;

		private int monthValue;

		/// <summary>
		/// Text shown for the year: the typed digits while typing, otherwise the output of
		/// FormatYear.
		/// </summary>
		private string text;

		internal YearSegment(bool fourDigit, bool padWithZero)
		{
			base.IsFourDigit = fourDigit;
			base.PadWithZero = padWithZero;
			base.IsSelectable = true;
		}

		/// <summary>
		/// Examples: year 2024 gives "2024" with four digits, "24" padded and "24" unpadded. Year
		/// 2005 unpadded gives "5".
		/// </summary>
		private void FormatYear()
		{
			if (base.IsFourDigit)
			{
				this.text = base.state.year.ToString("d4", CultureInfo.InvariantCulture);
			}
			else if (base.PadWithZero)
			{
				this.text = (base.state.year % 100).ToString("d2", CultureInfo.InvariantCulture);
			}
			else
			{
				this.text = (base.state.year % 100).ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Turns the typed text into a year. Entries of up to three digits outside the 0 to 99
		/// range leave the year unchanged. Entries of up to three digits from 0 to 99 are widened
		/// by the calendar's ToFourDigitYear, for example "24" to 2024 under a two-digit window
		/// ending in 2049, and fall back to 2000 if that throws. In four-digit mode, a full
		/// four-digit entry under 300, such as "0024", is taken literally. Zero is never stored.
		/// </summary>
		private void ParseYear()
		{
			if (base.IsTyping)
			{
				int year = int.Parse(this.text, CultureInfo.InvariantCulture);
				int digits = this.text.Length;
				if (!base.IsFourDigit || year < 300)
				{
					if (year < 0 || (year > 99 && digits < 4))
					{
						return;
					}
					if (digits < 4)
					{
						try
						{
							year = base.state.CurrentCalendar.ToFourDigitYear(year);
						}
						catch
						{
							year = 2000;
						}
					}
				}
				if (year > 0)
				{
					base.state.year = year;
				}
			}
		}

		/// <summary>
		/// After a year change, clamps the month to the months in that year and the day to that
		/// month's length. When they fit, the values from activation are restored: Feb 29 2024
		/// stepped to 2025 becomes Feb 28, and stepping on to 2028 brings back 29. An
		/// ArgumentException from the calendar leaves the fields for base.Commit to reconcile.
		/// </summary>
		private void AdjustMonthAndDay()
		{
			try
			{
				int monthCount = base.state.CurrentCalendar.GetMonthsInYear(base.state.year, 0);
				if (base.state.month > monthCount)
				{
					base.state.month = monthCount;
				}
				else if (this.monthValue <= monthCount)
				{
					base.state.month = this.monthValue;
				}
				int daysInMonth = base.state.CurrentCalendar.GetDaysInMonth(base.state.year, base.state.month, 0);
				if (base.state.day > daysInMonth)
				{
					base.state.day = daysInMonth;
				}
				else if (this.dayValue <= daysInMonth)
				{
					base.state.day = this.dayValue;
				}
			}
			catch (ArgumentException)
			{
			}
		}

		/// <summary>
		/// While active, the buffered text is shown unchanged, so a partial entry such as "2" stays
		/// visible.
		/// </summary>
		internal override void Append(StringBuilder builder)
		{
			base.start = builder.Length;
			if (!base.IsActive)
			{
				this.FormatYear();
			}
			builder.Append(this.text);
			base.length = builder.Length - base.start;
		}

		internal override void Activate()
		{
			base.Activate();
			this.dayValue = base.state.day;
			this.monthValue = base.state.month;
			this.FormatYear();
		}

		/// <summary>
		/// The year is reformatted only when typing ends. A commit made mid-entry, as the
		/// DateTimeValue getter does with false, keeps the typed digits on screen.
		/// </summary>
		internal override void Commit(bool endTyping)
		{
			if (base.IsTyping)
			{
				this.ParseYear();
				this.AdjustMonthAndDay();
				base.Commit(endTyping);
				if (endTyping)
				{
					this.FormatYear();
				}
			}
		}

		/// <summary>
		/// Any typed digits are parsed first so stepping starts from them. The year does not go
		/// above 9999, and month and day are re-clamped for the new year before committing.
		/// </summary>
		internal override void Increment()
		{
			this.ParseYear();
			if (base.state.year < 9999)
			{
				base.state.year++;
				base.state.isModified = true;
			}
			this.AdjustMonthAndDay();
			base.Commit(true);
			this.FormatYear();
		}

		/// <summary>
		/// Stepping stops once the year is 2 or less; month and day are then clamped in the same
		/// way as when incrementing.
		/// </summary>
		internal override void Decrement()
		{
			this.ParseYear();
			if (base.state.year > 2)
			{
				base.state.year--;
				base.state.isModified = true;
			}
			this.AdjustMonthAndDay();
			base.Commit(true);
			this.FormatYear();
		}

		/// <summary>
		/// Digits are appended until the segment's width (2 or 4) is reached, which completes it. A
		/// digit typed when not typing, or after the text is full, starts a new entry. In
		/// four-digit mode, 2, 0, 2, 4 completes on the fourth key.
		/// </summary>
		internal override KeyResult HandleKey(KeyPressEventArgs e)
		{
			if (e.KeyChar >= '0' && e.KeyChar <= '9')
			{
				if (base.IsTyping && ((base.IsFourDigit && this.text.Length < 4) || (!base.IsFourDigit && this.text.Length < 2)))
				{
					this.text += e.KeyChar.ToString();
				}
				else
				{
					this.text = e.KeyChar.ToString(CultureInfo.InvariantCulture);
				}
				base.IsTyping = true;
				if ((base.IsFourDigit && this.text.Length == 4) || (!base.IsFourDigit && this.text.Length == 2))
				{
					return KeyResult.Completed;
				}
			}
			else if (e.KeyChar == '\b' && base.IsTyping)
			{
				// Backspace trims one digit. On the last digit it ends typing and shows the stored
				// year again.
				if (this.text.Length > 1)
				{
					this.text = this.text.Substring(0, this.text.Length - 1);
				}
				else
				{
					base.IsTyping = false;
					this.FormatYear();
				}
			}
			else
			{
				return KeyResult.Unchanged;
			}
			return KeyResult.Partial;
		}
	}

	/// <summary>
	/// Outer box: the drop-down button is docked right and the text element fills the rest.
	/// </summary>
	private DockPanel boxPanel;

	private InputTextElement textElement;

	private RowPanel arrowPanel;

	private HorizontalAlignment textAlignment;

	/// <summary>
	/// Shared with every segment; ParseFormat assigns it to each segment as it is created.
	/// </summary>
	private DateState state;

	/// <summary>
	/// Set only for the length of a text assignment in UpdateText and reset to Unknown afterwards.
	/// A TextChanged event seen under Unknown therefore comes from outside this element.
	/// </summary>
	private DateTimeTextChangeMode textChangeMode;

	/// <summary>
	/// Segment receiving keys, or null. activeIndex holds its position in segments, or -1, and the
	/// two are always changed together.
	/// </summary>
	private DateSegment activeSegment;

	/// <summary>
	/// An empty format means the culture's short date pattern.
	/// </summary>
	private string format = string.Empty;

	/// <summary>
	/// Committed value, date part only; LoadValue copies it into the state and CommitValue writes
	/// it back.
	/// </summary>
	private System.DateTime baseDate = System.DateTime.Now.Date;

	private System.Collections.Generic.List<DateSegment> segments = new System.Collections.Generic.List<DateSegment>();

	private int activeIndex = -1;

	private bool enableSegmentEditing = true;

	internal DatePickerElement(C1.Win.InputPanel.InputDatePicker datePicker) : base(datePicker)
	{
		this.state = new DateState();
	}

	/// <summary>
	/// Builds the element tree and wires the hosted text box. Its own caret and selection handling
	/// is driven by the handlers below, and it is kept single-line with a 250-character limit.
	/// </summary>
	protected override void Initialize()
	{
		base.Initialize();
		this.boxPanel = new InputDockPanel(this);
		this.textElement = new InputTextElement(this);
		this.arrowPanel = new RowPanel();
		this.Children.Add(this.boxPanel);
		this.boxPanel.AddChild(base.DropDownElement, DockStyle.Right);
		this.boxPanel.AddChild(this.textElement, DockStyle.Fill);
		base.DropDownElement.Children.Add(this.arrowPanel);
		TextBox textBox = this.textElement.TextBox;
		textBox.MaxLength = 250;
		textBox.Multiline = false;
		textBox.AcceptsReturn = false;
		textBox.AcceptsTab = false;
		textBox.TabStop = false;
		textBox.Click += this.OnTextBoxClick;
		textBox.DoubleClick += this.OnTextBoxDoubleClick;
		textBox.KeyDown += this.OnTextBoxKeyDown;
		textBox.KeyPress += this.OnTextBoxKeyPress;
		textBox.KeyUp += this.OnTextBoxKeyUp;
		textBox.GotFocus += this.OnTextBoxGotFocus;
		textBox.LostFocus += this.OnTextBoxLostFocus;
		textBox.TextChanged += this.OnTextBoxTextChanged;
		textBox.MouseDown += this.OnTextBoxMouseDown;
		textBox.MouseMove += this.OnTextBoxMouseMove;
		textBox.MouseUp += this.OnTextBoxMouseUp;
	}

	protected override Control HostedControl
	{
		get
		{
			return this.textElement.TextBox;
		}
	}

	/// <summary>
	/// The getter commits the active segment without ending its typing, so the text stays as it is,
	/// and adds the time of day from a time picker bound to the same data member. The setter drops
	/// any segment edit, clears the null flag and loads only the date part.
	/// </summary>
	internal System.DateTime DateTimeValue
	{
		get
		{
			if (this.activeSegment != null)
			{
				this.activeSegment.Commit(false);
			}
			return this.state.ToDateTime().Add(this.GetBoundTime());
		}
		set
		{
			this.DeactivateSegment(false);
			base.NullableValue = false;
			this.baseDate = value.Date;
			this.LoadValue();
		}
	}

	/// <summary>
	/// The getter ends any segment edit first and returns today when the value is empty. The setter
	/// ignores read-only mode and values equal to the current one; otherwise it marks the state
	/// modified, leaving the commit to a later validation.
	/// </summary>
	internal System.DateTime DateValue
	{
		get
		{
			this.DeactivateSegment(true);
			if (!this.state.isEmpty)
			{
				return this.state.ToDateTime();
			}
			return System.DateTime.Now.Date;
		}
		set
		{
			if (!this.ReadOnly && (this.state.isEmpty || value != this.state.ToDateTime()))
			{
				this.state.SetDateClamped(value);
				this.state.isEmpty = false;
				this.state.isModified = true;
				this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
			}
		}
	}

	internal System.DateTime BaseDate
	{
		get
		{
			return this.baseDate;
		}
	}

	/// <summary>
	/// Outside editing, focus and the drop-down, this reports the committed null flag; otherwise it
	/// reports the state under edit. Setting a null value to not-null resets the base date to today
	/// before reloading.
	/// </summary>
	internal bool ValueIsNull
	{
		get
		{
			if (!base.IsEditing && !base.HasFocus && !base.IsDroppedDown)
			{
				return base.NullableValue;
			}
			return this.state.isEmpty;
		}
		set
		{
			this.DeactivateSegment(false);
			if (base.NullableValue && !value)
			{
				this.baseDate = System.DateTime.Now.Date;
			}
			base.NullableValue = value;
			this.LoadValue();
		}
	}

	/// <summary>
	/// null is stored as empty. While the component is initializing, the segments are not rebuilt
	/// here.
	/// </summary>
	internal string Format
	{
		get
		{
			return this.format;
		}
		set
		{
			if (value == null)
			{
				value = string.Empty;
			}
			if (value != this.format)
			{
				this.format = value;
				if (!InputComponent.IsInitializing)
				{
					this.ParseFormat();
				}
				this.DatePicker.MaybeInvalidateLayout();
			}
		}
	}

	/// <summary>
	/// ApplyStyle maps Left and Right, and anything else becomes centered text.
	/// </summary>
	internal HorizontalAlignment TextAlignment
	{
		get
		{
			return this.textAlignment;
		}
		set
		{
			if (this.textAlignment != value)
			{
				this.textAlignment = value;
				base.ReapplyTheme();
			}
		}
	}

	internal bool EnableSegmentEditing
	{
		get
		{
			return this.enableSegmentEditing;
		}
		set
		{
			this.enableSegmentEditing = value;
		}
	}

	internal System.Globalization.DateTimeFormatInfo FormatInfo
	{
		get
		{
			return this.state.FormatInfo;
		}
	}

	internal TextBox TextBox
	{
		get
		{
			return this.textElement.TextBox;
		}
	}

	/// <summary>
	/// Read-only mode also disables the drop-down button, so the calendar cannot change the value
	/// either.
	/// </summary>
	internal bool ReadOnly
	{
		get
		{
			return this.textElement.ReadOnly;
		}
		set
		{
			base.DropDownElement.Enabled = !value;
			this.textElement.ReadOnly = value;
		}
	}

	internal string NullText
	{
		get
		{
			return this.textElement.CueBanner;
		}
		set
		{
			this.textElement.CueBanner = value;
		}
	}

	internal InitialSelection SelectionOnFocus
	{
		get
		{
			return this.textElement.InitialSelection;
		}
		set
		{
			this.textElement.InitialSelection = value;
		}
	}

	/// <summary>
	/// -1 reports automatic sizing to callers; the width property below does the same.
	/// </summary>
	internal override int ElementHeight
	{
		get
		{
			if (!this.boxPanel.AutoHeight)
			{
				return this.boxPanel.Height;
			}
			return -1;
		}
		set
		{
			this.boxPanel.Height = value;
		}
	}

	internal override int ElementWidth
	{
		get
		{
			if (!this.boxPanel.AutoWidth)
			{
				return this.boxPanel.Width;
			}
			return -1;
		}
		set
		{
			this.boxPanel.Width = value;
		}
	}

	internal override Element RootElement
	{
		get
		{
			return this.boxPanel;
		}
	}

	internal override bool IsOutside
	{
		get
		{
			return false;
		}
	}

	internal override DropDownBase CreateDropDown()
	{
		return new DatePickerDropDown(this);
	}

	internal override PopupFormBase CreatePopupForm()
	{
		return new SimpleDropDownPopup(this);
	}

	/// <summary>
	/// Returns true when the style name is one this element styles. Box and text colors depend on
	/// enabled, hot, focus and drop-down state. The arrow glyph takes a color index chosen by
	/// whether the drop-down is open, and otherwise by whether the button is enabled and hot.
	/// </summary>
	protected override bool UpdateStyle(DynamicStyle style, Element element)
	{
		C1.Win.InputPanel.InputStyle inputStyle = ((InputPanelStyleBuilder)style.Owner).CurrentStyle;
		C1.Win.InputPanel.StyleColorSet colors = inputStyle.ColorSet;
		ContentPanel dropDownButton = base.DropDownElement;
		switch (style.Name)
		{
		case "BoxElement":
			style.Border = new C1.Framework.Thickness(1, 1, 1, 1);
			if (!this.IsEnabled)
			{
				style.BorderBrush = colors.GetBrush(C1.Win.InputPanel.StyleColor.BoxDisabledBorder);
				style.BackBrushProvider = colors.GetBrushProvider(C1.Win.InputPanel.StyleColor.BoxDisabledBackground);
				return true;
			}
			if (this.boxPanel.IsHot || (base.HasFocus || base.IsDroppedDown))
			{
				style.BorderBrush = colors.GetBrush(C1.Win.InputPanel.StyleColor.BoxHotBorder);
				style.BackBrushProvider = colors.GetBrushProvider(C1.Win.InputPanel.StyleColor.BoxBackground);
				return true;
			}
			style.BorderBrush = colors.GetBrush(C1.Win.InputPanel.StyleColor.BoxBorder);
			style.BackBrushProvider = colors.GetBrushProvider(C1.Win.InputPanel.StyleColor.BoxBackground);
			return true;
		case "ComboTextBox":
			if (this.IsEnabled)
			{
				style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(colors[C1.Win.InputPanel.StyleColor.BoxText]);
				style.BackBrushProvider = colors.GetBrushProvider(C1.Win.InputPanel.StyleColor.BoxBackground);
				return true;
			}
			style.ForeColor = colors[C1.Win.InputPanel.StyleColor.BoxDisabledText];
			style.BackBrushProvider = colors.GetBrushProvider(C1.Win.InputPanel.StyleColor.BoxDisabledBackground);
			return true;
		case "DatePickerDropDown":
			if (base.IsDroppedDown)
			{
				style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ButtonPressed);
				return true;
			}
			if (dropDownButton.IsHot)
			{
				style.Border = new C1.Framework.Thickness(1, 0, 0, 0);
				style.BorderBrush = colors.GetBrush(C1.Win.InputPanel.StyleColor.BoxHotBorder);
				style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(C1.Win.InputPanel.StyleBrush.ButtonHot);
				return true;
			}
			return true;
		case "DropDownArrow":
		{
			DynamicStyle arrowStyle = style;
			C1.Win.InputPanel.StyleGlyphSet glyphs = inputStyle.GlyphSet;
			int glyph = 5;
			StyleColorSet glyphColors = colors;
			int glyphColor;
			if (base.IsDroppedDown)
			{
				glyphColor = 34;
			}
			else if (dropDownButton.IsEnabled)
			{
				if (dropDownButton.IsHot)
				{
					glyphColor = 33;
				}
				else
				{
					glyphColor = 35;
				}
			}
			else
			{
				glyphColor = 32;
			}
			arrowStyle.BackImage = glyphs.GetColored((C1.Win.InputPanel.StyleGlyph)glyph, glyphColors[(C1.Win.InputPanel.StyleColor)glyphColor], false);
			return true;
		}
		}
		return false;
	}

	/// <summary>
	/// The alignment set through TextAlignment is applied to a derived copy of the text style. The
	/// arrow panel is sized from the scaled calendar glyph, inflated by the style's own insets.
	/// </summary>
	internal override void ApplyStyle(InputPanelStyleBuilder builder)
	{
		base.ResetStyle();
		C1.Win.InputPanel.InputStyle inputStyle = builder.CurrentStyle;
		StyleFactory factory = InputComponent.StyleFactory;
		base.Style = factory.GetElementStyle(this, builder[C1.Win.InputPanel.XCoreStyles.TopAlignedContents]);
		this.boxPanel.Style = builder[C1.Win.InputPanel.XCoreStyles.BoxElement];
		global::C1.Framework.Style textStyle = factory.GetDerivedStyle(builder[C1.Win.InputPanel.XElementStyles.ComboTextBox], true);
		switch (this.textAlignment)
		{
		case HorizontalAlignment.Left:
			textStyle.HorizontalAlignment = global::C1.Framework.Alignment.Left;
			break;
		case HorizontalAlignment.Right:
			textStyle.HorizontalAlignment = global::C1.Framework.Alignment.Right;
			break;
		default:
			textStyle.HorizontalAlignment = global::C1.Framework.Alignment.Center;
			break;
		}
		this.textElement.Style = textStyle;
		base.DropDownElement.Style = builder[C1.Win.InputPanel.XElementStyles.DatePickerDropDown];
		this.arrowPanel.Style = builder[C1.Win.InputPanel.XCoreStyles.DropDownArrow];
		this.arrowPanel.Size = this.arrowPanel.Style.Inflate(builder.ScaleSize(inputStyle.GlyphSet.GetSize(C1.Win.InputPanel.StyleGlyph.CalendarDropDown)));
	}

	internal override void InvalidateElement()
	{
		base.Invalidate();
	}

	/// <summary>
	/// The textElement check skips state changes that arrive before Initialize has built the
	/// element tree.
	/// </summary>
	protected override void OnStateChanged(Element.ElementFlags changedFlags)
	{
		if (this.textElement != null && base.Enabled ^ (changedFlags & Element.ElementFlags.Disabled) == Element.ElementFlags.Disabled)
		{
			base.Invalidate();
		}
	}

	/// <summary>
	/// Ends any segment edit with commit. Validation runs only when something changed or an earlier
	/// validation is still pending. A cancelled validation keeps it pending and leaves the value
	/// uncommitted, so a later attempt runs it again.
	/// </summary>
	public override void OnValidating(CancelEventArgs e)
	{
		this.DeactivateSegment(true);
		base.Validated = true;
		if (this.state.isModified || base.IsValidationPending)
		{
			base.IsValidationPending = false;
			base.OnValidating(e);
			if (e.Cancel)
			{
				base.IsValidationPending = true;
				base.Validated = false;
				return;
			}
			if (this.state.isModified)
			{
				this.CommitValue();
			}
		}
	}

	/// <summary>
	/// Navigation and editing keys belong to the text box unless it is read-only. Return and Escape
	/// are claimed only while a focused edit is uncommitted; otherwise they go to base handling.
	/// </summary>
	public override bool IsInputKey(Keys keyData)
	{
		if (!this.ReadOnly)
		{
			switch (keyData)
			{
			case Keys.Up:
			case Keys.Down:
			case Keys.Left:
			case Keys.Right:
			case Keys.Delete:
			case Keys.Home:
			case Keys.End:
				return true;
			}
		}
		if (base.HasFocus && this.state.isModified && (keyData == Keys.Return || keyData == Keys.Escape))
		{
			return true;
		}
		return base.IsInputKey(keyData);
	}

	/// <summary>
	/// The active segment is committed first, so the calendar is built from the date as currently
	/// edited.
	/// </summary>
	internal override void PrepareDropDown()
	{
		this.DeactivateSegment(true);
		this.DropDown.Calendar.BuildMonth(true);
		base.PrepareDropDown();
	}

	internal override void ShowDropDown()
	{
		base.ShowDropDown();
		this.DropDown.FocusCalendar();
		this.InvalidateElement();
	}

	internal override void HideDropDown()
	{
		base.HideDropDown();
		this.textElement.ApplyInitialSelection();
		this.InvalidateElement();
	}

	public override void OnGotFocus(System.EventArgs e)
	{
		base.OnGotFocus(e);
		if (base.PopupForm == null || !base.PopupForm.FocusMarked)
		{
			C1.Win.InputPanel.C1InputPanel panel = base.HostControl as C1.Win.InputPanel.C1InputPanel;
			if (panel == null || !panel.HasLostFocus)
			{
				InputComponent.DoOnFocus();
			}
		}
		this.textElement.TextBox.Focus();
	}

	public override void OnLostFocus(System.EventArgs e)
	{
		if (base.PopupForm == null || !base.PopupForm.FocusMarked)
		{
			InputComponent.DoOnLostFocus();
		}
	}

	/// <summary>
	/// Each wheel event moves the active segment by one step, whatever the size of its delta.
	/// </summary>
	internal override bool HandleMouseWheel(MouseEventArgs e)
	{
		if (e.Delta < 0)
		{
			return this.DecrementSegment();
		}
		return e.Delta > 0 && this.IncrementSegment();
	}

	internal override void ResetFormat()
	{
		this.ParseFormat();
	}

	/// <summary>
	/// After a pick in the calendar, a modified value is validated and committed. DateAccepted is
	/// raised only when validation was not cancelled, or when nothing changed.
	/// </summary>
	internal void OnDropDownAccepted()
	{
		base.IsDroppedDown = false;
		this.DeactivateSegment(true);
		bool accepted = true;
		if (this.state.isModified)
		{
			accepted = this.ValidateInput(true);
		}
		if (accepted)
		{
			((C1.Win.InputPanel.InputDatePicker)base.InputComponent).RaiseDateAccepted();
		}
	}

	/// <summary>
	/// Closing the calendar without a pick reverts any change. If a validation is pending, it runs
	/// without committing so that listeners are notified.
	/// </summary>
	internal void OnDropDownCancelled()
	{
		base.IsDroppedDown = false;
		this.DeactivateSegment(false);
		if (this.state.isModified)
		{
			this.RevertValue();
			if (base.IsValidationPending)
			{
				this.ValidateInput(false);
			}
		}
	}

	private DatePickerDropDown DropDown
	{
		get
		{
			return (DatePickerDropDown)base.DropPanel;
		}
	}

	private SimpleDropDownPopup Popup
	{
		get
		{
			return (SimpleDropDownPopup)base.PopupForm;
		}
	}

	private C1.Win.InputPanel.InputDatePicker DatePicker
	{
		get
		{
			return (C1.Win.InputPanel.InputDatePicker)base.InputComponent;
		}
	}

	/// <summary>
	/// Finds the data source and member bound to "BoundValue" or "Value". Then it looks for a time
	/// picker in the same panel whose "BoundValue" binding has the same source object (compared by
	/// reference) and the same member, and returns that picker's time of day. It returns
	/// TimeSpan.Zero when there is no binding, no such picker, or the picker is null.
	/// </summary>
	private System.TimeSpan GetBoundTime()
	{
		object dataSource = null;
		string dataMember = null;
		foreach (Binding binding in (IEnumerable)base.InputComponent.DataBindings)
		{
			if (binding.IsBinding && (binding.PropertyName == "BoundValue" || binding.PropertyName == "Value"))
			{
				dataSource = binding.DataSource;
				System.Windows.Forms.BindingMemberInfo memberInfo = binding.BindingMemberInfo;
				dataMember = memberInfo.BindingMember;
				if (dataSource != null && dataMember != null)
				{
					break;
				}
			}
		}
		if (dataSource != null && dataMember != null)
		{
			C1.Win.InputPanel.C1InputPanel panel = (C1.Win.InputPanel.C1InputPanel)base.InputComponent.InputPanel;
			if (panel != null)
			{
				for (int index = 0; index < panel.Items.Count; index++)
				{
					C1.Win.InputPanel.InputTimePicker timePicker = panel.Items[index] as C1.Win.InputPanel.InputTimePicker;
					if (timePicker != null)
					{
						bool sameBinding = false;
						foreach (Binding timeBinding in (IEnumerable)timePicker.DataBindings)
						{
							if (timeBinding.PropertyName == "BoundValue" && timeBinding.IsBinding)
							{
								object timeDataSource = timeBinding.DataSource;
								System.Windows.Forms.BindingMemberInfo timeMemberInfo = timeBinding.BindingMemberInfo;
								var timeDataMember = timeMemberInfo.BindingMember;
								if (timeDataSource == dataSource && timeDataMember == dataMember)
								{
									sameBinding = true;
									break;
								}
							}
						}
						if (sameBinding && !timePicker.ValueIsNull)
						{
							return timePicker.TimeEditor.TimeOfDay;
						}
					}
				}
			}
		}
		return System.TimeSpan.Zero;
	}

	/// <summary>
	/// Fills an empty, editable value with the current date and reports true. The step callers then
	/// skip that key's change, so the first Up or Down only brings up today's date.
	/// </summary>
	private bool EnsureValue()
	{
		bool created = false;
		if (this.state.isEmpty && !this.ReadOnly)
		{
			this.state.SetDateClamped(System.DateTime.Now);
			this.state.isEmpty = false;
			this.state.isModified = true;
			created = true;
		}
		return created;
	}

	/// <summary>
	/// The state takes the committed date and null flag and loses its modified mark.
	/// </summary>
	private void LoadValue()
	{
		this.state.SetDate(this.baseDate, base.NullableValue);
		this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
	}

	/// <summary>
	/// Rebuilds the text from every segment, which also refreshes each segment's start and length,
	/// then selects the active segment or puts the caret at the start. The mode is set only around
	/// the assignment so the TextChanged handler can classify it.
	/// </summary>
	private void UpdateText(DateTimeTextChangeMode mode)
	{
		if (this.state.isEmpty)
		{
			this.textChangeMode = mode;
			this.textElement.Text = string.Empty;
			this.textChangeMode = DateTimeTextChangeMode.Unknown;
			return;
		}
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		for (int index = 0; index < this.segments.Count; index++)
		{
			this.segments[index].Append(builder);
		}
		this.textChangeMode = mode;
		this.textElement.Text = builder.ToString();
		this.textChangeMode = DateTimeTextChangeMode.Unknown;
		if (this.activeSegment != null)
		{
			this.TextBox.Select(this.activeSegment.start, this.activeSegment.length);
			return;
		}
		this.TextBox.Select(0, 0);
	}

	/// <summary>
	/// Reports the step as handled whenever the element is not read-only, even when no segment
	/// could be activated. DecrementSegment follows the same steps in the other direction.
	/// </summary>
	private bool IncrementSegment()
	{
		bool handled = false;
		if (!this.ReadOnly)
		{
			bool created = this.EnsureValue();
			if (this.activeSegment == null)
			{
				this.ActivateFirstSegment();
			}
			if (!created && this.activeSegment != null)
			{
				this.activeSegment.Increment();
			}
			this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
			handled = true;
		}
		return handled;
	}

	private bool DecrementSegment()
	{
		bool handled = false;
		if (!this.ReadOnly)
		{
			bool created = this.EnsureValue();
			if (this.activeSegment == null)
			{
				this.ActivateFirstSegment();
			}
			if (!created && this.activeSegment != null)
			{
				this.activeSegment.Decrement();
			}
			this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
			handled = true;
		}
		return handled;
	}

	private void DeactivateSegment(bool commit)
	{
		if (this.activeSegment != null)
		{
			this.activeSegment.Deactivate(commit);
			this.activeSegment = null;
		}
	}

	/// <summary>
	/// Does not deactivate a previously active segment, so callers either have none active or
	/// deactivate it first. With no selectable segment, the active segment is left null at index
	/// -1. ActivateLastSegment follows the same rule.
	/// </summary>
	private void ActivateFirstSegment()
	{
		for (int index = 0; index < this.segments.Count; index++)
		{
			this.activeSegment = this.segments[index];
			if (this.activeSegment.IsSelectable)
			{
				this.activeIndex = index;
				this.activeSegment.Activate();
				return;
			}
		}
		this.activeIndex = -1;
		this.activeSegment = null;
	}

	private void ActivateLastSegment()
	{
		for (int index = this.segments.Count - 1; index >= 0; index--)
		{
			this.activeSegment = this.segments[index];
			if (this.activeSegment.IsSelectable)
			{
				this.activeIndex = index;
				this.activeSegment.Activate();
				return;
			}
		}
		this.activeIndex = -1;
		this.activeSegment = null;
	}

	/// <summary>
	/// Past the last selectable segment, wrap true goes back to the first. wrap false reactivates
	/// the last one, so completing the final segment starts it afresh instead of jumping to the
	/// start.
	/// </summary>
	private void ActivateNextSegment(bool wrap)
	{
		if (this.activeSegment == null)
		{
			this.ActivateFirstSegment();
			return;
		}
		for (int index = this.activeIndex + 1; index < this.segments.Count; index++)
		{
			if (this.segments[index].IsSelectable)
			{
				this.DeactivateSegment(true);
				this.activeSegment = this.segments[index];
				this.activeIndex = index;
				this.activeSegment.Activate();
				return;
			}
		}
		this.DeactivateSegment(true);
		if (wrap)
		{
			this.ActivateFirstSegment();
			return;
		}
		this.ActivateLastSegment();
	}

	private void ActivatePreviousSegment(bool wrap)
	{
		if (this.activeSegment == null)
		{
			this.ActivateLastSegment();
			return;
		}
		for (int index = this.activeIndex - 1; index >= 0; index--)
		{
			if (this.segments[index].IsSelectable)
			{
				this.DeactivateSegment(true);
				this.activeSegment = this.segments[index];
				this.activeIndex = index;
				this.activeSegment.Activate();
				return;
			}
		}
		this.DeactivateSegment(true);
		if (wrap)
		{
			this.ActivateLastSegment();
			return;
		}
		this.ActivateFirstSegment();
	}

	/// <summary>
	/// Each segment's end is summed from the lengths of the last Append, and the first selectable
	/// segment whose end is at or after the caret is chosen. With pattern MM/dd/yyyy and text
	/// 12/05/2024, caret 2 picks the month and caret 3, on the separator, picks the day.
	/// </summary>
	private void ActivateSegmentAt(int position)
	{
		int end = 0;
		for (int index = 0; index < this.segments.Count; index++)
		{
			DateSegment segment = this.segments[index];
			end += segment.length;
			if (position <= end && segment.IsSelectable)
			{
				if (segment == this.activeSegment)
				{
					break;
				}
				this.DeactivateSegment(true);
				this.activeSegment = segment;
				this.activeIndex = index;
				this.activeSegment.Activate();
				break;
			}
		}
		this.UpdateText(DateTimeTextChangeMode.TextUpdated);
	}

	/// <summary>
	/// Rebuilds and restyles the open calendar so it follows a value changed from the text box.
	/// </summary>
	private void SyncDropDown()
	{
		if (base.IsDroppedDown)
		{
			this.DropDown.Calendar.BuildMonth(true);
			base.PopupForm.ApplyInputPanelStyle();
		}
	}

	/// <summary>
	/// Runs the component's validating events. Only when they are not cancelled does it commit (if
	/// asked) and raise validated. With commit false, the same events follow a revert.
	/// </summary>
	private bool ValidateInput(bool commit)
	{
		base.Validated = true;
		CancelEventArgs args = new CancelEventArgs(false);
		base.InputComponent.DoOnValidating(args);
		if (args.Cancel)
		{
			base.Validated = false;
			return false;
		}
		if (commit)
		{
			this.CommitValue();
			this.textElement.ApplyInitialSelection();
		}
		base.InputComponent.DoOnValidated(System.EventArgs.Empty);
		return true;
	}

	/// <summary>
	/// An empty state commits as null, with baseDate set to DateTime.MinValue from ToDateTime.
	/// </summary>
	private void CommitValue()
	{
		base.NullableValue = this.state.isEmpty;
		this.baseDate = this.state.ToDateTime();
		this.state.isModified = false;
		this.UpdateText(DateTimeTextChangeMode.TextUpdated);
		base.InputComponent.DoFinishEditing();
	}

	/// <summary>
	/// Reloads the committed value, which also clears isModified, and reports the cancelled edit.
	/// </summary>
	private void RevertValue()
	{
		this.LoadValue();
		base.InputComponent.DoOnCancelEditing();
		this.textElement.ApplyInitialSelection();
	}

	/// <summary>
	/// Turns the format into segments, after reloading the current culture. The standard forms d,
	/// D, m/M and y/Y expand to the culture's patterns. Runs of 'd' give a day (1 to 2) or a day
	/// name (3 abbreviated, more full). 'M' and 'y' runs are capped at 4. '/' gives the culture
	/// separator. Any other character, including time specifiers, is copied as literal text. For
	/// example, "dd.MM.yyyy" gives padded day, ".", padded numeric month, "." and a four-digit
	/// year.
	/// </summary>
	private void ParseFormat()
	{
		this.state.ApplyCulture(System.Globalization.CultureInfo.CurrentCulture);
		this.DatePicker.UpdateNotNullableStateDependencies();
		string pattern = this.format;
		this.state.hasDay = false;
		this.state.hasYear = false;
		if (pattern.Length == 0 || pattern == "d")
		{
			pattern = this.state.FormatInfo.ShortDatePattern;
		}
		else if (pattern == "D")
		{
			pattern = this.state.FormatInfo.LongDatePattern;
		}
		else if (pattern == "m" || pattern == "M")
		{
			pattern = this.state.FormatInfo.MonthDayPattern;
		}
		else if (pattern == "y" || pattern == "Y")
		{
			pattern = this.state.FormatInfo.YearMonthPattern;
		}
		System.Text.StringBuilder remainingPattern = new System.Text.StringBuilder(pattern);
		System.Text.StringBuilder literal = new System.Text.StringBuilder(30);
		this.segments.Clear();
		DateSegment segment;
		int remaining = remainingPattern.Length;
		while (remaining > 0)
		{
			// A '%' before a single specifier letter is dropped, so that the letter is read as a
			// specifier.
			if (remainingPattern[0] == '%' && remaining > 1 && (remainingPattern[1] == 'd' || remainingPattern[1] == 'D' || remainingPattern[1] == 'm' || remainingPattern[1] == 'M' || remainingPattern[1] == 'y' || remainingPattern[1] == 'Y'))
			{
				remainingPattern.Remove(0, 1);
				remaining--;
			}
			int count = 1;
			switch (remainingPattern[0])
			{
			case 'd':
				for (; count < remaining; count++)
				{
					if (remainingPattern[count] != 'd')
					{
						break;
					}
				}
				if (count < 3)
				{
					segment = new DaySegment(count == 2);
				}
				else
				{
					segment = new DayNameSegment(count == 3);
				}
				break;
			case 'M':
				for (; count < remaining; count++)
				{
					if (count >= 4 || remainingPattern[count] != 'M')
					{
						break;
					}
				}
				if (count < 3)
				{
					segment = new MonthSegment(true, count > 1, false);
				}
				else
				{
					segment = new MonthSegment(false, false, count == 3);
				}
				// hasDay and hasYear depend only on the segments that come before the month in the
				// pattern.
				for (int index = 0; index < this.segments.Count; index++)
				{
					if (this.segments[index] is DaySegment)
					{
						this.state.hasDay = true;
					}
					if (this.segments[index] is YearSegment)
					{
						this.state.hasYear = true;
					}
				}
				break;
			case 'y':
				for (; count < remaining; count++)
				{
					if (count >= 4 || remainingPattern[count] != 'y')
					{
						break;
					}
				}
				// "yyy" is treated as "yy", so one y gives an unpadded two-digit year and two or
				// three give a padded one.
				if (count == 3)
				{
					count = 2;
				}
				if (count < 4)
				{
					segment = new YearSegment(false, count > 1);
				}
				else
				{
					segment = new YearSegment(true, false);
				}
				break;
			case '/':
				segment = new DateSeparatorSegment();
				break;
			default:
				literal.Length = 0;
				// Collects literal text up to the next 'd', 'M', 'y', '/' or '%'. The first
				// character is always taken, so the loop makes progress on any input. A backslash
				// escapes the next character, and text inside double or single quotes is copied
				// without its quotes.
				for (count = 0; count < remaining; )
				{
					char current = remainingPattern[count];
					if (count > 0 && (current == 'd' || current == 'M' || current == 'y' || current == '/' || current == '%'))
					{
						break;
					}
					count++;
					if (current == '\\' && count < remaining)
					{
						literal.Append(remainingPattern[count]);
						count++;
					}
					else if (current == '"')
					{
						for (; count < remaining && remainingPattern[count] != '"'; count++)
						{
							literal.Append(remainingPattern[count]);
						}
						if (count < remaining)
						{
							count++;
						}
					}
					else if (current == '\'')
					{
						for (; count < remaining && remainingPattern[count] != '\''; count++)
						{
							literal.Append(remainingPattern[count]);
						}
						if (count < remaining)
						{
							count++;
						}
					}
					else
					{
						literal.Append(current);
					}
				}
				segment = new LiteralSegment(literal.ToString());
				break;
			}
			segment.state = this.state;
			this.segments.Add(segment);
			remainingPattern.Remove(0, count);
			remaining -= count;
		}
		// Old segment objects are gone, so no segment may stay active.
		this.activeIndex = -1;
		this.activeSegment = null;
		this.UpdateText(DateTimeTextChangeMode.TextUpdated);
	}

	private void OnTextBoxClick(object sender, System.EventArgs e)
	{
		base.InputComponent.DoOnClick(true);
	}

	private void OnTextBoxDoubleClick(object sender, System.EventArgs e)
	{
		base.InputComponent.DoOnDoubleClick(true);
	}

	/// <summary>
	/// Under Unknown, the text was changed from outside, for example by pasting or setting Text.
	/// Empty text clears the value, and text that parses with the culture's format info replaces
	/// it. Any other text is overwritten with the current value. Without focus, the change is
	/// committed directly through ValueIsNull or DateTimeValue; with focus, it only marks the state
	/// modified. Under ValueUpdated, the calendar and listeners are told of the new date.
	/// </summary>
	private void OnTextBoxTextChanged(object sender, System.EventArgs e)
	{
		base.InputComponent.DoOnTextChanged();
		if (this.textChangeMode == DateTimeTextChangeMode.Unknown)
		{
			System.DateTime parsed;
			string text = this.TextBox.Text;
			if (text.Length == 0)
			{
				if (!base.HasFocus)
				{
					this.ValueIsNull = true;
					return;
				}
				this.DeactivateSegment(false);
				this.state.isEmpty = true;
				this.state.isModified = true;
				this.DatePicker.HandleDateChanged();
				return;
			}
			// NoCurrentDateDefault makes missing date parts default to 1/1/0001 instead of today.
			if (System.DateTime.TryParse(text, this.FormatInfo, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out parsed))
			{
				if (!base.HasFocus)
				{
					this.DateTimeValue = parsed;
					return;
				}
				this.DeactivateSegment(false);
				this.state.SetDate(parsed, false);
				this.state.isModified = true;
				this.DatePicker.HandleDateChanged();
				this.textElement.ApplyInitialSelection();
				return;
			}
			this.UpdateText(DateTimeTextChangeMode.TextUpdated);
		}
		else if (this.textChangeMode == DateTimeTextChangeMode.ValueUpdated)
		{
			this.SyncDropDown();
			this.DatePicker.HandleDateChanged();
		}
	}

	/// <summary>
	/// Keys are offered to the component's handlers first, and a key they mark as handled is left
	/// alone. Return commits a modified value, Escape reverts it, and arrows step or move between
	/// segments. Home and End jump to the first or last segment, creating today's date if the value
	/// is empty.
	/// </summary>
	private void OnTextBoxKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		base.InputComponent.DoOnKeyDown(e);
		if (e.Handled)
		{
			return;
		}
		Keys keyData = e.KeyData;
		switch (keyData)
		{
		case Keys.Control | Keys.A:
			this.DeactivateSegment(true);
			this.textElement.ApplyInitialSelection();
			e.Handled = true;
			break;
		case Keys.F4:
		case Keys.Alt | Keys.Down:
			if (this.ReadOnly)
			{
				break;
			}
			base.DropDownElement.ExecuteAction();
			e.Handled = true;
			break;
		case Keys.Return:
			this.DeactivateSegment(true);
			if (this.state.isModified)
			{
				this.ValidateInput(true);
			}
			e.Handled = true;
			break;
		case Keys.Escape:
			this.DeactivateSegment(false);
			if (this.state.isModified)
			{
				this.RevertValue();
				if (base.IsValidationPending)
				{
					this.ValidateInput(false);
				}
			}
			e.Handled = true;
			break;
		case Keys.Up:
			this.IncrementSegment();
			e.Handled = true;
			break;
		case Keys.Down:
			this.DecrementSegment();
			e.Handled = true;
			break;
		case Keys.Left:
			if (this.ReadOnly)
			{
				break;
			}
			this.ActivatePreviousSegment(true);
			this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
			e.Handled = true;
			break;
		case Keys.Right:
			if (this.ReadOnly)
			{
				break;
			}
			this.ActivateNextSegment(true);
			this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
			e.Handled = true;
			break;
		case Keys.Home:
			if (this.ReadOnly)
			{
				break;
			}
			this.DeactivateSegment(true);
			this.EnsureValue();
			this.ActivateFirstSegment();
			this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
			e.Handled = true;
			break;
		case Keys.End:
			if (this.ReadOnly)
			{
				break;
			}
			this.DeactivateSegment(true);
			this.EnsureValue();
			this.ActivateLastSegment();
			this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
			e.Handled = true;
			break;
		// Delete clears the value only when the whole text is selected from the start. It is
		// marked handled in every case, so the text box never deletes characters itself.
		case Keys.Delete:
			if (!this.ReadOnly && this.TextBox.SelectionStart == 0)
			{
				int textLength = this.TextBox.Text.Length;
				if (textLength > 0 && this.TextBox.SelectionLength == textLength)
				{
					this.DeactivateSegment(false);
					this.state.isEmpty = true;
					this.state.isModified = true;
					this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
				}
			}
			e.Handled = true;
			break;
		}
	}

	/// <summary>
	/// Characters 1, 13 and 27 (Ctrl+A, Enter, Escape) are swallowed because KeyDown acts on those
	/// keys. Character 3 (Ctrl+C) and read-only mode skip all segment handling. On an empty value,
	/// control characters such as backspace do not create a date.
	/// </summary>
	private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
	{
		base.InputComponent.DoOnKeyPress(e);
		if (!e.Handled)
		{
			int keyCode = (int)e.KeyChar;
			switch (keyCode)
			{
			case 1:
			case 13:
			case 27:
				e.Handled = true;
				return;
			default:
				if (keyCode != 3 && !this.ReadOnly)
				{
					if (!this.state.isEmpty || !char.IsControl(e.KeyChar))
					{
						this.EnsureValue();
						if (this.activeSegment == null)
						{
							this.ActivateFirstSegment();
						}
						if (this.activeSegment != null)
						{
							// Partial keeps the active segment, and Completed moves to the next
							// one without wrapping. An unchanged printable character that the next
							// segment accepts, such as a typed separator, also moves on. An
							// unchanged backspace is swallowed, while other unchanged control
							// characters return before the text is rebuilt.
							KeyResult result = this.activeSegment.HandleKey(e);
							if (result == KeyResult.Partial)
							{
								this.state.isModified = true;
								e.Handled = true;
							}
							else if (result == KeyResult.Completed)
							{
								this.state.isModified = true;
								this.ActivateNextSegment(false);
								e.Handled = true;
							}
							else
							{
								if (char.IsControl(e.KeyChar))
								{
									if (keyCode == 8)
									{
										e.Handled = true;
									}
									return;
								}
								if (this.activeIndex + 1 < this.segments.Count && this.segments[this.activeIndex + 1].AcceptsChar(e.KeyChar))
								{
									this.ActivateNextSegment(false);
									e.Handled = true;
								}
							}
						}
						this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
					}
				}
				return;
			}
		}
	}

	private void OnTextBoxKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
	{
		base.InputComponent.DoOnKeyUp(e);
	}

	/// <summary>
	/// Focus that belongs to a locked state or an open popup is ignored. A focus gained by a mouse
	/// press inside the text box defers the initial selection to MouseUp, so the click can first
	/// place the caret on a segment.
	/// </summary>
	private void OnTextBoxGotFocus(object sender, System.EventArgs e)
	{
		if (base.IsFocusLocked || (base.PopupForm != null && base.PopupForm.FocusMarked))
		{
			return;
		}
		if (!base.IsPopupFocusing && base.DoFocusCapture())
		{
			return;
		}
		if (!base.HasFocus)
		{
			base.HasFocus = true;
			this.InvalidateElement();
		}
		if (base.IsEnter || base.IsDroppedDown)
		{
			base.DeferredFocusSelect = false;
			return;
		}
		if (!InputUtil.IsMouseDownInControl(this.TextBox))
		{
			this.textElement.ApplyInitialSelection();
			return;
		}
		base.DeferredFocusSelect = true;
	}

	/// <summary>
	/// The active segment is committed unless the whole application is losing focus; in either case
	/// the selection collapses.
	/// </summary>
	private void OnTextBoxLostFocus(object sender, System.EventArgs e)
	{
		if (base.IsPopupFocusing || (base.PopupForm != null && base.PopupForm.FocusMarked))
		{
			return;
		}
		if (!base.IsApplicationInactive)
		{
			this.DeactivateSegment(true);
		}
		this.TextBox.Select(0, 0);
		if (base.HasFocus)
		{
			base.HasFocus = false;
			this.InvalidateElement();
		}
	}

	/// <summary>
	/// A left double-click selects the whole text and creates today's date if the value is empty. A
	/// single left click activates the segment under the caret, unless selection is being deferred
	/// after focus.
	/// </summary>
	private void OnTextBoxMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		RaisePanelMouseDown(e, this.TextBox);
		base.pendingFocusSelectAll = false;
		if (e.Button == MouseButtons.Left)
		{
			base.pendingMouseButtonCheck = true;
			if (!base.DeferredFocusSelect)
			{
				if (e.Clicks > 1)
				{
					this.DeactivateSegment(true);
					if (this.EnsureValue())
					{
						this.UpdateText(DateTimeTextChangeMode.ValueUpdated);
					}
					this.textElement.ApplyInitialSelection();
					base.pendingFocusSelectAll = true;
					return;
				}
				if (!this.state.isEmpty)
				{
					this.ActivateSegmentAt(this.TextBox.SelectionStart);
				}
			}
		}
	}

	private void OnTextBoxMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		RaisePanelMouseMove(e, this.TextBox);
	}

	/// <summary>
	/// Completes the left click started in MouseDown. A deferred or double-click selection is
	/// applied now; otherwise the text is rebuilt so the selection snaps back to the whole active
	/// segment after the text box's own mouse selection.
	/// </summary>
	private void OnTextBoxMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		RaisePanelMouseUp(e, this.TextBox);
		if (base.pendingMouseButtonCheck && e.Button == MouseButtons.Left)
		{
			base.pendingMouseButtonCheck = false;
			if (base.DeferredFocusSelect || base.pendingFocusSelectAll)
			{
				this.textElement.ApplyInitialSelection();
				base.pendingFocusSelectAll = false;
			}
			else if (!this.state.isEmpty)
			{
				this.UpdateText(DateTimeTextChangeMode.TextUpdated);
			}
		}
		base.DeferredFocusSelect = false;
	}
}
