using System.Collections.ObjectModel;
using System.Drawing;

namespace C1.Framework
{
    /// <summary>
    /// Named images (for example the images that tooltips refer to by key).
    /// </summary>
    public class ImageCollection : Collection<ImageEntry>
    {
        public ImageCollection()
        {
        }

        /// <summary>
        /// The image with the given key, or null.
        /// </summary>
        public Image this[string key]
        {
            get
            {
                foreach (ImageEntry entry in this)
                {
                    if (entry.Key == key)
                    {
                        return entry.Image;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>
    /// An image with its key.
    /// </summary>
    public class ImageEntry
    {
        private string _key = string.Empty;

        public ImageEntry()
        {
        }

        public string Key
        {
            get { return _key; }
            set { _key = value ?? string.Empty; }
        }

        public Image Image { get; set; }
    }
}
