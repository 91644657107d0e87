using System;

namespace FriendGraph.Model
{
    // Body of a community service request.
    [Serializable]
    public class PostJsonNoteUploadReq<T>
    {
        /// <summary>
        /// The name uploadAccept is the key sent in the body.
        /// </summary>
        public T uploadAccept;

        public PostJsonNoteUploadReq(T uploadAccept)
        {
            this.uploadAccept = uploadAccept;
        }
    }
}
