using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Backend;
using Newtonsoft.Json.Linq;
using CommonComponent;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.HostControl;
using VRMeeting.HostControl;
using VRMeeting.Multiplayer;
using VRMeeting.Session;
using Xunit;

namespace Program.Tests
{
    public class MeetingPlatformTests : IDisposable
    {
        private AppSession session;
        private BackendServer backend;

        public void Dispose()
        {
            session?.Dispose();
            // the next test reads the language tables again
            SmartLocalization.LanguageManager.ResetInstance();
        }

        // Into the room: the app started with the account signed in on the platform (Alice unless another is named), the
        // lobby reached, the backend's room joined with the code given (the host code makes the user its host) by typing it
        // into the lobby's login menu (a personal office through its own state, as the login menu goes on).
        private void EnterRoom(string roomId, string code, Action<BackendServer> given = null, string accountId = "alice-id")
        {
            CommonComponent.VRSystem.ConnectedHeadSetName = null;
            session = AppSession.Boot(new BackendServer(), accountId, accountId.Replace("-id", ""));
            backend = session.Backend;
            if (backend.GetAccount("alice-id") == null)
            {
                backend.AddAccount("alice-id", "alice-token", "Alice");
            }
            backend.AddRoom(roomId, "pw", creator: "alice-id", hostCode: "host-1", isPersonalOffice: roomId.StartsWith("office"));
            given?.Invoke(backend);
            session.EnterLobby();
            session.JoinRoom(roomId, code);
        }

        // Another client's player joins the room: the Photon server adds it to the room and tells the room's callbacks.
        // The texts of the app's messages of that id sent to the other players since the mark.
        private static List<string> SentSince(int mark, VRMeetingMultiplayerMessageId id)
        {
            var sent = PhotonNetwork.NetworkingClient.SentRpcs;
            return sent.GetRange(mark, sent.Count - mark).Where(rpc => rpc.Value.Length > 2 && Equals(rpc.Value[1], (int)id))
                .Select(rpc => System.Text.Encoding.UTF8.GetString((byte[])rpc.Value[2])).ToList();
        }

        private string RoomToken => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

        // Job 39: the host mutes one participant and locks their teleport: the participant's client gets the Photon
        // message and the backend keeps the locks; the roles and permissions panel opens.
        [Fact]
        public void HostMutesAndLocksAParticipantThroughPhotonAndTheBackend()
        {
            EnterRoom("room-1", "host-1");
            AppSession.OtherPlayerJoins("bob-id", "bob-id");
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;

            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, "bob-id", true));
            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, "bob-id", true));

            Assert.True(EngineHost.RunUntil(() => backend.GetUserLock(RoomToken, "bob-id", "mute") && backend.GetUserLock(RoomToken, "bob-id", "lockTeleport"), 6000), session.Trace());
            Assert.False(backend.GetUserLock(RoomToken, "bob-id", "lockShare"));
            Assert.Contains(SentSince(mark, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlMute), m => m.Contains("bob-id"));
            Assert.Contains(SentSince(mark, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlLockTeleport), m => m.Contains("bob-id"));

            EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
            EngineHost.RunFrames(5);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.HostControl.UI.RolesAndPermissionsPanelController>());

            EventBus.TriggerEvent(new VRMeeting.Events.PDS.UI.Panel.PDSOpenHostControlPanelEvent(CommonComponent.Hand.RIGHT, null));
            EngineHost.RunFrames(5);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.PDS.UI.Panel.PDSPanelHostControlController>());
        }

        // A command for a user who isn't in the room names only that user: no one in the room is muted (the backend
        // keeps it for that user, as the device records locks of users who aren't in yet).
        [Fact]
        public void HostCommandForAUserNotInTheRoomMutesNoOneInIt()
        {
            EnterRoom("room-1", "host-1");
            AppSession.OtherPlayerJoins("bob-id", "bob-id");
            int mark = PhotonNetwork.NetworkingClient.SentRpcs.Count;

            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockUseMic, "carol-id", true));

            Assert.True(EngineHost.RunUntil(() => backend.GetUserLock(RoomToken, "carol-id", "mute"), 6000), session.Trace());
            Assert.All(SentSince(mark, VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageHostControlMute), m => Assert.DoesNotContain("bob-id", m));
            Assert.False(backend.GetUserLock(RoomToken, "bob-id", "mute"));
        }

        // A participant who joined with the participant code isn't the host: the backend refuses their lock.
        [Fact]
        public void LockFromAParticipantIsRefusedByTheBackend()
        {
            EnterRoom("room-1", "pw");
            AppSession.OtherPlayerJoins("bob-id", "bob-id");
            Assert.False(VRMeetingDataManager.instance.UsersData.Me.IsHost);

            EventBus.TriggerEvent(new HostControlUiTriggerLockEvent(HostControlCommand.LockTeleport, "bob-id", true));

            Assert.True(EngineHost.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("hostcontrol/setuserslockteleport")), 6000), session.Trace());
            EngineHost.RunFrames(10);
            Assert.False(backend.GetUserLock(RoomToken, "bob-id", "lockTeleport"));
        }

        // Job 40: a joining player is listed with their role and leaves the list when they go; the profile panel opens.
        [Fact]
        public void JoiningPlayersAreListedWithTheirRolesAndTheProfileOpens()
        {
            EnterRoom("room-1", "host-1");
            AppSession.OtherPlayerJoins("bob-id", "bob-id");
            EngineHost.RunFrames(5);

            var users = VRMeetingDataManager.instance.UsersData;
            Assert.NotNull(users.GetOnlineUser("bob-id"));
            Assert.True(users.Me.IsHost);
            Assert.False(users.GetOnlineUser("bob-id").IsHost);

            EventBus.TriggerEvent(new VRMeeting.Events.UsersProfile.OpenOrCloseUserProfilePanelEvent());
            EngineHost.RunFrames(5);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.UsersProfile.UserProfilePanelController>());
        }

        // Job 43: the host shares a table and takes a seat at it: the backend keeps the table with its owner and the
        // seat with the user in it.
        [Fact]
        public void SharedTableAndTakenSeatAreKeptOnTheBackend()
        {
            EnterRoom("room-1", "host-1");

            EventBus.TriggerEvent(new VRMeeting.Events.TableEvents.RequestShareTableEvent(VRMeeting.Table.TableShape.Universal, VRMeeting.Table.TableSize.Small, "alice-id"));
            Assert.True(EngineHost.RunUntil(() => backend.GetTables(RoomToken).Length == 1, 6000), session.Trace());
            Assert.Equal("alice-id", (string)backend.GetTables(RoomToken)[0]["UserGuid"]);

            EventBus.TriggerEvent(new VRMeeting.Events.TableEvents.RequestLockToSeatEvent("alice-id", 2));
            Assert.True(EngineHost.RunUntil(() => (string)backend.GetTables(RoomToken)[0]["Seats"][2]["UserGuid"] == "alice-id", 6000), session.Trace());
        }

        // Job 43: a big screen opening turns the room's appearance to its modified theme, closing it turns it back.
        [Fact]
        public void OpeningABigScreenChangesTheRoomsTheme()
        {
            EnterRoom("room-1", "host-1");
            var screen = new GameObject("BigScreen");
            var appearance = RoomAppearanceChangeDevice.instance;

            EventBus.TriggerEvent(new VRMeeting.Events.MonitorOpenStartEvent(screen));
            Assert.Equal(RoomAppearanceChangeDevice.RoomAppearanceState.Modified, appearance.CurrentRoomAppearanceState);
            Assert.True(EngineHost.RunUntil(() => appearance.CurrentRoomAppearanceValue == 1f, 300));

            EventBus.TriggerEvent(new VRMeeting.Events.MonitorCloseStartEvent(screen));
            Assert.Equal(RoomAppearanceChangeDevice.RoomAppearanceState.Original, appearance.CurrentRoomAppearanceState);
            Assert.True(EngineHost.RunUntil(() => appearance.CurrentRoomAppearanceValue == 0f, 300));
        }

        // Job 46: the room's portal device reads the portal destinations (deep links by UI tag) from the backend and
        // hands them to the room's portal posters.
        [Fact]
        public void PortalDestinationsAreReadAndHandedToThePosters()
        {
            VRMeeting.Altatro.Portal.AltatroHomeDeeplinkSettingsModel settings = null;
            // listened for once the app has started (its start takes the listeners off), before it enters the room
            EnterRoom("room-1", "host-1", b =>
            {
                b.AddDeeplinkSetting("PortalAtrium", "Atrium", "viverse://room/atrium");
                session.Listen<VRMeeting.Altatro.Events.AltatroRequestUpdateDeeplinkSettingsEvent>(e => settings = e.settings);
            });
            Assert.True(EngineHost.RunUntil(() => settings != null, 6000), session.Trace());
            var atrium = settings.FindByUiTag("PortalAtrium");
            Assert.NotNull(atrium);
            Assert.Equal("Atrium", atrium.Title);
            Assert.Equal("viverse://room/atrium", atrium.Uri);
        }

        // Job 48: the room's org meeting (its org and type) is read for the room's token as the room opens, and a notification
        // tells the user the space's name.
        [Fact]
        public void OrgMeetingTypeIsReadForTheRoomsToken()
        {
            EnterRoom("room-1", "host-1", b => b.AddOrgMeeting(b.GetRoom("room-1").Token, "org-1", "persistent", "Atrium"));

            var vfb = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance;
            Assert.True(EngineHost.RunUntil(() => vfb.GetOrgMeetingData(RoomToken) != null, 6000), session.Trace());
            Assert.Equal("org-1", vfb.GetOrgMeetingData(RoomToken).orgId);
            Assert.Equal("Atrium", vfb.GetOrgMeetingData(RoomToken).name);
            Assert.True(vfb.IsMeetingOrgTypePersistent(RoomToken));
            Assert.False(vfb.IsMeetingOrgTypeDynamic(RoomToken));
            Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectsOfType<VRMeeting.Notification.ViewerOmniCommonNotificationView>()
                .Any(v => AppSession.Part<TMPro.TextMeshProUGUI>(v, "messageText").text == "You are now in Atrium."), 600), session.Trace());
        }

        // Job 41: the host opens the assemble-group panel.
        [Fact]
        public void HostOpensTheAssembleGroupPanel()
        {
            EnterRoom("room-1", "host-1");
            AppSession.OtherPlayerJoins("bob-id", "bob-id");

            EventBus.TriggerEvent(new VRMeeting.Events.AssembleGroup.OpenOrCloseAssembleGroupPanelEvent());
            EngineHost.RunFrames(5);

            Assert.NotNull(UnityEngine.Object.FindObjectOfType<VRMeeting.AssembleGroup.UI.AssembleGroupPanelController>());
        }

        // Job 41: the host's summon, as the room's message of that player raises it, names me and a place: after its
        // count-down (its notice shown in the viewer's notifications) my avatar is moved there.
        [Fact]
        public void HostsSummonMovesMeToThePlaceItNames()
        {
            EnterRoom("room-1", "pw");
            AppSession.OtherPlayerJoins("bob-id", "bob-id");
            var target = new Vector3(3f, 0f, -2f);

            EventBus.TriggerEvent(new VRMeeting.GroupTeleportSummon.OtherPlayerSummonEvent("bob-id", new List<string> { "alice-id" },
                new List<Vector3> { target }, new List<Vector3> { Vector3.zero }, false));

            Transform head = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Assert.True(EngineHost.RunUntil(() => Vector3.Distance(head.position, target) < 0.01f, 900), session.Trace());
        }

        // Job 42: the teleporter moves the avatar to the target; in viewer mode the safe zone stays off (it's for VR only).
        [Fact]
        public void TeleporterMovesTheAvatarAndTheSafeZoneIsForVrOnly()
        {
            EnterRoom("room-1", "host-1");
            var target = new Vector3(-4f, 0f, 5f);

            EventBus.TriggerEvent(new VRMeeting.Events.TeleportEvents.StartTeleportingEvent(target, Vector3.forward));
            Transform head = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Assert.True(EngineHost.RunUntil(() => Vector3.Distance(head.position, target) < 0.01f, 300), session.Trace());

            Assert.True(CommonComponent.VRSystem.instance.IsNonVRMode);
            EventBus.TriggerEvent(new VRMeeting.Events.SafeZone.EnableSafeZoneEvent());
            Assert.False(VRMeeting.SafeZone.SafeZoneDevice.SelfEnableSafeZone);
        }

        // The texts of the app's notifications raised as the room is entered (listened for once the app has started, as its
        // start takes the listeners off) and then until the awaited one comes (6 s at most).
        private List<string> NoticesOnEntering(Action<BackendServer> given, string awaited)
        {
            var notices = new List<string>();
            EnterRoom("room-1", "host-1", b =>
            {
                given(b);
                session.Listen<VRMeeting.Altatro.VFB.Events.CreateOmniCommonNotificationEvent>(e => { lock (notices) notices.Add(e.message); });
            });
            EngineHost.RunUntil(() => { lock (notices) return notices.Contains(awaited); }, 6000);
            lock (notices) return notices.ToList();
        }

        // A dynamic session of the room that Alice created, with its reminder set a quarter of an hour before the start.
        private static void GivenSession(BackendServer b, string topic, long start, long end)
        {
            string token = b.GetRoom("room-1").Token;
            b.AddOrgMeeting(token, "org-1", "dynamic", "Atrium");
            b.AddDynamicSession("alice-id", new JObject
            {
                ["token"] = token, ["roomId"] = "room-1", ["topic"] = topic, ["startTimestamp"] = start, ["endTimestamp"] = end, ["remindBeforeStart"] = 900,
            });
        }

        // Job 47: in the org's room, my session that starts in five minutes fires its reminder with its topic, and the
        // room's agenda device lists it for this week.
        [Fact]
        public void SessionReminderFiresAndTheCalendarListsIt()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var notices = NoticesOnEntering(b => GivenSession(b, "Design review", now + 300, now + 2100), "Design review starts in 5 minutes.");
            Assert.Contains("Design review starts in 5 minutes.", notices);

            // the room's agenda device loads the week as the calendar does when it opens (AltatroCalendarController.OpenCalendar)
            var calendar = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.Calendar.CalendarDevice>();
            bool? listed = null;
            calendar.RefreshCalendar(DateTime.Now, DateTime.Now.AddDays(6), ok => listed = ok);
            Assert.True(EngineHost.RunUntil(() => listed != null, 3000), session.Trace());
            Assert.True(listed);
            Assert.Contains(calendar.ListSession.Concat(calendar.ListMultiDaySession), s => s.topic == "Design review");
        }

        // Job 47: in my office the dashboard's refresh reads my org and its spaces; the calendar's create button opens the
        // create-session ui with the calendar's slot, I type its topic, pick the org's dynamic space in my building and create
        // it: the backend adds the session with me in it and the calendar's week lists it.
        [Fact]
        public void SessionCreatedInTheCalendarIsAddedOnTheBackendAndListed()
        {
            EnterRoom("office-alice", "pw", b =>
            {
                b.GetRoom("office-alice").CustomScene = "PersonalOffice";
                b.AddOmcBuilding(new JObject { ["building_id"] = "bldg-1", ["name"] = "Head office" });
                b.AddOmcMember("alice-id", "org-1", "Acme", "bldg-1");
                string atrium = b.AddRoom("room-2", "pw2").Token;
                b.AddOrgMeeting(atrium, "org-1", "dynamic", "Atrium", "room-2", "", "bldg-1");
                b.AddOmcSpace(new JObject { ["space_id"] = atrium, ["name"] = "Atrium", ["photon_ccu"] = 20 });
                b.AddOrgMeeting("bldg-1", "org-1", "container", "Head office");
            });
            Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.Dashboard.AltatroDashboardController>() != null, 1200), session.Trace());
            Press(UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.Dashboard.AltatroDashboardController>().OnClickRefresh);
            Assert.True(EngineHost.RunUntil(() => ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.DynamicMeetings.Count == 1, 3000), session.Trace());

            UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.Calendar.AltatroCalendarController>().OnClickCreateSession();
            EngineHost.RunFrames(5);
            var ui = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionUiController>();
            var view = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.UI.VfbDynamicSessionUiView>();
            Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), Text(view, "multiDayStartDateText"));
            Assert.Equal(15 * 60, view.GetReminderSelectedTime());
            // the viewer's keyboard: the default topic taken back key by key, the new one typed and entered
            ui.OnSessionTopicInputBarClick();
            var keyboard = UnityEngine.Object.FindObjectOfType<VRMeeting.Menu.MultiLanguageKeyboardBaseController>();
            foreach (char c in view.GetTopicText()) keyboard.OnBackEnter();
            foreach (char c in "design review") keyboard.OnKeyEnter(c.ToString());
            keyboard.OnEnterKeyPressed();
            Press(ui.OnChooseSpaceBtnClick);
            var spaces = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.UI.VfbChooseDynamicSpaceUiController>();
            VRMeeting.Altatro.VFB.UI.VfbSingleSpaceItemController atrium = null;
            Assert.True(EngineHost.RunUntil(() => (atrium = UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbSingleSpaceItemController>(true)
                .FirstOrDefault(item => item.Data?.name == "Atrium")) != null, 3000), session.Trace());
            // the building picked in the spaces' drop-down shows its spaces
            spaces.OnDropDownListForContainerClick();
            var building = UnityEngine.Object.FindObjectsOfType<VRMeeting.Altatro.VFB.UI.VfbDropDownItemView>()
                .FirstOrDefault(item => (item.GetData() as VRMeeting.Altatro.VFB.UI.OrgMeetingTokenAndName)?.token == "bldg-1");
            Assert.True(building != null, session.Trace());
            building.OnDropDownItemBtnClick();
            Assert.True(atrium.gameObject.activeInHierarchy);
            Press(atrium.OnSingleSpaceItemClick);
            Press(ui.OnGoToSelectUsersUiBtnClick);
            Press(UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.VFB.VfbInviteParticipantPanelController>().OnCreateSessionButtonPress);
            Assert.True(EngineHost.RunUntil(() => backend.GetDynamicSessions().Length == 1, 3000), session.Trace());
            Assert.Equal("design review", (string)backend.GetDynamicSessions()[0]["topic"]);

            // the calendar's week lists it
            var calendar = UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.Calendar.CalendarDevice>();
            bool? listed = null;
            Assert.True(EngineHost.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("registeruservalidation")), 3000), session.Trace());
            calendar.RefreshCalendar(DateTime.Now, DateTime.Now.AddDays(6), ok => listed = ok);
            Assert.True(EngineHost.RunUntil(() => listed != null, 3000), session.Trace());
            Assert.Contains(calendar.ListSession.Concat(calendar.ListMultiDaySession), session => session.topic == "design review");
        }

        // A button pressed in the frame loop, where the app's awaited requests go on.
        private static void Press(Action handler)
        {
            EngineHost.Context.Post(_ => handler(), null);
            EngineHost.RunFrames(2);
        }

        private static string Text(object owner, string field)
        {
            return ((TMPro.TMP_Text)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).text;
        }

        // The reminder of a session that has ended is taken off the backend and shows nothing.
        [Fact]
        public void ReminderOfAnEndedSessionIsRemovedAndShowsNothing()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            EnterRoom("room-1", "host-1", b => GivenSession(b, "Old review", now - 7200, now - 3600));

            Assert.True(EngineHost.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("vfbdynamicsessionreminder/removemyreminder")), 6000), session.Trace());
            Assert.DoesNotContain(backend.Requests, r => r.Path.EndsWith("vfbdynamicsession/retrievedynamicsessionbyid"));
        }

        // Reminders are an org's: in a room that is no org meeting, the reminder device asks for none.
        [Fact]
        public void RoomWithoutAnOrgMeetingAsksForNoReminders()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            EnterRoom("room-1", "host-1", b => b.AddDynamicSession("alice-id", new JObject
            {
                ["token"] = b.GetRoom("room-1").Token, ["topic"] = "Design review", ["startTimestamp"] = now + 300, ["endTimestamp"] = now + 2100, ["remindBeforeStart"] = 900,
            }));

            Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<VRMeeting.Altatro.DynamicSessionReminderDevice>() != null, 3000), session.Trace());
            Assert.False(EngineHost.RunUntil(() => backend.Requests.Any(r => r.Path.EndsWith("vfbdynamicsessionreminder/retrievemyreminders")), 3000));
        }

        // Job 45: entering my own personal office makes me its owner.
        [Fact]
        public void EnteringMyOwnOfficeMakesMeItsOwner()
        {
            EnterRoom("office-alice", "pw");

            Assert.True(VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner);
            Assert.Equal(RoomUserRole.Owner, VRMeetingMultiplayerManager.instance.CurrentRoomUserRole);
            Assert.True(AppFlowUtils.IsLastOfficeOwner);
        }

        // Job 45: another user enters my office as a guest; the app keeps it as the last office they were a guest in.
        [Fact]
        public void AnotherUserEntersMyOfficeAsAGuest()
        {
            EnterRoom("office-alice", "pw", accountId: "bob-id");

            Assert.False(VRMeetingDataManager.instance.UsersData.Me.IsRoomOwner);
            Assert.Equal(RoomUserRole.Guest, VRMeetingMultiplayerManager.instance.CurrentRoomUserRole);
            Assert.False(AppFlowUtils.IsLastOfficeOwner);
            Assert.Equal(backend.GetRoom("office-alice").Token, AppFlowUtils.LastOfficeToken);
        }
    }
}
