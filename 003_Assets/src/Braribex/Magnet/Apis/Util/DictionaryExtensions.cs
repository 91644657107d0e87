using System;
using System.Collections.Generic;
using System.Text;

namespace Braribex.Magnet.Apis.Util
{
    public static class DictionaryExtensions
    {
        // "key1=value1&key2=value2" with keys and values uri-escaped (empty keys are left out).
        public static string ToEncodedUriQueryParameters(this Dictionary<string, string> parameters)
        {
            var builder = new StringBuilder();
            if (parameters == null)
            {
                return string.Empty;
            }

            foreach (var pair in parameters)
            {
                // Empty keys are skipped and a null value becomes "key=". Example: {"a b": "x&y"}
                // gives "a%20b=x%26y".
                if (string.IsNullOrEmpty(pair.Key))
                {
                    continue;
                }

                // '&' is written only before a second or later pair, so skipped keys leave no
                // stray separator.
                if (builder.Length > 0)
                {
                    builder.Append('&');
                }
                builder.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
            }
            return builder.ToString();
        }
    }
}
