using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace C1.Util.Win
{
	/// <summary>
	/// The few window functions the library calls, done with the managed members of WinForms, so
	/// they work where there is no user32.dll (Mono). Handles are those of WinForms controls.
	/// </summary>
	internal static class Win32
	{
		private const int WM_SETREDRAW = 0x000B;
		private const int WM_NCACTIVATE = 0x0086;

		// Controls whose redrawing is turned off by WM_SETREDRAW, so that turning it on again only
		// resumes what was suspended.
		private static readonly ConditionalWeakTable<Control, object> redrawOff = new ConditionalWeakTable<Control, object>();

		/// <summary>
		/// A point in screen coordinates.
		/// </summary>
		internal struct POINT
		{
			public int x;
			public int y;

			public POINT(Point pt)
			{
				this.x = pt.X;
				this.y = pt.Y;
			}
		}

		/// <summary>
		/// Gets the parent window of a window, or IntPtr.Zero for a top-level window.
		/// </summary>
		public static IntPtr GetParent(IntPtr hWnd)
		{
			Control control = Control.FromHandle(hWnd);
			if (control != null)
			{
				Control parent = control.Parent;
				return parent != null && parent.IsHandleCreated ? parent.Handle : IntPtr.Zero;
			}
			// A window that is not a control itself, such as the edit part of a combo box, has the
			// control that owns it as its parent.
			control = Control.FromChildHandle(hWnd);
			return control != null ? control.Handle : IntPtr.Zero;
		}

		/// <summary>
		/// Gets the innermost visible window at a point of the screen, or IntPtr.Zero.
		/// </summary>
		/// <remarks>
		/// Top-most forms are searched first, then the others from the last opened, which are above
		/// the ones that own them.
		/// </remarks>
		public static IntPtr WindowFromPoint(POINT pt)
		{
			Point point = new Point(pt.x, pt.y);
			FormCollection forms = Application.OpenForms;
			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = forms.Count - 1; i >= 0; i--)
				{
					Form form = forms[i];
					if (form.TopMost == (pass == 0) && form.Visible && !form.IsDisposed
						&& form.IsHandleCreated && form.Bounds.Contains(point))
					{
						Control control = form;
						Control child;
						while ((child = control.GetChildAtPoint(control.PointToClient(point), GetChildAtPointSkip.Invisible)) != null)
						{
							control = child;
						}
						return control.Handle;
					}
				}
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Releases the mouse capture from whichever control of the application holds it.
		/// </summary>
		public static void ReleaseCapture()
		{
			foreach (Form form in Application.OpenForms)
			{
				ReleaseCapture(form);
			}
		}

		private static void ReleaseCapture(Control control)
		{
			if (control.Capture)
			{
				control.Capture = false;
			}
			foreach (Control child in control.Controls)
			{
				ReleaseCapture(child);
			}
		}

		/// <summary>
		/// Does the work of the messages the library sends: WM_SETREDRAW (wParam 0 suspends the
		/// control's layout until a nonzero wParam resumes it) and WM_NCACTIVATE (a nonzero
		/// wParam shows the form active). Other messages and unknown windows are ignored.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
			{
				return IntPtr.Zero;
			}
			switch (msg)
			{
				case WM_SETREDRAW:
					object off;
					if (wParam == IntPtr.Zero)
					{
						if (!redrawOff.TryGetValue(control, out off))
						{
							redrawOff.Add(control, null);
							control.SuspendLayout();
						}
					}
					else if (redrawOff.TryGetValue(control, out off))
					{
						redrawOff.Remove(control);
						control.ResumeLayout();
					}
					break;
				case WM_NCACTIVATE:
					Form form = control as Form;
					if (form != null && wParam != IntPtr.Zero && form.Visible)
					{
						form.Activate();
					}
					break;
			}
			return IntPtr.Zero;
		}
	}
}
