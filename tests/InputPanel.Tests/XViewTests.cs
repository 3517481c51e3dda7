using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Framework.Html;
using Xunit;
using HtmlElement = C1.Framework.Html.HtmlElement;

namespace InputPanel.Tests
{
    /// <summary>
    /// The view's routing of mouse and keyboard input to its elements, a drop-down popup, and the
    /// links of HTML text.
    /// </summary>
    public class XViewTests
    {
        /// <summary>
        /// A view that takes input as WinForms delivers it.
        /// </summary>
        private sealed class TestView : XView
        {
            internal void Down(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            internal void Up(Point p)
            {
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
            }

            internal void Move(Point p)
            {
                // No button is held, so this is a hover, not a drag.
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
            }

            internal bool DialogKey(Keys keyData)
            {
                return ProcessDialogKey(keyData);
            }

            internal void PaintTo(Graphics g)
            {
                OnPaint(new PaintEventArgs(g, ClientRectangle));
            }
        }

        /// <summary>
        /// A focusable box that counts its clicks and focus changes.
        /// </summary>
        private class Box : Element
        {
            internal int Clicks;
            internal int GotFocus;

            internal Box()
            {
                // HitTestable and Focusable make the box reachable by the pointer and by Tab.
                Size = new Size(50, 20);
                HitTestable = true;
                Focusable = true;
            }

            public override void OnClick(EventArgs e)
            {
                Clicks++;
            }

            public override void OnGotFocus(EventArgs e)
            {
                GotFocus++;
            }
        }

        private sealed class Owner : Box, IPopupOwner
        {
            internal DropDownBase Panel;
            internal bool DroppedDown;

            public DropDownBase DropPanel
            {
                get { return Panel; }
            }

            public bool IsOutside
            {
                get { return false; }
            }

            public bool IsDroppedDown
            {
                get { return DroppedDown; }
                set { DroppedDown = value; }
            }

            public Element PopupAnchor
            {
                get { return this; }
            }

            public void ApplyPopupStyle()
            {
            }
        }

        private sealed class TestPopup : PopupFormBase
        {
            internal TestPopup(Element owner)
                : base(owner)
            {
            }

            internal bool DialogKey(Keys keyData)
            {
                return ProcessDialogKey(keyData);
            }
        }

        private static Point Center(XView view, Element e)
        {
            Rectangle r = view.GetBounds(e);
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        private static TestView MakeView(out Box a, out Box b)
        {
            RowPanel row = new RowPanel();
            a = new Box();
            b = new Box();
            row.Children.Add(a);
            row.Children.Add(b);
            TestView view = new TestView();
            view.Size = new Size(200, 60);
            view.Element = row;
            // Layout must run before GetBounds or HitTest give real positions.
            view.PerformElementLayout();
            return view;
        }

        [Fact]
        public void MouseClicksTheElementUnderThePointerAndHotTrackingFollowsIt()
        {
            Box a, b;
            using (TestView view = MakeView(out a, out b))
            {
                Point pa = Center(view, a);
                Point pb = Center(view, b);
                Assert.NotEqual(view.GetBounds(a), view.GetBounds(b));

                view.Move(pa);
                Assert.Same(a, view.HoveredElement);
                Assert.True(a.IsHot);
                Assert.False(b.IsHot);
                view.Move(pb);
                Assert.Same(b, view.HoveredElement);
                Assert.True(b.IsHot);
                Assert.False(a.IsHot);

                view.Down(pa);
                Assert.Same(a, view.CapturedElement);
                view.Up(pa);
                Assert.Null(view.CapturedElement);
                Assert.Equal(1, a.Clicks);
                Assert.Equal(0, b.Clicks);

                // Pressed on one element and released on its neighbour: no click.
                view.Down(pa);
                view.Up(pb);
                Assert.Equal(1, a.Clicks);
                Assert.Equal(0, b.Clicks);

                // (190, 55) lies beyond both 50-by-20 boxes, so nothing is hovered and neither box
                // stays hot.
                view.Move(new Point(190, 55));
                Assert.Null(view.HoveredElement);
                Assert.False(a.IsHot || b.IsHot);
            }
        }

        [Fact]
        public void TabMovesTheElementFocus()
        {
            Box a, b;
            using (TestView view = MakeView(out a, out b))
            {
                // The view moves element focus only with this flag set. ProcessDialogKey returns
                // true when Tab or Shift+Tab is handled.
                view.HandleElementFocus = true;
                Assert.True(view.DialogKey(Keys.Tab));
                Assert.Same(a, view.FocusedElement);
                Assert.True(a.Focused);
                Assert.True(view.DialogKey(Keys.Tab));
                Assert.Same(b, view.FocusedElement);
                Assert.False(a.Focused);
                Assert.True(view.DialogKey(Keys.Shift | Keys.Tab));
                Assert.Same(a, view.FocusedElement);
                // Shift+Tab brought focus back to a, so a has received it twice.
                Assert.Equal(2, a.GotFocus);
                Assert.Equal(1, b.GotFocus);

                // A press focuses the element under the pointer.
                view.Down(Center(view, b));
                view.Up(Center(view, b));
                Assert.Same(b, view.FocusedElement);
            }
        }

        [Fact]
        public void PopupOpensUnderItsOwnerAndClosesOnEscape()
        {
            using (Form form = new Form())
            {
                Owner owner = new Owner();
                RowPanel row = new RowPanel();
                row.Children.Add(owner);
                TestView view = new TestView();
                view.Dock = DockStyle.Fill;
                view.Element = row;
                // A fixed location on a shown form gives stable screen coordinates, which the
                // popup position is compared against.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(50, 50);
                form.ClientSize = new Size(200, 100);
                form.Controls.Add(view);
                form.Show();
                view.PerformElementLayout();

                owner.Panel = new DropDownBase(owner);
                owner.Panel.Children.Add(new Box());
                using (TestPopup popup = new TestPopup(owner))
                {
                    // DroppedDown is set before showing the popup, and Escape must clear it again.
                    owner.DroppedDown = true;
                    popup.ShowPopup();
                    Assert.True(popup.Visible);
                    Assert.True(popup.IsOpen);
                    Assert.Same(popup, PopupFormBase.Current);
                    Assert.Same(owner.Panel, popup.View.Element);
                    // The popup opens with its left edge at the owner's left and its top at the
                    // owner's bottom, in screen coordinates.
                    Rectangle anchor = view.RectangleToScreen(view.GetBounds(owner));
                    Assert.Equal(anchor.Left, popup.Left);
                    Assert.Equal(anchor.Bottom, popup.Top);

                    Assert.True(popup.DialogKey(Keys.Escape));
                    Assert.False(popup.Visible);
                    Assert.False(popup.IsOpen);
                    Assert.Null(PopupFormBase.Current);
                    Assert.False(owner.DroppedDown);
                }
            }
        }

        [Fact]
        public void HtmlLinkIsFoundWherePainted()
        {
            HtmlElement html = new HtmlElement(new Style(), true);
            html.Html = "Go <b>to</b> <a href=\"http://example.org/\" target=\"_blank\">this link</a> now";
            using (TestView view = new TestView())
            {
                view.Size = new Size(300, 40);
                view.BackColor = Color.White;
                view.Element = html;
                view.PerformElementLayout();

                TextElement linkRun = null;
                TextElement plainRun = null;
                // The HTML text is split into runs; the run "link" belongs to the anchor and "Go"
                // lies outside it.
                foreach (Element e in html.Children)
                {
                    TextElement t = e as TextElement;
                    if (t != null && t.Text == "link")
                    {
                        linkRun = t;
                    }
                    else if (t != null && t.Text == "Go")
                    {
                        plainRun = t;
                    }
                }
                Assert.NotNull(linkRun);
                Assert.NotNull(plainRun);
                Rectangle r = view.GetBounds(linkRun);
                Assert.True(r.Left > view.GetBounds(plainRun).Right);

                using (Bitmap bmp = new Bitmap(view.Width, view.Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        // The bitmap is cleared to the view's white background, so any blue pixel
                        // comes from painting.
                        g.Clear(Color.White);
                        view.PaintTo(g);
                    }
                    // The link is drawn in its colour (blue) inside its bounds.
                    bool blue = false;
                    // Only the link run's bounds are scanned, so the blue must come from the link
                    // itself.
                    for (int x = r.Left; x < r.Right && !blue; x++)
                    {
                        for (int y = r.Top; y < r.Bottom && !blue; y++)
                        {
                            Color c = bmp.GetPixel(x, y);
                            blue = c.B > 150 && c.R < 100 && c.G < 100;
                        }
                    }
                    Assert.True(blue);
                }

                // A hit test returns the run, and GetHyperlink maps it to its anchor; a run
                // outside the anchor maps to null.
                Element hit = view.HitTest(Center(view, linkRun));
                Assert.Same(linkRun, hit);
                HyperlinkElement link = html.GetHyperlink(hit);
                Assert.NotNull(link);
                Assert.True(link.Start);
                Assert.Equal("http://example.org/", link.HRef);
                Assert.Equal("_blank", link.Target);
                Assert.Null(html.GetHyperlink(view.HitTest(Center(view, plainRun))));
            }
        }
    }
}
