// Stand-in for the maker's shared library Se.AlteTec (called members only).
using System;
using System.Collections.Generic;

namespace Se.AlteTec.Web.MILHtml {
    /// <summary>
    /// A list of nodes of one document, in document order.
    /// </summary>
    public class HtmlNodeCollection {
        private readonly HtmlDocument _document;
        private readonly List<HtmlAgilityPack.HtmlNode> _nodes;

        internal HtmlNodeCollection(HtmlDocument document, IEnumerable<HtmlAgilityPack.HtmlNode> nodes) {
            _document = document;
            _nodes = new List<HtmlAgilityPack.HtmlNode>(nodes);
        }

        /// <summary>
        /// The number of nodes.
        /// </summary>
        public int Count {
            get { return _nodes.Count; }
        }

        /// <summary>
        /// The node at the index; an element is an <see cref="HtmlElement"/>.
        /// </summary>
        /// <param name="index">From 0 to Count - 1.</param>
        public HtmlNode this[int index] {
            get { return HtmlNode.Wrap(_document, _nodes[index]); }
        }

        /// <summary>
        /// Adds the nodes of another collection at the end of this one; the document is not
        /// changed.
        /// </summary>
        /// <param name="nodes">The nodes to add.</param>
        public void Add(HtmlNodeCollection nodes) {
            _nodes.AddRange(nodes._nodes);
        }

        /// <summary>
        /// The elements of that name (any case) among these nodes and all their descendants.
        /// </summary>
        /// <param name="name">The element name, e.g. "img".</param>
        public HtmlNodeCollection FindByName(string name) {
            return FindByName(name, true);
        }

        /// <summary>
        /// The elements of that name (any case) among these nodes, and, when asked, among all their
        /// descendants, in document order; an empty collection when there are none.
        /// </summary>
        /// <param name="name">The element name, e.g. "img".</param>
        /// <param name="searchChildren">Whether descendants are searched too.</param>
        public HtmlNodeCollection FindByName(string name, bool searchChildren) {
            List<HtmlAgilityPack.HtmlNode> found = new List<HtmlAgilityPack.HtmlNode>();
            foreach (HtmlAgilityPack.HtmlNode node in _nodes) {
                IEnumerable<HtmlAgilityPack.HtmlNode> candidates = searchChildren ? node.DescendantsAndSelf() : new[] { node };
                foreach (HtmlAgilityPack.HtmlNode candidate in candidates) {
                    if (candidate.NodeType == HtmlAgilityPack.HtmlNodeType.Element && string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase))
                        found.Add(candidate);
                }
            }
            return new HtmlNodeCollection(_document, found);
        }
    }
}
