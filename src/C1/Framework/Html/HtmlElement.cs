using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace C1.Framework.Html
{
    /// <summary>
    /// Shows a piece of HTML markup. Setting <see cref="Html"/> parses it into a flat list of
    /// child elements: one text run per word, a line break element for each &lt;br&gt; (and
    /// paragraph), and a <see cref="HyperlinkElement"/> marker before and after the runs of each
    /// link. The element lays the runs out inline, left to right, wrapping at its width, and each
    /// run paints its own text.
    /// </summary>
    /// <remarks>
    /// The markup: text (white space collapses, entities such as &amp;amp; are decoded), &lt;b&gt;
    /// or &lt;strong&gt;, &lt;i&gt; or &lt;em&gt;, &lt;u&gt;, &lt;s&gt;, &lt;font color size face&gt;,
    /// &lt;br&gt;, &lt;p&gt; and &lt;a href target&gt;. Other tags are ignored. The runs take the
    /// font and colour of this element's style, changed by the tags around them; links are drawn
    /// blue and underlined unless a colour is given.
    /// </remarks>
    public class HtmlElement : Element
    {
        private static readonly Color LinkColor = Color.Blue;

        private string _html = string.Empty;
        private bool _showHotKeys;
        private readonly bool _wordWrap;

        /// <summary>
        /// The base font the cached fonts were derived from; the cache holds derived fonts only,
        /// never the base font.
        /// </summary>
        private Font _fontsFor;
        private readonly Dictionary<string, Font> _fonts = new Dictionary<string, Font>();

        /// <summary>
        /// Creates the element with its style; <paramref name="wordWrap"/> true wraps the runs at
        /// the element's width when the width is fixed.
        /// </summary>
        public HtmlElement(Style style, bool wordWrap)
        {
            Style = style;
            _wordWrap = wordWrap;
        }

        /// <summary>
        /// The markup shown; setting a different one builds the child elements again.
        /// </summary>
        public string Html
        {
            get { return _html; }
            set
            {
                // Null is stored as the empty string, so Html never returns null.
                if (value == null)
                {
                    value = string.Empty;
                }
                if (_html != value)
                {
                    _html = value;
                    Rebuild();
                }
            }
        }

        /// <summary>
        /// True when an ampersand marks the next character as a hotkey (drawn underlined, "&amp;&amp;"
        /// for an ampersand); false shows ampersands as they are.
        /// </summary>
        public bool ShowHotKeys
        {
            get { return _showHotKeys; }
            set
            {
                if (_showHotKeys != value)
                {
                    _showHotKeys = value;
                    Rebuild();
                }
            }
        }

        /// <summary>
        /// The link that a child element (a text run) belongs to: the nearest opening marker
        /// before it that no closing marker follows, or null.
        /// </summary>
        internal HyperlinkElement GetHyperlink(Element run)
        {
            if (run == null || run.Parent != this)
            {
                return null;
            }
            // This walks back from the run, and the first marker met decides: an opening marker is
            // the link, a closing one means the run lies outside any link. For [open, "a", close,
            // "b"], "a" gets the link and "b" gets null.
            for (int i = Children.IndexOf(run); i >= 0; i--)
            {
                HyperlinkElement link = Children[i] as HyperlinkElement;
                if (link != null)
                {
                    return link.Start ? link : null;
                }
            }
            return null;
        }

        #region Building

        private void Rebuild()
        {
            // Clearing detaches the old runs and markers before the new ones are added.
            Children.Clear();
            foreach (Element e in new Parser(_html, _showHotKeys).Parse())
            {
                Children.Add(e);
            }
            SetDirty();
        }

        /// <summary>
        /// The formatting in effect at a point of the markup.
        /// </summary>
        private sealed class Format
        {
            internal string Tag;
            internal FontStyle FontStyle;
            internal float SizeFactor = 1f;
            internal string Face;
            internal Color Color = Color.Empty;
            internal bool Link;

            internal Format Derive(string tag)
            {
                // A shallow copy is enough because every field is a value type or a string, so
                // changing the derived format leaves the enclosing one unchanged.
                Format f = (Format)MemberwiseClone();
                f.Tag = tag;
                return f;
            }
        }

        /// <summary>
        /// Turns the markup into the child elements.
        /// </summary>
        private sealed class Parser
        {
            /// <summary>
            /// These are factors of the base font size for HTML sizes 1 to 7; size 3 is the base
            /// size itself.
            /// </summary>
            private static readonly float[] FontSizes = { 0.63f, 0.82f, 1f, 1.13f, 1.5f, 2f, 3f };

            private readonly string _text;
            private readonly bool _hotKeys;
            private readonly List<Element> _result = new List<Element>();
            private readonly List<Format> _stack = new List<Format>();
            private readonly StringBuilder _word = new StringBuilder();
            private bool _spacePending;
            private int _pos;

            internal Parser(string text, bool hotKeys)
            {
                _text = text;
                _hotKeys = hotKeys;
                // The root format is never popped, because the closing loops stop above index 0,
                // so Current always exists.
                _stack.Add(new Format());
            }

            private Format Current
            {
                get { return _stack[_stack.Count - 1]; }
            }

            internal List<Element> Parse()
            {
                while (_pos < _text.Length)
                {
                    char c = _text[_pos];
                    // A '<' that starts no tag falls through and is kept as text.
                    if (c == '<' && TryTag())
                    {
                        continue;
                    }
                    if (char.IsWhiteSpace(c))
                    {
                        // Runs of white space collapse: the word ends, and one pending space is
                        // noted however many follow.
                        FlushWord();
                        _spacePending = true;
                        _pos++;
                    }
                    else if (c == '&')
                    {
                        AppendEntity();
                    }
                    else
                    {
                        _word.Append(c);
                        _pos++;
                    }
                }
                FlushWord();
                return _result;
            }

            private void FlushWord()
            {
                if (_word.Length == 0)
                {
                    return;
                }
                Format f = Current;
                // The run takes the format in effect when it is flushed, which is why every format
                // change flushes the word first.
                _result.Add(new HtmlRun(_word.ToString(), _spacePending, f.FontStyle, f.SizeFactor, f.Face, f.Color, f.Link, _hotKeys));
                _word.Length = 0;
                _spacePending = false;
            }

            private void AppendEntity()
            {
                int end = _text.IndexOf(';', _pos);
                string decoded = null;
                // Only a name of 1 to 9 characters closed by ';' counts as an entity; "&;", or an
                // ampersand with no ';' close after it, stays a literal '&'.
                if (end > _pos + 1 && end - _pos <= 10)
                {
                    decoded = DecodeEntity(_text.Substring(_pos + 1, end - _pos - 1));
                }
                if (decoded == null)
                {
                    // A bare ampersand: a hotkey prefix when hotkeys are shown.
                    _word.Append('&');
                    _pos++;
                    return;
                }
                if (decoded == "\u00a0")
                {
                    // A non-breaking space goes into the word as a plain space, so the two words
                    // stay one run and never wrap apart.
                    decoded = " ";
                }
                if (_hotKeys && decoded == "&")
                {
                    // The decoded ampersand is doubled so it is shown rather than taken as a
                    // hotkey prefix.
                    decoded = "&&";
                }
                _word.Append(decoded);
                _pos = end + 1;
            }

            private static string DecodeEntity(string name)
            {
                switch (name)
                {
                    case "amp": return "&";
                    case "lt": return "<";
                    case "gt": return ">";
                    case "quot": return "\"";
                    case "apos": return "'";
                    case "nbsp": return "\u00a0";
                }
                int code;
                // "#x" (hexadecimal) is tried before "#" (decimal); if the hex digits fail, the
                // decimal test fails too on the 'x'.
                if (name.StartsWith("#x", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(name.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                {
                    return char.ConvertFromUtf32(code);
                }
                if (name.StartsWith("#") && int.TryParse(name.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                {
                    return char.ConvertFromUtf32(code);
                }
                return null;
            }

            /// <summary>
            /// Reads a tag (or comment) at the current position; false when the '&lt;' starts no
            /// tag and is text.
            /// </summary>
            private bool TryTag()
            {
                if (string.CompareOrdinal(_text, _pos, "<!--", 0, 4) == 0)
                {
                    int endComment = _text.IndexOf("-->", _pos + 4, StringComparison.Ordinal);
                    // A comment with no "-->" swallows the rest of the markup.
                    _pos = endComment < 0 ? _text.Length : endComment + 3;
                    return true;
                }
                int end = _text.IndexOf('>', _pos + 1);
                if (end < 0)
                {
                    // A '<' with no '>' anywhere after it is text.
                    return false;
                }
                string body = _text.Substring(_pos + 1, end - _pos - 1).Trim();
                // Both a leading and a trailing slash are stripped, so "<br/>" reads as "br" and
                // "< /b >" as a closing "b".
                bool closing = body.StartsWith("/");
                if (closing)
                {
                    body = body.Substring(1).Trim();
                }
                if (body.EndsWith("/"))
                {
                    body = body.Substring(0, body.Length - 1).Trim();
                }
                int nameEnd = 0;
                // '!' is allowed, so "<!DOCTYPE ...>" parses as the tag "!doctype", which no case
                // handles and so is ignored.
                while (nameEnd < body.Length && (char.IsLetterOrDigit(body[nameEnd]) || body[nameEnd] == '!'))
                {
                    nameEnd++;
                }
                if (nameEnd == 0)
                {
                    // Input such as "<=" or "<>" is text; the position has not moved yet.
                    return false;
                }
                string name = body.Substring(0, nameEnd).ToLowerInvariant();
                Dictionary<string, string> attributes = ParseAttributes(body.Substring(nameEnd));
                _pos = end + 1;
                if (closing)
                {
                    CloseTag(name);
                }
                else
                {
                    OpenTag(name, attributes);
                }
                return true;
            }

            /// <summary>
            /// Names are lower-cased and values keep their case. A name without '=' gets an empty
            /// value, an unclosed quote runs to the end, and a repeated name keeps its last value.
            /// </summary>
            private static Dictionary<string, string> ParseAttributes(string s)
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                int i = 0;
                while (i < s.Length)
                {
                    while (i < s.Length && char.IsWhiteSpace(s[i]))
                    {
                        i++;
                    }
                    int start = i;
                    while (i < s.Length && s[i] != '=' && !char.IsWhiteSpace(s[i]))
                    {
                        i++;
                    }
                    if (i == start)
                    {
                        // A stray '=' with no name before it is skipped.
                        i++;
                        continue;
                    }
                    string name = s.Substring(start, i - start).ToLowerInvariant();
                    while (i < s.Length && char.IsWhiteSpace(s[i]))
                    {
                        i++;
                    }
                    string value = string.Empty;
                    if (i < s.Length && s[i] == '=')
                    {
                        i++;
                        while (i < s.Length && char.IsWhiteSpace(s[i]))
                        {
                            i++;
                        }
                        if (i < s.Length && (s[i] == '"' || s[i] == '\''))
                        {
                            char quote = s[i];
                            int close = s.IndexOf(quote, i + 1);
                            if (close < 0)
                            {
                                close = s.Length;
                            }
                            value = s.Substring(i + 1, close - i - 1);
                            i = close + 1;
                        }
                        else
                        {
                            start = i;
                            while (i < s.Length && !char.IsWhiteSpace(s[i]))
                            {
                                i++;
                            }
                            value = s.Substring(start, i - start);
                        }
                    }
                    result[name] = value;
                }
                return result;
            }

            private void OpenTag(string name, Dictionary<string, string> attributes)
            {
                string value;
                switch (name)
                {
                    case "br":
                        LineBreak();
                        return;
                    case "p":
                    case "div":
                        ParagraphBreak();
                        return;
                    case "b":
                    case "strong":
                        // Push flushes the pending word first, so text before the tag keeps the
                        // old format.
                        Push(name).FontStyle |= FontStyle.Bold;
                        return;
                    case "i":
                    case "em":
                        Push(name).FontStyle |= FontStyle.Italic;
                        return;
                    case "u":
                        Push(name).FontStyle |= FontStyle.Underline;
                        return;
                    case "s":
                    case "strike":
                        Push(name).FontStyle |= FontStyle.Strikeout;
                        return;
                    case "font":
                        Format f = Push(name);
                        if (attributes.TryGetValue("color", out value))
                        {
                            Color color = ParseColor(value);
                            // An unreadable colour leaves the inherited one.
                            if (!color.IsEmpty)
                            {
                                f.Color = color;
                            }
                        }
                        if (attributes.TryGetValue("size", out value))
                        {
                            // The factor is taken from the table, not multiplied by the enclosing
                            // font's factor, so nested size="+1" tags stay at 1.13 rather than
                            // compound.
                            f.SizeFactor = ParseSize(value);
                        }
                        if (attributes.TryGetValue("face", out value) && value.Length > 0)
                        {
                            // Only the first family of a list such as "a, b" is used.
                            f.Face = value.Split(',')[0].Trim();
                        }
                        return;
                    case "a":
                        string href;
                        string target;
                        attributes.TryGetValue("href", out href);
                        attributes.TryGetValue("target", out target);
                        FlushWord();
                        // Any open link is closed first, so links never nest.
                        CloseLink();
                        Push(name).Link = true;
                        // The opening marker goes after the push, just before the link's first
                        // run.
                        _result.Add(new HyperlinkElement(true, href, target));
                        return;
                }
            }

            private void CloseTag(string name)
            {
                switch (name)
                {
                    case "p":
                    case "div":
                        ParagraphBreak();
                        return;
                    case "a":
                        FlushWord();
                        CloseLink();
                        return;
                }
                // This pops back to the nearest matching format, dropping everything opened inside
                // it, so "<b><i>x</b>y" leaves "y" plain. A closing tag with no match is ignored.
                // "</strong>" also closes "<b>", but "</b>" does not close "<strong>".
                for (int i = _stack.Count - 1; i > 0; i--)
                {
                    if (_stack[i].Tag == name || (name == "strong" && _stack[i].Tag == "b") || (name == "em" && _stack[i].Tag == "i"))
                    {
                        FlushWord();
                        _stack.RemoveRange(i, _stack.Count - i);
                        return;
                    }
                }
            }

            /// <summary>
            /// Ends the open link, if any, with its closing marker.
            /// </summary>
            private void CloseLink()
            {
                // A stray "</a>" with no open link adds no closing marker; formats opened inside
                // the link are popped with it.
                for (int i = _stack.Count - 1; i > 0; i--)
                {
                    if (_stack[i].Tag == "a")
                    {
                        _stack.RemoveRange(i, _stack.Count - i);
                        _result.Add(new HyperlinkElement(false, null, null));
                        return;
                    }
                }
            }

            private Format Push(string tag)
            {
                FlushWord();
                Format f = Current.Derive(tag);
                _stack.Add(f);
                return f;
            }

            private void LineBreak()
            {
                FlushWord();
                _result.Add(new HtmlLineBreak());
                // A space before the break is dropped, so the next line's first word gets no gap.
                _spacePending = false;
            }

            /// <summary>
            /// A paragraph starts on a new line (nothing happens at the very start).
            /// </summary>
            private void ParagraphBreak()
            {
                FlushWord();
                // A break is added only if a run follows the last break. At the start, or right
                // after a break, nothing is added, so consecutive paragraphs leave no blank lines;
                // link markers are skipped over.
                for (int i = _result.Count - 1; i >= 0; i--)
                {
                    if (_result[i] is HtmlLineBreak)
                    {
                        break;
                    }
                    if (_result[i] is HtmlRun)
                    {
                        _result.Add(new HtmlLineBreak());
                        break;
                    }
                }
                _spacePending = false;
            }

            private static Color ParseColor(string value)
            {
                try
                {
                    value = value.Trim();
                    // Six hex digits get the '#' that FromHtml needs: "ff0000" becomes "#ff0000".
                    if (value.Length == 6 && int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
                    {
                        value = "#" + value;
                    }
                    return ColorTranslator.FromHtml(value);
                }
                catch (Exception)
                {
                    // Any failed conversion gives Color.Empty, which the caller ignores.
                    return Color.Empty;
                }
            }

            private static float ParseSize(string value)
            {
                value = value.Trim();
                int n;
                // Signed sizes are relative to 3, unsigned ones are absolute, and anything
                // unparsable is 3; the result is clamped to 1..7. "+1" gives 4 (1.13), "-1" gives
                // 2 (0.82), "-5" gives 1 (0.63) and "10" gives 7 (3).
                if (value.StartsWith("+") || value.StartsWith("-"))
                {
                    if (int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
                    {
                        n += 3;
                    }
                    else
                    {
                        n = 3;
                    }
                }
                else if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                {
                    n = 3;
                }
                n = Math.Max(1, Math.Min(7, n));
                return FontSizes[n - 1];
            }
        }

        #endregion

        #region Layout

        /// <summary>
        /// Gives each run its font (this element's font changed by the run's tags), lays the runs
        /// out in lines, wrapping a line when the next word passes the width (when it wraps and the
        /// width is fixed), with the line's runs sharing its bottom, and sizes the element to the
        /// lines.
        /// </summary>
        protected override void LayoutChildren(Graphics g)
        {
            Style rs = RenderStyle;
            Font baseFont = rs.Font;
            // A new base font object disposes the cached fonts. Every run's font is reassigned in
            // the loop below before the run is measured, so no run keeps a disposed font.
            if (!ReferenceEquals(baseFont, _fontsFor))
            {
                ClearFonts();
                _fontsFor = baseFont;
            }
            Rectangle content = ContentBounds;
            // Without wrapping, or when AutoWidth is set, every line runs on to its next break.
            int limit = _wordWrap && !AutoWidth ? content.Width : int.MaxValue;

            int x = 0;
            int y = 0;
            int lineHeight = 0;
            int extent = 0;
            int lineStart = 0;
            // An empty line, as between two breaks in a row, still advances by the base font's
            // height.
            int emptyLineHeight = baseFont.Height;
            for (int i = 0; i < Children.Count; i++)
            {
                Element child = Children[i];
                HtmlRun run = child as HtmlRun;
                if (child is HtmlLineBreak)
                {
                    child.SetSize(0, 0);
                    child.Location = new Point(content.X + x, content.Y + y);
                    EndLine(lineStart, i, content.Y + y, lineHeight);
                    y += lineHeight > 0 ? lineHeight : emptyLineHeight;
                    extent = Math.Max(extent, x);
                    x = 0;
                    lineHeight = 0;
                    // The run after the break opens the next line.
                    lineStart = i + 1;
                    continue;
                }
                if (run == null)
                {
                    // A link marker takes no space.
                    child.SetSize(0, 0);
                    child.Location = new Point(content.X + x, content.Y + y);
                    continue;
                }
                Font font = GetFont(baseFont, run);
                // Only a changed font marks the run dirty, so unchanged runs are not measured
                // again.
                if (!ReferenceEquals(run.Style.Font, font))
                {
                    run.Style.Font = font;
                    run.SetFlags(ElementFlags.Dirty, true, false);
                }
                run.Layout(g);
                // A run gets a gap only if it had white space before it and is not first on its
                // line.
                int gap = run.SpaceBefore && x > 0 ? GetSpaceWidth(g, run.Style) : 0;
                // The x > 0 test lets a word wider than the limit sit alone on its line and
                // overflow, rather than first ending an empty line.
                if (x > 0 && x + gap + run.Width > limit)
                {
                    EndLine(lineStart, i, content.Y + y, lineHeight);
                    y += lineHeight;
                    extent = Math.Max(extent, x);
                    x = 0;
                    // The wrapped word starts the new line, so its gap is dropped.
                    gap = 0;
                    lineHeight = 0;
                    lineStart = i;
                }
                x += gap;
                run.Location = new Point(content.X + x, content.Y + y);
                x += run.Width;
                lineHeight = Math.Max(lineHeight, run.Height);
            }
            EndLine(lineStart, Children.Count, content.Y + y, lineHeight);
            y += lineHeight;
            extent = Math.Max(extent, x);
            SizeToContent(g, false, new Size(extent, y));
        }

        /// <summary>
        /// Moves the runs of a line down so that their bottoms meet the line's bottom.
        /// </summary>
        private void EndLine(int start, int end, int top, int lineHeight)
        {
            for (int i = start; i < end; i++)
            {
                Element child = Children[i];
                if (child is HtmlRun)
                {
                    child.Top = top + lineHeight - child.Height;
                }
            }
        }

        private Font GetFont(Font baseFont, HtmlRun run)
        {
            // Plain runs use the base font itself; it never enters the cache, so ClearFonts never
            // disposes it.
            if (run.FontStyle == FontStyle.Regular && run.SizeFactor == 1f && run.Face == null)
            {
                return baseFont;
            }
            // For example, bold at factor 1.5 with no face gives the key "1|1.5|".
            string key = ((int)run.FontStyle).ToString(CultureInfo.InvariantCulture) + "|"
                + run.SizeFactor.ToString(CultureInfo.InvariantCulture) + "|" + run.Face;
            Font font;
            if (!_fonts.TryGetValue(key, out font))
            {
                // The run's styles add to the base font's styles; none is removed.
                FontStyle style = baseFont.Style | run.FontStyle;
                float size = baseFont.Size * run.SizeFactor;
                try
                {
                    font = run.Face != null
                        ? new Font(run.Face, size, style, baseFont.Unit)
                        : new Font(baseFont.FontFamily, size, style, baseFont.Unit);
                }
                catch (ArgumentException)
                {
                    // When the constructor rejects the face or style, the run keeps its size but
                    // falls back to the base family and style; the fallback is cached under the
                    // same key, so it is not tried again.
                    font = new Font(baseFont.FontFamily, size, baseFont.Style, baseFont.Unit);
                }
                _fonts[key] = font;
            }
            return font;
        }

        private void ClearFonts()
        {
            foreach (Font font in _fonts.Values)
            {
                font.Dispose();
            }
            _fonts.Clear();
        }

        private static int GetSpaceWidth(Graphics g, Style style)
        {
            // The width of a space: "x x" less "xx", as the text is measured without padding.
            Size two = MeasureText(style, g, "xx", -1);
            Size spaced = MeasureText(style, g, "x x", -1);
            // The gap is at least one pixel, so words with a space between them never touch.
            return Math.Max(1, spaced.Width - two.Width);
        }

        #endregion

        /// <summary>
        /// One word of the markup, with the formatting of the tags around it.
        /// </summary>
        private sealed class HtmlRun : TextElement
        {
            internal readonly bool SpaceBefore;
            internal readonly FontStyle FontStyle;
            internal readonly float SizeFactor;
            internal readonly string Face;

            internal HtmlRun(string text, bool spaceBefore, FontStyle fontStyle, float sizeFactor, string face, Color color, bool link, bool hotKeys)
            {
                SpaceBefore = spaceBefore;
                SizeFactor = sizeFactor;
                Face = face;
                Style style = new Style();
                // A run is one word and is never wrapped inside; wrapping happens between runs in
                // LayoutChildren.
                style.WordWrap = false;
                style.HotkeyPrefix = hotKeys ? HotkeyPrefix.Show : HotkeyPrefix.None;
                // Near alignment keeps the text at the run's top-left, leaving vertical placement
                // to EndLine.
                style.VerticalAlignment = Alignment.Near;
                style.HorizontalAlignment = Alignment.Near;
                if (link)
                {
                    // Links are always underlined; a font colour inside the link replaces the
                    // blue.
                    fontStyle |= FontStyle.Underline;
                    style.ForeColor = color.IsEmpty ? LinkColor : color;
                    style.Cursor = Cursors.Hand;
                }
                else if (!color.IsEmpty)
                {
                    style.ForeColor = color;
                }
                FontStyle = fontStyle;
                Style = style;
                Text = text;
                HitTestable = true;
            }
        }

        /// <summary>
        /// A line break: the runs after it start a new line.
        /// </summary>
        private sealed class HtmlLineBreak : Element
        {
        }
    }
}
