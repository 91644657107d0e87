/*
 * Keeps the room's environment theme index and the host's clock hour, and lets them be changed,
 * saved or sent only while the user is in a personal office they created. Start wires everything
 * in order: EventBus events become observables, and a join or rejoin loads the saved index from
 * PlayerPrefs or from the server-loaded value and broadcasts it. Later index changes go to
 * PlayerPrefs and, after ten quiet seconds, to the server. Outside the user's own office, the
 * model only applies theme messages it receives. Two static fields hold cached indexes that every
 * instance shares.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using CommonComponent;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.Multiplayer;
using VRMeeting.Events.Multiplayer;
using VRMeeting.SavedData;
using VRMeeting.SavedData.Data;
using VRMeeting.Events.TelemetryEvents;
using System.Collections.Generic;
using VRMeeting.Session;

namespace VRMeeting.EnvironmentTheme
{
    public class EnvironmentThemeModel : MonoBehaviour
    {
        #region Props

        VRMeetingMultiplayerManager MultiplayerMgr => VRMeetingMultiplayerManager.instance;
        PersonalSavedDataHandler PersonalSavedDataHandler => VRMeetingDataManager.instance.PersonalSavedData;

        /// <summary>
        /// Read by the presenter. For guests, currentHostHour is the owner's hour taken from
        /// messages, not the local clock.
        /// </summary>
        internal UniRx.IntReactiveProperty currentThemeIndex = new UniRx.IntReactiveProperty();
        internal UniRx.IntReactiveProperty currentHostHour = new UniRx.IntReactiveProperty();

        /// <summary>
        /// Each FromEvent observable adds an EventBus listener when subscribed and removes it on
        /// dispose, so every Subscribe below registers a listener of its own.
        /// </summary>
        IObservable<UserLoadPersonalDataCompleteEvent> onUserLoadPersonalDataComplete = UniRx.Observable.FromEvent<Callback<UserLoadPersonalDataCompleteEvent>, UserLoadPersonalDataCompleteEvent>(
            h => new Callback<UserLoadPersonalDataCompleteEvent>(h), h => EventBus.StartListeningEvent(h), h => EventBus.StopListeningEvent(h));

        IObservable<PlayerJoinedRoomEvent> onPlayerJoinedRoom = UniRx.Observable.FromEvent<Callback<PlayerJoinedRoomEvent>, PlayerJoinedRoomEvent>(
            h => new Callback<PlayerJoinedRoomEvent>(h), h => EventBus.StartListeningEvent(h), h => EventBus.StopListeningEvent(h));
        IObservable<PlayerReJoinedRoomEvent> onPlayerReJoinedRoom = UniRx.Observable.FromEvent<Callback<PlayerReJoinedRoomEvent>, PlayerReJoinedRoomEvent>(
            h => new Callback<PlayerReJoinedRoomEvent>(h), h => EventBus.StartListeningEvent(h), h => EventBus.StopListeningEvent(h));
        IObservable<OtherPlayerJoinedRoomEvent> onOtherPlayerJoinedRoom = UniRx.Observable.FromEvent<Callback<OtherPlayerJoinedRoomEvent>, OtherPlayerJoinedRoomEvent>(
            h => new Callback<OtherPlayerJoinedRoomEvent>(h), h => EventBus.StartListeningEvent(h), h => EventBus.StopListeningEvent(h));

        IObservable<VRMeetingMultiplayerChangeEnvironmentThemeEvent> onVRMeetingMultiplayerChangeEnvironmentTheme = UniRx.Observable.FromEvent<Callback<VRMeetingMultiplayerChangeEnvironmentThemeEvent>, VRMeetingMultiplayerChangeEnvironmentThemeEvent>(
            h => new Callback<VRMeetingMultiplayerChangeEnvironmentThemeEvent>(h), h => EventBus.StartListeningEvent<VRMeetingMultiplayerChangeEnvironmentThemeEvent>(h), h => EventBus.StopListeningEvent<VRMeetingMultiplayerChangeEnvironmentThemeEvent>(h));

        /// <summary>
        /// Starts as null, which the upload flow filters out; it holds the last index written to
        /// PlayerPrefs and drives the server upload.
        /// </summary>
        UniRx.ReactiveProperty<int?> lastCachedThemeIndex = new UniRx.ReactiveProperty<int?>();
        int lastClickedOrbBtnIndex = 0;

        /// <summary>
        /// Being static, these outlive the component and are shared with later instances. A
        /// non-null server value is what IsPersonalSavedDataLoaded counts as loaded.
        /// </summary>
        static int? LastCachedLocalEnvironmentThemeIndex;
        static int? LastCachedPersonalSavedDataEnvironmentThemeIndex;
        #endregion

        #region UnityEvents

        /// <summary>
        /// ForceApply runs before the save flow subscribes, and that flow skips values until a join
        /// or rejoin, so restoring the cached index does not write it back or upload it.
        /// </summary>
        void Start()
        {
            RegisterDisopsables();
            BindReacts();
            BindMultiplayerReacts();
            ForceApplyLocalCachedIndexIfHasValue();

            StartConfigSaveFlow();
            SyncCurrentThemeFromHostToOtherUsers();
        }

        void RegisterDisopsables()
        {
            currentThemeIndex.AddTo(this);
            currentHostHour.AddTo(this);
            lastCachedThemeIndex.AddTo(this);
        }

        void BindReacts()
        {
            //To fix VVH Venue1's data isn't the last one(maybe lag) problem
            onUserLoadPersonalDataComplete.Subscribe(e =>
            {
                // Fills the static server cache; from here on IsPersonalSavedDataLoaded is true,
                // which opens the save and sync flows.
                Debug.Log("[EnvironmentThemeModel][onUserLoadPersonalDataComplete] Cache index from server");
                Setting settingData = PersonalSavedDataHandler.CurrentData.setting;
                LastCachedPersonalSavedDataEnvironmentThemeIndex = settingData.environmentThemeIndex;
            })
            .AddTo(this);

            // Polls every second and writes only when the stored hour differs from the device
            // clock, so the value changes once per hour boundary, e.g. 13 to 14 at 14:00. The
            // first tick also replaces the initial 0 unless the hour is 0.
            Observable.Interval(TimeSpan.FromSeconds(1))
                .Where(_ => currentHostHour.Value != DateTime.Now.Hour)
                .Where(_ => IsInSelfPersonalOffice())
                .Subscribe(_ =>
                {
                    currentHostHour.Value = DateTime.Now.Hour;
                })
                .AddTo(this);
        }

        void BindMultiplayerReacts()
        {
            // Wait until user has been logged-in to ensure the following react code will be executed correctly
            onPlayerJoinedRoom.AsUnitObservable()
                .Merge(onPlayerReJoinedRoom.AsUnitObservable())
                .Where(_ => IsInSelfPersonalOffice())
                .Subscribe(_ =>
                {
                    Debug.Log($"[EnvironmentThemeModel][OnPlayerJoinedOrReJoinedRoom]");
                    // Restores this user's saved index, then broadcasts it with the current hour
                    // so the room starts from the owner's theme.
                    LoadEnvironmentThemeSettings();
                    SendCurrentThemeToAllOtherUsers(currentThemeIndex.Value, currentHostHour.Value);
                })
                .AddTo(this);

            onOtherPlayerJoinedRoom
                .Where(_ => IsInSelfPersonalOffice())
                .Subscribe(e =>
                {
                    Debug.Log($"[EnvironmentThemeModel][OnOtherPlayerJoinedRoom] userId:{e.userId}");
                    // Targets only the newcomer, so users already present are not sent the same
                    // state again.
                    SendCurrentThemeToTargetUser(currentThemeIndex.Value, currentHostHour.Value, e.userId);
                })
                .AddTo(this);

            // Apply settings
            onVRMeetingMultiplayerChangeEnvironmentTheme
                .Where(_ => !IsInSelfPersonalOffice())
                .Subscribe(e =>
                {
                    // Applied only outside the user's own office, so the owner never takes index
                    // or hour from messages; guests copy both.
                    Debug.Log($"[EnvironmentThemeModel][OnVRMeetingMultiplayerChangeEnvironmentTheme] themeIndex:{e.themeIndex} hostHour:{e.hostHour}");
                    currentThemeIndex.Value = e.themeIndex;
                    currentHostHour.Value = e.hostHour;
                })
                .AddTo(this);
        }

        void ForceApplyLocalCachedIndexIfHasValue()
        {
            // A null value means no index was cached locally during this run, so the index stays
            // at its default until a join loads settings.
            if (LastCachedLocalEnvironmentThemeIndex != null)
            {
                currentThemeIndex.Value = LastCachedLocalEnvironmentThemeIndex.Value;
            }
        }
        #endregion

        #region Settings' Data Flows
        void StartConfigSaveFlow()
        {
            // After the first join or rejoin, each new index in the owner's office, with server
            // data loaded, is written under the user's key and handed to the upload flow.
            void CacheConfigToLocal()
            {
                currentThemeIndex
                    .SkipUntil(
                        onPlayerJoinedRoom.AsUnitObservable()
                        .Merge(onPlayerReJoinedRoom.AsUnitObservable())
                        )
                    .Where(_ => IsPersonalSavedDataLoaded())
                    .Where(_ => IsInSelfPersonalOffice())
                    .Subscribe(idx =>
                    {
                        // Cache current theme index to local
                        PlayerPrefs.SetInt(GetUserThemeLocalCacheKey(), idx);
                        // Flushes to disk now rather than waiting for Unity to save on its own.
                        PlayerPrefs.Save();

                        // Trigger event to save to server 
                        lastCachedThemeIndex.Value = idx;

                        // Save the last cached one
                        LastCachedLocalEnvironmentThemeIndex = idx;
                    });
            }

            void UploadConfigAfterLocalCachedForAWhile()
            {
                // Throttle waits ten seconds with no new index and emits only the latest, so
                // indexes 1, 2 and 3 picked within ten seconds upload just 3, with one telemetry
                // event. The telemetry name casts the index to ThemeName, so an index with no enum
                // member shows as its number.
                lastCachedThemeIndex
                    .Where(idx => idx != null)
                    .Select(idx => idx.Value)
                    .Throttle(TimeSpan.FromSeconds(10))
                    .Subscribe(themeIndex =>
                    {
                        // Local save
                        foreach (var kvp in PersonalSavedDataHandler.TotalData.data)
                        {
                            // Writes the index into every saved-data entry before the upload.
                            kvp.Value.setting.environmentThemeIndex = themeIndex;
                        }

                        // Send to server
                        PersonalSavedDataHandler.SaveDataToServer((isOk) =>
                        {
                            Debug.Log($"[EnvironmentThemeModel][SaveEnvironmentThemeSettings] themeIndex:{themeIndex} SaveDataToServer isOk:{isOk}");
                            // Only a confirmed save updates the server cache; on failure
                            // PlayerPrefs still holds the index, which
                            // LoadEnvironmentThemeSettings reads first.
                            if (isOk)
                            {
                                Debug.Log($"[EnvironmentThemeModel][SaveEnvironmentThemeSettings] isOk so update LastCachedIndexFromServer");
                                LastCachedPersonalSavedDataEnvironmentThemeIndex = themeIndex;
                            }
                        });

                        // Send telemetry event
                        EventBus.TriggerEvent(new TelemetryEnvironmentThemeChangedEvent(((TelemetryEnvironmentThemeChangedEvent.ThemeName)themeIndex).ToString(), lastClickedOrbBtnIndex));

                    });
            }

            CacheConfigToLocal();
            UploadConfigAfterLocalCachedForAWhile();
        }

        /// <summary>
        /// Priority: the per-user PlayerPrefs value, then the server-loaded static value, then 0
        /// when neither exists.
        /// </summary>
        void LoadEnvironmentThemeSettings()
        {
            string key = GetUserThemeLocalCacheKey();
            int idx;

            // Cache at first
            if (PlayerPrefs.HasKey(key))
            {
                idx = PlayerPrefs.GetInt(key);
                Debug.Log($"[{nameof(EnvironmentThemeModel)}][{nameof(LoadEnvironmentThemeSettings)}] Index loaded from PlayerPrefs: " + idx);
            }
            else
            {
                idx = LastCachedPersonalSavedDataEnvironmentThemeIndex.GetValueOrDefault(0);
                Debug.Log($"[{nameof(EnvironmentThemeModel)}][{nameof(LoadEnvironmentThemeSettings)}] Index loaded from PersonalSavedData: " + idx);
            }

            // ReactiveProperty notifies only when the value differs, so reloading the same index
            // sets off no save.
            currentThemeIndex.Value = idx;
        }

        /// <summary>
        /// Keyed by the signed-in profile id, so each user on a device keeps a separate index.
        /// </summary>
        string GetUserThemeLocalCacheKey()
        {
            string keyPrefix = $"EnvironmentThemeIndex of user:";
            string myId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            return keyPrefix + myId;
        }
        #endregion

        #region Multiplayer
        /// <summary>
        /// CombineLatest emits when either the index or the hour changes; after both filters,
        /// Throttle sends only the latest pair once a second passes with no change.
        /// </summary>
        void SyncCurrentThemeFromHostToOtherUsers()
        {
            currentThemeIndex
                .CombineLatest(currentHostHour, (idx, hr) => new { idx, hr })
                .Where(_ => IsPersonalSavedDataLoaded())
                .Where(_ => IsInSelfPersonalOffice())
                .Throttle(TimeSpan.FromSeconds(1))
                .Do(x => print($"[{nameof(EnvironmentThemeModel)}][{nameof(SyncCurrentThemeFromHostToOtherUsers)}] idx:{x.idx} | hr:{x.hr}"))
                .Subscribe(x =>
                {
                    SendCurrentThemeToAllOtherUsers(x.idx, x.hr);
                });
        }

        void SendCurrentThemeToAllOtherUsers(int index, int hr)
        {
            MultiplayerMgr.SendChangeEnvironmentThemeMessage(index, hr, null);
        }

        void SendCurrentThemeToTargetUser(int index, int hr, string targetUserId)
        {
            MultiplayerMgr.SendChangeEnvironmentThemeMessage(index, hr, targetUserId);
        }

        /// <summary>
        /// Called by the presenter on orb clicks; outside the user's own office the request is
        /// dropped.
        /// </summary>
        internal void CheckHostAuthToChangeTheme(int index)
        {
            print($"[{nameof(EnvironmentThemeModel)}][{nameof(CheckHostAuthToChangeTheme)}] Try change to index:{index}");
            if (!IsInSelfPersonalOffice()) return;
            currentThemeIndex.Value = index;
        }
        #endregion

        bool IsPersonalSavedDataLoaded()
        {
            return LastCachedPersonalSavedDataEnvironmentThemeIndex != null;
        }

        internal void CacheLastClickedOrbBtnIndex(int index)
        {
            lastClickedOrbBtnIndex = index;
        }

        /// <summary>
        /// Needs session and room data, the personal office flag, the personal office scene, and
        /// the signed-in account as creator; a null anywhere gives false.
        /// </summary>
        bool IsInSelfPersonalOffice()
        {
            SessionDataHandler sessionData = VRMeetingDataManager.instance.SessionData;
            return sessionData != null
                && sessionData.CurrentFileRoomData != null
                && sessionData.CurrentFileRoomData.isPersonalOffice
                && sessionData.CurrentFileRoomData.customScene == VRMeetingJoinRoomManager.Instance.PersonalOfficeCustomScene
                && SocialManager.instance.IsSignInAccount(sessionData.CurrentFileRoomData.creator);
        }
    }
}
