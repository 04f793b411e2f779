using System.Globalization;
using System.Text.RegularExpressions;

namespace WeldeMex.WelleRix
{
    /// <summary>
    /// Text helpers for local store pages and review text.
    /// </summary>
    public static class LocalStoreHelper
    {
        /// <summary>
        /// One key for a store from two parts: whitespace removed, upper case, joined by '_', so
        /// the same address and postal code always give the same key.
        /// </summary>
        public static string GetNormalizedStoreID(string address1, string postalCode)
        {
            return Regex.Replace(address1 + "_" + postalCode, @"\s+", string.Empty).ToUpperInvariant();
        }

        /// <summary>
        /// The text without scripts, styles, comments and tags.
        /// </summary>
        public static string RemoveAllHTML(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            text = Regex.Replace(text, @"<(script|style)\b.*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            text = Regex.Replace(text, @"<!--.*?-->", string.Empty, RegexOptions.Singleline);
            return Regex.Replace(text, @"<[^>]*>", string.Empty).Trim();
        }

        /// <summary>
        /// Each word with an upper-case first letter and the rest lower case.
        /// </summary>
        public static string ToProperCase(string storeAddress1)
        {
            if (string.IsNullOrEmpty(storeAddress1))
            {
                return storeAddress1;
            }
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(storeAddress1.ToLower());
        }
    }
}
