using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class GetGroupChatsListReq<T>
    {
        /// <summary>
        /// The field name is the JSON key sent, so renaming it changes the body.
        /// </summary>
        public T userIris;

        public GetGroupChatsListReq(T userIris)
        {
            this.userIris = userIris;
        }
    }
}
