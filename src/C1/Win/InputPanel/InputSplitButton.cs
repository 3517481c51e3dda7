using System.ComponentModel;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a split button in the InputPanel control: a button whose main part raises
	/// <see cref="InputComponent.Click"/> and whose arrow part opens the drop-down of its
	/// <see cref="InputMenu.Items"/>.
	/// </summary>
	[DefaultEvent("Click")]
	public class InputSplitButton : InputMenu
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InputSplitButton"/> class.
		/// </summary>
		public InputSplitButton()
		{
		}

		internal override void CreateInputElement()
		{
			XInputElement = new SplitButtonElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputSplitButton;
		}
	}
}
