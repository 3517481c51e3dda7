using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// InputComboBox, InputMenu and InputSplitButton with their drop-downs, driven by keys and
    /// clicks as WinForms delivers them.
    /// </summary>
    public class ComboMenuTests : IDisposable
    {
        /// <summary>
        /// Win32 message ids for the messages the tests hand straight to a control.
        /// </summary>
        private const int WM_KEYDOWN = 0x100, WM_CHAR = 0x102, WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_LBUTTONUP = 0x202;

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards. Closing every popup
        /// here means the next test starts with PopupFormBase.Current null.
        /// </summary>
        public void Dispose()
        {
            PopupFormBase.CloseAll();
        }

        private static PanelTests.TestPanel CreatePanel(Form form)
        {
            return PanelTests.CreatePanel<PanelTests.TestPanel>(form);
        }

        /// <summary>Adds the component to the panel, lays the panel out and lets it settle.</summary>
        private static T Add<T>(PanelTests.TestPanel panel, T item) where T : InputComponent
        {
            panel.Items.Add(item);
            panel.PerformLayout();
            // Pumps pending messages so handle creation and layout are done before the test reads
            // bounds or sends input.
            Application.DoEvents();
            return item;
        }

        private static InputComboBox Combo(PanelTests.TestPanel panel, InputComboBoxStyle style)
        {
            var combo = new InputComboBox { DropDownStyle = style };
            combo.Items.Add(new InputOption("Apple"));
            combo.Items.Add(new InputOption("Banana"));
            combo.Items.Add(new InputOption("Cherry"));
            return Add(panel, combo);
        }

        /// <summary>A list-only combo of 20 items that shows 5 at a time.</summary>
        private static InputComboBox LongCombo(PanelTests.TestPanel panel)
        {
            var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList, MaxDropDownItems = 5 };
            for (int i = 0; i < 20; i++)
                combo.Items.Add(new InputOption("Item " + i));
            return Add(panel, combo);
        }

        /// <summary>
        /// Hands a message to a control (the combo's text box, a popup's view) as the message
        /// loop does: PreProcessMessage first for a key, then the control's window procedure.
        /// </summary>
        private static void Send(Control control, int msg, int wparam, int lparam = 0)
        {
            var m = Message.Create(control.Handle, msg, (IntPtr)wparam, (IntPtr)lparam);
            // When PreProcessMessage returns true, the key was taken as a command or dialog key,
            // and the message loop would not dispatch it. Calling WndProc as well would handle the
            // key twice.
            if (msg == WM_KEYDOWN && control.PreProcessMessage(ref m))
                return;
            // WndProc is protected, so it is reached through reflection.
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { m });
        }

        /// <summary>
        /// A left click at a point of a control, with the pointer there.
        /// </summary>
        private static void ClickAt(Control control, Point p)
        {
            // Moves the real pointer as well, so code that reads the pointer's screen position
            // agrees with the message's point.
            Cursor.Position = control.PointToScreen(p);
            // Y goes in the high word and X in the low word, e.g. (30, 12) gives 0x000C001E. This
            // packing is only right for coordinates from 0 to 65535.
            int lparam = (p.Y << 16) | p.X;
            // The move comes first so any hover or hot-item state is on the clicked point before
            // the button goes down.
            Send(control, WM_MOUSEMOVE, 0, lparam);
            Send(control, WM_LBUTTONDOWN, 1, lparam);
            Send(control, WM_LBUTTONUP, 0, lparam);
        }

        private static void Type(Control control, string text)
        {
            foreach (char c in text)
                Send(control, WM_CHAR, c);
        }

        [Fact]
        public void DownAndUpSelectTheNextAndPreviousItemAndRaiseSelectedIndexChanged()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = Combo(panel, InputComboBoxStyle.DropDownList);
                int changes = 0;
                combo.SelectedIndexChanged += (s, e) => changes++;
                Assert.True(combo.Focus());
                panel.Key(Keys.Down);
                Assert.Equal(0, combo.SelectedIndex);
                panel.Key(Keys.Down);
                Assert.Equal(1, combo.SelectedIndex);
                Assert.Equal("Banana", combo.Text);
                Assert.Same(combo.Items[1], combo.SelectedItem);
                panel.Key(Keys.Up);
                Assert.Equal(0, combo.SelectedIndex);
                Assert.Equal("Apple", combo.Text);
                // Three changes: -1 to 0, 0 to 1 and 1 to 0.
                Assert.Equal(3, changes);
            }
        }

        [Fact]
        public void F4AndAltDownOpenTheListEscapeClosesItAndEnterTakesTheChoice()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = Combo(panel, InputComboBoxStyle.DropDownList);
                combo.SelectedIndex = 0;
                int committed = 0;
                combo.ChangeCommitted += (s, e) => committed++;
                Assert.True(combo.Focus());

                panel.Key(Keys.F4);
                Assert.NotNull(PopupFormBase.Current);
                Assert.True(PopupFormBase.Current.Visible);
                panel.Key(Keys.Down);
                // While the list is open, Down moves the highlight. The selection only changes on
                // Enter.
                Assert.Equal(1, combo.HighlightedIndex);
                panel.Key(Keys.Escape);
                Assert.Null(PopupFormBase.Current);
                Assert.Equal("Apple", combo.Text);
                Assert.Equal(0, combo.SelectedIndex);

                panel.Key(Keys.Alt | Keys.Down);
                Assert.NotNull(PopupFormBase.Current);
                panel.Key(Keys.Down);
                panel.Key(Keys.Down);
                panel.Key(Keys.Enter);
                Assert.Null(PopupFormBase.Current);
                Assert.Equal(2, combo.SelectedIndex);
                Assert.Equal("Cherry", combo.Text);
                // Escape committed nothing, so the single commit is Enter's.
                Assert.Equal(1, committed);
            }
        }

        [Fact]
        public void ClickingTheArrowOpensTheListAndClickingAnItemChoosesIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = Combo(panel, InputComboBoxStyle.DropDown);
                int committed = 0;
                combo.ChangeCommitted += (s, e) => committed++;
                Rectangle r = panel.GetItemBounds(combo);

                // Four pixels in from the right edge is on the drop-down arrow.
                panel.ClickPoint(new Point(r.Right - 4, r.Top + r.Height / 2));
                var popup = PopupFormBase.Current;
                Assert.NotNull(popup);
                Size list = popup.View.ClientSize;
                // The three items fill the list's height in thirds, and 5/6 of it is the middle of
                // the third row. For example, with a height of 75, y is 62, which is in the row
                // from 50 to 75, index 2.
                ClickAt(popup.View, new Point(list.Width / 2, list.Height * 5 / 6));

                Assert.Null(PopupFormBase.Current);
                Assert.Equal(2, combo.SelectedIndex);
                Assert.Equal("Cherry", combo.Text);
                Assert.Same(combo.Items[2], combo.SelectedOption);
                Assert.Equal(1, committed);
            }
        }

        [Fact]
        public void TypingAppendsTheRestOfTheFirstMatchingItem()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = Combo(panel, InputComboBoxStyle.DropDown);
                Assert.True(combo.Focus());
                Type(combo.TextBox, "b");
                Assert.Equal("Banana", combo.Text);
                Assert.Equal(1, combo.SelectedIndex);
                // The appended tail is left selected, so the next typed character replaces it.
                Assert.Equal("anana", combo.TextBox.SelectedText);
            }
        }

        [Fact]
        public void AnEditableComboKeepsFreeTextWhileAListOnlyComboSearchesItsItems()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var edit = Combo(panel, InputComboBoxStyle.DropDown);
                var list = Combo(panel, InputComboBoxStyle.DropDownList);

                Assert.True(edit.Focus());
                Type(edit.TextBox, "Grape");
                Assert.Equal("Grape", edit.Text);
                Assert.Equal(-1, edit.SelectedIndex);

                Assert.True(list.Focus());
                // The list-only combo is typed at through the panel, and "ch" finds the first item
                // that starts with it.
                Type(panel, "ch");
                Assert.Equal("Cherry", list.Text);
                Assert.Equal(2, list.SelectedIndex);
                // "chx" matches no item, and the selection stays where it was.
                Type(panel, "x");
                Assert.Equal("Cherry", list.Text);
            }
        }

        public class Fruit
        {
            public string Name { get; set; }
            public string Code { get; set; }
        }

        /// <summary>A binding target that refuses the code "x".</summary>
        public class Pick
        {
            private string _code;

            public string Code
            {
                get { return _code; }
                set
                {
                    // Kiwi's code is "x", so selecting Kiwi makes the SelectedValue binding push a
                    // value this setter refuses.
                    if (value == "x")
                        throw new ArgumentException(value);
                    _code = value;
                }
            }
        }

        [Fact]
        public void ADataSourceBecomesTheItemsAndKeysSelectFromIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList };
                panel.Items.Add(combo);
                combo.DataSource = new[] { "Red", "Green", "Blue" };
                panel.PerformLayout();
                Application.DoEvents();
                Assert.True(combo.Focus());

                Assert.Equal(3, combo.Items.Count);
                panel.Key(Keys.End);
                Assert.Equal(2, combo.SelectedIndex);
                Assert.Equal("Blue", combo.SelectedItem);
                Assert.Equal("Blue", combo.Text);
                panel.Key(Keys.Up);
                Assert.Equal("Green", combo.SelectedItem);
                Assert.Equal("Green", combo.Text);

                // A list whose first element is null needs a DisplayMember, as a list of objects does.
                var unnamed = new object[] { null, "Red" };
                combo.DataSource = unnamed;
                Assert.Same(unnamed, combo.DataSource);

                var rows = new BindingList<Fruit>
                {
                    new Fruit { Name = "Apple", Code = "a" },
                    new Fruit { Name = "Kiwi", Code = "x" },
                    new Fruit { Name = "Unknown" }
                };
                combo.DataSource = rows;
                combo.DisplayMember = "Name";
                combo.ValueMember = "Code";
                var pick = new Pick();
                // A Text binding is present as well, so the SelectedValue binding is tested
                // alongside it.
                combo.DataBindings.Add("Text", new Fruit(), "Name");
                combo.DataBindings.Add("SelectedValue", pick, "Code");
                // A value that the bound source refuses is not kept as the selected value.
                Assert.Throws<ArgumentException>(() => combo.SelectedIndex = 1);
                combo.SelectedIndex = 0;
                Assert.Equal("a", combo.SelectedValue);
                // The binding writes to the target only when the selection succeeds. The refused
                // "x" never reached pick.Code.
                Assert.Equal("a", pick.Code);

                // A row whose value is null stays selected until the list changes.
                combo.DataBindings.Clear();
                // Index 2 is "Unknown", whose Code is null.
                combo.SelectedIndex = 2;
                Assert.Null(combo.SelectedValue);
                rows.Add(new Fruit { Name = "Cherry", Code = "c" });
                // Adding to the BindingList raises ListChanged, which the combo's Items follows.
                Assert.Equal(4, combo.Items.Count);
            }
        }

        [Fact]
        public void TheListShowsMaxDropDownItemsRowsAndScrollsToTheChosenOne()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = LongCombo(panel);
                Assert.True(combo.Focus());

                panel.Key(Keys.F4);
                panel.Key(Keys.End);
                var view = PopupFormBase.Current.View;
                Size size = view.ClientSize;
                // After End the list shows its last five rows, 15 to 19, each a fifth of the
                // height. Height/10 is the middle of the top row. For example, with a height of
                // 100, y is 10, which is in the row from 0 to 20, so the click picks item 15.
                ClickAt(view, new Point(size.Width / 2, size.Height / 10));
                Assert.Equal(15, combo.SelectedIndex);
                Assert.Equal("Item 15", combo.Text);
            }
        }

        [Fact]
        public void TheWheelOverTheOpenListScrollsIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = LongCombo(panel);
                Assert.True(combo.Focus());

                panel.Key(Keys.F4);
                var view = PopupFormBase.Current.View;
                Size size = view.ClientSize;
                Point p = new Point(size.Width / 2, size.Height / 2);
                Cursor.Position = view.PointToScreen(p);
                // Mono's window procedure reads the wheel's point as a client point.
                const int WM_MOUSEWHEEL = 0x20A;
                for (int i = 0; i < 3; i++)
                    Send(view, WM_MOUSEWHEEL, -120 << 16, (p.Y << 16) | p.X);
                // The top row is no longer the first item.
                ClickAt(view, new Point(size.Width / 2, 2));
                Assert.True(combo.SelectedIndex > 0, combo.Text);
            }
        }

        [Fact]
        public void EnterOpensTheMenuDownMovesToAnItemAndEnterClicksIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var menu = new InputMenu { Text = "File" };
                var open = new InputButton { Text = "Open" };
                var save = new InputButton { Text = "Save" };
                menu.Items.Add(open);
                menu.Items.Add(new InputSeparator());
                menu.Items.Add(save);
                Add(panel, menu);
                int opened = 0, saved = 0;
                open.Click += (s, e) => opened++;
                save.Click += (s, e) => saved++;
                Assert.True(menu.Focus());

                panel.Key(Keys.Enter);
                Assert.True(menu.DroppedDown);
                var popup = PopupFormBase.Current;
                Assert.NotNull(popup);
                // Down from Open passes the separator and lands on Save.
                Send(popup.View, WM_KEYDOWN, (int)Keys.Down);
                // Enter is sent both as a key-down and as a character, as a keyboard delivers it.
                // The assertions require the pair to make exactly one click.
                Send(popup.View, WM_KEYDOWN, (int)Keys.Enter);
                Send(popup.View, WM_CHAR, 13);
                Assert.Equal(0, opened);
                Assert.Equal(1, saved);
                Assert.False(menu.DroppedDown);
                Assert.Null(PopupFormBase.Current);
            }
        }

        [Fact]
        public void ClickingTheMenuOpensItsItemsAndClickingOneClicksOrChecksIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var menu = new InputMenu { Text = "View" };
                var wrap = new InputCheckBox { Text = "Word wrap" };
                var zoom = new InputButton { Text = "Zoom" };
                menu.Items.Add(wrap);
                menu.Items.Add(zoom);
                Add(panel, menu);
                int zooms = 0;
                zoom.Click += (s, e) => zooms++;
                Rectangle r = panel.GetItemBounds(menu);
                var button = PanelTests.Center(r);

                panel.ClickPoint(button);
                Assert.True(menu.DroppedDown);
                var view = PopupFormBase.Current.View;
                Size size = view.ClientSize;
                // A check box toggles and the menu stays open; a button clicks and closes it.
                ClickAt(view, new Point(size.Width / 2, size.Height / 4));
                Assert.True(wrap.Checked);
                Assert.True(menu.DroppedDown);

                // The old size is reused, so this relies on the view's size not changing when the
                // check box toggles.
                view = PopupFormBase.Current.View;
                ClickAt(view, new Point(size.Width / 2, size.Height * 3 / 4));
                Assert.Equal(1, zooms);
                Assert.False(menu.DroppedDown);
                Assert.Null(PopupFormBase.Current);
            }
        }

        [Fact]
        public void RightOpensASubMenuWhoseItemEnterClicksAndLeftAndEscapeCloseTheMenus()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var menu = new InputMenu { Text = "File" };
                var recent = new InputMenu { Text = "Recent" };
                var first = new InputButton { Text = "a.txt" };
                recent.Items.Add(first);
                menu.Items.Add(new InputButton { Text = "New" });
                menu.Items.Add(recent);
                Add(panel, menu);
                int clicks = 0;
                first.Click += (s, e) => clicks++;
                Assert.True(menu.Focus());

                panel.Key(Keys.F4);
                var top = PopupFormBase.Current;
                Send(top.View, WM_KEYDOWN, (int)Keys.Down);
                Send(top.View, WM_KEYDOWN, (int)Keys.Right);
                Assert.True(recent.DroppedDown);
                var sub = PopupFormBase.Current;
                Assert.NotSame(top, sub);
                // Left closes only the sub-menu, and the top popup becomes Current again.
                Send(sub.View, WM_KEYDOWN, (int)Keys.Left);
                Assert.False(recent.DroppedDown);
                Assert.Same(top, PopupFormBase.Current);

                Send(top.View, WM_KEYDOWN, (int)Keys.Right);
                sub = PopupFormBase.Current;
                // Here the Enter character alone clicks, with no key-down before it.
                Send(sub.View, WM_CHAR, 13);
                Assert.Equal(1, clicks);
                Assert.Null(PopupFormBase.Current);
                Assert.False(menu.DroppedDown);

                panel.Key(Keys.F4);
                Assert.True(menu.DroppedDown);
                // Escape sent as a character closes the menu.
                Send(PopupFormBase.Current.View, WM_CHAR, 27);
                Assert.False(menu.DroppedDown);
                Assert.Null(PopupFormBase.Current);
            }
        }

        [Fact]
        public void AMenuButtonLightsUpWhileThePointerIsOnIt()
        {
            using (var form = new Form { Width = 300, Height = 200 })
            {
                var panel = CreatePanel(form);
                var menu = new InputMenu { Text = "Menu" };
                menu.Items.Add(new InputButton { Text = "Alpha" });
                panel.Items.Add(menu);
                panel.PerformLayout();
                Rectangle r = panel.GetItemBounds(menu);
                // Inside the border, left of the text.
                Point inside = new Point(r.Left + 3, r.Top + r.Height / 2);
                Func<int> shade = () =>
                {
                    using (var bmp = PanelTests.Paint(panel))
                    {
                        return bmp.GetPixel(inside.X, inside.Y).ToArgb();
                    }
                };
                // This point is 60 and 40 pixels past the item's corner, away from the menu. It
                // gives the colour with nothing lit.
                panel.Hover(new Point(r.Right + 60, r.Bottom + 40));
                int normal = shade();

                panel.Hover(inside);
                Assert.NotEqual(normal, shade());
                panel.Hover(new Point(r.Right + 60, r.Bottom + 40));
                Assert.Equal(normal, shade());
            }
        }

        [Fact]
        public void TheSplitButtonsMainPartClicksAndItsArrowOpensTheDropDown()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var split = new InputSplitButton { Text = "Print" };
                split.Items.Add(new InputButton { Text = "Preview" });
                Add(panel, split);
                int clicks = 0;
                split.Click += (s, e) => clicks++;
                Rectangle r = panel.GetItemBounds(split);
                // Five pixels from the left is on the main part, and four from the right is on the
                // arrow.
                var main = new Point(r.Left + 5, r.Top + r.Height / 2);
                var arrow = new Point(r.Right - 4, r.Top + r.Height / 2);

                panel.ClickPoint(main);
                Assert.Equal(1, clicks);
                Assert.False(split.DroppedDown);

                panel.ClickPoint(arrow);
                Assert.True(split.DroppedDown);
                // Opening through the arrow does not raise Click.
                Assert.Equal(1, clicks);
            }
        }

        [Fact]
        public void SelectionRules()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList };
                combo.Items.Add(new InputGroupHeader { Text = "Fruit" });
                combo.Items.Add(new InputOption("Apple"));
                combo.Items.Add(new InputOption("Banana"));
                combo.Items.Add(new InputGroupHeader { Text = "Nuts" });
                combo.Items.Add(new InputOption("Cashew"));
                Add(panel, combo);
                int changed = 0, canceled = 0;
                combo.SelectedIndexChanged += (s, e) => changed++;
                combo.ChangeCanceled += (s, e) => canceled++;
                Assert.True(combo.Focus());

                // Down starts at the first option, skipping a group header.
                panel.Key(Keys.Down);
                Assert.Equal(1, combo.SelectedIndex);
                // A header between options is skipped too.
                panel.Key(Keys.Down);
                panel.Key(Keys.Down);
                Assert.Equal(4, combo.SelectedIndex);
                Assert.Equal("Cashew", combo.Text);
                Assert.Same(combo.Items[4], combo.SelectedOption);
                // Down at the last option stays there and raises nothing.
                panel.Key(Keys.Down);
                Assert.Equal(4, combo.SelectedIndex);
                // Three changes: -1 to 1, 1 to 2, and 2 to 4 past the header at 3. The final Down
                // adds none.
                Assert.Equal(3, changed);
                // Escape brings back the text the combo had when it got the focus.
                panel.Key(Keys.Escape);
                // The combo had no text when it got the focus, so Escape clears the selection.
                Assert.Equal(-1, combo.SelectedIndex);
                Assert.Equal("", combo.Text);
                Assert.Null(combo.SelectedItem);
                Assert.Equal(1, canceled);
            }
        }

        [Fact]
        public void AutoCompleteRules()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var combo = Combo(panel, InputComboBoxStyle.DropDown);
                // This becomes index 3, after the three items Combo adds.
                combo.Items.Add(new InputOption("apple pie"));
                Assert.True(combo.Focus());

                // Append: each typed character replaces the completed tail and completes again,
                // so typing on past one item's text moves to a longer one.
                Type(combo.TextBox, "apple ");
                Assert.Equal("apple pie", combo.Text);
                Assert.Equal("pie", combo.TextBox.SelectedText);
                Assert.Equal(3, combo.SelectedIndex);

                // None: the typed text stays as typed; an item of the same text, whatever its
                // case, is selected, else the first that starts with it.
                combo.AutoCompleteMode = InputAutoCompleteMode.None;
                // Selecting all first makes the typed text replace "apple pie" rather than append
                // to it.
                combo.TextBox.SelectAll();
                Type(combo.TextBox, "BAN");
                Assert.Equal("BAN", combo.Text);
                // "BAN" is not the same text as any item, so the first item starting with it is
                // selected, ignoring case.
                Assert.Equal(1, combo.SelectedIndex);
                Type(combo.TextBox, "ANA");
                Assert.Equal("BANANA", combo.Text);
                Assert.Equal(1, combo.SelectedIndex);
                // "BANANAS" neither equals nor starts any item, so nothing stays selected.
                Type(combo.TextBox, "S");
                Assert.Equal(-1, combo.SelectedIndex);
            }
        }

        [Fact]
        public void MenuKeyboardRules()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = CreatePanel(form);
                var menu = new InputMenu { Text = "Edit" };
                var names = new[] { "Undo", "Cut", "Copy", "Paste" };
                var clicked = new List<string>();
                foreach (string name in names)
                {
                    var item = new InputButton { Text = name };
                    item.Click += (s, e) => clicked.Add(((InputButton)s).Text);
                    menu.Items.Add(item);
                    if (name == "Undo")
                        menu.Items.Add(new InputSeparator());
                }
                ((InputButton)menu.Items[3]).Enabled = false; // Copy
                Add(panel, menu);
                Assert.True(menu.Focus());

                // Current is read at each call, because the popup closes after each enter and is
                // opened again with Space.
                Action<Keys> key = k => Send(PopupFormBase.Current.View, WM_KEYDOWN, (int)k);
                Action enter = () => Send(PopupFormBase.Current.View, WM_CHAR, 13);

                // Opening puts the first item under the keys; Up from it wraps to the last.
                panel.Key(Keys.Space);
                key(Keys.Up);
                enter();
                // Down from the last wraps to the first; separators and disabled items are passed.
                panel.Key(Keys.Space);
                key(Keys.Up);
                key(Keys.Down);
                enter();
                panel.Key(Keys.Space);
                // From Undo, Down passes the separator to Cut, and a second Down passes the
                // disabled Copy to Paste.
                key(Keys.Down);
                key(Keys.Down);
                enter();
                // End and Home go to the last and first.
                panel.Key(Keys.Space);
                key(Keys.End);
                enter();
                panel.Key(Keys.Space);
                key(Keys.End);
                key(Keys.Home);
                enter();
                Assert.Equal(new[] { "Paste", "Undo", "Paste", "Paste", "Undo" }, clicked);
                Assert.False(menu.DroppedDown);
            }
        }
    }
}
