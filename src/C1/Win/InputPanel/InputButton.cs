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
	/// Represents a push button in the InputPanel control, or a command item in the drop-down of
	/// a menu. With <see cref="CheckOnClick"/> it is a toggle button that keeps its
	/// <see cref="Checked"/> state.
	/// </summary>
	[DefaultEvent("Click")]
	public class InputButton : AcceleratedItem
	{
		private DialogResult _dialogResult = DialogResult.None;

		/// <summary>
		/// Initializes a new instance of the <see cref="InputButton"/> class.
		/// </summary>
		public InputButton()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new ButtonItem(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputButton;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the text of the button.
		/// </summary>
		public override string Text
		{
			get { return ButtonElement.Caption; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (ButtonElement.Caption != value)
				{
					ButtonElement.Caption = value;
					OnCaptionChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the result that a click on the button gives the form that holds the
		/// panel.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputButton.DialogResult", "The dialog result produced in a modal form by clicking the button.")]
		[DefaultValue(DialogResult.None)]
		public DialogResult DialogResult
		{
			get { return _dialogResult; }
			set { _dialogResult = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether a click toggles the <see cref="Checked"/>
		/// state of the button.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputButton.CheckOnClick", "Indicates whether a click toggles the checked state of the button.")]
		[DefaultValue(false)]
		public bool CheckOnClick
		{
			get { return ButtonElement.IsToggled; }
			set
			{
				if (ButtonElement.IsToggled != value)
				{
					ButtonElement.IsToggled = value;
					XInputElement.Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a toggle button is checked (shown pressed).
		/// Outside <see cref="CheckOnClick"/> mode it reports whether the button is being pressed.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputButton.Checked", "Indicates whether the toggle button is checked.")]
		[DefaultValue(false)]
		public bool Checked
		{
			get { return ButtonElement.IsChecked; }
			set { ButtonElement.IsChecked = value; }
		}

		/// <summary>
		/// Gets or sets the image displayed on the button.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputButton.Image", "The image displayed on the button.")]
		[DefaultValue(null)]
		[Localizable(true)]
		public Image Image
		{
			get { return ButtonElement.ButtonImage; }
			set { ButtonElement.ButtonImage = value; }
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
		/// Gets or sets the index of the image of the panel's ImageList displayed on the button.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputButton.ImageIndex", "The index of the image in the ImageList.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[RelatedImageList("ImageList")]
		[TypeConverter(typeof(ImageIndexConverter))]
		[Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(-1)]
		[Localizable(true)]
		public int ImageIndex
		{
			get { return ButtonElement.ImageIndex; }
			set { ButtonElement.ImageIndex = value; }
		}

		/// <summary>
		/// Gets or sets the key of the image of the panel's ImageList displayed on the button.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputButton.ImageKey", "The image key in the ImageList.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[RelatedImageList("ImageList")]
		[TypeConverter(typeof(ImageKeyConverter))]
		[Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Localizable(true)]
		public string ImageKey
		{
			get { return ButtonElement.ButtonText; }
			set { ButtonElement.ButtonText = value != null ? value : string.Empty; }
		}

		/// <summary>
		/// Gets or sets the size of the image on the button; -1 keeps the image's own width or
		/// height.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputButton.ImageSize", "The size of the image that will be displayed on the button.")]
		[DefaultValue(typeof(Size), "-1, -1")]
		[Localizable(true)]
		public Size ImageSize
		{
			get { return ButtonElement.ImageSize; }
			set { ButtonElement.ImageSize = value; }
		}

		/// <summary>
		/// Gets or sets the alignment of the image within its area of the button.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputButton.ImageAlign", "The alignment of the image on the button.")]
		[DefaultValue(InputImageAlignment.MiddleCenter)]
		[Localizable(true)]
		public InputImageAlignment ImageAlign
		{
			get { return ButtonElement.ImageAlignment; }
			set { ButtonElement.ImageAlignment = value; }
		}

		/// <summary>
		/// Gets or sets how the image is scaled to fit <see cref="ImageSize"/>.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputButton.ImageScaling", "Specifies how the image will be scaled to fit within 'ImageSize'.")]
		[DefaultValue(InputImageScaling.Scale)]
		[Localizable(true)]
		public InputImageScaling ImageScaling
		{
			get { return ButtonElement.ImageScaling; }
			set { ButtonElement.ImageScaling = value; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the <see cref="Checked"/> state of the button changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputButton.CheckedChanged", "Fires when the Checked property changes.")]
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
		/// Called by the inner button of the element when the checked (or, outside toggle mode,
		/// the pressed) state changed.
		/// </summary>
		internal void RaiseCheckedChanged()
		{
			if (!IsDisposed)
				OnCheckedChanged(EventArgs.Empty);
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a button reads and writes.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Synchronizable |
			SerializationFlags.Enabled | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A missing attribute restores the default that Save leaves out.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);

			string s = XmlUtil.Read(node, "dialogResult", string.Empty);
			DialogResult = s.Length > 0 ? (DialogResult)Enum.Parse(typeof(DialogResult), s) : DialogResult.None;
			// The toggle mode is set first: outside it the checked state is not kept.
			CheckOnClick = XmlUtil.Read(node, "checkOnClick", false);
			Checked = XmlUtil.Read(node, "checked", false);

			TypeConverter converter = TypeDescriptor.GetConverter(typeof(Size));
			s = XmlUtil.Read(node, "imageSize", "-1, -1");
			ImageSize = (Size)converter.ConvertFromString(null, CultureInfo.InvariantCulture, s);
			s = XmlUtil.Read(node, "imageAlign", string.Empty);
			ImageAlign = s.Length > 0 ? (InputImageAlignment)Enum.Parse(typeof(InputImageAlignment), s) : InputImageAlignment.MiddleCenter;
			s = XmlUtil.Read(node, "imageScaling", string.Empty);
			ImageScaling = s.Length > 0 ? (InputImageScaling)Enum.Parse(typeof(InputImageScaling), s) : InputImageScaling.Scale;
			ImageIndex = XmlUtil.Read(node, "imageIndex", -1);
			ImageKey = XmlUtil.Read(node, "imageKey", string.Empty);
			Image = XmlUtil.ReadImage(node, "image");
		}

		/// <summary>
		/// Attributes equal to their defaults are left out.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("button");
			SaveCore(writer, SharedAttributes);

			if (DialogResult != DialogResult.None)
			{
				writer.WriteAttributeString("dialogResult", DialogResult.ToString());
			}
			XmlUtil.Write(writer, "checkOnClick", CheckOnClick, false);
			if (CheckOnClick)
			{
				XmlUtil.Write(writer, "checked", Checked, false);
			}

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
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		private ButtonItem ButtonElement
		{
			get { return (ButtonItem)XInputElement; }
		}
	}
}
