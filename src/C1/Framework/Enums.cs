namespace C1.Framework
{
    /// <summary>
    /// Placement of text and child elements along one axis.
    /// </summary>
    public enum Alignment : byte
    {
        /// <summary>Not set: the base style decides; placed at the start.</summary>
        Default = 0,
        /// <summary>At the start (left, or right in right-to-left layout; top).</summary>
        Near = 1,
        /// <summary>Same as <see cref="Near"/>.</summary>
        Left = Near,
        /// <summary>Centred; child elements that size to their content are spread over the
        /// whole content area of a fixed-size parent.</summary>
        Center = 2,
        /// <summary>At the end (right, or left in right-to-left layout; bottom).</summary>
        Far = 3,
        /// <summary>Same as <see cref="Far"/>.</summary>
        Right = Far,
        /// <summary>Centred, child elements keep their own size.</summary>
        Middle = 4,
        /// <summary>Child elements are stretched over the whole content area.</summary>
        Stretch = 5,
    }

    /// <summary>
    /// Placement of an image inside its area. The order matches the input layer's
    /// InputImageAlignment, which is cast to it.
    /// </summary>
    public enum ImageAlignment : byte
    {
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        /// <summary>Same as <see cref="MiddleCenter"/>.</summary>
        Center = MiddleCenter,
        MiddleRight = 5,
        BottomLeft = 6,
        BottomCenter = 7,
        BottomRight = 8,
    }

    /// <summary>
    /// How an image is sized into its area. The first seven values match the input layer's
    /// InputImageScaling, which is cast to it.
    /// </summary>
    public enum ImageScaling : byte
    {
        /// <summary>Drawn at its own size, clipped to the area.</summary>
        Clip = 0,
        /// <summary>Same as <see cref="Clip"/>.</summary>
        None = Clip,
        /// <summary>Stretched over the whole area.</summary>
        Stretch = 1,
        /// <summary>Scaled up or down to fit, keeping its proportions.</summary>
        Scale = 2,
        /// <summary>Repeated over the area.</summary>
        Tile = 3,
        /// <summary>Repeated over the area (as <see cref="Tile"/>).</summary>
        TileStretch = 4,
        /// <summary>Repeated across and stretched over the height.</summary>
        TileStretchHorizontal = 5,
        /// <summary>Repeated downwards and stretched over the width.</summary>
        TileStretchVertical = 6,
        /// <summary>Drawn at its own size; an element sizing to its content takes the image's size.</summary>
        AutoSize = 7,
        /// <summary>Scaled down to fit, keeping its proportions; never enlarged.</summary>
        Fit = 8,
    }

    /// <summary>
    /// Direction of a two-colour gradient background.
    /// </summary>
    public enum GradientMode
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        ForwardDiagonal = 3,
        BackwardDiagonal = 4,
    }
}
