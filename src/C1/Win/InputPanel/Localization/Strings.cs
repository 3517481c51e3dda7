namespace C1.Win.InputPanel.Localization
{
	/// <summary>
	/// Texts that the library shows at run time: error messages and the initial texts of new items.
	/// </summary>
	internal static class Strings
	{
		/// <summary>
		/// Message of the exception thrown when a document given to Load has no inputPanel root.
		/// </summary>
		public const string NoInputPanelInXML = "The XML document does not contain an inputPanel element.";

		/// <summary>
		/// Default message shown when the text typed in a bound combo box matches no item; "{0}" is
		/// replaced with the typed text.
		/// </summary>
		public const string ValueOutOfScope = "'{0}' does not match any item in the list.";

		/// <summary>
		/// Message for a value outside the allowed range.
		/// </summary>
		public const string ValueOutOfBounds = "The value is out of bounds.";

		/// <summary>
		/// Default message shown when the position typed in a data navigator is not a valid record
		/// number; "{0}" is replaced with the typed text.
		/// </summary>
		public const string IncorrectPositionNumber = "'{0}' is not a valid position number.";

		/// <summary>
		/// Text of a new item.
		/// </summary>
		public const string DefaultItem = "Item";

		/// <summary>
		/// Text of an HTML label added in the designer.
		/// </summary>
		public const string HtmlLabel = "HTML Label";

		/// <summary>
		/// Text of a group header added in the designer.
		/// </summary>
		public const string Group = "Group";

		/// <summary>
		/// Caption of the editor of a combo box's items.
		/// </summary>
		public const string ComboBoxCollectionEditor = "Combo Box Items Editor";
	}
}
