using System.ComponentModel;

namespace C1.Win.InputPanel.Localization
{
	/// <summary>
	/// Names the property grid category of a property or event, such as "Appearance" or "ToolTips".
	/// </summary>
	/// <remarks>
	/// A category given with a text shows that text; otherwise the standard category names are
	/// translated by <see cref="CategoryAttribute"/> itself and other names are shown as written.
	/// </remarks>
	internal sealed class C1CategoryAttribute : CategoryAttribute
	{
		private readonly string _text;

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CategoryAttribute"/> class.
		/// </summary>
		/// <param name="category">The name of the category.</param>
		public C1CategoryAttribute(string category)
			: base(category)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CategoryAttribute"/> class with the text
		/// shown for the category.
		/// </summary>
		/// <param name="category">The name of the category, for example "PropertyChanged".</param>
		/// <param name="text">The English text shown, for example "Property Changed".</param>
		public C1CategoryAttribute(string category, string text)
			: base(category)
		{
			_text = text;
		}

		/// <summary>
		/// Gets the text shown for the category.
		/// </summary>
		protected override string GetLocalizedString(string value)
		{
			return _text ?? base.GetLocalizedString(value);
		}
	}
}
