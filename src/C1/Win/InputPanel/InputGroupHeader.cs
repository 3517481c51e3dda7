using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel {

    /// <summary>
    /// Contains a lightweight panel with 'collapsed' and 'expanded' states (similar to
    /// the Microsoft Internet Explorer search bar).
    /// </summary>
    [DefaultEvent("CollapsedChanged")]
    public class InputGroupHeader : InputComponent, IXmlPersistable {
        #region ** constructor
        /// <summary>
        /// Initializes a new instance of the InputGroupHeader class.
        /// </summary>
        public InputGroupHeader() {
        }
        #endregion

        #region ** InputComponent
        internal override void CreateInputElement() {
            XInputElement = new GroupHeaderElement(this);
            XInputElement.RequiresFocus = false;
        }
        /// <summary>
        /// Called by the InputItemCollection object when a new InputComponent has been 
        /// created and added to the InputItem panel in the design-time using visual tools, 
        /// such as the C1InputPanel designer. 
        /// </summary>
        /// <param name="collection"><see cref="InputComponentCollection"/> object this component has been added to.</param>
	    [EditorBrowsable(EditorBrowsableState.Never)]
        public override void InitializeNewItem(InputComponentCollection collection) {
            Text = Strings.Group;
        }

        /// <summary>
        /// The header keeps its template's alignment, which spreads its bar over the header.
        /// </summary>
        internal override InputContentAlignment NotSetHorizontalAlign {
            get { return InputContentAlignment.NotSet; }
        }
		#endregion

        #region ** InputComponent serialization
        /// <summary>
        /// Loads the component state from XML node.
        /// </summary>
        /// <param name="node"><see cref="XmlNode"/> that is initially loaded.</param>
        internal override void Load(XmlNode node) {
            // The flags pick which shared attributes the base loader reads; Save passes the
            // same set, so a change on one side must be made on the other or values stop
            // round-tripping.
            LoadCore(node, SerializationFlags.Synchronizable | SerializationFlags.Enabled | SerializationFlags.AccentColor | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime);

            // "backColor0x" is tried first because Save writes only that key; "backColor" is a
            // decimal form still accepted on load, and with neither present the color falls back
            // to empty.
            string backColor = XmlUtil.Read(node, "backColor0x", String.Empty);
            if (backColor.Length > 0) {
                // The hex text is parsed as a whole 32-bit ARGB value, so "FF336699" gives an
                // opaque color and a value with the top bit set parses to a negative int, which
                // FromArgb still accepts.
                BackColor = Color.FromArgb(int.Parse(backColor, System.Globalization.NumberStyles.AllowHexSpecifier));
            } else {
                backColor = XmlUtil.Read(node, "backColor", String.Empty);
                if (backColor.Length > 0) {
                    // This form is decimal, so a value written as hex under this key would throw
                    // FormatException.
                    BackColor = Color.FromArgb(int.Parse(backColor));
                } else {
                    ResetBackColor();
                }
            }

            // Collapsible is set before Collapsed so the collapsed state is applied to a header
            // that already knows whether it may collapse.
            Collapsible = XmlUtil.Read(node, "collapsible", false);
            Collapsed = XmlUtil.Read(node, "collapsed", false);

            string hotkeyPrefix = XmlUtil.Read(node, "hotkeyPrefix", String.Empty);
            if (hotkeyPrefix.Length > 0) {
                // Enum.Parse takes the member name as written by Save through ToString; an unknown
                // name throws ArgumentException and stops the rest of the load.
                HotkeyPrefix = (HotkeyPrefix)Enum.Parse(typeof(HotkeyPrefix), hotkeyPrefix);
            } else {
                // Each missing attribute is reset to the same default that Save leaves out, so
                // loading onto a reused header never keeps a stale value.
                HotkeyPrefix = HotkeyPrefix.Show;
            }

            string horizontalAlign = XmlUtil.Read(node, "textAlign", String.Empty);
            if (horizontalAlign.Length > 0) {
                TextAlign = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), horizontalAlign);
            } else {
                TextAlign = HorizontalAlignment.Left;
            }

            // The Size converter is used with the invariant culture on both sides, so "-1, -1"
            // parses the same under any locale, including ones that use a comma as decimal
            // separator.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Size));
            // "-1, -1" is both the load default and the value Save omits; it matches the
            // DefaultValue on ImageSize.
            string imgSize = XmlUtil.Read(node, "imageSize", "-1, -1");
            ImageSize = (Size)converter.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, imgSize);

            string imgAlign = XmlUtil.Read(node, "imageAlign", String.Empty);
            if (imgAlign.Length > 0) {
                ImageAlign = (InputImageAlignment)Enum.Parse(typeof(InputImageAlignment), imgAlign);
            } else {
                ImageAlign = InputImageAlignment.MiddleCenter;
            }

            string imgScaling = XmlUtil.Read(node, "imageScaling", String.Empty);
            if (imgScaling.Length > 0) {
                ImageScaling = (InputImageScaling)Enum.Parse(typeof(InputImageScaling), imgScaling);
            } else {
                ImageScaling = InputImageScaling.Scale;
            }

            ImageIndex = XmlUtil.Read(node, "imageIndex", -1);
            ImageKey = XmlUtil.Read(node, "imageKey", String.Empty);
            
            // The image is read last, after index and key, so all three image sources are set
            // before the element lays itself out.
            Image = XmlUtil.ReadImage(node, "image");
        }

        /// <summary>
        /// Saves the component state to an XML text writer.
        /// </summary>
        /// <param name="writer">The XML text writer.</param>
        internal override void Save(XmlWriter writer) {
            // Load does not check the element name, so the "groupHeader" tag only matters to the
            // reader of the parent document.
            writer.WriteStartElement("groupHeader");
            SaveCore(writer, SerializationFlags.Synchronizable | SerializationFlags.Enabled | SerializationFlags.AccentColor | SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime);

            // Only a non-empty color is written, and always in eight-digit hex such as "FF336699",
            // which is the form Load tries first.
            if (ShouldSerializeBackColor()) {
                writer.WriteAttributeString("backColor0x", BackColor.ToArgb().ToString("X8"));
            }

            // The last argument is the default; judging by the other attributes, a value equal to
            // it is not written, and Load supplies the same default back.
            XmlUtil.Write(writer, "collapsible", Collapsible, false);

            XmlUtil.Write(writer, "collapsed", Collapsed, false);

            // Enum attributes are written by name only when they differ from the default that Load
            // assumes on absence.
            if (this.HotkeyPrefix != HotkeyPrefix.Show) {
                writer.WriteAttributeString("hotkeyPrefix", this.HotkeyPrefix.ToString());
            }

            if (this.TextAlign != HorizontalAlignment.Left) {
                writer.WriteAttributeString("textAlign", this.TextAlign.ToString());
            }

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Size));
            // The invariant culture keeps the text in the "w, h" form Load parses, independent of
            // the current UI culture.
            string imgSize = converter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, this.ImageSize);
            XmlUtil.Write(writer, "imageSize", imgSize, "-1, -1");

            if (ImageAlign != InputImageAlignment.MiddleCenter) {
                writer.WriteAttributeString("imageAlign", ImageAlign.ToString());
            }
            if (ImageScaling != InputImageScaling.Scale) {
                writer.WriteAttributeString("imageScaling", ImageScaling.ToString());
            }
            XmlUtil.Write(writer, "imageIndex", ImageIndex, -1);
            XmlUtil.Write(writer, "imageKey", ImageKey, String.Empty);

            // Image is written last to mirror Load, which reads it last.
            XmlUtil.WriteImage(writer, "image", Image);

            writer.WriteEndElement();
        }
        #endregion

        #region ** text

        /// <summary>
        /// Gets or sets the text associated with this item.
        /// </summary>
        public override string Text {
            get {
                return this.XElement.HeaderText;
            }
            set {
                // Null is stored as empty so that the getter never returns null and the comparison
                // below never sees null.
                if (value == null) value = String.Empty;
                // OnCaptionChanged is raised only on a real change, so assigning the same text
                // causes no relayout or notification.
                if (this.Text != value) {
                    this.XElement.HeaderText = value;
                    this.OnCaptionChanged();
                }
            }
        }
        #endregion

        #region ** group header text properties

        /// <summary>
        /// Gets or sets the value indicating how to display the hot-key prefix.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputGroupHeader.HotkeyPrefix", "Specifies the type of display for hot-key prefixes in the group header text.")]
        [DefaultValue(HotkeyPrefix.Show)]
        public HotkeyPrefix HotkeyPrefix {
            get {
                return XElement.HotkeyPrefix;
            }
            set {
                XElement.HotkeyPrefix = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the text within the group header.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputGroupHeader.TextAlign", "Gets or sets how text is aligned in the InputGroupHeader.")]
        [DefaultValue(HorizontalAlignment.Left)]
        [Localizable(true)]
        public HorizontalAlignment TextAlign {
            get {
                return XElement.HeaderAlignment;
            }
            set {
                XElement.HeaderAlignment = value;
            }
        }
        #endregion

        #region ** image properties

        /// <summary>
        /// Gets or sets the image that is displayed on the group header.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputGroupHeader.Image", "The image associated with the InputGroupHeader.")]
        [DefaultValue(null)]
        [Bindable(true)]
        [Localizable(true)]
        public Image Image {
            get { return XElement.BackgroundImage; }
            set { XElement.BackgroundImage = value; }
        }

        /// <summary>
        /// Gets the ImageList object that provides the images to assign to the group header.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ImageList ImageList {
            get {
                // Until the header is placed on an input panel there is no image list, so
                // ImageIndex and ImageKey cannot yet resolve to an image.
                if (InputPanel == null) return null;
                return this.InputPanel.ImageList;
            }
        }

        /// <summary>
        /// Gets or sets the zero-based index of the image displayed from the ImageList.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputGroupHeader.ImageIndex", "The index of the image in the ImageList.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [RelatedImageList("ImageList")]
        [TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue(-1)]
        [Localizable(true)]
        public int ImageIndex {
            get { return XElement.ImageIndex; }
            set { XElement.ImageIndex = value; }
        }

        /// <summary>
        /// Gets or sets the key accessor for the image in the ImageList that is displayed on the group header.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputGroupHeader.ImageKey", "The image key in the ImageList.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [RelatedImageList("ImageList")]
        [TypeConverter(typeof(System.Windows.Forms.ImageKeyConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("")]
        [Localizable(true)]
        public string ImageKey {
            get { return XElement.ImageKey; }
            // Null is stored as empty, matching the "" default used by Save and Load.
            set { XElement.ImageKey = value != null ? value : String.Empty; }
        }

        /// <summary>
        /// Gets or sets the size of the image on the group header.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputGroupHeader.ImageSize", "The size of the image that will be displayed on the InputGroupHeader.")]
        [DefaultValue(typeof(Size), "-1, -1")]
        [Localizable(true)]
        public Size ImageSize {
            get {
                return XElement.ImageSize;
            }
            set {
                XElement.ImageSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the image alignment of the group header.
        /// </summary>
        /// <remarks>
        /// Use this to position the image within the group header.
        /// </remarks>
        [C1Category("Appearance")]
        [C1Description("InputGroupHeader.ImageAlign", "The alignment of the image within the bounds specified by the ImageSize property.")]
        [DefaultValue(InputImageAlignment.MiddleCenter)]
        [Localizable(true)]
        public InputImageAlignment ImageAlign {
            get {
                return XElement.ImageAlignment;
            }
            set {
                XElement.ImageAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets how the image is sized to fit the bounds (ImageSize) of a group header.
        /// </summary>
        /// <remarks>
        /// Use this to scale the height and/or width of the image to fit the InputGroupHeader's 
        /// ImageSize. If ImageSize is empty or equal to the image size then ImageScaling has no
        /// effect.
        /// </remarks>
        [C1Category("Appearance")]
        [C1Description("InputGroupHeader.ImageScaling", "Specifies how the image will be scaled to fit within 'ImageSize'.")]
        [DefaultValue(InputImageScaling.Scale)]
        [Localizable(true)]
        public InputImageScaling ImageScaling {
            get {
                return XElement.ImageScaling;
            }
            set {
                XElement.ImageScaling = value;
            }
        }
        #endregion

        #region ** color properties
        /// <summary>
        /// Gets or sets the background color of the group header.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputGroupHeader.BackColor", "The background color for the InputGroupHeader.")]
        public Color BackColor {
            get {
                return XElement.BackColor;
            }
            set {
                XElement.BackColor = value;
            }
        }
        /// <summary>
        /// Determines if group header's background color should be serialized.
        /// </summary>
        /// <returns>True if value differs from system default, False otherwise.</returns>
        protected bool ShouldSerializeBackColor() {
            // Color.Empty means no color of the header's own; any explicit color, even one equal
            // to a system color, counts as set and is saved.
            return !BackColor.IsEmpty;
        }
        /// <summary>
        /// Reset group header's background color to the system default.
        /// </summary>
        protected void ResetBackColor() {
            BackColor = Color.Empty;
        }
        #endregion

        #region ** collapsible properties

        /// <summary>
        /// Gets or sets (overrides) a value indicating whether the client can expand and collapse the group of components
        /// that follows this group header.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputGroupHeader.Collapsible", "Indicates whether the group can be expanded/collapsed.")]
        [DefaultValue(false)]
        public bool Collapsible {
            get {
                return XElement.Collapsible;
            }
            set {
                XElement.Collapsible = value;
            }
        }

        /// <summary>
        /// Gets or sets (overrides) a value indicating whether the group of components that follows
        /// the current group header is collapsed.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputGroupHeader.Collapsed", "Indicates whether the group is in collapsed state.")]
        [DefaultValue(false)]
        public bool Collapsed {
            get {
                return XElement.Collapsed;
            }
            set {
                XElement.Collapsed = value;
            }
        }

        #endregion

        #region ** hidden properties

        /// <summary>
        /// Gets or sets the value of the InputGroupHeader that is bound to the DataSource.
        /// </summary>
        /// <value>An object representing the value of the InputGroupHeader that is bound to a data source
        /// at run time.</value>  
        /// <remarks>This member is not supported. Values assigned to it are ignored.</remarks>
        [Bindable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public override object BoundValue {
            get {
                return base.BoundValue;
            }
            // The header carries no data; assignments here and in the overrides below are dropped
            // so bindings and layout settings made on the base cannot affect it.
            set {
                // ignore
            }
        }
        /// <summary>
        /// Gets or sets the data source to bind to.
        /// </summary>
        /// <remarks>This member is not supported.</remarks>
        /// <seealso cref="DataField"/>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public override object DataSource {
            get {
                return base.DataSource;
            }
            set {
                // ignore
            }
        }

        /// <summary>
        /// Gets or sets the field of the data source to bind to.
        /// </summary>
        /// <remarks>This member is not supported.</remarks>
        /// <seealso cref="DataSource"/>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public override string DataField {
            get {
                return base.DataField;
            }
            set {
                // ignore
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a group header should be
        /// disabled when there is no data or the data source is unspecified.
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public override bool DisableOnNoData {
            get {
                return base.DisableOnNoData;
            }
            set {
                // ignore
            }
        }
        /// <summary>
        /// Gets or sets the width of the input element in pixels.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Localizable(false)]
        public override int ElementWidth {
            get {
                return base.ElementWidth;
            }
            set {
                // ignore
            }
        }

        /// <summary>
        /// Gets or sets the width, in pixels, of the input element indicating it should fill the panel width.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Localizable(false)]
        public override int Width {
            get {
                // -1 is returned whatever is assigned, marking the header as filling the panel
                // width.
                return -1;
            }
            set {
                // ignore
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the group header is
        /// automatically resized to fit its contents horizontally.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Localizable(false)]
        public override bool AutoAdjustWidth {
            get {
                return false;
            }
            set {
                // ignore
            }
        }
        /// <summary>
        /// Gets or sets the horizontal alignment of the component.
        /// </summary>
        /// <remarks>This member is not supported.</remarks>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Never), Localizable(false)]
        public override InputContentAlignment HorizontalAlign {
            get {
                return base.HorizontalAlign;
            }
            set {
                // ignore
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether focus is displayed
        /// on the group header.
        /// </summary>
        /// <remarks>This member is not supported.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool TabStop {
            get {
                return base.TabStop;
            }
            set {
                // ignore
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether a line break occurs after this component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Localizable(false)]
        public override BreakType Break {
            get {
                return base.Break;
            }
            set {
                // ignore
            }
        }
        #endregion

        #region ** property changed events fired when XElement property changes
        /// <summary>
        /// Fires when the <see cref="BackColor"/> property changes.
        /// </summary>
        [C1Category("PropertyChanged", "Property Changed")]
        [C1Description("InputGroupHeader.BackColorChanged", "Fires when the BackColor property changes.")]
        public event EventHandler BackColorChanged;
        /// <summary>
        /// Raises the <see cref="BackColorChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnBackColorChanged(EventArgs e) {
            if (BackColorChanged != null)
                BackColorChanged(this, e);
        }
        /// <summary>
        /// After disposal no event is raised, so handlers never run against a disposed header.
        /// </summary>
        internal void RaiseBackColorChanged() {
            if (IsDisposed) return;
            OnBackColorChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Fires when the <see cref="Collapsed"/> property changes.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputGroupHeader.CollapsedChanged", "Fires when the Collapsed property changes.")]
        public event EventHandler CollapsedChanged;
        /// <summary>
        /// Raises the <see cref="CollapsedChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnCollapsedChanged(EventArgs e) {
            if (CollapsedChanged != null)
                CollapsedChanged(this, e);
        }
        internal void RaiseCollapsedChanged() {
            if (IsDisposed) return;
            OnCollapsedChanged(EventArgs.Empty);
        }

        #endregion

        #region ** overridden Events
    	/// <summary>
    	/// Hide <see cref="InputComponent.Validating"/> event.
    	/// </summary>
	    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
	    public new event System.ComponentModel.CancelEventHandler Validating;
        /// <summary>
        /// Hide <see cref="InputComponent.Validated"/> event.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler Validated;
        /// <summary>
        /// Hide <see cref="InputComponent.KeyDown"/> event.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new event KeyEventHandler KeyDown;
        /// <summary>
        /// Hide <see cref="InputComponent.KeyPress"/> event.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new event KeyPressEventHandler KeyPress;
        /// <summary>
        /// Hide <see cref="InputComponent.KeyUp"/> event.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new event KeyEventHandler KeyUp;
        /// <summary>
        /// Hide <see cref="InputComponent.GotFocus"/> event.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler GotFocus;
        /// <summary>
        /// Hide <see cref="InputComponent.LostFocus"/> event.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler LostFocus;
        /// <summary>
        /// Hide <see cref="InputComponent.BoundValueChanged"/> event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public new event EventHandler BoundValueChanged;
        /// <summary>
        /// Hide <see cref="InputComponent.ChangeCommitted"/> event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public new event EventHandler ChangeCommitted;
        /// <summary>
        /// Hide <see cref="InputComponent.ChangeCanceled"/> event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public new event EventHandler ChangeCanceled;
        #endregion

        #region ** overrides, InputComponent
        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override NewItemType GetItemType() {
            return NewItemType.InputGroupHeader;
        }
        #endregion

        #region ** internal & private methods
        /// <summary>
        /// Gets the vertical alignment used when no vertical alignment is set.
        /// </summary>
        protected override InputContentAlignment NotSetVerticalAlign {
            // A header with no vertical alignment of its own aligns to the near edge.
            get {
                return InputContentAlignment.Near;
            }
        }
        internal override bool CanPerformAutoAdjustWidth {
            get {
                return false;
            }
        }
        /// <exclude/>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override bool HorizontallySizable {
            get {
                return false;
            }
        }
        #endregion

        #region ** private
        /// <summary>
        /// Gets the input element as a group header element.
        /// </summary>
        private GroupHeaderElement XElement {
            get {
                // The cast holds because CreateInputElement always creates a GroupHeaderElement
                // for this class.
                return ((GroupHeaderElement)(this.XInputElement));
            }
        }
        #endregion
    }
}
