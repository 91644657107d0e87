using UnityEngine;

namespace VRMeeting.Events.PDSBigScreen
{
    /// <summary> Shows the index of each big screen (when choosing where to cast). </summary>
    public class OpenBigScreenIndexPreviewEvent
    {
        /// <summary>
        /// The object that sent the event, stored as passed, without any checks.
        /// </summary>
        public readonly GameObject emitObject;

        public OpenBigScreenIndexPreviewEvent(GameObject emitObject)
        {
            this.emitObject = emitObject;
        }
    }
}
