using System;
using Backend;
using CommonComponent;
using Photon.Pun;
using VRMeeting;

namespace Program.Tests
{
    // The app as a user runs it for the voice, address book and chat tests: Alice signed in on the platform, on a headset
    // when one is named (a PC otherwise), with the app's static switches as a fresh process has them; into a room from
    // the lobby.
    internal sealed class CommunicateApp : IDisposable
    {
        public readonly AppSession Session;
        public BackendServer Backend => Session.Backend;

        public CommunicateApp(string headset)
        {
            // Both address book switches are static and outlive a test; they are set before Boot
            // so the app starts with them on, whatever an earlier test left.
            AddressBookUtils.IsSupportFriendGraph = true;
            AddressBookUtils.IsSupportBusinessCommunity = true;
            // A fresh start reads the language tables that ship with the app (an earlier test may have set its own).
            SmartLocalization.LanguageManager.ResetInstance();
            Session = AppSession.Boot(new BackendServer(), "alice-id", "Alice", headset: headset);
        }

        public void Dispose()
        {
            // Photon is quit before the session goes. The protocols go back to https and wss,
            // which the friend graph tests swap for plain http and ws.
            PhotonNetwork.ApplicationQuit();
            FriendGraph.Constants.HTTPS_PROTOCAL = "https://";
            FriendGraph.Constants.WS_PROTOCAL = "wss";
            Session.Dispose();
        }

        // From the start into the room the user types in the lobby.
        public void IntoRoom()
        {
            // EnterLobby is called only while the wait login state has not been reached yet.
            if (!Session.States.Contains("WaitLoginState"))
            {
                Session.EnterLobby();
            }
            Backend.AddRoom("room-1", "pw", creator: "alice-id");
            Session.JoinRoom("room-1", "pw");
        }
    }
}
