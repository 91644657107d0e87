using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Back-off for re-initializing the caption service: 2, 4, 8 ... seconds, at most MAX_WAIT_TIME.
    /// </summary>
    public class CaptionRetryTimer
    {
        private const int BASE_WAIT_TIME = 2;
        private const int MAX_WAIT_TIME = 60;

        private uint retryTimes = 0;

        public void ResetRetryTimes()
        {
            retryTimes = 0;
        }

        public uint GetRetryTimes()
        {
            return retryTimes;
        }

        /// <summary>
        /// Wait time in seconds before the next retry; counts the retry.
        /// </summary>
        public int GetRetryWaitTime()
        {
            // The shift is capped at 5 (2 << 5 = 64, clamped to 60), so later retries stay at 60
            // and the shift never overflows.
            int shift = (int)Mathf.Min(retryTimes, 5);
            int waitTime = Mathf.Min(BASE_WAIT_TIME << shift, MAX_WAIT_TIME);
            // Counted after the wait is computed, so the first call returns 2.
            retryTimes++;
            return waitTime;
        }
    }
}
