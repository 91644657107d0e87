/*
 * Drives a debug menu whose buttons each show one sub-menu object and hide the previous one.
 * Enabling and disabling raise focus and leave-focus events, and enabling also hides two groups of
 * platform settings in the view. The view arrives through SetMenuView, and before that its calls
 * are skipped or log an error.
 */
using UnityEngine;
using UnityEngine.UI;

using CommonComponent;
using VRMeeting.Login;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    public class DebugMenuController : MenuController
    {
        /// <summary>
        /// Used here only to print a pressed button index by name. Values run from 0 to 11 in
        /// order, so index 3 logs as Agora.
        /// </summary>
        public enum DebugMenuType
        {
            Avatar = 0,
            Voice,
            GroupTeleport,
            Agora,
            Table,
            Oculus,
            DeviceInfo,
            Tracking,
            Data,
            Performance,
            Misc1,
            Misc2
        };
        /// <summary>
        /// Indexed by the same button index as DebugMenuType.
        /// </summary>
        public GameObject[] debugSubMenuObjects;
        public GameObject currentDisplayObject;
        private DebugMenuView debugMenuView;



        private void OnEnable()
        {
            EventBus.TriggerEvent<MenuFocusEvent>(new MenuFocusEvent(gameObject.name));
            if (null != debugMenuView)
            {
                debugMenuView.HideWaveVRFoveationSettings();
                debugMenuView.HideOculusVRMobileSettings();
            }
        }

        private void OnDisable()
        {
            EventBus.TriggerEvent<MenuLeaveFocusEvent>(new MenuLeaveFocusEvent(gameObject.name));
        }

        protected override void SetMenuView(MenuView view)
        {
            debugMenuView = view as DebugMenuView;
        }

        protected override void CreateMenuModel()
        {
            
        }

        /// <summary>
        /// The function which will be called close button clicked
        /// </summary>
        public void OnCloseButtonClicked()
        {
            // Close Menu
            Close();
            
            // The object is destroyed right after closing, so reopening needs a new instance.
            Destroy(gameObject);
        }
            
        public void SetCurrentMsaaInfo(string inText)
        {
            if (null != debugMenuView)
            {
                debugMenuView.SetCurrentMsaaInfo(inText);
            }
            else
            {
                Debug.LogError("[DebugMenuController][SetCurrentMsaaInfo] The debugMenuView is null");
            }
        }

        public void OnDebugSubMenuButtonPress(int buttonIndex)
        {
            Debug.Log(string.Format("[DebugMenuController][OnDebugSubMenuButtonPress] Menu index: {0}", (DebugMenuType)buttonIndex));

            // An index past the array end or an empty slot leaves the shown sub-menu as it is.
            if (debugSubMenuObjects != null && buttonIndex < debugSubMenuObjects.Length && debugSubMenuObjects[buttonIndex] != null)
            {
                if (currentDisplayObject != null)
                {
                    currentDisplayObject.SetActive(false);
                }

                debugSubMenuObjects[buttonIndex].SetActive(true);
                // Every sub-menu is placed at the same local offset, 0.87 along x.
                debugSubMenuObjects[buttonIndex].transform.localPosition = new Vector3(0.87f, 0, 0);

                // Kept so the next press can hide it; pressing the same index hides and then shows
                // that object again.
                currentDisplayObject = debugSubMenuObjects[buttonIndex];
                Debug.Log(string.Format("[DebugMenuController][OnDebugSubMenuButtonPress] Enable sub menu index: {0}", (DebugMenuType)buttonIndex));
            }
        }
    }
}
