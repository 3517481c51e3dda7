using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a radio button in the InputPanel control. The radio buttons of one collection
	/// (the panel's items, or the items of a layout panel or menu) that have the same
	/// <see cref="GroupName"/> form a group in which at most one is checked: checking one, by
	/// mouse, keys or code, unchecks the others.
	/// </summary>
	[DefaultEvent("CheckedChanged")]
	public class InputRadioButton : AcceleratedItem
	{
		/// <summary>
		/// The radio buttons of the group, in collection order, while it is in use.
		/// </summary>
		private List<InputRadioButton> _groupList;

		/// <summary>
		/// The checked state last reported through <see cref="CheckedChanged"/>.
		/// </summary>
		private bool _reportedChecked;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputRadioButton"/> class.
		/// </summary>
		public InputRadioButton()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new XInputRadioButton(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputRadioButton;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the caption of the radio button.
		/// </summary>
		public override string Text
		{
			get { return RadioElement.Text; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (RadioElement.Text != value)
				{
					RadioElement.Text = value;
					OnCaptionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the radio button is checked. Checking it
		/// unchecks the other radio buttons of its group.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputRadioButton.Checked", "Indicates whether the radio button is checked.")]
		[DefaultValue(false)]
		[Bindable(true)]
		public bool Checked
		{
			get { return RadioElement.Checked; }
			set
			{
				if (RadioElement.Checked != value)
				{
					RadioElement.Checked = value;
					RaiseCheckedChangedEvent(false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the group of the radio button; the radio buttons of one
		/// collection with the same group name are mutually exclusive.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputRadioButton.GroupName", "The name of the group of mutually exclusive radio buttons.")]
		[DefaultValue("")]
		public string GroupName
		{
			get { return RadioElement.GroupName; }
			set
			{
				RadioElement.GroupName = value;
				ResetGroupList();
			}
		}

		/// <summary>
		/// Gets or sets where the radio mark sits beside the caption: on the left, on the right,
		/// or above it (Center).
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputRadioButton.CheckAlign", "The position of the radio mark relative to its caption.")]
		[DefaultValue(HorizontalAlignment.Left)]
		[Localizable(true)]
		public HorizontalAlignment CheckAlign
		{
			get { return RadioElement.TextAlignment; }
			set
			{
				if (RadioElement.TextAlignment != value)
				{
					RadioElement.TextAlignment = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the checked state as the value bound to data; null or DBNull unchecks
		/// the radio button.
		/// </summary>
		[Bindable(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object BoundValue
		{
			get { return Checked; }
			set
			{
				Checked = value != null && !(value is DBNull) &&
					Convert.ToBoolean(value, System.Globalization.CultureInfo.CurrentCulture);
			}
		}

		#endregion

		#region Group

		/// <summary>
		/// Gets the radio buttons of this button's group, in collection order (built by
		/// <see cref="EnsureGroupList"/>).
		/// </summary>
		internal List<InputRadioButton> GroupList
		{
			get
			{
				if (_groupList == null)
				{
					EnsureGroupList();
				}
				return _groupList;
			}
		}

		/// <summary>
		/// Gets the position of this radio button in its <see cref="GroupList"/>.
		/// </summary>
		internal int GroupIndex
		{
			get { return GroupList.IndexOf(this); }
		}

		/// <summary>
		/// Builds the list of the group from the current state: the radio buttons of this
		/// button's collection with the same group name (only this button while it is in no
		/// collection).
		/// </summary>
		internal void EnsureGroupList()
		{
			List<InputRadioButton> list = new List<InputRadioButton>();
			InputComponentCollection collection = Collection;
			if (collection == null)
			{
				list.Add(this);
			}
			else
			{
				string groupName = GroupName;
				for (int i = 0; i < collection.Count; i++)
				{
					InputRadioButton radio = collection[i] as InputRadioButton;
					if (radio != null && radio.GroupName == groupName)
					{
						list.Add(radio);
					}
				}
			}
			_groupList = list;
		}

		/// <summary>
		/// Drops the group list once it has been used.
		/// </summary>
		internal void ResetGroupList()
		{
			_groupList = null;
		}

		/// <summary>
		/// Called for each radio button of the group after one of them was checked: a button
		/// whose state changed (the one unchecked, and the one checked) reports it through
		/// <see cref="CheckedChanged"/> and as a new bound value.
		/// </summary>
		internal void InitValue()
		{
			if (!IsDisposed && Checked != _reportedChecked)
			{
				_reportedChecked = Checked;
				OnCheckedChanged(EventArgs.Empty);
				OnBoundValueChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Reports a change of the checked state through <see cref="CheckedChanged"/> (when it
		/// was not reported yet). With <paramref name="commit"/>, for a change the user made, the
		/// new state is committed to the bound data.
		/// </summary>
		internal void RaiseCheckedChangedEvent(bool commit)
		{
			if (IsDisposed)
			{
				return;
			}
			if (Checked != _reportedChecked)
			{
				_reportedChecked = Checked;
				OnCheckedChanged(EventArgs.Empty);
				if (!commit)
				{
					OnBoundValueChanged(EventArgs.Empty);
				}
			}
			if (commit)
			{
				DoFinishEditing();
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the <see cref="Checked"/> state of the radio button changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputRadioButton.CheckedChanged", "Fires when the Checked property changes.")]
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

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a radio button reads and writes.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Synchronizable |
			SerializationFlags.Enabled | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A missing attribute restores the default that Save leaves out. The group name is read
		/// before the checked state, so that checking unchecks the right group.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);

			GroupName = XmlUtil.Read(node, "groupName", string.Empty);
			string s = XmlUtil.Read(node, "checkAlign", string.Empty);
			CheckAlign = s.Length > 0 ? (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), s) : HorizontalAlignment.Left;
			Checked = XmlUtil.Read(node, "checked", false);
		}

		/// <summary>
		/// Attributes equal to their defaults are left out.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("radioButton");
			SaveCore(writer, SharedAttributes);

			XmlUtil.Write(writer, "groupName", GroupName, string.Empty);
			if (CheckAlign != HorizontalAlignment.Left)
			{
				writer.WriteAttributeString("checkAlign", CheckAlign.ToString());
			}
			XmlUtil.Write(writer, "checked", Checked, false);
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		private XInputRadioButton RadioElement
		{
			get { return (XInputRadioButton)XInputElement; }
		}
	}
}
