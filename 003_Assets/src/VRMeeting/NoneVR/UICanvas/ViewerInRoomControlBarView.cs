/*
 * Drives the in-room control bar for the non-VR viewer: dozens of serialized buttons, toggles,
 * labels and icons, each reached through small public setters that callers use to show, hide,
 * enable or relabel one control. Every setter goes through a private null-guarded helper such as
 * SetButtonVisible or SetGameObjectActive, so an unassigned reference is silently skipped instead
 * of throwing. OnLanguageChange refreshes every label from the localization manager and caches the
 * strings that other methods pick between later, such as mute/unmute, first/third person and leave
 * space/building. Two coroutines animate state: IconAnim slides the whole bar between its recorded
 * and hidden Y positions, and SpeakingWaveAnim fades in the self-speaking wave material.
 */
using SmartLocalization;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Common;
using VRMeeting.Menu;
using VRMeeting.Users;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerInRoomControlBarView : MenuView
    {
        /// <summary>
        /// Which label the mute button currently shows, remembered so OnLanguageChange can re-apply
        /// it in the new language. None has no text and only reaches the error branch in
        /// SetMuteButtonText.
        /// </summary>
        private enum MuteTextType
        {
            None,
            Unmute,
            Mute
        }

        [SerializeField] private HorizontalLayoutGroup[] layoutPanelArray = default;

        [SerializeField] private RectTransform uiRootRect = default;
        private Vector2 rootDefaultAnchorPos = new Vector2(30f, 20f); // these canvas are SetActive defaut disable, so record value in Awake() from anchoredPosition
        /// <summary>
        /// Y that HideIcon slides the bar root to; ShowIcon slides it back to
        /// rootDefaultAnchorPos.y.
        /// </summary>
        [SerializeField] float rootHideAnchorPosY = -100f;
        
        // Top buttons
        [SerializeField] private Button selfProfileButton = default;
        [SerializeField] private Button inRoomUsersButton = default;
        [SerializeField] private Button perspectiveSwitchButton = default;
        [SerializeField] private GameObject perspectiveFirstPersonObject = default;
        [SerializeField] private GameObject perspectiveThirdPersonObject = default;
        [SerializeField] private GameObject perspectiveSwitchButtonTextRoot = default;
        [SerializeField] private Button mapButton = default;
        [SerializeField] private Button calendarButton = default;
        [SerializeField] private Toggle toolsToggle = default;

        // Right buttons
        [SerializeField] private Button contentWindowButton = default;
        [SerializeField] private Button textChatButton = default;
        [SerializeField] private Button muteButton = default;
        [SerializeField] private Toggle reactToggle = default;
        [SerializeField] private Button settingsButton = default;

        // Tools Panel
        [SerializeField] private Button fileBrowserButton = default;
        [SerializeField] private Button remoteDesktopButton = default;
        [SerializeField] private Button sharedItemsButton = default;
        [SerializeField] private Button webViewButton = default;
        [SerializeField] private Button liveCaptionButton = default;

        // React Panel
        [SerializeField] private Button reactStandButton = default;
        [SerializeField] private Button reactSitButton = default;

        [SerializeField] private Button quitButton = default;

        // Top buttons
        [SerializeField] private TextMeshProUGUI selfProfileButtonText = default;
        [SerializeField] private TextMeshProUGUI inRoomUsersButtonText = default;
        [SerializeField] private TextMeshProUGUI perspectiveSwitchButtonText = default;
        [SerializeField] private TextMeshProUGUI mapButtonText = default;
        [SerializeField] private TextMeshProUGUI calendarButtonText = default;
        [SerializeField] private TextMeshProUGUI toolsToggleText = default;

        // Right buttons
        [SerializeField] private TextMeshProUGUI contentWindowButtonText = default;
        [SerializeField] private TextMeshProUGUI textChatButtonText = default;
        [SerializeField] private TextMeshProUGUI muteButtonText = default;
        [SerializeField] private TextMeshProUGUI reactToggleText = default;
        [SerializeField] private TextMeshProUGUI settingsButtonText = default;

        // Tools Panel
        [SerializeField] private TextMeshProUGUI fileBrowserButtonText = default;
        [SerializeField] private TextMeshProUGUI remoteDesktopButtonText = default;
        [SerializeField] private TextMeshProUGUI sharedItemsButtonText = default;
        [SerializeField] private TextMeshProUGUI liveCaptionButtonText = default;
        [SerializeField] private TextMeshProUGUI webViewButtonText = default;

        // React Panel
        [SerializeField] private TextMeshProUGUI reactStandButtonText = default;
        [SerializeField] private TextMeshProUGUI reactSitButtonText = default;

        [SerializeField] private TextMeshProUGUI quitButtonText = default;
        [SerializeField] private Image selfProfileImage = default;
        [SerializeField] private TextMeshProUGUI inRoomUsersCountText = default;

        [SerializeField] private GameObject transcribeIconObject = default;

        // Notification icons
        [SerializeField] private GameObject textChatButtonRoot = default;
        [SerializeField] private GameObject textChatStatusIcon = default;

        [SerializeField] private GameObject toolsPanelObject = default;
        [SerializeField] private GameObject reactPanelObject = default;

        [SerializeField] private GridLayoutGroup toolsPanelGridLayoutGroup = default;

        /// <summary>
        /// English fallbacks shown until OnLanguageChange overwrites them with localized values.
        /// </summary>
        string muteString = "Mute";
        string unmuteString = "Unmute";
        /// <summary>
        /// Names written into the live caption button's normalTrigger by
        /// SetLiveCaptionButtonHightlight, so its resting state plays either the normal or the
        /// pressed animation.
        /// </summary>
        string liveCaptionBtnNormalTrigger = "Normal";
        string liveCaptionBtnHighlightTrigger = "Pressed";
        string leaveSpaceString = "Leave space";
        string leaveBuildingString = "Leave building";
        string firstPersonModeString = "First-person";
        string thirdPersonModeString = "Third-person";

        /// <summary>
        /// Captures the authored root position before any animation moves it. If uiRootRect is
        /// unassigned, the (30, 20) default stays and IconAnim is a no-op anyway.
        /// </summary>
        private void Awake()
        {
            if (uiRootRect != null)
            {
                rootDefaultAnchorPos = uiRootRect.anchoredPosition;
            }
        }

        /// <summary>
        /// Shared by HideIcon/ShowIcon and IconAnim: both are reset by the public methods and read
        /// every frame by the coroutine, so a new call retargets the slide and restarts its
        /// two-second window.
        /// </summary>
        float iconAnimTimer = default;
        float targetLayouPanelBottomValue = default;
        /// <summary>
        /// Starts as Unmute, so a language change before any SetButtonMute/SetButtonUnmute call
        /// labels the button with the unmute string.
        /// </summary>
        ViewerInRoomControlBarView.MuteTextType currentMuteTextType = ViewerInRoomControlBarView.MuteTextType.Unmute;
        /// <summary>
        /// Lazily fetched from the speaking background's RawImage on first show and reused
        /// afterwards.
        /// </summary>
        Material speakingWaveMaterial = default;

        /// <summary>
        /// Loads the local user's avatar snapshot from the manager's cache and writes it into the
        /// profile image's material. The user argument is only used for logging.
        /// </summary>
        public void SetupAvatarTexture(User user, Texture2D defaultAvatarIcon)
        {
            if (selfProfileImage == null)
            {
                Debug.LogError("[ViewerInRoomControlBarView::SetupAvatarTexture] Can't find image component");
                return;
            }

            // Captured before the asynchronous load, so both callbacks write into this same
            // material instance.
            Material material = selfProfileImage.material;

            VRMeetingAvatarSnapshotManager.instance.LoadSelfAvatarSnapshotFromCache(
            (Texture2D texture, int genderIdx, bool isDefaultAvatar) =>
            {
                Debug.Log($"[ViewerInRoomControlBarView::OnLoadedAvatarSucceed] name:{SyncStringUtils.GetHideString(user.Profile.Name, 1)}, isDefault:{isDefaultAvatar}");
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, material, genderIdx, isDefaultAvatar);
            },
            (string errorMsg) =>
            {
                Debug.LogError($"[ViewerInRoomControlBarView::OnLoadedAvatarFailed] name:{SyncStringUtils.GetHideString(user.Profile.Name, 1)}, msg:{errorMsg}");
                // On failure, the supplied default icon is applied with gender index 1 and the
                // default-avatar flag set.
                int genderIdx = 1;
                VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, material, genderIdx, true);
            });
        }

        /// <summary>
        /// Must run after the localization manager has a language loaded. It both sets visible
        /// labels and refreshes the cached strings that SetMuteButtonText,
        /// SetPerspectiveSwitchButtonMode and the quit label choose from.
        /// </summary>
        public void OnLanguageChange()
        {
            muteString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Mute");
            unmuteString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Unmute");

            // Re-renders the mute label using the newly loaded strings and the last chosen state.
            SetMuteButtonText(currentMuteTextType);

            SetText(selfProfileButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_UserProfile"));
            SetText(inRoomUsersButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_RolePermission"));
            firstPersonModeString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_FirstPerson");
            thirdPersonModeString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_ThirdPerson");
            // The perspective label is set to the third-person string here regardless of the
            // current mode; SetPerspectiveSwitchButtonMode picks between the two refreshed strings
            // on its next call.
            SetText(perspectiveSwitchButtonText, thirdPersonModeString);
            SetText(mapButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_NavigationMap"));
            SetText(calendarButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Calendar"));

            SetText(textChatButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_TextChat"));
            SetText(reactToggleText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_React"));
            SetText(toolsToggleText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Tools"));

            SetText(fileBrowserButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_FileBrowser"));
            SetText(webViewButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_WebBrowser"));
            SetText(remoteDesktopButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_DesktopRemote"));
            SetText(sharedItemsButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_SharedItems"));
            SetText(liveCaptionButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_LiveCaptions"));
            SetText(settingsButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Setting"));

            SetText(reactStandButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_StandUp"));
            SetText(reactSitButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_SitDown"));

            leaveSpaceString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_LeaveSpace");
            leaveBuildingString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_LeaveBuilding");
            // The quit label is chosen once at language change: "leave building" when
            // NoneVRPlayerUtils.IsInContainer() is true, otherwise "leave space".
            SetText(quitButtonText, NoneVRPlayerUtils.IsInContainer() ? leaveBuildingString : leaveSpaceString);
        }

        #region Top Panel
        public void SetSelfProfileButtonVisible(bool value)
        {
            SetButtonVisible(selfProfileButton, value);
        }

        public void SetSelfProfileButtonInteractable(bool value)
        {
            SetButtonInteractable(selfProfileButton, value);
        }

        public void SetSelfProfileButtonTextVisible(bool value)
        {
            SetTextVisible(selfProfileButtonText, value);
        }

        public void SetInRoomUsersButtonVisible(bool value)
        {
            SetButtonVisible(inRoomUsersButton, value);
        }

        public void SetInRoomUsersButtonInteractable(bool value)
        {
            SetButtonInteractable(inRoomUsersButton, value);
        }

        public void SetInRoomUsersCountText(int value)
        {
            SetText(inRoomUsersCountText, value.ToString());
        }

        public void SetInRoomUsersButtonTextVisible(bool value)
        {
            SetTextVisible(inRoomUsersButtonText, value);
        }

        public void SetTranscribeIconVisible(bool value)
        {
            SetGameObjectActive(transcribeIconObject, value);
        }

        public void SetTextChatStatusIconVisible(bool value)
        {
            SetGameObjectActive(textChatStatusIcon, value);
        }

        public void SetPerspectiveSwitchButtonInteractable(bool value)
        {
            SetButtonInteractable(perspectiveSwitchButton, value);
        }

        /// <summary>
        /// Returns false when the button is unassigned, not just when it is disabled.
        /// </summary>
        public bool IsPerspectiveSwitchButtonInteractable()
        {
            return perspectiveSwitchButton != null && perspectiveSwitchButton.interactable;
        }

        public void SetPerspectiveSwitchButtonTextVisible(bool value)
        {
            SetGameObjectActive(perspectiveSwitchButtonTextRoot, value);
        }

        /// <summary>
        /// Shows exactly one of the two mode icons and swaps the label to the matching cached
        /// string.
        /// </summary>
        public void SetPerspectiveSwitchButtonMode(bool isFirstPerson)
        {
            SetGameObjectActive(perspectiveFirstPersonObject, isFirstPerson);
            SetGameObjectActive(perspectiveThirdPersonObject, !isFirstPerson);
            SetText(perspectiveSwitchButtonText, isFirstPerson ? firstPersonModeString : thirdPersonModeString);
        }

        public void SetMapButtonVisible(bool value)
        {
            SetButtonVisible(mapButton, value);
        }

        public void SetMapButtonInteractable(bool value)
        {
            SetButtonInteractable(mapButton, value);
        }

        public void SetMapButtonTextVisible(bool value)
        {
            SetTextVisible(mapButtonText, value);
        }

        public void SetCalendarButtonVisible(bool value)
        {
            SetButtonVisible(calendarButton, value);
        }

        public void SetCalendarButtonInteractable(bool value)
        {
            SetButtonInteractable(calendarButton, value);
        }

        public void SetCalendarButtonTextVisible(bool value)
        {
            SetTextVisible(calendarButtonText, value);
        }
        #endregion

        #region Right Panel
        public void SetContentWindowButtonVisible(bool value)
        {
            SetButtonVisible(contentWindowButton, value);
        }

        public void SetContentWindowButtonTextVisible(bool value)
        {
            SetTextVisible(contentWindowButtonText, value);
        }

        /// <summary>
        /// Toggles the whole root object rather than the Button's own GameObject, unlike the other
        /// visibility setters.
        /// </summary>
        public void SetTextChatButtonVisible(bool value)
        {
            SetGameObjectActive(textChatButtonRoot, value);
        }

        public void SetTextChatButtonInteractable(bool value)
        {
            SetButtonInteractable(textChatButton, value);
        }

        public void SetTextChatButtonTextVisible(bool value)
        {
            SetTextVisible(textChatButtonText, value);
        }

        public void SetMuteButtonVisible(bool value)
        {
            SetButtonVisible(muteButton, value);
        }

        /// <summary>
        /// The lock icon is the inverse of interactability: a non-interactable mute button shows
        /// the lock.
        /// </summary>
        public void SetMuteButtonInteractable(bool value)
        {
            SetGameObjectActive(lockMicIconObject, !value);
            SetButtonInteractable(muteButton, value);
        }
        
        public void SetMuteButtonTextVisible(bool value)
        {
            SetTextVisible(muteButtonText, value);
        }

        [SerializeField] private Image micButtonIconImage = default;
        [SerializeField] private Sprite micMuteIconSprite = default;
        [SerializeField] private Sprite micUnMuteIconSprite = default;
        [SerializeField] private GameObject micRedDotObject = default;
        [SerializeField] private GameObject lockMicIconObject = default;
        /// <summary>
        /// Sets label, icon sprite and red dot together for the muted state; SetButtonUnmute
        /// mirrors it. Callers must invoke one of the two to keep all three in sync.
        /// </summary>
        public void SetButtonMute()
        {
            SetMuteButtonText(MuteTextType.Mute);
            UpdateUGuiImageSprite(micButtonIconImage, micMuteIconSprite);
            SetGameObjectActive(micRedDotObject, true);
        }

        public void SetButtonUnmute()
        {
            SetMuteButtonText(MuteTextType.Unmute);
            UpdateUGuiImageSprite(micButtonIconImage, micUnMuteIconSprite);
            SetGameObjectActive(micRedDotObject, false);
        }

        [SerializeField] private GameObject selfSpeakingBackground = default;
        /// <summary>
        /// Hiding only deactivates the background object. Showing also resets the wave material and
        /// starts a fresh fade-in each time.
        /// </summary>
        public void SetSelfSpeakingBackgroundVisible(bool value)
        {
            selfSpeakingBackground.SetActive(value);

            if (value)
            {
                // The material is read from the RawImage only once; if it is still null, the
                // fade-in is skipped but the background stays active.
                if (speakingWaveMaterial == null)
                {
                    speakingWaveMaterial = selfSpeakingBackground.GetComponent<RawImage>().material;
                }
                if (speakingWaveMaterial == null)
                {
                    return;
                }

                // Resets to the animation's start values so the coroutine begins from alpha 0 and
                // _RoiV 1 on every show.
                speakingWaveMaterial.SetFloat("_RoiV", 1f);
                speakingWaveMaterial.SetFloat("_AlphaScale", 0f);

                StartCoroutine(SpeakingWaveAnim(speakingWaveMaterial));
            }
        }

        /// <summary>
        /// Runs for about half a second. ratio goes from 0 to 1, driving _AlphaScale 0→1 and _RoiV
        /// 1→0.5. For example, at 0.25 s the ratio is 0.5, so _AlphaScale is 0.5 and _RoiV is 0.75.
        /// </summary>
        IEnumerator SpeakingWaveAnim(Material mat)
        {
            float speakingWaveTimer = 0f;
            while (speakingWaveTimer <= 0.5f)
            {
                yield return null;
                speakingWaveTimer += Time.deltaTime;
                // Clamping to 1 makes the final frame, where the timer has passed 0.5 s, land
                // exactly on the end values instead of overshooting.
                float ratio = Mathf.Min(1f, speakingWaveTimer / 0.5f);
                mat.SetFloat("_AlphaScale", ratio);
                mat.SetFloat("_RoiV", 1f - ratio / 2f);
            }
        }

        /// <summary>
        /// Slides the bar off-screen toward rootHideAnchorPosY by resetting the shared timer and
        /// target, then starting IconAnim.
        /// </summary>
        public void HideIcon()
        {
            StopCoroutine(IconAnim());
            iconAnimTimer = 0f;
            targetLayouPanelBottomValue = rootHideAnchorPosY;

            StartCoroutine(IconAnim());
        }

        /// <summary>
        /// Slides the bar back to the Y recorded in Awake, using the same shared timer and target
        /// mechanism as HideIcon.
        /// </summary>
        public void ShowIcon()
        {
            StopCoroutine(IconAnim());
            iconAnimTimer = 0f;
            targetLayouPanelBottomValue = rootDefaultAnchorPos.y;

            StartCoroutine(IconAnim());
        }

        /// <summary>
        /// Each frame it lerps from the current Y, not the start Y, toward the target with t =
        /// timer/2, which gives an ease-out that completes within about two seconds. Example from
        /// 20 to -100: at 0.5 s, t = 0.25, and Lerp(20, -100, 0.25) = -10.
        /// </summary>
        IEnumerator IconAnim()
        {
            while (iconAnimTimer <= 2f)
            {
                yield return null;
                iconAnimTimer += Time.deltaTime;
                if (uiRootRect != null)
                {
                    // CeilToInt snaps to whole units, rounding up; -10.4 becomes -10. Once t
                    // reaches 1 on the last pass, Lerp returns the target exactly.
                    float anchoredPosY = Mathf.CeilToInt(Mathf.Lerp(uiRootRect.anchoredPosition.y, targetLayouPanelBottomValue, iconAnimTimer / 2));
                    // X is always forced back to the recorded default, so only the vertical
                    // position animates.
                    uiRootRect.anchoredPosition = new Vector2(rootDefaultAnchorPos.x, anchoredPosY);
                }
            }
        }
        #endregion
        #region React Panel
        public void SetReactToggleInteractable(bool value)
        {
            SetToggleInteractable(reactToggle, value);
        }

        /// <summary>
        /// Changes the toggle's visual state without raising onValueChanged, so syncing the UI to
        /// external state does not re-enter the toggle's handlers.
        /// </summary>
        public void SetReactToggleValueWithoutNotify(bool value)
        {
            SetToggleValueWithoutNotify(reactToggle, value);
        }

        public void SetReactToggleTextVisible(bool value)
        {
            SetTextVisible(reactToggleText, value);
        }
        #endregion

        #region  Tools Panel
        public void SetToolsToggleInteractable(bool value)
        {
            SetToggleInteractable(toolsToggle, value);
        }

        public void SetToolsToggleValueWithoutNotify(bool value)
        {
            SetToggleValueWithoutNotify(toolsToggle, value);
        }

        public void SetToolsToggleTextVisible(bool value)
        {
            SetTextVisible(toolsToggleText, value);
        }

        public void SetSettingsButtonVisible(bool value)
        {
            SetButtonVisible(settingsButton, value);
        }

        public void SetSettingsButtonTextVisible(bool value)
        {
            SetTextVisible(settingsButtonText, value);
        }

        public void SetFileBrowserButtonVisible(bool value)
        {
            SetButtonVisible(fileBrowserButton, value);
        }

        public void SetFileBrowserButtonInteractable(bool value)
        {
            SetButtonInteractable(fileBrowserButton, value);
        }

        public void SetFileBrowserButtonTextVisible(bool value)
        {
            SetTextVisible(fileBrowserButtonText, value);
        }

        public void SetWebViewButtonInteractable(bool value)
        {
            SetButtonInteractable(webViewButton, value);
        }

        public void SetWebViewButtonTextVisible(bool value)
        {
            SetTextVisible(webViewButtonText, value);
        }

        public void SetRemoteDesktopButtonVisible(bool value)
        {
            SetButtonVisible(remoteDesktopButton, value);
        }

        public void SetRemoteDesktopButtonInteractable(bool value)
        {
            SetButtonInteractable(remoteDesktopButton, value);
        }

        public void SetRemoteDesktopButtonTextVisible(bool value)
        {
            SetTextVisible(remoteDesktopButtonText, value);
        }

        public void SetSharedItemsButtonVisible(bool value)
        {
            SetButtonVisible(sharedItemsButton, value);
        }

        public void SetSharedItemsButtonInteractable(bool value)
        {
            SetButtonInteractable(sharedItemsButton, value);
        }

        public void SetSharedItemsButtonTextVisible(bool value)
        {
            SetTextVisible(sharedItemsButtonText, value);
        }

        public void SetLiveCaptionButtonVisible(bool value)
        {
            SetButtonVisible(liveCaptionButton, value);
        }

        /// <summary>
        /// Highlighting works by renaming the Button's normal-state trigger to "Pressed", so
        /// whenever the button returns to its normal state it replays the pressed animation
        /// instead.
        /// </summary>
        public void SetLiveCaptionButtonHightlight(bool value)
        {
            if (liveCaptionButton != null
                && liveCaptionButton.animator != null
                && liveCaptionButton.animationTriggers != null)
            {
                liveCaptionButton.animationTriggers.normalTrigger = value ? liveCaptionBtnHighlightTrigger : liveCaptionBtnNormalTrigger;
                // The animator is only poked while the button is active and enabled. Otherwise the
                // new trigger name is applied when the Selectable next transitions to its normal
                // state.
                if (liveCaptionButton.isActiveAndEnabled)
                {
                    liveCaptionButton.animator.SetTrigger("Normal");
                }
            }
        }

        public void SetLiveCaptionButtonInteractable(bool value)
        {
            SetButtonInteractable(liveCaptionButton, value);
        }

        public void SetLiveCaptionButtonTextVisible(bool value)
        {
            SetTextVisible(liveCaptionButtonText, value);
        }
        #endregion

        #region React Panel
        [SerializeField] GameObject reactStandButtonLockIcon = default;
        [SerializeField] GameObject reactSitButtonLockIcon = default;
        public void SetReactStandButtonInteractable(bool value)
        {
            SetButtonInteractable(reactStandButton, value);
        }

        public void SetReactStandButtonLockIconVisible(bool value)
        {
            SetGameObjectActive(reactStandButtonLockIcon, value);
        }

        public void SetReactSitButtonInteractable(bool value)
        {
            SetButtonInteractable(reactSitButton, value);
        }

        public void SetReactSitButtonLockIconVisible(bool value)
        {
            SetGameObjectActive(reactSitButtonLockIcon, value);
        }
        #endregion

        public void SetQuitButtonVisible(bool value)
        {
            SetButtonVisible(quitButton, value);
        }

        public void SetQuitButtonInteractable(bool value)
        {
            SetButtonInteractable(quitButton, value);
        }

        public void SetQuitButtonTextVisible(bool value)
        {
            SetTextVisible(quitButtonText, value);
        }

        /// <summary>
        /// Records the chosen state before writing the label, so a later OnLanguageChange can
        /// re-render it.
        /// </summary>
        void SetMuteButtonText(MuteTextType textType)
        {
            currentMuteTextType = textType;
            switch (textType)
            {
                case MuteTextType.Unmute:
                    SetText(muteButtonText, unmuteString);
                    break;

                case MuteTextType.Mute:
                    SetText(muteButtonText, muteString);
                    break;

                // Reached with MuteTextType.None. The label is left unchanged, but
                // currentMuteTextType has already been set to None.
                default:
                    Debug.LogError($"[ViewerInRoomControlBarView::SetMuteButtonText] Unexcept type:{textType}");
                    break;
            }
        }

        public void SetToolsPanelVisible(bool value)
        {
            SetGameObjectActive(toolsPanelObject, value);
        }

        /// <summary>
        /// Reports the panel's own activeSelf, so it can return true while a parent is inactive. It
        /// returns false when the panel is unassigned.
        /// </summary>
        public bool IsToolsPanelVisible()
        {
            return toolsPanelObject != null ? toolsPanelObject.activeSelf : false;
        }

        public void SetReactPanelVisible(bool value)
        {
            SetGameObjectActive(reactPanelObject, value);
        }

        public bool IsReactPanelVisible()
        {
            return reactPanelObject != null ? reactPanelObject.activeSelf : false;
        }

        /// <summary>
        /// Only takes effect if the grid's constraint is set to a fixed row or column count. It is
        /// ignored when the grid is unassigned.
        /// </summary>
        public void SetToolsPanelGridLayoutGroupConstraintCount(int value)
        {
            if (toolsPanelGridLayoutGroup != null)
            {
                toolsPanelGridLayoutGroup.constraintCount = value;
            }
        }

        /// <summary>
        /// This and the helpers below all treat a null target as a no-op, which is what lets every
        /// public setter tolerate an unassigned field.
        /// </summary>
        void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }

        void SetTextVisible(TextMeshProUGUI theText, bool value)
        {
            if (theText != null)
            {
                SetGameObjectActive(theText.gameObject, value);
            }
        }

        void SetToggleValueWithoutNotify(Toggle theToggle, bool value)
        {
            if (theToggle != null)
            {
                theToggle.SetIsOnWithoutNotify(value);
            }
        }
    
        void SetToggleInteractable(Toggle theToggle, bool value)
        {
            if (theToggle != null)
            {
                theToggle.interactable = value;
            }
        }

        void SetButtonInteractable(Button theButton, bool value)
        {
            if (theButton != null)
            {
                theButton.interactable = value;
            }
        }

        void SetButtonVisible(Button theButton, bool value)
        {
            if (theButton != null)
            {
                SetGameObjectActive(theButton.gameObject, value);
            }
        }

        /// <summary>
        /// SetActive is only called when the requested state differs from activeSelf.
        /// </summary>
        void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        void EnableUGuiImageRaycastTarget(Image target, bool value)
        {
            if (target != null)
            {
                target.raycastTarget = value;
            }
        }

        void SetUGuiImageEnable(Image target, bool value)
        {
            if (target != null)
            {
                target.enabled = value;
            }
        }

        void UpdateUGuiImageSprite(Image target, Sprite sTexture)
        {
            if (target != null)
            {
                target.sprite = sTexture;
            }
        }
    }
}
