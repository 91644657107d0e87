/*
 * Keeps a cache of preview textures keyed by a request string, which is either a custom scene name
 * or a numeric UGC id written as text, and downloads any texture that is missing.
 * GetPreviewImgByCustomSceneOrUgcId is the only public entry. A cache hit answers at once. A
 * string that parses to a non-negative long goes through the custom-scene service, which fetches
 * the scene and its cover image. Any other string first asks the proxy service for a JSON reply
 * holding a download URL, then downloads the image from that URL. The caller's callback receives
 * the texture or null, along with a key string. The cache owns the textures it stores and destroys
 * them in OnDestroy.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting;

namespace VRMeeting
{
    public class VRMeetingSceneImgManager : ManagerComponent<VRMeetingSceneImgManager>
    {
        /// <summary>
        /// The key is the raw request string for scene names but long.ToString() for UGC ids. For
        /// example, "0042" misses the lookup under "0042", is then checked and stored under "42",
        /// and the callback receives "42".
        /// </summary>
        private Dictionary<string, Texture2D> previewTextures;

        private void Awake()
        {
            this.previewTextures = new Dictionary<string, Texture2D>();
        }

        /// <summary>
        /// Callers get the cached instances rather than copies, so any texture handed out from the
        /// cache is destroyed here as well.
        /// </summary>
        private void OnDestroy()
        {
            foreach (KeyValuePair<string, Texture2D> pair in this.previewTextures)
            {
                UnityEngine.Object.DestroyImmediate(pair.Value);
            }
            this.previewTextures.Clear();
        }

        public void GetPreviewImgByCustomSceneOrUgcId(string inSceneNameOrUgcId, WebRequestDownloadTextureComplete inDownloadCb)
        {
            Debug.Log("[VRMeetingSceneImgManager][GetPreviewImgByCustomSceneOrUgcId] inSceneNameOrUgcId : " + inSceneNameOrUgcId);
            // Null or empty input is answered synchronously with a null texture and the unchanged
            // input as the key.
            if (string.IsNullOrEmpty(inSceneNameOrUgcId))
            {
                Debug.LogError("[VRMeetingSceneImgManager][GetPreviewImgByCustomSceneOrUgcId] inSceneNameOrUgcId is null or empty");
                if (inDownloadCb != null) inDownloadCb.Invoke(null, inSceneNameOrUgcId);
                return;
            }
            long tempUgcId = -1;
            // TryParse also accepts negative numbers: "-5" gives -5, which fails the >= 0 test
            // below and goes to the custom-scene path. Values outside the range of long fail to
            // parse and take the same path.
            if (long.TryParse(inSceneNameOrUgcId, out tempUgcId))
            {
                Debug.Log("[VRMeetingSceneImgManager][GetPreviewImgByCustomSceneOrUgcId] It's UGC id : " + tempUgcId);
            }
            else
            {
                // TryParse sets the out value to 0 when it fails. Without this reset, a name like
                // "lobbyA" would count as UGC id 0 and go to the id download.
                tempUgcId = -1;
            }

            bool tempFoundTextureInPreviewTextures = false;
            // A hit invokes the callback before this method returns; every other path except an
            // empty input answers from a later web callback.
            if (previewTextures.ContainsKey(inSceneNameOrUgcId))
            {
                tempFoundTextureInPreviewTextures = true;
                Debug.Log("[VRMeetingSceneImgManager][GetPreviewImgByCustomSceneOrUgcId] The texture is in previewTextures, name : " + inSceneNameOrUgcId);
                if (inDownloadCb != null) inDownloadCb.Invoke(previewTextures[inSceneNameOrUgcId], inSceneNameOrUgcId);
            }
            if (!tempFoundTextureInPreviewTextures)
            {
                if (tempUgcId >= 0)
                {
                    Debug.Log("[VRMeetingSceneImgManager][GetPreviewImgByCustomSceneOrUgcId] tempUgcId : " + tempUgcId);
                    DownloadPreviewImgByUgcId(tempUgcId, inDownloadCb);
                }
                else
                {
                    Debug.Log("[VRMeetingSceneImgManager][GetPreviewImgByCustomSceneOrUgcId] Not ugcId, inSceneNameOrUgcId : " + inSceneNameOrUgcId);
                    DownloadPreviewImgByCustomScene(inSceneNameOrUgcId, inDownloadCb);
                }
            }
        }

        private void DownloadPreviewImgByCustomScene(string inSceneNameOrUgcId, WebRequestDownloadTextureComplete inDownloadCb)
        {
            Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene][Enter] inSceneNameOrUgcId : " + inSceneNameOrUgcId);

            // Resolving a custom scene takes two requests: the proxy service returns JSON holding
            // the image URL, and only then is the image downloaded.
            VrMeetingWebServiceHelperForProxyService tempVrMeetingWebServiceHelper = new VrMeetingWebServiceHelperForProxyService();
            tempVrMeetingWebServiceHelper.GetUgcDataDownloadUrl(inSceneNameOrUgcId, delegate(string inStr)
            {
                Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene] GetUgcDataDownloadUrl complete");

                // A null parse result is answered with a null texture in the else branch below.
                S3CustomSceneImg tempS3CustomSceneImg_Obj = JsonUtility.FromJson<S3CustomSceneImg>(inStr);

                if (tempS3CustomSceneImg_Obj != null)
                {
                    // 取到资料画面预览图的下载连结
                    if (this.previewTextures.ContainsKey(inSceneNameOrUgcId))
                    {
                        Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene] Found key in cache : " + inSceneNameOrUgcId + ", no need to do download");
                        if (inDownloadCb != null) inDownloadCb.Invoke(previewTextures[inSceneNameOrUgcId], inSceneNameOrUgcId);
                    }
                    else
                    {
                        // The cache is checked again after the URL lookup because another request
                        // for the same key may have finished in the meantime.
                        VrMeetingWebServiceHelper tempVrMeetingWebServiceHelper2 = new VrMeetingWebServiceHelper();
                        tempVrMeetingWebServiceHelper2.DownloadFromUrl(tempS3CustomSceneImg_Obj.url, (Texture2D inTex, string inPath) =>
                        {
                            if (null != inTex)
                            {
                                Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene] Downloaded preview texture, texture width : " + inTex.width + ", height : " + inTex.height);

                                // Dictionary.Add throws on a duplicate key, and two downloads for
                                // the same key can be running at once. The later texture is still
                                // passed to the callback but is not cached, so OnDestroy does not
                                // destroy it.
                                if (!previewTextures.ContainsKey(inSceneNameOrUgcId))
                                {
                                    Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene] Add preview texture, name : " + inPath);
                                    previewTextures.Add(inSceneNameOrUgcId, inTex);
                                }
                            }
                            else
                            {
                                Debug.LogError("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene] inTex is null");
                            }

                            // Runs for both a real texture and a null one, so the caller is always
                            // answered once this download completes.
                            if (inDownloadCb != null) inDownloadCb.Invoke(inTex, inSceneNameOrUgcId);
                        }, (string inErr) =>
                        {
                            Debug.LogError("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene] Download failed, err : " + inErr);
                            if (inDownloadCb != null) inDownloadCb.Invoke(null, inSceneNameOrUgcId);
                        }, inSceneNameOrUgcId);
                    }
                }
                else
                {
                    Debug.LogError("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene] GetUgcDataDownloadUrl complete, unable to parse return data, raw : " + inStr);
                    if (inDownloadCb != null) inDownloadCb.Invoke(null, inSceneNameOrUgcId);
                }
            }, delegate(string inErr)
            {
                Debug.LogError("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene] Failed, inErr : " + inErr);
                if (inDownloadCb != null) inDownloadCb.Invoke(null, inSceneNameOrUgcId);
            });

            Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByCustomScene][Leave]");
        }

        /// <summary>
        /// Only logs the error; it calls no download callback.
        /// </summary>
        private void OnDownloadPosterTextureError(string inErr)
        {
            Debug.LogError("[VRMeetingSceneImgManager][OnDownloadPosterTextureError] inErr : " + inErr);
        }

        private void DownloadPreviewImgByUgcId(long inUgcId, WebRequestDownloadTextureComplete inDownloadCb)
        {
            Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByUgcId][Enter]");

            // The id is turned back into text with ToString(), so this lookup uses the normalized
            // form, such as "42" for a request of "0042".
            if (this.previewTextures.ContainsKey(inUgcId.ToString()))
            {
                Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByUgcId] Found key in cache : " + inUgcId + ", no need to do download");
                if (inDownloadCb != null) inDownloadCb.Invoke(previewTextures[inUgcId.ToString()], inUgcId.ToString());
            }
            else
            {
                global::VRMeeting.Data.RetrieveCustomSceneInputData input = new global::VRMeeting.Data.RetrieveCustomSceneInputData();
                input.id = inUgcId;

                var tempCustomSceneOverview = new VrMeetingWebServiceHelperForCustomScene();
                // No error delegate is passed here. A null texture from the helper is logged below
                // and still forwarded to the callback.
                tempCustomSceneOverview.RetrieveCustomSceneThenDownloadCoverImg(input, (Texture2D inTex, string inPath) =>
                {
                    if (null != inTex)
                    {
                        Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByUgcId] Downloaded preview texture, texture width : " + inTex.width + ", height : " + inTex.height);

                        if (!previewTextures.ContainsKey(inUgcId.ToString()))
                        {
                            Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByUgcId] Add preview texture, name : " + inUgcId);
                            previewTextures.Add(inUgcId.ToString(), inTex);
                        }
                        else
                        {
                            // Two requests for the same id can overlap. The first texture to
                            // arrive is cached, and any later one is passed on to the callback but
                            // not stored.
                            Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByUgcId] ugc ID : " + inUgcId + " in previewTextures already, no need to add it again");
                        }
                    }
                    else
                    {
                        Debug.LogError("[VRMeetingSceneImgManager][DownloadPreviewImgByUgcId] ugc ID : " + inUgcId + ", inTex is null");
                    }

                    if (inDownloadCb != null) inDownloadCb.Invoke(inTex, inUgcId.ToString());
                });
            }

            Debug.Log("[VRMeetingSceneImgManager][DownloadPreviewImgByUgcId][Leave]");
        }
    }

    /// <summary>
    /// JsonUtility fills public fields only when their names match the JSON keys exactly, including
    /// case. Only url is read in this file.
    /// </summary>
    [Serializable]
    public class S3CustomSceneImg
    {
        public string url;
        public string Message;
        public long StatusCode;
    }
}
