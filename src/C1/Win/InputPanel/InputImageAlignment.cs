namespace C1.Win.InputPanel
{
    /// <summary>
    /// Specifies where an image is placed inside its area. The order matches
    /// C1.Framework.ImageAlignment, to which it is cast.
    /// </summary>
    public enum InputImageAlignment
    {
        /// <summary>
        /// At the top, on the left.
        /// </summary>
        TopLeft,
        /// <summary>
        /// At the top, centred across.
        /// </summary>
        TopCenter,
        /// <summary>
        /// At the top, on the right.
        /// </summary>
        TopRight,
        /// <summary>
        /// Centred down, on the left.
        /// </summary>
        MiddleLeft,
        /// <summary>
        /// Centred both ways.
        /// </summary>
        MiddleCenter,
        /// <summary>
        /// Centred down, on the right.
        /// </summary>
        MiddleRight,
        /// <summary>
        /// At the bottom, on the left.
        /// </summary>
        BottomLeft,
        /// <summary>
        /// At the bottom, centred across.
        /// </summary>
        BottomCenter,
        /// <summary>
        /// At the bottom, on the right.
        /// </summary>
        BottomRight
    }
}
