using System.Drawing;
using System.Windows.Forms;

namespace C1.Framework
{
    /// <summary>
    /// Lays its children out in one line: top to bottom (Orientation.Vertical, the default) with
    /// the style's ChildSpacing.Height between them, or left to right (Orientation.Horizontal) with
    /// ChildSpacing.Width.
    /// </summary>
    public class StackPanel : BasePanel
    {
        private Orientation _orientation = Orientation.Vertical;

        public StackPanel()
        {
        }

        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    SetDirty();
                }
            }
        }

        protected override void LayoutChildren(Graphics g)
        {
            LayoutLine(g, _orientation == Orientation.Horizontal);
        }

        protected override void AlignChildren(Graphics g)
        {
            AlignLine(_orientation == Orientation.Horizontal);
        }
    }
}
