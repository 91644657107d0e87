using System.Collections.Generic;

namespace FriendGraph.Business
{
    /// <summary>Query string values of a GET request, set fluently.</summary>
    public class QueryStrings : Dictionary<string, string>
    {
        /// <summary>
        /// The indexer overwrites an existing key instead of throwing, unlike Add. Returns this, so
        /// calls can be chained.
        /// </summary>
        public QueryStrings Set(string key, string value)
        {
            this[key] = value;
            return this;
        }

        public QueryStrings SetFrom(int from)
        {
            return Set("from", from.ToString());
        }

        public QueryStrings SetSize(int size)
        {
            return Set("size", size.ToString());
        }
    }
}
