using System;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Reads the memory state of the device, in MB.
    /// </summary>
    public static class MemInfoUtil
    {
        private const long BytesPerMB = 1024 * 1024;
        // below this the device counts as low on memory
        private const long LowMemoryThresholdInMB = 256;

        public class MemoryInfoReport
        {
            public readonly long availMemInMB;
            public readonly long totalMemInMB;
            public readonly long thresholdInMB;

            public MemoryInfoReport(long inAvailMemInMB, long inTotalMemInMB, long inThresholdInMB)
            {
                availMemInMB = inAvailMemInMB;
                totalMemInMB = inTotalMemInMB;
                thresholdInMB = inThresholdInMB;
            }

            public bool IsLowMemory
            {
                get { return availMemInMB < thresholdInMB; }
            }
        }

        public static MemoryInfoReport GetMemoryInfoReport()
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            long total = info.TotalAvailableMemoryBytes;
            if (total <= 0)
            {
                total = (long)SystemInfo.systemMemorySize * BytesPerMB;
            }
            long avail = Math.Max(0L, total - info.MemoryLoadBytes);
            return new MemoryInfoReport(avail / BytesPerMB, total / BytesPerMB, LowMemoryThresholdInMB);
        }
    }
}
