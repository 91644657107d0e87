/*
 * Test harness driven from the Inspector. Ticking isStart builds a path from the chosen storage
 * root, the sub folder and the file name. It then asks the AssetBundleHelper on the same object to
 * load gameObjectName and delete the file afterwards. On success the object is instantiated at
 * spawnPos with no rotation; a failure is only logged.
 */
using UnityEngine;

namespace AssetBundleTool.Example
{
    [RequireComponent(typeof(AssetBundleHelper))]
    public class AssetBundleLoadExample : MonoBehaviour
    {
        [SerializeField]
        private bool isStart;

        [SerializeField]
        private ApplicationStoragePath appStoragePath;

        [SerializeField]
        private string subFolderName = "temp";

        [SerializeField]
        private string fileName = "assetBundle";

        [SerializeField]
        private string gameObjectName = "assetObject";

        [SerializeField]
        private Vector3 spawnPos = Vector3.zero;

        private AssetBundleHelper helper;

        void Start()
        {
            helper = GetComponent<AssetBundleHelper>();
        }

        void Update()
        {
            if (isStart)
            {
                // The flag is cleared at once, so one tick triggers one load rather than one per
                // frame.
                isStart = false;
                // With persistentDataPath as root this gives "<root>/temp/assetBundle". An enum
                // value with no case yields an empty root and the relative path
                // "temp/assetBundle".
                var filePath = System.IO.Path.Combine(System.IO.Path.Combine(GetStoragePath(appStoragePath), subFolderName), fileName);
                helper.LoadBundle(filePath, "", gameObjectName, true, LoadComplete);
            }
        }

        string GetStoragePath(ApplicationStoragePath appStoragePath)
        {
            switch (appStoragePath)
            {
                case ApplicationStoragePath.DataPath:
                {
                    return Application.dataPath;
                }
                case ApplicationStoragePath.PersistencePath:
                {
                    return Application.persistentDataPath;
                }
                default:
                {
                    return string.Empty;
                }
            }
        }

        void LoadComplete(ABLoadCompleteStatus status)
        {
            if (!status.isSuccess)
            {
                Debug.Log("[AssetBundleLoadExample::LoadComplete] load fail");
                return;
            }

            Instantiate(status.assetGameObjectObject, spawnPos, Quaternion.identity);
        }
    }
}
