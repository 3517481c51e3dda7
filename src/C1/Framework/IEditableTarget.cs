namespace C1.Framework
{
    /// <summary>
    /// An element whose text can be edited with the clipboard commands (cut is copy then clear)
    /// that its hosted text box passes on.
    /// </summary>
    public interface IEditableTarget
    {
        /// <summary>
        /// True when the text cannot be changed (paste, clear and cut are refused).
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// Deletes the selected text.
        /// </summary>
        void DoClear();

        /// <summary>
        /// Copies the selected text to the clipboard.
        /// </summary>
        void DoCopy();

        /// <summary>
        /// Replaces the selected text with the clipboard's text.
        /// </summary>
        void DoPaste();
    }
}
