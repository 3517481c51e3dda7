using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    public class XmlTests
    {
        // A host a program writes to save its own control: named in the XML, supplied back on load
        // through ControlHostFromXmlNode.
        private class NoteHost : InputControlHost
        {
            public NoteHost() : base(new TextBox()) { }
            /// <summary>
            /// Must match the name SupplyHosts checks for when loading.
            /// </summary>
            public override string ControlHostNodeName { get { return "note"; } }
        }

        private static string SaveText(C1InputPanel panel)
        {
            using (var stream = new MemoryStream())
            {
                panel.Save(stream);
                // Read back as UTF-8, the same encoding Load uses, so saved texts compare
                // directly.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void Load(C1InputPanel panel, string text)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                panel.Load(stream);
        }

        private static void SupplyHosts(C1InputPanel panel)
        {
            panel.ControlHostFromXmlNode += (s, e) =>
            {
                // Any other node name leaves ControlHost unset.
                if (e.NodeName == "note")
                    e.ControlHost = new NoteHost();
            };
        }

        // One of each component, with values other than the defaults.
        private static void Fill(C1InputPanel panel)
        {
            panel.ChildSpacing = new Size(6, 3);
            panel.GroupIndent = 12;
            panel.BackColor = Color.FromArgb(255, 240, 250, 240);
            panel.ToolTipSettings.InitialDelay = 321;

            // Shared by the OK button and the InputImage; its 8 by 6 size is checked after
            // loading.
            var image = new Bitmap(8, 6);
            using (var g = Graphics.FromImage(image))
                g.Clear(Color.Red);

            panel.Items.Add(new InputGroupHeader { Text = "Person", Collapsible = true, BackColor = Color.FromArgb(255, 200, 220, 255) });
            panel.Items.Add(new InputLabel { Text = "&Name:", WordWrap = true });
            panel.Items.Add(new InputTextBox { Text = "Jane", MaxLength = 40, ToolTipText = "Your name", Padding = new Padding(3), ElementWidth = 120, CueBanner = "name", Break = BreakType.None, Width = 150 });
            panel.Items.Add(new InputHtmlLabel { Text = "<b>bold</b> text" });
            panel.Items.Add(new InputMaskedTextBox { Mask = "000-000", Text = "123456" });
            panel.Items.Add(new InputNumericBox { Minimum = -5, Maximum = 500, Value = 42.5m, Format = "F2", Break = BreakType.Column });
            panel.Items.Add(new InputCheckBox { Text = "Married", ThreeState = true, CheckState = CheckState.Indeterminate });
            panel.Items.Add(new InputRadioButton { Text = "Yes", GroupName = "answer", Checked = true });
            panel.Items.Add(new InputOption { Text = "Alone" });
            var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList, MaxDropDownItems = 5 };
            combo.Items.Add(new InputOption { Text = "Red" });
            combo.Items.Add(new InputOption { Text = "Green" });
            panel.Items.Add(combo);
            // Set once both options are in the list; index 1 is "Green".
            combo.SelectedIndex = 1;
            panel.Items.Add(new InputSeparator { Break = BreakType.Group });
            var menu = new InputMenu { Text = "File" };
            var sub = new InputMenu { Text = "Recent" };
            sub.Items.Add(new InputButton { Text = "One.txt" });
            menu.Items.Add(new InputButton { Text = "Open" });
            menu.Items.Add(sub);
            panel.Items.Add(menu);
            var split = new InputSplitButton { Text = "Send" };
            split.Items.Add(new InputButton { Text = "Send all" });
            panel.Items.Add(split);
            panel.Items.Add(new InputButton { Text = "OK", CheckOnClick = true, Checked = true, Image = image, Height = 30 });
            // A leap day, so the date has to come back exactly, not be clamped to a valid one.
            panel.Items.Add(new InputDatePicker { Value = new DateTime(2020, 2, 29), Format = InputDateFormat.LongDate });
            panel.Items.Add(new InputTimePicker { Value = new DateTime(2000, 1, 1, 13, 45, 10) });
            panel.Items.Add(new InputTrackBar { MinimumValue = 10, MaximumValue = 90, Value = 30, TickFrequency = 20 });
            panel.Items.Add(new InputImage { Image = image, ImageScaling = InputImageScaling.Clip });
            var host = new NoteHost();
            panel.Items.Add(host);
            var grid = new InputGridPanel();
            grid.RowDefinitions.Add(new RowDefinition(SizeType.Absolute, 30));
            grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Absolute, 80));
            grid.ColumnDefinitions.Add(new ColumnDefinition(SizeType.Percent, 100));
            grid.Items.Add(new InputLabel { Text = "Cell" });
            grid.Items.Add(new InputTextBox { Text = "Value", ColumnIndex = 1 });
            panel.Items.Add(grid);
            var flow = new InputFlowPanel { ChildSpacing = new Size(9, 1) };
            flow.Items.Add(new InputButton { Text = "A" });
            flow.Items.Add(new InputButton { Text = "B" });
            panel.Items.Add(flow);
            panel.Items.Add(new InputDataNavigator { ShowEditButton = true, PositionWidth = 60 });
        }

        /// <summary>
        /// Asserts the item's type and returns it cast, so a wrong index fails on the type.
        /// </summary>
        private static T Item<T>(C1InputPanel panel, int index) where T : InputComponent
        {
            return Assert.IsType<T>(panel.Items[index]);
        }

        [Fact]
        public void APanelSavedAndLoadedIntoANewPanelHasTheSameComponentsAndValues()
        {
            // A second form gives the copy its own panel, so nothing is shared with the saved one.
            using (var form = new Form { Width = 600, Height = 800 })
            using (var other = new Form { Width = 600, Height = 800 })
            {
                var panel = PanelTests.CreatePanel(form);
                Fill(panel);
                string saved = SaveText(panel);

                var copy = PanelTests.CreatePanel(other);
                // The handler has to be attached before Load, so the "note" node can be turned
                // back into a NoteHost.
                SupplyHosts(copy);
                Load(copy, saved);

                // Saving the copy must give the very same text, so every written value survives a
                // round trip; the checks below pin a sample of them.
                Assert.Equal(saved, SaveText(copy));
                Assert.Equal(panel.Items.Count, copy.Items.Count);
                for (int i = 0; i < panel.Items.Count; i++)
                {
                    Assert.Equal(panel.Items[i].GetType(), copy.Items[i].GetType());
                    Assert.Equal(panel.Items[i].Break, copy.Items[i].Break);
                }
                Assert.Equal(new Size(6, 3), copy.ChildSpacing);
                Assert.Equal(12, copy.GroupIndent);
                Assert.Equal(321, copy.ToolTipSettings.InitialDelay);
                // Indexes follow Fill's Add order: 2 is the text box, 9 the combo, 11 the menu, 13
                // the OK button, 18 the note host, 19 the grid.
                Assert.Equal("Jane", Item<InputTextBox>(copy, 2).Text);
                Assert.Equal(150, copy.Items[2].Width);
                Assert.Equal("Your name", copy.Items[2].ToolTipText);
                Assert.Equal(Color.FromArgb(255, 200, 220, 255), Item<InputGroupHeader>(copy, 0).BackColor);
                // The saved and reloaded Text carries the mask's literal: "123456" under "000-000"
                // reads back as "123-456".
                Assert.Equal("123-456", Item<InputMaskedTextBox>(copy, 4).Text);
                Assert.Equal(42.5m, Item<InputNumericBox>(copy, 5).Value);
                Assert.Equal(CheckState.Indeterminate, Item<InputCheckBox>(copy, 6).CheckState);
                var combo = Item<InputComboBox>(copy, 9);
                Assert.Equal(2, combo.Items.Count);
                Assert.Equal("Green", combo.Items[1].Text);
                // A value equal to its default is not written, and a loaded one keeps the default.
                Assert.DoesNotContain("autoEllipsis", saved);
                Assert.True(combo.AutoEllipsis);
                var menu = Item<InputMenu>(copy, 11);
                // The submenu is the menu's second item because "Open" was added before it.
                Assert.Equal("One.txt", Assert.IsType<InputMenu>(menu.Items[1]).Items[0].Text);
                Assert.Equal(30, copy.Items[13].Height);
                Assert.Equal(new DateTime(2020, 2, 29), Item<InputDatePicker>(copy, 14).Value);
                Assert.Equal(30, Item<InputTrackBar>(copy, 16).Value);
                Assert.Equal(new Size(8, 6), Item<InputImage>(copy, 17).Image.Size);
                // The TextBox is the one NoteHost's constructor makes, which shows the copy's host
                // came from the handler.
                Assert.IsType<TextBox>(Item<NoteHost>(copy, 18).Control);
                var grid = Item<InputGridPanel>(copy, 19);
                Assert.Equal(2, grid.ColumnDefinitions.Count);
                Assert.Equal(1, grid.Items[1].ColumnIndex);
                Assert.Equal(new Size(9, 1), Item<InputFlowPanel>(copy, 20).ChildSpacing);
            }
        }

        [Fact]
        public void LoadingRaisesItemDeserializedChildrenFirstThenInputPanelDeserialized()
        {
            using (var form = new Form())
            {
                var panel = PanelTests.CreatePanel(form);
                var flow = new InputFlowPanel { Text = "flow" };
                flow.Items.Add(new InputButton { Text = "inner" });
                var menu = new InputMenu { Text = "menu" };
                menu.Items.Add(new InputButton { Text = "item" });
                panel.Items.Add(new InputLabel { Text = "first" });
                panel.Items.Add(flow);
                panel.Items.Add(menu);
                string saved = SaveText(panel);

                var order = new List<string>();
                // The flow panel is recorded by its type, not by its Text.
                panel.ItemDeserialized += (s, e) => order.Add(e.Component is InputFlowPanel ? "flow" : e.Component.Text);
                panel.InputPanelDeserialized += (s, e) => order.Add("panel");
                Load(panel, saved);

                // Each container is reported after its own children and the panel only after every
                // item, so "inner" precedes "flow" and "item" precedes "menu".
                Assert.Equal(new[] { "first", "inner", "flow", "item", "menu", "panel" }, order);
            }
        }

        [Fact]
        public void ADocumentWhoseRootIsNotInputPanelIsRefusedAndLeavesThePanelAsItWas()
        {
            using (var form = new Form())
            {
                var panel = PanelTests.CreatePanel(form);
                panel.Items.Add(new InputTextBox { Text = "stays" });
                string before = SaveText(panel);

                // Only a root named inputPanel is accepted; here the root is "panel".
                Assert.Throws<XmlException>(() => Load(panel, "<panel><textBox name=\"other\" /></panel>"));

                Assert.Single(panel.Items);
                Assert.Equal("stays", panel.Items[0].Text);
                // Identical saved text shows the refused load changed nothing, not just the first
                // item.
                Assert.Equal(before, SaveText(panel));
            }
        }
    }
}
