using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class CreateFriendGroupReq<T1, T2, T3>
    {
        /// <summary>
        /// Field names become the JSON keys, so renaming a field changes the request.
        /// </summary>
        public T1 name;
        public T2 service;
        public T3 memberIris;

        public CreateFriendGroupReq(T1 name, T2 service, T3 memberIris)
        {
            this.name = name;
            this.service = service;
            this.memberIris = memberIris;
        }
    }
}
