using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using C1.Win.InputPanel.Localization;
using C1.Util.Win;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// Allows data to be navigated using the standard previous record/next record metaphor.
    /// </summary>
    [DefaultEvent("ButtonClick")]
    public class InputDataNavigator : InputComponent
    {
        /// <summary>
        /// Holds the count label format. It is always non-null and contains "{0}" once
        /// InitializeElement has run, because the setter rejects anything else.
        /// </summary>
        string _countLabelFormat;
        /// <summary>
        /// Non-null only while bound. This navigator's position and list-change handlers are
        /// attached to exactly this instance.
        /// </summary>
        CurrencyManager _currencyManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputDataNavigator"/> class.
        /// </summary>
        public InputDataNavigator()
        {
        }

        internal override void CreateInputElement()
        {
            // The field is set directly rather than through CountLabelFormat. The setter would
            // call EDN.UpdateCountLabel, and the element it reaches is only created on the next
            // line.
            this._countLabelFormat = DefaultCountLabelFormat;
            this.XInputElement = new DataNavigatorElement(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void InitializeNewItem(InputComponentCollection collection)
        {
            // Runs for a newly added navigator, not for one restored by Load. A loaded navigator
            // gets its images and tooltips from the XML instead.
            Image img = InputUtil.GetImageFromResource("NavigatorImages.png");
            // The resource strip is cut into 11 images, and the index selects one. Indexes 0 to 10
            // must stay in the order of the buttons assigned here, or buttons get the wrong
            // picture.
            this.MoveFirstImage = InputUtil.ExtractImageH(img, 0, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.MoveFirst, DesignStrings.Misc.MoveFirst);
            this.MovePreviousImage = InputUtil.ExtractImageH(img, 1, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.MovePrevious, DesignStrings.Misc.MovePrevious);
            this.MoveNextImage = InputUtil.ExtractImageH(img, 2, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.MoveNext, DesignStrings.Misc.MoveNext);
            this.MoveLastImage = InputUtil.ExtractImageH(img, 3, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.MoveLast, DesignStrings.Misc.MoveLast);
            this.AddNewImage = InputUtil.ExtractImageH(img, 4, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.AddNew, DesignStrings.Misc.AddNew);
            this.DeleteImage = InputUtil.ExtractImageH(img, 5, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.Delete, DesignStrings.Misc.Delete);
            this.EditImage = InputUtil.ExtractImageH(img, 6, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.Edit, DesignStrings.Misc.Edit);
            this.ApplyImage = InputUtil.ExtractImageH(img, 7, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.Apply, DesignStrings.Misc.ApplyChanges);
            this.CancelImage = InputUtil.ExtractImageH(img, 8, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.Cancel, DesignStrings.Misc.CancelChanges);
            this.SaveImage = InputUtil.ExtractImageH(img, 9, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.Save, DesignStrings.Misc.SaveData);
            this.ReloadImage = InputUtil.ExtractImageH(img, 10, 11);
            this.EDN.SetToolTipText(InputNavigatorButton.Reload, DesignStrings.Misc.ReloadData);
            // With a 500 ms delay and a 150 ms interval, holding Next for 1.1 s repeats the move
            // at 500, 650, 800, 950 and 1100 ms.
            this.MoveButtonPressDelay = 500;
            this.MoveButtonPressInterval = 150;
        }

        /// <summary>
        /// The currency manager comes from the panel's BindingContext. A new context means the
        /// cached manager may belong to a different context, so it is resolved again.
        /// </summary>
        internal override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.ResetCurrencyManager();
        }

        /// <summary>
        /// When the object that serves as DataSource is replaced by another reference, the
        /// navigator rebinds to the new object and keeps the current DataMember. Rebinding happens
        /// before the base class handles the change.
        /// </summary>
        internal override void OnReferenceChanged(object newValue, object oldValue)
        {
            if (this.dataSource == oldValue)
            {
                this.SetDataBinding(newValue, this.dataMember);
            }
            base.OnReferenceChanged(newValue, oldValue);
        }

        /// <summary>
        /// Finds the currency manager for the current DataSource and DataMember. It stays null
        /// without a data source, without a panel, in design mode, or while the panel is
        /// initializing. In those cases the navigator is shown unbound.
        /// </summary>
        void ResetCurrencyManager()
        {
            C1InputPanel inputPanel = this.InputPanel;
            CurrencyManager currencyManager = null;
            if (this.DataSource != null && inputPanel != null && !inputPanel.IsDesignMode && !inputPanel.IsInitializing)
            {
                BindingContext bindingContext = inputPanel.BindingContext;
                if (bindingContext != null)
                {
                    // BindingContext returns a PropertyManager rather than a CurrencyManager for a
                    // source that is not a list. The "as" cast turns that into null, so such a
                    // source leaves the navigator unbound instead of failing.
                    currencyManager = bindingContext[this.DataSource, this.DataMember] as CurrencyManager;
                }
            }

            // Nothing is rewired or refreshed when the same manager instance comes back.
            // Re-resolving an unchanged binding is therefore cheap and raises no extra updates.
            if (!object.ReferenceEquals(currencyManager, this._currencyManager))
            {
                // Handlers are removed from the old manager before the field is replaced.
                // Otherwise the old list would keep updating this navigator and keep it reachable.
                if (this._currencyManager != null)
                {
                    this._currencyManager.PositionChanged -= new EventHandler(this.OnCurrencyManagerPositionChanged);
                    this._currencyManager.ListChanged -= new ListChangedEventHandler(this.OnCurrencyManagerListChanged);
                }

                this._currencyManager = currencyManager;

                if (currencyManager != null)
                {
                    this._currencyManager.PositionChanged += new EventHandler(this.OnCurrencyManagerPositionChanged);
                    this._currencyManager.ListChanged += new ListChangedEventHandler(this.OnCurrencyManagerListChanged);
                }

                // Buttons, position text and count label are refreshed after the swap. They
                // reflect the new list, or the unbound state when the manager is null.
                this.EDN.UpdateButtonStates();
                this.EDN.UpdatePositionText();
                this.EDN.UpdateCountLabel();
            }
        }

        /// <summary>
        /// The button states and position text are updated before PositionChanged is raised, so
        /// handlers already see the navigator in its new state.
        /// </summary>
        void OnCurrencyManagerPositionChanged(object sender, EventArgs e)
        {
            this.EDN.UpdateButtonStates();
            this.EDN.UpdatePositionText();
            this.RaisePositionChanged();
        }

        /// <summary>
        /// Only a Reset refreshes the position text here. For other change types the position text
        /// is left to PositionChanged. Button states and the record count are refreshed for every
        /// kind of change, since adding or removing rows changes both.
        /// </summary>
        void OnCurrencyManagerListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.Reset)
            {
                this.EDN.UpdatePositionText();
            }
            this.EDN.UpdateButtonStates();
            this.EDN.UpdateCountLabel();
        }

        /// <summary>
        /// Each attribute missing from the node falls back to the same default that Save uses to
        /// decide when to omit it. A saved-then-loaded navigator therefore ends up with identical
        /// settings, and no value from before the load survives.
        /// </summary>
        internal override void Load(XmlNode node)
        {
            this.LoadCore(node, SerializationFlags.Enabled | SerializationFlags.AccentColor);
            TypeConverter conv;
            string s = XmlUtil.Read(node, "navigatorItems", string.Empty);
            if (s.Length > 0)
            {
                conv = TypeDescriptor.GetConverter(typeof(InputNavigatorItems));
                // Flags are parsed with the invariant culture, matching Save. A missing attribute
                // means All, because Save omits it for All.
                this.NavigatorItems = (InputNavigatorItems)conv.ConvertFromString(null, CultureInfo.InvariantCulture, s);
            }
            else
            {
                this.NavigatorItems = InputNavigatorItems.All;
            }

            this.ShowEditButton = XmlUtil.Read(node, "showEditButton", false);
            this.ShowSaveButton = XmlUtil.Read(node, "showSaveButton", false);
            this.ShowReloadButton = XmlUtil.Read(node, "showReloadButton", false);

            conv = TypeDescriptor.GetConverter(typeof(Size));
            s = XmlUtil.Read(node, "imageSize", "-1, -1");
            // Size is read with the invariant culture, so "-1, -1" parses the same on every
            // machine.
            this.ImageSize = (Size)conv.ConvertFromString(null, CultureInfo.InvariantCulture, s);

            s = XmlUtil.Read(node, "imageAlign", string.Empty);
            if (s.Length > 0)
            {
                // Enum.Parse here is case-sensitive and throws on a name that is not a member.
                // Only names written by Save, through ToString, are expected.
                this.ImageAlign = (InputImageAlignment)Enum.Parse(typeof(InputImageAlignment), s);
            }
            else
            {
                this.ImageAlign = InputImageAlignment.MiddleCenter;
            }

            s = XmlUtil.Read(node, "imageScaling", string.Empty);
            if (s.Length > 0)
            {
                this.ImageScaling = (InputImageScaling)Enum.Parse(typeof(InputImageScaling), s);
            }
            else
            {
                this.ImageScaling = InputImageScaling.Scale;
            }

            this.PositionWidth = XmlUtil.Read(node, "positionWidth", 50);

            s = XmlUtil.Read(node, "textAlign", string.Empty);
            if (s.Length > 0)
            {
                this.TextAlign = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), s);
            }
            else
            {
                this.TextAlign = HorizontalAlignment.Left;
            }

            // An empty or missing format resets to the localized default instead of being
            // assigned. Assigning "" would make the setter throw.
            s = XmlUtil.Read(node, "countLabelFormat", string.Empty);
            if (s.Length > 0)
            {
                this.CountLabelFormat = s;
            }
            else
            {
                this.ResetCountLabelFormat();
            }

            s = XmlUtil.Read(node, "wrongPositionErrorText", string.Empty);
            if (s.Length > 0)
            {
                this.WrongPositionErrorText = s;
            }
            else
            {
                this.ResetWrongPositionErrorText();
            }

            // These defaults of 500 and 150 match InitializeNewItem and Save.
            this.MoveButtonPressDelay = XmlUtil.Read(node, "moveButtonPressDelay", 500);
            this.MoveButtonPressInterval = XmlUtil.Read(node, "moveButtonPressInterval", 150);

            // A missing tooltip attribute clears the tooltip to an empty string. Tooltips that
            // differ from empty are always written by Save, so the texts set by InitializeNewItem
            // survive a round trip.
            this.MoveFirstToolTip = XmlUtil.Read(node, "moveFirstToolTip", string.Empty);
            this.MovePreviousToolTip = XmlUtil.Read(node, "movePreviousToolTip", string.Empty);
            this.MoveNextToolTip = XmlUtil.Read(node, "moveNextToolTip", string.Empty);
            this.MoveLastToolTip = XmlUtil.Read(node, "moveLastToolTip", string.Empty);
            this.AddNewToolTip = XmlUtil.Read(node, "addNewToolTip", string.Empty);
            this.DeleteToolTip = XmlUtil.Read(node, "deleteToolTip", string.Empty);
            this.EditToolTip = XmlUtil.Read(node, "editToolTip", string.Empty);
            this.ApplyToolTip = XmlUtil.Read(node, "applyToolTip", string.Empty);
            this.CancelToolTip = XmlUtil.Read(node, "cancelToolTip", string.Empty);
            this.SaveToolTip = XmlUtil.Read(node, "saveToolTip", string.Empty);
            this.ReloadToolTip = XmlUtil.Read(node, "reloadToolTip", string.Empty);

            this.MoveFirstImage = XmlUtil.ReadImage(node, "moveFirstImage");
            this.MovePreviousImage = XmlUtil.ReadImage(node, "movePreviousImage");
            this.MoveNextImage = XmlUtil.ReadImage(node, "moveNextImage");
            this.MoveLastImage = XmlUtil.ReadImage(node, "moveLastImage");
            this.AddNewImage = XmlUtil.ReadImage(node, "addNewImage");
            this.DeleteImage = XmlUtil.ReadImage(node, "deleteImage");
            this.EditImage = XmlUtil.ReadImage(node, "editImage");
            this.ApplyImage = XmlUtil.ReadImage(node, "applyImage");
            this.CancelImage = XmlUtil.ReadImage(node, "cancelImage");
            this.SaveImage = XmlUtil.ReadImage(node, "saveImage");
            this.ReloadImage = XmlUtil.ReadImage(node, "reloadImage");
        }

        /// <summary>
        /// Writes only values that differ from their defaults. Each default here must stay equal to
        /// the fallback used in Load, or a round trip would change the setting.
        /// </summary>
        internal override void Save(XmlWriter writer)
        {
            writer.WriteStartElement("dataNavigator");

            // Only the Enabled and AccentColor common settings are stored, and Load reads the same
            // two flags.
            this.SaveCore(writer, SerializationFlags.Enabled | SerializationFlags.AccentColor);

            TypeConverter conv;
            // All is the implied value and is left out, matching the All fallback in Load.
            if (this.NavigatorItems != InputNavigatorItems.All)
            {
                conv = TypeDescriptor.GetConverter(typeof(InputNavigatorItems));
                writer.WriteAttributeString("navigatorItems", conv.ConvertToString(null, CultureInfo.InvariantCulture, this.NavigatorItems));
            }

            XmlUtil.Write(writer, "showEditButton", this.ShowEditButton, false);
            XmlUtil.Write(writer, "showSaveButton", this.ShowSaveButton, false);
            XmlUtil.Write(writer, "showReloadButton", this.ShowReloadButton, false);

            conv = TypeDescriptor.GetConverter(typeof(Size));
            string s = conv.ConvertToString(null, CultureInfo.InvariantCulture, this.ImageSize);
            // The value is compared as converted text, so the default must be spelled exactly like
            // the converter's invariant output, "-1, -1".
            XmlUtil.Write(writer, "imageSize", s, "-1, -1");

            if (this.ImageAlign != InputImageAlignment.MiddleCenter)
            {
                writer.WriteAttributeString("imageAlign", this.ImageAlign.ToString());
            }

            if (this.ImageScaling != InputImageScaling.Scale)
            {
                writer.WriteAttributeString("imageScaling", this.ImageScaling.ToString());
            }

            XmlUtil.Write(writer, "positionWidth", this.PositionWidth, 50);

            if (this.TextAlign != HorizontalAlignment.Left)
            {
                writer.WriteAttributeString("textAlign", this.TextAlign.ToString());
            }

            // Uses the same default test as designer serialization, so the XML and generated code
            // agree on when the format is stored.
            if (this.ShouldSerializeCountLabelFormat())
            {
                writer.WriteAttributeString("countLabelFormat", this.CountLabelFormat);
            }

            if (this.ShouldSerializeWrongPositionErrorText())
            {
                writer.WriteAttributeString("wrongPositionErrorText", this.WrongPositionErrorText);
            }

            XmlUtil.Write(writer, "moveButtonPressDelay", this.MoveButtonPressDelay, 500);
            XmlUtil.Write(writer, "moveButtonPressInterval", this.MoveButtonPressInterval, 150);

            XmlUtil.Write(writer, "moveFirstToolTip", this.MoveFirstToolTip, string.Empty);
            XmlUtil.Write(writer, "movePreviousToolTip", this.MovePreviousToolTip, string.Empty);
            XmlUtil.Write(writer, "moveNextToolTip", this.MoveNextToolTip, string.Empty);
            XmlUtil.Write(writer, "moveLastToolTip", this.MoveLastToolTip, string.Empty);
            XmlUtil.Write(writer, "addNewToolTip", this.AddNewToolTip, string.Empty);
            XmlUtil.Write(writer, "deleteToolTip", this.DeleteToolTip, string.Empty);
            XmlUtil.Write(writer, "editToolTip", this.EditToolTip, string.Empty);
            XmlUtil.Write(writer, "applyToolTip", this.ApplyToolTip, string.Empty);
            XmlUtil.Write(writer, "cancelToolTip", this.CancelToolTip, string.Empty);
            XmlUtil.Write(writer, "saveToolTip", this.SaveToolTip, string.Empty);
            XmlUtil.Write(writer, "reloadToolTip", this.ReloadToolTip, string.Empty);

            XmlUtil.WriteImage(writer, "moveFirstImage", this.MoveFirstImage);
            XmlUtil.WriteImage(writer, "movePreviousImage", this.MovePreviousImage);
            XmlUtil.WriteImage(writer, "moveNextImage", this.MoveNextImage);
            XmlUtil.WriteImage(writer, "moveLastImage", this.MoveLastImage);
            XmlUtil.WriteImage(writer, "addNewImage", this.AddNewImage);
            XmlUtil.WriteImage(writer, "deleteImage", this.DeleteImage);
            XmlUtil.WriteImage(writer, "editImage", this.EditImage);
            XmlUtil.WriteImage(writer, "applyImage", this.ApplyImage);
            XmlUtil.WriteImage(writer, "cancelImage", this.CancelImage);
            XmlUtil.WriteImage(writer, "saveImage", this.SaveImage);
            XmlUtil.WriteImage(writer, "reloadImage", this.ReloadImage);

            writer.WriteEndElement();
        }

        #region ** options

        /// <summary>
        /// Gets or sets a value indicating whether the element can respond to user interaction. 
        /// </summary>
        /// <value>
        /// <b>true</b> if the element can respond to user interaction otherwise, <b>false</b>. 
        /// The default value is <b>true</b>.
        /// </value>
        public override bool Enabled
        {
            set
            {
                DataNavigatorElement thisElement = (DataNavigatorElement)this.XInputElement;
                // The theme is reapplied only on a real change, since reapplying redraws the whole
                // element.
                if (thisElement.Enabled != value)
                {
                    thisElement.Enabled = value;
                    thisElement.ReapplyTheme();
                }
            }
            get
            {
                return ((DataNavigatorElement)this.XInputElement).Enabled;
            }
        }

        /// <summary>
        /// Gets or sets the source of data for this <see cref="InputDataNavigator"/>.
        /// </summary>
        [C1Description("InputDataNavigator.DataSource", "The data source object for this InputDataNavigator.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override object DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                // Assigning the same source again does nothing, so the data member is not cleared
                // and the binding is not resolved again.
                if (this.dataSource != value)
                {
                    if (this.InputPanel != null)
                    {
                        // When one source replaces another, the old data member is cleared because
                        // it names a list in the old source. During panel initialization the
                        // member is kept, so a DataMember restored alongside the source is not
                        // lost. A member set while the source was still null is also kept.
                        if (this.dataSource != null && !this.InputPanel.IsInitializing)
                        {
                            this.dataMember = string.Empty;
                        }
                    }
                    else
                    {
                        if (this.dataSource != null)
                        {
                            this.dataMember = string.Empty;
                        }
                    }
                    // The binding is resolved with whatever member survives the rules above. While
                    // the panel is initializing, ResetCurrencyManager leaves the navigator
                    // unbound.
                    this.SetDataBinding(value, this.dataMember);
                }
            }
        }

        /// <summary>
        /// Gets or sets the specific list in a <see cref="InputDataNavigator.DataSource"/> object that the <see cref="InputDataNavigator"/> navigates.
        /// </summary>
        [C1Category("Data")]
        [C1Description("InputDataNavigator.DataMember", "The specific list in a DataSource object that the InputDataNavigator navigates.")]
        [DefaultValue("")]
        [Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", typeof(UITypeEditor))]
        public string DataMember
        {
            get
            {
                return this.dataMember;
            }
            set
            {
                // A null member is stored as an empty string, matching SetDataBinding, so both
                // paths compare members the same way.
                if (value == null)
                    value = string.Empty;

                if (this.dataMember != value)
                {
                    // With no source, the member is only stored and used later when a source is
                    // assigned. With a source, the binding is resolved again at once.
                    if (this.dataSource != null)
                    {
                        this.SetDataBinding(this.dataSource, value);
                    }
                    else
                    {
                        this.dataMember = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current position in the data source.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Bindable(true)]
        public int Position
        {
            get
            {
                // Returns -1 whenever no currency manager is resolved. That covers design mode,
                // initialization, a missing source and a source that is not a list.
                if (this._currencyManager == null)
                {
                    return -1;
                }
                return this._currencyManager.Position;
            }
            set
            {
                // Setting the position while unbound is silently ignored.
                if (this._currencyManager != null)
                {
                    this._currencyManager.Position = value;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="CurrencyManager"/> that is used to track the <see cref="DataSource"/>.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CurrencyManager CurrencyManager
        {
            get
            {
                return this._currencyManager;
            }
        }

        /// <summary>
        /// Gets or sets indicates
        /// which items should appear on the <see cref="InputDataNavigator"/>.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.NavigatorItems", "Indicates which items should appear on the InputDataNavigator.")]
        [DefaultValue(InputNavigatorItems.All)]
        [Editor("C1.Win.Design.FlagEditor", typeof(UITypeEditor))]
        public InputNavigatorItems NavigatorItems
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).VisibleItems;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).VisibleItems = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the 'Edit' button should appear on the <see cref="InputDataNavigator"/>.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.ShowEditButton", "Indicates whether the 'Edit' button should appear on the InputDataNavigator.")]
        [DefaultValue(false)]
        public bool ShowEditButton
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).EditVisible;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).EditVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the 'Save Data' button should appear on the <see cref="InputDataNavigator"/>.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.ShowSaveButton", "Indicates whether the 'Save Data' button should appear on the InputDataNavigator.")]
        [DefaultValue(false)]
        public bool ShowSaveButton
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).SaveVisible;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).SaveVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the 'Reload Data' button should appear on the <see cref="InputDataNavigator"/>.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.ShowReloadButton", "Indicates whether the 'Reload Data' button should appear on the InputDataNavigator.")]
        [DefaultValue(false)]
        public bool ShowReloadButton
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).ReloadVisible;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).ReloadVisible = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the images that will be displayed on the buttons.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.ImageSize", "The size of the images that will be displayed on the buttons.")]
        [DefaultValue(typeof(Size), "-1, -1")]
        [Localizable(true)]
        public Size ImageSize
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).ButtonImageSize;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).ButtonImageSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal and vertical alignment of the image within the bounds specified by the <see cref="ImageSize"/> property.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.ImageAlign", "The alignment of the image within the bounds specified by the ImageSize property.")]
        [DefaultValue(InputImageAlignment.MiddleCenter)]
        [Localizable(true)]
        public InputImageAlignment ImageAlign
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).ButtonImageAlignment;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).ButtonImageAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets how the image will be scaled to fit within <see cref="ImageSize"/>.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.ImageScaling", "Specifies how the image will be scaled to fit within 'ImageSize'.")]
        [DefaultValue(InputImageScaling.Scale)]
        [Localizable(true)]
        public InputImageScaling ImageScaling
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).ButtonImageScaling;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).ButtonImageScaling = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the text box that displays the current position.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.PositionWidth", "The width of the text box that displays the current position.")]
        [DefaultValue(50)]
        [Localizable(true)]
        public int PositionWidth
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).PositionBoxWidth;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).PositionBoxWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets how text is aligned in the text box that displays the current position.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.TextAlign", "Gets or sets how text is aligned in the text box that displays the current position.")]
        [DefaultValue(HorizontalAlignment.Left)]
        [Localizable(true)]
        public HorizontalAlignment TextAlign
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).InputAlignment;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).InputAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets a string displayed as the count label. This string must include exactly one 0 format item.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputDataNavigator.CountLabelFormat", "A string displayed as the count label.")]
        [Localizable(true)]
        public string CountLabelFormat
        {
            get
            {
                return this._countLabelFormat;
            }
            set
            {
                // The check runs only when the value changes, so assigning the current format
                // never throws.
                if (this._countLabelFormat != value)
                {
                    // Only the presence of the literal text "{0}" is checked. "Total: {0}" is
                    // accepted, while null or "Total" throws ApplicationException. A string
                    // containing "{0}" twice also passes.
                    if (value == null || value.IndexOf("{0}") < 0)
                    {
                        throw new ApplicationException(DesignStrings.Misc.NoArgumentInCountLabel);
                    }
                    this._countLabelFormat = value;
                    // The label is refreshed at once, so a new format is visible without waiting
                    // for a list change.
                    this.EDN.UpdateCountLabel();
                }
            }
        }

        /// <summary>
        /// Determines whether <see cref="CountLabelFormat"/> property should be serialized.
        /// </summary>
        /// <returns><b>true</b> if the property should be serialized; otherwise, <b>false</b>.</returns>
        protected bool ShouldSerializeCountLabelFormat()
        {
            // The default is a localized string, so the comparison is against the default for the
            // current UI culture. A value that equals it is not written.
            return !this.CountLabelFormat.Equals(this.DefaultCountLabelFormat);
        }

        /// <summary>
        /// Resets the <see cref="CountLabelFormat"/> property to its initial value.
        /// </summary>
        protected void ResetCountLabelFormat()
        {
            this.CountLabelFormat = this.DefaultCountLabelFormat;
        }

        /// <summary>
        /// Gets the default CountLabelFormat, "of {0}".
        /// </summary>
        protected virtual string DefaultCountLabelFormat
        {
            get
            {
                return DesignStrings.Misc.OfX;
            }
        }

        /// <summary>
        /// Gets or sets error message that appears if the specified position number is incorrect.
        /// </summary>
        [C1Category("Localization")]
        [C1Description("InputDataNavigator.WrongPositionErrorText", "Error message that appears if the specified position number is incorrect.")]
        [Localizable(true)]
        public string WrongPositionErrorText
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).ValidationErrorFormat;
            }
            set
            {
                // An invalid value is silently ignored rather than rejected. A null value, or text
                // without "{0}", leaves the previous message in place, unlike CountLabelFormat,
                // which throws.
                if (value != null && value.IndexOf("{0}") >= 0)
                {
                    ((DataNavigatorElement)this.XInputElement).ValidationErrorFormat = value;
                }
            }
        }

        /// <summary>
        /// Determines whether <see cref="WrongPositionErrorText"/> property should be serialized.
        /// </summary>
        /// <returns><b>true</b> if the property should be serialized; otherwise, <b>false</b>.</returns>
        protected bool ShouldSerializeWrongPositionErrorText()
        {
            // The value is written only when it differs from this default. Load falls back to the
            // same default through ResetWrongPositionErrorText.
            return this.WrongPositionErrorText != InputDefaults.IncorrectPositionMessage;
        }

        /// <summary>
        /// Resets the <see cref="WrongPositionErrorText"/> property to its initial value.
        /// </summary>
        protected void ResetWrongPositionErrorText()
        {
            // Resetting goes through the setter, so the default must itself contain "{0}" to be
            // applied.
            this.WrongPositionErrorText = InputDefaults.IncorrectPositionMessage;
        }

        /// <summary>
        /// Gets or sets a value that determines the shortcut menu associated with the text box that displays the current position.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public ContextMenuStrip ContextMenuStrip
        {
            get
            {
                // The shortcut menu belongs to the position text box, not to the whole navigator.
                return ((DataNavigatorElement)this.XInputElement).PositionBox.ContextMenuStrip;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).PositionBox.ContextMenuStrip = value;
            }
        }

        /// <summary>
        /// Gets the text box that displays the current position.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public TextBox TextBox
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).PositionBox;
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Move First' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.MoveFirstToolTip", "The ToolTip associated with the 'Move First' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string MoveFirstToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.MoveFirst);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.MoveFirst, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Move Previous' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.MovePreviousToolTip", "The ToolTip associated with the 'Move Previous' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string MovePreviousToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.MovePrevious);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.MovePrevious, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Move Next' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.MoveNextToolTip", "The ToolTip associated with the 'Move Next' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string MoveNextToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.MoveNext);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.MoveNext, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Move Last' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.MoveLastToolTip", "The ToolTip associated with the 'Move Last' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string MoveLastToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.MoveLast);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.MoveLast, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Add New' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.AddNewToolTip", "The ToolTip associated with the 'Add New' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string AddNewToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.AddNew);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.AddNew, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Delete' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.DeleteToolTip", "The ToolTip associated with the 'Delete' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string DeleteToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.Delete);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.Delete, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Edit' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.EditToolTip", "The ToolTip associated with the 'Edit' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string EditToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.Edit);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.Edit, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Apply' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.ApplyToolTip", "The ToolTip associated with the 'Apply' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string ApplyToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.Apply);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.Apply, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Cancel' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.CancelToolTip", "The ToolTip associated with the 'Cancel' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string CancelToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.Cancel);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.Cancel, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Save Data' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.SaveToolTip", "The ToolTip associated with the 'Save Data' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string SaveToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.Save);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.Save, value);
            }
        }

        /// <summary>
        /// Gets or sets the ToolTip associated with the <see cref="InputDataNavigator"/>'s 'Reload Data' button.
        /// </summary>
        [C1Category("ToolTips")]
        [C1Description("InputDataNavigator.ReloadToolTip", "The ToolTip associated with the 'Reload Data' button.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string ReloadToolTip
        {
            get
            {
                return this.EDN.GetToolTipText(InputNavigatorButton.Reload);
            }
            set
            {
                this.EDN.SetToolTipText(InputNavigatorButton.Reload, value);
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Move First' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.MoveFirstImage", "The image associated with the 'Move First' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image MoveFirstImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).FirstImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).FirstImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Move Previous' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.MovePreviousImage", "The image associated with the 'Move Previous' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image MovePreviousImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).PreviousImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).PreviousImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Move Next' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.MoveNextImage", "The image associated with the 'Move Next' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image MoveNextImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).NextImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).NextImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Move Last' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.MoveLastImage", "The image associated with the 'Move Last' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image MoveLastImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).LastImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).LastImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Add New' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.AddNewImage", "The image associated with the 'Add New' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image AddNewImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).AddImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).AddImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Delete' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.DeleteImage", "The image associated with the 'Delete' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image DeleteImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).DeleteImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).DeleteImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Edit' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.EditImage", "The image associated with the 'Edit' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image EditImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).EditImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).EditImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Apply' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.ApplyImage", "The image associated with the 'Apply' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image ApplyImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).ApplyImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).ApplyImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Cancel' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.CancelImage", "The image associated with the 'Cancel' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image CancelImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).CancelImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).CancelImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Save Data' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.SaveImage", "The image associated with the 'Save Data' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image SaveImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).SaveImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).SaveImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the image associated with the <see cref="InputDataNavigator"/>'s 'Reload Data' button.
        /// </summary>
        [C1Category("Images")]
        [C1Description("InputDataNavigator.ReloadImage", "The image associated with the 'Reload Data' button.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image ReloadImage
        {
            get
            {
                return ((DataNavigatorElement)this.XInputElement).ReloadImage;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).ReloadImage = value;
            }
        }

        /// <summary> 
        /// Gets or sets the interval before the 'Move Previous' and 'Move Next' buttons start firing click events, in milliseconds. 
        /// </summary> 
        [C1Category("Behavior")]
        [C1Description("InputDataNavigator.MoveButtonPressDelay", "The interval before the 'Move Previous' and 'Move Next' buttons start firing click events, in milliseconds.")]
        [DefaultValue(500)]
        public int MoveButtonPressDelay
        {
            get
            {
                // Milliseconds before a held MovePrevious or MoveNext starts repeating.
                return ((DataNavigatorElement)this.XInputElement).Delay;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).Delay = value;
            }
        }

        /// <summary>
        /// Gets or sets the interval between clicks when the 'Move Previous' and 'Move Next' buttons are kept pressed, in milliseconds. 
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputDataNavigator.MoveButtonPressInterval", "The interval between clicks when the 'Move Previous' and 'Move Next' buttons are kept pressed, in milliseconds.")]
        [DefaultValue(150)]
        public int MoveButtonPressInterval
        {
            get
            {
                // Milliseconds between repeats while a move button stays pressed.
                return ((DataNavigatorElement)this.XInputElement).Interval;
            }
            set
            {
                ((DataNavigatorElement)this.XInputElement).Interval = value;
            }
        }

        #endregion

        #region ** hidden properties

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this property.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Bindable(false)]
        [Localizable(false)]
        public override string Text
        {
            // Assigned values are discarded. The getter still returns the base value, so the
            // property always reads as whatever the base holds.
            set
            {
            }
            get
            {
                return base.Text;
            }
        }

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this property.
        /// </summary>
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override object BoundValue
        {
            // The navigator moves through a list rather than holding one value, so assignments are
            // ignored.
            set
            {
            }
            get
            {
                return base.BoundValue;
            }
        }

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override string DataField
        {
            // Ignored for the same reason. The list comes from DataSource and DataMember instead.
            set
            {
            }
            get
            {
                return base.DataField;
            }
        }

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this property.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override bool DisableOnNoData
        {
            // Ignored. The navigator manages its own button states from the currency manager.
            set
            {
            }
            get
            {
                return base.DisableOnNoData;
            }
        }

        #endregion

        #region ** events

        /// <summary>
        /// Occurs before deleting a row. Allows to ask the user and cancel deleting if necessary.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputDataNavigator.ConfirmDelete", "Occurs before deleting a row. Allows to ask the user and cancel deleting if necessary.")]
        public event CancelEventHandler ConfirmDelete;

        /// <summary>
        /// Raises the <see cref="ConfirmDelete"/> event.
        /// </summary>
        /// <param name="e">E</param>
        protected virtual void OnConfirmDelete(CancelEventArgs e)
        {
            // Handlers can set Cancel on the shared arguments, and the caller reads it after this
            // returns.
            if (this.ConfirmDelete != null)
            {
                this.ConfirmDelete(this, e);
            }
        }

        /// <summary>
        /// Public events are never raised on a disposed navigator. The same guard is repeated in
        /// every Raise method below.
        /// </summary>
        internal void RaiseConfirmDelete(CancelEventArgs e)
        {
            if (!this.IsDisposed)
            {
                this.OnConfirmDelete(e);
            }
        }

        /// <summary>
        /// Occurs when the 'Edit' button has been clicked.
        /// </summary>
        [C1Category("Action")]
        [C1Description("InputDataNavigator.Editing", "Occurs when the 'Edit' button has been clicked.")]
        public event InputNavigatorEditingEventHandler Editing;

        /// <summary>
        /// Raises the <see cref="Editing"/> event.
        /// </summary>
        /// <param name="e">E</param>
        protected virtual void OnEditing(InputNavigatorEditingEventArgs e)
        {
            if (this.Editing != null)
            {
                this.Editing(this, e);
            }
        }

        internal void RaiseEditing(int position)
        {
            if (!this.IsDisposed)
            {
                // The current position is passed in by the element when Edit is clicked.
                this.OnEditing(new InputNavigatorEditingEventArgs(position));
            }
        }

        /// <summary>
        /// Occurs when the 'Save Data' button has been clicked.
        /// </summary>
        [C1Category("Action")]
        [C1Description("InputDataNavigator.SaveData", "Occurs when the 'Save Data' button has been clicked.")]
        public event EventHandler SaveData;

        /// <summary>
        /// Raises the <see cref="SaveData"/> event.
        /// </summary>
        /// <param name="e">E</param>
        protected virtual void OnSaveData(EventArgs e)
        {
            if (this.SaveData != null)
            {
                this.SaveData(this, e);
            }
        }

        internal void RaiseSaveData()
        {
            if (!this.IsDisposed)
            {
                this.OnSaveData(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the 'Reload Data' button has been clicked.
        /// </summary>
        [C1Category("Action")]
        [C1Description("InputDataNavigator.ReloadData", "Occurs when the 'Reload Data' button has been clicked.")]
        public event EventHandler ReloadData;

        /// <summary>
        /// Raises the <see cref="ReloadData"/> event.
        /// </summary>
        /// <param name="e">E</param>
        protected virtual void OnReloadData(EventArgs e)
        {
            if (this.ReloadData != null)
            {
                this.ReloadData(this, e);
            }
        }

        internal void RaiseReloadData()
        {
            if (!this.IsDisposed)
            {
                this.OnReloadData(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the current position has been changed.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputDataNavigator.PositionChanged", "Occurs when the current position has been changed.")]
        public event EventHandler PositionChanged;

        /// <summary>
        /// Raises the <see cref="PositionChanged"/> event.
        /// </summary>
        /// <param name="e">E</param>
        protected virtual void OnPositionChanged(EventArgs e)
        {
            if (this.PositionChanged != null)
            {
                this.PositionChanged(this, e);
            }
        }

        internal void RaisePositionChanged()
        {
            if (!this.IsDisposed)
            {
                this.OnPositionChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when an exception is thrown performing an action on button click.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputDataNavigator.Error", "Occurs when an exception is thrown performing an action on button click.")]
        public event InputNavigatorErrorEventHandler Error;

        /// <summary>
        /// Raises the <see cref="Error"/> event.
        /// </summary>
        /// <param name="e">E</param>
        protected virtual void OnError(InputNavigatorErrorEventArgs e)
        {
            if (this.Error != null)
            {
                this.Error(this, e);
            }
        }

        internal void RaiseError(InputNavigatorErrorEventArgs e)
        {
            if (!this.IsDisposed)
            {
                this.OnError(e);
            }
        }

        /// <summary>
        /// Occurs when a navigator button is clicked, before its built-in processing.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputDataNavigator.BeforeButtonClick", "Occurs when a navigator button is clicked, before its built-in processing.")]
        public event InputNavigatorClickEventHandler BeforeButtonClick;

        /// <summary>
        /// Raises the <see cref="BeforeButtonClick"/> event.
        /// </summary>
        /// <param name="e">E</param>
        protected virtual void OnBeforeButtonClick(InputNavigatorClickEventArgs e)
        {
            if (this.BeforeButtonClick != null)
            {
                this.BeforeButtonClick(this, e);
            }
        }

        /// <summary>
        /// Occurs when a navigator button is clicked.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputDataNavigator.ButtonClick", "Occurs when a navigator button is clicked.")]
        public event InputNavigatorClickEventHandler ButtonClick;

        /// <summary>
        /// Raises the <see cref="ButtonClick"/> event.
        /// </summary>
        /// <param name="e">E</param>
        protected virtual void OnButtonClick(InputNavigatorClickEventArgs e)
        {
            // The order is fixed: BeforeButtonClick, then the built-in action, then ButtonClick.
            // IsDisposed is checked again before each step because a handler can run any code,
            // including disposing the navigator or its form.
            if (!this.IsDisposed)
            {
                this.OnBeforeButtonClick(e);
            }
            // Setting Handled in BeforeButtonClick suppresses only the built-in action.
            // ButtonClick below is still raised for the same arguments.
            if (!this.IsDisposed && !e.Handled)
            {
                switch (e.Button)
                {
                    case InputNavigatorButton.MoveFirst:
                        ((DataNavigatorElement)this.XInputElement).MoveFirst();
                        break;
                    case InputNavigatorButton.MovePrevious:
                        ((DataNavigatorElement)this.XInputElement).MovePrevious(false);
                        break;
                    case InputNavigatorButton.MoveNext:
                        ((DataNavigatorElement)this.XInputElement).MoveNext(false);
                        break;
                    case InputNavigatorButton.MoveLast:
                        ((DataNavigatorElement)this.XInputElement).MoveLast();
                        break;
                    case InputNavigatorButton.AddNew:
                        ((DataNavigatorElement)this.XInputElement).AddNewRecord();
                        break;
                    case InputNavigatorButton.Delete:
                        ((DataNavigatorElement)this.XInputElement).DeleteRecord();
                        break;
                    case InputNavigatorButton.Edit:
                        ((DataNavigatorElement)this.XInputElement).EditRecord();
                        break;
                    case InputNavigatorButton.Apply:
                        ((DataNavigatorElement)this.XInputElement).ApplyEdit();
                        break;
                    case InputNavigatorButton.Cancel:
                        ((DataNavigatorElement)this.XInputElement).CancelEdit();
                        break;
                    case InputNavigatorButton.Save:
                        ((DataNavigatorElement)this.XInputElement).SaveData();
                        break;
                    case InputNavigatorButton.Reload:
                        ((DataNavigatorElement)this.XInputElement).ReloadData();
                        break;
                    // Any button value outside these cases does nothing here, but ButtonClick is
                    // still raised for it.
                    default:
                        break;
                }
            }
            // ButtonClick fires whether or not the built-in action ran. Handlers can read
            // e.Handled to tell which happened.
            if (!this.IsDisposed && this.ButtonClick != null)
            {
                this.ButtonClick(this, e);
            }
        }

        /// <summary>
        /// Runs for real clicks and for ClickButton. Mouse capture is released first and validation
        /// runs second. Both happen before any handler sees the click.
        /// </summary>
        internal void RaiseButtonClick(InputNavigatorButton button)
        {
            if (!this.IsDisposed)
            {
                // MovePrevious and MoveNext keep the mouse captured, because they fire repeatedly
                // while held down (see MoveButtonPressDelay and MoveButtonPressInterval). Every
                // other button gives up capture before validation and handlers run.
                if (button != InputNavigatorButton.MovePrevious &&
                    button != InputNavigatorButton.MoveNext)
                {
                    Win32.ReleaseCapture();
                }
                // If validation fails, the click is dropped completely. Neither BeforeButtonClick,
                // the built-in action nor ButtonClick is raised.
                if (this.CanDataValidate())
                {
                    this.OnButtonClick(new InputNavigatorClickEventArgs(button));
                }
            }
        }

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this event.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event CancelEventHandler Validating;

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this event.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler Validated;

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this event.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler Click;

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this event.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler DoubleClick;

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this event.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler TextChanged;

        /// <summary>
        /// <see cref="InputDataNavigator"/> does not support this event.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler BoundValueChanged;

        #endregion

        #region ** public members

        /// <summary>
        /// Sets the specified data source and data member.
        /// </summary>
        /// <param name="dataSource">DataSource.</param>
        /// <param name="dataMember">DataMember.</param>
        public void SetDataBinding(object dataSource, string dataMember)
        {
            // Null is treated as an empty member, so null and "" never count as a change against
            // each other.
            if (dataMember == null) dataMember = string.Empty;

            // The currency manager is re-resolved only when the source reference or the member
            // string actually changes.
            if (dataSource != this.dataSource || dataMember != this.dataMember)
            {
                this.dataSource = dataSource;
                this.dataMember = dataMember;
                this.ResetCurrencyManager();
            }
        }

        /// <summary>
        /// Programmatically invokes a navigator button as if it has been clicked.
        /// </summary>
        /// <param name="button">Navigator button.</param>
        /// <remarks>'Button' must be one of <see cref="InputNavigatorButton"/>.
        /// If the button cannot be clicked, the button click is ignored.</remarks>
        public void ClickButton(InputNavigatorButton button)
        {
            // Does nothing when the navigator cannot be clicked or the button is disabled, so a
            // program cannot trigger an action the user could not. Otherwise it goes through the
            // same capture, validation and event path as a mouse click.
            if (InputUtil.CanClick(this) && ((DataNavigatorElement)this.XInputElement).IsButtonEnabled(button))
            {
                this.RaiseButtonClick(button);
            }
        }

        /// <summary>
        /// Gets the "item type" of the InputComponent-derived entity. This is the switch used by the XML reader to create objects.
        /// </summary>
        /// <returns>Returns the InputDataNavigator part of the NewItemType enum.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override NewItemType GetItemType()
        {
            // This value is what the XML reader uses to create a navigator when loading.
            return NewItemType.InputDataNavigator;
        }

        #endregion

        #region ** virtual

        /// <summary>
        /// Gets the vertical alignment applied to the element when it is not explicitly set by the user.
        /// </summary>
        protected override InputContentAlignment NotSetVerticalAlign
        {
            get
            {
                // Near is used when no vertical alignment has been set explicitly.
                return InputContentAlignment.Near;
            }
        }

        /// <summary>
        /// The position text box is the editor control the panel works with for this element.
        /// </summary>
        internal override Control HostedControl
        {
            get
            {
                return this.TextBox;
            }
        }

        /// <summary>
        /// Hover and focus are reported as unsupported, so the panel does not track them for the
        /// navigator as a whole.
        /// </summary>
        internal override bool SupportsHover
        {
            get
            {
                return false;
            }
        }

        internal override bool SupportsFocus
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reapplying only recomputes which buttons are enabled. Other appearance is held by the
        /// element itself.
        /// </summary>
        internal override void ReapplyElement()
        {
            ((DataNavigatorElement)this.XInputElement).UpdateButtonStates();
        }

        #endregion

        /// <summary>
        /// A shortcut for the element cast. It is valid only after InitializeElement has run and is
        /// null before that.
        /// </summary>
        DataNavigatorElement EDN
        {
            get
            {
                return (DataNavigatorElement)this.XInputElement;
            }
        }

        /// <summary>
        /// Walks from the panel up to its outermost parent and asks that control to validate the
        /// focused child. Only a ContainerControl can do this, so when the top is not one the check
        /// passes. A false result stops the button click before any event or built-in action runs.
        /// The user then stays on the current record while its bound control fails validation.
        /// </summary>
        bool CanDataValidate()
        {
            Control p = this.InputPanel;
            for (; p.Parent != null; p = p.Parent) ;
            ContainerControl cc = p as ContainerControl;
            return cc == null || cc.Validate();
        }
    }
}
