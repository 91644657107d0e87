/*
 * Converts an app's status JSON into an AppStatus with a typed state and updatable flag, keeping
 * error and download-progress objects only when they carry data. It also holds the JSON-facing
 * AppDetailsBase and AppDetails, which turns its nested app record and release time into AppData
 * and DateTime. Both are read with Unity's JsonUtility into Serializable mirrors first and
 * converted afterwards. AppDetails needs Init after deserialization, since until then its typed
 * appData and releaseTime keep their defaults.
 */
using System;
using Tellemex.Utility;

namespace Tellemex.Data
{
    public class AppStatus
    {
        public State state;
        /// <summary>
        /// Null when the JSON's updatable string is blank or missing, so callers can tell unknown
        /// apart from false.
        /// </summary>
        public bool? updatable;
        /// <summary>
        /// Null unless the JSON error names a non-blank errType.
        /// </summary>
        public Error error;
        public class Error
        {
            public ErrType errType;
            public string message;
            public override string ToString() { return string.Format("{0}({1})", errType, message.ToStringOrNull()); }
        }
        public class DlBytes
        {
            public long now;
            public long total;
            public override string ToString() { return string.Format("{0}/{1}", now, total); }
        }
        /// <summary>
        /// Null unless the JSON reports a total above zero, so a 0/0 progress never appears as an
        /// object.
        /// </summary>
        public DlBytes dlBytes;



        /// <summary>
        /// Copies the message only when it has non-whitespace text, so a blank message stays null
        /// rather than empty.
        /// </summary>
        private static Error NewError(JsonClass.Error s)
        {
            var e = new Error();
            e.errType = e.errType.Parse(s.errType);
            if (!string.IsNullOrWhiteSpace(s.message))
            {
                e.message = s.message;
            }
            return e;
        }
        private DlBytes NewDlBytes(JsonClass.DlBytes s)
        {
            return new DlBytes
            {
                now = s.now,
                total = s.total,
            };
        }

        public override string ToString()
        {
            return $"{state},u:{updatable.ToStringOrNull()},e:{error.ToStringOrNull()},dl:{dlBytes.ToStringOrNull()}";
        }

        /// <summary>
        /// Error type of the app
        /// </summary>
        public enum ErrType
        {
            /// <summary>
            /// Internal installation error, often without a specific cause.
            /// </summary>
            INSTALL_FAILED = 0,
            /// <summary>
            /// Insufficent storage error.
            /// </summary>
            INSTALL_LOW_STORAGE = 1,
            INSTALL_LOW_STORAGE_INTERNAL_ONLY_APK = 2,
            INSTALL_CONFLICT_UPDATE_INCOMPATIBLE = 3,
            DOWNLOAD_FAILED = 4,
            DOWNLOAD_INSUFFICIENT_SPACE = 5,
        }

        public enum State
        {
            UNINSTALLED,
            INSTALLED,
            DOWNLOADED,
            ENQUEUED,
            DOWNLOADING,
            INSTALLING,
        }

        /// <summary>
        /// A null source leaves every field at its default: state is UNINSTALLED, being the enum's
        /// zero value, and updatable, error and dlBytes stay null.
        /// </summary>
        internal AppStatus(JsonClass s)
        {
            if (s == null)
            {
                return;
            }
            state = state.Parse(s.state);
            if (!string.IsNullOrWhiteSpace(s.updatable))
            {
                // bool.Parse accepts only true or false, ignoring case and surrounding whitespace,
                // and throws FormatException on anything else.
                updatable = bool.Parse(s.updatable);
            }
            if (!string.IsNullOrWhiteSpace(s.error.errType))
            {
                error = NewError(s.error);
            }
            // Example: dlBytes {now: 0, total: 0} leaves dlBytes null, while {now: 10, total: 100}
            // gives an object printed as 10/100.
            if (s.dlBytes.total > 0)
            {
                dlBytes = NewDlBytes(s.dlBytes);
            }
        }
        /// <summary>
        /// Blank JSON reaches the main constructor as null through ToJsonObj, giving a default
        /// status instead of a parse.
        /// </summary>
        internal AppStatus(string json) : this(ToJsonObj(json)) { }
        /// <summary>
        /// Wire-format mirror: state and updatable are kept as strings so missing or blank values
        /// can be detected before conversion.
        /// </summary>
        [Serializable]
        public class JsonClass
        {
            [Serializable]
            public class Error
            {
                public string errType;
                public string message;
                public override string ToString() { return errType + ":" + message; }
            }
            [Serializable]
            public class DlBytes
            {
                public long now;
                public long total;
                public override string ToString() { return string.Format("{0}/{1}", now, total); }
            }
            public string state;
            public string updatable;
            public Error error;
            public DlBytes dlBytes;
            public override string ToString() { return string.Format("{0},{1}({2})({3})", state, updatable, error, dlBytes); }
        }
        /// <summary>
        /// Logs and returns null for null, empty or whitespace input; otherwise hands the text to
        /// JsonUtility unchanged.
        /// </summary>
        static JsonClass ToJsonObj(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                Util.Log_e("xxx", "empty json str!");
                return null;
            }
            return UnityEngine.JsonUtility.FromJson<JsonClass>(json);
        }
    }

    /// <summary>
    /// A subclass of AppDetailsBase which converts appData and releaseTime
    /// from the json fields.
    /// </summary>
    public class AppDetails : AppDetailsBase
    {
        /// <summary>
        /// Hides the JSON-typed base field of the same name; code inside this class reaches the raw
        /// one through base.
        /// </summary>
        public AppData appData;
        public DateTime releaseTime;
        /// <summary>
        /// A supplied AppData is used as is and the raw nested record is ignored; with null, the
        /// record deserialized into the base field is converted. releaseTime is converted from the
        /// base's long value in both cases.
        /// </summary>
        internal virtual void Init(AppData app)
        {
            if (app != null)
            {
                appData = app;
            }
            else
            {
                appData = new AppData(base.appData);
            }
            releaseTime = base.releaseTime.FromUnixTime();
        }
        public override string ToString()
        {
            return string.Format("AppDetails: appData({0}), {1}", appData, base.ToString());
        }
    }

    /// <summary>
    /// A base class of AppDetails which is a proxy class of json.
    /// Tellemex Store API returns getAppDetails(json) and it contains AppData and these parameters. AppDetailsBase.JsonClass is the class which wraps them and
    /// the interface class AppDetails converts them with some UnixTime conversions.
    /// </summary>
    [Serializable]
    public class AppDetailsBase  // This is used in Json file because it doesn't have type of DateTime(type of DateTime cannot be automatically generated from json)
    {
        public AppData.JsonClass appData;
        public long releaseTime;
        public string diskSpace;
        public string contentRating;
        public bool requiredToVerifyAge;
        public string[] playerNum;
        public string[] playArea;
        public string[] genres;
        public string developer;
        public string developerContact;
        public string developerIcon;
        public string publisher;
        public string publisherEmail;
        public string privacyUrl;
        public string termsUrl;
        public string desc;
        /// <summary>
        /// Starts as an instance rather than null.
        /// </summary>
        public LangSupported lang_supported = new LangSupported();
        [Serializable]
        public struct Media
        {
            [Serializable]
            public enum MediaType
            {
                /// <summary>
                /// Explicit values from 101 up; JsonUtility reads and writes enums as integers, so
                /// the JSON must carry these numbers.
                /// </summary>
                Image = 101,
                Mp4 = 102,
                Webm = 103,
                ThreeDObject = 104,
            }

            public string title;
            public string desc;
            public MediaType mediaType;
            public string url;
            public string cover;
            public override string ToString()
            {
                return string.Format("{0} {1} {2}", mediaType, cover, url);
            }
        }
        [Serializable]
        public class LangSupported
        {
            /// <summary>
            /// The @ prefix lets the field use the C# keyword interface as its name, matching the
            /// JSON key.
            /// </summary>
            public string[] @interface;
            public string[] audio;
            public string[] subtitle;
            public override string ToString() { return $"I[{string.Join(",", @interface)}],A[{string.Join(",", audio)}],S[{string.Join(",", subtitle)}]"; }
        }
        public Media[] gallery;
        public override string ToString() { return string.Format("{0}, P[{1}], G[{2}], {{{3}}}", contentRating, string.Join(",", playArea), string.Join(",", genres), lang_supported); }
    }
    
}
