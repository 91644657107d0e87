/*
 * Sync menu view that supplies the close animation, turns the menu toward the headset, and exposes
 * its serialized tool button controllers and tutorial highlights to other code. HideMenuCoroutine
 * overrides the MenuView hiding step; the remaining methods are small getters and setters that
 * skip references left unassigned.
 */
using System.Collections;
using UnityEngine;

using CommonComponent;

using VRMeeting.Menu;
using VRMeeting.SyncMenu.Tool;

namespace VRMeeting.SyncMenu
{
    public class PDSSyncMenuView : MenuView
    {
        [SerializeField]
        private PDSSyncMenuAnimationHandler animationHandler;

        [SerializeField]
        private Transform defaultPanelInitPivot;

        [SerializeField]
        private PDSIToolButtonMenuController drawingPenToolButtonMenuController;

        /// <summary>
        /// Read-only accessors for the tool button controllers assigned in the inspector; they
        /// return null if a slot was left empty.
        /// </summary>
        public PDSIToolButtonMenuController DrawingPenToolButtonMenuController { get { return drawingPenToolButtonMenuController; } }

        [SerializeField]
        private PDSIToolButtonMenuController laserPenToolButtonMenuController;

        public PDSIToolButtonMenuController LaserPenToolButtonMenuController { get { return laserPenToolButtonMenuController; } }

        [SerializeField]
        private PDSIToolButtonMenuController emoteToolButtonMenuController;

        public PDSIToolButtonMenuController EmoteToolButtonMenuController { get { return emoteToolButtonMenuController; } }

        [SerializeField]
        private PDSIToolButtonMenuController commentToolButtonMenuController;

        public PDSIToolButtonMenuController CommentToolButtonMenuController { get { return commentToolButtonMenuController; } }

        [SerializeField]
        private PDSIToolButtonMenuController cameraToolButtonMenuController;

        public PDSIToolButtonMenuController CameraToolButtonMenuController { get { return cameraToolButtonMenuController; } }

        [SerializeField]
        private GameObject exitBtnCollider;

        [SerializeField]
        private GameObject miniMapTutorialLight;

        [SerializeField]
        private GameObject calendarTutorialLight;

        /// <summary>
        /// Plays the close animation and waits 0.4 seconds before deactivating. The gameObject
        /// check skips deactivation if the object was destroyed during the wait, and the callback
        /// runs either way.
        /// </summary>
        protected override IEnumerator HideMenuCoroutine(System.Action closeCompleteCallback)
        {
            animationHandler.PlayMenuCloseAnimation();
            yield return new WaitForSeconds(0.4f);
            if (gameObject)
            {
                gameObject.SetActive(false);
            }

            if (closeCompleteCallback != null)
            {
                closeCompleteCallback.Invoke();
            }
        }

        /// <summary>
        /// Face toward HMD
        /// </summary>
        public void FaceHmd()
        {
            // Only HmdManager is checked here; its CameraHeadObj is used as is.
            if (VRSystem.instance.HmdManager == null)
            {
                return;
            }

            // Aims from a point 0.3 units below the head: the target lies on the far side of the
            // menu along that line, so LookAt turns the menu's forward axis directly away from the
            // viewer. Example: with the head at (0, 1.6, 0) and the menu at (0, 1.3, 0.6), the
            // vector is (0, 0, 0.6), so forward points along +z.
            Vector3 objPosVector = transform.position - (VRSystem.instance.HmdManager.CameraHeadObj.transform.position + new Vector3(0, -0.3f, 0));
            Vector3 targetVector = transform.position + objPosVector;
            transform.LookAt(targetVector);

            // Then tilts the menu by 5 degrees about its own x axis.
            transform.Rotate(new Vector3(-5, 0, 0), Space.Self);
        }

        public Transform GetDefaultPanelInitPivot()
        {
            return defaultPanelInitPivot;
        }

        /// <summary>
        /// Deactivates the exit button's collider object if it is assigned; nothing in this class
        /// turns it back on.
        /// </summary>
        public void DisableExitBtnCollider()
        {
            if (exitBtnCollider != null)
            {
                exitBtnCollider.SetActive(false);
            }
        }


        /// <summary>
        /// Shows or hides the mini map tutorial highlight; an unassigned light is ignored.
        /// </summary>
        public void SetMiniMapTutorialLightEnable(bool bEnable)
        {
            if (miniMapTutorialLight != null)
            {
                miniMapTutorialLight.SetActive(bEnable);
            }
        }


        /// <summary>
        /// Shows or hides the calendar tutorial highlight; an unassigned light is ignored.
        /// </summary>
        public void SetCalendarTutorialLightEnable(bool bEnable)
        {
            if (calendarTutorialLight != null)
            {
                calendarTutorialLight.SetActive(bEnable);
            }
        }
    }
}
