// Stand-in for the maker's shared library Se.AlteTec (called members only).
namespace Se.AlteTec.Web.MILHtml {
    /// <summary>
    /// An element of a parsed HTML document, such as img or a.
    /// </summary>
    public class HtmlElement : HtmlNode {
        internal HtmlElement(HtmlDocument document, HtmlAgilityPack.HtmlNode node) : base(document, node) {
        }

        /// <summary>
        /// The element's attributes.
        /// </summary>
        public HtmlAttributeCollection Attributes {
            get { return new HtmlAttributeCollection(this); }
        }
    }
}
