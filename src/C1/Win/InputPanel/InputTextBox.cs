using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a single-line text box in the InputPanel control. Typing changes the text;
	/// Enter validates and commits it, Escape restores the text last committed.
	/// </summary>
	[DefaultEvent("TextChanged")]
	public class InputTextBox : InputComponent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputTextBox"/> class.
		/// </summary>
		public InputTextBox()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new InputTextBoxElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputTextBox;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the text of the text box. Text assigned here is committed at once: it
		/// becomes the text that Escape restores.
		/// </summary>
		public override string Text
		{
			get { return TextElement.HostedTextBox.Text; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (TextElement.HostedTextBox.Text != value)
				{
					TextElement.SetTextSilently(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text can be changed by the user.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputTextBox.ReadOnly", "Indicates whether the contents of the component can be changed.")]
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
		/// Gets or sets how the text is aligned in the text box.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputTextBox.TextAlign", "Gets or sets how text is aligned in the InputTextBox.")]
		[DefaultValue(HorizontalAlignment.Left)]
		[Localizable(true)]
		public HorizontalAlignment TextAlign
		{
			get { return TextElement.TextAlignment; }
			set { TextElement.TextAlignment = value; }
		}

		/// <summary>
		/// Gets or sets the text shown, greyed, while the text box is empty.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputTextBox.CueBanner", "The text shown while the text box is empty.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string CueBanner
		{
			get { return TextElement.InitialText; }
			set { TextElement.InitialText = value; }
		}

		/// <summary>
		/// Gets or sets the selection made when the text box receives the focus.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputTextBox.InitialSelection", "The selection position when a control receives input focus.")]
		[DefaultValue(InitialSelection.SelectAll)]
		public InitialSelection InitialSelection
		{
			get { return TextElement.InitialSelectionMode; }
			set { TextElement.InitialSelectionMode = value; }
		}

		/// <summary>
		/// Gets or sets the maximum number of characters the user can type.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputTextBox.MaxLength", "The maximum number of characters that can be entered.")]
		[DefaultValue(250)]
		public int MaxLength
		{
			get { return TextElement.HostedTextBox.MaxLength; }
			set { TextElement.HostedTextBox.MaxLength = value; }
		}

		/// <summary>
		/// Gets the text box control that edits the text, for advanced use.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TextBox TextBox
		{
			get { return TextElement.HostedTextBox; }
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Gets the default width of the text box.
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
		/// The text box control takes the keyboard input of the component.
		/// </summary>
		internal override Control HostedControl
		{
			get { return TextElement.HostedTextBox; }
		}

		/// <summary>
		/// The text box is read-only when the component or the panel is.
		/// </summary>
		internal override void ApplyReadOnly()
		{
			TextElement.ReadOnly = EffectiveReadOnly;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a text box reads and writes.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Synchronizable |
			SerializationFlags.Enabled | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A missing attribute restores the default that Save leaves out.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);
			LoadTextBoxSettings(node);
		}

		/// <summary>
		/// Attributes equal to their defaults are left out.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("textBox");
			SaveCore(writer, SharedAttributes);
			SaveTextBoxSettings(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the text box settings, which the numeric box keeps as well.
		/// </summary>
		internal void LoadTextBoxSettings(XmlNode node)
		{
			ReadOnly = XmlUtil.Read(node, "readOnly", false);
			string s = XmlUtil.Read(node, "textAlign", string.Empty);
			TextAlign = s.Length > 0 ? (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), s) : HorizontalAlignment.Left;
			CueBanner = XmlUtil.Read(node, "cueBanner", string.Empty);
			s = XmlUtil.Read(node, "initialSelection", string.Empty);
			InitialSelection = s.Length > 0 ? (InitialSelection)Enum.Parse(typeof(InitialSelection), s) : InitialSelection.SelectAll;
			MaxLength = XmlUtil.Read(node, "maxLength", 250);
		}

		/// <summary>
		/// Writes the text box settings, which the numeric box keeps as well.
		/// </summary>
		internal void SaveTextBoxSettings(XmlWriter writer)
		{
			XmlUtil.Write(writer, "readOnly", ReadOnly, false);
			if (TextAlign != HorizontalAlignment.Left)
			{
				writer.WriteAttributeString("textAlign", TextAlign.ToString());
			}
			XmlUtil.Write(writer, "cueBanner", CueBanner, string.Empty);
			if (InitialSelection != InitialSelection.SelectAll)
			{
				writer.WriteAttributeString("initialSelection", InitialSelection.ToString());
			}
			XmlUtil.Write(writer, "maxLength", MaxLength, 250);
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		internal InputTextBoxElement TextElement
		{
			get { return (InputTextBoxElement)XInputElement; }
		}
	}
}
