// Stand-in for the maker's shared library Se.AlteTec (called members only).
namespace Se.AlteTec.Web.MILHtml {
    /// <summary>
    /// Parses HTML into a tree of nodes, handing on to HtmlAgilityPack.
    /// </summary>
    public class HtmlDomainTreeParser : HtmlParser {
        private readonly bool _fixNestedTags;
        private readonly bool _autoCloseOnEnd;

        /// <summary>
        /// A parser that builds the tree the way the markup nests it, repairing nothing.
        /// </summary>
        public HtmlDomainTreeParser() : this(false, false) {
        }

        /// <summary>
        /// A parser with the given repairs of the tree. The text that
        /// <see cref="HtmlDocument.HTML"/> gives back is the original markup either way, with only
        /// the changed attribute values written anew.
        /// </summary>
        /// <param name="fixNestedTags">Closes an element that may not hold the next one, e.g. a p before another p.</param>
        /// <param name="autoCloseOnEnd">Closes the elements still open at the end of the text.</param>
        public HtmlDomainTreeParser(bool fixNestedTags, bool autoCloseOnEnd) {
            _fixNestedTags = fixNestedTags;
            _autoCloseOnEnd = autoCloseOnEnd;
        }

        /// <inheritdoc/>
        public override HtmlDocument Parse(string html) {
            HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
            document.OptionFixNestedTags = _fixNestedTags;
            document.OptionAutoCloseOnEnd = _autoCloseOnEnd;
            document.OptionOutputOriginalCase = true;
            document.LoadHtml(html ?? "");
            return new HtmlDocument(document);
        }
    }
}
