/*
 * Drives the lobby avatar-customization page. Choices from the head, outfit, feet and shirt-colour
 * sub-menus are written into VRMeetingAvatarCreatorManager's current avatar data, and the self
 * avatar is then either regenerated or re-dressed. InitAvatarData must run first. It stores the
 * callback used to leave the page, teleports the user to spawnTransform, and sets up the view, the
 * head list and the editability state. Avatar list downloads (on resume, on refresh, or when the
 * app page closes with a download requested) end in OnGetAvatarListSucceeded. That method picks
 * custom or default mode through hasCustomAvatar, rebuilds the head list and reselects the head
 * held in selectedAvatarId. Avatar create, destroy and load-failure events from the EventBus hide
 * the loading mask and move the controller models between the "Avatar" and "Default" layers. An
 * optional FtueShowHintState shows a first-time hint once the avatar has loaded and the app page
 * has closed.
 */
using System.Collections;
using UnityEngine;
using VRAvatar.AvatarCreator;
using VRAvatar.AvatarData;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.Users;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.TelemetryEvents;
using CommonComponent;
using VRMeeting.Events.TeleportEvents;

namespace VRMeeting.NewLobby
{
    public class NewLobbyAvatarCreatorMenuController : MenuController
    {
        
        /// <summary>
        /// Head id last chosen; -1 until SetupAvatarHead copies the head menu's selection into it.
        /// In custom mode it is used as a stored avatar Id, and in default mode as an AvatarIndex.
        /// OnAvatarHeadSelected treats a negative id as a request to open the app page instead.
        /// </summary>
        [SerializeField] int selectedAvatarId = -1;
        /// <summary>
        /// Head id captured by the latest SetupAvatarHead; OnCancelBtnClick passes it back to
        /// UpdateAvatar to undo the head choices made since.
        /// </summary>
        int initAvatarId = -1;

        /// <summary>
        /// RefreshAvatarCategoryIcon reverses this prefix by splitting on '_' and parsing the last
        /// segment, so pattern 3 is stored as "upperbody_pattern_id_3" and read back as 3.
        /// </summary>
        private const string ShirtPatternPrefix = "upperbody_pattern_id_";
        private NewLobbyAvatarCreatorMenuView newLobbyAvatarCreatorMenuView;

        [SerializeField]
        NewLobbyHeadSelectionMenuController headSelectionMenuController;
        
        [SerializeField]
        NewLobbyDressesSelectionMenuController dressesSelectionMenuController;

        [SerializeField]
        NewLobbyColorSelectionMenuController colorSelectionMenuController;
        
        [SerializeField]
        NewLobbyAvatarAppMenuController appMenuController;

        [SerializeField]
        NewLobbyNameEditorMenuController nameEditorMenuController;

        [SerializeField] private NewLobbyAvatarSaveMenuController saveMenuController;

        /// <summary>
        /// Selects how ids are read: when true, UpdateAvatar picks a stored avatar by Id; when
        /// false, the id is applied as an AvatarIndex on the current data. Its negation is also
        /// passed to SelectAvatarHead.
        /// </summary>
        private bool hasCustomAvatar = false;
        bool isForcedBodyCollisionDetection = true;

        [SerializeField]
        private Transform spawnTransform;

        /// <summary>
        /// Created in InitAvatarData only while IsFtue holds. ShowFtueHint sets it back to null, so
        /// the controller stops forwarding events after the hint has shown.
        /// </summary>
        FtueShowHintState ftueShowHintState = null;

        /// <summary>
        /// Set by InitAvatarData and invoked with no null check by OnCancelBtnClick and by a
        /// successful save, so InitAvatarData must run before either.
        /// </summary>
        private System.Action onNextPageEvent;

        protected override void Awake()
        {
            // Registered in Awake and removed in OnDestroy with the same priority and method, so
            // the pair stays matched for the object's lifetime.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.LobbyAvatar, OnPause);
            base.Awake();
        }

        private void OnDestroy() 
        {
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.LobbyAvatar, OnPause);
        }
        
        protected override void SetMenuView(MenuView view)
        {
            newLobbyAvatarCreatorMenuView = view as NewLobbyAvatarCreatorMenuView;
        }

        protected override void CreateMenuModel()
        {
            // Subscribes to the sub-menus once at setup. Each handler below turns a sub-menu
            // result into a change on the manager's current avatar data or the view's page.
            appMenuController.AddPageCloseListener(OnAppPageClosed);
            
            headSelectionMenuController.AddListener(OnAvatarHeadSelected);
            dressesSelectionMenuController.AddOutfitListener(OnAvatarOutfitSelected);
            dressesSelectionMenuController.AddFeetListener(OnAvatarFeetSelected);
            colorSelectionMenuController.AddListener(OnShirtColorSelected);

            nameEditorMenuController.AddMenuClosedListener(OnNameEditorMenuClosed);
            saveMenuController.AddMenuClosedListener(OnConfirmMenuClosed);
        }

        void OnEnable()
        {
            // Announces focus, then subscribes to avatar lifecycle events; OnDisable unsubscribes
            // the same three handlers before announcing that focus has left.
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StartListeningEvent<DestroyAvatarEvent>(OnAvatarDestroyEvent);
            EventBus.StartListeningEvent<LoadAvatarFailedEvent>(OnLoadAvatarFailedEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StopListeningEvent<DestroyAvatarEvent>(OnAvatarDestroyEvent);
            EventBus.StopListeningEvent<LoadAvatarFailedEvent>(OnLoadAvatarFailedEvent);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// Acts only on resume (pauseState false): the mask stays up until the download callbacks
        /// hide it.
        /// </summary>
        void OnPause(bool pauseState)
        {
            if (!pauseState)
            {
                newLobbyAvatarCreatorMenuView.ShowMask(true);
                StartCoroutine(OnResumeCoroutine());
            }
        }

        IEnumerator OnResumeCoroutine()
        {
            // Waits two frames after resuming before the download starts.
            yield return null;
            yield return null;
            Debug.Log("OnResumeCoroutine");
            DownloadAvatarData();
        }

        /// <summary>
        /// With downloadAvatarData true, the mask stays until OnGetAvatarListSucceeded or
        /// OnDownloadAvatarProfileFailed hides it. The FTUE state is told afterwards so it can
        /// reset its loaded flag and wait for the new avatar.
        /// </summary>
        private void OnAppPageClosed(bool downloadAvatarData)
        {
            newLobbyAvatarCreatorMenuView.ShowPage(AvatarPageType.AvatarCreator);
            if (downloadAvatarData)
            {
                newLobbyAvatarCreatorMenuView.ShowMask(true);
                DownloadAvatarData();
            }
            ftueShowHintState?.OnAppPageClosed(downloadAvatarData);
        }

        /// <summary>
        /// A negative id opens the app page and changes nothing else. Otherwise the id is stored,
        /// the avatar is rebuilt through SelectAvatar, and the mask stays until DelayShowAvatar or
        /// a load failure hides it.
        /// </summary>
        private void OnAvatarHeadSelected(int selectedId)
        {
            if (selectedId < 0)
            {
                newLobbyAvatarCreatorMenuView.ShowPage(AvatarPageType.AvatarApp);
                return;
            }

            selectedAvatarId = selectedId;
            SelectAvatar(selectedAvatarId);
            newLobbyAvatarCreatorMenuView.ShowMask(true);
        }

        private void OnAvatarOutfitSelected(AvatarOutfitUtils.OutfitType outfitType, AvatarOutfitUtils.OutfitColor outfitColor)
        {
            // Applies the outfit, then syncs every sub-menu selection from the updated data
            // without reloading head or dress icons (false).
            ChangeOutfit(outfitType, outfitColor);
            RefreshAvatarCategoryIcon(false);
        }

        private void OnShirtColorSelected(Color shirtColor, int shirtPatternId)
        {
            ChangeOutfitColor(shirtColor, shirtPatternId);
            RefreshAvatarCategoryIcon(false);
        }

        private void OnAvatarFeetSelected(AvatarOutfitUtils.FeetType feetType)
        {
            ChangeShoes(feetType);
            RefreshAvatarCategoryIcon(false);
        }

        /// <summary>
        /// IsCurrentAvatarEditable returns false as written, so this always reselects the head in
        /// the head menu. After that, the mask is hidden after a fixed 2.5 seconds.
        /// </summary>
        private void OnAvatarCreateEvent(CreateAvatarEvent inEvent)
        {
            if (IsCurrentAvatarEditable)
            {
                RefreshAvatarCategoryIcon(true);
            }
            else
            {
                headSelectionMenuController.SelectAvatarHead(selectedAvatarId, !hasCustomAvatar);
            }
            StartCoroutine(DelayShowAvatar(2.5f));
        }

        private void OnAvatarDestroyEvent(DestroyAvatarEvent inEvent)
        {
            // A destroyed avatar puts the controller models back on "Default"; creation (after the
            // delay) and load failure move them to "Avatar".
            SetControllerModelLayer("Default");
        }

        private void OnLoadAvatarFailedEvent(LoadAvatarFailedEvent inEvent)
        {
            // On failure the error hint replaces the mask, so the user is not left waiting on a
            // load that will not finish.
            newLobbyAvatarCreatorMenuView.SetErrorHintEnable(true);
            newLobbyAvatarCreatorMenuView.ShowMask(false);
            SetControllerModelLayer("Avatar");
        }
        
        IEnumerator DelayShowAvatar(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            newLobbyAvatarCreatorMenuView.ShowMask(false);
            SetControllerModelLayer("Avatar");
            // Tells the FTUE state the avatar is visible; the hint fires here if the app page has
            // already closed.
            ftueShowHintState?.OnAvatarLoad();
        }

        /// <summary>
        /// Does nothing when the controller-model manager instance is null. It applies the layer to
        /// each of the two models returned for true and false, skipping any that is null.
        /// </summary>
        void SetControllerModelLayer(string layerName)
        {
            if (VRMeetingControllerModelManager.instance != null)
            {
                var controllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
                if (controllerModel != null)
                {
                    LayerUtils.SetLayerRecursively(controllerModel.modelRoot,layerName);
                }
                
                controllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
                if (controllerModel != null)
                {
                    LayerUtils.SetLayerRecursively(controllerModel.modelRoot,layerName);
                }
            }
        }
        
        void OnNameEditorMenuClosed()
        {
            newLobbyAvatarCreatorMenuView.ShowPage(AvatarPageType.AvatarCreator);
            var userMe = VRMeetingDataManager.instance.UsersData.Me;
            newLobbyAvatarCreatorMenuView.SetUserName(userMe.Profile.Name);
        }
        /// <summary>
        /// Only a successful save leaves the page; a failed save returns to the creator page so the
        /// user can retry.
        /// </summary>
        void OnConfirmMenuClosed(bool isSucc)
        {
            newLobbyAvatarCreatorMenuView.ShowPage(AvatarPageType.AvatarCreator);
            if (isSucc == true)
            {
                SetControllerModelLayer("Default");
                onNextPageEvent();
            }
        }

        /// <summary>
        /// Reads the current customization data and maps each stored style back to a sub-menu
        /// selection. When bReloadAvatar is true it also reselects the head and reloads the dress
        /// icons for the avatar's gender.
        /// </summary>
        void RefreshAvatarCategoryIcon(bool bReloadAvatar)
        {
            VRAvatarModelData modelData = CurrentUsedAvatarData;

            if (bReloadAvatar)
            {
                headSelectionMenuController.SelectAvatarHead(selectedAvatarId, !hasCustomAvatar);
                dressesSelectionMenuController.RefreshAvatarDressesIcon(modelData.gender);
            }

            var outfitType = AvatarOutfitUtils.GetCorrespondingOutfitType(modelData.upperBodyStyle);
            var outfitColor = AvatarOutfitUtils.GetOutfitColor(modelData.lowerBodyStyle);
            dressesSelectionMenuController.SelectAvatarOutfit(outfitType, outfitColor);
            
            var feetType = AvatarOutfitUtils.GetFeetType(modelData.feetStyle);
            dressesSelectionMenuController.SelectAvatarFeet(feetType);

            Color color;
            // Colours are stored as hex without '#' (see ChangeOutfitColor), so one is added
            // before parsing; the parse result is not checked.
            ColorUtility.TryParseHtmlString("#" + modelData.upperBodyColor, out color);

            string[] patternParse = modelData.upperBodyPatternStyle.Split('_');
            // For "upperbody_pattern_id_12" the split ends in "12", giving 12. int.Parse throws if
            // that last segment is not an integer.
            int shirtPatternId = int.Parse(patternParse[patternParse.Length - 1]);
            colorSelectionMenuController.SelectShirtColor(color, shirtPatternId);
        }
        
        /// <summary>
        /// Order matters here. hasCustomAvatar is set before LoadedAvatarIcon and SetupAvatarHead,
        /// which both read it, and SetupAvatarHead fills selectedAvatarId and initAvatarId before
        /// CheckAvatarEditable and the page choice.
        /// </summary>
        public void InitAvatarData(System.Action onNextPageEvent)
        {
            this.onNextPageEvent = onNextPageEvent;
            
            // Forced teleportation
            Vector3 position = spawnTransform.position;
            Vector3 forward = spawnTransform.forward;
            // Moves the user to the spawn point's position and facing through the EventBus before
            // the page is shown.
            EventBus.TriggerEvent(new StartTeleportingEvent(position, forward, true, false, 0.0f));

            var userMe = VRMeetingDataManager.instance.UsersData.Me;

            if (IsFtue)
            {
                ftueShowHintState = new FtueShowHintState(ShowFtueHint);
            }
            newLobbyAvatarCreatorMenuView.SetUserName(userMe.Profile.Name);
            newLobbyAvatarCreatorMenuView.SetHeadSetDevice(userMe.HeadSetDevice);
            newLobbyAvatarCreatorMenuView.SetHasAvatarData(HasAvatarData);
            newLobbyAvatarCreatorMenuView.SetErrorHintEnable(false);
            hasCustomAvatar = HasSelfCustomAvatarData;

            LoadedAvatarIcon();
            SetupAvatarHead();
            CheckAvatarEditable();

            if (hasCustomAvatar)
            {
                newLobbyAvatarCreatorMenuView.ShowPage(AvatarPageType.AvatarCreator);
            }
            else
            {
                newLobbyAvatarCreatorMenuView.ShowPage(AvatarPageType.AvatarApp);
            }

            // The mask covers the page while there is no self avatar; DelayShowAvatar or a load
            // failure removes it later.
            if (VRMeetingAvatarManager.instance.SelfAvatar == null)
            {
                newLobbyAvatarCreatorMenuView.ShowMask(true);
            }
            else
            {
                newLobbyAvatarCreatorMenuView.ShowMask(false);
            }
        }

        /// <summary>
        /// Requests the cached snapshot of the user's own avatar. hasCustomAvatar is read when the
        /// callback runs, not when the request is made. A failure is only logged, and the current
        /// texture is left as it is.
        /// </summary>
        void LoadedAvatarIcon()
        {
            VRMeetingAvatarSnapshotManager.instance.LoadSelfAvatarSnapshotFromCache((texture, genderIdx, isBust) =>
            {
                var isCustom = hasCustomAvatar;
                newLobbyAvatarCreatorMenuView.SetupAvatarTexture(genderIdx, texture, isBust, isCustom);
            }, (errorMsg) =>
            {
                Debug.LogError("OnLoadedAvatarFailed:" + errorMsg);
            });
        }

        public void ResetAvatarData()
        {
            // Reapplies the selected avatar's stored data and re-dresses it, then syncs the
            // sub-menus without reloading icons.
            ResetAvatar(selectedAvatarId);
            RefreshAvatarCategoryIcon(false);
        }
        
        /// <summary>
        /// When the avatar is not editable, the dresses and colour sub-menus are deactivated along
        /// with the view's editable state.
        /// </summary>
        void CheckAvatarEditable()
        {
            var isEditable = IsCurrentAvatarEditable;
            newLobbyAvatarCreatorMenuView.SetAvatarEditable(isEditable);
            dressesSelectionMenuController.gameObject.SetActive(isEditable);
            colorSelectionMenuController.gameObject.SetActive(isEditable);
        }

        public void OnCancelBtnClick()
        {            
            // Restores the head captured at setup before leaving through onNextPageEvent.
            UpdateAvatar(initAvatarId);
            SetControllerModelLayer("Default");
            onNextPageEvent();
        }
        
        public void OnSaveBtnClick()
        {
            // The result arrives later through OnConfirmMenuClosed, after the save controller has
            // closed its result menu.
            newLobbyAvatarCreatorMenuView.ShowPage(AvatarPageType.SaveData);
            EventBus.TriggerEvent(new TelemetryAvatarCustomizedEvent());
            saveMenuController.UploadAvatarData();
        }
        
        public void OnEditNameClick()
        {
            newLobbyAvatarCreatorMenuView.ShowPage(AvatarPageType.NameEditor);
            nameEditorMenuController.OpenKeyboard();
        }

        public void OnRefreshBtnClick()
        {
            newLobbyAvatarCreatorMenuView.ShowMask(true);
            DownloadAvatarData();
        }

        /// <summary>
        /// True if any non-null entry has an Id and is either not of type Pretend or has a negative
        /// AvatarIndex; false for a null or empty list.
        /// </summary>
        bool HasSelfCustomAvatarData
        {
            get
            {
                var avatarDataList = VRMeetingAvatarCreatorManager.instance.AvatarDataList;
                if(avatarDataList == null)
                {
                    return false;
                }

                foreach (var avatarData in avatarDataList)
                {
                    if (avatarData != null)
                    {
                        if(avatarData.Id.HasValue && (avatarData.DataType != AvatarType.Pretend || avatarData.ModelData.AvatarIndex < 0))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// True if any non-null entry has an Id, whatever its type or index.
        /// </summary>
        bool HasAvatarData
        {
            get
            {
                var avatarDataList = VRMeetingAvatarCreatorManager.instance.AvatarDataList;
                if (avatarDataList == null)
                {
                    return false;
                }

                foreach (var avatarData in avatarDataList)
                {
                    if (avatarData != null)
                    {
                        if (avatarData.Id.HasValue)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public void GenerateAvatar()
        {
            newLobbyAvatarCreatorMenuView.SetErrorHintEnable(false);
            // Uses the tracking type of the controller marked as the dominant hand; a 3DoF
            // controller sets the is3Dof flag passed to CreateSelfAvatar.
            var dominantControllerTrackingType = VRSystem.instance.RightControllerManager.isDominantHand ? VRSystem.instance.RightControllerManager.TrackingType() : VRSystem.instance.LeftControllerManager.TrackingType();
            var is3Dof = dominantControllerTrackingType == ControllerTrackingType.Tracking3Dof;

            VRMeetingAvatarManager.instance.CreateSelfAvatar(0, Vector3.zero, Quaternion.identity, false, false, is3Dof);
        }

        /// <summary>
        /// Updates the current data first, so that CheckAvatarEditable and the new avatar both see
        /// the newly selected avatar.
        /// </summary>
        void SelectAvatar(int avatarId)
        {
            UpdateAvatar(avatarId);
            CheckAvatarEditable();
            GenerateAvatar();
        }

        void ResetAvatar(int avatarId)
        {
            UpdateAvatar(avatarId);
            VRMeetingAvatarCreatorManager.instance.UpdateClothing(CurrentUsedAvatarData);
        }

        /// <summary>
        /// Custom mode selects a stored avatar by id. Default mode builds data from the index when
        /// there is no current data; otherwise it builds a VRAvatarData from the current data, sets
        /// its AvatarIndex and stores that.
        /// </summary>
        void UpdateAvatar(int avatarId)
        {
            if (hasCustomAvatar)
            {
                VRMeetingAvatarCreatorManager.instance.SetAsCurrentAvatarData(avatarId);
            }
            else
            {
                var currentAvatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
                if (currentAvatarData == null)
                {
                    VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarDataByAvatarIndex(avatarId);
                }
                else
                {
                    var newAvatarData = new VRAvatarData(currentAvatarData);
                    newAvatarData.ModelData.AvatarIndex = avatarId;
                    VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarData(newAvatarData);
                }
            }
        }

        void ChangeOutfit(AvatarOutfitUtils.OutfitType outfitType, AvatarOutfitUtils.OutfitColor outfitColor)
        {
            // Converts the type and colour pair into upper and lower body style ids. Both parts
            // are re-dressed, and the edited data is written back onto the current avatar.
            AvatarOutfitUtils.GetCorrespondingOutfitIds(outfitType, outfitColor, out var upperBodyId, out var lowerBodyId);
            
            var customizationData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData;

            customizationData.upperBodyStyle = upperBodyId;
            customizationData.lowerBodyStyle = lowerBodyId;
            VRMeetingAvatarCreatorManager.instance.UpdateClothing(customizationData, AvatarPartsType.UpperBodyEquipment);
            VRMeetingAvatarCreatorManager.instance.UpdateClothing(customizationData, AvatarPartsType.LowerBodyEquipment);
            VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData = customizationData;
        }

        void ChangeOutfitColor(Color shirtColor, int shirtPatternId)
        {
            var customizationData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData;

            var shirtPatternId_Str = ShirtPatternPrefix + shirtPatternId.ToString();
            if (shirtColor == Color.white && shirtPatternId > 0)
            {
                customizationData.upperBodyColor = ColorUtility.ToHtmlStringRGB(Color.white);
                customizationData.upperBodyPatternStyle = shirtPatternId_Str;
            }
            else
            {
                // Stored as six hex digits without '#', the form RefreshAvatarCategoryIcon
                // rebuilds by prefixing '#'.
                customizationData.upperBodyColor = ColorUtility.ToHtmlStringRGB(shirtColor);
                customizationData.upperBodyPatternStyle = shirtPatternId_Str;
            }

            VRMeetingAvatarCreatorManager.instance.UpdateClothing(customizationData, AvatarPartsType.UpperBodyEquipment);
            VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData = customizationData;
        }

        void ChangeShoes(AvatarOutfitUtils.FeetType feetType)
        {
            // Same write-back pattern as ChangeOutfit, but only the feet part is re-dressed.
            var feetId = AvatarOutfitUtils.GetCorrespondingFeetId(feetType);
            
            var customizationData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData;

            customizationData.feetStyle = feetId;
            VRMeetingAvatarCreatorManager.instance.UpdateClothing(customizationData, AvatarPartsType.Feet);
            VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData = customizationData;
        }

        VRAvatarModelData CurrentUsedAvatarData
        {
            get
            {
                // Assumes the manager has a current avatar; every outfit and refresh path reads
                // through this.
                return VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.CustomizationData;
            }
        }
        
        void DownloadAvatarData()
        {
            // Both callbacks hide the mask that the callers showed before starting the download.
            VRMeetingAvatarCreatorManager.instance.DownloadAvatarList(OnGetAvatarListSucceeded, OnDownloadAvatarProfileFailed);
        }
        
        void OnGetAvatarListSucceeded()
        {
            newLobbyAvatarCreatorMenuView.ShowMask(false);
            var avatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
            if (avatarData != null)
            {
                // A current avatar with an Id and a negative AvatarIndex is handled as custom;
                // anything else, including no current avatar, falls back to default mode.
                if (avatarData.Id.HasValue && avatarData.ModelData.AvatarIndex < 0)
                {
                    SetSelectCustomAvatar(avatarData);
                    return;
                }
            }

            SetSelectDefaultAvatar(avatarData);
        }

        void OnDownloadAvatarProfileFailed(string errorString)
        {
            newLobbyAvatarCreatorMenuView.ShowMask(false);
            Debug.LogError($"Download avatar profile failed. Error: {errorString}");
        }

        void SetSelectCustomAvatar(VRAvatarData currentAvatarData)
        {
            // Mirrors the chosen custom avatar into the user's AvatarInfo as an id string plus
            // index. It then rebuilds the head list, which refreshes selectedAvatarId, and
            // reselects that head so the avatar is regenerated.
            var avatarId = currentAvatarData.Id.Value.ToString();
            Debug.Log("SetSelectCustomAvatar avatarId:" + avatarId + " avatarIndex: " + currentAvatarData.ModelData.AvatarIndex);
            hasCustomAvatar = true;
            newLobbyAvatarCreatorMenuView.SetHasAvatarData(HasAvatarData);
            var userMe = VRMeetingDataManager.instance.UsersData.Me;
            userMe.AvatarInfo.AvatarId = avatarId;
            userMe.AvatarInfo.AvatarIndex = currentAvatarData.ModelData.AvatarIndex;
            LoadedAvatarIcon();
            
            SetupAvatarHead();
            OnAvatarHeadSelected(selectedAvatarId);
        }

        void SetSelectDefaultAvatar(VRAvatarData currentAvatarData)
        {
            // With no current data, index 0 is used to build one. Otherwise the existing data is
            // stored again and its AvatarIndex is kept.
            int avatarIndex = 0;
            if (currentAvatarData == null)
            {
                avatarIndex = 0;
                VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarDataByAvatarIndex(avatarIndex);
            }
            else
            {
                avatarIndex = currentAvatarData.ModelData.AvatarIndex;
                VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarData(currentAvatarData);
            }
            Debug.Log("SetSelectDefaultAvatar avatarIndex: " + avatarIndex);

            hasCustomAvatar = false;
            newLobbyAvatarCreatorMenuView.SetHasAvatarData(HasAvatarData);
            VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = avatarIndex;
            LoadedAvatarIcon();
            
            SetupAvatarHead();
            OnAvatarHeadSelected(selectedAvatarId);
        }

 
        /// <summary>
        /// Rebuilds the head list from scratch. In custom mode every stored entry with an Id and a
        /// negative AvatarIndex is added, and the current avatar is marked by its Id. In default
        /// mode the current AvatarIndex is marked instead.
        /// </summary>
        void SetupAvatarHead()
        {
            headSelectionMenuController.ClearCustomAvatar();
            if (hasCustomAvatar)
            {
                foreach (var avatarData in VRMeetingAvatarCreatorManager.instance.AvatarDataList)
                {
                    if (avatarData != null)
                    {
                        if (avatarData.Id.HasValue && avatarData.ModelData.AvatarIndex < 0)
                        {
                            var isEditable = IsAvatarEditable(avatarData);
                            headSelectionMenuController.AddCustomAvatar(avatarData, isEditable);
                        }
                    }
                }

                // Custom mode requires a current avatar with an Id; the Id is cast to int to match
                // the head menu's ids.
                var currentAvatarId = (int) VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.Id.Value;
                headSelectionMenuController.SetCurrentAvatar(currentAvatarId, true);
            }
            else
            {
                int currentAvatarId = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.AvatarIndex;
                headSelectionMenuController.SetCurrentAvatar(currentAvatarId, false);
            }
            
            // Both fields take the head menu's resulting selection, so a later cancel returns to
            // this point.
            initAvatarId = selectedAvatarId = headSelectionMenuController.SelectedAvatarHeadId;
        }

        bool IsAvatarEditable(VRAvatarData avatarData)
        {
            // Returns false for every avatar as written, so each custom head is added as
            // non-editable.
            return false;
        }

        bool IsCurrentAvatarEditable
        {
            get
            {
                    return false;
            }
        }

        /// <summary>
        /// True until the lobby login page progress flag has been saved.
        /// </summary>
        private bool IsFtue => !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressLobbyLoginPage;
        void ShowFtueHint()
        {
            newLobbyAvatarCreatorMenuView.ShowFtueHint();
            // Dropping the state object stops further FTUE notifications, so the hint shows at
            // most once per InitAvatarData.
            ftueShowHintState = null;
        }

        /// <summary>
        /// Calls onShowHint once both conditions hold, in either order. For example, if the avatar
        /// loads first and the page then closes without a download, the hint shows on close. If the
        /// page closes with a download, the loaded flag is reset and the hint waits for the next
        /// OnAvatarLoad.
        /// </summary>
        class FtueShowHintState
        {
            private System.Action onShowHint;
            private bool isAvatarLoaded = false;
            private bool isAppPageClosed = false;

            public FtueShowHintState(System.Action onShowHint)
            {
                this.onShowHint = onShowHint;
            }

            public void OnAvatarLoad()
            {
                isAvatarLoaded = true;
                if (isAppPageClosed)
                {
                    onShowHint();
                }
            }

            public void OnAppPageClosed(bool downloadAvatarData)
            {
                isAppPageClosed = true;
                if (downloadAvatarData)
                {
                    isAvatarLoaded = false;
                }
                else if (isAvatarLoaded)
                {
                    onShowHint();
                }
            }
        }
    }
}
