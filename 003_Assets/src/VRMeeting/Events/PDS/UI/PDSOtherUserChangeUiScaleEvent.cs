using UnityEngine;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Another user changed the scale of a published window. </summary>
    public class PDSOtherUserChangeUiScaleEvent
    {
        public readonly string guid;
        /// <summary>
        /// World scale, which includes the scale of every parent.
        /// </summary>
        public readonly Vector3 lossyScale;
        /// <summary>
        /// Scale relative to the parent. With a parent at 2 and a local scale of 0.5, the lossy
        /// scale is 1.
        /// </summary>
        public readonly Vector3 localScale;

        public PDSOtherUserChangeUiScaleEvent(string guid, Vector3 lossyScale, Vector3 localScale)
        {
            this.guid = guid;
            this.lossyScale = lossyScale;
            this.localScale = localScale;
        }
    }
}
