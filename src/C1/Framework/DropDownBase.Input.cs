using C1.Win.InputPanel;

namespace C1.Framework
{
    /// <summary>
    /// The input layer's part of the drop-down content: applying the panel's styles.
    /// </summary>
    public partial class DropDownBase
    {
        /// <summary>
        /// Gives the drop-down and the component elements it shows the panel's styles: the base
        /// takes the drop-down panel style and styles each input element of
        /// <see cref="GetElements"/>.
        /// </summary>
        internal virtual void ApplyStyle(InputPanelStyleBuilder builder)
        {
            Style = builder[XDropDownStyles.Panel];
            ElementList elements = GetElements();
            if (elements != null)
            {
                foreach (Element element in elements)
                {
                    XInputElement xe = element as XInputElement;
                    if (xe != null)
                    {
                        xe.ApplyStyle(builder);
                    }
                }
            }
        }
    }
}
