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
	/// Represents a track bar in the InputPanel control: a whole-number <see cref="Value"/>
	/// between <see cref="MinimumValue"/> and <see cref="MaximumValue"/>, changed by dragging the
	/// thumb, clicking the track or the minus and plus buttons, the arrow, Page, Home and End
	/// keys, and the mouse wheel, in steps of <see cref="StepFrequency"/>.
	/// </summary>
	[DefaultEvent("ValueChanged")]
	public class InputTrackBar : InputComponent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputTrackBar"/> class.
		/// </summary>
		public InputTrackBar()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new InputTrackBarElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputTrackBar;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the position of the thumb.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The value is outside <see cref="MinimumValue"/>..<see cref="MaximumValue"/>.
		/// </exception>
		[C1Category("Behavior")]
		[C1Description("InputTrackBar.Value", "The position of the thumb.")]
		[DefaultValue(0)]
		[Bindable(true)]
		public int Value
		{
			get { return TrackElement.Value; }
			set
			{
				if (TrackElement.Value != value)
				{
					TrackElement.Value = value;
					OnBoundValueChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the smallest value of the track bar. A larger minimum raises the maximum
		/// and the value to it when they are below it.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputTrackBar.MinimumValue", "The smallest value of the track bar.")]
		[DefaultValue(0)]
		public int MinimumValue
		{
			get { return TrackElement.MinimumValue; }
			set { TrackElement.MinimumValue = value; }
		}

		/// <summary>
		/// Gets or sets the largest value of the track bar. A smaller maximum lowers the minimum
		/// and the value to it when they are above it.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputTrackBar.MaximumValue", "The largest value of the track bar.")]
		[DefaultValue(10)]
		public int MaximumValue
		{
			get { return TrackElement.MaximumValue; }
			set { TrackElement.MaximumValue = value; }
		}

		/// <summary>
		/// Gets or sets the step of the value: an arrow key, the wheel or a button moves the
		/// value to the next multiple of the step counted from the minimum; Page Up and Page Down
		/// move it five steps.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">The value is not positive.</exception>
		[C1Category("Behavior")]
		[C1Description("InputTrackBar.StepFrequency", "The step by which the value changes.")]
		[DefaultValue(1)]
		public int StepFrequency
		{
			get { return TrackElement.StepFrequency; }
			set { TrackElement.StepFrequency = value; }
		}

		/// <summary>
		/// Gets or sets the distance, in values, between the tick marks drawn along the track; 0
		/// draws none.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">The value is negative.</exception>
		[C1Category("Appearance")]
		[C1Description("InputTrackBar.TickFrequency", "The distance between tick marks, in values.")]
		[DefaultValue(5)]
		public int TickFrequency
		{
			get { return TrackElement.TickFrequency; }
			set { TrackElement.TickFrequency = value; }
		}

		/// <summary>
		/// Gets or sets whether the track bar lies horizontally or vertically.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputTrackBar.Orientation", "The orientation of the track bar.")]
		[DefaultValue(Orientation.Horizontal)]
		public Orientation Orientation
		{
			get { return TrackElement.TrackOrientation; }
			set
			{
				if (TrackElement.TrackOrientation != value)
				{
					TrackElement.TrackOrientation = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the value bound to data; an assigned value outside the range is moved to
		/// the nearer bound, and null or DBNull gives the minimum.
		/// </summary>
		[Bindable(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object BoundValue
		{
			get { return Value; }
			set
			{
				int number = (value == null || value is DBNull) ? MinimumValue : Convert.ToInt32(value, CultureInfo.CurrentCulture);
				Value = Math.Max(MinimumValue, Math.Min(MaximumValue, number));
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// A horizontal track is 100 pixels long unless its own width is set.
		/// </summary>
		protected override int DefaultElementWidth
		{
			get { return Orientation == Orientation.Horizontal ? InputDefaults.StandardLength : -1; }
		}

		/// <summary>
		/// A vertical track is 100 pixels long unless its own height is set.
		/// </summary>
		protected override int DefaultElementHeight
		{
			get { return Orientation == Orientation.Vertical ? InputDefaults.StandardLength : -1; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the <see cref="Value"/> changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputTrackBar.ValueChanged", "Fires when the Value property changes.")]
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

		/// <summary>
		/// Called by the element whenever its value changed, by the user or through the
		/// properties: raises <see cref="ValueChanged"/>.
		/// </summary>
		internal void UpdateValue()
		{
			if (!IsDisposed)
				OnValueChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Called by the element after the user changed the value (thumb, track, buttons, keys,
		/// wheel): the new value is committed to the bound data.
		/// </summary>
		internal void NotifyValueChanged()
		{
			DoFinishEditing();
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a track bar reads and writes; it shows no text.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Enabled |
			SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A missing attribute restores the default that Save leaves out. The range is read
		/// before the value.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			// The orientation comes first, because the default sizes depend on it.
			string s = XmlUtil.Read(node, "orientation", string.Empty);
			Orientation = s.Length > 0 ? (Orientation)Enum.Parse(typeof(Orientation), s) : Orientation.Horizontal;
			LoadCore(node, SharedAttributes);

			MinimumValue = XmlUtil.Read(node, "minimumValue", 0);
			MaximumValue = XmlUtil.Read(node, "maximumValue", 10);
			StepFrequency = XmlUtil.Read(node, "stepFrequency", 1);
			TickFrequency = XmlUtil.Read(node, "tickFrequency", 5);
			Value = XmlUtil.Read(node, "value", 0);
		}

		/// <summary>
		/// Attributes equal to their defaults are left out.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("trackBar");
			SaveCore(writer, SharedAttributes);

			if (Orientation != Orientation.Horizontal)
			{
				writer.WriteAttributeString("orientation", Orientation.ToString());
			}
			XmlUtil.Write(writer, "minimumValue", MinimumValue, 0);
			XmlUtil.Write(writer, "maximumValue", MaximumValue, 10);
			XmlUtil.Write(writer, "stepFrequency", StepFrequency, 1);
			XmlUtil.Write(writer, "tickFrequency", TickFrequency, 5);
			XmlUtil.Write(writer, "value", Value, 0);
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		private InputTrackBarElement TrackElement
		{
			get { return (InputTrackBarElement)XInputElement; }
		}
	}
}
