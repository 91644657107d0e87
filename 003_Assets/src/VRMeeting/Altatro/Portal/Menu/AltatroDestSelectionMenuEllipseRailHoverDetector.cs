using UnityEngine;
using CommonComponent;

namespace VRMeeting.Altatro.Portal.Menu
{
    // Tracks whether a controller pointer hovers the ellipse rail of the destination menu.
    public class AltatroDestSelectionMenuEllipseRailHoverDetector : MonoBehaviour
    {
        private bool isRightHandHover;
        private bool isLeftHandHover;

        public bool IsHoverRail { get { return isRightHandHover || isLeftHandHover; } }

        public void OnRailHoverEnter(Hand inHand, InputInfo inInfo)
        {
            SetHover(inHand, true);
        }

        public void OnRailHoverStay(Hand inHand, InputInfo inInfo)
        {
            SetHover(inHand, true);
        }

        public void OnRailHoverExit(Hand inHand, InputInfo inInfo)
        {
            SetHover(inHand, false);
        }

        /// <summary>
        /// Clears both hands so a hover that began before disabling cannot keep IsHoverRail true
        /// after re-enabling without a fresh enter or stay.
        /// </summary>
        private void OnDisable()
        {
            isRightHandHover = false;
            isLeftHandHover = false;
        }

        /// <summary>
        /// Hands other than RIGHT and LEFT are ignored.
        /// </summary>
        private void SetHover(Hand inHand, bool inHover)
        {
            if (Hand.RIGHT == inHand)
            {
                isRightHandHover = inHover;
            }
            else if (Hand.LEFT == inHand)
            {
                isLeftHandHover = inHover;
            }
        }
    }
}
