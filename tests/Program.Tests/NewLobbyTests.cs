using System;
using System.Linq;
using Backend;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.NewLobby;
using Xunit;

namespace Program.Tests
{
    // The new lobby (the app started with -NewLobby), in viewer mode: the avatar choice leads to its landing, whose menu
    // buttons (avatar creator, recalibration, settings, height, sign-out) and office list work from there.
    public class NewLobbyTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test boots its own session with
        /// -NewLobby, and Dispose ends it.
        /// </summary>
        private readonly AppSession session = AppSession.Boot(new BackendServer(), "alice-id", "Alice", args: new[] { "-NewLobby" });

        public void Dispose()
        {
            session.Dispose();
        }

        private NewlobbyMenuBtnController EnterLanding()
        {
            // Runs until the state machine reaches the landing, so the menu is there to be found.
            session.EnterLobby("NewLobbyLandingState");
            return session.Find<NewlobbyMenuBtnController>();
        }

        // A button of the menu (its part of that name) pressed.
        private static void Press(Component menu, string button)
        {
            // A right-hand press with an empty input; the menus act on the press down.
            AppSession.Part<InteractButton>(menu, button).OnPressDown(Hand.RIGHT, new InputInfo());
        }

        private void RunUntilBackAtTheLanding()
        {
            // The landing appears in the state history once on entry and again on return, so a
            // count of two means back. This assumes the landing was entered exactly once before.
            session.RunUntil(() => session.States.Count(s => s == "NewLobbyLandingState") == 2, "not back at the landing");
        }

        // The landing follows the avatar choice, in the lobby scene; its sign-out button asks (its box ticks), and once confirmed
        // the account is signed out (its device taken off the backend) and the app quits.
        [Fact]
        public void AvatarChoiceLeadsToTheLandingWhoseSignOutSignsOutAndQuits()
        {
            var menu = EnterLanding();
            // Only the last two states are compared, so the boot states before the avatar choice
            // do not matter.
            Assert.Equal(new[] { "AvatarSetupState", "NewLobbyLandingState" }, session.States.Skip(session.States.Count - 2));
            Assert.Equal("LobbyScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.NotNull(menu.GetComponentInParent<NewLobbyLandingController>());

            Press(menu, "signOutBtn");
            var confirm = session.Find<CommonConfirmMessageMenuController>();
            AppSession.Part<UnityEngine.UI.Button>(confirm, "CheckBoxClicked").onClick.Invoke();
            // Ticking the box shows its checked mark; the confirm below comes after it.
            Assert.True(AppSession.Part<GameObject>(confirm, "checkedBoxObj").activeSelf);
            AppSession.Part<UnityEngine.UI.Button>(confirm, "ConfirmButtonClicked").onClick.Invoke();
            // Signing out goes through the backend before the quit, so frames run until the host
            // reports the quit.
            session.RunUntil(() => EngineHost.HasQuit, "the app did not quit");
            // Signing out removes this device on the backend with a DELETE to the user/device
            // path.
            Assert.Contains(session.Backend.Requests, r => r.Method == "DELETE" && r.Path.Contains("user/device"));
        }

        // The settings button opens the settings menu.
        [Fact]
        public void SettingsButtonOpensTheSettingsMenu()
        {
            Press(EnterLanding(), "settingsBtn");
            Assert.NotNull(session.Find<PDSGlobalSettingsMenuController>());
        }

        // The height typed in the height menu (one centimetre up from the default 1.70 m, after its unit button showed
        // feet and back and its default button undid two centimetres) is kept as the standing height on the backend, and the
        // app goes back to the landing; its recalibrate button opens the calibration.
        [Fact]
        public void EditedHeightIsKeptAndRecalibrateOpensTheCalibration()
        {
            var menu = EnterLanding();
            Press(menu, "editHeightBtn");
            var height = session.Find<HeightInformationMenuController>();
            var view = session.Find<HeightInformationMenuView>();
            // The first press shows feet; the second at 132 goes back to metres, so the digit
            // presses below count in centimetres.
            AppSession.Part<UnityEngine.UI.Button>(height, "UnitButtonClicked").onClick.Invoke();
            Assert.True(AppSession.Part<GameObject>(view, "imperialUnitSelected").activeSelf);
            AppSession.Part<UnityEngine.UI.Button>(height, "UnitButtonClicked").onClick.Invoke();
            // Worked height: 1.70 goes up twice to 1.72, the default button sets it back to 1.70,
            // and one more up gives 1.71.
            Press(view, "digit2UpButton");
            Press(view, "digit2UpButton");
            AppSession.Part<UnityEngine.UI.Button>(height, "DefaultHeightButtonClicked").onClick.Invoke();
            Press(view, "digit2UpButton");
            AppSession.Part<UnityEngine.UI.Button>(height, "ConfirmButtonClicked").onClick.Invoke();
            RunUntilBackAtTheLanding();

            // Compared to three decimal places, since the height is a float.
            Assert.Equal(1.71f, VRMeetingDataManager.instance.UsersData.Me.StandPoseHmdHeight, 3);
            // The backend write is asynchronous, so its stored data is polled. The JSONPath "$.."
            // finds standingHeight at any depth, within 0.001 of 1.71.
            session.RunUntil(() => Math.Abs((float)Newtonsoft.Json.Linq.JObject.Parse(session.Backend.GetPersonalData("alice-id"))
                .SelectToken("$..standingHeight") - 1.71f) < 0.001f, "the height was not kept");

            // The menu is looked up again after the return rather than reusing the one found
            // before the height menu.
            Press(session.Find<NewlobbyMenuBtnController>(), "recalibrationBtn");
            Assert.NotNull(session.Find<CalibrationMenuController>());
            Assert.Equal("CalibrationState", session.States.Last());
        }

        // The avatar creator button opens the avatar creator (its avatar app page's "created" and its refresh read the avatars again; its name
        // editor's keyboard closes on its close key, and the editor keeps the name typed); its save button uploads the avatar in use and sets it as the account's active one; the save menu's message
        // closes and the app goes back to the landing.
        [Fact]
        public void AvatarCreatorSavesTheAvatarAndGoesBackToTheLanding()
        {
            Press(EnterLanding(), "avatarCreatorBtn");
            var creator = session.Find<NewLobbyAvatarCreatorMenuController>();
            // The mask is shown while the avatars are being read, so its going away means the read
            // has answered.
            var mask = AppSession.Part<GameObject>(creator, "maskObj");
            // no avatar of my own yet: the avatar app page, whose "created" reads the avatars and goes on to the creator
            var view = session.Find<NewLobbyAvatarCreatorMenuView>();
            Assert.True(AppSession.Part<GameObject>(view, "avatarAppPage").activeSelf);
            session.RunUntil(() => !mask.activeSelf, "the avatars were not read");
            // Counts the avatar reads so far, so the wait after "created" passes only on a new
            // read.
            int read = session.Backend.Requests.Count(r => r.Method == "GET" && r.Path.EndsWith("v1/avatars"));
            AppSession.Part<UnityEngine.UI.Button>(session.Find<NewLobbyAvatarAppMenuController>(), "AvatarCreatedBtnClick").onClick.Invoke();
            Assert.True(AppSession.Part<GameObject>(view, "avatarCreatorPage").activeSelf);
            session.RunUntil(() => session.Backend.Requests.Count(r => r.Method == "GET" && r.Path.EndsWith("v1/avatars")) > read, "the avatars were not read again");
            AppSession.Part<UnityEngine.UI.Button>(creator, "RefreshBtnClick").onClick.Invoke();
            // The refresh shows the mask at once, before the read answers.
            Assert.True(mask.activeSelf);
            session.RunUntil(() => !mask.activeSelf, "the avatars were not read again");
            // its name editor: its keyboard's close key closes the keyboard; the name typed on it and checked is kept
            AppSession.Part<UnityEngine.UI.Button>(creator, "EditNameClick").onClick.Invoke();
            var keys = session.Find<MultiLanguageKeyboardController>();
            Press(keys.GetComponentInChildren<KeyboardControlBtnController>(), "closeBtn");
            Assert.False(keys.gameObject.activeSelf);
            AppSession.Part<UnityEngine.UI.Button>(creator, "EditNameClick").onClick.Invoke();
            var keyboard = keys.GetComponentInChildren<MultiLanguageKeyboardBaseController>();
            // Sixteen backspaces clear the name already in the editor, assumed to be at most
            // sixteen characters, and "\n" submits the new one.
            AppSession.TypeOnKeys(keyboard, new string('\b', 16) + "alicia\n");
            Press(session.Find<NewLobbyNameEditorMenuController>(), "checkBtn");
            session.RunUntil(() => VRMeetingDataManager.instance.UsersData.Me.Profile.Name == "alicia", "the name was not kept");
            // Matches the exact JSON text, with no spaces around the colon.
            Assert.Contains("\"userName\":\"alicia\"", session.Backend.GetPersonalData("alice-id"));

            AppSession.Part<UnityEngine.UI.Button>(creator, "SaveBtnClick").onClick.Invoke();
            RunUntilBackAtTheLanding();

            var account = session.Backend.GetAccount("alice-id");
            // The avatar saved last is the newest in the account's list and becomes its active
            // one.
            Assert.Equal(account.Avatars.Last().Id, account.CurrentAvatarId);
            // The app keeps the avatar id as a string, so the backend id is compared through
            // ToString.
            Assert.Equal(account.CurrentAvatarId.ToString(), VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarId);
        }

        // The office list's refresh button lists the personal offices the user was invited to; its edit mode deletes one picked.
        [Fact]
        public void OfficeListRefreshListsTheOfficesIWasInvitedTo()
        {
            // A personal office owned by Bob, with Alice invited, so it is one of the offices the
            // refresh should list for her.
            var office = session.Backend.AddRoom("555000111", "1111", creator: "bob-id");
            office.IsPersonalOffice = true;
            office.OwnerName = "Bob";
            office.Invited.Add("alice-id");
            EnterLanding();

            Press(session.Find<NewLobbyOfficeListController>(), "refreshButton");

            var item = session.Find<OfficeItemController>();
            Assert.Equal(("555000111", "Bob"), (item.MeetingId, item.OwnerName));
            // the offices only, and the list sized to them (no throw)
            Assert.Equal(new[] { "555000111" }, UnityEngine.Object.FindObjectsOfType<OfficeItemController>().Select(office => office.MeetingId));
            // The list's refresh logs under this name only when it goes wrong, so no such line
            // means the list was sized to the offices without a throw.
            Assert.False(session.Logged("NewLobbyOfficeListController.RefreshRoomListView"));
            // in the list's edit mode the office picked is deleted from the list
            var list = session.Find<NewLobbyOfficeListController>();
            Press(list, "editButton");
            AppSession.Part<UnityEngine.UI.Button>(item, "OfficeClicked").onClick.Invoke();
            // In edit mode a click marks the office as picked instead of entering it.
            Assert.True(item.IsToggle);
            AppSession.Part<UnityEngine.UI.Button>(list, "DeleteButtonClicked").onClick.Invoke();
            // The deleted office's item is deactivated, not destroyed, so it can still be read
            // here.
            Assert.False(item.gameObject.activeSelf);
        }
    }
}
