using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class SetUserLocationHeartbeatReq<T>
    {
        /// <summary>
        /// The name service is the only key sent in the body.
        /// </summary>
        public T service;

        public SetUserLocationHeartbeatReq(T service)
        {
            this.service = service;
        }
    }
}
