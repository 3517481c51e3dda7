using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a date picker in the InputPanel control: a box whose day, month and year
	/// segments are typed or stepped with the arrow keys, with a calendar drop-down.
	/// </summary>
	[DefaultEvent("ValueChanged")]
	public class InputDatePicker : InputComponent
	{
		private InputDateFormat _format = InputDateFormat.ShortDate;
		private string _customFormat = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputDatePicker"/> class, showing today's
		/// date.
		/// </summary>
		public InputDatePicker()
		{
			// Setting the format builds the segments; clearing the null state then shows the date.
			DatePickerElement.Format = GetFormatPattern();
			DatePickerElement.ValueIsNull = false;
		}

		internal override void CreateInputElement()
		{
			XInputElement = new DatePickerElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputDatePicker;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the date. Only the date part of an assigned value is kept; the value read
		/// has the time of an <see cref="InputTimePicker"/> bound to the same data field, or
		/// midnight.
		/// </summary>
		[C1Category("Data")]
		[C1Description("InputDatePicker.Value", "The date of the date picker.")]
		[Bindable(true)]
		public DateTime Value
		{
			get { return DatePickerElement.DateTimeValue; }
			set { DatePickerElement.DateTimeValue = value; }
		}

		/// <summary>
		/// Gets or sets the text shown in the box. Assigned text is read as a date, as if it were
		/// pasted: text that reads as one sets the date, empty text clears it, and any other text
		/// gives way to the current date again.
		/// </summary>
		public override string Text
		{
			get { return DatePickerElement.TextBox.Text; }
			set { DatePickerElement.TextBox.Text = value != null ? value : string.Empty; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the date picker holds no date (its box is
		/// empty).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ValueIsNull
		{
			get { return DatePickerElement.ValueIsNull; }
			set { DatePickerElement.ValueIsNull = value; }
		}

		/// <summary>
		/// Gets or sets the format the date is shown and typed in.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputDatePicker.Format", "The format the date is shown in.")]
		[DefaultValue(InputDateFormat.ShortDate)]
		[Localizable(true)]
		public InputDateFormat Format
		{
			get { return _format; }
			set
			{
				if (_format != value)
				{
					_format = value;
					DatePickerElement.Format = GetFormatPattern();
				}
			}
		}

		/// <summary>
		/// Gets or sets the custom date format string (for instance "dd/MM/yyyy"), used while
		/// <see cref="Format"/> is Custom.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputDatePicker.CustomFormat", "The custom format string used when Format is Custom.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string CustomFormat
		{
			get { return _customFormat; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (_customFormat != value)
				{
					_customFormat = value;
					DatePickerElement.Format = GetFormatPattern();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text shown, greyed, while the date picker holds no date.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputDatePicker.NullText", "The text shown when the date picker holds no date.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string NullText
		{
			get { return DatePickerElement.NullText; }
			set { DatePickerElement.NullText = value; }
		}

		/// <summary>
		/// Gets or sets how the date is aligned in the box.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputDatePicker.TextAlign", "Gets or sets how text is aligned in the InputDatePicker.")]
		[DefaultValue(HorizontalAlignment.Left)]
		[Localizable(true)]
		public HorizontalAlignment TextAlign
		{
			get { return DatePickerElement.TextAlignment; }
			set { DatePickerElement.TextAlignment = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the date can be changed by the user.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputDatePicker.ReadOnly", "Indicates whether the date can be changed.")]
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get { return XInputElement.OwnReadOnly; }
			set
			{
				if (XInputElement.OwnReadOnly != value)
				{
					XInputElement.OwnReadOnly = value;
					ApplyReadOnly();
				}
			}
		}

		/// <summary>
		/// Gets or sets the selection made when the date picker receives the focus.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputDatePicker.InitialSelection", "The selection position when a control receives input focus.")]
		[DefaultValue(InitialSelection.SelectAll)]
		public InitialSelection InitialSelection
		{
			get { return DatePickerElement.SelectionOnFocus; }
			set { DatePickerElement.SelectionOnFocus = value; }
		}

		/// <summary>
		/// Gets or sets the date as the value bound to data: DBNull while the picker holds no
		/// date. Null or DBNull assigned to it empties the picker.
		/// </summary>
		[Bindable(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object BoundValue
		{
			get
			{
				if (ValueIsNull)
				{
					return DBNull.Value;
				}
				return Value;
			}
			set
			{
				if (value == null || value is DBNull)
				{
					ValueIsNull = true;
				}
				else
				{
					Value = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
				}
			}
		}

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		internal DatePickerElement DatePickerElement
		{
			get { return (DatePickerElement)XInputElement; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Gets the default width of the date picker.
		/// </summary>
		protected override int DefaultWidth
		{
			get { return 100; }
		}

		/// <summary>
		/// The box takes the width of the component unless its own width is set.
		/// </summary>
		protected override int DefaultElementWidth
		{
			get { return Width; }
		}

		/// <summary>
		/// Gets the vertical alignment used when none is set.
		/// </summary>
		protected override InputContentAlignment NotSetVerticalAlign
		{
			get { return InputContentAlignment.Near; }
		}

		/// <summary>
		/// The text box of the segments takes the keyboard input of the component.
		/// </summary>
		internal override Control HostedControl
		{
			get { return DatePickerElement.TextBox; }
		}

		/// <summary>
		/// The box and its drop-down button are read-only when the component or the panel is.
		/// </summary>
		internal override void ApplyReadOnly()
		{
			DatePickerElement.ReadOnly = EffectiveReadOnly;
		}

		/// <summary>
		/// A format set while the panel was loading was not parsed: the segments are built now.
		/// </summary>
		internal override void CompleteInitialization()
		{
			DatePickerElement.ResetFormat();
			base.CompleteInitialization();
		}

		#endregion

		#region Called by the element

		/// <summary>
		/// Called when the date shown changed (typed, stepped, picked or set): raises
		/// <see cref="ValueChanged"/>.
		/// </summary>
		internal void HandleDateChanged()
		{
			if (!IsDisposed)
				OnValueChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Called when the element has taken the date format of the current culture, before it
		/// builds its segments from the format: raises <see cref="PrepareDateTimeFormat"/>.
		/// </summary>
		internal void UpdateNotNullableStateDependencies()
		{
			if (!IsDisposed)
				OnPrepareDateTimeFormat(new PrepareDateTimeFormatEventArgs());
		}

		/// <summary>
		/// Called when the format changed: the picker is laid out again for the new text width,
		/// unless the panel is loading.
		/// </summary>
		internal void MaybeInvalidateLayout()
		{
			if (!IsInitializing)
				UpdateLayout();
		}

		/// <summary>
		/// Called when a date was accepted in the calendar drop-down: raises
		/// <see cref="DateAccepted"/>.
		/// </summary>
		internal void RaiseDateAccepted()
		{
			if (!IsDisposed)
				OnDateAccepted(EventArgs.Empty);
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the date changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputDatePicker.ValueChanged", "Fires when the date changes.")]
		public event EventHandler ValueChanged;

		/// <summary>
		/// Occurs when a date is chosen in the calendar drop-down (a click on a day, Enter, or
		/// the Today button) and the drop-down closes with it.
		/// </summary>
		[C1Category("Action")]
		[C1Description("InputDatePicker.DateAccepted", "Fires when a date is chosen in the calendar drop-down.")]
		public event EventHandler DateAccepted;

		/// <summary>
		/// Occurs when the picker takes the date format of the current culture, before it builds
		/// its segments from <see cref="Format"/>.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputDatePicker.PrepareDateTimeFormat", "Fires when the date format is prepared.")]
		public event PrepareDateTimeFormatEventHandler PrepareDateTimeFormat;

		/// <summary>
		/// Raises the <see cref="ValueChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="DateAccepted"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnDateAccepted(EventArgs e)
		{
			if (DateAccepted != null)
				DateAccepted(this, e);
		}

		/// <summary>
		/// Raises the <see cref="PrepareDateTimeFormat"/> event.
		/// </summary>
		/// <param name="e">A <see cref="PrepareDateTimeFormatEventArgs"/> that contains the event data.</param>
		protected virtual void OnPrepareDateTimeFormat(PrepareDateTimeFormatEventArgs e)
		{
			if (PrepareDateTimeFormat != null)
				PrepareDateTimeFormat(this, e);
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a date picker reads and writes; its date is kept in
		/// its own attribute.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Enabled |
			SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// The pattern of the date written to XML, independent of the culture.
		/// </summary>
		private const string XmlDatePattern = "yyyy-MM-dd";

		/// <summary>
		/// A missing attribute restores the default that Save leaves out; a missing date means
		/// no date.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);
			DataField = XmlUtil.Read(node, "dataField", string.Empty);

			string s = XmlUtil.Read(node, "format", string.Empty);
			Format = s.Length > 0 ? (InputDateFormat)Enum.Parse(typeof(InputDateFormat), s) : InputDateFormat.ShortDate;
			CustomFormat = XmlUtil.Read(node, "customFormat", string.Empty);
			s = XmlUtil.Read(node, "textAlign", string.Empty);
			TextAlign = s.Length > 0 ? (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), s) : HorizontalAlignment.Left;
			s = XmlUtil.Read(node, "initialSelection", string.Empty);
			InitialSelection = s.Length > 0 ? (InitialSelection)Enum.Parse(typeof(InitialSelection), s) : InitialSelection.SelectAll;
			NullText = XmlUtil.Read(node, "nullText", string.Empty);
			ReadOnly = XmlUtil.Read(node, "readOnly", false);

			s = XmlUtil.Read(node, "value", string.Empty);
			if (s.Length > 0)
			{
				Value = DateTime.ParseExact(s, XmlDatePattern, CultureInfo.InvariantCulture);
			}
			else
			{
				ValueIsNull = true;
			}
		}

		/// <summary>
		/// Attributes equal to their defaults are left out.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("datePicker");
			SaveCore(writer, SharedAttributes);
			XmlUtil.Write(writer, "dataField", DataField, string.Empty);

			if (Format != InputDateFormat.ShortDate)
			{
				writer.WriteAttributeString("format", Format.ToString());
			}
			XmlUtil.Write(writer, "customFormat", CustomFormat, string.Empty);
			if (TextAlign != HorizontalAlignment.Left)
			{
				writer.WriteAttributeString("textAlign", TextAlign.ToString());
			}
			if (InitialSelection != InitialSelection.SelectAll)
			{
				writer.WriteAttributeString("initialSelection", InitialSelection.ToString());
			}
			XmlUtil.Write(writer, "nullText", NullText, string.Empty);
			XmlUtil.Write(writer, "readOnly", ReadOnly, false);
			if (!ValueIsNull)
			{
				writer.WriteAttributeString("value", Value.ToString(XmlDatePattern, CultureInfo.InvariantCulture));
			}
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// Returns the pattern the element parses its segments from: the standard format letter
		/// of <see cref="Format"/>, or the custom format.
		/// </summary>
		private string GetFormatPattern()
		{
			switch (_format)
			{
				case InputDateFormat.LongDate:
					return "D";
				case InputDateFormat.MonthDay:
					return "M";
				case InputDateFormat.YearMonth:
					return "Y";
				case InputDateFormat.Custom:
					return _customFormat;
				default:
					return "d";
			}
		}
	}
}
