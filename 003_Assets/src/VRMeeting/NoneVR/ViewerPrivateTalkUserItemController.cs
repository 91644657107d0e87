/*
 * Drives one user row in the viewer-mode private-talk list. SetUserInfo caches the user's id,
 * name, time and index values and role flags, then pushes them to the row view and its action
 * menu. Talk and pin clicks from the action menu come back here: a talk click goes to
 * talkButtonClickCb, and a pin click is raised as a ViewerModeUserPinEvent. Update runs two
 * timers. The hover timer opens the action menu after the pointer has stayed on the row for
 * ACTION_MENU_HOVER_TIMER seconds, and the speaking timer keeps the speaking indicator on for
 * DELAY_NOTIFY_TIME seconds after a stop event. Voice-chat events are subscribed only while the
 * component is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VRMeeting.Menu;
using VRMeeting.Users;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.VoiceChat;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NoneVR
{
    public class ViewerPrivateTalkUserItemController : MenuController
    {
        private string userId = "";
        private string userName = "";
        private float baseUpdateTime = 0;
        /// <summary>
        /// Zero means not pinned; SetUserInfo shows the pin icon only for a non-zero value.
        /// </summary>
        private float lastPinnedTime = 0;
        private int spawnIndex = 0;
        private bool isPresenter = false;
        private bool isModelOwner = false;
        /// <summary>
        /// Seconds the speaking indicator stays on after a stop event for this user.
        /// </summary>
        private readonly float DELAY_NOTIFY_TIME = 1f;
        /// <summary>
        /// Seconds left before the speaking indicator is cleared; zero means no clear is pending.
        /// </summary>
        private float delayNotifySpeakingEndTimer = 0f;
        public Action<string> talkButtonClickCb = null;

        // auto hide relative
        private const float ACTION_MENU_HOVER_TIMER = 0.5f;
        /// <summary>
        /// Seconds the pointer must still stay on the row before the action menu opens. The menu
        /// shows only once this reaches zero while isItemHovering is true.
        /// </summary>
        private float itemHoveringTimer = ACTION_MENU_HOVER_TIMER;
        public bool isItemHovering = false;
        [SerializeField]private EventTrigger eventTriggerRegion;
        [SerializeField]private ViewerUserActionMenuController actionMenuController;
        /// <summary>
        /// Assigned by SetTargetScrollRect. Until then HandleUiAutoHideLogic returns early, so the
        /// hover timer never counts down and hovering never opens the action menu.
        /// </summary>
        private ScrollRect parentScrollRect;
        private ViewerPrivateTalkUserItemView menuView;

        public string UserId { get => userId; }
        public string UserName { get => userName; }
        public float BaseUpdateTime { get => baseUpdateTime; }
        public float LastPinnedTime { get => lastPinnedTime; }
        public int SpawnIndex { get => spawnIndex; }
        public bool IsPresenter { get => isPresenter; }
        public bool IsModelOwner { get => isModelOwner; }

        protected override void SetMenuView(VRMeeting.Menu.MenuView view)
        {
            menuView = view as ViewerPrivateTalkUserItemView;
            
            // 初始化 action menu 彼此的連動
            if (actionMenuController != null)
            {
                actionMenuController.privateTalkButtonClickCb = this.OnPrivateTalkButtonClick;
                // Pin clicks come back through OnPinButtonClick, which hides the menu and raises
                // the pin event.
                actionMenuController.pinButtonClickCb = this.OnPinButtonClick;
            }
            
            // 初始化 auto hide 值
            isItemHovering = false;
            // Starting the timer at its full value keeps the menu hidden until a new hover has
            // lasted the whole delay.
            itemHoveringTimer = ACTION_MENU_HOVER_TIMER;
			UpdateProfileActionMenuVisible();
            delayNotifySpeakingEndTimer = 0f;
        }
        
        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            OnLanguageChange();
            
            // 監聽事件
            CommonComponent.EventBus.StartListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            CommonComponent.EventBus.StartListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
        }

        private void OnDisable()
        {
            // 事件解綁
            CommonComponent.EventBus.StopListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
			CommonComponent.EventBus.StopListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);

            // 重設 auto hide 值
            isItemHovering = false;
            itemHoveringTimer = ACTION_MENU_HOVER_TIMER;
			UpdateProfileActionMenuVisible();
            
            if (menuView != null)
            {
                // Clears the hint so it does not stay visible if the row is disabled while the
                // talk button is hovered.
                menuView.SetPrivateTalkButtonHintTextVisible(false);
            }
        }
        
        public void SetUserInfo(string userId, string userName, float baseUpdateTime, float lastPinnedTime, int spawnIndex, bool isPresenter, bool isModelOwner, Material sanpshotMat)
        {
            this.userId = userId;
            this.userName = userName;
            this.baseUpdateTime = baseUpdateTime;
            this.lastPinnedTime = lastPinnedTime;
            this.spawnIndex = spawnIndex;
            this.isPresenter = isPresenter;
            this.isModelOwner = isModelOwner;

            // The fields above are stored even without a view; only the UI and action-menu updates
            // are skipped, and an error is logged.
            if (menuView != null)
            {
                // 更新 UI
                menuView.SetUserName(userName);
                menuView.SetSnapshotMaterial(sanpshotMat);
                // Example: lastPinnedTime 0 hides the pin icon, and any other value shows it.
                menuView.SetPinIconVisible(LastPinnedTime != 0);
                menuView.SetPresenterIconVisible(IsPresenter);
                menuView.SetModelOwnerVisible(IsModelOwner);

                // 更新 ActionMenu
                if (actionMenuController != null)
                {
                    actionMenuController.SetUserInfo(userId, userName, sanpshotMat);
                }
            }
            else
            {
                Debug.LogError("[ViewerPrivateTalkUserItemController::SetUserInfo] Unexpected case.");
            }
        }

        /// <summary>
        /// Unlike SetUserInfo, these two setters do not check menuView, so a matching view must
        /// already be assigned through SetMenuView.
        /// </summary>
        public void SetPresenter(bool value)
        {
            isPresenter = value;
            menuView.SetPresenterIconVisible(value);
        }

        public void SetModelOwner(bool value)
        {
            isModelOwner = value;
            menuView.SetModelOwnerVisible(isModelOwner);
        }
        
        /// <summary>
        /// Forwards the talk click without hiding the action menu, unlike the private overload that
        /// takes a user id.
        /// </summary>
        public void OnPrivateTalkButtonClick()
        {
            talkButtonClickCb?.Invoke(userId);
        }

		public void OnPrivateTalkButtonHoverEnter()
        {
            if (menuView != null)
			{
				menuView.SetPrivateTalkButtonHintTextVisible(true);
			}
        }

		public void OnPrivateTalkButtonHoverExit()
        {
            if (menuView != null)
			{
				menuView.SetPrivateTalkButtonHintTextVisible(false);
			}
        }
		
		/// <summary>
		/// Opens the user action menu through the event bus, passing the id, the name and the
		/// view's current snapshot material.
		/// </summary>
		public void OnPointerClick()
        {
            if (menuView != null)
            {
                CommonComponent.EventBus.TriggerEvent(new ViewerModeOpenUserActionMenuEvent(userId, UserName, menuView.GetProfileSnapshotMaterial()));
            }
        }

        /// <summary>
        /// Each enter restarts the timer, so the menu needs ACTION_MENU_HOVER_TIMER seconds of
        /// continuous hovering. Example: after entering at t=0, HandleUiAutoHideLogic opens the
        /// menu on the first frame at or after t=0.5.
        /// </summary>
        public void OnPointerEnter()
        {
			if (menuView != null)
			{
				isItemHovering = true;
				itemHoveringTimer = ACTION_MENU_HOVER_TIMER;
				UpdateProfileActionMenuVisible();
			}
        }
		
		/// <summary>
		/// Hides the menu at once. The timer keeps counting, but when it reaches zero it only hides
		/// the menu again, because isItemHovering is now false.
		/// </summary>
		public void OnPointerExit()
        {
			if (menuView != null)
			{
				isItemHovering = false;
				UpdateProfileActionMenuVisible();
			}
        }
        
        private void OnPrivateTalkButtonClick(string userId)
        {
            Debug.Log("[ViewerPrivateTalkUserItemController::OnPrivateTalkButtonClick] userId:" + userId);

            // The menu is hidden before the callback runs, so whatever the callback opens is not
            // covered by it.
            isItemHovering = false;
            UpdateProfileActionMenuVisible();

            talkButtonClickCb?.Invoke(userId);
        }
        
        private void OnPinButtonClick(string userId, bool isPinned)
        {
            Debug.Log("[ViewerPrivateTalkUserItemController::OnPinButtonClick] userId:" + userId);

            isItemHovering = false;
            UpdateProfileActionMenuVisible();

            // Pinning is not applied here; the event carries the user id and the new pinned state
            // to whoever handles the ordering.
            CommonComponent.EventBus.TriggerEvent(new ViewerModeUserPinEvent(userId, isPinned));
        }

        private void UpdateProfileActionMenuVisible()
        {
            if (menuView == null || actionMenuController == null)
            {
                return;
            }

            // Every case other than "hovering and the delay has run out" hides the menu. The
            // second SetUiVisible argument is always false here.
            if (isItemHovering && itemHoveringTimer <= 0f)
            {
                actionMenuController.SetUiVisible(true, false);
            }
            else
            {
                actionMenuController.SetUiVisible(false, false);
            }
        }

        private void OnOtherPlayerStartedSpeaking(VoiceChatOtherPlayerStartedSpeakingEvent theEvent)
        {
            if (theEvent.playerId == userId)
            {
                // Clearing the timer cancels a pending hide. A pause shorter than
                // DELAY_NOTIFY_TIME therefore keeps the indicator on without flicker.
                delayNotifySpeakingEndTimer = 0;
                menuView.SetSpeaking(true);
            }
        }

        private void OnOtherPlayerStoppedSpeaking(VoiceChatOtherPlayerStoppedSpeakingEvent theEvent)
        {
            if (theEvent.playerId == userId)
            {
                // Does not hide the indicator here. Example: if a stop arrives at t=2.0 and no
                // start follows, HandleSpeakingWaveVisible turns it off on the first frame at or
                // after t=3.0.
                delayNotifySpeakingEndTimer = DELAY_NOTIFY_TIME;
            }
        }
        
        public void OnLanguageChange()
        {
            if (menuView != null)
            {
                menuView.OnLanguageChange();
            }
        }
        
        /// <summary>
        /// An EventTrigger on the row takes drag and scroll events that would otherwise reach the
        /// parent ScrollRect, so each one is forwarded to keep the list scrollable over rows. Each
        /// call appends five new entries without removing old ones, so calling it twice forwards
        /// every event twice.
        /// </summary>
        public void SetTargetScrollRect(ScrollRect targetScrollRect)
        {
            if (eventTriggerRegion == null || targetScrollRect == null)
            {
                return;
            }

            parentScrollRect = targetScrollRect;

            EventTrigger.Entry beginDragEvent = new EventTrigger.Entry();
            EventTrigger.Entry dragEvent = new EventTrigger.Entry();
            EventTrigger.Entry endDragEvent = new EventTrigger.Entry();
            EventTrigger.Entry initPotentialDragEvent = new EventTrigger.Entry();
            EventTrigger.Entry scrollEvent = new EventTrigger.Entry();

            beginDragEvent.eventID = EventTriggerType.BeginDrag;
			beginDragEvent.callback.AddListener((data) => { targetScrollRect.OnBeginDrag((PointerEventData)data); });
            eventTriggerRegion.triggers.Add(beginDragEvent);

            dragEvent.eventID = EventTriggerType.Drag;
			dragEvent.callback.AddListener((data) => { targetScrollRect.OnDrag((PointerEventData)data); });
            eventTriggerRegion.triggers.Add(dragEvent);

            endDragEvent.eventID = EventTriggerType.EndDrag;
			endDragEvent.callback.AddListener((data) => { targetScrollRect.OnEndDrag((PointerEventData)data); });
            eventTriggerRegion.triggers.Add(endDragEvent);

            initPotentialDragEvent.eventID = EventTriggerType.InitializePotentialDrag;
			initPotentialDragEvent.callback.AddListener((data) => { targetScrollRect.OnInitializePotentialDrag((PointerEventData)data); });
            eventTriggerRegion.triggers.Add(initPotentialDragEvent);

            scrollEvent.eventID = EventTriggerType.Scroll;
			scrollEvent.callback.AddListener((data) => { targetScrollRect.OnScroll((PointerEventData)data); });
            eventTriggerRegion.triggers.Add(scrollEvent);
        }

        private void HandleUiAutoHideLogic()
        {
            if (eventTriggerRegion == null || parentScrollRect == null || actionMenuController == null)
            {
                return;
            }

            if (itemHoveringTimer > 0)
            {
                itemHoveringTimer -= Time.deltaTime;
				// The visibility refresh runs once, on the frame the timer crosses zero, not on
				// every frame.
				if (itemHoveringTimer <= 0f)
				{
					UpdateProfileActionMenuVisible();
				}
            }
        }

        private void HandleSpeakingWaveVisible()
        {
            if (delayNotifySpeakingEndTimer > 0)
            {
                delayNotifySpeakingEndTimer -= Time.deltaTime;
                if (delayNotifySpeakingEndTimer <= 0)
                {
                    // Clamped to zero so a negative remainder does not count as a pending clear.
                    delayNotifySpeakingEndTimer = 0;
                    menuView.SetSpeaking(false);
                }
            }
        }
        
        /// <summary>
        /// Both timers advance only while the component is enabled, because Update is not called
        /// otherwise.
        /// </summary>
        private void Update()
        {
			HandleUiAutoHideLogic();
            HandleSpeakingWaveVisible();
        }
        

    }
}
