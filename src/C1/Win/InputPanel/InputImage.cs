using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents an image in the InputPanel control. Bound to data, it shows an image field
	/// (an Image or the bytes of an image file).
	/// </summary>
	[DefaultEvent("Click")]
	public class InputImage : InputComponent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputImage"/> class.
		/// </summary>
		public InputImage()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new InputImageElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputImage;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the image displayed by the component.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputImage.Image", "The image displayed by the component.")]
		[DefaultValue(null)]
		[Localizable(true)]
		public Image Image
		{
			get { return ImageElement.Image; }
			set { ImageElement.Image = value; }
		}

		/// <summary>
		/// Gets or sets the alignment of the image within the component.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputImage.ImageAlign", "The alignment of the image within the component.")]
		[DefaultValue(InputImageAlignment.TopLeft)]
		[Localizable(true)]
		public InputImageAlignment ImageAlign
		{
			get { return ImageElement.Alignment; }
			set { ImageElement.Alignment = value; }
		}

		/// <summary>
		/// Gets or sets how the image is scaled to fit the component.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputImage.ImageScaling", "Specifies how the image is scaled to fit the component.")]
		[DefaultValue(InputImageScaling.Scale)]
		[Localizable(true)]
		public InputImageScaling ImageScaling
		{
			get { return ImageElement.Scaling; }
			set { ImageElement.Scaling = value; }
		}

		/// <summary>
		/// Gets or sets the image as the value bound to data. Reading gives the
		/// <see cref="Image"/>; an assigned byte array is read as an image file, and null or
		/// DBNull clears the image.
		/// </summary>
		[Bindable(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override object BoundValue
		{
			get { return Image; }
			set
			{
				if (value == null || value is DBNull)
				{
					Image = null;
				}
				else if (value is Image)
				{
					Image = (Image)value;
				}
				else
				{
					// The converter reads the bytes of an image file (and skips the OLE header that
					// image columns of some databases carry).
					Image = (Image)new ImageConverter().ConvertFrom(value);
				}
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the value of the <see cref="Image"/> property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputImage.ImageChanged", "Fires when the Image property changes.")]
		public event EventHandler ImageChanged;

		/// <summary>
		/// Occurs when the value of the <see cref="ImageAlign"/> property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputImage.ImageAlignChanged", "Fires when the ImageAlign property changes.")]
		public event EventHandler ImageAlignChanged;

		/// <summary>
		/// Occurs when the value of the <see cref="ImageScaling"/> property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputImage.ImageScalingChanged", "Fires when the ImageScaling property changes.")]
		public event EventHandler ImageScalingChanged;

		/// <summary>
		/// Raises the <see cref="ImageChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnImageChanged(EventArgs e)
		{
			if (ImageChanged != null)
				ImageChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="ImageAlignChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnImageAlignChanged(EventArgs e)
		{
			if (ImageAlignChanged != null)
				ImageAlignChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="ImageScalingChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
		protected virtual void OnImageScalingChanged(EventArgs e)
		{
			if (ImageScalingChanged != null)
				ImageScalingChanged(this, e);
		}

		/// <summary>
		/// Called by the element when its image changed: the element is sized again from the new
		/// image, and the change is reported as a new bound value.
		/// </summary>
		internal void RaiseImageChanged()
		{
			if (IsDisposed)
				return;
			XInputElement.ReapplyTheme();
			UpdateLayout();
			OnImageChanged(EventArgs.Empty);
			OnBoundValueChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Called by the element when the image alignment changed.
		/// </summary>
		internal void RaiseImageAlignChanged()
		{
			if (!IsDisposed)
				OnImageAlignChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Called by the element when the image scaling changed.
		/// </summary>
		internal void RaiseImageScalingChanged()
		{
			if (!IsDisposed)
				OnImageScalingChanged(EventArgs.Empty);
		}

		#endregion

		#region Serialization

		/// <summary>
		/// The groups of shared attributes an image reads and writes; it has no text.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Enabled |
			SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// A missing attribute restores the default that Save leaves out.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);

			string s = XmlUtil.Read(node, "imageAlign", string.Empty);
			ImageAlign = s.Length > 0 ? (InputImageAlignment)Enum.Parse(typeof(InputImageAlignment), s) : InputImageAlignment.TopLeft;
			s = XmlUtil.Read(node, "imageScaling", string.Empty);
			ImageScaling = s.Length > 0 ? (InputImageScaling)Enum.Parse(typeof(InputImageScaling), s) : InputImageScaling.Scale;
			// The image is read last, so that it is laid out with its alignment and scaling.
			Image = XmlUtil.ReadImage(node, "image");
		}

		/// <summary>
		/// Attributes equal to their defaults are left out.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("image");
			SaveCore(writer, SharedAttributes);

			if (ImageAlign != InputImageAlignment.TopLeft)
			{
				writer.WriteAttributeString("imageAlign", ImageAlign.ToString());
			}
			if (ImageScaling != InputImageScaling.Scale)
			{
				writer.WriteAttributeString("imageScaling", ImageScaling.ToString());
			}
			XmlUtil.WriteImage(writer, "image", Image);
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		private InputImageElement ImageElement
		{
			get { return (InputImageElement)XInputElement; }
		}
	}
}
