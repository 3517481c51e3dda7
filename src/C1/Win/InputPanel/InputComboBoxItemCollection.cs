namespace C1.Win.InputPanel
{
	/// <summary>
	/// The items of an <see cref="InputComboBox"/>: its options and the group headers between
	/// them. Their elements go into the combo box's drop-down list.
	/// </summary>
	public class InputComboBoxItemCollection : InputComponentCollection
	{
		/// <summary>
		/// Creates the item collection of a combo box.
		/// </summary>
		/// <param name="owner">The combo box that owns the items.</param>
		public InputComboBoxItemCollection(InputComboBox owner)
			: base(owner)
		{
		}
	}
}
