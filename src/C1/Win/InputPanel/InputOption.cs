using System.ComponentModel;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents an option (an item of text) in the list of an <see cref="InputComboBox"/>. The
	/// options of one combo box are exclusive: selecting one deselects the others.
	/// </summary>
	[DefaultEvent("Click")]
	public class InputOption : InputComponent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputOption"/> class.
		/// </summary>
		public InputOption()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InputOption"/> class with its text.
		/// </summary>
		/// <param name="text">The text of the option.</param>
		public InputOption(string text)
		{
			Text = text;
		}

		internal override void CreateInputElement()
		{
			XInputElement = new ComboItem(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputOption;
		}

		/// <summary>
		/// Gets or sets the text of the option, shown in the list and, when the option is
		/// selected, in the combo box.
		/// </summary>
		public override string Text
		{
			get { return base.Text; }
			set
			{
				base.Text = value;
				// The combo box keeps the texts of its options for autocompletion, so its list is
				// built again.
				InputComboBox combo = Owner as InputComboBox;
				if (combo != null)
				{
					combo.XInputElement.IsItemListValid = false;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the option is the selected option of its
		/// combo box. Selecting it deselects the option selected before.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Selected
		{
			get
			{
				InputComboBox combo = Owner as InputComboBox;
				return combo != null && combo.SelectedOption == this;
			}
			set
			{
				InputComboBox combo = Owner as InputComboBox;
				if (combo != null && value != Selected)
				{
					combo.SelectedOption = value ? this : null;
				}
			}
		}

		/// <summary>
		/// The element created in CreateInputElement: the item of the combo box's list.
		/// </summary>
		internal ComboItem ComboItem
		{
			get { return (ComboItem)XInputElement; }
		}

		/// <summary>
		/// The groups of shared attributes an option reads and writes.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Synchronizable |
			SerializationFlags.Enabled | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// An option keeps only the shared attributes (its text among them).
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);
		}

		/// <summary>
		/// An option keeps only the shared attributes (its text among them).
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("option");
			SaveCore(writer, SharedAttributes);
			writer.WriteEndElement();
		}
	}
}
