/*
 * Shows a portal's room name and one card per room version. SetRoomInformation reads the name and
 * type from the first version's meeting data and sizes the card container. It then destroys
 * earlier cards and builds new ones from a template in versionInfo order. ReloadData repeats this
 * with the stored list and hides both dialogs, and OnDisable destroys the cards.
 */
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.Events;
using VRMeeting.Webservice;
using CommonComponent;

namespace VRMeeting.Altatro.Portal
{
    /// <summary>
    /// contains portal room info and version info
    /// </summary>
    public class AltatroPortalRoomInfoPanel : MonoBehaviour
    {
        [SerializeField] private GameObject versionCardTemplateObj;
        [SerializeField] private TextMeshProUGUI roomNameText;
        [SerializeField] private TextMeshProUGUI descText;

        [SerializeField] private GameObject versionRoot;
        [SerializeField] private GameObject noResultObj;
        
        /// <summary>
        /// Kept so ChangeLayout and ReloadData can reuse the last list passed to
        /// SetRoomInformation.
        /// </summary>
        private List<AltatroSuperAppPortalModel> portalVersionDataList;

        private string roomName;
        private string roomToken;
        private string roomType;

        private bool isRoomLocked;
        private bool isNoPermission;
        private bool canEnterDynamicSpaceDirectly;

        [SerializeField] private AltatroPortalRoomInfoDecisionDialog decisionDialog;
        [SerializeField] private AltatroPortalRoomInfoJoinInputDialog joinInputDialog;
        /// <summary>
        /// Clears the lock, permission and direct-entry flags each time the panel is shown;
        /// OnDisable unsubscribes the same handler.
        /// </summary>
        private void OnEnable()
        {
            isRoomLocked = false;
            isNoPermission = false;
            canEnterDynamicSpaceDirectly = false;
            ChangeLanguage();

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            
            foreach (var card in currentVersionCardObjList)
            {
                if (card != null)
                {
                    Destroy(card);
                }
            }
        }
        
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[ScreenCaptureController::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        public void ChangeLanguage()
        {
            // Falls back to an English default when the lookup returns null.
            descText.text = LanguageManager.Instance.GetTextValue("STRING_Portal_RoomInfoPanel_EnterRoom") ?? "Select a version to enter";
        }

        private void ChangeLayout()
        {
            // change container layout 
            var layoutElement = versionRoot.GetComponent<LayoutElement>();
            if (layoutElement == null)
            {
                Debug.Log("[AltatroPortalRoomInfoPanel::ChangeLayout] layout NULL, return");
                return;
            }
            if (portalVersionDataList == null)
            {
                Debug.Log("[AltatroPortalRoomInfoPanel::ChangeLayout] portalVersionDataList NULL, return");
                return;
            }
            // More than two versions get the taller container: 3 versions give 290, 2 give 180.
            layoutElement.preferredHeight = portalVersionDataList.Count > 2 ? 290 : 180;
        }

        /// <summary>
        /// Cards made by CreateVersionCard. Entries already destroyed compare equal to null under
        /// Unity's object comparison, so the destroy loops skip them.
        /// </summary>
        private List<GameObject> currentVersionCardObjList = new List<GameObject>();

        private void CreateVersionCard(AltatroSuperAppPortalModel portalData)
        {
            var card = Instantiate(versionCardTemplateObj);
            // SetParent keeps the world transform by default, so the template's local position,
            // rotation and scale are copied afterwards to put the copy where the template sits.
            card.transform.SetParent(versionCardTemplateObj.transform.parent);
            // reset transform 
            card.transform.localPosition = versionCardTemplateObj.transform.localPosition;
            card.transform.localRotation = versionCardTemplateObj.transform.localRotation;
            card.transform.localScale = versionCardTemplateObj.transform.localScale;
            card.SetActive(true);
            // setup card
            var versionCard = card.GetComponent<AltatroPortalRoomInfoVersionCard>();
            versionCard.SetRoomInformation(portalData);
            versionCard.UpdateRoomState();

            currentVersionCardObjList.Add(card);
        }

        /// <summary>
        /// The list must hold at least one entry, since index 0 is read. When no meeting data
        /// exists for that token, roomName and roomType keep their earlier values.
        /// </summary>
        public void SetRoomInformation(List<AltatroSuperAppPortalModel> portalVersionDataList)
        {
            // get room information for target room token
            var orgMeetingData = CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(portalVersionDataList[0].RoomToken);
            if (orgMeetingData != null)
            {
                // get room name for portal name
                roomName = orgMeetingData.name;
                roomType = orgMeetingData.orgMeetingType;
                Debug.Log($"[AltatroPortalRoomInfoPanel::SetRoomInformation] roomType: {roomType}");
            }
            
            // Assigned before ChangeLayout, which reads this field.
            this.portalVersionDataList = portalVersionDataList;
            roomToken = portalVersionDataList[0].RoomToken;
            // initialize ui text
            roomNameText.text = roomName;
            ChangeLanguage();
            ChangeLayout();
            // restore current card list
            foreach (var card in currentVersionCardObjList)
            {
                if (card != null)
                {
                    Destroy(card);
                }
            }

            // reorder version list according to the order in room information panel
            // 1. prepare sorted meeting list
            var sortedPortalVersionMeetingDataList = portalVersionDataList
                .Select(portalVersionData =>
                {
                    return CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance
                        .GetOrgMeetingData(portalVersionData.RoomToken);
                })
                .Where(data => data != null)
                .OrderBy(data => data.versionInfo)
                .ToList();
            // 2. reorder portalVersionDataList  
            portalVersionDataList = portalVersionDataList.OrderBy(portalVersionData =>
            {
                // Each entry sorts by its position in the versionInfo-sorted meeting list. Entries
                // with no meeting data get -1 and come first, and OrderBy is stable, so ties keep
                // input order. Example: A (versionInfo 2), B (1) and C (no data) become C, B, A.
                // Only the parameter is reordered; the stored field keeps the caller's order.
                return sortedPortalVersionMeetingDataList.FindIndex(portalVersionMeetingData =>
                    portalVersionData.RoomToken == portalVersionMeetingData.roomToken);
            }).ToList();
            // create new card list
            foreach (var versionData in portalVersionDataList)
            {
                CreateVersionCard(versionData);
            }
        }

        public void HidePanel()
        { 
            Debug.Log("[AltatroPortalRoomInfoPanel::HidePanel]");
            gameObject.SetActive(false);
        }

        public void ShowPanel()
        {
            Debug.Log("[AltatroPortalRoomInfoPanel::ShowPanel]");
            gameObject.SetActive(true);
        }

        /// <summary>
        /// reload data after hiding for a period of time, useful when enter room or portal canceled
        /// </summary>
        internal void ReloadData()
        {
            // Rebuilds the name, layout and cards from current meeting data for the stored list.
            Debug.Log("[AltatroPortalRoomInfoPanel::ReloadData]");
            SetRoomInformation(portalVersionDataList);
            decisionDialog.gameObject.SetActive(false);
            joinInputDialog.gameObject.SetActive(false);
        }
    }
}
