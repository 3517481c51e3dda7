using System.ComponentModel;
using System.Xml;

using C1.Framework;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a separator line in the InputPanel control, or between the items of a menu.
	/// While its width is automatic it spans the whole row of the panel.
	/// </summary>
	[DefaultEvent("Click")]
	public class InputSeparator : InputComponent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputSeparator"/> class.
		/// </summary>
		public InputSeparator()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new XInputSeparator(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputSeparator;
		}

		/// <summary>
		/// A separator with an automatic width (-1) spans the whole row between the group
		/// indents, as a group header does.
		/// </summary>
		internal override bool UsesFullWidth
		{
			get { return Width < 0; }
		}

		/// <summary>
		/// Unless an alignment is set, the element's own style keeps its contents' alignment, so
		/// a line of automatic length spreads over the separator's width.
		/// </summary>
		internal override InputContentAlignment NotSetHorizontalAlign
		{
			get { return InputContentAlignment.NotSet; }
		}

		/// <summary>
		/// The line is 1 pixel thick unless ElementHeight is set; in a menu the menu's style sizes it.
		/// </summary>
		protected override int DefaultElementHeight
		{
			get { return Owner is InputMenu ? -1 : 1; }
		}

		/// <summary>
		/// The groups of shared attributes a separator reads and writes; it has no text.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Enabled | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A separator keeps only the shared attributes.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);
		}

		/// <summary>
		/// A separator keeps only the shared attributes.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("separator");
			SaveCore(writer, SharedAttributes);
			writer.WriteEndElement();
		}
	}
}
