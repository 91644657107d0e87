/*
 * Carries a VFBResourceType with a maximum and a current usage percentage, all readonly.
 */
namespace VRMeeting.Events.VFBResourceCapacity
{
    public class VFBResourceCapacityUsageWarningEvent
    {
        public readonly VFBResourceType resourceType;
        public readonly int maxUsagePercentage;
        public readonly int currentUsagePercentage;

        /// <summary>
        /// Both percentages are stored as given; the constructor neither compares them nor bounds
        /// them to 0–100.
        /// </summary>
        public VFBResourceCapacityUsageWarningEvent(VFBResourceType resourceType, int maxUsagePercentage, int currentUsagePercentage)
        {
            this.resourceType = resourceType;
            this.maxUsagePercentage = maxUsagePercentage;
            this.currentUsagePercentage = currentUsagePercentage;
        }
    }
}
