/*
 * Builds analytics events as JSON, stores each one as an encoded file with a SHA-1 companion file
 * under LocalAppData or HOME, and uploads pending files in batches by HTTP POST. DefaultUserEvent
 * gathers properties; its OnCommit stamps the time and saves through Storage.Save, then either
 * stops or calls Agent.Commit for an upload. Agent.Commit reads verified files through
 * Storage.GetAllSavedData, groups them by item count and byte size, sends each batch through Send
 * and DoSend with optional gzip, then writes ".done" markers and has Storage.CleanUp delete
 * finished files. The "biscuit" preference store holds the server config and the last sync time,
 * and GetPreferences refreshes it through Agent.UpdatePreferences once its validity time has
 * passed. Agent's static constructor also starts a background loop, and _lastCommitTick allows at
 * most one commit per 30 seconds.
 */
namespace Braribex.Magnet.Apis.Event
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using Braribex.Magnet.Apis.Crypto;
    using Braribex.Magnet.Apis.Json;
    using Braribex.Magnet.Apis.Log;
    using Braribex.Magnet.Apis.Net;
    using Braribex.Magnet.Apis.Preference;
    using Braribex.Magnet.Apis.Runtime;
    using Braribex.Magnet.Apis.Util;
    using IOCompression = System.IO.Compression;
    using Files = System.IO.File;
    using UtilConvert = Braribex.Magnet.Apis.Util.Convert;

    /// <summary>
    /// DefaultUserEventFactory
    /// </summary>
    public class DefaultUserEventFactory : UserEventFactory
    {
        /// <summary>
        /// Name of the single preference store that GetPreferences reads and that UpdatePreferences
        /// and Agent.Commit write, so the server config and the last sync time share one store.
        /// </summary>
        private const string PreferenceLabel = "biscuit";
        /// <summary>
        /// Process-wide flag that makes GetPreferences log the remaining validity time only on its
        /// first call.
        /// </summary>
        private static bool _isDumped = false;

        /// <summary>
        /// Initializes a new instance of DefaultUserEventFactory class
        /// </summary>
        /// <param name="clientId">clientId</param>
        /// <param name="clientVersion">clientVersion</param>
        public DefaultUserEventFactory(string clientId, string clientVersion)
            : base(clientId, clientVersion)
        {
        }

        /// <summary>
        /// JSON field names read from the init response in UpdatePreferences; lookups use the
        /// indexer, so an enum member without an entry throws KeyNotFoundException.
        /// </summary>
        internal static Dictionary<InitConfigKey, string> InitConfigKeyList { get; } = new Dictionary<InitConfigKey, string>()
        {
            { InitConfigKey.Compress, "compress" },
            { InitConfigKey.ExpireTime, "expire_time" },
            { InitConfigKey.PackageLine, "package_line" },
            { InitConfigKey.PackageSize, "package_size" },
        };

        /// <summary>
        /// Stored preference names, written by UpdatePreferences and Commit and read by the
        /// getters; renaming one makes values saved under the old name unreachable.
        /// </summary>
        internal static Dictionary<PreferenceKey, string> PreferenceKeyList { get; } = new Dictionary<PreferenceKey, string>()
        {
            { PreferenceKey.CompressionEnabled, "CompressionEnabled" },
            { PreferenceKey.ConfigValidTimeInSec, "ConfigValidTimeInSec" },
            { PreferenceKey.DataSyncTimeInSec, "DataSyncTimeInSec" },
            { PreferenceKey.MaxItemCountPerPackage, "MaxItemCountPerPackage" },
            { PreferenceKey.MaxPackageSizeInBytes, "MaxPackageSizeInBytes" },
        };

        /// <summary>
        /// Field names as they appear in the uploaded JSON; OnIsReservedKey tests against these
        /// values, so adding an entry also makes that name reserved.
        /// </summary>
        internal static Dictionary<ReservedKey, string> ReservedKeyList { get; } = new Dictionary<ReservedKey, string>()
        {
            { ReservedKey.AppId, "app_id" },
            { ReservedKey.AppVersion, "app_version" },
            { ReservedKey.Category, "category" },
            { ReservedKey.Environment, "environment" },
            { ReservedKey.Locale, "locale" },
            { ReservedKey.Manufacturer, "manufacturer" },
            { ReservedKey.OsVersion, "sdk_int" },
            { ReservedKey.SerialNumber, "serial_num" },
            { ReservedKey.TimestampInMilli, "tms" },
            { ReservedKey.TimestampInSec, "timestamp" },
            { ReservedKey.TimezoneOffsetInMilli, "tz" },
            { ReservedKey.Version, "version" },
        };

        private static int GetCurrentTimeInSec()
        {
            // Truncates epoch milliseconds to whole seconds, e.g. 5,000,999 ms becomes 5000 s;
            // config expiry, last sync time and event timestamps all use this same second scale.
            return (int)(UtilConvert.ToTimestampInMilli(DateTime.UtcNow) / 1000L);
        }

        /// <summary>
        /// Returns the stored preferences, first refreshing them from the server when the stored
        /// validity time is at or before now.
        /// </summary>
        internal static Preferences GetPreferences()
        {
            Preferences preferences = PreferenceFactory.GetInstance().LoadPreferences(PreferenceLabel);
            int configValidTimeInSec = preferences.ParseInt(PreferenceKeyList[PreferenceKey.ConfigValidTimeInSec]);
            int nowInSec = GetCurrentTimeInSec();
            // The && short-circuits, so the init request goes out only when the config has
            // expired; if UpdatePreferences fails, the old preferences are returned unchanged.
            // Touching Agent here also runs its static constructor the first time, which starts
            // the background upload loop.
            if (configValidTimeInSec <= nowInSec && Agent.UpdatePreferences())
            {
                preferences = PreferenceFactory.GetInstance().LoadPreferences(PreferenceLabel);
                configValidTimeInSec = preferences.ParseInt(PreferenceKeyList[PreferenceKey.ConfigValidTimeInSec]);
                nowInSec = GetCurrentTimeInSec();
            }

            if (!_isDumped)
            {
                // Logs seconds of validity left, e.g. valid until 8600 at now 5000 gives 3600; the
                // value is negative when a refresh failed and the config stays expired.
                Logger.GetInstance(typeof(DefaultUserEventFactory)).Info(string.Format("Remaining config valid time: {0}", configValidTimeInSec - nowInSec), "GetPreferences");
                _isDumped = true;
            }

            return preferences;
        }

        /// <summary>
        /// OnCreateUserEvent
        /// </summary>
        /// <param name="category">category</param>
        /// <returns>UserEvent</returns>
        protected override UserEvent OnCreateUserEvent(string category)
        {
            // Every event this factory creates starts with the client id and version under the
            // reserved app_id and app_version names.
            return new DefaultUserEvent(category).Put(ReservedKeyList[ReservedKey.AppId], this.ClientId).Put(ReservedKeyList[ReservedKey.AppVersion], this.ClientVersion);
        }

        /// <summary>
        /// Owns uploading: the commit throttle, batching, HTTP transport, the periodic background
        /// loop and fetching server config.
        /// </summary>
        internal static class Agent
        {
            /// <summary>
            /// Guards _lastCommitTick so that concurrent CanCommit callers, the background loop and
            /// OnCommit, cannot both win the same throttle window.
            /// </summary>
            private static readonly object CommitLock;
            /// <summary>
            /// Fallbacks used when preferences are null or hold a value of zero or less;
            /// DefaultSyncPeriodInSec is also the loop sleep, the minimum gap in OnCommit and the
            /// cap on files read per commit.
            /// </summary>
            private const int DefaultMaxItemCountPerPackage = 20;
            private const int DefaultMaxPackageSizeInBytes = 20 * 1024;
            private const int DefaultSyncPeriodInSec = 10 * 60;
            /// <summary>
            /// Environment.TickCount value of the last allowed commit, in milliseconds; 0 means no
            /// commit has been allowed yet.
            /// </summary>
            private static int _lastCommitTick;

            static Agent()
            {
                CommitLock = new object();
                // Because this runs in the static constructor, exactly one background loop exists
                // per process, started on the first use of Agent.
                InitBackgroundWorker();
            }

            private static Uri InitUri
            {
                get
                {
                    // The base is trimmed of a trailing slash before the path is appended, so the
                    // joined URI has a single slash at the seam whether or not the base ends in
                    // '/'.
                    return new Uri(GetServiceBaseUri().ToString().TrimEnd('/') + "/api/vrbi/v1/init/1/");
                }
            }

            private static Uri LogUri
            {
                get
                {
                    return new Uri(GetServiceBaseUri().ToString().TrimEnd('/') + "/api/vrbi/v1/log/f/");
                }
            }

            /// <summary>
            /// Grants a commit when more than 30,000 ticks (30 s) have passed since the last grant,
            /// when TickCount has gone below the stored value, or when none has been granted; e.g.
            /// last 100,000: now 125,000 is refused, now 131,000 is granted and stored.
            /// </summary>
            internal static bool CanCommit()
            {
                bool canCommit = false;
                int currentTimeInSec = Environment.TickCount;
                lock (CommitLock)
                {
                    if (currentTimeInSec > _lastCommitTick + 30*1000 || currentTimeInSec < _lastCommitTick || _lastCommitTick == 0)
                    {
                        Logger.GetInstance(typeof(DefaultUserEventFactory)).Info(string.Format("{0} : {1}", currentTimeInSec, _lastCommitTick), "CanCommit");
                        // The grant is recorded before the caller commits, so the window starts
                        // even if the commit that follows sends nothing.
                        _lastCommitTick = currentTimeInSec;
                        canCommit = true;
                    }
                }

                return canCommit;
            }

            /// <summary>
            /// Uploads pending event files in batches, then marks the sent ones done and cleans up;
            /// returns true only when at least one batch was accepted.
            /// </summary>
            internal static bool Commit(Preferences preferences, bool isInBackground)
            {
                Dictionary<string, JsonObject> dictionary = new Dictionary<string, JsonObject>();
                int maxPackageSizeInBytes = GetMaxPackageSizeInBytes(preferences);
                int maxItemCountPerPackage = GetMaxItemCountPerPackage(preferences);
                bool isEmpty = true;
                int count = 0;
                int totalSizeInBytes = 0;
                // Reads at most 600 pending, checksum-verified events, keyed by their file path,
                // which later becomes the MarkAsDone argument.
                Dictionary<string, JsonObject> savedData = Storage.GetAllSavedData(DefaultSyncPeriodInSec);
                List<string> keysToPurge = new List<string>();
                foreach (string k in savedData.Keys)
                {
                    JsonObject jo = savedData[k];
                    // Size is the UTF-8 byte count of the JSON text, measured before the newline
                    // joining and gzip that Send applies.
                    int eventSizeInBytes = Encoding.UTF8.GetByteCount(jo.ToString().ToCharArray());
                    // Trace with limits 20 and 20,480: events of 15,000 then 8,000 bytes; the
                    // first joins the batch; the second would make 23,000, so shouldSend sends the
                    // first alone and the second seeds the next batch.
                    bool shouldSend = totalSizeInBytes + eventSizeInBytes > maxPackageSizeInBytes;
                    if (shouldSend)
                    {
                        if (isEmpty)
                        {
                            // the single event is too large
                            dictionary.Add(k, jo);
                        }
                    }
                    else
                    {
                        dictionary.Add(k, jo);
                        if (isEmpty)
                        {
                            isEmpty = false;
                        }

                        count++;
                        totalSizeInBytes += eventSizeInBytes;
                    }

                    // A batch goes out either when it reaches the item limit or when the current
                    // event would overflow it; an oversize event that arrives with an empty batch
                    // was added above and goes out by itself.
                    if (count >= maxItemCountPerPackage || shouldSend)
                    {
                        if (Send(dictionary.Values.ToList<JsonObject>()))
                        {
                            keysToPurge.AddRange(dictionary.Keys);
                        }

                        dictionary.Clear();
                        // When the batch had items, the event that overflowed it was not sent and
                        // starts the next batch with count 1; otherwise every counter resets.
                        if (shouldSend && !isEmpty)
                        {
                            dictionary.Add(k, jo);
                            count = 1;
                            totalSizeInBytes = eventSizeInBytes;
                        }
                        else
                        {
                            isEmpty = true;
                            count = 0;
                            totalSizeInBytes = 0;
                        }
                    }
                }

                // send the final stuff
                if (dictionary.Count > 0 && Send(dictionary.Values.ToList<JsonObject>()))
                {
                    // Keys are queued for purging only after their batch was accepted; files from
                    // failed batches stay pending and are read again on the next commit.
                    keysToPurge.AddRange(dictionary.Keys);
                }

                dictionary.Clear();
                // Background runs log only when something was sent; foreground calls from OnCommit
                // always log.
                if (keysToPurge.Count > 0 || !isInBackground)
                {
                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Info(string.Format("total commit count: {0} / {1}", keysToPurge.Count, savedData.Count), "Commit");
                }

                // With nothing accepted, neither the sync time nor any marker is written, so the
                // next OnCommit may try to sync again.
                if (keysToPurge.Count == 0)
                {
                    return false;
                }

                // Stores the sync time before marking files, so OnCommit skips syncing for the
                // next 600 seconds.
                GetPreferences().Put(PreferenceKeyList[PreferenceKey.DataSyncTimeInSec], GetCurrentTimeInSec()).Commit();
                foreach (string key in keysToPurge)
                {
                    // Pauses 0–99 ms before each marker file is written.
                    Thread.Sleep(GetRandomPeriodInMilli());
                    Storage.MarkAsDone(key);
                }

                // Deletes the .ev files that now have .done markers, together with their markers
                // and checksum files.
                Storage.CleanUp();
                return true;
            }

            /// <summary>
            /// Fixed at 600 seconds; no preference is read for it.
            /// </summary>
            internal static int GetDataSyncPeriodInSec()
            {
                return DefaultSyncPeriodInSec;
            }

            /// <summary>
            /// Null preferences, or a stored value of zero or less, give the default of 20 items
            /// per batch.
            /// </summary>
            private static int GetMaxItemCountPerPackage(Preferences preferences)
            {
                if (preferences == null)
                {
                    return DefaultMaxItemCountPerPackage;
                }

                int maxItemCountPerPackage = preferences.ParseInt(PreferenceKeyList[PreferenceKey.MaxItemCountPerPackage], DefaultMaxItemCountPerPackage);
                if (maxItemCountPerPackage <= 0)
                {
                    return DefaultMaxItemCountPerPackage;
                }

                return maxItemCountPerPackage;
            }

            /// <summary>
            /// Null preferences, or a stored value of zero or less, give the default of 20,480
            /// bytes per batch.
            /// </summary>
            private static int GetMaxPackageSizeInBytes(Preferences preferences)
            {
                if (preferences == null)
                {
                    return DefaultMaxPackageSizeInBytes;
                }

                int maxPackageSizeInBytes = preferences.ParseInt(PreferenceKeyList[PreferenceKey.MaxPackageSizeInBytes], DefaultMaxPackageSizeInBytes);
                if (maxPackageSizeInBytes <= 0)
                {
                    return DefaultMaxPackageSizeInBytes;
                }

                return maxPackageSizeInBytes;
            }

            private static int GetRandomPeriodInMilli()
            {
                Random random = new Random();
                // Returns 0 through 99; a new Random is created on every call.
                return random.Next(100);
            }

            private static void InitBackgroundWorker()
            {
                // Endless loop: each pass commits if the 30-second throttle allows, then sleeps
                // 600 seconds, so background uploads run at most once per ten minutes.
                Task.Run(() =>
                {
                    while (true)
                    {
                        if (CanCommit())
                        {
                            Commit(GetPreferences(), true);
                        }

                        Thread.Sleep(DefaultSyncPeriodInSec * 1000);
                    }
                });
            }

            /// <summary>
            /// Reads the compression flag on every call, treating a missing value as true; null
            /// bytes from Convert mean there is nothing to send and return false.
            /// </summary>
            internal static bool Send(JsonObject jsonObject)
            {
                byte[] data = Convert.ToByteArray(jsonObject, GetPreferences().ParseBool(PreferenceKeyList[PreferenceKey.CompressionEnabled], true));
                if (data != null)
                {
                    return DoSend(data);
                }

                return false;
            }

            internal static bool Send(List<JsonObject> jsonObjects)
            {
                // The list is joined into newline-separated JSON lines before optional gzip; an
                // empty list yields null and false.
                byte[] data = Convert.ToByteArray(jsonObjects, GetPreferences().ParseBool(PreferenceKeyList[PreferenceKey.CompressionEnabled], true));
                if (data != null)
                {
                    return DoSend(data);
                }

                return false;
            }

            /// <summary>
            /// POSTs the bytes to the log URI and returns true only for HTTP 200; every other
            /// outcome is logged and returns false.
            /// </summary>
            private static bool DoSend(byte[] data)
            {
                if (data == null)
                {
                    return false;
                }

                if (LogUri == null)
                {
                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error("Cannot find uri to send.", "DoSend");
                    return false;
                }

                System.Net.HttpWebRequest request = WebRequestFactory.GetInstance().GetHttpWebRequest(LogUri);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] byteArray = data;
                // ContentLength has to be set before GetRequestStream is called, because the
                // request headers are sent when that stream opens.
                request.ContentLength = byteArray.Length;

                try
                {
                    using (System.IO.Stream dataStream = request.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                    }

                    // HttpWebRequest.GetResponse throws WebException for error statuses, so those
                    // reach the catch below rather than the status check.
                    using (System.Net.WebResponse response = request.GetResponse())
                    {
                        using (var httpResponse = response as System.Net.HttpWebResponse)
                        {
                            if (httpResponse == null)
                            {
                                Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(string.Format("Cannot get response with uri: {0}", LogUri), "DoSend");
                                return false;
                            }

                            using (System.IO.Stream stream = httpResponse.GetResponseStream())
                            {
                                if (stream == null)
                                {
                                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(string.Format("Cannot get response stream with uri: {0}", LogUri), "DoSend");
                                    return false;
                                }

                                System.Net.HttpStatusCode statusCode = httpResponse.StatusCode;
                                // Only 200 counts as success; another success code such as 204
                                // falls through and is logged with its body as a failure.
                                if (statusCode == System.Net.HttpStatusCode.OK)
                                {
                                    return true;
                                }

                                using (var streamReader = new System.IO.StreamReader(stream, Encoding.UTF8))
                                {
                                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(string.Format("Cannot send data. status code: {0}, body: {1}", statusCode, streamReader.ReadToEnd()), "DoSend");
                                    return false;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(e.ToString(), "DoSend");
                }

                return false;
            }

            /// <summary>
            /// Fetches server config and writes it into the preference store; returns the result of
            /// the preference commit, or false on any request or parse failure.
            /// </summary>
            internal static bool UpdatePreferences()
            {
                if (InitUri == null)
                {
                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error("Cannot find uri to init.", "UpdatePreferences");
                    return false;
                }

                System.Net.HttpWebRequest request = WebRequestFactory.GetInstance().GetHttpWebRequest(InitUri);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // The init request sends this fixed body.
                string postData = "default";
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentLength = byteArray.Length;

                try
                {
                    using (System.IO.Stream dataStream = request.GetRequestStream())
                    {
                        dataStream.Write(byteArray, 0, byteArray.Length);
                    }

                    using (System.Net.WebResponse response = request.GetResponse())
                    {
                        using (System.IO.Stream stream = response.GetResponseStream())
                        {
                            if (stream == null)
                            {
                                Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(string.Format("Cannot get response stream with uri: {0}", InitUri), "UpdatePreferences");
                                return false;
                            }

                            using (var streamReader = new System.IO.StreamReader(stream, Encoding.UTF8))
                            {
                                var jsonString = streamReader.ReadToEnd();
                                if (string.IsNullOrWhiteSpace(jsonString))
                                {
                                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(string.Format("Cannot get response body with uri: {0}", InitUri), "UpdatePreferences");
                                    return false;
                                }

                                JsonObject jsonObject = JsonFactory.GetInstance().GetJsonObject(jsonString);
                                // expire_time is relative seconds turned into an absolute time,
                                // e.g. now 5000 plus expire_time 3600 gives 8600, which
                                // GetPreferences compares against.
                                int configValidTimeInSec = GetCurrentTimeInSec() + jsonObject.ParseInt(InitConfigKeyList[InitConfigKey.ExpireTime]);
                                // Fields missing from the response fall back to gzip on, 20 items
                                // and 20,480 bytes; the validity time is written alongside, so a
                                // successful refresh stops further init requests until it passes.
                                return PreferenceFactory.GetInstance().LoadPreferences(PreferenceLabel).Put(PreferenceKeyList[PreferenceKey.CompressionEnabled], jsonObject.ParseBool(InitConfigKeyList[InitConfigKey.Compress], true)).Put(PreferenceKeyList[PreferenceKey.ConfigValidTimeInSec], configValidTimeInSec).Put(PreferenceKeyList[PreferenceKey.MaxItemCountPerPackage], jsonObject.ParseInt(InitConfigKeyList[InitConfigKey.PackageLine], DefaultMaxItemCountPerPackage)).Put(PreferenceKeyList[PreferenceKey.MaxPackageSizeInBytes], jsonObject.ParseInt(InitConfigKeyList[InitConfigKey.PackageSize], DefaultMaxPackageSizeInBytes)).Commit();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(e.ToString(), "UpdatePreferences");
                }

                return false;
            }
        }

        /// <summary>
        /// Text and byte encodings for stored event files and for upload bodies.
        /// </summary>
        internal static class Convert
        {
            internal static string FromObfuscatedString(string data)
            {
                return Encoding.UTF8.GetString(UtilConvert.FromBase64String(data));
            }

            internal static string ToObfuscatedString(string data)
            {
                // Save applies this before writing, and the SHA-1 checksum is taken over this
                // encoded text, not the raw JSON.
                return UtilConvert.ToBase64String(Encoding.UTF8.GetBytes(data));
            }

            internal static byte[] ToByteArray(JsonObject jsonObject, bool shouldBeGzipped)
            {
                if (jsonObject == null)
                {
                    return null;
                }

                return ToByteArray(jsonObject.ToString(), shouldBeGzipped);
            }

            /// <summary>
            /// Joins objects with "\n" and no trailing newline, e.g. two objects become
            /// "{...}\n{...}"; null or empty input returns null.
            /// </summary>
            internal static byte[] ToByteArray(List<JsonObject> jsonObjects, bool shouldBeGzipped)
            {
                if (jsonObjects == null || jsonObjects.Count <= 0)
                {
                    return null;
                }

                string dataString = "";
                bool isFirstRowToSend = true;
                foreach (JsonObject jsonObject in jsonObjects)
                {
                    if (!isFirstRowToSend)
                    {
                        dataString += "\n";
                    }

                    dataString += jsonObject.ToString();
                    isFirstRowToSend = false;
                }

                return ToByteArray(dataString, shouldBeGzipped);
            }

            private static byte[] ToByteArray(string data, bool shouldBeGzipped)
            {
                // Null or empty text returns null, which Send treats as nothing to send.
                if (string.IsNullOrEmpty(data))
                {
                    return null;
                }

                byte[] bytes = Encoding.UTF8.GetBytes(data);
                if (!shouldBeGzipped)
                {
                    return bytes;
                }

                byte[] output;
                using (var inputStream = new System.IO.MemoryStream(bytes))
                {
                    using (var outputStream = new System.IO.MemoryStream())
                    {
                        // The GZipStream must be disposed before outputStream.ToArray, because
                        // disposing writes the remaining compressed data and the gzip footer;
                        // reading earlier would give a truncated stream.
                        using (var gzipStream = new IOCompression.GZipStream(outputStream, IOCompression.CompressionLevel.Optimal))
                        {
                            inputStream.CopyTo(gzipStream);
                        }

                        output = outputStream.ToArray();
                    }
                }

                return output;
            }
        }

        /// <summary>
        /// Class DefaultUserEvent
        /// </summary>
        public class DefaultUserEvent : UserEvent
        {
            /// <summary>
            /// All event fields accumulate here; OnCommit adds the time fields and Storage.Save
            /// persists this object.
            /// </summary>
            private readonly JsonObject _properties;
            private readonly Storage _storage;

            /// <summary>
            /// Initializes a new instance of DefaultUserEvent class
            /// </summary>
            /// <param name="category">category</param>
            public DefaultUserEvent(string category) : base(category)
            {
                this._storage = new Storage();
                // Fixed fields set at construction; the culture name has '-' replaced by '_', e.g.
                // "en-US" becomes "en_US".
                this._properties = JsonFactory.GetInstance().CreateJsonObject()
                    .Put(ReservedKeyList[ReservedKey.Category], this.Category)
                    .Put(ReservedKeyList[ReservedKey.Locale], System.Threading.Thread.CurrentThread.CurrentCulture.Name.Replace("-", "_"))
                    .Put(ReservedKeyList[ReservedKey.Manufacturer], GetManufacturer())
                    .Put(ReservedKeyList[ReservedKey.OsVersion], Environment.OSVersion.Version.ToString())
                    .Put(ReservedKeyList[ReservedKey.SerialNumber], GetSerialNumber())
                    .Put(ReservedKeyList[ReservedKey.Version], 1);
            }

            /// <summary>
            /// Last successful sync time in seconds; null or a value of zero or less gives 0, which
            /// OnCommit treats as long overdue for sync.
            /// </summary>
            private static int GetDataSyncTimeInSec(Preferences preferences)
            {
                if (preferences == null)
                {
                    return 0;
                }

                int dataSyncTimeInSec = preferences.ParseInt(PreferenceKeyList[PreferenceKey.DataSyncTimeInSec]);
                if (dataSyncTimeInSec <= 0)
                {
                    return 0;
                }

                return dataSyncTimeInSec;
            }

            private static string GetEnvironment()
            {
                // Fixed value stored under the environment field of every event.
                return "default";
            }

            private static string GetManufacturer()
            {
                // Non-Windows platforms get a fixed placeholder string.
                if (Platform.IsWindows)
                {
                    return Windows.GetManufacturer();
                }

                return "Unknown Manufacturer";
            }

            /// <summary>
            /// Uses the Windows registry value when it is present and not blank, otherwise
            /// Platform.GetMachineId.
            /// </summary>
            private static string GetSerialNumber()
            {
                string serialNumber = string.Empty;
                if (Platform.IsWindows)
                {
                    serialNumber = Windows.GetSerialNumber();
                }

                if (string.IsNullOrWhiteSpace(serialNumber))
                {
                    serialNumber = Platform.GetMachineId();
                }

                return serialNumber;
            }

            /// <summary>
            /// Get all keys of ClientProperty.
            /// </summary>
            /// <returns>ICollection of all keys of ClientProperty.</returns>
            protected override ICollection<string> OnAllKeys()
            {
                return this._properties.AllKeys();
            }

            /// <summary>
            /// Check if the key exists in ClientProperty.
            /// </summary>
            /// <returns>Whether the key exists in ClientProperty.</returns>
            /// <param name="key">Key name in ClientProperty.</param>
            protected override bool OnHasKey(string key)
            {
                return this._properties.HasKey(key);
            }

            /// <summary>
            /// Return true if the key is a reserved key, false otherwise.
            /// </summary>
            /// <returns>True if the key is a reserved key, false otherwise.</returns>
            /// <param name="key">Key name in ClientProperty.</param>
            protected override bool OnIsReservedKey(string key)
            {
                // Matches against the wire names in ReservedKeyList, e.g. "tms" is reserved while
                // "TimestampInMilli" is not.
                return ReservedKeyList.ContainsValue(key);
            }

            /// <summary>
            /// Put a key-boolean value pair in ClientProperty.
            /// </summary>
            /// <returns>UserEvent</returns>
            /// <param name="key">Key name in ClientProperty.</param>
            /// <param name="value">Value of boolean.</param>
            protected override UserEvent OnPutBool(string key, bool value)
            {
                this._properties.Put(key, value);
                return this;
            }

            /// <summary>
            /// Put a key-double value pair in ClientProperty.
            /// </summary>
            /// <returns>UserEvent</returns>
            /// <param name="key">Key name in ClientProperty.</param>
            /// <param name="value">Value of double.</param>
            protected override UserEvent OnPutDouble(string key, double value)
            {
                this._properties.Put(key, value);
                return this;
            }

            /// <summary>
            /// Put a key-float value pair in ClientProperty.
            /// </summary>
            /// <returns>UserEvent</returns>
            /// <param name="key">Key name in ClientProperty.</param>
            /// <param name="value">Value of float.</param>
            protected override UserEvent OnPutFloat(string key, float value)
            {
                this._properties.Put(key, value);
                return this;
            }

            /// <summary>
            /// Put a key-integer value pair in ClientProperty.
            /// </summary>
            /// <returns>UserEvent</returns>
            /// <param name="key">Key name in ClientProperty.</param>
            /// <param name="value">Value of integer.</param>
            protected override UserEvent OnPutInt(string key, int value)
            {
                this._properties.Put(key, value);
                return this;
            }

            /// <summary>
            /// Put a key-long value pair in ClientProperty.
            /// </summary>
            /// <returns>UserEvent</returns>
            /// <param name="key">Key name in ClientProperty.</param>
            /// <param name="value">Value of long.</param>
            protected override UserEvent OnPutLong(string key, long value)
            {
                this._properties.Put(key, value);
                return this;
            }

            /// <summary>
            /// Put a key-string value pair in ClientProperty.
            /// </summary>
            /// <returns>UserEvent</returns>
            /// <param name="key">Key name in ClientProperty.</param>
            /// <param name="value">Value of string.</param>
            protected override UserEvent OnPutString(string key, string value)
            {
                this._properties.Put(key, value);
                return this;
            }

            /// <summary>
            /// Save event.
            /// </summary>
            /// <returns>Whether saving to storage succeeds.</returns>
            protected override bool OnCommit()
            {
                // Saves this event, then starts a synchronous upload only when the sync period has
                // elapsed and the throttle allows it.
                Preferences preferences = GetPreferences();
                int dataSyncTimeInSec = GetDataSyncTimeInSec(preferences);
                int dataSyncPeriodInSec = Agent.GetDataSyncPeriodInSec();
                // diff is the local conversion minus the UTC conversion, taken from two separate
                // clock reads, and is stored under "tz".
                long currentTimeInMilli = UtilConvert.ToTimestampInMilli(DateTime.UtcNow), diff = UtilConvert.ToTimestampInMilli(DateTime.Now) - currentTimeInMilli;
                int currentTimeInSec = (int)(currentTimeInMilli / 1000);
                this._properties.Put(ReservedKeyList[ReservedKey.Environment], GetEnvironment())
                    .Put(ReservedKeyList[ReservedKey.TimestampInMilli], currentTimeInMilli)
                    .Put(ReservedKeyList[ReservedKey.TimestampInSec], currentTimeInSec)
                    .Put(ReservedKeyList[ReservedKey.TimezoneOffsetInMilli], diff);
                // The event is written to disk before any sync decision, so it stays pending even
                // when no upload happens now.
                string filepath = this._storage.Save(this._properties);
                // Synced less than 600 seconds ago: e.g. last sync 1000 and now 1500 gives 1600 >
                // 1500, so only the save result is returned.
                if (dataSyncTimeInSec + dataSyncPeriodInSec > currentTimeInSec)
                {
                    return string.IsNullOrWhiteSpace(filepath) == false;
                }

                // A refused throttle still reports whether the save worked.
                if (!Agent.CanCommit())
                {
                    Logger.GetInstance(typeof(DefaultUserEvent)).Info("It's in cool down time.", "OnCommit");
                    return string.IsNullOrWhiteSpace(filepath) == false;
                }

                Logger.GetInstance(typeof(DefaultUserEvent)).Info(string.Format("Sync data on commit: {0}", currentTimeInSec), "OnCommit");
                // From here the result is Commit's, which is true only if some batch was accepted,
                // even when the save above failed.
                return Agent.Commit(preferences, false);
            }

            public override string ToString()
            {
                return "DefaultEvent";
            }
        }

        /// <summary>
        /// Each event is "&lt;millis&gt;_&lt;pid&gt;_&lt;threadId&gt;.ev" holding encoded JSON,
        /// with ".ev.sha1" holding its checksum, and optional ".ev.done" and ".ev.broken" marker
        /// files.
        /// </summary>
        internal class Storage
        {
            private const string EventFileSuffix = ".ev";
            private const string BrokenEventFileSuffix = ".broken";
            private const string DoneEventFileSuffix = ".done";
            private const string Sha1ChecksumEventFileSuffix = ".sha1";

            /// <summary>
            /// Deletes finished or broken events with their companion files, and marker or checksum
            /// files whose .ev is gone; returns false if any file operation threw.
            /// </summary>
            internal static bool CleanUp()
            {
                string appDataPath = Windows.GetAppDataPath();
                if (string.IsNullOrWhiteSpace(appDataPath))
                {
                    appDataPath = Unix.GetAppDataPath();
                }

                if (string.IsNullOrWhiteSpace(appDataPath))
                {
                    return false;
                }

                string[] filePaths = System.IO.Directory.GetFiles(appDataPath);
                bool result = true;
                foreach (string filePath in filePaths)
                {
                    if (string.IsNullOrWhiteSpace(filePath) || Files.Exists(filePath) == false)
                    {
                        continue;
                    }

                    try
                    {
                        if (filePath.EndsWith(EventFileSuffix))
                        {
                            // Read-only event files are left in place, together with all their
                            // companions.
                            if (new System.IO.FileInfo(filePath).IsReadOnly)
                            {
                                continue;
                            }

                            string doneFilePath = filePath + DoneEventFileSuffix;
                            string sha1FilePath = filePath + Sha1ChecksumEventFileSuffix;
                            bool sha1FileExists = Files.Exists(sha1FilePath);
                            // A .done marker means the event was uploaded, so the event, the
                            // marker and any checksum go together.
                            if (Files.Exists(doneFilePath))
                            {
                                Files.Delete(filePath);
                                Files.Delete(doneFilePath);
                                if (sha1FileExists)
                                {
                                    Files.Delete(sha1FilePath);
                                }
                            }

                            string brokenFilePath = filePath + BrokenEventFileSuffix;
                            // This also runs after the .done branch; the Exists check keeps it
                            // from acting on files already deleted there.
                            if (Files.Exists(brokenFilePath))
                            {
                                Files.Delete(filePath);
                                Files.Delete(brokenFilePath);
                                if (sha1FileExists)
                                {
                                    Files.Delete(sha1FilePath);
                                }
                            }
                        }
                        else if (filePath.EndsWith(EventFileSuffix + DoneEventFileSuffix))
                        {
                            // Stripping ".done" gives the event path, e.g. "a.ev.done" becomes
                            // "a.ev"; the marker is deleted only when that event file no longer
                            // exists.
                            if (Files.Exists(filePath.Substring(0, filePath.Length - DoneEventFileSuffix.Length)) == false)
                            {
                                Files.Delete(filePath);
                            }
                        }
                        else if (filePath.EndsWith(EventFileSuffix + BrokenEventFileSuffix))
                        {
                            // Same orphan check for ".broken" markers.
                            if (Files.Exists(filePath.Substring(0, filePath.Length - BrokenEventFileSuffix.Length)) == false)
                            {
                                Files.Delete(filePath);
                            }
                        }
                        else if (filePath.EndsWith(EventFileSuffix + Sha1ChecksumEventFileSuffix))
                        {
                            // Same orphan check for ".sha1" files.
                            if (Files.Exists(filePath.Substring(0, filePath.Length - Sha1ChecksumEventFileSuffix.Length)) == false)
                            {
                                Files.Delete(filePath);
                            }
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(e1.Message, "CleanUp");
                        result = false;
                    }
                }

                return result;
            }

            /// <summary>
            /// Returns up to maxCount pending events keyed by path, and flags unreadable or
            /// unverified files as broken so they are skipped later.
            /// </summary>
            internal static Dictionary<string, JsonObject> GetAllSavedData(int maxCount)
            {
                Dictionary<string, JsonObject> dictionary = new Dictionary<string, JsonObject>();
                string appDataPath = GetAppDataPath();
                // A missing folder or a maxCount of zero or less returns an empty dictionary.
                if (string.IsNullOrWhiteSpace(appDataPath) || !System.IO.Directory.Exists(appDataPath) || maxCount <= 0)
                {
                    return dictionary;
                }

                int count = 0;
                string[] filePaths = null;
                try
                {
                    filePaths = System.IO.Directory.GetFiles(appDataPath);
                }
                catch (Exception e)
                {
                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error("Can not find file paths. error: " + e.Message, "GetAllSavedData");
                }

                if (filePaths == null || filePaths.Length == 0)
                {
                    return dictionary;
                }

                foreach (string filePath in filePaths)
                {
                    if (string.IsNullOrWhiteSpace(filePath) || Files.Exists(filePath) == false)
                    {
                        continue;
                    }

                    if (!filePath.EndsWith(EventFileSuffix))
                    {
                        continue;
                    }

                    // Already uploaded: its .done marker exists.
                    if (Files.Exists(filePath + DoneEventFileSuffix))
                    {
                        continue;
                    }

                    string sha1FilePath = string.Concat(filePath, Sha1ChecksumEventFileSuffix);
                    // A file without its checksum is skipped but not marked broken, so a later
                    // call reads it again.
                    if (Files.Exists(sha1FilePath) == false)
                    {
                        continue;
                    }

                    string brokenFilePath = string.Concat(filePath, BrokenEventFileSuffix);
                    // Files already found bad are skipped.
                    if (Files.Exists(brokenFilePath))
                    {
                        continue;
                    }

                    try
                    {
                        string data = Files.ReadAllText(filePath);
                        string hash = Files.ReadAllText(sha1FilePath);
                        JsonObject jsonObject = JsonFactory.GetInstance().GetJsonObject(Convert.FromObfuscatedString(data));
                        // The checksum covers the machine id plus the stored text, so it only
                        // validates when Platform.GetMachineId returns the same value that Save
                        // used.
                        bool match = Sha1.GetInstance().ValidateInHex(Platform.GetMachineId() + data, hash);
                        if (!match)
                        {
                            Logger.GetInstance(typeof(DefaultUserEventFactory)).Error("Checksum verifying failed. File \"" + filePath + "\" is not valid.", "GetAllSavedData");
                        }

                        if (jsonObject != null && match)
                        {
                            dictionary.Add(filePath, jsonObject);
                            count++;
                            if (count >= maxCount)
                            {
                                break;
                            }
                            // A valid file jumps past the broken-marking step below.
                            continue;
                        }
                    }
                    catch (Exception e1)
                    {
                        Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(e1.Message, "GetAllSavedData");
                    }

                    try
                    {
                        long currentTimeInMilli = UtilConvert.ToTimestampInMilli(DateTime.UtcNow);
                        // Reached on a parse failure, a checksum mismatch or a read exception; the
                        // marker excludes the file from later reads and lets CleanUp delete it.
                        Files.WriteAllText(brokenFilePath, string.Empty + currentTimeInMilli.ToString());
                    }
                    catch (Exception e2)
                    {
                        Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(e2.Message, "GetAllSavedData");
                    }
                }

                return dictionary;
            }

            private static string GetAppDataPath()
            {
                // The LocalAppData location is used when that variable is set; otherwise the HOME
                // location.
                string appDataPath = Windows.GetAppDataPath();
                if (string.IsNullOrWhiteSpace(appDataPath))
                {
                    appDataPath = Unix.GetAppDataPath();
                }

                return appDataPath;
            }

            /// <summary>
            /// Example: 5000 ms, process 4242, thread 7 gives "5000_4242_7.ev"; no app data folder
            /// gives an empty string.
            /// </summary>
            private static string GetDataFilePath(long timestampInMilli, int processId, int threadId)
            {
                string appDataPath = GetAppDataPath();
                if (string.IsNullOrWhiteSpace(appDataPath))
                {
                    return string.Empty;
                }

                return System.IO.Path.Combine(appDataPath, string.Empty + timestampInMilli.ToString() + "_" + processId.ToString() + "_" + threadId.ToString() + EventFileSuffix);
            }

            private static string GetSha1ChecksumFilePath(string dataFilePath)
            {
                if (string.IsNullOrWhiteSpace(dataFilePath))
                {
                    return string.Empty;
                }

                return string.Concat(dataFilePath, Sha1ChecksumEventFileSuffix);
            }

            /// <summary>
            /// Returns true when the event file is already gone or its marker already exists; false
            /// for a blank path or a failed write.
            /// </summary>
            internal static bool MarkAsDone(string filePath)
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    return false;
                }

                var fileInfo = new System.IO.FileInfo(filePath);
                if (fileInfo.Exists == false)
                {
                    return true;
                }

                string doneFilePath = filePath + DoneEventFileSuffix;
                if (Files.Exists(doneFilePath))
                {
                    return true;
                }

                long currentTimeInMilli = UtilConvert.ToTimestampInMilli(DateTime.UtcNow);
                try
                {
                    Files.WriteAllText(doneFilePath, string.Empty + currentTimeInMilli.ToString());
                    return true;
                }
                catch (Exception e)
                {
                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(e.Message, "MarkAsDone");
                }

                return false;
            }

            /// <summary>
            /// Writes the event and its checksum and returns the event's full path, or an empty
            /// string on any failure.
            /// </summary>
            internal string Save(JsonObject jsonObject)
            {
                if (jsonObject == null)
                {
                    return string.Empty;
                }

                long currentTimeInMilli = UtilConvert.ToTimestampInMilli(DateTime.UtcNow);
                int processId = System.Diagnostics.Process.GetCurrentProcess().Id;
                int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                string dataFilePath = GetDataFilePath(currentTimeInMilli, processId, threadId);
                // On a name clash the millisecond part is increased until the name is free, e.g.
                // 5000 taken gives 5001.
                while (!string.IsNullOrWhiteSpace(dataFilePath) && Files.Exists(dataFilePath))
                {
                    dataFilePath = GetDataFilePath(++currentTimeInMilli, processId, threadId);
                }

                string sha1FilePath = GetSha1ChecksumFilePath(dataFilePath);
                if (string.IsNullOrWhiteSpace(dataFilePath) || string.IsNullOrWhiteSpace(sha1FilePath))
                {
                    return string.Empty;
                }

                try
                {
                    string data = Convert.ToObfuscatedString(jsonObject.ToString());
                    // The hash is over the machine id plus the encoded text, matching the check in
                    // GetAllSavedData.
                    string hash = Sha1.GetInstance().GenerateInHex(Platform.GetMachineId() + data);
                    var fileInfo = new System.IO.FileInfo(dataFilePath);
                    if (fileInfo.Exists == false)
                    {
                        var dirInfo = fileInfo.Directory;
                        if (dirInfo == null)
                        {
                            return string.Empty;
                        }

                        if (dirInfo.Exists == false)
                        {
                            dirInfo.Create();
                        }
                    }

                    // The data file is written before its checksum; if the checksum write fails,
                    // GetAllSavedData skips the event for lack of a .sha1 file.
                    Files.WriteAllText(fileInfo.FullName, data);
                    var sha1FileInfo = new System.IO.FileInfo(sha1FilePath);
                    if (sha1FileInfo.Exists == false)
                    {
                        var dirInfo = sha1FileInfo.Directory;
                        if (dirInfo == null)
                        {
                            return string.Empty;
                        }

                        if (dirInfo.Exists == false)
                        {
                            dirInfo.Create();
                        }
                    }
                    Files.WriteAllText(sha1FileInfo.FullName, hash);
                    return fileInfo.FullName;
                }
                catch (Exception e)
                {
                    Logger.GetInstance(typeof(DefaultUserEventFactory)).Error(e.Message, "Save");
                }

                return string.Empty;
            }
        }

        internal static class Unix
        {
            internal static string GetAppDataPath()
            {
                // Returns an empty string when HOME is unset or blank, which callers treat as no
                // storage.
                string home = Environment.GetEnvironmentVariable("HOME");
                if (string.IsNullOrWhiteSpace(home))
                {
                    return "";
                }

                return System.IO.Path.Combine(home, ".braribex", "Magnet", "Biscuit");
            }
        }

        internal static class Windows
        {
            internal static string GetAppDataPath()
            {
                // Returns an empty string when LocalAppData is unset or blank, so callers fall
                // back to the HOME location.
                string localAppData = Environment.GetEnvironmentVariable("LocalAppData");
                if (string.IsNullOrWhiteSpace(localAppData))
                {
                    return "";
                }

                return System.IO.Path.Combine(localAppData, "BRARIBEX", "Magnet", "Biscuit");
            }

            internal static string GetManufacturer()
            {
                return "Microsoft Corporation";
            }

            internal static string GetSerialNumber()
            {
                // A blank value returns empty so the caller falls back to the machine id;
                // otherwise braces are stripped and letters upper-cased, e.g. "{ab-12}" becomes
                // "AB-12".
                string serialNumber = Win32Registry.GetStringValue(Win32Registry.Hive.LocalMachine, "SYSTEM\\HardwareConfig", "LastConfig");
                if (string.IsNullOrWhiteSpace(serialNumber))
                {
                    return string.Empty;
                }

                return serialNumber.Replace("{", "").Replace("}", "").ToUpper();
            }
        }

        /// <summary>
        /// Each member needs an entry in InitConfigKeyList, or its lookup throws.
        /// </summary>
        internal enum InitConfigKey
        {
            Compress,
            ExpireTime,
            PackageLine,
            PackageSize
        }

        /// <summary>
        /// Each member needs an entry in PreferenceKeyList, or its lookup throws.
        /// </summary>
        internal enum PreferenceKey
        {
            CompressionEnabled,
            ConfigValidTimeInSec,
            DataSyncTimeInSec,
            MaxItemCountPerPackage,
            MaxPackageSizeInBytes
        }

        /// <summary>
        /// Each member needs an entry in ReservedKeyList, or its lookup throws and its name is not
        /// treated as reserved.
        /// </summary>
        internal enum ReservedKey
        {
            AppId,
            AppVersion,
            Category,
            Environment,
            Locale,
            Manufacturer,
            OsVersion,
            SerialNumber,
            TimestampInMilli,
            TimestampInSec,
            TimezoneOffsetInMilli,
            Version
        }
    }
}
