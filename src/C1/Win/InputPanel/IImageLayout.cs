using System.Drawing;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// Supplies the size, alignment and scaling of the image an element shows; read by the image
    /// element when the style is applied.
    /// </summary>
    internal interface IImageLayout
    {
        /// <summary>
        /// The size of the image area; a negative dimension takes the image's own.
        /// </summary>
        Size ImageSize { get; }

        /// <summary>
        /// Where the image sits in its area.
        /// </summary>
        InputImageAlignment ImageAlignment { get; }

        /// <summary>
        /// How the image is fitted into its area.
        /// </summary>
        InputImageScaling ImageScaling { get; }
    }
}
