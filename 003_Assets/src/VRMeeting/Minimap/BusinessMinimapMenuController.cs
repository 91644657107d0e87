/*
 * Drives the business minimap panel. A caller first hands over floor data, per-floor map textures
 * and the scene's portal posters, then calls Initialize. Initialize picks the floor the headset is
 * on, shows that floor's texture, fills the floor dropdown and starts coroutines that place portal
 * buttons and cache public-space data. After that, every frame repositions the self indicator and
 * portal icons and toggles the session panel, while drag, zoom, floor, locate and view buttons
 * route back into the view. Most of those buttons ignore input while the view reports an
 * auto-adjust in progress, and currentShowFloorIndex is the shared state, where -1 stands for the
 * "All" grid option.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.MeetingArea;
using VRMeeting.Altatro;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.Data;
using SmartLocalization;
using VRMeeting.Assets.AdvancedScreenMirror;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Data;
using VRMeeting.Altatro.Portal;
using Object = UnityEngine.Object;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Externals.TLB.DataModel;
using VRMeeting.Menu;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.VFB;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// Keeps no model of its own: visual state lives in the view, and this class holds only the
    /// floor index, zoom step, drag anchor, and fetched membership and public-space data.
    /// </summary>
    public class BusinessMinimapMenuController : MenuController
    {
        /// <summary>
        /// Looked up by scene search in Initialize and polled by GetPublicSpaceDataCoroutine until
        /// public-space data is ready.
        /// </summary>
        private ViverseForBusinessDevice vfbDevice;
        private BusinessMinimapMenuView mapView;
        /// <summary>
        /// Floor Y bands plus map-wide X/Z bounds, read by floor detection, the dropdown, portal
        /// placement and icon updates, so SetMapFloorData must come before Initialize.
        /// </summary>
        private MinimapFloorData mapFloorData;
        private ViverseDeeplinkPosterUiHelper[] portalList;
        /// <summary>
        /// One texture per floor, indexed like mapFloorData.Floors; ShowFloor ignores indices
        /// outside this list.
        /// </summary>
        private List<Texture2D> mapList;

        /// <summary>
        /// Zoom steps; mapScaleIndex moves one step per zoom button press and is clamped to both
        /// ends of this array.
        /// </summary>
        private float[] mapScales = new float[] { 0.5f, 1f, 1.5f, 2f, 2.5f, 3f };
        private int mapScaleIndex = 1; // default as 1.0f

        /// <summary>
        /// Floor the map is showing; -1 stands for the All option in grid view, which UpdateIcons
        /// skips and ShowPortalsCoroutine rejects.
        /// </summary>
        private int currentShowFloorIndex = 0;
        /// <summary>
        /// Kept so a new portal pass can stop the previous one; otherwise two passes could add
        /// buttons for different floors to the same view.
        /// </summary>
        private IEnumerator showPortalsCoroutine;


        /// <summary>
        /// Keyed by room token and rebuilt from scratch each time GetPublicSpaceDataCoroutine
        /// finishes waiting.
        /// </summary>
        private Dictionary<string, PublicMeetingRoomData> publicSpaceDict = new Dictionary<string, PublicMeetingRoomData>();
        private IEnumerator getPublicSpaceDataCoroutine;
        /// <summary>
        /// Written asynchronously by CheckMeCurrentContainerSpaceMember, and only when the current
        /// room is a container; it stays false until then and after a failed request.
        /// </summary>
        private bool isMeCurrentContainerSpaceMember = false;
        private bool isMeHasAnyBuilding = false;
        public Dictionary<string, PublicMeetingRoomData> PublicSpaceDict => publicSpaceDict;
        public bool IsMeCurrentContainerSpaceMember => isMeCurrentContainerSpaceMember;

        // Drag map
        private bool startDrag = false;
        /// <summary>
        /// Drag anchor in this panel's local space; OnDragMap moves the map by the change from this
        /// point and then replaces it.
        /// </summary>
        Vector3 prevDragMapLocalPosition = Vector3.zero;

        /// <summary>
        /// Subscriptions made here are paired with OnDisable, so hiding the panel with
        /// SetActive(false) also drops them; mapView must already be set, since ChangeLanguage and
        /// the button toggle use it.
        /// </summary>
        void OnEnable()
        {
            EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuFocusEvent("Minimap"));

            EventBus.StartListeningEvent<ShowMiniMapGridBtnTutorialLightEvent>(OnShowMiniMapGridBtnTutorialLightEvent);
            EventBus.StartListeningEvent<ShowGridViewMapTutorialEvent>(OnShowGridViewMapTutorialEvent);

            ChangeLanguage();
            EventBus.StartListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);

            bool isChinaSku = Version.IsChinaSku;
            // The SKU flag is passed straight to the view as the public space list button's
            // visibility.
            mapView.ShowHidePublicSpaceListButton(isChinaSku);
        }

        void OnDisable()
        {
            EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuLeaveFocusEvent("Minimap"));

            EventBus.StopListeningEvent<ShowMiniMapGridBtnTutorialLightEvent>(OnShowMiniMapGridBtnTutorialLightEvent);
            EventBus.StopListeningEvent<ShowGridViewMapTutorialEvent>(OnShowGridViewMapTutorialEvent);

            EventBus.StopListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        /// <summary>
        /// Runs every frame in any view mode, so the indicator and session panel follow the user
        /// without needing events.
        /// </summary>
        void Update()
        {
            UpdateIcons(currentShowFloorIndex);
            UpdateSessionInfoPanel();
        }

        private void OnLanguageSettingsChanged(Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            // Only language changes relabel the buttons; other settings events are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeLanguage();
            }
        }

        void ChangeLanguage()
        {
            string publicSpacesText = LanguageManager.Instance.GetTextValue("STRING_PublicSpaceListUi_Title");
            mapView.SetPublicSpacesButtonText(publicSpacesText);

            string switchBuildingText = LanguageManager.Instance.GetTextValue("STRING_UserProfileMenu_Btn_Switch_Build");
            mapView.SetSwitchBuildingButtonText(switchBuildingText);
        }

        protected override void SetMenuView(MenuView view)
        {
            // A view of another type leaves mapView null, and every later view call would then
            // throw.
            mapView = view as BusinessMinimapMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        public void BlockInteraction()
        {
            mapView.BlockInteraction();
        }

        void UpdateSessionInfoPanel()
        {
            DynamicSessionData vfbSessionData = VRMeetingDataManager.instance.SessionData.CurrentVfbDynamicSessionData;
            // Without a current VFB session the panel is hidden.
            if (vfbSessionData == null)
            {
                mapView.SetSessionInfoPanelObjActive(false);
                return;
            }

            long nowTimeStamp = TimeUtils.TimeUtility.GetCurTimeStamp();
            long sessionStartTimeStamp = vfbSessionData.sessionStartTime;
            long sessionEndTimeStamp = vfbSessionData.sessionEndTime;

            // The panel shows only during a session that is not removed, with start inclusive and
            // end exclusive. Example: start 100 and end 200 show it from now 100 through 199 and
            // hide it at 200.
            if (!vfbSessionData.removed && nowTimeStamp >= sessionStartTimeStamp && nowTimeStamp < sessionEndTimeStamp)
            {
                mapView.SetSessionInfoPanelObjActive(true);
            }
            else
            {
                mapView.SetSessionInfoPanelObjActive(false);
            }
        }

        // Received data then initialize map settings

        public void SetMapFloorData(MinimapFloorData mapFloorData)
        {
            this.mapFloorData = mapFloorData;
        }

        public void SetMaps(List<Texture2D> mapList)
        {
            this.mapList = mapList;
        }

        public void SetPortals(ViverseDeeplinkPosterUiHelper[] portalList)
        {
            this.portalList = portalList;
        }

        /// <summary>
        /// Requires SetMapFloorData, SetMaps and SetPortals first. The floor index is computed
        /// before ShowFloor and the dropdown, which both read it. Calling this again stops and
        /// restarts both coroutines rather than stacking them.
        /// </summary>
        public void Initialize()
        {
            vfbDevice = Object.FindObjectOfType<ViverseForBusinessDevice>();

            mapView.ShowHideSearchBar(false);

            // Starts an async request whose result lands later, so the membership flag can still
            // be false right after Initialize returns.
            CheckMeCurrentContainerSpaceMember();

            currentShowFloorIndex = GetTheFloorWhereIAmAt();

            ShowFloor(currentShowFloorIndex);
            SetCurrentRoomName();
            InitializeFloorDropDown();

            if (showPortalsCoroutine != null)
            {
                StopCoroutine(showPortalsCoroutine);
            }
            showPortalsCoroutine = ShowPortalsCoroutine(currentShowFloorIndex);
            StartCoroutine(showPortalsCoroutine);

            if (getPublicSpaceDataCoroutine != null)
            {
                StopCoroutine(getPublicSpaceDataCoroutine);
            }
            getPublicSpaceDataCoroutine = GetPublicSpaceDataCoroutine();
            StartCoroutine(getPublicSpaceDataCoroutine);
        }

        /// <summary>
        /// Polls once per frame until the device reports readiness, then copies the rooms into
        /// publicSpaceDict; if the wrapper is null the dictionary is left empty.
        /// </summary>
        IEnumerator GetPublicSpaceDataCoroutine()
        {
            while (!vfbDevice.IsPublicSpaceDataReady)
            {
                yield return null;
            }

            publicSpaceDict.Clear();
            PublicMeetingRoomsData pmrWrapperData = vfbDevice.PublicMeetingRoomsData;
            if (pmrWrapperData != null)
            {
                for(int i = 0; i < pmrWrapperData.publicMeetingRooms.Length; ++i)
                {
                    Debug.Log($"[BusinessMinimapMenuController::GetPublicSpaceDataCoroutine] " +
                        $"PublicSpace: " +
                        $"Topic:({pmrWrapperData.publicMeetingRooms[i].topic}), " +
                        $"RoomToken:({pmrWrapperData.publicMeetingRooms[i].roomToken}), " +
                        $"Id:({pmrWrapperData.publicMeetingRooms[i].id}), " +
                        $"RoomId:({pmrWrapperData.publicMeetingRooms[i].roomId}), " +
                        $"OpenStartTime:({pmrWrapperData.publicMeetingRooms[i].openStartTime}, " +
                        $"OpenEndTime:({pmrWrapperData.publicMeetingRooms[i].openEndTime}), " +
                        $"IsOpen:({pmrWrapperData.publicMeetingRooms[i].isOpen})");
                    // Dictionary.Add throws on a repeated room token, which would end the
                    // coroutine with the dictionary only partly filled.
                    publicSpaceDict.Add(pmrWrapperData.publicMeetingRooms[i].roomToken, pmrWrapperData.publicMeetingRooms[i]);
                }
            }
        }

        /// <summary>
        /// Returns the first floor whose band holds the head height, with MinY inclusive and MaxY
        /// exclusive, and falls back to 0 when none match. Example: bands [0,3) and [3,6) with the
        /// head at y 3.0 give floor 1.
        /// </summary>
        int GetTheFloorWhereIAmAt()
        {
            Transform headTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

            int currentFloorIndex = 0;
            for (int i = 0; i < mapFloorData.Floors.Length; ++i)
            {
                // Judge which floor user is
                if (headTransform.position.y < mapFloorData.Floors[i].MaxY && headTransform.position.y >= mapFloorData.Floors[i].MinY)
                {
                    currentFloorIndex = i;
                    break;
                }
            }
            return currentFloorIndex;
        }

        /// <summary>
        /// Membership means one of the user's buildings has a building_id equal to the current room
        /// token.
        /// </summary>
        void CheckMeCurrentContainerSpaceMember()
        {
            string currentRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            string currentRoomType = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingType(currentRoomToken);
            Debug.Log($"[BusinessMinimapMenuController::CheckMeCurrentContainerSpaceMember] Current room type: {currentRoomType}, current room token: {currentRoomToken}");

            string userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

            VRMeetingVFBOMCManager.Instance.GetUserBuildings(userId,
                (inData) =>
                {
                    bool containedInUserBuilding = false;
                    var buildings = inData.buildings;
                    if (buildings == null || buildings.Count == 0)
                    {
                        isMeHasAnyBuilding = false;
                        mapView.ShowHideSwitchBuildingButton(false);
                    }
                    else
                    {
                        isMeHasAnyBuilding = true;
                        mapView.ShowHideSwitchBuildingButton(true);

                        foreach (VfbUserBuildingInfo userBuilding in buildings)
                        {
                            if (userBuilding.building_id == currentRoomToken)
                            {
                                containedInUserBuilding = true;
                                break;
                            }
                        }
                    }

                    // The switch building button and isMeHasAnyBuilding are already updated before
                    // this check, so a non-container room still gets them; only the membership
                    // flag is skipped.
                    if (currentRoomType != VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_CONTAINER)
                    {
                        Debug.Log("[BusinessMinimapMenuController::CheckMeCurrentContainerSpaceMember] Current room is not container, early return.");
                        return;
                    }

                    Debug.Log("[BusinessMinimapMenuController::CheckMeCurrentContainerSpaceMember][Succeed] Is Me Container Space Member: " + containedInUserBuilding);
                    isMeCurrentContainerSpaceMember = containedInUserBuilding;
                },
                (inErr) =>
                {
                    // On failure the button visibility and both flags keep their previous values.
                    Debug.LogError($"[BusinessMinimapMenuController::CheckMeContainerSpaceMember][Failed] Error: {inErr.Msg}");
                });
        }

        /// <summary>
        /// Rebuilds the dropdown from scratch. With createShowAllOption an All entry with index -1
        /// goes first, which is why -1 is reserved elsewhere for that option.
        /// </summary>
        void InitializeFloorDropDown(bool createShowAllOption = false)
        {
            mapView.ClearAllDropDownOptions();

            if (createShowAllOption)
            {
                mapView.AddFloorDropDownItem("All", -1, currentShowFloorIndex, this);
            }
            // Add floorNameList to drop down
            for (int i = 0; i < mapFloorData.Floors.Length; ++i)
            {
                mapView.AddFloorDropDownItem(mapFloorData.Floors[i].FloorName, i, currentShowFloorIndex, this);
            }
            // Set current showing floor
            mapView.SelectOnFloorDropDownItem(currentShowFloorIndex);

            // Hide drop down list if there's only one floor to be showed
            if (mapFloorData.Floors.Length <= 1)
            {
                // With zero or one floor the list is hidden.
                mapView.SetDropDownListVisible(false);
            }
        }

        private void SetCurrentRoomName()
        {
            string roomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            OrgMeetingAndTypeModel orgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(roomToken);

            // If no org meeting data is cached for the token, the room name shown is left
            // unchanged.
            if (orgMeetingData != null)
            {
                mapView.SetRoomName(orgMeetingData.name);
            }
        }

        /// <summary>
        /// startDrag is set before the raycast check, so a press without a hit still enables
        /// dragging but keeps the previous anchor, which is zero after a stop.
        /// </summary>
        public void OnStartDragMap(Hand handId, InputInfo inputInfo)
        {
            Debug.Log("[BusinessMinimapMenuController::OnStartDragMap]");

            if (mapView.IsMapAutoAdjusting)
            {
                // Do nothing
                return;
            }

            startDrag = true;

            ControllerInfo controller = (Hand.LeftHand == handId) ? inputInfo.LeftControl : inputInfo.RightControl;
            if (controller.raycastHit == null)
            {
                // Do nothing
                return;
            }

            Vector3 hitPosition = controller.raycastHit.Value.point;
            // Stored in this panel's local space so drag distances are measured on the panel
            // surface wherever the panel sits in the world.
            Vector3 hitLocalPosition = transform.InverseTransformPoint(hitPosition);
            prevDragMapLocalPosition = hitLocalPosition;
        }

        public void OnDragMap(Hand handId, InputInfo inputInfo)
        {
            if (mapView.IsMapAutoAdjusting)
            {
                return;
            }

            if (!startDrag)
            {
                return;
            }

            ControllerInfo controller = (Hand.LeftHand == handId) ? inputInfo.LeftControl : inputInfo.RightControl;
            // Frames without a hit skip movement and keep the old anchor, so the next hit moves
            // the map by the whole distance since the last hit.
            if (controller.raycastHit == null)
            {
                return;
            }
            // Local hit deltas are multiplied by 1000 before reaching the view. Example: a 0.002
            // move along local x gives a map offset of 2 on x.
            const int LocalPositionScaleX1000 = 1000;

            Vector3 hitPosition = controller.raycastHit.Value.point;
            Vector3 hitLocalPosition = transform.InverseTransformPoint(hitPosition);
            // Scale it to image position if needed
            float offsetX = (hitLocalPosition.x - prevDragMapLocalPosition.x) * LocalPositionScaleX1000;
            float offsetY = (hitLocalPosition.y - prevDragMapLocalPosition.y) * LocalPositionScaleX1000;

            mapView.AddMapOffset(new Vector2(offsetX, offsetY));
            // Replacing the anchor makes each call add only the movement since the previous call.
            prevDragMapLocalPosition = hitLocalPosition;
        }

        public void OnStopDragMap(Hand handId)
        {
            Debug.Log("[BusinessMinimapMenuController::OnStopDragMap]");

            if (!startDrag)
            {
                return;
            }
            // Ending the drag resets the anchor; OnStartDragMap sets a fresh one when the next
            // drag begins.
            startDrag = false;
            prevDragMapLocalPosition = Vector3.zero;
        }

        public void OnPublicSpacesButtonClicked()
        {
            Debug.Log("[BusinessMinimapMenuController::OnPublicSpacesButtonClicked]");
            // Announces the panel as hidden before deactivating it; deactivation runs OnDisable
            // and drops this panel's subscriptions. The list is opened at the panel's position and
            // Euler angles.
            EventBus.TriggerEvent(new VRMeeting.Events.Minimap.MinimapPanelVisibleEvent(gameObject, false));
            gameObject.SetActive(false);
            EventBus.TriggerEvent(new VfbShowPublicSpaceListUiEvent(PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.MINI_MAP, transform.position, transform.eulerAngles));
        }

        public void OnSwitchBuildingButtonClicked()
        {
            Debug.Log("[BusinessMinimapMenuController::OnSwitchBuildingButtonClicked]");

            EventBus.TriggerEvent(new VRMeeting.Events.Minimap.MinimapPanelVisibleEvent(gameObject, false));
            gameObject.SetActive(false);
            // Same hide sequence as the public spaces button, but this event takes the rotation as
            // a quaternion.
            EventBus.TriggerEvent(new Events.UsersProfile.OpenOrCloseSwitchBuildingPanelEvent(PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.MINI_MAP, transform.position, transform.rotation));
        }

        public void OnGridViewButtonClicked()
        {
            Debug.Log("[BusinessMinimapMenuController::OnGridViewButtonClicked]");

            // Rebuilds the dropdown with the All option before the view switches to the grid of
            // all floors.
            InitializeFloorDropDown(true);

            mapView.ShowGridView(portalList, mapFloorData, currentShowFloorIndex, this);
        }

        public void OnOneMapViewButtonClicked()
        {
            Debug.Log("[BusinessMinimapMenuController::OnOneMapViewButtonClicked]");

            // The All index -1 has no entry in the single-map dropdown, so it falls back to floor
            // 0 before the rebuild.
            if (currentShowFloorIndex == -1)
            {
                currentShowFloorIndex = 0;
            }

            InitializeFloorDropDown();
            mapView.ShowOneMapView();
        }

        public void OnFloorButtonClicked(int floorIndex)
        {
            Debug.Log($"[BusinessMinimapMenuController::OnFloorButtonClicked] FloorIndex: {floorIndex}");

            // Once past this guard, the texture is shown, the portal pass restarts for the new
            // floor and the selection is broadcast. With -1 the texture stays and the portal pass
            // logs an error and ends.
            if (mapView.IsMapAutoAdjusting)
            {
                // Do nothing
                return;
            }

            currentShowFloorIndex = floorIndex;

            ShowFloor(currentShowFloorIndex);

            if (showPortalsCoroutine != null)
            {
                StopCoroutine(showPortalsCoroutine);
            }
            showPortalsCoroutine = ShowPortalsCoroutine(currentShowFloorIndex);
            StartCoroutine(showPortalsCoroutine);

            EventBus.TriggerEvent(new VRMeeting.Events.Minimap.FloorDropDownSelectedEvent(floorIndex));
        }

        public void OnLocateSelfButtonClicked()
        {
            Debug.Log("[BusinessMinimapMenuController::OnLocateSelfButtonClicked]");

            if (mapView.IsMapAutoAdjusting)
            {
                // Do nothing
                return;
            }

            Transform headTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

            // Unlike GetTheFloorWhereIAmAt this starts at -1, so a head outside every band selects
            // -1 in the dropdown instead of floor 0.
            int floorIndex = -1;
            for (int i = 0; i < mapFloorData.Floors.Length; ++i)
            {
                // Judge which floor user is
                if (headTransform.position.y < mapFloorData.Floors[i].MaxY && headTransform.position.y >= mapFloorData.Floors[i].MinY)
                {
                    floorIndex = i;
                    break;
                }
            }

            mapView.SelectOnFloorDropDownItem(floorIndex);
            // The centring animation runs as a coroutine owned by this component.
            StartCoroutine(mapView.MoveSelfIndicatorToCenterCoroutine());
        }

        public void OnZoomInButtonClicked()
        {
            Debug.Log("[BusinessMinimapMenuController::OnZoomInButtonClicked]");

            if (mapView.IsMapAutoAdjusting)
            {
                // Do nothing
                return;
            }

            // Clamped at the last step. Example: from index 1 (1.0) one press gives 1.5, and at
            // index 5 (3.0) further presses stay at 3.0.
            mapScaleIndex = Mathf.Min(mapScaleIndex + 1, mapScales.Length - 1);
            mapView.SetMapScale(mapScales[mapScaleIndex]);
        }

        public void OnZoomOutButtonClicked()
        {
            Debug.Log("[BusinessMinimapMenuController::OnZoomOutButtonClicked]");

            if (mapView.IsMapAutoAdjusting)
            {
                // Do nothing
                return;
            }

            // Clamped at index 0, so the map never zooms out below 0.5.
            mapScaleIndex = Mathf.Max(mapScaleIndex - 1, 0);
            mapView.SetMapScale(mapScales[mapScaleIndex]);
        }

        public void OnCloseButtonClicked()
        {
            Debug.Log("[BusinessMinimapMenuController::OnCloseButtonClicked]");
            // Closing is left to whoever handles CloseMinimapEvent; the panel does not deactivate
            // itself here.
            EventBus.TriggerEvent(new VRMeeting.Events.Minimap.CloseMinimapEvent());
        }

        void ShowFloor(int floorIndex)
        {
            Debug.Log($"[BusinessMinimapMenuController::ShowFloor] FloorIndex: {floorIndex}");

            // Out-of-range indices, including -1, leave the current texture in place.
            if (floorIndex >= 0 && floorIndex < mapList.Count)
            {
                // Show texture
                mapView.SetMapImage(mapList[floorIndex]);
            }
        }
        /// <summary>
        /// Makes two passes over all portals. The first waits for each portal's data, then requests
        /// org meeting data for on-floor tokens not yet cached, waiting on each callback in turn.
        /// The second waits again and creates a button for each on-floor portal whose data is now
        /// cached. Each pass yields one extra frame per portal, so n portals take at least 2n
        /// frames.
        /// </summary>
        IEnumerator ShowPortalsCoroutine(int floorIndex)
        {
            Debug.Log("[BusinessMinimapMenuController::ShowPortalsCoroutine]");

            if (portalList == null)
            {
                Debug.LogError("[BusinessMinimapMenuController::ShowPortalsCoroutine] Portal list is null.");
                yield break;
            }
            // An invalid index, including -1, ends the pass before the existing portal buttons are
            // cleared.
            if (floorIndex < 0 || floorIndex >= mapFloorData.Floors.Length)
            {
                Debug.LogError("[BusinessMinimapMenuController::ShowPortalsCoroutine] Floor index invalid.");
                yield break;
            }

            // Get floor bounds
            float floorCenterX = (mapFloorData.MinX + mapFloorData.MaxX) * 0.5f;
            // Bounds come from the map-wide X/Z extents, so every floor shares one projection.
            // Example: MinX -10 and MaxX 30 give centre 10 and length 40.
            float floorCenterZ = (mapFloorData.MinZ + mapFloorData.MaxZ) * 0.5f;
            float floorLengthX = Mathf.Abs(mapFloorData.MaxX - mapFloorData.MinX);
            float floorLengthZ = Mathf.Abs(mapFloorData.MaxZ - mapFloorData.MinZ);

            // Show portal 
            mapView.CleanPortalButtons();

            Debug.Log("[BusinessMinimapMenuController::ShowPortalsCoroutine] Check whether need to fetch data from server.");
            // To all portals to check if this room token has been loaded
            for (int i = 0; i < portalList.Length; ++i)
            {
                // Refresh for portal owner attached, because portal owner is late to start.

                while (portalList[i].NormalBtn.Data.Count <= 0)
                {
                    // The whole pass waits here until this portal has at least one data entry;
                    // later portals wait behind it.
                    yield return null;
                }

                yield return null;

                // Same band rule as floor detection: MinY inclusive, MaxY exclusive.
                if (portalList[i].transform.position.y < mapFloorData.Floors[floorIndex].MaxY &&
                    portalList[i].transform.position.y >= mapFloorData.Floors[floorIndex].MinY)
                {
                    AltatroSuperAppPortalModel tempFirstData = null;
                    if (portalList[i].NormalBtn.Data.Count > 0)
                    {
                        tempFirstData = portalList[i].NormalBtn.Data[0];
                    }

                    // Only tokens without cached org meeting data trigger a request.
                    if (tempFirstData != null && !string.IsNullOrEmpty(portalList[i].NormalBtn.Data[0].RoomToken) &&
                        VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(tempFirstData.RoomToken) == null)
                    {
                        // The callback only clears this flag; whether the fetch produced data is
                        // judged in the second pass by looking up the cache again.
                        bool waiting = true;
                        VRMeetingViverseForBusinessManager.Instance.RetrieveOrgMeetingTypeByRoomToken(tempFirstData.RoomToken,
                            delegate
                            {
                                waiting = false;
                            });

                        while (waiting)
                        {
                            yield return null;
                        }
                    }
                }
            }

            // Iterate every floor portal, because portal height is a little bit different
            Debug.Log("[BusinessMinimapMenuController::ShowPortalsCoroutine] Data is all ready, now iterate to add portal button.");
            for (int i = 0; i < portalList.Length; ++i)
            {
                // Refresh for portal owner attached, because portal owner is late to start.

                while (portalList[i].NormalBtn.Data.Count <= 0)
                {
                    yield return null;
                }

                yield return null;

                if (portalList[i].transform.position.y < mapFloorData.Floors[floorIndex].MaxY &&
                    portalList[i].transform.position.y >= mapFloorData.Floors[floorIndex].MinY)
                {
                    AltatroSuperAppPortalModel tempFirstData = null;
                    if (portalList[i].NormalBtn.Data.Count > 0)
                    {
                        tempFirstData = portalList[i].NormalBtn.Data[0];
                    }

                    if (tempFirstData != null)
                    {
                        if (!string.IsNullOrEmpty(portalList[i].NormalBtn.Data[0].RoomToken))
                        {
                            // Create portal button for this floor
                            OrgMeetingAndTypeModel orgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(tempFirstData.RoomToken);
                            // Portals whose data is still not cached after the first pass get no
                            // button and no log entry.
                            if (orgMeetingData != null)
                            {
                                Debug.Log($"[BusinessMinimapMenuController::ShowPortalsCoroutine] Create portal button for room with token: {tempFirstData.RoomToken}, name: {orgMeetingData.name}.");
                                // The view receives the portal's world position, the shared bounds
                                // and the portal's full data list, not only its first entry.
                                mapView.CreatePortalButton(portalList[i].transform.position,
                                                            floorCenterX, floorCenterZ, floorLengthX, floorLengthZ,
                                                            orgMeetingData.name, portalList[i].NormalBtn.Data, this);
                            }
                        }
                        else
                        {
                            Debug.LogError($"[BusinessMinimapMenuController::ShowPortalsCoroutine] Room token is null or empty at floorIndex: {floorIndex}, portal index: {i}");
                        }
                    }
                    else
                    {
                        Debug.LogError($"[BusinessMinimapMenuController::ShowPortalsCoroutine] No tempFirstData, i : {i}");
                    }
                }
                else
                {
                    // Portals on other floors also reach this branch, so it logs once for each of
                    // them on every pass.
                    Debug.LogError("[BusinessMinimapMenuController::ShowPortalsCoroutine] Portal position is not in the floor.");
                }
            }
        }

        /// <summary>
        /// Called every frame and skips -1. The self indicator is visible only while the head is
        /// within the shown floor's band, and portal icons are repositioned with the same map-wide
        /// bounds used when they were created.
        /// </summary>
        void UpdateIcons(int floorIndex)
        {
            if (floorIndex == -1)
            {
                return;
            }

            Transform headTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;

            bool activeSelf = false;
            // Judge which floor user is, hide if not current floor
            if (headTransform.position.y < mapFloorData.Floors[floorIndex].MaxY &&
                headTransform.position.y >= mapFloorData.Floors[floorIndex].MinY)
            {
                activeSelf = true;
            }
            else
            {
                activeSelf = false;
            }

            // Get floor bounds
            float floorCenterX = (mapFloorData.MinX + mapFloorData.MaxX) * 0.5f;
            float floorCenterZ = (mapFloorData.MinZ + mapFloorData.MaxZ) * 0.5f;
            float floorLengthX = Mathf.Abs(mapFloorData.MaxX - mapFloorData.MinX);
            float floorLengthZ = Mathf.Abs(mapFloorData.MaxZ - mapFloorData.MinZ);

            // Update player indicator
            mapView.UpdateSelfIndicatorTransform(headTransform, floorCenterX, floorCenterZ, floorLengthX, floorLengthZ, activeSelf);

            // Update portals position
            mapView.UpdatePortalPosition(floorCenterX, floorCenterZ, floorLengthX, floorLengthZ);
        }

        private void OnShowMiniMapGridBtnTutorialLightEvent(ShowMiniMapGridBtnTutorialLightEvent evt)
        {
            // Forwards the tutorial flag to the view's highlight.
            mapView.ShowTutorialHighlight(evt.isEnable);
        }

        private void OnShowGridViewMapTutorialEvent(ShowGridViewMapTutorialEvent evt)
        {
            // Opens grid view exactly as the button does, then asks the view to switch its toggle
            // to match.
            OnGridViewButtonClicked();
            mapView.SwitchToGridToggle();
        }
    }
}
