/*
 * Provides the small building-block elements that input panel components are made from: clickable
 * panels and repeat buttons, a text element that ellipsizes itself, a hosted text box, an image
 * element, and an element that hosts any Windows Forms control. Several of them keep a reference
 * to the owning XInputElement or component and send focus, repaint and state changes back to it.
 * The ellipsis text shortens its string until it fits every ancestor up to its owner, and it
 * publishes the full text as the owner's auto tooltip. The text box subclass sends clipboard and
 * context-menu window messages to the owner. The control host installs an application message
 * filter only while focused, so Tab and Shift+Tab can reach panel navigation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;
using System.Text;

#region InputComponentPanel

// Utility stack panel element.
internal abstract class InputComponentPanel : C1.Framework.StackPanel
{
	private InputComponent m_InputComponent;

	internal InputComponentPanel(InputComponent inputComponent)
	{
		m_InputComponent	= inputComponent;
		this.HitTestable	= true;
		this.Orientation	= System.Windows.Forms.Orientation.Horizontal;
	}

	/// <summary>
	/// Callers run the panel's action through this; the default only calls PerformAction, so a
	/// subclass can override it to wrap the action with extra checks.
	/// </summary>
	internal virtual void ExecuteAction()
	{
		this.PerformAction();
	}

	protected abstract void PerformAction();

	/// <summary>
	/// Sets hot on entry without calling base.OnMouseEnter.
	/// </summary>
	public override void OnMouseEnter(EventArgs e)
	{
		IsHot = true;
	}

	internal bool IsClickable()
	{
		return InputUtil.CanClick(m_InputComponent);
	}
}

#endregion

#region HotRepeatButton

// Utility repeat button element.
internal class HotRepeatButton : RepeatButtonElement
{
	/// <summary>
	/// True only while base.OnMouseDown runs, so if OnClick is reached during that window it is
	/// recognised as mouse-driven.
	/// </summary>
	private bool m_MouseMessage;

	internal HotRepeatButton() : base()
	{
	}

	public override void OnMouseEnter(EventArgs e)
	{
		base.OnMouseEnter (e);

		IsHot = true;
	}

	public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
	{
		m_MouseMessage = true;

		base.OnMouseDown (e);

		m_MouseMessage = false;
	}

	protected override void OnClick()
	{
		// Clicks are acted on only during mouse-down handling or while the button is pressed; any
		// other call is ignored.
		if (m_MouseMessage || IsPressed)
		{
			// Need to simulate Windows' button hit-testing here.
			if ((System.Windows.Forms.Control.MouseButtons & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left
				&& InputUtil.IsElementHot(this))
			{
				base.OnClick ();
			}
			else
			{
				// The left button is up or the pointer is no longer over the button, so the press
				// is dropped instead of raising a click.
				IsPressed = false;
			}
		}
	}
}

#endregion

#region InputDockPanel

// Utility row panel element.
internal class InputDockPanel : C1.Framework.DockPanel
{
	private XInputElement m_ParentElement;

	internal InputDockPanel(XInputElement parentElement)
	{
		m_ParentElement = parentElement;
		HitTestable = true;
	}

	/// <summary>
	/// Only the left button moves focus to the owning element, and the event is not passed to the
	/// base class.
	/// </summary>
	public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			m_ParentElement.Focus(false);
		}
	}

	protected override void OnStateChanged(ElementFlags flags)
	{
		base.OnStateChanged (flags);

		// Repaints the owner when the Hot bit in flags differs from the current IsHot, so the
		// owner's appearance follows this row's hot state.
		if (IsHot != ((flags & ElementFlags.Hot) == ElementFlags.Hot))
		{
			m_ParentElement.InvalidateElement();
		}
	}
}

#endregion

#region EllipsisTextElement

// Utility text element, draws text with support for "end ellipses" (i.e. like "Label..").
internal class EllipsisTextElement : C1.Framework.TextElement
{
	XInputElement m_ParentElement;

	internal EllipsisTextElement(XInputElement parentElement)
	{
		m_ParentElement = parentElement;
	}

	public override void RenderContent(System.Drawing.Graphics graphics, System.Drawing.Rectangle contentRect)
	{
		// Calculate width taken by ellipses.
		string text = base.Text ;

		C1.Framework.Style renderStyle = RenderStyle;
		bool hasAutoToolTipText = false;
		// Truncation runs only when AutoEllipsis is set and AllowEllipsis is not; otherwise the
		// text is drawn whole and the auto tooltip is cleared below.
		if (m_ParentElement.AutoEllipsis && !m_ParentElement.AllowEllipsis)
		{
			// Use ellipses chars.
			StringBuilder chars = new StringBuilder(text);
			int length = text.Length;
			bool ok = false;
			// Each pass measures the current text, then checks the inflated size against every
			// ancestor from this element up to, but not including, the owner. The first overflow
			// shortens the text and restarts the pass. The loop ends on a fit or when one
			// character is left.
			while (length > 1 && !ok)
			{
				Size size = base.Measure(renderStyle, graphics, text, -1);
				System.Drawing.Rectangle rect = new Rectangle(Point.Empty, size);
				rect = renderStyle.Inflate(rect);
				Element el = this;
				ok = true;
				while (el != m_ParentElement)
				{
					// Check size.
					if (rect.Width > el.Width || rect.Height > el.Height)
					{
						if (!hasAutoToolTipText)
						{
							// The tooltip receives the full text, captured on the first overflow
							// before any truncation has happened.
							m_ParentElement.AutoToolTipText = InputUtil.StringToToolTip(text);
							hasAutoToolTipText = true;
						}

						// Use one fewer chars.
						length--;

						// See if this is the continuation of an '&' sequence.
						bool foundPrefix = true;
						// Counts the run of '&' just before the slot that becomes the ellipsis. An
						// odd run would leave an unpaired mnemonic prefix, so one more character
						// is cut. Example: "A&BC" shrinks to length 3, finds one '&' at index 1,
						// drops to length 2 and renders "A…"; in "A&&BC" the pair is even, so the
						// result is "A&&…".
						int i = length - 2;
						while (i >= 0 && chars[i] == '&')
						{
							i--;
							foundPrefix = (foundPrefix == false);
						}
						if (!foundPrefix)
						{
							// If prefix continues over the truncated char, make sure to lop off 2 chars instead of 1.
							length--;
						}
						chars.Length = length;
						// The last kept slot is overwritten with U+2026, so the string's length
						// equals length.
						chars[length - 1] = '\u2026';
						text = chars.ToString();

						ok = false;
						break;
					}
					// Before the check moves up a level, the size of siblings sharing this
					// element's row or column is added, because the parent must fit them as well.
					EnsureRightSpace(el, ref rect);
					el = el.Parent;
					// Inflating by the parent's render style makes the next comparison use the
					// parent's outer size.
					rect = el.RenderStyle.Inflate(rect);
				}
			}
		}
		// Text that fit, or was never truncated, clears any tooltip left from an earlier render.
		if (!hasAutoToolTipText)
		{
			m_ParentElement.AutoToolTipText = String.Empty;
		}

		base.RenderContent(renderStyle, graphics, text, contentRect);
	}

	// Adds the space taken by visible neighbor elements beside or below the given element to the required rectangle.
	static private void EnsureRightSpace(Element el, ref System.Drawing.Rectangle req)
	{
		// A sibling that overlaps the element's vertical span sits beside it and adds width; one
		// that overlaps its horizontal span sits above or below and adds height. Example: a
		// visible 20-wide sibling on the same row, with ChildSpacing width 4, adds 24 to
		// req.Width.
		Element parent = el.Parent;
		if (parent.Children.Count > 1)
		{
			System.Drawing.Rectangle elRect = el.Bounds;
			System.Drawing.Size spacing = parent.RenderStyle.ChildSpacing;
			foreach (Element e in parent.Children)
			{
				if (e != el && e.Visible)
				{
					System.Drawing.Rectangle eRect = e.Bounds;
					if (eRect.Width > 0
						&& eRect.Bottom > elRect.Top && eRect.Top < elRect.Bottom)
					{
						req.Width += eRect.Width + spacing.Width;
					}
					if (eRect.Height > 0
						&& eRect.Right > elRect.Left && eRect.Left < elRect.Right)
					{
						req.Height += eRect.Height + spacing.Height;
					}
				}
			}
		}
	}
}

#endregion

#region InputTextElement

// Utility textbox element.
internal class InputTextElement : C1.Framework.TextBoxElement
{
	// Sample string used to measure the preferred size.
	static readonly string CMeasureString = "00000000";

	/// <summary>
	/// Text box that sends clipboard and context-menu window messages to the owning input element;
	/// a message the owner declines falls through to normal TextBox handling.
	/// </summary>
	private class ImeAwareTextBox : TextBoxWithTabHandling
	{
		private const int WM_CONTEXTMENU = 0x007B;
		private const int WM_CUT = 0x0300;
		private const int WM_COPY = 0x0301;
		private const int WM_PASTE = 0x0302;
		private const int WM_CLEAR = 0x0303;

		/// <summary>
		/// Null unless the control's Tag holds an InputTextElement.
		/// </summary>
		XInputElement TextBoxElement
		{
			get 
			{
				InputTextElement core = Tag as InputTextElement;
				return (core == null) ? null : core.m_ParentElement;
			}
		}

		private bool HandleContextMenu(uint parameters)
		{
			XInputElement parentElement = TextBoxElement;
			if (parentElement != null)
			{
				InputComponent inputComponent = parentElement.InputComponent;
				C1InputPanel panel = inputComponent.InputPanel;
				if (panel != null)
				{
					// LParam packs x in the low word and y in the high word; the Int16 casts keep
					// negative coordinates, so a word of 0xFFFF becomes -1.
					int x = unchecked((Int16)(parameters & 0xFFFF));
					int y = unchecked((Int16)(parameters >> 16));
					return panel.ShowContextMenu(
						inputComponent, x, y);
				}
			}

			return false;
		}

		private bool HandlePasteCommand()
		{
			IEditableTarget el = TextBoxElement as IEditableTarget;
			if (el != null && !el.ReadOnly)
			{
				el.DoPaste();
				return true;
			}
			return false;
		}

		private bool HandleClearCommand()
		{
			IEditableTarget el = TextBoxElement as IEditableTarget;
			if (el != null && !el.ReadOnly)
			{
				el.DoClear();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Cut is copy followed by clear, and like paste and clear it is refused on a read-only
		/// target; copy alone is allowed even when read-only.
		/// </summary>
		private bool HandleCutCommand()
		{
			IEditableTarget el = TextBoxElement as IEditableTarget;
			if (el != null && !el.ReadOnly)
			{
				el.DoCopy();
				el.DoClear();
				return true;
			}
			return false;
		}

		private bool HandleCopyCommand()
		{
			IEditableTarget el = TextBoxElement as IEditableTarget;
			if (el != null)
			{
				el.DoCopy();
				return true;
			}
			return false;
		}

		/// <summary>
		/// An early return skips the default TextBox processing; each case breaks to base.WndProc
		/// when its handler returns false.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_CONTEXTMENU:
				{
					if (HandleContextMenu((uint)m.LParam))
					{
						return;
					}
				}
				break;

				case WM_PASTE:
				{
					if (HandlePasteCommand())
					{
						return;
					}
				}
				break;

				case WM_CLEAR:
				{
					if (HandleClearCommand())
					{
						return;
					}
				}
				break;

				case WM_CUT:
				{
					if (HandleCutCommand())
					{
						return;
					}
				}
				break;

				case WM_COPY:
				{
					if (HandleCopyCommand())
					{
						return;
					}
				}
				break;
			}

			base.WndProc (ref m);
		}
	}

	private XInputElement m_ParentElement;
	private bool m_ReadOnly;
	private string m_CueBanner = String.Empty;
	private InitialSelection m_InitialSelection;

	internal InputTextElement(XInputElement parentElement)
	{
		m_ParentElement = parentElement;
		this.HitTestable = true;
	}

	protected override System.Windows.Forms.TextBox CreateTextBoxControl()
	{
		return new ImeAwareTextBox();
	}

	internal string CueBanner
	{
		get	{ return m_CueBanner; }
		set 
		{
			// Null is stored as an empty string; the control is updated only on a change, and only
			// if it is a TextBoxWithTabHandling.
			if (value == null)
			{
				value = String.Empty;
			}
			if (m_CueBanner != value)
			{
				m_CueBanner = value;
				TextBoxWithTabHandling txt = Control as TextBoxWithTabHandling;
				if (txt != null)
				{
					txt.CueBanner = CueBanner;
				}
			}
		}
	}

	internal bool ReadOnly
	{
		get	{ return m_ReadOnly; }
		set
		{
			if (m_ReadOnly != value)
			{
				m_ReadOnly = value;

				// While the owner is disabled the value is stored but not pushed to the box;
				// ApplyStyle later sets ReadOnly to !enabled || m_ReadOnly.
				if (m_ParentElement == null || m_ParentElement.IsEnabled)
				{
					TextBox.ReadOnly = value;
				}
			}
		}
	}

	internal InitialSelection InitialSelection
	{
		get	{ return m_InitialSelection; }
		set { m_InitialSelection = value; }
	}


	internal void SelectAllText()
	{
		if (Visible)
		{
			TextBox.SelectAll();
		}
	}

	public void ApplyInitialSelection()
	{
		// Select all text, to make it easier for the user to overwrite it.
		if (TextBox != null && !TextBox.IsDisposed 
			&& TextBox.Visible && TextBox.IsHandleCreated && !String.IsNullOrEmpty(TextBox.Text))
		{
			// Reached only for a live, visible box that holds text. CaretAtStart and CaretAtEnd
			// swap their logical ends under right-to-left.
			switch (InitialSelection)
			{
				case InitialSelection.SelectAll:
					TextBox.SelectAll();
					break;
				case InitialSelection.SelectionStart:
					// Collapses any selection to its start, leaving the caret where it was.
					TextBox.Select(TextBox.SelectionStart > 0 ? TextBox.SelectionStart : 0, 0);
					break;
				case InitialSelection.CaretAtStart:
					if (TextBox.RightToLeft != System.Windows.Forms.RightToLeft.Yes)
					{
						TextBox.Select(0, 0);
					}
					else
					{
						TextBox.Select(Text.Length, 0);
					}
					break;
				case InitialSelection.CaretAtEnd:
					if (TextBox.RightToLeft != System.Windows.Forms.RightToLeft.Yes)
					{
						TextBox.Select(Text.Length, 0);
					}
					else
					{
						TextBox.Select(0, 0);
					}
					break;
			}
			// For the caret modes, multiline boxes scroll the caret into view; SelectAll leaves
			// the scroll position alone.
			if (TextBox.Multiline && InitialSelection != InitialSelection.SelectAll)
			{
				TextBox.ScrollToCaret();
			}
		}
	}

	public override void Layout(System.Drawing.Graphics graphics)
	{
		// Auto size measures the fixed sample string instead of the current text, so the preferred
		// width does not change as the user types.
		if(IsDirty)
		{
			if (AutoSize)
			{
				// Measure preferred size, and store in our own size.
				C1.Framework.Style style = RenderStyle;
				Rectangle contentRect = Rectangle.Empty;
				contentRect.Size = base.Measure(style, graphics, CMeasureString, -1);
				contentRect = style.Inflate(contentRect);
				SetSize(contentRect.Size);
			}

			// The dirty flag is cleared even without AutoSize, so this work repeats only after the
			// element is marked dirty again.
			SetDirty(false);
		}
	}

	public override void UpdateControlBounds()
	{
		// Records whether the control was already attached, so focus is handed over only on the
		// call where base.UpdateControlBounds attaches it while the owner is focused.
		bool controlIsAdded = (Control.Parent != null);

		base.UpdateControlBounds ();

		if (m_ParentElement.Focused
			&& !controlIsAdded && Control.Parent != null)
		{
			Control.Focus();
		}
	}

	public override void ApplyStyle()
	{
		System.Windows.Forms.TextBox textBox = TextBox;

		if (m_ParentElement != null && textBox != null)
		{
			bool enabled = m_ParentElement.IsEnabled;

			if (!enabled && textBox.Focused)
			{
				// Ensure the focus is not hidden from the element.
				C1InputPanel panel = m_ParentElement.InputComponent.InputPanel;
				if (panel != null)
				{
					// Clears the element focus first, then focuses the panel control with
					// HandleElementFocus switched off for that call; the previous setting is
					// restored afterwards.
					panel.Focus((Element)null);

					bool handleElementFocus = panel.HandleElementFocus;
					panel.HandleElementFocus = false;
					panel.Focus();
					panel.HandleElementFocus = handleElementFocus;
				}
			}

			// A disabled owner always forces the box read-only, whatever ReadOnly holds.
			textBox.ReadOnly = !enabled || m_ReadOnly;
			// Alpha is forced to 255 because a TextBox rejects a transparent BackColor; the fore
			// color gets the same treatment.
			textBox.ForeColor = Color.FromArgb(255, GetForeColor(this, false));
			textBox.BackColor = Color.FromArgb(255, GetBackColor(this));
			textBox.RightToLeft = RightToLeft ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
			// SettingFont prevents re-entering this block while the font is being assigned.
			if (!SettingFont)
			{
				SettingFont = true;
				textBox.Font = GetFont(this);
				SettingFont = false;
			}
           
			UpdateAlignment();
		}
	}

	public override void OnGotFocus(EventArgs e)
	{
		// Sets Hot on focus, and repaints only when SetFlags reports success and a hot style
		// exists to draw.
		if (!IsHot && SetFlags (ElementFlags.Hot, true) && Style != null && Style.Hot != null)
		{
			Invalidate();
		}

		base.OnGotFocus (e);
	}

	public override void OnLostFocus(EventArgs e)
	{
		// Losing focus clears both hot and pressed, so a box left by the keyboard stops showing
		// hot.
		IsHot = IsPressed = false;
	}

	public override void OnMouseEnter(System.EventArgs e)
	{
		IsHot = true;
	}

	public override void OnMouseLeave(System.EventArgs e)
	{
		IsHot = false;
	}

	protected override void OnStateChanged(ElementFlags flags)
	{
		// An Enabled change repaints this element; a Hot change repaints the owner only when the
		// owner is an InputTextBoxElement.
		if (Enabled != ((flags & ElementFlags.Enabled) == ElementFlags.Enabled))
		{
			Invalidate ();
		}

		if (IsHot != ((flags & ElementFlags.Hot) == ElementFlags.Hot))
		{
			InputTextBoxElement xtb = m_ParentElement as InputTextBoxElement;
			if (xtb != null)
			{
				xtb.InvalidateElement();
			}
		}
	}
}

#endregion

#region ImageStyleElement

// Utility image element.
internal class ImageStyleElement : C1.Framework.ImageElement
{
	private IImageLayout m_StyleProvider;
	/// <summary>
	/// Selects the flipped image style in ApplyImageStyle.
	/// </summary>
	private bool m_LayoutStyle;

	internal ImageStyleElement(IImageLayout styleProvider, bool layoutStyle)
	{
		m_StyleProvider = styleProvider;
		m_LayoutStyle = layoutStyle;
	}

	internal void ApplyImageStyle(InputPanelStyleBuilder styles)
	{
		Style = styles[m_LayoutStyle ? XCoreStyles.ImageElementFlip : XCoreStyles.ImageElement].Clone();

		// The provider's values are cast through byte, so they map to the framework's
		// ImageAlignment and ImageScaling by numeric value.
		Style.ImageAlignment = (ImageAlignment)(byte)m_StyleProvider.ImageAlignment;
		Style.ImageScaling = (ImageScaling)(byte)m_StyleProvider.ImageScaling;

		Size = styles.ScaleSize(GetImageSize());
	}

	private Size GetImageSize()
	{
		// A negative width or height means that dimension is taken from the image; with no image
		// the negative value is returned unchanged. Example: ImageSize (-1, 16) with a 32×32 image
		// gives (32, 16) before ScaleSize.
		Size size = m_StyleProvider.ImageSize;
		System.Drawing.Image image = Image;
		if (image != null)
		{
			if (size.Width < 0)
			{
				size.Width = image.Width;
			}
			if (size.Height < 0)
			{
				size.Height = image.Height;
			}
		}

		return size;
	}
}

#endregion

#region ControlHostInputElement

// Utility element that hosts a Windows Forms control inside the input panel.
internal class ControlHostInputElement : XInputElement
{
	/// <summary>
	/// Element that places the hosted control inside a lazily created Panel. It measures the
	/// control's default size once and feeds auto sizes back to the input component.
	/// </summary>
	internal class HostedControlElement : ControlHostElement, IDisposable
	{
		private ControlHostInputElement m_ParentElement;
		private System.Windows.Forms.Control m_HostPanel;
		/// <summary>
		/// -1 marks the default size as not yet measured.
		/// </summary>
		private int m_DefaultWidth = -1, m_DefaultHeight = -1;

		internal HostedControlElement(ControlHostInputElement parentElement)
		{
			m_ParentElement = parentElement;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Only the host panel is released here; the hosted control itself is disposed in
			// ReleaseResources.
			if (disposing)
			{
				if (m_HostPanel != null)
				{
					m_HostPanel.Dispose();
					m_HostPanel = null;
				}
			}
		}
		#endregion

		public int DefaultWidth
		{
			get { return m_DefaultWidth; }
		}

		public int DefaultHeight
		{
			get { return m_DefaultHeight; }
		}

		public override void ApplyStyle()
		{
			if (Control != null)
			{
				Control.Enabled = IsEnabled;
			}
		}

		public override void OnMouseEnter(System.EventArgs e)
		{
			IsHot = true;
		}

		public override void UpdateControlBounds()
		{
			C1InputPanel inputPanel = m_ParentElement.InputComponent.InputPanel;

			// Default sizing and focus hand-over happen only on the call where
			// base.UpdateControlBounds attaches the control.
			bool controlIsAdded = (Control.Parent != null);
			base.UpdateControlBounds();

			if (!controlIsAdded && Control.Parent != null)
			{
				// Measured once; a width of 0 or less is measured again on the next attach.
				if (m_DefaultWidth <= 0)
				{
					// Use reflection to access the protected DefaultSize property.
					Size defaultSize = Size.Empty;
					// DefaultSize is protected, so it is read through reflection and zoomed to the
					// panel; if the property is not found, the current control size is used
					// without zoom.
					System.Reflection.PropertyInfo defSizeProp = Control.GetType().GetProperty("DefaultSize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
					if (defSizeProp != null)
					{
						defaultSize = (Size)defSizeProp.GetValue(Control, null);
						if (inputPanel != null)
						{
							defaultSize = inputPanel.ZoomSize(defaultSize);
						}
					}
					else
					{
						defaultSize = Control.Size;
					}

					m_DefaultWidth = defaultSize.Width;
					m_DefaultHeight = defaultSize.Height;
				}

				// For each auto axis, the default size plus the style inflation becomes the
				// element size. The unzoomed value is written back to the input component so its
				// stored size matches.
				if (AutoSize)
				{
					Rectangle contentRect = ContentBounds;
					contentRect.Width = m_DefaultWidth;
					contentRect.Height = m_DefaultHeight;
					contentRect = RenderStyle.Inflate(contentRect);
					if (AutoWidth)
					{
						Width = contentRect.Width;
						if (inputPanel != null)
						{
							m_ParentElement.InputComponent.ElementWidth = inputPanel.Unzoom(contentRect.Width);
						}
					}
					if (AutoHeight)
					{
						Height = contentRect.Height;
						if (inputPanel != null)
						{
							m_ParentElement.InputComponent.ElementHeight = inputPanel.Unzoom(contentRect.Height);
						}
					}
				}

				if (m_ParentElement.Focused)
				{
					Control.Focus();
				}
			}
		}

		/// <summary>
		/// Created on first use, tagged with this element, and disposed by Dispose.
		/// </summary>
		protected override System.Windows.Forms.Control HostPanel
		{
			get
			{
				if (m_HostPanel == null)
				{
					m_HostPanel = new System.Windows.Forms.Panel();
					m_HostPanel.Tag = this;
					m_HostPanel.Margin = Padding.Empty;
				}
				return m_HostPanel;
			}
		}
	}

	/// <summary>
	/// Application-wide filter that lets the panel claim Tab and Shift+Tab pressed anywhere inside
	/// the hosted control; it is installed only while the host element has focus.
	/// </summary>
	private class TabKeyMessageFilter : System.Windows.Forms.IMessageFilter
	{
		private const int WM_KEYDOWN = 0x0100;

		private ControlHostInputElement m_ParentElement;
		public TabKeyMessageFilter(ControlHostInputElement parentElement)
		{
			m_ParentElement = parentElement;
		}

		#region IMessageFilter Members

		public bool PreFilterMessage(ref System.Windows.Forms.Message m)
		{
			// Intercept Tab key presses on non-focused descendants,
			// so that the InputPanel can handle keyboard navigation.
			if (m.Msg == WM_KEYDOWN
				&& m.WParam.ToInt32() == (int)Keys.Tab)
			{
				System.Windows.Forms.Control c = m_ParentElement.HostedControl;
				if (c.IsHandleCreated)
				{
					// Walk ancestors to determine if this control belongs
					// to the hosted control.
					IntPtr h = m.HWnd;
					IntPtr g = c.Handle;
					// Climbs the parent window chain from the target window; the walk ends at the
					// hosted control's handle, or at zero when the window lies outside it.
					while (h != g
						&& h != IntPtr.Zero)
					{
						h = C1.Util.Win.Win32.GetParent(h);
					}
					if (h == g)
					{
						XView xView = c.Parent as XView;
						if (xView != null && xView.HandleElementFocus)
						{
							// Handle Tab.
							Keys modifierKeys = System.Windows.Forms.Control.ModifierKeys;
							// Returning true consumes the key before the control sees it, so the
							// panel can navigate; other modifier combinations such as Ctrl+Tab
							// pass through.
							if (modifierKeys == Keys.None)
							{
								return xView.IsInputKey(c, Keys.Tab);
							}
							else if (modifierKeys == Keys.Shift)
							{
								return xView.IsInputKey(c, Keys.Shift | Keys.Tab);
							}
						}
					}
				}
			}

			return false;
		}

		#endregion
	}

	private HostedControlElement m_ControlHost;
	private TabKeyMessageFilter m_ControlHostMessageFilter;
	/// <summary>
	/// Keeps the filter from being added or removed twice.
	/// </summary>
	private bool m_IsMessageFilterAdded;
	/// <summary>
	/// Set on a visibility change and cleared by ConsumeVisibilityChange, so each change is
	/// reported once.
	/// </summary>
	private bool m_IsVisibleDirty;
	private bool m_IsReady;

	internal ControlHostInputElement(InputControlHost parentElement) : base(parentElement)
	{
		// The filter is created once here and reused across focus changes.
		m_ControlHostMessageFilter = new TabKeyMessageFilter(this);
	}

	protected override void Initialize()
	{
		base.Initialize ();

		m_ControlHost = new HostedControlElement(this);
		Children.Add(m_ControlHost);
		// IsReady becomes true only after the content element exists; before that, OnGotFocus only
		// sets hot.
		IsReady = true;
	}

	internal override void ReleaseResources()
	{
		System.Windows.Forms.Control c = HostedControl;
		if (c != null)
		{
			// Teardown order: stop filtering, unsubscribe, detach and dispose the control, then
			// dispose the host element together with its panel.
			RemoveMessageFilter ();

			Host.UnsubscribeControl(c);
			HostedControl = null;
			c.Parent = null;
			c.Dispose ();
		}

		if (m_ControlHost != null)
		{
			m_ControlHost.Dispose ();
			m_ControlHost = null;
		}
	}

	internal System.Windows.Forms.Control HostedControl
	{
		get { return m_ControlHost.Control; }
		set { m_ControlHost.Control = value; }
	}

	internal bool IsReady
	{
		get { return m_IsReady; }
		set { m_IsReady = value; }
	}

	/// <summary>
	/// The size properties read and write the hosted element directly, so they work only between
	/// Initialize and ReleaseResources.
	/// </summary>
	internal override int ElementHeight
	{
		get { return m_ControlHost.Height; }
		set { m_ControlHost.Height = value; }
	}

	internal override int ElementWidth
	{
		get { return m_ControlHost.Width; }
		set { m_ControlHost.Width = value; }
	}

	internal override C1.Framework.Element ContentElement
	{
		get { return m_ControlHost; }
	}

	internal override void ApplyStyle(InputPanelStyleBuilder styles)
	{
		ResetStyle();
		Style = InputComponent.StyleFactory.GetElementStyle(this, styles[XCoreStyles.SpreadContents]);
	}

	protected override void OnStateChanged(ElementFlags flags)
	{
		if (m_ControlHost != null)
		{
			// Enabled changes go straight to the control; visibility changes are only flagged for
			// a later ConsumeVisibilityChange call.
			if (Enabled != ((flags & ElementFlags.Enabled) == ElementFlags.Enabled))
			{
				SetControlEnabled(m_ControlHost.Control, Enabled);
			}
			if (Visible != ((flags & ElementFlags.Visible) == ElementFlags.Visible))
			{
				m_IsVisibleDirty = true;
			}
		}
	}

	public override void OnGotFocus(EventArgs e)
	{
		// Focus moves to the real control first; the filter is added afterwards, so Tab is
		// intercepted while focus stays inside the control.
		HostedControl.Focus();
		if (IsReady)
		{
			base.OnGotFocus (e);
		}
		else
		{
			IsHot = true;
		}

		AddMessageFilter ();
	}

	public override void OnLostFocus(EventArgs e)
	{
		base.OnLostFocus (e);

		// Removing the filter on focus loss keeps Tab interception limited to the time this
		// element is focused.
		RemoveMessageFilter ();
	}

	public override void OnValidating(System.ComponentModel.CancelEventArgs e)
	{
		// Prevent redundant invalidation of this element and its ancestors.
	}

	public override void OnValidated(EventArgs e)
	{
		// Prevent redundant invalidation of this element and its ancestors.
	}

	internal bool ConsumeVisibilityChange()
	{
		if (m_IsVisibleDirty)
		{
			m_IsVisibleDirty = false;

			return true;
		}

		return false;
	}

	private void AddMessageFilter()
	{
		if (!m_IsMessageFilterAdded)
		{
			Application.AddMessageFilter (m_ControlHostMessageFilter);
			m_IsMessageFilterAdded = true;
		}
	}

	private void RemoveMessageFilter()
	{
		if (m_IsMessageFilterAdded)
		{
			Application.RemoveMessageFilter (m_ControlHostMessageFilter);
			m_IsMessageFilterAdded = false;
		}
	}

	private InputControlHost Host
	{
		get { return (InputControlHost)InputComponent; }
	}
}

#endregion
