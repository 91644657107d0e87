using System;
using System.Threading;
using FriendGraph;
using FriendGraph.Model;
using FriendGraphService;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Friend graph calls against a local CommunityServer that holds two accounts. xUnit makes an
    /// instance per test, so every test starts its own server and disposes it again.
    /// </summary>
    public class FriendGraphTests : IDisposable
    {
        private readonly CommunityServer server = new CommunityServer();
        private AppSession session;

        public FriendGraphTests()
        {
            server.AddAccount("alice-id", "alice-token", "Alice");
            server.AddAccount("bob-id", "bob-token", "Bob");
            server.Start();
        }

        // Called from the test itself: objects made outside a test would bind the runner's thread to the frame loop. The app's
        // start (no account signed in) creates the boot scene, whose friend graph manager holds its Configs asset.
        private FriendGraphManager OpenScene()
        {
            // Booted with no account signed in. The friend graph sessions below are made with
            // explicit ids and tokens instead.
            session = AppSession.Boot(new Backend.BackendServer(), null, null);
            // Plain http and ws, since the local server does not use TLS. Dispose puts back https
            // and wss because these values are static.
            Constants.HTTPS_PROTOCAL = "http://";
            Constants.WS_PROTOCAL = "ws";
            // Both the community and the sync service are pointed at the local server through the
            // CUSTOM host type.
            Utility.SetHost(Configs.BE_ServiceType.Community, Configs.BE_HostType.CUSTOM, server.Host);
            Utility.SetHost(Configs.BE_ServiceType.Sync, Configs.BE_HostType.CUSTOM, server.Host);

            // As VRMeetingAddressBookDataManager.InitFriendGraphSession sets it up.
            Singleton<FriendGraphManager>.Instance.Configs.CommunityHost = Configs.BE_HostType.CUSTOM;
            Singleton<FriendGraphManager>.Instance.Configs.SyncHost = Configs.BE_HostType.CUSTOM;
            return Singleton<FriendGraphManager>.Instance;
        }

        public void Dispose()
        {
            session?.Dispose();
            // The server is disposed before the static protocols are restored.
            server.Dispose();
            Constants.HTTPS_PROTOCAL = "https://";
            Constants.WS_PROTOCAL = "wss";
        }

        // Runs frames at a real pace until the call answers; a failure comes back as the SDK's ErrorResponse.
        private static (T result, ErrorResponse error) Call<T>(Action<CompletedCallback<T>, FailedCallback> call)
        {
            T result = default;
            ErrorResponse error = null;
            bool done = false;
            // Both callbacks set done, so a failure also ends the wait. On failure, result keeps
            // its default.
            call((s, t, r) => { result = r; done = true; }, (s, t, e) => { error = e; done = true; });
            // Pause sleeps 1 ms and always returns false. It slows each check without ending the
            // wait; only done ends it.
            Assert.True(EngineHost.RunUntil(() => done || Pause(), 5000), "no answer");
            return (result, error);
        }

        private static ErrorResponse Call(Action<CompletedCallback, FailedCallback> call)
        {
            // A call with no result is run as a bool call that reports true on success. Only its
            // error is returned, which is null on success.
            return Call<bool>((ok, fail) => call((s, t) => ok(s, t, true), fail)).error;
        }

        private static T Get<T>(Action<CompletedCallback<T>, FailedCallback> call)
        {
            var (result, error) = Call(call);
            // The error's text becomes the assert message, so a failing call shows the service's
            // answer.
            Assert.True(error == null, error?.ToString());
            return result;
        }

        private static bool Pause()
        {
            Thread.Sleep(1);
            return false;
        }

        [Fact]
        public void FriendRequestAcceptedMakesBothFriendsAndANoteReachesTheChatList()
        {
            FriendGraphManager manager = OpenScene();
            FriendGraphSession alice = manager.CreateSession("alice-id", "alice-token");
            FriendGraphSession bob = manager.CreateSession("bob-id", "bob-token");
            // One socket per session must be open before anything is sent, or the notifications of
            // this test could be missed.
            Assert.True(EngineHost.RunUntil(() => server.OpenSockets == 2 || Pause(), 5000), "notification sockets not open");

            IUsers found = Get<IUsers>((ok, fail) => alice.SearchUsers("bob", 0, 10, 0, ok, fail));
            IUserRelationship bobSeen = Assert.Single(found.Data);
            Assert.Equal(("Bob", FriendshipStatus.None), (bobSeen.Name, bobSeen.Status));

            // A null error means the request went through.
            Assert.Null(Call((ok, fail) => alice.SendFriendRequest(bobSeen, 0, ok, fail)));
            IUserRelationship aliceSeen = Assert.Single(Get<IUsers>((ok, fail) => bob.GetReceivedFriendRequests(0, 10, 0, ok, fail)).Data);
            Assert.Equal(("Alice", FriendshipStatus.ReceiveRequest), (aliceSeen.Name, aliceSeen.Status));
            // Alice's side of the same request shows as sent.
            Assert.Equal(FriendshipStatus.SendRequest, Assert.Single(Get<IUsers>((ok, fail) => alice.GetSendedFriendRequests(0, 10, 0, ok, fail)).Data).Status);

            Assert.Null(Call((ok, fail) => bob.AcceptFriendRequest(aliceSeen, 0, ok, fail)));
            IUserRelationship bobsFriend = Assert.Single(Get<IUsers>((ok, fail) => bob.GetFriendList(0, 10, 0, ok, fail)).Data);
            IUserRelationship alicesFriend = Assert.Single(Get<IUsers>((ok, fail) => alice.GetFriendList(0, 10, 0, ok, fail)).Data);
            // Each side's friend is matched by the other's Iri as first seen, not by name.
            Assert.Equal((aliceSeen.Iri, FriendshipStatus.Friend), (bobsFriend.Iri, bobsFriend.Status));
            Assert.Equal((bobSeen.Iri, FriendshipStatus.Friend), (alicesFriend.Iri, alicesFriend.Status));
            // Once accepted, the request is no longer pending for Bob.
            Assert.Empty(Get<IUsers>((ok, fail) => bob.GetReceivedFriendRequests(0, 10, 0, ok, fail)).Data);

            Assert.Null(Call((ok, fail) => alice.CreateNote(bobSeen.Iri, "Hi Bob", 0, ok, fail)));
            IChat chat = Assert.Single(Get<IChats>((ok, fail) => bob.GetChats(0, 10, 0, ok, fail)).Data);
            Assert.Equal((ChatType.Private_Chat, aliceSeen.Iri, "Alice"), (chat.Type, chat.TargetIri, chat.Name));
            // The single note leaves one unread in Bob's chat.
            Assert.Equal(("Hi Bob", "Alice", 1), (chat.Note.Content, chat.Note.Sender.Name, chat.ReadStatus.UnreadCount));

            manager.DestorySession("alice-id");
            manager.DestorySession("bob-id");
            // Destroying both sessions must close both sockets, so nothing stays open on the
            // server.
            Assert.True(EngineHost.RunUntil(() => server.OpenSockets == 0 || Pause(), 5000), "notification sockets not closed");
        }

        [Fact]
        public void WrongTokenAndNoteToANonFriendComeBackAsServiceErrors()
        {
            FriendGraphManager manager = OpenScene();
            // The token is not the one the server holds for alice-id, so every call on this
            // session fails.
            FriendGraphSession stale = manager.CreateSession("alice-id", "expired-token");
            ErrorResponse error = Call<IUsers>((ok, fail) => stale.GetFriendList(0, 10, 0, ok, fail)).error;
            Assert.NotNull(error);
            // The failure comes back as a backend error carrying the service's own code, not a
            // transport error.
            Assert.Equal(("40042", ErrorResponse.ErrorType.BE_ERROR), (error.Code, error.errorType));
            // This session is destroyed before another is made for the same account id.
            manager.DestorySession("alice-id");

            FriendGraphSession alice = manager.CreateSession("alice-id", "alice-token");
            // Bob was never made Alice's friend here, so the note to him is refused.
            error = Call((ok, fail) => alice.CreateNote(server.IriOf("bob-id"), "Hi", 0, ok, fail));
            Assert.Equal("40027", error?.Code);
            // The refused note leaves Alice with no chat.
            Assert.Empty(Get<IChats>((ok, fail) => alice.GetChats(0, 10, 0, ok, fail)).Data);
            manager.DestorySession("alice-id");
        }
    }
}
