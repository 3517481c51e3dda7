using System;

namespace C1.Framework
{
    /// <summary>
    /// A panel that stands for another element, its source (for example the drop-down part of an
    /// input element): clicking it, or calling <see cref="Commit"/>, performs the source's click.
    /// </summary>
    public class ContentPanel : BasePanel
    {
        private readonly Element _source;

        public ContentPanel()
        {
        }

        public ContentPanel(Element source)
        {
            _source = source;
        }

        /// <summary>
        /// The element this panel acts for.
        /// </summary>
        public Element Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Performs the source's click (a drop-down source opens or closes its drop-down).
        /// </summary>
        internal virtual void Commit()
        {
            if (_source != null && _source.IsEnabled)
            {
                _source.OnClick(EventArgs.Empty);
            }
        }

        public override void OnClick(EventArgs e)
        {
            Commit();
        }
    }
}
