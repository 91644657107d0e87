using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Backend;
using CommonComponent;
using Photon.Pun;
using TMPro;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.AppEvents;
using VRMeeting.Menu;
using Xunit;

namespace Program.Tests
{
    // The app run from its start as its user runs it, for the tests that need a signed-in user, the lobby or a room:
    //   var session = AppSession.Boot(backend, "alice-id", "Alice");  // a fresh app: the backend stand-in (started here)
    //        // and the app's settings pointed at it, the account signed in on the platform (null: none; the backend's
    //        // account of that id, or a new one, gets the platform's token; it is a returning one that agreed to the
    //        // terms unless agreed: false), the headset that the platform reports (headset: "VIVE Focus 3"; none: viewer
    //        // mode), the boot scene created; nothing run yet; args: the start's arguments ("-NewLobby")
    //   session.RunUntil("AvatarSetupState");          // runs frames until the app enters the state (fails with the trace)
    //   session.EnterLobby();                          // from the start to the lobby (WaitLogin, or with -NewLobby
    //                                                  // EnterLobby("NewLobbyLandingState")): signs in, confirms the avatar
    //   session.JoinRoom("123456789", "4321");         // types the room ID and password into the lobby's login menu and
    //                                                  // confirms; runs until the app is online in the room (onKeys: true,
    //                                                  // on a headset: typed on the VR keyboard's keys)
    // session.States lists the states entered, session.Trace() the backend's requests and the last log lines,
    // session.Logged(text) whether a log line holds the text, session.LogLines(mark) the log lines since a count of them;
    // session.Listen<T>(handler) listens to an app event until Dispose; session.Find<T>() is the menu of that type the app
    // shows; AppSession.Part<T>(menu, name) is a part of a menu (its child of that name); AppSession.OtherPlayerJoins(id, name)
    // is another client's player joining the room.
    // Dispose signs the account out of the platform, takes the listeners off and stops the backend.
    public sealed class AppSession : IDisposable
    {
        public readonly BackendServer Backend;
        public readonly IStateManager StateManager;
        public readonly List<string> States = new List<string>();
        private readonly List<string> log = new List<string>();
        private readonly Callback<GoingToEnterAppStateEvent> onEnter;
        private readonly List<Action> stopListening = new List<Action>();

        private AppSession(BackendServer backend, string accountId, string publicName, bool agreed, RuntimePlatform platform, string headset, string[] args)
        {
            // The engine is reset first, so that the statics set below belong to this session and
            // not to the last test's objects.
            EngineHost.Reset();
            // Viewer mode turns the controllers' input off for the whole app (a static switch, also as the last run's objects
            // go); a fresh start has it on.
            IInputManager.DisableInput(false);
            // A 360 picture sets the viewer's camera zoom for the whole app (a static; at 0 the view turns back as the keys
            // turn it); a fresh start has none.
            NoneVRPlayerUtils.ResetViewerCameraZoomDeltaRatio();
            // The arguments the app is started with (-NewLobby, a room's -roomid=… -guestcode=…), and its flow as a new process has it.
            ExtendArgumentUtils.LoadArguments(args);
            // These flow flags are statics that outlive a session in the same process; left set,
            // they would send the next boot to an error return, the office or offline home.
            VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = VRMeetingAppFlowSupportingData.IsErrorBackToLobby = false;
            VRMeetingAppFlowSupportingData.IsBackToOfflineHome = VRMeetingAppFlowSupportingData.IsRegisterCurrentDevice = false;
            VRMeetingAppFlowSupportingData.ClearVisitedStates();
            // This is the platform that the app reads; Boot defaults it to LinuxPlayer.
            Application.platform = platform;
            // Events registered and a Photon connection left by an earlier session in this process
            // are dropped before the boot.
            EventManager.CleanupEvents();
            PhotonNetwork.ApplicationQuit();
            // The log is hooked before the backend and the boot start, so Trace holds the lines
            // from the very start.
            Application.logMessageReceivedThreaded += OnLog;
            Backend = backend;
            // The backend must be started before its addresses are written into the data folder
            // from which the app reads them at boot.
            backend.Start();
            backend.WriteServerConfig(Application.persistentDataPath);
            backend.WriteAccountConfig(Application.persistentDataPath);
            ViveRegisterApp.Reload();
            // The account is signed out first, so with accountId null no account from an earlier
            // session stays signed in.
            Tellemex.User.SignOut();
            if (accountId != null)
            {
                Start.Boot.SignInOnPlatform(backend, accountId, publicName);
                if (agreed)
                {
                    // Only an agreed account is marked as having used the app; with agreed: false
                    // the same account boots as a first start.
                    Start.Boot.UsedTheAppBefore(backend, accountId);
                }
            }
            Start.Boot.WearHeadset(headset);
            StateManager = Start.Boot.CreateBootScene(TextWriter.Null);
            // The listener is added after the boot scene is created, but before any frame has run,
            // so States misses no state.
            onEnter = e => States.Add(Start.Boot.StateName(e.stateToEnter));
            EventBus.StartListeningEvent(onEnter);
        }

        public static AppSession Boot(BackendServer backend, string accountId, string publicName, bool agreed = true,
            RuntimePlatform platform = RuntimePlatform.LinuxPlayer, string headset = null, params string[] args)
        {
            return new AppSession(backend, accountId, publicName, agreed, platform, headset, args);
        }

        public void Dispose()
        {
            EventBus.StopListeningEvent(onEnter);
            // Every listener from Listen is removed here, as is the one that records the states.
            stopListening.ForEach(stop => stop());
            Tellemex.User.SignOut();
            Application.logMessageReceivedThreaded -= OnLog;
            Backend.Dispose();
            // The arguments are cleared, so that a later boot without args does not inherit
            // -NewLobby or a room ID.
            ExtendArgumentUtils.LoadArguments(null);
        }

        private void OnLog(string message, string stack, LogType type)
        {
            // logMessageReceivedThreaded can fire on other threads, so every read and write of log
            // holds its lock; the stack is kept only for exceptions.
            lock (log) log.Add(type + ": " + message + (type == LogType.Exception ? "\n" + stack : ""));
        }

        public void Listen<T>(Action<T> handler)
        {
            var callback = new Callback<T>(handler);
            EventBus.StartListeningEvent(callback);
            stopListening.Add(() => EventBus.StopListeningEvent(callback));
        }

        public bool Logged(string text)
        {
            lock (log) return log.Any(l => l.Contains(text));
        }

        public List<string> LogLines(int since = 0)
        {
            lock (log) return log.Skip(since).ToList();
        }

        public string Trace()
        {
            string requests = string.Join("\n", Backend.Requests.Select(r => r.Method + " " + r.Path + " " + r.AuthKey));
            // Trace gives the states, every backend request and the last 120 log lines; with 500
            // lines, for example, it skips 380.
            lock (log) return string.Join(", ", States) + "\n" + requests + "\n" + string.Join("\n", log.Skip(Math.Max(0, log.Count - 120)));
        }

        public void RunUntil(Func<bool> condition, string what, int frames = 6000)
        {
            // Pause runs after each failed check: it sleeps 1 ms and still returns false, so 6000
            // frames wait at least about 6 s for the backend's threads.
            Assert.True(EngineHost.RunUntil(() => condition() || Pause(), frames), what + "\n" + Trace());
        }

        public void RunUntil(string state, int frames = 6000)
        {
            // This counts a state entered at any time in the session, not the current one, so a
            // state passed before the call ends the wait at once.
            RunUntil(() => States.Contains(state), "the app did not enter " + state, frames);
        }

        private static bool Pause()
        {
            Thread.Sleep(1);
            return false;
        }

        // From the start to the lobby: the app signs in by itself and the user confirms the avatar choice.
        public void EnterLobby(string lobbyState = "WaitLoginState")
        {
            RunUntil("AvatarSetupState");
            AvatarSelectionMenuController menu = null;
            RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<AvatarSelectionMenuController>()) != null, "no avatar selection menu");
            // The menu is pressed only after it has run three frames, not in the frame in which it
            // appears.
            EngineHost.RunFrames(3);
            Part<UnityEngine.UI.Button>(menu, "ConfirmButton").onClick.Invoke();
            RunUntil(lobbyState);
        }

        // In the lobby the user types the room ID and password into the login menu and confirms; the app joins the room and
        // runs on until it is online in it with its devices.
        public void JoinRoom(string roomId, string password, bool onKeys = false)
        {
            LoginMenuController menu = null;
            RunUntil(() => (menu = UnityEngine.Object.FindObjectOfType<LoginMenuController>()) != null, "no login menu");
            EngineHost.RunFrames(2);
            if (onKeys)
            {
                // (on a headset: each field pressed opens the VR keyboard, on whose keys its text is typed and entered)
                Part<UnityEngine.UI.Button>(menu, "RoomIdTextboxClicked").onClick.Invoke();
                TypeOnKeys(Find<MultiLanguageKeyboardBaseController>(), roomId + "\n");
                Part<UnityEngine.UI.Button>(menu, "PasswordTextboxClicked").onClick.Invoke();
                TypeOnKeys(Find<MultiLanguageKeyboardBaseController>(), password + "\n");
            }
            else
            {
                Part<TMP_InputField>(menu, "roomIdInputField").text = roomId;
                Part<TMP_InputField>(menu, "passwordInputField").text = password;
            }
            // This is cleared, so that the wait below ends on this join's data and not on a room
            // joined earlier.
            ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData = null;
            // The press is posted to the engine's context, so it runs in a frame on the engine's
            // side and not straight from the test.
            EngineHost.Context.Post(_ => Part<UnityEngine.UI.Button>(menu, "confirmButton").onClick.Invoke(), null);
            RunUntil(() => ManagerComponent<VRMeetingJoinRoomManager>.Instance.LastJoinedFileRoomData != null, "not online in the room with its devices");
        }

        // The menu (or other part) of type T that the app shows: runs until an active one is there, then a few frames on.
        public T Find<T>() where T : Component
        {
            T found = null;
            // Only an active object counts, so a copy of the menu inside a hidden hierarchy is
            // passed over.
            RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy)) != null, "no " + typeof(T).Name);
            EngineHost.RunFrames(3);
            return found;
        }

        // A part of a menu as the user sees it: the nearest object of that name in the menu's hierarchy or its prefab's (a
        // prefab holds each part that a field references on a child named after the field), or its component of the type.
        internal static T Part<T>(Component owner, string name)
        {
            // The search walks up from the owner: the first ancestor whose subtree, inactive parts
            // included, holds the name wins, so the nearest part is taken.
            for (Transform holder = owner.transform; holder != null; holder = holder.parent)
            {
                Transform part = holder.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name);
                if (part != null)
                {
                    // GameObject is not a component, so it is taken from the Transform; for any
                    // other T, a part without that component gives null.
                    return typeof(T) == typeof(GameObject) ? (T)(object)part.gameObject : part.GetComponent<T>();
                }
            }
            // This is reached only when no ancestor's subtree holds the name.
            throw new InvalidOperationException(owner.name + " has no part " + name);
        }

        // The text typed on the keys of the VR keyboard that the user sees (of its shown case): a character's key, " " its space key,
        // "\b" its back key, "\n" its enter key.
        internal static void TypeOnKeys(Component keyboard, string text)
        {
            foreach (char c in text)
            {
                // The default GetComponentsInChildren skips inactive keys, so a character that
                // only the hidden case has finds no key and First throws.
                if (c == '\b') Part<UnityEngine.UI.Button>(keyboard, "BackEnter").onClick.Invoke();
                else keyboard.GetComponentsInChildren<VRMeeting.Menu.InteractionMenu.InteractButton>().First(key => key.name == (c == ' ' ? "whiteSpaceBtnObj"
                    : c == '\n' ? "enterKeyObj" : c.ToString())).OnPressDown(Hand.RIGHT, new InputInfo());
            }
        }

        // Another client's player joins the room through the Photon server (the room's callbacks hear of it on the next frame).
        public static Photon.Realtime.Player OtherPlayerJoins(string playerId, string playerName)
        {
            var player = PhotonNetwork.NetworkingClient.JoinOtherPlayer(playerId, playerName,
                PhotonNetworkUtility.CreatePlayerProperties(new PlayerInfo { playerId = playerId, playerName = playerName }));
            EngineHost.RunFrames(2);
            return player;
        }
    }
}
