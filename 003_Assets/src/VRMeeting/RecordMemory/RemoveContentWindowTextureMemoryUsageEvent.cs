namespace VRMeeting.RecordMemory
{
    public class RemoveContentWindowTextureMemoryUsageEvent
    {
        public readonly int windowGoId;
        /// <summary>
        /// Together with windowGoId, this selects the record to drop.
        /// </summary>
        public readonly int textureID;

        public RemoveContentWindowTextureMemoryUsageEvent(int inWindowGoId, int inTextureID)
        {
            windowGoId = inWindowGoId;
            textureID = inTextureID;
        }
    }
}
