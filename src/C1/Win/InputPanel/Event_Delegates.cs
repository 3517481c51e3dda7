namespace C1.Win.InputPanel
{
    #region > C1InputPanelCore Event Delegate
    #region   > ContextMenuShowingEventHandler Delegate
    /// <summary>
    /// Represents the method that will handle events related to command menus.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void ContextMenuShowingEventHandler(object sender, ContextMenuShowingEventArgs e);
    #endregion
    
    #region   > LinkClickedEventHandler Delegate
    /// <summary>
    /// Represents the method that will handle the link click event of the
    /// <see cref="InputHtmlLabel"/> element.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void LinkClickedEventHandler(object sender, LinkClickedEventArgs e);
    #endregion

    #region   > ToolTipLinkClickedEventHandler Delegate
    /// <summary>
    /// Represents the method that will handle ToolTip link click events.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void ToolTipLinkClickedEventHandler(object sender, ToolTipLinkClickedEventArgs e);
    #endregion
    #endregion

    #region > C1InputPanel Event Delegate
    #region   > InputNavigatorClickEventHandler Delegate
    /// <summary>
    /// Represents the method that will handle events related to DataNavigator buttons.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void InputNavigatorClickEventHandler(object sender, InputNavigatorClickEventArgs e);
    #endregion

    #region   > InputNavigatorEditingEventHandler Delegate
    /// <summary>
    /// Represents the method that will handle data source position changes, <br /> data source data changes, or data source mode changes.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void InputNavigatorEditingEventHandler(object sender, InputNavigatorEditingEventArgs e);
    #endregion

    #region   > InputNavigatorErrorEventHandler Delegate
    /// <summary>
    /// Represents the method that handles when an exception is thrown while saving the data.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void InputNavigatorErrorEventHandler(object sender, InputNavigatorErrorEventArgs e);
    #endregion

    #region   > PrepareDateTimeFormatEventHandler Delegate

    /// <summary>
    /// Represents the method that will handle preparing Datetime format.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void PrepareDateTimeFormatEventHandler(object sender, PrepareDateTimeFormatEventArgs e);
    #endregion

    #region   > PrepareNumberFormatEventHandler Delegate
    /// <summary>
    /// Represents the method that will handle preparing numeric format.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void PrepareNumberFormatEventHandler(object sender, PrepareNumberFormatEventArgs e);
    #endregion

    #region   > SpinButtonClickEventHandler Delegate
    /// <summary>
    /// Represents the method that will handle events related to spinning buttons of time/date picker.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The event data.</param>
    public delegate void SpinButtonClickEventHandler(object sender, SpinButtonClickEventArgs e);
    #endregion
    #endregion
}
