using System.Collections.Generic;

namespace VRMeeting.RecordMemory
{
    public class ReceiveModelMemoryUsageListEvent
    {
        /// <summary>
        /// The list is stored as given, not copied. readonly only stops the field being reassigned.
        /// </summary>
        public readonly List<ModelMemoryUsageEstimator> modelMemoryUsageEstimatorList;

        public ReceiveModelMemoryUsageListEvent(List<ModelMemoryUsageEstimator> inModelMemoryUsageEstimatorList)
        {
            modelMemoryUsageEstimatorList = inModelMemoryUsageEstimatorList;
        }
    }
}
