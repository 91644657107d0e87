using System;
using System.Linq;
using Backend;
using UnityEngine;
using VRMeeting.NewLobby;
using Xunit;

namespace Program.Tests
{
    public class AccountRoomJoinAndBookingTests
    {
        // In the new lobby the calendar's "today" button asks the backend for the month's meetings and marks the days
        // of the user's own meetings (today's and one three days later), not those of a meeting she has no part in.
        [Fact]
        public void CalendarMarksTheDaysOfMyMeetings()
        {
            // Every boot here gives the same account and the -NewLobby argument, so the app opens
            // the new lobby's landing and not WaitLogin.
            using var session = AppSession.Boot(new BackendServer(), "alice-id", "Alice", args: new[] { "-NewLobby" });
            DateTime today = DateTime.Now, later = today.AddDays(3);
            foreach (var (id, creator, start) in new[] { ("111", "alice-id", today), ("222", "alice-id", later), ("333", "bob-id", today.AddDays(1)) })
            {
                // A DateTime from DateTime.Now is local, so the backend gets the local moment as
                // Unix seconds; each meeting then lasts 60 seconds.
                long startTime = new DateTimeOffset(start).ToUnixTimeSeconds();
                session.Backend.AddRoom(id, "pw", creator, startTime: startTime, endTime: startTime + 60);
            }
            session.EnterLobby("NewLobbyLandingState");

            var calendar = session.Find<NewLobbyCalendarController>();
            AppSession.Part<UnityEngine.UI.Button>(calendar, "GoBackTodayBtbPressed").onClick.Invoke();

            Func<CalendarDayTimeController[]> marked = () => UnityEngine.Object.FindObjectsOfType<CalendarDayTimeController>()
                .Where(day => AppSession.Part<GameObject>(day, "existEventMark").activeSelf).ToArray();
            // This waits for exactly two marks, so Bob's meeting on the next day, marked as well,
            // would keep the count at three and fail here.
            session.RunUntil(() => marked().Length == 2, "the days of my meetings are not marked");
            Assert.Equal(new[] { today.Day.ToString(), later.Day.ToString() }, marked().Select(day => day.Day));
            // The month's query must carry the token of the signed-in account.
            Assert.Contains(session.Backend.Requests, r => r.Path.EndsWith("v2/meeting") && r.AuthKey == Tellemex.User.GetAccessToken());
        }
    }
}
