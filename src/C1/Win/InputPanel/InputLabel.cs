using System;
using System.ComponentModel;
using System.Drawing.Text;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a label (a line of static text) in the InputPanel control. A mnemonic in its
	/// text gives the focus to the component next to it.
	/// </summary>
	[DefaultEvent("Click")]
	public class InputLabel : AcceleratedItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputLabel"/> class.
		/// </summary>
		public InputLabel()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new InputLabelElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputLabel;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the text of the label.
		/// </summary>
		public override string Text
		{
			get { return LabelElement.Text; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (LabelElement.Text != value)
				{
					LabelElement.Text = value;
					OnCaptionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text wraps to the next line when it does
		/// not fit the width of the label.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputLabel.WordWrap", "Indicates whether the text wraps when it does not fit the label's width.")]
		[DefaultValue(true)]
		public bool WordWrap
		{
			get { return LabelElement.WordWrap; }
			set
			{
				if (LabelElement.WordWrap != value)
				{
					LabelElement.WordWrap = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets how the hot-key prefix (an ampersand in the text) is displayed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputLabel.HotkeyPrefix", "Specifies the type of display for hot-key prefixes in the label text.")]
		[DefaultValue(HotkeyPrefix.Show)]
		public HotkeyPrefix HotkeyPrefix
		{
			get { return LabelElement.Hotkey; }
			set { LabelElement.Hotkey = value; }
		}

		/// <summary>
		/// Gets or sets what follows the label in the panel's flow.
		/// </summary>
		[DefaultValue(BreakType.None)]
		public override BreakType Break
		{
			get { return base.Break; }
			set { base.Break = value; }
		}

		/// <summary>
		/// Gets the break that follows a label when none is set: none, so the label shares its row
		/// with the component it describes.
		/// </summary>
		protected override BreakType DefaultBreakType
		{
			get { return BreakType.None; }
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a label reads and writes: its text, enabled state,
		/// designer settings and visibility.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Synchronizable |
			SerializationFlags.Enabled | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A missing attribute restores the default that Save leaves out.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);

			WordWrap = XmlUtil.Read(node, "wordWrap", true);
			string s = XmlUtil.Read(node, "hotkeyPrefix", string.Empty);
			HotkeyPrefix = s.Length > 0 ? (HotkeyPrefix)Enum.Parse(typeof(HotkeyPrefix), s) : HotkeyPrefix.Show;
		}

		/// <summary>
		/// Attributes equal to their defaults are left out.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("label");
			SaveCore(writer, SharedAttributes);

			XmlUtil.Write(writer, "wordWrap", WordWrap, true);
			if (HotkeyPrefix != HotkeyPrefix.Show)
			{
				writer.WriteAttributeString("hotkeyPrefix", HotkeyPrefix.ToString());
			}
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		private InputLabelElement LabelElement
		{
			get { return (InputLabelElement)XInputElement; }
		}
	}
}
