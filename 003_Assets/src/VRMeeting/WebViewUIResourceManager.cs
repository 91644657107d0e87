/*
 * Loads web browser UI prefabs from Resources on request and caches them by name. Awake fixes the
 * set of allowed names from the serialized list and sets the static instance. Each request runs as
 * a coroutine that loads the asset under WebBrowser/ the first time and hands the cached prefab to
 * the callback afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    public class WebViewUIResourceManager : MonoBehaviour
    {
        private static WebViewUIResourceManager webViewUIResourceManager;
        [SerializeField]
        public List<string> prefabNames;
        /// <summary>
        /// Created in Awake from prefabNames; a value stays null until that prefab is first loaded.
        /// </summary>
        [SerializeField]
        public Dictionary<string, GameObject> resourcePrefabs;

        public static WebViewUIResourceManager instance
        {
            get
            {
                if (webViewUIResourceManager != null)
                {
                    return webViewUIResourceManager;
                }

                return null;
            }
        }

        private void Awake()
        {
            webViewUIResourceManager = this;
            resourcePrefabs = new Dictionary<string, GameObject>();
            // Names must be unique, since Add throws on a repeated key.
            foreach (string prefabName in prefabNames)
            {
                resourcePrefabs.Add(prefabName, null);
            }
        }

        private void OnDestroy()
        {
            Debug.Log("WebViewUIResourceManager::OnDestroy");
            webViewUIResourceManager = null;
        }

        public void GetPrefabByName(string prefabName, System.Action<GameObject> callback)
        {
            Debug.Log("[WebViewUIResourceManager::GetPrefabByName] prefabName:" + prefabName);
            StartCoroutine(GetPrefabCoroutine(prefabName, callback));
        }

        private IEnumerator GetPrefabCoroutine(string prefabName, System.Action<GameObject> callback)
        {
            // An unknown name only logs a warning; the callback is not called.
            if (!resourcePrefabs.ContainsKey(prefabName))
            {
                Debug.LogWarning("[WebViewUIResourceManager::GetPrefabCoroutine] -- not find a key:" + prefabName);
                yield break;
            }

            if (resourcePrefabs[prefabName] == null)
            {
                Debug.Log("[WebViewUIResourceManager::GetPrefabCoroutine] LoadAsync");
                // Example: the name "Dialog" is loaded from the Resources path
                // "WebBrowser/Dialog".
                ResourceRequest request = Resources.LoadAsync("WebBrowser/" + prefabName);
                while (!request.isDone)
                {
                    Debug.Log(string.Format("[WebViewUIResourceManager::GetPrefabCoroutine] LoadAsync progress: {0}", request.progress));
                    yield return null;
                }

                // A result that is missing or not a GameObject stores null, so the next request
                // for that name tries the load again.
                resourcePrefabs[prefabName] = request.asset as GameObject;
                Debug.Log("[WebViewUIResourceManager::GetPrefabCoroutine] LoadAsync success");
            }

            // The callback runs only with a loaded prefab; a failed load logs an error and does
            // not call it.
            if (resourcePrefabs[prefabName] != null)
            {
                callback(resourcePrefabs[prefabName]);
            }
            else
            {
                Debug.LogError("[WebViewUIResourceManager::GetPrefabCoroutine] prefabName:" + prefabName);
            }
        }
    }
}
