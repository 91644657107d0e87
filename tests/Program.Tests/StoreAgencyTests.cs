using System;
using DeviceServices;
using Tellemex;
using Tellemex.CarVr;
using Tellemex.Data;
using Tellemex.Utility;
using UnityEngine;
using Xunit;
using Status = Tellemex.StoreAgency.Status;

namespace Program.Tests
{
    public class StoreAgencyTests
    {
        /// <summary>
        /// The platform is set to Android before the store service is installed.
        /// </summary>
        private static StoreService OnAndroid()
        {
            Application.platform = RuntimePlatform.Android;
            return StoreService.Install();
        }

        /// <summary>
        /// This relies on GetApps calling back before it returns. If it does not, this returns
        /// null.
        /// </summary>
        private static AppData[] Apps()
        {
            AppData[] apps = null;
            StoreAgency.Instance.GetApps((s, list, err) => apps = list);
            return apps;
        }

        [Fact]
        public void SignedInUserListsTheStoreAndOwnsNothingUntilBought()
        {
            var store = OnAndroid();
            // Starting from ERROR means a callback that never runs fails the check.
            Status signIn = Status.ERROR;
            StoreAgency.Instance.SignIn((s, msg) => signIn = s, "auth", "client", "secret");
            Assert.Equal(Status.SUCCESS, signIn);

            var apps = Apps();
            Assert.Equal(new[] { "Arcade", "Gallery", "Meeting" }, Array.ConvertAll(apps, a => a.title));

            AppDetails details = null;
            apps[1].GetDetails((s, d, err) => details = d);
            Assert.Equal("app.gallery", details.appData.id);
            Assert.Equal(AppData.OwnershipType.NotOwned, details.appData.Ownership);
            Assert.False(details.appData.IsOwned);
            Assert.False(details.appData.Available);
            Assert.True(apps[2].Available);

            // An end date 30 days ahead gives Subscribed and makes the app available. One a day in
            // the past gives Expired and does not.
            store.SetOwnership("app.gallery", DateTime.UtcNow.AddDays(30).ToUnixTime());
            store.SetOwnership("app.arcade", DateTime.UtcNow.AddDays(-1).ToUnixTime());
            apps = Apps();
            Assert.Equal(AppData.OwnershipType.Subscribed, apps[1].Ownership);
            Assert.True(apps[1].Available);
            Assert.Equal(AppData.OwnershipType.Expired, apps[0].Ownership);
            Assert.False(apps[0].Available);

            bool? signedIn = null;
            // After sign-out, every app reports NotSignedIn, whatever ownership was set before.
            StoreAgency.Instance.SignOut();
            StoreAgency.Instance.IsSignedIn(b => signedIn = b);
            Assert.False(signedIn);
            Assert.All(Apps(), a => Assert.Equal(AppData.OwnershipType.NotSignedIn, a.Ownership));
        }

        [Fact]
        public void ServiceErrorsReachTheCallerAsErrorWithTheMessage()
        {
            OnAndroid();
            // Starting from SUCCESS means a callback that never runs fails the check.
            Status status = Status.SUCCESS;
            string error = null;
            StoreAgency.Instance.GetUserProfile((s, profile, err) => { status = s; error = err; });
            Assert.Equal(Status.ERROR, status);
            Assert.Equal("not signed in", error);
        }

        /// <summary>
        /// An end date of -1 means not signed in and 0 means not owned. Each of the four
        /// consecutive large values maps to its own owned kind.
        /// </summary>
        [Theory]
        [InlineData(-1L, AppData.OwnershipType.NotSignedIn, false)]
        [InlineData(0L, AppData.OwnershipType.NotOwned, false)]
        [InlineData(7955078400000L, AppData.OwnershipType.Subscribed, true)]
        [InlineData(7955078400001L, AppData.OwnershipType.Consumer, true)]
        [InlineData(7955078400002L, AppData.OwnershipType.Beta, true)]
        [InlineData(7955078400003L, AppData.OwnershipType.Enterprise, true)]
        public void OwnershipSentinelDates(long endDate, AppData.OwnershipType expected, bool owned)
        {
            var app = AppData.FromJson("[{\"id\":\"x\",\"ownershipEndDate\":" + endDate + ",\"price\":{\"currency\":\"\"}}]")[0];
            Assert.Equal(expected, app.Ownership);
            Assert.Equal(owned, app.IsOwned);
        }
    }
}
