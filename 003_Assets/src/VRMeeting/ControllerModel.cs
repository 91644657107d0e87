using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting
{
    /// <summary>
    /// The app's own model of a controller, put on the platform's controller object. It shows one look per
    /// mode (the tool the hand holds), highlights buttons for hints and shows the battery level.
    /// </summary>
    public class ControllerModel : MonoBehaviour
    {
        /// <summary> What the model shows. Later modes win when several are on (see VRMeetingControllerModelManager). </summary>
        public enum Mode
        {
            Default = 0,
            Note,
            LaserPen,
            DrawingPen,
            DrawingEraser,
            CameraTool,
            Emoji,
            Hidden,
        }

        /// <summary>
        /// Enum.GetValues gives the values sorted by number, which here is declaration order.
        /// </summary>
        public static readonly Mode[] modeArray = (Mode[])Enum.GetValues(typeof(Mode));

        [Serializable]
        public class ModeObject
        {
            public Mode mode = Mode.Default;
            public GameObject root;
        }

        [Serializable]
        public class ButtonHighlight
        {
            public ButtonId buttonId;
            public GameObject highlight;
        }

        [Serializable]
        public class BoolEvent : UnityEvent<bool>
        {
        }

        /// <summary> The root of the model's meshes (for layers). </summary>
        public Transform modelRoot;
        public ControllerModelEmojiIconSelector emojiIconSelector;
        public bool onlyShowInDominantHand = false;

        [SerializeField] private List<ModeObject> modeObjects = new List<ModeObject>();
        [SerializeField] private List<ButtonHighlight> buttonHighlights = new List<ButtonHighlight>();
        [SerializeField] private GameObject batteryLowIndicator = null;
        [SerializeField] private float batteryLowLevel = 0.2f;

        [NonSerialized] public bool isRight;
        [NonSerialized] public GameObject controllerObj;

        /// <summary> Raised with isRight once the model is set up, and when it is destroyed. </summary>
        public BoolEvent onStartComplete = new BoolEvent();
        public BoolEvent onDestroy = new BoolEvent();

        private Mode currentMode = Mode.Default;
        private bool isDominantHandValue = true;
        private bool detectedHandTrackingValue;
        private float batteryLevelValue = 1f;
        private Vector3 initLocalPosition = Vector3.zero;
        private Quaternion initLocalRotation = Quaternion.identity;

        public Mode mode
        {
            get { return currentMode; }
            set
            {
                currentMode = value;
                UpdateVisual();
            }
        }

        public bool isDominantHand
        {
            get { return isDominantHandValue; }
            set
            {
                isDominantHandValue = value;
                UpdateVisual();
            }
        }

        /// <summary> While a tracked hand is seen the controller model is not shown. </summary>
        public bool detectedHandTracking
        {
            get { return detectedHandTrackingValue; }
            set
            {
                detectedHandTrackingValue = value;
                UpdateVisual();
            }
        }

        public float batteryLevel
        {
            get { return batteryLevelValue; }
            set
            {
                batteryLevelValue = value;
                if (batteryLowIndicator != null)
                {
                    // Shown at or below batteryLowLevel: with the default 0.2, a level of 0.2
                    // shows it and 0.21 hides it.
                    batteryLowIndicator.SetActive(batteryLevelValue <= batteryLowLevel);
                }
            }
        }

        private void Awake()
        {
            // Falls back to this object so users of modelRoot never get null.
            if (modelRoot == null)
            {
                modelRoot = transform;
            }
        }

        private void Start()
        {
            // Reapplies the pose stored by SetInitPosAndRot; without that call it is zero position
            // and identity rotation.
            transform.localPosition = initLocalPosition;
            transform.localRotation = initLocalRotation;
            // Applies the mode and hand flags set before Start, so listeners get isRight only
            // after the model shows the right look.
            UpdateVisual();
            onStartComplete.Invoke(isRight);
        }

        private void OnDestroy()
        {
            onDestroy.Invoke(isRight);
        }

        /// <summary> The model's pose on the controller object for this headset. </summary>
        public void SetInitPosAndRot(Vector3 localPosition, Quaternion localRotation)
        {
            // Stored so Start and SetControllerPos(Vector3.zero) can return to this pose.
            initLocalPosition = localPosition;
            initLocalRotation = localRotation;
            transform.localPosition = localPosition;
            transform.localRotation = localRotation;
        }

        /// <summary> Holds the model at a world position (a whiteboard keeps the touching pen on it); zero puts it back on its controller. </summary>
        public void SetControllerPos(Vector3 position)
        {
            // Zero is the signal to go back, so the world origin itself cannot be held; only the
            // local position is restored, rotation is never touched here.
            if (position == Vector3.zero)
            {
                transform.localPosition = initLocalPosition;
                return;
            }
            transform.position = position;
        }

        public void SetButtonHighlightVisible(ButtonId buttonId, bool visible)
        {
            foreach (ButtonHighlight buttonHighlight in buttonHighlights)
            {
                // Several entries may share a buttonId and all of them are switched; null entries
                // and missing highlights are skipped.
                if (buttonHighlight != null && buttonHighlight.buttonId == buttonId && buttonHighlight.highlight != null)
                {
                    buttonHighlight.highlight.SetActive(visible);
                }
            }
        }

        private void UpdateVisual()
        {
            // Hidden mode, a tracked hand, or a non-dominant hand when only the dominant one may
            // show each turn off every mode object.
            bool hidden = currentMode == Mode.Hidden || detectedHandTrackingValue || (onlyShowInDominantHand && !isDominantHandValue);
            foreach (ModeObject modeObject in modeObjects)
            {
                if (modeObject != null && modeObject.root != null)
                {
                    // Only roots whose mode equals currentMode stay on; a mode with no entry shows
                    // nothing.
                    modeObject.root.SetActive(!hidden && modeObject.mode == currentMode);
                }
            }
        }
    }
}
