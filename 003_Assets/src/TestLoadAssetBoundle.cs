/*
 * Loads an asset bundle from a file path when the object starts, takes a GameObject prefab out of
 * it, can log texture statistics, and instantiates a copy at the origin. Load is a single
 * coroutine that runs these steps in order. It loads the bundle asynchronously, then the asset by
 * name, and falls back to the first asset name in the bundle if that fails. If both attempts fail,
 * it lists every asset name in the log. GetAllTexturesOfObject gathers distinct textures from
 * three standard shader slots on each renderer's shared materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VRMeeting.Menu;

public class TestLoadAssetBoundle : MonoBehaviour
{
    [SerializeField] private string bundlePath = "c://data//TestModel//ixmevio2019_windows.ab";
    [SerializeField] private string objectName = "ixmevio2019";
    [SerializeField] private bool dumpTextures = false;

    /// <summary>
    /// Used only inside Load; the bundle is unloaded with false on both the failure exit and the
    /// success exit.
    /// </summary>
    private AssetBundle assetBundle;

    void Start()
    {
        StartCoroutine(Load());
    }

    private IEnumerator Load()
    {
        AssetBundleCreateRequest ab = AssetBundle.LoadFromFileAsync(bundlePath);
        yield return ab;

        assetBundle = ab.assetBundle;

        GameObject assetObj;
        {
            var asyncLoad = assetBundle.LoadAssetAsync<GameObject>(objectName);
            yield return asyncLoad;
            assetObj = asyncLoad.asset as GameObject;

            // 理論上不該是首字大寫，但實際一堆模型是首字大寫，AssetBundle遵照規範。
            // 第一輪Asset找不到時，把第一個Object當作主體，也讀取看看。
            if (null == assetObj)
            {
                string[] assetNames = assetBundle.GetAllAssetNames();
                // The fallback runs only when objectName is not one of the listed names and the
                // bundle holds at least one asset. The first name is cut to its file name, so
                // "assets/models/chair.prefab" is loaded as "chair".
                if (-1 == Array.IndexOf(assetNames, objectName) && assetNames.Length > 0)
                {
                    string firstName = Path.GetFileNameWithoutExtension(assetNames[0]);
                    Debug.Log("Try to load asset using first object name: " + firstName);
                    asyncLoad = assetBundle.LoadAssetAsync<GameObject>(firstName);
                    yield return asyncLoad;
                    assetObj = asyncLoad.asset as GameObject;
                }
            }
        }

        if (null == assetObj)
        {
            Debug.Log("Can not find object by name " + objectName);
            Debug.Log("Object names in assetbundle: ");
            foreach (var actName in assetBundle.GetAllAssetNames())
            {
                Debug.Log(actName);
            }

            // Unload(false) frees the bundle but leaves objects already loaded from it in memory.
            assetBundle.Unload(false);
            yield break;
        }

        if (dumpTextures)
        {
            var list = new List<Texture>();
            GetAllTexturesOfObject(assetObj, list);

            Debug.Log("Num Tetxures: " + list.Count);

            // Byte sizes are summed in an int, and the integer division below truncates: 1,572,864
            // bytes is logged as 1MB.
            int totalTextureSize = 0;

            foreach (var actTexture in list)
            {
                int size = ModelViewingDevice.GetTextureSizeInBytes(actTexture);
                totalTextureSize += size;

                Debug.Log(actTexture.name + " w=" + actTexture.width + " format=" + actTexture.graphicsFormat + " mipmaps=" + actTexture.mipmapCount + " size=" + size);
            }

            Debug.Log("totalTextureSize=" + (totalTextureSize / (1024 * 1024)) + "MB");
        }

        // The prefab is deactivated before Instantiate so the copy is created inactive and its
        // components are enabled only by go.SetActive(true). The source prefab is then switched
        // back on.
        assetObj.SetActive(false);

        var go = Instantiate(assetObj, Vector3.zero, Quaternion.identity);
        assetObj.SetActive(true);
        go.SetActive(true);

        assetBundle.Unload(false);
    }

    private void GetAllTexturesOfObject(GameObject obj, List<Texture> textureList)
    {
        // Includes the root's own renderers and those on active descendants.
        var renderers = obj.GetComponentsInChildren<Renderer>();
        foreach (var actRenderer in renderers)
        {
            if (null == actRenderer)
            {
                continue;
            }

            // One variable is reused for all three slots; each slot is read fresh from the
            // material before it is checked.
            Texture texture = null;
            var materials = actRenderer.sharedMaterials;

            // sharedMaterials reads the assigned materials without creating per-renderer copies.
            foreach (var actMat in materials)
            {
                // main texture
                if (actMat.HasProperty("_MainTex"))
                {
                    texture = actMat.GetTexture("_MainTex");
                    // List.Contains makes the check a linear search, so a texture used by several
                    // slots or materials is listed once.
                    if (null != texture &&
                        !textureList.Contains(texture))
                    {
                        textureList.Add(texture);
                    }
                }

                // normal map texture
                if (actMat.HasProperty("_BumpMap"))
                {
                    texture = actMat.GetTexture("_BumpMap");
                    if (null != texture &&
                        !textureList.Contains(texture))
                    {
                        textureList.Add(texture);
                    }
                }

                // mettalic = r, ao = g, smoothness = a
                if (actMat.HasProperty("_MetallicGlossMap"))
                {
                    texture = actMat.GetTexture("_MetallicGlossMap");
                    if (null != texture &&
                        !textureList.Contains(texture))
                    {
                        textureList.Add(texture);
                    }
                }
            }
        }
    }
}
