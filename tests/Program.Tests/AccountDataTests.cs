using System;
using System.IO;
using System.Linq;
using Backend;
using CommonComponent;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.BI;
using VRMeeting.NoneVR.UICanvas;
using Xunit;

namespace Program.Tests
{
    // The account's data after sign-in (its consents) and BI, from the start in viewer mode.
    public class AccountDataTests : IDisposable
    {
        /// <summary>
        /// Each test boots its own session here. xUnit makes a new instance per test and calls
        /// Dispose after it, so each session is torn down.
        /// </summary>
        private AppSession session;

        public void Dispose()
        {
            session?.Dispose();
        }

        // After sign-in the app loads the account's data: device registration, maintenance, saved data, the consents
        // the account gave before (saved legal agreement, usage tracking answer on the admin console), avatar profile and
        // business community; then it moves on to CheckAndWaitTellemex.
        [Fact]
        public void SignedInAccountLoadsItsDataAndMovesOn()
        {
            session = AppSession.Boot(new BackendServer(), "alice-id", "Alice");
            session.RunUntil("CheckAndWaitTellemexState");

            // The state right after SelectAccountState must be LoadPersonalResourceState.
            // ElementAt throws if no state follows it.
            Assert.Equal("LoadPersonalResourceState", session.States.SkipWhile(s => s != "SelectAccountState").ElementAt(1));
            var server = session.Backend;
            Assert.Single(server.GetAccount("alice-id").Devices);
            // The usage tracking answer comes from the admin console's record.
            Assert.True(VRMeetingDataManager.instance.UsersData.Me.HasSetApplicationUsageTracking);
            Assert.Equal(1, VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting);
            Assert.True(VRMeetingDataManager.instance.PersonalSavedData.TotalData.AgreeLegalInformation);
            string token = Tellemex.User.GetAccessToken();
            // Every user request must carry the signed-in token. set_data_collect must not be
            // sent, because the account already answered on the admin console.
            Assert.Contains(server.Requests, r => r.Path.EndsWith("avatars") && r.AuthKey == token);
            Assert.All(server.Requests.Where(r => r.Path.Contains("user/")), r => Assert.Equal(token, r.AuthKey));
            Assert.DoesNotContain(server.Requests, r => r.Path.EndsWith("user/set_data_collect"));
        }

        // The viewer's legal terms page of a new account (who has agreed to nothing yet), once it shows.
        private LoadPersonalResourceStateCanvasController LegalTerms(string accountId, string name)
        {
            session = AppSession.Boot(new BackendServer(), accountId, name, agreed: false);
            LoadPersonalResourceStateCanvasController canvas = null;
            session.RunUntil(() => (canvas = UnityEngine.Object.FindObjectOfType<LoadPersonalResourceStateCanvasController>()) != null
                && AppSession.Part<GameObject>(canvas, "altatroBusinessLegalUiRoot").activeSelf, "no legal terms");
            return canvas;
        }

        // A new account: the viewer's canvas shows the legal terms (whose privacy policy texts open its page), then the usage
        // tracking agreement; the user ticks "read" and agrees, turns tracking on and continues; the answers reach the backend before the app moves on.
        [Fact]
        public void NewAccountAgreesToTheLegalTermsAndUsageTrackingAndMovesOn()
        {
            var canvas = LegalTerms("bob-id", "Bob");
            // the privacy policy's texts open its page
            AppSession.Part<Button>(canvas, "PrivacyPolicyTextClick").onClick.Invoke();
            AppSession.Part<Button>(canvas, "BraribexPrivacyPolicyTextClick").onClick.Invoke();
            // Both texts open the same English privacy URL, so the exact log line appears twice.
            Assert.Equal(2, session.LogLines().Count(l => l == "Log: Application.OpenURL " + UrlUtils.PrivacyEN));
            var agree = AppSession.Part<Button>(canvas, "altatroBusinessAgreeButton");
            // Agree stays disabled until the "read" toggle is on.
            Assert.False(agree.interactable);
            AppSession.Part<Toggle>(canvas, "altatroBusinessReadedToggle").isOn = true;
            Assert.True(agree.interactable);
            agree.onClick.Invoke();
            session.RunUntil(() => AppSession.Part<GameObject>(canvas, "appUsageUiRoot").activeSelf, "no usage tracking agreement");
            AppSession.Part<Toggle>(canvas, "appUsageTrackingTurnOnToggle").isOn = true;
            AppSession.Part<Button>(canvas, "AppUsageDialogContinueButtonClick").onClick.Invoke();
            MovesOnAgreed("bob-id");
            Assert.Equal(1, VRMeetingDataManager.instance.UsersData.Me.ApplicationUsageTrackingSetting);
            // The agreement is saved with the account's data (the save may still be on its way).
            session.RunUntil(() => session.Backend.GetPersonalData("bob-id") is string text
                && Newtonsoft.Json.JsonConvert.DeserializeObject<VRMeeting.SavedData.Data.TotalData>(text).AgreeLegalInformation, "agreement not saved");
        }

        // Disagreeing with the legal terms signs the account out and takes the device registered at the start of the
        // state off the account; the account data is not taken further.
        [Fact]
        public void DisagreeingWithTheLegalTermsSignsTheAccountOut()
        {
            var canvas = LegalTerms("carol-id", "Carol");
            // The token is taken before disagreeing, because sign-out empties it; the DELETE below
            // must carry this old token.
            string token = Tellemex.User.GetAccessToken();
            AppSession.Part<Button>(canvas, "DisagreeClick").onClick.Invoke();
            session.RunUntil(() => string.IsNullOrEmpty(SocialManager.instance.GetAccessToken())
                && session.Backend.GetAccount("carol-id").Devices.Count == 0, "not signed out");

            Assert.Contains(session.Backend.Requests, r => r.Method == "DELETE" && r.Path.Contains("user/device/") && r.AuthKey == token);
            Assert.DoesNotContain("CheckAndWaitTellemexState", session.States);
            Assert.False(session.Backend.GetAccount("carol-id").AgreeLegal);
        }

        // On a headset: a new account's legal dialogue and usage tracking dialogue; the user agrees (the agreement to the
        // terms of use is recorded on the backend), leaves the tracking switch off as it shows and continues; the answers reach
        // the backend and the app moves on.
        [Fact]
        public void NewAccountOnAHeadsetAgreesInTheLegalDialogues()
        {
            session = AppSession.Boot(new BackendServer(), "dan-id", "Dan", agreed: false, headset: "VIVE Focus 3");
            AppSession.Part<Button>(session.Find<OmniLegalDialogueController>(), "AgreeButtonClicked").onClick.Invoke();
            var tracking = session.Find<OmniUsageTrackingController>();
            // The switch starts off. Continuing without touching it must store 0 on the backend.
            Assert.False(AppSession.Part<Toggle>(tracking, "AgreeToggleChanged").isOn);
            AppSession.Part<Button>(tracking, "ContinueButtonClicked").onClick.Invoke();
            session.RunUntil("CheckAndWaitTellemexState");
            var account = session.Backend.GetAccount("dan-id");
            Assert.True(account.AgreeLegal);
            Assert.Equal(0, account.DataCollect["application_usage_tracking"]);
            // The terms-of-use record may land after the state change, so this polls rather than
            // asserting at once.
            session.RunUntil(() => account.AgreedTermOfUse, "the agreement to the terms of use was not recorded");
        }

        // The app moves on with the answers on the backend: the legal terms agreed to, usage tracking on.
        private void MovesOnAgreed(string accountId)
        {
            session.RunUntil("CheckAndWaitTellemexState");
            Assert.True(session.Backend.GetAccount(accountId).AgreeLegal);
            Assert.Equal(1, session.Backend.GetAccount(accountId).DataCollect["application_usage_tracking"]);
        }

        // The boot scene's BI manager records the app's going to the background (the host pauses it); the record
        // carries the account only when the account's usage tracking answer on the admin console is yes.
        [Fact]
        public void BIDataPointsCarryTheAccountOnlyWithUsageTrackingConsent()
        {
            // Runs once without consent and once with it. The using disposes each run before the
            // next boot.
            foreach (int consent in new[] { 0, 1 })
            {
                using var run = AppSession.Boot(new BackendServer(), "erin-id", "Erin");
                // Set before the run goes on, so the app reads this answer while loading the
                // account.
                run.Backend.GetAccount("erin-id").DataCollect["application_usage_tracking"] = consent;
                run.RunUntil("AvatarSetupState");
                string file = VRMeetingBIManager.instance.LogFilePath;
                // Counts the lines already written so that only lines from the pause are parsed.
                // For example, with 3 earlier lines, Skip(3) leaves the pause record. A file not
                // yet written counts as 0.
                int written = File.Exists(file) ? File.ReadAllLines(file).Length : 0;

                EngineHost.Pause(true);

                // ReadAllLines throws if the pause wrote no file. Last throws if it wrote no new
                // line.
                var pause = File.ReadAllLines(file).Skip(written).Select(JObject.Parse).Last();
                Assert.Equal("App pause", (string)pause["ev"]);
                // A missing key and a JSON null both cast to null, so either passes when consent
                // is 0.
                Assert.Equal(consent == 1 ? "erin-id" : null, (string)pause["account_id"]);
            }
        }
    }
}
