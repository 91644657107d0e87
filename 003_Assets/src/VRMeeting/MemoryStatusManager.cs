using System;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Tells how much memory is left for the app, so that big contents (3D models) can be refused or the pools emptied in time.
    /// </summary>
    public class MemoryStatusManager
    {
        // below this the app counts as low on memory
        private const int LowMemoryThresholdInMB = 256;
        /// <summary>
        /// 1,048,576 bytes. It is a long, so a size multiplied by it can't overflow int.
        /// </summary>
        private const long BytesPerMB = 1024 * 1024;

        private static MemoryStatusManager instance;

        public static MemoryStatusManager Instance
        {
            get
            {
                // Created on first use and kept for the app's life.
                if (instance == null)
                {
                    instance = new MemoryStatusManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Memory still free for the app, in MB.
        /// </summary>
        public long AvailSystemMemorySize
        {
            // Whole MB, rounded down: 268,435,455 bytes gives 255 MB, which is already low.
            get { return AvailableBytes() / BytesPerMB; }
        }

        public bool IsAppLowMemory
        {
            get { return AvailSystemMemorySize < LowMemoryThresholdInMB; }
        }

        /// <summary>
        /// Whether taking another inSizeInBytes would leave the app low on memory.
        /// </summary>
        public bool IsAlmostOutOfMemory(long inSizeInBytes)
        {
            // left may go negative. The division truncates toward zero, so anything under 256 MB
            // counts. E.g. 600 MB free minus 400 MB asked leaves 200: almost out.
            long left = AvailableBytes() - inSizeInBytes;
            bool almostOut = left / BytesPerMB < LowMemoryThresholdInMB;
            if (almostOut)
            {
                Debug.Log("[MemoryStatusManager][IsAlmostOutOfMemory] need " + (inSizeInBytes / BytesPerMB) + " MB, left " + (left / BytesPerMB) + " MB");
            }
            return almostOut;
        }

        private static long AvailableBytes()
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            long total = info.TotalAvailableMemoryBytes;
            if (total <= 0)
            {
                // Fallback when the GC reports no limit; systemMemorySize is in MB.
                total = SystemInfo.systemMemorySize * BytesPerMB;
            }
            // Never negative. E.g. 4096 MB total with 3900 MB in use gives 196 MB.
            return Math.Max(0L, total - info.MemoryLoadBytes);
        }
    }
}
