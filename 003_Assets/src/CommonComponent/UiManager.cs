/*
 * Creates and tracks UI prefab instances, keyed by prefab name, so each name has at most one live
 * instance. The Show methods differ only in the parent transform they pass to CreateUiUnder. That
 * method loads the prefab either from the bundle read by LoadUiAssetBundle or from Resources under
 * UI/, instantiates it with a reset local transform and records it in m_uiMap. CloseUi destroys an
 * instance by name or by object and drops its entry, and OnDestroy unloads the bundle.
 */
namespace CommonComponent
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class UiManager : ManagerComponent<UiManager>
    {
        [SerializeField]
        private Transform m_genericUiRoot = null;

        [SerializeField]
        private Transform m_vrKeyboardUiRoot = null;

        /// <summary>
        /// Appended to Application.streamingAssetsPath, so the bundle is read from the streaming
        /// assets folder.
        /// </summary>
        private const string UI_ASSET_BUNDLE_FILENAME = @"/uiassets";
        private AssetBundle m_uiAssetBundle = null;
        /// <summary>
        /// Maps each prefab name exactly as callers pass it, not lowercased, to its live instance.
        /// </summary>
        private Dictionary<string, GameObject> m_uiMap = new Dictionary<string, GameObject>();

        #region Public Functions
        /// <summary>
        /// Must succeed before any Show call with p_fromAssetBundle true, because CreateUiUnder
        /// reads m_uiAssetBundle without loading it. On failure the field stays null and only an
        /// error is logged.
        /// </summary>
        public void LoadUiAssetBundle()
        {
            string path = Application.streamingAssetsPath + UI_ASSET_BUNDLE_FILENAME;
            this.m_uiAssetBundle = AssetBundle.LoadFromFile(path);
            if (null == this.m_uiAssetBundle)
            {
                TBDebug.LogError("Fatal error! Unable to load UI asset bundle! Path : " + path);
                return;
            }

            TBDebug.Log("UI asset bundle loaded");
        }

        /// <summary>
        /// UI 를 보여줍니다 ( Generic 위치 )
        /// </summary>
        /// <typeparam name="T">받아 낼 타입</typeparam>
        /// <param name="p_uiPrefabName">프리팹 이름 ( Resoucres 경로 X )</param>
        /// <returns></returns>
        public T ShowUiOnGenericLocation<T>(string p_uiPrefabName, bool p_fromAssetBundle = true) where T : Component
        {
            return this.CreateUiUnder<T>(p_uiPrefabName, m_genericUiRoot, p_fromAssetBundle);
        }

        /// <summary>
        /// UI 를 보여줍니다 ( VR 키보드 위치 )
        /// </summary>
        /// <typeparam name="T">받아 낼 타입</typeparam>
        /// <param name="p_uiPrefabName">프리팹 이름 ( Resoucres 경로 X )</param>
        /// <returns></returns>
        public T ShowUiOnVrKeyboardLocation<T>(string p_uiPrefabName, bool p_fromAssetBundle = true) where T : Component
        {
            return this.CreateUiUnder<T>(p_uiPrefabName, m_vrKeyboardUiRoot, p_fromAssetBundle);
        }

        /// <summary>
        /// UI 를 보여줍니다 ( Other Object 아래 )
        /// </summary>
        /// <typeparam name="T">받아 낼 타입</typeparam>
        /// <param name="p_uiPrefabName">프리팹 이름 ( Resoucres 경로 X )</param>
        /// <returns></returns>
        public T ShowUiOnOther<T>(Transform p_otherTrans, string p_uiPrefabName, bool p_fromAssetBundle = true) where T : Component
        {
            return this.CreateUiUnder<T>(p_uiPrefabName, p_otherTrans, p_fromAssetBundle);
        }

        /// <summary>
        /// 특정 UI 를 닫아요 ( UI 프리팹 이름으로 찾아요 )
        /// </summary>
        /// <param name="p_prefabName"></param>
        public void CloseUi(string p_prefabName)
        {
            if (this.m_uiMap.ContainsKey(p_prefabName))
            {
                Destroy(this.m_uiMap[p_prefabName].gameObject);
                this.m_uiMap[p_prefabName] = null;
                this.m_uiMap.Remove(p_prefabName);
            }
            else
            {
                TBDebug.LogError("Unable to find and close UI : " + p_prefabName);
            }
        }

        /// <summary>
        /// 특정 UI 를 닫아요 ( UI GameObject 로 찾아요 )
        /// </summary>
        /// <param name="p_go"></param>
        public void CloseUi(GameObject p_go)
        {
            string key = string.Empty;
            // A linear search over the map values; if the key is still empty afterwards, the
            // object was not shown through this manager.
            foreach (var keyValuePair in this.m_uiMap)
            {
                if (p_go == keyValuePair.Value)
                {
                    key = keyValuePair.Key;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(key))
            {
                // Reuses the overload that takes a name, so destroying the object and removing its
                // map entry happen in one place.
                this.CloseUi(key);
            }
            else
            {
                TBDebug.LogError("Unable to find and close UI : " + p_go.name);
            }
        }
        #endregion

        #region Private Functions
        private T CreateUiUnder<T>(string p_uiPrefabName, Transform p_trans, bool p_fromAssetBundle = true) where T : Component
        {
            // A cached entry is returned as it is, and the new parent is ignored. Unity's null
            // check also reports a destroyed object as null, so a UI destroyed elsewhere is
            // dropped from the map and created again.
            if (this.m_uiMap.ContainsKey(p_uiPrefabName))
            {
                GameObject go = m_uiMap[p_uiPrefabName];
                if (null != go)
                {
                    return go.GetComponent<T>();
                }

                this.m_uiMap.Remove(p_uiPrefabName);
            }

            // UI 프리팹을 에셋 번들에서 가져와요.
            if (p_fromAssetBundle)
            {
                // Bundle asset names are looked up in lower case, so MainMenu is found as mainmenu
                // while the map still keys it as MainMenu.
                if (this.m_uiAssetBundle.Contains(p_uiPrefabName.ToLower()))
                {
                    UnityEngine.Object ui_asset = this.m_uiAssetBundle.LoadAsset(p_uiPrefabName.ToLower());

                    if (null != ui_asset)
                    {
                        T tempComp = (Instantiate(ui_asset, Vector3.zero, Quaternion.identity, p_trans) as GameObject).GetComponent<T>();
                        if (null != tempComp)
                        {
                            // Instantiate places the object at the world origin; resetting the
                            // local values makes it sit exactly on the parent.
                            tempComp.transform.localPosition = Vector3.zero;
                            tempComp.transform.localScale = Vector3.one;
                            tempComp.transform.localRotation = Quaternion.identity;

                            this.m_uiMap.Add(p_uiPrefabName, tempComp.gameObject);
                            return tempComp;
                        }
                    }
                }
                else
                {
                    TBDebug.LogError("Unable to find ui prefab : " + p_uiPrefabName + " in asset bundle");
                }
            }

            // UI 프리팹을 리소스에서 가져옵니다.
            else
            {
                // The Resources path is UI/ plus the name, for example UI/MainMenu, with no file
                // extension.
                UnityEngine.Object ui_asset = Resources.Load("UI/" + p_uiPrefabName);

                if (null != ui_asset)
                {
                    GameObject tempGo = Instantiate(ui_asset, Vector3.zero, Quaternion.identity, p_trans) as GameObject;
                    if (null != tempGo)
                    {
                        T tempComp = tempGo.GetComponent<T>();

                        tempGo.transform.localPosition = Vector3.zero;
                        tempGo.transform.localScale = Vector3.one;
                        tempGo.transform.localRotation = Quaternion.identity;

                        this.m_uiMap.Add(p_uiPrefabName, tempComp.gameObject);
                        return tempComp;
                    }
                }
            }

            TBDebug.LogError("Unable to instantiate ui prefab : " + p_uiPrefabName);
            return null;
        }
        #endregion

        private void OnDestroy()
        {
            if (null != m_uiAssetBundle)
            {
                // Passing true also unloads the assets already loaded from the bundle.
                m_uiAssetBundle.Unload(true);
            }
        }
    }
}
