using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.InputPanel
{
	#region ToolTipLinkClickedEventArgs
	/// <summary>
	/// Provides data for the <see cref="C1InputPanel.ToolTipLinkClicked"/> event.
	/// </summary>
	public class ToolTipLinkClickedEventArgs : EventArgs
	{
		private MouseButtons _button;
		private string _hRef;
		private string _target;

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolTipLinkClickedEventArgs"/> class.
		/// </summary>
		/// <param name="button">The mouse button that clicked the link.</param>
		/// <param name="hRef">The href of the link.</param>
		/// <param name="target">The target of the link.</param>
		public ToolTipLinkClickedEventArgs(MouseButtons button, string hRef, string target)
		{
			_button = button;
			_hRef = hRef;
			_target = target;
		}

		/// <summary>
		/// Gets the mouse button that clicked the link.
		/// </summary>
		public MouseButtons Button
		{
			get { return _button; }
		}

		/// <summary>
		/// Gets the href of the link.
		/// </summary>
		public string HRef
		{
			get { return _hRef; }
		}

		/// <summary>
		/// Gets the target of the link.
		/// </summary>
		public string Target
		{
			get { return _target; }
		}
	}
	#endregion

	#region PrepareDateTimeFormatEventArgs
	/// <summary>
	/// Provides data for the events handled by <see cref="PrepareDateTimeFormatEventHandler"/>.
	/// </summary>
	public class PrepareDateTimeFormatEventArgs : EventArgs
	{
	}
	#endregion

	#region PrepareNumberFormatEventArgs
	/// <summary>
	/// Provides data for the events handled by <see cref="PrepareNumberFormatEventHandler"/>.
	/// </summary>
	public class PrepareNumberFormatEventArgs : EventArgs
	{
	}
	#endregion

	#region SpinButtonClickEventArgs
	/// <summary>
	/// Provides data for a click on a spin button of a date or time picker. Setting
	/// <see cref="HandledEventArgs.Handled"/> skips the picker's own step.
	/// </summary>
	public class SpinButtonClickEventArgs : HandledEventArgs
	{
		private int _direction;

		/// <summary>
		/// Initializes a new instance of the <see cref="SpinButtonClickEventArgs"/> class.
		/// </summary>
		/// <param name="direction">1 for the up button, -1 for the down button.</param>
		public SpinButtonClickEventArgs(int direction)
		{
			_direction = direction;
		}

		/// <summary>
		/// Gets the direction of the click: 1 for the up button, -1 for the down button.
		/// </summary>
		public int Direction
		{
			get { return _direction; }
		}
	}
	#endregion
}
