using System.Collections.Generic;
using System.Linq;
using Backend;
using CommonComponent;
using VRMeeting;
using VRMeeting.Dialog;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VerseHomeUI;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Each test boots its own session on a new backend, and the using declaration ends that
    /// session when the test ends.
    /// </summary>
    public class SignInTests
    {
        // The account that the platform signed in is signed in through the app's login manager and account
        // handler; its profile comes from the account service and its token goes with the backend calls; the app goes
        // on to the lobby.
        [Fact]
        public void PlatformAccountSignsInAndItsTokenReachesTheBackend()
        {
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice Smith");
            // The token is read before the lobby is entered. The checks below compare every
            // backend key with this one value, so a token that changed on the way would fail them.
            string token = Tellemex.User.GetAccessToken();

            session.EnterLobby();

            // SkipWhile drops the boot states that come before CheckSSOState. Only the four
            // sign-in states are checked, in order; any states after them are not checked.
            Assert.Equal(new[] { "CheckSSOState", "SelectAccountState", "LoadPersonalResourceState", "CheckAndWaitTellemexState" },
                session.States.SkipWhile(s => s != "CheckSSOState").Take(4));
            var me = VRMeetingDataManager.instance.UsersData.Me;
            Assert.Equal(("alice-id", "Alice Smith", token), (me.Profile.Id, me.Profile.Name, me.Profile.TellemexToken));
            Assert.Equal(token, SocialManager.instance.GetAccessToken());
            // This check needs the profile request to be there. The one below passes on its own
            // even if no "user/" request was made.
            Assert.Contains(session.Backend.Requests, r => r.Path == "WS/Profiles/v3/Me" && r.AuthKey == token);
            Assert.All(session.Backend.Requests.Where(r => r.Path.Contains("user/")), r => Assert.Equal(token, r.AuthKey));
        }
    
        // A second start of the app on the same device, the platform's account still signed in: the app signs in again by
        // itself with the platform's new token and goes on to the lobby without asking for a sign-in.
        [Fact]
        public void SecondStartKeepsThePlatformAccountSignedIn()
        {
            // The first session is ended before the second boot, so the second run starts fresh.
            // Its new backend holds only the second run's requests.
            using (var first = AppSession.Boot(new BackendServer(), "alice-id", "Alice Smith"))
            {
                first.EnterLobby();
            }

            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice Smith");
            session.EnterLobby();

            // The login menu is not there, so the user was never asked to sign in.
            Assert.Null(UnityEngine.Object.FindObjectOfType<TellemexUserLoginMenuController>());
            Assert.False(VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"));
            Assert.Equal(Tellemex.User.GetAccessToken(), VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken);
            Assert.Contains(session.Backend.Requests, r => r.Path.EndsWith("user/device") && r.AuthKey == Tellemex.User.GetAccessToken());
            // No email sign-in was requested, so the second sign-in used only the platform's
            // token.
            Assert.DoesNotContain(session.Backend.Requests, r => r.Path.EndsWith("email/sign-in"));
        }

        // No account signed in on the platform: the sign-in fails with the code's own error, the failure dialog opens, and
        // its "Got it" signs out and goes back to the sign-in, which fails and asks again.
        [Fact]
        public void NoPlatformAccountOpensTheFailureDialogAndGotItGoesBackToTheSignIn()
        {
            // A null ID and name mean the platform has no signed-in account.
            using var session = AppSession.Boot(new BackendServer(), null, null);
            ViverseHomeDialog dialog = null;
            // The dialog is captured inside the condition so it can be pressed later.
            session.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<ViverseHomeDialog>()) != null, "no failure dialog");
            // A few more frames let the states settle, so the last state is the one the app waits
            // in.
            EngineHost.RunFrames(3);

            Assert.True(VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"), session.Trace());
            Assert.Equal("SelectAccountState", session.States.Last());
            Assert.Equal(eLoginType.notLogin, SocialManager.instance.GetLoggedType());
            // No "user/" request went out, because there was no token to send.
            Assert.DoesNotContain(session.Backend.Requests, r => r.Path.Contains("user/"));

            // The list is cleared so the check below sees only the states that follow "Got it".
            session.States.Clear();
            RoomContentTests.Press(dialog, "nextBtn");
            session.RunUntil("SelectAccountState");

            Assert.Equal(new[] { "DetermineNextRoomState", "LoadUserLoginSceneState", "CheckSSOState", "SelectAccountState" }, session.States);
            // The second sign-in fails the same way, so the dialog opens again.
            session.RunUntil(() => VRMeetingDialogManager.instance.IsDialogOpened("FailedRefreshTokenDialog"), "the dialog did not open again");
        }
    

        // In viewer mode on a PC the app coming back from the background refreshes the account's token, which makes the sign-in
        // menu with its canvas web view; that web view initializes (its page loaded, drawn through its material) without an error.
        [Fact]
        public void SignInCanvasWebViewInitializesAsTheAppComesBack()
        {
            // Booting with the Windows player platform gives viewer mode on a PC.
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice Smith", platform: RuntimePlatform.WindowsPlayer);
            session.EnterLobby();
            // The log count is taken here so the final check reads only the lines logged after the
            // app came back.
            int logged = session.LogLines().Count;

            // Pausing and then resuming is the app going to the background and coming back.
            EngineHost.Pause(true);
            EngineHost.Pause(false);
            session.RunUntil(() => session.Logged("[TellemexUserLoginCanvasWebViewMenuControllerImpl::OnCanvasWebViewInitialized] Load Url"), "the canvas web view did not initialize");
            EngineHost.RunFrames(2);

            Assert.DoesNotContain(session.LogLines(logged), l => l.StartsWith("Exception") && l.Contains("WebView"));
        }

        // The sign-out button of the viewer's lobby asks in one message dialog (the PC's, not the phone's portrait one too), whose
        // cancel closes it with its buttons and texts (none show while it is closed); asked again and confirmed, the account is signed
        // out (its device taken off the backend) and the app goes back to the sign-in.
        [Fact]
        public void SignOutFromTheLobbyGoesBackToTheSignIn()
        {
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice Smith");
            session.EnterLobby();
            // The list is cleared so the final state check covers only what follows the sign-out.
            session.States.Clear();
            var quit = AppSession.Part<UnityEngine.UI.Button>(session.Find<VRMeeting.NoneVR.UICanvas.WaitLoginStateLoginCanvasController>(), "quitBtn");
            // the dialog on the screen (the app's current one) and which of its parts show
            System.Func<VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController> dialog = () => VRMeeting2DMenuManager.instance.GetViewerCommonDialog();
            System.Func<bool[]> shown = () => new[] { dialog().IsDialogDisplaying, dialog().confirmBtn.activeInHierarchy, dialog().cancelBtn.activeInHierarchy,
                dialog().message.gameObject.activeInHierarchy, dialog().title.gameObject.activeInHierarchy };
            // Empty texts are dropped, so a closed dialog gives an empty array.
            System.Func<string[]> texts = () => dialog().GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(text => text.text).Where(text => text != "").ToArray();

            Assert.Equal(new[] { false, false, false, false, false }, shown());
            Assert.Empty(texts());
            // The instance is kept to show that the same dialog (the PC's) opens, not a different
            // one.
            var landscape = dialog();
            quit.onClick.Invoke();
            Assert.Same(landscape, dialog());
            Assert.Equal(new[] { true, true, true, true, true }, shown());
            // Exactly one message dialog in the scene is showing, so the portrait one did not open
            // as well.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<VRMeeting.NoneVR.UICanvas.CommonMessageDlgCanvasController>(), d => d.IsDialogDisplaying);
            // All three labels must be among the shown texts. Other texts, such as the title and
            // message, may be there too.
            Assert.Subset(new HashSet<string>(texts()), new HashSet<string> { "Sign out", "Cancel", "Don't show this again" });
            RoomContentTests.Press(dialog(), "cancelBtn");
            session.RunUntil(() => !dialog().IsDialogDisplaying, "the dialog stayed");
            Assert.Equal(new[] { false, false, false, false, false }, shown());
            Assert.Empty(texts());

            // This is the second time asking; this time it is confirmed.
            quit.onClick.Invoke();
            RoomContentTests.Press(dialog(), "confirmBtn");
            session.RunUntil("SelectAccountState");

            Assert.Equal(new[] { "CheckSSOState", "SelectAccountState" }, session.States);
            // Signing out deletes the device on the backend.
            Assert.Contains(session.Backend.Requests, r => r.Method == "DELETE" && r.Path.Contains("user/device"));
        }

        // The viewer lobby's options menu is closed until the user's selfie is pressed, which opens it with each button
        // labelled with its option's name; pressing the selfie again closes it, and so does its close option.
        [Fact]
        public void TheLobbysSelfieOpensAndClosesTheOptionsMenu()
        {
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice Smith");
            session.EnterLobby();
            var menu = session.Find<VRMeeting.NoneVR.LoginOptionsMenuController>();
            var selfie = AppSession.Part<UnityEngine.UI.Button>(session.Find<VRMeeting.NoneVR.ViewerSelfieController>(), "ItemClick");
            // The button's name is "ButtonClick" followed by the option's number; here that number
            // is Close's value.
            var close = AppSession.Part<UnityEngine.UI.Button>(menu, "ButtonClick" + (int)VRMeeting.NoneVR.OptionsMenuButtons.Close);
            Assert.False(close.gameObject.activeInHierarchy);

            selfie.onClick.Invoke();
            Assert.True(close.gameObject.activeInHierarchy);
            // The buttons are numbered 0 to 4. The ?. makes a button with no text give null, so
            // the comparison fails instead of throwing.
            Assert.Equal(new[] { "Close", "Avatar", "Settings", "Sign out", "Send log" }, Enumerable.Range(0, 5)
                .Select(option => AppSession.Part<UnityEngine.UI.Button>(menu, "ButtonClick" + option).GetComponentInChildren<TMPro.TextMeshProUGUI>()?.text));
            selfie.onClick.Invoke();
            Assert.False(close.gameObject.activeInHierarchy);
            // The menu is opened again, this time to close it through its close option.
            selfie.onClick.Invoke();
            close.onClick.Invoke();
            Assert.False(close.gameObject.activeInHierarchy);
        }
    }
}
