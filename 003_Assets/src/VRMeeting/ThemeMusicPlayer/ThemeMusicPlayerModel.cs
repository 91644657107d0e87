/*
 * Holds the theme-music index and playback position as reactive values and moves them between the
 * player view, a per-user PlayerPrefs entry, the server-side personal saved data, and the other
 * players in the room. The local user may change, save and broadcast the index only while in their
 * own personal office. Anywhere else the user only takes the index and time from incoming change
 * messages. Start wires the handlers first, then applies any static cached index, and only then
 * subscribes the save and broadcast pipelines, which receive the property's current value as soon
 * as they subscribe.
 */
using System;
using CommonComponent;
using UniRx;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.Multiplayer;
using VRMeeting.SavedData;

namespace VRMeeting.ThemeMusicPlayer
{
    /// <summary>
    /// 主題音樂管理員：每個玩家自己有一個 ThemeMusicIndex, 且同步擁有主題音樂的音樂播放器
    /// 1. 每當房主更換音樂，會廣播給所有玩家
    /// 2. 有其他人進入房間時，會把房主的設定傳給他
    /// </summary>
    public class ThemeMusicPlayerModel : MonoBehaviour
    {
        // ------------------------------ Public 給其他模塊使用的變數 ------------------------------
        /// <summary>
        /// 主題音樂 index
        /// </summary>
        internal IntReactiveProperty currentAssetIndex = new();

        /// <summary>
        /// Playback position sent along with the index; the presenter writes it from the view, and
        /// incoming change messages overwrite it.
        /// </summary>
        internal FloatReactiveProperty currentNormalTime = new();

        private VRMeetingMultiplayerManager MultiplayerMgr => VRMeetingMultiplayerManager.instance;
        private PersonalSavedDataHandler PersonalSavedDataHandler => VRMeetingDataManager.instance.PersonalSavedData;

        /// <summary>
        /// 本地端暫存的主題音樂 AssetIndex
        /// 1. 有暫存的話，萬一本地端 SavedData 沒有同步好，玩家還是會回到變更過後的音樂版本
        /// 2. 有暫存的話，必定優先使用暫存的設定(因為有可能連上線的設定都慢於個人暫存設定)
        /// </summary>
        private static int? LastCachedLocalAssetIndex;
        /// <summary>
        /// Set when personal data finishes loading and after each successful server save; being
        /// non-null is the sole test in IsPersonalSavedDataLoaded. Being static, it outlives this
        /// component.
        /// </summary>
        private static int? LastCachedPersonalSavedDataAssetIndex;

        /// <summary>
        /// Each stream adds a handler to the EventBus when subscribed and removes it when the
        /// subscription is disposed.
        /// </summary>
        private IObservable<UserLoadPersonalDataCompleteEvent> onUserLoadPersonalDataComplete =
            Observable.FromEvent<Callback<UserLoadPersonalDataCompleteEvent>, UserLoadPersonalDataCompleteEvent>(
                h => (x) => h(x), EventBus.StartListeningEvent, EventBus.StopListeningEvent
            );
        private IObservable<PlayerJoinedRoomEvent> onPlayerJoinedRoom =
            Observable.FromEvent<Callback<PlayerJoinedRoomEvent>, PlayerJoinedRoomEvent>(
                h => (x) => h(x), EventBus.StartListeningEvent, EventBus.StopListeningEvent
            );
        private IObservable<PlayerReJoinedRoomEvent> onPlayerReJoinedRoom =
            Observable.FromEvent<Callback<PlayerReJoinedRoomEvent>, PlayerReJoinedRoomEvent>(
                h => (x) => h(x), EventBus.StartListeningEvent, EventBus.StopListeningEvent
            );
        private IObservable<OtherPlayerJoinedRoomEvent> onOtherPlayerJoinedRoom =
            Observable.FromEvent<Callback<OtherPlayerJoinedRoomEvent>, OtherPlayerJoinedRoomEvent>(
                h => (x) => h(x), EventBus.StartListeningEvent, EventBus.StopListeningEvent
            );
        private IObservable<VRMeetingMultiplayerChangeThemeMusicEvent> onVRMeetingMultiplayerChangeThemeMusic =
            Observable.FromEvent<Callback<VRMeetingMultiplayerChangeThemeMusicEvent>, VRMeetingMultiplayerChangeThemeMusicEvent>(
                h => (x) => h(x), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
        /// <summary>
        /// Starts as null, which the upload pipeline filters out, so nothing is uploaded until the
        /// local cache step has written a value.
        /// </summary>
        private ReactiveProperty<int?> lastCachedAssetIndex = new();


        /// <summary>
        /// Order matters: the cached index must be applied before the sync pipeline subscribes, so
        /// its first emission already carries the restored value.
        /// </summary>
        private void Start()
        {
            RegisterDisopsables();
            BindReacts();
            BindMultiplayerReacts();
            ForceApplyLocalCachedIndexIfHasValue();
            StartConfigSaveFlow();
            SyncCurrentThemeFromHostToOtherUsers();
        }

        /// <summary>
        /// 讓 T 物件能在 GameObject 被 Destroy 時，一併終結(.Dispose)被監聽到結束才會結束的訂閱事件
        /// </summary>
        private void RegisterDisopsables()
        {
            // Disposes these properties when the GameObject is destroyed, ending every
            // subscription that waits on their completion.
            currentAssetIndex.AddTo(this);
            currentNormalTime.AddTo(this);
            lastCachedAssetIndex.AddTo(this);
        }

        private void BindReacts()
        {
            // Storing the server's index makes IsPersonalSavedDataLoaded true, which opens both
            // the local-cache and host-sync pipelines.
            onUserLoadPersonalDataComplete.Subscribe(e =>
            {
                Debug.Log("[ThemeMusicPlayerModel][onUserLoadPersonalDataComplete] Cache index from server");
                var settingData = PersonalSavedDataHandler.CurrentData.setting;
                LastCachedPersonalSavedDataAssetIndex = settingData.themeMusicIndex;
            }).AddTo(this);
        }

        private void BindMultiplayerReacts()
        {
            // When the local user joins or rejoins their own office, the index is reloaded
            // (PlayerPrefs first, then saved data) and broadcast to everyone.
            Observable.Merge(
                    onPlayerJoinedRoom.AsUnitObservable(),
                    onPlayerReJoinedRoom.AsUnitObservable())
                .Where(_ => IsInSelfPersonalOffice())
                .Subscribe(_ =>
                {
                    Debug.Log("[ThemeMusicPlayerModel][OnPlayerJoinedOrReJoinedRoom]");
                    LoadThemeMusicSettings();
                    int AssetIndex = currentAssetIndex.Value;
                    float NormalTime = currentNormalTime.Value;
                    SendCurrentThemeToAllOtherUsers(AssetIndex, NormalTime);
                }).AddTo(this);
            // The owner answers each newcomer directly, so the newcomer gets the current index
            // even if no change happens afterwards.
            onOtherPlayerJoinedRoom
                .Where(_ => IsInSelfPersonalOffice())
                .Subscribe(e =>
                {
                    Debug.Log($"[ThemeMusicPlayerModel][OnOtherPlayerJoinedRoom] userId:{e.userId}");
                    SendCurrentThemeToTargetUser(currentAssetIndex.Value, currentNormalTime.Value, e.userId);
                }).AddTo(this);
            // Only visitors adopt received values; the owner ignores them and keeps its own index
            // authoritative.
            onVRMeetingMultiplayerChangeThemeMusic
                .Where(_ => !IsInSelfPersonalOffice())
                .Subscribe(e =>
                {
                    Debug.Log($"[ThemeMusicPlayerModel][OnVRMeetingMultiplayerChangeThemeMusic] themeIndex:{e.themeIndex} normalTime:{e.normalTime}");
                    currentAssetIndex.Value = e.themeIndex;
                    currentNormalTime.Value = e.normalTime;
                }).AddTo(this);
        }

        private void ForceApplyLocalCachedIndexIfHasValue()
        {
            // The static value survives component recreation, restoring the last index cached in
            // this run.
            if (LastCachedLocalAssetIndex != null)
            {
                currentAssetIndex.Value = LastCachedLocalAssetIndex.Value;
            }
        }
        
        private void StartConfigSaveFlow()
        {
            // SkipUntil drops every value, including the current one replayed on subscribe, until
            // the first join or rejoin event, so settings are not written before the room has been
            // set up.
            void CacheConfigToLocal()
            {
                // 避免在同步 Setting 前（房主可能換好了）
                currentAssetIndex
                    .SkipUntil(Observable.Merge(
                        onPlayerJoinedRoom.AsUnitObservable(),
                        onPlayerReJoinedRoom.AsUnitObservable()))
                    .Where(_ => IsPersonalSavedDataLoaded())
                    .Where(_ => IsInSelfPersonalOffice())
                    .Subscribe(idx =>
                    {
                        // The key is per user, so several accounts on one device keep separate
                        // indices.
                        PlayerPrefs.SetInt(GetUserThemeLocalCacheKey(), idx);
                        PlayerPrefs.Save();

                        // Setting this starts the 10-second upload throttle below.
                        lastCachedAssetIndex.Value = idx;
                        LastCachedLocalAssetIndex = idx;
                    });
            }

            // Throttle uploads only after the index has stayed unchanged for 10 seconds; three
            // clicks 2 seconds apart produce one upload of the last index, 10 seconds after the
            // third click.
            void UploadConfigAfterLocalCachedForAWhile()
            {
                lastCachedAssetIndex
                    .Where(idx => idx != null)
                    .Select(idx => idx.Value)
                    .Throttle(TimeSpan.FromSeconds(10))
                    .Subscribe(themeIndex =>
                    {
                        // Writes the same index into every entry of the saved data before one
                        // server save.
                        foreach (var pair in PersonalSavedDataHandler.TotalData.data)
                        {
                            pair.Value.setting.themeMusicIndex = themeIndex;
                        }
                        PersonalSavedDataHandler.SaveDataToServer(isOk =>
                        {
                            Debug.Log($"[ThemeMusicPlayerModel][SaveThemeMusicSettings] themeIndex:{themeIndex} SaveDataToServer isOk:{isOk}");
                            if (isOk)
                            {
                                Debug.Log($"[ThemeMusicPlayerModel][SaveThemeMusicSettings] isOk so update LastCachedIndexFromServer");
                                // Updated only on success, so a failed save leaves the previously
                                // known server value.
                                LastCachedPersonalSavedDataAssetIndex = themeIndex;
                            }
                        });
                    });
            }

            CacheConfigToLocal();
            UploadConfigAfterLocalCachedForAWhile();
        }

        /// <summary>
        /// A PlayerPrefs entry takes precedence over the server value, because the local cache may
        /// be newer than the saved data.
        /// </summary>
        private void LoadThemeMusicSettings()
        {
            string key = GetUserThemeLocalCacheKey();
            int index;
            if (PlayerPrefs.HasKey(key))
            {
                index = PlayerPrefs.GetInt(key, 0);
                Debug.Log($"[ThemeMusicPlayerModel][LoadThemeMusicSettings] Index loaded from PlayerPrefs: {index}");
            }
            else
            {
                // With neither a local entry nor loaded saved data, the index falls back to 0.
                index = LastCachedPersonalSavedDataAssetIndex.GetValueOrDefault(0);
                Debug.Log($"[ThemeMusicPlayerModel][LoadThemeMusicSettings] Index loaded from PersonalSavedData: {index}");
            }

            currentAssetIndex.Value = index;
        }

        /// <summary>
        /// 每個玩家本地端都會存自己的 ThemeMusicIndex
        /// </summary>
        private string GetUserThemeLocalCacheKey() => $"ThemeMusicIndex of user:" + VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

        /// <summary>
        /// Host 必須&&時時刻刻&&將自己 Index 同步給其他玩家(如果只在換背景的時候同步，那剛好有人剛加入 Room 時就會收不到更新的背景音樂設定)
        /// </summary>
        private void SyncCurrentThemeFromHostToOtherUsers()
        {
            // The 0.5-second throttle sends one message per burst of changes, each carrying the
            // normal time read at the moment of sending.
            currentAssetIndex
                .Where(_ => IsPersonalSavedDataLoaded())
                .Where(_ => IsInSelfPersonalOffice())
                .Throttle(TimeSpan.FromSeconds(0.5f))
                .Select(x => new bp<int, float>(x, currentNormalTime.Value))
                .Do(x => MonoBehaviour.print($"[ThemeMusicPlayerModel][SyncCurrentThemeFromHostToOtherUsers] idx:{x.idx} | normal:{x.normal}"))
                .Subscribe(x => SendCurrentThemeToAllOtherUsers(x.idx, x.normal));
        }

        private void SendCurrentThemeToAllOtherUsers(int index, float normalTime)
        {
            // A null target is what the all-users path passes, in contrast to the user id passed
            // below.
            MultiplayerMgr.SendChangeThemeMusicMessage(index, normalTime, null);
        }

        private void SendCurrentThemeToTargetUser(int index, float normalTime, string targetUserId)
        {
            MultiplayerMgr.SendChangeThemeMusicMessage(index, normalTime, targetUserId);
        }

        /// <summary>
        /// ThemeMusicPlayerView（Slider 調整、播放器調整）的事件改變時，改變當前的主題音樂 Index
        /// </summary>
        internal void CheckHostAuthToChangeTheme(int index)
        {
            Debug.Log($"[ThemeMusicPlayerModel][CheckHostAuthToChangeTheme] Try change to index: {index}");
            // Requests made outside the user's own office are dropped without feedback.
            if (!IsInSelfPersonalOffice()) return;

            currentAssetIndex.Value = index;
        }

        private bool IsPersonalSavedDataLoaded() => LastCachedPersonalSavedDataAssetIndex != null;

        private bool IsInSelfPersonalOffice()
        {
            var sessionData = VRMeetingDataManager.instance.SessionData;
            // True only if session and room data exist, the room is a personal office using the
            // join manager's personal-office scene, and its creator is the signed-in account; the
            // && chain stops before any null dereference.
            bool result = sessionData != null &&
                      sessionData.CurrentFileRoomData != null &&
                      sessionData.CurrentFileRoomData.isPersonalOffice &&
                      sessionData.CurrentFileRoomData.customScene == ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene &&
                      SocialManager.instance.IsSignInAccount(sessionData.CurrentFileRoomData.creator);
            MonoBehaviour.print($"[ThemeMusicPlayerModel][IsInSelfPersonalOffice] is my room? {result}");
            return result;
        }
    }
}
