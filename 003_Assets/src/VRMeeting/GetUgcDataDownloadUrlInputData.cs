using System;

namespace VRMeeting
{
    // Request body of the proxy service call for the download url of a custom scene's or ugc scene's data.
    [Serializable]
    public class GetUgcDataDownloadUrlInputData
    {
        /// <summary>
        /// The field name becomes the key of the serialized body; renaming it changes the request.
        /// </summary>
        public string sceneNameOrUgcId;
    }
}
