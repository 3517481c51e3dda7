namespace C1.Win.InputPanel
{
	/// <summary>
	/// The base class of the components whose element opens a drop-down list of items, such as
	/// <see cref="InputComboBox"/>.
	/// </summary>
	public abstract class InputDropDown : InputComponent
	{
	}
}
