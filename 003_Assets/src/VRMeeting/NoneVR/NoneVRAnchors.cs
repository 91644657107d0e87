/*
 * Holds public Transform references set in the Inspector on one component; it has no behavior of
 * its own.
 */
using UnityEngine;

namespace VRMeeting.NoneVR
{
    public class NoneVRAnchors : MonoBehaviour
    {
        public Transform BigScreenCamTrans;
        public Transform GodCamTrans;
        public Transform WebCamTrans;
        public Transform BigScreenCamChildTrans;
        public Transform WebCamChildTrans;

        public Transform SpawnNoneVRCameraRigTrans;
        public Transform SpawnNoneVRPlayerListTrans;
    }
}
