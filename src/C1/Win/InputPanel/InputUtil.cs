using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// Helpers shared by the input components and their elements: argument checks, hit and mouse
    /// tests, images, colours, tooltips and keyboard accelerators.
    /// </summary>
    internal static class InputUtil
    {
        /// <summary>
        /// The size that means "not set": both dimensions -1.
        /// </summary>
        internal static readonly Size NotSetSize = new Size(-1, -1);

        private const int SmallImageSize = 16;

        #region Argument checks

        /// <summary>
        /// Throws when <paramref name="value"/> is less than <paramref name="minimum"/>.
        /// </summary>
        internal static void ConstraintGE(int value, int minimum, string name)
        {
            if (value < minimum)
            {
                throw new ArgumentOutOfRangeException(name, value,
                    string.Format("{0} must be greater than or equal to {1}.", name, minimum));
            }
        }

        /// <summary>
        /// Throws when <paramref name="value"/> is greater than <paramref name="maximum"/>.
        /// </summary>
        internal static void ConstraintLE(int value, int maximum, string name)
        {
            if (value > maximum)
            {
                throw new ArgumentOutOfRangeException(name, value,
                    string.Format("{0} must be less than or equal to {1}.", name, maximum));
            }
        }

        /// <summary>
        /// Throws for a value that is not positive; called once the value was found to be so.
        /// </summary>
        internal static void ConstraintPositive(string name)
        {
            throw new ArgumentOutOfRangeException(name, string.Format("{0} must be greater than zero.", name));
        }

        #endregion

        #region Elements, mouse and components

        /// <summary>
        /// True when the mouse pointer is over the element now.
        /// </summary>
        internal static bool IsElementHot(Element element)
        {
            if (element == null || !element.IsVisible)
            {
                return false;
            }
            Control host = element.HostControl;
            if (host == null || host.IsDisposed || !host.IsHandleCreated)
            {
                return false;
            }
            Point p = host.PointToClient(Control.MousePosition);
            return host.ClientRectangle.Contains(p) && element.GetBounds(null).Contains(p);
        }

        /// <summary>
        /// True while the left mouse button is down over the control (the focus came with a
        /// click into it).
        /// </summary>
        internal static bool IsMouseDownInControl(Control control)
        {
            if (control == null || control.IsDisposed || !control.IsHandleCreated)
            {
                return false;
            }
            if ((Control.MouseButtons & MouseButtons.Left) != MouseButtons.Left)
            {
                return false;
            }
            return control.ClientRectangle.Contains(control.PointToClient(Control.MousePosition));
        }

        /// <summary>
        /// True when a click on the component may act: it is on a panel that is not being
        /// designed, and its element is shown and enabled.
        /// </summary>
        internal static bool CanClick(InputComponent component)
        {
            if (component == null || component.IsDisposed)
            {
                return false;
            }
            C1InputPanel panel = component.InputPanel;
            if (panel == null || panel.IsDesignMode)
            {
                return false;
            }
            XInputElement element = component.XInputElement;
            return element != null && element.IsVisible && element.IsEnabled;
        }

        /// <summary>
        /// Marks an element and all the elements under it for a new layout.
        /// </summary>
        internal static void SetElementDirty(Element element)
        {
            if (element == null)
            {
                return;
            }
            element.SetDirty(true);
            if (element.HasChildren)
            {
                foreach (Element child in element.Children)
                {
                    SetElementDirty(child);
                }
            }
        }

        /// <summary>
        /// True when any property of <paramref name="value"/> differs from its default, so the
        /// object must be saved.
        /// </summary>
        internal static bool ShouldSerializeObject(object value)
        {
            if (value == null)
            {
                return false;
            }
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(value))
            {
                if (!property.IsReadOnly && property.ShouldSerializeValue(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The current time of day on today's date, with the milliseconds dropped: the value a
        /// time field starts from.
        /// </summary>
        internal static DateTime TimeAsDateTime
        {
            get
            {
                DateTime now = DateTime.Now;
                return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            }
        }

        /// <summary>
        /// The colour with full opacity.
        /// </summary>
        internal static Color MakeOpaque(Color color)
        {
            return color.A == 255 ? color : Color.FromArgb(255, color);
        }

        /// <summary>
        /// Turns a caption into tooltip text: a single '&amp;' (a mnemonic prefix) is dropped and
        /// '&amp;&amp;' becomes '&amp;'.
        /// </summary>
        internal static string StringToToolTip(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('&') < 0)
            {
                return text ?? string.Empty;
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '&')
                {
                    if (i + 1 < text.Length && text[i + 1] == '&')
                    {
                        sb.Append('&');
                        i++;
                    }
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        #endregion

        #region Images

        /// <summary>
        /// Returns the image scaled down, keeping its proportions, to fit the small (16 x 16)
        /// size of menu items; a smaller image is returned as it is.
        /// </summary>
        internal static Image ScaleImageToSmall(Image image)
        {
            if (image == null || (image.Width <= SmallImageSize && image.Height <= SmallImageSize))
            {
                return image;
            }
            double scale = Math.Min((double)SmallImageSize / image.Width, (double)SmallImageSize / image.Height);
            int w = Math.Max(1, (int)Math.Round(image.Width * scale));
            int h = Math.Max(1, (int)Math.Round(image.Height * scale));
            Bitmap result = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, new Rectangle(0, 0, w, h));
            }
            return result;
        }

        /// <summary>
        /// Cuts a horizontal strip of <paramref name="count"/> equal images and returns the one at
        /// <paramref name="index"/>; null for no strip.
        /// </summary>
        internal static Image ExtractImageH(Image strip, int index, int count)
        {
            if (strip == null || count <= 0 || index < 0 || index >= count)
            {
                return null;
            }
            int w = strip.Width / count;
            int h = strip.Height;
            if (w <= 0 || h <= 0)
            {
                return null;
            }
            Bitmap result = new Bitmap(w, h);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.DrawImage(strip, new Rectangle(0, 0, w, h), new Rectangle(index * w, 0, w, h), GraphicsUnit.Pixel);
            }
            return result;
        }

        /// <summary>
        /// Returns one of the library's own images by name: the navigator's button strip is drawn
        /// in plain shapes; any other name gives null.
        /// </summary>
        internal static Image GetImageFromResource(string name)
        {
            if (name == "NavigatorImages.png")
            {
                return DrawNavigatorImages();
            }
            return null;
        }

        /// <summary>
        /// Draws the eleven 16 x 16 navigator glyphs side by side: first, previous, next, last,
        /// add, delete, edit, apply, cancel, save and reload.
        /// </summary>
        private static Image DrawNavigatorImages()
        {
            const int size = 16;
            const int count = 11;
            Bitmap strip = new Bitmap(size * count, size);
            using (Graphics g = Graphics.FromImage(strip))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb(64, 64, 64)))
            using (Pen pen = new Pen(Color.FromArgb(64, 64, 64), 2f))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                for (int i = 0; i < count; i++)
                {
                    GraphicsState state = g.Save();
                    g.TranslateTransform(i * size, 0);
                    switch (i)
                    {
                        case 0:
                            g.FillRectangle(brush, 3, 4, 2, 8);
                            g.FillPolygon(brush, new Point[] { new Point(12, 4), new Point(12, 12), new Point(6, 8) });
                            break;
                        case 1:
                            g.FillPolygon(brush, new Point[] { new Point(11, 4), new Point(11, 12), new Point(5, 8) });
                            break;
                        case 2:
                            g.FillPolygon(brush, new Point[] { new Point(5, 4), new Point(5, 12), new Point(11, 8) });
                            break;
                        case 3:
                            g.FillPolygon(brush, new Point[] { new Point(4, 4), new Point(4, 12), new Point(10, 8) });
                            g.FillRectangle(brush, 11, 4, 2, 8);
                            break;
                        case 4:
                            g.FillRectangle(brush, 7, 3, 2, 10);
                            g.FillRectangle(brush, 3, 7, 10, 2);
                            break;
                        case 5:
                            g.DrawLine(pen, 4, 4, 12, 12);
                            g.DrawLine(pen, 12, 4, 4, 12);
                            break;
                        case 6:
                            g.DrawLine(pen, 4, 12, 12, 4);
                            g.FillRectangle(brush, 3, 12, 3, 2);
                            break;
                        case 7:
                            g.DrawLines(pen, new Point[] { new Point(3, 8), new Point(6, 11), new Point(13, 4) });
                            break;
                        case 8:
                            g.DrawEllipse(pen, 3, 3, 10, 10);
                            g.DrawLine(pen, 5, 11, 11, 5);
                            break;
                        case 9:
                            g.DrawRectangle(pen, 3, 3, 10, 10);
                            g.FillRectangle(brush, 5, 3, 6, 4);
                            break;
                        case 10:
                            g.DrawArc(pen, 3, 3, 10, 10, 30, 300);
                            g.FillPolygon(brush, new Point[] { new Point(10, 2), new Point(14, 5), new Point(10, 7) });
                            break;
                    }
                    g.Restore(state);
                }
            }
            return strip;
        }

        #endregion

        #region Accelerators

        /// <summary>
        /// The mnemonic characters in use on a form and what uses each.
        /// </summary>
        internal class AcceleratorTable
        {
            private Dictionary<char, object> _used = new Dictionary<char, object>();

            /// <summary>
            /// What uses the (case-insensitive) character, or null.
            /// </summary>
            internal object this[char key]
            {
                get
                {
                    object owner;
                    return _used.TryGetValue(char.ToUpperInvariant(key), out owner) ? owner : null;
                }
                set { _used[char.ToUpperInvariant(key)] = value; }
            }

            /// <summary>
            /// True when the (case-insensitive) character is in use.
            /// </summary>
            internal bool Contains(char key)
            {
                return _used.ContainsKey(char.ToUpperInvariant(key));
            }
        }

        /// <summary>
        /// Collects the mnemonics of the controls on the form of <paramref name="control"/>;
        /// the control itself and its children are included only with
        /// <paramref name="includeControl"/>.
        /// </summary>
        internal static AcceleratorTable GetFormAccelerators(Control control, bool includeControl)
        {
            AcceleratorTable table = new AcceleratorTable();
            if (control == null)
            {
                return table;
            }
            Control root = control.FindForm();
            if (root == null)
            {
                root = control;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }
            }
            CollectAccelerators(root, control, includeControl, table);
            return table;
        }

        private static void CollectAccelerators(Control parent, Control skip, bool includeSkipped, AcceleratorTable table)
        {
            if (parent != skip || includeSkipped)
            {
                char key = GetAccelerator(parent.Text);
                if (key != (char)0 && !(parent is Form))
                {
                    table[key] = parent;
                }
            }
            if (parent == skip && !includeSkipped)
            {
                return;
            }
            foreach (Control child in parent.Controls)
            {
                CollectAccelerators(child, skip, includeSkipped, table);
            }
        }

        /// <summary>
        /// Returns the mnemonic of a caption (the upper-case character after a single '&amp;'),
        /// or (char)0 when it has none.
        /// </summary>
        internal static char GetAccelerator(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return (char)0;
            }
            for (int i = 0; i < text.Length - 1; i++)
            {
                if (text[i] == '&')
                {
                    if (text[i + 1] == '&')
                    {
                        i++;
                        continue;
                    }
                    return char.ToUpperInvariant(text[i + 1]);
                }
            }
            return (char)0;
        }

        /// <summary>
        /// Gives a caption without a mnemonic one: an '&amp;' before its first letter or digit
        /// whose mnemonic is still free (the start of a word preferred). With
        /// <paramref name="label"/> the caption is HTML, and markup is skipped.
        /// </summary>
        internal static string AddAccelerator(string text, bool label, AcceleratorTable table)
        {
            if (string.IsNullOrEmpty(text) || GetAccelerator(text) != (char)0)
            {
                return text;
            }
            int best = -1;
            bool inTag = false;
            for (int pass = 0; pass < 2 && best < 0; pass++)
            {
                inTag = false;
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (label && c == '<')
                    {
                        inTag = true;
                        continue;
                    }
                    if (label && c == '>')
                    {
                        inTag = false;
                        continue;
                    }
                    if (inTag || !char.IsLetterOrDigit(c))
                    {
                        continue;
                    }
                    bool wordStart = i == 0 || !char.IsLetterOrDigit(text[i - 1]);
                    if ((pass == 1 || wordStart) && (table == null || !table.Contains(c)))
                    {
                        best = i;
                        break;
                    }
                }
            }
            if (best < 0)
            {
                return text;
            }
            return text.Insert(best, "&");
        }

        #endregion
    }
}
