using System;
using System.Collections;
using UnityEngine;

namespace VRMeeting
{
    // An audio clip that is loaded from Resources when its audio set is loaded, and released with it.
    [Serializable]
    public class AudioClipResource
    {
        [SerializeField]
        private string resourcePath;

        private AudioClip clip;

        public string ResourcePath { get { return resourcePath; } set { resourcePath = value; } }

        public AudioClip Clip { get { return clip; } }

        public bool IsLoaded { get { return clip != null; } }

        public IEnumerator LoadAsyncCoroutine(Action<AudioClip> onLoaded)
        {
            // Skips loading when the clip is already loaded or the path is empty. onLoaded still
            // runs, with the cached clip or null.
            if (clip == null && !string.IsNullOrEmpty(resourcePath))
            {
                ResourceRequest request = Resources.LoadAsync(resourcePath, typeof(AudioClip));
                yield return request;
                // The "as" cast gives null when nothing is found or the asset is not an AudioClip.
                // The clip then stays null, so a later call tries again.
                clip = request.asset as AudioClip;

                if (clip == null)
                {
                    Debug.LogWarning("[AudioClipResource::LoadAsyncCoroutine] No audio clip at " + resourcePath);
                }
            }

            if (onLoaded != null)
            {
                onLoaded(clip);
            }
        }

        public void UnloadResource()
        {
            if (clip != null)
            {
                // Nulling the clip after unloading makes IsLoaded false and lets a later load
                // fetch it again.
                Resources.UnloadAsset(clip);
                clip = null;
            }
        }
    }
}
