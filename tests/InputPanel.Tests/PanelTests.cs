using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    public class PanelTests
    {
        internal static C1InputPanel CreatePanel(Form form)
        {
            return CreatePanel<C1InputPanel>(form);
        }

        /// <summary>
        /// A panel (or a test subclass that takes input as WinForms delivers it) created behind
        /// the licence check, filling the shown form.
        /// </summary>
        internal static T CreatePanel<T>(Form form) where T : C1InputPanel, new()
        {
            Licence.BeginBehindCheck();
            var panel = new T { Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            form.Show();
            return panel;
        }

        /// <summary>
        /// A panel that takes keys as WinForms hands them to the focused control (command key,
        /// then dialog key unless it is an input key, then KeyDown) and the pointer's moves and
        /// clicks with the pointer on the point.
        /// </summary>
        internal class TestPanel : C1InputPanel
        {
            internal void Key(Keys keyData)
            {
                var msg = new Message();
                if (ProcessCmdKey(ref msg, keyData) || (!IsInputKey(keyData) && ProcessDialogKey(keyData)))
                    return;
                OnKeyDown(new KeyEventArgs(keyData));
            }

            internal void Hover(Point p)
            {
                Cursor.Position = PointToScreen(p);
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
            }

            internal void ClickPoint(Point p)
            {
                Hover(p);
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
        }

        internal static Point Center(Rectangle r)
        {
            return new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
        }

        /// <summary>Lays the panel out and paints it once, as a shown form would.</summary>
        internal static void Settle(C1InputPanel panel)
        {
            panel.PerformLayout();
            Application.DoEvents();
            Paint(panel).Dispose();
        }

        /// <summary>
        /// The points of the view, scanned row by row, where an element that matches is shown.
        /// </summary>
        internal static List<Point> FindAll(XView view, Func<Element, bool> match)
        {
            var found = new List<Point>();
            var seen = new List<Element>();
            for (int y = 0; y < view.Height; y += 2)
                for (int x = 0; x < view.Width; x += 2)
                {
                    Element e = view.HitTest(new Point(x, y));
                    if (e != null && !seen.Contains(e) && match(e))
                    {
                        seen.Add(e);
                        found.Add(new Point(x + 2, y + 2));
                    }
                }
            return found;
        }

        /// <summary>The first point of the view where an element that matches is shown.</summary>
        internal static Point Find(XView view, Func<Element, bool> match)
        {
            var found = FindAll(view, match);
            Assert.NotEmpty(found);
            return found[0];
        }

        /// <summary>
        /// The calendar cell showing the day: the 42 days shown hold a day from 15 to 22 only
        /// once, in the month shown.
        /// </summary>
        internal static Func<Element, bool> DayCell(int day)
        {
            return e => e is ValueElement && Equals(((ValueElement)e).Value, day);
        }

        /// <summary>The control as it paints itself, in a bitmap of its size.</summary>
        internal static Bitmap Paint(Control control)
        {
            var bmp = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            return bmp;
        }

        [Fact]
        public void PanelLaysOutARowBreaksToTheNextAndPaintsIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var label = new InputLabel { Text = "Name:" };
                var box = new InputTextBox { Text = "Jane" };
                var button = new InputButton { Text = "OK" };
                panel.Items.Add(label);
                panel.Items.Add(box);
                panel.Items.Add(button);
                button.Break = BreakType.None;
                var next = new InputButton { Text = "Below" };
                box.Break = BreakType.Row;
                panel.Items.Add(next);
                panel.PerformLayout();
                Application.DoEvents();

                Rectangle l = panel.GetItemBounds(label), b = panel.GetItemBounds(box), n = panel.GetItemBounds(next);
                Assert.True(l.Width > 0 && b.Width > 0);
                Assert.True(l.Top < b.Bottom && b.Top < l.Bottom, l + " " + b);
                Assert.True(b.Left >= l.Right);
                Assert.True(n.Top >= b.Bottom);

                using (var bmp = Paint(panel))
                {
                    var back = bmp.GetPixel(panel.Width - 2, panel.Height - 2);
                    bool drawn = false;
                    for (int x = b.Left; x < b.Right && !drawn; x++)
                        for (int y = b.Top; y < b.Bottom && !drawn; y++)
                            drawn = bmp.GetPixel(x, y) != back;
                    Assert.True(drawn);
                }
            }
        }

        [Fact]
        public void ARemovedComponentLeavesThePanelAndTheLayout()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var first = new InputLabel { Text = "First" };
                var second = new InputLabel { Text = "Second" };
                panel.Items.Add(first);
                panel.Items.Add(second);
                panel.PerformLayout();
                int left = panel.GetItemBounds(second).Left;

                panel.Items.Remove(first);
                panel.PerformLayout();
                Application.DoEvents();

                Assert.Null(first.InputPanel);
                Assert.Same(panel, second.InputPanel);
                Assert.True(panel.GetItemBounds(second).Left < left);
            }
        }
    }
}
