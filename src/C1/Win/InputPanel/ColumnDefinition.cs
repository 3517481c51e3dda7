using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Defines the width of a column of an <see cref="InputGridPanel"/>: a fixed number of
	/// pixels (Absolute), the width of its content (AutoSize), or a percentage of the width that
	/// the other columns leave (Percent).
	/// </summary>
	public class ColumnDefinition
	{
		private SizeType _sizeType;
		private int _width;

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnDefinition"/> class sized to its
		/// content.
		/// </summary>
		public ColumnDefinition()
			: this(SizeType.AutoSize, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnDefinition"/> class.
		/// </summary>
		/// <param name="sizeType">How the column is sized.</param>
		/// <param name="width">The width in pixels (Absolute) or in percent (Percent).</param>
		public ColumnDefinition(SizeType sizeType, int width)
		{
			_sizeType = sizeType;
			_width = width;
		}

		/// <summary>
		/// Gets or sets how the column is sized.
		/// </summary>
		[DefaultValue(SizeType.AutoSize)]
		public SizeType SizeType
		{
			get { return _sizeType; }
			set
			{
				_sizeType = value;
				NotifyOwner();
			}
		}

		/// <summary>
		/// Gets or sets the width: pixels for Absolute, percent for Percent; AutoSize ignores it.
		/// </summary>
		[DefaultValue(0)]
		public int Width
		{
			get { return _width; }
			set
			{
				_width = value;
				NotifyOwner();
			}
		}

		/// <summary>
		/// The grid panel whose ColumnDefinitions hold this column, laid out again on a change.
		/// </summary>
		internal InputGridPanel Owner;

		private void NotifyOwner()
		{
			if (Owner != null)
			{
				Owner.OnItemsChanged();
			}
		}
	}
}
