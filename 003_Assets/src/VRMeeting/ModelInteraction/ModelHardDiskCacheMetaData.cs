/*
 * Immutable record of a cached model file's last write time stamp and whether its download
 * finished; only the constructor sets either value.
 */
using UnityEngine;

namespace VRMeeting.ModelInteraction
{
    public class ModelHardDiskCacheMetaData
    {

        public readonly long LastWriteTimeStamp;


        public readonly bool isDownloadComplete;

        public ModelHardDiskCacheMetaData(long lastWriteTimeStamp, bool isDownloadComplete)
        {
            LastWriteTimeStamp = lastWriteTimeStamp;
            this.isDownloadComplete = isDownloadComplete;
        }
    }
}
