using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonListActiveLocationReq<T1, T2>
    {
        /// <summary>
        /// Both field names become keys of the sent body.
        /// </summary>
        public T1 service;
        public T2 targets;

        public PostJsonListActiveLocationReq(T1 service, T2 targets)
        {
            this.service = service;
            this.targets = targets;
        }
    }
}
