using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace VRMeeting.MWC
{
    /// <summary>
    /// Translates a text with the translation service (its url and key are settings): posts the text and the target language,
    /// and gives the service's answer (GoogleTranslateReturnData json) or an error. The component removes itself when done.
    /// </summary>
    public class MwcGoogleTranslateHelper : MonoBehaviour
    {
        // The service's url and key, set by the app's configuration.
        public static string TranslateApiUrl = string.Empty;
        public static string ApiKey = string.Empty;

        [Serializable]
        private class TranslateRequest
        {
            public string q;
            public string target;
            public string format = "text";
        }

        /// <summary>
        /// Starts the request on this component. The first result destroys the component, which
        /// stops its coroutines, so use one component per request.
        /// </summary>
        public void TranslateText(string text, string targetLangCode, Action<string> onComplete, Action<string> onError)
        {
            StartCoroutine(TranslateCoroutine(text, targetLangCode, onComplete, onError));
        }

        private IEnumerator TranslateCoroutine(string text, string targetLangCode, Action<string> onComplete, Action<string> onError)
        {
            // Without a url no request is made and onError gets the message.
            if (string.IsNullOrEmpty(TranslateApiUrl))
            {
                Finish(onError, "The translation service url is not set.");
                yield break;
            }

            // The key goes in the query, escaped. '&' is used when the url already holds a '?'. An
            // empty key leaves the url as it is.
            string url = string.IsNullOrEmpty(ApiKey) ? TranslateApiUrl : TranslateApiUrl + (TranslateApiUrl.Contains("?") ? "&" : "?") + "key=" + Uri.EscapeDataString(ApiKey);
            // Null text is sent as empty, and the body is json with q, target and format.
            TranslateRequest body = new TranslateRequest { q = text ?? string.Empty, target = targetLangCode };
            using (UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST))
            {
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonUtility.ToJson(body)));
                request.downloadHandler = new DownloadHandlerBuffer();
                request.SetRequestHeader("Content-Type", "application/json");
                yield return request.SendWebRequest();

                // Any failure, network or HTTP status, goes to onError with Unity's error text.
                if (request.result != UnityWebRequest.Result.Success)
                {
                    Finish(onError, request.error);
                    yield break;
                }
                // The json is passed on as it came, unparsed.
                Finish(onComplete, request.downloadHandler.text);
            }
        }

        private void Finish(Action<string> callback, string value)
        {
            callback?.Invoke(value);
            // Destroy takes effect at the end of the frame, so the callback runs before the
            // component is gone.
            Destroy(this);
        }
    }
}
