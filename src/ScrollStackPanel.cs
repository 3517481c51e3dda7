/*
 * Customizes scrolling and resizing for a drop-down. After each layout, ScrollStackPanel can shift
 * the scroll position so a pending element is not hidden when the scroll buttons first appear, and
 * it restores hot and pressed states on a scroll button still under the mouse. ResizeGripPanel
 * lets a left-button drag resize the popup: mouse down records the starting screen point and
 * heights, each move applies the clamped difference to the popup, the view and the scroll stack,
 * and mouse up ends the drag.
 */
#nullable disable
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// Defines the ScrollStackPanel.
/// </summary>
internal class ScrollStackPanel : ScrollableStackPanel
{
	//--------------------------------------------------------------
	// Constructor
	//--------------------------------------------------------------
	#region Constructor

	internal ScrollStackPanel(MenuItemElement owner)
	{
		_owner = owner;
	}

	#endregion

	//--------------------------------------------------------------
	// Overrides
	//--------------------------------------------------------------
	#region Overrides

	public override void Layout(Graphics g)
	{
		XView view = null;
		// A view exists only while the owner has a popup form; both adjustments below need it.
		if( _owner.PopupForm != null )
			view = _owner.PopupForm.View;
		
		// Both values are captured before base.Layout, which may show or hide the buttons.
		bool previousWasVisible = ButtonPrevious.Visible;
		bool buttonWasHot = (ButtonPrevious.IsHot || ButtonNext.IsHot);
		
		base.Layout(g);

		if (_scrollUpAdjustElem != null && view != null)
		{
			// Acts only when the buttons go from hidden to both shown. For example, with Height
			// 200 and ButtonSize 16 the gap is 168; a pending element 20 high fits, so the scroll
			// position's Y moves back by 16.
			if (!previousWasVisible && ButtonPrevious.Visible && ButtonNext.Visible)
			{
				int elementHeight = _scrollUpAdjustElem.Height;
				int spaceBetweenButtons = Height - ButtonSize * 2;
				if (elementHeight <= spaceBetweenButtons)
				{
					Point p = ScrollablePanel.ScrollPosition;
					p.Y -= ButtonSize;
					ScrollablePanel.ScrollPosition = p;
				}
			}
			// The pending element is used by one layout and then cleared, whether or not the shift
			// happened.
			_scrollUpAdjustElem = null;
		}

		if (buttonWasHot && view != null)
		{
			// The screen mouse position is converted into the view's client coordinates to match
			// GetBounds.
			Point mp = view.PointToClient(Control.MousePosition);
			VerifyHot(view, ButtonPrevious, mp);
			VerifyHot(view, ButtonNext, mp);
		}
	}

	#endregion

	//--------------------------------------------------------------
	// Implementation
	//--------------------------------------------------------------
	#region Implementation

	static void VerifyHot(XView view, RepeatButtonElement button, Point mp)
	{
		// Only sets hot and pressed; a button not under the mouse keeps whatever state the layout
		// left.
		if (button.Visible)
		{
			if (view.GetBounds(button).Contains(mp))
			{
				button.IsHot = true;
				button.IsPressed = true;
			}
		}
	}

	internal void SetPendingElement(Element e)
	{
		// Stored until the next Layout that has a view.
		_scrollUpAdjustElem = e;
	}

	#endregion

	//--------------------------------------------------------------
	// Fields
	//--------------------------------------------------------------
	#region Fields

	MenuItemElement _owner;
	Element _scrollUpAdjustElem;

	#endregion
}

/// <summary>
/// Defines the ResizeGripPanel.
/// </summary>
internal class ResizeGripPanel : RowPanel
{
	//--------------------------------------------------------------
	// Constructor
	//--------------------------------------------------------------
	#region Constructor

	internal ResizeGripPanel(ComboDropPanel owner)
	{
		_menuStack = owner;
		this.HitTestable = true;
	}

	#endregion

	//--------------------------------------------------------------
	// Overrides
	//--------------------------------------------------------------
	#region Overrides

	public override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);

		if (e.Button == MouseButtons.Left)
		{
			PopupFormBase panel = _menuStack.Host.PopupForm;
			XView view = _menuStack.HostControl as C1.Framework.XView;
			if (panel != null && view != null)
			{
				// The popup's clip region is removed while dragging and restored by UpdateRegion
				// on mouse up.
				panel.Region = null;

				// Start values are recorded in screen coordinates, so moving the popup during the
				// drag does not distort later differences.
				_startPosition = view.PointToScreen(e.Location);
				_startPanelY = panel.Top;
				_startPanelHeight = panel.Height;
				_startViewHeight = view.Height;
				_startStackHeight = _menuStack.ScrollStack.Height;

				panel.IsPositioning = true;
				_resizing = true;
			}
		}
	}

	public override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);

		if (e.Button == MouseButtons.Left)
		{
			PopupFormBase panel = _menuStack.Host.PopupForm;
			if (panel != null)
			{
				panel.IsPositioning = false;
				panel.UpdateRegion();
			}
			_resizing = false;
		}
	}

	public override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);

		if (_resizing)
		{
			PopupFormBase panel = _menuStack.Host.PopupForm;
			XView view = _menuStack.HostControl as C1.Framework.XView;
			if (panel != null && view != null)
			{
				Point p = view.PointToScreen(e.Location);
				int delta = p.Y - _startPosition.Y;

				if (_menuStack.IsTopGrip)
				{
					// With the grip on top, dragging down shrinks the panel and moves its top
					// edge. For example, a start view height of 300 and a minimum of 100 clamp a
					// 250-pixel downward drag to 200, leaving the view 100 high.
					if (_startViewHeight - delta < _menuStack.MinimumHeight)
						 delta = _startViewHeight - _menuStack.MinimumHeight;

					// With BoundsSpecified.Y | Height, the zero x and width arguments are ignored.
					panel.SetBounds(0, _startPanelY + delta, 0, _startPanelHeight - delta, BoundsSpecified.Y | BoundsSpecified.Height);
					view.Height = _startViewHeight - delta;
					_menuStack.ScrollStack.Height = _startStackHeight - delta;
				}
				else
				{
					// With the grip at the bottom, dragging up shrinks the panel. For a start
					// height of 300 and a minimum of 100, an upward drag of 250 is clamped to
					// -200.
					if (_startViewHeight + delta < _menuStack.MinimumHeight)
						 delta = _menuStack.MinimumHeight - _startViewHeight;

					panel.Height = _startPanelHeight + delta;
					view.Height = _startViewHeight + delta;
					_menuStack.ScrollStack.Height = _startStackHeight + delta;
				}
			}
		}
	}

	#endregion

	//--------------------------------------------------------------
	// Fields
	//--------------------------------------------------------------
	#region Fields

	ComboDropPanel _menuStack;
	Point _startPosition;
	int _startPanelY;
	int _startPanelHeight;
	int _startViewHeight;
	int _startStackHeight;
	bool _resizing;

	#endregion
}
