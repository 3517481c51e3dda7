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
	/// Represents a box for numbers in the InputPanel control: a text box that takes only the
	/// characters of a number, keeps its <see cref="Value"/> between <see cref="Minimum"/> and
	/// <see cref="Maximum"/>, and shows it in its <see cref="Format"/>. The typed number becomes
	/// the value when the text is committed (Enter, or leaving the box).
	/// </summary>
	[DefaultEvent("ValueChanged")]
	public class InputNumericBox : InputTextBox
	{
		private decimal _value;
		private bool _valueIsNull;
		private decimal _minimum = decimal.MinValue;
		private decimal _maximum = decimal.MaxValue;
		private string _format = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputNumericBox"/> class, showing 0.
		/// </summary>
		public InputNumericBox()
		{
			ShowValue();
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputNumericBox;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the number in the box. An assigned value outside
		/// <see cref="Minimum"/>..<see cref="Maximum"/> is moved to the nearer bound.
		/// </summary>
		[C1Category("Data")]
		[C1Description("InputNumericBox.Value", "The number in the box.")]
		[DefaultValue(typeof(decimal), "0")]
		[Bindable(true)]
		public decimal Value
		{
			get { return _value; }
			set { SetValue(value, false); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the box holds no number (its text is empty).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ValueIsNull
		{
			get { return _valueIsNull; }
			set { SetValue(_value, value); }
		}

		/// <summary>
		/// Gets or sets the smallest value of the box.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputNumericBox.Minimum", "The smallest value of the box.")]
		[DefaultValue(typeof(decimal), "-79228162514264337593543950335")]
		public decimal Minimum
		{
			get { return _minimum; }
			set
			{
				_minimum = value;
				// The range stays non-empty: a maximum below the new minimum is raised to it.
				if (_maximum < value)
				{
					_maximum = value;
				}
				SetValue(_value, _valueIsNull);
			}
		}

		/// <summary>
		/// Gets or sets the largest value of the box.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputNumericBox.Maximum", "The largest value of the box.")]
		[DefaultValue(typeof(decimal), "79228162514264337593543950335")]
		public decimal Maximum
		{
			get { return _maximum; }
			set
			{
				_maximum = value;
				// A minimum above the new maximum is lowered to it.
				if (_minimum > value)
				{
					_minimum = value;
				}
				SetValue(_value, _valueIsNull);
			}
		}

		/// <summary>
		/// Gets or sets the .NET numeric format string the value is shown with ("N2", "0",
		/// "C", ...); empty shows the value as it is.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputNumericBox.Format", "The format string the value is shown with.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string Format
		{
			get { return _format; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (_format != value)
				{
					_format = value;
					ShowValue();
				}
			}
		}

		/// <summary>
		/// Gets or sets the text of the box. Assigned text that reads as a number sets
		/// <see cref="Value"/>, empty text makes the value null, and any other text is ignored.
		/// </summary>
		public override string Text
		{
			get { return base.Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					SetValue(_value, true);
					return;
				}
				decimal number;
				if (TryParse(value, out number))
				{
					SetValue(number, false);
				}
				else
				{
					ShowValue();
				}
			}
		}

		/// <summary>
		/// Gets or sets the value bound to data: the number, or DBNull while the box is empty.
		/// Null or DBNull assigned to it empties the box.
		/// </summary>
		[Bindable(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object BoundValue
		{
			get
			{
				if (_valueIsNull)
				{
					return DBNull.Value;
				}
				return _value;
			}
			set
			{
				if (value == null || value is DBNull)
				{
					SetValue(_value, true);
				}
				else
				{
					SetValue(ToDecimal(value), false);
				}
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the <see cref="Value"/> changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputNumericBox.ValueChanged", "Fires when the Value property changes.")]
		public event EventHandler ValueChanged;

		/// <summary>
		/// Raises the <see cref="ValueChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		#endregion

		#region Input

		/// <summary>
		/// After the handlers of KeyPress, refuses every character that cannot be part of a
		/// number (digits, the sign, the decimal and group separators of the current culture);
		/// control characters (Backspace, clipboard keys, Enter, Escape) pass.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (!e.Handled && !char.IsControl(e.KeyChar) && !IsNumberChar(e.KeyChar))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// After the handlers of Validating, the typed text must read as a number (or be empty):
		/// otherwise the validation is cancelled and the edit stays open. A number becomes the
		/// <see cref="Value"/>, moved inside the bounds.
		/// </summary>
		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);
			if (e.Cancel)
			{
				return;
			}
			string text = base.Text.Trim();
			decimal number;
			if (text.Length == 0)
			{
				SetValueOnly(_value, true);
			}
			else if (TryParse(text, out number))
			{
				SetValueOnly(number, false);
			}
			else
			{
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Once the value is committed, the box shows it in its format.
		/// </summary>
		protected override void OnChangeCommitted(EventArgs e)
		{
			ShowValue();
			base.OnChangeCommitted(e);
		}

		private static bool IsNumberChar(char c)
		{
			if (char.IsDigit(c))
			{
				return true;
			}
			NumberFormatInfo info = NumberFormatInfo.CurrentInfo;
			string s = c.ToString();
			return info.NegativeSign.Contains(s) || info.PositiveSign.Contains(s) ||
				info.NumberDecimalSeparator.Contains(s) || info.NumberGroupSeparator.Contains(s);
		}

		private static bool TryParse(string text, out decimal number)
		{
			return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number);
		}

		/// <summary>
		/// Converts a bound value to a decimal; floating-point values beyond the decimal range are
		/// moved to its limits first.
		/// </summary>
		private static decimal ToDecimal(object value)
		{
			if (value is double)
			{
				double d = (double)value;
				if (d <= InputDefaults.MinDecimalAsDouble) return decimal.MinValue;
				if (d >= InputDefaults.MaxDecimalAsDouble) return decimal.MaxValue;
			}
			else if (value is float)
			{
				float f = (float)value;
				if (f <= InputDefaults.MinDecimalAsSingle) return decimal.MinValue;
				if (f >= InputDefaults.MaxDecimalAsSingle) return decimal.MaxValue;
			}
			return Convert.ToDecimal(value, CultureInfo.CurrentCulture);
		}

		#endregion

		#region Value

		/// <summary>
		/// Sets the value (moved inside the bounds) and shows it.
		/// </summary>
		private void SetValue(decimal value, bool isNull)
		{
			SetValueOnly(value, isNull);
			ShowValue();
		}

		/// <summary>
		/// Sets the value, moved inside the bounds, and raises <see cref="ValueChanged"/> when it
		/// changed; the text is left as it is.
		/// </summary>
		private void SetValueOnly(decimal value, bool isNull)
		{
			if (value < _minimum)
			{
				value = _minimum;
			}
			else if (value > _maximum)
			{
				value = _maximum;
			}
			if (_value != value || _valueIsNull != isNull)
			{
				_value = value;
				_valueIsNull = isNull;
				if (!IsDisposed)
				{
					OnValueChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Shows the value in the box, formatted; empty while the value is null.
		/// </summary>
		private void ShowValue()
		{
			base.Text = _valueIsNull ? string.Empty : _value.ToString(_format, CultureInfo.CurrentCulture);
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a numeric box reads and writes; its number is kept in
		/// its own attribute rather than as text.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Enabled |
			SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A missing attribute restores the default that Save leaves out. The bounds and the
		/// format are read before the value, which is kept culture-invariant ("" for no value).
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);
			DataField = XmlUtil.Read(node, "dataField", string.Empty);
			LoadTextBoxSettings(node);

			string s = XmlUtil.Read(node, "minimum", string.Empty);
			Minimum = s.Length > 0 ? XmlConvert.ToDecimal(s) : decimal.MinValue;
			s = XmlUtil.Read(node, "maximum", string.Empty);
			Maximum = s.Length > 0 ? XmlConvert.ToDecimal(s) : decimal.MaxValue;
			Format = XmlUtil.Read(node, "format", string.Empty);
			s = XmlUtil.Read(node, "value", "0");
			if (s.Length > 0)
			{
				Value = XmlConvert.ToDecimal(s);
				ValueIsNull = false;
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
			writer.WriteStartElement("numericBox");
			SaveCore(writer, SharedAttributes);
			XmlUtil.Write(writer, "dataField", DataField, string.Empty);
			SaveTextBoxSettings(writer);

			if (_minimum != decimal.MinValue)
			{
				writer.WriteAttributeString("minimum", XmlConvert.ToString(_minimum));
			}
			if (_maximum != decimal.MaxValue)
			{
				writer.WriteAttributeString("maximum", XmlConvert.ToString(_maximum));
			}
			XmlUtil.Write(writer, "format", _format, string.Empty);
			XmlUtil.Write(writer, "value", _valueIsNull ? string.Empty : XmlConvert.ToString(_value), "0");
			writer.WriteEndElement();
		}

		#endregion
	}
}
