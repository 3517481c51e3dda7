/*
 * Shows HTML markup as a non-focusable label inside one row panel. The Html setter and ApplyStyle
 * both load the markup, keep or replace the HTML element's style according to SkipStyleUpdate, and
 * walk its child tree to set font padding from the style factory. UpdateAutoWidth makes the outer
 * panel measure its width again after the content changes, and the mnemonic methods test the
 * markup text and the neighbouring items.
 */
using System.Windows.Forms;

using C1.Framework;
using C1.Framework.Html;
using C1.Win.InputPanel;
using HtmlElement = C1.Framework.Html.HtmlElement;

internal class HtmlLabelElement : XInputElement
{
    private HtmlElement _elementOuter;
    private RowPanel _panelOuter;
    private bool _useCustomStyle;

    internal HtmlLabelElement(InputHtmlLabel component)
        : base(component)
    {
    }

    protected override void Initialize()
    {
        base.Initialize();
        Focusable = false;
        BreakType = BreakType.None;
        _elementOuter = new HtmlElement(new C1.Framework.Style(), false);
        _elementOuter.ShowHotKeys = true;
        _elementOuter.Html = string.Empty;
        _panelOuter = new RowPanel();
        _panelOuter.Children.Add(_elementOuter);
        Children.Add(_panelOuter);
    }

#region Public methods

    internal string Html
    {
        get
        {
            return _elementOuter.Html;
        }
        set
        {
            // The style is saved before the markup is assigned and put back afterwards unless a
            // custom style is in use, so loading markup keeps the themed style.
            var oldStyle = _elementOuter.Style;
            _elementOuter.Html = value;
            if (!_useCustomStyle)
            {
                _elementOuter.Style = oldStyle;
            }

            var factory = InputComponent.StyleFactory;
            // Children can be null, so font padding is set only when a child tree exists.
            if (_elementOuter.Children != null)
            {
                HtmlLabelElement.SetFontPadding(_elementOuter, factory.DoPadFonts);
            }

            UpdateAutoWidth();
        }
    }

    internal void UpdateAutoWidth()
    {
        // Does nothing while the component is initializing or when the outer panel has a fixed
        // width.
        if (!InputComponent.IsInitializing && _panelOuter.AutoWidth)
        {
            // It seems setting the autowidth after its value has been requested, does not
            // cause a new measure, so we artificially first set a width.
            if (AutoWidth || InputComponent.EffectiveHorizontalAlign != InputContentAlignment.Spread)
            {
                // Assigning a large width and then -1 makes the return to auto width a real
                // change.
                _panelOuter.Width = 10000;
                _panelOuter.Width = -1;
            }
        }
    }

    /// <summary>
    /// When true, ApplyStyle and the Html setter leave the HTML element's Style exactly as the
    /// caller set it.
    /// </summary>
    internal bool SkipStyleUpdate
    {
        get { return _useCustomStyle; }
        set
        {
            if (_useCustomStyle != value)
            {
                _useCustomStyle = value;
                ReapplyTheme();
            }
        }
    }

#endregion

#region Properties for fast testing

    internal override int ElementHeight
    {
        get
        {
            return _panelOuter.AutoHeight ? -1 : _panelOuter.Height;
        }
        // -1 means auto height. The same 10000-then-value step as in UpdateAutoWidth makes the
        // switch back to auto a real change.
        set
        {
            if (value == -1)
            {
                var workValue = 10000;
                _panelOuter.Height = workValue;
            }
            _panelOuter.Height = value;
        }
    }

    internal override int ElementWidth
    {
        get
        {
            return _panelOuter.AutoWidth ? -1 : _panelOuter.Width;
        }
        // Same as ElementHeight, applied to the width: -1 means auto, reached through a large
        // width first.
        set
        {
            if (value == -1)
            {
                var workValue = 10000;
                _panelOuter.Width = workValue;
            }
            _panelOuter.Width = value;
        }
    }

    internal override Element RootElement => _panelOuter;
#endregion

    protected override bool UpdateStyle(DynamicStyle style, Element element)
    {
        var colorSet = ((InputPanelStyleBuilder)style.Owner).CurrentStyle.ColorSet;
        var name = style.Name;
        switch (name)
        {
            case "OuterText":
                if (!element.IsEnabled)
                {
                    style.ForeColor = colorSet[StyleColor.DisabledText];
                }
                else
                {
                    style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(colorSet[StyleColor.Text]);
                }
                return true;
        }
        return false;
    }

    internal override void ApplyStyle(InputPanelStyleBuilder style)
    {
        ResetStyle();
        UpdateAutoWidth();

        var factory = InputComponent.StyleFactory;
        Style = factory.GetElementStyle(this, style[XCoreStyles.SpreadContents]);
        _panelOuter.Style = style[XCoreStyles.SpreadContents];

        // Refresh content
        string html = _elementOuter.Html;
        _elementOuter.Html = string.Empty;
        _elementOuter.Html = html;

        if (!_useCustomStyle)
        {
            _elementOuter.Style = factory.GetDerivedStyle(
                style[XCoreStyles.OuterText], false);
        }

        if (_elementOuter.Children != null)
        {
            HtmlLabelElement.SetFontPadding(_elementOuter, factory.DoPadFonts);
        }
    }

    /// <summary>
    /// Visits all descendants depth first and sets FontPadding on every unlocked style. An element
    /// with no style or a locked style keeps its own, but its children are still visited.
    /// </summary>
    private static void SetFontPadding(Element rootElement, bool newValue)
    {
        var children = rootElement.Children;
        for (var i = 0; i < children.Count; ++i)
        {
            var element = children[i];

            if (element.Style != null && !element.Style.Locked)
            {
                element.Style.FontPadding = newValue;
            }
            if (element.Children != null)
            {
                HtmlLabelElement.SetFontPadding(element, newValue);
            }
        }
    }

    public override void OnClick(System.EventArgs e)
    {
        // select this item. Will not allow collapsing the group as there is no collapsible group here
        InputComponent.DoOnClick(true);
    }

    internal override bool IsMnemonicMatch(char cMnemonic)
    {
        return IsEnabled && IsVisible
            && Control.IsMnemonic(cMnemonic, Html);
    }

    /// <summary>
    /// Checks only the next sibling and then the previous one, and returns true if either
    /// XInputElement passes TestKeyMatch(true).
    /// </summary>
    internal override bool MatchesMnemonicInGroup(char cMnemonic)
    {
        var children = Parent.Children;
        var parentIndex = children.IndexOf(this);
        if (parentIndex > -1)
        {
            // look in next
            if (parentIndex < children.Count - 1)
            {
                var tester = children[parentIndex + 1] as XInputElement;
                if (tester != null && tester.TestKeyMatch(true))
                {
                    return true;
                }
            }
            // look in prev
            if (parentIndex > 0)
            {
                var tester = children[parentIndex - 1] as XInputElement;
                if (tester != null && tester.TestKeyMatch(true))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
