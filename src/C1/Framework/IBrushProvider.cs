using System.Drawing;

namespace C1.Framework
{
    /// <summary>
    /// Supplies the brush that paints an element's background (a style's BackBrushProvider).
    /// </summary>
    public interface IBrushProvider
    {
        /// <summary>
        /// True when the brush returned by GetBrush is made for the call and must be disposed by
        /// the caller after painting.
        /// </summary>
        bool DisposeBrushAfterUse { get; }

        /// <summary>
        /// Returns the brush for the given rectangle (gradients are laid out over it).
        /// </summary>
        Brush GetBrush(Rectangle rect);

        /// <summary>
        /// Returns the main colour of the brush, for controls that can only take a plain colour.
        /// </summary>
        Color GetBrushColor();
    }
}
