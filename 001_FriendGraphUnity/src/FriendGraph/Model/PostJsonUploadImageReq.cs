using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonUploadImageReq<T>
    {
        /// <summary>
        /// The name fileKey is the key sent in the body.
        /// </summary>
        public T fileKey;

        public PostJsonUploadImageReq(T fileKey)
        {
            this.fileKey = fileKey;
        }
    }
}
