/*
 * Shows small live camera panels for other meeting participants while they speak or send emoji,
 * driven by voice-chat, emoji, avatar-change and leave events from EventBus. Each handler maps a
 * player id to a pooled SpeakerCamController in camControllerMap. Controllers are reused from
 * camControllerList, and the pool grows only when none is free. Stopping speech or sending an
 * emoji schedules removal three seconds later; that timer is tracked per player in coroutineMap so
 * a later event can cancel it. Everything is gated by the static IsFuncEnable flag, which the
 * debug GUI page toggles.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using CommonComponent;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.VoiceChat;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Users;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting
{
    public class SpeakerCamDevice : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance. All event handlers return early while it is
        /// false, so nothing is shown until the debug menu turns it on.
        /// </summary>
        public static bool IsFuncEnable = false;
        private static readonly string TAG = "SpeakerCamDevice";
        /// <summary>
        /// Used both as the left and top padding and as the gap between camera panels in the
        /// horizontal layout built by CoroutineInitialUI.
        /// </summary>
        private readonly int m_Spacing = 10;
        /// <summary>
        /// Size in UI units given to each camera panel's RectTransform when CreateCamController
        /// builds it.
        /// </summary>
        private readonly float m_UIWidth = 200.0f;
        private readonly float m_UIHeight = 150.0f;
        [SerializeField] private GameObject camPrefab;
        [SerializeField] private GameObject camUIPrefab;
        [SerializeField] private GameObject camUIRootPrefab;
        [SerializeField] private Transform uiRoot;
        /// <summary>
        /// Pool of every controller created, in creation order. Entries are released with
        /// SetInUse(false) but never removed, and GetFreeCamController picks the first one not in
        /// use.
        /// </summary>
        [SerializeField] private List<SpeakerCamController> camControllerList = new List<SpeakerCamController>();
        /// <summary>
        /// Player id to the controller currently showing that player, with at most one entry per
        /// player. RemoveSpeakerCam both releases the controller and deletes the key.
        /// </summary>
        private Dictionary<string, SpeakerCamController> camControllerMap = new Dictionary<string, SpeakerCamController>();
        /// <summary>
        /// Player id to a pending DelayRemoveSpeakerCam run; a key here means a removal is
        /// scheduled. Whoever stops such a coroutine must also remove its key, or a later Add for
        /// that player throws on the duplicate.
        /// </summary>
        private Dictionary<string, Coroutine> coroutineMap = new Dictionary<string, Coroutine>();

        /// <summary>
        /// Subscribes to the speaking, avatar-change and leave events and adds a "SpeakerCam" page
        /// to the debug GUI menu that draws OnGUIUpdate.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            EventBus.StartListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
            EventBus.StartListeningEvent<VRMeetingMultiplayerActivateAvatarChangedEvent>(OnOtherPlayerActivateAvatarChanged);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            DebugGUIMenuManager.RegisterGUIMenuFunc("SpeakerCam", OnGUIUpdate);
        }

        /// <summary>
        /// Unsubscribes handlers from EventBus and removes the "SpeakerCam" debug menu page.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStartedSpeakingEvent>(OnOtherPlayerStartedSpeaking);
            EventBus.StopListeningEvent<VoiceChatOtherPlayerStoppedSpeakingEvent>(OnOtherPlayerStoppedSpeaking);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateEmojiStatusEvent>(OnSpawnOthersEmojiEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerSpawnEmojiOneShotEvent>(OnSpawnOthersEmojiOneShotEvent);
            EventBus.StopListeningEvent<VRMeetingMultiplayerActivateAvatarChangedEvent>(OnOtherPlayerActivateAvatarChanged);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            DebugGUIMenuManager.UnregisterGUIMenuFunc("SpeakerCam");
        }

        /// <summary>
        /// Draws one button per GUI pass, Turn On or Turn Off, chosen by IsFuncEnable.
        /// </summary>
        private void OnGUIUpdate()
        {
            if (!IsFuncEnable && GUILayout.Button("Turn On"))
            {
                IsFuncEnable = true;
                // IsFuncEnable is now true, so without this return the Turn Off button would also
                // be drawn in the same pass.
                return;
            }

            if (IsFuncEnable && GUILayout.Button("Turn Off"))
            {
                IsFuncEnable = false;
                // Turning off releases every mapped controller to the pool and forgets the
                // mapping. Pending delayed removals keep running; when they fire they find no map
                // entry and only drop their own coroutineMap key.
                foreach (KeyValuePair<string, SpeakerCamController> map in camControllerMap)
                {
                    map.Value.SetInUse(false);
                }

                camControllerMap.Clear();
            }
        }

        private void Start()
        {
            // The UI root is built in a coroutine because the canvas it attaches to may not exist
            // yet at Start.
            StartCoroutine(CoroutineInitialUI());
        }

        /// <summary>
        /// Polls once per frame until VRMeeting2DMenuManager has an OnlineRoomStateCanvasController
        /// among its children, then instantiates the camera UI root under it. uiRoot is replaced
        /// here, so SetupCamera calls made before this finishes pass whatever uiRoot held earlier.
        /// </summary>
        private IEnumerator CoroutineInitialUI()
        {
            Debug.Log($"[{TAG}::CoroutineInitialUI] Start");

            OnlineRoomStateCanvasController controller = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
            while (controller == null)
            {
                yield return null;
                controller = VRMeeting2DMenuManager.instance.GetComponentInChildren<OnlineRoomStateCanvasController>();
            }
            
            Debug.Log($"[{TAG}::CoroutineInitialUI] End");
            uiRoot = Instantiate(camUIRootPrefab, controller.transform).transform;
            HorizontalLayoutGroup horizontalLayoutGroup = uiRoot.GetComponentInChildren<HorizontalLayoutGroup>();
            // RectOffset takes left, right, top, bottom, so panels get 10 units of padding on the
            // left and top only, plus 10 units between neighbours.
            horizontalLayoutGroup.padding = new RectOffset(m_Spacing, 0, m_Spacing, 0);
            horizontalLayoutGroup.spacing = m_Spacing;
        }

        #region Callbacks
        /// <summary>
        /// Local avatars are ignored, and a remote avatar gets a camera only if it has none yet.
        /// </summary>
        private void OnCreateAvatarEvent(CreateAvatarEvent inEvent)
        {
            if (!IsFuncEnable) { return; }
            if (inEvent.isLocal) { return; }

            Debug.Log($"[{TAG}::OnCreateAvatarEvent] User id : {inEvent.avatarController.UserId}");

            string playerId = inEvent.avatarController.UserId;
            if (!camControllerMap.ContainsKey(playerId))
            {
                SetupCamera(playerId);
            }
        }

        private void OnOtherPlayerStartedSpeaking(VoiceChatOtherPlayerStartedSpeakingEvent theEvent)
        {
            if (!IsFuncEnable) { return; }
            Debug.Log($"[{TAG}::OnOtherPlayerStartedSpeaking] userId: {theEvent.playerId}");

            string playerId = theEvent.playerId;
            // If a removal is pending, the timer is cancelled and the method returns without
            // checking camControllerMap. Otherwise a camera is set up when the player has none.
            if (coroutineMap.ContainsKey(playerId))
            {
                StopCoroutine(coroutineMap[playerId]);
                coroutineMap.Remove(playerId);
                return;
            }

            if (!camControllerMap.ContainsKey(playerId))
            {
                SetupCamera(playerId);
            }
        }

        private void OnOtherPlayerStoppedSpeaking(VoiceChatOtherPlayerStoppedSpeakingEvent theEvent)
        {
            if (!IsFuncEnable) { return; }
            Debug.Log($"[{TAG}::OnOtherPlayerStoppedSpeaking] userId: {theEvent.playerId}");

            string playerId = theEvent.playerId;
            // Schedules a single three-second removal, and only for players that have a camera. A
            // second stop event while one is pending does nothing, so the original deadline
            // stands.
            if (camControllerMap.ContainsKey(playerId) && !coroutineMap.ContainsKey(playerId))
            {
                Coroutine coroutine = StartCoroutine(DelayRemoveSpeakerCam(playerId, 3.0f));
                coroutineMap.Add(playerId, coroutine);
            }
        }

        /// <summary>
        /// Restarts the three-second removal window for the emoji sender: an existing timer is
        /// cancelled and replaced, otherwise a camera is set up if missing. The new timer is added
        /// even when SetupCamera fails, and DelayRemoveSpeakerCam checks the map before removing.
        /// Example: emoji at t=0 and t=2 leave one timer that fires at t=5.
        /// </summary>
        private void OnSpawnOthersEmojiEvent(VRMeetingMultiplayerUpdateEmojiStatusEvent inEvent)
        {
            if (!IsFuncEnable) { return; }
            Debug.Log($"[{TAG}::OnSpawnOthersEmojiEvent] senderPlayerId: {inEvent.senderPlayerId}");

            string playerId = inEvent.senderPlayerId;
            if (coroutineMap.ContainsKey(playerId))
            {
                StopCoroutine(coroutineMap[playerId]);
                coroutineMap.Remove(playerId);
            }
            else if (!camControllerMap.ContainsKey(playerId))
            {
                SetupCamera(playerId);
            }

            Coroutine coroutine = StartCoroutine(DelayRemoveSpeakerCam(playerId, 3.0f));
            coroutineMap.Add(playerId, coroutine);
        }

        /// <summary>
        /// Same cancel-or-setup-then-reschedule sequence as OnSpawnOthersEmojiEvent, applied to
        /// one-shot emoji events.
        /// </summary>
        private void OnSpawnOthersEmojiOneShotEvent(VRMeetingMultiplayerSpawnEmojiOneShotEvent inEvent)
        {
            if (!IsFuncEnable) { return; }
            Debug.Log($"[{TAG}::OnSpawnOthersEmojiOneShotEvent] senderPlayerId: {inEvent.senderPlayerId}");

            string playerId = inEvent.senderPlayerId;
            if (coroutineMap.ContainsKey(playerId))
            {
                StopCoroutine(coroutineMap[playerId]);
                coroutineMap.Remove(playerId);
            }
            else if (!camControllerMap.ContainsKey(playerId))
            {
                SetupCamera(playerId);
            }

            Coroutine coroutine = StartCoroutine(DelayRemoveSpeakerCam(playerId, 3.0f));
            coroutineMap.Add(playerId, coroutine);
        }

        /// <summary>
        /// An avatar change drops the player's camera at once rather than after a delay. Any
        /// pending timer for that player stays and later only removes its coroutineMap key.
        /// </summary>
        private void OnOtherPlayerActivateAvatarChanged(VRMeetingMultiplayerActivateAvatarChangedEvent inEvent)
        {
            if (!IsFuncEnable) { return; }
            Debug.Log($"[{TAG}::OnOtherPlayerActivateAvatarChanged]: {inEvent.senderPlayerId}");
            if (camControllerMap.ContainsKey(inEvent.senderPlayerId))
            {
                RemoveSpeakerCam(inEvent.senderPlayerId);
            }
        }

        /// <summary>
        /// Events without a user object are skipped; the profile id is the key matched against
        /// camControllerMap.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {
            if (!IsFuncEnable) { return; }
            if (theEvent.user == null) { return; }

            Debug.Log($"[{TAG}::OnOtherPlayerLeftRoom] userId:{theEvent.user.Profile.Id}");
            if (camControllerMap.ContainsKey(theEvent.user.Profile.Id))
            {
                RemoveSpeakerCam(theEvent.user.Profile.Id);
            }
        }
        #endregion

        /// <summary>
        /// Looks the avatar up first among loaded, then unloaded other-player avatars, and returns
        /// before touching the map if neither has it. Otherwise it takes a free or new controller,
        /// records it under userId, anchors it to the avatar and uiRoot, and marks it in use. The
        /// label uses the online user's VFB name, falling back to the profile name when there is no
        /// VfbUserInfo.
        /// </summary>
        private void SetupCamera(string userId)
        {
            Debug.Log($"[{TAG}::SetupCamera] userId:{userId}");

            VRMeetingAvatar avatar = null;
            if (VRMeetingAvatarManager.instance.OtherPlayersAvatars.ContainsKey(userId))
            {
                avatar = VRMeetingAvatarManager.instance.OtherPlayersAvatars[userId];
            }
            else if (VRMeetingAvatarManager.instance.UnloadedOtherPlayersAvatars.ContainsKey(userId))
            {
                avatar = VRMeetingAvatarManager.instance.UnloadedOtherPlayersAvatars[userId];
            }
            
            if (avatar == null)
            {
                Debug.LogError($"[{TAG}::SetupCamera] Avatar not found! userId:{userId}");
                return;
            }
            
            SpeakerCamController camController = GetFreeCamController();
            if (camController == null)
            {
                Debug.LogError($"[{TAG}::SetupCamera] GetFreeCamData failed! userId:{userId}");
                return;
            }

            // Every caller checks camControllerMap first, so this Add does not meet an existing
            // key.
            camControllerMap.Add(userId, camController);

            camController.SetCameraAnchor(avatar, uiRoot);
            camController.SetInUse(true);

            User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(userId);
            // With no online user record, SetUsername is not called here.
            if (user != null)
            {
                VfbUserInfo vfbUserInfo = user.MyVfbUserInfo;
                string userName = vfbUserInfo != null ? vfbUserInfo.name : user.Profile.Name;
                camController.SetUsername(userName);
            }
        }

        /// <summary>
        /// Waits delayTime seconds of scaled game time, then removes the camera if it is still
        /// mapped and deletes the player's coroutineMap key. If the coroutine is stopped early this
        /// last step never runs, so the code that stops it removes the key itself.
        /// </summary>
        private IEnumerator DelayRemoveSpeakerCam(string userId, float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            Debug.Log($"[{TAG}::DelayRemoveSpeakerCam] userId:{userId}");
            if (camControllerMap.ContainsKey(userId))
            {
                RemoveSpeakerCam(userId);
            }
            coroutineMap.Remove(userId);
        }

        /// <summary>
        /// Returns the first controller in list order that is not in use. When all are busy it
        /// creates one and appends it, growing the pool by one.
        /// </summary>
        private SpeakerCamController GetFreeCamController()
        {
            Debug.Log($"[{TAG}::GetFreeCamController]");
            SpeakerCamController camController = null;
            foreach (var controller in camControllerList)
            {
                if (!controller.IsInUse)
                {
                    camController = controller;
                    break;
                }
            }

            if (camController == null)
            {
                camController = CreateCamController();
                camControllerList.Add(camController);
            }
            return camController;
        }

        /// <summary>
        /// Builds a controller GameObject under this device holding instances of the camera prefab
        /// and the UI prefab. It sizes the UI to m_UIWidth by m_UIHeight (200 by 150) and hands
        /// both to Initial.
        /// </summary>
        private SpeakerCamController CreateCamController()
        {
            Debug.Log($"[{TAG}::CreateCamController]");
            GameObject camControllerObj = new GameObject($"SpeakerCamController");
            camControllerObj.transform.SetParent(transform);
            SpeakerCamController camController = camControllerObj.AddComponent<SpeakerCamController>();
            
            GameObject camGameObj = Instantiate(camPrefab, camControllerObj.transform);
            Camera camera = camGameObj.GetComponent<Camera>();

            GameObject camUI = Instantiate(camUIPrefab, camControllerObj.transform);
            camUI.GetComponent<RectTransform>().sizeDelta = new Vector2(m_UIWidth, m_UIHeight);

            camController.Initial(camera, camUI);
            return camController;
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unknown id, which is why every caller
        /// checks ContainsKey first. The controller is released for reuse, not destroyed.
        /// </summary>
        private void RemoveSpeakerCam(string userId)
        {
            Debug.Log($"[{TAG}::RemoveSpeakerCam] userId:{userId}");
            camControllerMap[userId].SetInUse(false);
            camControllerMap.Remove(userId);
        }

    }
}
