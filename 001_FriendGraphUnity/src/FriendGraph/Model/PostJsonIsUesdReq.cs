using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonIsUesdReq<T>
    {
        /// <summary>
        /// The field is sent as isUsed, whatever the class name says.
        /// </summary>
        public T isUsed;

        public PostJsonIsUesdReq(T isUsed)
        {
            this.isUsed = isUsed;
        }
    }
}
