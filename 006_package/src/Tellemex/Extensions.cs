/*
 * Adds a GetDetails extension on AppData that forwards to GetAppDetails on the store agency
 * singleton, passing the app itself.
 */
using System;
using Tellemex.CarVr;
using Tellemex.Data;

namespace Tellemex
{
    public static class Extensions
    {
        public static void GetDetails(this AppData app, Action<StoreAgency.Status, AppDetails, string> callback)
        {
            CarVr.StoreAgency.Instance.GetAppDetails(callback, app);
        }
    }
}
