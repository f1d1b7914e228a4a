// Stand-in for the maker's shared library Se.AlteTec (called members only).
using System.Text;
using System.Web;
using System.Web.UI;

namespace Se.AlteTec.Web.HTMLElements {
    /// <summary>
    /// An HTML img element built in code and written out as its tag.
    /// </summary>
    public class BeldaviaHTMLImage {
        private readonly AttributeCollection _attributes = new AttributeCollection(new StateBag(true));

        /// <summary>
        /// The image URL (the src attribute).
        /// </summary>
        public string Src { get; set; }

        /// <summary>
        /// The alternative text (the alt attribute).
        /// </summary>
        public string Alt { get; set; }

        /// <summary>
        /// Further attributes, such as class; a "style" entry adds to <see cref="Style"/>.
        /// </summary>
        public AttributeCollection Attributes {
            get { return _attributes; }
        }

        /// <summary>
        /// The declarations of the style attribute.
        /// </summary>
        public CssStyleCollection Style {
            get { return _attributes.CssStyle; }
        }

        /// <summary>
        /// The element's start tag, ending with "&gt;" and not self-closed: src, alt (each when
        /// set), the other attributes, then style, their values HTML-encoded, e.g.
        /// &lt;img src="a.jpg?w=1&amp;amp;h=2" alt="" class="x" style="border:0;"&gt;.
        /// </summary>
        public string Tag {
            get {
                StringBuilder tag = new StringBuilder("<img");
                AppendAttribute(tag, "src", Src);
                AppendAttribute(tag, "alt", Alt);
                foreach (string name in _attributes.Keys) {
                    if (!string.Equals(name, "style", System.StringComparison.OrdinalIgnoreCase))
                        AppendAttribute(tag, name, _attributes[name]);
                }
                string style = Style.Value;
                if (!string.IsNullOrEmpty(style))
                    AppendAttribute(tag, "style", style);
                return tag.Append(">").ToString();
            }
        }

        private static void AppendAttribute(StringBuilder tag, string name, string value) {
            if (value != null)
                tag.Append(' ').Append(name).Append("=\"").Append(HttpUtility.HtmlAttributeEncode(value)).Append('"');
        }
    }
}
