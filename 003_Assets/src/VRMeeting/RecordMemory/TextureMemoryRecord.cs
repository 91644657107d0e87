namespace VRMeeting.RecordMemory
{
    // Memory used by the texture of one content window, for the debug info panel.
    public class TextureMemoryRecord
    {
        public TextureInfo textureInfo { get; private set; }

        public TextureMemoryRecord(TextureInfo inTextureInfo)
        {
            textureInfo = inTextureInfo;
        }

        /// <summary>
        /// Replaces the whole info, so the size, title and owner all follow the new texture.
        /// </summary>
        public void UpdateMemoryUsage(TextureInfo inTextureInfo)
        {
            textureInfo = inTextureInfo;
        }

        public string GetTitle()
        {
            // A null info gives an empty title and 0 MB, so the panel still shows a row.
            if (null == textureInfo)
            {
                return string.Empty;
            }
            return textureInfo.contentType + ": " + textureInfo.fileName + " (" + textureInfo.ownerName + ")";
        }

        public float GetMemoryUsageMB()
        {
            if (null == textureInfo)
            {
                return 0f;
            }
            return textureInfo.GetMemoryUsageInBytes() / 1024f / 1024f;
        }
    }
}
