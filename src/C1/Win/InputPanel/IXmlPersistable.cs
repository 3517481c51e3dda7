namespace C1.Win.InputPanel
{
	/// <summary>
	/// Marks a component that keeps its whole state in the XML written by the panel's Save, so
	/// that Load restores it without the designer's code.
	/// </summary>
	public interface IXmlPersistable
	{
	}
}
