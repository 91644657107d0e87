/*
 * Hands out pooled movie textures under string keys, capping the total at three and the
 * non-replaceable ones at one. Create acquires a texture from the pool and records whether it may
 * be evicted; if the total cap is reached, it first destroys the oldest replaceable key. Destory
 * reverses that bookkeeping and returns the texture to the pool, while SetCanBeReplaced moves an
 * entry between the eviction queue and the shared count. Each change raises events on EventBus,
 * and Init must run first because it initializes the pool.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events;

namespace JalveVik
{
    /// <summary>
    /// Caps checked with &gt;= by the manager: a count equal to the limit already blocks another
    /// entry, so at most one non-replaceable texture and three in total.
    /// </summary>
    public static class MovieTextureDefRestricted
    {
        public static readonly int LimitShareVideo = 1;
        public static readonly int LimitVideo = 3;

        public static readonly string BigScreen = "bigscreen";
        public static readonly string Publish = "publish";
    }


    public class MovieTextureManager : ManagerComponent<MovieTextureManager>
    {
        [SerializeField]
        private MovieTexturePool movieTexturePool;

        /// <summary>
        /// Number of entries in movieTextures, raised in Create and lowered in Destory.
        /// </summary>
        private int nowVideoCount;
        public int NowVideoCount { get { return nowVideoCount; } }
        /// <summary>
        /// Number of entries whose replace flag is false; these are never in movieTexturesOrder.
        /// </summary>
        private int nowSharedVideoCount;
        public int NowSharedVideoCount { get { return nowSharedVideoCount; } }

        /// <summary>
        /// 決定是否初始化過
        /// </summary>
        private bool isInited = false;
        /// <summary>
        /// key is the media id, (bigscreen, publish) or guid string
        /// </summary>
        private Dictionary<string, MovieTexture> movieTextures = new Dictionary<string, MovieTexture>();
        /// <summary>
        /// Per-key replace flag; a key with true is expected to sit in movieTexturesOrder.
        /// </summary>
        private Dictionary<string, bool> movieTexturesIsCanBeReplace = new Dictionary<string, bool>();

        /// <summary>
        /// key is movieTextureId, typically it is media id or a guid string
        /// </summary>
        private Queue<string> movieTexturesOrder = new Queue<string>();

        #region MonoBehaviour
        public void Init()
        {
            Debug.LogFormat("[MovieTextureManager::Init]");

            // Repeated Init calls do not reinitialize the pool.
            if (!isInited)
            {
                movieTexturePool.Init();
                isInited = true;
            }
        }
        public void UnInit()
        {
            Debug.LogFormat("[MovieTextureManager::UnInit] isInited:{0}", isInited);

            if(isInited)
            {
                // Keys are copied with ToList because Destory removes entries from the dictionary
                // during the loop.
                foreach (string key in movieTextures.Keys.ToList())
                {
                    Destory(key);
                }

                movieTexturePool.UnInit();

                isInited = false;

                // Leaves every collection and counter at its empty state so a later Init starts
                // fresh.
                movieTextures.Clear();
                movieTexturesIsCanBeReplace.Clear();
                movieTexturesOrder.Clear();
                this.nowSharedVideoCount = 0;
                this.nowVideoCount = 0;

            }

        }
       
        #endregion

        #region Main
        /// <summary>
        /// Unknown keys give null rather than throwing.
        /// </summary>
        public MovieTexture Get(string key)
        {
            if (!movieTextures.ContainsKey(key))
            {
                return null;
            }

            return movieTextures[key];
        }

        public MovieTexture Create(string key, IMediaPlayer.StreamProtocol protocol, bool isCanBeReplaced = true)
        {
            // A duplicate key returns null and leaves the existing texture in place.
            if (movieTextures.ContainsKey(key))
            {
                return null;
            }

            // not replaced because it is shared media
            if (!isCanBeReplaced && nowSharedVideoCount >= MovieTextureDefRestricted.LimitShareVideo)
            {
                Debug.LogFormat("[MovieTextureManager::Create] nowSharedVideoCount is exceed, no available movietexture can be used, key:{0}, shared video count: {1}, limit: {2}", key, nowSharedVideoCount, MovieTextureDefRestricted.LimitShareVideo);
                return null;
            }

            // not replaced because it is exceed
            if (nowVideoCount >= MovieTextureDefRestricted.LimitVideo)
            {
                if (movieTexturesOrder.Count <= 0)
                {
                    Debug.LogFormat("[MovieTextureManager::Create] nowVideoCount is exceed and no available movietexture can be used, key:{0}, video count: {1}, limit: {2}", key, nowVideoCount, MovieTextureDefRestricted.LimitVideo);
                    return null;
                }
                else
                {
                    Debug.LogFormat("[MovieTextureManager::Create] nowVideoCount is exceed and have available movietexture, destroy one and use it, key:{0}, video count: {1}, limit: {2}", key, nowVideoCount, MovieTextureDefRestricted.LimitVideo);
                    // Peek, not Dequeue: Destory itself removes the key from the queue.
                    string keyRemove = movieTexturesOrder.Peek();
                    Destory(keyRemove);
                }
            }

            Debug.LogFormat("[MovieTextureManager::Create] create with key {0}", key);

            var movieTexture = movieTexturePool.Acquire();

            movieTextures.Add(key, movieTexture);
            movieTexturesIsCanBeReplace.Add(key, isCanBeReplaced);

            if (movieTexturesIsCanBeReplace[key])
            {
                movieTexturesOrder.Enqueue(key);
                Debug.Log("[MovieTextureManager::Create] create with key:" + key + ", isCanBeReplace true enqueue it");
            }
            else {
                nowSharedVideoCount++;
                Debug.Log($"[MovieTextureManager::Create] create with key:{key}, isCanBeReplace false nowSharedVideoCount:{nowSharedVideoCount}");
            }

            nowVideoCount++;

            // The created event fires before the replace-flag event, so listeners see the texture
            // first.
            EventBus.TriggerEvent(new MovieTextureCreatedEvent(key, movieTexture));

            EventBus.TriggerEvent(new MovieTextureCanBeReplacedChangedEvent(key, isCanBeReplaced));
            return movieTexture;
        }

        /// <summary>
        /// Returns false for an unknown key or when the shared limit blocks the change; returns
        /// true if the flag is applied or already equal.
        /// </summary>
        public bool SetCanBeReplaced(string key, bool isCanBeReplaced)
        {
            if (!movieTextures.ContainsKey(key))
            {
                Debug.LogWarningFormat("[MovieTextureManager::SetCanBeReplaced] not contain key:" + key);
                return false;
            }

            if (movieTexturesIsCanBeReplace[key] == isCanBeReplaced)
            {
                Debug.LogWarningFormat("[MovieTextureManager::SetCanBeReplaced] key:{0} the isCanBeReplaced is not changed:{1}", key, isCanBeReplaced);
                return true;
            }

            if (isCanBeReplaced)
            {
                // Enqueued at the back, so it becomes the newest eviction candidate, not the next
                // one.
                movieTexturesOrder.Enqueue(key);
                nowSharedVideoCount--;
            }
            else
            {
                if (nowSharedVideoCount >= MovieTextureDefRestricted.LimitShareVideo)
                {
                    Debug.LogFormat("[MovieTextureManager::SetCanBeReplaced] nowSharedVideoCount is exceed, no available movietexture can be used, key:{0}, shared video count: {1}, limit: {2}", key, nowSharedVideoCount, MovieTextureDefRestricted.LimitShareVideo);
                    return false;
                }

                // Rebuilds the queue without this key, keeping the order of the other keys.
                movieTexturesOrder = new Queue<string>(movieTexturesOrder.Where(x => x != key));
                nowSharedVideoCount++;
            }

            movieTexturesIsCanBeReplace[key] = isCanBeReplaced;
            Debug.Log($"[MovieTextureManager::SetCanBeReplaced] nowSharedVideoCount: {nowSharedVideoCount}");
            EventBus.TriggerEvent(new MovieTextureCanBeReplacedChangedEvent(key, isCanBeReplaced));
            return true;
        }

        public void Destory(string key)
        {
            if (!movieTextures.ContainsKey(key))
            {
                Debug.LogWarningFormat("[MovieTextureManager::Destory] not contain key:{0}", key);
                return;
            }

            Debug.LogFormat("[MovieTextureManager::Destory] destroy with key {0}", key);

            var movieTexture = movieTextures[key];

            movieTextures.Remove(key);

            // The flag is read before removal to decide which bookkeeping to undo.
            bool lastIsCanBeReplaced = movieTexturesIsCanBeReplace[key];
            movieTexturesIsCanBeReplace.Remove(key);
            if (lastIsCanBeReplaced)
            {
                movieTexturesOrder = new Queue<string>(movieTexturesOrder.Where(x => x != key));
            }
            else {
                nowSharedVideoCount--;
            }

            // Listeners get the destroyed event before the texture goes back to the pool and can
            // be handed out again.
            EventBus.TriggerEvent(new MovieTextureDestoryedEvent(key, movieTexture));


            movieTexturePool.ReleaseToPool(movieTexture);

            nowVideoCount--;

            // Reports the flag the key had before removal.
            EventBus.TriggerEvent(new MovieTextureCanBeReplacedChangedEvent(key, lastIsCanBeReplaced));
        }
        #endregion


        #region Capacity
        /// <summary>
        /// True exactly when Create with isCanBeReplaced false, or SetCanBeReplaced to false, would
        /// be refused.
        /// </summary>
        public bool IsExceedShareVideo()
        {

            return nowSharedVideoCount >= MovieTextureDefRestricted.LimitShareVideo;
        }
        #endregion
    }

}
