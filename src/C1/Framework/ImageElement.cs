using System.Drawing;

namespace C1.Framework
{
    /// <summary>
    /// Shows an image, placed and scaled by its render style's ImageAlignment and ImageScaling
    /// (mirrored in right-to-left layout when the style allows it). It sizes to the image.
    /// </summary>
    public class ImageElement : Element
    {
        private Image _image;

        public ImageElement()
        {
        }

        public Image Image
        {
            get { return _image; }
            set
            {
                if (_image != value)
                {
                    _image = value;
                    SetDirty();
                }
            }
        }

        protected override Size MeasureContent(Graphics g)
        {
            return _image == null ? Size.Empty : _image.Size;
        }

        public override void RenderContent(Graphics g, Rectangle contentBounds)
        {
            if (_image != null)
            {
                Style rs = RenderStyle;
                DrawImage(g, _image, contentBounds, rs.ImageAlignment, rs.ImageScaling, rs.ImageAllowFlip && rs.RightToLeft);
            }
        }
    }
}
