using System.IO;
using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// Addresses and files of the web view streaming service (the room's html players are served from it)
    /// </summary>
    public static class GrpcServiceUtils
    {
        /// <summary>
        /// Base address of the web view streaming service, from the room data
        /// </summary>
        public static string WebViewHttpServiceAddress = string.Empty;

        /// <summary>
        /// The service address ending with '/', ready for a file path
        /// </summary>
        public static string GetWebViewHttpServiceAddress()
        {
            // Null counts as empty, and empty stays empty rather than becoming "/". For example,
            // "host:8080" becomes "host:8080/".
            string address = WebViewHttpServiceAddress ?? string.Empty;
            if (address.Length > 0 && !address.EndsWith("/"))
            {
                address += "/";
            }
            return address;
        }

        /// <summary>
        /// Text of a file in the streaming assets (e.g. the service certificate); empty when missing
        /// </summary>
        public static string GetTextForStreamingAssets(string fileName)
        {
            string path = Path.Combine(Application.streamingAssetsPath, fileName);
            // A missing file gives an empty string, the same as an empty file. Other read errors
            // still throw.
            if (!File.Exists(path))
            {
                Debug.LogError("[GrpcServiceUtils::GetTextForStreamingAssets] file not found: " + path);
                return string.Empty;
            }
            return File.ReadAllText(path);
        }
    }
}
