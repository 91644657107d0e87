using System.Collections.Generic;

namespace VRMeeting.RecordMemory
{
    public class ReceiveContentWindowTextureMemoryUsageListEvent
    {
        /// <summary>
        /// The list is stored as given, not copied. readonly only stops the field being reassigned.
        /// </summary>
        public readonly List<TextureMemoryRecord> textureMemoryRecordList;

        public ReceiveContentWindowTextureMemoryUsageListEvent(List<TextureMemoryRecord> inTextureMemoryRecordList)
        {
            textureMemoryRecordList = inTextureMemoryRecordList;
        }
    }
}
