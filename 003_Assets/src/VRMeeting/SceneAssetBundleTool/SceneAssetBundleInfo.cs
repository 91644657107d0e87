namespace VRMeeting.SceneAssetBundleTool
{
    // The scene asset bundles of the current asset version, one entry per bundle (same index in every array):
    // its download url, name, hash, crc, size and the scene it holds. The bundle that holds no scene is the
    // common resources bundle.
    public class SceneAssetBundleInfo
    {
        public string[] url;
        public string[] assetName;
        public string[] assetHash;
        public string[] assetCrc;
        public string[] assetSize;
        public string[] sceneName;

        // The name of the common resources bundle.
        public string commonResName
        {
            get
            {
                if (assetName != null && sceneName != null)
                {
                    // This stops at the shorter array. The first entry with an empty scene name is
                    // the one returned, and the result is empty when there is none.
                    for (int i = 0; i < assetName.Length && i < sceneName.Length; i++)
                    {
                        if (string.IsNullOrEmpty(sceneName[i]))
                        {
                            return assetName[i];
                        }
                    }
                }
                return string.Empty;
            }
        }

        // The index of the bundle with the name, or of the bundle that holds the scene of the name.
        private int IndexOf(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return -1;
            }
            if (assetName != null)
            {
                for (int i = 0; i < assetName.Length; i++)
                {
                    if (assetName[i] == name)
                    {
                        return i;
                    }
                }
            }
            if (sceneName != null)
            {
                for (int i = 0; i < sceneName.Length; i++)
                {
                    if (sceneName[i] == name)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// This needs an exact match, and the first match wins. A null table or empty url gives -1.
        /// </summary>
        private int IndexOfUrl(string inUrl)
        {
            if (url != null && !string.IsNullOrEmpty(inUrl))
            {
                for (int i = 0; i < url.Length; i++)
                {
                    if (url[i] == inUrl)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// An index of -1, or one past a shorter array, gives an empty string, so the getters never
        /// throw on unknown names.
        /// </summary>
        private static string At(string[] values, int index)
        {
            return (values != null && index >= 0 && index < values.Length) ? values[index] : string.Empty;
        }

        public string GetURL(string name)
        {
            return At(url, IndexOf(name));
        }

        public string GetHash(string name)
        {
            return At(assetHash, IndexOf(name));
        }

        public string GetCrc(string name)
        {
            return At(assetCrc, IndexOf(name));
        }

        // The size of the bundle in bytes (0 when unknown).
        public float GetSize(string name)
        {
            float size;
            // Invariant culture makes "1.5" parse the same on every device locale. Missing or
            // unparsable sizes give 0.
            return float.TryParse(At(assetSize, IndexOf(name)), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out size) ? size : 0f;
        }

        public string GetAssetName(string inUrl)
        {
            return At(assetName, IndexOfUrl(inUrl));
        }

        public string GetSceneName(string inUrl)
        {
            return At(sceneName, IndexOfUrl(inUrl));
        }
    }
}
