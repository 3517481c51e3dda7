using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// The <see cref="InputControlHost"/> class defines the structure used to host
    /// a general-purpose input control.
    /// </summary>
	public class InputControlHost : InputComponent, IDisposable
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="InputControlHost"/> class.
        /// </summary>
        public InputControlHost()
            : this(new Control())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputControlHost"/> class.
        /// </summary>
        /// <param name="control">The input control that should be hosted.</param>
        public InputControlHost(Control control)
        {
            // A null control is rejected here, so a host always starts with a control to relay.
            if (control == null)
                throw new ArgumentNullException("control");
            // The constructor body does not create the input element itself, so XInputElement must
            // already be assigned when this line runs.
            this.HostElement.HostedControl = control;
            this.SubscribeControl(control);

            // With TabStop off, the form's Tab key never lands on the hosted control directly.
            // Focus arrives through the panel, a click or Focus(), and Control_GotFocus then
            // aligns it with the panel's element focus.
            control.TabStop = false;
        }

        internal override void CreateInputElement()
        {
            // HostElement casts XInputElement to ControlHostInputElement. An override must create
            // that type, or every member that goes through HostElement throws
            // InvalidCastException.
            this.XInputElement = new ControlHostInputElement(this);
        }

        /// <summary>
        /// Gets the name of the node in the XML serialization file that describes 
        /// the input control being hosted.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual string ControlHostNodeName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Deserializes the properties of the <see cref="InputControlHost"/> class, 
        /// including class objects if any.
        /// </summary>
        /// <param name="node">The <see cref="XmlNode"/> containing the serialized 
        /// members.</param>
        protected virtual void LoadControlHostProperties(System.Xml.XmlNode node)
        {
            LoadCore(node, 
                SerializationFlags.Synchronizable |
                SerializationFlags.WriteOnDesigner);
        }

        /// <summary>
        /// Serializes the properties of the <see cref="InputControlHost"/> class, 
        /// including class objects if any.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> in which the members of 
        /// this <see cref="InputControlHost"/> class will be serialized.</param>
        protected virtual void SaveControlHostProperties(System.Xml.XmlWriter writer)
        {
            SaveCore(writer, 
                SerializationFlags.Synchronizable |
                SerializationFlags.WriteOnDesigner);
        }

        internal override void Load(System.Xml.XmlNode node)
        {
            // The node is read as given; its name is not compared with ControlHostNodeName.
            LoadControlHostProperties(node);
        }

        internal override void Save(System.Xml.XmlWriter writer)
        {
            string nodeName = this.ControlHostNodeName;
            // With an empty node name, which is the default, nothing at all is written, not even
            // the name. Derived hosts must override ControlHostNodeName to be saved.
            if (!string.IsNullOrEmpty(nodeName))
            {
                // The properties are written inside this element, and WriteEndElement must pair
                // with this start element.
                writer.WriteStartElement(nodeName);
                XmlUtil.Write(writer, "name", this.Name, string.Empty);
                SaveControlHostProperties(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Gets the actual input control being hosted.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control Control
        {
            get
            {
                // The control lives on the host element, and every pass-through property below
                // reads and writes it directly, so no values are kept on this object.
                return this.HostElement.HostedControl;
            }
        }

        #region hide

        /// <summary>
        /// Gets or sets the background color of the hosted control.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputControlHost.BackColor", "The background color of the hosted control.")]
        public virtual Color BackColor
        {
            get
            {
                return this.Control.BackColor;
            }
            set
            {
                this.Control.BackColor = value;
            }
        }

        /// <summary>
        /// Indicates whether the <see cref="BackColor"/> property should be persisted.
        /// </summary>
        /// <returns><b>True</b> if the property should be persisted, otherwise <b>false</b>.</returns>
        protected virtual bool ShouldSerializeBackColor()
        {
            // BackColor is persisted only when it differs from the panel's BackColor, or from
            // Control.DefaultBackColor when the host is not on a panel. For example, a White
            // control on a White panel is not saved.
            return !this.BackColor.Equals(
                (this.InputPanel == null) ? Control.DefaultBackColor : this.InputPanel.BackColor);
        }

        /// <summary>
        /// Resets the <see cref="BackColor"/> property to its default settings.
        /// </summary>
        protected virtual void ResetBackColor()
        {
            // This clears the control's own value, so Windows Forms' ambient rule applies again
            // and the control takes its parent's color.
            this.Control.ResetBackColor();
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets the background image used for the hosted control.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputControlHost.BackgroundImage", "The background image used for the hosted control.")]
        [DefaultValue(null)]
        [Localizable(true)]
        public virtual Image BackgroundImage
        {
            get
            {
                return this.Control.BackgroundImage;
            }
            set
            {
                this.Control.BackgroundImage = value;
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets the background image layout used for the hosted control.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputControlHost.BackgroundImageLayout", "The background image layout used for the hosted control.")]
        [DefaultValue(ImageLayout.Tile)]
        [Localizable(true)]
        public virtual ImageLayout BackgroundImageLayout
        {
            get
            {
                return this.Control.BackgroundImageLayout;
            }
            set
            {
                this.Control.BackgroundImageLayout = value;
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets the foreground color of the hosted control, 
        /// which is used to display text.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputControlHost.ForeColor", "The foreground color of the hosted control, which is used to display text.")]
        public virtual Color ForeColor
        {
            get
            {
                return this.Control.ForeColor;
            }
            set
            {
                this.Control.ForeColor = value;
            }
        }

        /// <summary>
        /// Indicates whether the <see cref="ForeColor"/> property should be persisted.
        /// </summary>
        /// <returns><b>True</b> if the property should be persisted, otherwise <b>false</b>.</returns>
        protected virtual bool ShouldSerializeForeColor()
        {
            // ForeColor is persisted only when it differs from the panel's ForeColor, or from
            // Control.DefaultForeColor without a panel.
            return !this.ForeColor.Equals(
                (this.InputPanel == null) ? Control.DefaultForeColor : this.InputPanel.ForeColor);
        }

        /// <summary>
        /// Resets the <see cref="ForeColor"/> property to its default settings.
        /// </summary>
        protected virtual void ResetForeColor()
        {
            this.Control.ResetForeColor();
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets a value indicating whether the hosted control can accept data 
        /// that the user drags onto it.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("InputControlHost.AllowDrop", "Indicates whether the hosted control can accept data that the user drags onto it.")]
        [DefaultValue(false)]
        public virtual bool AllowDrop
        {
            get
            {
                return this.Control.AllowDrop;
            }
            set
            {
                this.Control.AllowDrop = value;
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets a value indicating whether the hosted control raises validation events.
        /// </summary>
        [C1Category("Focus")]
        [C1Description("InputControlHost.CausesValidation", "Indicates whether the hosted control raises validation events.")]
        [DefaultValue(true)]
        public bool CausesValidation
        {
            get
            {
                return this.Control.CausesValidation;
            }
            set
            {
                // When this is false the control raises no Validating or Validated events, so the
                // element's Validated flag is never updated from here.
                this.Control.CausesValidation = value;
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets a value indicating whether the hosted control can receive focus.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CanFocus
        {
            get
            {
                return this.Control.CanFocus;
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets a value indicating whether the hosted control can be selected.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CanSelect
        {
            get
            {
                return this.Control.CanSelect;
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets a value indicating whether the hosted control has input focus.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public override bool Focused
        {
            get
            {
                // This reports the control's own focus, not whether the panel's element is
                // focused.
                return this.Control.Focused;
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets the font used to display text in the hosted control.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputControlHost.Font", "The font used to display text in the hosted control.")]
        [Localizable(true)]
        public virtual Font Font
        {
            get
            {
                return this.Control.Font;
            }
            set
            {
                this.Control.Font = value;
            }
        }

        /// <summary>
        /// Indicates whether the <see cref="Font"/> property should be persisted.
        /// </summary>
        /// <returns><b>True</b> if the property should be persisted, otherwise <b>false</b>.</returns>
        protected virtual bool ShouldSerializeFont()
        {
            // Font is compared by value with the panel's Font, or with Control.DefaultFont without
            // a panel.
            return !this.Font.Equals(
                (this.InputPanel == null) ? Control.DefaultFont : this.InputPanel.Font);
        }

        /// <summary>
        /// Resets the <see cref="Font"/> property to its default settings.
        /// </summary>
        protected virtual void ResetFont()
        {
            this.Control.ResetFont();
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets a value indicating whether the hosted control should draw 
        /// right-to-left for RTL languages.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputControlHost.RightToLeft", "Indicates whether the hosted control should draw right-to-left for RTL languages.")]
        [Localizable(true)]
        public virtual RightToLeft RightToLeft
        {
            get
            {
                return this.Control.RightToLeft;
            }
            set
            {
                this.Control.RightToLeft = value;
            }
        }

        /// <summary>
        /// Indicates whether the <see cref="RightToLeft"/> property should be persisted.
        /// </summary>
        /// <returns><b>True</b> if the property should be persisted, otherwise <b>false</b>.</returns>
        protected virtual bool ShouldSerializeRightToLeft()
        {
            // Without a panel, only a value other than RightToLeft.No is persisted.
            return !this.RightToLeft.Equals(
                (this.InputPanel == null) ? RightToLeft.No : this.InputPanel.RightToLeft);
        }

        /// <summary>
        /// Resets the <see cref="RightToLeft"/> property to its default settings.
        /// </summary>
        protected virtual void ResetRightToLeft()
        {
            this.Control.ResetRightToLeft();
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets the input control's text.
        /// </summary>
        public override string Text
        {
            get
            {    
                return this.Control.Text;
            }
            set
            {
                this.Control.Text = value;
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="C1InputPanel"/> should scroll 
        /// the hosted control when it gets the focus.
        /// </summary>
        [C1Category("Focus")]
        [C1Description("InputControlHost.SupportScrollAfterFocus", "Indicates whether the C1IputPanel should scroll the hosted control when it gets the focus.")]
        [DefaultValue(true)]
        public bool SupportScrollAfterFocus
        {
            get
            {
                // The setting lives on the host element's IsReady flag, and nothing is stored on
                // this object.
                return this.HostElement.IsReady;
            }
            set
            {
                this.HostElement.IsReady = value;
            }
        }
        #endregion hide
        #region hide
        /// <summary>
        /// Gets or sets the value bound to a property of the hosted control as specified 
        /// by the <see cref="DataField"/> and <see cref="DataSource"/> properties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Bindable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override object BoundValue
        {
            get
            {
                return base.BoundValue;
            }
            // Assignments are discarded while the getter still returns the base value. Binding
            // through this item never changes the hosted control.
            set
            {
            }
        }
        #endregion hide
        #region hide

        /// <summary>
        /// Gets or sets the data source containing <see cref="DataField"/>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override object DataSource
        {
            get
            {
                return base.DataSource;
            }
            // Assignments are discarded, and the base data source is returned unchanged.
            set
            {
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets the name of the field containing the value to be entered 
        /// by the hosted control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override string DataField
        {
            get
            {
                return base.DataField;
            }
            // Assignments are discarded, and the base field name is returned unchanged.
            set
            {
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets a value indicating whether the hosted control should be disabled 
        /// when there is no data in the bound data source. 
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override bool DisableOnNoData
        {
            get
            {
                return base.DisableOnNoData;
            }
            // Assignments are discarded, and the base setting is returned unchanged.
            set
            {
            }
        }

        #endregion hide

        #region hide

        /// <summary>
        /// Gets or sets a value indicating whether C1InputPanel should reduce the hosted 
        /// control's height so it would fit in the item height.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        public override bool FontPadding
        {
            get
            {
                return base.FontPadding;
            }
            // Assignments are discarded, and the base setting is returned unchanged.
            set
            {
            }
        }

        #endregion hide

        /// <summary>
        /// Occurs when the hosted control is resized.
        /// </summary>
        [C1Category("Layout")]
        [C1Description("InputControlHost.Resize", "Fires when the hosted control is resized.")]
        public new event EventHandler Resize;
        /// <summary>
        /// Raises the <see cref="E:Resize"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnResize(EventArgs e)
        {
            // Relayed events are raised with this host as sender, not the hosted control; read
            // Control to reach the control. Because Resize is declared with new, handlers attached
            // through a base-type reference go to the base event, which this relay does not raise.
            if (Resize != null)
                Resize(this, e);
        }

        /// <summary>
        /// Occurs when the value of the <see cref="BackColor"/> property changes.
        /// </summary>
        [C1Category("PropertyChanged", "Property Changed")]
        [C1Description("InputControlHost.BackColorChanged", "Fires when the value of the BackColor property changes.")]
        public event EventHandler BackColorChanged;
        /// <summary>
        /// Raises the <see cref="E:BackColorChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnBackColorChanged(EventArgs e)
        {
            if (BackColorChanged != null)
                BackColorChanged(this, e);
        }

        /// <summary>
        /// Occurs when the value of the <see cref="ForeColor"/> property changes.
        /// </summary>
        [C1Category("PropertyChanged", "Property Changed")]
        [C1Description("InputControlHost.ForeColorChanged", "Fires when the value of the ForeColor property changes.")]
        public event EventHandler ForeColorChanged;
        /// <summary>
        /// Raises the <see cref="E:ForeColorChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnForeColorChanged(EventArgs e)
        {
            if (ForeColorChanged != null)
                ForeColorChanged(this, e);
        }

        /// <summary>
        /// Occurs when the value of the <see cref="RightToLeft"/> property changes.
        /// </summary>
        [C1Category("PropertyChanged", "Property Changed")]
        [C1Description("InputControlHost.RightToLeftChanged", "Fires when the value of the RightToLeft property changes.")]
        public event EventHandler RightToLeftChanged;
        /// <summary>
        /// Raises the <see cref="E:RightToLeftChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnRightToLeftChanged(EventArgs e)
        {
            if (RightToLeftChanged != null)
                RightToLeftChanged(this, e);
        }

        /// <summary>
        /// Occurs when the hosted control is entered.
        /// </summary>
        [C1Category("Focus")]
        [C1Description("InputControlHost.Enter", "Fires when the hosted control is entered.")]
        public event EventHandler Enter;
        /// <summary>
        /// Raises the <see cref="E:Enter"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnEnter(EventArgs e)
        {
            if (Enter != null)
                Enter(this, e);
        }

        /// <summary>
        /// Occurs when the input focus leaves the hosted control.
        /// </summary>
        [C1Category("Focus")]
        [C1Description("InputControlHost.Leave", "Fires when the input focus leaves the hosted control.")]
        public new event EventHandler Leave;
        /// <summary>
        /// Raises the <see cref="E:Leave"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnLeave(EventArgs e)
        {
            if (Leave != null)
                Leave(this, e);
        }

        /// <summary>
        /// Occurs when the mouse pointer hovers over the hosted control.
        /// </summary>
        [C1Category("Mouse")]
        [C1Description("InputControlHost.MouseHover", "Fires when the mouse pointer hovers over the hosted control.")]
        public event EventHandler MouseHover;
        /// <summary>
        /// Raises the <see cref="E:MouseHover"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnMouseHover(EventArgs e)
        {
            if (MouseHover != null)
                MouseHover(this, e);
        }

        /// <summary>
        /// Occurs when the hosted control is redrawn.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("InputControlHost.Paint", "Fires when the hosted control is redrawn.")]
        public new event PaintEventHandler Paint;
        /// <summary>
        /// Raises the <see cref="E:Paint"/> event.
        /// </summary>
        /// <param name="e">An <see cref="PaintEventArgs"/> that contains the event data.</param>
        protected virtual void OnPaint(PaintEventArgs e)
        {
            if (Paint != null)
                Paint(this, e);
        }

        /// <summary>
        /// Occurs when the value of the <see cref="Visible"/> property changes.
        /// </summary>
        [C1Category("PropertyChanged", "Property Changed")]
        [C1Description("InputControlHost.VisibleChanged", "Fires when the value of the Visible property changes.")]
        public new event EventHandler VisibleChanged;
        /// <summary>
        /// Raises the <see cref="E:VisibleChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnVisibleChanged(EventArgs e)
        {
            if (VisibleChanged != null)
                VisibleChanged(this, e);
        }

        /// <summary>
        /// Occurs when the value of the <see cref="Enabled"/> property changes.
        /// </summary>
        [C1Category("PropertyChanged", "Property Changed")]
        [C1Description("InputControlHost.EnabledChanged", "Fires when the value of the Enabled property changes.")]
        public new event EventHandler EnabledChanged;
        /// <summary>
        /// Raises the <see cref="E:EnabledChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnEnabledChanged(EventArgs e)
        {
            if (EnabledChanged != null)
                EnabledChanged(this, e);
        }

        /// <summary>
        /// Occurs when the user drags an item and the user releases the mouse button, 
        /// indicating that the item should be dropped into the hosted control.
        /// </summary>
        [C1Category("DragDrop", "Drag Drop")]
        [C1Description("InputControlHost.DragDrop", "Fires when the user drags an item and the user releases the mouse button, indicating that the item should be dropped into the hosted control.")]
        public new event DragEventHandler DragDrop;
        /// <summary>
        /// Raises the <see cref="E:DragDrop"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DragEventArgs"/> that contains the event data.</param>
        protected virtual void OnDragDrop(DragEventArgs e)
        {
            if (DragDrop != null)
                DragDrop(this, e);
        }

        /// <summary>
        /// Occurs when the user drags an item into the client area of the hosted control.
        /// </summary>
        [C1Category("DragDrop", "Drag Drop")]
        [C1Description("InputControlHost.DragEnter", "Fires when the user drags an item into the client area of the hosted control.")]
        public new event DragEventHandler DragEnter;
        /// <summary>
        /// Raises the <see cref="E:DragEnter"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DragEventArgs"/> that contains the event data.</param>
        protected virtual void OnDragEnter(DragEventArgs e)
        {
            if (DragEnter != null)
                DragEnter(this, e);
        }

        /// <summary>
        /// Occurs when the user drags an item and the mouse pointer is no longer over 
        /// the client area of the hosted control.
        /// </summary>
        [C1Category("DragDrop", "Drag Drop")]
        [C1Description("InputControlHost.DragLeave", "Fires when the user drags an item and the mouse pointer is no longer over the client area of the hosted control.")]
        public new event EventHandler DragLeave;
        /// <summary>
        /// Raises the <see cref="E:DragLeave"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnDragLeave(EventArgs e)
        {
            if (DragLeave != null)
                DragLeave(this, e);
        }

        /// <summary>
        ///  Occurs when the user drags an item over the client area of the hosted control.
        /// </summary>
        [C1Category("DragDrop", "Drag Drop")]
        [C1Description("InputControlHost.DragOver", "Fires when the user drags an item over the client area of the hosted control.")]
        public new event DragEventHandler DragOver;
        /// <summary>
        /// Raises the <see cref="E:DragOver"/> event.
        /// </summary>
        /// <param name="e">An <see cref="DragEventArgs"/> that contains the event data.</param>
        protected virtual void OnDragOver(DragEventArgs e)
        {
            if (DragOver != null)
                DragOver(this, e);
        }

        /// <summary>
        /// Occurs during a drag-and-drop operation and allows the drag source to 
        /// determine whether the drag-and-drop operation should be canceled.
        /// </summary>
        [C1Category("DragDrop", "Drag Drop")]
        [C1Description("InputControlHost.QueryContinueDrag", "Fires during a drag-and-drop operation and allows the drag source to determine whether the drag-and-drop operation should be canceled.")]
        public new event QueryContinueDragEventHandler QueryContinueDrag;
        /// <summary>
        /// Raises the <see cref="E:QueryContinueDrag"/> event.
        /// </summary>
        /// <param name="e">An <see cref="QueryContinueDragEventArgs"/> that contains the event data.</param>
        protected virtual void OnQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            if (QueryContinueDrag != null)
                QueryContinueDrag(this, e);
        }

        /// <summary>
        /// Occurs during a drag operation.
        /// </summary>
        [C1Category("DragDrop", "Drag Drop")]
        [C1Description("InputControlHost.GiveFeedback", "Fires during a drag operation.")]
        public new event GiveFeedbackEventHandler GiveFeedback;
        /// <summary>
        /// Raises the <see cref="E:GiveFeedback"/> event.
        /// </summary>
        /// <param name="e">A <see cref="GiveFeedbackEventArgs"/> that contains the event data.</param>
        protected virtual void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            if (GiveFeedback != null)
                GiveFeedback(this, e);
        }

        /// <summary>
        /// Declaring these with new hides the base events. A handler attached through an
        /// InputControlHost reference is stored here, apart from the base events.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler BoundValueChanged;
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler ChangeCommitted;
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public new event EventHandler ChangeCanceled;

        /// <summary>
        /// Activates the hosted control.
        /// </summary>
        /// <returns>True if the input focus is successfully moved to the hosted control; 
        /// otherwise, false.</returns>
        public override bool Focus()
        {
            // This only asks the control for focus. The panel-side focus work then happens in
            // Control_GotFocus.
            return this.Control.Focus();
        }
        /// <summary>
        /// Subscribe to control events.
        /// </summary>
        /// <param name="control">A instance of <see cref="Control"/>.</param>
        protected virtual void OnSubscribeControlEvents(System.Windows.Forms.Control control)
        {
            // Overrides should call this base method, or none of these relays reach the host. The
            // list must stay in step with OnUnsubscribeControlEvents.
            control.Click += new EventHandler(Control_Click);
            control.BackColorChanged += new EventHandler(Control_BackColorChanged);
            control.DoubleClick += new EventHandler(Control_DoubleClick);
            control.DragDrop += new DragEventHandler(Control_DragDrop);
            control.DragEnter += new DragEventHandler(Control_DragEnter);
            control.DragLeave += new EventHandler(Control_DragLeave);
            control.DragOver += new DragEventHandler(Control_DragOver);
            control.Enter += new EventHandler(Control_Enter);
            control.EnabledChanged += new EventHandler(Control_EnabledChanged);
            control.ForeColorChanged += new EventHandler(Control_ForeColorChanged);
            control.GiveFeedback += new GiveFeedbackEventHandler(Control_GiveFeedback);
            control.GotFocus += new EventHandler(Control_GotFocus);
            control.Leave += new EventHandler(Control_Leave);
            control.LostFocus += new EventHandler(Control_LostFocus);
            control.KeyDown += new KeyEventHandler(Control_KeyDown);
            control.KeyPress += new KeyPressEventHandler(Control_KeyPress);
            control.KeyUp += new KeyEventHandler(Control_KeyUp);
            control.MouseDown += new MouseEventHandler(Control_MouseDown);
            control.MouseEnter += new EventHandler(Control_MouseEnter);
            control.MouseHover += new EventHandler(Control_MouseHover);
            control.MouseLeave += new EventHandler(Control_MouseLeave);
            control.MouseMove += new MouseEventHandler(Control_MouseMove);
            control.MouseUp += new MouseEventHandler(Control_MouseUp);
            control.Paint += new PaintEventHandler(Control_Paint);
            control.QueryContinueDrag += new QueryContinueDragEventHandler(Control_QueryContinueDrag);
            control.Resize += new EventHandler(Control_Resize);
            control.RightToLeftChanged += new EventHandler(Control_RightToLeftChanged);
            control.TextChanged += new EventHandler(Control_TextChanged);
            control.VisibleChanged += new EventHandler(Control_VisibleChanged);
            control.Validating += new System.ComponentModel.CancelEventHandler(Control_Validating);
            control.Validated += new EventHandler(Control_Validated);
        }
        /// <summary>
        /// Unsubscribe from control events.
        /// </summary>
        /// <param name="control">A instance of <see cref="Control"/>.</param>
        protected virtual void OnUnsubscribeControlEvents(System.Windows.Forms.Control control)
        {
            // Removing a newly built delegate works because delegates compare equal by target and
            // method. Every line here must match one in OnSubscribeControlEvents, or that handler
            // stays attached and the control keeps this host reachable.
            control.Click -= new EventHandler(Control_Click);
            control.BackColorChanged -= new EventHandler(Control_BackColorChanged);
            control.DoubleClick -= new EventHandler(Control_DoubleClick);
            control.DragDrop -= new DragEventHandler(Control_DragDrop);
            control.DragEnter -= new DragEventHandler(Control_DragEnter);
            control.DragLeave -= new EventHandler(Control_DragLeave);
            control.DragOver -= new DragEventHandler(Control_DragOver);
            control.Enter -= new EventHandler(Control_Enter);
            control.EnabledChanged -= new EventHandler(Control_EnabledChanged);
            control.ForeColorChanged -= new EventHandler(Control_ForeColorChanged);
            control.GiveFeedback -= new GiveFeedbackEventHandler(Control_GiveFeedback);
            control.GotFocus -= new EventHandler(Control_GotFocus);
            control.Leave -= new EventHandler(Control_Leave);
            control.LostFocus -= new EventHandler(Control_LostFocus);
            control.KeyDown -= new KeyEventHandler(Control_KeyDown);
            control.KeyPress -= new KeyPressEventHandler(Control_KeyPress);
            control.KeyUp -= new KeyEventHandler(Control_KeyUp);
            control.MouseDown -= new MouseEventHandler(Control_MouseDown);
            control.MouseEnter -= new EventHandler(Control_MouseEnter);
            control.MouseHover -= new EventHandler(Control_MouseHover);
            control.MouseLeave -= new EventHandler(Control_MouseLeave);
            control.MouseMove -= new MouseEventHandler(Control_MouseMove);
            control.MouseUp -= new MouseEventHandler(Control_MouseUp);
            control.Paint -= new PaintEventHandler(Control_Paint);
            control.QueryContinueDrag -= new QueryContinueDragEventHandler(Control_QueryContinueDrag);
            control.Resize -= new EventHandler(Control_Resize);
            control.RightToLeftChanged -= new EventHandler(Control_RightToLeftChanged);
            control.TextChanged -= new EventHandler(Control_TextChanged);
            control.VisibleChanged -= new EventHandler(Control_VisibleChanged);
            control.Validating -= new System.ComponentModel.CancelEventHandler(Control_Validating);
            control.Validated -= new EventHandler(Control_Validated);
        }
        private void Control_Click(Object sender, EventArgs e)
        {
            this.DoOnClick(false);
        }
        private void Control_BackColorChanged(object sender, EventArgs e)
        {
            // Events that arrive after this host is disposed are dropped rather than relayed. The
            // other guarded handlers below follow the same rule.
            if (this.IsDisposed)
                return;
            this.OnBackColorChanged(e);
        }
        private void Control_DoubleClick(object sender, EventArgs e)
        {
            this.DoOnDoubleClick(false);
        }
        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnDragDrop(e);
        }
        private void Control_DragEnter(object sender, DragEventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnDragEnter(e);
        }
        private void Control_DragLeave(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnDragLeave(e);
        }
        private void Control_DragOver(object sender, DragEventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnDragOver(e);
        }
        private void Control_Enter(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnEnter(e);
        }
        private void Control_EnabledChanged(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnEnabledChanged(e);
        }
        private void Control_ForeColorChanged(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnForeColorChanged(e);
        }
        private void Control_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnGiveFeedback(e);
        }
        private void Control_GotFocus(object sender, EventArgs e)
        {
            if (!this.IsDisposed)
            {
                // The flag is raised further down while this handler moves element focus. A
                // GotFocus that arrives during that step returns here, so OnGotFocus runs at most
                // once for one focus change.
                if (this.XInputElement.SettingFocusInsideOtherControl)
                    return;
                // When the panel has a rootElement other than this item's element, the control
                // does not keep focus. The panel takes focus, and then rootElement is focused.
                // OnGotFocus is not raised on this path.
                if (this.InputPanel != null && this.InputPanel.rootElement != null && 
                    !object.ReferenceEquals(this.InputPanel.rootElement, this.XInputElement))
                {
                    // HandleElementFocus is switched off only around InputPanel.Focus() and is put
                    // back before rootElement.Focus(), so that last call runs with the panel's
                    // usual setting.
                    bool oldHandleElementFocus = this.InputPanel.HandleElementFocus;
                    this.InputPanel.HandleElementFocus = false;
                    this.InputPanel.Focus();
                    this.InputPanel.HandleElementFocus = oldHandleElementFocus;
                    this.InputPanel.rootElement.Focus();
                    return;
                }
                else if (!this.XInputElement.ContainsFocus)
                {
                    this.XInputElement.SettingFocusInsideOtherControl = true;
                    this.XInputElement.Focus();
                    this.XInputElement.SettingFocusInsideOtherControl = false;
                }
                // Reached only once the element holds focus, or when there is no element to move.
                this.DoOnFocus();
            }
        }
        /// <summary>
        /// Leave is relayed as the control raises it, separately from LostFocus.
        /// </summary>
        private void Control_Leave(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnLeave(e);
        }
        private void Control_LostFocus(object sender, EventArgs e)
        {
            // LostFocus is relayed without a disposal check, unlike most handlers here.
            this.DoOnLostFocus();
        }
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }
        private void Control_KeyPress(object sender, KeyPressEventArgs e)
        {
            this.OnKeyPress(e);
        }
        private void Control_KeyUp(object sender, KeyEventArgs e)
        {
            this.OnKeyUp(e);
        }
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            this.OnMouseDown(e);
        }
        private void Control_MouseEnter(object sender, EventArgs e)
        {
            this.OnMouseEnter(e);
        }
        private void Control_MouseHover(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnMouseHover(e);
        }
        private void Control_MouseLeave(object sender, EventArgs e)
        {
            this.OnMouseLeave(e);
        }
        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            this.OnMouseMove(e);
        }
        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
            this.OnMouseUp(e);
        }
        private void Control_Paint(object sender, PaintEventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnPaint(e);
        }
        private void Control_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnQueryContinueDrag(e);
        }
        private void Control_Resize(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnResize(e);
        }
        private void Control_RightToLeftChanged(object sender, EventArgs e)
        {
            if (this.IsDisposed)
                return;
            this.OnRightToLeftChanged(e);
        }
        private void Control_TextChanged(object sender, EventArgs e)
        {
            // Text changes are relayed for any change of the control's Text, including changes
            // made through the Text property above.
            this.DoOnTextChanged();
        }
        private void Control_VisibleChanged(object sender, EventArgs e)
        {
            // The control's VisibleChanged is relayed only when two things hold. The control's
            // Visible must already agree with the element's IsVisible, and the host element's
            // ConsumeVisibilityChange must return true. Any other change of the control's
            // visibility raises nothing on this host.
            if (!this.IsDisposed && this.XInputElement.IsVisible == this.Control.Visible)
            {
                if (this.HostElement.ConsumeVisibilityChange())
                    this.OnVisibleChanged(e);
            }
        }
        private void Control_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Validated is set to true before any check. It therefore stays true when the host is
            // disposed or the panel is moving focus, and becomes false only when a Validating
            // handler sets Cancel.
            this.XInputElement.Validated = true;
            // While SettingFocusInsideOtherControl is raised, the panel is moving focus itself, so
            // the control's Validating is not passed on to handlers of this host.
            if (!this.IsDisposed && !this.XInputElement.SettingFocusInsideOtherControl)
            {
                this.OnValidating(e);
                if (e.Cancel)
                    this.XInputElement.Validated = false;
            }
        }
        private void Control_Validated(object sender, EventArgs e)
        {
            // As with Validating, Validated is not relayed while the panel is moving focus itself.
            if (!this.IsDisposed && !this.XInputElement.SettingFocusInsideOtherControl)
            {
                this.OnValidated(e);
            }
        }
        #region ** IInputElement
        /// <summary>
        /// For internal use only.
        /// </summary>
        /// <returns>The type of this item.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override NewItemType GetItemType()
        {
            // Identifies this item to the panel as a control host.
            return NewItemType.InputControlHost;
        }

        #endregion
        #region ** Internal measurements
        /// <summary>
        /// Gets the height that is used for hosted input control 
        /// when a height is not specified by the layout.
        /// </summary>
        /// <returns>The height, in pixels.</returns>
        protected override int DefaultElementHeight
        {
            get 
            {
                // -1 is returned when there is no host or content element to measure.
                if (this.HostElement == null || this.HostElement.ContentElement == null)
                    return -1;
                // The content element must be a HostedControlElement, or this cast throws.
                int height = ((ControlHostInputElement.HostedControlElement)this.HostElement.ContentElement).DefaultHeight;
                C1InputPanel panel = this.InputPanel;
                // Only positive sizes go through the panel's Unzoom. Zero or negative values are
                // returned as they are, and without a panel the raw DefaultHeight is returned.
                if (panel != null && height > 0)
                    height = panel.Unzoom(height);
                return height;
            }
        }
        /// <summary>
        /// Gets the width of the hosted input control 
        /// when a width is not specified by the layout.
        /// </summary>
        /// <returns>The width, in pixels.</returns>
        protected override int DefaultElementWidth
        {
            get 
            {
                // -1 is returned when there is no host or content element to measure.
                if (this.HostElement == null || this.HostElement.ContentElement == null)
                    return -1;
                int width = ((ControlHostInputElement.HostedControlElement)this.HostElement.ContentElement).DefaultWidth;
                C1InputPanel panel = this.InputPanel;
                // Only positive widths go through Unzoom. Without a panel the raw DefaultWidth is
                // returned.
                if (panel != null && width > 0)
                    width = panel.Unzoom(width);
                return width;
            }
        }
        #endregion ** Internal measurements
        #region ** IInputElement - Data-Binding Internals

        internal override Control HostedControl { get { return this.Control; } }
        /// <summary>
        /// The panel does not stretch a hosted control to full width or height, and no value is
        /// required from it.
        /// </summary>
        internal override bool UsesFullWidth { get { return false; } }
        internal override bool UsesFullHeight { get { return false; } }
        internal override bool IsValueRequired { get { return false; } }
        internal override void ApplyReadOnly()
        {
            Control c = this.Control;
            if (c != null)
            {
                try
                {
                    // The lookup is by name and type, so only a public bool property named
                    // ReadOnly with a setter is used. A TextBox gets its ReadOnly set this way,
                    // while a plain Control or a Button has no such property and is left
                    // unchanged. Exceptions from the lookup or the setter are swallowed, so
                    // ApplyReadOnly does not throw from here.
                    System.Reflection.PropertyInfo propReadOnly = c.GetType().GetProperty("ReadOnly", typeof(bool));
                    if (propReadOnly != null && propReadOnly.CanWrite)
                        propReadOnly.SetValue(c, this.EffectiveReadOnly, new object[0]);
                }
                catch
                { }
            }
        }
        internal override void OnBindingContextChanged()
        {
            // The base handling runs before the hosted control's context is touched.
            base.OnBindingContextChanged();
            Control c = this.Control;
            C1InputPanel p = this.InputPanel;
            // The panel's BindingContext is shared only with a control that has no data bindings
            // of its own. A control that already has bindings keeps its own context.
            if (c != null && p != null && c.DataBindings.Count == 0)
            {
                c.BindingContext = p.BindingContext;
            }
        }

        #endregion
        #region ** internal helper members

        internal void SubscribeControl(Control control)
        {
            // Routing through the virtual method lets derived hosts add or remove their own event
            // handlers.
            this.OnSubscribeControlEvents(control);
        }
        internal void UnsubscribeControl(Control control)
        {
            // This must be given the same control that was subscribed, or the handlers on that
            // control stay attached.
            this.OnUnsubscribeControlEvents(control);
        }

        private ControlHostInputElement HostElement
        {
            get
            {
                // Valid only while CreateInputElement has produced a ControlHostInputElement.
                return (ControlHostInputElement)this.XInputElement;
            }
        }

        #endregion
    }
}
