/*
 * Opens hidden tools through a multi-click gesture. Each ClickOnce restarts a short timer, and
 * Update resets the click count once the gap between clicks reaches the threshold. Reaching the
 * click count opens a single reused debug menu in front of the player. It also opens a group
 * teleport menu under this object, but only if teleport regions exist in the scene. Each frame,
 * the teleport menu is destroyed once the debug menu is gone.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.HostControl;
using VRMeeting.SyncMenu;

namespace VRMeeting.SyncMenu
{
    public class PDSSyncMenuDebug : MonoBehaviour
    {
        [SerializeField]
        private GameObject groupTeleportMenuPrefab;
        /// <summary>
        /// Clicks needed to open the menus. With the default of 5, each of the five gaps must be
        /// shorter than multipleClickTimeThreshold.
        /// </summary>
        [SerializeField]
        private int debugMenuClickCount = 5;
        [SerializeField]
        private float multipleClickTimeThreshold = 0.5f;

        private GameObject debugMenu = null;
        private GameObject groupTeleportMenu = null;
        private bool startTimer = false;
        private int clickCounter = 0;
        private float currentTimer = 0f;

        /// <summary>
        /// Time only runs after a click. For example, with a threshold of 0.5, clicks spaced 0.3
        /// seconds apart keep counting, but a 0.5-second pause sets the count back to 0 before the
        /// next click.
        /// </summary>
        private void Update()
        {
            if (startTimer == true)
            {
                currentTimer += Time.deltaTime;
                if (currentTimer >= multipleClickTimeThreshold)
                {
                    startTimer = false;
                    clickCounter = 0;
                    currentTimer = 0f;
                }
            }
            UpdateHideGroupTeleportMenu();
        }

        /// <summary>
        /// Each click resets the timer to zero, so the threshold limits the gap between clicks
        /// rather than the whole sequence. When the count is reached, all three counters are reset
        /// before the menus open.
        /// </summary>
        public void ClickOnce(Hand hand, InputInfo inputInfo)
        {
            startTimer = true;
            ++clickCounter;
            currentTimer = 0f;
            if (clickCounter >= debugMenuClickCount)
            {
                startTimer = false;
                clickCounter = 0;
                currentTimer = 0f;
                OpenDebugMenu();
                OpenGroupTeleportMenu();
            }
        }

        /// <summary>
        /// The prefab is instantiated only the first time; later calls reuse the same object and
        /// move it 1 unit in front of the player again.
        /// </summary>
        public void OpenDebugMenu()
        {
            if (debugMenu == null)
            {
                GameObject prefab = VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.debugMenuPrefab;
                debugMenu = GameObject.Instantiate(prefab);
            }
            VRMeeting.Menu.MenuUtil.MoveInFrontOfPlayer(debugMenu.transform, 1f);

            EventBus.TriggerEvent(new MenuItemSelectEvent());
        }

        public void OpenGroupTeleportMenu()
        {
            if (groupTeleportMenu == null)
            {
                // The menu is created only when at least one HostControlGroupTeleportRegion is
                // found. If none is found, nothing is created until the gesture is completed
                // again.
                HostControlGroupTeleportRegion[] teleportRegions = FindObjectsOfType<HostControlGroupTeleportRegion>();
                if (teleportRegions != null && teleportRegions.Length > 0)
                {
                    groupTeleportMenu = Instantiate(groupTeleportMenuPrefab);
                    groupTeleportMenu.transform.SetParent(transform);
                    groupTeleportMenu.transform.localPosition = new Vector3(0.0f, 0.4f, 0.0f);
                    groupTeleportMenu.transform.localRotation = Quaternion.identity;
                    groupTeleportMenu.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                }
            }
        }

        /// <summary>
        /// Unity's null comparison becomes true once the debug menu object has been destroyed. The
        /// teleport menu is then destroyed too, and it stops comparing non-null after that frame.
        /// </summary>
        private void UpdateHideGroupTeleportMenu()
        {
            if (debugMenu == null && groupTeleportMenu != null)
            {
                Destroy(groupTeleportMenu);
            }
        }
    }

}
