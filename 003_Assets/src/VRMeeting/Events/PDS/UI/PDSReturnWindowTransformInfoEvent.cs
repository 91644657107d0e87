using UnityEngine;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> The transforms of the open windows. </summary>
    public class PDSReturnWindowTransformInfoEvent
    {
        /// <summary>
        /// The array is held by reference. Readonly does not stop its elements from being replaced.
        /// </summary>
        public readonly Transform[] windowsTransforms;

        public PDSReturnWindowTransformInfoEvent(Transform[] windowsTransforms)
        {
            this.windowsTransforms = windowsTransforms;
        }
    }
}
