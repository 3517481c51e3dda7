using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a check box in the InputPanel control. A click, the Space key or its mnemonic
	/// toggles it; with <see cref="ThreeState"/> it also has an indeterminate state.
	/// </summary>
	[DefaultEvent("CheckedChanged")]
	public class InputCheckBox : AcceleratedItem
	{
		/// <summary>
		/// Set while the component itself assigns the check state (from a property or the bound
		/// data), so that the change is not committed back to the data as a user edit.
		/// </summary>
		private bool _settingValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputCheckBox"/> class.
		/// </summary>
		public InputCheckBox()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new CheckBoxElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputCheckBox;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the caption of the check box.
		/// </summary>
		public override string Text
		{
			get { return CheckElement.Text; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (CheckElement.Text != value)
				{
					CheckElement.Text = value;
					OnCaptionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the check box is checked.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputCheckBox.Checked", "Indicates whether the check box is checked.")]
		[DefaultValue(false)]
		[Bindable(true)]
		public bool Checked
		{
			get { return CheckElement.Checked; }
			set { CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
		}

		/// <summary>
		/// Gets or sets the state of the check box: checked, unchecked or indeterminate.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputCheckBox.CheckState", "Indicates the state of the check box.")]
		[DefaultValue(CheckState.Unchecked)]
		[Bindable(true)]
		public CheckState CheckState
		{
			get { return CheckElement.CheckState; }
			set
			{
				_settingValue = true;
				try
				{
					CheckElement.CheckState = value;
				}
				finally
				{
					_settingValue = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a click cycles through three states
		/// (checked, indeterminate, unchecked) rather than two.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputCheckBox.ThreeState", "Indicates whether the check box allows three states instead of two.")]
		[DefaultValue(false)]
		public bool ThreeState
		{
			get { return CheckElement.ThreeState; }
			set { CheckElement.ThreeState = value; }
		}

		/// <summary>
		/// Gets or sets where the box sits beside the caption: on the left, on the right, or
		/// above it (Center).
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputCheckBox.CheckAlign", "The position of the check box relative to its caption.")]
		[DefaultValue(HorizontalAlignment.Left)]
		[Localizable(true)]
		public HorizontalAlignment CheckAlign
		{
			get { return CheckElement.Alignment; }
			set
			{
				if (CheckElement.Alignment != value)
				{
					CheckElement.Alignment = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the check state as the value bound to data: true or false, and DBNull
		/// for the indeterminate state of a three-state box. Null or DBNull assigned to it makes
		/// a three-state box indeterminate and a two-state box unchecked.
		/// </summary>
		[Bindable(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object BoundValue
		{
			get
			{
				if (ThreeState && CheckState == CheckState.Indeterminate)
				{
					return DBNull.Value;
				}
				return Checked;
			}
			set
			{
				if (value == null || value is DBNull)
				{
					CheckState = ThreeState ? CheckState.Indeterminate : CheckState.Unchecked;
				}
				else
				{
					Checked = Convert.ToBoolean(value, System.Globalization.CultureInfo.CurrentCulture);
				}
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the state of the check box (<see cref="Checked"/>,
		/// <see cref="CheckState"/>) changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputCheckBox.CheckedChanged", "Fires when the Checked or CheckState property changes.")]
		public event EventHandler CheckedChanged;

		/// <summary>
		/// Raises the <see cref="CheckedChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnCheckedChanged(EventArgs e)
		{
			if (CheckedChanged != null)
				CheckedChanged(this, e);
		}

		/// <summary>
		/// Called by the element when the check state changed. A change the user made (a click,
		/// Space, the mnemonic) is committed to the bound data; a change made through the
		/// properties is only reported as a new bound value.
		/// </summary>
		internal void RaiseCheckedChanged(EventArgs e)
		{
			if (IsDisposed)
				return;
			OnCheckedChanged(e);
			if (_settingValue)
				OnBoundValueChanged(EventArgs.Empty);
			else
				DoFinishEditing();
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a check box reads and writes.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Synchronizable |
			SerializationFlags.Enabled | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A missing attribute restores the default that Save leaves out.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);

			ThreeState = XmlUtil.Read(node, "threeState", false);
			string s = XmlUtil.Read(node, "checkState", string.Empty);
			CheckState = s.Length > 0 ? (CheckState)Enum.Parse(typeof(CheckState), s) : CheckState.Unchecked;
			s = XmlUtil.Read(node, "checkAlign", string.Empty);
			CheckAlign = s.Length > 0 ? (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), s) : HorizontalAlignment.Left;
		}

		/// <summary>
		/// Attributes equal to their defaults are left out.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("checkBox");
			SaveCore(writer, SharedAttributes);

			XmlUtil.Write(writer, "threeState", ThreeState, false);
			if (CheckState != CheckState.Unchecked)
			{
				writer.WriteAttributeString("checkState", CheckState.ToString());
			}
			if (CheckAlign != HorizontalAlignment.Left)
			{
				writer.WriteAttributeString("checkAlign", CheckAlign.ToString());
			}
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		private CheckBoxElement CheckElement
		{
			get { return (CheckBoxElement)XInputElement; }
		}
	}
}
