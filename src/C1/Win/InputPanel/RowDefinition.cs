using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Defines the height of a row of an <see cref="InputGridPanel"/>: a fixed number of
	/// pixels (Absolute), the height of its content (AutoSize), or a percentage of the height that
	/// the other rows leave (Percent).
	/// </summary>
	public class RowDefinition
	{
		private SizeType _sizeType;
		private int _height;

		/// <summary>
		/// Initializes a new instance of the <see cref="RowDefinition"/> class sized to its
		/// content.
		/// </summary>
		public RowDefinition()
			: this(SizeType.AutoSize, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RowDefinition"/> class.
		/// </summary>
		/// <param name="sizeType">How the row is sized.</param>
		/// <param name="height">The height in pixels (Absolute) or in percent (Percent).</param>
		public RowDefinition(SizeType sizeType, int height)
		{
			_sizeType = sizeType;
			_height = height;
		}

		/// <summary>
		/// Gets or sets how the row is sized.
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
		/// Gets or sets the height: pixels for Absolute, percent for Percent; AutoSize ignores it.
		/// </summary>
		[DefaultValue(0)]
		public int Height
		{
			get { return _height; }
			set
			{
				_height = value;
				NotifyOwner();
			}
		}

		/// <summary>
		/// The grid panel whose RowDefinitions hold this row, laid out again on a change.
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
