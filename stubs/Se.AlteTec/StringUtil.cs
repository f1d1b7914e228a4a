// Stand-in for the maker's shared library Se.AlteTec (called members only).
using System;
using System.Globalization;

namespace Se.AlteTec {
    /// <summary>
    /// Lenient conversions of strings, as they come from request parameters, markup attributes
    /// and stored values: text that does not convert gives the default instead of an exception.
    /// </summary>
    public static class StringUtil {
        /// <summary>
        /// Converts a string to an integer, or 0 when it is null, empty or not an integer.
        /// </summary>
        /// <param name="value">The text, surrounding white space allowed.</param>
        public static int ToInt(string value) {
            return ToInt(value, 0);
        }

        /// <summary>
        /// Converts a string to an integer, or the default when it is null, empty or not an integer.
        /// </summary>
        /// <param name="value">The text, surrounding white space allowed.</param>
        /// <param name="defaultValue">The result when the text does not convert.</param>
        public static int ToInt(string value, int defaultValue) {
            int result;
            if (value != null && Int32.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// Converts a string to a 32-bit integer, or the default when it does not convert; the same
        /// conversion as <see cref="ToInt(string, int)"/>.
        /// </summary>
        /// <param name="value">The text, surrounding white space allowed.</param>
        /// <param name="defaultValue">The result when the text does not convert.</param>
        public static int ToInt32(string value, int defaultValue) {
            return ToInt(value, defaultValue);
        }

        /// <summary>
        /// Converts "true" or "false" (any case, surrounding white space allowed) to a boolean, or
        /// gives the default for anything else.
        /// </summary>
        /// <param name="value">The text.</param>
        /// <param name="defaultValue">The result when the text does not convert.</param>
        public static bool ToBool(string value, bool defaultValue) {
            bool result;
            if (value != null && Boolean.TryParse(value.Trim(), out result))
                return result;
            return defaultValue;
        }
    }
}
