using System;
using System.ComponentModel;
using System.Windows.Forms;

using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a MaskedTextBox (Windows Forms) control for the InputPanel control.
	/// </summary>
	[DefaultEvent("TextChanged")]
	public class InputMaskedTextBox : InputComponent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputMaskedTextBox"/> class.
		/// </summary>
		public InputMaskedTextBox()
		{
		}

		/// <summary>
		/// Every property below casts XInputElement to MaskedTextBoxElement through MaskedElement,
		/// so the element created here must stay of that type.
		/// </summary>
		internal override void CreateInputElement()
		{
			this.XInputElement = new MaskedTextBoxElement(this);
		}

		/// <summary>
		/// Each fallback below must equal the default that Save leaves out. Otherwise a saved
		/// setting would come back as a different value.
		/// </summary>
		internal override void Load(XmlNode xmlnode)
		{
			// The base settings load first, and the mask-specific attributes then override
			// whatever the shared load touched.
			this.LoadCore(xmlnode, SerializationFlags.InputMaskedTextBox);

			// mask
			this.Mask = XmlUtil.Read(xmlnode, "mask", String.Empty);

			// prompt char
			string nonPromptChar = XmlUtil.Read(xmlnode, "promptChar", String.Empty);
			// Only the first character is used. "#" loads '#', while a missing or empty attribute
			// gives '_', the value Save skips writing.
			this.PromptChar = (nonPromptChar.Length > 0) ? nonPromptChar[0] : '_';

			// behavior
			this.ResetOnPrompt = XmlUtil.Read(xmlnode, "resetOnPrompt", true);
			this.AllowPromptAsInput = XmlUtil.Read(xmlnode, "allowPromptAsInput", true);
			this.HidePromptOnLeave = XmlUtil.Read(xmlnode, "hidePromptOnLeave", false);
			this.AsciiOnly = XmlUtil.Read(xmlnode, "asciiOnly", false);
			this.BeepOnError = XmlUtil.Read(xmlnode, "beepOnError", false);
			string insertKeyMode = XmlUtil.Read(xmlnode, "insertKeyMode", String.Empty);
			// Enum.Parse here is case-sensitive and throws ArgumentException for a name that is
			// not a member. The names written by Save come from ToString, so they always parse
			// back.
			this.InsertKeyMode =
				(insertKeyMode.Length > 0) ?
				(InsertKeyMode)(Enum.Parse(typeof(InsertKeyMode), insertKeyMode)) :
				InsertKeyMode.Default;
			this.SkipLiterals = XmlUtil.Read(xmlnode, "skipLiterals", true);
			string cutCopyMaskFormat = XmlUtil.Read(xmlnode, "cutCopyMaskFormat", String.Empty);
			// A missing attribute means IncludeLiterals, the value Save leaves out.
			this.CutCopyMaskFormat =
				(cutCopyMaskFormat.Length > 0) ?
				(MaskFormat)(Enum.Parse(typeof(MaskFormat), cutCopyMaskFormat)) :
				(MaskFormat.IncludeLiterals);
			// This follows the same rule as cutCopyMaskFormat: a missing attribute means
			// IncludeLiterals.
			string textMaskFormat = XmlUtil.Read(xmlnode, "textMaskFormat", String.Empty);
			this.TextMaskFormat =
				(textMaskFormat.Length > 0) ?
				(MaskFormat)(Enum.Parse(typeof(MaskFormat), textMaskFormat)) :
				(MaskFormat.IncludeLiterals);
			
			// ReadOnly Property
			this.ReadOnly = XmlUtil.Read(xmlnode, "readOnly", false);
			
			//TextAlign Property
			string textalign = XmlUtil.Read(xmlnode, "textAlign", string.Empty);
			// A missing attribute means Left, the value Save leaves out.
			this.TextAlign = (textalign.Length > 0) ? (HorizontalAlignment)(Enum.Parse(typeof(HorizontalAlignment), textalign)) : HorizontalAlignment.Left;

			// Mono's MaskedTextBox drops its text when the mask changes, so the text read by
			// LoadCore is set again now that the mask is in place.
			this.Text = XmlUtil.Read(xmlnode, "text", string.Empty);
		}

		/// <summary>
		/// Attributes are written only when they differ from the defaults that Load falls back to.
		/// An unchanged control therefore saves as a bare element.
		/// </summary>
		internal override void Save(XmlWriter xmlWriter)
		{
			// All attributes for this element must be written before any child content, because
			// XmlWriter throws InvalidOperationException for an attribute written after content.
			xmlWriter.WriteStartElement("maskedTextBox");

			this.SaveCore(xmlWriter, SerializationFlags.InputMaskedTextBox);

			// mask
			XmlUtil.Write(xmlWriter, "mask", this.Mask, string.Empty);

			// prompt char
			if (this.PromptChar != '_')
			{
				// PromptChar '#' writes promptChar="#". For '_' nothing is written, and Load
				// restores '_'.
				xmlWriter.WriteAttributeString("promptChar", this.PromptChar.ToString());
			}

			// behavior
			XmlUtil.Write(xmlWriter, "resetOnPrompt", this.ResetOnPrompt, true);
			XmlUtil.Write(xmlWriter, "allowPromptAsInput", this.AllowPromptAsInput, true);
			XmlUtil.Write(xmlWriter, "hidePromptOnLeave", this.HidePromptOnLeave, false);
			XmlUtil.Write(xmlWriter, "asciiOnly", this.AsciiOnly, false);
			XmlUtil.Write(xmlWriter, "beepOnError", this.BeepOnError, false);
			// The enum name written here is what Load passes to Enum.Parse, so the two must keep
			// using the same member names.
			if (this.InsertKeyMode != InsertKeyMode.Default)
			{
				xmlWriter.WriteAttributeString("insertKeyMode", this.InsertKeyMode.ToString());
			}
			XmlUtil.Write(xmlWriter, "skipLiterals", this.SkipLiterals, true);
			if (this.CutCopyMaskFormat != MaskFormat.IncludeLiterals)
			{
				xmlWriter.WriteAttributeString("cutCopyMaskFormat", this.CutCopyMaskFormat.ToString());
			}
			if (this.TextMaskFormat != MaskFormat.IncludeLiterals)
			{
				xmlWriter.WriteAttributeString("textMaskFormat", this.TextMaskFormat.ToString());
			}

			// ReadOnly Property
			XmlUtil.Write(xmlWriter, "readOnly", this.ReadOnly, false);

			//TextAlign Property
			if (this.TextAlign != HorizontalAlignment.Left)
			{
				xmlWriter.WriteAttributeString("textAlign", this.TextAlign.ToString());
			}

			// This closes the element opened above, including whatever SaveCore wrote into it.
			xmlWriter.WriteEndElement();
		}

		#region MaskedTextBox mirror properties

		#region Behavior

		/// <summary>
		/// Gets or sets a value indicating whether the prompt character should be treated as a valid input character or not.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.AllowPromptAsInput", "Indicates whether the prompt character is valid as input.")]
		[DefaultValue(true)]
		public bool AllowPromptAsInput
		{
			// This value lives on the inner MaskedTextBox. This class keeps no copy, so reading it
			// always reflects the inner control.
			get
			{
				return this.MaskedTextBox.AllowPromptAsInput;
			}
			set
			{
				this.MaskedTextBox.AllowPromptAsInput = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the control only accepts ASCII input.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.AsciiOnly", "Indicates whether only ASCII characters are accepted as valid input.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool AsciiOnly
		{
			get
			{
				return this.MaskedTextBox.AsciiOnly;
			}
			set
			{
				this.MaskedTextBox.AsciiOnly = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether InputMaskedTextBox  control should beep on errors.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.BeepOnError", "Indicates whether the masked text box will beep when an invalid character is typed.")]
		[DefaultValue(false)]
		public bool BeepOnError
		{
			get
			{
				return this.MaskedTextBox.BeepOnError;
			}
			set
			{
				this.MaskedTextBox.BeepOnError = value;
			}
		}
		/// <summary>
		/// Indicates whether the text to be copied to the clipboard includes literals and/or prompt characters.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.CutCopyMaskFormat", "Indicates whether the text to be copied to the clipboard includes literals and/or prompt characters.")]
		[DefaultValue(typeof(MaskFormat), "IncludeLiterals")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public MaskFormat CutCopyMaskFormat
		{
			get
			{
				return this.MaskedTextBox.CutCopyMaskFormat;
			}
			set
			{
				this.MaskedTextBox.CutCopyMaskFormat = value;
			}
		}
		/// <summary>
		/// Indicates whether the prompt characters in the input mask are hidden when the masked text box loses focus.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.HidePromptOnLeave", "Indicates whether the prompt characters in the input mask are hidden when the masked text box loses focus.")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool HidePromptOnLeave
		{
			get
			{
				return this.MaskedTextBox.HidePromptOnLeave;
			}
			set
			{
				this.MaskedTextBox.HidePromptOnLeave = value;
			}
		}
		/// <summary>
		/// Indicates the text insertion mode of the masked text box.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.InsertKeyMode", "The text insertion mode of the masked text box.")]
		[DefaultValue(InsertKeyMode.Default)]
		public InsertKeyMode InsertKeyMode
		{
			get
			{
				return this.MaskedTextBox.InsertKeyMode;
			}
			set
			{
				this.MaskedTextBox.InsertKeyMode = value;
			}
		}
		/// <summary>
		/// Indicates the input mask to use at run time.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.Mask", "The input mask to use at run time.")]
		[Editor("C1.Win.InputPanel.Design.InputMaskPropertyEditor", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Localizable(true)]
		public string Mask
		{
			get
			{
				return this.MaskedTextBox.Mask;
			}
			set
			{
				this.MaskedTextBox.Mask = value;
			}
		}
		/// <summary>
		/// Gets or sets the character used to represent the absence of user input.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.PromptChar", "The character used to represent the absence of user input in InputMaskedTextBox.")]
		[DefaultValue('_')]
		[Localizable(true)]
		public char PromptChar
		{
			get
			{
				return this.MaskedTextBox.PromptChar;
			}
			set
			{
				this.MaskedTextBox.PromptChar = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text in the text box is read-only.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.ReadOnly", "Indicates whether the contents of the component can be changed.")]
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get
			{
				// Read-only state is kept on the element, not on the inner MaskedTextBox.
				return this.XInputElement.OwnReadOnly;
			}
			set
			{
				// The check skips onReadOnlyChanged when the value is unchanged.
				if(this.XInputElement.OwnReadOnly != value)
				{
					this.XInputElement.OwnReadOnly = value;
					// This pushes EffectiveReadOnly, not the value just assigned, on to the
					// element.
					this.ApplyReadOnly();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether assigning a prompt character into the MaskedTextBox.Text
		/// or MaskedTextBox.InternalText properties resets the character's position in the mask.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.ResetOnPrompt", "Indicates whether the contents of the component can be changed.")]
		[DefaultValue(true)]
		public bool ResetOnPrompt
		{
			get
			{
				return this.MaskedTextBox.ResetOnPrompt;
			}
			set
			{
				this.MaskedTextBox.ResetOnPrompt = value;
			}
		}
		/// <summary>
		/// Gets or sets a value that determines how a space input character should be handled.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.ResetOnSpace", "Gets or sets a value that determines how a space input character should be handled.")]
		[DefaultValue(true)]
		public bool ResetOnSpace
		{
			get
			{
				return this.MaskedTextBox.ResetOnSpace;
			}
			set
			{
				this.MaskedTextBox.ResetOnSpace = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the user is allowed to reenter literal values.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.SkipLiterals", "Indicates whether the user is allowed to reenter literal values.")]
		[DefaultValue(true)]
		public bool SkipLiterals
		{
			get
			{
				return this.MaskedTextBox.SkipLiterals;
			}
			set
			{
				this.MaskedTextBox.SkipLiterals = value;
			}
		}

		/// <summary>
		/// Gets or sets the current text in the InputMaskedTextBox.
		/// </summary>
		[Editor("C1.Win.InputPanel.Design.InputMaskedTextEditor", typeof(System.Drawing.Design.UITypeEditor))]
		public override string Text
		{
			get
			{
				// The text returned depends on TextMaskFormat. With IncludeLiterals, the literals
				// of the mask are part of the result.
				return this.MaskedTextBox.Text;
			}
			set
			{
				// A null value is stored as an empty string, so the element never receives null.
				if (value == null)
				{
					value = string.Empty;
				}

				// The text goes through the element rather than straight into MaskedTextBox.Text.
				this.MaskedElement.SetText(value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether literal and prompt characters are included in the text returned by the Text property.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.TextMaskFormat", "Indicates whether the string returned from the Text property includes literals and/or prompt characters.")]
		[DefaultValue(typeof(MaskFormat),"IncludeLiterals")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public MaskFormat TextMaskFormat
		{
			get
			{
				return this.MaskedTextBox.TextMaskFormat;
			}
			set
			{
				this.MaskedTextBox.TextMaskFormat = value;
			}
		}

		#endregion

		#region Appearance
		/// <summary>
		/// Gets or sets how text is aligned in the InputMaskedTextBox
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputMaskedTextBox.TextAlign","Gets or sets how text is aligned in the InputMaskedTextBox.")]
		[DefaultValue(HorizontalAlignment.Left)]
		[Localizable(true)]
		public HorizontalAlignment TextAlign
		{
			get
			{
				// Alignment is held by the element rather than read from the inner MaskedTextBox.
				return this.MaskedElement.TextAlignment;
			}
			set
			{
				this.MaskedElement.TextAlignment = value;
			}
		}
		#endregion

		#endregion

		#region Other mirror properties

		/// <summary>
		/// Gets the string returned from the Text property, including prompt and literal characters.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Content
		{
			get
			{
				return this.MaskedTextProvider.ToString(false, false);
			}
		}

		/// <summary>
		/// Gets or sets the shortcut menu associated with the InputMaskedTextBox.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public ContextMenuStrip ContextMenuStrip
		{
			get
			{
				return this.MaskedTextBox.ContextMenuStrip;
			}
			set
			{
				this.MaskedTextBox.ContextMenuStrip = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the InputMaskedTextBox control is in 
		/// insert mode or overwrite mode.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsOverwriteMode
		{
			get
			{
				return this.MaskedTextBox.IsOverwriteMode;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the mask has been completed.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool MaskCompleted
		{
			get
			{
				return this.MaskedTextBox.MaskCompleted;
			}
		}

		/// <summary>
		/// Gets a value indicating whether all required input has been entered into the mask.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool MaskFull
		{
			get
			{
				return this.MaskedTextBox.MaskFull;
			}
		}

		/// <summary>
		/// Gets the underlying MaskedTextBox control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public System.Windows.Forms.MaskedTextBox MaskedTextBox
		{
			get
			{
				// This is the same control the element owns, and the mirror properties read and
				// write it directly.
				return this.MaskedElement.TextBox;
			}
		}

		/// <summary>
		/// Gets the System.ComponentModel.MaskedTextProvider object that does the mask parsing for the component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public MaskedTextProvider MaskedTextProvider
		{
			get
			{
				return this.MaskedTextBox.MaskedTextProvider;
			}
		}

		/// <summary>
		/// Gets or sets the type to be used for validating the text.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(null)]
		public Type ValidatingType
		{
			get
			{
				return this.MaskedTextBox.ValidatingType;
			}
			set
			{
				this.MaskedTextBox.ValidatingType = value;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the value of the Mask property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputMaskedTextBox.MaskChanged", "Fires when the value of the Mask property changes.")]
		public event EventHandler MaskChanged;

		/// <summary>
		/// Raises the <see cref="MaskChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.EventArgs"/> that contains the event data. </param>
		protected virtual void OnMaskChanged(EventArgs e)
		{
			// With no subscribers the event is skipped.
			if (this.MaskChanged != null)
			{
				this.MaskChanged(this, e);
			}
		}

		/// <summary>
		/// Nothing is raised once the component is disposed, so handlers never see a disposed
		/// sender.
		/// </summary>
		internal void RaiseMaskChanged(EventArgs eventargs)
		{
			if (!this.IsDisposed)
			{
				this.OnMaskChanged(eventargs);
			}
		}

		/// <summary>
		/// Occurs after the insert mode has changed.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputMaskedTextBox.IsOverwriteModeChanged", "Fires after the insert mode has changed.")]
		public event EventHandler IsOverwriteModeChanged;

		/// <summary>
		/// Raises the <see cref="IsOverwriteModeChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.EventArgs"/> that contains the event data. </param>
		protected virtual void OnIsOverwriteModeChanged(EventArgs e)
		{
			if (this.IsOverwriteModeChanged != null)
			{
				this.IsOverwriteModeChanged(this, e);
			}
		}

		/// <summary>
		/// Nothing is raised once the component is disposed.
		/// </summary>
		internal void RaiseIsOverwriteModeChanged(EventArgs eventargs)
		{
			if (!this.IsDisposed)
			{
				this.OnIsOverwriteModeChanged(eventargs);
			}
		}

		/// <summary>
		/// Occurs when the input character or text does not comply with the mask specification.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputMaskedTextBox.MaskInputRejected", "Occurs when the input character or text does not comply with the mask specification.")]
		public event MaskInputRejectedEventHandler MaskInputRejected;

		/// <summary>
		/// Raises the <see cref="MaskInputRejected"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.Windows.Forms.MaskInputRejectedEventArgs"/> that contains the event data. </param>
		protected virtual void OnMaskInputRejected(MaskInputRejectedEventArgs e)
		{
			if (this.MaskInputRejected != null)
			{
				this.MaskInputRejected(this, e);
			}
		}

		/// <summary>
		/// Nothing is raised once the component is disposed.
		/// </summary>
		internal void RaiseMaskInputRejected(MaskInputRejectedEventArgs maskinputrejectedeventargs)
		{
			if (!this.IsDisposed)
			{
				this.OnMaskInputRejected(maskinputrejectedeventargs);
			}
		}

		/// <summary>
		/// Occurs when InputMaskedTextBox has finished parsing the current value using the ValidatingType property.
		/// </summary>
		[C1Category("Focus")]
		[C1Description("InputMaskedTextBox.TypeValidationCompleted", "Fires when InputMaskedTextBox has finished parsing the current value using the ValidatingType property.")]
		public event TypeValidationEventHandler TypeValidationCompleted;

		/// <summary>
		/// Raises the <see cref="TypeValidationCompleted"/> event.
		/// </summary>
		/// <param name="e">A <see cref="System.Windows.Forms.TypeValidationEventArgs"/> that contains the event data. </param>
		protected virtual void OnTypeValidationCompleted(TypeValidationEventArgs e)
		{
			if (this.TypeValidationCompleted != null)
			{
				this.TypeValidationCompleted(this, e);
			}
		}

		/// <summary>
		/// Nothing is raised once the component is disposed.
		/// </summary>
		internal void RaiseTypeValidationCompleted(TypeValidationEventArgs typevalidationeventargs)
		{
			if (!this.IsDisposed)
			{
				this.OnTypeValidationCompleted(typevalidationeventargs);
			}
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// Attempts to convert the text in the InputMaskedTextBox object using the data type set by ValidatingType property.
		/// </summary>
		/// <returns>An object of the type set by the ValidatingType property; otherwise, a System.String object that contains a text representation of the value.</returns>
		public object ValidateText()
		{
			// The result has the type set by ValidatingType. When ValidatingType is null, the
			// result is the text as a string.
			return this.MaskedTextBox.ValidateText();
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputMaskedTextBox;
		}
		#endregion
		#region Overrides

		/// <summary>
		/// Gets the default width of the element.
		/// </summary>
		protected override int DefaultElementWidth
		{
			get
			{
				return 100;
			}
		}

		/// <summary>
		/// Gets the default width of the InputMaskedTextBox.
		/// </summary>
		protected override int DefaultWidth
		{
			get
			{
				return 100;
			}
		}


		/// <summary>
		/// Gets the vertical alignment used when none is set.
		/// </summary>
		protected override InputContentAlignment NotSetVerticalAlign
		{
			get
			{
				return InputContentAlignment.Near;
			}
		}

		/// <summary>
		/// Hosting uses the inner MaskedTextBox, so focus and input go to that control rather than
		/// to the element.
		/// </summary>
		internal override Control HostedControl
		{
			get { return this.MaskedTextBox; }
		}

		#endregion

		#region Referenced From Elements

		/// <summary>
		/// The element receives the combined EffectiveReadOnly. The ReadOnly setter calls this only
		/// when OwnReadOnly actually changes.
		/// </summary>
		internal override void ApplyReadOnly()
		{
			this.MaskedElement.ReadOnly = this.EffectiveReadOnly;
		}

		#endregion

		#region Privates

		/// <summary>
		/// The cast throws InvalidCastException if XInputElement is not the MaskedTextBoxElement
		/// created in CreateItem.
		/// </summary>
		private MaskedTextBoxElement MaskedElement
		{
			get
			{
				return (MaskedTextBoxElement)this.XInputElement;
			}
		}
		#endregion
	}
}
