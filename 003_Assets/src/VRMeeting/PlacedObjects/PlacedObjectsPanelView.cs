/*
 * Drives a panel that lists placed objects in a public and a private section, previews whichever
 * object is focused, and exposes its button clicks and unit focus as observables for outside code
 * to subscribe to. Outside code pushes data in through UpdateList, focusedPlacedObjectInfo,
 * InitialOwnerState and SetDialogInfoAndState. Reactive bindings set up in Start then redraw the
 * preview and show or hide the remove, remove-all and transform buttons. Space-owner and co-owner
 * flags are shared reactive state combined into one owner flag. Co-owner changes also arrive from
 * event-bus events. List rows come from a pool that grows by cloning its first unit and never
 * shrinks.
 */
using CommonComponent;
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer.HostControl;
using VRMeeting.Events.PDS;
using VRMeeting.ObjectThumbnail;
using VRMeeting.ObjectThumbnail.MessageReceiver;
using VRMeeting.ObjectThumbnail.MessageSender;
using Unit = UniRx.Unit;

namespace VRMeeting.PlacedObjects
{
    public class PlacedObjectsPanelView : MonoBehaviour
    {
        #region UI References

        /// <summary>
        /// Indexed by casting a PlacedObjectType to int, so entries must follow the enum's value
        /// order and cover every type that can reach the list or preview.
        /// </summary>
        [Header("Icon refs")] [SerializeField] private Sprite[] icons;

        /// <summary>
        /// Shown when there is at least one object; SwitchDashboardView keeps it and noResultFlag
        /// mutually exclusive.
        /// </summary>
        [Header("General")] [SerializeField] private GameObject bodyContainer;
        [SerializeField] private GameObject noResultFlag;
        [SerializeField] private IVRButton backBtn;
        /// <summary>
        /// Exactly one of the two close buttons is active, chosen once in
        /// DetermineCloseButtonByPlatform; both feed onCloseBtnClickedAsObservable.
        /// </summary>
        [SerializeField] private IVRButton closeBtnForStandalone;
        [SerializeField] private IVRButton closeBtnForMobile;

        [Header("Dialog")] [SerializeField] private GameObject dialogPanel;
        [SerializeField] private TextMeshProUGUI dialogTitle;
        [SerializeField] private TextMeshProUGUI dialogMessage;
        [SerializeField] private TextMeshProUGUI dialogPostiveBtnText;
        [SerializeField] private TextMeshProUGUI dialogNegativeBtnText;
        [SerializeField] private IVRButton dialogPostiveBtn;
        [SerializeField] private IVRButton dialogNegativeBtn;

        [Header("Left Part")] [SerializeField] private GameObject panelListGroup_Public;
        [SerializeField] private TextMeshProUGUI panelListGroupTitleText_Public;
        [SerializeField] private IVRButton removeAllBtn_Public;
        /// <summary>
        /// Pool of list rows for the public section; the first element is the template cloned when
        /// more rows are needed, so the serialized list must never be empty.
        /// </summary>
        [SerializeField] private List<PlacedObjectsPanelListUnit> placedObjectPanelListUnits_Public;

        [Space] [SerializeField] private GameObject panelListGroup_Private;
        [SerializeField] private TextMeshProUGUI panelListGroupTitleText_Private;
        [SerializeField] private IVRButton removeAllBtn_Private;
        /// <summary>
        /// Same pool arrangement as the public list, for the private section.
        /// </summary>
        [SerializeField] private List<PlacedObjectsPanelListUnit> placedObjectPanelListUnits_Private;

        [Header("Right Part")] [SerializeField]
        private Image previewThumbnail;

        [SerializeField] private Image previewIcon;
        [SerializeField] private GameObject polygonStreamingIndicator;
        [SerializeField] private GameObject panorama360ImageIndicator;
        [SerializeField] private GameObject panorama360VideoIndicator;
        [SerializeField] private TextMeshProUGUI previewObjectNameText;
        [SerializeField] private TextMeshProUGUI previewOwnerNameText;
        [SerializeField] private TextMeshProUGUI previewSharedTimeText;
        [SerializeField] private TextMeshProUGUI previewObjectTypeLabelText;
        [SerializeField] private GameObject previewObjectRamGo;
        [SerializeField] private TextMeshProUGUI previewObjectRamText;
        [SerializeField] private GameObject previewObjectFileSizeGo;
        [SerializeField] private TextMeshProUGUI previewObjectFileSizeText;
        [SerializeField] private IVRButton removePreviewingObjectBtn;
        [SerializeField] private IVRButton modelTransformBtn;

        [Header("Localization")]
        [SerializeField] private TextMeshProUGUI panelTitleLabel;
        [SerializeField] private TextMeshProUGUI previewLabel_Owner;
        [SerializeField] private TextMeshProUGUI previewLabel_PlacedTime;
        [SerializeField] private TextMeshProUGUI previewLabel_Type;
        [SerializeField] private TextMeshProUGUI statusLabel_NoSharedObjects;
        [SerializeField] private TextMeshProUGUI previewLabel_FileSize;

        [Header("Performance Info")]
        [SerializeField] private IVRButton switchShowingPerfInfoOnBtn;
        [SerializeField] private IVRButton switchShowingPerfInfoOffBtn;
        [SerializeField] private TextMeshProUGUI openPerfInfoDialogueBtnText;

        [Header("Display Group Info")]
        [SerializeField] private GameObject visibleGroupValueRootObj;
        [SerializeField] private TextMeshProUGUI visibleGroupValueText;
        [SerializeField] private GameObject visibleGroupDropDownRootObj;
        [SerializeField] private VisibleGroupDropDownList visibleGroupDropDownList;
        [SerializeField] private GameObject objectGroupDropDownRootObj;
        [SerializeField] private ObjectDisplayGroupDropDownList objectGroupDropDown;

        /// <summary>
        /// Dropdown item index used when the room's display group string is exactly "None".
        /// </summary>
        private const int noneGroupItemIndex = 10;
        private int currentSelectedVisibleGroupIndex;
        /// <summary>
        /// Last counts passed to SetGroupTitleTexts, kept so a language change can reformat the
        /// section titles without new data.
        /// </summary>
        private int publicInfosCountCache;
        private int privatedInfosCountCache;

        #endregion

        #region Observables / ReactiveProperty / Subject

        /// <summary>
        /// Emits the row that reported focus; each pooled row's onFocused callback is wired to it
        /// by InitListUnitFocusedAction.
        /// </summary>
        private Subject<PlacedObjectsPanelListUnit> onPlacedObjectPanelListUnitFocused =
            new Subject<PlacedObjectsPanelListUnit>();

        internal IObservable<PlacedObjectsPanelListUnit> onPlacedObjectPanelListUnitFocusedAsObservable =>
            onPlacedObjectPanelListUnitFocused;

        /// <summary>
        /// Each access of these button properties builds a fresh observable over the button's
        /// pressed-up event, so every subscriber gets its own subscription.
        /// </summary>
        internal IObservable<Unit> onBackBtnClickedAsObservable => ObserveBtnClicked(backBtn);

        internal IObservable<Unit> onCloseBtnClickedAsObservable => Observable.Merge(
            ObserveBtnClicked(closeBtnForStandalone),
            ObserveBtnClicked(closeBtnForMobile));

        internal IObservable<Unit> onPublicRemoveAllBtnClickedAsObservable => ObserveBtnClicked(removeAllBtn_Public);
        internal IObservable<Unit> onPrivateRemoveAllBtnClickedAsObservable => ObserveBtnClicked(removeAllBtn_Private);
        internal IObservable<Unit> onRemovePreviewingObjectBtnClickedAsObservable => ObserveBtnClicked(removePreviewingObjectBtn);

        internal IObservable<Unit> onDialogPostiveBtnClickedAsObservable => ObserveBtnClicked(dialogPostiveBtn);
        internal IObservable<Unit> onDialogNegativeBtnClickedAsObservable => ObserveBtnClicked(dialogNegativeBtn);
        internal IObservable<Unit> onModelTransformBtnClickedAsObservable => ObserveBtnClicked(modelTransformBtn);

        #region Owner states

        /// <summary>
        /// Set from InitialOwnerState; isCoOwner is also flipped by co-host assign and unassign
        /// events.
        /// </summary>
        private ReactiveProperty<bool> isSpaceOwner = new ReactiveProperty<bool>();
        private ReactiveProperty<bool> isCoOwner = new ReactiveProperty<bool>();

        #endregion Owner states

        /// <summary>
        /// Setting Value redraws the preview and re-evaluates button visibility through the
        /// subscriptions made in Start; null means nothing is focused and gives the blank preview.
        /// </summary>
        internal ReactiveProperty<PlacedObjectInfo> focusedPlacedObjectInfo =
            new ReactiveProperty<PlacedObjectInfo>();

        #endregion

        #region Unity Lifecycle

        private void Start()
        {
            // Ties the subjects and reactive properties to this component's lifetime before
            // anything subscribes to them.
            RegisterDisposables();
            // ReactiveProperty pushes its current value on subscribe, so the preview is drawn once
            // right away, blank while no info is focused.
            BindPreviewInfoReacts();
            StartLocalization();
            DetermineCloseButtonByPlatform();
            StartListenCoOwnerStateChange();
            // Runs after the co-owner listener is in place so event-driven changes to isCoOwner
            // reach the layout bindings.
            ReactiveLayoutWithOwnerStates();

            // Only the template rows are wired here; rows cloned later are wired through the
            // onCreated callback of CheckUnitQuantity.
            InitListUnitFocusedAction(placedObjectPanelListUnits_Public.First());
            InitListUnitFocusedAction(placedObjectPanelListUnits_Private.First());
            visibleGroupDropDownList.SetPlacedObjectsPanelView(this);
            objectGroupDropDown.SetPlacedObjectsPanelView(this);
        }

        void OnEnable()
        {
            // Re-evaluated on every enable so the on/off pair matches the stored FPS-info setting
            // even if it changed while the panel was hidden.
            if (VRMeetingDataManager.instance.IsShowingFpsInfo)
            {
                switchShowingPerfInfoOnBtn.gameObject.SetActive(true);
                switchShowingPerfInfoOffBtn.gameObject.SetActive(false);
            }
            else
            {
                switchShowingPerfInfoOnBtn.gameObject.SetActive(false);
                switchShowingPerfInfoOffBtn.gameObject.SetActive(true);
            }
        }
        #endregion Unity Lifecycle

        private void RegisterDisposables()
        {
            // AddTo disposes these when this component's GameObject is destroyed, completing any
            // outside subscriptions to them.
            onPlacedObjectPanelListUnitFocused.AddTo(this);
            isSpaceOwner.AddTo(this);
            isCoOwner.AddTo(this);
            focusedPlacedObjectInfo.AddTo(this);
        }

        private void BindPreviewInfoReacts()
        {
            // Any change of the focused info refreshes both the text fields and the thumbnail and
            // indicators together.
            focusedPlacedObjectInfo.Subscribe(info =>
            {
                UpdatePreviewInfo(info);
                RefreshPreviewThumbnailAndIndicator(info);
            });
        }

        private void StartLocalization()
        {
            // Fills the texts once immediately; the subscription below only reacts to later
            // language changes.
            UpdateLocalizedTexts();

            // Add listener to update localized texts when language changes
            Observable.FromEvent<Callback<PDSSettingsChangedEvent>, PDSSettingsChangedEvent>(
                    h => new Callback<PDSSettingsChangedEvent>(h),
                    EventBus.StartListeningEvent<PDSSettingsChangedEvent>,
                    EventBus.StopListeningEvent<PDSSettingsChangedEvent>)
                .Where(x => x.settingItemId == SettingsItemId.Language)
                .Subscribe(_ =>
                {
                    // Update the texts when language change
                    UpdateLocalizedTexts();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Mobile plus non-VR shows the mobile close button; every other combination, e.g. mobile
        /// in VR or desktop in non-VR, shows the standalone one.
        /// </summary>
        private void DetermineCloseButtonByPlatform()
        {
            var isNonVRMode = VRSystem.instance.IsNonVRMode;
            var isMobilePlatform = Application.isMobilePlatform;

            // Written as the negation of the mobile condition so the two buttons are never both on
            // or both off.
            closeBtnForStandalone.gameObject.SetActive(!isMobilePlatform || !isNonVRMode);
            closeBtnForMobile.gameObject.SetActive(isMobilePlatform && isNonVRMode);
        }

        /// <summary>
        /// Pushing these values fires the combined owner bindings, so button visibility updates
        /// without other calls.
        /// </summary>
        internal void InitialOwnerState(bool isSpaceOwner, bool isCoOwner)
        {
            this.isSpaceOwner.Value = isSpaceOwner;
            this.isCoOwner.Value = isCoOwner;
        }

        private void StartListenCoOwnerStateChange()
        {
            // FromEvent registers the handler on the event bus when subscribed and unregisters it
            // when the subscription is disposed with this component.
            var coHostAssignedObservable = Observable.FromEvent<Callback<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>, VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(
                h => new Callback<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>(h),
                EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>,
                EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeAssignedCoHostEvent>);
            var coHostUnAssignedObservable = Observable.FromEvent<Callback<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>, VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(
                h => new Callback<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>(h),
                EventBus.StartListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>,
                EventBus.StopListeningEvent<VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent>);

            coHostAssignedObservable
                .Subscribe(_ =>
                {
                    // Co-owner status from these events feeds the same combined owner flag as
                    // InitialOwnerState.
                    isCoOwner.Value = true;
                })
                .AddTo(this);

            coHostUnAssignedObservable
                .Subscribe(_ =>
                {
                    isCoOwner.Value = false;
                })
                .AddTo(this);
        }

        private void ReactiveLayoutWithOwnerStates()
        {
            // Owner here means space owner or co-owner; both inputs are ReactiveProperties, so
            // this emits as soon as it is subscribed.
            var isOwnerObservable = Observable.CombineLatest(
                isSpaceOwner,
                isCoOwner,
                (isSpaceOwner, isCoOwner) => isSpaceOwner || isCoOwner);

            // Removing the previewed object is allowed for its own owner or any owner-level user,
            // and never when nothing is focused.
            var isRemoveAvailableObservable = Observable.CombineLatest(
                focusedPlacedObjectInfo,
                isOwnerObservable,
                (info, isOwner) => info != null && (info.isMine || isOwner));

            // Only owner-level users see the public remove-all button; the private one is not
            // toggled here.
            isOwnerObservable.Subscribe(SetPublicRemoveAllButtonActive);
            isRemoveAvailableObservable.Subscribe(removePreviewingObjectBtn.gameObject.SetActive);

            var isNonVRMode = VRSystem.instance.IsNonVRMode;
            var isMobilePlatform = Application.isMobilePlatform;
            // On mobile in non-VR mode the transform button stays hidden and the binding below is
            // never created, so focus changes cannot show it again.
            if (isNonVRMode && isMobilePlatform)
            {
                modelTransformBtn.gameObject.SetActive(false);
                return;
            }

            // Null info yields a null type, which is not SharedModel, so the button hides when
            // nothing is focused; otherwise shared models show it for their owner or owner-level
            // users.
            var focusedModelInfo = Observable.CombineLatest(
                focusedPlacedObjectInfo,
                isOwnerObservable,
                (info, isOwner) => (info?.type == VRMeeting.PlacedObjects.PlacedObjectType.SharedModel && (info.isMine || isOwner)));
            focusedModelInfo.Subscribe(modelTransformBtn.gameObject.SetActive);
        }

        /// <summary>
        /// Only a space owner, not a co-owner, gets the editable dropdown; everyone else sees the
        /// plain group text.
        /// </summary>
        public void UpdateVisibleGroupDropDownList()
        {
            bool isShowDropDown = isSpaceOwner.Value;
            Debug.Log($"[PlacedObjectsPandlView::UpdateVisibleGroupDropDownList] isShowDropDown: {isShowDropDown} \n" +
                          $"     isSpaceOwner: {isSpaceOwner.Value}");
            visibleGroupValueRootObj.SetActive(!isShowDropDown);
            visibleGroupDropDownRootObj.SetActive(isShowDropDown);

            string displayGroupStr = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup;
            Debug.Log($"[PlacedObjectsPandlView::UpdateVisibleGroupDropDownList] Active display group in this room: {(string.IsNullOrEmpty(displayGroupStr) ? "NULL" : displayGroupStr)}");
            // An empty or missing room display group is treated as "All", which maps to dropdown
            // item 0.
            if (string.IsNullOrEmpty(displayGroupStr))
            {
                displayGroupStr = "All";
            }

            visibleGroupValueText.text = displayGroupStr;

            if (displayGroupStr == "All")
            {
                visibleGroupDropDownList.SilentlySwitchToAnGroupItem(0);
                return;
            }

            if (displayGroupStr == "None")
            {
                // "None" is not parsed as a group list; it jumps straight to the fixed
                // noneGroupItemIndex entry.
                visibleGroupDropDownList.SilentlySwitchToAnGroupItem(noneGroupItemIndex);
                return;
            }

            // Any other string is parsed into groups, and each group's enum value is passed in
            // turn as an item index without raising selection callbacks.
            foreach (var pair in DisplayGroupUtil.GetDisplayGroupDataFromString(displayGroupStr))
            {
                VisibleGroup group = pair.Key;
                visibleGroupDropDownList.SilentlySwitchToAnGroupItem((int)group);
            }
        }

        /// <summary>
        /// Visibility is decided from focusedPlacedObjectInfo.Value, while the selected item comes
        /// from the info argument, so callers should pass the focused info to keep them in step.
        /// </summary>
        public void UpdateObjectGroupDropDownList(PlacedObjectInfo info)
        {
            // The dropdown is only showed when publish always.
            bool isShowDropDown =
                focusedPlacedObjectInfo != null && focusedPlacedObjectInfo.Value != null &&
                (focusedPlacedObjectInfo.Value.type == PlacedObjectType.Video ||
                 focusedPlacedObjectInfo.Value.type == PlacedObjectType.Whiteboard ||
                 focusedPlacedObjectInfo.Value.type == PlacedObjectType.Image ||
                 focusedPlacedObjectInfo.Value.type == PlacedObjectType.SharedModel ||
                 focusedPlacedObjectInfo.Value.type == PlacedObjectType.SharedScreen ||
                 focusedPlacedObjectInfo.Value.type == default(PlacedObjectType) ||
                 focusedPlacedObjectInfo.Value.type == PlacedObjectType.WebBrowser) &&
                isSpaceOwner.Value && focusedPlacedObjectInfo.Value.isPublic;
            // The dropdown additionally requires ForceBETAFeatureConfig, so with that off it stays
            // hidden even when the other conditions hold.
            Debug.Log($"[PlacedObjectsPandlView::UpdateObjectGroupDropDownList] isShowDropDown: {isShowDropDown} \n" +
                          $"     isSpaceOwner: {isSpaceOwner.Value}");
            objectGroupDropDownRootObj.SetActive(isShowDropDown &&
                                                 PDSSettingsUtils.ForceBETAFeatureConfig);
            if (info != null)
            {
                // Empty display group on the object falls back to "All" before parsing.
                string displayGroupStr = string.IsNullOrEmpty(info.displayGroup) ? "All" : info.displayGroup;
                try
                {
                    // Enum.Parse throws on a name that is not a VisibleGroup member; the catch
                    // logs it and resets the dropdown to item 0.
                    VisibleGroup group = (VisibleGroup)Enum.Parse(typeof(VisibleGroup), displayGroupStr);
                    objectGroupDropDown.SilentlySwitchToAnGroupItem((int)group);
                }
                catch (Exception e)
                {
                    Debug.LogError($"[PlacedObjectsPanelView::UpdateObjectGroupDropDownList] Error parsing display group: {displayGroupStr}. Exception: {e}");
                    objectGroupDropDown.SilentlySwitchToAnGroupItem(0);
                }
            }
        }

        private void UpdateLocalizedTexts()
        {
            // Each optional label is null-checked so a prefab without that label still localizes
            // the rest.
            if (panelTitleLabel != null)
                panelTitleLabel.text = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_Label_PlacedObjects");
            if (previewLabel_Owner != null)
                previewLabel_Owner.text = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_Label_Owner");
            if (previewLabel_PlacedTime != null)
                previewLabel_PlacedTime.text = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_Label_PlacedTime");
            if (previewLabel_Type != null)
                previewLabel_Type.text = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_Label_Type");
            if (statusLabel_NoSharedObjects != null)
                statusLabel_NoSharedObjects.text = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_Label_NoSharedObjects");
            if (null != openPerfInfoDialogueBtnText)
            {
                openPerfInfoDialogueBtnText.text = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_Button_OpenFpsDialogue");
            }
            if (null != previewLabel_FileSize)
            {
                previewLabel_FileSize.text = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_Label_FileSize");
            }

            // Section titles are rebuilt from the cached counts so they change language without
            // waiting for a new UpdateList.
            UpdateLocalizedGroupTitles();

            // Walks both row pools but only refreshes rows active in the hierarchy; inactive
            // pooled rows are skipped.
            var combineObsList = Observable.Merge(placedObjectPanelListUnits_Public.ToObservable(), placedObjectPanelListUnits_Private.ToObservable());
            combineObsList
                .Where(x => x.gameObject.activeInHierarchy)
                .Subscribe((x) =>
                {
                    x.UpdateLocalizeOwnerNameText();
                });
        }

        /// <summary>
        /// Both sections are laid out before the titles are set, and the titles take the raw
        /// counts, including zero.
        /// </summary>
        internal void UpdateList(List<PlacedObjectInfo> publicInfos, List<PlacedObjectInfo> privateInfos)
        {
            print($"[PlacedObjectsPanelView][UpdateList]");
            UpdateGroupedList(publicInfos, panelListGroup_Public, placedObjectPanelListUnits_Public);
            UpdateGroupedList(privateInfos, panelListGroup_Private, placedObjectPanelListUnits_Private);
            SetGroupTitleTexts(publicInfos.Count, privateInfos.Count);
        }

        private void UpdateGroupedList(List<PlacedObjectInfo> infos, GameObject groupObject, List<PlacedObjectsPanelListUnit> cachedUnits)
        {
            // Works on a copy of the caller's list, so the indexing below does not depend on the
            // caller's list afterward.
            var infosList =
                new List<PlacedObjectInfo>(infos);
            // An empty section hides its whole group and skips layout; the pooled rows keep their
            // previous contents and active state under the hidden group.
            if (infosList.Count == 0)
            {
                groupObject.SetActive(false);
                return;
            }
            else
            {
                groupObject.SetActive(true);
            }
            LayoutGroupedUnits(infosList, cachedUnits);
        }

        private void LayoutGroupedUnits(List<PlacedObjectInfo> infosList, List<PlacedObjectsPanelListUnit> cachedUnits)
        {
            // The template row's parent is the container new clones go into and whose layout gets
            // rebuilt.
            RectTransform placedObjectPanelListUnitsParent =
                (RectTransform)cachedUnits.First().transform.parent;

            CheckUnitQuantity(placedObjectPanelListUnitsParent, infosList.Count, cachedUnits, InitListUnitFocusedAction);

            Observable.Range(0, infosList.Count).Subscribe((int idx) =>
            {
                var info = infosList[idx];
                // Row icons use the same enum-to-index lookup as the preview icon.
                Sprite icon = icons[(int)(info.type)];
                // The pool now has at least as many rows as infos, so rows 0 to count-1 are safe
                // to fill; extra rows were deactivated by CheckUnitQuantity.
                cachedUnits[idx].PopulateInfo(infosList[idx], icon);
            });
        }

        private void InitListUnitFocusedAction(PlacedObjectsPanelListUnit unit)
        {
            // Captures this specific row, so the subject reports exactly which row gained focus.
            unit.onFocused = () =>
            {
                onPlacedObjectPanelListUnitFocused.OnNext(unit);
            };
        }

        /// <summary>
        /// Grows the pool by cloning its first element until it reaches targetQuantity, then
        /// activates the first targetQuantity entries and deactivates the rest; entries are never
        /// destroyed.
        /// </summary>
        private void CheckUnitQuantity<T>(RectTransform parent, int targetQuantity, List<T> cachedElements, Action<T> onCreated = null)
where T : Component
        {
            // Compares against the pool size before growth. For example, 3 cached and a target of
            // 5 adds two clones, activates all five and rebuilds the layout; a target of 2 hides
            // the last three and also rebuilds; a target of 3 rebuilds nothing.
            bool shouldForceLayoutRebuild = targetQuantity != cachedElements.Count;

            while (targetQuantity > cachedElements.Count)
            {
                // Clones the first element in its current state; onCreated then gives the clone
                // its own focus callback.
                var newElement = Instantiate(cachedElements.First(), parent);
                cachedElements.Add(newElement);

                onCreated?.Invoke(newElement);
            }

            for (int idx = 0; idx < cachedElements.Count; idx++)
            {
                bool isActive = idx < targetQuantity;
                cachedElements[idx].gameObject.SetActive(isActive);
            }

            if (shouldForceLayoutRebuild)
            {
                // Forces the layout group to recompute now so sizes are right in the same frame
                // that rows were added or hidden.
                LayoutRebuilder.ForceRebuildLayoutImmediate(parent);
            }
        }

        private IObservable<Unit> ObserveBtnClicked(IVRButton b) => b.OnPressedUpEvent.AsObservable();

        /// <summary>
        /// Toggles between the list body and the "no shared objects" flag; the two are always
        /// opposite.
        /// </summary>
        internal void SwitchDashboardView(bool isAnyInfosExisted)
        {
            bodyContainer.SetActive(isAnyInfosExisted);
            noResultFlag.SetActive(!isAnyInfosExisted);
        }

        private void SetGroupTitleTexts(int publicInfosCount, int privateInfosCount)
        {
            publicInfosCountCache = publicInfosCount;
            privatedInfosCountCache = privateInfosCount;
            UpdateLocalizedGroupTitles();
        }

        /// <summary>
        /// Localized titles are format strings whose {0} receives the cached section count, e.g. a
        /// count of 3 fills the public title's placeholder with 3.
        /// </summary>
        private void UpdateLocalizedGroupTitles()
        {
            string publicTitle = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_SectionTitle_AllPublicObjects");
            string privateTitle = LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_SectionTitle_MyPrivateObjects");
            panelListGroupTitleText_Public.text = String.Format(publicTitle, publicInfosCountCache);
            panelListGroupTitleText_Private.text = string.Format(privateTitle, privatedInfosCountCache);
        }

        private void SetPublicRemoveAllButtonActive(bool isOwner)
        {
            removeAllBtn_Public.gameObject.SetActive(isOwner);
        }

        /// <summary>
        /// Null info gives the blank default preview: no icon, empty texts, and the RAM and
        /// file-size rows hidden.
        /// </summary>
        private void UpdatePreviewInfo(PlacedObjectInfo info = null)
        {
            _PlacedObjectInfoSetter(info);

            void _PlacedObjectInfoSetter(PlacedObjectInfo targetInfo = null)
            {
                bool isnotDefaultPreview = targetInfo != null;
                previewIcon.sprite = isnotDefaultPreview ? icons[(int)targetInfo.type] : null;
                previewObjectNameText.text = isnotDefaultPreview ? targetInfo.objectName : null;
                previewOwnerNameText.text = isnotDefaultPreview ? targetInfo.ownerName : null;
                previewSharedTimeText.text = isnotDefaultPreview ? targetInfo.sharedTime : null;
                previewObjectTypeLabelText.text = isnotDefaultPreview ? targetInfo.objectTypeLabelText : null;

                // A negative memUsage hides the RAM row; zero or more is shown with two decimals
                // and an "MB" suffix.
                if (isnotDefaultPreview
                    && targetInfo.memUsage >= 0
                    && null != previewObjectRamText
                    && null != previewObjectRamGo)
                {
                    previewObjectRamGo.SetActive(true);
                    previewObjectRamText.text = ((Double)targetInfo.memUsage).ToString("F2")
                        + "MB";
                }
                else if (null != previewObjectRamGo)
                {
                    previewObjectRamGo.SetActive(false);
                }

                // A file size of zero or less hides the row; otherwise it is scaled by 1024 steps,
                // e.g. 500 gives "500Bytes", 1536 gives "1.50KB", and 3145728 gives "3.00MB".
                if (isnotDefaultPreview && targetInfo.fileSize > 0)
                {
                    if (targetInfo.fileSize < 1024)
                    {
                        previewObjectFileSizeText.text = targetInfo.fileSize.ToString() + "Bytes";
                    }
                    else if (targetInfo.fileSize < 1024 * 1024)
                    {
                        previewObjectFileSizeText.text = ((Double)targetInfo.fileSize / 1024).ToString("F2")
                       + "KB";
                    }
                    else
                    {
                        previewObjectFileSizeText.text = ((Double)targetInfo.fileSize / 1024 / 1024).ToString("F2")
                       + "MB";
                    }
                    previewObjectFileSizeGo.SetActive(true);
                }
                else
                {
                    previewObjectFileSizeGo.SetActive(false);
                }
            }
        }

        internal void RefreshPreviewThumbnailAndIndicator(PlacedObjectInfo info)
        {
            // Only infos that also implement IGameObjectRef and carry a GameObject with an
            // IThumbnailCapturable component can give a thumbnail; any other case leaves the
            // sprite null.
            IThumbnailCapturable capturable = (info as IGameObjectRef)?.gameObject?.GetComponent<IThumbnailCapturable>();

            previewThumbnail.sprite = capturable != null ? capturable.GetThumbnailSprite() : null;
            // The thumbnail image is hidden whenever there is no sprite, including for null info.
            previewThumbnail.gameObject.SetActive(previewThumbnail.sprite != null);

            UpdatePreviewInfoIndicatorState(info);
            void UpdatePreviewInfoIndicatorState(PlacedObjectInfo g)
            {
                // Each type pattern fails for null or for other info types, so every indicator is
                // switched off unless its specific flag is set.
                bool isVideo360 = g is VideoPlacedInfo videoPlacedInfo && videoPlacedInfo.is360;
                panorama360VideoIndicator.SetActive(isVideo360);

                bool isPolygonStreaming = g is SharedModelPlacedInfo sharedModelPlacedInfo && sharedModelPlacedInfo.isPolygonStreaming;
                polygonStreamingIndicator.SetActive(isPolygonStreaming);

                bool isImage360 = g is ImagePlacedInfo imagePlacedInfo && imagePlacedInfo.is360;
                panorama360ImageIndicator.SetActive(isImage360);
            }
        }

        /// <summary>
        /// Returns without changes for null info or when no active row holds an equal info;
        /// otherwise it turns that row's toggle on.
        /// </summary>
        internal void ToggleOnUnitIfFocusedInfoMismatch(PlacedObjectInfo info)
        {
            print($"[PlacedObjectsPanelView][ToggleOnUnitIfFocusedInfoMismatch] info:{info?.ToString()}");
            if (info == null)
                return;

            // Checks activeSelf rather than activeInHierarchy, so a row inside a hidden section
            // can still match; equality is PlacedObjectInfo's Equals.
            var matchedUnit = placedObjectPanelListUnits_Public.Concat(placedObjectPanelListUnits_Private)
                .Where(x => x.gameObject.activeSelf)
                .FirstOrDefault(x => x.GetInfo() != null && x.GetInfo().Equals(info));

            if (matchedUnit != null)
                matchedUnit.SetToggleOn();
        }

        internal void SetDialogInfoAndState(PlacedObjectsPanelDialogPayload payload)
        {
            // A null payload hides the dialog and leaves its previous texts in place.
            if (payload == null)
            {
                dialogPanel.SetActive(false);
                return;
            }

            dialogTitle.text = payload.titleText;
            dialogMessage.text = payload.contentText;
            dialogPostiveBtnText.text = payload.positiveButtonText;
            dialogNegativeBtnText.text = payload.negativeButtonText;
            dialogPanel.SetActive(true);
        }

        /// <summary>
        /// Adds one dropdown item per VisibleGroup value, with the enum name as its label and the
        /// enum's integer as its index, plus the currently selected index field.
        /// </summary>
        public void AddGroupDropDownItem()
        {
            foreach (VisibleGroup type in Enum.GetValues(typeof(VisibleGroup)))
            {
                string valueString = type.ToString();
                visibleGroupDropDownList.AddDropDownItemObject(valueString, (int)type, currentSelectedVisibleGroupIndex);
            }
        }

        /// <summary>
        /// Clears the visible-group dropdown, typically before AddGroupDropDownItem rebuilds it.
        /// </summary>
        public void ClearAllDropDownOptions()
        {
            visibleGroupDropDownList.ClearAllOptions();
        }
    }
}
