using System;

namespace VRMeeting
{
    // Where the audio components of one audio source type are loaded from (a Resources path or an asset bundle),
    // and whether there is one prefab per language (the language code is added to the name).
    [Serializable]
    public class AudioObjectInfo
    {
        /// <summary>
        /// Unity serializes these public fields, so renaming one drops values already saved under
        /// the old name.
        /// </summary>
        public AudioSourceType sourceType;
        public bool localized;
        public string audioComponentsResourcePath;
        public string audioComponentAssetBundlePath;
        public string audioComponentAssetPrefabName;
    }
}
