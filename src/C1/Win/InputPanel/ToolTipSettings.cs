using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Xml;

using C1.Framework;
using C1.Win.SuperTooltip;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a set of settings of the tooltip.
	/// </summary>
	[TypeConverter(typeof(C1.Win.InputPanel.Design.GenericExpandableConverter))]
	public class ToolTipSettings
	{
		#region Fields (internal)

		C1SuperTooltipBase tooltip;
		System.Drawing.Font defaultFont;
		ToolTipGradient defaultGradient = ToolTipGradient.Blue;
		System.Drawing.Color defaultBorderColor = Color.Gray;
		System.Drawing.Color defaultForeColor = SystemColors.InfoText;
		System.Drawing.Color defaultBackColor = SystemColors.Info;
		bool defaultBorder = true;

		private bool useShadow = true;
		private bool useRoundedCorners = true;
		private bool useFading = true;

		private bool isBackgroundGradientSet;
		private bool isBorderSet;
		private bool isShadowSet;
		private bool isRoundedCornersSet;
		private bool isUseFadingSet;
		#endregion

		#region Constructor

		/// <summary>
		/// The tooltip is owned by the caller and shared; every property here reads and writes it
		/// directly, so these settings keep no copy of their own except the defaults and the "was
		/// set" flags. The font passed in becomes the fallback for ResetFont and must not be null,
		/// because ShouldSerializeFont calls Equals on it.
		/// </summary>
		internal ToolTipSettings(C1SuperTooltipBase tooltip, System.Drawing.Font font)
		{
			this.tooltip = tooltip;

			this.defaultFont = font;

			// tooltip settings
			this.tooltip.AutomaticDelay = 500;
			this.tooltip.AutoPopDelay = 5000;
			this.tooltip.BorderColor = defaultBorderColor;
			this.tooltip.BackgroundGradient = defaultGradient;

			this.tooltip.Font = font;
		}

		#endregion

		#region To/from XML

		/// <summary>
		/// Reads the settings from the specified XML node.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Load(XmlNode node)
		{
			// Keep this order. InitialDelay and ReshowDelay defaults are derived from
			// AutomaticDelay, so they must be read after it.
			this.Active = C1.Framework.XmlUtil.Read(node, "active", true);
			this.AutomaticDelay = C1.Framework.XmlUtil.Read(node, "automaticDelay", 500);
			// Must come after AutomaticDelay, because setting AutomaticDelay resets AutoPopDelay
			// to 5000 and would discard a value read earlier.
			this.AutoPopDelay = C1.Framework.XmlUtil.Read(node, "autoPopDelay", 5000);
			this.ShowAlways = C1.Framework.XmlUtil.Read(node, "showAlways", false);
			// A missing attribute means the value followed AutomaticDelay when it was saved, so it
			// is reset rather than given a fixed number. int.Parse throws on text that is not an
			// integer.
			string strVal = C1.Framework.XmlUtil.Read(node, "initialDelay", string.Empty);

			if (strVal.Length > 0)
				this.InitialDelay = int.Parse(strVal);
			else
				this.ResetInitialDelay();

			// A missing attribute resets ReshowDelay to a fifth of AutomaticDelay, for example 500
			// gives 100.
			strVal = C1.Framework.XmlUtil.Read(node, "reshowDelay", string.Empty);

			if (strVal.Length > 0)
				this.ReshowDelay = int.Parse(strVal);
			else
				this.ResetReshowDelay();

			strVal = C1.Framework.XmlUtil.Read(node, "backgroundGradient", string.Empty);
			if (strVal.Length > 0)
				this.BackgroundGradient = (ToolTipGradient)Enum.Parse(typeof(ToolTipGradient), strVal);
			else
				this.ResetBackgroundGradient();

			// The hex form is preferred; the decimal "backColor" attribute is still accepted when
			// it is absent. A hex ARGB parsed into int wraps to a negative value, for example
			// "FFFFFFFF" gives -1, which FromArgb turns back into opaque white.
			strVal = C1.Framework.XmlUtil.Read(node, "backColor0x", string.Empty);
			if (strVal.Length > 0)
				this.BackColor = System.Drawing.Color.FromArgb(int.Parse(strVal, NumberStyles.AllowHexSpecifier));
			else
			{
				strVal = C1.Framework.XmlUtil.Read(node, "backColor", string.Empty);
				if (strVal.Length > 0)
					this.BackColor = System.Drawing.Color.FromArgb(int.Parse(strVal));
				else
					this.ResetBackColor();
			}

			strVal = C1.Framework.XmlUtil.Read(node, "foreColor0x", string.Empty);
			if (strVal.Length > 0)
				this.ForeColor = Color.FromArgb(int.Parse(strVal, NumberStyles.AllowHexSpecifier));
			else
			{
				strVal = C1.Framework.XmlUtil.Read(node, "foreColor", string.Empty);
				if (strVal.Length > 0)
					this.ForeColor = Color.FromArgb(int.Parse(strVal));
				else
					this.ResetForeColor();
			}

			// The invariant culture matches Save, so a font string written under one culture
			// parses under another.
			strVal = C1.Framework.XmlUtil.Read(node, "font", string.Empty);
			if (strVal.Length > 0)
			{
				TypeConverter converter = TypeDescriptor.GetConverter(typeof(System.Drawing.Font));

				this.Font = (Font)converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, strVal);
			}
			else
				this.ResetFont();

			// These flag-backed booleans are read as raw attributes so that absence can be told
			// apart from an explicit value. Absence resets the flag, so the tooltip keeps
			// following the ambient default. bool.Parse accepts only "True" or "False", ignoring
			// case, and throws on anything else.
			XmlAttribute attribute = node.Attributes["shadow"];
			if (attribute != null)
				this.Shadow = bool.Parse(attribute.Value);
			else
				this.ResetShadow();

			attribute = node.Attributes["border"];
			if (attribute != null)
				this.Border = bool.Parse(attribute.Value);
			else
				this.ResetBorder();

			strVal = C1.Framework.XmlUtil.Read(node, "borderColor0x", string.Empty);
			if (strVal.Length > 0)
				this.BorderColor = Color.FromArgb(int.Parse(strVal, NumberStyles.AllowHexSpecifier));
			else
			{
				strVal = C1.Framework.XmlUtil.Read(node, "borderColor", string.Empty);
				if (strVal.Length > 0)
					this.BorderColor = Color.FromArgb(int.Parse(strVal));
				else
					this.ResetBorderColor();
			}

			// Unlike the other settings, there is no reset path here: a missing attribute leaves
			// whatever ReadImage returns for it.
			this.BackgroundImage = C1.Framework.XmlUtil.ReadImage(node, "backgroundImage");

			strVal = C1.Framework.XmlUtil.Read(node, "backgroundImageLayout", string.Empty);
			if (strVal.Length > 0)
				this.BackgroundImageLayout = (InputImageLayout)Enum.Parse(typeof(InputImageLayout), strVal);
			else
				this.BackgroundImageLayout = InputImageLayout.TileStretch;

			this.IsBalloon = C1.Framework.XmlUtil.Read(node, "isBalloon", false);

			attribute = node.Attributes["roundedCorners"];
			if (attribute != null)
				this.RoundedCorners = bool.Parse(attribute.Value);
			else
				this.ResetRoundedCorners();

			this.StripAmpersands = C1.Framework.XmlUtil.Read(node, "stripAmpersands", false);

			attribute = node.Attributes["useFading"];
			if (attribute != null)
				this.UseFading = bool.Parse(attribute.Value);
			else
				this.ResetUseFading();

			this.Opacity = C1.Framework.XmlUtil.Read(node, "opacity", 1.0);
			this.HitTestVisible = C1.Framework.XmlUtil.Read(node, "hitTestVisible", false);
			this.MaximumWidth = C1.Framework.XmlUtil.Read(node, "maximumWidth", 0);

			// Images
			this.Images.Clear();
			// The node parameter is reused from here on and now points at the images child, or is
			// null if there is none.
			node = node.SelectSingleNode("images");
			if (node != null)
			{
				foreach (XmlNode child in node.ChildNodes)
				{
					// Whitespace and comment nodes are skipped.
					if (child.NodeType != XmlNodeType.Element)
						continue;

					ImageEntry imageEntry = new ImageEntry();

					imageEntry.Key = C1.Framework.XmlUtil.Read(child, "key", string.Empty);
					imageEntry.Image = C1.Framework.XmlUtil.ReadImage(child, "image");

					// Entries without a key or an image are dropped, mirroring the filter in Save.
					if (imageEntry.Key.Length > 0 && imageEntry.Image != null)
						this.Images.Add(imageEntry);
				}
			}
		}

		/// <summary>
		/// Writes the settings to the specified XML writer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Save(System.Xml.XmlWriter writer)
		{
			// Values equal to their defaults are left out so that Load restores them through the
			// matching Reset methods. Both methods must agree on the attribute names and defaults.
			writer.WriteStartElement("toolTipSettings");

			C1.Framework.XmlUtil.Write(writer, "active", this.Active, true);
			C1.Framework.XmlUtil.Write(writer, "automaticDelay", this.AutomaticDelay, 500);
			C1.Framework.XmlUtil.Write(writer, "autoPopDelay", this.AutoPopDelay, 5000);
			C1.Framework.XmlUtil.Write(writer, "showAlways", this.ShowAlways, false);

			// InitialDelay is omitted when it equals AutomaticDelay, which is its derived default.
			if (this.ShouldSerializeInitialDelay())
				writer.WriteAttributeString("initialDelay", this.InitialDelay.ToString());
			if (this.ShouldSerializeReshowDelay())
				writer.WriteAttributeString("reshowDelay", this.ReshowDelay.ToString());
			if (this.ShouldSerializeBackgroundGradient())
				writer.WriteAttributeString("backgroundGradient", this.BackgroundGradient.ToString());
			// Colors are written as eight hex digits of ARGB, for example opaque white is
			// "FFFFFFFF".
			if (this.ShouldSerializeBackColor())
				writer.WriteAttributeString("backColor0x", this.BackColor.ToArgb().ToString("X8"));

			if (this.ShouldSerializeForeColor())
				writer.WriteAttributeString("foreColor0x", this.ForeColor.ToArgb().ToString("X8"));
			if (this.ShouldSerializeFont())
			{
				string strFont = TypeDescriptor.GetConverter(typeof(Font)).ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, this.Font);

				writer.WriteAttributeString("font", strFont);
			}

			// These four follow the "was set" flags, not a comparison with the default, so an
			// explicit value equal to the default is still written and survives a change to the
			// ambient default.
			if (this.ShouldSerializeShadow())
				writer.WriteAttributeString("shadow", this.Shadow.ToString());
			if (this.ShouldSerializeBorder())
				writer.WriteAttributeString("border", this.Border.ToString());
			if (this.ShouldSerializeBorderColor())
				writer.WriteAttributeString("borderColor0x", this.BorderColor.ToArgb().ToString("X8"));

			if (this.BackgroundImage != null)
				C1.Framework.XmlUtil.WriteImage(writer, "backgroundImage", this.BackgroundImage);
			if (this.BackgroundImageLayout != InputImageLayout.TileStretch)
				writer.WriteAttributeString("backgroundImageLayout", this.BackgroundImageLayout.ToString());

			C1.Framework.XmlUtil.Write(writer, "isBalloon", this.IsBalloon, false);

			if (this.ShouldSerializeRoundedCorners())
				writer.WriteAttributeString("roundedCorners", this.RoundedCorners.ToString());

			C1.Framework.XmlUtil.Write(writer, "stripAmpersands", this.StripAmpersands, false);

			if (this.ShouldSerializeUseFading())
				writer.WriteAttributeString("useFading", this.UseFading.ToString());

			C1.Framework.XmlUtil.Write(writer, "opacity", this.Opacity, 1.0);
			C1.Framework.XmlUtil.Write(writer, "hitTestVisible", this.HitTestVisible, false);
			C1.Framework.XmlUtil.Write(writer, "maximumWidth", this.MaximumWidth, 0);

			// Images
			if (this.Images.Count > 0)
			{
				writer.WriteStartElement("images");

				foreach (ImageEntry entry in this.Images)
				{
					if (string.IsNullOrEmpty(entry.Key) || entry.Image == null)
						continue;

					writer.WriteStartElement("imageEntry");
					writer.WriteAttributeString("key", entry.Key);
					C1.Framework.XmlUtil.WriteImage(writer, "image", entry.Image);
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

		}

		#endregion

		#region ' internal property handling  '

		internal System.Drawing.Font OriginalFont
		{
			get
			{
				return this.defaultFont;
			}
			// A new default reaches the tooltip only while the font still equals the old default.
			// A font the user chose is kept.
			set
			{
				if (!this.ShouldSerializeFont())
					this.tooltip.Font = value;

				this.defaultFont = value;
			}
		}

		internal ToolTipGradient DefaultBackgroundGradient
		{
			get
			{
				return this.defaultGradient;
			}
			// Ambient defaults are pushed to the tooltip only while the user has not set the
			// value. The stored default is always updated so that a later Reset uses it.
			set
			{
				if (!this.isBackgroundGradientSet)
					this.tooltip.BackgroundGradient = value;

				this.defaultGradient = value;
			}
		}

		internal System.Drawing.Color DefaultBackColor
		{
			get
			{
				return this.defaultBackColor;
			}
			set
			{
				// The comparison is by value, so a user color equal to the old default is treated
				// as not set and is replaced.
				if (!this.ShouldSerializeBackColor())
					this.tooltip.BackColor = value;

				this.defaultBackColor = value;
			}
		}

		internal void ResetDefaultBackColor()
		{
			this.DefaultBackColor = SystemColors.Info;
		}

		internal System.Drawing.Color DefaultForeColor
		{
			get
			{
				return this.defaultForeColor;
			}
			set
			{
				if (!this.ShouldSerializeForeColor())
					this.tooltip.ForeColor = value;

				this.defaultForeColor = value;
			}
		}

		internal void ResetDefaultForeColor()
		{
			this.DefaultForeColor = SystemColors.InfoText;
		}

		internal System.Drawing.Color DefaultBorderColor
		{
			get
			{
				return this.defaultBorderColor;
			}
			set
			{
				if (!this.ShouldSerializeBorderColor())
					this.tooltip.BorderColor = value;

				this.defaultBorderColor = value;
			}
		}

		internal void ResetDefaultBorderColor()
		{
			this.DefaultBorderColor = Color.Gray;
		}

		internal bool DefaultBorder
		{
			get
			{
				return this.defaultBorder;
			}
			set
			{
				if (!this.isBorderSet)
					this.tooltip.Border = value;

				this.defaultBorder = value;
			}
		}

		internal void ResetDefaultBorder()
		{
			this.DefaultBorder = true;
		}

		/// <summary>
		/// The field holds the ambient default, not the current tooltip value; ResetShadow copies
		/// it back to the tooltip.
		/// </summary>
		internal bool DefaultShadow
		{
			get
			{
				return this.useShadow;
			}
			set
			{
				if (!this.isShadowSet)
					this.tooltip.Shadow = value;

				this.useShadow = value;
			}
		}

		internal void ResetDefaultShadow()
		{
			this.DefaultShadow = true;
		}

		internal bool DefaultRoundedCorners
		{
			get
			{
				return this.useRoundedCorners;
			}
			set
			{
				if (!this.isRoundedCornersSet)
					this.tooltip.RoundedCorners = value;

				this.useRoundedCorners = value;
			}
		}

		internal void ResetDefaultRoundedCorners()
		{
			this.DefaultRoundedCorners = true;
		}

		internal bool DefaultUseFading
		{
			get
			{
				return this.useFading;
			}
			set
			{
				if (!this.isUseFadingSet)
					this.tooltip.UseFading = value;

				this.useFading = value;
			}
		}

		internal void ResetDefaultUseFading()
		{
			this.DefaultUseFading = true;
		}
		#endregion

        #region ' public property handling '

		/// <summary>
		/// Gets or sets a value indicating whether the tooltip is currently active.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.Active", "Gets or sets a value indicating whether the tooltip is currently active.")]
		[DefaultValue(true)]
		public bool Active
		{
			get { return this.tooltip.Active; }
			set { this.tooltip.Active = value; }
		}

		/// <summary>
		/// Gets or sets the auto delay of the rich tooltips.
		/// </summary>
		/// <value>The automatic delay.</value>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.AutomaticDelay", "The automatic delay for the rich tooltip.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(500)]
		public int AutomaticDelay
		{
			get
			{
				return this.tooltip.AutomaticDelay;
			}
			// Negative input falls back to 500. Any assignment also resets AutoPopDelay to 5000
			// through its negative-value rule.
			set
			{
				if (value < 0)
					value = 500;

				this.tooltip.AutomaticDelay = value;
				this.AutoPopDelay = -1;
			}
		}

		/// <summary>
		/// Gets or sets the length of time (in milliseconds) the tooltip remains visible if 
		/// the mouse pointer is stationary within a control.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.AutoPopDelay", "The period of time (in milliseconds) the tooltip remains visible if the mouse pointer is stationary within a control.")]
		[DefaultValue(5000)]
		public int AutoPopDelay
		{
			get
			{
				return this.tooltip.AutoPopDelay;
			}
			set
			{
				// Negative input, including the -1 sent by the AutomaticDelay setter, becomes
				// 5000.
				if (value < 0)
					value = 5000;

				this.tooltip.AutoPopDelay = value;
			}
		}

		/// <summary> Gets or sets whether a tooltip window is displayed even when its parent control is not active. </summary>
		/// <value>True if a ToolTip window is displayed when its parent control is not active, otherwise false. The default is false.</value>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.ShowAlways", "Indicates whether a tooltip window is displayed even when its parent control is not active.")]
		[DefaultValue(false)]
		public bool ShowAlways
		{
			get
			{
				return this.tooltip.ShowAlways;
			}
			set
			{
				this.tooltip.ShowAlways = value;
			}
		}

		/// <summary>
		/// Gets or sets the time, in milliseconds, that passes before a tooltip appears.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.InitialDelay", "The time that passes before the tooltip appears.")]
		public int InitialDelay
		{
			get
			{
				return this.tooltip.InitialDelay;
			}
			set
			{
				// A negative value does not throw; it resets the delay to follow AutomaticDelay.
				if (value >= 0)
					this.tooltip.InitialDelay = value;
				else
					this.ResetInitialDelay();
			}
		}
		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeInitialDelay()
		{
			// The default is not a constant but the current AutomaticDelay, so changing
			// AutomaticDelay can change whether this is serialized.
			return this.InitialDelay != this.AutomaticDelay;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetInitialDelay()
		{
			this.InitialDelay = this.AutomaticDelay;
		}

		/// <summary>
		/// Gets or sets the length of time that must transpire before subsequent tooltip windows appear as the mouse pointer moves from one control to another.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.ReshowDelay", "The length of time that must transpire before subsequent tooltip windows appear as the mouse pointer moves from one control to another.")]
		public int ReshowDelay
		{
			get
			{
				return this.tooltip.ReshowDelay;
			}
			set
			{
				if (value >= 0)
					this.tooltip.ReshowDelay = value;
				else
					this.ResetReshowDelay();
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeReshowDelay()
		{
			// Integer division, for example an AutomaticDelay of 502 gives a default of 100.
			return this.ReshowDelay != (this.AutomaticDelay / 5);
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetReshowDelay()
		{
			this.ReshowDelay = this.AutomaticDelay / 5;
		}

		/// <summary>
		/// Specifies a background gradient for the rich tooltips.
		/// </summary>
		/// <value>The background gradient.</value>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.BackgroundGradient", "Specifies a background gradient for the tooltips.")]
		public ToolTipGradient BackgroundGradient
		{
			get
			{
				return this.tooltip.BackgroundGradient;
			}
			set
			{
				this.tooltip.BackgroundGradient = value;
				// Setting any value, even one equal to the default, marks it as user-set until
				// ResetBackgroundGradient is called.
				this.isBackgroundGradientSet = true;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeBackgroundGradient()
		{
			return isBackgroundGradientSet;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetBackgroundGradient()
		{
			this.tooltip.BackgroundGradient = this.defaultGradient;
			this.isBackgroundGradientSet = false;
		}

		/// <summary>
		/// Gets or sets the background color of the tooltip window.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.BackColor", "The background color of the tooltip window.")]
		public Color BackColor
		{
			get
			{
				return this.tooltip.BackColor;
			}
			set
			{
				// Colors that are not fully opaque are not accepted and are replaced by the
				// current default background color.
				if (value.A < 255)
					value = this.defaultBackColor;

				this.tooltip.BackColor = value;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeBackColor()
		{
			return this.BackColor != this.defaultBackColor;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetBackColor()
		{
			this.BackColor = this.defaultBackColor;
		}

		/// <summary>
		/// Gets or sets the foreground color of the tooltip window.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.ForeColor", "The foreground color of the tooltip window.")]
		public Color ForeColor
		{
			get
			{
				return this.tooltip.ForeColor;
			}
			set
			{
				this.tooltip.ForeColor = value;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeForeColor()
		{
			return this.ForeColor != this.defaultForeColor;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetForeColor()
		{
			this.ForeColor = this.defaultForeColor;
		}

		/// <summary>
		/// Gets or sets the default font used to display the tooltip.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.Font", "The default font used to display the tooltip.")]
		public System.Drawing.Font Font
		{
			get
			{
				return this.tooltip.Font;
			}
			set
			{
				this.tooltip.Font = value;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeFont()
		{
			// The comparison uses Font.Equals, so an equal font in a different instance counts as
			// unchanged.
			return !this.defaultFont.Equals(this.Font);
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetFont()
		{
			this.Font = this.defaultFont;
		}

		/// <summary>
		/// Gets or sets whether the tooltip window should display a shadow.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.Shadow", "Indicates whether the tooltip window should display a shadow.")]
		public bool Shadow
		{
			get
			{
				return this.tooltip.Shadow;
			}
			set
			{
				this.tooltip.Shadow = value;
				this.isShadowSet = true;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeShadow()
		{
			return this.isShadowSet;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetShadow()
		{
			this.tooltip.Shadow = this.useShadow;
			this.isShadowSet = false;
		}

		/// <summary>
		/// Gets or sets whether the tooltip window should display a solid border.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.Border", "Indicates whether the tooltip window should display a solid border.")]
		public bool Border
		{
			get
			{
				return this.tooltip.Border;
			}
			set
			{
				this.tooltip.Border = value;
				this.isBorderSet = true;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeBorder()
		{
			return this.isBorderSet;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetBorder()
		{
			this.tooltip.Border = this.defaultBorder;
			this.isBorderSet = false;
		}

		/// <summary>
		/// Gets or sets the color of the border drawn around the tooltip when the <b>Border</b> property is set to true.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.BorderColor", "The color of the border drawn around the tooltip when the Border property is set to true.")]
		public Color BorderColor
		{
			get
			{
				return this.tooltip.BorderColor;
			}
			set
			{
				this.tooltip.BorderColor = value;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeBorderColor()
		{
			return this.BorderColor != this.defaultBorderColor;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetBorderColor()
		{
			this.BorderColor = this.defaultBorderColor;
		}

		/// <summary>
		/// Gets or sets the background image displayed in tooltip.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.BackgroundImage", "The background image displayed in tooltip window.")]
		[DefaultValue(null)]
		public System.Drawing.Image BackgroundImage
		{
			get
			{
				return this.tooltip.BackgroundImage;
			}
			set
			{
				this.tooltip.BackgroundImage = value;
			}
		}

		/// <summary>
		/// Gets or sets the background image layout as defined in the <see cref="C1.Win.InputPanel.InputImageLayout"/> enumeration.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.BackgroundImageLayout", "The background image layout as defined in the InputImageLayout enumeration.")]
		[DefaultValue(InputImageLayout.TileStretch)]
		public InputImageLayout BackgroundImageLayout
		{
			get
			{
				return this.tooltip.BackgroundImageLayout;
			}
			set
			{
				this.tooltip.BackgroundImageLayout = value;
			}
		}

		/// <summary>
		/// Determines whether the tooltip is shown in a balloon shape.
		/// </summary>
		/// <value>True if the tooltip is shown in a balloon shape otherwise false. The default is false.</value>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.IsBalloon", "Indicates whether the tooltip is shown in a balloon shape.")]
		[DefaultValue(false)]
		public bool IsBalloon
		{
			get
			{
				return this.tooltip.IsBalloon;
			}
			set
			{
				this.tooltip.IsBalloon = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the tooltip window has rounded corners.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.RoundedCorners", "Indicates whether the tooltip window has rounded corners.")]
		public bool RoundedCorners
		{
			get
			{
				return this.tooltip.RoundedCorners;
			}
			set
			{
				this.tooltip.RoundedCorners = value;
				this.isRoundedCornersSet = true;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeRoundedCorners()
		{
			return this.isRoundedCornersSet;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetRoundedCorners()
		{
			this.tooltip.RoundedCorners = this.useRoundedCorners;
			this.isRoundedCornersSet = false;
		}

		/// <summary>
		/// Indicates whether ampersands in the text should be hidden.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.StripAmpersands", "Indicates whether ampersands in the text should be hidden.")]
		[DefaultValue(false)]
		public bool StripAmpersands
		{
			get
			{
				return this.tooltip.StripAmpersands;
			}
			set
			{
				this.tooltip.StripAmpersands = value;
			}
		}

		/// <summary>
		/// Indicates whether a fade effect should be used when displaying the tooltip.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.UseFading", "Indicates whether a fade effect should be used when displaying the tooltip.")]
		public bool UseFading
		{
			get
			{
				return this.tooltip.UseFading;
			}
			set
			{
				this.tooltip.UseFading = value;
				this.isUseFadingSet = true;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeUseFading()
		{
			return this.isUseFadingSet;
		}

		/// <summary>
		/// Resets setting of the property value to default value.
		/// </summary>
		protected void ResetUseFading()
		{
			this.tooltip.UseFading = this.useFading;
			this.isUseFadingSet = false;
		}

		/// <summary>
		/// Represents the opacity of the rich tooltip window. 
		/// This allows partially transparent tooltips to be constructed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.Opacity", "Gets or sets the opacity of the tooltips.")]
		[TypeConverter(typeof(System.Windows.Forms.OpacityConverter))]
		[DefaultValue(1.0)]
		public double Opacity
		{
			get
			{
				return this.tooltip.Opacity;
			}
			set
			{
				this.tooltip.Opacity = value;
			}
		}

		/// <summary>
		/// Specifies whether the tooltip is visible to the mouse.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.HitTestVisible", "Specifies whether the tooltip is visible to the mouse.")]
		[DefaultValue(false)]
		public bool HitTestVisible
		{
			get
			{
				return this.tooltip.HitTestVisible;
			}
			set
			{
				this.tooltip.HitTestVisible = value;
			}
		}

		/// <summary>
		/// Gets or sets the maximum width of the tooltips.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("ToolTipSettings.MaximumWidth", "The maximum width of the tooltips.")]
		[DefaultValue(0)]
		public int MaximumWidth
		{
			get
			{
				return this.tooltip.MaximumWidth;
			}
			set
			{
				this.tooltip.MaximumWidth = value;
			}
		}

		/// <summary>
		/// Collection of images that may be shown in the tooltips.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("ToolTipSettings.Images", "Collection of images that may be shown in the tooltips.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ImageCollection Images
		{
			get
			{
				return this.tooltip.Images;
			}
		}

		/// <summary>
		/// Determines whether property value should be serialized.
		/// </summary>
		/// <returns>True if property value should be serialized otherwise false.</returns>
		protected bool ShouldSerializeImages()
		{
			return this.Images.Count > 0;
		}

		#endregion
	}
}
