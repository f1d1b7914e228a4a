// Stand-in for the maker's shared library Se.AlteTec (called members only).
namespace Se.AlteTec.Web.MILHtml {
    /// <summary>
    /// Reads HTML text into an <see cref="HtmlDocument"/>.
    /// </summary>
    public abstract class HtmlParser {
        /// <summary>
        /// Parses HTML text, which need not be well formed.
        /// </summary>
        /// <param name="html">The HTML; null is taken as empty.</param>
        public abstract HtmlDocument Parse(string html);
    }
}
