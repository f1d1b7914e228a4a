// Stand-in for the maker's shared library Se.AlteTec (called members only).
using System.Web;

namespace Se.AlteTec.Web.MILHtml {
    /// <summary>
    /// An attribute of an <see cref="HtmlElement"/>.
    /// </summary>
    public class HtmlAttribute {
        private readonly HtmlDocument _document;
        private readonly HtmlAgilityPack.HtmlAttribute _attribute;

        internal HtmlAttribute(HtmlDocument document, HtmlAgilityPack.HtmlAttribute attribute) {
            _document = document;
            _attribute = attribute;
        }

        /// <summary>
        /// The value with its character references decoded: written "a.aspx?id=1&amp;amp;w=2" in the
        /// markup, it reads "a.aspx?id=1&amp;w=2"; "" for an attribute written without a value. A value
        /// that is set is HTML-encoded into the document's <see cref="HtmlDocument.HTML"/>.
        /// </summary>
        public string Value {
            get { return HttpUtility.HtmlDecode(_attribute.Value); }
            set { _document.SetValue(_attribute, value); }
        }
    }

    /// <summary>
    /// The attributes of an <see cref="HtmlElement"/>, by name.
    /// </summary>
    public class HtmlAttributeCollection {
        private readonly HtmlElement _element;

        internal HtmlAttributeCollection(HtmlElement element) {
            _element = element;
        }

        /// <summary>
        /// The attribute of that name (any case), or null when the element has none.
        /// </summary>
        /// <param name="name">The attribute name, e.g. "src".</param>
        public HtmlAttribute this[string name] {
            get {
                HtmlAgilityPack.HtmlAttribute attribute = _element.Node.Attributes[name];
                return attribute == null ? null : new HtmlAttribute(_element.Document, attribute);
            }
        }
    }
}
