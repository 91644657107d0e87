namespace VRMeeting.Altatro.VFB.DB
{
    // Where the resource usage logs of the org are sent.
    public class ResourceUsageDataLogService
    {
        public enum ResourceUsageServerConfig
        {
            /// <summary>
            /// none is 0, so an unset config reads as none.
            /// </summary>
            none,
            stg_global,
            prd_global,
            prd_trial_global,
            stg_china,
            prd_china,
            prd_trial_china
        }
    }
}
