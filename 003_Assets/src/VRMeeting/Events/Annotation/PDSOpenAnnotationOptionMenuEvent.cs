using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.Annotation
{
    public class PDSOpenAnnotationOptionMenuEvent
    {
        /// <summary>
        /// toolHand holds the tool and optionMenuOpenHand opens the menu. The two may differ.
        /// </summary>
        public readonly Hand toolHand;
        public readonly Hand optionMenuOpenHand;
        /// <summary>
        /// Position, rotation and scale are given for the menu.
        /// </summary>
        public readonly Vector3 position;
        public readonly Quaternion rotation;
        public readonly Vector3 scale;

        public PDSOpenAnnotationOptionMenuEvent(Hand inToolHand, Hand inOptionMenuOpenHand, Vector3 inPosition, Quaternion inRotation, Vector3 inScale)
        {
            toolHand = inToolHand;
            optionMenuOpenHand = inOptionMenuOpenHand;
            position = inPosition;
            rotation = inRotation;
            scale = inScale;
        }
    }
}
