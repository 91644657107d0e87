using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonGetUsersByIriListReq<T1, T2>
    {
        /// <summary>
        /// Field names become JSON keys; the order of fields does not matter.
        /// </summary>
        public T1 service;
        public T2 userIris;

        public PostJsonGetUsersByIriListReq(T1 service, T2 userIris)
        {
            this.service = service;
            this.userIris = userIris;
        }
    }
}
