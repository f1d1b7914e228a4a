// Stand-in for the maker's shared library Se.AlteTec (called members only).
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace Se.AlteTec.Web.MILHtml {
    /// <summary>
    /// A parsed HTML text: its top-level nodes, and the text again with the changes made to
    /// attribute values.
    /// </summary>
    public class HtmlDocument {
        private readonly HtmlAgilityPack.HtmlDocument _document;
        private readonly Dictionary<HtmlAgilityPack.HtmlAttribute, Edit> _edits = new Dictionary<HtmlAgilityPack.HtmlAttribute, Edit>();

        internal HtmlDocument(HtmlAgilityPack.HtmlDocument document) {
            _document = document;
        }

        /// <summary>
        /// The top-level nodes; their children are reached with
        /// <see cref="HtmlNodeCollection.FindByName(string, bool)"/>.
        /// </summary>
        public HtmlNodeCollection Nodes {
            get { return new HtmlNodeCollection(this, _document.DocumentNode.ChildNodes); }
        }

        /// <summary>
        /// The HTML text as parsed, with each attribute value that was set written in its place,
        /// HTML-encoded; all other markup is kept character for character. A value that stood
        /// unquoted, or an attribute that had none, gets double quotes.
        /// </summary>
        public string HTML {
            get {
                string text = _document.Text;
                List<Edit> edits = new List<Edit>(_edits.Values);
                edits.Sort((a, b) => a.Start.CompareTo(b.Start));
                StringBuilder html = new StringBuilder();
                int position = 0;
                foreach (Edit edit in edits) {
                    html.Append(text, position, edit.Start - position);
                    html.Append(edit.Prefix).Append(edit.Attribute.Value).Append(edit.Suffix);
                    position = edit.End;
                }
                return html.Append(text, position, text.Length - position).ToString();
            }
        }

        /// <summary>
        /// Sets an attribute's value, HTML-encoded, and notes where it stands in the text for
        /// <see cref="HTML"/>.
        /// </summary>
        internal void SetValue(HtmlAgilityPack.HtmlAttribute attribute, string value) {
            if (!_edits.ContainsKey(attribute)) {
                Edit edit = new Edit { Attribute = attribute, Prefix = "", Suffix = "" };
                if (attribute.QuoteType == HtmlAgilityPack.AttributeValueQuote.WithoutValue) {
                    edit.Start = edit.End = attribute.StreamPosition + attribute.OriginalName.Length;
                    edit.Prefix = "=\"";
                    edit.Suffix = "\"";
                } else {
                    edit.Start = attribute.ValueStartIndex;
                    edit.End = edit.Start + attribute.ValueLength;
                    if (attribute.QuoteType == HtmlAgilityPack.AttributeValueQuote.None)
                        edit.Prefix = edit.Suffix = "\"";
                }
                _edits.Add(attribute, edit);
            }
            attribute.Value = HttpUtility.HtmlAttributeEncode(value ?? "");
        }

        private class Edit {
            public HtmlAgilityPack.HtmlAttribute Attribute;
            public int Start;
            public int End;
            public string Prefix;
            public string Suffix;
        }
    }
}
