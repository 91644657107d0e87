using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PatchUpdateNameReq<T>
    {
        /// <summary>
        /// The field name is the key sent in the body.
        /// </summary>
        public T name;

        public PatchUpdateNameReq(T name)
        {
            this.name = name;
        }
    }
}
