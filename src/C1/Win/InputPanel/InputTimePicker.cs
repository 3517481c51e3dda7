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
	/// Represents a time picker in the InputPanel control: a box whose hour, minute, second and
	/// AM/PM fields are typed or stepped with the arrow keys, the mouse wheel and its spin
	/// buttons.
	/// </summary>
	[DefaultEvent("ValueChanged")]
	public class InputTimePicker : InputComponent
	{
		private InputTimeFormat _format = InputTimeFormat.ShortTime;
		private string _customFormat = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputTimePicker"/> class.
		/// </summary>
		public InputTimePicker()
		{
			// Setting the format builds the fields; clearing the null state then shows the time.
			TimeEditor.FormatString = GetFormatPattern();
			TimeEditor.ValueIsNull = false;
		}

		internal override void CreateInputElement()
		{
			XInputElement = new TimeEditor(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputTimePicker;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the time. Only the time of day of an assigned value is kept; the value
		/// read has the date of an <see cref="InputDatePicker"/> bound to the same data field
		/// (or of the bound data), else January 1 of the year 1.
		/// </summary>
		[C1Category("Data")]
		[C1Description("InputTimePicker.Value", "The time of the time picker.")]
		[Bindable(true)]
		public DateTime Value
		{
			get { return TimeEditor.Time; }
			set { TimeEditor.Time = value; }
		}

		/// <summary>
		/// Gets or sets the text shown in the box. Assigned text is read as a time, as if it were
		/// pasted: text that reads as one sets the time, empty text clears it, and any other text
		/// gives way to the current time again.
		/// </summary>
		public override string Text
		{
			get { return TimeEditor.TextBox.Text; }
			set { TimeEditor.TextBox.Text = value != null ? value : string.Empty; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the time picker holds no time (its box is
		/// empty).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ValueIsNull
		{
			get { return TimeEditor.ValueIsNull; }
			set { TimeEditor.ValueIsNull = value; }
		}

		/// <summary>
		/// Gets or sets the format the time is shown and typed in.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputTimePicker.Format", "The format the time is shown in.")]
		[DefaultValue(InputTimeFormat.ShortTime)]
		[Localizable(true)]
		public InputTimeFormat Format
		{
			get { return _format; }
			set
			{
				if (_format != value)
				{
					_format = value;
					TimeEditor.FormatString = GetFormatPattern();
				}
			}
		}

		/// <summary>
		/// Gets or sets the custom time format string (for instance "HH:mm:ss"), used while
		/// <see cref="Format"/> is Custom.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputTimePicker.CustomFormat", "The custom format string used when Format is Custom.")]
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
					TimeEditor.FormatString = GetFormatPattern();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text shown, greyed, while the time picker holds no time.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputTimePicker.NullText", "The text shown when the time picker holds no time.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string NullText
		{
			get { return TimeEditor.DisplayText; }
			set { TimeEditor.DisplayText = value; }
		}

		/// <summary>
		/// Gets or sets how the time is aligned in the box.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputTimePicker.TextAlign", "Gets or sets how text is aligned in the InputTimePicker.")]
		[DefaultValue(HorizontalAlignment.Left)]
		[Localizable(true)]
		public HorizontalAlignment TextAlign
		{
			get { return TimeEditor.TextAlignment; }
			set { TimeEditor.TextAlignment = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the time can be changed by the user.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputTimePicker.ReadOnly", "Indicates whether the time can be changed.")]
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
		/// Gets or sets the selection made when the time picker receives the focus.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputTimePicker.InitialSelection", "The selection position when a control receives input focus.")]
		[DefaultValue(InitialSelection.SelectAll)]
		public InitialSelection InitialSelection
		{
			get { return TimeEditor.InitialSelectionMode; }
			set { TimeEditor.InitialSelectionMode = value; }
		}

		/// <summary>
		/// Gets or sets the time as the value bound to data: DBNull while the picker holds no
		/// time. Null or DBNull assigned to it empties the picker.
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
		internal TimeEditor TimeEditor
		{
			get { return (TimeEditor)XInputElement; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Gets the default width of the time picker.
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
		/// The text box of the fields takes the keyboard input of the component.
		/// </summary>
		internal override Control HostedControl
		{
			get { return TimeEditor.TextBox; }
		}

		/// <summary>
		/// The box and its spin buttons are read-only when the component or the panel is.
		/// </summary>
		internal override void ApplyReadOnly()
		{
			TimeEditor.ReadOnly = EffectiveReadOnly;
		}

		/// <summary>
		/// A format set while the panel was loading was not parsed: the fields are built now.
		/// </summary>
		internal override void CompleteInitialization()
		{
			TimeEditor.ResetFormat();
			base.CompleteInitialization();
		}

		#endregion

		#region Called by the element

		/// <summary>
		/// Called when the time shown changed (typed, stepped or set): raises
		/// <see cref="ValueChanged"/>.
		/// </summary>
		internal void HandleDateChanged()
		{
			if (!IsDisposed)
				OnValueChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Called when the element has taken the time format of the current culture, before it
		/// builds its fields from the format: raises <see cref="PrepareDateTimeFormat"/>.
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
		/// Called when a spin button is clicked, before the picker steps its value: raises
		/// <see cref="SpinButtonClick"/>, whose handlers can set Handled to skip the step.
		/// </summary>
		internal void PerformOwnerSpinButtonClick(SpinButtonClickEventArgs e)
		{
			if (!IsDisposed)
				OnSpinButtonClick(e);
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the time changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputTimePicker.ValueChanged", "Fires when the time changes.")]
		public event EventHandler ValueChanged;

		/// <summary>
		/// Occurs when a spin button is clicked, before the time is stepped.
		/// </summary>
		[C1Category("Action")]
		[C1Description("InputTimePicker.SpinButtonClick", "Fires when a spin button is clicked.")]
		public event SpinButtonClickEventHandler SpinButtonClick;

		/// <summary>
		/// Occurs when the picker takes the time format of the current culture, before it builds
		/// its fields from <see cref="Format"/>.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputTimePicker.PrepareDateTimeFormat", "Fires when the time format is prepared.")]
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
		/// Raises the <see cref="SpinButtonClick"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SpinButtonClickEventArgs"/> that contains the event data.</param>
		protected virtual void OnSpinButtonClick(SpinButtonClickEventArgs e)
		{
			if (SpinButtonClick != null)
				SpinButtonClick(this, e);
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
		/// The groups of shared attributes a time picker reads and writes; its time is kept in
		/// its own attribute.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Enabled |
			SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// The pattern of the time written to XML, independent of the culture.
		/// </summary>
		private const string XmlTimePattern = "HH:mm:ss";

		/// <summary>
		/// A missing attribute restores the default that Save leaves out; a missing time means
		/// no time.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);
			DataField = XmlUtil.Read(node, "dataField", string.Empty);

			string s = XmlUtil.Read(node, "format", string.Empty);
			Format = s.Length > 0 ? (InputTimeFormat)Enum.Parse(typeof(InputTimeFormat), s) : InputTimeFormat.ShortTime;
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
				Value = DateTime.ParseExact(s, XmlTimePattern, CultureInfo.InvariantCulture);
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
			writer.WriteStartElement("timePicker");
			SaveCore(writer, SharedAttributes);
			XmlUtil.Write(writer, "dataField", DataField, string.Empty);

			if (Format != InputTimeFormat.ShortTime)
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
				writer.WriteAttributeString("value", Value.ToString(XmlTimePattern, CultureInfo.InvariantCulture));
			}
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// Returns the pattern the element parses its fields from: the standard format letter of
		/// <see cref="Format"/>, or the custom format.
		/// </summary>
		private string GetFormatPattern()
		{
			switch (_format)
			{
				case InputTimeFormat.LongTime:
					return "T";
				case InputTimeFormat.Custom:
					return _customFormat;
				default:
					return "t";
			}
		}
	}
}
