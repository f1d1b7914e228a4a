// Stand-in for the maker's shared library Se.AlteTec (called members only).
namespace Se.AlteTec.Web.MILHtml {
    /// <summary>
    /// A node of a parsed HTML document: text, a comment, or an <see cref="HtmlElement"/>.
    /// </summary>
    public class HtmlNode {
        internal HtmlNode(HtmlDocument document, HtmlAgilityPack.HtmlNode node) {
            Document = document;
            Node = node;
        }

        internal HtmlDocument Document { get; private set; }

        internal HtmlAgilityPack.HtmlNode Node { get; private set; }

        internal static HtmlNode Wrap(HtmlDocument document, HtmlAgilityPack.HtmlNode node) {
            if (node.NodeType == HtmlAgilityPack.HtmlNodeType.Element)
                return new HtmlElement(document, node);
            return new HtmlNode(document, node);
        }

        /// <summary>
        /// The node's markup, its children included, with the attribute values set so far.
        /// </summary>
        public override string ToString() {
            return Node.OuterHtml;
        }
    }
}
