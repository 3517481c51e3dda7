using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// Each test builds a form with a panel, lays it out, then checks focus, hit testing,
    /// scrolling, painting or right-to-left mirroring through the panel's own input handlers.
    /// </summary>
    public class LayoutNavigationTests
    {
        /// <summary>A panel whose protected input handlers the tests call as WinForms would.</summary>
        private class TestPanel : PanelTests.TestPanel
        {
            internal bool Mnemonic(char c) { return ProcessMnemonic(c); }
            internal void Wheel(Point p, int delta)
            {
                // The real cursor is moved over p too, so the wheel input agrees with the event's
                // point whichever of the two the panel reads.
                Cursor.Position = PointToScreen(p);
                // A delta of 120 is one wheel notch; a negative delta scrolls down.
                // HandledMouseEventArgs lets the panel mark the wheel as used.
                OnMouseWheel(new HandledMouseEventArgs(MouseButtons.None, 0, p.X, p.Y, delta));
            }

            /// <summary>A key pressed and released, routed the way WinForms routes it.</summary>
            internal void Press(Keys keys)
            {
                // The message carries only the key code, with the modifiers masked off; Shift+Tab
                // becomes Tab here, while the modifiers stay in keys for the calls below.
                var m = Message.Create(Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
                // The order follows WinForms key preprocessing: command keys first, then dialog
                // keys unless IsInputKey claims the key. KeyDown and KeyUp run only when neither
                // step consumed it, so Tab reaches ProcessDialogKey unless the panel claims it as
                // input.
                if (ProcessCmdKey(ref m, keys) || (!IsInputKey(keys) && ProcessDialogKey(keys)))
                    return;
                var e = new KeyEventArgs(keys);
                OnKeyDown(e);
                // KeyUp gets a fresh args object, so a Handled flag set during KeyDown does not
                // carry over.
                OnKeyUp(new KeyEventArgs(keys));
            }
            internal void Click(Point p)
            {
                // ClickPoint runs first; then Click and MouseClick are raised with one args
                // object, in the order WinForms raises them.
                ClickPoint(p);
                var e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
                OnClick(e);
                OnMouseClick(e);
            }
            internal void Down(Point p)
            {
                // Hovering first puts the pointer over p before the press, as a real press follows
                // a move.
                Hover(p);
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }
            internal void DragTo(Point p)
            {
                // A move with the left button held and no click count is a drag during a press.
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
            }
            internal void DoubleClick(Point p)
            {
                // The first click completes fully. Then the second press arrives with a count of
                // 2, followed by DoubleClick, MouseDoubleClick and the release. Each call
                // therefore toggles a collapsible header exactly once.
                Click(p);
                var e = new MouseEventArgs(MouseButtons.Left, 2, p.X, p.Y, 0);
                OnMouseDown(e);
                OnDoubleClick(e);
                OnMouseDoubleClick(e);
                OnMouseUp(e);
            }
        }

        /// <summary>
        /// Panels come from the shared helper typed as TestPanel, so the tests reach the input
        /// handlers above.
        /// </summary>
        private static TestPanel Create(Form form)
        {
            return PanelTests.CreatePanel<TestPanel>(form);
        }

        [Fact]
        public void TabAndShiftTabMoveTheFocusedComponentThroughFocusableComponents()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var label = new InputLabel { Text = "Name:" };
                var first = new InputButton { Text = "First" };
                var second = new InputCheckBox { Text = "Second" };
                var third = new InputTextBox { Text = "Third" };
                panel.Items.Add(label);
                panel.Items.Add(first);
                panel.Items.Add(new InputSeparator());
                panel.Items.Add(second);
                panel.Items.Add(third);
                panel.PerformLayout();
                // Pending messages are pumped so the layout is in place before focus and hit tests
                // run.
                Application.DoEvents();

                first.Focus();
                Assert.Same(first, panel.FocusedComponent);
                // The label and the separator take no focus, so Tab goes from the button to the
                // check box.
                panel.Press(Keys.Tab);
                Assert.Same(second, panel.FocusedComponent);
                panel.Press(Keys.Tab);
                Assert.Same(third, panel.FocusedComponent);
                // Two Shift+Tabs go back from third over second to first.
                panel.Press(Keys.Shift | Keys.Tab);
                panel.Press(Keys.Shift | Keys.Tab);
                Assert.Same(first, panel.FocusedComponent);
            }
        }

        [Fact]
        public void AClickOnAnHtmlLinkRaisesLinkClickedAndAClickBesideItDoesNot()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var html = new InputHtmlLabel { Text = "<a href='http://go/' target='_blank'>Go</a> plain words beside the link" };
                panel.Items.Add(html);
                panel.PerformLayout();
                Application.DoEvents();
                var clicked = new List<string>();
                html.LinkClicked += (s, e) => clicked.Add(e.HRef + " " + e.Target);

                Rectangle r = panel.GetItemBounds(html, InputElementType.ContentElement);
                // The text must be wide enough that its right end is plain words. Otherwise the
                // click at Right - 4 would still land on the link.
                Assert.True(r.Width > 60, r.ToString());
                panel.Click(new Point(r.Right - 4, r.Top + r.Height / 2));
                Assert.Empty(clicked);
                // Four pixels in from the left is inside the link text. The event's href and
                // target are joined with a space for the assertion.
                panel.Click(new Point(r.Left + 4, r.Top + r.Height / 2));
                Assert.Equal(new[] { "http://go/ _blank" }, clicked);
            }
        }

        [Fact]
        public void ShiftTabFromAFirstTextBoxMovesToTheControlBeforeThePanel()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var before = new TextBox { Dock = DockStyle.Top };
                form.Controls.Add(before);
                var panel = Create(form);
                form.Controls.Add(new TextBox { Dock = DockStyle.Bottom });
                panel.BringToFront();
                var first = new InputTextBox();
                panel.Items.Add(first);
                panel.Items.Add(new InputTextBox());
                PanelTests.Settle(panel);

                // Shift+Tab from the panel's first field must leave the panel for the control
                // before it. The panel then reports no focused component.
                Assert.True(first.Focus());
                panel.Press(Keys.Shift | Keys.Tab);
                Assert.True(before.Focused);
                Assert.Null(panel.FocusedComponent);
            }
        }

        [Fact]
        public void TabAndAMnemonicScrollTheComponentTheyFocusIntoView()
        {
            // A height of 150 leaves low, which follows eight labels, and zip, at the end, below
            // the visible area. Focusing them must therefore scroll.
            using (var form = new Form { Width = 300, Height = 150 })
            {
                var panel = Create(form);
                var top = new InputTextBox { Break = BreakType.Row };
                var low = new InputTextBox { Break = BreakType.Row };
                var zip = new InputTextBox();
                panel.Items.Add(top);
                for (int i = 0; i < 16; i++)
                {
                    if (i == 8)
                        panel.Items.Add(low);
                    panel.Items.Add(new InputLabel { Text = "Label " + i, Break = BreakType.Row });
                }
                // Break None keeps zip on the label's row. The lower-case 'z' below matches the
                // "&Z" mnemonic.
                panel.Items.Add(new InputLabel { Text = "&Zip:", Break = BreakType.None });
                panel.Items.Add(zip);
                PanelTests.Settle(panel);
                Assert.True(top.Focus());

                // The labels between top and low take no focus, so one Tab reaches low.
                panel.Press(Keys.Tab);
                Assert.Same(low, panel.FocusedComponent);
                Rectangle r = panel.GetItemBounds(low);
                Assert.True(r.Top >= 0 && r.Bottom <= panel.ClientSize.Height, r + " " + panel.ClientSize);

                Assert.True(panel.Mnemonic('z'));
                Assert.Same(zip, panel.FocusedComponent);
                r = panel.GetItemBounds(zip);
                Assert.True(r.Top >= 0 && r.Bottom <= panel.ClientSize.Height, r + " " + panel.ClientSize);
            }
        }

        [Fact]
        public void AButtonIsClickedByTheMouseAndBySpaceAndEnter()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var button = new InputButton { Text = "Press" };
                panel.Items.Add(button);
                panel.PerformLayout();
                Application.DoEvents();
                int clicks = 0;
                button.Click += (s, e) => clicks++;

                // The mouse click also focuses the button, which Space and Enter rely on.
                panel.Click(PanelTests.Center(panel.GetItemBounds(button)));
                Assert.Equal(1, clicks);
                Assert.Same(button, panel.FocusedComponent);
                panel.Press(Keys.Space);
                Assert.Equal(2, clicks);
                panel.Press(Keys.Enter);
                Assert.Equal(3, clicks);
            }
        }

        [Fact]
        public void BeginUpdateHoldsLayoutBackUntilEndUpdateWhichRaisesLayoutCompleted()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var first = new InputButton { Text = "First", Break = BreakType.None };
                panel.Items.Add(first);
                panel.PerformLayout();
                Application.DoEvents();
                int completed = 0;
                panel.LayoutCompleted += (s, e) => completed++;

                // During an update, neither the added item nor the changed spacing is laid out.
                // The new item has zero width and no LayoutCompleted is raised.
                panel.BeginUpdate();
                var second = new InputButton { Text = "Second" };
                panel.Items.Add(second);
                panel.ChildSpacing = new Size(30, 30);
                Assert.Equal(0, completed);
                Assert.Equal(0, panel.GetItemBounds(second).Width);

                panel.EndUpdate();
                Assert.True(completed > 0);
                Rectangle a = panel.GetItemBounds(first), b = panel.GetItemBounds(second);
                // First has Break None, so second follows in the same row, ChildSpacing.Width (30)
                // to the right.
                Assert.Equal(a.Right + 30, b.Left);
            }
        }

        [Fact]
        public void LayoutRulesBreaksSpacingAndGroupIndent()
        {
            using (var form = new Form { Width = 500, Height = 400 })
            {
                var panel = Create(form);
                // Distinct horizontal and vertical spacings show which one each gap uses.
                panel.ChildSpacing = new Size(11, 7);
                panel.GroupIndent = 24;
                var header = new InputGroupHeader { Text = "Group" };
                var a = new InputButton { Text = "A", Break = BreakType.None };
                var b = new InputButton { Text = "B", Break = BreakType.Column };
                var c = new InputButton { Text = "C", Break = BreakType.Group };
                var d = new InputButton { Text = "D", Break = BreakType.Row };
                var e = new InputButton { Text = "E", Break = BreakType.Row };
                var header2 = new InputGroupHeader { Text = "Next" };
                var f = new InputButton { Text = "F" };
                foreach (var item in new InputComponent[] { header, a, b, c, d, e, header2, f })
                    panel.Items.Add(item);
                panel.PerformLayout();
                Application.DoEvents();
                Rectangle h = panel.GetItemBounds(header), ra = panel.GetItemBounds(a), rb = panel.GetItemBounds(b),
                    rc = panel.GetItemBounds(c), rd = panel.GetItemBounds(d), re = panel.GetItemBounds(e),
                    h2 = panel.GetItemBounds(header2), rf = panel.GetItemBounds(f);

                // A group header starts the group; its items are indented by GroupIndent, below it.
                Assert.Equal(h.Left + 24, ra.Left);
                Assert.Equal(h.Bottom + 7, ra.Top);
                // Break None: the next item follows in the row, ChildSpacing.Width apart.
                Assert.Equal(ra.Right + 11, rb.Left);
                Assert.Equal(ra.Top, rb.Top);
                // Break Column: a new column at the group's top, right of the widest item.
                Assert.Equal(rb.Right + 11 + 24, rc.Left);
                Assert.Equal(ra.Top, rc.Top);
                // Break Group: back to the indented left edge, below everything so far.
                Assert.Equal(ra.Left, rd.Left);
                Assert.Equal(ra.Bottom + 7, rd.Top);
                // Break Row: the next row, ChildSpacing.Height below.
                Assert.Equal(rd.Left, re.Left);
                Assert.Equal(rd.Bottom + 7, re.Top);
                // A later group header is set off by half the indent; headers span the width.
                Assert.Equal(re.Bottom + 7 + 12, h2.Top);
                Assert.Equal(h.Width, h2.Width);
                Assert.True(h.Width > rc.Right - h.Left);
                Assert.Equal(h2.Left + 24, rf.Left);
            }
        }

        [Fact]
        public void AMnemonicFocusesTheComponentAfterItsLabelAndClicksAButton()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var label = new InputLabel { Text = "&Name:", Break = BreakType.None };
                var box = new InputTextBox { Break = BreakType.Row };
                var button = new InputButton { Text = "&Go" };
                panel.Items.Add(label);
                panel.Items.Add(box);
                panel.Items.Add(button);
                panel.PerformLayout();
                Application.DoEvents();
                int clicks = 0;
                button.Click += (s, e) => clicks++;

                Assert.True(panel.Mnemonic('n'));
                Assert.Same(box, panel.FocusedComponent);
                Assert.True(panel.Mnemonic('g'));
                Assert.Equal(1, clicks);
                // An unmatched letter returns false, leaving it to others in WinForms.
                Assert.False(panel.Mnemonic('z'));
            }
        }

        [Fact]
        public void AnHtmlLabelsMnemonicFocusesTheFieldBeforeItWhenNoneFollows()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var box = new InputTextBox { Break = BreakType.None };
                panel.Items.Add(box);
                panel.Items.Add(new InputHtmlLabel { Text = "&Zip" });
                PanelTests.Settle(panel);

                // The HTML label has no component after it, so its mnemonic falls back to the
                // field before it.
                Assert.True(panel.Mnemonic('z'));
                Assert.Same(box, panel.FocusedComponent);
            }
        }

        [Fact]
        public void GetItemAtFindsTheComponentUnderAPointAndNoneBesideThem()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var label = new InputLabel { Text = "Label", Break = BreakType.None };
                var button = new InputButton { Text = "Button" };
                panel.Items.Add(label);
                panel.Items.Add(button);
                panel.PerformLayout();
                Application.DoEvents();

                Assert.Same(label, panel.GetItemAt(PanelTests.Center(panel.GetItemBounds(label))));
                Assert.Same(button, panel.GetItemAt(PanelTests.Center(panel.GetItemBounds(button))));
                // Both items share the top row, so the bottom-right corner of the client area is
                // beside them.
                Assert.Null(panel.GetItemAt(new Point(panel.ClientSize.Width - 5, panel.ClientSize.Height - 5)));
            }
        }

        [Fact]
        public void ScrollIntoViewScrollsALowComponentIntoThePanel()
        {
            using (var form = new Form { Width = 300, Height = 150 })
            {
                var panel = Create(form);
                var buttons = new List<InputButton>();
                for (int i = 0; i < 20; i++)
                {
                    var button = new InputButton { Text = "Button " + i };
                    buttons.Add(button);
                    panel.Items.Add(button);
                }
                panel.PerformLayout();
                Application.DoEvents();
                var last = buttons[19];
                // The last of 20 buttons starts below the visible area of a 150-high form.
                Assert.True(panel.GetItemBounds(last).Top > panel.ClientSize.Height);
                // Scrolling moves the content up: positions and limits are negative.
                Assert.True(panel.ScrollLimits.Y < 0);
                Assert.Equal(0, panel.ScrollPosition.Y);

                panel.ScrollIntoView(last);
                Rectangle r = panel.GetItemBounds(last);
                // Item bounds are reported after scrolling, so a scrolled-in item reads as inside
                // the client area.
                Assert.True(panel.ScrollPosition.Y < 0 && panel.ScrollPosition.Y >= panel.ScrollLimits.Y, panel.ScrollPosition + " " + panel.ScrollLimits);
                Assert.True(r.Top >= 0 && r.Bottom <= panel.ClientSize.Height, r + " " + panel.ClientSize);
            }
        }

        [Fact]
        public void TheMouseWheelScrollsContentLargerThanThePanel()
        {
            using (var form = new Form { Width = 300, Height = 150 })
            {
                var panel = Create(form);
                for (int i = 0; i < 20; i++)
                    panel.Items.Add(new InputLabel { Text = "Label " + i, Break = BreakType.Row });
                panel.PerformLayout();
                Application.DoEvents();
                // The point is near the right edge, beside the labels, so no item takes the wheel.
                var blank = new Point(panel.ClientSize.Width - 30, 10);

                panel.Wheel(blank, -120);
                int down = panel.ScrollPosition.Y;
                Assert.True(down < 0 && down >= panel.ScrollLimits.Y, down + " " + panel.ScrollLimits);
                panel.Wheel(blank, 120);
                // One notch down and one back returns exactly to zero.
                Assert.Equal(0, panel.ScrollPosition.Y);
            }
        }

        [Fact]
        public void AHostedControlReachingUnderTheScrollBarIsCutAtIt()
        {
            // A 110-wide form makes the hosted box reach under the vertical scroll bar.
            using (var form = new Form { Width = 110, Height = 150 })
            {
                var panel = Create(form);
                var box = new TextBox();
                panel.Items.Add(new InputControlHost(box));
                for (int i = 0; i < 20; i++)
                    panel.Items.Add(new InputLabel { Text = "Label " + i, Break = BreakType.Row });
                panel.PerformLayout();
                panel.Refresh();
                Application.DoEvents();

                // The box sits in a holder that the panel places; the holder is cut.
                Control holder = box.Parent;
                // The eight pixels allow for the scroll bar's width inside the client area.
                Assert.True(holder.Right > panel.ClientSize.Width - 8, holder.Bounds + " " + panel.ClientSize);
                Assert.NotNull(holder.Region);
                using (Graphics g = holder.CreateGraphics())
                {
                    RectangleF shown = holder.Region.GetBounds(g);
                    // The vertical scroll bar takes the panel's right edge; the box stops before it.
                    Assert.True(holder.Left + shown.Right < panel.ClientSize.Width - 8, holder.Left + " " + shown + " " + panel.ClientSize);
                }
            }
        }

        [Fact]
        public void AToggleButtonIsCheckedAndUncheckedByClicks()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var button = new InputButton { Text = "Bold", CheckOnClick = true };
                panel.Items.Add(button);
                panel.PerformLayout();
                Application.DoEvents();
                int changes = 0;
                button.CheckedChanged += (s, e) => changes++;
                Point p = PanelTests.Center(panel.GetItemBounds(button));

                panel.Click(p);
                Assert.True(button.Checked);
                panel.Click(p);
                Assert.False(button.Checked);
                // CheckOnClick toggles on each click, and CheckedChanged is raised once per
                // toggle.
                Assert.Equal(2, changes);
            }
        }

        [Fact]
        public void ADoubleClickOnACollapsibleGroupHeaderHidesAndShowsItsGroup()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var header = new InputGroupHeader { Text = "Details", Collapsible = true };
                var inside = new InputLabel { Text = "Inside", Break = BreakType.Row };
                var next = new InputGroupHeader { Text = "Next" };
                panel.Items.Add(header);
                panel.Items.Add(inside);
                panel.Items.Add(next);
                panel.PerformLayout();
                Application.DoEvents();
                int changes = 0;
                header.CollapsedChanged += (s, e) => changes++;
                // The next header's top is recorded so that expanding can be checked against the
                // exact original position.
                int nextTop = panel.GetItemBounds(next).Top;
                Point p = PanelTests.Center(panel.GetItemBounds(header));

                panel.DoubleClick(p);
                Assert.True(header.Collapsed);
                // A collapsed item gets empty bounds, and the items after it move up.
                Assert.Equal(Rectangle.Empty, panel.GetItemBounds(inside));
                Assert.True(panel.GetItemBounds(next).Top < nextTop);
                panel.DoubleClick(p);
                Assert.False(header.Collapsed);
                Assert.Equal(nextTop, panel.GetItemBounds(next).Top);
                Assert.Equal(2, changes);
            }
        }

        [Fact]
        public void AGroupHeaderSpansThePanelAgainAfterItNarrowsOrWidens()
        {
            using (var form = new Form { Width = 520, Height = 300 })
            {
                var panel = Create(form);
                var header = new InputGroupHeader { Text = "Contact" };
                panel.Items.Add(header);
                panel.Items.Add(new InputTextBox());
                PanelTests.Settle(panel);
                // The margin is measured once. Narrowing, widening and narrowing again must keep
                // the header at the client width less that same margin.
                int margin = panel.ClientSize.Width - panel.GetItemBounds(header).Width;
                foreach (int width in new[] { 300, 560, 300 })
                {
                    form.Width = width;
                    PanelTests.Settle(panel);
                    Assert.Equal(panel.ClientSize.Width - margin, panel.GetItemBounds(header).Width);
                }
            }
        }

        [Fact]
        public void ACollapsedComponentIsNeitherDrawnNorFoundUntilItIsVisibleAgain()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                // A white background means a hidden button's area must be all white: Width ×
                // Height pixels.
                panel.BackColor = Color.White;
                var button = new InputButton { Text = "OK" };
                panel.Items.Add(new InputLabel { Text = "Name:" });
                panel.Items.Add(button);
                PanelTests.Settle(panel);
                Rectangle bounds = panel.GetItemBounds(button);
                Point p = PanelTests.Center(bounds);
                int clicks = 0;
                button.Click += (s, e) => clicks++;

                button.Visible = false;
                PanelTests.Settle(panel);
                Assert.Null(panel.GetItemAt(p));
                using (var bmp = PanelTests.Paint(panel))
                    Assert.Equal(bounds.Width * bounds.Height, CountPixels(bmp, bounds, Color.White));
                panel.Click(p);
                Assert.Equal(0, clicks);

                // Once visible again, hit testing and clicks at the same point reach the button.
                button.Visible = true;
                PanelTests.Settle(panel);
                Assert.Same(button, panel.GetItemAt(p));
                panel.Click(p);
                Assert.Equal(1, clicks);
            }
        }

        [Fact]
        public void ThePanelPaintsItsBackColorAndItsBorder()
        {
            using (var form = new Form { Width = 300, Height = 200 })
            {
                var panel = Create(form);
                panel.Items.Add(new InputLabel { Text = "Label" });
                panel.BackColor = Color.FromArgb(10, 200, 30);
                // A 3-pixel border covers x = 1 and Height - 2. Height - 10 is inside it, where
                // the back colour shows. These coordinates use the whole control's size.
                panel.BorderThickness = 3;
                panel.BorderColor = Color.FromArgb(0, 0, 255);
                panel.PerformLayout();
                Application.DoEvents();

                using (var bmp = PanelTests.Paint(panel))
                {
                    Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bmp.GetPixel(1, panel.Height / 2).ToArgb());
                    Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), bmp.GetPixel(panel.Width / 2, panel.Height - 2).ToArgb());
                    Assert.Equal(Color.FromArgb(10, 200, 30).ToArgb(), bmp.GetPixel(panel.Width / 2, panel.Height - 10).ToArgb());
                }
            }
        }

        [Fact]
        public void AnImageIsPaintedStretchedToTheComponentSize()
        {
            using (var form = new Form { Width = 300, Height = 200 })
            using (var image = new Bitmap(8, 8))
            {
                using (var g = Graphics.FromImage(image))
                    g.Clear(Color.FromArgb(255, 0, 0));
                var panel = Create(form);
                // The 8×8 red image fills a 40×40 element only when stretched. More than 30 × 30 =
                // 900 red pixels rules out the unscaled 64.
                var picture = new InputImage { Image = image, ImageScaling = InputImageScaling.Stretch, ElementWidth = 40, ElementHeight = 40 };
                panel.Items.Add(picture);
                panel.PerformLayout();
                Application.DoEvents();

                Rectangle r = panel.GetItemBounds(picture);
                Assert.True(r.Width >= 40 && r.Height >= 40, r.ToString());
                using (var bmp = PanelTests.Paint(panel))
                    Assert.True(CountPixels(bmp, r, Color.FromArgb(255, 0, 0)) > 30 * 30);
            }
        }

        [Fact]
        public void ASeparatorTakesARowOfItsOwnBetweenTheGroupIndentsAndPaintsItsLineAcrossIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                panel.GroupIndent = 10;
                var above = new InputButton { Text = "Above", Break = BreakType.None };
                var separator = new InputSeparator();
                var below = new InputButton { Text = "Below" };
                panel.Items.Add(above);
                panel.Items.Add(separator);
                panel.Items.Add(below);
                panel.PerformLayout();
                Application.DoEvents();
                Rectangle a = panel.GetItemBounds(above), s = panel.GetItemBounds(separator), b = panel.GetItemBounds(below);

                // Although above has Break None, the separator takes a row of its own.
                Assert.True(s.Top >= a.Bottom && b.Top >= s.Bottom, a + " " + s + " " + b);
                Assert.Equal(a.Left, s.Left);
                Assert.True(s.Width > panel.ClientSize.Width - 40, s.ToString());
                Assert.Equal(a.Left, b.Left);
                // Its line is painted across the row in the separator colour.
                Color line = panel.InputStyle.ColorSet[StyleColor.ItemSeparator];
                using (var bmp = PanelTests.Paint(panel))
                    Assert.True(CountPixels(bmp, s, line) >= s.Width - 2, s + " " + CountPixels(bmp, s, line));
            }
        }

        [Fact]
        public void ALongLabelWrapsToItsWidthUnlessWordWrapIsOff()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var text = "one two three four five six seven eight nine ten";
                var wrapped = new InputLabel { Text = text, ElementWidth = 80 };
                // Without wrapping, the text stays on one line. The wrapped label needs more than
                // two such lines within 80 pixels.
                var single = new InputLabel { Text = text, ElementWidth = 80, WordWrap = false };
                panel.Items.Add(wrapped);
                panel.Items.Add(single);
                panel.PerformLayout();
                Application.DoEvents();
                Rectangle w = panel.GetItemBounds(wrapped), n = panel.GetItemBounds(single);

                Assert.Equal(80, w.Width);
                Assert.True(w.Height > 2 * n.Height, w + " " + n);
            }
        }

        [Fact]
        public void PaddingMovesTheItemsInAndAutoSizeFitsThePanelToThem()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                // Without docking, AutoSize can set the panel's size.
                panel.Dock = DockStyle.None;
                var button = new InputButton { Text = "Button" };
                panel.Items.Add(button);
                panel.PerformLayout();
                Rectangle before = panel.GetItemBounds(button);
                Padding old = panel.Padding;

                panel.Padding = new Padding(20, 15, 0, 0);
                panel.PerformLayout();
                Rectangle after = panel.GetItemBounds(button);
                // The old padding is taken out, so this holds whatever the default is. With a
                // default left of 3 and an item at 10, the item moves to 10 - 3 + 20 = 27.
                Assert.Equal(before.Left - old.Left + 20, after.Left);
                Assert.Equal(before.Top - old.Top + 15, after.Top);

                panel.AutoSize = true;
                panel.PerformLayout();
                Application.DoEvents();
                after = panel.GetItemBounds(button);
                // The fitted panel may exceed the items by less than 30 pixels for borders and
                // padding.
                Assert.True(panel.Width >= after.Right && panel.Width < after.Right + 30, panel.Size + " " + after);
                Assert.True(panel.Height >= after.Bottom && panel.Height < after.Bottom + 30, panel.Size + " " + after);

                // The height takes the vertical padding, whatever the horizontal one is.
                panel.Padding = new Padding(0, 40, 0, 0);
                panel.PerformLayout();
                Application.DoEvents();
                after = panel.GetItemBounds(button);
                Assert.True(panel.Height >= after.Bottom && panel.Height < after.Bottom + 30, panel.Size + " " + after);
            }
        }

        [Fact]
        public void WithMouseWheelEditTheWheelChangesTheFocusedValueElseItScrolls()
        {
            using (var form = new Form { Width = 300, Height = 150 })
            {
                var panel = Create(form);
                var track = new InputTrackBar { MinimumValue = 0, MaximumValue = 10, Value = 5, Break = BreakType.Row };
                panel.Items.Add(track);
                for (int i = 0; i < 20; i++)
                    panel.Items.Add(new InputLabel { Text = "Label " + i, Break = BreakType.Row });
                panel.PerformLayout();
                Application.DoEvents();
                Point p = PanelTests.Center(panel.GetItemBounds(track));
                track.Focus();
                Assert.Same(track, panel.FocusedComponent);

                // With the track bar focused, one notch up raises the value by one step, 5 to 6,
                // and nothing scrolls.
                panel.Wheel(p, 120);
                Assert.Equal(6, track.Value);
                Assert.Equal(0, panel.ScrollPosition.Y);

                // With wheel editing off, the same wheel scrolls the content and leaves the value
                // alone.
                panel.MouseWheelEdit = false;
                panel.Wheel(p, -120);
                Assert.Equal(6, track.Value);
                Assert.True(panel.ScrollPosition.Y < 0);
            }
        }

        [Fact]
        public void ContentScrolledToItsEndStaysThereWhenThePanelIsLaidOutAgain()
        {
            using (var form = new Form { Width = 300, Height = 150 })
            {
                var panel = Create(form);
                panel.Items.Add(new InputTextBox { Width = 500 });
                for (int i = 0; i < 20; i++)
                    panel.Items.Add(new InputLabel { Text = "Label " + i, Break = BreakType.Row });
                panel.PerformLayout();
                Application.DoEvents();
                var blank = new Point(panel.ClientSize.Width - 30, 10);
                // Forty notches are more than enough to reach the end, where the position must
                // equal the limit exactly.
                for (int i = 0; i < 40; i++)
                    panel.Wheel(blank, -120);
                int end = panel.ScrollPosition.Y;
                Assert.Equal(panel.ScrollLimits.Y, end);

                // Laying out again must not move the position off the end.
                panel.PerformLayout();
                Application.DoEvents();
                Assert.Equal(end, panel.ScrollPosition.Y);
            }
        }

        [Fact]
        public void ForceScrollBarsShowsThemForContentThatFitsAndAClickOnAnArrowScrolls()
        {
            using (var form = new Form { Width = 300, Height = 150 })
            {
                var panel = Create(form);
                panel.Items.Add(new InputLabel { Text = "Label" });
                panel.PerformLayout();
                int width = panel.GetScrollPanelWidth();

                panel.ForceScrollBars = true;
                Application.DoEvents();
                // A forced scroll bar takes room from the scroll panel even when the content fits.
                Assert.True(panel.GetScrollPanelWidth() < width);

                panel.ForceScrollBars = false;
                for (int i = 0; i < 20; i++)
                    panel.Items.Add(new InputLabel { Text = "Label " + i, Break = BreakType.Row });
                panel.PerformLayout();
                Application.DoEvents();
                int bar = SystemInformation.VerticalScrollBarWidth;
                // This is the middle of the bar. For example, with a bar 17 wide, it is the scroll
                // panel's width plus 10.
                int right = panel.GetScrollPanelWidth() + bar / 2 + 2;
                Assert.Equal(0, panel.ScrollPosition.Y);
                // This point is near the lower end of the bar and scrolls down. The one at 2 + bar
                // / 2 is near the top and scrolls back up.
                panel.Click(new Point(right, panel.ClientSize.Height - bar - bar / 2));
                Assert.True(panel.ScrollPosition.Y < 0, panel.ScrollPosition.ToString());
                int down = panel.ScrollPosition.Y;
                panel.Click(new Point(right, 2 + bar / 2));
                Assert.True(panel.ScrollPosition.Y > down, panel.ScrollPosition.ToString());
            }
        }

        [Fact]
        public void DraggingTheScrollBarsThumbScrollsTheContentAndBack()
        {
            using (var form = new Form { Width = 300, Height = 150 })
            {
                var panel = Create(form);
                for (int i = 0; i < 20; i++)
                    panel.Items.Add(new InputLabel { Text = "Label " + i, Break = BreakType.Row });
                PanelTests.Settle(panel);
                int bar = SystemInformation.VerticalScrollBarWidth;
                // The point 2 + bar + 3 lies just below the top arrow, on the thumb while the
                // position is zero.
                var thumb = new Point(panel.GetScrollPanelWidth() + bar / 2 + 2, 2 + bar + 3);

                panel.Down(thumb);
                panel.DragTo(new Point(thumb.X, thumb.Y + 40));
                // The content moves more than the 40 pixels the thumb moved, because it is longer
                // than the track.
                Assert.True(panel.ScrollPosition.Y < -40, panel.ScrollPosition.ToString());
                panel.DragTo(thumb);
                Assert.Equal(0, panel.ScrollPosition.Y);
            }
        }

        /// <summary>
        /// Counts the pixels of exactly that colour inside r. The bounds are clipped to the bitmap
        /// so that rectangles reaching past its edges do not throw. ARGB values are compared
        /// because Color equality also compares names, so a named colour never equals its FromArgb
        /// twin.
        /// </summary>
        private static int CountPixels(Bitmap bmp, Rectangle r, Color color)
        {
            int n = 0;
            for (int x = Math.Max(0, r.Left); x < Math.Min(bmp.Width, r.Right); x++)
                for (int y = Math.Max(0, r.Top); y < Math.Min(bmp.Height, r.Bottom); y++)
                    if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                        n++;
            return n;
        }

        [Fact]
        public void AnHtmlLabelPaintsItsMarkup()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var html = new InputHtmlLabel { Text = "plain <b><font color='#FF0000'>RED WORDS</font></b>" };
                panel.Items.Add(html);
                panel.PerformLayout();
                Application.DoEvents();

                using (var bmp = PanelTests.Paint(panel))
                    Assert.True(CountPixels(bmp, panel.GetItemBounds(html), Color.FromArgb(255, 0, 0)) > 10);
            }
        }

        [Fact]
        public void ADisabledHtmlLabelPaintsItsPlainTextInTheDisabledTextColour()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var html = new InputHtmlLabel { Text = "WWW <b>MMM</b> plain", Enabled = false };
                panel.Items.Add(html);
                panel.PerformLayout();
                Application.DoEvents();

                // The darkest pixels of the (smoothed) text are the grey itself, none darker.
                Color grey = panel.InputStyle.ColorSet[StyleColor.DisabledText];
                using (var bmp = PanelTests.Paint(panel))
                {
                    Rectangle r = panel.GetItemBounds(html);
                    Assert.True(CountPixels(bmp, r, grey) > 0, grey.ToString());
                    for (int x = r.Left; x < r.Right; x++)
                        for (int y = r.Top; y < r.Bottom; y++)
                            Assert.True(bmp.GetPixel(x, y).G >= grey.G, bmp.GetPixel(x, y).ToString());
                }
            }
        }

        [Fact]
        public void AGroupHeaderPaintsItsImage()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            using (var image = new Bitmap(12, 12))
            {
                using (var g = Graphics.FromImage(image))
                    g.Clear(Color.FromArgb(0, 0, 255));
                var panel = Create(form);
                var header = new InputGroupHeader { Text = "Header", Image = image };
                panel.Items.Add(header);
                panel.PerformLayout();
                Application.DoEvents();

                using (var bmp = PanelTests.Paint(panel))
                    Assert.True(CountPixels(bmp, panel.GetItemBounds(header), Color.FromArgb(0, 0, 255)) >= 100);
            }
        }

        [Fact]
        public void AGroupHeadersBarSpansTheHeaderAndTextAlignMovesItsTextAlongIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                Color bar = Color.FromArgb(0, 128, 0);
                var header = new InputGroupHeader { Text = "Group", BackColor = bar };
                panel.Items.Add(header);
                foreach (HorizontalAlignment align in new[] { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right })
                {
                    header.TextAlign = align;
                    PanelTests.Settle(panel);
                    Rectangle whole = panel.GetItemBounds(header);
                    // The header's content bounds are the whole header, since its bar spans it.
                    Assert.Equal(whole, panel.GetItemBounds(header, InputElementType.ContentElement));
                    int left = int.MaxValue, right = -1;
                    using (var bmp = PanelTests.Paint(panel))
                    {
                        // The bar's colour runs across the header above the text.
                        Assert.True(CountPixels(bmp, new Rectangle(whole.X, whole.Y, whole.Width, 1), bar) >= whole.Width - 2);
                        // Pixels that differ from the bar colour inside the top and bottom rows
                        // mark where the text runs.
                        for (int x = whole.Left; x < whole.Right; x++)
                            for (int y = whole.Top + 1; y < whole.Bottom - 1; y++)
                                if (bmp.GetPixel(x, y).ToArgb() != bar.ToArgb())
                                {
                                    left = Math.Min(left, x);
                                    right = Math.Max(right, x);
                                }
                    }
                    string text = align + " " + whole + " " + left + ".." + right;
                    Assert.True(right > left && right - left < whole.Width / 3, text);
                    if (align == HorizontalAlignment.Left)
                        Assert.True(left < whole.Left + 20, text);
                    else if (align == HorizontalAlignment.Right)
                        Assert.True(right >= whole.Right - 20, text);
                    else
                        Assert.True(Math.Abs(left + right - whole.Left - whole.Right) <= 6, text);
                }
            }
        }

        [Fact]
        public void RightToLeftMirrorsARowSoItStartsAtTheRightEdge()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var label = new InputLabel { Text = "Name:" };
                var box = new InputTextBox();
                panel.Items.Add(label);
                panel.Items.Add(box);
                PanelTests.Settle(panel);
                Rectangle ltrLabel = panel.GetItemBounds(label);
                Rectangle ltrBox = panel.GetItemBounds(box);
                Assert.True(ltrLabel.Right <= ltrBox.Left, ltrLabel + " " + ltrBox);

                panel.RightToLeft = RightToLeft.Yes;
                PanelTests.Settle(panel);
                Rectangle label2 = panel.GetItemBounds(label);
                Rectangle box2 = panel.GetItemBounds(box);
                Assert.True(box2.Right <= label2.Left, label2 + " " + box2);
                // Mirroring keeps the label's distance from the right edge equal to its
                // left-to-right distance from the left edge, and the gap between the two items the
                // same.
                Assert.Equal(ltrLabel.Left, panel.ClientSize.Width - label2.Right);
                Assert.Equal(ltrBox.Left - ltrLabel.Right, label2.Left - box2.Right);
                Assert.Equal(ltrLabel.Top, label2.Top);
            }
        }

        [Fact]
        public void InRightToLeftAWideLabelsTextAndAGroupHeadersBarSitAtTheRight()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                panel.RightToLeft = RightToLeft.Yes;
                var header = new InputGroupHeader { Text = "Group" };
                var label = new InputLabel { Text = "Name:", Width = 150 };
                panel.Items.Add(header);
                panel.Items.Add(label);
                PanelTests.Settle(panel);
                foreach (InputComponent item in new InputComponent[] { header, label })
                {
                    Rectangle whole = panel.GetItemBounds(item);
                    Rectangle content = panel.GetItemBounds(item, InputElementType.ContentElement);
                    // A header's bar spans the header, so only the label's content is narrower.
                    Assert.True(content.Width < whole.Width || item == header, content + " " + whole);
                    // In right-to-left, content is aligned to the item's right edge.
                    Assert.Equal(whole.Right, content.Right);
                }
            }
        }

        [Fact]
        public void InRightToLeftATrackBarThumbSitsAsFarFromTheRightAsItSatFromTheLeft()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                var track = new InputTrackBar { MinimumValue = 0, MaximumValue = 10, Value = 2 };
                panel.Items.Add(track);
                PanelTests.Settle(panel);
                Rectangle bar = panel.GetItemBounds(track);
                int fromLeft = panel.GetItemBounds(track, InputElementType.ContentElement).Left - bar.Left;

                panel.RightToLeft = RightToLeft.Yes;
                PanelTests.Settle(panel);
                bar = panel.GetItemBounds(track);
                Rectangle thumb = panel.GetItemBounds(track, InputElementType.ContentElement);
                // A value of 2 places the thumb as far from the right as it sat from the left
                // before.
                Assert.Equal(fromLeft, bar.Right - thumb.Right);

                // A click on the thumb keeps its value; one near the left end is near the maximum.
                panel.Click(PanelTests.Center(thumb));
                Assert.Equal(2, track.Value);
                // Values rise leftwards here, so a point a quarter of the way in from the left end
                // maps near the maximum.
                panel.Click(new Point(bar.Left + bar.Width / 4, PanelTests.Center(bar).Y));
                Assert.True(track.Value >= 8, track.Value.ToString());
                PanelTests.Settle(panel);
                Assert.True(PanelTests.Center(panel.GetItemBounds(track, InputElementType.ContentElement)).X < PanelTests.Center(bar).X);
            }
        }

        [Fact]
        public void InARightToLeftPanelTheDropDownsRunFromTheRightToo()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = Create(form);
                panel.RightToLeft = RightToLeft.Yes;
                var picker = new InputDatePicker { Value = new DateTime(2020, 1, 15) };
                var combo = new InputComboBox { Break = BreakType.Row };
                combo.Items.Add(new InputOption { Text = "one" });
                panel.Items.Add(picker);
                panel.Items.Add(combo);
                PanelTests.Settle(panel);
                try
                {
                    // The drop-down buttons sit at the left ends of the boxes.
                    Rectangle box = panel.GetItemBounds(picker);
                    panel.Click(new Point(box.Left + 4, PanelTests.Center(box).Y));
                    XView calendar = PopupFormBase.Current.View;
                    // The day after the chosen one lies to its left in a right-to-left calendar.
                    Assert.True(PanelTests.Find(calendar, PanelTests.DayCell(16)).X < PanelTests.Find(calendar, PanelTests.DayCell(15)).X);
                    PopupFormBase.CloseAll();

                    box = panel.GetItemBounds(combo);
                    panel.Click(new Point(box.Left + 4, PanelTests.Center(box).Y));
                    XView list = PopupFormBase.Current.View;
                    using (var bmp = PanelTests.Paint(list))
                    {
                        int left = bmp.Width;
                        for (int x = 0; x < bmp.Width; x++)
                            for (int y = 0; y < bmp.Height; y++)
                                if (bmp.GetPixel(x, y).GetBrightness() < 0.3f)
                                    left = Math.Min(left, x);
                        // The darkest pixels, the option text, start in the right half of the
                        // list.
                        Assert.True(left > bmp.Width / 2, left + " of " + bmp.Width);
                    }
                }
                finally
                {
                    // Popups are closed even when an assertion fails, so they do not leak into
                    // later tests.
                    PopupFormBase.CloseAll();
                }
            }
        }

        [Fact]
        public void RightToLeftOnThePanelReachesTheTypingBox()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                panel.Items.Add(new InputTextBox { Text = "Jane" });
                panel.Refresh();
                Application.DoEvents();
                TextBox typing = null;
                foreach (Control c in panel.Controls)
                    typing = typing ?? (c as TextBox ?? (c.Controls.Count > 0 ? c.Controls[0] as TextBox : null));
                Assert.NotNull(typing);

                panel.RightToLeft = RightToLeft.Yes;
                panel.Refresh();
                Application.DoEvents();
                Assert.Equal(RightToLeft.Yes, typing.RightToLeft);
            }
        }

        [Fact]
        public void RightToLeftFlowPanelEndsAtTheRightEdgeAndStaysInTheViewAfterZoomingBack()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                var header = new InputGroupHeader { Text = "Tags" };
                var name = new InputLabel { Text = "Name:", Break = BreakType.Row };
                var flow = new InputFlowPanel();
                var home = new InputCheckBox { Text = "Home" };
                flow.Items.Add(home);
                panel.Items.Add(header);
                panel.Items.Add(name);
                panel.Items.Add(flow);
                panel.RightToLeft = RightToLeft.Yes;
                // Zooming up and back must leave the layout as it was at scale 1.
                panel.UpdateFontZoom(1.5f);
                panel.Refresh();
                panel.UpdateFontZoom(1f);
                panel.Refresh();
                Application.DoEvents();

                Assert.True(panel.GetItemBounds(header).Right <= panel.ClientSize.Width);
                // The flow panel's check box ends within 10 pixels of the label's right edge.
                Assert.True(Math.Abs(panel.GetItemBounds(home).Right - panel.GetItemBounds(name).Right) < 10);
            }
        }

        [Fact]
        public void RightToLeftAWideListDropsDownUnderTheCombosRightEdge()
        {
            using (var form = new Form { Width = 500, Height = 400 })
            {
                var panel = Create(form);
                var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList, Width = 60 };
                combo.Items.Add(new InputOption { Text = "A much longer option than the box" });
                panel.Items.Add(combo);
                panel.RightToLeft = RightToLeft.Yes;
                panel.PerformLayout();
                Application.DoEvents();
                Assert.True(combo.Focus());
                try
                {
                    // F4 opens the drop-down of the focused combo.
                    panel.Press(Keys.F4);
                    Assert.NotNull(PopupFormBase.Current);
                    Rectangle box = panel.RectangleToScreen(panel.GetItemBounds(combo));
                    Rectangle list = PopupFormBase.Current.Bounds;
                    Assert.True(list.Width > box.Width + 20);
                    // The wider list is aligned to the combo's right edge within 8 pixels.
                    Assert.True(Math.Abs(list.Right - box.Right) < 8);
                }
                finally
                {
                    PopupFormBase.CloseAll();
                }
            }
        }
    }
}
