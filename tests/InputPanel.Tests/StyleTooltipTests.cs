using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;
using C1.Win.Themes;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// Styles, themes, font zoom and tooltips of the panel.
    /// </summary>
    public class StyleTooltipTests
    {
        private const string PanelBackgroundKey = @"C1InputPanel\Content\Default\Background";

        private static Bitmap Paint(C1InputPanel panel)
        {
            // Pending messages are handled first so that invalidations and layout queued by the
            // previous step show in the snapshot.
            Application.DoEvents();
            return PanelTests.Paint(panel);
        }

        /// <summary>
        /// Scans r column by column and stops at the first differing pixel. An empty rectangle
        /// gives false. r must lie inside both bitmaps, or GetPixel throws.
        /// </summary>
        private static bool Differs(Bitmap a, Bitmap b, Rectangle r)
        {
            for (int x = r.Left; x < r.Right; x++)
                for (int y = r.Top; y < r.Bottom; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return true;
            return false;
        }

        private static Point EmptyCorner(C1InputPanel panel)
        {
            // Three pixels in from the bottom-right edge, where these tests assume no item is
            // drawn, so the pixel shows only the panel background.
            return new Point(panel.Width - 3, panel.Height - 3);
        }

        [Fact]
        public void ChangingTheStylesThemeColorRepaintsThePanel()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                panel.InputStyle = new InputStyle();
                var header = new InputGroupHeader { Text = "Contact" };
                panel.Items.Add(header);
                panel.PerformLayout();
                Rectangle r = panel.GetItemBounds(header);
                Assert.True(r.Width > 0 && r.Height > 0);

                using (Bitmap before = Paint(panel))
                {
                    panel.InputStyle.ThemeColor = ThemeColor.Orange;
                    using (Bitmap after = Paint(panel))
                        Assert.True(Differs(before, after, r));
                }
            }
        }

        [Fact]
        public void ThemeChangedPaintsTheThemesBackgroundAndNullRestoresTheDefault()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                panel.Items.Add(new InputLabel { Text = "Name:" });
                panel.PerformLayout();
                Point corner = EmptyCorner(panel);
                Color original;
                using (Bitmap bmp = Paint(panel))
                    original = bmp.GetPixel(corner.X, corner.Y);

                var theme = new Theme();
                theme[PanelBackgroundKey] = Color.FromArgb(200, 30, 40);
                panel.ThemeChanged(theme);
                using (Bitmap bmp = Paint(panel))
                    Assert.Equal(Color.FromArgb(200, 30, 40).ToArgb(), bmp.GetPixel(corner.X, corner.Y).ToArgb());

                panel.ThemeChanged(null);
                using (Bitmap bmp = Paint(panel))
                    Assert.Equal(original.ToArgb(), bmp.GetPixel(corner.X, corner.Y).ToArgb());
            }
        }

        private static Form FindTooltipWindow(Form owner)
        {
            // A tooltip is taken to be any visible form other than the owner whose only child is
            // an XView. The first match wins, and null means none is shown.
            foreach (Form f in Application.OpenForms)
                if (f != owner && f.Visible && f.Controls.Count == 1 && f.Controls[0] is XView)
                    return f;
            return null;
        }

        /// <summary>
        /// Pumps the messages until <paramref name="done"/> holds or the time is up.
        /// </summary>
        private static bool PumpUntil(Func<bool> done, int milliseconds)
        {
            // UtcNow keeps the deadline free of local clock shifts.
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!done() && DateTime.UtcNow < end)
            {
                Application.DoEvents();
                // Sleeps between pumps so the wait does not spin the processor.
                System.Threading.Thread.Sleep(10);
            }
            // The condition is checked again after the loop, so a state reached on the last pump
            // still counts as success.
            return done();
        }

        /// <summary>
        /// Presses on the link of a shown tooltip as WinForms delivers a press to its view.
        /// </summary>
        private static void ClickLink(Form tip)
        {
            Assert.NotNull(tip);
            var view = (XView)tip.Controls[0];
            var html = (C1.Framework.Html.HtmlElement)view.Element;
            // Every pixel of the view is hit-tested until one lands on a hyperlink. The first such
            // pixel, column by column, takes the press.
            for (int x = 0; x < view.Width; x++)
                for (int y = 0; y < view.Height; y++)
                    if (html.GetHyperlink(view.HitTest(new Point(x, y))) != null)
                    {
                        // OnMouseDown is protected, so it is called through reflection with one
                        // left click at the found pixel.
                        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                            .Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
                        return;
                    }
            // This fails the test when no pixel of the tooltip hits a link.
            Assert.True(false, "no link in the tooltip");
        }

        [Fact]
        public void ShowToolTipShowsTheTextAndALinkClickInItIsRaised()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                ToolTipLinkClickedEventArgs clicked = null;
                panel.ToolTipLinkClicked += (s, e) => clicked = e;

                panel.ShowToolTip("See <a href='help:topic'>help</a>", panel, new Point(10, 10));
                Application.DoEvents();

                Form tip = FindTooltipWindow(form);
                Assert.NotNull(tip);
                var html = (C1.Framework.Html.HtmlElement)((XView)tip.Controls[0]).Element;
                Assert.Contains("help", html.Html);

                ClickLink(tip);

                Assert.NotNull(clicked);
                Assert.Equal("help:topic", clicked.HRef);
                // Hides the tooltip so its window is not found by a later test.
                panel.GetEffectiveTooltip().Hide();
            }
        }

        [Fact]
        public void AnExternalTooltipTakesOverAndItsLinkClicksReachThePanel()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            using (var external = new C1.Win.SuperTooltip.C1SuperTooltipBase())
            {
                var panel = PanelTests.CreatePanel(form);
                ToolTipLinkClickedEventArgs clicked = null;
                panel.ToolTipLinkClicked += (s, e) => clicked = e;

                // Assigning an external tooltip switches the panel to it. The window found below
                // belongs to that tooltip, yet its link clicks must still raise the panel's event.
                panel.SuperTooltip = external;
                Assert.True(panel.IsExternalTooltip);
                panel.ShowToolTip("<a href='x:1'>one</a>", panel, 5, 5);
                Application.DoEvents();
                ClickLink(FindTooltipWindow(form));

                // The null-conditional makes a missing click fail this assertion rather than
                // throw.
                Assert.Equal("x:1", clicked?.HRef);
                // The external tooltip is hidden directly because it, not the panel's own, is
                // showing.
                external.Hide();
            }
        }

        [Fact]
        public void UpdateFontZoomEnlargesTheComponents()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                var label = new InputLabel { Text = "Name:" };
                panel.Items.Add(label);
                panel.PerformLayout();
                Size before = panel.GetItemBounds(label).Size;

                panel.UpdateFontZoom(2f);
                panel.PerformLayout();
                Size after = panel.GetItemBounds(label).Size;

                Assert.True(after.Width > before.Width && after.Height > before.Height, before + " " + after);
            }
        }
    

        [Fact]
        public void BackColorAndBorderColorOverrideTheStyleAndResetReturnsToIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                panel.Items.Add(new InputLabel { Text = "Name:" });
                panel.PerformLayout();
                Point corner = EmptyCorner(panel);
                Color original;
                using (Bitmap bmp = Paint(panel))
                    original = bmp.GetPixel(corner.X, corner.Y);

                // BorderThickness must be nonzero for the border color to be drawn at all.
                panel.BackColor = Color.FromArgb(10, 120, 30);
                panel.BorderThickness = 2;
                panel.BorderColor = Color.FromArgb(250, 0, 250);
                using (Bitmap bmp = Paint(panel))
                {
                    // Ten pixels further in than EmptyCorner, so the sample clears the two-pixel
                    // border and shows the back color.
                    Assert.Equal(Color.FromArgb(10, 120, 30).ToArgb(), bmp.GetPixel(corner.X - 10, corner.Y - 10).ToArgb());
                    // Column 0 at mid-height lies on the left border.
                    Assert.Equal(Color.FromArgb(250, 0, 250).ToArgb(), bmp.GetPixel(0, panel.Height / 2).ToArgb());
                }

                // Only the back color is reset, and only the background is checked against the
                // original.
                panel.ResetBackColor();
                using (Bitmap bmp = Paint(panel))
                    Assert.Equal(original.ToArgb(), bmp.GetPixel(corner.X - 10, corner.Y - 10).ToArgb());
            }
        }

        [Fact]
        public void AComponentsToolTipTextShowsWhenThePointerRestsOnIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel<PanelTests.TestPanel>(form);
                // The short delay keeps the wait well under the three-second limit of PumpUntil.
                panel.ToolTipSettings.InitialDelay = 50;
                panel.ToolTipSettings.ShowAlways = true;
                panel.ToolTipSettings.BackColor = Color.FromArgb(255, 240, 200);
                var button = new InputButton { Text = "Save", ToolTipText = "Saves the record" };
                panel.Items.Add(button);
                panel.PerformLayout();
                Application.DoEvents();

                Rectangle r = panel.GetItemBounds(button);
                Point p = PanelTests.Center(r);
                // The system cursor is moved as well as the hover being sent, so both the real
                // pointer position and the simulated hover point at the button.
                Cursor.Position = panel.PointToScreen(p);
                panel.Hover(p);

                Form tip = null;
                Assert.True(PumpUntil(() => (tip = FindTooltipWindow(form)) != null, 3000));
                var html = (C1.Framework.Html.HtmlElement)((XView)tip.Controls[0]).Element;
                Assert.Equal("Saves the record", html.Html);
                // The color set in ToolTipSettings must reach the style of the shown tooltip.
                Assert.Equal(Color.FromArgb(255, 240, 200), html.Style.BackColor);
                panel.GetEffectiveTooltip().Hide();
            }
        }

        [Fact]
        public void AComponentsToolTipShowsOverTheTypingPartOfItsBoxAndHidesWhenThePointerLeaves()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel<PanelTests.TestPanel>(form);
                panel.ToolTipSettings.InitialDelay = 50;
                panel.ToolTipSettings.ShowAlways = true;
                var name = new InputTextBox { ToolTipText = "Your full name", Width = 150 };
                var age = new InputNumericBox { ToolTipText = "Your age", Width = 150 };
                panel.Items.Add(name);
                panel.Items.Add(age);
                PanelTests.Settle(panel);

                foreach (InputComponent box in new InputComponent[] { name, age })
                {
                    Point p = PanelTests.Center(panel.GetItemBounds(box));
                    // The centre of each box lies over a hosted child control, not the panel
                    // itself, so the tooltip has to be shown from the child.
                    Assert.NotNull(panel.GetChildAtPoint(p));
                    Cursor.Position = panel.PointToScreen(p);
                    Form tip = null;
                    Assert.True(PumpUntil(() => (tip = FindTooltipWindow(form)) != null, 3000));
                    Assert.Equal(box.ToolTipText, ((C1.Framework.Html.HtmlElement)((XView)tip.Controls[0]).Element).Html);

                    // Only the real cursor moves here, with no hover call, so hiding must follow
                    // the pointer leaving the box.
                    Cursor.Position = panel.PointToScreen(new Point(panel.Width - 5, panel.Height - 5));
                    Assert.True(PumpUntil(() => !tip.Visible, 3000));
                }
            }
        }

        [Fact]
        public void ANavigatorButtonShowsItsOwnToolTipWhenThePointerRestsOnIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel<PanelTests.TestPanel>(form);
                panel.ToolTipSettings.InitialDelay = 50;
                panel.ToolTipSettings.ShowAlways = true;
                var table = new System.Data.DataTable();
                table.Columns.Add("Name", typeof(string));
                table.Rows.Add("Ann");
                table.Rows.Add("Bob");
                panel.SetDataBinding(table, "", true);
                InputDataNavigator nav = null;
                // Keeps the first navigator among the items.
                foreach (InputComponent c in panel.Items)
                    nav = nav ?? c as InputDataNavigator;
                nav.MoveNextToolTip = "To the next row";
                panel.PerformLayout();
                Application.DoEvents();

                // On the first row the first two buttons are off; the pointer goes along the
                // navigator past them and the position box until it rests on the next button.
                Rectangle r = panel.GetItemBounds(nav);
                Form tip = null;
                // Steps four pixels along the navigator's vertical middle and stops at the first
                // position that shows a tooltip. Each position waits at most 120 ms.
                for (int x = r.Left + 2; tip == null && x < r.Right; x += 4)
                {
                    Point p = new Point(x, r.Top + r.Height / 2);
                    Cursor.Position = panel.PointToScreen(p);
                    panel.Hover(p);
                    PumpUntil(() => (tip = FindTooltipWindow(form)) != null, 120);
                }
                Assert.NotNull(tip);
                var html = (C1.Framework.Html.HtmlElement)((XView)tip.Controls[0]).Element;
                Assert.Equal("To the next row", html.Html);
                panel.GetEffectiveTooltip().Hide();
            }
        }

        // The rules the jobs rest on: style recomputation, and theme key mapping.

        [Fact]
        public void OneSharedStyleRepaintsEveryPanelThatUsesIt()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            using (var form2 = new Form { Width = 400, Height = 300 })
            {
                var style = new InputStyle();
                var panels = new[] { PanelTests.CreatePanel(form), PanelTests.CreatePanel(form2) };
                foreach (var panel in panels)
                {
                    panel.InputStyle = style;
                    panel.Items.Add(new InputLabel { Text = "Name:" });
                    panel.PerformLayout();
                }

                // One change on the shared style has to repaint both panels, each on its own form.
                style.ThemeLightness = ThemeLightness.DarkGray;

                foreach (var panel in panels)
                    using (Bitmap bmp = Paint(panel))
                    {
                        Point corner = EmptyCorner(panel);
                        // The dark gray lightness paints the empty background as 80, 80, 80.
                        Assert.Equal(Color.FromArgb(80, 80, 80).ToArgb(), bmp.GetPixel(corner.X, corner.Y).ToArgb());
                    }
            }
        }

        [Fact]
        public void ThemeColorRecomputesTheSetsKeepingExplicitValuesWhichRefreshDrops()
        {
            var style = new InputStyle();
            Color header = style.ColorSet[StyleColor.HeaderText];
            IBrushProvider groupHeader = style.BrushSet.GetBrushProvider(StyleBrush.GroupHeader);
            // An explicit value that recomputing the theme must keep.
            style.ColorSet[StyleColor.Text] = Color.Lime;
            int changes = 0;
            style.StyleChanged += (s, e) => changes++;

            style.ThemeColor = ThemeColor.Green;

            // Recomputing every set for the new color raises StyleChanged only once.
            Assert.Equal(1, changes);
            Assert.NotEqual(header, style.ColorSet[StyleColor.HeaderText]);
            Assert.NotEqual(((GradientValue)groupHeader).Color1, ((GradientValue)style.BrushSet.GetBrushProvider(StyleBrush.GroupHeader)).Color1);
            Assert.Equal(Color.Lime, style.ColorSet[StyleColor.Text]);

            // Refresh with false as its last argument recomputes the sets and drops the explicit
            // Text color.
            style.Refresh(ThemeColor.Green, ThemeLightness.LightGray, false);
            Assert.NotEqual(Color.Lime, style.ColorSet[StyleColor.Text]);
        }

        [Fact]
        public void ThemeKeysMapOntoANewStyleThePanelOwnsLeavingTheSharedOneAlone()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            using (var image = new Bitmap(8, 8))
            {
                var panel = PanelTests.CreatePanel(form);
                // A new panel uses the shared instance until a theme maps keys onto it.
                Assert.Same(InputStyle.Instance, panel.InputStyle);
                var theme = new Theme();
                theme[@"C1InputPanel\Palette\ThemeColor"] = "Orange";
                // The lightness is given as its numeric value, not its name, and must still map.
                theme[@"C1InputPanel\Palette\ThemeLightness"] = (int)ThemeLightness.DarkGray; // by value
                theme[@"C1InputPanel\Elements\Buttons\Default\Background"] = Color.Navy;
                theme[@"C1InputPanel\Elements\GroupHeader\Default\Background"] =
                    new ThemeGradient(Color.Red, Color.Blue, System.Drawing.Drawing2D.LinearGradientMode.Vertical);
                theme[@"C1InputPanel\Content\Default\TextColor"] = Color.Maroon;
                theme[@"C1InputPanel\Content\BackgroundImage"] = image;

                panel.ThemeChanged(theme);

                InputStyle style = panel.InputStyle;
                Assert.NotSame(InputStyle.Instance, style);
                // Mapping the theme must leave the shared instance at its default color.
                Assert.Equal(InputStyle.DefaultThemeColor, InputStyle.Instance.ThemeColor);
                Assert.Equal(ThemeColor.Orange, style.ThemeColor);
                Assert.Equal(ThemeLightness.DarkGray, style.ThemeLightness);
                Assert.Equal(Color.Navy, ((ColorValue)style.BrushSet.GetBrushProvider(StyleBrush.Button)).Color);
                var gradient = (GradientValue)style.BrushSet.GetBrushProvider(StyleBrush.GroupHeader);
                Assert.Equal(Color.Red, gradient.Color1);
                Assert.Equal(Color.Maroon, style.ColorSet[StyleColor.Text]);
                Assert.Same(image, panel.BackgroundImage);

                // The owned style is reused; a theme without the image clears it.
                panel.ThemeChanged(new Theme());
                Assert.Same(style, panel.InputStyle);
                Assert.Equal(ThemeColor.Blue, style.ThemeColor);
                Assert.NotEqual(Color.Maroon, style.ColorSet[StyleColor.Text]);
                Assert.Null(panel.BackgroundImage);
            }
        }

        /// <summary>
        /// A control with its own ThemeChanged, as themed controls have.
        /// </summary>
        public sealed class ThemedBox : TextBox
        {
            /// <summary>
            /// Holds the last theme passed in, so the test can see whether the panel forwarded it.
            /// </summary>
            internal object Theme;

            public void ThemeChanged(object theme)
            {
                Theme = theme;
            }
        }

        [Fact]
        public void ThemeChangedReachesHostedControlsOnlyWhenThePanelIsAThemedControlHost()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                var inner = new ThemedBox();
                var outer = new ThemedBox();
                var grid = new InputGridPanel();
                grid.Items.Add(new InputControlHost(inner));
                panel.Items.Add(grid);
                panel.Items.Add(new InputControlHost(outer));
                var theme = new Theme();

                panel.ThemeChanged(theme);
                // The inner box sits in a grid panel, so forwarding must also reach nested items.
                Assert.Same(theme, inner.Theme);
                Assert.Same(theme, outer.Theme);

                // With forwarding off, the outer box keeps the first theme.
                panel.IsThemedControlHost = false;
                panel.ThemeChanged(new Theme());
                Assert.Same(theme, outer.Theme);
            }
        }
    

        [Fact]
        public void ADpiScaleZoomsThePanelsMeasuresAndTheTooltipWidth()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                panel.ToolTipSettings.MaximumWidth = 300;

                // At a scale of 1.5, Zoom(10) gives 15, Unzoom(15) gives 10, and a maximum tooltip
                // width of 300 becomes 450.
                panel.Scale(new SizeF(1.5f, 1.5f));

                Assert.Equal(15, panel.Zoom(10));
                Assert.Equal(10, panel.Unzoom(15));
                Assert.Equal(450, panel.ToolTipSettings.MaximumWidth);
            }
        }

        [Fact]
        public void ToolTipSettingsAreSavedWithThePanel()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            using (var form2 = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                panel.ToolTipSettings.InitialDelay = 1234;
                panel.ToolTipSettings.BackColor = Color.FromArgb(255, 200, 220, 240);
                panel.ToolTipSettings.IsBalloon = true;
                var stream = new System.IO.MemoryStream();
                panel.Save(stream);

                var loaded = PanelTests.CreatePanel(form2);
                // The stream is rewound so Load reads from the start of what Save wrote.
                stream.Position = 0;
                loaded.Load(stream);

                Assert.Equal(1234, loaded.ToolTipSettings.InitialDelay);
                // Colors are compared through ToArgb because Color equality also compares name and
                // known-color state, not just the channels.
                Assert.Equal(Color.FromArgb(255, 200, 220, 240).ToArgb(), loaded.ToolTipSettings.BackColor.ToArgb());
                Assert.True(loaded.ToolTipSettings.IsBalloon);
            }
        }

        [Fact]
        public void FontZoomReachesTheTypingBoxAndZoomingBackRestoresTheTimePickersHeight()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel(form);
                panel.InputStyle = new InputStyle();
                var box = new InputTextBox { Text = "Jane" };
                var time = new InputTimePicker { Value = DateTime.Today };
                panel.Items.Add(box);
                panel.Items.Add(time);
                // Painting once forces the hosted typing controls to be created before they are
                // searched.
                Paint(panel).Dispose();
                TextBox typing = null;
                foreach (Control c in panel.Controls)
                    typing = typing ?? (c as TextBox ?? (c.Controls.Count > 0 ? c.Controls[0] as TextBox : null));
                Assert.NotNull(typing);
                float size = typing.Font.Size;
                int height = panel.GetItemBounds(time).Height;

                panel.UpdateFontZoom(1.5f);
                Paint(panel).Dispose();
                Assert.True(typing.Font.Size > size);

                // Zooming back to 1 must restore the time picker's height exactly, not just
                // approximately.
                panel.UpdateFontZoom(1f);
                Paint(panel).Dispose();
                Assert.Equal(height, panel.GetItemBounds(time).Height);
            }
        }

        [Fact]
        public void ADroppedDownListShowsTheStylesDropDownBackground()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var panel = PanelTests.CreatePanel<PanelTests.TestPanel>(form);
                panel.InputStyle = new InputStyle { ThemeLightness = ThemeLightness.DarkGray };
                var combo = new InputComboBox { DropDownStyle = InputComboBoxStyle.DropDownList };
                combo.Items.Add(new InputOption { Text = "Red" });
                combo.Items.Add(new InputOption { Text = "Green" });
                panel.Items.Add(combo);
                panel.PerformLayout();
                Application.DoEvents();
                // Focus must succeed so that F4 goes to the combo and opens its list.
                Assert.True(combo.Focus());
                try
                {
                    panel.Key(Keys.F4);
                    PopupFormBase popup = PopupFormBase.Current;
                    Assert.NotNull(popup);
                    Assert.Equal(panel.InputStyle.ColorSet[StyleColor.DropDownBackground].ToArgb(), popup.View.BackColor.ToArgb());
                }
                finally
                {
                    // Closes every popup even when an assertion fails, so none stays open for
                    // later tests.
                    PopupFormBase.CloseAll();
                }
            }
        }
    }
}
