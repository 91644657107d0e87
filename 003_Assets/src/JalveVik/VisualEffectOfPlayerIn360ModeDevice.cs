/*
 * Keeps one instance of a helper effect prefab for each online user who is playing a 360 video,
 * stored in a dictionary keyed by user id. On enable it prepares the 360 sphere, subscribes to
 * room join, leave and 360-playing-state events, and then seeds the dictionary from the current
 * online users. On disable it releases the sphere and unsubscribes. Join events and changes to
 * playing go through Add360VideoVisualEffectByUser, which filters on IsPlaying360Video and then
 * calls AddVisualEffectByUserId, which skips ids already present. Leaving the room or stopping
 * playback destroys that id's instance and removes its entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using CommonComponent;
using VRMeeting;
using VRMeeting.Users;
using UnityEngine.SceneManagement;
using VRMeeting.Events;
using VRMeeting.Multiplayer;
using VRMeeting.Events.Multiplayer;
using UnityEngine.XR;
using Cysharp.Threading.Tasks;
using CommonComponent.ExecutionFlow;

namespace JalveVik
{
    /// <summary>
    /// 設備一般端管理類別。
    /// </summary>
    public class VisualEffectOfPlayerIn360ModeDevice : MonoBehaviour
    {
        /// <summary>
        /// Effect instances are created at this far-off point rather than at the origin, and
        /// nothing in this class moves them afterwards.
        /// </summary>
        private readonly Vector3 defaultPosition = new Vector3(-10000f, -10000f, -10000f); 
        [SerializeField]
        private GameObject visualEffectPrefab; //展示用的輔助特效
        /// <summary>
        /// Holds at most one instance per id, because every insert goes through the ContainsKey
        /// check in AddVisualEffectByUserId.
        /// </summary>
        private Dictionary<string, GameObject> visualEffectDictionary; //當眾展示模式任一使用者撥放 360 影片中可以視覺化他的位置， userId => gameobject

 

        private void Awake()
        {
            // Unity runs Awake before OnEnable, so the dictionary exists before the seeding pass
            // and before any subscribed handler can use it.
            visualEffectDictionary = new Dictionary<string, GameObject>();
        }

        private void OnEnable()
        {
            //part 360 video
            if (Video360SphereManager.Instance != null)
            {
                // The sphere is initialised with a null argument here and released again in
                // OnDisable.
                Video360SphereManager.Instance.InitSphere(null);
            }

            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<VRMeetingMultiplayerOtherUserPlayerIsPlaying360VideoChangedEvent>(OnOtherUserPlayerIsPlaying360VideoChanged);
            // Seeding runs after subscribing, so a user who shows up both here and in a join event
            // gets only one instance, thanks to the duplicate check.
            GetIsVideo360PlayingData();
        }

        private void OnDisable()
        {
            if (Video360SphereManager.Instance != null)
            {
                Video360SphereManager.Instance.UnInitSphere();
            }

            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StopListeningEvent<VRMeetingMultiplayerOtherUserPlayerIsPlaying360VideoChangedEvent>(OnOtherUserPlayerIsPlaying360VideoChanged);
        }


        void Update()
        {

        }



        /// <summary>
        /// 取得和設定任一使用者的撥放狀態。
        /// </summary>
        private void GetIsVideo360PlayingData()
        {

            Debug.Log("[VisualEffectOfPlayerIn360ModeDevice::GetIsVideo360PlayingData]");

            // Every online user is passed on, and those not playing a 360 video are dropped in
            // Add360VideoVisualEffectByUser.
            User[] userArray = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;    //線上的使用者列表。
            for (int i = 0; i < userArray.Length; i++)
            {
                Add360VideoVisualEffectByUser(userArray[i]);
            }
        }

        private void Add360VideoVisualEffectByUser(User nowUser) {


            // Only users whose playing flag is already set get an effect, so a user who starts
            // later is added by the playing-state change handler.
            if (!nowUser.IsPlaying360Video)
            {
                return;
            }

            string userId = nowUser.Profile.Id;
            AddVisualEffectByUserId(userId);
        }

        private void AddVisualEffectByUserId(string userId) {
            // This guard makes repeated calls for the same id harmless, for example when seeding
            // and a join event both report the same user.
            if (visualEffectDictionary.ContainsKey(userId))
            {
                return;
            }
            GameObject visualEffectGameObject = Instantiate(visualEffectPrefab, defaultPosition, Quaternion.identity);
            visualEffectDictionary.Add(userId, visualEffectGameObject);

        }
        /// <summary>
        /// 處理當有新的使用者加入房間
        /// </summary>
        /// <param name="theEvent">PlayerJoinedRoomEvent。</param>
        private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[VisualEffectOfPlayerIn360ModeDevice::OnPlayerJoinedRoom]");

            // Ids that GetOnlineUser cannot resolve give null and are skipped without an effect.
            List<string> playIdList = theEvent.usersId.ToList();

            playIdList.ForEach(nowUserId =>
            {
                User theUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(nowUserId); ;
                if (theUser != null)
                {
                    Add360VideoVisualEffectByUser(theUser);
                }
            });

        }

        private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[VisualEffectOfPlayerIn360ModeDevice::OnOtherPlayerJoinedRoom] id:" + theEvent.userId);

            User nowUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(theEvent.userId);
            if (nowUser != null)
            {
                Add360VideoVisualEffectByUser(nowUser);
            }
        }

        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
        {

            // The key is taken from the event's user profile, and leaving with no stored effect
            // only logs.
            if (!visualEffectDictionary.ContainsKey(theEvent.user.Profile.Id))
            {
                Debug.Log("[VisualEffectOfPlayerIn360ModeDevice::OnOtherPlayerLeftRoom] not contain id:" + theEvent.user.Profile.Id + " return");
                return;
            }
            Debug.Log("[VisualEffectOfPlayerIn360ModeDevice::OnOtherPlayerLeftRoom] remove effect -- id:" + theEvent.user.Profile.Id);
            GameObject removeObject = visualEffectDictionary[theEvent.user.Profile.Id];
            // Unity's null check also catches an instance that was destroyed elsewhere, and the
            // entry is removed in either case.
            if (removeObject != null)
            {
                Destroy(removeObject);
            }
            visualEffectDictionary.Remove(theEvent.user.Profile.Id);
        }

        private void OnOtherUserPlayerIsPlaying360VideoChanged(VRMeetingMultiplayerOtherUserPlayerIsPlaying360VideoChangedEvent theEvent)
        {
            // An unknown sender is logged as an error and ignored, so no entry is added or
            // removed.
            User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(theEvent.senderPlayerId);

            if (user == null)
            {
                Debug.LogError("[VisualEffectOfPlayerIn360ModeDevice::OnOtherUserPlayerIsPlaying360VideoChanged] id:" + theEvent.senderPlayerId + ", user is null return!!");

                return;
            }

            Debug.Log($"[VisualEffectOfPlayerIn360ModeDevice::OnOtherUserPlayerIsPlaying360VideoChanged] id:{theEvent.senderPlayerId}, IsPlaying360Video: {user.IsPlaying360Video}");


            // The new state is read from the stored user data, not from the event itself.
            if (user.IsPlaying360Video)
            {
                Add360VideoVisualEffectByUser(user);
            }
            else {

                // Removal looks up senderPlayerId directly as the key, and an id with no entry is
                // simply ignored.
                if (visualEffectDictionary.ContainsKey(theEvent.senderPlayerId))
                {
                    GameObject removeObject = visualEffectDictionary[theEvent.senderPlayerId];
                    if (removeObject != null)
                    {
                        Destroy(removeObject);
                    }
                    visualEffectDictionary.Remove(theEvent.senderPlayerId);

                    Debug.Log("[VisualEffectOfPlayerIn360ModeDevice::OnOtherUserPlayerIsPlaying360VideoChanged] Remove effect id:" + theEvent.senderPlayerId);
                }
            }
 
        }


        /// <summary>
        /// 取得其它 player 的位置
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        private Vector3? GetOtherPlayerPosition(string userId) {
            TransformData pelvisData, handLeftData, handRightData, headData;

            VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(userId, out pelvisData, out handLeftData, out handRightData, out headData);
            // The left-hand position is returned only when both left-hand and pelvis data are
            // non-null. Head and right-hand data are fetched but not used, so missing pelvis data
            // gives null even when the left hand is present.
            if (handLeftData !=null && pelvisData != null ) {
                return new Vector3(handLeftData.position.x, handLeftData.position.y, handLeftData.position.z);
            }
            return null;

        }

    }
}
