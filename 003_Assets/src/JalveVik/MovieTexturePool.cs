using System;
using System.Collections.Generic;
using UnityEngine;

namespace JalveVik
{
    /// <summary>
    /// Keeps the movie texture objects for reuse: a released one is stopped and kept inactive under the pool root
    /// </summary>
    [Serializable]
    public class MovieTexturePool
    {
        /// <summary>
        /// Used for every newly created texture. Reused textures keep the protocol they were
        /// created with.
        /// </summary>
        [SerializeField]
        private IMediaPlayer.StreamProtocol protocol = IMediaPlayer.StreamProtocol.LocalAndHLS;

        private GameObject poolRoot;
        private readonly Stack<MovieTexture> freeTextures = new Stack<MovieTexture>();
        private int createdCount = 0;

        public void Init()
        {
            if (poolRoot == null)
            {
                poolRoot = new GameObject("MovieTexturePool");
                // Keeps the pool and its parked textures alive across scene loads.
                UnityEngine.Object.DontDestroyOnLoad(poolRoot);
            }
        }

        public void UnInit()
        {
            while (freeTextures.Count > 0)
            {
                MovieTexture movieTexture = freeTextures.Pop();
                // Entries whose objects were destroyed elsewhere compare equal to null and are
                // skipped.
                if (movieTexture != null)
                {
                    UnityEngine.Object.Destroy(movieTexture.gameObject);
                }
            }
            if (poolRoot != null)
            {
                UnityEngine.Object.Destroy(poolRoot);
                poolRoot = null;
            }
            createdCount = 0;
        }

        public MovieTexture Acquire()
        {
            // Called lazily, so Acquire works without a prior Init and also after UnInit.
            Init();
            while (freeTextures.Count > 0)
            {
                MovieTexture pooled = freeTextures.Pop();
                if (pooled != null)
                {
                    pooled.gameObject.SetActive(true);
                    return pooled;
                }
            }

            // Used only for naming, e.g. MovieTexture_1 and MovieTexture_2. UnInit resets it, so
            // the names start again from 1.
            createdCount++;
            GameObject textureObj = new GameObject("MovieTexture_" + createdCount);
            // Parented under the pool root, so the texture also survives scene loads.
            textureObj.transform.SetParent(poolRoot.transform, false);
            MovieTexture movieTexture = textureObj.AddComponent<MovieTexture>();
            movieTexture.Init(protocol);
            return movieTexture;
        }

        public void ReleaseToPool(MovieTexture movieTexture)
        {
            if (movieTexture == null)
            {
                return;
            }
            // Stops before the handlers are cleared, so the previous user still gets the
            // buffering-off notice.
            movieTexture.StopImmediatelyAndClear();
            movieTexture.RemoveAllErrorEvent();
            movieTexture.RemoveAllRenderFirstFrameEvent();
            movieTexture.OnBufferingChanged = null;
            movieTexture.OnVideoEnded = null;
            movieTexture.OnResetVideoUrl = null;
            // The player stays initialized. Acquire only reactivates the object and does not call
            // Init again.
            movieTexture.gameObject.SetActive(false);
            freeTextures.Push(movieTexture);
        }
    }
}
