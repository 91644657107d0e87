using System;
using UnityEngine;
using Tellemex.Utility;
using static Tellemex.Data.AppData;

namespace Tellemex.Data
{
    /// <summary>
    /// The model of app data on V-Port
    /// </summary>
    public class AppData
    {
        /// <summary>
        /// The unique ID of the app/
        /// </summary>
        [SerializeField] public string id;
        /// <summary>
        /// The app's license status.
        /// </summary>
        [SerializeField] public AppStatus status;
        /// <summary>
        /// The name of the app.
        /// </summary>
        [SerializeField] public string title;
        /// <summary>
        /// A thumbnail picture.
        /// </summary>
        [SerializeField] public string thumbnail;
        /// <summary>
        /// The verion code of build
        /// </summary>
        [SerializeField] public long verCode;
        /// <summary>
        /// The time when the app was last updated.
        /// </summary>
        [SerializeField] public DateTime updateTime;
        /// <summary>
        /// End date of the temporary license.
        /// </summary>
        [SerializeField] public DateTime ownershipEndDate;
        /// <summary>
        /// The time when the app was last launched.
        /// </summary>
        [SerializeField] public DateTime activityTime;
        /// <summary>
        /// Type of the app
        /// </summary>
        [SerializeField] public AppCategory category;       //"category":"2D"
        /// <summary>
        /// Indicates whether this dlc is a subscription-type app.
        /// </summary>
        [SerializeField] public bool subscription; //true=subscription, false = one time purchase
        /// <summary>
        /// Price of the app.
        /// Can be null for any reason, null or empty JSON object should be interpreted as unknown
        /// </summary>
        [SerializeField] public Price price = null;
        /// <summary>
        /// Promotion of the app.
        /// Could be null for any reason, no promotion should also be null or empty JSON object.
        /// </summary>
        [SerializeField] public Promotion promotion = null;
        /// <summary>
        /// Immersion ID (0 = HMD App, 1 = Web App)
        /// </summary>
        [SerializeField] public int immersionId;
        /// <summary>
        /// A property that tests if the app is available
        /// </summary>
        public bool Available { get { return (ownershipEndDate == OwnerShipEndDateType.NotOwned && price?.current?.value == 0) || DateTime.Now < ownershipEndDate; } }
        /// <summary>
        /// Returns the information about if the app is owned or not.
        /// </summary>
        /// <returns>Returns false when ownership is the other three options; otherwise returns true. </returns>
        public bool IsOwned { get { return ownershipEndDate >= OwnerShipEndDateType.UnknownOwned; } }
        /// <summary>
        /// Returns an enum which represents an ownership type of the application.
        /// </summary>
        public OwnershipType Ownership
        {
            // The exact sentinel checks must come before the date comparison. NotSignedIn and
            // NotOwned lie in the past and would read as Expired, and the owned markers lie in the
            // future and would read as Subscribed.
            get
            {
                if (ownershipEndDate == OwnerShipEndDateType.NotSignedIn) return OwnershipType.NotSignedIn;
                else if (ownershipEndDate == OwnerShipEndDateType.NotOwned) return OwnershipType.NotOwned;
                else if (ownershipEndDate == OwnerShipEndDateType.ConsumerOwned) return OwnershipType.Consumer;
                else if (ownershipEndDate == OwnerShipEndDateType.BetaOwned) return OwnershipType.Beta;
                else if (ownershipEndDate == OwnerShipEndDateType.EnterpriseOwned) return OwnershipType.Enterprise;
                else if (DateTime.Now >= ownershipEndDate) return OwnershipType.Expired;
                else return OwnershipType.Subscribed;
            }
        }

        public override string ToString()
        {
            // Ownership and Available read DateTime.Now, so the same object can print differently
            // over time.
            return $"[{status}]{title},{category},{verCode},m:{immersionId},u:{updateTime},o:{ownershipEndDate}({Ownership},{Available}),p:{price}|{promotion},a:{activityTime},{thumbnail}";
        }

        /// <summary>
        /// o.price, o.price.original and o.promotion are read without null checks, so they must be
        /// non-null objects.
        /// </summary>
        internal AppData(JsonClass o)
        {
            id = o.id;
            status = new AppStatus(o.status);
            title = o.title;
            thumbnail = o.thumbnail;
            verCode = o.verCode;
            // Raw times are Unix milliseconds, as the OwnerShipEndDateType constants show:
            // 7955078400000 ms is 2222-02-22T00:00:00Z.
            updateTime = o.updateTime.FromUnixTime();
            activityTime = o.activityTime.FromUnixTime();
            // A blank or whitespace category falls back to APP_WAVEVR.
            if (string.IsNullOrWhiteSpace(o.category))
                category = AppCategory.APP_WAVEVR;
            else
                category = category.Parse(o.category);
            // The sentinel values -1, 0 and base+n keep their exact values here, so the equality
            // checks against OwnerShipEndDateType still match.
            ownershipEndDate = o.ownershipEndDate.FromUnixTime();
            immersionId = o.immersionId;
            subscription = o.subscription;
            // A blank currency leaves price null, which means unknown.
            if (!string.IsNullOrWhiteSpace(o.price.currency))
            {
                // price is the same object as o.price, so clearing original below also clears it
                // on the input.
                price = o.price;
                if (string.IsNullOrWhiteSpace(price.original.display))
                    price.original = null;
            }
            // A promotion is kept only if at least one of its four strings is non-blank. If all
            // four are blank, promotion stays null, which means no promotion.
            var promo = o.promotion;
            if (!string.IsNullOrWhiteSpace(promo.desc) || !string.IsNullOrWhiteSpace(promo.promoStr) || !string.IsNullOrWhiteSpace(promo.priceStr) || !string.IsNullOrWhiteSpace(promo.tag))
                promotion = o.promotion;
        }
        /// <summary>
        /// Leaves every field at its default and price and promotion null, for use by subclasses.
        /// </summary>
        protected AppData()
        {
        }


        public static AppData[] FromJson(string json) { return FromJsonClass(Util.getJsonArray<JsonClass>(json)); }

        internal static AppData[] FromJsonClass(JsonClass[] arr)
        {
            // arr?.Length > 0 is false for both null and empty arrays, so callers always get an
            // array and never null.
            if (arr?.Length > 0)
            {
                var apps = new AppData[arr.Length];
                for (var i = 0; i < arr.Length; i++)
                    apps[i] = new AppData(arr[i]);
                return apps;
            }
            else
            {
                return new AppData[0];
            }
        }

        /// <summary>
        /// A class containing some constant values which are useful when interpreting AppData.ownershipEndDate.
        /// The values are adopted to the end date when owner ship is the other than SUBSCRIBED.
        /// SUBSCRIBED is indicated as the value which is grater than the system date-time.
        /// Owned types are indicated as the values which are greater than or equal to 7955078400000L(Equal to 2222-02-22T00:00:00Z).
        /// 
        /// Because JsonUtility cannot parse NaN, +Inf or -Inf value, Tellemex Store API returns as such integer values so the actually values will be the converted values to DateTime.
        /// If you handle the raw value, you can see they become the values like this:
        ///   NOT_SIGNED_IN               = -1            = 1969-12-31T23:59:59.999Z
        ///   NOT_OWNED                   = 0             = 1970-01-01T00:00:00Z
        ///   OWNED_UNKNOWN               = 7955078400000 = 2222-02-22T00:00:00Z
        ///   OWNED_BY_CONSUMER           = 7955078400001
        ///   OWNED_BY_BETA               = 7955078400002
        ///   OWNED_BY_ENTERPRISE         = 7955078400003
        /// </summary>
        public static class OwnerShipEndDateType
        {
            /// <summary>
            /// Owned markers are this base plus 0 to 3 ms. IsOwned tests &gt;= UnknownOwned, so any
            /// new owned marker must stay at or above the base, and real end dates must stay below
            /// it.
            /// </summary>
            const long ownedTimeBase = 7955078400000L;
            /// <summary>
            /// 1969-12-31T23:59:59.999 UTC
            /// </summary>
            public static DateTime NotSignedIn = (-1L).FromUnixTime();
            /// <summary>
            /// 1970-01-01T00:00:00 UTC
            /// 
            /// </summary>
            public static DateTime NotOwned = 0L.FromUnixTime();
            /// <summary>
            /// Each owned kind sits one millisecond apart: Unknown +0, Consumer +1, Beta +2,
            /// Enterprise +3.
            /// </summary>
            public static DateTime UnknownOwned = ownedTimeBase.FromUnixTime();
            public static DateTime ConsumerOwned = (ownedTimeBase + 1).FromUnixTime();
            public static DateTime BetaOwned = (ownedTimeBase + 2).FromUnixTime();
            public static DateTime EnterpriseOwned = (ownedTimeBase + 3).FromUnixTime();
        }

        [Serializable]
        public class Price
        {
            [SerializeField] public string currency;
            [SerializeField] public DisplayValue current;
            [SerializeField] public DisplayValue original;
            public override string ToString() { return string.Format("\"{0}\"[{1}]->[{2}]", currency, original, current); }
            [Serializable]
            public class DisplayValue
            {
                [SerializeField] public string display;
                /// <summary>
                /// Available treats an app as free only when current.value is exactly 0.
                /// </summary>
                [SerializeField] public float value;
                public override string ToString() { return string.Format("\"{0}\"({1})", display, value); }
            }
        }

        [Serializable]
        public class Promotion
        {
            [SerializeField] public string desc;
            [SerializeField] public string promoStr;
            [SerializeField] public string priceStr;
            [SerializeField] public string tag;
            public override string ToString() { return string.Format("promo(p[{0}],$[{1}],t[{2}],\"{3}\")", promoStr, priceStr, tag, desc); }
        }

        /// <summary>
        /// Type of the app
        /// </summary>
        public enum AppCategory
        {
            APP_WAVEVR,     //使用 WVR 的 App
            APP_OPENXR,     //使用 OpenXR 的 App
            APP_2D,         //2D APP
        }

        /// <summary>
        /// Consumer, Beta and Enterprise are 1, 2 and 3, matching their offsets from ownedTimeBase.
        /// Expired and Subscribed sit apart at -100 and 100.
        /// </summary>
        public enum OwnershipType
        {
            Expired = -100,
            NotSignedIn = -1,
            NotOwned = 0,
            Consumer,
            Beta,
            Enterprise,
            Subscribed = 100,
        }

        /// <summary>
        /// The raw wire shape. Times stay long milliseconds and category stays a string until the
        /// AppData constructor converts them.
        /// </summary>
        [Serializable]
        public class JsonClass
        {
            [SerializeField] public string id;
            [SerializeField] public AppStatus.JsonClass status;
            [SerializeField] public string title;
            [SerializeField] public string thumbnail;
            [SerializeField] public long verCode;
            [SerializeField] public long updateTime;
            /// <summary>
            /// May hold a real end date or one of the sentinels -1, 0 or 7955078400000+n.
            /// </summary>
            [SerializeField] public long ownershipEndDate;
            [SerializeField] public long activityTime;
            [SerializeField] public string category;
            [SerializeField] public bool subscription;
            [SerializeField] public Price price;
            [SerializeField] public Promotion promotion;
            [SerializeField] public int immersionId;
            public override string ToString() { return $"[{status}]{title},{category},{verCode},m:{immersionId},{updateTime},{activityTime},{thumbnail}"; }
        }
    }

}
