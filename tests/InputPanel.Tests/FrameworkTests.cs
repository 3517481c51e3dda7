using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using Xunit;

namespace InputPanel.Tests
{
    /// <summary>
    /// Rules of the element framework that the panel's layout, painting and input rest on.
    /// </summary>
    public class FrameworkTests : IDisposable
    {
        /// <summary>
        /// A 1 x 1 bitmap is enough to get a Graphics that layout can measure with. xUnit makes a
        /// new instance per test, so each test gets its own and Dispose frees them.
        /// </summary>
        private readonly Bitmap _bitmap = new Bitmap(1, 1);
        private readonly Graphics _g;

        public FrameworkTests()
        {
            _g = Graphics.FromImage(_bitmap);
        }

        public void Dispose()
        {
            // The Graphics is disposed before the bitmap it draws on.
            _g.Dispose();
            _bitmap.Dispose();
        }

        private static Element Box(int width, int height)
        {
            Element e = new Element();
            e.Size = new Size(width, height);
            return e;
        }

        [Fact]
        public void RowAndStackPanelsLineChildrenUpWithTheirSpacing()
        {
            RowPanel row = new RowPanel();
            row.Style = new Style { ChildSpacing = new Size(5, 3), Padding = new Thickness(2) };
            Element a = Box(10, 10), b = Box(20, 15), hidden = Box(50, 50), c = Box(30, 5);
            hidden.Visible = false;
            row.Children.Add(a);
            row.Children.Add(b);
            row.Children.Add(hidden);
            row.Children.Add(c);
            row.Layout(_g);

            // a starts at padding 2, b at 2 + 10 + 5 = 17, and c at 17 + 20 + 5 = 42. The hidden
            // child adds neither its width nor its spacing.
            Assert.Equal(new[] { 2, 17, 42 }, new[] { a.Left, b.Left, c.Left });
            // Sized to the content plus the padding; the hidden child takes no space.
            Assert.Equal(new Size(10 + 5 + 20 + 5 + 30 + 4, 15 + 4), row.Size);

            StackPanel stack = new StackPanel();
            stack.Style = new Style { ChildSpacing = new Size(5, 3) };
            Element d = Box(10, 10), e = Box(20, 15);
            stack.Children.Add(d);
            stack.Children.Add(e);
            stack.Layout(_g);
            // Vertical stacking uses the height spacing: 10 + 3 = 13. The stack is 20 wide (its
            // widest child) and 10 + 3 + 15 = 28 high.
            Assert.Equal(new[] { 0, 13 }, new[] { d.Top, e.Top });
            Assert.Equal(new Size(20, 28), stack.Size);

            stack.Orientation = Orientation.Horizontal;
            stack.Layout(_g);
            // Horizontal stacking uses the width spacing: 10 + 5 = 15, giving 35 x 15.
            Assert.Equal(new[] { 0, 15 }, new[] { d.Left, e.Left });
            Assert.Equal(new Size(35, 15), stack.Size);
        }

        [Fact]
        public void DockPanelDocksChildrenInTheOrderTheyWereAdded()
        {
            DockPanel dock = new DockPanel();
            dock.Size = new Size(100, 50);
            Element left = new Element { Width = 20 };
            Element top = new Element { Height = 10 };
            Element fill = new Element();
            dock.AddChild(left, DockStyle.Left);
            dock.AddChild(top, DockStyle.Top);
            dock.AddChild(fill, DockStyle.Fill);
            dock.Layout(_g);

            // left was added first, so it takes the full height and top gets only the remaining 80
            // pixels of width.
            Assert.Equal(new Rectangle(0, 0, 20, 50), left.Bounds);
            Assert.Equal(new Rectangle(20, 0, 80, 10), top.Bounds);
            Assert.Equal(new Rectangle(20, 10, 80, 40), fill.Bounds);
            Assert.Equal(DockStyle.Top, dock.GetDock(top));

            // Sizing to content adds the docked strips to the fill's need.
            DockPanel auto = new DockPanel();
            auto.AddChild(Box(20, 30), DockStyle.Right);
            auto.AddChild(Box(10, 5), DockStyle.Bottom);
            auto.AddChild(Box(40, 12), DockStyle.Fill);
            auto.Layout(_g);
            // Width is 40 + 20 = 60. Height is the larger of the right strip's 30 and 12 + 5 = 17.
            Assert.Equal(new Size(60, 30), auto.Size);
        }

        [Fact]
        public void GridPanelSizesRowsAndColumnsFromTheirCells()
        {
            GridPanel grid = new GridPanel(3, 3);
            grid.Style = new Style { ChildSpacing = new Size(2, 3) };
            grid[0, 0].Element = Box(10, 20);
            grid[0, 1].Element = Box(30, 5);
            grid[1, 0].Element = Box(25, 8);
            Element wide = Box(70, 6);
            grid[2, 0].Element = wide;
            grid[2, 0].ColSpan = 2;
            grid.Columns[2].Width = 7;
            grid.Layout(_g);

            // Automatic columns take their widest cell; the spanning cell widens the last
            // automatic column it spans (25 + 2 + 30 < 70, so column 1 grows by 13).
            Assert.Equal(new[] { 25, 43, 7 }, new[] { grid.Columns[0].Width, grid.Columns[1].Width, grid.Columns[2].Width });
            // Lefts add the width spacing 2: 25 + 2 = 27 and 27 + 43 + 2 = 72. Tops add 3: 20 + 3
            // = 23 and 23 + 8 + 3 = 34.
            Assert.Equal(new[] { 0, 27, 72 }, new[] { grid.Columns[0].Left, grid.Columns[1].Left, grid.Columns[2].Left });
            Assert.Equal(new[] { 0, 23, 34 }, new[] { grid.Rows[0].Top, grid.Rows[1].Top, grid.Rows[2].Top });
            // Width is 25 + 2 + 43 + 2 + 7 = 79; height is 34 + 6 = 40.
            Assert.Equal(new Size(79, 40), grid.Size);
            Assert.Equal(new Rectangle(27, 0, 30, 5), grid[0, 1].Element.GetBounds(grid));
            // The spanning cell covers 25 + 2 + 43 = 70. Bounds are in grid coordinates.
            Assert.Equal(new Rectangle(0, 34, 70, 6), wide.GetBounds(grid));

            // A row whose cells are hidden takes no space.
            grid[1, 0].Element.Visible = false;
            grid.Layout(_g);
            // The hidden row gives up its spacing too: row 2 moves from 34 up to 23.
            Assert.Equal(23, wide.GetBounds(grid).Top);

            // Uniform columns take the widest automatic width.
            grid.UniformColumnWidths = true;
            grid.Layout(_g);
            Assert.Equal(grid.Columns[0].Width, grid.Columns[1].Width);
        }

        [Fact]
        public void FlowPanelWrapsAtItsWidth()
        {
            FlowPanel flow = new FlowPanel();
            flow.Style = new Style { ChildSpacing = new Size(5, 4) };
            flow.Width = 50;
            Element[] items = { Box(20, 10), Box(20, 12), Box(20, 10), Box(45, 6) };
            foreach (Element e in items)
            {
                flow.Children.Add(e);
            }
            flow.Layout(_g);

            Assert.Equal(new Point(0, 0), items[0].Location);
            Assert.Equal(new Point(25, 0), items[1].Location);
            // 20 + 5 + 20 = 45 fits in 50, but a third item would reach 70, so it wraps to 12 + 4
            // = 16.
            Assert.Equal(new Point(0, 16), items[2].Location);
            // 20 + 5 + 45 exceeds 50, so the wide item wraps to 16 + 10 + 4 = 30. The panel is 30
            // + 6 = 36 high.
            Assert.Equal(new Point(0, 30), items[3].Location);
            Assert.Equal(new Size(50, 36), flow.Size);
        }

        [Fact]
        public void ElementsSizeToTheirContentUntilASizeIsSet()
        {
            Font font = new Font(FontFamily.GenericSansSerif, 10f);
            TextElement text = new TextElement { Text = "Hello world" };
            text.Style = new Style { Font = font, Padding = new Thickness(3), Margins = new Thickness(1) };
            text.Layout(_g);
            Size measured = TextRenderer.MeasureText(_g, "Hello world", font, new Size(int.MaxValue, int.MaxValue),
                TextFormatFlags.NoPadding | TextFormatFlags.SingleLine);
            Assert.True(text.AutoWidth && text.AutoHeight);
            // Padding 3 plus margins 1 gives 4 per side, 8 in all, and puts the content at (4, 4).
            Assert.Equal(new Size(measured.Width + 8, measured.Height + 8), text.Size);
            Assert.Equal(new Rectangle(4, 4, measured.Width, measured.Height), text.ContentBounds);

            // A fixed width wraps the text, which grows the automatic height.
            text.Width = measured.Width / 2 + 8;
            text.Layout(_g);
            Assert.False(text.AutoWidth);
            Assert.True(text.Height > measured.Height + 8);

            // -1 makes the width automatic again.
            text.Width = -1;
            text.Layout(_g);
            Assert.Equal(measured.Width + 8, text.Width);

            // A panel that sizes to its content spreads a centred child that sizes to its content
            // over a wider fixed parent, and centres a fixed one.
            RowPanel cell = new RowPanel { Size = new Size(100, 40) };
            cell.Style = new Style { HorizontalAlignment = Alignment.Center, VerticalAlignment = Alignment.Middle };
            RowPanel inner = new RowPanel();
            inner.Children.Add(Box(10, 10));
            cell.Children.Add(inner);
            cell.Layout(_g);
            // The inner panel is stretched to the full 100 width and centred vertically: (40 - 10)
            // / 2 = 15.
            Assert.Equal(new Rectangle(0, 15, 100, 10), inner.Bounds);
        }

        [Fact]
        public void RenderStylesInheritFontAndColoursAndTakeDynamicValues()
        {
            Font font = new Font(FontFamily.GenericSansSerif, 9f);
            RecordingPanel parent = new RecordingPanel();
            parent.Style = new Style { Font = font, ForeColor = Color.Red, RightToLeft = true, BackColor = Color.Blue };
            Element child = new Element();
            parent.Children.Add(child);
            Element grandChild = new Element { Style = new Style { ForeColor = Color.Green } };
            child.Children.Add(grandChild);

            Assert.Same(font, child.RenderStyle.Font);
            Assert.Equal(Color.Red, child.RenderStyle.ForeColor);
            Assert.True(child.RightToLeft);
            // Back colours are not inherited.
            Assert.True(child.RenderStyle.BackColor.IsEmpty);
            Assert.Same(font, grandChild.RenderStyle.Font);
            Assert.Equal(Color.Green, grandChild.RenderStyle.ForeColor);
            // GetBackColor looks up through the ancestors and finds the parent's blue.
            Assert.Equal(Color.Blue, Element.GetBackColor(grandChild));

            // A style that is not frozen is updated by the nearest ancestor that handles its name.
            Style dynamic = new Style("owner") { Name = "Hot" };
            grandChild.Style = dynamic;
            Assert.Equal(Color.Orange, grandChild.RenderStyle.ForeColor);
            Assert.Same(grandChild, parent.UpdatedFor);
            // The owner passed to the Style constructor reaches UpdateStyle as DynamicStyle.Owner.
            Assert.Equal("owner", parent.Owner);

            // A frozen style keeps the values it was frozen with and is not updated.
            DynamicStyle fixedValues = new DynamicStyle(dynamic) { ForeColor = Color.Purple };
            dynamic.Freeze(fixedValues);
            // Cleared, so the null below shows that no update ran.
            parent.UpdatedFor = null;
            Assert.Equal(Color.Purple, grandChild.RenderStyle.ForeColor);
            Assert.Null(parent.UpdatedFor);
            Style clone = dynamic.Clone();
            Assert.False(clone.IsFrozen);
            // A clone is not frozen but keeps the values it was frozen with.
            Assert.Equal(Color.Purple, clone.ForeColor);

            // Inflate and Deflate go through padding, border and margins.
            Style frame = new Style { Padding = new Thickness(1), Border = new Thickness(2), Margins = new Thickness(3, 0) };
            // Width 10 + 2 * (1 + 2 + 3) = 22; height 10 + 2 * (1 + 2 + 0) = 16. Deflate offsets
            // by the same amounts: left 6, top 3.
            Assert.Equal(new Size(22, 16), frame.Inflate(new Size(10, 10)));
            Assert.Equal(new Rectangle(6, 3, 10, 10), frame.Deflate(new Rectangle(0, 0, 22, 16)));
        }

        [Fact]
        public void ChangingStateFlagsRaisesOnStateChangedWithTheOldFlags()
        {
            RecordingPanel parent = new RecordingPanel();
            RecordingPanel element = new RecordingPanel();
            parent.Children.Add(element);
            // Adding the element to a parent already raises changes; those are cleared so only the
            // ones below are counted.
            element.Changes.Clear();

            element.IsHot = true;
            // Setting the value it already has raises nothing.
            element.IsHot = true;
            Assert.Single(element.Changes);
            Assert.Equal(0, (int)(element.Changes[0] & Element.ElementFlags.Hot));
            // Hot also sets MouseHover and xMouseOver.
            Assert.True(element.GetFlags(Element.ElementFlags.MouseHover | Element.ElementFlags.xMouseOver));

            element.IsPressed = true;
            Assert.Equal(2, element.Changes.Count);
            Assert.True(element.Pressed && element.GetFlags(Element.ElementFlags.xPressed));

            // A silent change raises nothing.
            Assert.True(element.SetFlags(Element.ElementFlags.Hot, false, false));
            Assert.Equal(2, element.Changes.Count);

            // Enabled and visible are inherited from the parents, and Disabled names the same bit.
            parent.Enabled = false;
            // Enabled is the element's own flag; IsEnabled also takes the ancestors into account.
            Assert.True(element.Enabled);
            Assert.False(element.IsEnabled);
            Assert.Equal(Element.ElementFlags.Enabled, Element.ElementFlags.Disabled);
            parent.Visible = false;
            Assert.False(element.IsVisible);
            // The search starts at the element itself, so it returns element, whose parent is
            // parent.
            Assert.Same(parent, element.GetParentOfType(typeof(RecordingPanel)).Parent);
        }

        [Fact]
        public void HitTestFindsTheDeepestHitTestableElementUnderThePoint()
        {
            RowPanel root = new RowPanel();
            root.Style = new Style { Padding = new Thickness(5), VerticalAlignment = Alignment.Near };
            root.Location = new Point(10, 10);
            root.HitTestable = true;
            ButtonElement button = new ButtonElement();
            Element glyph = Box(20, 20);
            button.Children.Add(glyph);
            Element plain = Box(30, 30);
            root.Children.Add(button);
            root.Children.Add(plain);
            root.Layout(_g);

            // The glyph is not hit-testable, so a point on it finds the button.
            Assert.Same(button, root.HitTest(new Point(20, 20)));
            // GetBounds(null) gives absolute coordinates: location 10 plus padding 5 is 15.
            Assert.Equal(new Rectangle(15, 15, 20, 20), button.GetBounds(null));
            // The point lies on plain, which is not hit-testable, so the root is found.
            Assert.Same(root, root.HitTest(new Point(40, 20)));
            // (5, 5) lies outside the root, which starts at (10, 10).
            Assert.Null(root.HitTest(new Point(5, 5)));
            button.Visible = false;
            Assert.Same(root, root.HitTest(new Point(20, 20)));

            // A scrolled panel moves its children and hides what is outside it.
            ScrollablePanel scroll = new ScrollablePanel { Size = new Size(50, 40) };
            ColumnPanel list = new ColumnPanel();
            Element[] items = new Element[5];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new ValueElement { Value = i, Height = 20, HitTestable = true };
                list.Children.Add(items[i]);
            }
            scroll.Children.Add(list);
            scroll.Layout(_g);
            Assert.Same(items[1], scroll.HitTest(new Point(10, 25)));
            scroll.ScrollIntoView(items[3]);
            // Item 3 spans 60 to 80; showing it in a 40-high view needs a scroll of 80 - 40 = 40.
            Assert.Equal(new Point(0, -40), scroll.ScrollPosition);
            Assert.Same(items[3], scroll.HitTest(new Point(10, 25)));
            // Content below the view's 40 pixels is not hit even though an item lies there.
            Assert.Null(scroll.HitTest(new Point(10, 45)));
            scroll.ScrollPosition = new Point(0, -500);
            // Scrolling is clamped to the content: 100 - 40 = 60.
            Assert.Equal(new Point(0, -60), scroll.ScrollPosition);
        }

        /// <summary>
        /// Records its state changes and answers the dynamic style named "Hot".
        /// </summary>
        private class RecordingPanel : BasePanel
        {
            internal readonly List<ElementFlags> Changes = new List<ElementFlags>();
            internal Element UpdatedFor;
            internal object Owner;

            protected override void OnStateChanged(ElementFlags oldFlags)
            {
                // Receives the flags as they were before the change.
                Changes.Add(oldFlags);
            }

            protected override bool UpdateStyle(DynamicStyle style, Element element)
            {
                if (style.Name == "Hot")
                {
                    style.ForeColor = Color.Orange;
                    UpdatedFor = element;
                    Owner = style.Owner;
                    // True marks the name as handled, which stops the search at this panel; false
                    // lets it go on to ancestors further up.
                    return true;
                }
                return false;
            }
        }
    }
}
