// Stand-in for the Vive Hand Tracking SDK (ViveHandTracking): no hand tracking device in process, so no hand is detected.
using UnityEngine;

namespace ViveHandTracking
{
    public class PinchInfo
    {
        public float pinchLevel;
        public bool isPinching;
        public Vector3 pinchStart;
        public Vector3 pinchDirection;
    }

    public class GestureResult
    {
        public bool isLeft;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3[] points = new Vector3[21];
        public PinchInfo pinch = new PinchInfo();
    }

    public class GestureProvider : MonoBehaviour
    {
        /// <summary>The detected left hand, or null when none is detected.</summary>
        public static GestureResult LeftHand { get; internal set; }
        /// <summary>The detected right hand, or null when none is detected.</summary>
        public static GestureResult RightHand { get; internal set; }
        /// <summary>
        /// Always false here, unlike the SDK in skeleton mode.
        /// </summary>
        public static bool HaveSkeleton => false;
    }
}
