using System;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Selects which groups of the attributes that all components share are read and written by
	/// the shared part of a component's Load and Save. The layout attributes (break, size, spans,
	/// alignment) are always handled; each flag adds one group, and a component passes the same
	/// flags to both so that what it writes it reads back.
	/// </summary>
	[Flags]
	public enum SerializationFlags
	{
		/// <summary>
		/// The text, the value a component keeps in step with its element, its data field or its
		/// hosted control.
		/// </summary>
		Synchronizable = 0x01,

		/// <summary>
		/// Whether the component is enabled.
		/// </summary>
		Enabled = 0x02,

		/// <summary>
		/// The component's own fore color, when it differs from the panel's style.
		/// </summary>
		AccentColor = 0x04,

		/// <summary>
		/// The settings made in the designer besides layout: font, tooltip text and tab stop.
		/// </summary>
		WriteOnDesigner = 0x08,

		/// <summary>
		/// The state a program changes at run time: visibility.
		/// </summary>
		WriteOnRuntime = 0x10,

		/// <summary>
		/// The shared attributes of an <see cref="InputMaskedTextBox"/>: every group.
		/// </summary>
		InputMaskedTextBox = Synchronizable | Enabled | AccentColor | WriteOnDesigner | WriteOnRuntime,

		/// <summary>
		/// The shared attributes of an <see cref="InputComboBox"/>: every group.
		/// </summary>
		InputComboBox = Synchronizable | Enabled | AccentColor | WriteOnDesigner | WriteOnRuntime,
	}
}
