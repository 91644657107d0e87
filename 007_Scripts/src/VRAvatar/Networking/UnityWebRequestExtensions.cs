using UnityEngine.Networking;

namespace VRAvatar.Networking
{
    public static class UnityWebRequestExtensions
    {
        /// <summary>
        /// Response body as text; empty when there is none
        /// </summary>
        public static string Text(this UnityWebRequest request)
        {
            // A null request or handler gives empty text, so callers never receive null.
            if (request == null || request.downloadHandler == null)
            {
                return string.Empty;
            }
            return request.downloadHandler.text ?? string.Empty;
        }
    }
}
