// Stand-in for the maker's shared library Se.AlteTec (called members only).
using System;

namespace Se.AlteTec.Text {
    /// <summary>
    /// Makes tokenizers that cut a text into tokens at separators.
    /// </summary>
    public class StringTokenizerFactory {
        /// <summary>
        /// Makes a tokenizer for the text.
        /// </summary>
        /// <param name="text">The text to cut; null is taken as empty.</param>
        /// <param name="separators">The separators; any of them ends a token. None given: white space.</param>
        public StringTokenizer Tokenize(string text, string[] separators) {
            return new StringTokenizer(text, separators);
        }
    }

    /// <summary>
    /// A text and its separators, as made by <see cref="StringTokenizerFactory"/>.
    /// </summary>
    public class StringTokenizer {
        private readonly string _text;
        private readonly string[] _separators;

        internal StringTokenizer(string text, string[] separators) {
            _text = text ?? "";
            _separators = separators ?? new string[0];
        }

        /// <summary>
        /// The tokens in their order, without the separators and without empty tokens: "12,,40,"
        /// with the separator "," gives "12" and "40".
        /// </summary>
        public string[] Split() {
            return _text.Split(_separators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
