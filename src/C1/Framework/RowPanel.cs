using System.Drawing;

namespace C1.Framework
{
    /// <summary>
    /// Lays its children out left to right (right to left in right-to-left layout), with the
    /// style's ChildSpacing.Width between them. The row is aligned horizontally as a whole and
    /// each child vertically by the style.
    /// </summary>
    public class RowPanel : BasePanel
    {
        public RowPanel()
        {
        }

        protected override void LayoutChildren(Graphics g)
        {
            LayoutLine(g, true);
        }

        protected override void AlignChildren(Graphics g)
        {
            AlignLine(true);
        }
    }
}
