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
    private System.Drawing.Text.HotkeyPrefix ey = System.Drawing.Text.HotkeyPrefix.Show;
    private bool fg = true;

    internal InputLabelElement(InputLabel a) : base(a)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        AutoEllipsis = true;
        // Labels never force a row, column or group break on their own.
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
            return ey;
        }
        set
        {
            if (ey != value)
            {
                ey = value;
                ReapplyTheme();
            }
        }
    }

    internal bool WordWrap
    {
        get
        {
            return fg;
        }
        set
        {
            if (fg != value)
            {
                fg = value;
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

    protected override bool UpdateStyle(DynamicStyle a, C1.Framework.Element b)
    {
        StyleColorSet colorSet = ((InputPanelStyleBuilder)a.Owner).CurrentStyle.ColorSet;
        // Only the OuterText style is coloured here; returning false leaves other dynamic styles
        // to the default handling.
        if (a.Name == "OuterText")
        {
            if (!b.IsEnabled)
            {
                a.ForeColor = colorSet[StyleColor.DisabledText];
                return true;
            }
            else
            {
                a.ForeColor = InputComponent.StyleFactory.AdjustForeColor(colorSet[StyleColor.Text]);
                return true;
            }
        }
        return false;
    }

    internal override void ApplyStyle(InputPanelStyleBuilder a)
    {
        ResetStyle();
        InputStyle b = a.CurrentStyle;
        StyleFactory c = InputComponent.StyleFactory;
        Style = c.GetElementStyle(this, a[XCoreStyles.SpreadContents]);
        C1.Framework.Style s = c.GetDerivedStyle(a[XCoreStyles.OuterText], true);
        s.WordWrap = fg;
        s.HotkeyPrefix = ey;
        textElement.Style = s;
    }

    internal override bool IsMnemonicMatch(char a)
    {
        // Hidden or disabled labels never answer a mnemonic key, even if their text contains the
        // matching character.
        return IsEnabled && IsVisible && Control.IsMnemonic(a, this.Text);
    }

    /// <summary>
    /// A label forwards its mnemonic to a neighbouring item, trying the next sibling first and then
    /// the previous one.
    /// </summary>
    internal override bool MatchesMnemonicInGroup(char a)
    {
        C1.Framework.ElementList elementList = Parent.Children;
        int index = elementList.IndexOf(this);
        if (index > -1)
        {
            if (index < elementList.Count - 1)
            {
                XInputElement a2 = elementList[index + 1] as XInputElement;
                if ((a2 != null && a2.TestKeyMatch(true)))
                {
                    return true;
                }
            }
            if (index > 0)
            {
                XInputElement a3 = elementList[index - 1] as XInputElement;
                if ((a3 != null && a3.TestKeyMatch(true)))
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

        internal ClickableTextElement(InputLabelElement a)
        {
            this.owner = a;
            HitTestable = true;
        }

        public override void OnClick(System.EventArgs a)
        {
            this.owner.InputComponent.DoOnClick(true);
        }

        public override void RenderContent(System.Drawing.Graphics a, System.Drawing.Rectangle b)
        {
            string str = Text;
            C1.Framework.Style s = RenderStyle;
            bool flag = false;
            // Text that does not fit is cut from the end and given an ellipsis, with the full text
            // placed in the tooltip.
            if (((XInputElement)this.owner).AutoEllipsis)
            {
                StringBuilder stringBuilder = new StringBuilder(str);
                int num = str.Length;
                // With word wrap the text is measured at the content width; -1 measures it on one
                // line.
                int num2 = this.owner.WordWrap ? ContentBounds.Width : -1;
                // Stop at one character, so at least one character is always drawn.
                while (num > 1)
                {
                    Rectangle r = System.Drawing.Rectangle.Empty;
                    r.Size = Measure(s, a, str, num2);
                    r = s.Inflate(r);
                    // Fits when the height is within bounds and, without word wrap, the width too.
                    if (r.Height <= Height && (this.owner.WordWrap || r.Width <= Width))
                    {
                        break;
                    }
                    if (!flag)
                    {
                        // The tooltip is set only once, from the untruncated text.
                        this.owner.AutoToolTipText = InputUtil.StringToToolTip(str);
                        flag = true;
                    }
                    num--;
                    bool flag2 = true;
                    int num3;
                    // Count the run of '&' before the cut; an odd run would leave a lone mnemonic
                    // prefix in front of the ellipsis, so one more character is dropped. E.g.
                    // "a&&b" cut before b keeps "a&&", an even run, and stays as is.
                    for (num3 = num - 2; num3 >= 0 && stringBuilder[num3] == '&'; num3--, flag2 = !flag2)
                    {
                    }
                    if (!flag2)
                    {
                        num--;
                    }
                    stringBuilder.Length = num;
                    // The last kept character is overwritten with the ellipsis, so the length
                    // stays num.
                    stringBuilder[num - 1] = '…';
                    str = stringBuilder.ToString();
                }
            }
            // Text that fits clears any tooltip left from an earlier, narrower render.
            if (!flag)
            {
                this.owner.AutoToolTipText = string.Empty;
            }
            base.RenderContent(s, a, str, b);
        }
    }
}
