/*
 * Drives the lobby's personal-space picker: a horizontal carousel of scene items, then the chain
 * of web calls that books and joins a personal-space room. The carousel state lives in three lists
 * that share one position index: the configured scene entries, the spawned item controllers and
 * the per-item angle records. Selecting an item sets target angles, and a coroutine eases every
 * item toward them, placing and scaling each one by its angle. Starting a meeting locks the UI and
 * goes through area lookup, booking, joining and app-id setup before raising the start-meeting
 * event. Any failure along that chain opens an error dialog whose confirm button unlocks the UI.
 */
namespace VRMeeting.NewLobby {
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.UI;
    using CommonComponent;
    using TMPro;
    using UnityEngine;
    using VRMeeting;
    using VRMeeting.Events.TelemetryEvents;
    using VRMeeting.Events.UI;
    using VRMeeting.Menu.InteractionMenu;
    using VRMeeting.NewLobby.Events.UI;
    using VRMeeting.NoneVR.UICanvas;
    using VRMeeting.sceneAssetBundle;
    using VRMeeting.Session;
    using VRMeeting.Multiplayer;
    using VRMeeting.Dialog;
    using SmartLocalization;

    /// <summary>
    /// Reacts to lobby events from its base class and to asset-bundle download progress, and keeps
    /// the selected position in currentindex.
    /// </summary>
    public class NewlobbyPersonalSpaceSelectController : NewLobbyBaseController {
        /// <summary>
        /// Layout and timing settings shared by every carousel item.
        /// </summary>
        [System.Serializable]
        public class UIModeClass
        {
            public Vector3 ModePosition;
            public Vector3 ModeScale;
            [Range(0.0f, 1.0f)]
            public float ModeScalerDecrease;
            /// <summary>
            /// Angular spacing in degrees between neighbouring items; UpdateEditorUI also uses
            /// multiples of it as the bounds of its scale bands.
            /// </summary>
            public float ModeTheta;
            public float fadeoutDuration
            {
                get { return FadeDuration; }
            }

            public float a = 3;
            public float b = 1;
            /// <summary>
            /// Seconds an animated rotation lasts; RotateEditorUI divides its timer by this to get
            /// the lerp fraction.
            /// </summary>
            public float Duration = 0.5f;
            private float FadeDuration = 0.5f;
        }

        /// <summary>
        /// Per-item carousel state: the spawned object, its current and target angle and its
        /// position in the scene list.
        /// </summary>
        [System.Serializable]
        public class EditorUIClass
        {
            public GameObject EditorUIObject;
            /// <summary>
            /// Degrees from the centre slot; 0 means the item sits in the selected position.
            /// </summary>
            public float Angle;
            public float TargetAngle;
            /// <summary>
            /// Set to the item's position at creation, so lookups by Index match list positions.
            /// </summary>
            public int Index;
            public bool enabled = true;
        }

        [SerializeField]
        private TextMeshProUGUI sceneTitle;
        
        [SerializeField]
        private TextMeshProUGUI sceneDescription;
        
        [SerializeField]
        private GameObject customScenePrefab;

        [SerializeField]
        private Transform customSceneRoot;
        
        /// <summary>
        /// Scene entries in carousel order; their position is the index used for every other list
        /// and for the download checks.
        /// </summary>
        [SerializeField]
        private List<SceneKeyMappingClass> customSceneTexture;
        
        [SerializeField]
        private InteractButton leftArrow;
        
        [SerializeField]
        private InteractButton rightArrow;
        
        [SerializeField]
        private InteractButton cancelBtn;
        
        [SerializeField]
        private InteractButton enterBtn;
        
        [SerializeField]
        private CanvasGroup canvasGroup;
        
        [SerializeField]
        private Image backgroundTexture;
        
        /// <summary>
        /// Download indicator panel; while it is active, OnDownloadProgress updates its text.
        /// </summary>
        [SerializeField]
        private GameObject downloadAsset;
        
        [SerializeField]
        private TextMeshProUGUI downloadContent;

        [SerializeField]
        private TextMeshProUGUI downloadProgress;

        [SerializeField]
        private UIModeClass CurrentUISetting = new UIModeClass();

        /// <summary>
        /// Item controllers, filled in the same order as customSceneTexture.
        /// </summary>
        private List<SceneItemController> sceneItemController = new List<SceneItemController>();
        /// <summary>
        /// Angle records, one per item, in the same order as sceneItemController.
        /// </summary>
        private List<EditorUIClass> CurrentControlUI = new List<EditorUIClass>();

        private float RotateAngle;
        /// <summary>
        /// Elapsed time of the current rotation; SelectEditorUI resets it to 0 and RotateEditorUI
        /// runs while it stays at or below Duration.
        /// </summary>
        private float Timer;
        /// <summary>
        /// Guards against starting a second rotation coroutine while one is running.
        /// </summary>
        private bool IsRotating;
        /// <summary>
        /// True only when the requested scene name matched one of the configured keys.
        /// </summary>
        private bool isLinkTargetPerosnalSpaceValid = false;
        /// <summary>
        /// Position of the selected item in the three parallel lists.
        /// </summary>
        private int currentindex;

        private readonly string comingSoonLocalizationKey = "STRING_PDS_SyncMenu_ComingSoon";
        private string photonAppId = "";
        private string photonVoiceAppId = "";

        /// <summary>
        /// One configured scene: its textures, lock state, key and localization keys for title and
        /// description.
        /// </summary>
        [System.Serializable]
        public class SceneKeyMappingClass {
            public Sprite customSceneTexture;

            public Sprite backgroundTexture;
            
            public bool isLock;

            /// <summary>
            /// Matched against the lower-cased requested scene name, so keys need to be stored in
            /// lower case to match.
            /// </summary>
            public string customSceneKey = "";
            
            public string customSceneTitle = "";

            public string customSceneDescription = "";
        }

        /// <summary>
        /// Subscribes to download progress while enabled; OnDisabled removes the same handler so
        /// events stop once the object is disabled.
        /// </summary>
        protected override void OnEnabled()
        {
            EventBus.StartListeningEvent<AssetBundleAgendaProgressEvent>(OnDownloadProgress);
            downloadAsset.SetActive(false);
        }

        protected override void OnDisabled()
        {
            EventBus.StopListeningEvent<AssetBundleAgendaProgressEvent>(OnDownloadProgress);
        }

        /// <summary>
        /// Handles progress only for scenes whose name contains "lofi" and only while the download
        /// panel is showing.
        /// </summary>
        private void OnDownloadProgress(AssetBundleAgendaProgressEvent theEvent)
        {
            if (!theEvent.Scene.Contains("lofi"))
            {
                return;
            }
            
            // The last character of the scene name is read as a one-based number and compared with
            // currentindex + 1; for example, currentindex 2 matches a name ending in "3".
            if(downloadAsset.activeSelf && int.Parse(theEvent.Scene.Substring(theEvent.Scene.Length - 1, 1)) == currentindex + 1)
            {
                // On completion the panel hides, and a forced immediate join that was waiting in
                // OnNewlobbyBtnClicked for this download now starts the meeting.
                if(theEvent.Progress >= 1)
                {
                    downloadProgress.text = "100%";
                    downloadAsset.SetActive(false);

                    // do request room directly
                    if (ExtendArgumentUtils.BForceJoinPersonalSpaceASAP && isLinkTargetPerosnalSpaceValid)
                    {
                        if (!VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitState))
                        {
                            OnStartMeetingButtonClicked();
                        }
                    }
                }
                else
                {
                    // Truncates rather than rounds: a progress of 0.456 shows "45 %".
                    downloadProgress.text = ((int)(theEvent.Progress * 100)).ToString() + " %";
                }
            }
        }

        /// <summary>
        /// On opening the picker, selects either the scene passed in for an immediate forced join
        /// or the one entered last time, falling back to position 0.
        /// </summary>
        protected override void OnNewlobbyBtnClicked(NewLobbyBtnClickedEvent theEvent){
            if(theEvent.btnType == NewLobbyLandingBtnType.LobbyPersonalSpaceBtn)
            {
                int index = 0;
                isLinkTargetPerosnalSpaceValid = false;
                string targetScene = "";
                // The immediate forced-join target takes priority over the saved scene.
                if (ExtendArgumentUtils.BForceJoinPersonalSpaceASAP)
                {
                    targetScene = ExtendArgumentUtils.TargetPersonalSpaceASAP;
                }
                else
                {
                    targetScene = VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreviousEnteredPersonalSpace;
                }
                if (string.IsNullOrEmpty(targetScene))
                {
                    index = 0;
                    isLinkTargetPerosnalSpaceValid = false;
                }
                else
                {
                    // No break, so if several keys match, the last matching position wins; no
                    // match leaves index 0 and the flag false.
                    for (int indexer = 0; indexer < customSceneTexture.Count; indexer++)
                    {
                        if (string.Compare(targetScene.ToLower(), customSceneTexture[indexer].customSceneKey) == 0)
                        {
                            index = indexer;
                            isLinkTargetPerosnalSpaceValid = true;
                        }
                    }
                }
                Debug.LogFormat("[NewlobbyPersonalSpaceSelectController]: Previous entered personal space is {0}, current select scene index is {1}, ", VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreviousEnteredPersonalSpace, index);
                
                // Snaps the carousel to the choice without animation.
                DirectRotateToTarget(index);

                bool isSceneReady = false;
                // Position 0 is never checked for download; other positions need the lofi room
                // downloaded, or are treated as ready when no asset-bundle manager exists.
                if (index != 0)
                {
                    if (VRMeetingScenesAssetBundleManager.Instance)
                    {
                        if (!VRMeetingScenesAssetBundleManager.Instance.CheckLofiRoomDownloaded(index))
                        {
                            isSceneReady = false;
                            downloadAsset.SetActive(true);
                        }
                        else
                        {
                            isSceneReady = true;
                            downloadAsset.SetActive(false);
                        }
                    }
                    else
                    {
                        isSceneReady = true;
                        downloadAsset.SetActive(false);
                    }
                }
                else
                {
                    isSceneReady = true;
                    downloadAsset.SetActive(false);
                }

                // An immediate forced join with a valid target starts at once if the scene is
                // ready, unless the wait state was already visited.
                if (ExtendArgumentUtils.BForceJoinPersonalSpaceASAP && isLinkTargetPerosnalSpaceValid && !VRMeetingAppFlowSupportingData.IsStateVisited(VRMeetingStateEnum.WaitState))
                {
                    if (isSceneReady)
                    {
                        OnStartMeetingButtonClicked();
                        return;
                    }
                    // When the scene is not yet downloaded, the arrows are locked so the selection
                    // cannot change before OnDownloadProgress starts the meeting.
                    leftArrow.SetBtnEnable(false);
                    rightArrow.SetBtnEnable(false);
                }
            }
        }

        /// <summary>
        /// Builds the carousel and hides cancel when either forced-join flag is set, so the user
        /// cannot back out of a direct link.
        /// </summary>
        protected override void OnNewlobbyInitialUI(NewLobbyInitialUIEvent theEvent){
            InitEditorModeControllerUI();
            if (ExtendArgumentUtils.BForceJoinPersonalSpace || ExtendArgumentUtils.BForceJoinPersonalSpaceASAP)
            {
                cancelBtn.gameObject.SetActive(false);
            }
        }

        #region UI

        /// <summary>
        /// Resets rotation state and spawns one item per configured scene; it must run before any
        /// selection, because the other methods index into the lists it fills.
        /// </summary>
        private void InitEditorModeControllerUI(){
            
            // Stops any rotation still running, so it cannot touch the records being rebuilt.
            StopAllCoroutines();
            
            IsRotating = false;

            RotateAngle = 0;

            Timer = 666;

            currentindex = 0;

            CurrentControlUI.Clear();
            // Locked entries show the coming-soon title, are not clickable and show a lock icon.
            for (int i = 0; i < customSceneTexture.Count; i++)
            {
                GameObject go = Instantiate(customScenePrefab, customSceneRoot);
                SceneItemController sceneItemControllerTmp = go.GetComponent<SceneItemController>();
                sceneItemControllerTmp.SetIndex(i);
                sceneItemControllerTmp.SetCustomSceneKey(customSceneTexture[i].customSceneKey);
                if (customSceneTexture[i].isLock)
                {
                    sceneItemControllerTmp.SetCustomSceneTitle(comingSoonLocalizationKey);
                    sceneItemControllerTmp.SetBtnEnable(false);
                    sceneItemControllerTmp.SetLockIcon(true);
                }
                else
                {
                    sceneItemControllerTmp.SetCustomSceneTitle(customSceneTexture[i].customSceneTitle);
                }
                sceneItemControllerTmp.SetSceneTex(customSceneTexture[i].customSceneTexture);
                // Pressing an item routes its index to SelectEditorUI.
                sceneItemControllerTmp.SetPressedCallback(OnSceneItemPressed);
                sceneItemController.Add(sceneItemControllerTmp);

                EditorUIClass theUIClass = new EditorUIClass();
                theUIClass.EditorUIObject = go;
                theUIClass.Index = i;
                theUIClass.EditorUIObject.SetActive(true);
                // Initial angles fan out from item 0: with ModeTheta 30, items sit at 0, 30, 60
                // and so on.
                theUIClass.Angle = CurrentUISetting.ModeTheta * i;
                theUIClass.enabled = true;
                CurrentControlUI.Add(theUIClass);
            }
        }

        private void OnSceneItemPressed(int index)
        {
            SelectEditorUI(index);
        }
        
        /// <summary>
        /// Places and scales one item from its angle and refreshes the title, description and
        /// background for the selection.
        /// </summary>
        private void UpdateEditorUI(int index)
        {
            // The horizontal offset is a times the sine of the angle in degrees; y keeps the
            // item's current height and z is 0.
            CurrentControlUI[index].EditorUIObject.transform.localPosition = CurrentUISetting.ModePosition + new Vector3(CurrentUISetting.a * Mathf.Sin((CurrentControlUI[index].Angle / 180.0f) * Mathf.PI), CurrentControlUI[index].EditorUIObject.transform.localPosition.y, 0f);
            // The sign is dropped, so items left and right of centre at equal distance get the
            // same scale.
            float angle = Mathf.Abs(CurrentControlUI[index].Angle) % 360;

            // Clears the forced-pressed look on every unselected, unlocked item;
            // UpdateArrowBtnStatus sets it on the selected one.
            if (currentindex != index && !customSceneTexture[index].isLock)
            {
                sceneItemController[index].SetIconForcePressed(false);
            }
            
            // Title and description change only once the selected item's angle is 0, which happens
            // at the end of a rotation.
            if (angle == 0 && currentindex == index)
            {
                string titleString = LanguageManager.Instance.GetTextValue(sceneItemController[index].GetCustomSceneTitleKey());
                sceneTitle.text = titleString;
                sceneDescription.text = LanguageManager.Instance.GetTextValue(customSceneTexture[index].customSceneDescription);
                CurrentControlUI[index].EditorUIObject.transform.localScale = CurrentUISetting.ModeScale;
            }
            else if (angle > 0 && angle <= CurrentUISetting.ModeTheta)
            {
                // First band shrinks linearly from ModeScale to ModeScale minus 0.5; with
                // ModeTheta 30, angle 15 gives ModeScale minus 0.25 on each axis.
                CurrentControlUI[index].EditorUIObject.transform.localScale = CurrentUISetting.ModeScale - (Vector3.one * 0.5f * ((angle-0f)/ CurrentUISetting.ModeTheta));
            }
            else if (angle > CurrentUISetting.ModeTheta && angle <= CurrentUISetting.ModeTheta * 2)
            {
                // Second band starts from half of ModeScale; with ModeTheta 30, angle 45 gives
                // ModeScale times 0.5 minus 0.125.
                CurrentControlUI[index].EditorUIObject.transform.localScale = CurrentUISetting.ModeScale*0.5f - (Vector3.one * 0.25f * ((angle-CurrentUISetting.ModeTheta) / CurrentUISetting.ModeTheta));
            }
            else if (angle > CurrentUISetting.ModeTheta * 2 && angle <= CurrentUISetting.ModeTheta * 3)
            {
                // Third band starts from a quarter of ModeScale; beyond three spacings the item is
                // hidden by zero scale.
                CurrentControlUI[index].EditorUIObject.transform.localScale = CurrentUISetting.ModeScale * 0.25f - (Vector3.one * 0.25f * ((angle - CurrentUISetting.ModeTheta * 2) / CurrentUISetting.ModeTheta));
            }
            else
            {
                CurrentControlUI[index].EditorUIObject.transform.localScale = Vector3.zero;
            }

            // Items more than two positions from the selection are always hidden, whatever their
            // angle.
            if (Mathf.Abs(currentindex - index) > 2)
            {
                CurrentControlUI[index].EditorUIObject.transform.localScale = Vector3.zero;
            }
            
            // The background always follows the selected entry, even mid-rotation.
            backgroundTexture.sprite = customSceneTexture[currentindex].backgroundTexture;
        }

        /// <summary>
        /// Animated selection by item Index; does nothing while the object is inactive, because a
        /// coroutine cannot be started there.
        /// </summary>
        public void SelectEditorUI(int number)
        {
            // Returning early also leaves currentindex unchanged.
            if(!this.gameObject.activeInHierarchy){
                return;
            }

            int ret = 0;
            // Looks up the list position for the requested Index.
            for (int i = 0; i < CurrentControlUI.Count; i++)
            {
                if(CurrentControlUI[i].Index == number){
                    currentindex = i;
                    ret = i;
                    break;
                }
            }

            for (int i = 0; i < CurrentControlUI.Count; i++) {
                // Targets put the chosen item at 0 and the others at multiples of ModeTheta; with
                // ModeTheta 30 and item 2 chosen, item 0 targets -60 and item 3 targets 30.
                CurrentControlUI[i].TargetAngle = (i - ret) * CurrentUISetting.ModeTheta;
            }

            // Restarting the timer lets a click during a rotation redirect the running coroutine,
            // which reads the new targets each frame.
            Timer = 0.0f;

            if (!IsRotating)
            {
                IsRotating = true;

                StartCoroutine(RotateEditorUI());
            }
        }

        /// <summary>
        /// Same targeting as SelectEditorUI, but applies it in one step and updates the arrows
        /// immediately.
        /// </summary>
        private void DirectRotateToTarget(int number)
        {
            int ret = 0;
            for (int i = 0; i < CurrentControlUI.Count; i++)
            {
                if (CurrentControlUI[i].Index == number)
                {
                    currentindex = i;
                    ret = i;
                    break;
                }
            }
            for (int i = 0; i < CurrentControlUI.Count; i++)
            {
                CurrentControlUI[i].TargetAngle = (i - ret) * CurrentUISetting.ModeTheta;
            }
            
            for (int i = 0; i < CurrentControlUI.Count; i++)
            {
                // A lerp fraction of 1 moves each angle straight to its target.
                CurrentControlUI[i].Angle = Mathf.Lerp(CurrentControlUI[i].Angle, CurrentControlUI[i].TargetAngle, 1f);
                UpdateEditorUI(i);
            }
            
            UpdateArrowBtnStatus();
            Timer = 666;
        }

        /// <summary>
        /// Ends a running rotation by jumping every item to its target and clearing the rotation
        /// state.
        /// </summary>
        private void LeaveBookMeetingPage()
        {
            if (IsRotating)
            {
                StopAllCoroutines();

                for (int i = 0; i < CurrentControlUI.Count; i++) {
                    CurrentControlUI[i].Angle = Mathf.Lerp(CurrentControlUI[i].Angle, CurrentControlUI[i].TargetAngle, 1f);
                    UpdateEditorUI(i);
                }

                IsRotating = false;

                Timer = 666;
            }
        }

        /// <summary>
        /// Each frame moves every angle toward its target by Timer / Duration of the remaining gap,
        /// easing out; Mathf.Lerp clamps the fraction at 1, so the last frame lands on the target.
        /// </summary>
        private IEnumerator RotateEditorUI(){
            UpdateArrowBtnStatus();
            // The timer is checked before it advances, so one frame past Duration still runs with
            // the fraction clamped.
            while(Timer <= CurrentUISetting.Duration){
                yield return null;

                Timer += Time.deltaTime;
                for (int i = 0; i < CurrentControlUI.Count; i++) {
                    // Because Angle is overwritten each frame, this is not a linear path from the
                    // start angle.
                    CurrentControlUI[i].Angle = Mathf.Lerp(CurrentControlUI[i].Angle, CurrentControlUI[i].TargetAngle, Timer / CurrentUISetting.Duration);
                    UpdateEditorUI(i);
                }
            }

            // Clearing the flag lets the next selection start a new coroutine.
            IsRotating = false;

            Timer = 666;
        }

        /// <summary>
        /// Enables each arrow unless the selection is at that end, marks the selected unlocked item
        /// as pressed and shows the download panel when the selected scene's lofi room is missing.
        /// </summary>
        private void UpdateArrowBtnStatus()
        {
            if (currentindex == 0)
            {
                leftArrow.SetBtnEnable(false);
                rightArrow.SetBtnEnable(true);
            }
            else if (currentindex == sceneItemController.Count - 1)
            {
                leftArrow.SetBtnEnable(true);
                rightArrow.SetBtnEnable(false);
            }
            else
            {
                leftArrow.SetBtnEnable(true);
                rightArrow.SetBtnEnable(true);
            }
            
            // Locked items never get the pressed look.
            if (!customSceneTexture[currentindex].isLock)
            {
                sceneItemController[currentindex].SetIconForcePressed(true);
            }

            // Position 0 never shows the download panel; with no asset-bundle manager the panel
            // state is left as it is.
            if (currentindex == 0)
            {
                downloadAsset.SetActive(false);
            }
            else
            {
                if (VRMeetingScenesAssetBundleManager.Instance)
                {
                    if (!VRMeetingScenesAssetBundleManager.Instance.CheckLofiRoomDownloaded(currentindex))
                    {
                        downloadAsset.SetActive(true);
                    }
                    else
                    {
                        downloadAsset.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the enabled flag of the item whose Index matches, or false when none does.
        /// </summary>
        public bool QueryControlUIEnabled(int number) {
            bool isEnabled = false;

            for (int i = 0; i < CurrentControlUI.Count; i++) {
                if (CurrentControlUI[i].Index == number)
                {
                    isEnabled = CurrentControlUI[i].enabled;
                    break;
                }
            }

            return isEnabled;
        }
        #endregion
        /// <summary>
        /// Moves one step right and animates there; the right arrow is disabled at the last
        /// position, which keeps the index in range.
        /// </summary>
        public void OnRightBtnClicked(){
            currentindex++;
            SelectEditorUI(currentindex);
            UpdateArrowBtnStatus();
        }

        /// <summary>
        /// Moves one step left; the left arrow is disabled at position 0.
        /// </summary>
        public void OnLeftBtnClicked(){
            currentindex--;
            SelectEditorUI(currentindex);
            UpdateArrowBtnStatus();
        }

        /// <summary>
        /// Returns the scene key of the selected item, not its title.
        /// </summary>
        public string GetCurrentSelectSceneTitle()
        {
            return sceneItemController[currentindex].GetCustomSceneKey();
        }

        /// <summary>
        /// Dims the panel and disables every control before the web calls, so the selection cannot
        /// change while the join is in progress.
        /// </summary>
        public void OnStartMeetingButtonClicked(){
            canvasGroup.alpha = 0.5f;
            leftArrow.SetBtnEnable(false);
            rightArrow.SetBtnEnable(false);
            cancelBtn.SetBtnEnable(false);
            enterBtn.SetBtnEnable(false);
            foreach (var item in sceneItemController)
            {
                item.SetBtnEnable(false);
            }
            
            // First step of the chain: area lookup, booking, joining the file room, then starting
            // the meeting.
            GetAreaKey();
        }
        
        /// <summary>
        /// Does the same lock-and-start as OnStartMeetingButtonClicked, but only when the check
        /// passed.
        /// </summary>
        private void OnWaitingForCheckAssetbundle(bool bResult)
        {
            if (bResult)
            {
                canvasGroup.alpha = 0.5f;
                leftArrow.SetBtnEnable(false);
                rightArrow.SetBtnEnable(false);
                cancelBtn.SetBtnEnable(false);
                enterBtn.SetBtnEnable(false);
                foreach (var item in sceneItemController)
                {
                    item.SetBtnEnable(false);
                }
            
                GetAreaKey();
            }
        }

        public void OnCancelButtonClicked(){
            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.CancelSelectPersonalSpaceBtn, false));
        }

        /// <summary>
        /// Asks the room-management service for the server area that matches the user's country
        /// code.
        /// </summary>
        private void GetAreaKey()
        {
            Debug.Log("[NewlobbyPersonalSpaceSelectController] : Start Get Area Key...");
            
            var test = new WebServiceRoomManagementHelper();
            test.GetServerAreaData(VRMeetingDataManager.instance.IPData.CountryCode, OnGetServerCallback);
        }

        /// <summary>
        /// A result code of 1 is success; anything else shows the error dialog and stops the chain.
        /// </summary>
        private void OnGetServerCallback(AccountBaseResult sbResult)
        {
            if (sbResult.nResultCode != 1)
            {
                Debug.LogError("[NewlobbyPersonalSpaceSelectController] Fail Get Mapping Server, Error code is " + sbResult.nResultCode);
                CreateOverlayPanel();
                return;
            }
            
            var areaKey = "";
        
            var serverAreaData = (ServerAreaData)sbResult.GetResultObject();
        
            // CN keeps its own area and every other value, AP included, is booked in the US area.
            if (serverAreaData.area == MeetingRoomArea.US)
            {
                areaKey = MeetingRoomArea.US;
            }
            else if (serverAreaData.area == MeetingRoomArea.CN)
            {
                areaKey = MeetingRoomArea.CN;
            }
            else if (serverAreaData.area == MeetingRoomArea.AP)
            {
                areaKey = MeetingRoomArea.US;
            }
            else
            {
                areaKey = MeetingRoomArea.US;
            }

            Debug.Log("[NewlobbyPersonalSpaceSelectController] : Current area key is " + areaKey);
            // The booking uses the key of the current selection at the moment the reply arrives.
            CreatePersonalSpace(areaKey, customSceneTexture[currentindex].customSceneKey);
        }

        /// <summary>
        /// Stores the booked room id and host code as the current meeting room, then joins it as a
        /// file room.
        /// </summary>
        private void JoinPersonalSpace(string roomId, string password)
        {
            Debug.Log("[NewlobbyPersonalSpaceSelectController] : Start join personal space...");
            if (string.IsNullOrEmpty(roomId) || string.IsNullOrEmpty(password))
            {
                Debug.LogError("File room ID or password is null.");
                CreateOverlayPanel();
                return;
            }

            // JoinFileRoom reads the id and password back from this stored record, so this call
            // must come first.
            VRMeetingDataManager.instance.SessionData.CreateMeetingRoomData(roomId, password, MultiplayerServer.OfficialServer);

            JoinFileRoom();
        }

        /// <summary>
        /// Sends the join request built from the stored room data; success and error go to the two
        /// handlers below.
        /// </summary>
        private void JoinFileRoom()
        {
            Debug.Log("[NewlobbyPersonalSpaceSelectController]: Joining file room.");

            var enterRoomInputData = new EnterContentRoomData();
            enterRoomInputData.roomId = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;
            enterRoomInputData.password = VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.AuthenticationCode;

            if (string.IsNullOrEmpty(enterRoomInputData.roomId) || string.IsNullOrEmpty(enterRoomInputData.password))
            {
                Debug.LogError("File room ID or password is null.");
                CreateOverlayPanel();
                return;
            }

            var webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.JoinFileRoomRequest(enterRoomInputData, OnJoinOrCreateFileRoomComplete,
                OnJoinOrCreateFileRoomError);
        }

        /// <summary>
        /// Runs the completion as a coroutine so it can yield between steps.
        /// </summary>
        private void OnJoinOrCreateFileRoomComplete(FileRoomData fileRoomData)
        {
            StartCoroutine(OnJoinOrCreateFileRoomCompleteCoroutine(fileRoomData));
        }
        private IEnumerator OnJoinOrCreateFileRoomCompleteCoroutine(FileRoomData fileRoomData)
        {
            Debug.Log("[NewlobbyPersonalSpaceSelectController::OnJoinOrCreateFileRoomCompleteCoroutine]");
            // Each failure below shows the error dialog and ends the coroutine before any meeting
            // event is raised.
            if (null == VRMeetingDataManager.instance.SessionData)
            {
                Debug.LogError("[NewlobbyPersonalSpaceSelectController::OnJoinOrCreateFileRoomCompleteCoroutine] SessionData is null");
                CreateOverlayPanel();
                yield break;
            }

            if (fileRoomData != null)
            {
                if (fileRoomData.success)
                {
                    VRMeetingDataManager.instance.SessionData.SetFileRoomData(fileRoomData);

                    var serverUrl = fileRoomData.areaAddress;

                    // if file room did not specific server, then use default url
                    if (string.IsNullOrEmpty(serverUrl))
                    {
                        // From here on, web requests go to the address returned by the file room,
                        // or to the default one when none was returned.
                        ManagerComponent<WebRequestManager>.Instance.ResetServerUrl();
                        Debug.LogWarning("Server returned empty URL, use the default \"join room\" URL instead");
                    }
                    else
                    {
                        ManagerComponent<WebRequestManager>.Instance.ServerUrl = fileRoomData.areaAddress;
                    }

                    // The host flag comes from the server's join reply.
                    VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.IsHost = fileRoomData.isHost;
                    yield return null;
                }
                else
                {
                    Debug.Log("[Leave][OnJoinOrCreateFileRoomComplete] join room success is false, time : " + Time.realtimeSinceStartup.ToString());
                    CreateOverlayPanel();
                    yield break;
                }
            }
            else
            {
                Debug.LogError("Joining file room successfully but the file room data does not exist.");
                Debug.Log("[Leave][OnJoinOrCreateFileRoomComplete] join room return data is null, time : " + Time.realtimeSinceStartup.ToString());

                CreateOverlayPanel();
                
                yield break;
            }

            Debug.Log(string.Format("[NewlobbyPersonalSpaceSelectController::OnJoinOrCreateFileRoomCompleteCoroutine] IsChinaSku: {0}", Version.IsChinaSku));
            // App ids for networking and voice are decrypted with the file room data; the China
            // build reads the encrypted values from the multiplayer manager and other builds read
            // them from the license data.
            if (Version.IsChinaSku)
            {
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.dippakrowtenanihc));
                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(VRMeetingMultiplayerManager.instance.dippaeciovanihc));
            }
            else
            {
                photonAppId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.appId;
                photonVoiceAppId = ManagerComponent<VRMeetingLicenseManager>.Instance.LicenseData.photon.voiceAppId;

                //Photon Id
                NetworkManager.instance.ReAssignAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(photonAppId));
                //Photon Voice Id
                NetworkManager.instance.ReAssignVoiceAppId(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString(photonVoiceAppId));
            }

            yield return null;

            // Checked only after the app ids are set, so a failure here comes after the network
            // ids have changed.
            if (null == VRMeetingDataManager.instance.PersonalSavedData)
            {
                Debug.LogError("[NewlobbyPersonalSpaceSelectController::OnJoinOrCreateFileRoomCompleteCoroutine] PersonalSavedData is null, the data from server might be incorrect");
                CreateOverlayPanel();
                yield break;
            }

            // Both values are written locally every time, but they are sent to the server only
            // when one of them changed.
            bool needSaveData = VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreviousEnteredPersonalSpace != customSceneTexture[currentindex].customSceneKey
                || !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage;
            VRMeetingDataManager.instance.PersonalSavedData.TotalData.PreviousEnteredPersonalSpace = customSceneTexture[currentindex].customSceneKey;
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage = true;
            if (needSaveData)
            {
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
            }
            
            // With an area list, CheckAreaSpeed raises the same telemetry and start events after
            // sending its speed checks.
            if (fileRoomData.areaList != null)
            {
                Debug.Log("[OnJoinOrCreateFileRoomComplete] The \"areaList\" data is not empty, try to check the speed");
                CheckAreaSpeed(fileRoomData.areaList);
            }
            else
            {
                // Telemetry records a direct link when either forced-join flag is set, otherwise
                // an agenda entry.
                if (ExtendArgumentUtils.BForceJoinPersonalSpace || ExtendArgumentUtils.BForceJoinPersonalSpaceASAP)
                {
                    EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(
                        TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.DirectLink));
                }
                else
                {
                    EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(
                        TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda));
                }
                    
                VRMeetingVoiceChatManager.instance.SetJoinMeetingByMuted(false);

                // Set room category
                EventBus.TriggerEvent(new TelemetryRoomCategoryEvent(RoomCategory.PersonalSpace));
                
                // Hands control to the lobby flow, which starts the meeting.
                EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.StartMeetingBtn, false));
            }
        }

        /// <summary>
        /// Sends one speed check per area and then raises the start events right away without
        /// waiting for the replies.
        /// </summary>
        private void CheckAreaSpeed(AreaVsAddressData[] inAreaData)
        {
            Debug.Log("[NewlobbyPersonalSpaceSelectController][CheckAreaSpeed][Enter]");

            for (int i = 0; i < inAreaData.Length; i++)
            {
                Debug.Log("[NewlobbyPersonalSpaceSelectController][CheckAreaSpeed] check area : " + inAreaData[i].area + "  address : " + inAreaData[i].address);

                VrMeetingWebServiceHelper checkSpeedHelper = new VrMeetingWebServiceHelper();

                CheckSpeedInputData info = new CheckSpeedInputData();
                info.areaKey = inAreaData[i].area;
                info.version = Version.GetFullVersion();
                // Each reply is handled later by OnCheckSpeedComplete, which records the timing
                // per address.
                checkSpeedHelper.CheckSpeedRequest(inAreaData[i].address, info, OnCheckSpeedComplete, OnCheckSpeedErrorComplete);
            }
            Debug.Log("[NewlobbyPersonalSpaceSelectController][CheckAreaSpeed][Leave]");
            if (ExtendArgumentUtils.BForceJoinPersonalSpace || ExtendArgumentUtils.BForceJoinPersonalSpaceASAP)
            {
                EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(
                    TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.DirectLink));
            }
            else
            {
                EventBus.TriggerEvent(new TelemetryInputRoomInfoMethodEvent(
                    TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod.Agenda));
            }
            VRMeetingVoiceChatManager.instance.SetJoinMeetingByMuted(false);

            // Set room category
            EventBus.TriggerEvent(new TelemetryRoomCategoryEvent(RoomCategory.PersonalSpace));

            EventBus.TriggerEvent(new NewLobbyBtnClickedEvent(NewLobbyLandingBtnType.StartMeetingBtn, false));
        }

        /// <summary>
        /// Parses a reply of the form time|address and records the time for that address in the web
        /// request manager.
        /// </summary>
        private void OnCheckSpeedComplete(string inData)
        {
            Debug.Log("[NewlobbyPersonalSpaceSelectController][OnCheckSpeedComplete][Enter] string : " + inData);

            if (!string.IsNullOrEmpty(inData))
            {
                // Extra separators are ignored; only the first two parts are used.
                string[] ret = inData.Split('|');

                if (ret != null && ret.Length >= 2)
                {
                    float responseTime = 100.0f;
                    string strResponseTime = ret[0];
                    // Drops the first and last character of the address part; for example "(host)"
                    // becomes "host".
                    string strAddress = ret[1].Substring(1, ret[1].Length - 2);

                    if (float.TryParse(strResponseTime, out responseTime))
                    {
                        // Speed data is recorded only when the request manager is the VRMeeting
                        // subclass.
                        VRMeetingWebRequestManager reqManager = ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
                        if (null != reqManager)
                        {
                            reqManager.AddSpeedData(strAddress, responseTime);
                        }
                    }
                    else
                    {
                        Debug.LogError("[NewlobbyPersonalSpaceSelectController][OnCheckSpeedComplete] Return string is invalid, response time string : " + strResponseTime);
                    }
                }
                else
                {
                    Debug.LogError("[NewlobbyPersonalSpaceSelectController][OnCheckSpeedComplete] Return string is invalid");
                }
            }
            Debug.Log("[NewlobbyPersonalSpaceSelectController][OnCheckSpeedComplete][Leave]");
        }

        private void OnCheckSpeedErrorComplete(string inData)
        {
            Debug.Log("[NewlobbyPersonalSpaceSelectController][OnCheckSpeedErrorComplete]");
        }

        /// <summary>
        /// Join errors follow the same dialog path as every other failure in the chain.
        /// </summary>
        private void OnJoinOrCreateFileRoomError(string errorMessage)
        {
            CreateOverlayPanel();
            Debug.LogError("Joining file room failed: " + errorMessage);
        }

        /// <summary>
        /// Shows a confirm-only error dialog both as an instantiated board and through the common
        /// message menu event; its confirm button restores the controls.
        /// </summary>
        private void CreateOverlayPanel()
        {
            string titleText = "Not able to enter the space";
            string contentText = "";
            string buttonText = "OK";

            // All-in-one headsets get wording that asks the user to quit the app.
            if (NewLobbyUtils.IsAIOHeadsetDevice())
            {
                contentText = "Something went wrong, click “OK” to quit the app, and please try again later. If the problem persists, please contact support@company.example for further help.";
            }
            else
            {
                contentText = "Something went wrong, please try again later. If the problem persists, please contact support@company.example for further help.";
            }
            
            // The board is placed at the lobby's common menu pose and scaled up five times.
            GameObject board = GameObject.Instantiate(VRMeetingPrefabManager.instance.InitPrefab.DynamicBoardCategory.commonMsgBoard);
            board.transform.localPosition = UiGlobal.LobbyCommonMenuPos;
            board.transform.localEulerAngles = UiGlobal.LobbyCommonMenuEulerAngle;
            board.transform.localScale = Vector3.one * 5f;

            NewLobbyCommonDailogController commonDailogController = board.GetComponent<NewLobbyCommonDailogController>();

            // Undoes the lock from OnStartMeetingButtonClicked; UpdateArrowBtnStatus re-enables
            // the arrows according to the position instead of turning both on.
            System.Action confirmButtonCallback = () =>
            {
                canvasGroup.alpha = 1f;
                cancelBtn.SetBtnEnable(true);
                enterBtn.SetBtnEnable(true);
                foreach (var item in sceneItemController)
                {
                    item.SetBtnEnable(true);
                }
                UpdateArrowBtnStatus();
                commonDailogController.Close(null);
                EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                // Reports the join as failed with an empty room value.
                EventBus.TriggerEvent(new NewLobbyJoinRoomCompleteEvent(false, ""));
            };

            // The dialog text and callback are set inside the open callback, once the board is
            // ready.
            commonDailogController.Open(
                () =>
                {
                    commonDailogController.InitCommonDialog(titleText, titleText, contentText, contentText,
                        buttonText, buttonText, "", "", confirmButtonCallback);

                });
            
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(titleText, contentText, "PersonalSpaceMessage", CommonMessageDlgCanvasController.DlgType.OnlyConfirm,
                CommonMessageDlgCanvasController.DlgGoal.None, VRMeetingDialogManager.DialogType.Confirm,
                "STRING_BtnHint_Confirm", "STRING_Viewer_MessageMenu_UploadLog_Btn_Cancel",
                null));
        }

        /// <summary>
        /// Books a personal-space room in the given area for the given scene key.
        /// </summary>
        private void CreatePersonalSpace(string serverAreaKey, string customScene)
        {
            Debug.Log("[NewlobbyPersonalSpaceSelectController] : Start create personal space...");
            
            var requestInfo = new BookMeetingRoomRequestInfo();
            requestInfo.areaKey = serverAreaKey;
            requestInfo.customScene = customScene;
            
            var test = new WebServiceRoomManagementHelper();
            test.BookPersonalSpace(requestInfo, BookingMeetingCallback);
        }

        /// <summary>
        /// On success joins the first returned room using its host code as the password; other
        /// result codes show the error dialog.
        /// </summary>
        private void BookingMeetingCallback(AccountBaseResult result)
        {
            if (result.nResultCode != 1)
            {
                Debug.LogError("Booking Meeting fail with eorr code : " + result.nResultCode);
                CreateOverlayPanel();
                return;
            }

            var roomInfo = (List<MeetingRoomInfo>)result.GetResultObject();
            JoinPersonalSpace(roomInfo[0].roomId, roomInfo[0].hostCode);
        }        
    }
}
