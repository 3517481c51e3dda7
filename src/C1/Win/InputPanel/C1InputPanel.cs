using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Text;
using C1.Framework;

using C1.Win.SuperTooltip;
using C1.Util.Win;
using C1.Win.InputPanel.Localization;

using System.Runtime.InteropServices;

namespace C1.Win.InputPanel
{
	#region C1InputPanel

	/// <summary>
    /// <para>Represents a control that hosts a set of InputComponent components and supports
    /// automatic binding, layout, and styling.</para>
	/// </summary>
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(C1InputPanel),"C1InputPanel.png")]
	[C1.Win.InputPanel.Localization.C1Description("C1InputPanel", "Represents a control that hosts a set of InputComponent components and supports automatic binding, layout, and styling.")]
	[ComplexBindingProperties("DataSource", "DataMember")]
	[Designer("C1.Win.InputPanel.Design.C1InputPanelDesigner")]
	[ComVisible(true)]
	public class C1InputPanel : C1InputPanelBase, ISupportInitialize, IInputComponent, C1.Win.Themes.Shared.IC1ThemeControl
	{
		#region Private fields {

		private XInputPanel							_xInputPanel;
		private InputComponentCollection			_inputComponents;

		private int									_updateScope;

		private InputPanelDataBinder				_bindingHandler;

		private Padding								_padding;

		private Size								_childSpacing;
		private int									_groupIndent;

		private ToolTipSettings						_tooltipSettings;

		private InputComponent						_capturedComponent;
		private InputComponent						_mouseOverComponent;


		private ImageList							_imageList;

		private bool								_mouseWheelEdit;

		private bool								_initializing;

		private bool								_isDisposing;

		private bool								_setCursorLocked;

		private bool								_readOnly;

		private bool								_lostFocus;

		private bool								_layoutDirty;

		private bool								_ownsStyle;

		private bool								_settingSize;

        internal XInputElement rootElement;

		private InputStyle							_style;

		private const int WM_SETREDRAW = 0x000B;
		private const int WM_CONTEXTMENU = 0x007B;
		private const int WM_NCACTIVATE = 0x0086;

		private const string DefaultState = "Default\\";
		private const string InactiveState = "Inactive\\";
		private const string DisabledState = "Disabled\\";
		private const string CheckedState = "Checked\\";
		private const string HotState = "Hot\\";
		private const string HotPressedState = "HotPressed\\";
		private const string PressedState = "Pressed\\";
		private const string HotToggledState = "HotToggled\\";
		private const string ThemeRoot = "C1InputPanel\\";
		private const string PalettePath = ThemeRoot + "Palette\\";
		private const string ContentPath = ThemeRoot + "Content\\";
		private const string ElementsPath = ThemeRoot + "Elements\\";
		private const string GroupHeaderPath = ElementsPath + "GroupHeader\\";
		private const string ButtonsPath = ElementsPath + "Buttons\\";
		private const string CheckBoxPath = ElementsPath + "CheckBox\\";
		private const string CheckBoxBoxPath = CheckBoxPath + "Box\\";
		private const string CheckBoxMarkPath = CheckBoxPath + "Mark\\";
		private const string EditBoxPath = ElementsPath + "EditBox\\";
		private const string TextBoxPath = ElementsPath + "TextBox\\";
		private const string ProgressBarPath = ElementsPath + "ProgressBar\\";
		private const string TrackBarPath = ElementsPath + "TrackBar\\";
		private const string ElementsMiscPath = ElementsPath + "Miscellaneous\\";
		private const string DropDownsPath = ThemeRoot + "DropDowns\\";
		private const string MenuHeaderPath = DropDownsPath + "MenuHeader\\";
		private const string MenuItemsPath = DropDownsPath + "MenuItems\\";
		private const string MenuCheckPath = DropDownsPath + "MenuCheck\\";
		private const string SubmenuArrowPath = DropDownsPath + "SubmenuArrow\\";
		private const string ButtonBoxPath = DropDownsPath + "ButtonBox\\";
		private const string CalendarPath = DropDownsPath + "Calendar\\";
		private const string CalendarHeaderPath = CalendarPath + "Header\\";
		private const string DropDownsMiscPath = DropDownsPath + "Miscellaneous\\";
		private const string ScrollBarsPath = ThemeRoot + "ScrollBars\\";
		private const string ScrollBarButtonsPath = ScrollBarsPath + "Buttons\\";
		private const string ScrollBarThumbPath = ScrollBarsPath + "Thumb\\";
		private const string TooltipsPath = ThemeRoot + "Tooltips\\";
		private const string TooltipStylePath = TooltipsPath + "TooltipStyle\\";

		internal Color errorColor = Color.Red;
		internal int errorThickness = 2;

		private float _fontZoomFactor = 1f;
		private float _designScaleFactor = 1f;

		#endregion }

        #region ThemeControl

        /// <summary>
        /// Indicating whether the theme applies to the InputControlHost.
        /// </summary>
        [C1Category("Appearance")]
		[C1Description("C1InputPanel.IsThemedControlHost", "Indicating whether the theme applies to the InputControlHost.")]
		[DefaultValue(true)]
        public bool IsThemedControlHost { get; set; } = true;

        #endregion

        #region Construction {

        /// <summary>
        /// Initializes a new instance of the <see cref="C1InputPanel"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public C1InputPanel()
		{
			C1.Util.Licensing.ProviderInfo.RequireLicense(typeof(C1InputPanel), this);
			Init();
		}

		private void Init()
		{
			// _initializing is set for the whole of Init, so property setters used here suppress
			// layout and binding work.
			_initializing = true;

			_xInputPanel = new XInputPanel(this);
			Element = _xInputPanel;

			_inputComponents = new InputComponentCollection(this);

			_bindingHandler = new InputPanelDataBinder(this);

			// The control is opaque by default, so the system skips background erasing.
			// OnBackColorChanged clears this for semi-transparent colors.
			SetStyle(ControlStyles.Opaque, true);

            _layoutDirty = true;

			// The base Padding is forced to zero and the real value is kept in _padding. Layout
			// reads it through the overridden Padding property.
			base.Padding = Padding.Empty;
			_padding = InputDefaults.DefaultPadding;

			_childSpacing = new Size(4, 2);
			_groupIndent = 8;

			_mouseWheelEdit = true;

			base.ScrollBars = ScrollBars.None;

			AutoSizeElement = AutoSizeElement.Both;

			ShowToolTips = true;

			_tooltipSettings = new ToolTipSettings(InnerTooltip, this.Font);
			// The panel listens to the inner tooltip's link clicks. ResubscribeTooltip moves this
			// handler whenever the effective tooltip changes.
			InnerTooltip.LinkClicked += _tooltip_LinkClicked;

			base.BorderStyle = BorderStyle.None;

			HandleElementFocus = true;

			_initializing = false;
		}

		/// <summary>
		/// This functionality is not applicable to the current panel.
		/// </summary>
		/// <param name="oldTooltip">This parameter is ignored in this method.</param>
		/// <param name="newTooltip">This parameter is ignored in this method.</param>
		protected override void ResubscribeTooltip(C1SuperTooltipBase oldTooltip, C1SuperTooltipBase newTooltip)
		{
			// The handler is moved from the old tooltip to the new one, so link clicks keep
			// reaching ToolTipLinkClicked no matter which tooltip is in use.
			oldTooltip.LinkClicked -= _tooltip_LinkClicked;
			newTooltip.LinkClicked += _tooltip_LinkClicked;
		}

		/// <summary>
		/// Disposes of the resources (other than memory) used by the <see cref="C1InputPanel"/>.
		/// </summary>
		/// <param name="disposing"><b>true</b> to release both managed and unmanaged resources,
		/// false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// _isDisposing is set before the items are cleared. This makes IsInitializing and
			// IsLayoutSuspended true, so removing items causes no layout, and mouse and wheel
			// handlers stop reacting.
			if(disposing)
			{
				_isDisposing = true;
				_inputComponents.Clear(true);
			}
			base.Dispose(disposing);
			if(disposing)
			{
				if(_xInputPanel != null)
				{
					// The root element is released only after base.Dispose, so it is still there
					// while the handle is destroyed and any events raised during base disposal
					// run.
					_xInputPanel.Release();
					_xInputPanel = null;
				}

				// A shared image list no longer holds this panel's handlers.
				ImageList = null;

				// The style is disposed only when the panel owns it. A shared style just loses
				// this panel's StyleChanged handler.
				DisposeStyle();
			}
		}

		#endregion }

		#region ISupportInitialize Members {

		void ISupportInitialize.BeginInit()
		{
			_initializing = true;
		}

		void ISupportInitialize.EndInit()
		{
			// The components are created and bound only when initialization ends, so the
			// properties set in between are all in place first. Layout comes last.
			_initializing = false;
			_inputComponents.CreateInitializedComponents();
			_inputComponents.BindAndPopulate();

			RefreshLayout();
		}
		#endregion }

		#region IInputComponent Members {

		bool IInputComponent.Initializing
		{
			get
			{
				return IsInitializing;
			}
		}

		InputComponentCollection IInputComponent.GetComponents()
		{
			return _inputComponents;
		}

		ElementList IInputComponent.GetElements()
		{
			// The designer's element list is the content panel's children, not the root element's.
			return XInputPanel.ContentElement.Children;
		}

		NewItemType[] IInputComponent.GetEditorNewItemTypes()
		{
			return new NewItemType[]
			{
				NewItemType.InputGroupHeader,
				NewItemType.InputButton,
				NewItemType.InputCheckBox,
				NewItemType.InputComboBox,
				NewItemType.InputDataNavigator,
				NewItemType.InputDatePicker,
				NewItemType.InputImage,
				NewItemType.InputLabel,
				NewItemType.InputHtmlLabel,
				NewItemType.InputMaskedTextBox,
				NewItemType.InputMenu,
				NewItemType.InputNumericBox,
				NewItemType.InputProgressBar,
				NewItemType.InputRadioButton,
				NewItemType.InputSeparator,
				NewItemType.InputSplitButton,
				NewItemType.InputTextBox,
				NewItemType.InputTimePicker,
				NewItemType.InputTrackBar,
				NewItemType.InputControlHost,
				NewItemType.InputFlowPanel,
				NewItemType.InputGridPanel,
			};
		}

		int IInputComponent.GetDefaultNewTypeIndex()
		{
			return 0;
		}

		string IInputComponent.GetEditorCaption()
		{
			return DesignStrings.Misc.PanelCollectionEditor;
		}

		IContainer IInputComponent.Container
		{
			get
			{
				return Container;
			}
		}
		#endregion }

        #region Serialization {

        /// <summary>
        /// Loads the visual and content attributes of the <see cref="C1InputPanel"/> from the specified XML file.
        /// </summary>
        /// <param name="fileName">Name of the file to load.</param>
        /// <exception cref="System.Xml.XmlException">If input XML is invalid.</exception>
        public void Load(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			// With no XmlResolver, the document loads without fetching external DTDs or entities
			// that it references.
			doc.XmlResolver = null;
			doc.Load(fileName);
			Load(doc);
		}

		/// <summary>
		/// Loads the visual and content attributes of the <see cref="C1InputPanel"/> from the specified XML stream.
		/// </summary>
		/// <param name="stream"><see cref="Stream"/> to be loaded.</param>
		/// <exception cref="System.Xml.XmlException">If input XML is invalid.</exception>
		public void Load(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(stream);
			Load(doc);
		}

		/// <summary>
		/// Loads the visual and content attributes of the <see cref="C1InputPanel"/> from the specified XML document.
		/// </summary>
		/// <param name="doc">Name of the document to load.</param>
		/// <exception cref="System.Xml.XmlException">If input XML is invalid.</exception>
		public void Load(XmlDocument doc)
		{
			// Only a root element named inputPanel is accepted. Any other root causes an
			// XmlException, and the panel is left unchanged because nothing has been cleared yet.
			XmlNode node = doc.SelectSingleNode("inputPanel");
			if(node == null)
			{
				throw new XmlException(Strings.NoInputPanelInXML);
			}

			Exception savedException = null;
			System.ComponentModel.Design.DesignerTransaction xaction = null;
			// Updates are suspended for the whole load so that each property and component added
			// does not trigger its own layout pass.
			BeginUpdate();

			// Handle Transaction:
			ISite site = ((Component)this).Site;
			if (site != null)
			{
				IDesignerHost host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
				if (host != null)
				{
					xaction =
						host.CreateTransaction(string.Format(DesignStrings.Misc.LoadXFromXML, site.Name));
				}
			}

			try
			{
				// Clear existing contents.
				if(DesignMode)
				{
					PurgeItemsAtDesignTime(true);
				}
				else
				{
					_inputComponents.Clear(true);
				}

				string str = XmlUtil.Read(node, "visualStyle", string.Empty);

				str = XmlUtil.Read(node, "font", string.Empty);
				// Each attribute that is absent restores the property's default, so a document
				// saved with defaults omitted reloads to the same state as the panel that wrote
				// it.
				if (str.Length > 0)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(typeof(Font));
					Font = (Font)converter.ConvertFromString(null, CultureInfo.InvariantCulture, str);
				}
				else
				{
					ResetFont();
				}

				str = XmlUtil.Read(node, "cursor", string.Empty);
				if (str.Length > 0)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(typeof(Cursor));
					Cursor = (Cursor)converter.ConvertFromString(null, CultureInfo.InvariantCulture, str);
				}
				else
				{
					ResetCursor();
				}

				// Colors are read from the hexadecimal "0x" attribute first, which is what Save
				// writes. After that the decimal signed form is tried. "FF0000FF" parses to the
				// int -16776961, which is opaque blue.
				str = XmlUtil.Read(node, "backColor0x", string.Empty);
				if (str.Length > 0)
				{
					BackColor = Color.FromArgb(int.Parse(str, NumberStyles.AllowHexSpecifier));
				}
				else
				{
					str = XmlUtil.Read(node, "backColor", string.Empty);
					if (str.Length > 0)
					{
						BackColor = Color.FromArgb(int.Parse(str));
					}
					else
					{
						ResetBackColor();
					}
				}

				str = XmlUtil.Read(node, "foreColor0x", string.Empty);
				if (str.Length > 0)
				{
					ForeColor = Color.FromArgb(int.Parse(str, NumberStyles.AllowHexSpecifier));
				}
				else
				{
					str = XmlUtil.Read(node, "foreColor", string.Empty);
					if (str.Length > 0)
					{
						ForeColor = Color.FromArgb(int.Parse(str));
					}
					else
					{
						ResetForeColor();
					}
				}

				// A missing image attribute clears any current background image.
				this.BackgroundImage = XmlUtil.ReadImage(node, "backgroundImage");

				str = XmlUtil.Read(node, "backgroundImageLayout", string.Empty);
				if(str.Length > 0)
				{
					this.BackgroundImageLayout = (ImageLayout) Enum.Parse(typeof(ImageLayout), str);
				}
				else
				{
					// Tile is the layout Save treats as default and never writes, so it is the
					// fallback here.
					this.BackgroundImageLayout = ImageLayout.Tile;
				}

				this.BorderThickness = XmlUtil.Read(node, "borderThickness", 0);

				// The border color falls back to the current style's color, which is the same
				// value Save compares against before writing it.
				int borderColor = InputStyle.BorderColor.ToArgb();
				str = XmlUtil.Read(node, "borderColor0x", string.Empty);
				if (str.Length > 0)
				{
					borderColor = int.Parse(str, NumberStyles.AllowHexSpecifier);
				}
				else
				{
					// Possible previous color format as a 32 bit signed integer:
					borderColor =
						XmlUtil.Read(node, "borderColor", borderColor);
				}
				this.BorderColor = Color.FromArgb(borderColor);

				int errorFrameThickness = 2;
				ErrorFrameThickness =
					XmlUtil.Read(node, "errorFrameThickness", errorFrameThickness);

				int errorFrameColor = InputStyle.ErrorFrameColor.ToArgb();
				str = XmlUtil.Read(node, "errorFrameColor0x", string.Empty);
				if (str.Length > 0)
				{
					errorFrameColor = int.Parse(str, NumberStyles.AllowHexSpecifier);
				}
				else
				{
					// Possible previous color format as a 32 bit signed integer:
					errorFrameColor =
						XmlUtil.Read(node, "errorFrameColor", errorFrameColor);
				}
				// The style's own color (a named one) is kept when the value is the default, so
				// that Save, which compares the colors, leaves it out again.
				this.ErrorFrameColor = errorFrameColor == InputStyle.ErrorFrameColor.ToArgb() ? InputStyle.ErrorFrameColor : Color.FromArgb(errorFrameColor);

				TypeConverter sizeConverter = TypeDescriptor.GetConverter(typeof(Size));
				str = XmlUtil.Read(node, "childSpacing", "4, 2");
				ChildSpacing = (Size)sizeConverter.ConvertFromString(null, CultureInfo.InvariantCulture, str);

				int defaultGroupIndent = 8;
				GroupIndent = XmlUtil.Read(node, "groupIndent", defaultGroupIndent);

				str = XmlUtil.Read(node, "padding", string.Empty);
				if (str.Length > 0)
				{
					TypeConverter converter = TypeDescriptor.GetConverter(typeof(Padding));
					Padding = (Padding)converter.ConvertFromString(null, CultureInfo.InvariantCulture, str);
				}
				else
				{
					ResetPadding();
				}

				ForceScrollBars = XmlUtil.Read(node, "forceScrollBars", false);
				SmoothScrolling = XmlUtil.Read(node, "smoothScrolling", false);

				MouseWheelEdit = XmlUtil.Read(node, "mouseWheelEdit", true);

				// Child elements are handled in document order. toolTipSettings is special. Every
				// other element becomes a component, so item order follows the XML.
				foreach(XmlNode child in node.ChildNodes)
				{
					if (child.NodeType == XmlNodeType.Element)
					{
						if (child.Name == "toolTipSettings")
						{
							_tooltipSettings.Load(child);
						}
						else
						{
							InputComponent comp = InputComponent.Create(child, this);
							// The component is added before it loads its own content, so it is
							// already attached to this panel while reading its child nodes.
							_inputComponents.Add(comp);
							comp.Load(child);
						}
					}
				}

				// ReadOnly is applied after all components exist, because when not initializing
				// its setter rebinds and repopulates the whole collection.
				ReadOnly = XmlUtil.Read(node, "readOnly", false);

				// ItemDeserialized is raised for every component only after the complete tree has
				// loaded, and before InputPanelDeserialized.
				BindItemsRecursively(_inputComponents);
				OnInputPanelDeserialized(EventArgs.Empty);

				// Commit transaction
				if (xaction != null)
				{
					xaction.Commit();
				}
			}
			catch (Exception e)
			{
				savedException = e;

				// Cancel transaction
				if (xaction != null)
				{
					xaction.Cancel();
				}
			}

			// EndUpdate runs on both success and failure, so redraw is always restored before the
			// saved exception propagates.
			EndUpdate();
			if(savedException != null)
			{
				throw savedException;
			}
			// RefreshComponents is reached only when loading succeeded.
			RefreshComponents();
		}

		/// <summary>
		/// The walk is depth first and children come before parents. A container's ItemDeserialized
		/// fires after those of everything inside it. A null collection is skipped.
		/// </summary>
		private void BindItemsRecursively(InputComponentCollection comps)
		{
			if (comps != null)
			{
				for (int i = 0; i < comps.Count; i++)
				{
					InputComponent comp = comps[i];

					BindItemsRecursively(comp.GetComponents());
					OnItemDeserialized(new ItemDeserializedEventArgs(comp));
				}
			}
		}

		/// <summary>
		/// Saves the visual and content attributes of the <see cref="C1InputPanel"/> to the specified XML file.
		/// </summary>
		/// <param name="fileName">The file name to save.</param>
		public void Save(string fileName)
		{
			Save(fileName, Encoding.UTF8);
		}

		/// <summary>
		/// Saves the visual and content attributes of the <see cref="C1InputPanel"/> to the
		/// specified output file, using the specified encoding.
		/// </summary>
		/// <param name="fileName">Name of the file to save.</param>
		/// <param name="encoding">Type of encoding to use.</param>
		public void Save(string fileName, System.Text.Encoding encoding)
		{
			XmlWriter writer = null;
			try
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = encoding;
				settings.Indent = true;
				// The writer is always closed in finally. The file may still exist, partly
				// written, when Save(writer) throws.
				writer = XmlWriter.Create(fileName, settings);
				Save(writer);
				writer.Flush();
			}
			finally
			{
				if(writer != null)
				{
					writer.Close();
				}
			}
		}

		/// <summary>
		/// Saves the visual and content attributes of the <see cref="C1InputPanel"/> to the
		/// specified stream.
		/// </summary>
		/// <param name="stream"><see cref="Stream"/> to save into.</param>
		public void Save(Stream stream)
		{
			Save(stream, Encoding.UTF8);
		}

		/// <summary>
		/// Saves the visual and content attributes of the <see cref="C1InputPanel"/> to the
		/// specified stream, using the specified encoding.
		/// </summary>
		/// <param name="stream"><see cref="Stream"/> to save into.</param>
		/// <param name="encoding">Type of encoding to use.</param>
		public void Save(Stream stream, System.Text.Encoding encoding)
		{
			XmlWriter writer = null;
			try
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = encoding;
				settings.Indent = true;
				// Closing the XmlWriter may also close the stream passed in, depending on the
				// writer settings, so callers should not rely on the stream staying open.
				writer = XmlWriter.Create(stream, settings);
				Save(writer);
				writer.Flush();
			}
			finally
			{
				if(writer != null)
				{
					writer.Close();
				}
			}
		}

		/// <summary>
		/// Saves visual and content attributes of the <see cref="C1InputPanel"/> into supplied
		/// <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer"></param>
		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement("inputPanel");

			// ShouldSerializeFont is found by reflection and invoked on this panel. When no such
			// method is found, the font is never written.
			var mi = this.GetType().GetMethod("ShouldSerializeFont",
				BindingFlags.Instance | BindingFlags.NonPublic);
			if (mi != null && (bool)mi.Invoke(this, null))
			{
				string str = TypeDescriptor.GetConverter(typeof(Font)).
					ConvertToString(null, CultureInfo.InvariantCulture, this.Font);
				writer.WriteAttributeString("font", str);
			}

			mi = this.GetType().GetMethod("ShouldSerializeCursor",
				BindingFlags.Instance | BindingFlags.NonPublic);
			if (mi != null && (bool)mi.Invoke(this, null))
			{
				string str = TypeDescriptor.GetConverter(typeof(Cursor)).
					ConvertToString(null, CultureInfo.InvariantCulture, this.Cursor);
				writer.WriteAttributeString("cursor", str);
			}

			// Only non-empty colors are written, as eight hexadecimal digits of the ARGB value.
			// Empty means "inherit", and on load the missing attribute resets the color to empty.
			if (ShouldSerializeBackColor())
			{
				writer.WriteAttributeString("backColor0x", BackColor.ToArgb().ToString("X8"));
			}

			if (ShouldSerializeForeColor())
			{
				writer.WriteAttributeString("foreColor0x", ForeColor.ToArgb().ToString("X8"));
			}

			if (this.BackgroundImage != null)
			{
				XmlUtil.WriteImage(writer, "backgroundImage", this.BackgroundImage);
			}

			if(this.BackgroundImageLayout != ImageLayout.Tile)
			{
				writer.WriteAttributeString("backgroundImageLayout", this.BackgroundImageLayout.ToString());
			}

			// The XmlUtil.Write overloads take a default as their last argument. The defaults used
			// here must match the ones Load passes to XmlUtil.Read, or round trips will change
			// values.
			XmlUtil.Write(writer, "borderThickness", this.BorderThickness, 0);

			if (this.BorderColor != InputStyle.BorderColor)
			{
				writer.WriteAttributeString("borderColor0x", this.BorderColor.ToArgb().ToString("X8"));
			}

			int errorFrameThickness = 2;
			XmlUtil.Write(writer, "errorFrameThickness", ErrorFrameThickness, errorFrameThickness);

			if (this.ErrorFrameColor != InputStyle.ErrorFrameColor)
			{
				writer.WriteAttributeString("errorFrameColor0x", this.ErrorFrameColor.ToArgb().ToString("X8"));
			}

			{
				string str = TypeDescriptor.GetConverter(typeof(Size)).
					ConvertToString(null, CultureInfo.InvariantCulture, this.ChildSpacing);
				XmlUtil.Write(writer, "childSpacing", str, "4, 2");
			}

			int defaultGroupIndent = 8;
			XmlUtil.Write(writer, "groupIndent", this.GroupIndent, defaultGroupIndent);

			if (ShouldSerializePadding())
			{
				string str = TypeDescriptor.GetConverter(typeof(Padding)).
					ConvertToString(null, CultureInfo.InvariantCulture, this.Padding);
				writer.WriteAttributeString("padding", str);
			}

			XmlUtil.Write(writer, "forceScrollBars", ForceScrollBars, false);

			XmlUtil.Write(writer, "smoothScrolling", SmoothScrolling, false);

			XmlUtil.Write(writer, "mouseWheelEdit", MouseWheelEdit, true);

			XmlUtil.Write(writer, "readOnly", ReadOnly, false);

			// Tooltip settings are written before the components. Load accepts the toolTipSettings
			// element at any position among the children.
			this._tooltipSettings.Save(writer);

			// Components write themselves in collection order, which becomes the order Load
			// re-creates them in.
			foreach (InputComponent comp in _inputComponents)
			{
				comp.Save(writer);
			}

			writer.WriteEndElement();
		}
		#endregion }

		#region Public properties {

		#region Behavior {

		/// <summary>
		/// Indicates whether the size of the control automatically adjusts.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1InputPanel.AutoSize", "Indicates whether the size of the control automatically adjusts.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public override bool AutoSize
		{
			get
			{
				return base.AutoSize;
			}
			set
			{
				if(base.AutoSize != value)
				{
					base.AutoSize = value;
					if(value)
					{
						base.Size = GetAutoSizeBounds(Size.Width, Size.Height);
					}
					OnAutoSizeChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets which scroll bars should appear on the C1InputPanel.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1InputPanel.ScrollBars", "Gets or sets which scroll bars should appear on the C1InputPanel.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override ScrollBars ScrollBars
		{
			get
			{
				if (this.XInputPanel == null)
				{
					return base.ScrollBars;
				}
				else
				{
					return this.XInputPanel.ScrollBars;
				}
			}
			set
			{
				if (this.XInputPanel == null)
				{
					base.ScrollBars = value;
				}
				else
				{
					XInputPanel.ScrollBars = value;
				}
			}
		}

		#endregion }

		#region Appearance { 


		/// <summary>
		/// Style specifying visual appearance of the C1InputPanel.
		/// </summary>
		/// <remarks><para>By creating a sharable <b>InputStyle</b> object outside of a C1InputPanel, you
		/// can use the same visual appearance in any number of panels. When you update or refresh
		/// the <b>InputStyle</b>, all C1InputPanels that use that style will update to
		/// reflect the changes.</para></remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public InputStyle InputStyle
		{
			// The first read without a style attaches the shared InputStyle.Instance. OwnsStyle
			// stays false, so that instance is never disposed by this panel.
			get
			{
				if (_style == null)
				{
					_style = InputStyle.Instance;
					_style.StyleChanged += new EventHandler(this.OnInputStyleChanged);
				}
				return _style;
			}
			set
			{
				// Setting a different style first detaches, and possibly disposes, the old one.
				// Setting null leaves _style empty, and the next get goes back to the shared
				// instance.
				if (_style != value)
				{
					DisposeStyle();
					_style = value;
					if (value != null)
					{
						_style.StyleChanged += new EventHandler(this.OnInputStyleChanged);
					}
					OnInputStyleChanged(this, EventArgs.Empty);
				}
			}
		}

		private void OnInputStyleChanged(object sender, EventArgs e)
		{
			// Any style change marks the whole element tree dirty so that cached measurements are
			// recomputed, not just repainted.
			_layoutDirty = true;
			InputUtil.SetElementDirty(_xInputPanel);
			RefreshLayout();
		}

		/// <summary>
		/// The background color of the C1InputPanel.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return _xInputPanel.BackColor;
			}
			set
			{
				_xInputPanel.BackColor = value;
			}
		}

		/// <summary>
		/// Indicates whether the background color has custom value.
		/// </summary>
		protected bool ShouldSerializeBackColor()
		{
			// Empty means the color comes from the style. Only a non-empty color counts as
			// customised.
			return !BackColor.IsEmpty;
		}

		/// <summary>
		/// Resets the background color to its default value.
		/// </summary>
		public override void ResetBackColor()
		{
			BackColor = Color.Empty;
		}

		/// <summary>
		/// The foreground color of the C1InputPanel.
		/// </summary>
		public override Color ForeColor
		{
			get
			{
				return _xInputPanel.ForeColor;
			}
			set
			{
				_xInputPanel.ForeColor = value;
			}
		}

		/// <summary>
		/// Indicates whether the foreground color has custom value.
		/// </summary>
		protected bool ShouldSerializeForeColor()
		{
			return !ForeColor.IsEmpty;
		}

		/// <summary>
		/// Resets the foreground color to its default value.
		/// </summary>
		public override void ResetForeColor()
		{
			ForeColor = Color.Empty;
		}

		/// <summary>
		/// Indicates the image to display as the background of the C1InputPanel.
		/// </summary>
		public override Image BackgroundImage
		{
			get
			{
				return _xInputPanel.BackgroundImage;
			}
			set
			{
				_xInputPanel.BackgroundImage = value;
			}
		}

		/// <summary>
		/// Gets or sets the image layout for the background image.
		/// </summary>
		public override ImageLayout BackgroundImageLayout
		{
			get
			{
				return _xInputPanel.BackgroundImageLayout;
			}
			set
			{
				_xInputPanel.BackgroundImageLayout = value;
			}
		}

		/// <summary>
		/// The thickness of the border.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1InputPanel.BorderThickness", "The thickness of the border.")]
		[DefaultValue(0)]
		[Localizable(true)]
		public int BorderThickness
		{
			get
			{
				return _xInputPanel.BorderThickness;
			}
			set
			{
				_xInputPanel.BorderThickness = value;
			}
		}

		/// <summary>
		/// The color of the border.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1InputPanel.BorderColor", "The color of the border.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override Color BorderColor
		{
			get
			{
				if (this.XInputPanel == null)
				{
					return base.BorderColor;
				}
				else
				{
					return _xInputPanel.BorderColor;
				}
			}
			set
			{
				if (this.XInputPanel == null)
				{
					base.BorderColor = value;
				}
				else
				{
					_xInputPanel.BorderColor = value;
				}
			}
		}

		/// <summary>
		/// Indicates whether the border color has custom value.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeBorderColor()
		{
			// The default border color is not fixed. It is whatever the current InputStyle says,
			// so the same value can be default under one style and custom under another.
			return BorderColor != InputStyle.BorderColor;
		}

		/// <summary>
		/// Resets the border color to its default value.
		/// </summary>
		protected void ResetBorderColor()
		{
			BorderColor = InputStyle.BorderColor;
		}

		/// <summary>
		/// The frame thickness for invalid input visual alert.
		/// </summary> 
		[C1Category("Appearance")]
		[C1Description("C1InputPanel.ErrorFrameThickness", "The frame thickness for invalid input visual alert.")]
		[DefaultValue(2)]
		[Localizable(true)]
		public int ErrorFrameThickness
		{
			get
			{
				return errorThickness;
			}
			set
			{
				if (errorThickness != value)
				{
					errorThickness = value;
					_xInputPanel.SetDirty();
				}
			}
		}

		/// <summary>
		/// The color that is used for invalid input visual alert.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1InputPanel.ErrorFrameColor", "The color that is used for invalid input visual alert.")]
		public Color ErrorFrameColor
		{
			get
			{
				return errorColor;
			}
			set
			{
				if (errorColor != value)
				{
					errorColor = value;
					_xInputPanel.SetDirty();
				}
			}
		}

		/// <summary>
		/// Indicates whether the border color of invalid input has custom value.
		/// </summary>
		/// <returns></returns>
		protected bool ShouldSerializeErrorFrameColor()
		{
			return ErrorFrameColor != InputStyle.ErrorFrameColor;
		}

		/// <summary>
		/// Resets the border color of invalid input to its default value.
		/// </summary>
		protected void ResetErrorFrameColor()
		{
			ErrorFrameColor = InputStyle.ErrorFrameColor;
		}

		/// <summary>
		/// The ImageList to get the images to display on the input panel.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("C1InputPanel.ImageList", "The ImageList to get the images to display on the input panel.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue((string)null)]
		public ImageList ImageList
		{
			get
			{
				return _imageList;
			}
			set
			{
				if(_imageList != value)
				{
					// Delegates compare equal by target and method, so freshly created handlers
					// still remove the ones added earlier.
					EventHandler recreateHandleChanged = new EventHandler(this.OnImageListRecreateHandle);
					EventHandler disposed = new EventHandler(this.OnImageListDispose);
					if(_imageList != null)
					{
						_imageList.RecreateHandle -= recreateHandleChanged;
						_imageList.Disposed       -= disposed;
					}
					_imageList = value;
					if(value != null)
					{
						value.RecreateHandle += recreateHandleChanged;
						value.Disposed       += disposed;
					}
					// The layout is refreshed whenever the list changes, because item images and
					// their sizes come from it.
					RefreshLayout();
				}
			}
		}

		#endregion }

		#region Layout {

		/// <summary>
		/// The spacing between input components.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("C1InputPanel.ChildSpacing", "The spacing between input components.")]
		[DefaultValue(typeof(Size), "4, 2")]
		[Localizable(true)]
		public Size ChildSpacing
		{
			get
			{
				return _childSpacing;
			}
			set
			{
				if (value != ChildSpacing)
				{
					_childSpacing = value;
					RefreshLayout();
				}
			}
		}

		/// <summary>
		/// The indentation before input components within a group.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("C1InputPanel.GroupIndent", "The indentation before input components within a group.")]
		[DefaultValue(8)]
		[Localizable(true)]
		public int GroupIndent
		{
			get
			{
				return _groupIndent;
			}
			set
			{
				if (value != _groupIndent)
				{
					_groupIndent = value;
					_xInputPanel.SetDirty();
				}
			}
		}

		/// <summary>
		/// The interiour spacing of the input panel.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("C1InputPanel.Padding", "The interiour spacing of the input panel.")]
		[Localizable(true)]
		public Padding Padding
		{
			get
			{
				return _padding;
			}
			set
			{
				if (_padding != value)
				{
					_padding = value;
					OnPaddingChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Indicates whether the padding has custom value.
		/// </summary>
		protected bool ShouldSerializePadding()
		{
			return Padding != InputDefaults.DefaultPadding;
		}

		/// <summary>
		/// Resets the padding to its default value.
		/// </summary>
		protected void ResetPadding()
		{
			Padding = InputDefaults.DefaultPadding;
		}

		#endregion }

        #region Behavior2 {

        /// <summary>
        /// Indicates whether the scrollbars should remain visible even if they are not needed.
        /// </summary>
        [C1Category("Behavior")]
		[C1Description("C1InputPanel.ForceScrollBars", "Indicates whether the scrollbars should remain visible even if they are not needed.")]
		[DefaultValue(false)]
		public bool ForceScrollBars
		{
			get
			{
				return _xInputPanel.ForceScrollBars;
			}
			set
			{
				_xInputPanel.ForceScrollBars = value;
			}
		}

		/// <summary>
		/// Indicates whether to scroll the panel smoothly.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1InputPanel.SmoothScrolling", "Indicates whether to scroll the panel smoothly.")]
		[DefaultValue(false)]
		public bool SmoothScrolling
		{
			get
			{
				return _xInputPanel.ScrollablePanel.SmoothScrolling;
			}
			set
			{
				_xInputPanel.ScrollablePanel.SmoothScrolling = value;
			}
		}

		/// <summary>
		/// Gets the position of the scroll bars.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point ScrollPosition
		{
			get
			{
				return _xInputPanel.ScrollablePanel.ScrollPosition;
			}
			set
			{
				_xInputPanel.ScrollablePanel.ScrollPosition = value;
			}
		}

		/// <summary>
		/// Gets maximum scroll position.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point ScrollLimits
		{
			get
			{
				// The scroll bar maxima are negated, so the limits are expressed in the same
				// direction as ScrollPosition, which moves negatively as content scrolls.
				return new Point(-_xInputPanel.ScrollBarHorizontal.Maximum, -_xInputPanel.ScrollBarVertical.Maximum);
			}
		}

		/// <summary>
		/// Indicates whether a user can change data values in the input components using the mouse wheel.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1InputPanel.MouseWheelEdit", "Indicates whether a user can change data values in the input components using the mouse wheel.")]
		[DefaultValue(true)]
		public bool MouseWheelEdit
		{
			get
			{
				return _mouseWheelEdit;
			}
			set
			{
				_mouseWheelEdit = value;
			}
		}

		/// <summary>
		/// Indicates whether the panel operates in the read-only mode.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1InputPanel.ReadOnly", "Indicates whether the panel operates in the read-only mode.")]
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get
			{
				return _readOnly;
			}
			set
			{
				if (_readOnly != value)
				{
					_readOnly = value;
					// During initialization only the flag is stored. EndInit runs BindAndPopulate
					// anyway.
					if (!_initializing)
					{
						_inputComponents.BindAndPopulate();
					}
				}
			}
		}

		/// <summary>
		/// Properties of the built-in tooltip.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1InputPanel.ToolTipSettings", "Properties of the built-in tooltip.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ToolTipSettings ToolTipSettings
		{
			get
			{
				return _tooltipSettings;
			}
		}

		/// <summary>
		/// Indicates whether the tooltip has custom settings.
		/// </summary>
		protected bool ShouldSerializeToolTipSettings()
		{
			return InputUtil.ShouldSerializeObject(_tooltipSettings);
		}

		#endregion }

        /// <summary>
        /// Indicates the method to use when rendering text.
        /// </summary>
		/// <remarks>
		/// This property is not applicable to the current panel.
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override System.Drawing.Text.TextRenderingHint TextRenderingHint
		{
			get
			{
				return base.TextRenderingHint;
			}
			set
			{
				base.TextRenderingHint = value;
			}
		}

		/// <summary>
		/// Collection of input components on this panel.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1InputPanel.Items", "Collection of input components on this panel.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public InputComponentCollection Items
		{
			get
			{
				return _inputComponents;
			}
		}

		/// <summary>
		/// Indicates whether this panel has any input components.
		/// </summary>
		protected bool ShouldSerializeItems()
		{
			return _inputComponents.Count > 0;
		}

        /// <summary>
        /// This property is for internal use by the designer.
        /// </summary>
        [Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(1.0f)]
		public float DesignScaleFactor
		{
			get
			{
				return _designScaleFactor;
			}
			set
			{
				// Values outside [1, 10.1) are ignored silently, and the previous factor is kept.
				// This is the same lower bound of 1 that ScaleControl enforces.
				if (value >= 1.0f && value < 10.1f)
				{
					_designScaleFactor = value;
				}
			}
		}

		/// <summary>
		/// Gets the components controlling focus scope.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public InputComponent FocusedComponent
		{
			get
			{
				// This is null whenever focus is outside the panel. Otherwise the focused
				// element's parents are searched for the nearest XInputElement, so focus inside a
				// part of a component still maps to that component.
				if (ContainsFocus)
				{
					Element elm = FocusedElement;
					while (elm != null)
					{
						XInputElement xe = elm as XInputElement;
						if (xe != null)
						{
							return xe.InputComponent;
						}

						elm = elm.Parent;
					}
				}

				return null;
			}
		}

		#region OVERRIDE STANDARD PROPERTIES

		/// <summary>
		/// The default size of the control.
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				// The default size is 240 x 150 pixels before any scaling.
				return new Size(240, 150);
			}
		}

		/// <summary>
		/// Indicates the cursor that is displayed when the mouse pointer is over the control.
		/// </summary>
		public override Cursor Cursor
		{
			get
			{
				return base.Cursor;
			}
			set
			{
				// _setCursorLocked lets OnCursorChanged pass the event on only for changes made
				// through this setter, Site, or a parent cursor change. Other cursor changes raise
				// no CursorChanged.
				_setCursorLocked = true;
				base.Cursor = value;
				_setCursorLocked = false;
			}
		}

		/// <summary>
		/// Indicates the site of the <see cref="T:C1.Win.InputPanel.C1InputPanel"></see>.
		/// </summary>
		public override ISite Site
		{
			get
			{
				return base.Site;
			}
			set
			{
				_setCursorLocked = true;
				base.Site = value;
				_setCursorLocked = false;
			}
		}

		#region DATA BINDING

		/// <summary>
		/// The specific list in a DataSource object that the panel should display.
		/// </summary>
		[C1Category("Data")]
		[C1Description("C1InputPanel.DataMember", "The specific list in a DataSource object that the panel should display.")]
		[DefaultValue("")]
		[Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof(UITypeEditor))]
		public string DataMember
		{
			get
			{
				return _bindingHandler.DataMember;
			}
			set
			{
				_bindingHandler.DataMember = value;
			}
		}

		/// <summary>
		/// The data source object for the panel.
		/// </summary>
		[C1Category("Data")]
		[C1Description("C1InputPanel.DataSource", "The data source object for the panel.")]
		[DefaultValue(null)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[AttributeProvider(typeof(IListSource))]
		public object DataSource
		{
			get
			{
				return _bindingHandler.DataSource;
			}
			set
			{
				_bindingHandler.DataSource = value;
			}
		}

		#endregion DATA BINDING

		/// <summary>
		/// Indicates the type of border on the <see cref="T:C1.Win.InputPanel.C1InputPanel"></see>.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override BorderStyle BorderStyle
		{
			get
			{
				return base.BorderStyle;
			}
			// The border is drawn from BorderThickness and BorderColor, so the base BorderStyle
			// stays None, as set in Init.
			set
			{
				//... has no impact.
			}
		}

		/// <summary>
		/// This property is not functional in the current panel.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Size ScrollSize
		{
			get
			{
				return base.ScrollSize;
			}
			set
			{
				// Before the handle exists the value is dropped, not stored.
				if (this.IsHandleCreated)
				{
					base.ScrollSize = value;
				}
			}
		}

		/// <summary>
		/// This property is not functional in the current panel.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool ScrollTrack
		{
			get
			{
				return base.ScrollTrack;
			}
			set
			{
				//... has no impact.
			}
		}

		/// <summary>
		/// This property is internal.
		/// </summary>
		[Bindable(false)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		#endregion OVERRIDE STANDARD PROPERTIES

		#endregion }

		#region Public events {


		/// <summary>
		/// Occurs after the user clicks a hyperlink in the tooltip.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("C1InputPanel.ToolTipLinkClicked", "Occurs after the user clicks a hyperlink in the tooltip.")]
		public event ToolTipLinkClickedEventHandler ToolTipLinkClicked;

		/// <summary>
		/// Raises the <see cref="ToolTipLinkClicked"/> event.
		/// </summary>
		/// <param name="e">Arguments of the event.</param>
		protected virtual void OnToolTipLinkClicked(ToolTipLinkClickedEventArgs e)
		{
			if(this.ToolTipLinkClicked != null)
			{
				this.ToolTipLinkClicked(this, e);
			}
		}

		/// <summary>
		/// Occurs before an InputControlHost starts loading from XML.
		/// </summary>
		[C1Category("Serialization")]
		[C1Description("C1InputPanel.ControlHostFromXmlNode", "Occurs before an InputControlHost starts loading from XML.")]
		public event EventHandler<ControlHostFromXmlNodeEventArgs> ControlHostFromXmlNode;

		/// <summary>
		/// Fires the <see cref="ControlHostFromXmlNode"/> event.
		/// </summary>
		/// <param name="e">Arguments of the event.</param>
		protected internal virtual void OnControlHostFromXmlNode(ControlHostFromXmlNodeEventArgs e)
		{
			EventHandler<ControlHostFromXmlNodeEventArgs> handler = ControlHostFromXmlNode;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Occurs when the C1InputPanel control is loaded from XML.
		/// </summary>
		[C1Category("Serialization")]
		[C1Description("C1InputPanel.InputPanelDeserialized", "Occurs when the C1InputPanel control is loaded from XML.")]
		public event EventHandler<EventArgs> InputPanelDeserialized;

		/// <summary>
		/// Fires the <see cref="InputPanelDeserialized"/> event.
		/// </summary>
		/// <param name="e">Arguments of the event.</param>
		protected virtual void OnInputPanelDeserialized(EventArgs e)
		{
			EventHandler<EventArgs> handler = InputPanelDeserialized;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Occurs when an InputComponent is loaded from XML.
		/// </summary>
		[C1Category("Serialization")]
		[C1Description("C1InputPanel.ItemDeserialized", "Occurs when an InputComponent is loaded from XML.")]
		public event EventHandler<ItemDeserializedEventArgs> ItemDeserialized;

		/// <summary>
		/// Fires the <see cref="ItemDeserialized"/> event.
		/// </summary>
		/// <param name="e">Arguments of the event.</param>
		protected virtual void OnItemDeserialized(ItemDeserializedEventArgs e)
		{
			EventHandler<ItemDeserializedEventArgs> handler = ItemDeserialized;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Occurs when layout of the input panel is completed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler LayoutCompleted;

		internal void RaiseLayoutCompleted()
		{
			EventHandler handler = LayoutCompleted;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Dynamic addition of controls to a container is not allowed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new event ControlEventHandler ControlAdded
		{
			// Handlers added to ControlAdded or ControlRemoved are discarded, so they are never
			// called.
			add
			{
			}
			remove
			{
			}
		}

		/// <summary>
		/// Dynamic removal of controls from a container is not allowed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new event ControlEventHandler ControlRemoved
		{
			add
			{
			}
			remove
			{
			}
		}
		#endregion}

		#region Public methods {

		/// <summary>
		/// Suspends layout processing for the <see cref="C1InputPanel"/> control.
		/// </summary>
		/// <remarks>Call this prior to making updates to the panel that might result in multiple
		/// re-layout executions.  When finished performing multiple actions against the panel,
		/// call <see cref="EndUpdate"/> to indicate the layout process can execute now.</remarks>
		public void BeginUpdate()
		{
			// BeginUpdate and EndUpdate calls nest. Only the outermost BeginUpdate stops
			// redrawing; inner calls just count.
			if (_updateScope > 0)
			{
				_updateScope++;
				return;
			}

			_updateScope = 1;
			if (IsHandleCreated)
			{
				// WM_SETREDRAW with 0 stops the window repainting until EndUpdate turns it back
				// on. Without a handle only the counter is set, and IsLayoutSuspended still holds
				// off layout.
				Win32.SendMessage(Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
			}
		}

		/// <summary>
		/// Resumes layout processing for the <see cref="C1InputPanel"/> control.
		/// </summary>
		/// <remarks>Call this after previously having made a call to <see cref="BeginUpdate"/>
		/// to suspend laying out the panel.</remarks>
		public void EndUpdate()
		{
			// Only the call that takes the count from 1 to 0 re-enables drawing and lays out. An
			// EndUpdate without a matching BeginUpdate, at count 0, does nothing.
			if (_updateScope > 1)
			{
				_updateScope--;
				return;
			}

			if (_updateScope != 0)
			{
				_updateScope = 0;
				if (IsHandleCreated)
				{
					// After redraw is re-enabled the whole window, including child controls, is
					// invalidated, because paints were dropped while redraw was off.
					Win32.SendMessage(Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
					Invalidate(true);
				}
				// RefreshLayout runs even without a handle, because IsLayoutSuspended is now false
				// for this scope.
				RefreshLayout();
			}
		}

		/// <summary>
		/// Establishes a data binding to the data source.
		/// </summary>
		/// <param name="dataSource">The data source.</param>
		/// <param name="dataMember">The data member within the data source.</param>
		/// <param name="populate">Indicates whether to populate the input components with the data
		/// from the data source.</param>
		public void SetDataBinding(object dataSource, string dataMember, bool populate)
		{
			// A null member is treated as an empty one, meaning the data source itself is the
			// list.
			if (dataMember == null)
			{
				dataMember = string.Empty;
			}

			// populate picks between replacing the source and filling the components, or only
			// recording the new source without filling them.
			if (populate)
			{
				_bindingHandler.ReplaceDataSource(dataSource, dataMember);
			}
			else
			{
				_bindingHandler.SetDataSource(dataSource, dataMember);
			}
		}

		/// <summary>
		/// Indicates whether the truth tooltip used in this control is external to this control itself.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsExternalTooltip
		{
			// True only when an external SuperTooltip is assigned. In that case EffectiveTooltip
			// is not the inner one.
			get { return (SuperTooltip != null); }
		}

		internal C1SuperTooltipBase GetEffectiveTooltip()
		{
			return EffectiveTooltip;
		}

		#region ToolTip {

		/// <summary>Set tooltip text for the given control.</summary>
		public override void SetToolTip(Control control, string text)
		{
			if(control == this)
			{
				_xInputPanel.ToolTipText = text;
			}
			else
			{
				base.SetToolTip(control, text);
			}
		}

		/// <summary>Get tooltip text for the given control.</summary>
		public override string GetToolTip(Control control)
		{
			if(control == this)
			{
				return _xInputPanel.ToolTipText;
			}
			else
			{
				return base.GetToolTip(control);
			}
		}

		/// <summary>
		/// Displays the specified tooltip text at the specified location.
		/// </summary>
		/// <param name="text">The tooltip text.</param>
		/// <param name="control">The control with which the text is associated.</param>
		/// <param name="pt">The point in the control's coordinates at which to set the tooltip.</param>
		public void ShowToolTip(string text, Control control, Point pt)
		{
			EffectiveTooltip.Show(text, control, pt);
		}

		/// <summary>
		/// Displays the specified tooltip text at the specified location for the specified duration.
		/// </summary>
		/// <param name="text">The tooltip text.</param>
		/// <param name="control">The control with which the text is associated.</param>
		/// <param name="pt">The point in the control's coordinates at which to set the tooltip.</param>
		/// <param name="duration">The time, in milliseconds, the tooltip is displayed.</param>
		public void ShowToolTip(string text, Control control, Point pt, int duration)
		{
			EffectiveTooltip.Show(text, control, pt, duration);
		}

		/// <summary>
		/// Displays the specified tooltip text at the specified location.
		/// </summary>
		/// <param name="text">The tooltip text.</param>
		/// <param name="control">The control with which the text is associated.</param>
		/// <param name="x">The x-coordinate, in control's coordinates, at which to set the tooltip.</param>
		/// <param name="y">The y-coordinate, in control's coordinates, at which to set the tooltip.</param>
		public void ShowToolTip(string text, Control control, int x, int y)
		{
			EffectiveTooltip.Show(text, control, x, y);
		}

		/// <summary>
		/// Displays the specified tooltip text at the specified location for the specified duration.
		/// </summary>
		/// <param name="text">The tooltip text.</param>
		/// <param name="control">The control with which the text is associated.</param>
		/// <param name="x">The x-coordinate, in control's coordinates, at which to set the tooltip.</param>
		/// <param name="y">The y-coordinate, in control's coordinates, at which to set the tooltip.</param>
		/// <param name="duration">The time, in milliseconds, the tooltip is displayed.</param>
		public void ShowToolTip(string text, Control control, int x, int y, int duration)
		{
			EffectiveTooltip.Show(text, control, x, y, duration);
		}

		/// <summary>
		/// Displays the tooltip text of the specified input component at the specified location.
		/// </summary>
		/// <param name="inputComponent">The input component to show tooltip text.</param>
		/// <param name="pt">The point in the C1InputPanel's coordinates at which to set the tooltip.</param>
		public void ShowToolTip(InputComponent inputComponent, Point pt)
		{
			// A duration of -1 is passed when none is given. What it means is decided by the
			// tooltip's Show.
			ShowToolTip(inputComponent, pt, -1);
		}

		/// <summary>
		/// Displays the  tooltip text of the specified input component at the specified location for the specified duration.
		/// </summary>
		/// <param name="inputComponent">The input component to show tooltip text.</param>
		/// <param name="pt">The point in the C1InputPanel's coordinates at which to set the tooltip.</param>
		/// <param name="duration">The time, in milliseconds, the tooltip is displayed.</param>
		public void ShowToolTip(InputComponent inputComponent, Point pt, int duration)
		{
			if (inputComponent != null)
			{
				C1InputPanel inputPanel = inputComponent.InputPanel;
				if (inputPanel != null)
				{
					XInputElement xe = inputComponent.XInputElement;
					// A tooltip is shown only for a visible component hosted by its own panel.
					// Note that it is shown on the component's panel, not necessarily on this one.
					if (xe.IsVisible && xe.HostControl == inputPanel)
					{
						// The text comes from the first non-empty of: the tooltipped element's
						// text, then the adorner text, then the plain tooltip text.
						string text = xe.ToolTippedText;
						if (text.Length == 0)
						{
							text = xe.ErrorMessage;
						}
						if (text.Length == 0)
						{
							text = xe.ToolTipText;
						}
						EffectiveTooltip.Show(text, inputPanel, pt, duration);
					}
				}
			}
		}

		/// <summary>
		/// Displays the tooltip text of the specified input component at the specified location.
		/// </summary>
		/// <param name="inputComponent">The input component to show tooltip text.</param>
		/// <param name="x">The x-coordinate, in C1InputPanel's coordinates, at which to set the tooltip.</param>
		/// <param name="y">The y-coordinate, in C1InputPanel's coordinates, at which to set the tooltip.</param>
		public void ShowToolTip(InputComponent inputComponent, int x, int y)
		{
			ShowToolTip(inputComponent, new Point(x, y), -1);
		}

		/// <summary>
		/// Displays the tooltip text of the specified input component at the specified location for the specified duration.
		/// </summary>
		/// <param name="inputComponent">The input component to show tooltip text.</param>
		/// <param name="x">The x-coordinate, in C1InputPanel's coordinates, at which to set the tooltip.</param>
		/// <param name="y">The y-coordinate, in C1InputPanel's coordinates, at which to set the tooltip.</param>
		/// <param name="duration">The time, in milliseconds, the tooltip is displayed.</param>
		public void ShowToolTip(InputComponent inputComponent, int x, int y, int duration)
		{
			ShowToolTip(inputComponent, new Point(x, y), duration);
		}

		#endregion

		/// <summary>
		/// Gets the input component at the specified point.
		/// </summary>
		/// <param name="point">Position to check for an input component.</param>
		/// <returns><see cref="InputComponent"/> at the specified point.</returns>
		public InputComponent GetItemAt(Point point)
		{
			// The point is in client coordinates. The screen point is needed as well, for the
			// fallback through hosted child windows.
			return GetComponentAt(point, PointToScreen(point), true);
		}

		/// <summary>
		/// Scrolls the specified input component into view.
		/// </summary>
		/// <param name="inputComponent">The input component to scroll.</param>
		public void ScrollIntoView(InputComponent inputComponent)
		{
			if (inputComponent != null)
			{
				C1InputPanel inputPanel = inputComponent.InputPanel;
				if (inputPanel != null)
				{
					XInputElement xe = inputComponent.XInputElement;
					if (xe.IsVisible && xe.HostControl == inputPanel)
					{
						inputPanel.XInputPanel.ScrollablePanel.ScrollIntoView(xe);
						// DoEvents lets the scroll repaint and settle before returning, so callers
						// can read positions straight after. This also runs any pending messages,
						// which can re-enter this control.
						Application.DoEvents();
					}
				}
			}
		}

		/// <summary>
		/// Not applicable.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ScrollIntoView(Point pt)
		{
		}

		/// <summary>
		/// Not applicable.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ScrollIntoView(Rectangle r)
		{
		}

		/// <summary>
		/// Not applicable.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Rectangle GetItemRectangle(InputComponent inputComponent)
		{
			return GetItemBounds(inputComponent);
		}

		/// <summary>
		/// Gets the input component's bounding rectangle in the panel's coordinate system.
		/// </summary>
		/// <param name="inputComponent">The input components whose bounding rectangle to retrieve.</param>
		/// <returns>The input component's bounding rectangle.</returns>
		public Rectangle GetItemBounds(InputComponent inputComponent)
		{
			Rectangle r = Rectangle.Empty;
			if (inputComponent != null)
			{
				C1InputPanel inputPanel = inputComponent.InputPanel;
				if (inputPanel != null)
				{
					XInputElement xe = inputComponent.XInputElement;
					if (xe.IsVisible && xe.HostControl == inputPanel)
					{
						// The result is Rectangle.Empty when the component is null, detached,
						// hidden, or hosted by another control.
						r = inputPanel.GetBounds(xe);
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Gets the bounding rectangle of the specific part of the specific input component,
		/// in the panel's coordinate system.
		/// </summary>
		/// <param name="inputComponent">The input components containig the part.</param>
		/// <param name="elementType">Type of the input component part.</param>
		/// <returns>Bounding rectangle of the specified part.</returns>
		public Rectangle GetItemBounds(InputComponent inputComponent, InputElementType elementType)
		{
			Rectangle r = Rectangle.Empty;
			if (inputComponent != null)
			{
				C1InputPanel inputPanel = inputComponent.InputPanel;
				if (inputPanel != null)
				{
					Element elm = inputComponent.XInputElement;
					if (elm.IsVisible && elm.HostControl == inputPanel)
					{
						// Any element type other than the label or the tooltipped part measures
						// the whole component element.
						if (elementType == InputElementType.ContentElement)
						{
							elm = ((XInputElement)elm).ContentElement;
						}
						else if (elementType == InputElementType.ToolTippedElement)
						{
							elm = ((XInputElement)elm).ToolTippedElement;
						}
						r = inputPanel.GetBounds(elm);
					}
				}
			}
			return r;
		}

		/// <summary>
		/// Not applicable.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetScrollPanelWidth()
		{
			return this.XInputPanel.ScrollablePanel.Width;
		}

		/// <summary>
		/// Not applicable.
		/// </summary>
		/// <param name="fontZoomFactor">This parameter is not applicable to the current panel.</param>
		/// <param name="reapplyTheme">This parameter is not applicable to the current panel. </param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UpdateFontZoom(float fontZoomFactor, bool reapplyTheme = true)
		{
			// Only a real change resets the cached style fonts. Passing reapplyTheme = false just
			// marks the layout dirty and leaves the refresh to the caller.
			if (_fontZoomFactor != fontZoomFactor)
			{
				_fontZoomFactor = fontZoomFactor;
				if (_style != null)
				{
					_style.FontSet.ResetFonts();
				}
				LayoutDirty = true;
				if (reapplyTheme)
				{
					RefreshLayout();
				}
			}
		}

		/// <summary>
		/// Gets the input component that captured the mouse.
		/// </summary>
		/// <returns>
		/// If the mouse has previously been captured by a input component element
		/// within the panel, the capturing component. Otherwise a null value (Nothing
		/// in Visual Basic).
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public InputComponent GetCapturedComponent()
		{
			Element elm = this.CapturedElement;
			if (elm != null)
			{
				// Capture may sit on an inner part, so the nearest XInputElement parent decides
				// the component. Capture outside any component gives null.
				XInputElement xe = (XInputElement)elm.GetParentOfType(typeof(XInputElement));
				if (xe != null)
				{
					return xe.InputComponent;
				}
			}
			return null;
		}

		#endregion }

		#region Overrides {

		/// <summary>
		/// Performs the work of setting the specified bounds of the control.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Every external bounds change is replaced by the auto-size result when AutoSize is
			// on. SetSizeInternal bypasses this so the layout code can set the size it computed.
			if (!_settingSize)
			{
				Size size = GetAutoSizeBounds(width, height);
				width = size.Width;
				height = size.Height;
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		/// <summary>
		/// Indicates whether child controls are scaled together with the panel.
		/// </summary>
		protected override bool ScaleChildren
		{
			get
			{
				// Child controls are not scaled by the standard mechanism. Sizes come from the
				// element layout through DesignScaleFactor.
				return false;
			}
		}

		/// <summary>
		/// Raises the FontChanged event.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			// Style fonts are derived from the control font, so they are reset and the layout
			// redone after a font change.
			base.OnFontChanged(e);
			if (_style != null)
			{
				_style.FontSet.ResetFonts();
			}
			LayoutDirty = true;
			RefreshLayout();
		}

		/// <summary>
		/// Scales the control's location, size, padding and margin.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			float oldScaleFactor = _designScaleFactor;
			// The new scale is the old one times the average of the horizontal and vertical
			// factors. For example, 1.0 scaled by (1.5, 1.25) becomes 1.375. The value is never
			// allowed below 1.
			_designScaleFactor *= (factor.Width + factor.Height) / 2f;
			if (_designScaleFactor < 1f)
			{
				_designScaleFactor = 1f;
			}
			// Values within 1e-5 of a multiple of 0.25 are snapped to it, so repeated
			// multiplication does not drift. For example, 1.2499999 becomes 1.25, while 1.3 stays
			// 1.3 because it is 0.05 away from 1.25.
			float roundedFactor = (float)Math.Round((double)(_designScaleFactor * 4f)) * 0.25f;
			if (Math.Abs(roundedFactor - _designScaleFactor) < 1e-05f)
			{
				_designScaleFactor = roundedFactor;
			}
			// The base scaling runs after the factor is updated, so code reached from it already
			// sees the new factor.
			base.ScaleControl(factor, specified);
			// Tooltip width and layout are touched only when the effective factor really changed,
			// not on every ScaleControl call.
			float ratio = _designScaleFactor / oldScaleFactor;
			if (Math.Abs(ratio - 1f) > 1e-05)
			{
				int maximumWidth = _tooltipSettings.MaximumWidth;
				if (maximumWidth > 0)
				{
					// MaximumWidth is scaled and rounded to nearest, so 300 at a ratio of 1.5
					// becomes 450. A value of 0 or less is left as is.
					_tooltipSettings.MaximumWidth = (int)(maximumWidth * ratio + 0.5f);
				}
				LayoutDirty = true;
				RefreshLayout();
			}
		}

		/// <summary>
		/// Raises the RightToLeftChanged event.
		/// </summary>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			// Direction is copied to the root element inside RefreshLayout, so the layout refresh
			// is needed for RightToLeft to take effect.
			base.OnRightToLeftChanged(e);
			RefreshLayout();
		}

		/// <summary>
		/// Raises the BindingContextChanged event.
		/// </summary>
		protected override void OnBindingContextChanged(EventArgs e)
		{
			base.OnBindingContextChanged(e);
			// Components are rebound only when they have no binding manager yet. Nothing is done
			// while initializing, after disposal, or when BindingContext is null.
			if (!_initializing && !IsDisposed)
			{
				if (BindingContext == null)
				{
					return;
				}
				foreach (InputComponent comp in _inputComponents)
				{
					if (comp.BindingManager == null)
					{
						comp.OnBindingContextChanged();
					}
				}
			}
		}

		/// <summary>
		/// Raises the BackColorChanged event.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e)
		{
			// A semi-transparent BackColor switches Opaque off so the parent shows through. The
			// flag is never turned back on, even when the color later becomes opaque again.
			if (BackColorSemiTransparent())
			{
				SetStyle(ControlStyles.Opaque, false);
			}
			base.OnBackColorChanged(e);
		}

		/// <summary>
		/// Raises the EnabledChanged event.
		/// </summary>
		protected override void OnEnabledChanged(EventArgs e)
		{
			_xInputPanel.Enabled = Enabled;
			base.OnEnabledChanged(e);
			RefreshLayout();
		}

		/// <summary>
		/// Raises the VisibleChanged event.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Editor services are refreshed on each visibility change, and RefreshComponents
			// itself acts only while visible.
			RefreshComponents();
		}

		/// <summary>
		/// Raises the CursorChanged event.
		/// </summary>
		protected override void OnCursorChanged(EventArgs e)
		{
			// CursorChanged is raised only while _setCursorLocked is set. See the Cursor setter.
			if (_setCursorLocked)
			{
				base.OnCursorChanged(e);
			}
		}

		/// <summary>
		/// Raises the CursorChanged event when the parent's cursor changes.
		/// </summary>
		protected override void OnParentCursorChanged(EventArgs e)
		{
			_setCursorLocked = true;
			// The flag is set around the base call, so a cursor inherited from the parent still
			// raises CursorChanged.
			base.OnParentCursorChanged(e);
			_setCursorLocked = false;
		}

		/// <summary>
		/// Raises the PaddingChanged event.
		/// </summary>
		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);
			RefreshLayout();
		}

		/// <summary>
		/// Raises the MouseWheel event.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// While a popup form is open, wheel messages are ignored entirely here, including the
			// base scrolling.
			if (!_isDisposing && PopupFormBase.Current == null)
			{
				XInputElement xe = FocusedElement as XInputElement;
				if (_mouseWheelEdit && xe != null)
				{
					// The wheel edits a value only when the panel or the focused component's
					// hosted control has focus. Otherwise it falls through to scrolling.
					bool focused = this.Focused;
					if (!focused)
					{
						Control hostedControl = xe.InputComponent.HostedControl;
						focused = hostedControl != null && hostedControl.Focused;
					}
					if (focused && xe.HandleMouseWheel(e))
					{
						HandledMouseEventArgs handledArgs = e as HandledMouseEventArgs;
						if (handledArgs != null)
						{
							// A wheel step consumed by a component is marked as handled, so the
							// message does not also bubble to parent controls.
							handledArgs.Handled = true;
						}
						return;
					}
				}
				base.OnMouseWheel(e);
			}
		}

		/// <summary>
		/// Raises the MouseEnter event.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e)
		{
			if (!_isDisposing)
			{
				HandleMouseOverComponentChange(GetMouseOverComponent());
				base.OnMouseEnter(e);
			}
		}

		/// <summary>
		/// Raises the MouseLeave event.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			if (!_isDisposing)
			{
				HandleMouseOverComponentChange(GetMouseOverComponent());
				base.OnMouseLeave(e);
			}
		}

		/// <summary>
		/// Indicates whether the mouse pointer is over the panel or its tooltip.
		/// </summary>
		protected override bool IsMouseInsideXView()
		{
			// A pointer over this panel's tooltip window counts as inside. That keeps hover state
			// from dropping when the pointer moves onto the tooltip.
			IntPtr h = Win32.WindowFromPoint(new Win32.POINT(Control.MousePosition));
			if (h != IntPtr.Zero)
			{
				Control control = Control.FromHandle(h);
				if (EffectiveTooltip.IsTooltipWindow(control))
				{
					return true;
				}
			}
			IntPtr handle = Handle;
			// Otherwise the window under the pointer must be this panel or one of its descendants,
			// so embedded child controls also count as inside.
			while (h != IntPtr.Zero && h != handle)
			{
				h = Win32.GetParent(h);
			}
			return h != IntPtr.Zero;
		}

		/// <summary>
		/// Raises the MouseDown event.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!_isDisposing)
			{
				HandleComponentMouseDown(GetMouseOverComponent(), e);
			}
		}

		/// <summary>
		/// Raises the MouseMove event.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!_isDisposing)
			{
				HandleComponentMouseMove(GetMouseOverComponent(), e);
			}
		}

		/// <summary>
		/// Raises the MouseUp event.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// MouseUp can arrive after the control was disposed by a handler run during the click,
			// so nothing is done then.
			if (!IsDisposed)
			{
				base.OnMouseUp(e);
				if (!_isDisposing)
				{
					HandleComponentMouseUp(GetMouseOverComponent(), e);
				}
			}
		}

		/// <summary>
		/// Raises the Click event.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			// Capture is released before Click handlers run. Handlers that open dialogs or popups
			// therefore do not leave the mouse captured by the panel.
			Win32.ReleaseCapture();
			base.OnClick(e);
		}

		/// <summary>
		/// Raises the DoubleClick event.
		/// </summary>
		protected override void OnDoubleClick(EventArgs e)
		{
			Win32.ReleaseCapture();
			base.OnDoubleClick(e);
			if (!_isDisposing)
			{
				HandleComponentDoubleClick(GetMouseOverComponent());
			}
		}

		/// <summary>
		/// Raises the LostFocus event.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (!_isDisposing && FocusedElement != null)
			{
				_lostFocus = true;
				// With no active form, such as when the application is deactivated, the focused
				// element loses focus at once. Otherwise HasLostFocus stays true until focus
				// returns.
				if (Form.ActiveForm == null)
				{
					_lostFocus = false;
					FocusedElement.OnLostFocus(e);
					if (FocusedElement != null)
					{
						Invalidate(FocusedElement);
					}
				}
			}
		}

		/// <summary>
		/// Raises the GotFocus event.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			// Without a focused element there is nothing to restore, so the lost-focus flag is
			// cleared before the base runs. It is cleared again after the base in every case.
			if (FocusedElement == null)
			{
				_lostFocus = false;
			}
			base.OnGotFocus(e);
			_lostFocus = false;
		}

		/// <summary>
		/// Determines whether the specified key is a regular input key.
		/// </summary>
		public override bool IsInputKey(Control ctl, Keys keyData)
		{
			// While a popup is open, Tab and Shift+Tab go to the control as input instead of
			// moving focus out of the panel.
			if (keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab))
			{
				if (PopupFormBase.Current != null)
				{
					return true;
				}
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Processes Windows messages.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_CONTEXTMENU && WndProc_InteractiveContextMenuItemClicked((uint)m.LParam))
			{
				return;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Paints the background of the control.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			// Background painting runs only for semi-transparent colors. Otherwise the opaque root
			// element paints everything itself.
			if (!IsLayoutSuspended && BackColorSemiTransparent())
			{
				base.OnPaintBackground(pevent);
			}
		}

		/// <summary>
		/// Raises the Paint event.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Nothing is painted while updates are suspended or during initialization or disposal.
			// EndUpdate invalidates afterwards.
			if (IsLayoutSuspended)
			{
				return;
			}
			base.OnPaint(e);
			// At design time a panel without a border gets a dashed outline so that it stays
			// visible on the form.
			if (BorderThickness == 0 && DesignMode)
			{
				ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Dashed);
			}
		}

		/// <summary>
		/// Processes a mnemonic character.
		/// </summary>
		protected override bool ProcessMnemonic(char charCode)
		{
			// A mnemonic is refused if this panel or any ancestor is disabled or hidden.
			for (Control control = this; control != null; control = control.Parent)
			{
				if (!control.Enabled || !control.Visible)
				{
					return false;
				}
			}
			// Only top-level content elements are checked, and the first visible, enabled match
			// handles the key.
			foreach (Element child in _xInputPanel.ContentElement.Children)
			{
				XInputElement xe = child as XInputElement;
				if (xe != null && xe.Visible && xe.Enabled && xe.IsMnemonicMatch(charCode))
				{
					return xe.ProcessMnemonic(charCode);
				}
			}
			return false;
		}

		private void OnImageListRecreateHandle(object sender, EventArgs e)
		{
			RefreshLayout();
		}

		private void OnImageListDispose(object sender, EventArgs e)
		{
			// The list is detached when it is disposed, so the panel never draws from a disposed
			// ImageList.
			if (_imageList != null)
			{
				_imageList.RecreateHandle -= new EventHandler(this.OnImageListRecreateHandle);
				_imageList.Disposed -= new EventHandler(this.OnImageListDispose);
				_imageList = null;
			}
		}

		private void _tooltip_LinkClicked(object sender, C1SuperLabelLinkClickedEventArgs e)
		{
			C1SuperTooltipBase tooltip = sender as C1SuperTooltipBase;
			// A tooltip in tracking mode is hidden and its form is reactivated and focused.
			// WM_NCACTIVATE with 1 repaints the title bar as active when the form is not the
			// active one.
			if (tooltip != null && tooltip.TrackingMode)
			{
				tooltip.Hide();
				Form form = FindForm();
				if (form != null)
				{
					if (form != Form.ActiveForm)
					{
						Win32.SendMessage(form.Handle, WM_NCACTIVATE, (IntPtr)1, IntPtr.Zero);
					}
					if (form.CanFocus)
					{
						form.Focus();
					}
					if (form.AllowTransparency)
					{
						form.Invalidate();
					}
				}
			}
			// The public event fires for every link click, whether or not the tooltip was
			// tracking.
			OnToolTipLinkClicked(new ToolTipLinkClickedEventArgs(e.Button, e.HRef, e.Target));
		}

		private Size GetAutoSizeBounds(int width, int height)
		{
			// Auto-size needs a handle for a Graphics and the root element. Without either, the
			// requested size passes through unchanged.
			if (AutoSize && IsHandleCreated && this.XInputPanel != null)
			{
				// The content is marked dirty so that Layout really measures again rather than
				// returning cached bounds.
				this.XInputPanel.ContentElement.SetDirty(true);
				Size size;
				using (Graphics graphics = CreateGraphics())
				{
					this.XInputPanel.Layout(graphics);
				}
				size = this.XInputPanel.ContentElement.Bounds.Size;
				Element panel = this.XInputPanel;
				// The size is the content plus element margins, element padding and the panel
				// Padding. Content 200 x 100 with margins of width 2, style padding of width 4 and
				// Padding of width 6 gives a width of 212, and height is computed the same way.
				size.Width = size.Width + (panel.Style.Margins.Width + panel.Style.Padding.Width + Padding.Size.Width);
				size.Height = size.Height + (panel.Style.Margins.Height + panel.Style.Padding.Height + Padding.Size.Height);
				width = size.Width;
				height = size.Height;
			}
			return new Size(width, height);
		}

		internal void SetSizeInternal(Size size)
		{
			_settingSize = true;
			// _settingSize makes SetBoundsCore skip the auto-size adjustment for this call.
			base.Size = size;
			_settingSize = false;
		}

		#endregion }

		#region Internal and protected {

		internal bool IsInitializing
		{
			get
			{
				// Disposal counts as initializing, so components skip binding work while being
				// torn down.
				return (_initializing || _isDisposing);
			}
		}

		internal bool IsLayoutSuspended
		{
			get
			{
				// Layout is suspended during BeginUpdate scopes, initialization and disposal
				// alike.
				return (_updateScope > 0 || _initializing || _isDisposing);
			}
		}

		internal bool IsDesignMode
		{
			get
			{
				return DesignMode;
			}
		}

		/// <summary>
		/// Gets the root element of the panel.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public XInputPanel XInputPanel
		{
			get
			{
				return _xInputPanel;
			}
		}

		internal bool HasCheckedBackground
		{
			get
			{
				return _xInputPanel.HasCheckedBackground;
			}
		}

		internal bool HasLostFocus
		{
			get
			{
				return _lostFocus;
			}
		}

		internal bool IsRightToLeft
		{
			get
			{
				return (RightToLeft == RightToLeft.Yes);
			}
		}

		internal InputPanelStyleBuilder StyleBuilder
		{
			get
			{
				return _xInputPanel.StyleBuilder;
			}
		}

		#region Styles {

		private bool OwnsStyle
		{
			get
			{
				return _ownsStyle;
			}
			set
			{
				_ownsStyle = value;
			}
		}

		private void DisposeStyle()
		{
			if (_style != null)
			{
				_style.StyleChanged -= new EventHandler(this.OnInputStyleChanged);
				if (OwnsStyle)
				{
					OwnsStyle = false;
					_style.Dispose();
				}
				_style = null;
			}
		}

		internal bool LayoutDirty
		{
			get
			{
				return _layoutDirty;
			}
			set
			{
				_layoutDirty = value;
			}
		}

		private bool BackColorSemiTransparent()
		{
			Color background = BackColor;
			// Empty is not semi-transparent even though its alpha is 0. Only a set color with
			// alpha below 255 counts.
			return !background.IsEmpty && background.A < 255;
		}

		internal float FontZoomFactor
		{
			get
			{
				return _fontZoomFactor;
			}
		}

		/// <summary>
		/// Zooms-up number by the designScaleFactor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Zoom(int n)
		{
			// Zoom rounds to nearest, but adds 0.4995 instead of 0.5, so exact halves round toward
			// zero. At factor 1.5, n = 3 gives 4.5 which becomes 4, n = 5 gives 7.5 which becomes
			// 7, and n = -3 gives -4. Zero is handled by the negative branch and stays 0.
			return (int)(_designScaleFactor * n + (n > 0 ? 0.4995f : -0.4995f));
		}

		/// <summary>
		/// Zooms-down number by the designScaleFactor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Unzoom(int n)
		{
			// Unzoom is the inverse of Zoom with the same rounding. At factor 1.5, n = 9 gives 6,
			// and n = 10 gives 6.67 which becomes 7. Zoom and then Unzoom does not always return
			// the original value once rounding occurs.
			return (int)(n / _designScaleFactor + (n > 0 ? 0.4995f : -0.4995f));
		}

		internal Size ZoomSize(int w, int h)
		{
			return new Size(Zoom(w), Zoom(h));
		}

		internal Size ZoomSize(Size s)
		{
			return new Size(Zoom(s.Width), Zoom(s.Height));
		}

		internal Thickness ZoomThickness(int k)
		{
			return new Thickness(Zoom(k));
		}

		internal Thickness ZoomThickness(int horiz, int vert)
		{
			return new Thickness(Zoom(horiz), Zoom(vert));
		}

		internal Thickness ZoomThickness(int l, int t, int r, int b)
		{
			return new Thickness(Zoom(l), Zoom(t), Zoom(r), Zoom(b));
		}

		private void ApplyTooltipStyle()
		{
			ToolTipSettings settings = _tooltipSettings;
			InputStyle style = this.InputStyle;

			settings.DefaultBackgroundGradient = (ToolTipGradient)style.ConstSet[StyleConst.TooltipGradient];
			settings.OriginalFont = style.FontSet[StyleFont.Tooltip].GetFont(Font, _fontZoomFactor);

			// The tooltip background is made opaque, because the tooltip window does not blend
			// with what lies under it.
			settings.DefaultBackColor = InputUtil.MakeOpaque(style.ColorSet[StyleColor.TooltipBackground]);
			settings.DefaultForeColor = style.ColorSet[StyleColor.TooltipText];
			settings.DefaultBorderColor = style.ColorSet[StyleColor.TooltipBorder];

			settings.DefaultBorder = style.FlagSet[StyleFlag.TooltipBorder];
			settings.DefaultShadow = style.FlagSet[StyleFlag.TooltipShadow];
			settings.DefaultRoundedCorners = style.FlagSet[StyleFlag.TooltipRoundedCorners];
			settings.DefaultUseFading = style.FlagSet[StyleFlag.TooltipUseFading];
		}

		internal void RaiseBackgroundImageChanged()
		{
			OnBackgroundImageChanged(EventArgs.Empty);
		}

		internal void RaiseBackgroundImageLayoutChanged()
		{
			OnBackgroundImageLayoutChanged(EventArgs.Empty);
		}

		internal void RaiseBackColorChanged()
		{
			OnBackColorChanged(EventArgs.Empty);
		}

		internal void RaiseForeColorChanged()
		{
			OnForeColorChanged(EventArgs.Empty);
		}

		internal void RefreshComponents()
		{
			// Editor services are refreshed only at run time and only while visible. Load and
			// OnVisibleChanged both rely on this.
			if (Visible && !DesignMode)
			{
				foreach (InputComponent comp in _inputComponents)
				{
					comp.OnEditorServiceChanged();
				}
			}
		}

		#endregion }

		#region Items processing {

		/// <summary>
        /// Removes the input components of the panel at design time.
        /// </summary>
        /// <param name="selectPanel">Indicates whether to select the panel on the design surface first.</param>
        /// <returns>
        /// true if the collection contained components that were not sited; otherwise false.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool PurgeItemsAtDesignTime(bool selectPanel)
		{
			ISite site = ((IComponent)(this)).Site;
			IComponentChangeService ics = null;
			ISelectionService iss = null;
			bool mustHandleLoadCollection = false;

			if (site != null)
			{
				ics = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
				iss = (ISelectionService)site.GetService(typeof(ISelectionService));
			}

			// Without designer services the items are just cleared.
			if (ics == null || iss == null)
			{
				_inputComponents.Clear(true);
			}
			else
			{
				if (selectPanel)
				{
					iss.SetSelectedComponents(new IComponent[] { this });
				}

				// Sited components are removed through the change service. Unsited ones exist, for
				// example, after a runtime load, and are only flagged.
				foreach (InputComponent comp in _inputComponents)
				{
					if (comp.Site != null)
					{
						comp.ClearCollectionOnDesignSurface(ics);
					}
					else
					{
						mustHandleLoadCollection = true;
					}
				}

				PropertyDescriptor prop = TypeDescriptor.GetProperties(this)["Items"];
				ics.OnComponentChanging(this, prop);
				// When unsited components exist, only the sited ones are removed and disposed. The
				// loop runs backwards so that removals do not shift the indexes still to be
				// visited. The unsited ones remain, and the method returns true for them.
				if (!mustHandleLoadCollection)
				{
					_inputComponents.Clear(true);
				}
				else
				{
					for (int i = _inputComponents.Count - 1; i >= 0; i--)
					{
						InputComponent comp = _inputComponents[i];
						if (comp.Site != null)
						{
							_inputComponents.RemoveAt(i);
							comp.Dispose();
						}
					}
				}
				ics.OnComponentChanged(this, prop, null, null);
			}

			return mustHandleLoadCollection;
		}

		internal void RefreshLayout()
		{
			// Tooltip styling, direction and layout are applied together, and all are skipped
			// while layout is suspended.
			if (!IsLayoutSuspended)
			{
				ApplyTooltipStyle();
				_xInputPanel.RightToLeft = IsRightToLeft;
				_xInputPanel.PerformLayout();
			}
		}

		private bool WndProc_InteractiveContextMenuItemClicked(uint item)
		{
			InputComponent comp = null;

			// WM_CONTEXTMENU packs screen coordinates into the low and high 16 bits of LParam.
			// Each half is cast through short so that negative coordinates survive on monitors
			// left of or above the primary one. For example, 0xFFF60010 gives x = 16 and y = -10.
			int x = unchecked((short)(item & 0xFFFF));
			int y = unchecked((short)(item >> 16));

			// An LParam of all ones means the menu was requested from the keyboard, not the mouse.
			// In that case the target is the component owning the focused element, and x and y are
			// both -1, which ShowContextMenu treats as "no position".
			if (item == uint.MaxValue)
			{
				XInputElement xe = FocusedElement as XInputElement;
				if (xe != null)
				{
					comp = xe.InputComponent;
				}
			}
			else
			{
				Point screenPt = new Point(x, y);
				// Hit testing gives false for ignoreEmbeddedControl, so a disabled component
				// yields null here and no context menu is offered for it.
				comp = GetComponentAt(PointToClient(screenPt), screenPt, false);
			}

			// Returning true tells WndProc to swallow the message. That happens only when a
			// component was found and its handler marked the event Handled. Otherwise the default
			// context menu processing still runs.
			return comp != null && ShowContextMenu(comp, x, y);
		}

		internal bool ShowContextMenu(InputComponent inputComponent, int x, int y)
		{
			// A position of (-1, -1) is replaced by the centre of the component's label, in screen
			// coordinates. For a label at screen (100, 40) sized 60 x 20 this gives x = 100 + 30 =
			// 130 and y = 40 + 10 = 50.
			if (x == -1 && y == -1)
			{
				Rectangle r = RectangleToScreen(GetBounds(inputComponent.XInputElement.ContentElement));
				x = r.Width >> 1;
				x += r.X;
				y = r.Height >> 1;
				y += r.Y;
			}

			// The tooltip is hidden before the component is asked, so it never overlaps a menu the
			// handler may open.
			EffectiveTooltip.Hide();
			ContextMenuShowingEventArgs e = new ContextMenuShowingEventArgs(x, y);
			inputComponent.OnShowingContextMenu(e);
			return e.Handled;
		}
		#endregion }

		#region Input devices processing {

		internal void HandleComponentMouseMove(InputComponent mouseOverComponent, MouseEventArgs e)
		{
			// While a component holds capture, it gets every move even when the pointer is outside
			// it, and hover changes are not tracked.
			if (_capturedComponent != null)
			{
				_capturedComponent.OnMouseMove(e);
			}
			else
			{
				HandleMouseOverComponentChange(mouseOverComponent);

				if (mouseOverComponent != null && mouseOverComponent.IsComponentEnabled)
                {
					mouseOverComponent.OnMouseMove(e);
				}
			}
		}

		internal void HandleComponentMouseDown(InputComponent mouseOverComponent, MouseEventArgs e)
		{
			if (_capturedComponent != null)
			{
				// A non-left press during capture goes to the capturing component, which keeps
				// capture.
				if (e.Button != MouseButtons.Left)
				{
					_capturedComponent.OnMouseDown(e);
					return;
				}
				// A new left press while capture is still held first sends a synthetic left
				// release to the old holder. A component therefore never sees two presses without
				// a release.
				_capturedComponent.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, e.X, e.Y, e.Delta));
				_capturedComponent = null;
			}

			HandleMouseOverComponentChange(mouseOverComponent);
			if (mouseOverComponent != null && mouseOverComponent.IsComponentEnabled)
			{
				if (e.Button == MouseButtons.Left)
				{
					// Only a left press takes capture. Other buttons go to the component under the
					// pointer without capturing.
					_capturedComponent = mouseOverComponent;
				}
				mouseOverComponent.OnMouseDown(e);
			}
		}
		internal void HandleComponentMouseUp(InputComponent mouseOverComponent, MouseEventArgs e)
		{
			if (_capturedComponent != null)
			{
				_capturedComponent.OnMouseUp(e);
				// Only the left release ends capture, matching the rule that only a left press
				// starts it.
				if (e.Button == MouseButtons.Left)
				{
					_capturedComponent = null;
				}
			}
			else if (mouseOverComponent != null && mouseOverComponent.IsComponentEnabled)
			{
				mouseOverComponent.OnMouseUp(e);
			}

			// Hover is updated after the release, so leave and enter events follow the component
			// that handled the release.
			HandleMouseOverComponentChange(mouseOverComponent);
		}
		internal void HandleComponentDoubleClick(InputComponent mouseOverComponent)
		{
			if (mouseOverComponent != null && mouseOverComponent.IsToolTipEnabled)
			{
				mouseOverComponent.DoShowTextAndTooltip(true);
			}
		}
		private void HandleMouseOverComponentChange(InputComponent mouseOverComponent)
		{
			if (mouseOverComponent != _mouseOverComponent)
			{
				// Leave and enter are sent only to enabled components, but the hover field is
				// updated anyway, so a disabled component still counts as current.
				if (_mouseOverComponent != null && _mouseOverComponent.IsComponentEnabled)
				{
					_mouseOverComponent.OnMouseLeave(EventArgs.Empty);
				}
				_mouseOverComponent = mouseOverComponent;
				if (mouseOverComponent != null && mouseOverComponent.IsComponentEnabled)
				{
					mouseOverComponent.OnMouseEnter(EventArgs.Empty);
				}
			}
		}

		private InputComponent GetMouseOverComponent()
		{
			// The current pointer position is used rather than event coordinates, so MouseEnter
			// and MouseLeave, which have no coordinates, work too.
			Point screenPt = Control.MousePosition;
			return GetComponentAt(PointToClient(screenPt), screenPt, false);
		}

		private InputComponent GetComponentAt(
			Point clientPt, Point screenPt, bool ignoreEmbeddedControl)
		{
			// When no element is hit, for example over an embedded child window, the window under
			// the point is walked up to the panel's direct child. The element in that control's
			// Tag is used only if it belongs to this panel.
			Element elm = HitTest(clientPt);
			if (elm == null)
			{
				IntPtr h = Win32.WindowFromPoint(new Win32.POINT(screenPt));
				if (h != IntPtr.Zero)
				{
					IntPtr h2 = Win32.GetParent(h);
					IntPtr t = Handle;
					while (h2 != IntPtr.Zero && h2 != t)
					{
						h = h2;
						h2 = Win32.GetParent(h2);
					}
					if (h2 == t)
					{
						Control control = Control.FromHandle(h);
						if (control != null)
						{
							elm = control.Tag as Element;
							if (elm == null || elm.HostControl != this)
							{
								elm = null;
							}
						}
					}
				}
			}

			XInputElement xElm = elm as XInputElement;
			// A hit on an inner part is mapped to the nearest XInputElement parent.
			if (elm != null && xElm == null)
			{
				xElm = elm.GetParentOfType(typeof(XInputElement)) as XInputElement;
			}
			// GetItemAt passes true and so returns disabled components too. Mouse routing passes
			// false and gets null for them.
			if (xElm == null || (!ignoreEmbeddedControl && !xElm.IsEnabled))
			{
				return null;
			}
			else
			{
				return xElm.InputComponent;
			}
		}
		#endregion }

		#endregion }

		#region ThemeResolution support
		/// <summary>
		/// Applies the specified theme to the panel.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ThemeChanged(object newTheme)
		{
			ThemeReader theme = null;
			if (newTheme != null)
			{
				theme = new ThemeReader(newTheme);
			}

			var inputStyle = _style;
			// createdInputStyle records whether the panel must take ownership of the new style
			// after it is filled.
			var createdInputStyle = false;

			// A shared or missing style is never changed in place. A new style is built and owned
			// instead, while a style this panel already owns is reused.
			if (inputStyle == null || !OwnsStyle)
			{
				inputStyle = new InputStyle();
				createdInputStyle = true;
            }
            System.Drawing.Image backgroundImage = null;
			if (theme == null)
			{
				// A null theme resets the style to the default color and lightness and clears the
				// background image.
				inputStyle.Refresh(InputStyle.DefaultThemeColor, InputStyle.DefaultThemeLightness, false);
			}
			else
			{
				ApplyThemeToStyle(inputStyle, theme);

				// Optionally apply background image as well
				string backgroundKey = ContentPath + "BackgroundImage";
				// A theme without a background image also clears the current one, since
				// backgroundImage stays null.
				if (theme.HasValue(backgroundKey))
				{
					backgroundImage = theme.GetImage(backgroundKey);
				}
			}

			if (createdInputStyle)
			{
				// The new style is assigned before OwnsStyle is set, so the setter disposes the
				// old style only if that one was owned.
				this.InputStyle = inputStyle;
				OwnsStyle = true;
            }

			BackgroundImage = backgroundImage;

			// Themes reach the controls inside InputControlHost items, including those nested in
			// layout panels, only when IsThemedControlHost is true.
			if (IsThemedControlHost)
			{
				foreach(InputComponent ic in this.Items)
				{
					ApplyThemeToChildComponents(ic, newTheme);
				}
			}
		}

		private void ApplyThemeToChildComponents(InputComponent ic, object newTheme)
		{
			// If the child component is an InputLayoutPanel, recursively process each child.
			if (ic is InputLayoutPanelBase panel)
			{
				foreach(InputComponent panelChild in panel.Items)
				{
					ApplyThemeToChildComponents(panelChild, newTheme);
				}
			}

			if (ic is InputControlHost controlHostElement)
			{
				// Reflection to access the ControlHost's Control object
				var controlProperty = controlHostElement.Control?.GetType().GetMethod("ThemeChanged", BindingFlags.Public | BindingFlags.Instance);

				controlProperty?.Invoke(controlHostElement.Control, new object[] { newTheme });
			}
		}

		internal static void ApplyThemeToStyle(InputStyle inputStyle, ThemeReader theme)
		{
			// Palette color and lightness are read first, with Blue and LightGray as fallbacks.
			// Refresh resets the style from them, and the specific keys below then override parts
			// of it.
			var themeColor = theme.GetValue<ThemeColor>(
				PalettePath + "ThemeColor", ThemeColor.Blue);
			var lightness = theme.GetValue<ThemeLightness>(
				PalettePath + "ThemeLightness", ThemeLightness.LightGray);

			// All changes are batched between BeginUpdate and EndUpdate, and finally guarantees
			// EndUpdate even if a key fails to convert.
			inputStyle.BeginUpdate();
			try
			{
				inputStyle.Refresh(themeColor, lightness, false);

				// Theme keys are paths built from the constants above. This one is
				// "C1InputPanel\Content\Default\Background". A key missing from the theme leaves
				// the refreshed default in place.
				ApplyThemeBrush(theme, inputStyle, StyleBrush.Panel,
					ContentPath + DefaultState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.Text,
					ContentPath + DefaultState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.DisabledText,
					ContentPath + DisabledState + "TextColor");
				ApplyThemeFlag(theme, inputStyle, StyleFlag.ElementRoundedCorners,
					ElementsPath + "ElementRoundedCorners");
				ApplyThemeFlag(theme, inputStyle, StyleFlag.TextBoxUnderLine,
					ElementsPath + "TextBoxUnderLine");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.GroupHeader,
					GroupHeaderPath + DefaultState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.HeaderText,
					GroupHeaderPath + DefaultState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.HeaderGlyph,
					GroupHeaderPath + DefaultState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.HeaderDisabledText,
					GroupHeaderPath + DisabledState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.HeaderGlyphDisabled,
					GroupHeaderPath + DisabledState + "GlyphColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.CollapseGroup,
					GroupHeaderPath + "CollapseGroupGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.ExpandGroup,
					GroupHeaderPath + "ExpandGroupGlyph");
				ApplyThemeFont(theme, inputStyle, StyleFont.HeaderText,
					GroupHeaderPath + "Font");
				ApplyThemeFlag(theme, inputStyle, StyleFlag.HeaderTextFontPadding,
					GroupHeaderPath + "FontPadding");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.Button,
					ButtonsPath + DefaultState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonText,
					ButtonsPath + DefaultState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonBorder,
					ButtonsPath + DefaultState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.DropDownArrow,
					ButtonsPath + DefaultState + "ArrowColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ButtonDisabled,
					ButtonsPath + DisabledState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonDisabledText,
					ButtonsPath + DisabledState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonDisabledBorder,
					ButtonsPath + DisabledState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.DropDownArrowDisabled,
					ButtonsPath + DisabledState + "ArrowColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ButtonHot,
					ButtonsPath + HotState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonHotText,
					ButtonsPath + HotState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonHotBorder,
					ButtonsPath + HotState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.DropDownArrowHot,
					ButtonsPath + HotState + "ArrowColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ButtonPressed,
					ButtonsPath + HotPressedState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonPressedText,
					ButtonsPath + HotPressedState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonPressedBorder,
					ButtonsPath + HotPressedState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.DropDownArrowPressed,
					ButtonsPath + HotPressedState + "ArrowColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ButtonToggled,
					ButtonsPath + PressedState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonToggledText,
					ButtonsPath + PressedState + "TextColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.CheckBox,
					CheckBoxBoxPath + DefaultState + "Background");
				ApplyThemeBrush(theme, inputStyle, StyleBrush.CheckBoxChecked,
					CheckBoxBoxPath + CheckedState + "Background");
				ApplyThemeBrush(theme, inputStyle, StyleBrush.CheckBoxDisabled,
					CheckBoxBoxPath + DisabledState + "Background");
				ApplyThemeConst(theme, inputStyle, StyleConst.CheckBoxSize,
					CheckBoxBoxPath + "Size");

				ApplyThemeColor(theme, inputStyle, StyleColor.CheckMark,
					CheckBoxMarkPath + DefaultState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.CheckMarkDisabled,
					CheckBoxMarkPath + DisabledState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.CheckMarkHot,
					CheckBoxMarkPath + HotState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.CheckMarkPressed,
					CheckBoxMarkPath + HotPressedState + "GlyphColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.CheckMark,
					CheckBoxMarkPath + "CheckMarkGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.IndeterminateMark,
					CheckBoxMarkPath + "IndeterminateGlyph");

				ApplyThemeColorFromBrush(theme, inputStyle, StyleColor.BoxBackground,
					EditBoxPath + DefaultState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.BoxText,
					EditBoxPath + DefaultState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.BoxBorder,
					EditBoxPath + DefaultState + "BorderColor");

				ApplyThemeColorFromBrush(theme, inputStyle, StyleColor.BoxDisabledBackground,
					EditBoxPath + DisabledState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.BoxDisabledText,
					EditBoxPath + DisabledState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.BoxDisabledBorder,
					EditBoxPath + DisabledState + "BorderColor");

				ApplyThemeColor(theme, inputStyle, StyleColor.BoxHotBorder,
					EditBoxPath + HotState + "BorderColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ProgressBar,
					ProgressBarPath + DefaultState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ProgressBarBorder,
					ProgressBarPath + DefaultState + "BorderColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ProgressBarDisabled,
					ProgressBarPath + DisabledState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ProgressBarDisabledBorder,
					ProgressBarPath + DisabledState + "BorderColor");

				ApplyThemeConst(theme, inputStyle, StyleConst.ProgressBarPadding,
					ProgressBarPath + "Padding");

				ApplyThemeColor(theme, inputStyle, StyleColor.TrackBarSlider,
					TrackBarPath + DefaultState + "SliderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.TrackBarGlyph,
					TrackBarPath + DefaultState + "GlyphColor");

				ApplyThemeColor(theme, inputStyle, StyleColor.TrackBarSliderDisabled,
					TrackBarPath + DisabledState + "SliderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.TrackBarGlyphDisabled,
					TrackBarPath + DisabledState + "GlyphColor");

				ApplyThemeColor(theme, inputStyle, StyleColor.TrackBarGlyphHot,
					TrackBarPath + HotState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.TrackBarGlyphPressed,
					TrackBarPath + HotPressedState + "GlyphColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.MinusButton,
					TrackBarPath + "MinusGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.PlusButton,
					TrackBarPath + "PlusGlyph");
				ApplyThemeConst(theme, inputStyle, StyleConst.TrackBarThumbWidth,
					TrackBarPath + "ThumbWidth");
				ApplyThemeConst(theme, inputStyle, StyleConst.TrackBarThumbHeight,
					TrackBarPath + "ThumbHeight");
				ApplyThemeConst(theme, inputStyle, StyleConst.TrackBarTickWidth,
					TrackBarPath + "TickWidth");
				ApplyThemeConst(theme, inputStyle, StyleConst.TrackBarTickHeight,
					TrackBarPath + "TickHeight");

				ApplyThemeColor(theme, inputStyle, StyleColor.ItemSeparator,
					ElementsMiscPath + "SeparatorColor");
				ApplyThemeConst(theme, inputStyle, StyleConst.NavigatorSeparatorWidth,
					ElementsMiscPath + "NavigatorSeparatorWidth");
				ApplyThemeConst(theme, inputStyle, StyleConst.RadioBoxSize,
					ElementsMiscPath + "RadioBoxSize");
				ApplyThemeConst(theme, inputStyle, StyleConst.RadioMarkSize,
					ElementsMiscPath + "RadioMarkSize");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.SmallArrowUp,
					ElementsMiscPath + "ArrowUpGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.SmallArrowDown,
					ElementsMiscPath + "ArrowDownGlyph");
				ApplyThemeFont(theme, inputStyle, StyleFont.Text,
					ElementsPath + "Font");
				ApplyThemeFlag(theme, inputStyle, StyleFlag.TextFontPadding,
					ElementsPath + "FontPadding");

				ApplyThemeColorFromBrush(theme, inputStyle, StyleColor.DropDownBackground,
					DropDownsPath + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.DropDownBorder,
					DropDownsPath + "BorderColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.MenuHeader,
					MenuHeaderPath + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.MenuHeaderText,
					MenuHeaderPath + "TextColor");
				ApplyThemeFont(theme, inputStyle, StyleFont.MenuHeader,
					MenuHeaderPath + "Font");
				ApplyThemeFlag(theme, inputStyle, StyleFlag.MenuHeaderFontPadding,
					MenuHeaderPath + "FontPadding");

				ApplyThemeColor(theme, inputStyle, StyleColor.MenuText,
					MenuItemsPath + DefaultState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.MenuDisabledText,
					MenuItemsPath + DisabledState + "TextColor");
				ApplyThemeBrush(theme, inputStyle, StyleBrush.MenuHot,
					MenuItemsPath + HotState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.MenuHotText,
					MenuItemsPath + HotState + "TextColor");
				ApplyThemeBrush(theme, inputStyle, StyleBrush.MenuPressed,
					MenuItemsPath + PressedState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.MenuPressedText,
					MenuItemsPath + PressedState + "TextColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.MenuCheckBox,
					MenuCheckPath + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.MenuCheckBoxBorder,
					MenuCheckPath + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.MenuCheckMark,
					MenuCheckPath + "GlyphColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.MenuCheckMark,
					MenuCheckPath + "CheckMarkGlyph");

				ApplyThemeColor(theme, inputStyle, StyleColor.SubmenuArrow,
					SubmenuArrowPath + DefaultState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.DisabledSubmenuArrow,
					SubmenuArrowPath + DisabledState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.HotSubmenuArrow,
					SubmenuArrowPath + HotState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.PressedSubmenuArrow,
					SubmenuArrowPath + PressedState + "GlyphColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.SubmenuArrow,
					SubmenuArrowPath + "Glyph");

				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonBoxBorder,
					ButtonBoxPath + DefaultState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.StackScrollArrow,
					ButtonBoxPath + DefaultState + "GlyphColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.ButtonBoxHotBorder,
					ButtonBoxPath + HotState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.StackScrollHotArrow,
					ButtonBoxPath + HotState + "GlyphColor");
				ApplyThemeConst(theme, inputStyle, StyleConst.StackScrollButtonHeight,
					ButtonBoxPath + "StackScrollHeight");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.CalendarHeader,
					CalendarHeaderPath + DefaultState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.CalendarHeaderText,
					CalendarHeaderPath + DefaultState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.CalendarArrowGlyph,
					CalendarHeaderPath + DefaultState + "GlyphColor");

				ApplyThemeColor(theme, inputStyle, StyleColor.CalendarArrowGlyphHot,
					CalendarHeaderPath + HotState + "GlyphColor");

				ApplyThemeColor(theme, inputStyle, StyleColor.CalendarArrowGlyphPressed,
					CalendarHeaderPath + HotPressedState + "GlyphColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.PrevMonthArrow,
					CalendarHeaderPath + "PrevMonthGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.NextMonthArrow,
					CalendarHeaderPath + "NextMonthGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.PrevYearArrow,
					CalendarHeaderPath + "PrevYearGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.NextYearArrow,
					CalendarHeaderPath + "NextYearGlyph");

				ApplyThemeColor(theme, inputStyle, StyleColor.CalendarText,
					CalendarPath + DefaultState + "TextColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.CalendarTextInactive,
					CalendarPath + InactiveState + "TextColor");
				ApplyThemeBrush(theme, inputStyle, StyleBrush.CalendarHotDay,
					CalendarPath + HotState + "Background");
				ApplyThemeBrush(theme, inputStyle, StyleBrush.CalendarPressedDay,
					CalendarPath + HotPressedState + "Background");
				ApplyThemeBrush(theme, inputStyle, StyleBrush.CalendarToggledDay,
					CalendarPath + PressedState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.CalendarHotToggledBorder,
					CalendarPath + HotToggledState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.DayTodayBorder,
					CalendarPath + "TodayBorderColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.CalendarDropDown,
					CalendarPath + "DropDownGlyph");

				ApplyThemeColor(theme, inputStyle, StyleColor.MenuSeparator,
					DropDownsMiscPath + "SeparatorColor");
				ApplyThemeConst(theme, inputStyle, StyleConst.MenuSeparatorLeftPadding,
					DropDownsMiscPath + "SeparatorLeftPadding");
				ApplyThemeColor(theme, inputStyle, StyleColor.MenuResizeGripper,
					DropDownsMiscPath + "ResizeGripperColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.PopupResizeGripper,
					DropDownsMiscPath + "ResizeGripperGlyph");
				ApplyThemeConst(theme, inputStyle, StyleConst.GripPanelHeight,
					DropDownsMiscPath + "GripPanelHeight");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ScrollBarTrack,
					ScrollBarsPath + "TrackBackground");
				ApplyThemeBrush(theme, inputStyle, StyleBrush.ScrollBarButton,
					ScrollBarButtonsPath + DefaultState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarButtonBorder,
					ScrollBarButtonsPath + DefaultState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarArrow,
					ScrollBarButtonsPath + DefaultState + "ArrowColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ScrollBarButtonHot,
					ScrollBarButtonsPath + HotState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarButtonHotBorder,
					ScrollBarButtonsPath + HotState + "BorderColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ScrollBarButtonPressed,
					ScrollBarButtonsPath + HotPressedState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarButtonPressedBorder,
					ScrollBarButtonsPath + HotPressedState + "BorderColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ScrollBarButtonDisabled,
					ScrollBarButtonsPath + DisabledState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarButtonDisabledBorder,
					ScrollBarButtonsPath + DisabledState + "BorderColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarArrowDisabled,
					ScrollBarButtonsPath + DisabledState + "ArrowColor");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.ArrowUp,
					ScrollBarButtonsPath + "ArrowUpGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.ArrowDown,
					ScrollBarButtonsPath + "ArrowDownGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.ArrowLeft,
					ScrollBarButtonsPath + "ArrowLeftGlyph");
				ApplyThemeGlyph(theme, inputStyle, StyleGlyph.ArrowRight,
					ScrollBarButtonsPath + "ArrowRightGlyph");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ScrollBarThumb,
					ScrollBarThumbPath + DefaultState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarThumbBorder,
					ScrollBarThumbPath + DefaultState + "BorderColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ScrollBarThumbHot,
					ScrollBarThumbPath + HotState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarThumbHotBorder,
					ScrollBarThumbPath + HotState + "BorderColor");

				ApplyThemeBrush(theme, inputStyle, StyleBrush.ScrollBarThumbPressed,
					ScrollBarThumbPath + HotPressedState + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.ScrollBarThumbPressedBorder,
					ScrollBarThumbPath + HotPressedState + "BorderColor");

				ApplyThemeFont(theme, inputStyle, StyleFont.Tooltip,
					TooltipStylePath + "Font");
				ApplyThemeColorFromBrush(theme, inputStyle, StyleColor.TooltipBackground,
					TooltipStylePath + "Background");
				ApplyThemeColor(theme, inputStyle, StyleColor.TooltipText,
					TooltipStylePath + "ForeColor");
				ApplyThemeColor(theme, inputStyle, StyleColor.TooltipBorder,
					TooltipStylePath + "BorderColor");

				// The tooltip gradient is always written, and it is None when the theme has no
				// value for it.
				inputStyle.ConstSet[StyleConst.TooltipGradient] =
					(int)theme.GetValue<ToolTipGradient>(TooltipsPath + "BackgroundGradient", ToolTipGradient.None);

				ApplyThemeFlag(theme, inputStyle, StyleFlag.TooltipShadow,
					TooltipsPath + "Shadow");
				ApplyThemeFlag(theme, inputStyle, StyleFlag.TooltipBorder,
					TooltipsPath + "Border");
				ApplyThemeFlag(theme, inputStyle, StyleFlag.TooltipRoundedCorners,
					TooltipsPath + "RoundedCorners");
				ApplyThemeFlag(theme, inputStyle, StyleFlag.TooltipUseFading,
					TooltipsPath + "UseFading");
			}
			finally
			{
				inputStyle.EndUpdate();
			}
		}

		private static void ApplyThemeFont(ThemeReader theme, InputStyle inputStyle, StyleFont styleKey, string themeKey)
		{
			if (theme.HasValue(themeKey))
			{
				inputStyle.FontSet[styleKey].SpecificFont = theme.GetFont(themeKey);
			}
		}

		private static void ApplyThemeColor(ThemeReader theme, InputStyle inputStyle, StyleColor styleKey, string themeKey)
		{
			if (theme.HasValue(themeKey))
			{
				inputStyle.ColorSet[styleKey] = theme.GetColor(themeKey);
			}
		}

		private static void ApplyThemeColorFromBrush(ThemeReader theme, InputStyle inputStyle, StyleColor styleKey, string themeKey)
		{
			if (theme.HasValue(themeKey))
			{
				// Only a solid-color brush can become a color. Gradient or other brushes under
				// this key are ignored.
				var brush = ThemeValues.GetBrush(theme, themeKey) as ColorValue;
				if (brush != null)
				{
					// Colors taken from brushes are made opaque before storing.
					inputStyle.ColorSet[styleKey] = InputUtil.MakeOpaque(brush.Color);
				}
			}
		}

		private static void ApplyThemeBrush(ThemeReader theme, InputStyle inputStyle, StyleBrush styleKey, string themeKey)
		{
			if (theme.HasValue(themeKey))
			{
				BrushValue br = ThemeValues.GetBrush(theme, themeKey);
				if (br != null)
				{
					inputStyle.BrushSet.SetBrush(styleKey, br);
				}
			}
		}

		private static void ApplyThemeConst(ThemeReader theme, InputStyle inputStyle, StyleConst styleKey, string themeKey)
		{
			if (theme.HasValue(themeKey))
			{
				inputStyle.ConstSet[styleKey] = theme.GetInt(themeKey);
			}
		}

		private static void ApplyThemeFlag(ThemeReader theme, InputStyle inputStyle, StyleFlag styleKey, string themeKey)
		{
			if (theme.HasValue(themeKey))
			{
				inputStyle.FlagSet[styleKey] = theme.GetBool(themeKey);
			}
		}

		private static void ApplyThemeGlyph(ThemeReader theme, InputStyle inputStyle, StyleGlyph styleKey, string themeKey)
		{
			if (theme.HasValue(themeKey))
			{
				// Theme glyph images replace the style's glyph for that key. The meaning of the
				// false flag is decided by GlyphSet.Update.
				inputStyle.GlyphSet.Update(styleKey, theme.GetImage(themeKey), false);
			}
		}

		#endregion
	}
	#endregion
}
