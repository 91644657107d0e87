/*
 * Downloads images over HTTP with UnityWebRequestTexture, optionally scales them to a fixed width,
 * and caches the textures in memory by URL. DownloadImage records the caller's callbacks under the
 * URL and queues a request. One dispatcher coroutine drains the queue and starts transfer
 * coroutines, at most one per frame and six in flight. Each finished transfer stores the texture
 * in the cache, then invokes and drops the URL's callbacks. GetTexture only reads that cache. The
 * cache evicts its oldest entry as it grows and is emptied on a low-memory event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using CommonComponent;
using VRMeeting.Events.Memory;

namespace VRMeeting
{
    public class VRMeetingImageDownloadManager : MonoBehaviour
    {
        /// <summary>
        /// Chooses the output width for a download, and the height is scaled to keep the aspect
        /// ratio.
        /// </summary>
        public enum ResizeLevel
        {
            DoNotResize,
            Width_256,
            Width_512,
        }

        /// <summary>
        /// Holds the combined delegates for one URL, so that every caller who asked for the same
        /// URL while it was pending is notified by the one download.
        /// </summary>
        public class DownloadImageCallbacks
        {
            public Action<string, Texture2D> successCallback;
            public Action<string> failedCallback;

            public DownloadImageCallbacks(Action<string, Texture2D> successCallback, Action<string> failedCallback)
            {
                this.successCallback = successCallback;
                this.failedCallback = failedCallback;
            }
        }

        public class CachedImageData
        {
            /// <summary>
            /// Unix time in milliseconds when the texture was stored or last refreshed;
            /// CheckCachedImageSize evicts the smallest value.
            /// </summary>
            public long downloadTimeMs;
            public Texture2D texture;
        };

        private class DownloadImageRequestData
        {
            public string url;
            public ResizeLevel resizeLevel;

            public DownloadImageRequestData(string url, ResizeLevel resizeLevel)
            {
                this.url = url;
                this.resizeLevel = resizeLevel;
            }
        }

        /// <summary>
        /// Handle of the running DownloadImageDispatcher, kept so that DownloadImage can stop a
        /// stale one before starting another.
        /// </summary>
        Coroutine downloadImageDispatcherCoroutine = null;
        /// <summary>
        /// True from the dispatcher's first step until its queue is empty; downloads it started may
        /// still be in flight after it turns false.
        /// </summary>
        bool isDownloading = false;
        int maxConcurrentDownloads = 6;
        int maxCachedImageNumber = 50;

        /// <summary>
        /// Entry exists from DownloadImage until that URL's download succeeds or fails, so it
        /// doubles as the "already pending" check that deduplicates requests.
        /// </summary>
        Dictionary<string, DownloadImageCallbacks> imageUrlAndDownloadImageCallbacks = new Dictionary<string, DownloadImageCallbacks>();
        Dictionary<string, CachedImageData> imageUrlAndTexture = new Dictionary<string, CachedImageData>();
        Queue<DownloadImageRequestData> downloadImageRequestDataQueue = new Queue<DownloadImageRequestData>();
        List<string> downloadingUrl = new List<string>();

        #region instance
        private static VRMeetingImageDownloadManager vRMeetingImageDownloadManager;
        public static VRMeetingImageDownloadManager instance
        {
            get
            {
                // Unity's overloaded bool check is false for a destroyed object as well as null,
                // so a destroyed instance triggers a fresh scene search.
                if (!vRMeetingImageDownloadManager)
                {
                    vRMeetingImageDownloadManager = FindObjectOfType(typeof(VRMeetingImageDownloadManager)) as VRMeetingImageDownloadManager;
                    if (!vRMeetingImageDownloadManager)
                    {
                        Debug.LogWarning("[VRMeetingImageDownloadManager] There need to be one active VRMeetingImageDownloadManager script on a GameObject in your scene.");
                    }
                }

                return vRMeetingImageDownloadManager;
            }
        }
        #endregion instance

        #region Event Delegate
        private void OnEnable()
        {
            // Subscription is paired with OnDisable so a disabled manager stops reacting to
            // low-memory events.
            EventBus.StartListeningEvent<LowMemoryStatusEvent>(OnLowMemoryStatus);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<LowMemoryStatusEvent>(OnLowMemoryStatus);
        }
        #endregion Event Delegate

        #region EventHandler
        void OnLowMemoryStatus(LowMemoryStatusEvent inEvent)
        {
            OnLowMemory();
        }
        #endregion EventHandler

        #region Public Method
        /// <summary>
        /// Never starts a download; returns null for an empty URL, an uncached URL, or one evicted
        /// or cleared from the cache.
        /// </summary>
        public Texture2D GetTexture(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[VRMeetingImageDownloadManager][GetTexture] Null url.");
                return null;
            }

            CachedImageData cachedImageData = null;
            if (imageUrlAndTexture.TryGetValue(url, out cachedImageData))
            {
                Debug.Log("[VRMeetingImageDownloadManager][GetTexture] Found texture of " + url.GetHideString(3));
                if (cachedImageData == null)
                {
                    Debug.Log("[VRMeetingImageDownloadManager][GetTexture] Texture is null of " + url.GetHideString(3));
                    return null;
                }
                return cachedImageData.texture;
            }
            else
            {
                Debug.Log("[VRMeetingImageDownloadManager][GetTexture] Texture not found of " + url.GetHideString(3));
                return null;
            }
        }

        public void DownloadImage(string url, ResizeLevel resizeLevel, Action<string, Texture2D> successCallback, Action<string> failedCallback)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.Log("[VRMeetingImageDownloadManager][DownloadImage] Null url.");
                return;
            }

            // For a URL already pending, the new callbacks are appended with delegate combination
            // and no second request is queued; the resizeLevel of this later call is ignored.
            if (imageUrlAndDownloadImageCallbacks.ContainsKey(url))
            {
                Debug.Log("[VRMeetingImageDownloadManager][DownloadImage] The url is queuing for downloading. " + url.GetHideString(3));
                
                imageUrlAndDownloadImageCallbacks[url].successCallback += successCallback;
                imageUrlAndDownloadImageCallbacks[url].failedCallback += failedCallback;
                return;
            }

            imageUrlAndDownloadImageCallbacks.Add(url, new DownloadImageCallbacks(successCallback, failedCallback));

            downloadImageRequestDataQueue.Enqueue(new DownloadImageRequestData(url, resizeLevel));
            // A running dispatcher re-checks the queue every frame and picks up this request
            // itself, so a new coroutine is started only when none is running.
            if (!isDownloading)
            {
                if (downloadImageDispatcherCoroutine != null)
                {
                    StopCoroutine(downloadImageDispatcherCoroutine);
                    downloadImageDispatcherCoroutine = null;
                }
                Debug.Log("[VRMeetingImageDownloadManager][DownloadImage] Start coroutine.");
                downloadImageDispatcherCoroutine = StartCoroutine(DownloadImageDispatcher());
            }
        }
        #endregion Public Method

        #region Private Method
        private IEnumerator DownloadImageDispatcher()
        {
            Debug.Log("[VRMeetingImageDownloadManager][DownloadImageDispatcher] Start");
            isDownloading = true;

            int requestsSent = 0;

            // The loop ends as soon as the queue is empty, even while transfers are still running;
            // their lambdas keep updating the captured requestsSent and the dictionaries
            // afterwards.
            while (downloadImageRequestDataQueue != null && downloadImageRequestDataQueue.Count > 0)
            {
                // requestsSent counts transfers in flight: it rises on start and falls in either
                // callback. With six running, the loop only yields and re-checks next frame.
                if (requestsSent < maxConcurrentDownloads)
                {
                    DownloadImageRequestData downloadImageRequestData = downloadImageRequestDataQueue.Dequeue();
                    StartCoroutine(
                        GetTextureRequest(
                            downloadImageRequestData.url,
                            downloadImageRequestData.resizeLevel,
                            (url, texture2D) =>
                            {
                                //Success
                                requestsSent--;
                                Debug.Log($"[VRMeetingImageDownloadManager][DownloadImageDispatcher][OnSuccess] requestsSent {requestsSent}");

                                // Add texture2D to cache.
                                if (imageUrlAndTexture.ContainsKey(url))
                                {
                                    // Reached when a URL already cached is downloaded again after
                                    // its callbacks were removed; the entry is overwritten in
                                    // place and its time refreshed, so the cache does not grow.
                                    imageUrlAndTexture[url].texture = texture2D;
                                    imageUrlAndTexture[url].downloadTimeMs = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                                }
                                else
                                {
                                    // Eviction runs before the add. At 50 entries nothing is
                                    // removed and the add makes 51. At 51 one is removed and the
                                    // add makes 51 again, so the cache tops out at 51.
                                    CheckCachedImageSize();
                                    CachedImageData cachedImageData = new CachedImageData();
                                    cachedImageData.downloadTimeMs = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                                    cachedImageData.texture = texture2D;
                                    imageUrlAndTexture.Add(url, cachedImageData);
                                }
                                
                                // Success callback.
                                if (imageUrlAndDownloadImageCallbacks.ContainsKey(url))
                                {
                                    if (imageUrlAndDownloadImageCallbacks[url] != null)
                                    {
                                        imageUrlAndDownloadImageCallbacks[url].successCallback?.Invoke(url, texture2D);
                                    }
                                    // Removing the entry after the callbacks run lets a later
                                    // DownloadImage for the same URL queue a fresh download.
                                    imageUrlAndDownloadImageCallbacks.Remove(url);
                                }
                            },
                            (url) =>
                            {
                                //Failed
                                requestsSent--;
                                Debug.Log($"[VRMeetingImageDownloadManager][DownloadImageDispatcher][OnFailed] requestsSent {requestsSent}");

                                // Failed callback.
                                if (imageUrlAndDownloadImageCallbacks.ContainsKey(url))
                                {
                                    if (imageUrlAndDownloadImageCallbacks[url] != null)
                                    {
                                        imageUrlAndDownloadImageCallbacks[url].failedCallback?.Invoke(url);
                                    }
                                    // Failures cache nothing, so GetTexture keeps returning null
                                    // for this URL.
                                    imageUrlAndDownloadImageCallbacks.Remove(url);
                                }
                            }
                        )
                    );
                    requestsSent++;
                    Debug.Log($"[VRMeetingImageDownloadManager][DownloadImageDispatcher] requestsSent {requestsSent}");
                }

                yield return null;
            }

            isDownloading = false;
            Debug.Log("[VRMeetingImageDownloadManager][DownloadImageDispatcher] End");
        }

        private IEnumerator GetTextureRequest(string url, ResizeLevel resizeLevel, Action<string, Texture2D> successCallback, Action<string> failedCallback)
        {
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[VRMeetingImageDownloadManager][GetTextureRequest] url is null.");
                // Reports failure under an empty key; DownloadImage never registers one, so only
                // the in-flight counter is affected.
                failedCallback?.Invoke("");
                yield break;
            }
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
            {
                Debug.Log("[VRMeetingImageDownloadManager][GetTextureRequest] GetTexture " + url.GetHideString(3));
                // The using block disposes the request after this coroutine ends, whichever branch
                // it takes.
                yield return uwr.SendWebRequest();

                // Any result other than Success, such as a connection or protocol error, goes to
                // the failure callback without caching.
                if (uwr.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("[VRMeetingImageDownloadManager][GetTextureRequest] Error: " + uwr.error);
                    failedCallback?.Invoke(url);
                }
                else
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(uwr);

                    if (texture == null)
                    {
                        Debug.LogError("[VRMeetingImageDownloadManager][GetTextureRequest] Texture is null.");
                        failedCallback?.Invoke(url);
                        yield break;
                    }
                    else if (texture.width == 0 || texture.height == 0)
                    {
                        Debug.LogError("[VRMeetingImageDownloadManager][GetTextureRequest] Width or height is 0.");
                        failedCallback?.Invoke(url);
                        yield break;
                    }

                    // The name is the URL's last five characters, e.g. ".../photo.png" gives
                    // "o.png"; a URL of five characters or fewer is used whole.
                    string textureName = "";
                    if (url.Length > 5)
                    {
                        textureName = url.Substring(url.Length - 5);
                    }
                    else
                    {
                        textureName = url;
                    }

                    switch (resizeLevel)
                    {
                        case ResizeLevel.Width_256:
                            texture.name = textureName;
                            // Height keeps the source aspect ratio and is truncated: 1024x768
                            // becomes 256/1024*768 = 192, so 256x192. Narrower images are scaled
                            // up to 256 too.
                            int newHeight_256 = (int)(256.0f / texture.width * texture.height);
                            Debug.Log($"[VRMeetingImageDownloadManager][GetTextureRequest] Texture resolution is big ({texture.width}x{texture.height}). Resize to 256x{newHeight_256}.");
                            Texture2D newTex_256 = ResizeTexture(texture, 256, newHeight_256, textureName);
                            // Only the resized copy is passed on, so the downloaded original is
                            // destroyed once its pixels have been blitted.
                            Destroy(texture);
                            texture = null;
                            successCallback?.Invoke(url, newTex_256);
                            break;
                        case ResizeLevel.Width_512:
                            texture.name = textureName;
                            // Same scaling as the 256 case: 1024x768 becomes 512x384.
                            int newHeight_512 = (int)(512.0f / texture.width * texture.height);
                            Debug.Log($"[VRMeetingImageDownloadManager][GetTextureRequest] Texture resolution is big ({texture.width}x{texture.height}). Resize to 512x{newHeight_512}.");
                            Texture2D newTex_512 = ResizeTexture(texture, 512, newHeight_512, textureName);
                            Destroy(texture);
                            texture = null;
                            successCallback?.Invoke(url, newTex_512);
                            break;
                        case ResizeLevel.DoNotResize:
                            texture.name = textureName;
                            successCallback?.Invoke(url, texture);
                            break;
                        // Any other enum value is treated like DoNotResize.
                        default:
                            texture.name = textureName;
                            successCallback?.Invoke(url, texture);
                            break;
                    }
                }
            }
        }

        private void CheckCachedImageSize()
        {
            // Count is at least 51 here, so the Aggregate below always has elements to compare.
            if (imageUrlAndTexture.Count > maxCachedImageNumber)
            {
                Debug.Log($"[VRMeetingImageDownloadManager][CheckCachedImageSize] Max caches image number reached. Delete oldest one.");

                string deleteUrl = imageUrlAndTexture.Aggregate(
                    (l, r) =>
                    {
                        // Keeps the entry with the smaller download time; on a tie the right-hand
                        // entry wins, so the later one in enumeration order is removed.
                        return l.Value.downloadTimeMs < r.Value.downloadTimeMs ? l : r;
                    }
                )
                .Key;

                imageUrlAndTexture.Remove(deleteUrl);
            }
        }

        #region Handle Texture
        /// <summary>
        /// Scales on the GPU by blitting into a render texture of the target size, then copies the
        /// pixels back into a new CPU-readable Texture2D.
        /// </summary>
        Texture2D ResizeTexture(Texture2D inTex2D, int inNewWidth, int inNewHeight, string inTextureName)
        {
            // Create new render texture.
            RenderTexture rt = new RenderTexture(inNewWidth, inNewHeight, 32);
            rt.name = "VRMeetingImageDownloadManager.tempRenderTex";

            // Blit the inTex2D to rt.
            RenderTexture.active = rt;
            Graphics.Blit(inTex2D, rt);

            // Create new Texture2D.
            Texture2D newTex = new Texture2D(inNewWidth, inNewHeight);
            // Copies the whole render target into the new texture at origin 0,0; Apply uploads the
            // copied pixels so the texture can be drawn.
            newTex.ReadPixels(new Rect(0, 0, inNewWidth, inNewHeight), 0, 0);
            newTex.Apply();
            newTex.name = inTextureName;

            // The render texture is only scratch space for the copy and is destroyed once the
            // pixels are in newTex.
            Destroy(rt);

            return newTex;
        }
        #endregion Handle Texture

        #endregion Private Method



        #region Extension

        void OnLowMemory()
        {
            Debug.LogError("[VRMeetingImageDownloadManager][OnLowMemory] Clear all cache.");
            // Only the cache dictionary is emptied; pending callbacks and queued requests are
            // kept, and their downloads add new entries when they finish.
            imageUrlAndTexture.Clear();
        }

        #endregion Extension
    }
}
