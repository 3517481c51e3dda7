/*
 * Displays an InputLabel component's text in one clickable child text element. When the text does
 * not fit, it is cut back with an ellipsis and the full text becomes the tooltip. WordWrap and
 * Hotkey are kept here, copied into the child's style in ApplyStyle, and each change calls
 * ReapplyTheme. UpdateStyle colours the "OuterText" style by enabled state. For mnemonics, the
 * label matches its own text and can pass a key on to its nearest sibling elements.
 */
using C1.Framework;
using C1.Win.InputPanel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

// --------------------------------------------------------------------------
//
//  Text elements.
//
// --------------------------------------------------------------------------

// apearance elements for InputLabel component.

internal class InputLabelElement : XInputElement
{
    private C1.Framework.TextElement textElement;
    private System.Drawing.Text.HotkeyPrefix hotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
    private bool wordWrap = true;

    internal InputLabelElement(InputLabel label) : base(label)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        // RenderContent reads AutoEllipsis to decide whether to truncate.
        AutoEllipsis = true;
        // With BreakType.None, InputPanelLayout places the next item on the same row, to the right
        // of the label.
        BreakType = BreakType.None;
        Focusable = false;
        textElement = new ClickableTextElement(this);
        textElement.Text = string.Empty;
        this.Children.Add(textElement);
    }

    internal override int ElementHeight
    {
        get
        {
            return textElement.AutoHeight ? -1 : textElement.Height;
        }
        set
        {
            textElement.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get
        {
            return textElement.AutoWidth ? -1 : textElement.Width;
        }
        set
        {
            textElement.Width = value;
        }
    }

    internal string Text
    {
        get
        {
            return textElement.Text;
        }
        set
        {
            textElement.Text = value;
        }
    }

    internal System.Drawing.Text.HotkeyPrefix Hotkey
    {
        get
        {
            return hotkeyPrefix;
        }
        set
        {
            if (hotkeyPrefix != value)
            {
                hotkeyPrefix = value;
                ReapplyTheme();
            }
        }
    }

    internal bool WordWrap
    {
        get
        {
            return wordWrap;
        }
        set
        {
            if (wordWrap != value)
            {
                wordWrap = value;
                ReapplyTheme();
            }
        }
    }

    private InputLabel LabelComponent
    {
        get
        {
            return (InputLabel)InputComponent;
        }
    }

    internal override C1.Framework.Element RootElement
    {
        get
        {
            return textElement;
        }
    }

    /// <summary>
    /// The method returns true only for the "OuterText" style it updates. A disabled element gets
    /// the disabled text colour; an enabled one gets the normal text colour, passed through the
    /// style factory's AdjustForeColor.
    /// </summary>
    protected override bool UpdateStyle(DynamicStyle style, C1.Framework.Element element)
    {
        StyleColorSet colorSet = ((InputPanelStyleBuilder)style.Owner).CurrentStyle.ColorSet;
        if (style.Name == "OuterText")
        {
            if (!element.IsEnabled)
            {
                style.ForeColor = colorSet[StyleColor.DisabledText];
                return true;
            }
            else
            {
                style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(colorSet[StyleColor.Text]);
                return true;
            }
        }
        return false;
    }

    internal override void ApplyStyle(InputPanelStyleBuilder builder)
    {
        ResetStyle();
        StyleFactory factory = InputComponent.StyleFactory;
        Style = factory.GetElementStyle(this, builder[XCoreStyles.SpreadContents]);
        // The child's style is derived from OuterText and then given this label's word-wrap and
        // hotkey-prefix settings.
        C1.Framework.Style s = factory.GetDerivedStyle(builder[XCoreStyles.OuterText], true);
        s.WordWrap = wordWrap;
        s.HotkeyPrefix = hotkeyPrefix;
        textElement.Style = s;
    }

    internal override bool IsMnemonicMatch(char charCode)
    {
        // Control.IsMnemonic checks whether the character is marked with '&' in the label text.
        return IsEnabled && IsVisible && Control.IsMnemonic(charCode, this.Text);
    }

    internal override bool MatchesMnemonicInGroup(char charCode)
    {
        C1.Framework.ElementList elementList = Parent.Children;
        int index = elementList.IndexOf(this);
        // The next sibling is tried first, then the previous one. A label at either end of the
        // list only checks the sibling it has.
        if (index > -1)
        {
            if (index < elementList.Count - 1)
            {
                XInputElement next = elementList[index + 1] as XInputElement;
                if (next != null && next.TestKeyMatch(true))
                {
                    return true;
                }
            }
            if (index > 0)
            {
                XInputElement previous = elementList[index - 1] as XInputElement;
                if (previous != null && previous.TestKeyMatch(true))
                {
                    return true;
                }
            }
        }
        return false;
    }

    class ClickableTextElement : C1.Framework.TextElement
    {
        private InputLabelElement owner;

        internal ClickableTextElement(InputLabelElement owner)
        {
            this.owner = owner;
            HitTestable = true;
        }

        public override void OnClick(System.EventArgs e)
        {
            this.owner.InputComponent.DoOnClick(true);
        }

        public override void RenderContent(System.Drawing.Graphics g, System.Drawing.Rectangle contentBounds)
        {
            string text = Text;
            C1.Framework.Style s = RenderStyle;
            bool truncated = false;
            if (this.owner.AutoEllipsis)
            {
                StringBuilder stringBuilder = new StringBuilder(text);
                int length = text.Length;
                // With word wrap, measuring is bounded by the content width, so only the height
                // can overflow. Without it, -1 is passed and the width is also tested below.
                int measureWidth = this.owner.WordWrap ? ContentBounds.Width : -1;
                // The loop stops at length 1, and the '&' step below never takes length under 1,
                // so at least the ellipsis remains.
                while (length > 1)
                {
                    Rectangle r = System.Drawing.Rectangle.Empty;
                    r.Size = Measure(s, g, text, measureWidth);
                    r = s.Inflate(r);
                    if (r.Height <= Height && (this.owner.WordWrap || r.Width <= Width))
                    {
                        break;
                    }
                    if (!truncated)
                    {
                        // The tooltip is set once per render, from the full text before any
                        // truncation.
                        this.owner.AutoToolTipText = InputUtil.StringToToolTip(text);
                        truncated = true;
                    }
                    length--;
                    bool evenRun = true;
                    int index;
                    // This counts the run of '&' characters just before the position that becomes
                    // the ellipsis. An odd run would leave a lone '&' prefixing the ellipsis, so
                    // one more character is dropped. For example, with "Save &File" at length 7,
                    // the kept text is "Save &F"; index 5 is a single '&', so length becomes 6 and
                    // the result is "Save …".
                    for (index = length - 2; index >= 0 && stringBuilder[index] == '&'; index--, evenRun = !evenRun)
                    {
                    }
                    if (!evenRun)
                    {
                        length--;
                    }
                    stringBuilder.Length = length;
                    // The last kept character is overwritten with the ellipsis, so the length
                    // does not change.
                    stringBuilder[length - 1] = '…';
                    text = stringBuilder.ToString();
                }
            }
            // Text that fits clears any tooltip left by an earlier truncated render.
            if (!truncated)
            {
                this.owner.AutoToolTipText = string.Empty;
            }
            base.RenderContent(s, g, text, contentBounds);
        }
    }
}
