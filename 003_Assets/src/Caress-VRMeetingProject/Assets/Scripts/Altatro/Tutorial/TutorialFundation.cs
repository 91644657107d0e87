using UnityEngine;

namespace VRMeeting.Altatro.Tutorial
{
    // Base of the survival guide devices: the guide's progress, shared with the rest of the app.
    public class TutorialFundation : MonoBehaviour
    {
        public enum ControllerType
        {
            UnKnow,
            HandTracking,
            Thumbstick,
            Trackpad,
            PAC
        }

        public static bool isWaitingSurvivalGuideStart = false;
        public static bool isSurvivalGuideStart = false;
        public static bool isSurvivalGuidePassed = false;
        public static bool isStartHandTrackingTutorial = false;
        public static bool isPlayerTeleportingReset = false;
        public static bool isPlayerInDressingRoom = false;
        public static float tutorualPanelHeight = 0f;

        protected bool isControllerPules = true;
        protected bool isSystemInputMenuOpen = false;
        protected bool isRotation = false;

        public static bool IsSurvivalGuideStart
        {
            get { return isSurvivalGuideStart; }
        }

        public static bool IsStartHandTrackingTutorial
        {
            get { return isStartHandTrackingTutorial; }
        }

        public static bool IsPlayerTeleportingReset
        {
            get { return isPlayerTeleportingReset; }
        }

        public static bool IsPlayerInDressingRoom
        {
            get { return isPlayerInDressingRoom; }
        }

        // Passed, or not running at all (never started or left).
        public static bool IsSurvivalGuidePassedOrSkipped
        {
            get { return isSurvivalGuidePassed || (!isSurvivalGuideStart && !isWaitingSurvivalGuideStart); }
        }

        // No teleport or turn while the guide is about to start or moves the player back.
        public static bool IsLockTeleportTurn
        {
            get { return isWaitingSurvivalGuideStart || isPlayerTeleportingReset; }
        }

        // The sync menu stays closed until the guide has started.
        public static bool IsLockSyncMenu
        {
            get { return isWaitingSurvivalGuideStart; }
        }
    }
}
