using System.Linq;
using Backend;
using CommonComponent;
using VRMeeting;
using VRMeeting.Dialog;
using VerseHomeUI;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    public class SignInTests
    {
        // Job 3: the account that the platform signed in is signed in through the app's login manager and account
        // handler; its profile comes from the account service and its token goes with the backend calls; the app goes
        // on to the lobby.
        [Fact]
        public void PlatformAccountSignsInAndItsTokenReachesTheBackend()
        {
            AppSession.ForgetSavedSignIn();
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice Smith");
            string token = Tellemex.User.GetAccessToken();

            session.EnterLobby();

            Assert.Equal(new[] { "CheckSSOState", "SelectAccountState", "LoadPersonalResourceState", "CheckAndWaitTellemexState" },
                session.States.SkipWhile(s => s != "CheckSSOState").Take(4));
            var me = VRMeetingDataManager.instance.UsersData.Me;
            Assert.Equal(("alice-id", "Alice Smith", token), (me.Profile.Id, me.Profile.Name, me.Profile.TellemexToken));
            Assert.Equal(token, SocialManager.instance.GetAccessToken());
            Assert.Contains(session.Backend.Requests, r => r.Path == "WS/Profiles/v3/Me" && r.AuthKey == token);
            Assert.All(session.Backend.Requests.Where(r => r.Path.Contains("user/")), r => Assert.Equal(token, r.AuthKey));
        }
    
        // No account signed in on the platform: the sign-in fails with the code's own error, the failure dialog opens, and
        // its "Got it" signs out and goes back to the sign-in, which fails and asks again.
        [Fact]
        public void NoPlatformAccountOpensTheFailureDialogAndGotItGoesBackToTheSignIn()
        {
            AppSession.ForgetSavedSignIn();
            using var session = AppSession.Boot(new BackendServer(), null, null);
            ViverseHomeDialog dialog = null;
            session.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<ViverseHomeDialog>()) != null, "no failure dialog");
            EngineHost.RunFrames(3);

            Assert.True(VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"), session.Trace());
            Assert.Equal("SelectAccountState", session.States.Last());
            Assert.Equal(eLoginType.notLogin, SocialManager.instance.GetLoggedType());
            Assert.DoesNotContain(session.Backend.Requests, r => r.Path.Contains("user/"));

            session.States.Clear();
            dialog.OnClickConfirm();
            session.RunUntil("SelectAccountState");

            Assert.Equal(new[] { "DetermineNextRoomState", "LoadUserLoginSceneState", "CheckSSOState", "SelectAccountState" }, session.States);
            session.RunUntil(() => VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"), "the dialog did not open again");
        }
    }
}
