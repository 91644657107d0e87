// Stand-in for the device's app store service (the Java class that the store agent calls through JNI).
// It answers from its own small catalogue; no app is owned unless a caller sets an ownership with SetOwnership.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace DeviceServices
{
    public class StoreService
    {
        public const string ClassName = "com.tellemex.storeagent.StoreAgent";

        public class App
        {
            public string id;
            public string title;
            public string category;
            public long verCode;
            public long updateTime;
            public float price;
            public bool installed;
        }

        public readonly List<App> Catalogue = new List<App>
        {
            new App { id = "app.meeting", title = "Meeting", category = "APP_OPENXR", verCode = 3, updateTime = 1700000000000L, price = 0f },
            new App { id = "app.gallery", title = "Gallery", category = "APP_2D", verCode = 7, updateTime = 1710000000000L, price = 4.99f },
            new App { id = "app.arcade", title = "Arcade", category = "APP_WAVEVR", verCode = 1, updateTime = 1690000000000L, price = 9.99f },
        };

        private readonly Dictionary<string, long> ownership = new Dictionary<string, long>();
        private string account;

        public bool SignedIn => account != null;

        /// <summary>Sets an app's ownership end date (Unix milliseconds), as the store's server would after a purchase.</summary>
        public void SetOwnership(string appId, long endDateUnixMs) { ownership[appId] = endDateUnixMs; }

        /// <summary>Puts this service behind the JNI bridge; calls to other Java classes go on to the previous bridge.</summary>
        public static StoreService Install()
        {
            var service = new StoreService();
            var previous = AndroidJavaObject.Bridge;
            AndroidJavaObject.Bridge = (cls, method, args) => cls == ClassName ? service.Handle(method, args) : previous?.Invoke(cls, method, args);
            return service;
        }

        private object Handle(string method, object[] args)
        {
            if (method == "isStage") return false;
            if (method != "call") return null;
            var function = (string)args[1];
            var a = args.Length > 2 && args[2] is string[] list ? list : new string[0];
            try
            {
                return Answer("SUCCESS", Call(function, a));
            }
            catch (Exception e)
            {
                return Answer("ERROR", e.Message);
            }
        }

        private static string Answer(string status, string message) => JsonConvert.SerializeObject(new { status, message });

        private string Call(string function, string[] a)
        {
            switch (function)
            {
                case "GetServiceInfo": return JsonConvert.SerializeObject(new { apiLevel = 3, minLevel = 1, versionCode = 3321, versionName = "3.3.2.1", packageName = ClassName, debug = false, stage = false });
                case "SignIn":
                    if (string.IsNullOrEmpty(a.FirstOrDefault())) throw new InvalidOperationException("no auth code");
                    account = a[0];
                    return "";
                case "SignOut": account = null; return "";
                case "IsSignedIn": if (!SignedIn) throw new InvalidOperationException("not signed in"); return "";
                case "GetUserProfile":
                case "GetCachedUserProfile": return JsonConvert.SerializeObject(new { userId = Account, accountId = account, publicName = account });
                case "GetAccountClientInfo": return JsonConvert.SerializeObject(new { clientId = Account, scope = "profile" });
                case "GetAuthCode": return "code-" + Account + "-" + a[0];
                case "GetAppToken": return JsonConvert.SerializeObject(new { accountId = Account, clientId = a[0], tokenType = "Bearer", accessToken = Guid.NewGuid().ToString("N"), scope = a[2] });
                case "AssignPreloadAppsToUser": _ = Account; return "";
                case "GetApps": return JsonConvert.SerializeObject(Sorted(Catalogue, a[0]).Select(ToJson));
                case "GetUserApps":
                    var mine = Catalogue.Where(x => ownership.ContainsKey(x.id) || x.installed);
                    if (a.Length > 1 && a[1] == "Installed") mine = mine.Where(x => x.installed);
                    if (a.Length > 1 && a[1] == "Uninstalled") mine = mine.Where(x => !x.installed);
                    return JsonConvert.SerializeObject(Sorted(mine, a[0]).Select(ToJson));
                case "GetAppDetails": return JsonConvert.SerializeObject(new { appData = ToJson(Find(a[0])), releaseTime = Find(a[0]).updateTime, developer = "Store", desc = Find(a[0]).title });
                case "DownloadInstall": Find(a[0]).installed = true; return "";
                case "CancelDownload": Find(a[0]); return "";
                case "Play": if (!Find(a[0]).installed) throw new InvalidOperationException("not installed"); return "";
                case "GetAppStatus": return JsonConvert.SerializeObject(new { state = Find(a[0]).installed ? "INSTALLED" : "UNINSTALLED" });
                default: throw new NotSupportedException(function);
            }
        }

        private string Account => account ?? throw new InvalidOperationException("not signed in");

        private App Find(string id) => Catalogue.FirstOrDefault(x => x.id == id) ?? throw new KeyNotFoundException("no app " + id);

        private static IEnumerable<App> Sorted(IEnumerable<App> apps, string sortedBy)
        {
            switch (sortedBy)
            {
                case "TitleDescending": return apps.OrderByDescending(x => x.title);
                case "UpdateTime": return apps.OrderByDescending(x => x.updateTime);
                default: return apps.OrderBy(x => x.title);
            }
        }

        private object ToJson(App app)
        {
            long end = !SignedIn ? -1L : ownership.TryGetValue(app.id, out var date) ? date : 0L;
            return new
            {
                app.id, app.title, app.category, app.verCode, app.updateTime, ownershipEndDate = end, activityTime = 0L,
                status = new { state = app.installed ? "INSTALLED" : "UNINSTALLED" },
                price = new { currency = "USD", current = new { display = app.price.ToString("0.00"), value = app.price } },
            };
        }
    }
}
