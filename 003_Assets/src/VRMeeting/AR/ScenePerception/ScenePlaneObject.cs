using UnityEngine;

namespace VRMeeting.AR.ScenePerception
{
    /// <summary>
    /// Put on the collider object made for a scene plane (wall, desk ...) so that what touches it knows the plane's label.
    /// </summary>
    public class ScenePlaneObject : MonoBehaviour
    {
        /// <summary>
        /// Unknown until set. Both creators in ScenePlaneCreatorUtil set it right after adding the
        /// component.
        /// </summary>
        [SerializeField] private PlaneLabel objectPlaneLabel = PlaneLabel.Unknown;

        public PlaneLabel ObjectPlaneLabel
        {
            get { return objectPlaneLabel; }
            set { objectPlaneLabel = value; }
        }
    }
}
