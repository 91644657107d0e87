using UnityEngine.Networking;

namespace VRAvatar.Networking
{
    /// <summary>Response text (or error message) of a web request.</summary>
    public delegate void StringDelegate(string inData);

    /// <summary>Finished download request and the path the file was asked to land at.</summary>
    public delegate void DownloadTextureDelegate(UnityWebRequest inRequest, string inFilePath);

    /// <summary>Downloaded bytes and the path the file was asked to land at.</summary>
    public delegate void WebRequestDownloadCompleteDelegate(byte[] inData, string inFilePath);
}
