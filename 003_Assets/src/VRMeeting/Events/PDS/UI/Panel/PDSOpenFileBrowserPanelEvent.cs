using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.PDS.UI.Panel
{
    /// <summary> Asks the window stack to open or close the file browser panel, optionally at a given place. </summary>
    public class PDSOpenFileBrowserPanelEvent
    {
        public readonly Hand OpenHand;
        public readonly GameObject RefGameObject;
        /// <summary>
        /// Null, the default, means no position was given.
        /// </summary>
        public readonly Vector3? SpecificPosition;
        /// <summary>
        /// Euler angles in degrees, as Unity uses them. Null means no rotation was given.
        /// </summary>
        public readonly Vector3? SpecificEuler;

        /// <summary>
        /// Both optional values default to null, so a caller can pass only a hand and an object.
        /// </summary>
        public PDSOpenFileBrowserPanelEvent(Hand openHand, GameObject refGameObject, Vector3? specificPosition = null, Vector3? specificEuler = null)
        {
            this.OpenHand = openHand;
            this.RefGameObject = refGameObject;
            this.SpecificPosition = specificPosition;
            this.SpecificEuler = specificEuler;
        }
    }
}
