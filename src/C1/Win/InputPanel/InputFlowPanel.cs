using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a layout panel in the InputPanel control that places its <see cref="InputLayoutPanelBase.Items"/>
	/// one after another in rows, wrapping to the next row when the width is used up. With the
	/// automatic width (-1) it takes the width left in the panel's row.
	/// </summary>
	public class InputFlowPanel : InputLayoutPanelBase
	{
		private Size _childSpacing = new Size(4, 2);

		/// <summary>
		/// Initializes a new instance of the <see cref="InputFlowPanel"/> class.
		/// </summary>
		public InputFlowPanel()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new InputFlowPanelElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputFlowPanel;
		}

		/// <summary>
		/// Gets or sets the spacing between the items, horizontally and between rows.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputFlowPanel.ChildSpacing", "The spacing between the items of the panel.")]
		[DefaultValue(typeof(Size), "4, 2")]
		[Localizable(true)]
		public Size ChildSpacing
		{
			get { return _childSpacing; }
			set
			{
				if (_childSpacing != value)
				{
					_childSpacing = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// The element places the elements of the items itself (<see cref="OnItemsChanged"/>).
		/// </summary>
		internal override ElementList GetElements()
		{
			return null;
		}

		/// <summary>
		/// The element takes the items again, in collection order, before the panel is laid out
		/// again.
		/// </summary>
		internal override void OnItemsChanged()
		{
			((InputFlowPanelElement)XInputElement).RefreshItems();
			base.OnItemsChanged();
		}

		/// <summary>
		/// The groups of shared attributes a flow panel reads and writes; it has no text.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Enabled |
			SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// Reads the attributes (a missing one restores the default that Save leaves out), then
		/// the items from the child elements.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Size));
			string s = XmlUtil.Read(node, "childSpacing", "4, 2");
			ChildSpacing = (Size)converter.ConvertFromString(null, CultureInfo.InvariantCulture, s);
			LoadItems(node);
		}

		/// <summary>
		/// Writes the attributes, then the items as child elements.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("flowPanel");
			SaveCore(writer, SharedAttributes);
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Size));
			string s = converter.ConvertToString(null, CultureInfo.InvariantCulture, ChildSpacing);
			XmlUtil.Write(writer, "childSpacing", s, "4, 2");
			SaveItems(writer);
			writer.WriteEndElement();
		}
	}
}
