using System;
using System.ComponentModel;
using System.Globalization;

namespace C1.Win.InputPanel.Design
{
	/// <summary>
	/// Shows an object of any type as an expandable node in the property grid, with an empty
	/// value text instead of the type's full name.
	/// </summary>
	internal class GenericExpandableConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Converts the object to an empty string; other conversions are left to the base class.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value != null)
			{
				return string.Empty;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
