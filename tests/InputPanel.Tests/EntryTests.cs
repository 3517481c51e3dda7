using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// Text, masked and numeric entry; check boxes, radio buttons and options. Keys and clicks
    /// reach the focused control as window messages, through its own PreProcessMessage and
    /// WindowTarget, as the message loop delivers them.
    /// </summary>
    public class EntryTests
    {
        /// <summary>
        /// Win32 message numbers for key and left-button mouse input, sent straight to the window
        /// rather than posted.
        /// </summary>
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_CHAR = 0x102;
        private const int WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202;

        /// <summary>
        /// Delivers a message in the order the message loop would: the control's PreProcessMessage
        /// first, then its window procedure. Reading Handle creates the window if it has none yet.
        /// </summary>
        private static void Send(Control c, int msg, int wParam, int lParam = 0)
        {
            var m = Message.Create(c.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
            // True means the message was used as a dialog or command key, such as Tab or Enter, so
            // the window procedure must not see it a second time.
            if (!c.PreProcessMessage(ref m))
            {
                c.WindowTarget.OnMessage(ref m);
            }
            // Runs what the message posted, such as focus moves and popups, so the asserts that
            // follow see its result.
            Application.DoEvents();
        }

        /// <summary>Presses and releases a key, with the character it types.</summary>
        private static void Key(Control c, Keys key, char ch = '\0')
        {
            // Down, then char, then up: the order TranslateMessage produces. Keys that type
            // nothing, such as arrows and Tab, get no WM_CHAR.
            Send(c, WM_KEYDOWN, (int)key);
            if (ch != '\0')
            {
                Send(c, WM_CHAR, ch);
            }
            Send(c, WM_KEYUP, (int)key);
        }

        private static void Type(Control c, string text)
        {
            foreach (char ch in text)
            {
                // For letters and digits the virtual key equals the upper-case character code ('a'
                // gives Keys.A = 65, '1' gives Keys.D1 = 49). Any other character goes as
                // Keys.None, so only its WM_CHAR carries it.
                Keys key = char.IsLetterOrDigit(ch) ? (Keys)char.ToUpperInvariant(ch) : Keys.None;
                Key(c, key, ch);
            }
        }

        /// <summary>A left click at the middle of a component.</summary>
        private static void Click(C1InputPanel panel, InputComponent item)
        {
            Rectangle r = panel.GetItemBounds(item);
            Click(panel, PanelTests.Center(r));
        }

        /// <summary>A left click at a point of a control, with the mouse moved there first.</summary>
        private static void Click(Control control, Point point)
        {
            // The real cursor is moved too, so code that reads Cursor.Position sees the same point
            // as the messages.
            Cursor.Position = control.PointToScreen(point);
            // lParam holds y in the high word and x in the low word: (10, 20) gives 20 << 16 | 10
            // = 0x14000A. The shift binds tighter than the OR.
            int xy = point.Y << 16 | point.X;
            Send(control, WM_MOUSEMOVE, 0, xy);
            // wParam 1 is MK_LBUTTON, the left button held. The button-up message carries 0
            // because nothing is held after the release.
            Send(control, WM_LBUTTONDOWN, 1, xy);
            Send(control, WM_LBUTTONUP, 0, xy);
        }

        private static C1InputPanel Panel(Form form, params InputComponent[] items)
        {
            var panel = PanelTests.CreatePanel(form);
            foreach (var item in items)
            {
                panel.Items.Add(item);
            }
            // Lays the panel out and pumps messages, so item bounds and the hosted edit controls
            // exist before any click or key.
            panel.PerformLayout();
            Application.DoEvents();
            return panel;
        }

        [Fact]
        public void TypingInATextBoxChangesItsTextAndEnterCommitsIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputTextBox { Text = "Jane" };
                var panel = Panel(form, box);
                int changed = 0, validating = 0, committed = 0;
                box.TextChanged += (s, e) => changed++;
                box.Validating += (s, e) => validating++;
                box.ChangeCommitted += (s, e) => committed++;

                Assert.True(box.Focus());
                // Focus selects the whole text, so the first character replaces "Jane".
                // TextChanged comes once per character, hence 3.
                Type(box.TextBox, "Ann");
                Assert.Equal("Ann", box.Text);
                Assert.Equal(3, changed);
                Assert.Equal(0, committed);

                // Enter validates and commits once and leaves the focus on the box.
                Key(box.TextBox, Keys.Enter, '\r');
                Assert.Equal(1, validating);
                Assert.Equal(1, committed);
                Assert.Equal("Ann", box.Text);
                Assert.Same(box, panel.FocusedComponent);
            }
        }

        [Fact]
        public void AMaskedTextBoxTakesOnlyTheCharactersItsMaskAllows()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                // Standard mask syntax: '>' upper-cases, 'L' takes a letter, '0' takes a digit and
                // '-' is a literal. From "a1b2x3", '1' and 'x' are rejected and the rest give
                // "AB-23".
                var box = new InputMaskedTextBox { Mask = ">LL-00" };
                Panel(form, box);
                int rejected = 0;
                box.MaskInputRejected += (s, e) => rejected++;

                Assert.True(box.Focus());
                Type(box.MaskedTextBox, "a1b2x3");
                Assert.Equal(2, rejected);
                Assert.True(box.MaskFull);
                Assert.Equal("AB-23", box.Text);
                // The default format keeps the literals; excluding them drops the '-'.
                box.TextMaskFormat = MaskFormat.ExcludePromptAndLiterals;
                Assert.Equal("AB23", box.Text);
            }
        }

        [Fact]
        public void ANumericBoxTakesDigitsAndCommitsTheNumberInsideItsBounds()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputNumericBox { Minimum = 0, Maximum = 120, Format = "N1" };
                Panel(form, box);
                int changed = 0;
                box.ValueChanged += (s, e) => changed++;

                Assert.True(box.Focus());
                // Letters are dropped as typed, so the text reads "150". The value stays 0 until
                // it is committed.
                Type(box.TextBox, "1a5x0");
                Assert.Equal("150", box.Text);
                Assert.Equal(0m, box.Value);

                // Enter clamps 150 to Maximum 120 and formats it with "N1". Comparing with
                // 120m.ToString("N1") keeps the assert independent of the culture's separators.
                Key(box.TextBox, Keys.Enter, '\r');
                Assert.Equal(120m, box.Value);
                Assert.Equal(120m.ToString("N1"), box.Text);
                // One ValueChanged, from the commit, and none while typing.
                Assert.Equal(1, changed);
            }
        }

        [Fact]
        public void ACheckBoxTogglesByClickAndBySpace()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var check = new InputCheckBox { Text = "Subscribe" };
                var panel = Panel(form, check);
                int changed = 0;
                check.CheckedChanged += (s, e) => changed++;

                Click(panel, check);
                Assert.True(check.Checked);
                Assert.Same(check, panel.FocusedComponent);

                // A check box hosts no edit control, so its keys go to the panel.
                Key(panel, Keys.Space, ' ');
                Assert.False(check.Checked);
                Assert.Equal(2, changed);
            }
        }

        [Fact]
        public void CheckingARadioButtonUnchecksTheOthersOfItsGroup()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                // None of the three has a GroupName, so they share one group.
                var mail = new InputRadioButton { Text = "E-mail", Checked = true };
                var post = new InputRadioButton { Text = "Post" };
                var phone = new InputRadioButton { Text = "Phone" };
                var panel = Panel(form, mail, post, phone);

                Click(panel, post);
                Assert.True(post.Checked);
                Assert.False(mail.Checked);

                Key(panel, Keys.Down);
                Assert.True(phone.Checked);
                Assert.False(post.Checked);
                Assert.False(mail.Checked);
            }
        }

        [Fact]
        public void TheArrowKeysTakeTheFocusToTheRadioButtonTheyCheck()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var mail = new InputRadioButton { Text = "E-mail", Checked = true };
                var post = new InputRadioButton { Text = "Post" };
                var phone = new InputRadioButton { Text = "Phone" };
                var panel = Panel(form, mail, post, phone);

                Assert.True(mail.Focus());
                // Down moves the focus to the next button of the group and checks it.
                Key(panel, Keys.Down);
                Assert.Same(post, panel.FocusedComponent);
                Key(panel, Keys.Down);
                Assert.True(phone.Checked);
                Key(panel, Keys.Up);
                Assert.True(post.Checked);
                Assert.Same(post, panel.FocusedComponent);
            }
        }

        [Fact]
        public void AnOptionChosenByMouseOrKeysDeselectsTheOtherOptionsOfItsComboBox()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var red = new InputOption("Red");
                var green = new InputOption("Green");
                var blue = new InputOption("Blue");
                var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList };
                combo.Items.Add(red);
                combo.Items.Add(green);
                combo.Items.Add(blue);
                // Index 0 selects red before the panel is shown.
                combo.SelectedIndex = 0;
                var panel = Panel(form, combo);

                Click(panel, combo);
                var list = C1.Framework.PopupFormBase.Current.View;
                // Height * 5 / 6 is the middle of the third of three equal rows, where blue lies.
                Click(list, new Point(list.ClientSize.Width / 2, list.ClientSize.Height * 5 / 6));
                Assert.True(blue.Selected);
                Assert.False(red.Selected);
                // Choosing an option closes the popup.
                Assert.Null(C1.Framework.PopupFormBase.Current);

                // With the list closed, Up moves the selection one back, from blue to green.
                Key(panel, Keys.Up);
                Assert.True(green.Selected);
                Assert.False(blue.Selected);
                Assert.False(red.Selected);
                Assert.Equal("Green", combo.Text);
            }
        }

        // The rules the jobs rest on.

        [Fact]
        public void EscapeRestoresTheTextLastCommittedByEnter()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputTextBox { Text = "Jane" };
                var masked = new InputMaskedTextBox { Mask = "00-00" };
                Panel(form, box, masked);
                int canceled = 0;
                box.ChangeCanceled += (s, e) => canceled++;

                Assert.True(box.Focus());
                Type(box.TextBox, "Ann");
                // This commit makes "Ann" the text that Escape returns to, in place of "Jane".
                Key(box.TextBox, Keys.Enter, '\r');
                Type(box.TextBox, "Bob");
                Key(box.TextBox, Keys.Escape, '\x1b');
                Assert.Equal("Ann", box.Text);
                Assert.Equal(1, canceled);

                Assert.True(masked.Focus());
                Type(masked.MaskedTextBox, "1234");
                Key(masked.MaskedTextBox, Keys.Enter, '\r');
                Type(masked.MaskedTextBox, "5678");
                // The masked box keeps its literal and, like the text box, goes back to the last
                // committed text.
                Assert.Equal("56-78", masked.Text);
                Key(masked.MaskedTextBox, Keys.Escape, '\x1b');
                Assert.Equal("12-34", masked.Text);
            }
        }

        [Fact]
        public void AValidatingHandlerThatCancelsKeepsTheEditUncommitted()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputTextBox { Text = "Jane" };
                Panel(form, box);
                int committed = 0;
                box.ChangeCommitted += (s, e) => committed++;
                // Cancels while the text is shorter than three characters.
                box.Validating += (s, e) => e.Cancel = box.Text.Length < 3;

                Assert.True(box.Focus());
                Type(box.TextBox, "Al");
                Key(box.TextBox, Keys.Enter, '\r');
                // A canceled validation raises no commit and keeps the typed text as it is.
                Assert.Equal(0, committed);
                Assert.Equal("Al", box.Text);

                // After the refused Enter the text is no longer all selected, so "x" is appended,
                // giving "Alx".
                Type(box.TextBox, "x");
                Key(box.TextBox, Keys.Enter, '\r');
                Assert.Equal(1, committed);
                // "Alx" is now the committed text, so Escape has nothing to undo.
                Key(box.TextBox, Keys.Escape, '\x1b');
                Assert.Equal("Alx", box.Text);
            }
        }

        [Fact]
        public void AReadOnlyBoxRefusesTypingAndAReadOnlyPanelKeepsItsCheckBoxes()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputTextBox { Text = "Jane", ReadOnly = true };
                var check = new InputCheckBox { Text = "Subscribe" };
                var panel = Panel(form, box, check);

                Assert.True(box.Focus());
                Type(box.TextBox, "Ann");
                Assert.Equal("Jane", box.Text);

                // A read-only panel refuses the click even though the check box itself is not
                // read-only.
                panel.ReadOnly = true;
                Click(panel, check);
                Assert.False(check.Checked);
            }
        }

        [Fact]
        public void ABoxDisabledAfterItIsShownRefusesTyping()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputTextBox { Text = "Jane" };
                var panel = Panel(form, box);

                // Disabled only after the panel has laid out and shown the box, then repainted.
                box.Enabled = false;
                panel.Refresh();
                Type(box.TextBox, "Ann");
                Assert.Equal("Jane", box.Text);
            }
        }

        [Fact]
        public void ANumericBoxKeepsItsValueInsideItsBoundsAndRefusesTextThatIsNoNumber()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputNumericBox { Minimum = 0, Maximum = 120, Format = "0" };
                Panel(form, box);

                box.Value = 500;
                Assert.Equal(120m, box.Value);
                // BoundValue is clamped like Value: -3 becomes Minimum 0.
                box.BoundValue = -3;
                Assert.Equal(0m, box.Value);
                box.BoundValue = DBNull.Value;
                Assert.True(box.ValueIsNull);
                Assert.Equal("", box.Text);
                Assert.Equal(DBNull.Value, box.BoundValue);
                // A double read back through BoundValue comes out as the decimal 30m.
                box.BoundValue = 30.0;
                Assert.Equal(30m, box.BoundValue);
                // Raising Minimum above the value pulls the value up to 50 and reformats the text
                // with "0".
                box.Minimum = 50;
                Assert.Equal(50m, box.Value);
                Assert.Equal("50", box.Text);

                Assert.True(box.Focus());
                // "1-2" is not a number. Enter leaves the value at 50 and the text as typed, and
                // Escape restores the formatted value.
                Type(box.TextBox, "1-2");
                Key(box.TextBox, Keys.Enter, '\r');
                Assert.Equal(50m, box.Value);
                Assert.Equal("1-2", box.Text);
                Key(box.TextBox, Keys.Escape, '\x1b');
                Assert.Equal("50", box.Text);
            }
        }

        [Fact]
        public void AThreeStateCheckBoxCyclesThroughIndeterminate()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var check = new InputCheckBox { Text = "Subscribe", ThreeState = true, Checked = true };
                var panel = Panel(form, check);
                Assert.True(check.Focus());

                // A three-state box cycles Checked, Indeterminate, Unchecked. Indeterminate reads
                // Checked as false and BoundValue as DBNull.
                Key(panel, Keys.Space, ' ');
                Assert.Equal(CheckState.Indeterminate, check.CheckState);
                Assert.False(check.Checked);
                Assert.Equal(DBNull.Value, check.BoundValue);
                Key(panel, Keys.Space, ' ');
                Assert.Equal(CheckState.Unchecked, check.CheckState);
                Key(panel, Keys.Space, ' ');
                Assert.Equal(CheckState.Checked, check.CheckState);
            }
        }

        [Fact]
        public void RadioGroupsFollowTheirGroupNamesAndAClickNeverUnchecks()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                // mail and post have no group name and share one group; small and large form the
                // "size" group.
                var mail = new InputRadioButton { Text = "E-mail", Checked = true };
                var post = new InputRadioButton { Text = "Post" };
                var small = new InputRadioButton { Text = "Small", GroupName = "size", Checked = true };
                var large = new InputRadioButton { Text = "Large", GroupName = "size" };
                var panel = Panel(form, mail, post, small, large);
                int changed = 0;
                mail.CheckedChanged += (s, e) => changed++;

                // Clicking the checked button keeps it checked and raises nothing. The single
                // change counted at the end comes from setting post.
                Click(panel, mail);
                Assert.True(mail.Checked);

                Click(panel, large);
                Assert.True(large.Checked);
                Assert.False(small.Checked);
                Assert.True(mail.Checked);

                // From large, Up stays inside the "size" group.
                Key(panel, Keys.Up);
                Assert.True(small.Checked);
                Assert.False(large.Checked);

                // Checking from code also unchecks the rest of the group, with one CheckedChanged,
                // and leaves the other group alone.
                post.Checked = true;
                Assert.False(mail.Checked);
                Assert.Equal(1, changed);
                Assert.True(small.Checked);
            }
        }

        [Fact]
        public void LeavingABoxByTabCommitsItsText()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputTextBox { Text = "Jane" };
                var number = new InputNumericBox { Maximum = 120 };
                var check = new InputCheckBox { Text = "Subscribe" };
                var panel = Panel(form, box, number, check);
                int committed = 0;
                box.ChangeCommitted += (s, e) => committed++;

                Assert.True(box.Focus());
                Type(box.TextBox, "Ann");
                // Tab commits the text and moves the focus to the next item in Items order.
                Key(box.TextBox, Keys.Tab);
                Assert.Equal(1, committed);
                Assert.Same(number, panel.FocusedComponent);

                Type(number.TextBox, "42");
                Key(number.TextBox, Keys.Tab);
                Assert.Equal(42m, number.Value);
                Assert.Same(check, panel.FocusedComponent);
                Assert.Equal("Ann", box.Text);
            }
        }

        [Fact]
        public void TheBoxOfATextOrMaskedBoxSpansTheWidthOfItsComponent()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var box = new InputTextBox { Text = "Jane", Width = 200 };
                var masked = new InputMaskedTextBox { Mask = "00" };
                var panel = Panel(form, box, masked);

                Rectangle item = panel.GetItemBounds(box);
                Assert.Equal(200, item.Width);
                // The edit box must end within 12 pixels of the item's right edge.
                Assert.InRange(box.TextBox.Right, item.Right - 12, item.Right);
                item = panel.GetItemBounds(masked);
                Assert.InRange(masked.MaskedTextBox.Right, item.Right - 12, item.Right);
            }
        }
    
        [Fact]
        public void ARadioButtonIsPaintedRoundWhereACheckBoxIsSquare()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var check = new InputCheckBox { Text = "Subscribe" };
                var radio = new InputRadioButton { Text = "Post" };
                var panel = Panel(form, check, radio);

                using (var bmp = PanelTests.Paint(panel))
                {
                    Assert.True(GlyphHasCorner(bmp, panel.GetItemBounds(check)));
                    Assert.False(GlyphHasCorner(bmp, panel.GetItemBounds(radio)));
                }
            }
        }

        /// <summary>
        /// Whether the top left corner of the box of the glyph (what is painted in the first
        /// 20 pixels of the item) is painted.
        /// </summary>
        private static bool GlyphHasCorner(Bitmap bmp, Rectangle item)
        {
            // Read near the bitmap's bottom right corner, which is taken to be background.
            Color back = bmp.GetPixel(bmp.Width - 2, bmp.Height - 2);
            int left = int.MaxValue, top = int.MaxValue;
            // Scans only the first 20 pixel columns of the item, where the glyph is painted.
            for (int x = item.Left; x < item.Left + 20; x++)
            {
                for (int y = item.Top; y < item.Bottom; y++)
                {
                    if (bmp.GetPixel(x, y) != back)
                    {
                        left = Math.Min(left, x);
                        top = Math.Min(top, y);
                    }
                }
            }
            // Something must have been painted, or the corner test would have no meaning.
            Assert.True(left < int.MaxValue);
            // The corner of the painted bounding box is painted for a square glyph and stays
            // background for a round one.
            return bmp.GetPixel(left, top) != back;
        }
}
}
