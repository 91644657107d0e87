/*
 * Loads a GameObject from an AssetBundle file on disk and reports the outcome through one
 * ABLoadCompleteStatus callback. LoadBundle only starts a coroutine, which runs at once up to its
 * first yield, so a missing file is reported before LoadBundle returns. The coroutine checks that
 * the file exists and tries the bundle load up to three times. It then loads the named asset,
 * falling back to the bundle's first asset. Each exit path calls the callback exactly once, and a
 * successful status carries the object, its triangle count from GetFaceCount and the naming
 * fields.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace AssetBundleTool
{
    public class AssetBundleHelper : MonoBehaviour
    {
        public void LoadBundle(string filepath, string underFolder, string objectName, bool deleteWhenSucceed, System.Action<ABLoadCompleteStatus> completeCallback)
        {
            StartCoroutine(LoadCorutine(filepath, underFolder, objectName, deleteWhenSucceed, completeCallback));
        }

        IEnumerator LoadCorutine(string filepath, string underFolder, string objectName, bool deleteWhenSucceed, System.Action<ABLoadCompleteStatus> completeCallback)
        {
            ABLoadCompleteStatus status = new ABLoadCompleteStatus();

            if (!File.Exists(filepath))
            {
                status.isSuccess = false;
                completeCallback(status);
                Debug.Log("[AssetBundleHelper::LoadCorutine] file is not exist, abort...: " + filepath);
                yield break;
            }

            // Allows up to three load attempts: each failure decrements the counter and waits 0.05
            // s, so three failures log 2, 1 and 0, then leave the loop with bundle still null.
            int tryTimes = 3;
            AssetBundle bundle = null;
            do
            {
                var request = AssetBundle.LoadFromFileAsync(filepath);
                yield return request;

                // A null request ends the load at once with no retry, and it deletes the file
                // whether or not deleteWhenSucceed was set.
                if (request == null)
                {
                    if (File.Exists(filepath))
                    {
                        File.Delete(filepath);
                    }

                    status.isSuccess = false;
                    completeCallback(status);
                    Debug.Log("[AssetBundleHelper::LoadCorutine] request is not exist, abort...: " + filepath);
                    yield break;
                }

                bundle = request.assetBundle;

                if (null != bundle)
                {
                    break;
                }

                Debug.Log("[AssetBundleHelper::LoadCorutine] retry LoadFromFileAsync... " + (--tryTimes).ToString());
                yield return new WaitForSeconds(0.05f);
            }
            while (tryTimes > 0);

            // This runs before the null check below, so with deleteWhenSucceed set the file is
            // removed even when all three attempts failed.
            if (deleteWhenSucceed && File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            if (bundle == null)
            {
                status.isSuccess = false;
                completeCallback(status);
                Debug.Log("[AssetBundleHelper::LoadCorutine] AssetBundle Load fail");
                yield break;
            }

            var loadRequest = bundle.LoadAssetAsync<GameObject>(objectName);
            yield return loadRequest;
            var obj = loadRequest.asset as GameObject;

            // The fallback runs only when objectName is not among the bundle's asset names and the
            // bundle holds at least one asset. The first name is cut to its file name without
            // extension, e.g. "assets/props/chair.prefab" becomes "chair".
            if (obj == null)
            {
                var prefabNames = bundle.GetAllAssetNames();
                if (-1 == System.Array.IndexOf(prefabNames, objectName) && 0 != prefabNames.Length)
                {
                    var firstObjectName = Path.GetFileNameWithoutExtension(prefabNames[0]);
                    Debug.Log("[AssetBundleHelper::LoadCorutine] try to load asset using first object name: " + firstObjectName);
                    loadRequest = bundle.LoadAssetAsync<GameObject>(firstObjectName);
                    yield return loadRequest;
                    obj = loadRequest.asset as GameObject;
                }
            }

            if (obj == null)
            {
                status.isSuccess = false;
                completeCallback(status);
                // Unload(false) frees the bundle but keeps assets already loaded from it.
                bundle.Unload(false);
                Debug.Log("[AssetBundleHelper::LoadCorutine] AssetBundle object is null");
                yield break;
            }

            status.isSuccess = true;
            status.assetGameObjectObject = obj;
            status.faceCount = GetFaceCount(obj);
            status.assetBundleFileName = Path.GetFileName(filepath);
            // This reports the requested name even when the fallback loaded a different asset.
            status.assetBundleMainObjectName = objectName;
            status.underFolder = underFolder;
            completeCallback(status);
            // The callback runs before unloading, and unloading with false keeps obj valid for the
            // caller.
            bundle.Unload(false);
        }

        /// <summary>
        /// Sums index count divided by three over every MeshFilter and SkinnedMeshRenderer on obj
        /// and its active children. A component without a shared mesh adds nothing, and a mesh with
        /// 36 indices adds 12.
        /// </summary>
        uint GetFaceCount(GameObject obj)
        {
            uint faceCount = 0;
            var meshFilters = obj.GetComponentsInChildren<MeshFilter>();
            foreach (var meshFilter in meshFilters)
            {
                if (null != meshFilter.sharedMesh)
                {
                    faceCount += (uint)(meshFilter.sharedMesh.triangles.Length / 3);
                }
            }

            var skinnedMeshRenderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var renderer in skinnedMeshRenderers)
            {
                if (null != renderer.sharedMesh)
                {
                    faceCount += (uint)(renderer.sharedMesh.triangles.Length / 3);
                }
            }

            return faceCount;
        }
    }
}
