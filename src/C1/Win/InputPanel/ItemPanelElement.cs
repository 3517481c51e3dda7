using System;
using System.Drawing;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// The drop-down content of a combo box: the elements of its options (and of any other items
    /// it holds) in one column, in a viewport as high as the combo box's page of rows.
    /// </summary>
    internal class ItemPanelElement : DropDownBase
    {
        private ComboBoxElement _owner;
        private ScrollablePanel _scrollPanel;
        private ColumnPanel _column;

        internal ItemPanelElement(ComboBoxElement owner)
            : base(owner)
        {
            _owner = owner;
            _scrollPanel = new ScrollablePanel();
            _column = new ColumnPanel();
            _scrollPanel.Children.Add(_column);
            Children.Add(_scrollPanel);
        }

        /// <summary>
        /// The viewport that scrolls the list.
        /// </summary>
        internal ScrollablePanel ScrollPanel
        {
            get { return _scrollPanel; }
        }

        /// <summary>
        /// The item elements, in list order.
        /// </summary>
        internal ElementList GetItems()
        {
            return _column.Children;
        }

        internal override ElementList GetElements()
        {
            return _column.Children;
        }

        /// <summary>
        /// The wheel over the open list scrolls it as the wheel in the edit box does.
        /// </summary>
        public override bool OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            _owner.EditBox_MouseWheel(this, e);
            return true;
        }

        /// <summary>
        /// Sizes the viewport to the combo box's width (at least) and to its page of rows, so a
        /// longer list scrolls.
        /// </summary>
        protected override void LayoutChildren(Graphics g)
        {
            _column.Width = -1;
            _column.Height = -1;
            _column.Layout(g);
            int rows = _owner.PageSize;
            int height = 0;
            int shown = 0;
            int spacing = _column.RenderStyle.ChildSpacing.Height;
            foreach (Element item in _column.Children)
            {
                if (item.Visible)
                {
                    if (rows <= 0 || shown < rows)
                    {
                        height += item.Height + (shown > 0 ? spacing : 0);
                    }
                    shown++;
                }
            }
            Rectangle box = _owner.RootElement.GetBounds(null);
            int width = Math.Max(_column.Width, box.Width - RenderStyle.Inflate(Size.Empty).Width);
            _column.Width = width;
            _scrollPanel.Size = _scrollPanel.RenderStyle.Inflate(new Size(width, Math.Max(height, 0)));
            base.LayoutChildren(g);
        }
    }
}
