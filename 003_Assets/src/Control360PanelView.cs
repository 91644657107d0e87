/*
 * Drives the 360-video control panel's visuals from outside calls: play/pause and mute button
 * swaps, a time slider with current and total time labels, publish, unpublish and lock buttons, a
 * play-mode menu, the owner name, bar colors and an error panel. Hint texts are localized in Start
 * and again whenever a language settings event arrives on the EventBus. Update fades whichever
 * play or pause notify icon ShowPlayPauseNotify started, and moves the error panel in front of the
 * headset every frame. SetDuration should run before current-time updates, because it picks the
 * hour format that they and the slider hover hint share.
 */
using System;
using CommonComponent;
using JalveVik;
using PDS.UI.Helper;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.PDS;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.Helper;
using VRMeeting.SyncUiObj;
using Color = UnityEngine.Color;


/// <summary>
/// Most setters null-check their optional references, but the play, pause, audio, slider, notify,
/// blocker and error references, the time labels and the play-mode menu are used unchecked and must
/// be assigned.
/// </summary>
public class Control360PanelView : MonoBehaviour
{
    /// <summary>
    /// At most one of these three is shown at a time by the SetPublishBtnUI calls below, and all
    /// three stay hidden in a personal room.
    /// </summary>
    [SerializeField] protected InteractButton publishBtn;
    [SerializeField] protected InteractButton unPublishBtn;
    [SerializeField] protected InteractButton publishBtnLock;

    [SerializeField] protected GameObject playModeMenu;
    [SerializeField] protected InteractButton openPlayModeMenuBtn;
    [SerializeField] protected InteractButton closePlayModeMenuBtn;
    /// <summary>
    /// Indexed by the integer value of Control360PanelController.PlayMode. playModeSelecteds holds
    /// the highlighted counterpart at the same index and must be at least as long.
    /// </summary>
    [SerializeField] protected GameObject[] playModeBtns;
    [SerializeField] protected GameObject[] playModeSelecteds;

    /// <summary>
    /// Colors written to the bar shader's _BarColor by the two background style methods; values set
    /// in the inspector replace these defaults.
    /// </summary>
    [SerializeField]
    protected Color privateBgColor = new Color(54f / 255f, 60f / 255f, 67f / 255f, 255f / 255f);

    [SerializeField]
    protected Color publishedBgColor = new Color(0f / 255f, 180f / 255f, 225f / 255f, 255f / 255f);

    [SerializeField] private GameObject controlBarObjs;
    [SerializeField] private GameObject upperBarMesh;
    [SerializeField] private TMPro.TextMeshProUGUI ownerName;
    [SerializeField] private GameObject ownerNameBg;
    [SerializeField] private VRMeeting.PDS.UI.Helper.PDSUiStyleChanger btnStyleChanger;
    [SerializeField] private TMPro.TextMeshProUGUI movieTitle;
    [SerializeField] private InteractButton playBtn;
    [SerializeField] private InteractButton pauseBtn;
    [SerializeField] private InteractButton audioBtn;
    [SerializeField] private InteractButton audioMuteBtn;
    [SerializeField] private Slider slider;
    /// <summary>
    /// Its range is in seconds: SetDuration sets the maximum and SetCurrentPlayTime writes the
    /// position.
    /// </summary>
    [SerializeField] private Slider playTimeSlider;
    [SerializeField] private GameObject playNotifyIcon;
    [SerializeField] private Image playImage;
    [SerializeField] private GameObject pauseNotifyIcon;
    [SerializeField] private Image pauseImage;
    [SerializeField] private GameObject bufferingNotifyIcon;
    /// <summary>
    /// Shown together with the buffering icon while DisableControls is blocking input.
    /// </summary>
    [SerializeField] private GameObject blockerObj;
    [SerializeField] private TMPro.TextMeshProUGUI durationText;
    [SerializeField] private TMPro.TextMeshProUGUI textDuration;
    [SerializeField] private TMPro.TextMeshProUGUI textCurrentTime;
    [SerializeField] private VRMeetingUGUICurvedSliderColliderHandler playTimeSliderHandler;
    /// <summary>
    /// Chosen by SetDuration and reused by SetCurrentPlayTime and the slider hint, so all three
    /// labels share one format.
    /// </summary>
    private bool isShowHours;
    /// <summary>
    /// TimeSpan custom formats: the quoted colons are literals, and hh is the hours component, not
    /// the total hours.
    /// </summary>
    private const string noHourformat = "mm':'ss";
    private const string hourFormat = "hh':'mm':'ss";
    
    [SerializeField] private TMPro.TextMeshProUGUI publishBtnHintText;
    [SerializeField] private TMPro.TextMeshProUGUI unPublishBtnHintText;
    [SerializeField] private TMPro.TextMeshProUGUI exit360ModeBtnHintText;
    [SerializeField] private TMPro.TextMeshProUGUI playBtnHintText;
    [SerializeField] private TMPro.TextMeshProUGUI pauseBtnHintText;
    [SerializeField] private TMPro.TextMeshProUGUI muteBtnHintText;
    [SerializeField] private TMPro.TextMeshProUGUI unmuteBtnHintText;
    [SerializeField] private TMPro.TextMeshProUGUI playModeHintText;
    [SerializeField] private TMPro.TextMeshProUGUI playModeBtnCloseHintText;
    [SerializeField] private TMPro.TextMeshProUGUI playModeNormalBtnHintText;
    [SerializeField] private TMPro.TextMeshProUGUI playModeLeftRightHintText;
    [SerializeField] private TMPro.TextMeshProUGUI playModeUpDownHintText;

    /// <summary>
    /// HideControl deactivates these and ShowControl reactivates them, while controlBarObjs itself
    /// stays active in both cases.
    /// </summary>
    [SerializeField] private GameObject[] hideControlBarElementsOnRequestSide;

    /// <summary>
    /// At most one of these is true; ShowPlayPauseNotify sets one and clears the other, and Update
    /// clears each when its fade ends.
    /// </summary>
    private bool playingPlayNotify;
    private bool playingPauseNotify;

    private void Awake()
    {
        // Lets the curved slider's hover hint show the time under the pointer in the panel's
        // current format.
        playTimeSliderHandler.HintValueChanged += OnHintValueChanged;
        // Paired with the StopListeningEvent call in OnDestroy so a destroyed panel no longer
        // receives settings events.
        EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
    }
    
    protected void Start()
    {
        // OnPDSSettingsChangedEvent repeats this whenever the language changes.
        SetupL10nHintTexts();
    }

    /// <summary>
    /// Places the error panel 0.8 units along the head's forward direction with its vertical part
    /// removed, 0.1 below head height, facing along that direction. The flattened vector is not
    /// renormalized, so the distance shrinks when looking up or down: at 60 degrees down the
    /// horizontal part is 0.5 long and the panel sits 0.4 units ahead.
    /// </summary>
    private void MoveErrObjFrontOfPlayer()
    {
        Vector3 moveToward = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
        moveToward.y = 0f;
        Vector3 tempPos =
            CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position + moveToward * 0.8f;
        tempPos.y -= 0.1f;

        errObj.transform.position = tempPos;
        errObj.transform.LookAt(errObj.transform.position + moveToward);
    }

    private const float duration = 3f;
    /// <summary>
    /// Seconds left in each fade; ShowPlayPauseNotify resets them to 3.
    /// </summary>
    private float playDuration = 3f;
    private float pauseDuration = 3f;

    private void Update()
    {
        if (playingPlayNotify)
        {
            // Keeps the two notify icons from showing at the same time.
            pauseNotifyIcon.SetActive(false);

            // Alpha is remaining time over 3 seconds, so 1.5 s left gives 0.5. The icon hides once
            // alpha reaches 0.05, about 2.85 s after the notify started.
            playDuration -= Time.deltaTime;
            playImage.color = new Color(playImage.color.r, playImage.color.g, playImage.color.b, playDuration / 3f);
            if (playImage.color.a <= 0.05f)
            {
                playingPlayNotify = false;
                playNotifyIcon.SetActive(false);
            }
        }

        if (playingPauseNotify)
        {
            playNotifyIcon.SetActive(false);

            pauseDuration -= Time.deltaTime;
            pauseImage.color =
                new Color(pauseImage.color.r, pauseImage.color.g, pauseImage.color.b, pauseDuration / 3f);
            if (pauseImage.color.a <= 0.05f)
            {
                playingPauseNotify = false;
                pauseNotifyIcon.SetActive(false);
            }
        }

        // Runs every frame whether or not the panel is visible, so it is already in place when
        // ShowErrorMsg activates it.
        MoveErrObjFrontOfPlayer();
    }

    protected virtual void OnDestroy()
    {
        EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
    }
    
    protected virtual void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
    {
        // Only language changes reload the texts; every other settings item is ignored.
        if(inEvent == null) return;
        
        if (inEvent.settingItemId == SettingsItemId.Language)
        {
            SetupL10nHintTexts();
        }
    }

    /// <summary>
    /// Each target is optional and skipped when unassigned, so prefabs without some hints still
    /// work. Keys resolve in LanguageManager's current language.
    /// </summary>
    protected void SetupL10nHintTexts()
    {
        if (null != publishBtnHintText)
        {
            publishBtnHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PublishBtn_HintText");
        }
        
        if (null != unPublishBtnHintText)
        {
            unPublishBtnHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_ContentWindow_UnPublishBtn_HintText");
        }

        if (null != exit360ModeBtnHintText)
        {
            exit360ModeBtnHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_Exit360ModeBtn_Hint");
        }
        
        // unPublishBtn gets no label here; it receives the text shown while it is disabled
        // instead.
        if (null != unPublishBtn)
        {
            string lockHintString =
                LanguageManager.Instance.GetTextValue("STRING_ContentWin_NumberLimit_Warning_Msg");
            unPublishBtn.SetHintTextWhenDisabled(lockHintString);
        }

        if (null != playBtnHintText)
        {
            playBtnHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_PlayBtn_Hint");
        }
        
        if (null != pauseBtnHintText)
        {
            pauseBtnHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_PauseBtn_Hint");
        }
        
        if (null != muteBtnHintText)
        {
            muteBtnHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_MuteBtn_Hint");
        }
        
        if (null != unmuteBtnHintText)
        {
            unmuteBtnHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_UnmuteBtn_Hint");
        }
        
        if (null != playModeHintText)
        {
            // The open and close play-mode buttons share this one hint key.
            playModeHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_360video_Playmode_Hint");
        }
        
        if (null != playModeBtnCloseHintText)
        {
            playModeBtnCloseHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_360video_Playmode_Hint");
        }
        
        if (null != playModeNormalBtnHintText)
        {
            playModeNormalBtnHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_360video_360play_Hint");
        }
        
        if (null != playModeLeftRightHintText)
        {
            playModeLeftRightHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_360video_LRplay_Hint");
        }
        
        if (null != playModeUpDownHintText)
        {
            playModeUpDownHintText.text =
                LanguageManager.Instance.GetTextValue("STRING_360video_UpDownplay_Hint");
        }
    }

    public virtual void SetTitleText(string inStr)
    {
        if (null != movieTitle)
        {
            // Disabling and re-enabling the label around the text change makes TextMeshPro
            // regenerate it, the same refresh ReEnableOwnerName uses.
            movieTitle.enabled = false;
            movieTitle.text = inStr;
            movieTitle.enabled = true;
        }
    }

    public void SetBtnState(MovieTexture.State state)
    {
        // Only the Start state shows the pause button; every other MovieTexture state shows play.
        if (state == MovieTexture.State.Start)
        {
            playBtn.gameObject.SetActive(false);
            pauseBtn.gameObject.SetActive(true);
        }
        else
        {
            playBtn.gameObject.SetActive(true);
            pauseBtn.gameObject.SetActive(false);
        }
    }

    public void SetPlayPauseBtnStateEnable(MovieTexture nowTexture)
    {
        playBtn.SetBtnEnable(true);
        pauseBtn.SetBtnEnable(true);

        // With a null texture both buttons become clickable but whichever one was last visible
        // stays visible.
        if (nowTexture != null)
        {
            SetBtnState(nowTexture.GetState());
        }
    }

    public void SetPlayPauseBtnStateDisable()
    {
        playBtn.SetBtnEnable(false);
        pauseBtn.SetBtnEnable(false);

    } 

    public void SetDurationText(TimeSpan currentTime, TimeSpan duration)
    {
        // Only the minutes and seconds components are printed, so hours are dropped: 3725 s shows
        // as 02:05.
        durationText.text = currentTime.ToString(@"mm\:ss") + @"/" + duration.ToString(@"mm\:ss");
    }

    public void SetDuration(float durationInSec)
    {
        playTimeSlider.maxValue = durationInSec;
        
        var ts = TimeSpan.FromSeconds(durationInSec);
        
        isShowHours = false;
        // ts.Hours is the hours component: 3725 s gives 1 and selects hh:mm:ss, showing 01:02:05,
        // while 59 minutes gives 0 and mm:ss.
        if (ts.Hours >= 1)
        {
            isShowHours = true;
        }

        // The cast truncates fractional seconds, so 59.9 s shows as 00:59.
        textDuration.text = SecToTimeFormat((int)durationInSec, isShowHours);
    }

    public void SetCurrentPlayTime(float playTimeInSec, bool updateTimeSlider = true)
    {
        // Passing false refreshes only the label and leaves the slider where it was.
        if (updateTimeSlider)
        {
            playTimeSlider.value = playTimeInSec;    
        }
        textCurrentTime.text = SecToTimeFormat((int)playTimeInSec, isShowHours);
    }

    public float GetCurrentPlayTime()
    {
        // Returns the slider position, which is the last value written here or moved by the user,
        // not a value read from the player.
        return playTimeSlider.value;
    }

    public void SetMute(bool isMute)
    {
        audioBtn.gameObject.SetActive(!isMute);
        audioMuteBtn.gameObject.SetActive(isMute);        
    }

    public void SetAudioVolume(int volume)
    {
        // Unity's Slider clamps the value to its own minimum and maximum.
        slider.value = volume;
    }

    private void OnHintValueChanged(object obj, VRMeetingUGUICurvedSliderColliderHandler.HintValueChangedEventArgs args)
    {
        // The hint is left unchanged while the time slider is hidden in the hierarchy.
        if (!playTimeSlider.gameObject.activeInHierarchy)
        {
            return;
        }

        int sec = (int)args.sliderValue;
        args.HitText.text = SecToTimeFormat(sec, isShowHours);
    }

    private string SecToTimeFormat(int sec, bool showHour)
    {
        var ts = TimeSpan.FromSeconds(sec);

        // Example: 75 s gives 01:15 without hours and 00:01:15 with them.
        return showHour ? ts.ToString(hourFormat) : ts.ToString(noHourformat);
    }

    /// <summary>
    /// Switches bar color, button color group and owner name together. Publishing refreshes the
    /// name text but does not re-show its background; going private hides the background.
    /// </summary>
    public void ChangeStyle(bool isPublish)
    {
        if (isPublish)
        {
            ChangeBgToPublishedStyle();
            ChangeBtnToPublishedStyle();
            ReEnableOwnerName();
        }
        else
        {
            ChangeBgToPrivateStyle();
            ChangeBtnToPrivateStyle();
            SetOwnerNameDisable();
        }
    }

    /// <summary>
    /// Looked up on first use by either background method and then shared by both.
    /// </summary>
    private Renderer upperBarRenderer;

    public virtual void ChangeBgToPublishedStyle()
    {
        if (null == upperBarMesh)
        {
            Debug.Log("[Control360PanelView][ChangeBgToPublishedStyle] upperBarMesh is null");
            return;
        }
        if(null == upperBarRenderer)
        {
            upperBarRenderer = upperBarMesh.GetComponent<Renderer>();
        }
        if(null == upperBarRenderer)
        {
            Debug.LogError("[Control360PanelView][ChangeBgToPublishedStyle] upperBarRenderer is null and unable to find it");
            return;
        }
        
        // Renderer.materials gives this renderer its own material instances, so the color change
        // stays on this bar; the shader must expose _BarColor.
        if (null != upperBarRenderer && upperBarRenderer.materials.Length > 0)
        {
            if (null != upperBarRenderer.materials[0])
            {
                upperBarRenderer.materials[0].SetColor("_BarColor", publishedBgColor);
            }
        }
    }

    public virtual void ChangeBgToPrivateStyle()
    {
        if (null == upperBarMesh)
        {
            Debug.Log("[Control360PanelView][ChangeBgToPrivateStyle] upperBarMesh is null");
            return;
        }
        if(null == upperBarRenderer)
        {
            upperBarRenderer = upperBarMesh.GetComponent<Renderer>();
        }
        if(null == upperBarRenderer)
        {
            Debug.LogError("[Control360PanelView][ChangeBgToPrivateStyle] upperBarRenderer is null and unable to find it");
            return;
        }
        
        if (null != upperBarRenderer && upperBarRenderer.materials.Length > 0)
        {
            if (null != upperBarRenderer.materials[0])
            {
                upperBarRenderer.materials[0].SetColor("_BarColor", privateBgColor);
            }
        }
    }

    public void ChangeBtnToPublishedStyle()
    {
        if (null != btnStyleChanger)
        {
            // The color group is selected by the enum member's name string.
            btnStyleChanger.SwitchColorGroup(PDSUiColorGroupEnum.BtnPublishedBg.ToString());
        }
    }

    public void ChangeBtnToPrivateStyle()
    {
        if (null != btnStyleChanger)
        {
            btnStyleChanger.SwitchColorGroup(PDSUiColorGroupEnum.BtnPrivateBg.ToString());
        }
    }

    /// <summary>
    /// After a publish click only the unpublish button shows, and after an unpublish click only
    /// publish shows.
    /// </summary>
    public void OnPublishBtnClick()
    {
        Debug.Log("[Control360PanelView][OnPublishBtnClick]");
        SetPublishBtnUI(false, true, false);
    }

    public void OnUnPublishBtnClick()
    {
        Debug.Log("[Control360PanelView][OnUnPublishBtnClick]");
        SetPublishBtnUI(true, false, false);
    }

    public void SwitchToPublishBtn()
    {
        Debug.Log("[Control360PanelView][SwitchToPublishBtn]");
        SetPublishBtnUI(true, false, false);
    }

    /// <summary>
    /// Only logs; no buttons change.
    /// </summary>
    public void SwitchToOpenCastToScreenSubMenuBtn()
    {
        Debug.Log("[Control360PanelView][SwitchToOpenCastToScreenSubMenuBtn]");
    }

    public void SwitchToPublishBtnLock()
    {
        Debug.Log("[Control360PanelView][SwitchToPublishBtnLock]");
        SetPublishBtnUI(false, false, true);
    }

    /// <summary>
    /// Shows the same lock-only state as SwitchToPublishBtnLock.
    /// </summary>
    public void SwitchToOpenCastToScreenSubMenuLock()
    {
        Debug.Log("[Control360PanelView][SwitchToPublishBtnLock]");
        SetPublishBtnUI(false, false, true);
    }

    /// <summary>
    /// Exactly one of the open and close menu buttons is meant to be visible; these two methods
    /// swap them.
    /// </summary>
    public virtual void SwitchToOpenPlayModeMenuBtn()
    {
        Debug.Log("[Control360PanelView][SwitchToOpenPlayModeMenuBtn]");

        if (null != closePlayModeMenuBtn)
        {
            closePlayModeMenuBtn.gameObject.SetActive(false);
        }

        if (null != openPlayModeMenuBtn)
        {
            openPlayModeMenuBtn.gameObject.SetActive(true);
        }
    }

    public virtual void SwitchToClosePlayModeMenuBtn()
    {
        Debug.Log("[Control360PanelView][SwitchToClosePlayModeMenuBtn]");

        if (null != closePlayModeMenuBtn)
        {
            closePlayModeMenuBtn.gameObject.SetActive(true);
        }

        if (null != openPlayModeMenuBtn)
        {
            openPlayModeMenuBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opening swaps in the close button before showing the menu; closing does the reverse.
    /// </summary>
    public void OnOpenPlayModeMenuBtnClick()
    {
        Debug.Log("[Control360PanelView][OnOpenPlayModeMenuBtnClick]");

        SwitchToClosePlayModeMenuBtn();
        playModeMenu.SetActive(true);
    }

    public void OnClosePlayModeMenuBtnClick()
    {
        Debug.Log("[Control360PanelView][OnClosePlayModeMenuBtnClick]");

        SwitchToOpenPlayModeMenuBtn();
        playModeMenu.SetActive(false);
    }

    public void SetPlayMode(Control360PanelController.PlayMode mode)
    {
        Debug.Log("[Control360PanelView][SetPlayMode] mode: " + mode.ToString());

        // Example: with mode 1, index 1 shows its selected marker and hides its button, while
        // every other index shows its button and hides its marker.
        for (int i = 0; i < playModeBtns.Length; i++)
        {
            if (i == (int) mode)
            {
                playModeBtns[i].SetActive(false);
                playModeSelecteds[i].SetActive(true);
            }
            else
            {
                playModeBtns[i].SetActive(true);
                playModeSelecteds[i].SetActive(false);
            }
        }

        // Choosing a mode also closes the menu and restores the open button.
        SwitchToOpenPlayModeMenuBtn();
        playModeMenu.SetActive(false);
    }

    /// <summary>
    /// Both methods make the publish button visible; they differ only in whether it accepts clicks.
    /// </summary>
    public void SetPublishBtnEnabled()
    {
        Debug.Log("[Control360PanelView][SetPublishBtnEnabled]");
        if (null != publishBtn)
        {
            publishBtn.gameObject.SetActive(true);
            publishBtn.SetBtnEnable(true);
        }
    }

    public void SetPublishBtnDisabled()
    {
        Debug.Log("[Control360PanelView][SetPublishBtnDisabled]");
        if (null != publishBtn)
        {
            publishBtn.gameObject.SetActive(true);
            publishBtn.SetBtnEnable(false);
        }
    }

    /// <summary>
    /// Each flag shows or hides one button, but in a personal room all three stay hidden whatever
    /// the flags say. Publish and unpublish are changed only when both are assigned.
    /// </summary>
    public void SetPublishBtnUI(bool publish, bool unPublish, bool publishLock)
    {
        Debug.Log(String.Format("[Control360PanelView::SetPublishBtnUI] isPublish:{0}, unPublish:{1}, publishLock:{2}",
            publish, unPublish, publishLock));

        if (null != publishBtn && null != unPublishBtn)
        {
            publishBtn.gameObject.SetActive(publish);
            if (publish)
            {
                // Only publish is re-enabled on showing; unPublish keeps whatever enabled state it
                // had, such as one left by DisableControls.
                publishBtn.SetBtnEnable(true);
            }

            unPublishBtn.gameObject.SetActive(unPublish);

            // Checked after the flags are applied so the personal-room rule wins.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                publishBtn.gameObject.SetActive(false);
                unPublishBtn.gameObject.SetActive(false);
            }
        }

        if (null != publishBtnLock)
        {
            publishBtnLock.gameObject.SetActive(publishLock);

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                publishBtnLock.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// In a personal room the play-mode menu button stays hidden even when enable is true.
    /// </summary>
    public void SetPlayModeBtnUI(bool enable)
    {
        Debug.Log(String.Format("[Control360PanelView::SetPlayModeBtnUI] enable:{0}", enable));

        if (null != openPlayModeMenuBtn)
        {
            openPlayModeMenuBtn.gameObject.SetActive(enable);

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                openPlayModeMenuBtn.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Both methods leave controlBarObjs active and differ only in the listed elements; every array
    /// entry must be assigned.
    /// </summary>
    public void ShowControl()
    {
        this.controlBarObjs.SetActive(true);

        foreach (var gameObject in hideControlBarElementsOnRequestSide)
        {
            gameObject.SetActive(true);
        }
    }

    public void HideControl()
    {
        this.controlBarObjs.SetActive(true);

        foreach (var gameObject in hideControlBarElementsOnRequestSide)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The background is only ever shown here, and only for a non-empty name; SetOwnerNameDisable
    /// hides it. The label receives the string as given, including null or empty.
    /// </summary>
    public void SetOwnerName(string inStr)
    {
        if (null != ownerNameBg)
        {
            if (!String.IsNullOrEmpty(inStr))
            {
                ownerNameBg.SetActive(true);
            }
        }

        if (null != ownerName)
        {
            ownerName.text = inStr;
        }
    }

    public void SetOwnerNameDisable()
    {
        if (null != ownerNameBg)
        {
            ownerNameBg.SetActive(false);
        }
    }

    public void ReEnableOwnerName()
    {
        //for TMP 面片更新
        if (null != ownerName)
        {
            ownerName.enabled = false;
            ownerName.enabled = true;
        }
    }

    /// <summary>
    /// The buffering icon is also switched by DisableControls.
    /// </summary>
    public void SetBuffering(bool isBuffering)
    {
        Debug.LogFormat(String.Format("[Control360PanelController][SetBuffering] isBuffering:{0}", isBuffering));
        bufferingNotifyIcon.SetActive(isBuffering);
    }

    /// <summary>
    /// Calling again for the same icon resets its timer and alpha to full, so the fade restarts
    /// instead of stacking.
    /// </summary>
    public void ShowPlayPauseNotify(bool isPlay)
    {
        Debug.Log(String.Format("[Control360PanelView::ShowPlayPauseNotify] isPlay:{0}", isPlay));

        if (isPlay)
        {
            playNotifyIcon.SetActive(true);
            pauseNotifyIcon.SetActive(false);
            playingPlayNotify = true;
            playingPauseNotify = false;
            playDuration = 3f;
            playImage.color = new Color(playImage.color.r, playImage.color.g, playImage.color.b, 1f);
        }
        else
        {
            playNotifyIcon.SetActive(false);
            pauseNotifyIcon.SetActive(true);
            playingPlayNotify = false;
            playingPauseNotify = true;
            pauseDuration = 3f;
            pauseImage.color = new Color(pauseImage.color.r, pauseImage.color.g, pauseImage.color.b, 1f);
        }
    }
    
    /// <summary>
    /// The blocker and buffering icon follow isDisable. Publish and unpublish are enabled or
    /// disabled only when already active, so hidden buttons keep their state; both must be
    /// assigned, as they are not null-checked here.
    /// </summary>
    public void DisableControls(bool isDisable, MovieTexture nowTexture)
    {
        Debug.Log(String.Format("[Control360PanelView::DisableControls] isDisable:{0}", isDisable));
        blockerObj.SetActive(isDisable);
        SetBuffering(isDisable);

        if (isDisable)
        {
            SetPlayPauseBtnStateDisable();

            if (publishBtn.gameObject.activeSelf)
            {
                Debug.Log("[Control360PanelView::DisableControls] publishBtn is activeSelf, set false");
                publishBtn.SetBtnEnable(false);
            }

            if (unPublishBtn.gameObject.activeSelf)
            {
                Debug.Log("[Control360PanelView::DisableControls] unPublishBtn is activeSelf, set false");
                unPublishBtn.SetBtnEnable(false);
            }
        }
        else
        {
            // Re-enabling also shows the play or pause button matching nowTexture's state.
            SetPlayPauseBtnStateEnable(nowTexture);

            if (publishBtn.gameObject.activeSelf)
            {
                Debug.Log("[Control360PanelView::DisableControls] publishBtn is activeSelf, set true");
                publishBtn.SetBtnEnable(true);
            }

            if (unPublishBtn.gameObject.activeSelf)
            {
                Debug.Log("[Control360PanelView::DisableControls] unPublishBtn is activeSelf, set true");
                unPublishBtn.SetBtnEnable(true);
            }
        }
    }

    /// <summary>
    /// Update repositions errObj every frame; errTitle and errMsg are its two labels.
    /// </summary>
    [SerializeField] private GameObject errObj;
    [SerializeField] private TMPro.TextMeshPro errTitle;
    [SerializeField] private TMPro.TextMeshPro errMsg;

    public Transform GetErrObjTrans()
    {
        return errObj.transform;
    }

    public void ShowErrorMsg(string title, string msg)
    {
        Debug.Log("[Control360PanelView::ShowErrorMsg]");

        // The panel stays hidden while both texts change and their meshes rebuild, then reappears
        // with the new content already in place.
        errObj.SetActive(false);

        errTitle.text = title;
        errTitle.ForceMeshUpdate();
        errMsg.text = msg;
        errMsg.ForceMeshUpdate();

        errObj.SetActive(true);
    }

    public void HideErrorMsg()
    {
        Debug.Log("[Control360PanelView::HideErrorMsg]");
        errObj.SetActive(false);
    }

}
