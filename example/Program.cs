using System;
using System.Data;
using System.Windows.Forms;
using C1.Win.InputPanel;

namespace InputPanelExample
{
    /// <summary>
    /// A form with one input panel holding one of each kind of component.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// WinForms needs the main thread in a single-threaded apartment; Application.Run, the
        /// clipboard and drag and drop rely on it.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Called before any control is created, so the controls draw with visual styles.
            Application.EnableVisualStyles();
            var form = new Form { Text = "InputPanel example", Width = 800, Height = 640 };
            var panel = new C1InputPanel { Dock = DockStyle.Fill };

            panel.Items.Add(new InputGroupHeader { Text = "Contact" });
            panel.Items.Add(new InputLabel { Text = "&Name:" });
            panel.Items.Add(new InputTextBox { Text = "Jane Doe" });
            panel.Items.Add(new InputLabel { Text = "&Phone:", Break = BreakType.None });
            panel.Items.Add(new InputMaskedTextBox { Mask = "(999) 000-0000" });
            panel.Items.Add(new InputLabel { Text = "&Age:" });
            // Object initializer assignments run in the written order, so Value is assigned before
            // Minimum and Maximum.
            panel.Items.Add(new InputNumericBox { Value = 30, Minimum = 0, Maximum = 120 });
            panel.Items.Add(new InputCheckBox { Text = "&Subscribe" });
            panel.Items.Add(new InputRadioButton { Text = "E-mail", Checked = true });
            panel.Items.Add(new InputRadioButton { Text = "Post", Break = BreakType.Row });

            var combo = new InputComboBox();
            combo.Items.Add(new InputOption { Text = "Red" });
            combo.Items.Add(new InputOption { Text = "Green" });
            // Set after both options are added, so index 0 refers to an existing item, Red.
            combo.SelectedIndex = 0;
            panel.Items.Add(combo);

            panel.Items.Add(new InputDatePicker { Value = DateTime.Today });
            panel.Items.Add(new InputTimePicker { Value = DateTime.Now });
            panel.Items.Add(new InputTrackBar { Value = 5 });

            var button = new InputButton { Text = "&OK" };
            button.Click += (s, e) => MessageBox.Show("OK clicked");
            panel.Items.Add(button);

            var split = new InputSplitButton { Text = "More" };
            split.Items.Add(new InputButton { Text = "Copy" });
            split.Items.Add(new InputButton { Text = "Paste" });
            panel.Items.Add(split);

            var html = new InputHtmlLabel { Text = "See <a href='help'>the help</a>." };
            html.LinkClicked += (s, e) => MessageBox.Show("Link: " + e.HRef);
            panel.Items.Add(html);

            panel.Items.Add(new InputControlHost(new ProgressBar { Value = 40 }));

            var grid = new InputGridPanel();
            grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.AutoSize, 0));
            grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Absolute, 120));
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.Items.Add(new InputLabel { Text = "City:" });
            // Column 1 is the second definition, the fixed 120-pixel column; the label keeps
            // column 0.
            grid.Items.Add(new InputTextBox { ColumnIndex = 1 });
            // Row 1 is the second row definition; spanning 2 columns covers both the auto-sized
            // and the fixed column.
            grid.Items.Add(new InputCheckBox { Text = "Same as billing", RowIndex = 1, ColumnSpan = 2 });
            panel.Items.Add(grid);

            var flow = new InputFlowPanel();
            foreach (string tag in new[] { "Home", "Work", "Family", "Friends", "Other" })
                flow.Items.Add(new InputCheckBox { Text = tag });
            panel.Items.Add(flow);

            // A second panel shows a small table: one bound component a field, and a navigator.
            var people = new DataTable("People");
            people.Columns.Add("Name", typeof(string));
            people.Columns.Add("Member", typeof(bool));
            people.Columns.Add("Born", typeof(DateTime));
            people.Rows.Add("Ann", true, new DateTime(1990, 5, 1));
            people.Rows.Add("Bob", false, new DateTime(1985, 11, 23));
            var bound = new C1InputPanel { Dock = DockStyle.Right, Width = 360 };

            // WinForms docks the last-added control first, so the right panel takes its 360 pixels
            // and the fill panel gets what is left; added the other way round, the fill panel
            // would lie under the right one.
            form.Controls.Add(panel);
            form.Controls.Add(bound);
            bound.SetDataBinding(people, "", true);
            Application.Run(form);
        }
    }
}
