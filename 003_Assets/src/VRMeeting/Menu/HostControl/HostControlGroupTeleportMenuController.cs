using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.HostControl;
using VRMeeting.HostControl;

namespace VRMeeting.Menu.HostControl
{
    // Host's group teleport menu: one "Go" button for each group teleport region of the scene.
    public class HostControlGroupTeleportMenuController : MonoBehaviour
    {
        /// <summary>
        /// Buttons and name texts are paired by index. Regions beyond the number of buttons get no
        /// button.
        /// </summary>
        [SerializeField] private Button[] goButtons = new Button[0];
        [SerializeField] private Text[] regionNameTexts = new Text[0];

        private readonly List<string> regionNames = new List<string>();

        public IList<string> RegionNames => regionNames;

        private void Awake()
        {
            for (int i = 0; i < goButtons.Length; i++)
            {
                // The index must be copied: a for loop variable is shared by every lambda, so
                // without the copy all buttons would see the final value.
                int index = i;
                if (goButtons[i] != null)
                {
                    goButtons[i].onClick.AddListener(() => OnGoBtnPress(index));
                }
            }
        }

        private void OnEnable()
        {
            // Listening starts before the request is sent, so a reply raised during the request
            // call is still received. Each enable asks for the regions again.
            EventBus.StartListeningEvent<HostControlRetrieveGroupTeleportRegionDataEvent>(OnRetrieveGroupTeleportRegionData);
            EventBus.TriggerEvent(new HostControlRequestGroupTeleportRegionDataEvent());
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<HostControlRetrieveGroupTeleportRegionDataEvent>(OnRetrieveGroupTeleportRegionData);
        }

        /// <summary>
        /// The index is checked against the last reply, which may be empty before any data has
        /// arrived.
        /// </summary>
        public void OnGoBtnPress(int index)
        {
            if (index < 0 || index >= regionNames.Count)
            {
                Debug.LogError("[HostControlGroupTeleportMenuController::OnGoBtnPress] No region at index " + index);
                return;
            }

            Debug.Log("[HostControlGroupTeleportMenuController::OnGoBtnPress] region:" + regionNames[index]);
            EventBus.TriggerEvent(new HostControlRequestGroupTeleportToSpecificRegionEvent(regionNames[index], null));
        }

        private void OnRetrieveGroupTeleportRegionData(HostControlRetrieveGroupTeleportRegionDataEvent theEvent)
        {
            // The list is cleared first, so a null or empty reply hides every button. Null regions
            // are skipped, so button i maps to the i-th non-null region.
            regionNames.Clear();
            if (theEvent != null && theEvent.regionsData != null && theEvent.regionsData.regions != null)
            {
                foreach (HostControlGroupTeleportRegionData region in theEvent.regionsData.regions)
                {
                    if (region != null)
                    {
                        regionNames.Add(region.regionName);
                    }
                }
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            for (int i = 0; i < goButtons.Length; i++)
            {
                bool hasRegion = i < regionNames.Count;
                if (goButtons[i] != null)
                {
                    goButtons[i].gameObject.SetActive(hasRegion);
                }
                // The name texts may be fewer than the buttons.
                if (i < regionNameTexts.Length && regionNameTexts[i] != null)
                {
                    regionNameTexts[i].text = hasRegion ? regionNames[i] : string.Empty;
                }
            }
        }
    }
}
