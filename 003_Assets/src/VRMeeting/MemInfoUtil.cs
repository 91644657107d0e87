namespace VRMeeting
{
    /// <summary>
    /// The memory state of the device, in MB.
    /// </summary>
    public static class MemInfoUtil
    {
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
                // Strictly below: an available size equal to the threshold is not low, e.g. 256
                // against 256.
                get { return availMemInMB < thresholdInMB; }
            }
        }
    }
}
