using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backend;
using CommonComponent;
using Photon.Pun;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Menu;
using VRMeeting.Security;
using VRMeeting.States.AppStates;
using Xunit;

namespace Program.Tests
{
    public class MeetingRoomTests : IDisposable
    {
        private const string RoomKey = "0123456789abcdef0123456789abcdef";
        private const string RoomIv = "fedcba9876543210";

        private BackendServer backend;
        private readonly List<string> log = new List<string>();

        private void OnLog(string message, string stack, LogType type)
        {
            lock (log) log.Add(type + ": " + message + (type == LogType.Exception ? "\n" + stack : ""));
        }

        // What the backend received and the app's last log lines, for a failing assertion.
        private string Trace()
        {
            string requests = backend == null ? "" : string.Join("\n", backend.Requests.Select(r => r.Method + " " + r.Path + " " + r.Body));
            lock (log) return requests + "\n" + string.Join("\n", log.Skip(Math.Max(0, log.Count - 80)));
        }

        // The backend stand-in, the app's server setting pointed at it, the app booted up to the account choice and
        // the account's sign-in token in the user's profile.
        private void OpenBackend()
        {
            EngineHost.Reset();
            Application.logMessageReceivedThreaded += OnLog;
            PhotonNetwork.ApplicationQuit();
            backend = new BackendServer();
            backend.Start();
            backend.WriteServerConfig(Application.persistentDataPath);
            backend.AddAccount("alice-id", "alice-token", "Alice");
            backend.SetRoomCipher(RoomKey, RoomIv);

            Start.Boot.RunUntilWaiting(Start.Boot.CreateBootScene(TextWriter.Null), 20000);
            VRMeetingDataManager.instance.UsersData.Me.Profile.Id = "alice-id";
            VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken = "alice-token";
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= OnLog;
            backend?.Dispose();
            File.Delete(Path.Combine(Application.persistentDataPath, VRMeetingLicenseManager.LICENSE_CONFIG_FILENAME));
        }

        private static bool Pause()
        {
            Thread.Sleep(4);
            return false;
        }

        #region Job 6: join a room by room ID and password

        private class LoginMenu
        {
            public TMP_InputField RoomId;
            public TMP_InputField Password;
            public TMP_Text Error;
            public Button Confirm;
        }

        // The lobby login menu as its prefab holds it (input fields, error text and confirm button wired), the Photon
        // app keys in the licence config (encrypted with the rooms' cipher), then the WaitLogin state entered.
        private static VRMeetingWaitLoginState EnterWaitLogin()
        {
            GameObject prefab = VRMeetingPrefabManager.instance.LobbyPrefab.MenuPrefabsCategory.loginMenuPrefab;
            var controller = prefab.GetComponent<LoginMenuController>();
            Wire(controller, "roomIdInputField", Child<TMP_InputField>(prefab, "RoomId"));
            Wire(controller, "passwordInputField", Child<TMP_InputField>(prefab, "Password"));
            Wire(controller, "errorMessageText", Child<TextMeshProUGUI>(prefab, "Error"));
            Wire(controller, "confirmButton", Child<Button>(prefab, "Confirm"));

            File.WriteAllText(Path.Combine(Application.persistentDataPath, VRMeetingLicenseManager.LICENSE_CONFIG_FILENAME),
                "{\"photon\":{\"appId\":\"" + Encrypted("photon-app") + "\",\"voiceAppId\":\"" + Encrypted("photon-voice") + "\"}}");

            LanguageManager.Instance.RegisterLanguage("en-US", new Dictionary<string, string>
            {
                ["STRING_FTUE_LoginMenuErr_IncorrectInfo"] = "The room ID or password is incorrect.",
                ["STRING_FTUE_LoginMenuErr_EmptyField"] = "Enter the room ID and password.",
                ["STRING_Web_Request_Error_MeetingRoom_NotStart"] = "The meeting has not started yet.",
            });
            LanguageManager.Instance.ChangeLanguage("en-US");

            var state = new GameObject("WaitLogin").AddComponent<VRMeetingWaitLoginState>();
            state.EnterState();
            return state;
        }

        // The app keys are kept as the hex of their AES cipher with the rooms' key and IV.
        private static string Encrypted(string text)
        {
            return Convert.ToHexString(SecurityUtils.EncryptBinary(System.Text.Encoding.UTF8.GetBytes(text), RoomKey, RoomIv));
        }

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        private static void Wire(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static LoginMenu OpenedMenu()
        {
            LoginMenuController controller = null;
            Assert.True(EngineHost.RunUntil(() => (controller = UnityEngine.Object.FindObjectOfType<LoginMenuController>()) != null, 10), "no login menu");
            EngineHost.RunFrames(2);
            return new LoginMenu
            {
                RoomId = controller.transform.Find("RoomId").GetComponent<TMP_InputField>(),
                Password = controller.transform.Find("Password").GetComponent<TMP_InputField>(),
                Error = controller.transform.Find("Error").GetComponent<TMP_Text>(),
                Confirm = controller.transform.Find("Confirm").GetComponent<Button>(),
            };
        }

        // Types the room and password, confirms, and runs frames until the state asks for the next state or the menu shows an error.
        private static int? Join(LoginMenu menu, string roomId, string password)
        {
            int? next = null;
            Callback<StateToChangeEvent> onChange = e => next = e.stateToTransit;
            EventBus.StartListeningEvent(onChange);
            try
            {
                menu.RoomId.text = roomId;
                menu.Password.text = password;
                EngineHost.Context.Post(_ => menu.Confirm.onClick.Invoke(), null);
                EngineHost.RunUntil(() => next != null || !string.IsNullOrEmpty(menu.Error.text) || Pause(), 5000);
                return next;
            }
            finally
            {
                EventBus.StopListeningEvent(onChange);
            }
        }

        // Job 6: the room ID and password typed into the lobby's login menu are sent as the join request; the backend's
        // answer becomes the session's room data, the area address the storage server, and the state goes on to the wait state.
        [Fact]
        public void RoomIdAndPasswordJoinTheRoomAndGoOnToTheWaitState()
        {
            OpenBackend();
            backend.AddRoom("123456789", "4321", creator: "bob-id", description: "Design review");
            VRMeetingWaitLoginState state = EnterWaitLogin();
            LoginMenu menu = OpenedMenu();

            int? next = Join(menu, "123456789", "4321");

            Assert.True((int)VRMeetingStateEnum.WaitState == next, Trace());
            RequestRecord join = Assert.Single(backend.Requests, r => r.Path.EndsWith("meetingarea/joinroom"));
            Assert.Equal("alice-token", join.AuthKey);
            Assert.Contains("\"roomId\":\"123456789\"", join.Body);

            var session = VRMeetingDataManager.instance.SessionData;
            Assert.True(session.CurrentFileRoomData.success);
            Assert.Equal(backend.GetRoom("123456789").Token, session.CurrentFileRoomData.token);
            Assert.Equal("Design review", session.CurrentFileRoomData.description);
            Assert.False(session.CurrentMeetingRoomData.IsHost);
            Assert.Equal(backend.BaseUrl + "api/meetingroomstorage/v1/", ManagerComponent<WebRequestManager>.Instance.ServerUrl);
            Assert.Contains("alice-id", backend.GetRoom("123456789").Present);
            state.ExitState();
        }

        // A password that isn't the room's: the backend refuses, the menu shows the incorrect-info error and the state stays.
        [Fact]
        public void WrongPasswordShowsTheIncorrectInfoErrorAndStaysInTheLogin()
        {
            OpenBackend();
            backend.AddRoom("123456789", "4321");
            VRMeetingWaitLoginState state = EnterWaitLogin();
            LoginMenu menu = OpenedMenu();

            int? next = Join(menu, "123456789", "9999");

            Assert.Null(next);
            Assert.True("The room ID or password is incorrect." == menu.Error.text, Trace());
            Assert.Null(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData);
            Assert.Empty(backend.GetRoom("123456789").Present);
            state.ExitState();
        }

        #endregion

        #region Job 7: book a room and list my meetings

        private AccountBaseResult Call(Action<AccountHelperCallBack> call)
        {
            // Called from the frame loop, as the app's menus call it.
            AccountBaseResult result = null;
            EngineHost.Context.Post(_ => call(r => result = r), null);
            Assert.True(EngineHost.RunUntil(() => result != null || Pause(), 5000), "no answer\n" + Trace());
            return result;
        }

        // Job 7: a weekly meeting booked for two weeks makes two rooms, and the meeting list of those weeks holds both.
        [Fact]
        public void BookedWeeklyMeetingIsListedAsMyMeetings()
        {
            OpenBackend();
            var helper = new WebServiceRoomManagementHelper();
            long start = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds();
            var booking = new BookMeetingRoomRequestInfo
            {
                areaKey = "us01",
                customScene = "",
                description = "Weekly sync",
                recurringType = "weekly",
                recurringLength = 2,
                startTimeStamp = start,
                endTimeStamp = start + 3600,
            };

            AccountBaseResult booked = Call(cb => helper.BookMeetingRoom(booking, cb));
            Assert.Equal(1, booked.nResultCode);
            Assert.Equal(2, ((List<MeetingRoomInfo>)booked.GetResultObject()).Count);
            RequestRecord request = Assert.Single(backend.Requests, r => r.Path.EndsWith("MeetingArea/CreateRecurringMeeting"));
            Assert.Equal("alice-token", request.AuthKey);

            AccountBaseResult listed = Call(cb => helper.GetMeetingRoomList(start - 60, start + 8 * 24 * 3600, cb));
            Assert.Equal(1, listed.nResultCode);
            var meetings = (List<MeetingRoomInfo>)listed.GetResultObject();
            Assert.Equal(new[] { start, start + 7 * 24 * 3600 }, meetings.Select(m => m.startTime).ToArray());
            Assert.All(meetings, m =>
            {
                Assert.Equal(("Weekly sync", "alice-id", "Alice", true), (m.description, m.creator, m.ownerName, m.isRecurring));
                Assert.Equal(backend.GetRoom(m.roomId).Password, m.partCode);
                Assert.Equal(m.startTime + 3600, m.endTime);
            });
        }

        // Without a sign-in token the list fails at once and nothing is sent.
        [Fact]
        public void WithoutASignedInTokenNothingIsAskedAndTheListFails()
        {
            OpenBackend();
            VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken = "";
            var helper = new WebServiceRoomManagementHelper();

            AccountBaseResult listed = Call(cb => helper.GetMeetingRoomList(0, long.MaxValue, cb));

            Assert.Equal((int)SIGN_UP_FAILED.UserDataInvalid, listed.nResultCode);
            Assert.Null(listed.GetResultObject());
            Assert.DoesNotContain(backend.Requests, r => r.Path.EndsWith("/meeting"));
        }

        #endregion
    }
}
