using UnityEngine;

namespace CommonComponent.HandTracking
{
    /// <summary>
    /// The hand tracking system: the two tracked hands and their gesture and pinch input.
    /// With no hand tracking device, no hand is ever detected.
    /// </summary>
    public class HandTrackingSystem : MonoBehaviour
    {
        public enum HandTrackingActiveMode
        {
            /// <summary>
            /// Zero, so it is the default value of the enum.
            /// </summary>
            Disable = 0,
            Auto,
            AlwaysEnable,
        }

        /// <summary> Mode groups. </summary>
        public static class HandTrackingSystemActiveMode
        {
            /// <summary> Hand tracking not supported or turned off. </summary>
            public const HandTrackingActiveMode None = HandTrackingActiveMode.Disable;
        }

        /// <summary> Whether hand tracking is used: off, when hands are seen, or always. </summary>
        public static HandTrackingActiveMode ActiveMode { get; set; } = HandTrackingActiveMode.Auto;

        static HandTrackingSystem handTrackingSystem;

        public static HandTrackingSystem instance
        {
            get
            {
                if (!handTrackingSystem)
                {
                    // Reuses a component already in the scene before creating a new GameObject.
                    handTrackingSystem = FindObjectOfType(typeof(HandTrackingSystem)) as HandTrackingSystem;
                    if (!handTrackingSystem)
                    {
                        handTrackingSystem = new GameObject("HandTrackingSystem").AddComponent<HandTrackingSystem>();
                    }
                    // Awake normally runs Setup already, even inside AddComponent; Setup returns
                    // early when managers exist, so calling it twice is harmless.
                    handTrackingSystem.Setup();
                }
                return handTrackingSystem;
            }
        }

        IHandTrackingHandManager leftHandManager;
        IHandTrackingHandManager rightHandManager;
        readonly HandTrackingInput input = new HandTrackingInput();
        GameObject handModelObj;

        public IHandTrackingHandManager LeftHandManager => leftHandManager;
        public IHandTrackingHandManager RightHandManager => rightHandManager;
        public HandTrackingInput Input => input;

        /// <summary> Whether a hand is detected (and hand tracking is not turned off). </summary>
        public bool IsDetectedHandTracking
        {
            get
            {
                // A null leftHandManager means Setup has not run; both managers are always set
                // together.
                if (ActiveMode == HandTrackingActiveMode.Disable || leftHandManager == null)
                {
                    return false;
                }
                return leftHandManager.IsHandDetected || rightHandManager.IsHandDetected;
            }
        }

        public GameObject GetHandModelObj()
        {
            return handModelObj;
        }

        void Awake()
        {
            // Keeps only one instance: a later copy destroys its whole GameObject, not just this
            // component.
            if (handTrackingSystem && handTrackingSystem != this)
            {
                Destroy(gameObject);
                return;
            }
            handTrackingSystem = this;
            Setup();
        }

        void Setup()
        {
            if (leftHandManager != null)
            {
                return;
            }
            // Must exist before CreateHandManager, which parents each manager under it.
            handModelObj = new GameObject("HandModels");
            // worldPositionStays false keeps the child at the parent's origin instead of keeping
            // its world pose.
            handModelObj.transform.SetParent(transform, false);
            leftHandManager = CreateHandManager(Hand.LEFT);
            rightHandManager = CreateHandManager(Hand.RIGHT);
        }

        IHandTrackingHandManager CreateHandManager(Hand hand)
        {
            GameObject handManagerObj = new GameObject(hand == Hand.LEFT ? "LeftHandManager" : "RightHandManager");
            handManagerObj.transform.SetParent(handModelObj.transform, false);
            HandTrackingHandManager manager = handManagerObj.AddComponent<HandTrackingHandManager>();
            manager.handId = hand;
            return manager;
        }

        void LateUpdate()
        {
            // LateUpdate runs after every Update, so EndFrame comes once per frame after all input
            // reads.
            input.EndFrame();
        }
    }
}
