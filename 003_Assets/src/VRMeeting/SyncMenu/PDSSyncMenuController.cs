/*
 * Controls the sync menu. It copies its transform into static fields every frame so other code can
 * read the menu's pose. It keeps the view handed to it by SetMenuView and exposes that view's five
 * tool controllers. Host-control lock listening on those controllers starts when the view is set
 * and stops in OnDestroy. Each enable announces menu focus, turns the view toward the headset, may
 * disable the exit button's collider, and listens for tutorial highlight events until disabled.
 */
using CommonComponent;
using CommonComponent.DebugTools;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.SyncMenu;
using VRMeeting.Tutorial;
using VRMeeting.Tutorial.Event;

namespace VRMeeting.SyncMenu
{
    public class PDSSyncMenuController : MenuController
    {
        /// <summary>
        /// Static, so every instance writes the same three fields. The value read is the one from
        /// the instance that updated most recently.
        /// </summary>
        public static Vector3 SyncMenuPosition;
        public static Quaternion SyncMenuRotation;
        public static Vector3 SyncMenuScale;

        // Sound played when the sync menu opens and closes.
        public bool useAudio = false;
        public AudioUiController.ButtonAudioType audioType;

        private PDSSyncMenuView syncMenuView;

        /// <summary>
        /// True when the data manager, its session data or the current file room data is null. For
        /// example, a session with no current room counts as offline.
        /// </summary>
        public static bool IsOffline
        {
            get
            {
                return VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.SessionData == null ||
                    VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null;
            }
        }

        // View
        public VRMeeting.SyncMenu.Tool.PDSIToolButtonMenuController DrawingPenToolMenuController
        {
            get { return syncMenuView.DrawingPenToolButtonMenuController; }
        }

        public VRMeeting.SyncMenu.Tool.PDSIToolButtonMenuController LaserPenToolButtonMenuController
        {
            get { return syncMenuView.LaserPenToolButtonMenuController; }
        }

        public VRMeeting.SyncMenu.Tool.PDSIToolButtonMenuController EmoteToolButtonMenuController
        {
            get { return syncMenuView.EmoteToolButtonMenuController; }
        }

        public VRMeeting.SyncMenu.Tool.PDSIToolButtonMenuController CommentToolButtonMenuController
        {
            get { return syncMenuView.CommentToolButtonMenuController; }
        }

        public VRMeeting.SyncMenu.Tool.PDSIToolButtonMenuController CameraToolButtonMenuController
        {
            get { return syncMenuView.CameraToolButtonMenuController; }
        }

        /// <summary>
        /// The view must be a PDSSyncMenuView. Otherwise the cast leaves syncMenuView null, and the
        /// tool-controller properties throw as soon as they are used below.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            syncMenuView = view as PDSSyncMenuView;

            // Host Control
            DrawingPenToolMenuController.StartListeningHostControlLockEvent();
            EmoteToolButtonMenuController.StartListeningHostControlLockEvent();
            CommentToolButtonMenuController.StartListeningHostControlLockEvent();
            CameraToolButtonMenuController.StartListeningHostControlLockEvent();
            LaserPenToolButtonMenuController.StartListeningHostControlLockEvent();
        }

        protected override void CreateMenuModel()
        {
            
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Refreshes the shared pose once per frame, including local rather than world scale.
        /// </summary>
        private void Update()
        {
            SyncMenuPosition = transform.position;
            SyncMenuRotation = transform.rotation;
            SyncMenuScale = transform.localScale;
        }

        /// <summary>
        /// Calls into syncMenuView right away, so SetMenuView must already have run when the
        /// component is enabled.
        /// </summary>
        protected void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent("Sync Menu"));
            syncMenuView.FaceHmd();

            // Counts as the user's own personal office only when all of these hold: the online
            // room state is active, the room is a personal office, its custom scene name does not
            // start with "ARPersonal", and the signed-in account is its creator.
            bool isInLocalPO = false;
            if (VRMeetingStateManager.instance.GetCurStateId() == (int)VRMeetingStateEnum.OnlineRoomState)
            {
                if (null != VRMeetingDataManager.instance.SessionData 
                    && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null 
                    && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice == true 
                    && !VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene.StartsWith("ARPersonal")
                    && SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                {
                    isInLocalPO = true;
                }
            }
            // The exit collider is disabled only for that case on the Eyra headset.
            if (isInLocalPO == true && VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra)
            {
                DisableExitBtnCollider();
            }

            EventBus.StartListeningEvent<SetMiniMapTutorialBtnLightEvent>(OnMiniMapTutorialBtnLightEvent);
            EventBus.StartListeningEvent<SetCalendarTutorialBtnLightEvent>(OnCalendarTutorialBtnLightEvent);
        }

        /// <summary>
        /// Uses the same "Sync Menu" name as OnEnable, so the focus enter and leave events pair up.
        /// </summary>
        protected void OnDisable()
        {
            EventBus.StopListeningEvent<SetMiniMapTutorialBtnLightEvent>(OnMiniMapTutorialBtnLightEvent);
            EventBus.StopListeningEvent<SetCalendarTutorialBtnLightEvent>(OnCalendarTutorialBtnLightEvent);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent("Sync Menu"));
        }

        /// <summary>
        /// Undoes the five subscriptions that SetMenuView started, in matching controller order.
        /// </summary>
        private void OnDestroy()
        {
            DrawingPenToolMenuController.StopListeningHostControlLockEvent();
            EmoteToolButtonMenuController.StopListeningHostControlLockEvent();
            CommentToolButtonMenuController.StopListeningHostControlLockEvent();
            CameraToolButtonMenuController.StopListeningHostControlLockEvent();
            LaserPenToolButtonMenuController.StopListeningHostControlLockEvent();
        }

        private void DisableExitBtnCollider()
        {
            syncMenuView.DisableExitBtnCollider();
        }

        /// <summary>
        /// Passes the event's enable flag straight to the view's mini-map tutorial highlight.
        /// </summary>
        private void OnMiniMapTutorialBtnLightEvent(SetMiniMapTutorialBtnLightEvent evt)
        {
            Debug.Log("[PDSSyncMenuController]:[OnMiniMapTutorialBtnLightEvent]: " + evt.isEnable);
            syncMenuView.SetMiniMapTutorialLightEnable(evt.isEnable);
        }

        private void OnCalendarTutorialBtnLightEvent(SetCalendarTutorialBtnLightEvent evt)
        {
            Debug.Log("[PDSSyncMenuController]:[OnCalendarTutorialBtnLightEvent]: " + evt.isEnable);
            syncMenuView.SetCalendarTutorialLightEnable(evt.isEnable);
        }
    }
}
