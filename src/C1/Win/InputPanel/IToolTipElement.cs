namespace C1.Win.InputPanel
{
    /// <summary>
    /// A part of a component's element that has a tooltip of its own (a navigator button, for
    /// one); the panel shows it while the part is under the mouse.
    /// </summary>
    internal interface IToolTipElement
    {
        /// <summary>
        /// The tooltip text of the part.
        /// </summary>
        string ToolTipText { get; }
    }
}
