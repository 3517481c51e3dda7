using System;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using System.Drawing.Drawing2D;
using C1.Framework;
using C1.Framework.Html;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel {
    /// <summary>
    /// Represents a Windows input hypertext markup language (HTML), label control that displays
    /// a multiple-line HTML text string.
    /// </summary>
    [DefaultEvent("LinkClicked")]
    public class InputHtmlLabel : InputComponent, IXmlPersistable {
        #region ** constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="InputHtmlLabel"/> class.
        /// </summary>
        public InputHtmlLabel() {
        }
        #endregion

        #region ** InputComponent
        internal override void CreateInputElement() {
            XInputElement = new HtmlLabelElement(this);
            XInputElement.RequiresFocus = false;
        }
        /// <summary>
        /// Called by the <see cref="InputComponentCollection"/> object when a new <see cref="InputComponent"/> has been 
        /// created and added to the <see cref="C1InputPanel"/> InputItem panel in the design-time using visual tools, 
        /// such as the <see cref="C1InputPanel"/> designer. 
        /// </summary>
        /// <param name="collection"><see cref="InputComponentCollection"/> object this component has been added to.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void InitializeNewItem(InputComponentCollection collection) {
            Text = Strings.HtmlLabel;
        }
        #endregion

        #region ** InputComponent serialization
        /// <summary>
        /// Loads the component state from XML node.
        /// </summary>
        /// <param name="node"><see cref="XmlNode"/> to load.</param>
        internal override void Load(XmlNode node) {
            // Only the Synchronizable group of shared attributes is read; Save writes the same group, so
            // both must change together.
            LoadCore(node, SerializationFlags.Synchronizable);
        }

        /// <summary>
        /// Saves the component state to an XML text writer.
        /// </summary>
        /// <param name="writer">The XML text writer.</param>
        internal override void Save(XmlWriter writer) {
            writer.WriteStartElement("htmlLabel");
            SaveCore(writer, SerializationFlags.Synchronizable);
            writer.WriteEndElement();
        }
        #endregion

        #region ** overriden Properties

        /// <summary>
        /// Gets or sets the HTML string text.
        /// </summary>
        /// <value>The HTML string text.</value>
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design", typeof(UITypeEditor))]
        public override string Text {
            get { return XElement.Html; }
            set {
                // Null is stored as empty so the comparison below and the getter never deal with
                // null.
                if (value == null) value = String.Empty;
                // The caption event is raised only when the HTML really changes, avoiding a
                // reparse and relayout on same-value assignments.
                if (this.Text != value) {
                    XElement.Html = value;
                    OnCaptionChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the alignment to apply to a line break after this item.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The assigned value is not defined by the underlying enumeration.
        /// </exception>
        [DefaultValue(BreakType.None)]
        public override BreakType Break {
            get {
                return base.Break;
            }
            set {
                base.Break = value;
            }
        }

        /// <summary>
        /// Gets the default break type.
        /// </summary>
        protected override BreakType DefaultBreakType {
            // Unlike most components, a label does not break the line after itself by default, so
            // it can sit inline with the next item.
            get { return BreakType.None; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether additional padding is added to the text to 
        /// accommodate the text height descender area.
        /// </summary>
        public override bool FontPadding {
            get {
                return base.FontPadding;
            }
            set {
                // Padding changes the text height and so its measured size; the auto width is
                // recomputed only on a real change.
                if (base.FontPadding != value) {
                    base.FontPadding = value;
                    XElement.UpdateAutoWidth();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use the style specified in the HTML string style attribute.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputHtmlLabel.UseHtmlStyle", "Indicates whether the InputHtmlLabel uses the style specified in the HTML string style attribute.")]
        [DefaultValue(false)]
        public bool UseHtmlStyle {
            // The property is stored in the element's SkipStyleUpdate flag, so true here means the
            // styles in the HTML are kept.
            get { return XElement.SkipStyleUpdate; }
            set { XElement.SkipStyleUpdate = value; }
        }
        #endregion
        
        #region ** hidden properties

        /// <summary>
        /// Gets or sets a value indicating whether the input HTML label should stop when the TAB key is pressed.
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

        #endregion

        #region ** property changed events fired when XElement property changes

        /// <summary>
        /// Fires when the user clicks a hyperlink within the label.
        /// </summary>
        [C1Category("Action")]
        [C1Description("InputHtmlLabel.LinkClicked", "Fires when the user clicks a hyperlink within an InputHtmlLabel component.")]
        public event LinkClickedEventHandler LinkClicked;
        /// <summary>
        /// Raises the <see cref="LinkClicked"/> event.
        /// </summary>
        /// <param name="e">A <see cref="LinkClickedEventArgs"/> that contains the event data.</param>
        protected virtual void OnLinkClicked(LinkClickedEventArgs e) {
            if (LinkClicked != null)
                LinkClicked(this, e);
        }
        internal void RaiseLinkClicked(LinkClickedEventArgs e) {
            if (IsDisposed) return;
            OnLinkClicked(e);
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
            return NewItemType.InputHtmlLabel;
        }
        /// <summary>
        /// Raises the <see cref="InputComponent.MouseDown"/> event and the <see cref="LinkClicked"/> event
        /// when a hyperlink was clicked.
        /// </summary>
        /// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
        internal override void HandleHyperlinkMouseDown(MouseEventArgs e) {

            // MouseDown handlers run first and may dispose the label, so disposal is checked again
            // before hit testing.
            if (!IsDisposed)
                OnMouseDown(e);

            if (IsDisposed) return;
            Element elem = null;
            // A disabled label never reports a link click, because no element is hit-tested.
            if (XInputElement.IsEnabled) {
                elem = InputPanel.HitTest();
            }
            if (elem != null && elem.Parent != null) {
                ElementList list = elem.Parent.Children;
                // The walk goes backwards from the clicked element through its siblings to find
                // the hyperlink tag that encloses it.
                for (int i = list.IndexOf(elem); i >= 0; i--) { // go in the up stream
                    HyperlinkElement e1 = list[i] as HyperlinkElement;
                    if (e1 != null) {
                        // Reaching a closing hyperlink tag first means the click fell outside any
                        // link, so the search ends with no event.
                        if (!e1.Start) break; // stop searching if end hyperlink encountered
                        // Only the nearest enclosing opening link is reported, with its HRef and
                        // Target, once per click.
                        RaiseLinkClicked(new LinkClickedEventArgs(e.Button, e.Location, e1.HRef, e1.Target));
                        return; // return once first link element found
                    }
                }
            }
        }
        #endregion

        #region ** internal & private methods
        private HtmlLabelElement XElement {
            get {
                return ((HtmlLabelElement)(this.XInputElement));
            }
        }
        #endregion
    }
}
