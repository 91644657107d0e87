using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.SyncMenu.Panel;

namespace VRMeeting.Events.PDS.UI.ContentWindow
{
    /// <summary>
    /// Asks the window stack to create a web page window at a given position and rotation;
    /// OnCreated gets the created window.
    /// </summary>
    public class PDSCreateWebPageWindowAtFixedPointEvent : PDSCreateContentWindowBaseEvent
    {
        /// <summary>
        /// Set only by the reference constructor. The open-data form leaves it false.
        /// </summary>
        public readonly bool isIgnoreStack;
        public readonly bool isInQuickSlot;
        public readonly PDSWebPanelButtonMenuController webPanelButtonController;
        public readonly Action<PDSContentWindowWebPageMenuController> OnCreated;

        /// <summary> A window with its open data (web page open info), e.g. from the sync menu. </summary>
        public PDSCreateWebPageWindowAtFixedPointEvent(Hand openHand, object otherInfo = null, Vector3 positionWindow = default(Vector3), Quaternion rotationWindow = default(Quaternion),
            bool isInQuickSlot = false, PDSWebPanelButtonMenuController webPanelButtonController = null, Action<PDSContentWindowWebPageMenuController> onCreated = null)
            : base(openHand, otherInfo, positionWindow, rotationWindow)
        {
            // This form never passes SetPublicByDefault or RefGameObject, so they stay false and
            // null.
            this.isInQuickSlot = isInQuickSlot;
            this.webPanelButtonController = webPanelButtonController;
            // Null when omitted, so handlers must check it before invoking.
            this.OnCreated = onCreated;
        }

        /// <summary> A window beside a reference window (or at the position when there is none). </summary>
        public PDSCreateWebPageWindowAtFixedPointEvent(Hand openHand, GameObject refGameObject, Vector3 positionWindow, Quaternion rotationWindow,
            Action<PDSContentWindowWebPageMenuController> onCreated, bool isIgnoreStack = false, bool setPublicByDefault = false)
            : base(openHand, null, positionWindow, rotationWindow, setPublicByDefault, refGameObject)
        {
            // OtherInfo is always null in this form; the reference window and pose decide
            // placement.
            this.isIgnoreStack = isIgnoreStack;
            this.OnCreated = onCreated;
        }
    }
}
