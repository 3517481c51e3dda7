using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// Data binding: the panel populated from a table's fields, values both ways, and the data
    /// navigator's buttons and keys.
    /// </summary>
    public class DataBindingTests
    {
        /// <summary>A panel that takes the mouse as WinForms hands it to the control.</summary>
        class TestPanel : PanelTests.TestPanel
        {
            public void Click(Point p)
            {
                // Pumping messages afterwards lets focus changes and validation finish before the
                // caller checks them.
                ClickPoint(p);
                Application.DoEvents();
            }

            public void Click(InputComponent c)
            {
                var b = GetItemBounds(c);
                // Five pixels in from the left, at mid height. For a check box this point toggles
                // it, as the Active check below shows.
                Click(new Point(b.Left + 5, b.Top + b.Height / 2));
            }

            public void Wheel(Point p, int delta)
            {
                // This calls OnMouseWheel directly, without WM_MOUSEWHEEL, so p is a panel client
                // point and no screen conversion happens.
                OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, delta));
            }
        }

        static TestPanel CreatePanel(Form form)
        {
            return PanelTests.CreatePanel<TestPanel>(form);
        }

        static DataTable MakeTable()
        {
            var t = new DataTable("People");
            t.Columns.Add("FirstName", typeof(string));
            t.Columns.Add("Active", typeof(bool));
            t.Columns.Add("Age", typeof(int));
            t.Columns.Add("Salary", typeof(decimal));
            t.Columns.Add("HireDate", typeof(DateTime));
            t.Rows.Add("Ann", true, 31, 1200.5m, new DateTime(2020, 1, 2));
            t.Rows.Add("Bob", false, 42, 980m, new DateTime(2019, 5, 6));
            t.Rows.Add("Cy", true, 25, 1500m, new DateTime(2021, 7, 8));
            // Accepted rows are Unchanged, so Delete later marks a row Deleted instead of removing
            // it. The filter on RowState below relies on this.
            t.AcceptChanges();
            return t;
        }

        static TestPanel Populate(Form form, DataTable table)
        {
            var panel = CreatePanel(form);
            // An empty data member binds to the table itself. True makes the panel build a
            // component for each column.
            panel.SetDataBinding(table, "", true);
            panel.PerformLayout();
            Application.DoEvents();
            return panel;
        }

        /// <summary>A key as Windows posts it to the focused text box.</summary>
        static void Key(Control c, Keys key)
        {
            // The message goes straight to the window target, with no PreProcessMessage step,
            // unlike Send in the combo tests.
            var m = Message.Create(c.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)key, IntPtr.Zero);
            c.WindowTarget.OnMessage(ref m);
            Application.DoEvents();
        }

        /// <summary>
        /// Clicks one navigator button: the navigator is shown with only that button (so it sits
        /// at the navigator's left), clicked, and then shown as before.
        /// </summary>
        static void Press(TestPanel panel, InputDataNavigator nav, InputNavigatorItems button)
        {
            var keep = nav.NavigatorItems;
            // With a single button shown, that button sits at the navigator's left. With None,
            // only the optional buttons turned on by a Show property are left.
            nav.NavigatorItems = button;
            panel.PerformLayout();
            var b = panel.GetItemBounds(nav);
            // The click is aimed below the top padding, at the middle of the rest. For example,
            // with Top 40, Height 30 and Padding.Top 6, y is 40 + 6 + 12 = 58.
            panel.Click(new Point(b.Left + 8, b.Top + nav.Padding.Top + (b.Height - nav.Padding.Top) / 2));
            nav.NavigatorItems = keep;
            panel.PerformLayout();
            Application.DoEvents();
        }

        static string Caption(InputComponent c)
        {
            // Ampersands are dropped so that a mnemonic marker in a caption does not affect the
            // comparisons.
            return c.Text.Replace("&", "");
        }

        // ---- the jobs ----

        [Fact]
        public void SetDataBindingWithPopulateMakesABoundComponentForEachField()
        {
            using (var form = new Form { Width = 600, Height = 500 })
            {
                var table = MakeTable();
                var panel = Populate(form, table);

                var items = panel.Items.Cast<InputComponent>().ToList();
                // A label and an editor for each column, except the bool column, whose check box
                // carries its own caption. The editors are at indexes 4, 5, 7, 9 and 11.
                Assert.Equal(new[] { typeof(InputGroupHeader), typeof(InputDataNavigator), typeof(InputSeparator),
                    typeof(InputLabel), typeof(InputTextBox), typeof(InputCheckBox),
                    typeof(InputLabel), typeof(InputNumericBox), typeof(InputLabel), typeof(InputNumericBox),
                    typeof(InputLabel), typeof(InputDatePicker) }, items.Select(i => i.GetType()));
                Assert.Equal("People", items[0].Text);
                Assert.Same(table, panel.DataSource);
                Assert.Same(table, ((InputDataNavigator)items[1]).DataSource);
                // Column names are split into words, and a colon is added for a label.
                Assert.Equal("First Name:", Caption(items[3]));
                Assert.Equal("Active", Caption(items[5]));
                Assert.Equal("Hire Date:", Caption(items[10]));

                Assert.Equal("Ann", items[4].Text);
                Assert.True(((InputCheckBox)items[5]).Checked);
                Assert.Equal(31m, ((InputNumericBox)items[7]).Value);
                Assert.Equal(1200.5m, ((InputNumericBox)items[9]).Value);
                Assert.Equal(new DateTime(2020, 1, 2), ((InputDatePicker)items[11]).Value);
                foreach (var i in new[] { 4, 5, 7, 9, 11 })
                    Assert.Equal(1, items[i].DataBindings.Count);
                Assert.True(panel.GetItemBounds(items[11]).Width > 0);
            }
        }

        [Fact]
        public void MovingTheRowShowsItsValuesAndAValidatedEditIsWrittenBack()
        {
            using (var form = new Form { Width = 600, Height = 500 })
            {
                var table = MakeTable();
                var panel = Populate(form, table);
                // The exact-type match leaves out components derived from InputTextBox, which
                // OfType would also return.
                var name = (InputTextBox)panel.Items.Cast<InputComponent>().Single(c => c.GetType() == typeof(InputTextBox));
                var active = panel.Items.OfType<InputCheckBox>().Single();
                var age = panel.Items.OfType<InputNumericBox>().First();
                var hired = panel.Items.OfType<InputDatePicker>().Single();

                // The form's BindingContext gives the same currency manager the panel is bound to,
                // so moving it moves the panel.
                form.BindingContext[table].Position = 1;
                Application.DoEvents();
                Assert.Equal("Bob", name.Text);
                Assert.False(active.Checked);
                Assert.Equal(42m, age.Value);
                Assert.Equal(new DateTime(2019, 5, 6), hired.Value);

                panel.Click(name);
                Assert.Same(name, panel.FocusedComponent);
                name.TextBox.Text = "Bobby";
                // The edit is not in the row yet; it is written back only when the box is
                // validated.
                Assert.Equal("Bob", table.Rows[1]["FirstName"]);
                panel.Click(age);                     // leaving the box validates it
                Assert.Equal("Bobby", table.Rows[1]["FirstName"]);

                panel.Click(active);
                Assert.True(active.Checked);
                // A check box writes its value as soon as it is clicked, without losing the focus.
                Assert.Equal(true, table.Rows[1]["Active"]);
            }
        }

        [Fact]
        public void NavigatorButtonsAndKeysMoveAddApplyCancelAndDelete()
        {
            using (var form = new Form { Width = 600, Height = 500 })
            {
                var table = MakeTable();
                var panel = Populate(form, table);
                var nav = panel.Items.OfType<InputDataNavigator>().Single();
                var name = (InputTextBox)panel.Items.Cast<InputComponent>().Single(c => c.GetType() == typeof(InputTextBox));
                var clicks = new List<InputNavigatorButton>();
                int moved = 0, confirms = 0;
                nav.ButtonClick += (s, e) => clicks.Add(e.Button);
                nav.PositionChanged += (s, e) => moved++;
                nav.ConfirmDelete += (s, e) => confirms++;

                Press(panel, nav, InputNavigatorItems.MoveLastButton);
                Assert.Equal(2, nav.Position);
                Assert.Equal("Cy", name.Text);
                Press(panel, nav, InputNavigatorItems.MoveFirstButton);
                Assert.Equal(0, nav.Position);

                // the position box: arrows, Home/End, and a typed record number
                Press(panel, nav, InputNavigatorItems.PositionInputBox);
                Assert.True(nav.TextBox.Focused);
                Key(nav.TextBox, Keys.Down);
                Assert.Equal(1, nav.Position);
                Assert.Equal("Bob", name.Text);
                Key(nav.TextBox, Keys.End);
                Assert.Equal(2, nav.Position);
                Key(nav.TextBox, Keys.Up);
                Assert.Equal(1, nav.Position);
                Key(nav.TextBox, Keys.Home);
                Assert.Equal(0, nav.Position);
                nav.TextBox.Text = "3";
                Key(nav.TextBox, Keys.Enter);
                Assert.Equal(2, nav.Position);
                // At least six moves: Down, End, Up, Home, the typed 3, and the First button. At
                // least, not exactly, since other moves may count too.
                Assert.True(moved >= 6);

                // add a row, fill it in, apply
                Press(panel, nav, InputNavigatorItems.AddNewButton);
                // AddNew adds a pending row and moves to it: four rows, at position 3.
                Assert.Equal(4, nav.CurrencyManager.Count);
                Assert.Equal(3, nav.Position);
                Assert.Equal("", name.Text);
                panel.Click(name);
                name.TextBox.Text = "Dee";
                // Enter writes the text into the pending row before Apply ends the edit.
                Key(name.TextBox, Keys.Enter);
                Press(panel, nav, InputNavigatorItems.ApplyButton);
                Assert.Equal(4, table.Rows.Count);
                Assert.Equal("Dee", table.Rows[3]["FirstName"]);

                // add another and cancel it
                Press(panel, nav, InputNavigatorItems.AddNewButton);
                Assert.Equal(5, nav.CurrencyManager.Count);
                // Cancel drops the pending row; the table keeps its four rows.
                Press(panel, nav, InputNavigatorItems.CancelButton);
                Assert.Equal(4, nav.CurrencyManager.Count);
                Assert.Equal(4, table.Rows.Count);

                // delete the current row
                nav.Position = 1;
                Press(panel, nav, InputNavigatorItems.DeleteButton);
                Assert.Equal(1, confirms);
                Assert.Equal(3, nav.CurrencyManager.Count);
                Assert.DoesNotContain(table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted),
                    r => (string)r["FirstName"] == "Bob");

                // Presses on the position box do not appear here; only the buttons raise
                // ButtonClick.
                Assert.Equal(new[] { InputNavigatorButton.MoveLast, InputNavigatorButton.MoveFirst,
                    InputNavigatorButton.AddNew, InputNavigatorButton.Apply, InputNavigatorButton.AddNew,
                    InputNavigatorButton.Cancel, InputNavigatorButton.Delete }, clicks.ToArray());
            }
        }

        // ---- the rules the jobs rest on ----

        public class Item
        {
            public string Title { get; set; }
            public bool Done { get; set; }
            public short Small { get; set; }
            public long Big { get; set; }
            public double Ratio { get; set; }
            public decimal Price { get; set; }
            public DateTime When { get; set; }
            public DayOfWeek Day { get; set; }
            public int? Maybe { get; set; }
            public byte[] Photo { get; set; }
            /// <summary>
            /// There is no setter, so the binder gives this property a read-only text box.
            /// </summary>
            public string Code { get { return "C-" + Small; } }
        }

        [Fact]
        public void BinderPicksTheComponentForEachFieldType()
        {
            using (var form = new Form { Width = 600, Height = 700 })
            {
                var list = new BindingList<Item> { new Item { Title = "a", Small = 3, Day = DayOfWeek.Friday, Maybe = 7, When = new DateTime(2022, 3, 4) } };
                var panel = CreatePanel(form);
                panel.SetDataBinding(list, null, true);
                Application.DoEvents();
                var items = panel.Items.Cast<InputComponent>().ToList();
                // Returns the component just after the label with that caption, which is the
                // field's editor.
                Func<string, InputComponent> after = caption => items[items.FindIndex(c => Caption(c) == caption) + 1];

                Assert.IsType<InputCheckBox>(items.Single(c => Caption(c) == "Done"));
                var small = Assert.IsType<InputNumericBox>(after("Small:"));
                // A short gets a whole-number format and short's minimum as the lower bound.
                Assert.Equal("0", small.Format);
                Assert.Equal(short.MinValue, small.Minimum);
                Assert.Equal(3m, small.Value);
                Assert.Equal(long.MaxValue, Assert.IsType<InputNumericBox>(after("Big:")).Maximum);
                Assert.Equal("N2", Assert.IsType<InputNumericBox>(after("Price:")).Format);
                Assert.IsType<InputNumericBox>(after("Ratio:"));
                Assert.Equal(new DateTime(2022, 3, 4), Assert.IsType<InputDatePicker>(after("When:")).Value);
                var day = Assert.IsType<InputComboBox>(after("Day:"));
                Assert.Equal(InputComboBoxStyle.DropDownList, day.DropDownStyle);
                // One item for each of the enum's seven values.
                Assert.Equal(7, day.Items.Count);
                Assert.Equal("Friday", day.Text);
                Assert.Equal(7m, Assert.IsType<InputNumericBox>(after("Maybe:")).Value);   // Nullable<int> as int
                Assert.IsType<InputImage>(after("Photo:"));
                var code = Assert.IsType<InputTextBox>(after("Code:"));
                Assert.True(code.ReadOnly);
                Assert.Equal("C-3", code.Text);
            }
        }

        [Fact]
        public void DataMemberNamesTheTableOfADataSetAndRebindingKeepsTheComponents()
        {
            using (var form = new Form { Width = 600, Height = 500 })
            {
                var set = new DataSet();
                set.Tables.Add(MakeTable());
                var panel = CreatePanel(form);
                // DataMember names the DataSet's table, here set before DataSource.
                panel.DataMember = "People";
                panel.DataSource = set;
                Application.DoEvents();
                var name = (InputTextBox)panel.Items.Cast<InputComponent>().Single(c => c.GetType() == typeof(InputTextBox));
                Assert.Equal("People", panel.DataMember);
                Assert.Equal("Ann", name.Text);

                // another source of the same shape, without populate: the components stay, now bound to it
                var other = new DataSet();
                other.Tables.Add(MakeTable());
                other.Tables[0].Rows[0]["FirstName"] = "Zed";
                int count = panel.Items.Count;
                // False means no populate: the existing components are rebound to the new source,
                // matching by field name.
                panel.SetDataBinding(other, "People", false);
                Application.DoEvents();
                Assert.Equal(count, panel.Items.Count);
                Assert.Same(other, panel.DataSource);
                Assert.Equal("Zed", name.Text);
            }
        }

        [Fact]
        public void DisableOnNoDataFollowsTheRows()
        {
            using (var form = new Form { Width = 600, Height = 500 })
            {
                var table = MakeTable();
                var panel = Populate(form, table);
                var name = (InputTextBox)panel.Items.Cast<InputComponent>().Single(c => c.GetType() == typeof(InputTextBox));
                var age = panel.Items.OfType<InputNumericBox>().First();
                name.DisableOnNoData = true;

                table.Rows.Clear();
                Application.DoEvents();
                panel.Click(age);
                panel.Click(name);
                // With no rows, the box refuses the focus, and the focus stays on the box clicked
                // before.
                Assert.Same(age, panel.FocusedComponent);    // no data: the box takes no focus

                table.Rows.Add("New", true, 1, 1m, DateTime.Today);
                Application.DoEvents();
                panel.Click(name);
                Assert.Same(name, panel.FocusedComponent);
                Assert.Equal("New", name.Text);
            }
        }

        [Fact]
        public void NavigatorPositionAndEditRules()
        {
            using (var form = new Form { Width = 600, Height = 500 })
            {
                var table = MakeTable();
                // An added row with an empty FirstName now fails on Apply with
                // NoNullAllowedException.
                table.Columns["FirstName"].AllowDBNull = false;
                var panel = Populate(form, table);
                var nav = panel.Items.OfType<InputDataNavigator>().Single();
                var clicks = new List<InputNavigatorButton>();
                nav.ButtonClick += (s, e) => clicks.Add(e.Button);

                // the box shows the position 1-based; a number out of range does not move
                Assert.Equal("1", nav.TextBox.Text);
                Press(panel, nav, InputNavigatorItems.PositionInputBox);
                // There are only three rows, so 9 is out of range.
                nav.TextBox.Text = "9";
                Key(nav.TextBox, Keys.Enter);
                Assert.Equal(0, nav.Position);
                Key(nav.TextBox, Keys.Escape);
                Assert.Equal("1", nav.TextBox.Text);

                // at the first row, First is disabled: a click does nothing
                Press(panel, nav, InputNavigatorItems.MoveFirstButton);
                // A disabled button raises no ButtonClick.
                Assert.Empty(clicks);

                // the wheel over the navigator moves next and back
                var b = panel.GetItemBounds(nav);
                // A negative delta moves to the next row and a positive one moves back.
                panel.Wheel(new Point(b.Left + 10, b.Top + b.Height / 2), -120);
                Assert.Equal(1, nav.Position);
                panel.Wheel(new Point(b.Left + 10, b.Top + b.Height / 2), 120);
                Assert.Equal(0, nav.Position);

                // BeforeButtonClick can take over a button: no built-in action, ButtonClick still raised
                nav.BeforeButtonClick += (s, e) => e.Handled = e.Button == InputNavigatorButton.MoveLast;
                Press(panel, nav, InputNavigatorItems.MoveLastButton);
                Assert.Equal(0, nav.Position);
                Assert.Equal(new[] { InputNavigatorButton.MoveLast }, clicks.ToArray());

                // a cancelled ConfirmDelete keeps the row
                nav.ConfirmDelete += (s, e) => e.Cancel = true;
                Press(panel, nav, InputNavigatorItems.DeleteButton);
                // The row count is unchanged because the handler cancels the delete. The earlier
                // ConfirmDelete handler is still attached and still counts.
                Assert.Equal(3, nav.CurrencyManager.Count);

                // Edit, when shown, raises Editing with the row
                int editing = -1;
                nav.Editing += (s, e) => editing = e.RowIndex;
                nav.ShowEditButton = true;
                nav.Position = 2;
                // With no standard button, the shown Edit button sits at the left and takes the
                // click.
                Press(panel, nav, InputNavigatorItems.None);
                Assert.Equal(2, editing);
                nav.ShowEditButton = false;

                // Save and Reload, when shown, raise SaveData and ReloadData
                int saved = 0, reloaded = 0;
                nav.SaveData += (s, e) => saved++;
                nav.ReloadData += (s, e) => reloaded++;
                nav.ShowSaveButton = true;
                Press(panel, nav, InputNavigatorItems.None);
                nav.ShowSaveButton = false;
                nav.ShowReloadButton = true;
                Press(panel, nav, InputNavigatorItems.None);
                nav.ShowReloadButton = false;
                Assert.Equal(1, saved);
                Assert.Equal(1, reloaded);

                // a failing apply raises Error; handled, it goes no further
                InputNavigatorErrorEventArgs error = null;
                // Setting Handled keeps the apply failure from going further than the Error event.
                nav.Error += (s, e) => { error = e; e.Handled = true; };
                Press(panel, nav, InputNavigatorItems.AddNewButton);
                // The new row's FirstName is empty, which AllowDBNull = false refuses.
                Press(panel, nav, InputNavigatorItems.ApplyButton);
                Assert.NotNull(error);
                Assert.Equal(InputNavigatorButton.Apply, error.Button);
                Assert.IsType<NoNullAllowedException>(error.Exception);
            }
        }
    }
}
