using System;
using System.Collections.Specialized;

namespace Braribex.Magnet.Apis.Crypto
{
    /// <summary>Query string parsing without System.Web.</summary>
    public static class HttpUtilityLite
    {
        public static NameValueCollection ParseQueryString(string query)
        {
            NameValueCollection result = new NameValueCollection();
            if (string.IsNullOrEmpty(query))
            {
                return result;
            }

            // Only one leading '?' is dropped. Empty pairs from "&&" are skipped.
            string text = query.StartsWith("?") ? query.Substring(1) : query;
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = pair.IndexOf('=');
                string key = index >= 0 ? pair.Substring(0, index) : pair;
                string value = index >= 0 ? pair.Substring(index + 1) : string.Empty;
                // '+' becomes a space before unescaping, so "a+b%2B" gives "a b+". A pair without
                // '=' gets an empty value, and a repeated key keeps every value.
                result.Add(Uri.UnescapeDataString(key.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' ')));
            }
            return result;
        }
    }
}
