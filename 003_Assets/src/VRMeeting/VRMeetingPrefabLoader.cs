/*
 * Loads and unloads groups of prefabs through a VRMeetingPrefabLoaderPolicy built from the
 * inspector's PrefabObjectInfo entries. Each Load method starts a coroutine on this MonoBehaviour
 * that waits for the policy to finish one source type and then calls the optional callback. The
 * query and unload methods forward straight to the policy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using VRMeeting.Events;

namespace VRMeeting
{
    /// <summary>
    /// One inspector entry: the source type it belongs to, its loading setting, a path string and
    /// an Addressables reference, all handed to the policy constructor.
    /// </summary>
    [System.Serializable]
    public class PrefabObjectInfo
    {
        public PrefabSourceType sourceType;
        public PrefabComponentLoading loadingSetting;
        public string prefabComponentsResourcePath;
        public AssetReference prefabComponentAssets;
    }
    public class VRMeetingPrefabLoader : MonoBehaviour
    {
        public VRMeetingPrefabPlatformSet platformSetting;
        public PrefabObjectInfo[] prefabObjectInfo;
        private VRMeetingPrefabLoaderPolicy loaderPolicy;

        /// <summary>
        /// Created on first access from prefabObjectInfo, so the array must be filled before any
        /// load or query; assigning null makes the next access build a new policy.
        /// </summary>
        public VRMeetingPrefabLoaderPolicy LoaderPolicy
        {
            get
            {
                if (loaderPolicy == null)
                {
                    loaderPolicy = new VRMeetingPrefabLoaderPolicy(prefabObjectInfo);
                }
                return loaderPolicy;
            }
            set
            {
                loaderPolicy = value;
            }
        }

        public void UnloadPrefabSource(PrefabSourceType type)
        {
            LoaderPolicy.UnloadPrefabSource(type);
        }

        public bool isLoaded(PrefabSourceType type)
        {
            return LoaderPolicy.isLoaded(type);
        }

        public object GetPrefabAssets(PrefabSourceType type)
        {
            return LoaderPolicy.GetPrefabAssets(type);
        }

        public void LoadInitPrefab(System.Action loadingCompleteCallback)
        {
            StartCoroutine(LoadInitPrefabCoroutine(loadingCompleteCallback));
        }
        public void LoadCommonPrefab(System.Action loadingCompleteCallback)
        {
            StartCoroutine(LoadCommonPrefabCoroutine(loadingCompleteCallback));
        }
        public void LoadLobbyPrefab(System.Action loadingCompleteCallback)
        {
            StartCoroutine(LoadLobbyPrefabCoroutine(loadingCompleteCallback));
        }
        public void LoadInMeetingPrefab(System.Action loadingCompleteCallback)
        {
            StartCoroutine(LoadInMeetingPrefabCoroutine(loadingCompleteCallback));
        }

        /// <summary>
        /// Reads the backing field directly, unlike the other members, so no policy is created
        /// here.
        /// </summary>
        public void UnloadInMeetingPrefab()
        {
            loaderPolicy.UnloadPrefabSource(PrefabSourceType.InMeetingPrefab);
        }

        public void UnloadLobbyPrefab()
        {
            loaderPolicy.UnloadPrefabSource(PrefabSourceType.LobbyPrefab);
        }

        /// <summary>
        /// The callback runs only after the policy coroutine finishes; if this object is destroyed
        /// first, Unity stops the coroutine and the callback does not fire.
        /// </summary>
        IEnumerator LoadInitPrefabCoroutine(System.Action loadingCompleteCallback)
        {
            yield return LoaderPolicy.LoadPrefabSourceCoroutine(PrefabSourceType.InitPrefab);
            loadingCompleteCallback?.Invoke();
        }

        IEnumerator LoadCommonPrefabCoroutine(System.Action loadingCompleteCallback)
        {
            yield return LoaderPolicy.LoadPrefabSourceCoroutine(PrefabSourceType.CommonPrefab);
            loadingCompleteCallback?.Invoke();
        }

        IEnumerator LoadLobbyPrefabCoroutine(System.Action loadingCompleteCallback)
        {
            yield return LoaderPolicy.LoadPrefabSourceCoroutine(PrefabSourceType.LobbyPrefab);
            loadingCompleteCallback?.Invoke();
        }

        IEnumerator LoadInMeetingPrefabCoroutine(System.Action loadingCompleteCallback)
        {
            yield return LoaderPolicy.LoadPrefabSourceCoroutine(PrefabSourceType.InMeetingPrefab);
            loadingCompleteCallback?.Invoke();
        }

        /// <summary>
        /// Only drops the policy reference; no unload is requested here.
        /// </summary>
        private void OnDestroy()
        {
            LoaderPolicy = null;
        }
    }
}
