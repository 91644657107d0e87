/*
 * Drives the in-room overlay canvas: it shows, hides and enables buttons and their hint labels,
 * swaps mute and stand/sit labels and sprites, and runs frame-by-frame coroutine animations for
 * the bottom icon bar, the speaking-wave shader and two upper-right layout groups. The last chosen
 * mute and stand/sit label kinds are kept in fields, so ChangeLanguage can reload the localized
 * strings and then reapply whichever label is current. Awake records the default right paddings of
 * the two upper-right groups before any hide call, so the matching Show methods can animate back
 * to them. Each animated show/hide pair shares one coroutine handle, timer and target: starting
 * either side stops the running animation and restarts from the current padding.
 */
using UnityEngine;
using VRMeeting.Menu;
using TMPro;
using UnityEngine.UI;
using System.Collections;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// 封装OnlineRoomState Canvas 的Renderer Control
    /// </summary>
    public class OnlineRoomStateCanvasView : MenuView
    {
        [SerializeField] Button muteButton;
        [SerializeField] Button switchCameraButton;
        [SerializeField] Button quitButton;
        [SerializeField] Button standSitButton;
        [SerializeField] Button actionTutorialButton;
        [SerializeField] Button sendLogButton;
        [SerializeField] Button bluetoothButton;
        [SerializeField] Button bluetoothWarningButton;
        [SerializeField] Button settingsButton;

        [SerializeField] Button contentWindowsButton;
        [SerializeField] Button dressingRoomButton;
        [SerializeField] Button groupTeleportFirstFloorButton;
        [SerializeField] Button groupTeleportSecondFloorButton;
        [SerializeField] Button selfPersonalSpaceUiButton;
        [SerializeField] Button containerButton;
        [SerializeField] Button agendaButton;

        [SerializeField] TextMeshProUGUI muteTextUGUI;
        [SerializeField] TextMeshProUGUI switchCameraTextUGUI;
        [SerializeField] TextMeshProUGUI quitTextUGUI;
        [SerializeField] TextMeshProUGUI standSitTextUGUI;
        [SerializeField] TextMeshProUGUI sendLogTextUGUI;
        [SerializeField] TextMeshProUGUI actionTutorialTextUGUI;
        [SerializeField] TextMeshProUGUI bluetoothTextUGUI;
        [SerializeField] TextMeshProUGUI settingsTextUGUI;
        [SerializeField] TextMeshProUGUI contentWindowsIconTextUGUI;
        [SerializeField] TextMeshProUGUI dressingRoomTextUGUI;
        [SerializeField] TextMeshProUGUI containerTextUGUI;
        [SerializeField] TextMeshProUGUI agendaTextUGUI;

        [SerializeField] GameObject leftUpperCornerGroup;
        [SerializeField] GameObject meetingMinutesWarningObject;
        [SerializeField] TextMeshProUGUI meetingMinutesWarningText;

        [SerializeField] GameObject powerSaveMaskObject;
        [SerializeField] Image powerSaveMaskBackground;
        [SerializeField] TextMeshProUGUI powerSaveBusinessTitleText;
        [SerializeField] TextMeshProUGUI powerSaveBusinessDescriptionText;

        [SerializeField] RectTransform micButtonRec;
        [SerializeField] Vector2 micButtonMutePos;
        [SerializeField] Vector2 micButtonUnMutePos;
        [SerializeField] Vector2 micButtonMuteSize;
        [SerializeField] Vector2 micButtonUnMuteSize;

        [SerializeField] Animator micButtonAnimator;
        [SerializeField] RuntimeAnimatorController muteButtonAnimatorController;
        [SerializeField] RuntimeAnimatorController unmuteButtonAnimatorController;
        [SerializeField] Sprite muteButtonSprite;
        [SerializeField] Sprite unmuteButtonSprite;

        [SerializeField] GameObject muteRedLineObject;

        [SerializeField] RectTransform standSitButtonRec;
        [SerializeField] Vector2 standSitButtonStandSize;
        [SerializeField] Vector2 standSitButtonSitSize;
        [SerializeField] Vector2 standSitButtonDeactiveSize;
        [SerializeField] Animator standSitButtonAnimator;
        [SerializeField] RuntimeAnimatorController standButtonAnimatorController;
        [SerializeField] RuntimeAnimatorController sitButtonAnimatorController;

        [SerializeField] Sprite standButtonSprite;
        [SerializeField] Sprite sitButtonSprite;
        [SerializeField] Sprite hostLockSitButtonSprite;

        [SerializeField] GameObject selfSpeakingBackground;
        [SerializeField] GameObject functionIconLayoutRoot;
        [SerializeField] float iconAnimShowHeight = 20;
        [SerializeField] float iconAnimHideHeight = -100;
        [SerializeField] RawImage OverlayBackgroundImage;

        [SerializeField] Image muteButtonIconUGuiImage;
        [SerializeField] Image switchCameraButtonIconUGuiImage;
        [SerializeField] Image standSitButtonIconUGuiImage;
        [SerializeField] Image switchCameraButtonBackgroundUGuiImage;
        [SerializeField] Image muteButtonBackgroundUGuiImage;
        [SerializeField] Image standSitButtonBackgroundUGuiImage;

        [SerializeField] GameObject bluetoothWarningDialog;
        [SerializeField] GameObject minimizeShareItemObject;
        [SerializeField] TextMeshProUGUI minimizeShareItemText;

        [SerializeField] VerticalLayoutGroup upperRightPrivateTalkLayoutGroup;
        [SerializeField] VerticalLayoutGroup upperRightLiveCaptionLayoutGroup;

        [SerializeField] GameObject fpsInfoGo;

        enum MuteTextType
        {
            None,
            Unmute,
            Mute
        }

        enum StandSitTextType
        {
            None,
            Stand,
            Sit,
            Lock
        }

        /// <summary>
        /// Start values match the default label strings below. ChangeLanguage reapplies these after
        /// it reloads the text, so a label change survives a language switch.
        /// </summary>
        MuteTextType currentMuteTextType = MuteTextType.Unmute;
        StandSitTextType currentStandSitTextType = StandSitTextType.Sit;

        //For 斜開或背對投資報告螢幕時的 Private Talk Ui layout animation
        float privateTalkLayoutAnimTimer;
        /// <summary>
        /// Duration in seconds of the private-talk padding animation. It is also the divisor that
        /// turns the timer into a 0..1 lerp factor.
        /// </summary>
        float privateTalkLayoutAnimLerpValue = 2;
        /// <summary>
        /// Right padding that HidePrivateTalkLayoutGroup animates toward.
        /// ShowPrivateTalkLayoutGroup returns to defaultPrivateTalkRightPadding, which Awake
        /// captures.
        /// </summary>
        float maxPrivateTalkRightPadding = -500;
        float targetPrivateTalkRightPadding;
        float defaultPrivateTalkRightPadding;
        /// <summary>
        /// Held so a new Show or Hide call can stop an animation still running before it starts
        /// another, which keeps two coroutines from writing the same padding.
        /// </summary>
        Coroutine privateTalkLayoutAnimCoroutine;

        //For 斜開或背對投資報告螢幕時的 LiveCaption Ui layout animation
        float liveCaptionLayoutAnimTimer;
        /// <summary>
        /// Same role as privateTalkLayoutAnimLerpValue, but for the live-caption group: both the
        /// duration in seconds and the lerp divisor.
        /// </summary>
        float liveCaptionLayoutAnimLerpValue = 2;
        float maxLiveCaptionRightPadding = -500;
        float targetLiveCaptionRightPadding;
        float defaultLiveCaptionRightPadding;
        Coroutine liveCaptionLayoutAnimCoroutine;

        /// <summary>
        /// Read lazily from the speaking background's RawImage on the first time it is shown, then
        /// reused for later wave animations.
        /// </summary>
        Material speakingWaveMaterial;

        /// <summary>
        /// Seconds elapsed in the current icon bar animation. HideIcon and ShowIcon reset it to
        /// zero.
        /// </summary>
        float generalIconAnimTimer = 0;
        /// <summary>
        /// Bottom padding the icon bar is moving toward. It is either iconAnimShowHeight or
        /// iconAnimHideHeight, and it feeds iconAnimRatio. Until HideIcon or ShowIcon runs it stays
        /// 0.
        /// </summary>
        float targetBottom;
        Coroutine iconAnimCoroutine;

        /// <summary>
        /// Fallback label text, used until ChangeLanguage replaces it. In non-PC mode
        /// ChangeLanguage does not reload the two mute strings, so they keep their earlier values.
        /// </summary>
        string muteString = "Mute";
        string unmuteString = "Unmute";

        string standString = "Stand";
        string sitString = "Sit";
        string lockString = "Locked";
        /// <summary>
        /// Cached HorizontalLayoutGroup of functionIconLayoutRoot, looked up the first time either
        /// GetHintTextAlphaValue or IconAnim needs it.
        /// </summary>
        HorizontalLayoutGroup layoutPanel;

        /// <summary>
        /// Maps the target bottom padding onto 0..1 between the hide and show heights. With the
        /// defaults 20 and -100, a target of 20 gives 120/120 = 1 and a target of -100 gives 0. It
        /// measures the target, not the current animated padding.
        /// </summary>
        float iconAnimRatio
        {
            get
            {
                float allDiff = iconAnimShowHeight - iconAnimHideHeight;
                float diff = targetBottom - iconAnimHideHeight;

                float ratio = diff / allDiff;

                return ratio;
            }
        }

        /// <summary>
        /// Keeps the power-save mask's RGB colour and forces its alpha to 0.8. It also stores the
        /// inspector-set right paddings of both upper-right groups as the targets that Show will
        /// restore.
        /// </summary>
        void Awake()
        {
            if (powerSaveMaskBackground != null)
            {
                Color color = powerSaveMaskBackground.color;
                color.a = 0.8f;
                powerSaveMaskBackground.color = color;
            }

            if (upperRightPrivateTalkLayoutGroup != null)
            {
                defaultPrivateTalkRightPadding = upperRightPrivateTalkLayoutGroup.padding.right;
            }

            if (upperRightLiveCaptionLayoutGroup != null)
            {
                defaultLiveCaptionRightPadding = upperRightLiveCaptionLayoutGroup.padding.right;
            }
        }


        /// <summary>
        /// 動態調整文字排版
        /// </summary>
        public void ChangeLanguage()
        {
            // Only in PC mode are these labels, the mute strings and the optional action-tutorial
            // hint reloaded. In other modes they keep what they held before.
            if (NoneVRPlayerUtils.IsPcMode())
            {
                switchCameraTextUGUI.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_SwitchCamera");
                quitTextUGUI.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_LeaveRoom");
                muteString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Mute");
                unmuteString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Unmute");
                sendLogTextUGUI.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_SettingMenu_Btn_SendLog");
                settingsTextUGUI.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Settings");
                contentWindowsIconTextUGUI.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_ContentWindows");
                SetText(dressingRoomTextUGUI, string.Empty);
                if (actionTutorialTextUGUI != null)
                {
                    actionTutorialTextUGUI.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_ActionTutorial");
                }
            }

            // Stand, sit and locked strings are reloaded in every mode. The two Set calls that
            // follow then rewrite the visible labels from the remembered types.
            standString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Stand");
            sitString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Sit");
            lockString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Locked");

            SetStandSitButtonText(currentStandSitTextType);
            SetMuteButtonText(currentMuteTextType);

            SetText(meetingMinutesWarningText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_StatusInfo_MeetingMinutes"));

            SetText(minimizeShareItemText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_StatusHint_ScreenSharing"));

            SetText(powerSaveBusinessTitleText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_PowerSaveMode_Mask_Title"));
            SetText(powerSaveBusinessDescriptionText, SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_PowerSaveMode_Mask_Description"));
        }

        /// <summary>
        /// Stores the type before the switch, so even an unexpected value becomes current and is
        /// applied again on the next language change. Any value other than Stand, Sit or Lock logs
        /// an error and leaves the label text unchanged.
        /// </summary>
        void SetStandSitButtonText(StandSitTextType textType)
        {
            currentStandSitTextType = textType;

            switch (textType)
            {
                case StandSitTextType.Stand:
                    standSitTextUGUI.text = standString;
                    break;
                case StandSitTextType.Sit:
                    standSitTextUGUI.text = sitString;
                    break;
                case StandSitTextType.Lock:
                    standSitTextUGUI.text = lockString;
                    break;
                default:
                    Debug.LogError("[OnlineRoomStateCanvasView::SetStandSitButtonText] Unexcept type:" + textType);
                    break;
            }
        }

        /// <summary>
        /// Works like SetStandSitButtonText: it stores the type first, then writes the matching
        /// localized string. None logs an error and leaves muteTextUGUI as it was.
        /// </summary>
        void SetMuteButtonText(MuteTextType textType)
        {
            currentMuteTextType = textType;

            switch (textType)
            {
                case MuteTextType.Unmute:
                    muteTextUGUI.text = unmuteString;
                    break;
                case MuteTextType.Mute:
                    muteTextUGUI.text = muteString;
                    break;
                default:
                    Debug.LogError("[OnlineRoomStateCanvasView::SetMuteButtonText] Unexcept type:" + textType);
                    break;
            }
        }


        /// <summary>
        /// Puts the button in the state labelled with muteString: the red strike line is hidden and
        /// the icon image is enabled. SetButtonUnmute does the reverse of both.
        /// </summary>
        public void SetButtonMute()
        {
            SetMuteButtonText(MuteTextType.Mute);
            SetGameObjectActive(muteRedLineObject, false);
            SetUGuiImageEnable(muteButtonIconUGuiImage, true);
        }

        public void SetButtonUnmute()
        {
            SetMuteButtonText(MuteTextType.Unmute);
            SetGameObjectActive(muteRedLineObject, true);
            SetUGuiImageEnable(muteButtonIconUGuiImage, false);
        }

        /// <summary>
        /// Changes both the label and the icon sprite. UpdateStandSitButtonText changes only the
        /// label.
        /// </summary>
        public void SetButtonStand()
        {
            SetStandSitButtonText(StandSitTextType.Stand);
            UpdateUGuiImageSprite(standSitButtonIconUGuiImage, standButtonSprite);
        }
        public void SetButtonSit()
        {
            SetStandSitButtonText(StandSitTextType.Sit);
            UpdateUGuiImageSprite(standSitButtonIconUGuiImage, sitButtonSprite);
        }

        /// <summary>
        /// Host lock takes precedence, and isStand is ignored while it is set. The icon sprite is
        /// not touched here.
        /// </summary>
        public void UpdateStandSitButtonText(bool isHostLock, bool isStand)
        {
            if (isHostLock)
            {
                SetStandSitButtonText(StandSitTextType.Lock);
            }
            else
            {
                StandSitTextType textType = isStand ? StandSitTextType.Stand : StandSitTextType.Sit;
                SetStandSitButtonText(textType);
            }
        }

        public void SetQuitButtonVisible(bool value)
        {
            SetButtonVisible(quitButton, value);
        }

        /// <summary>
        /// These text-visibility setters call into their label directly, so the label must be
        /// assigned in the inspector. The dressing-room, container and agenda variants go through
        /// SetTextVisible, which tolerates a missing one.
        /// </summary>
        public void SetMuteButtonTextVisible(bool value)
        {
            muteTextUGUI.gameObject.SetActive(value);
        }

        public void SetQuitButtonTextVisible(bool value)
        {
            quitTextUGUI.gameObject.SetActive(value);
        }

        public void SetSwitchCameraButtonTextVisible(bool value)
        {
            switchCameraTextUGUI.gameObject.SetActive(value);
        }

        public void SetSendLogButtonTextVisible(bool value)
        {
            sendLogTextUGUI.gameObject.SetActive(value);
        }

        /// <summary>
        /// Calls SetActive only when the button exists and its own active flag differs from the
        /// requested value.
        /// </summary>
        public void SetSendLogButtonVisible(bool value)
        {
            if (sendLogButton != null && sendLogButton.gameObject.activeSelf != value)
            {
                sendLogButton.gameObject.SetActive(value);
            }
        }

        public void SetStandSitButtonTextVisible(bool value)
        {
            standSitTextUGUI.gameObject.SetActive(value);
        }

        public void SetContentWindowButtonTextVisible(bool value)
        {
            contentWindowsIconTextUGUI.gameObject.SetActive(value);
        }

        public void SetSettingsButtonTextVisible(bool value)
        {
            settingsTextUGUI.gameObject.SetActive(value);
        }

        public void SetDressingRoomButtonTextVisible(bool value)
        {
            SetTextVisible(dressingRoomTextUGUI, value);
        }
        public void SetContainerButtonTextVisible(bool value)
        {
            SetTextVisible(containerTextUGUI, value);
        }
        public void SetAgendaButtonTextVisible(bool value)
        {
            SetTextVisible(agendaTextUGUI, value);
        }
        public void SetActionTutorialButtonVisible(bool value)
        {
            if (actionTutorialButton != null && actionTutorialButton.gameObject.activeSelf != value)
            {
                actionTutorialButton.gameObject.SetActive(value);
            }
        }

        public void SetActionTutorialButtonTextVisible(bool value)
        {
            if (actionTutorialTextUGUI != null)
            {
                actionTutorialTextUGUI.gameObject.SetActive(value);
            }
        }

        public void SetPowerSaveMaskVisible(bool value)
        {
            SetGameObjectActive(powerSaveMaskObject, value);
        }


        /// <summary>
        /// Activating resets the shader to _RoiV 1 and _AlphaScale 0 before the fade coroutine
        /// starts, so each show begins from fully transparent. Hiding only deactivates the object.
        /// </summary>
        public void SetSelfSpeakingBackgroundVisible(bool value)
        {
            selfSpeakingBackground.SetActive(value);
            if (value)
            {
                if (speakingWaveMaterial == null)
                {
                    speakingWaveMaterial = selfSpeakingBackground.GetComponent<RawImage>().material;
                }
                // With no material on the RawImage, the background is still shown but not
                // animated.
                if (speakingWaveMaterial == null)
                {
                    return;
                }
                speakingWaveMaterial.SetFloat("_RoiV", 1.0f);
                speakingWaveMaterial.SetFloat("_AlphaScale", 0f);
                StartCoroutine(SpeakingWaveAnim(speakingWaveMaterial));
            }
        }

        /// <summary>
        /// Only the icon's raycast flag follows the value here. The background image's raycast flag
        /// is left as it is, unlike the switch-camera and stand/sit variants.
        /// </summary>
        public void SetMuteButtonInteractable(bool value)
        {
            muteButton.interactable = value;
            EnableUGuiImageRaycastTarget(muteButtonIconUGuiImage, value);
        }

        public void SetMuteButtonVisible(bool value)
        {
            SetButtonVisible(muteButton, value);
        }

        public void SetSwitchCameraButtonVisible(bool value)
        {
            if (switchCameraButton != null && switchCameraButton.gameObject.activeSelf != value)
            {
                switchCameraButton.gameObject.SetActive(value);
            }
        }


        /// <summary>
        /// The icon and background raycast flags are set opposite to each other. When the button is
        /// disabled the background image takes raycasts, and when it is enabled the icon does.
        /// </summary>
        public void SetSwitchCameraButtonInteractable(bool value)
        {
            switchCameraButton.interactable = value;
            EnableUGuiImageRaycastTarget(switchCameraButtonIconUGuiImage, value);
            EnableUGuiImageRaycastTarget(switchCameraButtonBackgroundUGuiImage, !value);
        }

        /// <summary>
        /// Disabling also swaps the icon to the host-lock sprite. Enabling does not restore it, so
        /// a caller must follow with SetButtonStand or SetButtonSit to bring back the normal icon.
        /// </summary>
        public void SetStandSitButtonInteractable(bool value)
        {
            standSitButton.interactable = value;
            EnableUGuiImageRaycastTarget(standSitButtonIconUGuiImage, value);
            EnableUGuiImageRaycastTarget(standSitButtonBackgroundUGuiImage, !value);

            if (!value)
            {
                UpdateUGuiImageSprite(standSitButtonIconUGuiImage, hostLockSitButtonSprite);
            }
        }

        public void SetStandSitButtonVisible(bool value)
        {
            SetButtonVisible(standSitButton, value);
        }
        public void SetBluetoothWarningButtonVisible(bool value)
        {
            if (bluetoothWarningButton != null && bluetoothWarningButton.gameObject.activeSelf != value)
            {
                bluetoothWarningButton.gameObject.SetActive(value);
            }
        }

        public void SetBluetoothButtonVisible(bool value)
        {
            if (bluetoothButton != null && bluetoothButton.gameObject.activeSelf != value)
            {
                bluetoothButton.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// The label is set to gray whichever value is passed. SetBluetoothButtonWorking later
        /// recolours it to blue for true or white for false.
        /// </summary>
        public void SetBluetoothButtonInteractable(bool value)
        {
            if (bluetoothButton != null)
            {
                bluetoothButton.interactable = value;
            }
            if (bluetoothTextUGUI != null)
            {
                bluetoothTextUGUI.color = Color.gray;
            }
        }


        public void SetBluetoothButtonWorking(bool value)
        {
            if (bluetoothTextUGUI != null)
            {
                bluetoothTextUGUI.color = value ? Color.blue : Color.white;
            }
        }

        public void SetBluetoothWarningDialogVisible(bool value)
        {
            if (bluetoothWarningDialog != null && bluetoothWarningDialog.activeSelf != value)
            {
                bluetoothWarningDialog.SetActive(value);
            }
        }

        public void SetMinimizeShareItemVisible(bool value)
        {
            SetGameObjectActive(minimizeShareItemObject, value);
        }

        public void SetSettingsButtonVisible(bool value)
        {
            SetButtonVisible(settingsButton, value);
        }

        public void SetContentWindowsButtonVisible(bool value)
        {
            if (contentWindowsButton != null && contentWindowsButton.gameObject.activeSelf != value)
            {
                contentWindowsButton.gameObject.SetActive(value);
            }
        }

        public void SetDressingRoomButtonVisible(bool value)
        {
            if (dressingRoomButton != null && dressingRoomButton.gameObject.activeSelf != value)
            {
                dressingRoomButton.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Both floor buttons are toggled together, each with its own null and state check, so one
        /// missing reference does not skip the other.
        /// </summary>
        public void SetGroupTeleportButtonVisible(bool value)
        {
            if (groupTeleportFirstFloorButton != null && groupTeleportFirstFloorButton.gameObject.activeSelf != value)
            {
                groupTeleportFirstFloorButton.gameObject.SetActive(value);
            }
            if (groupTeleportSecondFloorButton != null && groupTeleportSecondFloorButton.gameObject.activeSelf != value)
            {
                groupTeleportSecondFloorButton.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Unlike the other button setters, this one calls SetActive even when the state already
        /// matches.
        /// </summary>
        public void SetSelfPersonalSpaceUiButtonVisible(bool value)
        {
            if (selfPersonalSpaceUiButton == null)
            {
                return;
            }

            selfPersonalSpaceUiButton.gameObject.SetActive(value);
        }

        public void SetContainerButtonVisible(bool value)
        {
            if (containerButton == null)
            {
                return;
            }

            SetGameObjectActive(containerButton.gameObject, value);
        }

        public void SetAgendaButtonVisible(bool value)
        {
            if (agendaButton == null)
            {
                return;
            }

            SetGameObjectActive(agendaButton.gameObject, value);
        }

        public void SetContentWindowsButtonInteractable(bool value)
        {
            if (contentWindowsButton != null)
            {
                contentWindowsButton.interactable = value;
            }
        }

        public void SetLeftUpperCornerGroupVisible(bool value)
        {
            if (leftUpperCornerGroup != null && leftUpperCornerGroup.activeSelf != value)
            {
                leftUpperCornerGroup.SetActive(value);
            }
        }

        /// <summary>
        /// Looks up and caches layoutPanel, but the returned value comes only from iconAnimRatio.
        /// It therefore jumps straight to 1 after ShowIcon and to 0 after HideIcon, rather than
        /// following the animation.
        /// </summary>
        public float GetHintTextAlphaValue()
        {
            if (layoutPanel == null)
            {
                layoutPanel = functionIconLayoutRoot.GetComponent<HorizontalLayoutGroup>();
            }

            return iconAnimRatio;
        }

        /// <summary>
        /// Stops any running icon animation first, so only one coroutine writes the padding. It
        /// then resets the timer and aims the bottom padding at the hide height.
        /// </summary>
        public void HideIcon()
        {
            if (iconAnimCoroutine != null) StopCoroutine(iconAnimCoroutine);
            generalIconAnimTimer = 0;
            targetBottom = iconAnimHideHeight;
            iconAnimCoroutine = StartCoroutine(IconAnim());
        }

        public void ShowIcon()
        {
            if (iconAnimCoroutine != null) StopCoroutine(iconAnimCoroutine);
            generalIconAnimTimer = 0;
            targetBottom = iconAnimShowHeight;
            iconAnimCoroutine = StartCoroutine(IconAnim());
        }

        public void SetMeetingMinutesDialogVisible(bool value)
        {
            if (meetingMinutesWarningObject != null)
            {
                meetingMinutesWarningObject.SetActive(value);
            }
        }

        void EnableRawImageRaycastTarget(RawImage target, bool value)
        {
            if (target != null)
            {
                target.raycastTarget = value;
            }
        }

        void EnableUGuiImageRaycastTarget(Image target, bool value)
        {
            if (target != null)
            {
                target.raycastTarget = value;
            }
        }

        public void SetUGuiImageEnable(Image target, bool value)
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

        void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }

        /// <summary>
        /// Each frame it moves the bottom padding a fraction timer/2 of the remaining distance
        /// toward targetBottom, so the motion eases out. It then forces the layout to rebuild at
        /// once so the change shows in the same frame.
        /// </summary>
        IEnumerator IconAnim()
        {
            if (layoutPanel == null)
            {
                layoutPanel = functionIconLayoutRoot.GetComponent<HorizontalLayoutGroup>();
            }
            // The check runs before the time is added. The final pass therefore has a timer above
            // 2, and Mathf.Lerp clamps t to 1, which lands the padding exactly on the target. For
            // example, at 1.99 plus 0.02 the timer becomes 2.01, so t = 1.
            while (generalIconAnimTimer <= 2)
            {
                yield return null;
                generalIconAnimTimer += Time.deltaTime;

                // Padding is an int and is rounded up. When moving down the rounding can hold it
                // in place while the step is under one unit. From 20 toward -100 with t = 0.005,
                // Lerp gives 19.4, which rounds back to 20. Growing t ends this stall.
                layoutPanel.padding.bottom = Mathf.CeilToInt(Mathf.Lerp(layoutPanel.padding.bottom, targetBottom, generalIconAnimTimer / 2f));
                if (OverlayBackgroundImage != null)
                {
                    // Overlay RGB is forced to black. Its alpha eases toward iconAnimRatio, which
                    // is 1 when showing and 0 when hiding.
                    OverlayBackgroundImage.color = new Color(0, 0, 0, Mathf.Lerp(OverlayBackgroundImage.color.a, iconAnimRatio, generalIconAnimTimer / 2f));
                }
                layoutPanel.CalculateLayoutInputVertical();
                layoutPanel.SetLayoutVertical();
            }
        }

        /// <summary>
        /// Fades the wave in over half a second. With the timer at 0.25 s, alpha is 0.5 and _RoiV
        /// is 0.75. At the end alpha is clamped by Min to 1 and _RoiV settles at 0.5. The coroutine
        /// is not stored, so it always runs to completion.
        /// </summary>
        IEnumerator SpeakingWaveAnim(Material mat)
        {
            float speakingWaveTimer = 0;
            while (speakingWaveTimer <= 0.5f)
            {
                yield return null;
                speakingWaveTimer += Time.deltaTime;
                float alphaValue = Mathf.Min(1, speakingWaveTimer / 0.5f);
                mat.SetFloat("_AlphaScale", alphaValue);
                mat.SetFloat("_RoiV", 1.0f - alphaValue / 2);
            }
        }

        /// <summary>
        /// Stops the previous private-talk animation, resets its timer and targets
        /// maxPrivateTalkRightPadding. ShowPrivateTalkLayoutGroup differs only in targeting the
        /// padding Awake saved.
        /// </summary>
        public void HidePrivateTalkLayoutGroup()
        {
            if (privateTalkLayoutAnimCoroutine != null) StopCoroutine(privateTalkLayoutAnimCoroutine);
            privateTalkLayoutAnimTimer = 0;
            targetPrivateTalkRightPadding = maxPrivateTalkRightPadding;
            privateTalkLayoutAnimCoroutine = StartCoroutine(PrivateTalkLayoutGroupAnimCoroutine());
        }

        public void ShowPrivateTalkLayoutGroup()
        {
            if (privateTalkLayoutAnimCoroutine != null) StopCoroutine(privateTalkLayoutAnimCoroutine);
            privateTalkLayoutAnimTimer = 0;
            targetPrivateTalkRightPadding = defaultPrivateTalkRightPadding;
            privateTalkLayoutAnimCoroutine = StartCoroutine(PrivateTalkLayoutGroupAnimCoroutine());
        }

        /// <summary>
        /// The target is re-read at each frame, so calling Show in the middle of a Hide redirects
        /// the motion smoothly from the current padding.
        /// </summary>
        IEnumerator PrivateTalkLayoutGroupAnimCoroutine()
        {
            var targetLayout = upperRightPrivateTalkLayoutGroup;

            // With no group assigned the coroutine ends at once. The Show and Hide calls still
            // reset the timer and target.
            if (targetLayout == null)
            {
                yield break;
            }

            while (privateTalkLayoutAnimTimer <= privateTalkLayoutAnimLerpValue)
            {
                yield return null;
                privateTalkLayoutAnimTimer += Time.deltaTime;
                // Uses the same eased lerp and round-up as IconAnim, but on the right padding with
                // a 2-second duration. The horizontal layout is recalculated and applied right
                // away so it moves in the same frame.
                targetLayout.padding.right = Mathf.CeilToInt(Mathf.Lerp(targetLayout.padding.right, targetPrivateTalkRightPadding, privateTalkLayoutAnimTimer / privateTalkLayoutAnimLerpValue));
                targetLayout.CalculateLayoutInputHorizontal();
                targetLayout.SetLayoutHorizontal();
            }
        }

        public void HideLiveCaptionLayoutGroup()
        {
            if (liveCaptionLayoutAnimCoroutine != null) StopCoroutine(liveCaptionLayoutAnimCoroutine);
            liveCaptionLayoutAnimTimer = 0;
            targetLiveCaptionRightPadding = maxLiveCaptionRightPadding;
            liveCaptionLayoutAnimCoroutine = StartCoroutine(LiveCaptionLayoutGroupAnimCoroutine());
        }

        public void ShowLiveCaptionLayoutGroup()
        {
            if (liveCaptionLayoutAnimCoroutine != null) StopCoroutine(liveCaptionLayoutAnimCoroutine);
            liveCaptionLayoutAnimTimer = 0;
            targetLiveCaptionRightPadding = defaultLiveCaptionRightPadding;
            liveCaptionLayoutAnimCoroutine = StartCoroutine(LiveCaptionLayoutGroupAnimCoroutine());
        }

        /// <summary>
        /// Mirrors PrivateTalkLayoutGroupAnimCoroutine for the live-caption group, driven by its
        /// own timer, target and coroutine handle.
        /// </summary>
        IEnumerator LiveCaptionLayoutGroupAnimCoroutine()
        {
            var targetLayout = upperRightLiveCaptionLayoutGroup;

            if (targetLayout == null)
            {
                yield break;
            }

            while (liveCaptionLayoutAnimTimer <= liveCaptionLayoutAnimLerpValue)
            {
                yield return null;
                liveCaptionLayoutAnimTimer += Time.deltaTime;
                targetLayout.padding.right = Mathf.CeilToInt(Mathf.Lerp(targetLayout.padding.right, targetLiveCaptionRightPadding, liveCaptionLayoutAnimTimer / liveCaptionLayoutAnimLerpValue));
                targetLayout.CalculateLayoutInputHorizontal();
                targetLayout.SetLayoutHorizontal();
            }
        }

        void SetButtonVisible(Button theButton, bool value)
        {
            if (theButton != null)
            {
                SetGameObjectActive(theButton.gameObject, value);
            }
        }

        void SetTextVisible(TextMeshProUGUI theText, bool value)
        {
            if (theText != null)
            {
                SetGameObjectActive(theText.gameObject, value);
            }
        }

        /// <summary>
        /// Shared guard behind most visibility setters: a missing object is skipped, and SetActive
        /// is called only when the object's own active flag differs from the requested one.
        /// </summary>
        void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// Despite its name this can also hide the FPS object, because the active state is copied
        /// from VRMeetingDataManager's IsShowingFpsInfo flag.
        /// </summary>
        public void ShowFpsInfo()
        {
            if (null != fpsInfoGo)
            {
                fpsInfoGo.SetActive(VRMeetingDataManager.instance.IsShowingFpsInfo);
            }
        }


    }
}
