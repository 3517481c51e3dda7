using System;
using System.Drawing;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// The element of an option in the drop-down list of an <see cref="InputComboBox"/>: it shows
    /// the option's text, follows the mouse as the highlighted item and selects the option when
    /// clicked.
    /// </summary>
    internal class ComboItem : XInputElement
    {
        private TextElement _text;
        private bool _highlighted;

        internal ComboItem(InputComponent option)
            : base(option)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            base.Focusable = false;
            _text = new TextElement();
            _text.Text = string.Empty;
            Children.Add(_text);
        }

        /// <summary>
        /// The text the option shows in the list and in the combo box.
        /// </summary>
        internal string DisplayString
        {
            get { return InputComponent.Text ?? string.Empty; }
        }

        /// <summary>
        /// The combo box element whose list holds this item, or null.
        /// </summary>
        private ComboBoxElement Combo
        {
            get
            {
                InputComponent owner = InputComponent.Owner;
                return owner != null ? owner.XInputElement as ComboBoxElement : null;
            }
        }

        /// <summary>
        /// Shows the item as the highlighted one of the list, or not.
        /// </summary>
        internal void SetHighlighted(bool highlighted)
        {
            if (_highlighted != highlighted)
            {
                _highlighted = highlighted;
                IsHot = highlighted;
                Invalidate();
            }
        }

        internal override void ApplyStyle(InputPanelStyleBuilder builder)
        {
            ResetStyle();
            Style = builder[XElementStyles.OptionElement];
            _text.Style = builder[XElementStyles.OptionText];
        }

        /// <summary>
        /// Takes the option's current text before laying out.
        /// </summary>
        public override void Layout(Graphics g)
        {
            string text = DisplayString;
            if (_text.Text != text)
            {
                _text.Text = text;
            }
            base.Layout(g);
        }

        protected override bool UpdateStyle(DynamicStyle style, Element element)
        {
            InputStyle inputStyle = ((InputPanelStyleBuilder)style.Owner).CurrentStyle;
            StyleColorSet colors = inputStyle.ColorSet;
            switch (style.Name)
            {
                case "OptionElement":
                    if (_highlighted && IsEnabled)
                    {
                        style.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.MenuHot);
                    }
                    return true;
                case "OptionText":
                    if (!IsEnabled)
                    {
                        style.ForeColor = colors[StyleColor.MenuDisabledText];
                    }
                    else if (_highlighted)
                    {
                        style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(colors[StyleColor.MenuHotText]);
                    }
                    else
                    {
                        style.ForeColor = InputComponent.StyleFactory.AdjustForeColor(colors[StyleColor.MenuText]);
                    }
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The item under the mouse becomes the highlighted item of the list.
        /// </summary>
        public override void OnMouseEnter(EventArgs e)
        {
            ComboBoxElement combo = Combo;
            if (combo != null && IsEnabled && combo.HighlightedItem != this)
            {
                combo.HighlightedItem = this;
            }
        }

        /// <summary>
        /// The highlight stays on the last item the mouse was over.
        /// </summary>
        public override void OnMouseLeave(EventArgs e)
        {
        }

        /// <summary>
        /// A click selects the option, commits it and closes the list.
        /// </summary>
        public override void OnClick(EventArgs e)
        {
            ComboBoxElement combo = Combo;
            if (combo == null || !IsEnabled)
            {
                return;
            }
            combo.SetSelectedItem(this, false, true);
            combo.IsDroppedDown = false;
        }
    }
}
