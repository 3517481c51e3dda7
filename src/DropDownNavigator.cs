/*
 * Shows a menu item's drop-down panel as a popup, sizes and places it within the screen working
 * area, and keeps one highlighted ("hot") entry among its visible, enabled buttons and menu items.
 * OnOpened builds the list of entries that can be navigated. The key handlers and the nested
 * view's mouse-move handler then move the highlight through SetHot, and NotifyDismissed clears it.
 * A shared static timestamp lets the view ignore mouse moves for 0.2 seconds after MarkActivity is
 * called.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using C1.Framework;
using C1.Win.InputPanel;


#region Activity

internal partial class DropDownNavigator : PopupFormBase
{

	/// <summary>
	/// UTC DateTime ticks of the last MarkActivity call. It is zero until the first call, so the
	/// view's mouse-move delay check passes from the start.
	/// </summary>
	private static long _lastPop;
	internal static long LastActivityTicks
	{
		get { return _lastPop; }
	}

	internal static void MarkActivity()
	{
		_lastPop = DateTime.UtcNow.Ticks;
	}

}

#endregion

#region DropDownNavigator

partial class DropDownNavigator
{

	List<XInputElement> _itemList = new List<XInputElement>();
	MenuItemElement _owner;

	/// <summary>
	/// When the owner shows a grip handle, BlocksDismissal is set, and OnKeyPress then handles
	/// Enter and Space differently.
	/// </summary>
	public DropDownNavigator(MenuItemElement owner)
		: base(owner)
	{
		_owner = owner;
		IsOpen = true;
		Activatable = true;
		IgnoresEnter = true;
		IgnoresEscape = true;
		if (owner.GripHandleVisible)
		{
			BlocksDismissal = true;
		}
		HasFrame = true;
	}

	internal MenuItemElement Owner2
	{
		get { return _owner; }
	}

	/// <summary>
	/// Lays out the scrollable panel first and reads its width and height back. It then trims the
	/// height to the owner's Index rows and places the popup beside or below the bounds, flipping
	/// or clamping it to fit the working area.
	/// </summary>
	protected override bool TryPositionCustom(ref int x, ref int y, ref int width, ref int height, Rectangle bounds)
	{
		ComboDropPanel poper = (ComboDropPanel)Owner.DropPanel;
		int cols = _owner.Index;
		ScrollablePanel sp = poper.ScrollablePanel;
		poper.ScrollStack.ScrollPosition = Point.Empty;
		sp.Width = -1;
		sp.Height = -1;
		poper.ColumnPanel.Width = -1;
		using (Graphics g = View.CreateGraphics())
		{
			sp.Layout(g);
		}
		width = sp.Width;
		height = sp.Height;
		// Example: Index 3 with five visible column elements of height 20 each. The loop drops
		// rows 4 and 3, so height falls by 40 and row ends at 3. Since 3 < 5, one scroll button
		// height is added back.
		if ((cols > 0) && (poper.ColumnElements.Count > 0))
		{
			List<int> tabHeights = new List<int>(poper.ColumnElements.Count);
			AddHeights(tabHeights, poper.ColumnElements);
			int row = tabHeights.Count;
			while (row > cols)
			{
				row--;
				height -= tabHeights[row];
			}
			if (row < tabHeights.Count)
			{
				height += poper.ScrollStack.ButtonSize;
			}
		}
		poper.ScrollStack.Size = new Size(width, height);
		int topOffset = 0;
		if (_owner.GripHandleVisible)
		{
			topOffset = poper.GripPanel.Height;
			poper.GripPanel.Width = sp.Width;
		}
		// The minimum height allows at most 72 pixels of content below the grip.
		poper.MinimumHeight = topOffset + Math.Min(height, 72);
		poper.ContentOffset = topOffset + sp.Height;
		height += topOffset;
		int extBorder = 0;
		// Adds 4 to each dimension for the frame or border image. The shrink steps below subtract
		// it again.
		if ((HasFrame) || (BorderImage != null))
		{
			extBorder = 4;
		}
		width += extBorder;
		height += extBorder;
		Rectangle boundRect = bounds;
		Rectangle workRect = Screen.FromRectangle(boundRect).WorkingArea;
		bool needVScroll = false;
		// Tries the right side of the bounds, then the left side, then aligns to the working
		// area's right edge. Vertically it shifts up, and if even that overflows the top, it pins
		// to the top and shrinks the scroll stack.
		if (Owner.IsOutside)
		{
			x = boundRect.Right + 1;
			if (x + width > workRect.Right)
			{
				x = boundRect.Left - width - 1;
				if (x < workRect.Left)
				{
					x = workRect.Right - width;
				}
			}
			y = boundRect.Top;
			if (y + height > workRect.Bottom)
			{
				y = workRect.Bottom - height;
				if (y >= workRect.Top)
				{
					needVScroll = true;
				}
				else
				{
					y = workRect.Top;
					height = workRect.Bottom - y;
					poper.ScrollStack.Height = height - topOffset - extBorder;
				}
			}
		}
		else
		{
			// Tries below the bounds and widens a narrower popup to the bounds width. If the popup
			// does not fit below, it tries above. Otherwise it uses whichever side has more room
			// and shrinks the scroll stack to that space.
			x = boundRect.X;
			if (x + width > workRect.Right)
			{
				x = workRect.Right - width;
			}
			else if (width < boundRect.Width)
			{
				if (x >= workRect.Left)
				{
					width = boundRect.Width;
					int wt = width - extBorder;
					poper.ScrollStack.Width = wt;
					sp.Width = wt;
					poper.ColumnPanel.Width = wt;
				}
			}
			y = boundRect.Bottom;
			if (y + height > workRect.Bottom)
			{
				y = boundRect.Top - height;
				if (y >= workRect.Top)
				{
					needVScroll = true;
				}
				else
				{
					if (workRect.Bottom - boundRect.Bottom > boundRect.Top - workRect.Top)
					{
						y = boundRect.Bottom;
						height = workRect.Bottom - y;
					}
					else
					{
						y = workRect.Top;
						height = boundRect.Top - y;
						needVScroll = true;
					}
					poper.ScrollStack.Height = height - topOffset - extBorder;
				}
			}
		}
		if (x < workRect.Left)
		{
			x = workRect.Left;
		}
		poper.IsTopGrip = needVScroll;
		return true;
	}

	/// <summary>
	/// Only visible elements are counted, so list positions follow visible rows, not the element
	/// list.
	/// </summary>
	private void AddHeights(List<int> ints, ElementList els)
	{
		for (int i = 0; i < els.Count; i++)
		{
			Element el = els[i];
			if (el.Visible)
			{
				ints.Add(el.Height);
			}
		}
	}

	/// <summary>
	/// Returns null for any type other than the three handled here.
	/// </summary>
	private InputComponentPanel GetItemElement(XInputElement el)
	{
		InputComponentPanel ie = null;
		if (el is ButtonItem)
		{
			ie = ((ButtonItem)el).InnerPanel;
		}
		else if (el is SplitButtonElement)
		{
			ie = ((SplitButtonElement)el).DropDownElement;
		}
		else if (el is MenuItemElement)
		{
			ie = ((InputElementBase)(MenuItemElement)el).DropDownElement;
		}
		return ie;
	}

	XInputElement _activeItem;

	/// <summary>
	/// With focus, a repeated call for the current item does nothing. The previous item loses its
	/// highlight unless it has its own drop-down open. SetHot(null, true) therefore clears the
	/// highlight and only resets the last-hot element.
	/// </summary>
	internal void SetHot(XInputElement item, bool focus)
	{
		if (focus)
		{
			if (item == _activeItem)
			{
				return;
			}
			if (_activeItem != null)
			{
				if (!(_activeItem is InputElementBase) || !((InputElementBase)_activeItem).IsDroppedDown)
				{
					SetHot(_activeItem, false);
				}
			}
		}
		if (item != null)
		{
			Element cp = GetItemElement(item);
			// IsUpdating is saved and restored rather than cleared, so a caller that already set
			// it keeps it.
			bool save = IsUpdating;
			IsUpdating = true;
			if (focus)
			{
				cp.IsHot = true;
				_activeItem = item;
				ComboDropPanel po = (ComboDropPanel)Owner.DropPanel;
				po.ScrollablePanel.ScrollIntoView(item);
				po.ScrollStack.SetActiveElement(item);
			}
			else
			{
				cp.IsPressed = false;
				cp.IsHot = false;
				if (item == _activeItem)
				{
					_activeItem = null;
				}
			}
			IsUpdating = save;
		}
		else
		{
			XInputElement.SetLastHot(null);
		}
	}

	internal override XView CreateView()
	{
		return new NavigatorView(this);
	}


	/// <summary>
	/// Rebuilds the entry list in menu order, keeping only visible, enabled buttons and menu items.
	/// It then clears any highlight.
	/// </summary>
	protected override void OnOpened()
	{
		base.OnOpened();
		_itemList.Clear();
		InputComponentCollection inputs = _owner.Menu.Items;
		for (int i = 0; i < inputs.Count; i++)
		{
			XInputElement xe = inputs[i].XInputElement;
			if ((xe.Visible) && (xe.Enabled))
			{
				if ((xe is ButtonItem) || (xe is MenuItemElement))
				{
					_itemList.Add(xe);
				}
			}
		}
		SetHot(null, true);
	}

	protected override void NotifyDismissed()
	{
		base.NotifyDismissed();
		SetHot(null, true);
		_itemList.Clear();
	}

	/// <summary>
	/// Alt+Up closes the popup only when the owner is not a menu item. Right and Left return
	/// without marking the key handled unless they acted. Every other listed key is marked handled.
	/// </summary>
	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		if ((e.Modifiers == Keys.Alt) && (e.KeyCode == Keys.Up) && (!_owner.IsMenuItem) && (!e.Handled))
		{
			e.Handled = true;
			CloseSelf();
			return;
		}
		if ((!e.Handled) && (e.Modifiers == Keys.None))
		{
			switch (e.KeyCode)
			{
				case Keys.Up:
					MoveFocusUp();
					break;
				case Keys.Down:
					MoveFocusDown();
					break;
				case Keys.PageUp:
					MoveFocusPageUp();
					break;
				case Keys.PageDown:
					MoveFocusPageDown();
					break;
				case Keys.Home:
					SelectFirst();
					break;
				case Keys.End:
					MoveFocusEnd();
					break;
				case Keys.F4:
					CloseAll();
					break;
				case Keys.Right:
					if (_activeItem is MenuItemElement)
					{
						((InputElementBase)(MenuItemElement)_activeItem).DropDownElement.ExecuteAction();
						e.Handled = true;
					}
					return;
				case Keys.Left:
					if (_owner.IsMenuItem)
					{
						Cancel();
						e.Handled = true;
					}
					return;
				default:
					return;
			}
			e.Handled = true;
		}
	}

	/// <summary>
	/// With a grip, Enter closes every popup and Space runs the highlighted entry. Without a grip,
	/// Enter runs the highlighted entry and Space is left unhandled.
	/// </summary>
	protected override void OnKeyPress(KeyPressEventArgs e)
	{
		base.OnKeyPress(e);
		if (e.Handled)
		{
			return;
		}
		switch (e.KeyChar)
		{
			case (char)Keys.Return:
				// Enter
				if (BlocksDismissal)
				{
					CloseAll();
				}
				else if (_activeItem != null)
				{
					GetItemElement(_activeItem).ExecuteAction();
				}
				break;
			case (char)Keys.Escape:
				Cancel();
				break;
			case (char)Keys.Space:
				if (BlocksDismissal)
				{
					if (_activeItem != null)
					{
						GetItemElement(_activeItem).ExecuteAction();
					}
					break;
				}
				return;
			default:
				return;
		}
		e.Handled = true;
	}

	/// <summary>
	/// The ClosingByKeyboard flag is set only for the duration of the close.
	/// </summary>
	private void Cancel()
	{
		_owner.ClosingByKeyboard = true;
		((InputElementBase)_owner).IsDroppedDown = false;
		_owner.ClosingByKeyboard = false;
	}

	/// <summary>
	/// Starts at the first entry when nothing is highlighted or the highlight is not in the list,
	/// and wraps from the first entry to the last.
	/// </summary>
	private void MoveFocusUp()
	{
		if (_itemList.Count > 0)
		{
			int i = 0;
			if (_activeItem != null)
			{
				i = _itemList.IndexOf(_activeItem);
				if (i > 0)
				{
					i--;
				}
				else if (i == 0)
				{
					i = _itemList.Count - 1;
				}
				else
				{
					i = 0;
				}
			}
			SetHot(_itemList[i], true);
			// Resets the last-hot element after a keyboard move.
			XInputElement.SetLastHot(null);
		}
	}

	/// <summary>
	/// Wraps from the last entry to the first. A highlight that is not in the list restarts at
	/// index 0.
	/// </summary>
	private void MoveFocusDown()
	{
		if (_itemList.Count > 0)
		{
			int i = 0;
			if (_activeItem != null)
			{
				i = _itemList.IndexOf(_activeItem);
				if ((i >= 0) && (i < _itemList.Count - 1))
				{
					i++;
				}
				else
				{
					i = 0;
				}
			}
			SetHot(_itemList[i], true);
			XInputElement.SetLastHot(null);
		}
	}

	/// <summary>
	/// Steps back by Index and clamps at 0, but from the first entry it wraps to the last. It does
	/// nothing when Index is 0.
	/// </summary>
	private void MoveFocusPageUp()
	{
		if ((_itemList.Count > 0) && (_owner.Index > 0))
		{
			int i = 0;
			if (_activeItem != null)
			{
				i = _itemList.IndexOf(_activeItem);
				if (i > 0)
				{
					i -= _owner.Index;
					if (i < 0)
					{
						i = 0;
					}
				}
				else if (i == 0)
				{
					i = _itemList.Count - 1;
				}
				else
				{
					i = 0;
				}
			}
			SetHot(_itemList[i], true);
			XInputElement.SetLastHot(null);
		}
	}

	/// <summary>
	/// Example: with 10 entries, Index 4 and the highlight at 7, the sum 11 clamps to 9. There is
	/// no wrap.
	/// </summary>
	private void MoveFocusPageDown()
	{
		if ((_itemList.Count > 0) && (_owner.Index > 0))
		{
			int i = 0;
			if (_activeItem != null)
			{
				i = _itemList.IndexOf(_activeItem);
				if (i >= 0)
				{
					i += _owner.Index;
					if (i >= _itemList.Count)
					{
						i = _itemList.Count - 1;
					}
				}
				else
				{
					i = 0;
				}
			}
			SetHot(_itemList[i], true);
			XInputElement.SetLastHot(null);
		}
	}

	internal void SelectFirst()
	{
		if (_itemList.Count > 0)
		{
			SetHot(_itemList[0], true);
			XInputElement.SetLastHot(null);
		}
	}

	private void MoveFocusEnd()
	{
		if (_itemList.Count > 0)
		{
			SetHot(_itemList[_itemList.Count - 1], true);
			XInputElement.SetLastHot(null);
		}
	}

	/// <summary>
	/// A view that feeds mouse hover into the navigator's highlight and drops mouse capture after a
	/// press.
	/// </summary>
	private class NavigatorView : XView
	{
		private DropDownNavigator _navigator;

		internal NavigatorView(DropDownNavigator navigator)
		{
			_navigator = navigator;
		}

		/// <summary>
		/// Capture is released unless the popup is being positioned or a group header holds it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!IsDisposed)
			{
				base.OnMouseDown(e);
				if ((!_navigator.IsPositioning) && !(CapturedElement is GroupHeaderElement))
				{
					CapturedElement = null;
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!IsDisposed)
			{
				base.OnMouseUp(e);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (IsDisposed)
			{
				return;
			}
			if (_navigator.IsPositioning)
			{
				base.OnMouseMove(e);
				return;
			}
			// 2,000,000 ticks is 0.2 seconds. Moves inside that window after MarkActivity are not
			// passed to the base handler at all.
			if (DateTime.UtcNow.Ticks > DropDownNavigator.LastActivityTicks + 2000000L)
			{
				// IsUpdating is set around the base hover handling and then forced false.
				_navigator.IsUpdating = true;
				base.OnMouseMove(e);
				_navigator.IsUpdating = false;
				Element hovered = HoveredElement;
				XInputElement item = null;
				// Maps the hovered part back to its owning input element. Anything else clears the
				// highlight.
				if (hovered is InputEditorButton)
				{
					item = ((InputEditorButton)hovered).Editor;
				}
				else if (hovered is MenuItemAdapter)
				{
					item = ((MenuItemAdapter)hovered).Element;
				}
				else if (hovered is MainButtonPanel)
				{
					item = ((MainButtonPanel)hovered).Owner;
				}
				if (item != null)
				{
					_navigator.SetHot(item, true);
					XInputElement.SetLastHot(item);
					return;
				}
				_navigator.SetHot(null, true);
			}
		}
	}

}

#endregion
