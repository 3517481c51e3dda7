using System.ComponentModel;

namespace C1.Win.InputPanel.Localization
{
	/// <summary>
	/// Gives the description that the property grid shows for a type, property or event.
	/// </summary>
	internal sealed class C1DescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1DescriptionAttribute"/> class.
		/// </summary>
		/// <param name="key">The name of the description, "Type.Member" (for example
		/// "C1InputPanel.ToolTipLinkClicked"); it identifies the text and is not shown.</param>
		/// <param name="text">The English text of the description, which is shown.</param>
		public C1DescriptionAttribute(string key, string text)
			: base(text)
		{
		}
	}
}
