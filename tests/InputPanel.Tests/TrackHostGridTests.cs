using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// The track bar by mouse and keys, a hosted WinForms control, and the grid and flow layout
    /// panels, driven through the panel as WinForms drives it.
    /// </summary>
    public class TrackHostGridTests
    {
        /// <summary>
        /// A panel that takes mouse and key input as WinForms delivers it.
        /// </summary>
        private sealed class TestPanel : C1InputPanel
        {
            internal void Down(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            internal void Drag(Point p)
            {
                // The left button is held, so the move counts as a drag rather than a hover.
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
            }

            internal void Up(Point p)
            {
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            internal void Wheel(int delta)
            {
                // 120 is one standard wheel notch; the wheel test expects one notch to move the
                // value by one step.
                OnMouseWheel(new HandledMouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
            }

            /// <summary>
            /// As WinForms routes a key down: an input key goes to OnKeyDown, any other to
            /// ProcessDialogKey first.
            /// </summary>
            internal void Key(Keys key)
            {
                // An input key goes straight to OnKeyDown. Any other key reaches OnKeyDown only
                // when ProcessDialogKey returns false, so a key the panel takes as a dialog key,
                // such as Tab, never reaches the item.
                if (IsInputKey(key) || !ProcessDialogKey(key))
                    OnKeyDown(new KeyEventArgs(key));
            }
        }

        /// <summary>
        /// A text box that passes Tab on as WinForms does when it has the focus.
        /// </summary>
        private sealed class TabBox : TextBox
        {
            internal bool Tab()
            {
                // Returns whether the Tab was handled along the parent chain; the test expects the
                // panel to take it and move focus to the next item.
                return ProcessDialogKey(Keys.Tab);
            }
        }

        private static TestPanel CreatePanel(Form form)
        {
            return PanelTests.CreatePanel<TestPanel>(form);
        }

        private static InputTrackBar AddTrackBar(TestPanel panel, int value)
        {
            var track = new InputTrackBar { MinimumValue = 0, MaximumValue = 10, Value = value };
            panel.Items.Add(track);
            PanelTests.Settle(panel);
            return track;
        }

        [Fact]
        public void KeysMoveTheTrackBarByItsStepWithinItsRange()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                // Step 2 from 4: Right gives 6, Left twice gives 2, PageUp (five steps) gives 12,
                // End gives 20. Right at the maximum stays at 20 and raises no event, and Home
                // gives 0. That is six changes.
                var track = new InputTrackBar { MinimumValue = 0, MaximumValue = 20, StepFrequency = 2, Value = 4 };
                panel.Items.Add(track);
                PanelTests.Settle(panel);
                int changes = 0;
                track.ValueChanged += (s, e) => changes++;
                // Focus must succeed, or the keys go elsewhere.
                Assert.True(track.Focus());

                panel.Key(Keys.Right);
                Assert.Equal(6, track.Value);
                panel.Key(Keys.Left);
                panel.Key(Keys.Left);
                Assert.Equal(2, track.Value);
                panel.Key(Keys.PageUp);
                Assert.Equal(12, track.Value);
                panel.Key(Keys.End);
                Assert.Equal(20, track.Value);
                panel.Key(Keys.Right);
                Assert.Equal(20, track.Value);
                panel.Key(Keys.Home);
                Assert.Equal(0, track.Value);
                Assert.Equal(6, changes);
            }
        }

        [Fact]
        public void AClickOnTheTrackMovesTheValueAndTheThumbThere()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var track = AddTrackBar(panel, 0);
                int changes = 0;
                track.ValueChanged += (s, e) => changes++;

                // With the range 0..10, the middle of the bar maps to 5, and one press and release
                // raises ValueChanged once.
                Point middle = PanelTests.Center(panel.GetItemBounds(track));
                panel.Down(middle);
                panel.Up(middle);
                Assert.Equal(5, track.Value);
                Assert.Equal(1, changes);

                // Laid out again so the thumb's bounds show the new value. A tolerance of 2 pixels
                // allows for rounding a value to a pixel.
                PanelTests.Settle(panel);
                Rectangle thumb = panel.GetItemBounds(track, InputElementType.ContentElement);
                Assert.True(Math.Abs(PanelTests.Center(thumb).X - middle.X) <= 2, thumb + " " + middle);
            }
        }

        [Fact]
        public void DraggingTheThumbCarriesTheValue()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var track = AddTrackBar(panel, 0);
                int changes = 0;
                track.ValueChanged += (s, e) => changes++;
                Rectangle bar = panel.GetItemBounds(track);
                // At value 0 the thumb sits at the left end. Dragging it to the bar's centre gives
                // 5 and dragging it back gives 0. The release changes nothing, so there are only
                // two events.
                Point grip = PanelTests.Center(panel.GetItemBounds(track, InputElementType.ContentElement));

                panel.Down(grip);
                panel.Drag(new Point(PanelTests.Center(bar).X, grip.Y));
                Assert.Equal(5, track.Value);
                panel.Drag(grip);
                panel.Up(grip);
                Assert.Equal(0, track.Value);
                Assert.Equal(2, changes);
            }
        }

        [Fact]
        public void TheWheelStepsTheFocusedTrackBar()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var track = AddTrackBar(panel, 5);
                Assert.True(track.Focus());

                panel.Wheel(120);
                Assert.Equal(6, track.Value);
                panel.Wheel(-120);
                panel.Wheel(-120);
                Assert.Equal(4, track.Value);
            }
        }

        [Fact]
        public void AVerticalTrackBarHasItsMaximumAtTheTop()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var track = new InputTrackBar { Orientation = Orientation.Vertical, Value = 0 };
                panel.Items.Add(track);
                PanelTests.Settle(panel);
                Rectangle bar = panel.GetItemBounds(track);
                Assert.True(bar.Height > bar.Width, bar.ToString());
                Assert.True(PanelTests.Center(panel.GetItemBounds(track, InputElementType.ContentElement)).Y > PanelTests.Center(bar).Y);

                var nearTop = new Point(PanelTests.Center(bar).X, bar.Top + bar.Height / 4);
                panel.Down(nearTop);
                panel.Up(nearTop);
                Assert.True(track.Value >= 7, track.Value.ToString());
                PanelTests.Settle(panel);
                Assert.True(PanelTests.Center(panel.GetItemBounds(track, InputElementType.ContentElement)).Y < PanelTests.Center(bar).Y);

                // Turned horizontal, it is as thin as one made horizontal.
                var plain = new InputTrackBar();
                panel.Items.Add(plain);
                track.Orientation = Orientation.Horizontal;
                PanelTests.Settle(panel);
                // Switching back to horizontal must recompute the size rather than keep the
                // vertical one.
                Assert.Equal(panel.GetItemBounds(plain).Size, panel.GetItemBounds(track).Size);
            }
        }

        [Fact]
        public void TicksArePaintedAtTheTickFrequency()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var track = AddTrackBar(panel, 10);
                // Thumb centre at value 10, read before the value is set to 0 for the left end.
                int right = PanelTests.Center(panel.GetItemBounds(track, InputElementType.ContentElement)).X;
                track.Value = 0;
                PanelTests.Settle(panel);
                Rectangle thumb = panel.GetItemBounds(track, InputElementType.ContentElement);
                int left = PanelTests.Center(thumb).X;

                using (var bmp = PanelTests.Paint(panel))
                {
                    // The bottom-right corner is taken as bare background, outside any item.
                    Color back = bmp.GetPixel(panel.Width - 2, panel.Height - 2);
                    // Counts the non-background pixels over the thumb's rows in column x and its
                    // two neighbours, keeping the highest count, so a one-pixel tick is still
                    // found if rounding shifts it.
                    Func<int, int> marks = x =>
                    {
                        int most = 0;
                        for (int dx = -1; dx <= 1; dx++)
                        {
                            int n = 0;
                            for (int y = thumb.Top; y < thumb.Bottom; y++)
                                if (bmp.GetPixel(x + dx, y) != back)
                                    n++;
                            most = Math.Max(most, n);
                        }
                        return most;
                    };
                    // TickFrequency 5 over 0..10: a tick at 5 crosses the track line; none at 2.
                    Assert.True(marks((left + right) / 2) >= 3);
                    Assert.True(marks(left + (right - left) / 5) <= 1);
                }
            }
        }

        [Fact]
        public void AHostedControlSitsAtItsComponentsBoundsAndFollowsARelayout()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var label = new InputLabel { Text = "Progress:" };
                var bar = new ProgressBar { Value = 40 };
                var host = new InputControlHost(bar) { Width = 120, Height = 20 };
                panel.Items.Add(label);
                panel.Items.Add(host);
                PanelTests.Settle(panel);

                // The hosted control sits inside a container that is the panel's child. The
                // container takes the host's content bounds and the control fills its client area.
                Assert.Same(panel, bar.Parent.Parent);
                Assert.Equal(panel.GetItemBounds(host, InputElementType.ContentElement), bar.Parent.Bounds);
                Assert.Equal(bar.Parent.ClientSize, bar.Size);
                int left = bar.Parent.Left;

                // A longer caption pushes the host right, and the container must follow it after
                // the relayout.
                label.Text = "A much longer caption:";
                PanelTests.Settle(panel);
                Assert.True(bar.Parent.Left > left);
                Assert.Equal(panel.GetItemBounds(host, InputElementType.ContentElement), bar.Parent.Bounds);
            }
        }

        [Fact]
        public void TabMovesFocusIntoAndOutOfAHostedControl()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var first = new InputButton { Text = "First" };
                var box = new TabBox();
                var host = new InputControlHost(box);
                var last = new InputButton { Text = "Last" };
                panel.Items.Add(first);
                panel.Items.Add(host);
                panel.Items.Add(last);
                PanelTests.Settle(panel);
                int entered = 0;
                host.GotFocus += (s, e) => entered++;
                Assert.True(first.Focus());

                // Tab from the first button focuses the text box itself, while the panel reports
                // the host as focused and the host raises GotFocus once.
                panel.Key(Keys.Tab);
                Assert.True(box.Focused);
                Assert.Same(host, panel.FocusedComponent);
                Assert.Equal(1, entered);

                Assert.True(box.Tab());
                Assert.False(box.Focused);
                Assert.Same(last, panel.FocusedComponent);
            }
        }

        [Fact]
        public void AGridPanelPlacesItsItemsInTheirCells()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var grid = new InputGridPanel();
                // Two 100-pixel columns and two 30-pixel rows: b is at +100 in row 0, and the
                // spanning button is at +30 in row 1, 200 wide.
                grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Absolute, 100));
                grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Absolute, 100));
                grid.RowDefinitions.Add(new RowDefinition(SizeType.Absolute, 30));
                grid.RowDefinitions.Add(new RowDefinition(SizeType.Absolute, 30));
                var a = new InputLabel { Text = "A" };
                var b = new InputLabel { Text = "B", ColumnIndex = 1 };
                var wide = new InputButton { Text = "Wide", RowIndex = 1, ColumnSpan = 2 };
                grid.Items.Add(a);
                grid.Items.Add(b);
                grid.Items.Add(wide);
                panel.Items.Add(grid);
                PanelTests.Settle(panel);

                Rectangle ra = panel.GetItemBounds(a), rb = panel.GetItemBounds(b), rw = panel.GetItemBounds(wide);
                Assert.Equal(new Rectangle(ra.Left + 100, ra.Top, 100, 30), rb);
                Assert.Equal(new Rectangle(ra.Left, ra.Top + 30, 200, 30), rw);
            }
        }

        [Fact]
        public void AGridsAutoColumnKeepsItsWidthWhenACellSpanningItNarrowsAndWidens()
        {
            using (var form = new Form { Width = 700, Height = 300 })
            {
                var panel = CreatePanel(form);
                var grid = new InputGridPanel();
                // The auto column takes the label's width and the percent column takes the rest.
                // The button spanning both columns must not widen or narrow the auto column as the
                // form goes to 300 and then 700.
                grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.AutoSize, 0));
                grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Percent, 100));
                grid.RowDefinitions.Add(new RowDefinition(SizeType.AutoSize, 0));
                grid.RowDefinitions.Add(new RowDefinition(SizeType.AutoSize, 0));
                var label = new InputLabel { Text = "City:" };
                var box = new InputTextBox { ColumnIndex = 1 };
                grid.Items.Add(label);
                grid.Items.Add(box);
                grid.Items.Add(new InputButton { Text = "Both", RowIndex = 1, ColumnSpan = 2 });
                panel.Items.Add(grid);
                PanelTests.Settle(panel);
                int offset = panel.GetItemBounds(box).Left - panel.GetItemBounds(label).Left;

                foreach (int width in new[] { 300, 700 })
                {
                    form.Width = width;
                    PanelTests.Settle(panel);
                    Assert.Equal(offset, panel.GetItemBounds(box).Left - panel.GetItemBounds(label).Left);
                }
            }
        }

        [Fact]
        public void AFlowPanelWrapsItsItemsWithItsSpacingInThePanelsWidth()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                // Three 80-wide buttons plus two 10-pixel gaps fit at 400. At 230 the third button
                // wraps to a new row, 6 pixels down, at the first button's left edge.
                var flow = new InputFlowPanel { ChildSpacing = new Size(10, 6) };
                var items = new InputButton[3];
                for (int i = 0; i < 3; i++)
                {
                    items[i] = new InputButton { Text = "B" + i, Width = 80 };
                    flow.Items.Add(items[i]);
                }
                panel.Items.Add(flow);
                var below = new InputLabel { Text = "Below" };
                panel.Items.Add(below);
                PanelTests.Settle(panel);

                Rectangle r0 = panel.GetItemBounds(items[0]), r1 = panel.GetItemBounds(items[1]), r2 = panel.GetItemBounds(items[2]);
                Assert.Equal(new Point(r0.Right + 10, r0.Top), r1.Location);
                Assert.Equal(new Point(r1.Right + 10, r0.Top), r2.Location);
                Assert.True(panel.GetItemBounds(flow).Right <= panel.ClientSize.Width);

                form.Width = 230;
                PanelTests.Settle(panel);
                r0 = panel.GetItemBounds(items[0]);
                r2 = panel.GetItemBounds(items[2]);
                Assert.Equal(new Point(r0.Left, r0.Bottom + 6), r2.Location);
                Rectangle f = panel.GetItemBounds(flow);
                // The flow panel grows to hold the wrapped row, and the label below moves down
                // under it.
                Assert.True(f.Right <= panel.ClientSize.Width && f.Bottom >= r2.Bottom, f + " " + r2);
                Assert.True(panel.GetItemBounds(below).Top >= r2.Bottom);
            }
        }

        [Fact]
        public void TrackBarValueRules()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                // Steps count from the minimum: 1, 4, 7, 10, 13, 16, 19. From 5, Right goes to 7;
                // from 6, Left goes to 4. PageDown from 4 is 4 - 15, stopped at 1. PageUp from 16
                // is 16 + 15, stopped at 20, not at the last step 19.
                var track = new InputTrackBar { MinimumValue = 1, MaximumValue = 20, StepFrequency = 3, Value = 5 };
                panel.Items.Add(track);
                PanelTests.Settle(panel);
                Assert.True(track.Focus());

                // Steps count from the minimum: a value between steps goes to the next or the
                // previous one.
                panel.Key(Keys.Right);
                Assert.Equal(7, track.Value);
                track.Value = 6;
                panel.Key(Keys.Left);
                Assert.Equal(4, track.Value);
                // Page Down goes five steps down, stopping at the minimum.
                panel.Key(Keys.PageDown);
                Assert.Equal(1, track.Value);
                // Page Up goes five steps up, stopping at the maximum.
                track.Value = 16;
                panel.Key(Keys.PageUp);
                Assert.Equal(20, track.Value);

                // A value outside the range and a step that is not positive are refused.
                Assert.Throws<ArgumentOutOfRangeException>(() => track.Value = 21);
                Assert.Throws<ArgumentOutOfRangeException>(() => track.Value = 0);
                Assert.Throws<ArgumentOutOfRangeException>(() => track.StepFrequency = 0);

                // A smaller maximum lowers the value; a larger minimum raises the maximum.
                track.MaximumValue = 10;
                Assert.Equal(10, track.Value);
                track.MinimumValue = 15;
                Assert.Equal(15, track.MaximumValue);
                Assert.Equal(15, track.Value);

                // A read-only panel ignores the keys.
                track.MaximumValue = 30;
                panel.ReadOnly = true;
                panel.Key(Keys.End);
                Assert.Equal(15, track.Value);
            }
        }

        [Fact]
        public void GridPlacementRules()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                // At width 300, the 100 absolute pixels leave 200: the 25% column gets 50 and the
                // 75% column gets 150. The span from column 1 therefore covers 200, and column 2
                // starts at +150.
                var grid = new InputGridPanel { Width = 300 };
                grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Absolute, 100));
                grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Percent, 25));
                grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Percent, 75));
                grid.RowDefinitions.Add(new RowDefinition(SizeType.Absolute, 30));
                grid.RowDefinitions.Add(new RowDefinition(SizeType.Absolute, 30));
                var a = new InputLabel { Text = "A" };
                // This label also lands on cell (0, 0), which a already holds, so it gets empty
                // bounds. Row 2 does not exist in a two-row grid.
                var taken = new InputLabel { Text = "Same cell" };
                var outside = new InputLabel { Text = "Outside", RowIndex = 2 };
                var spread = new InputLabel { Text = "Spread", ColumnIndex = 1, ColumnSpan = 5 };
                var box = new InputTextBox { RowIndex = 1, ColumnIndex = 2 };
                foreach (var item in new InputComponent[] { a, taken, outside, spread, box })
                    grid.Items.Add(item);
                panel.Items.Add(grid);
                PanelTests.Settle(panel);

                // Percent columns share what the others leave; a span stops at the grid's edge.
                Rectangle ra = panel.GetItemBounds(a), rs = panel.GetItemBounds(spread);
                Assert.Equal(new Rectangle(ra.Left + 100, ra.Top, 200, 30), rs);
                Assert.Equal(ra.Left + 150, panel.GetItemBounds(box).Left);
                // The first item on a cell wins; an item outside the grid is not shown.
                Assert.Equal(Rectangle.Empty, panel.GetItemBounds(taken));
                Assert.Equal(Rectangle.Empty, panel.GetItemBounds(outside));

                // An item moved to another cell is shown there.
                box.ColumnIndex = 1;
                PanelTests.Settle(panel);
                Assert.Equal(new Point(ra.Left + 100, ra.Top + 30), panel.GetItemBounds(box).Location);
            }
        }
    }
}
