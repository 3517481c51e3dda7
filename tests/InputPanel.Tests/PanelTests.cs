using System.Drawing;
using System.Windows.Forms;
using C1.Win.InputPanel;
using Xunit;

namespace InputPanel.Tests
{
    public class PanelTests
    {
        internal static C1InputPanel CreatePanel(Form form)
        {
            Licence.BeginBehindCheck();
            var panel = new C1InputPanel { Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            form.Show();
            return panel;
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

                using (var bmp = new Bitmap(panel.Width, panel.Height))
                {
                    panel.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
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
