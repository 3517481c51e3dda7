/*
 * Wraps a WinForms MaskedTextBox as an input-panel element. Initialize creates a MaskedTextBoxHost
 * child and subscribes to the control's events, forwarding most of them to InputComponent. It also
 * tracks edit state: TextChanged sets IsValueChanged unless IsSettingEdit is on, _editText holds
 * the text Escape restores, Enter runs AcceptChanges and Escape runs CancelEditing.
 * MaskedTextBoxHost configures the control, sizes it by measuring sample text, and pushes colors,
 * font, alignment and read-only state into it from its style. Its nested HostedMaskedTextBox
 * passes key events to the host held in its Tag and sends context-menu messages to the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using C1.Framework;
using C1.Win.InputPanel;

internal class MaskedTextBoxElement : XInputElement
{
	/// <summary>
	/// Created in Initialize and null before then, which is why OnStateChanged checks it; most
	/// members dereference it directly.
	/// </summary>
	private MaskedTextBoxHost _textBox = null;
	/// <summary>
	/// ApplyStyle turns this into the text-box style's HorizontalAlignment, so a change must go
	/// through ReapplyTheme.
	/// </summary>
	private HorizontalAlignment _textAlign = HorizontalAlignment.Left;
	/// <summary>
	/// Baseline restored by Escape; taken in SetText, BeginEditing, and on gaining focus when no
	/// edit is pending.
	/// </summary>
	private string _editText;

	// ** constructor

	internal MaskedTextBoxElement(InputMaskedTextBox owner)
		: base(owner)
	{
	}

	// ** overrides (initialization)

	protected override void Initialize()
	{
		base.Initialize();
		_textBox = new MaskedTextBoxHost(this);
		Children.Add(_textBox);

		// Handlers are attached to the inner control, so its events reach this element; mouse
		// handlers re-raise through the panel with the text box as the source.
		MaskedTextBox textBox = _textBox.TextBox;
		textBox.MaskChanged += new EventHandler(TextBox_MaskChanged);
		textBox.IsOverwriteModeChanged += new EventHandler(TextBox_IsOverwriteModeChanged);
		textBox.MaskInputRejected += new MaskInputRejectedEventHandler(TextBox_MaskInputRejected);
		textBox.TypeValidationCompleted += new TypeValidationEventHandler(TextBox_TypeValidationCompleted);
		textBox.Click += new EventHandler(TextBox_Click);
		textBox.DoubleClick += new EventHandler(TextBox_DoubleClick);
		textBox.TextChanged += new EventHandler(TextBox_TextChanged);
		textBox.GotFocus += new EventHandler(TextBox_GotFocus);
		textBox.LostFocus += new EventHandler(TextBox_LostFocus);
		textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
		textBox.KeyUp += new KeyEventHandler(TextBox_KeyUp);
		textBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
		textBox.MouseDown += new MouseEventHandler(TextBox_MouseDown);
		textBox.MouseMove += new MouseEventHandler(TextBox_MouseMove);
		textBox.MouseUp += new MouseEventHandler(TextBox_MouseUp);
	}

	// ** properties

	protected override Control HostedControl
	{
		get
		{
			return _textBox.TextBox;
		}
	}

	internal HorizontalAlignment TextAlignment
	{
		get
		{
			return _textAlign;
		}
		set
		{
			// An equal value is ignored; a different one reapplies the theme so ApplyStyle
			// rebuilds the style with the new alignment.
			if (_textAlign != value)
			{
				_textAlign = value;
				ReapplyTheme();
			}
		}
	}

	internal MaskedTextBox TextBox
	{
		get
		{
			return _textBox.TextBox;
		}
	}

	internal bool ReadOnly
	{
		get
		{
			return _textBox.ReadOnly;
		}
		set
		{
			_textBox.ReadOnly = value;
		}
	}

	internal override int ElementHeight
	{
		get
		{
			// Returns -1 while the host sizes itself automatically, otherwise its fixed height.
			return _textBox.AutoHeight ? -1 : _textBox.Height;
		}
		set
		{
			_textBox.Height = value;
		}
	}

	internal override int ElementWidth
	{
		get
		{
			// Returns -1 while the host sizes itself automatically, otherwise its fixed width.
			return _textBox.AutoWidth ? -1 : _textBox.Width;
		}
		set
		{
			_textBox.Width = value;
		}
	}

	internal override Element RootElement
	{
		get
		{
			return _textBox;
		}
	}

	// ** overrides

	public override void Render(Graphics graphics, Rectangle clipRect)
	{
		base.Render(graphics, clipRect);
		// The underline is drawn after the base render so it sits on top, and its state follows
		// whether the inner text box has keyboard focus.
		DrawEditorUnderline(graphics, clipRect, TextBox.Focused);
	}

	protected override bool UpdateStyle(DynamicStyle ds, Element e)
	{
		// Only the style named "TextBoxElement" is handled, and returning false leaves other
		// styles alone; when enabled, the border uses the hot color if the element is focused or
		// hovered.
		StyleColorSet cs = ((InputPanelStyleBuilder)ds.Owner).CurrentStyle.ColorSet;
		if (ds.Name == "TextBoxElement")
		{
			ds.Border = new Thickness(1, 1, 1, 1);
			if (!IsEnabled)
			{
				ds.BackBrushProvider = cs.GetBrushProvider(StyleColor.BoxDisabledBackground);
				ds.ForeColor = cs[StyleColor.BoxDisabledText];
				ds.BorderBrush = cs.GetBrush(StyleColor.BoxDisabledBorder);
			}
			else
			{
				ds.BackBrushProvider = cs.GetBrushProvider(StyleColor.BoxBackground);
				ds.ForeColor = InputComponent.StyleFactory.AdjustForeColor(cs[StyleColor.BoxText]);
				ds.BorderBrush = cs.GetBrush(HasFocus || IsHot ? StyleColor.BoxHotBorder : StyleColor.BoxBorder);
			}
			return true;
		}
		return false;
	}

	internal override void ApplyStyle(InputPanelStyleBuilder builder)
	{
		// Reset first so values from an earlier theme or alignment do not carry over.
		ResetStyle();

		StyleFactory factory = InputComponent.StyleFactory;

		Style = factory.GetElementStyle(this, builder[XCoreStyles.TopAlignedContents]);

		// The alignment goes into this text style, e.g. Right becomes Far, and the host's
		// ApplyStyle maps Far back to HorizontalAlignment.Right on the control.
		Style tes = factory.GetDerivedStyle(builder[XElementStyles.TextBoxElement], true);
		switch (_textAlign)
		{
			case HorizontalAlignment.Left: tes.HorizontalAlignment = Alignment.Near; break;
			case HorizontalAlignment.Center: tes.HorizontalAlignment = Alignment.Center; break;
			case HorizontalAlignment.Right: tes.HorizontalAlignment = Alignment.Far; break;
		}
		_textBox.Style = tes;
	}

	internal override void InvalidateElement()
	{
		Invalidate();
	}

	protected override void OnStateChanged(ElementFlags cf)
	{
		// Repaints when Enabled differs from whether cf carries the Disabled flag, e.g. Enabled
		// true with Disabled absent from cf.
		if (_textBox != null)
			if (Enabled ^ ((cf & ElementFlags.Disabled) == ElementFlags.Disabled))
				Invalidate();
	}

	public override void OnValidating(CancelEventArgs e)
	{
		// Marked validated up front; a cancel below undoes this and keeps validation pending, so
		// the next OnValidating runs the check again even with no new edit.
		Validated = true;

		if (IsValueChanged || IsValidationPending)
		{
			IsValidationPending = false;
			base.OnValidating(e);
			if (e.Cancel)
			{
				IsValidationPending = true;
				Validated = false;
				return;
			}
			// After a successful check of a changed value, the current text becomes the new
			// baseline for Escape.
			if (IsValueChanged)
				BeginEditing();
		}
	}

	public override bool IsInputKey(Keys k)
	{
		// While an edit is pending, Return and Escape are claimed as input keys so TextBox_KeyDown
		// can accept or revert instead of the form acting on them.
		if (IsValueChanged)
			if (k == Keys.Return || k == Keys.Escape)
				return true;
		return base.IsInputKey(k);
	}

	public override void OnGotFocus(EventArgs e)
	{
		base.OnGotFocus(e);

		C1InputPanel ip = HostControl as C1InputPanel;
		// DoOnFocus is skipped only when the host is a C1InputPanel whose HasLostFocus is set.
		if (ip == null || !ip.HasLostFocus)
			InputComponent.DoOnFocus();

		_textBox.TextBox.Focus();
	}

	public override void OnLostFocus(EventArgs e)
	{
		InputComponent.DoOnLostFocus();
	}

	private InputMaskedTextBox MaskedTextBox
	{
		get
		{
			// Throws InvalidCastException if InputComponent is any other type.
			return (InputMaskedTextBox)InputComponent;
		}
	}

	private void BeginEditing()
	{
		// This resets IsValueChanged and snapshots the text, so Escape after this point reverts to this
		// value, not an older one.
		IsValueChanged = false;
		_editText = TextBox.Text;
		InputComponent.DoFinishEditing();
	}

	private void CancelEditing()
	{
		// Reassigns only when the text differs, which avoids a redundant TextChanged; the restored
		// text is then selected.
		if (TextBox.Text != _editText)
			InputComponent.Text = _editText;
		IsValueChanged = false;
		InputComponent.DoOnCancelEditing();
		_textBox.SelectAllText();
	}

	private void AcceptChanges(bool validate)
	{
		// With validate true (Enter), a passing check rebaselines and selects the text; with false
		// (Escape after reverting while validation is pending), it only raises the validating and
		// validated events.
		Validated = true;

		CancelEventArgs args = new CancelEventArgs(false);
		InputComponent.DoOnValidating(args);
		if (args.Cancel)
		{
			Validated = false;
			return;
		}

		if (validate)
		{
			BeginEditing();
			_textBox.SelectAllText();
		}
		InputComponent.DoOnValidated(EventArgs.Empty);
	}

	internal void SetText(string value)
	{
		// Baseline and control text are set together, so a programmatic value is never treated as
		// an unsaved edit.
		_editText = value;
		IsValueChanged = false;

		// IsSettingEdit stops the TextChanged raised by this programmatic assignment from marking the
		// element as being edited.
		IsSettingEdit = true;
		TextBox.Text = value;
		IsSettingEdit = false;
	}

	private void TextBox_MaskChanged(object sender, EventArgs e)
	{
		MaskedTextBox.RaiseMaskChanged(e);
	}

	private void TextBox_IsOverwriteModeChanged(object sender, EventArgs e)
	{
		MaskedTextBox.RaiseIsOverwriteModeChanged(e);
	}

	private void TextBox_MaskInputRejected(object sender, MaskInputRejectedEventArgs e)
	{
		MaskedTextBox.RaiseMaskInputRejected(e);
	}

	private void TextBox_TypeValidationCompleted(object sender, TypeValidationEventArgs e)
	{
		MaskedTextBox.RaiseTypeValidationCompleted(e);
	}

	private void TextBox_Click(object sender, EventArgs e)
	{
		InputComponent.DoOnClick(true);
	}

	private void TextBox_DoubleClick(object sender, EventArgs e)
	{
		InputComponent.DoOnDoubleClick(true);
	}

	private void TextBox_TextChanged(object sender, EventArgs e)
	{
		// Assignments made through SetText do not mark an edit, but TextChanged is still forwarded
		// either way.
		if (!IsSettingEdit)
			IsValueChanged = true;
		InputComponent.DoOnTextChanged();
	}

	private void TextBox_KeyDown(object sender, KeyEventArgs e)
	{
		InputComponent.DoOnKeyDown(e);
		// Listeners see the key first; Enter and Escape are always swallowed, and with no pending
		// edit they do nothing else.
		if (!e.Handled)
			if (e.KeyData == Keys.Enter)
			{
				e.Handled = true;
				if (IsValueChanged)
					AcceptChanges(true);
			}
			else if (e.KeyData == Keys.Escape)
			{
				e.Handled = true;
				if (IsValueChanged)
				{
					CancelEditing();
					// After reverting, a value whose earlier validation was cancelled is validated
					// again without rebaselining.
					if (IsValidationPending)
						AcceptChanges(false);
				}
			}
	}

	private void TextBox_KeyUp(object sender, KeyEventArgs e)
	{
		InputComponent.DoOnKeyUp(e);
	}

	private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
	{
		InputComponent.DoOnKeyPress(e);
		if (!e.Handled)
		{
			int c = (int)(e.KeyChar);
			// The carriage return and Escape (27) characters are swallowed so they do not reach
			// the masked text box as input, matching KeyDown's handling of Enter and Escape.
			if (c == '\r' || c == 27)
				e.Handled = true;
		}
	}

	private void TextBox_GotFocus(object sender, EventArgs e)
	{
		// Returns early when focus is locked or DoFocusCapture takes it.
		if (IsFocusLocked || DoFocusCapture())
			return;

		if (!HasFocus)
		{
			HasFocus = true;
			// Snapshots only when no edit is pending, so refocusing in the middle of an edit keeps
			// the older baseline for Escape.
			if (!IsValueChanged)
				_editText = TextBox.Text;
			InvalidateElement();
		}

		// When focus arrives by a mouse press inside the control, select-all is deferred to the
		// left-button MouseUp.
		if (!InputUtil.IsMouseDownInControl(_textBox.TextBox))
			_textBox.TextBox.SelectAll();
		else
			DeferredFocusSelect = true;
	}

	private void TextBox_LostFocus(object sender, EventArgs e)
	{
		// Collapses the selection so an unfocused box shows no highlighted text.
		_textBox.TextBox.Select(0, 0);
		if (HasFocus)
		{
			HasFocus = false;
			InvalidateElement();
		}
	}

	private void TextBox_MouseDown(object sender, MouseEventArgs e)
	{
		// different mouse coordinates would be
		// passed in this case
		RaisePanelMouseDown(e, TextBox);
	}

	private void TextBox_MouseMove(object sender, MouseEventArgs e)
	{
		// different mouse coordinates would be
		// passed in this case
		RaisePanelMouseMove(e, TextBox);
	}

	private void TextBox_MouseUp(object sender, MouseEventArgs e)
	{
		// different mouse coordinates would be
		// passed in this case
		RaisePanelMouseUp(e, TextBox);
		if (e.Button == MouseButtons.Left && DeferredFocusSelect)
			_textBox.TextBox.SelectAll();
		// Cleared on every mouse up, so later clicks do not select all.
		DeferredFocusSelect = false;
	}
}

internal class MaskedTextBoxHost : ControlHostElement
{
	// ** fields
	private static readonly string AutoSizeContents = "00000000";

	private MaskedTextBoxElement _owner;
	/// <summary>
	/// The requested read-only state, kept apart from the enabled state; ApplyStyle combines the
	/// two.
	/// </summary>
	private bool _readOnly;

	// ** constructor

	public MaskedTextBoxHost(MaskedTextBoxElement owner)
		: base(null, new HostedMaskedTextBox())
	{
		_owner = owner;
		HitTestable = true;

		// The control is borderless and not a tab stop; the element's style supplies the border.
		TextBox.Visible = false;
		TextBox.AcceptsTab = false;
		TextBox.AutoSize = false;
		TextBox.BorderStyle = BorderStyle.None;
		TextBox.Margin = Padding.Empty;
		TextBox.TabStop = false;
	}

	// ** object model

	internal MaskedTextBoxElement Owner
	{
		get
		{
			return _owner;
		}
	}

	internal MaskedTextBox TextBox
	{
		get
		{
			return (MaskedTextBox)Control;
		}
	}

	internal bool ReadOnly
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
				// Applied to the control at once only while the owner is enabled; while disabled,
				// ApplyStyle keeps the control read-only anyway.
				if (_owner == null || _owner.IsEnabled)
					TextBox.ReadOnly = value;
			}
		}
	}

	internal void SelectAllText()
	{
		TextBox.SelectAll();
	}

	internal void FocusAndSelect()
	{
		TextBox.Focus();
		TextBox.SelectAll();
	}

	// ** overrides

	public override void Layout(Graphics graphics)
	{
		// Works only when dirty; with AutoSize, the size is the measured sample text inflated by
		// the render style.
		if (IsDirty)
		{
			if (AutoSize)
			{
				Style s = this.RenderStyle;
				Rectangle r = Rectangle.Empty;
				r.Size = Measure(s, graphics, AutoSizeContents, -1);
				r = s.Inflate(r);
				SetSize(r.Size);
			}
			SetDirty(false);
		}
	}

	public override void UpdateControlBounds()
	{
		bool hadparent = Control.Parent != null;
		base.UpdateControlBounds();
		// If the owner element is focused and the control has just gained a parent, focus is moved
		// into the control.
		if (_owner.Focused && !hadparent && Control.Parent != null)
			Control.Focus();
	}

	public override void ApplyStyle()
	{
		MaskedTextBox host = TextBox;
		if (_owner != null && host != null)
		{
			bool enabled = _owner.IsEnabled;
			// If the element becomes disabled while the control holds focus, focus moves to the
			// panel; HandleElementFocus is cleared around panel.Focus() and then restored.
			if (!enabled && host.Focused)
			{
				C1InputPanel panel = _owner.InputComponent.InputPanel;
				if (panel != null)
				{
					panel.Focus(null);
					bool save = panel.HandleElementFocus;
					panel.HandleElementFocus = false;
					panel.Focus();
					panel.HandleElementFocus = save;
				}
			}

			// Disabled forces read-only without changing _readOnly, so enabling again restores the
			// requested state.
			host.ReadOnly = !enabled || _readOnly;
			// Colors are forced fully opaque before they are assigned to the control.
			host.ForeColor = Color.FromArgb(255, Element.GetForeColor(this, false));
			host.BackColor = Color.FromArgb(255, Element.GetBackColor(this));
			host.RightToLeft = RightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
			// Guards against re-entry if assigning Font leads back into ApplyStyle.
			if (!SettingFont)
			{
				SettingFont = true;
				host.Font = Element.GetFont(this);
				SettingFont = false;
			}

			switch (RenderStyle.HorizontalAlignment)
			{
				// Near, and any other value, maps to Left.
				default: host.TextAlign = HorizontalAlignment.Left; break;
				case Alignment.Center: host.TextAlign = HorizontalAlignment.Center; break;
				case Alignment.Far: host.TextAlign = HorizontalAlignment.Right; break;
			}
		}
	}

	public override void OnGotFocus(EventArgs e)
	{
		// Repaints only when the Hot flag actually changed and the style defines a Hot variant.
		if (!IsHot)
			if (SetFlags(ElementFlags.Hot, true) && Style != null && Style.Hot != null)
				Invalidate();
		base.OnGotFocus(e);
	}

	public override void OnLostFocus(EventArgs e)
	{
		IsHot = IsPressed = false;
	}

	public override void OnMouseEnter(EventArgs e)
	{
		IsHot = true;
	}

	public override void OnMouseLeave(EventArgs e)
	{
		IsHot = false;
	}

	protected override void OnStateChanged(ElementFlags cf)
	{
		base.OnStateChanged(cf);
		// Repaints the owner when IsHot differs from whether cf carries the Hot flag.
		if (IsHot ^ ((cf & ElementFlags.Hot) == ElementFlags.Hot))
			_owner.InvalidateElement();
	}

	private class HostedMaskedTextBox : MaskedTextBox
	{
		private const int WM_CONTEXTMENU = 0x007B;

		protected override bool IsInputKey(Keys keyData)
		{
			// Tab, Shift+Tab, Enter and Escape are referred to the parent XView only while it
			// handles element focus; other keys get the default behavior.
			XView panel = this.Parent as XView;
			if (panel != null && panel.HandleElementFocus)
				switch (keyData)
				{
					case Keys.Tab:
					case Keys.Enter:
					case Keys.Escape:
					case (Keys.Tab | Keys.Shift):
						return panel.IsInputKey(this, keyData);
				}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Keys reach the host element first when Tag holds a MaskedTextBoxHost, then the
			// control's own handling.
			if (Tag is MaskedTextBoxHost el)
				el.OnKeyDown(e);

			// prevent tab from inserting a character in the text box
			if (e.KeyData == Keys.Tab || e.KeyData == (Keys.Tab | Keys.Shift))
				e.SuppressKeyPress = true;

			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (Tag is MaskedTextBoxHost el)
				el.OnKeyPress(e);
			base.OnKeyPress(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (Tag is MaskedTextBoxHost el)
				el.OnKeyUp(e);
			base.OnKeyUp(e);
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_CONTEXTMENU)
			{
				// When the panel shows its own menu the message is consumed; otherwise the default
				// context menu runs.
				if (!HandleContextMenu((uint)m.LParam))
					base.WndProc(ref m);
			}
			else
				base.WndProc(ref m);
		}

		private bool HandleContextMenu(uint lParam)
		{
			if (Tag is MaskedTextBoxHost el)
			{
				InputComponent inputComponent = el._owner.InputComponent;
				C1InputPanel inputPanel = inputComponent.InputPanel;
				if (inputPanel != null)
				{
					// The low and high words are signed screen coordinates, so the short cast
					// keeps negative values, e.g. 0xFFFF becomes -1; a keyboard-opened menu sends
					// (-1, -1).
					int x = (short)(lParam & 0xFFFF);
					int y = (short)(lParam >> 16);
					return inputPanel.ShowContextMenu(inputComponent, x, y);
				}
			}
			return false;
		}
	}
}
