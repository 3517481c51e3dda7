namespace C1.Framework.Html
{
    /// <summary>
    /// Marks where a link of an <see cref="HtmlElement"/> begins (<see cref="Start"/>) or ends
    /// among its text runs: the runs between an opening marker and the next closing one belong to
    /// the link. The marker takes no space and is not hit.
    /// </summary>
    public class HyperlinkElement : Element
    {
        private readonly bool _start;
        private readonly string _href;
        private readonly string _target;

        public HyperlinkElement(bool start, string href, string target)
        {
            _start = start;
            _href = href ?? string.Empty;
            _target = target ?? string.Empty;
        }

        /// <summary>
        /// True for the marker that opens a link, false for the one that closes it.
        /// </summary>
        public bool Start
        {
            get { return _start; }
        }

        /// <summary>
        /// The address of the link (its href attribute).
        /// </summary>
        public string HRef
        {
            get { return _href; }
        }

        /// <summary>
        /// The target frame or window of the link (its target attribute).
        /// </summary>
        public string Target
        {
            get { return _target; }
        }
    }
}
