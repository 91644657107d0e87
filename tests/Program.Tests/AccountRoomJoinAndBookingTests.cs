using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
    public class AccountRoomJoinAndBookingTests : IDisposable
    {
        private AppSession session;
        private BackendServer backend;

        // The app started with Alice signed in on the platform (none: no account), run until it waits for the avatar choice
        // (or, without an account, in the account choice).
        private void OpenBackend(string accountId = "alice-id")
        {
            session = AppSession.Boot(new BackendServer(), accountId, "Alice");
            backend = session.Backend;
            session.RunUntil(accountId == null ? "SelectAccountState" : "AvatarSetupState");
        }

        public void Dispose()
        {
            session?.Dispose();
        }

        #region Job 7: book a room and list my meetings

        private AccountBaseResult Call(Action<AccountHelperCallBack> call)
        {
            // Called from the frame loop, as the app's menus call it.
            AccountBaseResult result = null;
            EngineHost.Context.Post(_ => call(r => result = r), null);
            session.RunUntil(() => result != null, "no answer", 20000);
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
            Assert.Equal(backend.GetAccount("alice-id").Token, request.AuthKey);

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

        // Without a signed-in account (the platform has none) the list fails at once and nothing is sent.
        [Fact]
        public void WithoutASignedInTokenNothingIsAskedAndTheListFails()
        {
            OpenBackend(accountId: null);
            var helper = new WebServiceRoomManagementHelper();

            AccountBaseResult listed = Call(cb => helper.GetMeetingRoomList(0, long.MaxValue, cb));

            Assert.Equal((int)SIGN_UP_FAILED.UserDataInvalid, listed.nResultCode);
            Assert.Null(listed.GetResultObject());
            Assert.DoesNotContain(backend.Requests, r => r.Path.EndsWith("/meeting"));
        }

        #endregion
    }
}
