/*
 * Runs the avatar selection screen shown while waiting for login, in one of two modes. In the
 * preset grid mode, the user picks a built-in avatar icon. In the highlight mode, the user's own
 * custom avatar is spawned and rendered through a mirror camera. OnEnable picks the mode from the
 * current avatar data and subscribes to CreateAvatarEvent, and OnDisable unsubscribes and hides
 * every panel. Picking a preset finds or generates its data, uploads it if needed, then marks it
 * activated before firing a selfie refresh and invoking backCallback. The promo and refresh
 * buttons download the avatar list with retries while Update drives a loading bar, then switch to
 * the highlight view or a message panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VRMeeting.Menu;
using VRMeeting.Events.ViewerMode;

using VRAvatar.AvatarData;

using VRAvatar;
using System.Collections.Generic;

using VRMeeting.Events.UI;

using VRMeeting.Events.AvatarEvents;
using VRAvatar.AvatarCreator;


namespace VRMeeting.NoneVR.UICanvas
{
    public class WaitLoginStateCanvasCustomAvatarController : MenuController
    {
        
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Button selectAvatarContinueButton;
        [SerializeField] private Button promoDoneButton;
        [SerializeField] private Button promoMaybeLaterButton;
        [SerializeField] private GameObject customAvatarPreButtonObj;
        [SerializeField] private GameObject customAvatarNextButtonObj;
        /// <summary>
        /// avatarIconPlusPrefab is used for the single entry at list position 0, and
        /// avatarIconPrefab is used for each preset.
        /// </summary>
        [SerializeField] private GameObject avatarIconPrefab;
        [SerializeField] private GameObject avatarIconPlusPrefab;
        [SerializeField] private GridLayoutGroup avatarIconRoot;
        /// <summary>
        /// Each sprite becomes one preset icon, and sprite i maps to preset AvatarIndex i.
        /// </summary>
        [SerializeField] private Sprite[] defaultAvatarIconSprites;

        [SerializeField] private GameObject selectAvatarUiObject;
        [SerializeField] private GameObject promoAvatarUiObject;
        [SerializeField] private GameObject avatarLoadingUiObject;
        [SerializeField] private GameObject avatarHighlightUiObject;
        [SerializeField] private GameObject messageUiObject;
        [SerializeField] private GameObject mirrorCamPrefab;
        /// <summary>
        /// Created on the first SetMirrorCameraActive(true), only deactivated afterwards, and
        /// destroyed in OnDestroy.
        /// </summary>
        private GameObject mirrorCamObj;
        private VRAvatarRenderingFullBodyObject mirrorCamController;
        [SerializeField] private GameObject avatarLightPrefab;
        private GameObject avatarLightObj;

        /// <summary>
        /// Started is set when a download begins and Done or Fail by its callbacks.
        /// HandleLoadingCustomLogic resets it to None once it has acted on the result, so each
        /// download is handled once.
        /// </summary>
        private enum DownloadAvatarStatus
        {
            None,
            Started,
            Done,
            Fail
        };
        /// <summary>
        /// Counts down from LoadingPeriod to drive the loading bar; DisplayLoadingAvatarMenu
        /// refills it.
        /// </summary>
        private float loadingTimer = 0.0f;
        private DownloadAvatarStatus loadAvatarStatus = DownloadAvatarStatus.None;
        /// <summary>
        /// Counts request attempts in the current download cycle; reset to 0 by the promo Done and
        /// refresh buttons.
        /// </summary>
        private int retryCount = 0;
        /// <summary>
        /// Delay before the highlight loading spinner hides after a new avatar is created; 0 means
        /// no pending hide.
        /// </summary>
        private float iconLoadingTimer = 0.0f;
        /// <summary>
        /// Nothing in this class reassigns it, so every self avatar is spawned at the world origin.
        /// </summary>
        private Vector3 avatarSpawnPos = Vector3.zero;
        /// <summary>
        /// Mobile phone and iPad place the mirror camera at y -13.7, and every other platform uses
        /// y -13.6.
        /// </summary>
        private Vector3 mirrorCamSpawnPos
        {
            get {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    return new Vector3(-7.5f, -13.7f, -13.2f);
                }
                else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return new Vector3(-7.5f, -13.7f, -13.2f);
                }
                else {
                    return new Vector3(-7.5f, -13.6f, -13.2f);
                } 
               
            }
        }
        /// <summary>
        /// Euler angles for the mirror camera; all three platform branches give the same rotation
        /// of -216.3 degrees about Y.
        /// </summary>
        private Vector3 mirrorCamSpawnEnler
        {
            get
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    return new Vector3(0, -216.3f, 0);
                }
                else if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.Ipad)
                {
                    return new Vector3(0, -216.3f, 0);
                }
                else
                {
                    return new Vector3(0, -216.3f, 0);
                }

            }
        }
        /// <summary>
        /// Position in the list equals the icon's Id. Position 0 is the plus icon, and presets
        /// follow with Id = position, so a selected Id can be used directly as an index.
        /// </summary>
        private List<ViewerAvatarIconController> iconList = new List<ViewerAvatarIconController>();
        /// <summary>
        /// -1 means nothing is selected and 0 is the plus icon, so only values above 0 are presets.
        /// For example, preset AvatarIndex 2 is icon 3.
        /// </summary>
        private int currentSelectIconId = -1;
        /// <summary>
        /// Server Id, cast to int, of the custom avatar shown in the highlight view; the next and
        /// previous buttons step through the list starting from it.
        /// </summary>
        private int currentSelectCustomAvatarId = -1;
        /// <summary>
        /// Invoked only after the server confirms the chosen avatar as activated.
        /// </summary>
        public System.Action backCallback;
        /// <summary>
        /// One fill of the loading bar takes one second, and the bar refills while the download is
        /// still running.
        /// </summary>
        readonly float LoadingPeriod = 1.0f;
        /// <summary>
        /// Total number of download attempts, counting the first one.
        /// </summary>
        readonly int retryLimitedCount = 3;
        /// <summary>
        /// Seconds the highlight spinner stays up after a new avatar is created.
        /// </summary>
        readonly float IconLoadingPeriod = 2.0f;

        private WaitLoginStateCanvasCustomAvatarView customAvatarView;
        /// <summary>
        /// The cast yields null if the supplied view is not a WaitLoginStateCanvasCustomAvatarView,
        /// and later calls on customAvatarView rely on it being set.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            customAvatarView = view as WaitLoginStateCanvasCustomAvatarView;
        }

        protected override void CreateMenuModel()
        {
        }

        /// <summary>
        /// Subscribes to avatar creation here and unsubscribes in OnDisable, so each time the
        /// screen is shown it holds one subscription.
        /// </summary>
        void OnEnable()
        {
            customAvatarView.OnLanguageChange();
            CommonComponent.EventBus.StartListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            // Clears the selection first, so a preset chosen before the screen was hidden does not
            // leak into this visit.
            currentSelectIconId = -1;
            loadAvatarStatus = DownloadAvatarStatus.None;
            // A preset user lands on the grid with their current preset preselected, while anyone
            // else goes straight to the highlight view of their custom avatar.
            if (IsUserUsingDefaultAvatar())
            {
                DisplayAvatarSelectUi();
                GenerateAvatarIcons();
                // The +1 skips the plus icon at list position 0. For example, AvatarIndex 0
                // selects icon 1.
                currentSelectIconId = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.AvatarIndex + 1;
                SetButtonInteractable(selectAvatarContinueButton, true);
                UpdateAvatarSelectItemsInteractable();
            }
            else {

                VRAvatarData currentAvatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
                // A custom avatar is one that has a server Id and a negative AvatarIndex; only
                // then is its Id recorded as the highlighted one.
                if (currentAvatarData != null && currentAvatarData.Id.HasValue && currentAvatarData.ModelData.AvatarIndex < 0)
                {
                    Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnEnable] current custom avatar id:" + currentAvatarData.Id.Value.ToString());
                    currentSelectCustomAvatarId = (int)currentAvatarData.Id;
                }
                else {
                    Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::OnEnable] Unexpect case.");
                }
                DisplayAvatarHighlightUi();
            }   
        }

        /// <summary>
        /// Returns the buttons to their default state (Continue off, promo buttons on) and drops
        /// the mirror camera link and the spinner.
        /// </summary>
        void OnDisable() {
            CommonComponent.EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            SetGameObjectActive(selectAvatarUiObject, false);
            SetGameObjectActive(promoAvatarUiObject, false);
            SetGameObjectActive(avatarLoadingUiObject, false);
            SetGameObjectActive(avatarHighlightUiObject, false);
            SetButtonInteractable(selectAvatarContinueButton, false);
            SetButtonInteractable(promoDoneButton, true);
            SetButtonInteractable(promoMaybeLaterButton, true);

            SetMirrorCameraActive(false);
            HideAvatarHighlightLoadingVisible(false);
            // The self avatar is destroyed only when the app has left WaitLoginState; if it is
            // still in that state, the avatar is kept.
            if (VRMeetingStateManager.instance.GetCurStateId() != (int)VRMeetingStateEnum.WaitLoginState)
            {
                VRMeetingAvatarManager.instance.DestroySelfAvatar();
            }
        }

        void Start()
        {
        }

        /// <summary>
        /// The mirror camera and light objects are instantiated at scene level rather than under
        /// this object, so they are destroyed explicitly here.
        /// </summary>
        void OnDestroy()
        {
            if (mirrorCamObj != null)
            {
                Destroy(mirrorCamObj);
                mirrorCamObj = null;
            }
            if (avatarLightObj != null)
            {
                Destroy(avatarLightObj);
                avatarLightObj = null;
            }
            ResetCameraRigRotate();
        }

        /// <summary>
        /// Returns true only for a non-null current avatar that is a SimplifiedProceduralModel with
        /// AvatarIndex of 0 or more; custom avatars carry a negative index.
        /// </summary>
        private bool IsUserUsingDefaultAvatar()
        {
            bool ret = false;
            if (VRMeetingAvatarCreatorManager.instance.CurrentAvatarData != null &&
                VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.AvatarIndex >= 0 &&
                VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.DataType == AvatarType.SimplifiedProceduralModel
            ) {
                return true;
            }
            return ret;
        }

        private void CustomizeAvatarLighting()
        {
        }

        /// <summary>
        /// Continue is enabled only when a preset is selected, meaning currentSelectIconId is above
        /// 0; it stays disabled for -1 (none) or 0 (plus).
        /// </summary>
        private void DisplayAvatarSelectUi(bool showPoromopt = false) {
            SetGameObjectActive(selectAvatarUiObject, true);
            SetGameObjectActive(promoAvatarUiObject, showPoromopt);
            SetGameObjectActive(avatarLoadingUiObject, false);
            SetGameObjectActive(avatarHighlightUiObject, false);
            SetButtonInteractable(selectAvatarContinueButton, currentSelectIconId > 0); 
        }

        /// <summary>
        /// The prev and next arrows appear only when at least two custom avatars qualify. The
        /// spinner is shown before the avatar is spawned and is cleared once a mirror camera is
        /// linked to the avatar.
        /// </summary>
        private void DisplayAvatarHighlightUi()
        {
            SetGameObjectActive(selectAvatarUiObject, false);
            SetGameObjectActive(promoAvatarUiObject, false);
            SetGameObjectActive(avatarHighlightUiObject, true);
            SetGameObjectActive(avatarLoadingUiObject, false);
            SetGameObjectActive(customAvatarPreButtonObj, HasMultipleCustomAvatar());
            SetGameObjectActive(customAvatarNextButtonObj, HasMultipleCustomAvatar());

            customAvatarView.SetAvatarHighlightLoadingVisible(true);
            // CreateSelfAvatar runs before the mirror camera exists on the first visit. If
            // CreateAvatarEvent has already fired by then, SetMirrorCameraActive links the
            // existing SelfAvatar instead.
            VRMeetingAvatarManager.instance.CreateSelfAvatar(0, avatarSpawnPos, Quaternion.identity);

            SetMirrorCameraActive(true);
        }

        /// <summary>
        /// 生产下方select avatar面板列表的 item. 仅第一次进入面板需要执行, 之后仅更改选中状态.
        /// </summary>
        private void GenerateAvatarIcons()
        {
            // A repeat call is a no-op, so opening the grid again after the message panel does not
            // duplicate the icons.
            if (iconList.Count > 0)
            {
                Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::GenerateAvatarIcons] Skip, icon have been generated");
                return;
            }
            // For plus, id = 0
            ViewerAvatarIconController avatarIcon = CreateAvatarIcon(true);
            if (avatarIcon != null)
            {
                avatarIcon.Id = 0;
                avatarIcon.AvatarIndex = -1;
                avatarIcon.IconType = ViewerAvatarIconType.None;
                iconList.Add(avatarIcon);
            }
            else {
                Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::GenerateAvatarIcons] Unexpected case, generate avatar icon fail.");
            }

            for (int i = 0; i < defaultAvatarIconSprites.Length; i++)
            {
                var avatarIcon2 = CreateAvatarIcon();
                if (avatarIcon2 != null)
                {
                    // Taking Id from the current count keeps Id equal to the list position even if
                    // the plus icon failed to be created.
                    avatarIcon2.Id = iconList.Count;
                    avatarIcon2.AvatarIndex = i;
                    avatarIcon2.IconType = ViewerAvatarIconType.Default;
                    avatarIcon2.LoadAvatarIcon(defaultAvatarIconSprites[i], avatarIconRoot.cellSize);
                    iconList.Add(avatarIcon2);
                }
                else
                {
                    Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::GenerateAvatarIcons] Unexpected case, generate default avatar icon fail.");
                }
            }
        }

    

        private ViewerAvatarIconController CreateAvatarIcon(bool isPlus = false)
        {
            // All three references are required; if any one is missing, the method returns null
            // and the caller logs and skips that icon.
            if (avatarIconPrefab != null && avatarIconPlusPrefab != null && avatarIconRoot != null)
            {
                GameObject tmpObj = Instantiate(isPlus ? avatarIconPlusPrefab : avatarIconPrefab, avatarIconRoot.transform);
                var avatarIcon = tmpObj.GetComponent<ViewerAvatarIconController>();
                // Every icon reports clicks with its Id through OnAvatarIconClick.
                avatarIcon.callback = OnAvatarIconClick;
                // Forces a local scale of one on the new child, whatever scale the prefab carries.
                tmpObj.transform.localScale = Vector3.one;
                return avatarIcon;
            }
            Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::CreateAvatarIcon] Unexpect case.");
            return null;
        }

        /// <summary>
        /// Resizes every non-null icon in iconList to targetSize, skipping null entries.
        /// </summary>
        private void UpdateAvatarLookItemSize(Vector2 targetSize)
        {
            foreach (var eachIcon in iconList)
            {
                if (eachIcon != null)
                {
                    eachIcon.UpdateIconRectSize(targetSize);
                }
            }
        }

        /// <summary>
        /// index is the clicked icon's Id. 0 (plus) opens the promo panel, and any other value
        /// selects that preset and enables Continue.
        /// </summary>
        private void OnAvatarIconClick(int index) {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnAvatarIconClick] index: " + index);
            if (index == 0)
            {
                HandleCustomAvatarIconClick();
            }
            else {
                currentSelectIconId = index;
                UpdateAvatarSelectItemsInteractable();
                SetButtonInteractable(selectAvatarContinueButton, true);
            } 
        }

        /// <summary>
        /// currentSelectIconId is used directly as an iconList index. Continue is enabled only
        /// after a preset above 0 has been selected, and the plus icon is rejected by its None
        /// type.
        /// </summary>
        public void OnContinueButtonClick() {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick]");
            if (iconList[currentSelectIconId] == null)
            {
                Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick] Unexpect id:" + currentSelectIconId);
                return;
            }
            else { 
                if (iconList[currentSelectIconId].IconType == ViewerAvatarIconType.None)
                {
                    Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick] Unexpect case.");
                    return;
                }
            }

            HandleDefaultAvatarIconClick();
        }

        private void HandleCustomAvatarIconClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleCustomAvatarIconClick]");
            SetGameObjectActive(selectAvatarUiObject, false);
            SetGameObjectActive(promoAvatarUiObject, true);
        }

        /// <summary>
        /// Resolves the data for the selected preset and makes it current. If no server copy
        /// exists, the data is uploaded and then activated; otherwise it is activated directly. A
        /// failure at any step only logs, and the screen stays where it is.
        /// </summary>
        private void HandleDefaultAvatarIconClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleDefaultAvatarIconClick]");
            int newAvatarIndex = iconList[currentSelectIconId].AvatarIndex;
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleDefaultAvatarIconClick] new avatarIndex:" + newAvatarIndex);
            VRAvatarData newAvatarData = null;
            // needUpload is true when no existing server entry matched and fresh preset data was
            // generated instead.
            bool needUpload = GetTargetDefaultAvatarData(newAvatarIndex, out newAvatarData);
            if (newAvatarData == null)
            {
                Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::HandleDefaultAvatarIconClick] newAvatarData is null");
                return;
            }
            // The current data is replaced before uploading, because UploadCurrentAvatarData sends
            // whatever is current.
            VRMeetingAvatarCreatorManager.instance.UpdateCurrentAvatarData(newAvatarData);
            
            if (needUpload == true)
            {
                VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarData(
                    (avatarData) =>
                    {
                        Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick] Upload avatar data succeeded. Id: " + avatarData.Id.ToString() + ", Update time: " + avatarData.UpdateTime.ToString());
                        // Activation is requested only from the upload success callback, so it
                        // runs after the new data has an Id on the server.
                        VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarAsActivated(
                            () =>
                            {
                                Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick] Set current avatar data succeeded.");
                                CommonComponent.EventBus.TriggerEvent<ViewerModeSelfieRefreshEvent>(new ViewerModeSelfieRefreshEvent());
                                backCallback?.Invoke();

                            },
                            (errorString) =>
                            {
                                Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick] Set current avatar data failed. Error: " + errorString);
                            }
                        );
                    },
                    (errorString) =>
                    {
                        Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick] Upload avatar data failed. Error: " + errorString);
                    }
                );
            }
            else {
                VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarAsActivated(
                    () =>
                    {
                        Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick] Set current avatar data succeeded. Id: " + newAvatarData.Id.Value.ToString());
                        CommonComponent.EventBus.TriggerEvent<ViewerModeSelfieRefreshEvent>(new ViewerModeSelfieRefreshEvent());
                        backCallback?.Invoke();
                        
                    },
                    (errorString) =>
                    {
                        Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::OnContinueButtonClick] Upload avatar data failed. Error: " + errorString);
                    }
                );
            }
        }

        /// <summary>
        /// Each promo store button opens its address from UrlUtils in the system handler and leaves
        /// this screen's state unchanged.
        /// </summary>
        public void OnPromoAppleStoreButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnPromoAppleStoreButtonClick]");
            Application.OpenURL(UrlUtils.AvatarCreatorAppleStoreUrl);
        }

        public void OnPromoAndroidStoreButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnPromoAndroidStoreButtonClick]");
            Application.OpenURL(UrlUtils.AvatarCreatorAndroidStoreUrl);
        }

        public void OnPromoAndroidApkButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnPromoAndroidApkButtonClick]");
            Application.OpenURL(UrlUtils.AvatarCreatorApkUrl);
        }

        /// <summary>
        /// Returns from the promo panel to the preset grid, keeping any earlier selection.
        /// </summary>
        public void OnPromoMaybeLaterButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnPromoMaybeLaterButtonClick]");

            SetGameObjectActive(selectAvatarUiObject, true);
            SetGameObjectActive(promoAvatarUiObject, false);
            
        }

        /// <summary>
        /// The status is set to Started before the request goes out, so a callback that returns
        /// immediately sets Done or Fail without being overwritten.
        /// </summary>
        public void OnPromoDoneButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnPromoDoneButtonClick]");

            SetGameObjectActive(promoAvatarUiObject, false);

            DisplayLoadingAvatarMenu();
            retryCount = 0;
            loadAvatarStatus = DownloadAvatarStatus.Started;
            DownloadSelfAvatarProfileFromServer();
        }

        /// <summary>
        /// Activates whichever avatar is current, which is the one the prev and next buttons last
        /// switched to. The mirror camera is released only on success.
        /// </summary>
        public void OnAvatarHighlightContinueButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnAvatarHighlightContinueButtonClick]");
            
            VRAvatarData currentAvatarData = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData;
            if (currentAvatarData != null)
            {
                VRMeetingAvatarCreatorManager.instance.UploadCurrentAvatarAsActivated(
                    () => {
                        Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnAvatarHighlightContinueButtonClick] Set current avatar data succeeded. Id:" + currentAvatarData.Id.Value);
                        CommonComponent.EventBus.TriggerEvent<ViewerModeSelfieRefreshEvent>(new ViewerModeSelfieRefreshEvent());
                        SetMirrorCameraActive(false);
                        backCallback?.Invoke();
                        
                    },
                    (errorString) => {
                        Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::OnAvatarHighlightContinueButtonClick] Set current avatar data failed. Error: " + errorString);
                    }
                );
            }
            else {
                Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnAvatarHighlightContinueButtonClick] Unexpect case.");
            } 
        }

        /// <summary>
        /// Leaves the highlight view and starts a fresh download cycle, so avatars created
        /// elsewhere appear once the download is Done.
        /// </summary>
        public void OnAvatarHighlightRefreshButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnAvatarHighlightRefreshButtonClick]");
            SetGameObjectActive(avatarHighlightUiObject, false);
            SetMirrorCameraActive(false);
            ResetCameraRigRotate();
            DisplayLoadingAvatarMenu();
            retryCount = 0;
            loadAvatarStatus = DownloadAvatarStatus.Started;
            DownloadSelfAvatarProfileFromServer();
        }

        /// <summary>
        /// Switches the current custom avatar and respawns the self avatar. OnCreateAvatarEvent
        /// then links the new avatar to the mirror and schedules the spinner to hide.
        /// </summary>
        public void OnAvatarHighlightNextAvatarButtonClick() {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnAvatarHighlightNextAvatarButtonClick]");
            UpdateNextPreCustomAvatar(true);
            customAvatarView.SetAvatarHighlightLoadingVisible(true);
            ResetCameraRigRotate();
            VRMeetingAvatarManager.instance.CreateSelfAvatar(0, avatarSpawnPos, Quaternion.identity);
        }

        public void OnAvatarHighlightPreAvatarButtonClick() {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnAvatarHighlightPreAvatarButtonClick]");
            UpdateNextPreCustomAvatar(false);
            customAvatarView.SetAvatarHighlightLoadingVisible(true);
            ResetCameraRigRotate();
            VRMeetingAvatarManager.instance.CreateSelfAvatar(0, avatarSpawnPos, Quaternion.identity);
        }

        /// <summary>
        /// The create button and the overlay touch both close the message panel and the leftover
        /// loading panel, then show the promo panel.
        /// </summary>
        public void OnMessageCreateOneButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnMessageCreateOneButtonClick]");
            SetGameObjectActive(messageUiObject, false);
            SetGameObjectActive(avatarLoadingUiObject, false);
            SetGameObjectActive(promoAvatarUiObject, true);

        }

        /// <summary>
        /// Falls back to the preset grid. GenerateAvatarIcons returns early if the icons already
        /// exist.
        /// </summary>
        public void OnMessageSelectPresetButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnMessageSelectPresetButtonClick]");
            SetGameObjectActive(messageUiObject, false);
            SetGameObjectActive(avatarLoadingUiObject, false);
            DisplayAvatarSelectUi();
            GenerateAvatarIcons();
        }

        public void OnMessageOverlayTouch()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnMessageOverlayTouch]");
            SetGameObjectActive(messageUiObject, false);
            SetGameObjectActive(avatarLoadingUiObject, false);
            SetGameObjectActive(promoAvatarUiObject, true);
        }

        /// <summary>
        /// Null buttons are ignored, so unassigned Inspector references do not throw.
        /// </summary>
        private void SetButtonInteractable(Button button, bool value)
        {
            if (button != null)
            {
                button.interactable = value;
            }
        }

        /// <summary>
        /// The selected icon is made non-interactable and all others interactable. The check
        /// compares Id, so the plus icon (Id 0) stays clickable while a preset is selected.
        /// </summary>
        private void UpdateAvatarSelectItemsInteractable()
        {
            foreach (var eachIcon in iconList)
            {
                if (eachIcon != null)
                {
                    eachIcon.SetItemInteractable(eachIcon.Id != currentSelectIconId);
                }
            }
        }

        /// <summary>
        /// The camera is instantiated on the first true and then only toggled. false unlinks the
        /// avatar; true links the current self avatar if it exists and hides the spinner at once,
        /// and otherwise waits for CreateAvatarEvent to link it.
        /// </summary>
        private void SetMirrorCameraActive(bool value) {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::SetMirrorCameraActive] value:" + value);
            if (mirrorCamObj == null)
            {
                if (value == true)
                {
                    mirrorCamObj = Instantiate(mirrorCamPrefab, mirrorCamSpawnPos, Quaternion.Euler(mirrorCamSpawnEnler));
                    mirrorCamController = mirrorCamObj.GetComponent<VRAvatarRenderingFullBodyObject>();
                }
            }
            SetGameObjectActive(mirrorCamObj, value);
            if (mirrorCamController != null && value == false)
            {
                mirrorCamController.AvatarController = null;
            }
            else if (mirrorCamController != null)
            {
                if (value == true && 
                    VRMeetingAvatarManager.instance.SelfAvatar != null && 
                    VRMeetingAvatarManager.instance.SelfAvatar.avatarController != null) {
                    mirrorCamController.AvatarController = VRMeetingAvatarManager.instance.SelfAvatar.avatarController;
                    HideAvatarHighlightLoadingVisible(false);
                }
            }
        }

        /// <summary>
        /// Arms a delayed spinner hide rather than an immediate one, then puts the new avatar in IK
        /// pose with viseme lip sync and links it to the mirror camera if one exists.
        /// </summary>
        private void OnCreateAvatarEvent(CreateAvatarEvent theEvent)
        {
            HideAvatarHighlightLoadingVisible(true);
            if (theEvent.avatarController != null)
            {
                theEvent.avatarController.PoseMode = AvatarPoseMode.IK;
                theEvent.avatarController.LipSyncType = LipSyncType.VisemeLipSync;
                if (mirrorCamController != null)
                {
                    mirrorCamController.AvatarController = theEvent.avatarController;
                }
            }
        }

        /// <summary>
        /// 根据 isNext 更新右侧按钮面板上面对应的 Avatar 数据.
        /// </summary>
        /// <param name="isNext">true for next, false for pre.</param>
        private void UpdateNextPreCustomAvatar(bool isNext) {
            // Only entries with a server Id, a negative AvatarIndex and a type other than
            // PersonalSharable qualify. The step wraps around: with qualifying Ids [11, 22, 33],
            // next from 33 goes to index 3, which wraps to 0 and gives 11; previous from 11 goes
            // to -1, which wraps to 2 and gives 33.
            int newAvatarId = currentSelectCustomAvatarId;
            if (VRMeetingAvatarCreatorManager.instance.AvatarDataList != null)
            {
                List<int> availableAvatarIdList = new List<int>();
                List<VRAvatarData> avatarDataList = VRMeetingAvatarCreatorManager.instance.AvatarDataList;
                for (int i = 0; i < avatarDataList.Count; i++)
                {
                    var eachValue = avatarDataList[i];
                    if (eachValue != null)
                    {
                        if (eachValue.Id.HasValue && eachValue.ModelData.AvatarIndex < 0 && eachValue.DataType != AvatarType.PersonalSharable)
                        {
                            availableAvatarIdList.Add((int)eachValue.Id.Value);
                        }
                    }
                }
                if (availableAvatarIdList.Contains(currentSelectCustomAvatarId))
                {
                    int expectIndex = availableAvatarIdList.FindIndex(x => x == currentSelectCustomAvatarId) + (isNext ? 1 : -1);
                    if (expectIndex < 0)
                    {
                        expectIndex = availableAvatarIdList.Count - 1;
                    }
                    else if (expectIndex >= availableAvatarIdList.Count) {
                        expectIndex = 0;
                    }
                    newAvatarId = availableAvatarIdList[expectIndex];
                }
                else
                {
                    // If the tracked Id is not among the qualifying entries, the current avatar's
                    // Id is used when it is custom; for a preset user, the first qualifying custom
                    // avatar is used instead.
                    Debug.Log("[WaitLoginStateCanvasCustomAvatarController::UpdateNextPreCustomAvatar] Can't find target avatar in list. id:" + currentSelectCustomAvatarId);
                    if (!IsUserUsingDefaultAvatar())
                    {
                        newAvatarId = (int)VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.Id.Value;
                        Debug.Log("[WaitLoginStateCanvasCustomAvatarController::UpdateNextPreCustomAvatar] Set current avatar as target avatar. id:" + newAvatarId);
                    }
                    else
                    {
                        if (availableAvatarIdList.Count > 0)
                        {
                            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::UpdateNextPreCustomAvatar] Current avatar is null. Force choose one as target. id:" + availableAvatarIdList[0]);
                            newAvatarId = availableAvatarIdList[0];
                        }
                        else {
                            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::UpdateNextPreCustomAvatar] Unexpected case. No data fit request.");
                        }
                    }
                }

                // The second pass uses the same filter to find the data for the chosen Id, and
                // only a successful match updates both the tracked Id and the manager's current
                // avatar.
                if (newAvatarId != currentSelectCustomAvatarId)
                {
                    Debug.Log("[WaitLoginStateCanvasCustomAvatarController::UpdateNextPreCustomAvatar] Need change avatar. now:" + currentSelectCustomAvatarId + ", new:" + newAvatarId);
                    VRAvatarData newAvatarData = null;
                    for (int i = 0; i < avatarDataList.Count; i++)
                    {
                        var eachValue = avatarDataList[i];
                        if (eachValue != null)
                        {
                            if (eachValue.Id.HasValue && eachValue.ModelData.AvatarIndex < 0 && eachValue.DataType != AvatarType.PersonalSharable)
                            {
                                if (newAvatarId == (int)eachValue.Id.Value)
                                {
                                    newAvatarData = avatarDataList[i];
                                    break;
                                }
                            }
                        }
                    }
                    if (newAvatarData != null) {
                        Debug.Log("[WaitLoginStateCanvasCustomAvatarController::UpdateNextPreCustomAvatar] old:" + currentSelectCustomAvatarId + ", new:" + newAvatarId);
                        currentSelectCustomAvatarId = newAvatarId;
                        VRMeetingAvatarCreatorManager.instance.SetAsCurrentAvatarData(newAvatarId);
                    }
                    else {
                        Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::UpdateNextPreCustomAvatar] Unexpect case. value:" + newAvatarId);
                    }
                }
            }
        }

        /// <summary>
        /// A list with fewer than two entries cannot qualify, so the scan is skipped. Otherwise the
        /// scan stops as soon as a second qualifying custom avatar is found.
        /// </summary>
        private bool HasMultipleCustomAvatar() {
            bool ret = false;
            int availableCount = 0;
            if (VRMeetingAvatarCreatorManager.instance.AvatarDataList != null)
            {
                List<VRAvatarData> avatarDataList = VRMeetingAvatarCreatorManager.instance.AvatarDataList;

                if (avatarDataList.Count >= 2) {
                    for (int i = 0; i < avatarDataList.Count; i++)
                    {
                        var eachValue = avatarDataList[i];
                        if (eachValue != null)
                        {
                            if (eachValue.Id.HasValue && eachValue.ModelData.AvatarIndex < 0 && eachValue.DataType != AvatarType.PersonalSharable)
                            {
                                availableCount++;
                                if (availableCount >= 2)
                                {
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <returns>true for avatarData is Invalid, false for exist in memory.</returns>
        private bool GetTargetDefaultAvatarData(int targetIndex, out VRAvatarData data) {
            bool needUpload = false;
            data = null;
            List<VRAvatarData> avatarDataList = VRMeetingAvatarCreatorManager.instance.AvatarDataList;
            if (avatarDataList != null)
            {
                for (int i = 0; i < avatarDataList.Count; i++)
                {
                    var eachValue = avatarDataList[i];
                    if (eachValue != null)
                    {
                        if (eachValue.Id.HasValue && eachValue.ModelData.AvatarIndex >= 0 && eachValue.DataType != AvatarType.PersonalSharable && eachValue.DataType == AvatarType.SimplifiedProceduralModel)
                        {
                            if (eachValue.ModelData.AvatarIndex == targetIndex)
                            {
                                data = new VRAvatarData(eachValue);
                                break;
                            }
                        }
                    }
                }
            }
            if (data == null)
            {
                needUpload = true;
                data = VRMeetingAvatarCreatorManager.instance.GeneratePresetAvatarData(targetIndex);
            }
            return needUpload;
        }

        /// <summary>
        /// Calls SetActive only when the object exists and its own active flag differs from value.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value) {
            if (obj != null && obj.activeSelf != value) {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// Re-applies localized text on the view when a language change event arrives, skipping the
        /// call while no view is set.
        /// </summary>
        public void OnLanguageChanged(LanguageChangeEvent nowEvent)
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnLanguageChanged]" + nowEvent.langCode);
            if (customAvatarView != null)
            {
                customAvatarView.OnLanguageChange();
            }
        }

        #region Loading

        /// <summary>
        /// Refills the bar timer, so every fill starts from empty.
        /// </summary>
        private void DisplayLoadingAvatarMenu()
        {
            SetGameObjectActive(avatarLoadingUiObject, true);
            loadingTimer = LoadingPeriod;
        }

        /// <summary>
        /// retryCount is incremented before the request, so after the third attempt it reads 3.
        /// </summary>
        private void DownloadSelfAvatarProfileFromServer()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::DownloadSelfAvatarProfileFromServer] Start requesting self avatar profile. retryCount:" + retryCount);
            retryCount += 1;
            VRMeetingAvatarCreatorManager.instance.DownloadAvatarList(
                OnDownloadAvatarProfileSucceeded,
                OnDownloadAvatarProfileFailed
            );
        }

        private void OnDownloadAvatarProfileSucceeded()
        {
            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::OnDownloadAvatarProfileSucceeded] Downloading avatar profile succeeded.");
            loadAvatarStatus = DownloadAvatarStatus.Done;
        }

        /// <summary>
        /// With a limit of 3, the first and second failures each trigger another request; the third
        /// failure finds retryCount 3 and marks the cycle Fail.
        /// </summary>
        private void OnDownloadAvatarProfileFailed(string errorString)
        {
            Debug.LogError("[WaitLoginStateCanvasCustomAvatarController::OnDownloadAvatarProfileFailed] Error: " + errorString);
            if (retryCount >= retryLimitedCount)
            {
                loadAvatarStatus = DownloadAvatarStatus.Fail;
            }
            else {
                DownloadSelfAvatarProfileFromServer();
            }  
        }

        /// <summary>
        /// Called every frame. Nothing happens until a download is Started, and the result is acted
        /// on only when a bar fill completes, so even a fast response keeps the bar visible for at
        /// least one second.
        /// </summary>
        private void HandleLoadingCustomLogic()
        {
            if (avatarLoadingUiObject == null || loadAvatarStatus == DownloadAvatarStatus.None)
            {
                return;
            }

            if (loadingTimer > 0.0f)
            {
                loadingTimer -= Time.deltaTime;
                // Fill fraction of the current cycle. For example, 0.25 seconds into a one-second
                // cycle the timer is 0.75, giving (1 - 0.75) / 1 = 0.25.
                float value = (LoadingPeriod - loadingTimer) / LoadingPeriod;
                customAvatarView.SetLoadingSliderValue(value);
            }
            else
            {
                customAvatarView.SetLoadingSliderValue(1.0f);
                if (loadAvatarStatus == DownloadAvatarStatus.Started)
                {
                    // The download is still running, so another bar cycle starts and the bar
                    // refills from empty.
                    loadingTimer = LoadingPeriod;
                }
                else if (loadAvatarStatus == DownloadAvatarStatus.Done)
                {
                    // A user still on a preset after the download gets the message panel, offering
                    // to create an avatar or pick a preset.
                    if (IsUserUsingDefaultAvatar() == true)
                    {
                        Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleLoadingCustomLogic] Detect default avatar, pop-up message menu.");
                        SetGameObjectActive(messageUiObject, true);
                    } 
                    else
                    {
                        if (VRMeetingAvatarCreatorManager.instance.CurrentAvatarData != null)
                        {
                            if (VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.Id.HasValue)
                            {
                                string curAvatarId = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.Id.Value.ToString();
                                int avatarIndex = VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.ModelData.AvatarIndex;
                                Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleLoadingCustomLogic] Current avatar id: " + curAvatarId + " index: " + avatarIndex);
                                // The user's own avatar record receives the current Id and index
                                // before the highlight view spawns that avatar.
                                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId = curAvatarId;
                                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarIndex = avatarIndex;
                                currentSelectCustomAvatarId = (int)VRMeetingAvatarCreatorManager.instance.CurrentAvatarData.Id.Value;
                                DisplayAvatarHighlightUi();
                            }
                            else
                            {
                                Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleLoadingCustomLogic] There's no current avatar data.");
                                SetGameObjectActive(messageUiObject, true);
                            }
                        }
                        else
                        {
                            Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleLoadingCustomLogic] There's no current avatar data.");
                            SetGameObjectActive(messageUiObject, true);
                        }
                        
                    }

                }
                else if (loadAvatarStatus == DownloadAvatarStatus.Fail)
                {
                    Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleLoadingCustomLogic] Download fail, pop-up message menu.");
                    SetGameObjectActive(messageUiObject, true);
                }
                else {
                    Debug.Log("[WaitLoginStateCanvasCustomAvatarController::HandleLoadingCustomLogic] Unexpect case.");
                }
                // Reset after any outcome, so the result is acted on once and later frames return
                // early.
                loadAvatarStatus = DownloadAvatarStatus.None;
            }
        }

        #endregion

        /// <summary>
        /// false hides the spinner at once and cancels any pending delayed hide; true schedules a
        /// hide after IconLoadingPeriod.
        /// </summary>
        private void HideAvatarHighlightLoadingVisible(bool isNeedDelay)
        {
            if (isNeedDelay == false)
            {
                iconLoadingTimer = 0.0f;
                customAvatarView.SetAvatarHighlightLoadingVisible(false);
            }
            else {
                iconLoadingTimer = IconLoadingPeriod;
            }
        }

        /// <summary>
        /// Counts the pending delay down and hides the spinner on the frame it reaches zero, then
        /// stays idle until it is armed again.
        /// </summary>
        private void HandleAvatarHighlightLoadingIconLogic() {
            if (iconLoadingTimer > 0.0f)
            {
                iconLoadingTimer -= Time.deltaTime;
                if (iconLoadingTimer <= 0.0f)
                {
                    customAvatarView.SetAvatarHighlightLoadingVisible(false);
                }
            }    
        }

       

        #region Avatar highlight Logic
        private Vector3 tempCameraRigLocalEuler = Vector3.zero;
        [SerializeField]
        private float avatarRotateSpeedRatio = 0.5f;
        private void ResetCameraRigRotate() {
        }

        public void OnDrag(BaseEventData data) {
        }
        #endregion

        /// <summary>
        /// Advances both the download loading bar and the delayed spinner hide once per frame.
        /// </summary>
        private void Update()
        {
            HandleLoadingCustomLogic();
            HandleAvatarHighlightLoadingIconLogic();
        }
    }
}
