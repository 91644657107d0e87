/*
 * Keeps a content window's status bar in step with the window's state: which buttons in each
 * paired set are visible, their enabled flags, the localized hint texts, the owner label and the
 * bar colours. Awake finds the PDSStatusBarBaseController on the same GameObject, and most
 * decisions read its ParentUiStackObj for publish data, ownership and transform. Click handlers
 * swap the open and close buttons of the cast sub-menu and the scale menu or transform bar, and
 * opening either one closes the other. In a personal file room, the publish and cast switch
 * methods hide again any button they have just shown. SetupBtnsBasedOnOwnershipBigScrn enables and
 * hides all buttons, then hands over to one of four virtual setup hooks, which do nothing in this
 * class.
 */
using TMPro;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Helper;
using VRMeeting.PDSBigScreen;
using CommonComponent;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Base view for a window's status bar. It needs a PDSStatusBarBaseController, either on the
    /// same GameObject or assigned by a subclass before Awake runs.
    /// </summary>
    public class PDSStatusBarBaseView : MonoBehaviour
    {
        /// <summary>
        /// Each value's ordinal is used as an index into scaleRatioBtns and scaleRatioSelecteds, so
        /// the inspector arrays must follow this order: ZERO_POINT_FIVE is index 0 and EIGHT is
        /// index 4.
        /// </summary>
        public enum UiScaleRatio
        {
            ZERO_POINT_FIVE,
            ONE,
            TWO,
            FOUR,
            EIGHT
        }
        
        [SerializeField] private InteractButton[] ownerControlableBtns;
        /// <summary>
        /// The cast switch methods show exactly one of openCastToScreenMenuBtn,
        /// closeCastToScreenMenuBtn and castToScreenBtnLock and hide the other two, unless the room
        /// is personal.
        /// </summary>
        [SerializeField] private InteractButton openCastToScreenMenuBtn;
        
        [SerializeField] private InteractButton closeCastToScreenMenuBtn;
        /// <summary>
        /// publishBtn, unPublishBtn and publishBtnLock form a three-way set. The switch methods
        /// change publishBtn and unPublishBtn only when both are assigned.
        /// </summary>
        [SerializeField] protected InteractButton publishBtn;
        [SerializeField] protected InteractButton unPublishBtn;
        /// <summary>
        /// ShowUpSellBtns shows this button in place of publishBtn and unPublishBtn.
        /// </summary>
        [SerializeField] protected InteractButton publishBtnForUpSell;
        [SerializeField] protected InteractButton publishBtnLock;
        /// <summary>
        /// SetOpenTransformBarBtn can set this field to null at runtime in non-VR mode. From then
        /// on, every null-checked use of it does nothing.
        /// </summary>
        [SerializeField] protected InteractButton openScaleMenuBtn;
        [SerializeField] protected InteractButton closeScaleMenuBtn;
        /// <summary>
        /// In non-VR mode, when a transformBar is assigned, this button stands in for the scale
        /// menu buttons.
        /// </summary>
        [SerializeField] protected InteractButton openTransformBarBtn;
        [SerializeField] protected GameObject[] controlBars;
        /// <summary>
        /// SetTransformBarActive toggles this scale menu only when it does not take the non-VR
        /// transform bar path.
        /// </summary>
        [SerializeField] protected GameObject scaleMenu;
        /// <summary>
        /// Each time SetTransformBarActive runs in non-VR mode, it points TargetTransform at the
        /// parent window. OnDisable turns the gizmo off.
        /// </summary>
        [SerializeField] protected ContentWindowGizmoControl transformBar;
        /// <summary>
        /// SetCastRootBtnEnable refuses to enable this button while there are no big screens.
        /// </summary>
        [SerializeField] protected InteractButton castToScreenRootBtn;
        [SerializeField] protected InteractButton castToScreenBtnForUpSell;
        [SerializeField] protected InteractButton castToScreenBtnLock;
        [SerializeField] protected InteractButton closeBtn;
        /// <summary>
        /// SetCastToScreenBtnToNormal and SetCastToScreenBtnEnable call this field directly, so it
        /// must be assigned before either of them runs.
        /// </summary>
        [SerializeField] protected PDSSelectCastScreenSubMenuController castToScreenSubMenu;
        /// <summary>
        /// The first material on this mesh's Renderer receives the published or private _BarColor.
        /// SetTransformBarActive hides the mesh while the non-VR transform bar is open.
        /// </summary>
        [SerializeField] protected GameObject upperBarMesh;
        /// <summary>
        /// Shows either the localized public-owner hint, built from the owner name, or the
        /// private-only hint.
        /// </summary>
        [SerializeField] private TextMeshProUGUI ownerName;
        [SerializeField] private GameObject ownerNameBg;
        /// <summary>
        /// scaleRatioBtns and scaleRatioSelecteds are parallel arrays indexed by UiScaleRatio. The
        /// loop in SetScaleRatioSelected is bounded by scaleRatioBtns, so scaleRatioSelecteds needs
        /// at least as many entries.
        /// </summary>
        [SerializeField] protected GameObject[] scaleRatioBtns;
        [SerializeField] protected GameObject[] scaleRatioSelecteds;
        /// <summary>
        /// Switched between the colour groups "BtnPublishedBg" and "BtnPrivateBg" by
        /// ChangeBtnToPublishedStyle and ChangeBtnToPrivateStyle.
        /// </summary>
        [SerializeField] private PDSUiStyleChanger btnStyleChanger;
        [SerializeField] private GameObject lowerControlBarGo;
        /// <summary>
        /// ShowNumberLimitWarn shows and hides this object by setting its local scale, not by
        /// activating or deactivating it.
        /// </summary>
        [SerializeField] private GameObject numberLimitWarningMsgGo;
        [SerializeField] protected TextMeshProUGUI titleText;
        
        // L10n
        [SerializeField] private TextMeshProUGUI openCastBtnHintText;
        /// <summary>
        /// SetupL10nHintTexts fills these labels at Start and again whenever the language setting
        /// changes. It skips any label that is not assigned.
        /// </summary>
        [SerializeField] private TextMeshProUGUI closeCastBtnHintText;
        [SerializeField] private TextMeshProUGUI openCastBtnUpSellHintText;
        [SerializeField] private TextMeshProUGUI publishBtnHintText;
        [SerializeField] private TextMeshProUGUI unPublishBtnHintText;
        [SerializeField] private TextMeshProUGUI publishBtnUpSellHintText;
        [SerializeField] private TextMeshProUGUI openScaleMenuBtnHintText;
        [SerializeField] private TextMeshProUGUI closeScaleMenuBtnHintText;
        [SerializeField] private TextMeshProUGUI openTransformBarBtnHintText;
        [SerializeField] private TextMeshProUGUI closeBtnHintText;
        [SerializeField] private TextMeshProUGUI requestControlBtnHintText;
        [SerializeField] private TextMeshProUGUI unRequestControlBtnHintText;
        
        /// <summary>
        /// ShowOpenTutorialCardBtn never shows this button in non-VR mode.
        /// </summary>
        [SerializeField] private GameObject openTutorialCardBtnGo;
        [SerializeField] private TextMeshProUGUI openTutorialCardBtnHintText;
        
        /// <summary>
        /// Mirror button switching and their hint texts are passed on to this view.
        /// SetupButtonsByPaidType removes its buttons for Free and Personal users.
        /// </summary>
        [SerializeField] private PDSStatusBarMirrorBtnsView mirrorBtnsView;
        
        [SerializeField] protected TextMeshProUGUI freeUserUpsellHintText;

        /// <summary>
        /// ChangeBgToPrivateStyle writes this colour into the upper bar's _BarColor, and
        /// ChangeBgToPublishedStyle writes the published colour.
        /// </summary>
        [SerializeField] protected UnityEngine.Color privateBgColor = new UnityEngine.Color(0.21176471f, 0.23529412f, 0.2627451f, 1f);    // #363C43
        [SerializeField] protected UnityEngine.Color publishedBgColor = new UnityEngine.Color(0f, 0.7058824f, 0.88235295f, 1f);    // #00B4E1
        
        /// <summary>
        /// ShowFlatBtn shows this button and HideAllButtons hides it. SetAllBtnEnable does not
        /// change it.
        /// </summary>
        [SerializeField] protected InteractButton setFlatBtn;
        
        /// <summary>
        /// The lock and unlock pair is swapped only when both buttons are assigned. Their enabled
        /// flags are set separately by SetLockTransformBtnEnable and SetUnLockTransformBtnEnable.
        /// </summary>
        [SerializeField] protected InteractButton lockTransformBtn;
        [SerializeField] protected InteractButton unlockTransformBtn;
        
        // L10n
        [SerializeField] private TextMeshProUGUI lockTransformHintText;
        [SerializeField] private TextMeshProUGUI unlockTransformHintText;
        
        /// <summary>
        /// MoveZOfLockTransformBtnColliders moves these colliders along their local z axis.
        /// </summary>
        [SerializeField] private Collider[] lockTransformBtnColliders;
        
        /// <summary>
        /// Fetched in Awake unless a subclass has already set it. The handlers that read
        /// barController.ParentUiStackObj without a null check need both to exist when they run.
        /// </summary>
        protected PDSStatusBarBaseController barController;
        /// <summary>
        /// Looked up from upperBarMesh on first use by either background style method, then reused.
        /// </summary>
        private Renderer upperBarRenderer;
        /// <summary>
        /// Holds the raw owner name last passed to SetOwnerName, without the localized template.
        /// SetOwnerToPrivate clears it. A language change reads it to rebuild the label.
        /// </summary>
        private string ownerNameStr = "";
        
        public PDSSelectCastScreenSubMenuController CastToScreenSubMenu => castToScreenSubMenu;
        public PDSStatusBarMirrorBtnsView MirrorBtnsView => mirrorBtnsView;

        /// <summary>
        /// The subscriptions here are paired with OnDestroy rather than OnDisable, so settings and
        /// room-status events still arrive while the bar is inactive. The method ends with
        /// SetOwnerToPrivate, so the owner label always starts as the private hint.
        /// </summary>
        protected virtual void Awake()
        {
            // Leaves in place a controller that a subclass has assigned before calling base.Awake.
            if (null == barController)
            {
                barController = GetComponent<PDSStatusBarBaseController>();
            }
            // Reads the current file room from VRMeetingDataManager, so that manager and its
            // session data must already exist when Awake runs. In a personal room, every publish
            // and cast entry point is hidden from the start.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                publishBtn?.gameObject.SetActive(false);
                unPublishBtn?.gameObject.SetActive(false);
                publishBtnForUpSell?.gameObject.SetActive(false);
                publishBtnLock?.gameObject.SetActive(false);
                Debug.Log("[PDSStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to inactive");
                castToScreenRootBtn?.gameObject.SetActive(false);
                openCastToScreenMenuBtn?.gameObject.SetActive(false);
                closeCastToScreenMenuBtn?.gameObject.SetActive(false);
            }
            EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);
            SetOwnerToPrivate();
        }

        /// <summary>
        /// Runs after Awake on every bar. In non-VR mode, SetOpenTransformBarBtn swaps the scale
        /// menu button for the transform bar button before the hint texts are filled.
        /// </summary>
        protected virtual void Start()
        {
            SetOpenTransformBarBtn();
            SetupL10nHintTexts();
        }

        /// <summary>
        /// Listens for share-to-big-screen events only while enabled. OnDisable removes this
        /// subscription.
        /// </summary>
        protected virtual void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowShareToBigScreenEvent>(OnPDSContentWindowShareToBigScreenEvent);
        }

        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowShareToBigScreenEvent>(OnPDSContentWindowShareToBigScreenEvent);
            // Turns off the transform bar's gizmo whenever the bar is disabled, so it is not left
            // active while the bar is hidden.
            DisableTransformBarGizmo();
        }

        protected virtual void OnDestroy()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent);
        }

        #region Callback Functions
        /// <summary>
        /// Only a Language change does anything here. The hints are looked up again, and the owner
        /// label is rebuilt through the new template: SetOwnerName with the stored raw name if the
        /// window is published, otherwise the private hint.
        /// </summary>
        protected virtual void OnPDSSettingsChangedEvent(VRMeeting.Events.PDS.PDSSettingsChangedEvent inEvent)
        {
            if (inEvent != null)
            {
                if (inEvent.settingItemId == SettingsItemId.Language)
                {
                    SetupL10nHintTexts();
                    if (barController.ParentUiStackObj.IsPublished)
                    {
                        SetOwnerName(ownerNameStr);
                    }
                    else
                    {
                        SetOwnerToPrivate();
                    }
                }
            }
        }
        
        /// <summary>
        /// The event carries the instance ID of the window that started casting. Every other
        /// window's bar sees a different ID and resets to the open-cast button. For example, if A
        /// casts, the event's goId is A's ID; B's bar switches back and A's bar ignores the event.
        /// </summary>
        private void OnPDSContentWindowShareToBigScreenEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowShareToBigScreenEvent inEvent)
        {
            if (null != barController && null != barController.ParentUiStackObj &&
                barController.ParentUiStackObj.gameObject.GetInstanceID() != inEvent.goId)
            {
                Debug.Log("[PDSStatusBarBaseView][OnPDSContentWindowShareToBigScreenEvent] Other content window share to big screen, need to switch self to unshare status");
                SwitchToOpenCastToScreenSubMenuBtn();
            }
        }
        #endregion

        #region Btn Click Handlers
        /// <summary>
        /// Marks the parent window as focused. It does nothing if the controller or the parent
        /// window is missing.
        /// </summary>
        public virtual void OnBtnClickToMakeFocus()
        {
            if (null != barController && null != barController.ParentUiStackObj)
            {
                barController.ParentUiStackObj.IsFocus = true;
            }
        }
        
        /// <summary>
        /// In this class the publish click only swaps the visible button to unpublish.
        /// OnUnPublishBtnClick does the reverse.
        /// </summary>
        public virtual void OnPublishBtnClick()
        {
            SwitchToUnPublishBtn();
        }

        public virtual void OnUnPublishBtnClick()
        {
            SwitchToPublishBtn();
        }

        /// <summary>
        /// Shows the close button and the sub-menu, and closes the scale menu if it is open, so
        /// only one pop-up stays open. It then sets each screen's cast button from the big-screen
        /// manager. Screens this window is already casting to are left untouched, and the others
        /// are enabled only when free. For example, with three screens, this window on screen 0 and
        /// another window on screen 1: screen 0 is untouched, screen 1 is disabled and screen 2 is
        /// enabled.
        /// </summary>
        public virtual void OnOpenCastToBigScreenSubMenuClick()
        {
            Debug.Log("[PDSStatusBarBaseView][OnOpenCastToBigScreenSubMenuClick][Enter]");
            SwitchToCloseCastToScreenSubMenuBtn();
            if (null != castToScreenSubMenu)
            {
                castToScreenSubMenu.Show();
            }

            // Checks only the old scale menu's activeSelf. The non-VR transform bar is not checked
            // here.
            if (null != scaleMenu)
            {
                if (scaleMenu.activeSelf)
                {
                    OnCloseScaleMenuBtnClick();
                }
            }
            
            // If the parent is not a PDSContentWindowBaseController, the cast is null and the
            // per-screen loop is skipped, leaving the sub-menu's buttons as they were.
            PDSContentWindowBaseController parentContentWindow = barController.ParentUiStackObj as PDSContentWindowBaseController;
            if (null != parentContentWindow)
            {
                int theScreenNumber = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
                for (int iScreen = 0; iScreen < theScreenNumber; iScreen++)
                {
                    bool isCurrentWindowCasting = parentContentWindow.IsCastingToBigScreen(iScreen);
                    if (!isCurrentWindowCasting)
                    {
                        bool isSharingInOtherWindow = VRMeetingPDSBigScreenManager.instance.IsBigScreenSharing(iScreen);
                        SetCastToScreenBtnEnable(iScreen, !isSharingInOtherWindow);
                    }
                }
            }
            Debug.Log("[PDSStatusBarBaseView][OnOpenCastToBigScreenSubMenuClick][Leave]");
        }
        
        /// <summary>
        /// Swaps back to the open-cast button, even when castToScreenSubMenu is not assigned, and
        /// hides the sub-menu when it is.
        /// </summary>
        public virtual void OnCloseCastToBigScreenSubMenuClick()
        {
            Debug.Log("[PDSStatusBarBaseView][OnCloseCastToBigScreenSubMenuClick][Enter]");
            SwitchToOpenCastToScreenSubMenuBtn();
            if (null != castToScreenSubMenu)
            {
                Debug.Log("[PDSStatusBarBaseView][OnCloseCastToBigScreenSubMenuClick] Hide the sub menu");
                castToScreenSubMenu.Hide();
            }
            Debug.Log("[PDSStatusBarBaseView][OnCloseCastToBigScreenSubMenuClick][Leave]");
        }

        /// <summary>
        /// Swaps to the close-scale button, then runs the same path as opening the transform bar.
        /// That opens the transform bar or the scale menu and closes an open cast sub-menu.
        /// </summary>
        public virtual void OnOpenScaleMenuBtnClick()
        {
            SwitchToCloseScaleMenuBtn();
            OnOpenTransformBarBtnClick();
        }

        /// <summary>
        /// Swaps back to the open-scale button and closes whichever of the transform bar or the
        /// scale menu is in use.
        /// </summary>
        public virtual void OnCloseScaleMenuBtnClick()
        {
            SwitchToOpenScaleMenuBtn();
            SetTransformBarActive(false);
        }
        
        /// <summary>
        /// Mirrors OnOpenCastToBigScreenSubMenuClick: opening the transform bar or scale menu
        /// closes the cast sub-menu if it is active.
        /// </summary>
        public virtual void OnOpenTransformBarBtnClick()
        {
            SetTransformBarActive(true);
            if (null != castToScreenSubMenu)
            {
                if (castToScreenSubMenu.gameObject.activeSelf)
                {
                    OnCloseCastToBigScreenSubMenuClick();
                }
            }
        }
        
        /// <summary>
        /// Only closes the bar or menu. The scale buttons are not swapped back, unlike
        /// OnCloseScaleMenuBtnClick.
        /// </summary>
        public virtual void OnCloseTransformBarBtnClick()
        {
            SetTransformBarActive(false);
        }

        /// <summary>
        /// Each of the five ratio handlers marks its own ratio as selected and then closes the
        /// menu. In this class, choosing a ratio only changes which selected marker is shown.
        /// </summary>
        public virtual void On05XBtnClick()
        {
            SetScaleRatioSelected(UiScaleRatio.ZERO_POINT_FIVE);
            OnCloseScaleMenuBtnClick();
        }

        public virtual void On1XBtnClick()
        {
            SetScaleRatioSelected(UiScaleRatio.ONE);
            OnCloseScaleMenuBtnClick();
        }

        public virtual void On2XBtnClick()
        {
            SetScaleRatioSelected(UiScaleRatio.TWO);
            OnCloseScaleMenuBtnClick();
        }

        public virtual void On4XBtnClick()
        {
            SetScaleRatioSelected(UiScaleRatio.FOUR);
            OnCloseScaleMenuBtnClick();
        }

        public virtual void On8XBtnClick()
        {
            SetScaleRatioSelected(UiScaleRatio.EIGHT);
            OnCloseScaleMenuBtnClick();
        }

        /// <summary>
        /// Upsell, request-control and presentation click hooks do nothing in this class. They are
        /// virtual so a subclass can override them.
        /// </summary>
        public virtual void OnPublishBtnForUpSellClick()
        {
        }

        public virtual void OnCastToScreenBtnForUpSellClick()
        {
        }

        public virtual void OnRequestControlBtnClick()
        {
            
        }

        public virtual void OnUnRequestControlBtnClick()
        {
            
        }

        /// <summary>
        /// The lock and unlock clicks only log here. The visible lock state is changed by
        /// SwitchToLockTransformBtn and SwitchToUnlockTransformBtn.
        /// </summary>
        public virtual void OnLockTransformBtnClick()
        {
            Debug.Log("[PDSStatusBarBaseView][OnLockTransformBtnClick][Enter]");
            Debug.Log("[PDSStatusBarBaseView][OnLockTransformBtnClick][Leave]");
        }

        public virtual void OnUnLockTransformBtnClick()
        {
            Debug.Log("[PDSStatusBarBaseView][OnUnLockTransformBtnClick][Enter]");
            Debug.Log("[PDSStatusBarBaseView][OnUnLockTransformBtnClick][Leave]");
        }
        #endregion

        /// <summary>
        /// SetOwnerControlableBtnsEnable and ShowOwnerVisibleUis do nothing in this class.
        /// </summary>
        public virtual void SetOwnerControlableBtnsEnable(bool inEnable)
        {
        }

        public virtual void ShowOwnerVisibleUis(bool inShow)
        {
        }

        /// <summary>
        /// Hides the warning by scaling it to zero rather than deactivating it, so the GameObject
        /// stays active. Scale one shows it at its authored size. It does nothing when the object
        /// is not assigned.
        /// </summary>
        public virtual void ShowNumberLimitWarn(bool inShow)
        {
            if (null == numberLimitWarningMsgGo)
            {
                return;
            }
            if (inShow)
            {
                numberLimitWarningMsgGo.transform.localScale = Vector3.one;
            }
            else
            {
                numberLimitWarningMsgGo.transform.localScale = Vector3.zero;
            }
        }
        public string OwnerNameStr => ownerNameStr;
        /// <summary>
        /// Shows publish and hides unpublish and the lock button. In a personal room publish is
        /// hidden straight away, which leaves none of the three visible. If either of publishBtn or
        /// unPublishBtn is missing, only the lock button is touched.
        /// </summary>
        public virtual void SwitchToPublishBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToPublishBtn]");
            if (null != publishBtn && null != unPublishBtn)
            {
                unPublishBtn.gameObject.SetActive(false);
                publishBtn.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    publishBtn.gameObject.SetActive(false);
                }
            }

            if (null != publishBtnLock)
            {
                publishBtnLock.gameObject.SetActive(false);
                Debug.Log("[PDSStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to inactive");
            }
        }

        /// <summary>
        /// The reverse of SwitchToPublishBtn: shows unpublish, hides publish and the lock, and
        /// hides unpublish again in a personal room.
        /// </summary>
        public virtual void SwitchToUnPublishBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToUnPublishBtn]");
            if (null != publishBtn && null != unPublishBtn)
            {
                publishBtn.gameObject.SetActive(false);
                unPublishBtn.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    unPublishBtn.gameObject.SetActive(false);
                }
            }

            if (null != publishBtnLock)
            {
                publishBtnLock.gameObject.SetActive(false);
                Debug.Log("[PDSStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to inactive");
            }
        }

        /// <summary>
        /// Sets unPublishBtn's visibility directly. Unlike the switch methods, it neither checks
        /// for a personal room nor touches publishBtn.
        /// </summary>
        public virtual void ShowUnPublishBtn(bool inShow)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowUnPublishBtn][Enter] inShow : " + inShow);
            if (null != unPublishBtn)
            {
                unPublishBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowUnPublishBtn][Leave]");
        }
        
        public virtual void ShowOpenScaleBtn(bool inShow)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowOpenScaleBtn][Enter] inShow : " + inShow);
            if (null != openScaleMenuBtn)
            {
                openScaleMenuBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowOpenScaleBtn][Leave]");
        }
        
        public virtual void ShowCloseScaleBtn(bool inShow)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowCloseScaleBtn][Enter] inShow : " + inShow);
            if (null != closeScaleMenuBtn)
            {
                closeScaleMenuBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowCloseScaleBtn][Leave]");
        }

        /// <summary>
        /// inShow affects only the open-cast button, and that button is hidden in a personal room.
        /// The close-cast button and the cast lock are hidden in every case.
        /// </summary>
        public virtual void ShowCastToBigScreenBtn(bool inShow)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowCastToBigScreenBtn][Enter] inShow : " + inShow);
            if (null != openCastToScreenMenuBtn)
            {
                openCastToScreenMenuBtn.gameObject.SetActive(inShow);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    openCastToScreenMenuBtn.gameObject.SetActive(false);
                }
            }
            if (null != closeCastToScreenMenuBtn)
            {
                closeCastToScreenMenuBtn.gameObject.SetActive(false);
            }
            if (null != castToScreenBtnLock)
            {
                castToScreenBtnLock.gameObject.SetActive(false);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowCastToBigScreenBtn][Leave]");
        }

        /// <summary>
        /// Hides both publish and unpublish and shows only the lock button. A personal room hides
        /// the lock too, so none of the three is visible.
        /// </summary>
        public virtual void SwitchToPublishBtnLock()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToPublishBtnLock][Enter]");
            if (null != publishBtn && null != unPublishBtn)
            {
                publishBtn.gameObject.SetActive(false);
                unPublishBtn.gameObject.SetActive(false);
            }

            if (null != publishBtnLock)
            {
                publishBtnLock.gameObject.SetActive(true);
                Debug.Log("[PDSStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to active");
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    publishBtnLock.gameObject.SetActive(false);
                    Debug.Log("[PDSStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to inactive");
                }
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToPublishBtnLock][Leave]");
        }

        /// <summary>
        /// Cast state "closed": the open button is shown unless the room is personal, and the close
        /// and lock buttons are hidden.
        /// </summary>
        public virtual void SwitchToOpenCastToScreenSubMenuBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToOpenCastToScreenSubMenuBtn][Enter]");
            if (null != openCastToScreenMenuBtn)
            {
                openCastToScreenMenuBtn.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    openCastToScreenMenuBtn.gameObject.SetActive(false);
                }
            }
            if (null != closeCastToScreenMenuBtn)
            {
                closeCastToScreenMenuBtn.gameObject.SetActive(false);
            }
            if (null != castToScreenBtnLock)
            {
                castToScreenBtnLock.gameObject.SetActive(false);
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToOpenCastToScreenSubMenuBtn][Leave]");
        }

        /// <summary>
        /// Cast state "sub-menu open": the close button is shown unless the room is personal, and
        /// the open and lock buttons are hidden.
        /// </summary>
        public virtual void SwitchToCloseCastToScreenSubMenuBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToCloseCastToScreenSubMenuBtn][Enter]");
            if (null != openCastToScreenMenuBtn)
            {
                openCastToScreenMenuBtn.gameObject.SetActive(false);
            }
            if (null != closeCastToScreenMenuBtn)
            {
                closeCastToScreenMenuBtn.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    closeCastToScreenMenuBtn.gameObject.SetActive(false);
                }
            }
            if (null != castToScreenBtnLock)
            {
                castToScreenBtnLock.gameObject.SetActive(false);
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToCloseCastToScreenSubMenuBtn][Leave]");
        }
        
        /// <summary>
        /// Cast state "locked": only castToScreenBtnLock is shown, and not even that in a personal
        /// room.
        /// </summary>
        public virtual void SwitchToOpenCastToScreenSubMenuLock()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToOpenCastToScreenSubMenuLock][Enter]");
            if (null != openCastToScreenMenuBtn)
            {
                openCastToScreenMenuBtn.gameObject.SetActive(false);
            }
            if (null != closeCastToScreenMenuBtn)
            {
                closeCastToScreenMenuBtn.gameObject.SetActive(false);
            }
            if (null != castToScreenBtnLock)
            {
                castToScreenBtnLock.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    castToScreenBtnLock.gameObject.SetActive(false);
                }
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToOpenCastToScreenSubMenuLock][Leave]");
        }

        /// <summary>
        /// In non-VR mode, both scale buttons are hidden and SetOpenTransformBarBtn shows the
        /// transform bar button instead. In VR mode, the open button is shown and the close button
        /// hidden.
        /// </summary>
        public virtual void SwitchToOpenScaleMenuBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToOpenScaleMenuBtn][Enter]");
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                SetOpenTransformBarBtn();
                if (null != closeScaleMenuBtn)
                {
                    closeScaleMenuBtn.gameObject.SetActive(false);
                }
                if (null != openScaleMenuBtn)
                {
                    openScaleMenuBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                if (null != closeScaleMenuBtn)
                {
                    closeScaleMenuBtn.gameObject.SetActive(false);
                }
                if (null != openScaleMenuBtn)
                {
                    openScaleMenuBtn.gameObject.SetActive(true);
                }
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToOpenScaleMenuBtn][Leave]");
        }

        /// <summary>
        /// Same non-VR handling as SwitchToOpenScaleMenuBtn. In VR mode the close button is shown
        /// and the open button hidden.
        /// </summary>
        public virtual void SwitchToCloseScaleMenuBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToCloseScaleMenuBtn][Enter]");
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                SetOpenTransformBarBtn();
                if (null != closeScaleMenuBtn)
                {
                    closeScaleMenuBtn.gameObject.SetActive(false);
                }
                if (null != openScaleMenuBtn)
                {
                    openScaleMenuBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                if (null != openScaleMenuBtn)
                {
                    openScaleMenuBtn.gameObject.SetActive(false);
                }
                if (null != closeScaleMenuBtn)
                {
                    closeScaleMenuBtn.gameObject.SetActive(true);
                }
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToCloseScaleMenuBtn][Leave]");
        }

        /// <summary>
        /// Both mirror switches pass straight to mirrorBtnsView and do nothing when it is not
        /// assigned.
        /// </summary>
        public virtual void SwitchToOpenMirrowWindowBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToOpenMirrowWindowBtn][Enter]");
            if (null != mirrorBtnsView)
            {
                mirrorBtnsView.SwitchToOpenMirrorWindowBtn();
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToOpenMirrowWindowBtn][Leave]");
        }
        public virtual void SwitchToCloseMirrowWindowBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToCloseMirrowWindowBtn][Enter]");
            if (null != mirrorBtnsView)
            {
                mirrorBtnsView.SwitchToCloseMirrorWindowBtn();
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToCloseMirrowWindowBtn][Leave]");
        }

        /// <summary>
        /// Changes the button's enabled flag through SetBtnEnable, not its visibility. A hidden
        /// button keeps the flag for when it is next shown.
        /// </summary>
        public virtual void SetOpenCastToScreenMenuBtnEnable(bool inEnable)
        {
            Debug.Log("[PDSStatusBarBaseView][SetShareBtnEnable] inEnable : " + inEnable);
            if (null != openCastToScreenMenuBtn)
            {
                openCastToScreenMenuBtn.SetBtnEnable(inEnable);
                Debug.Log("[PDSStatusBarBaseView][SetShareBtnEnable] change shareBtn");
            }
        }

        /// <summary>
        /// Sets the lock and unlock buttons' enabled flags independently of which one is visible.
        /// </summary>
        public virtual void SetLockTransformBtnEnable(bool inEnable)
        {
            Debug.Log("[PDSStatusBarBaseView][SetLockTransformBtnEnable] inEnable : " + inEnable);
            if (null != lockTransformBtn)
            {
                lockTransformBtn.SetBtnEnable(inEnable);
            }
        }
        
        public virtual void SetUnLockTransformBtnEnable(bool inEnable)
        {
            Debug.Log("[PDSStatusBarBaseView][SetUnLockTransformBtnEnable] inEnable : " + inEnable);
            if (null != unlockTransformBtn)
            {
                unlockTransformBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// For the entry whose index equals the ratio's ordinal, the plain button is hidden and its
        /// selected marker shown. Every other entry gets the reverse. For example, TWO selects
        /// index 2 and resets indexes 0, 1, 3 and 4. An entry is skipped when either its button or
        /// its marker is null.
        /// </summary>
        public virtual void SetScaleRatioSelected(UiScaleRatio inScale)
        {
            Debug.Log("[PDSStatusBarBaseView][SetScaleRatioSelected] inScale : " + inScale);
            for (int i = 0; i < scaleRatioBtns.Length; i++)
            {
                if (i == (int)inScale)
                {
                    if (null != scaleRatioBtns[i] && null != scaleRatioSelecteds[i])
                    {
                        scaleRatioBtns[i].SetActive(false);
                        scaleRatioSelecteds[i].SetActive(true);
                    }
                }
                else
                {
                    if (null != scaleRatioBtns[i] && null != scaleRatioSelecteds[i])
                    {
                        scaleRatioBtns[i].SetActive(true);
                        scaleRatioSelecteds[i].SetActive(false);
                    }
                }
            }
        }
        
        /// <summary>
        /// When setFlatBtn is null, the nullable comparison yields null != inShow, which is true.
        /// The conditional SetActive then does nothing, so a missing button is harmless. SetActive
        /// is called only when the state would change.
        /// </summary>
        public virtual void ShowFlatBtn(bool inShow = true)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowFlatBtn][Enter] inShow : " + inShow);
            if (setFlatBtn?.gameObject.activeSelf != inShow)
            {
                setFlatBtn?.gameObject.SetActive(inShow);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowFlatBtn][Leave]");
        }
        
        public virtual void SetFlatBtnEnable(bool inEnable)
        {
            Debug.Log("[PDSStatusBarBaseView][SetFlatBtnEnable][Enter] inEnable : " + inEnable);
            setFlatBtn?.SetBtnEnable(inEnable);
            Debug.Log("[PDSStatusBarBaseView][SetFlatBtnEnable][Leave]");
        }
        
        /// <summary>
        /// Lock and unlock buttons are activated or deactivated only when their current activeSelf
        /// differs from inShow.
        /// </summary>
        public virtual void ShowLockTransformBtn(bool inShow)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowLockTransformBtn][Enter] inShow : " + inShow);
            if (null != lockTransformBtn && lockTransformBtn.gameObject.activeSelf != inShow)
            {
                lockTransformBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowLockTransformBtn][Leave]");
        }

        public virtual void ShowUnlockTransformBtn(bool inShow)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowUnlockTransformBtn][Enter] inShow : " + inShow);
            if (null != unlockTransformBtn && unlockTransformBtn.gameObject.activeSelf != inShow)
            {
                unlockTransformBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowUnlockTransformBtn][Leave]");
        }

        /// <summary>
        /// Shows lock and hides unlock. SwitchToUnlockTransformBtn does the reverse. Neither does
        /// anything unless both buttons are assigned.
        /// </summary>
        public virtual void SwitchToLockTransformBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToLockTransformBtn][Enter]");
            if (null != lockTransformBtn && null != unlockTransformBtn)
            {
                lockTransformBtn.gameObject.SetActive(true);
                unlockTransformBtn.gameObject.SetActive(false);
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToLockTransformBtn][Leave]");
        }

        public virtual void SwitchToUnlockTransformBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SwitchToUnlockTransformBtn][Enter]");
            if (null != lockTransformBtn && null != unlockTransformBtn)
            {
                unlockTransformBtn.gameObject.SetActive(true);
                lockTransformBtn.gameObject.SetActive(false);
            }
            Debug.Log("[PDSStatusBarBaseView][SwitchToUnlockTransformBtn][Leave]");
        }
        
        /// <summary>
        /// Same null-tolerant pattern as ShowFlatBtn: a missing closeBtn makes the comparison true
        /// and the conditional call a no-op.
        /// </summary>
        public virtual void ShowCloseBtn(bool inShow)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowCloseBtn][Enter] inShow : " + inShow);
            if (closeBtn?.gameObject.activeSelf != inShow)
            {
                closeBtn?.gameObject.SetActive(inShow);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowCloseBtn][Leave]");
        }
        
        public virtual void SetCloseBtnEnable(bool inEnable)
        {
            Debug.Log("[PDSStatusBarBaseView][SetCloseBtnEnable][Enter] inEnable : " + inEnable);
            closeBtn?.SetBtnEnable(inEnable);
            Debug.Log("[PDSStatusBarBaseView][SetCloseBtnEnable][Leave]");
        }
        
        /// <summary>
        /// The order matters. The role flags are read, every button is enabled and then hidden, so
        /// each setup hook starts from nothing visible and nothing disabled. In this class the
        /// hooks do nothing, so the result here is every button hidden.
        /// </summary>
        public virtual void SetupBtnsBasedOnOwnershipBigScrn()
        {
            Debug.Log("[PDSStatusBarBaseView][SetupBtnsBasedOnOwnershipBigScrn][Enter]");
            CheckVfbUserRoleForWindow(out var isSelfOwner, out var isSpaceOwner, out var isDynamicSessionCreator);
            SetAllBtnEnable(true);
            HideAllButtons();
            // A window counts as public only when it has published data with a non-empty guid.
            // Otherwise it takes the private path, and the drag setting is left as it was.
            if (barController.ParentUiStackObj.MyPublishedContentWindowData != null &&
                !string.IsNullOrEmpty(barController.ParentUiStackObj.MyPublishedContentWindowData.guid))
            {
                Debug.Log("[PDSStatusBarBaseView][SetupBtnsBasedOnOwnershipBigScrn] Window is public");
                // Position, rotation and scale are checked against the big screens before the lock
                // flag. A locked window sitting exactly on a big screen therefore uses the
                // big-screen setup.
                if (VRMeetingPDSBigScreenManager.instance.IsTransformMatchAnyBigScreen(barController.ParentUiStackObj.transform.position,
                        barController.ParentUiStackObj.transform.eulerAngles, barController.ParentUiStackObj.transform.localScale))
                {
                    Debug.Log("[PDSStatusBarBaseView][SetupBtnsBasedOnOwnershipBigScrn] Window is on big screen");
                    SetupBtnsWhenOnBigScreen(isSelfOwner, isSpaceOwner, isDynamicSessionCreator);
                    // Drag is turned off both on a big screen and for a locked transform, and
                    // turned back on only in the free case.
                    barController.SetEnableDrag(false);
                }
                else if(barController.ParentUiStackObj.MyPublishedContentWindowData.isLockTransform){
                    Debug.Log($"[PDSStatusBarBaseView][SetupBtnsBasedOnOwnershipBigScrn] Window is Locked Transform");
                    SetupBtnsWhenIsLockedTransform(isSelfOwner, isSpaceOwner, isDynamicSessionCreator);
                    barController.SetEnableDrag(false);
                }
                else
                {
                    SetupBtnsWhenNotBigScreenAndNotLockTrans(isSelfOwner, isSpaceOwner, isDynamicSessionCreator);
                    barController.SetEnableDrag(true);
                }
            }
            else
            {
                Debug.Log("[PDSStatusBarBaseView][SetupBtnsBasedOnOwnershipBigScrn] Window is private");
                SetupBtnsWhenPrivate();
            }
            Debug.Log("[PDSStatusBarBaseView][SetupBtnsBasedOnOwnershipBigScrn][Leave]");
        }
        
        /// <summary>
        /// The setup hooks receive the three flags from CheckVfbUserRoleForWindow. The parameter
        /// named inIsSpaceOwnerOrMember receives the space-owner flag, which comes from
        /// space.is_owner.
        /// </summary>
        public virtual void SetupBtnsWhenOnBigScreen(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
        }
        
        public virtual void SetupBtnsWhenIsLockedTransform(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
            
        }
        
        public virtual void SetupBtnsWhenNotBigScreenAndNotLockTrans(bool inIsOwnerSelf, bool inIsSpaceOwnerOrMember, bool inIsDynamicSessionCreator)
        {
        }
        
        public virtual void SetupBtnsWhenPrivate()
        {
        }

        /// <summary>
        /// The request-control switches do nothing in this class.
        /// </summary>
        public virtual void SwitchToRequestControlBtn()
        {
            
        }

        public virtual void SwitchToUnRequestControlBtn()
        {
            
        }

        /// <summary>
        /// The background is shown only for a non-empty name and is never hidden here. If the
        /// localized public hint contains {0}, the name is put in its place; if the hint lacks {0}
        /// or the lookup returns empty, the label shows the name alone. ownerNameStr is stored only
        /// when the ownerName label is assigned.
        /// </summary>
        public virtual void SetOwnerName(string inStr)
        {
            Debug.Log("[PDSStatusBarBaseView][SetOwnerName][Enter]");
            if (null != ownerNameBg && !string.IsNullOrEmpty(inStr))
            {
                ownerNameBg.SetActive(true);
            }
            if (null != ownerName)
            {
                ownerName.gameObject.SetActive(false);
                var originString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Label_Public_Hint");
                if (!string.IsNullOrEmpty(originString) && originString.Contains("{0}"))
                {
                    ownerName.text = string.Format(originString, inStr);
                }
                else
                {
                    ownerName.text = inStr;
                }
                ownerNameStr = inStr;
                ownerName.gameObject.SetActive(true);
            }
            Debug.Log("[PDSStatusBarBaseView][SetOwnerName][Leave]");
        }

        /// <summary>
        /// Clears the stored owner name, so a later language change keeps the label private. When
        /// the lookup returns empty, the key itself is used as the text, so privateString is never
        /// empty and an assigned background is always shown.
        /// </summary>
        public void SetOwnerToPrivate()
        {
            Debug.Log("[PDSStatusBarBaseView][SetOwnerToPrivate][Enter]");
            ownerNameStr = "";
            string privateString = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Label_Private_Only_Hint");
            if (string.IsNullOrEmpty(privateString))
            {
                privateString = "STRING_ContentWindow_Label_Private_Only_Hint";
            }
            if (null != ownerNameBg && !string.IsNullOrEmpty(privateString))
            {
                ownerNameBg.SetActive(true);
            }
            if (null != ownerName)
            {
                ownerName.gameObject.SetActive(false);
                ownerName.text = privateString;
                ownerName.gameObject.SetActive(true);
            }
            Debug.Log("[PDSStatusBarBaseView][SetOwnerToPrivate][Leave]");
        }

        /// <summary>
        /// Turns the label component off and on without changing its text. This runs its OnDisable
        /// and OnEnable once.
        /// </summary>
        public virtual void ReEnableOwnerName()
        {
            if (null != ownerName)
            {
                ownerName.enabled = false;
                ownerName.enabled = true;
            }
        }

        /// <summary>
        /// Disables the title component while its text changes and enables it again afterwards.
        /// ReEnableTitleText does the same toggle without a new string.
        /// </summary>
        public virtual void SetTitleText(string inStr)
        {
            if (null != titleText)
            {
                titleText.enabled = false;
                titleText.text = inStr;
                titleText.enabled = true;
            }
        }

        public virtual void SetPresentBtnEnable(bool bEnable)
        {
            
        }
        
        public virtual void ReEnableTitleText()
        {
            if (null != titleText)
            {
                titleText.enabled = false;
                titleText.enabled = true;
            }
        }

        /// <summary>
        /// Activates or deactivates the lower control bar when it is assigned.
        /// </summary>
        public virtual void ShowLowerControlBar(bool inShow)
        {
            if (null != lowerControlBarGo)
            {
                lowerControlBarGo.SetActive(inShow);
            }
        }

        /// <summary>
        /// Both per-screen helpers pass the big-screen index to castToScreenSubMenu, which must be
        /// assigned.
        /// </summary>
        public void SetCastToScreenBtnToNormal(int inScreenIndex)
        {
            castToScreenSubMenu.SetCastToScreenBtnToNormal(inScreenIndex);
        }

        public void SetCastToScreenBtnEnable(int inScreenIndex, bool inEnable)
        {
            castToScreenSubMenu.SetCastToScreenBtnEnable(inScreenIndex, inEnable);
        }

        /// <summary>
        /// The renderer is looked up once and then reused. Reading Renderer.materials gives this
        /// renderer its own material instances, so the colour change stays on this bar. Only the
        /// first material's _BarColor is set, and nothing happens when the renderer has no
        /// materials.
        /// </summary>
        public virtual void ChangeBgToPublishedStyle()
        {
            if (null == upperBarMesh)
            {
                Debug.Log("[PDSStatusBarBaseView][ChangeBgToPublishedStyle] upperBarMesh is null");
                return;
            }
            if (null == upperBarRenderer)
            {
                upperBarRenderer = upperBarMesh.GetComponent<Renderer>();
            }
            if (null == upperBarRenderer)
            {
                Debug.LogError("[PDSUiStackObjView][ChangeBgToPublishedStyle] upperBarRenderer is null and unable to find it");
                return;
            }
            if (null != upperBarRenderer && upperBarRenderer.materials.Length != 0 && null != upperBarRenderer.materials[0])
            {
                upperBarRenderer.materials[0].SetColor("_BarColor", publishedBgColor);
            }
        }
        
        /// <summary>
        /// Same path as ChangeBgToPublishedStyle, but writes privateBgColor.
        /// </summary>
        public virtual void ChangeBgToPrivateStyle()
        {
            if (null == upperBarMesh)
            {
                Debug.Log("[PDSStatusBarBaseView][ChangeBgToPrivateStyle] upperBarMesh is null");
                return;
            }
            if (null == upperBarRenderer)
            {
                upperBarRenderer = upperBarMesh.GetComponent<Renderer>();
            }
            if (null == upperBarRenderer)
            {
                Debug.LogError("[PDSUiStackObjView][ChangeBgToPrivateStyle] upperBarRenderer is null and unable to find it");
                return;
            }
            if (null != upperBarRenderer && upperBarRenderer.materials.Length != 0 && null != upperBarRenderer.materials[0])
            {
                upperBarRenderer.materials[0].SetColor("_BarColor", privateBgColor);
            }
        }

        /// <summary>
        /// Both button style methods select a named colour group on btnStyleChanger and do nothing
        /// when it is not assigned.
        /// </summary>
        public void ChangeBtnToPublishedStyle()
        {
            if (null != btnStyleChanger)
            {
                btnStyleChanger.SwitchColorGroup("BtnPublishedBg");
            }
        }

        public void ChangeBtnToPrivateStyle()
        {
            if (null != btnStyleChanger)
            {
                btnStyleChanger.SwitchColorGroup("BtnPrivateBg");
            }
        }
        
        /// <summary>
        /// Disabling always goes through. Enabling needs at least one big screen; with a count of
        /// 0, a request to enable leaves the button disabled. A missing root button is logged as an
        /// error.
        /// </summary>
        public virtual void SetCastRootBtnEnable(bool inEnable)
        {
            Debug.Log("[PDSStatusBarBaseView][SetCastRootBtnEnable] inEnable : " + inEnable);
            if (null == castToScreenRootBtn)
            {
                Debug.LogError("[PDSStatusBarBaseView][SetCastRootBtnEnable] castToScreenRootBtn is null");
                return;
            }

            if (inEnable )
            {
                if (VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber() <= 0)
                {
                    Debug.LogError("[PDSStatusBarBaseView][SetCastRootBtnEnable] Big screen number is smaller than 0, disable share to big screen btn");
                    castToScreenRootBtn.SetBtnEnable(false);
                    return;
                }
            }
            
            castToScreenRootBtn.SetBtnEnable(inEnable);
        }

        /// <summary>
        /// Publish and unpublish enabled flags are set independently, and each is logged with this
        /// object's instance ID.
        /// </summary>
        public virtual void SetPublishBtnEnable(bool inEnable)
        {
            if (null != publishBtn)
            {
                publishBtn.SetBtnEnable(inEnable);
                Debug.Log("[PDSStatusBarBaseView][SetPublishBtnEnable] inEnable : " + inEnable + ", gameObject : " + gameObject.GetInstanceID());
            }
        }

        public virtual void SetUnPublishBtnEnable(bool inEnable)
        {
            if (null != unPublishBtn)
            {
                unPublishBtn.SetBtnEnable(inEnable);
                Debug.Log("[PDSStatusBarBaseView][SetUnPublishBtnEnable] inEnable : " + inEnable + ", gameObject : " + gameObject.GetInstanceID());
            }
        }

        /// <summary>
        /// The scale button is changed only while it is active in the hierarchy, so an inactive one
        /// keeps its old flag. In non-VR mode the transform bar button is also changed, whether or
        /// not it is active.
        /// </summary>
        public virtual void SetOpenScaleMenuBtnEnable(bool inEnable)
        {
            if (null != openScaleMenuBtn && openScaleMenuBtn.gameObject.activeInHierarchy)
            {
                Debug.Log("[PDSStatusBarBaseView][SetOpenScaleMenuBtnEnable] inEnable : " + inEnable + ", gameObject : " + gameObject.GetInstanceID());
                openScaleMenuBtn.SetBtnEnable(inEnable);
            }
            if (CommonComponent.VRSystem.instance.IsNonVRMode && null != openTransformBarBtn)
            {
                Debug.Log("[PDSStatusBarBaseView][SetOpenScaleMenuBtnEnable] inEnable : " + inEnable + ", gameObject : " + gameObject.GetInstanceID());
                openTransformBarBtn.SetBtnEnable(inEnable);
            }
        }

        public virtual void SetCloseScaleMenuBtnEnable(bool inEnable)
        {
            if (null != closeScaleMenuBtn)
            {
                closeScaleMenuBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Unlike SetOpenScaleMenuBtnEnable, this checks the button's own activeSelf, not whether
        /// it is active in the hierarchy.
        /// </summary>
        public virtual void SetOpenTransformBarBtnEnable(bool inEnable)
        {
            if (null != openTransformBarBtn && openTransformBarBtn.gameObject.activeSelf)
            {
                Debug.Log("[PDSStatusBarBaseView][SetOpenTransformBarBtnEnable] inEnable : " + inEnable + ", gameObject : " + gameObject.GetInstanceID());
                openTransformBarBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Replaces the normal publish and cast buttons with their upsell versions, which are shown
        /// and enabled, or hidden in a personal room. The publish lock and cast lock are left
        /// unchanged.
        /// </summary>
        public virtual void ShowUpSellBtns()
        {
            Debug.Log("[PDSStatusBarBaseView][ShowUpSellBtns][Enter]");
            if (null != publishBtnForUpSell)
            {
                publishBtnForUpSell.gameObject.SetActive(true);
                publishBtnForUpSell.SetBtnEnable(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    publishBtnForUpSell.gameObject.SetActive(false);
                }
            }
            
            if (null != publishBtn)
            {
                publishBtn.gameObject.SetActive(false);
            }

            if (null != unPublishBtn)
            {
                unPublishBtn.gameObject.SetActive(false);
            }
            
            if (null != castToScreenBtnForUpSell)
            {
                castToScreenBtnForUpSell.gameObject.SetActive(true);
                castToScreenBtnForUpSell.SetBtnEnable(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal){
                    castToScreenBtnForUpSell.gameObject.SetActive(false);
                }
            }
            
            if (null != openCastToScreenMenuBtn)
            {
                openCastToScreenMenuBtn.gameObject.SetActive(false);
            }

            if (null != closeCastToScreenMenuBtn)
            {
                closeCastToScreenMenuBtn.gameObject.SetActive(false);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowUpSellBtns][Leave]");
        }

        public virtual void SetRequestControlBtnEnable(bool inEnable)
        {
            
        }

        /// <summary>
        /// Each button is deactivated only if it is currently active. castToScreenRootBtn, the
        /// upsell cast button, the cast lock and the transform lock buttons are not touched.
        /// </summary>
        public virtual void HideAllButtons()
        {
            if (null != openCastToScreenMenuBtn)
            {
                if (openCastToScreenMenuBtn.gameObject.activeSelf)
                {
                    openCastToScreenMenuBtn.gameObject.SetActive(false);
                }   
            }

            if (null != closeCastToScreenMenuBtn)
            {
                if (closeCastToScreenMenuBtn.gameObject.activeSelf)
                {
                    closeCastToScreenMenuBtn.gameObject.SetActive(false);
                }   
            }

            if (null != publishBtn)
            {
                if (publishBtn.gameObject.activeSelf)
                {
                    publishBtn.gameObject.SetActive(false);
                }   
            }

            if (null != unPublishBtn)
            {
                if (unPublishBtn.gameObject.activeSelf)
                {
                    unPublishBtn.gameObject.SetActive(false);
                }   
            }

            if (null != publishBtnForUpSell)
            {
                if (publishBtnForUpSell.gameObject.activeSelf)
                {
                    publishBtnForUpSell.gameObject.SetActive(false);
                }   
            }

            if (null != publishBtnLock)
            {
                if (publishBtnLock.gameObject.activeSelf)
                {
                    publishBtnLock.gameObject.SetActive(false);
                }   
            }

            if (null != openScaleMenuBtn)
            {
                if (openScaleMenuBtn.gameObject.activeSelf)
                {
                    openScaleMenuBtn.gameObject.SetActive(false);
                }   
            }

            if (null != closeScaleMenuBtn)
            {
                if (closeScaleMenuBtn.gameObject.activeSelf)
                {
                    closeScaleMenuBtn.gameObject.SetActive(false);
                }   
            }

            if (null != openTransformBarBtn)
            {
                if (openTransformBarBtn.gameObject.activeSelf)
                {
                    openTransformBarBtn.gameObject.SetActive(false);
                }   
            }

            if (null != closeBtn)
            {
                if (closeBtn.gameObject.activeSelf)
                {
                    closeBtn.gameObject.SetActive(false);
                }   
            }
            
            if (null != setFlatBtn)
            {
                if (setFlatBtn.gameObject.activeSelf)
                {
                    setFlatBtn.gameObject.SetActive(false);
                }   
            }
        }

        /// <summary>
        /// Sets the enabled flag on the same buttons HideAllButtons hides, except setFlatBtn.
        /// Unassigned buttons are skipped.
        /// </summary>
        public virtual void SetAllBtnEnable(bool inEnable)
        {
            openCastToScreenMenuBtn?.SetBtnEnable(inEnable);
            closeCastToScreenMenuBtn?.SetBtnEnable(inEnable);
            publishBtn?.SetBtnEnable(inEnable);
            unPublishBtn?.SetBtnEnable(inEnable);
            publishBtnForUpSell?.SetBtnEnable(inEnable);
            publishBtnLock?.SetBtnEnable(inEnable);
            openScaleMenuBtn?.SetBtnEnable(inEnable);
            closeScaleMenuBtn?.SetBtnEnable(inEnable);
            openTransformBarBtn?.SetBtnEnable(inEnable);
            closeBtn?.SetBtnEnable(inEnable);
        }

        /// <summary>
        /// SwitchToRequesterBar and SwitchToControlBar do nothing in this class.
        /// </summary>
        public virtual void SwitchToRequesterBar()
        {
            
        }

        public virtual void SwitchToControlBar()
        {
            
        }

        /// <summary>
        /// The log reads barController.ParentUiStackObj before anything else, so both must exist.
        /// In non-VR mode inShow is forced to false whatever the caller passes.
        /// </summary>
        public void ShowOpenTutorialCardBtn(bool inShow)
        {
            Debug.Log("[PDSUiStackObjView][ShowOpenTutorialCardBtn][Enter] inShow : " + inShow +
                      ", go : " + barController.ParentUiStackObj.gameObject.name + ", id : " + barController.ParentUiStackObj.gameObject.GetInstanceID());
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                Debug.Log("[PDSUiStackObjView][ShowOpenTutorialCardBtn] It's viewer mode, no need to show this button");
                inShow = false;
            }
            
            if (null != openTutorialCardBtnGo && (openTutorialCardBtnGo.activeSelf != inShow))
            {
                openTutorialCardBtnGo.SetActive(inShow);
            }
            Debug.Log("[PDSUiStackObjView][ShowOpenTutorialCardBtn][Leave]");
        }
        
        /// <summary>
        /// Looks up every assigned hint label in the current language. The close-cast, cast upsell
        /// and close-scale labels use the same keys as their open or publish counterparts.
        /// mirrorBtnsView then fills its own labels.
        /// </summary>
        protected virtual void SetupL10nHintTexts()
        {
            Debug.Log("[PDSStatusBarBaseView][SetupL10nHintTexts][Enter]");
            if (null != openCastBtnHintText)
            {
                openCastBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenCastBigScreenMenuBtn_HintText");
            }
            if (null != closeCastBtnHintText)
            {
                closeCastBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenCastBigScreenMenuBtn_HintText");
            }

            if (null != openCastBtnUpSellHintText)
            {
                openCastBtnUpSellHintText.text =
                    SmartLocalization.LanguageManager.Instance.GetTextValue(
                        "STRING_ContentWindow_OpenCastBigScreenMenuBtn_HintText");
            }
            
            if (null != publishBtnHintText)
            {
                publishBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PublishBtn_HintText");
            }

            if (null != unPublishBtnHintText)
            {
                unPublishBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_UnPublishBtn_HintText");
            }

            if (null != publishBtnUpSellHintText)
            {
                publishBtnUpSellHintText.text =
                    SmartLocalization.LanguageManager.Instance.GetTextValue(
                        "STRING_ContentWindow_PublishBtn_HintText");
            }

            if (null != openScaleMenuBtnHintText)
            {
                openScaleMenuBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenScaleMenuBtn_HintText");
            }
            
            if (null != closeScaleMenuBtnHintText)
            {
                closeScaleMenuBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenScaleMenuBtn_HintText");
            }
            
            if (null != openTransformBarBtnHintText)
            {
                openTransformBarBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenTransformBarBtn_HintText");
            }
            
            if (null != closeBtnHintText)
            {
                closeBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_CloseBtn_HintText");
            }
            
            // This sets the hint unPublishBtn shows while disabled, and it uses the number-limit
            // warning text.
            if (null != unPublishBtn)
            {
                var hintStr = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWin_NumberLimit_Warning_Msg");
                unPublishBtn.SetHintTextWhenDisabled(hintStr);
            }

            if (null != requestControlBtnHintText)
            {
                requestControlBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_RequestControlBtn_HintText");
            }

            if (null != unRequestControlBtnHintText)
            {
                unRequestControlBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_UnRequestControlBtn_HintText");
            }

            if (null != openTutorialCardBtnHintText)
            {
                openTutorialCardBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Help_TutorialsAndGuides_FirstTimeTutorialCards");
            }

            if (null != mirrorBtnsView)
            {
                mirrorBtnsView.SetupL10nHintTexts();
            }

            // lockTransformBtn
            if (null != lockTransformHintText)
            {
                lockTransformHintText.text =
                    SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_LockTransformBtn_HintText");
            }
            
            // unlockTransformBtn
            if (null != unlockTransformHintText)
            {
                unlockTransformHintText.text =
                    SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_UnlockTransformBtn_HintText");
            }
            
            Debug.Log("[PDSStatusBarBaseView][SetupL10nHintTexts][Leave]");
        }

        /// <summary>
        /// Paging hooks: SetPageText does nothing and GetPageText returns an empty string in this
        /// class.
        /// </summary>
        public virtual void SetPageText(int inCurPage, int inTotalPage)
        {
            
        }

        public virtual string GetPageText()
        {
            return "";
        }

        /// <summary>
        /// Free and Personal users have their mirror buttons removed. Other paid types are left
        /// unchanged, and nothing here puts removed buttons back.
        /// </summary>
        public virtual void SetupButtonsByPaidType()
        {
            var userPaidType = VRMeetingDataManager.instance.UsersData.Me.UserPaidType;
            if (ESyncPaidType.Free == userPaidType ||
                     ESyncPaidType.Personal == userPaidType)
            {
                Debug.Log("[PDSStatusBarBaseView][SetupButtonsByPaidType] User paid type is " + userPaidType);
                if (null != mirrorBtnsView)
                {
                    mirrorBtnsView.RemoveMirrorBtns();
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no title label is assigned.
        /// </summary>
        public string GetTitleText()
        {
            if (null != titleText)
            {
                return titleText.text;
            }
            return "";
        }

        public virtual void SwitchToOpenPresentationWindowBtn()
        {
            
        }

        public virtual void SwitchToClosePresentationWindowBtn()
        {
            
        }

        public virtual void OnClosePresentationWindowBtnClick()
        {
            
        }

        /// <summary>
        /// Only disables. With zero or fewer big screens, both cast menu buttons are disabled; a
        /// positive count leaves their flags as they were.
        /// </summary>
        public virtual void SetOpenCastToBigScrnMenuBtnByBigScrnNum()
        {
            int bigScreenNum = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
            if (bigScreenNum <= 0)
            {
                openCastToScreenMenuBtn?.SetBtnEnable(false);
                closeCastToScreenMenuBtn?.SetBtnEnable(false);
            }
        }
        
        #region Util Functions

        /// <summary>
        /// Subscribed in Awake and removed in OnDestroy. In this class it only logs.
        /// </summary>
        private void OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent(
            VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent inEvent)
        {
            Debug.Log("[PDSUiStackObjView][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Enter]");
            Debug.Log("[PDSUiStackObjView][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Leave]");
        }
        
        /// <summary>
        /// Set the transform bar to active or inactive, and in viewer mode, will use the transform bar instead of scale menu.
        /// </summary>
        /// <param name="bActive"></param>
        private void SetTransformBarActive(bool bActive)
        {
            // TargetTransform is reassigned on every call, including closes. While the bar is
            // open, the title and upper bar mesh are hidden and the controller is told of the new
            // state; closing restores them. VRSystem.instance is null-checked here, unlike in the
            // scale switch methods.
            Debug.Log("[PDSUiStackObjView][SetTransformBarActive][Enter] bActive: " + bActive);
            // New designed transform bar
            if (CommonComponent.VRSystem.instance != null &&
                CommonComponent.VRSystem.instance.IsNonVRMode &&
                null != transformBar)
            {
                Debug.Log("[PDSUiStackObjView][SetTransformBarActive] transformBar.SetActive " + bActive);
                transformBar.gameObject.SetActive(bActive);
                transformBar.TargetTransform = barController?.ParentUiStackObj?.transform;
                titleText?.gameObject.SetActive(!bActive);
                upperBarMesh?.SetActive(!bActive);
                barController?.SetTransformBarActive(bActive);
            }
            // Old designed scale menu
            else if (null != scaleMenu)
            {
                scaleMenu.SetActive(bActive);
            }
            Debug.Log("[PDSUiStackObjView][SetTransformBarActive][Leave]");
        }

        /// <summary>
        /// Called from OnDisable, so a missing transformBar only logs.
        /// </summary>
        private void DisableTransformBarGizmo()
        {
            Debug.Log("[PDSStatusBarBaseView][DisableTransformBarGizmo][Enter]");
            if (null == transformBar)
            {
                Debug.Log("[PDSStatusBarBaseView][DisableTransformBarGizmo] transformBar is null");
            }
            else
            {
                transformBar.SetGizmoActive(false);
            }
            Debug.Log("[PDSStatusBarBaseView][DisableTransformBarGizmo][Leave]");
        }

        /// <summary>
        /// Returns early without an openTransformBarBtn. In non-VR mode with a transformBar, an
        /// active scale button is hidden and the field is dropped, while an inactive one stays
        /// referenced. Then the transform bar button is shown. In VR mode nothing changes.
        /// </summary>
        public void SetOpenTransformBarBtn()
        {
            Debug.Log("[PDSStatusBarBaseView][SetOpenTransformBarOrScaleMenuBtn][Enter]");
            if (null == openTransformBarBtn)
            {
                Debug.Log("[PDSStatusBarBaseView][SetOpenTransformBarBtn][Leave] openTransformBarBtn is null");
                return;
            }
            // New designed transform bar
            if (CommonComponent.VRSystem.instance != null &&
                CommonComponent.VRSystem.instance.IsNonVRMode &&
                null != transformBar)
            {
                if (null != openScaleMenuBtn)
                {
                    if (openScaleMenuBtn.gameObject.activeSelf)
                    {
                        openScaleMenuBtn.gameObject.SetActive(false);
                        // Once this field is null, ShowOpenScaleBtn, SetOpenScaleMenuBtnEnable,
                        // HideAllButtons and the scale switch methods skip the scale button for
                        // the rest of this object's life.
                        openScaleMenuBtn = null;
                    }
                }
                openTransformBarBtn.gameObject.SetActive(true);
            }
            Debug.Log("[PDSStatusBarBaseView][SetOpenTransformBarOrScaleMenuBtn][Leave]");
        }
        
        /// <summary>
        /// Sets the transform bar button's visibility directly, without the non-VR check that
        /// SetOpenTransformBarBtn makes.
        /// </summary>
        public virtual void ShowOpenTransformBarBtn(bool inShow)
        {
            Debug.Log("[PDSStatusBarBaseView][ShowOpenTransformBarBtn][Enter] inShow : " + inShow);
            if (null != openTransformBarBtn)
            {
                openTransformBarBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[PDSStatusBarBaseView][ShowOpenTransformBarBtn][Leave]");
        }

        /// <summary>
        /// Keeps each collider's local x and y and replaces only z. For example, inZ of -0.01 moves
        /// a collider at (0.2, 0.1, 0) to (0.2, 0.1, -0.01). Null entries and a null array are
        /// skipped.
        /// </summary>
        public virtual void MoveZOfLockTransformBtnColliders(float inZ)
        {
            if (null != lockTransformBtnColliders)
            {
                for (int i = 0; i < lockTransformBtnColliders.Length; i++)
                {
                    if (null != lockTransformBtnColliders[i])
                    {
                        lockTransformBtnColliders[i].transform.localPosition = new Vector3(
                            lockTransformBtnColliders[i].transform.localPosition.x, 
                            lockTransformBtnColliders[i].transform.localPosition.y, 
                            inZ);
                    }
                }
            }
        }
        
        /// <summary>
        /// Works out three separate flags that can all be true together. The window-owner flag
        /// compares the published data's ownerId with the current profile Id and is false without a
        /// controller, parent window or published data. The space-owner flag is false when there is
        /// no space data. The creator flag compares the dynamic session's creatorAccountId with the
        /// same profile Id.
        /// </summary>
        public virtual void CheckVfbUserRoleForWindow(out bool isSelfOwner, out bool isSpaceOwner, out bool isDynamicSessionCreator)
        {
            Debug.Log("[PDSStatusBarWhiteboardView][CheckVfbUserRoleForWindow][Enter]");
            // Check the window ownership
            bool isThisWindowOwnedBySelf = false;
            if (null != barController && null != barController.ParentUiStackObj)
            {
                if (barController.ParentUiStackObj.MyPublishedContentWindowData != null && 
                    barController.ParentUiStackObj.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    isThisWindowOwnedBySelf = true;
                }
            }

            bool isCurrentUserSpaceOwner = false;
            if (null != VRMeetingDataManager.instance.SessionData.CurrentVfbSpaceData)
            {
                if (VRMeetingDataManager.instance.SessionData.CurrentVfbSpaceData.space.is_owner)
                {
                    isCurrentUserSpaceOwner = true;
                }
            }
            
            // Check is current user the dynamic session owner
            bool isCurrentUserDynamicSessionCreator = false;
            if (VRMeetingDataManager.instance.SessionData.CurrentVfbDynamicSessionData != null)
            {
                if (VRMeetingDataManager.instance.SessionData.CurrentVfbDynamicSessionData.creatorAccountId ==
                    VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    isCurrentUserDynamicSessionCreator = true;
                }
            }
            
            isSelfOwner = isThisWindowOwnedBySelf;
            isSpaceOwner = isCurrentUserSpaceOwner;
            isDynamicSessionCreator = isCurrentUserDynamicSessionCreator;
            Debug.Log("[PDSStatusBarWhiteboardView][CheckVfbUserRoleForWindow][Leave] isSelfOwner : " + isSelfOwner + 
                      ", isSpaceOwner : " + isSpaceOwner + ", isDynamicSessionCreator : " + isDynamicSessionCreator);
        }

        #endregion
    }
}
