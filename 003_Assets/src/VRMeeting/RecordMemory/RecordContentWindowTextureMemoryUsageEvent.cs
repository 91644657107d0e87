namespace VRMeeting.RecordMemory
{
    public class RecordContentWindowTextureMemoryUsageEvent
    {
        /// <summary>
        /// Together with textureInfo.textureId, this identifies the record to add or update.
        /// </summary>
        public readonly int windowGoId;
        public readonly TextureInfo textureInfo;

        public RecordContentWindowTextureMemoryUsageEvent(int inWindowGoId, TextureInfo inTextureInfo)
        {
            windowGoId = inWindowGoId;
            textureInfo = inTextureInfo;
        }
    }
}
