using UnityEngine;

namespace AssetBundleTool
{
    /// <summary>
    /// The result of loading one object from an asset bundle file.
    /// </summary>
    public class ABLoadCompleteStatus
    {
        /// <summary>
        /// Defaults describe a failed load with no object, zero faces and empty names.
        /// </summary>
        public bool isSuccess = false;
        public GameObject assetGameObjectObject = null;
        public uint faceCount = 0;
        public string assetBundleFileName = string.Empty;
        public string assetBundleMainObjectName = string.Empty;
        public string underFolder = string.Empty;
    }
}
