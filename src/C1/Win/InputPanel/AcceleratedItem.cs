namespace C1.Win.InputPanel
{
	/// <summary>
	/// The base class of the components whose text carries a keyboard accelerator (the character
	/// after an ampersand). The panel's data binder gives such components accelerators that are
	/// unique on the form.
	/// </summary>
	public abstract class AcceleratedItem : InputComponent
	{
	}
}
