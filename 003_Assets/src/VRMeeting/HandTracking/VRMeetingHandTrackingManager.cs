using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.HandTracking
{
    /// <summary> The app's hand tracking: the gesture checkers that run commands, and the pinch indicator. </summary>
    public class VRMeetingHandTrackingManager : MonoBehaviour
    {
        /// <summary>
        /// Cached on first lookup. Unity's null test also treats a destroyed manager as missing, so
        /// the next access searches the scene again.
        /// </summary>
        static VRMeetingHandTrackingManager handTrackingManager;

        public static VRMeetingHandTrackingManager instance
        {
            get
            {
                if (!handTrackingManager)
                {
                    handTrackingManager = FindObjectOfType(typeof(VRMeetingHandTrackingManager)) as VRMeetingHandTrackingManager;
                    // With no manager in the scene, the error is logged and null is returned, so
                    // callers must handle null.
                    if (!handTrackingManager)
                    {
                        Debug.LogError("There need to be one active VRMeetingHandTrackingManager script on a GameObject in your scene.");
                    }
                }
                return handTrackingManager;
            }
        }

        readonly List<GestureChecker> gestureCheckers = new List<GestureChecker>();
        VRMeetingHandTrackingPinchIndicator pinchIndicator;

        public VRMeetingHandTrackingPinchIndicator PinchIndicator
        {
            get
            {
                if (pinchIndicator == null)
                {
                    // A child indicator is used first. Without one, it is added to this object.
                    pinchIndicator = GetComponentInChildren<VRMeetingHandTrackingPinchIndicator>();
                    if (pinchIndicator == null)
                    {
                        pinchIndicator = gameObject.AddComponent<VRMeetingHandTrackingPinchIndicator>();
                    }
                }
                return pinchIndicator;
            }
        }

        public void RegisterGestureChecker(GestureChecker checker)
        {
            // Null and duplicate checkers are ignored, so each checker runs at most once per
            // frame.
            if (checker != null && !gestureCheckers.Contains(checker))
            {
                gestureCheckers.Add(checker);
            }
        }

        public void UnregisterGestureChecker(GestureChecker checker)
        {
            // Stop is called only for a checker that was registered, so unregistering twice stops
            // it once.
            if (checker != null && gestureCheckers.Remove(checker))
            {
                checker.Stop();
            }
        }

        void Update()
        {
            // Iterates a snapshot, so a checker may register or unregister checkers inside Check
            // without breaking the loop.
            foreach (GestureChecker checker in gestureCheckers.ToArray())
            {
                checker.Check();
            }
        }
    }
}
