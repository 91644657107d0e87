using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonUserLocationAndStatusReq<T1, T2, T3, T4>
    {
        /// <summary>
        /// Each field name is a key of the sent body, and the constructor arguments follow the
        /// field order.
        /// </summary>
        public T1 onlineLocation;
        public T2 onlineStatus;
        public T3 onlineLocationUrl;
        public T4 service;

        public PostJsonUserLocationAndStatusReq(T1 onlineLocation, T2 onlineStatus, T3 onlineLocationUrl, T4 service)
        {
            this.onlineLocation = onlineLocation;
            this.onlineStatus = onlineStatus;
            this.onlineLocationUrl = onlineLocationUrl;
            this.service = service;
        }
    }
}
