/*
 * Wraps a VRMeetingAudioLoaderPolicy in a scene MonoBehaviour so other code can reach it through a
 * static accessor. Load requests become coroutines that wait for the policy to finish one or more
 * audio groups and then call the caller's callback. The policy is built lazily from the inspector
 * fields the first time LoaderPolicy is read, and every lookup, load and unload shares that one
 * instance and its tables until OnDestroy drops it.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

using Debug = UnityEngine.Debug;

namespace VRMeeting
{
    public class VRMeetingAudioLoader : MonoBehaviour
    {
        public static VRMeetingAudioParameterSet ParameterSet;

        public AudioComponentLoading loadingSetting;
        public AudioObjectInfo[] audioObjectInfo;

        private VRMeetingAudioLoaderPolicy loaderPolicy;

        private static VRMeetingAudioLoader audioLoader;
        /// <summary>
        /// Finds the first active VRMeetingAudioLoader with FindObjectOfType on first access and
        /// caches it; if none exists it logs a warning and returns null, and because a destroyed
        /// Unity object tests false the search runs again on a later access.
        /// </summary>
        public static VRMeetingAudioLoader instance
        {
            get
            {
                if (!audioLoader)
                {
                    audioLoader = FindObjectOfType(typeof (VRMeetingAudioLoader)) as VRMeetingAudioLoader;

                    if (!audioLoader)
                    {
                        Debug.LogWarning("[AkiraAudioLoader] There need to be one active AkiraAudioLoader script on a GameObject in your scene.");
                    }
                }

                return audioLoader;
            }
        }

        /// <summary>
        /// Built on first read from loadingSetting and audioObjectInfo; after OnDestroy sets it to
        /// null, the next read creates a fresh policy with empty tables.
        /// </summary>
        public VRMeetingAudioLoaderPolicy LoaderPolicy
        {
            get
            {
                if (loaderPolicy == null)
                {
                    loaderPolicy = new VRMeetingAudioLoaderPolicy(loadingSetting, audioObjectInfo);
                }
                return loaderPolicy;
            }
            set => loaderPolicy = value;
        }

        public void UnloadAudioSource(AudioSourceType type)
        {
            LoaderPolicy.UnloadAudioSource(type);
        }

        public bool isLoaded(string audioID)
        {
            return LoaderPolicy.isLoaded(audioID);
        }

        public GameObject GetAudioObject(string audioID)
        {
           return LoaderPolicy.GetAudioObject(audioID);
        }

        public void LoadWholeAppAudio(System.Action loadingCompleteCallback)
        {
            StartCoroutine(LoadWholeAppAudioCoroutine(loadingCompleteCallback));
        }

        public void LoadIntroAudio(System.Action loadingCompleteCallback)
        {
            StartCoroutine(LoadIntroAudioCoroutine(loadingCompleteCallback));
        }

        public void UnloadIntroAudio()
        {
            // Goes through the field rather than the property, so it relies on a policy already
            // created by an earlier load or lookup.
            loaderPolicy.UnloadAudioSource(AudioSourceType.IntroSFX);
            loaderPolicy.UnloadAudioSource(AudioSourceType.IntroVO);
        }

        public void LoadInMeetingAudio(System.Action loadingCompleteCallback)
        {
            StartCoroutine(LoadInMeetingAudioCoroutine(loadingCompleteCallback));
        }

        /// <summary>
        /// Only groups marked localized are unloaded and reloaded; the callback runs after the last
        /// reload.
        /// </summary>
        public void OnChangeLocalization(System.Action reloadCompleteCallback)
        {
            StartCoroutine(LoaderPolicy.OnChangeLocalizationCoroutine(reloadCompleteCallback));
        }

        public void UnloadInMeetingAudio()
        {
            loaderPolicy.UnloadAudioSource(AudioSourceType.InMeetingSFX);
        }
        
        // Actual coroutine to start load level BGM
        private IEnumerator LoadBGMCoroutine(AudioSourceType levelType, System.Action loadingCompleteCallback)
        {
            // The policy coroutine is nested with yield return, so the callback waits for every
            // clip in the group to finish.
            yield return LoaderPolicy.LoadAudioSourceCoroutine(levelType);

            // Runs even when the policy loaded nothing because the type was already loaded or has
            // no matching AudioObjectInfo.
            loadingCompleteCallback();
        }

        // Actual coroutine to start load whole app audio
        private IEnumerator LoadWholeAppAudioCoroutine(System.Action loadingCompleteCallback)
        {
            yield return LoaderPolicy.LoadAudioSourceCoroutine(AudioSourceType.UISFX);

            loadingCompleteCallback();
        }

        // Actual coroutine to start load Intro audio
        private IEnumerator LoadIntroAudioCoroutine(System.Action loadingCompleteCallback)
        {
            // IntroVO starts only after IntroSFX has fully loaded, and the callback fires once
            // after both.
            yield return LoaderPolicy.LoadAudioSourceCoroutine(AudioSourceType.IntroSFX);
            yield return LoaderPolicy.LoadAudioSourceCoroutine(AudioSourceType.IntroVO);

            loadingCompleteCallback();
        }

        // Actual coroutine to start load in-meeting audio
        private IEnumerator LoadInMeetingAudioCoroutine(System.Action loadingCompleteCallback)
        {
            yield return LoaderPolicy.LoadAudioSourceCoroutine(AudioSourceType.InMeetingSFX);
            
            loadingCompleteCallback();
        }

        void Update()
        {

        }

        void OnDestroy()
        {
            // Only drops the reference; the loaded objects are not destroyed here.
            LoaderPolicy = null;
        }
    }
}
