/*
 * Web request method choices, and callbacks that receive a downloaded texture or bytes along with
 * a landing path.
 */
using RestSharp;

namespace VRMeeting
{
	public enum WEB_REQUEST_METHOD { Get, Post, Put, Patch }

	public delegate void WebRequestDownloadTextureComplete( UnityEngine.Texture2D texture, string inLandingPath );
    public delegate void WebRequestDownloadComplete( byte[] data, string inLandingPath );
}
