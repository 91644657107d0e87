using System.Collections.Generic;
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using VRMeeting.Emoji;

namespace VRMeeting.HandTracking
{
    /// <summary>
    /// The indicator at the pinch point of a tracked hand that shows what pinching does now
    /// (take a picture, send an emoji, a laser pen, a note), with its colors.
    /// </summary>
    public class VRMeetingHandTrackingPinchIndicator : MonoBehaviour
    {
        public enum PinchIndicatorType
        {
            None = 0,
            CameraTool,
            Emoji,
            LaserPen,
            Note,
        }

        class HandIndicator
        {
            public PinchIndicatorType type = PinchIndicatorType.None;
            public Color normalColor = Color.white;
            public Color pinchColor = Color.white;
            public EmojiType emoji;
            public GameObject obj;
        }

        /// <summary>
        /// Only the two hands have entries, so any other Hand value throws KeyNotFoundException.
        /// </summary>
        readonly Dictionary<Hand, HandIndicator> indicators = new Dictionary<Hand, HandIndicator>()
        {
            { Hand.LEFT, new HandIndicator() },
            { Hand.RIGHT, new HandIndicator() },
        };

        public PinchIndicatorType GetIndicatorType(Hand hand)
        {
            return indicators[hand].type;
        }

        /// <summary> Shows the indicator of a type at the hand, or hides it if that type is shown. </summary>
        public void SetIndicatorType(PinchIndicatorType type, Hand hand, bool show)
        {
            // Hiding clears the hand only when the given type is the one shown. This way a tool
            // turning off cannot hide another tool's indicator.
            HandIndicator indicator = indicators[hand];
            if (show)
            {
                indicator.type = type;
                if (indicator.obj == null)
                {
                    // Created once per hand and then reused. It is parented without keeping world
                    // position, so it starts at this object's pose.
                    indicator.obj = new GameObject("PinchIndicator " + hand);
                    indicator.obj.transform.SetParent(transform, false);
                }
                indicator.obj.SetActive(true);
            }
            else if (indicator.type == type)
            {
                indicator.type = PinchIndicatorType.None;
                if (indicator.obj != null)
                {
                    indicator.obj.SetActive(false);
                }
            }
        }

        public void SetIndicatorStyle(PinchIndicatorType type, Color normalColor, Color pinchColor, Hand hand)
        {
            HandIndicator indicator = indicators[hand];
            indicator.normalColor = normalColor;
            indicator.pinchColor = pinchColor;
        }

        public void SetIndicatorEmojiIcon(EmojiType emoji, Hand hand)
        {
            indicators[hand].emoji = emoji;
        }

        /// <summary>
        /// Runs after this frame's Update calls, so the indicator follows the hand ray's position
        /// for this frame.
        /// </summary>
        void LateUpdate()
        {
            foreach (KeyValuePair<Hand, HandIndicator> pair in indicators)
            {
                HandIndicator indicator = pair.Value;
                // Hidden or never-created indicators are skipped, so they stay inactive even when
                // the hand is tracked.
                if (indicator.obj == null || indicator.type == PinchIndicatorType.None)
                {
                    continue;
                }
                IHandTrackingHandManager handManager = pair.Key == Hand.LEFT ? HandTrackingSystem.instance.LeftHandManager : HandTrackingSystem.instance.RightHandManager;
                // Losing the hand hides the indicator. It reappears on its own once the hand is
                // detected again, while the type is still set.
                bool visible = handManager != null && handManager.IsHandDetected;
                indicator.obj.SetActive(visible);
                // Without a hand ray object, the indicator shows at its last position.
                if (visible && handManager.HandRayObj != null)
                {
                    indicator.obj.transform.position = handManager.HandRayObj.transform.position;
                }
            }
        }
    }
}
