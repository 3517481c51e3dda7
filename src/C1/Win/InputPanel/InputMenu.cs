using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a drop-down menu in the InputPanel control: a button that opens a list of
	/// <see cref="Items"/> (buttons, check boxes, separators, sub-menus), chosen with the mouse or
	/// the keyboard. In the items of another menu it is a sub-menu.
	/// </summary>
	[DefaultEvent("Click")]
	public class InputMenu : InputDropDown
	{
		private InputComponentCollection _items;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputMenu"/> class.
		/// </summary>
		public InputMenu()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new MenuItemElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputMenu;
		}

		#region Items

		/// <summary>
		/// Gets the components shown in the drop-down of the menu.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMenu.Items", "Collection of input components in the drop-down of the menu.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public InputComponentCollection Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Indicates whether the items should be persisted.
		/// </summary>
		protected bool ShouldSerializeItems()
		{
			return _items.Count > 0;
		}

		internal override void CreateItems()
		{
			_items = new InputComponentCollection(this);
		}

		internal override void ClearItems()
		{
			_items.Clear(true);
		}

		internal override InputComponentCollection GetComponents()
		{
			return _items;
		}

		/// <summary>
		/// The elements of the items go in the item list of the drop-down.
		/// </summary>
		internal override ElementList GetElements()
		{
			return MenuElement.DropPanel.GetElements();
		}

		/// <summary>
		/// Returns the types of the items the designer can add to the menu.
		/// </summary>
		internal override NewItemType[] GetNewItemTypes()
		{
			return new NewItemType[]
			{
				NewItemType.InputButton,
				NewItemType.InputCheckBox,
				NewItemType.InputSeparator,
				NewItemType.InputMenu,
			};
		}

		/// <summary>
		/// Once the items changed, the drop-down is laid out again.
		/// </summary>
		internal override void OnItemsChanged()
		{
			MenuElement.DropPanel.SetDirty();
			base.OnItemsChanged();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the text of the menu button.
		/// </summary>
		public override string Text
		{
			get { return MenuElement.Text; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (MenuElement.Text != value)
				{
					MenuElement.Text = value;
					OnCaptionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the image displayed on the menu button.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputMenu.Image", "The image displayed on the menu button.")]
		[DefaultValue(null)]
		[Localizable(true)]
		public Image Image
		{
			get { return MenuElement.BackgroundImage; }
			set { MenuElement.BackgroundImage = value; }
		}

		/// <summary>
		/// Gets the ImageList of the panel, which provides the images for
		/// <see cref="ImageIndex"/> and <see cref="ImageKey"/>.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageList ImageList
		{
			get { return InputPanel != null ? InputPanel.ImageList : null; }
		}

		/// <summary>
		/// Gets or sets the index of the image of the panel's ImageList displayed on the menu
		/// button.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputMenu.ImageIndex", "The index of the image in the ImageList.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[RelatedImageList("ImageList")]
		[TypeConverter(typeof(ImageIndexConverter))]
		[Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(-1)]
		[Localizable(true)]
		public int ImageIndex
		{
			get { return MenuElement.GlyphIndex; }
			set { MenuElement.GlyphIndex = value; }
		}

		/// <summary>
		/// Gets or sets the key of the image of the panel's ImageList displayed on the menu
		/// button.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputMenu.ImageKey", "The image key in the ImageList.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[RelatedImageList("ImageList")]
		[TypeConverter(typeof(ImageKeyConverter))]
		[Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Localizable(true)]
		public string ImageKey
		{
			get { return MenuElement.GlyphName; }
			set { MenuElement.GlyphName = value != null ? value : string.Empty; }
		}

		/// <summary>
		/// Gets or sets the size of the image on the menu button; -1 keeps the image's own width
		/// or height.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputMenu.ImageSize", "The size of the image that will be displayed on the menu button.")]
		[DefaultValue(typeof(Size), "-1, -1")]
		[Localizable(true)]
		public Size ImageSize
		{
			get { return MenuElement.ImageSize; }
			set { MenuElement.ImageSize = value; }
		}

		/// <summary>
		/// Gets or sets the alignment of the image within its area of the menu button.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputMenu.ImageAlign", "The alignment of the image on the menu button.")]
		[DefaultValue(InputImageAlignment.MiddleCenter)]
		[Localizable(true)]
		public InputImageAlignment ImageAlign
		{
			get { return MenuElement.ImageAlignment; }
			set { MenuElement.ImageAlignment = value; }
		}

		/// <summary>
		/// Gets or sets how the image is scaled to fit <see cref="ImageSize"/>.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputMenu.ImageScaling", "Specifies how the image will be scaled to fit within 'ImageSize'.")]
		[DefaultValue(InputImageScaling.Scale)]
		[Localizable(true)]
		public InputImageScaling ImageScaling
		{
			get { return MenuElement.ImageScaling; }
			set { MenuElement.ImageScaling = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the drop-down of the menu is open.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DroppedDown
		{
			get { return MenuElement.IsDroppedDown; }
			set { MenuElement.IsDroppedDown = value; }
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a menu reads and writes.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Synchronizable |
			SerializationFlags.Enabled | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// Reads the attributes (a missing one restores the default that Save leaves out), then
		/// the items from the element children of the node, in document order.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Size));
			string s = XmlUtil.Read(node, "imageSize", "-1, -1");
			ImageSize = (Size)converter.ConvertFromString(null, CultureInfo.InvariantCulture, s);
			s = XmlUtil.Read(node, "imageAlign", string.Empty);
			ImageAlign = s.Length > 0 ? (InputImageAlignment)Enum.Parse(typeof(InputImageAlignment), s) : InputImageAlignment.MiddleCenter;
			s = XmlUtil.Read(node, "imageScaling", string.Empty);
			ImageScaling = s.Length > 0 ? (InputImageScaling)Enum.Parse(typeof(InputImageScaling), s) : InputImageScaling.Scale;
			ImageIndex = XmlUtil.Read(node, "imageIndex", -1);
			ImageKey = XmlUtil.Read(node, "imageKey", string.Empty);
			Image = XmlUtil.ReadImage(node, "image");
			LoadItems(node);
		}

		/// <summary>
		/// Writes the attributes (those equal to their defaults are left out), then the items as
		/// child elements.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			// The node is named after the type, so a split button saves as one.
			writer.WriteStartElement(GetNodeName(GetItemType()));
			SaveCore(writer, SharedAttributes);

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Size));
			string s = converter.ConvertToString(null, CultureInfo.InvariantCulture, ImageSize);
			XmlUtil.Write(writer, "imageSize", s, "-1, -1");
			if (ImageAlign != InputImageAlignment.MiddleCenter)
			{
				writer.WriteAttributeString("imageAlign", ImageAlign.ToString());
			}
			if (ImageScaling != InputImageScaling.Scale)
			{
				writer.WriteAttributeString("imageScaling", ImageScaling.ToString());
			}
			XmlUtil.Write(writer, "imageIndex", ImageIndex, -1);
			XmlUtil.Write(writer, "imageKey", ImageKey, string.Empty);
			XmlUtil.WriteImage(writer, "image", Image);
			SaveItems(writer);
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement (a menu item, or the split button's element).
		/// </summary>
		internal MenuItemElement MenuElement
		{
			get { return (MenuItemElement)XInputElement; }
		}
	}
}
