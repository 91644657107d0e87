using System;

namespace FriendGraph.Model
{
    // Answer of a community service request.
    [Serializable]
    public class UploadImageResp<T>
    {
        /// <summary>
        /// The JSON key url is read into this field, so keep the name.
        /// </summary>
        public T url;

        public UploadImageResp(T url)
        {
            this.url = url;
        }
    }
}
