using UnityEngine;

namespace VRMeeting.Events.PDSBigScreen
{
    /// <summary> Hides the index of each big screen. </summary>
    public class CloseBigScreenIndexPreviewEvent
    {
        /// <summary>
        /// The object that sent the event, stored as passed, without checks.
        /// </summary>
        public readonly GameObject emitObject;

        public CloseBigScreenIndexPreviewEvent(GameObject emitObject)
        {
            this.emitObject = emitObject;
        }
    }
}
