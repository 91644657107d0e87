using System;

namespace VRMeeting.sceneAssetBundle
{
    // One scene asset bundle in the asset info list of a build: its name, hash, crc, size and the scenes it holds.
    [Serializable]
    public class BundleData
    {
        public string AssetBundleName;
        public string Hash;
        public string Crc;
        public string Size;
        /// <summary>
        /// The download handler reads only SceneName[0]; later entries are ignored.
        /// </summary>
        public string[] SceneName;
    }
}
