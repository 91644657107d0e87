/*
 * Collects static helpers used across the package: logging, enum parsing, string and dictionary
 * conversions, a platform-independent string hash, Unix-time conversions and an elapsed-time
 * clock. Every log call ends in the same pipeline. The prefixed overloads add the thread id, type,
 * member and line; text longer than 350 characters is cut; and the result is written to the Unity
 * console in pieces of at most 240 characters at debug, warning or error level. The member name
 * and line number come from the CallerMemberName and CallerLineNumber attributes, so callers
 * normally leave those two arguments out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using static UnityEngine.Application;
using Debug = UnityEngine.Debug;

namespace Tellemex.Utility
{
    /// <summary>
    /// These are readonly fields rather than const, so conditions written with them are evaluated
    /// at run time instead of being fixed in advance.
    /// </summary>
    public static class Dbg
    {
        public static readonly bool False = false;
        public static readonly bool True = true;
    }

    public static class Util
    {
        #region logging

        /// <summary>
        /// The severity is carried through the whole pipeline, and _Log_unity maps E and W to error
        /// and warning and everything else to a plain log.
        /// </summary>
        internal enum LogLevel { D, W, E };

        private static AndroidJavaClass _LogClass;

        /// <summary>
        /// Longer text is cut to this many characters, then "..." and the original length are
        /// appended.
        /// </summary>
        private const int TEXT_LIMIT = 350;

        public static void Log_d(string typeName, string text,[CallerMemberName] string member = null, [CallerLineNumber] int line = 0)
        {
            // Debug messages from Log_d are written only while StoreUtil.Stage.Value is true,
            // whereas Log, Log_w and Log_e write without that check.
            if (!StoreUtil.Stage.Value)
            {
                return;
            }
            _Log(text, typeName, member, line,LogLevel.D);
        }


        public static void Log(string typeName, string text, [CallerMemberName] string member = null, [CallerLineNumber] int line = 0)
        {
            _Log(text, typeName, member, line,LogLevel.D);
        }

        public static void Log_w(string typeName, string text, [CallerMemberName] string member = null, [CallerLineNumber] int line = 0)
        {
            _Log(text, typeName, member, line,LogLevel.W);
        }

        public static void Log_e(string typeName, string text, [CallerMemberName] string member = null, [CallerLineNumber] int line = 0)
        {
            _Log(text, typeName, member, line,LogLevel.E);
        }

        #region logging: use _caller_

        /// <summary>
        /// These overloads take the type name from the caller's runtime type. A null caller gives a
        /// null name, which the interpolation in _Log prints as nothing.
        /// </summary>
        public static void Log(object caller, string text, [CallerMemberName] string member = null, [CallerLineNumber] int line = 0)
        {
            _Log(text, caller?.GetType().Name, member, line,LogLevel.D);
        }

        public static void Log_w(object caller, string text, [CallerMemberName] string member = null, [CallerLineNumber] int line = 0)
        {
            _Log(text, caller?.GetType().Name, member, line,LogLevel.W);
        }

        public static void Log_e(object caller, string text, [CallerMemberName] string member = null, [CallerLineNumber] int line = 0)
        {
            _Log(text, caller?.GetType().Name, member, line,LogLevel.E);
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void _Log(string text, string TypeName, string member, int line,LogLevel level)
        {
            _Log_x($"({Thread.CurrentThread.ManagedThreadId:X}){TypeName}.{member}.{line}:{text}",level);
        }

        /// <summary>
        /// These overloads skip the prefix and log the text exactly as given.
        /// </summary>
        public static void Log(string text)
        {
            _Log_x(text,LogLevel.D);
        }

        public static void Log_w(string text)
        {
            _Log_x(text,LogLevel.W);
        }

        public static void Log_e(string text)
        {
            _Log_x(text,LogLevel.E);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void _Log_x(string text, LogLevel level)
        {
            // A null message is logged as the word null instead of throwing on Length.
            if (text == null) text = "null";

            // Example: a 500-character text becomes its first 350 characters plus "...500", 356
            // characters in all, which LargeLog then splits into pieces of 240 and 116.
            if (text.Length > TEXT_LIMIT)
                LargeLog($"{text.Substring(0, TEXT_LIMIT)}...{text.Length}", level);
            else
                LargeLog(text, level);
        }
        
        private static void LargeLog(string msg,LogLevel level)
        {
            // Recurses so that each 240-character piece becomes a separate log entry. After the
            // cap in _Log_x, a message never needs more than two pieces.
            if (msg.Length > 240)
            {
                _Log(msg.Substring(0, 240), level);
                LargeLog(msg.Substring(240), level);
            }
            else
                _Log(msg, level);
        }

        private static void _Log_android(string msg, char level)
        {
            if (_LogClass == null)
            {
                _LogClass = new AndroidJavaClass("android.util.Log");
            }


            if (_LogClass != null)
            {
                _LogClass.CallStatic<int>(level.ToString(), "tellemex", msg);
            }
            else
            {
                Debug.LogError(msg);
            }

        }

        private static void _Log_unity(string msg, LogLevel level)
        {
            switch (level)
            {
                case LogLevel.E:
                    Debug.LogError(msg);
                    break;
                case LogLevel.W:
                    Debug.LogWarning(msg);
                    break;
                default: //D
                    Debug.Log(msg);
                    break;
            }
        }
        
        private static void _Log(string msg,LogLevel level)
        {
            // Every level goes to the Unity console through _Log_unity.
            _Log_unity(msg,level);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethod(int frame = 1)
        {
            // Frame 0 is GetCurrentMethod itself, so the default of 1 names its direct caller.
            // NoInlining keeps this method's own frame on the stack so the count stays right.
            return new StackTrace().GetFrame(frame).GetMethod().Name;
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }

        public static T[] getJsonArray<T>(string json)
        {
            // JsonUtility cannot read a top-level JSON array, so the text is wrapped as the array
            // field of Wrapper; for example, [1,2] is parsed as { "array": [1,2]}.
            return JsonUtility.FromJson<Wrapper<T>>("{ \"array\": " + json + "}").array;
        }

        #endregion

        #region StringExt

        public static string Truncate(this string value, int length)
        {
            if (value == null)
                return value;

            // The result can be up to length plus three characters long: "abcdefgh".Truncate(5)
            // returns "abcde...", while a string of exactly length characters is returned
            // unchanged.
            return value.Length <= length ? value : value.Substring(0, length) + "...";
        }

        /// <summary>
        ///     auto convert a null object to string "null"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToStringOrNull(this object value)
        {
            return value?.ToString() ?? "null";
        }

        // Enum.Parse() IN SHORT: if cannot parse, return default (0)
        //   throw:
        //     System.ArgumentNullException:
        //      value is null.
        //
        //     System.ArgumentException:
        //      value is either an empty string ("") or only contains white space. -or- value is not a
        //      valid member of enumType. -or- value is a member of enumType, but case was specified
        //      and value has a different case than that of the corresponding enum member.
        public static T Parse<T>(this T value, string str)
        {
            try
            {
                // Matching ignores case, so "play" matches a member named Play. Only the runtime
                // type of value is used, not its contents.
                return (T) Enum.Parse(value.GetType(), str, true);
            }
            catch (Exception ex)
            {
                Log_w("Enum.Parse() error:" + ex.Message);
                return (T) Enum.ToObject(typeof(T), 0);
            }
        }

        //if cannot (exception or value not found), return default (0)
        public static T ToEnum<T>(this string value)
        {
            try
            {
                // Case is ignored here too. A numeric string such as "7" parses to that underlying
                // value even when no member has it.
                return (T) Enum.Parse(typeof(T), value, true);
            }
            catch (Exception ex)
            {
                Log_w("ToEnum Parse error:" + ex.Message);
                return (T) Enum.ToObject(typeof(T), 0);
            }
        }

        public static string FlatingStringArr(this string[] strArr)
        {
            // A null array gives the text null, and an empty array gives an empty string.
            if (strArr == null) return "null";

            return string.Join(",", strArr);
        }

        public static bool IsAllDigits(this string s)
        {
            // Null, empty and whitespace-only strings count as not being digits.
            if (string.IsNullOrWhiteSpace(s)) return false;

            // Subtracting '0' and comparing as unsigned accepts only '0' to '9'. For '/' the
            // difference is -1, which as a uint is 4294967295 and fails; for ':' it is 10, which
            // is also above 9.
            foreach (var t in s)
                if (unchecked((uint) (t - '0') > ('9' - '0')))
                    return false;

            return true;
        }

        #endregion

        #region Dictionary<string,string>

        private const string separator = ",";

        public static string ToCSV(this Dictionary<string, string> dict)
        {
            string csv;
            // Writes all keys, then all values, so {a:1, b:2} gives "a,b,1,2". Keys and Values
            // enumerate in the same order, so position i in each half belongs together. Keys and
            // values must not contain commas, or the halves no longer line up when read back.
            if (dict.Count > 0)
            {
                var keys = string.Join(separator, dict.Keys.ToArray());
                var values = string.Join(separator, dict.Values.ToArray());
                csv = keys + separator + values;
            }
            else
            {
                csv = string.Empty;
            }

            Log("Util.ToCSV() l=" + csv.Length);
            return csv;
        }

        public static Dictionary<string, string> ToDictionary(this string strCSV)
        {
            var dict = new Dictionary<string, string>();
            // Splits on the separator's single character and pairs element i with element hlen+i,
            // which reverses ToCSV: "a,b,1,2" gives hlen 2, then a=1 and b=2. With an odd count
            // the last element is ignored. An empty string splits into one element and yields an
            // empty dictionary, and a repeated key keeps the later value.
            var strarr = strCSV.Split(separator[0]);
            var hlen = strarr.Length / 2;
            for (var i = 0; i < hlen; i++) dict[strarr[i]] = strarr[hlen + i];

            Log("Util.ToDictionary() l=" + dict.Count);
            return dict;
        }

        #endregion

        /// <summary>
        ///     returns a stable hashcode with string input, which works on multi-platform.
        /// </summary>
        public static string GetStableHashString(this string str)
        {
            // Formats the hash as uppercase hex without padding, so a negative hash always prints
            // as eight digits; for example, -1 prints as FFFFFFFF.
            return str.GetStableHashCode().ToString("X");
        }

        /// <summary>
        ///     returns a stable int32 hashcode with string input, which works on multi-platform.
        /// </summary>
        public static int GetStableHashCode(this string str)
        {
            unchecked
            {
                // Two djb2-style accumulators run side by side: hash1 takes even positions and
                // hash2 takes odd ones, and each step multiplies by 33 and XORs in the character,
                // with arithmetic wrapping instead of overflowing. The result does not depend on
                // string.GetHashCode, whose value can differ between runtimes and processes.
                int hash1 = 5381;
                int hash2 = hash1;

                // Null and the empty string both skip the loop and give the same hash. Scanning
                // also stops at the first null character, so anything after it is ignored.
                if (str != null)
                    for (var i = 0; i < str.Length && str[i] != '\0'; i += 2)
                    {
                        hash1 = ((hash1 << 5) + hash1) ^ str[i];
                        // For an odd-length string this stops after the last character, which
                        // falls on an even position, so hash2 is not updated for it.
                        if (i == str.Length - 1 || str[i + 1] == '\0')
                            break;
                        hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
                    }

                // The odd-position hash is scaled by a large multiplier before the two are added,
                // so swapping the even and odd characters usually changes the result.
                return hash1 + hash2 * 1566083941;
            }
        }

        #region Unixtime++ (1970-01-01T00:00:00Z, limited precision for AndroidJavaObject time)

        public static long ToUnixTime(this DateTime dt)
        {
            // note. Unix time is limited to mili-second precision(when DateTime has nanosecond ticks, be truncated).
            //        need to add 0.5 to convert from truncate to round, ex if nanosecond ticks is equal to 3/8 ms, then convert to 1 by round, not 0 by truncate.
            return (long) (((dt.Kind == DateTimeKind.Local ? dt.ToUniversalTime() : dt) - epoch).TotalMilliseconds + 0.5);
        }

        public static DateTime FromUnixTime(this long unixTime)
        {
            // Adds the milliseconds to the UTC epoch and returns local time, whereas
            // FromUnixTimeSeconds returns UTC. A round trip through ToUnixTime still matches,
            // because ToUnixTime converts Local back to UTC.
            var dt = epoch;
            dt = dt.AddMilliseconds(unixTime);
            return dt.ToLocalTime();
        }

        public static DateTime FromUnixTimeSeconds(this long unixTime)
        {
            // The result keeps DateTimeKind.Utc and is not converted to local time.
            return epoch.AddSeconds(unixTime);
        }

        #endregion

        /// <summary>
        ///     AndroidJava's SystemClock.elapsedRealTime(), since Unix Boot not include SLEEP time.
        /// </summary>
        public static long ElapsedRealTime
        {
            get
            {
                // Outside Android this falls back to Environment.TickCount, an int of milliseconds
                // since system start that wraps to negative values after about 24.9 days.
                if (platform != RuntimePlatform.Android)
                    return Environment.TickCount; //1ms precision, up to 49 days(32bits)

                // The Java class handle is created on the first read on Android and reused after
                // that.
                if (AndroidJavaSystemClock == null)
                    AndroidJavaSystemClock = new AndroidJavaClass("android.os.SystemClock");

                if (AndroidJavaSystemClock == null)
                {
                    Log_e(typeName, "AndroidJavaSystemClock==null!. fallback to Environment.TickCount! (not counting SLEEP)");
                    return Environment.TickCount;
                }

                return AndroidJavaSystemClock.CallStatic<long>("elapsedRealtime"); //million-second, since boot elapsed real-time.

            }
        }

        private static readonly string typeName = typeof(Util).Name;
        /// <summary>
        /// This is the Unix epoch in UTC. ToUnixTime subtracts it directly, so a DateTime of
        /// Unspecified kind is treated as already being UTC.
        /// </summary>
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        static AndroidJavaClass AndroidJavaSystemClock;

        public static void Merge<T>(this T target, T source)
        {
            // Uses the public fields of the declared type T rather than the runtime type, and
            // properties are ignored. A target field is filled only when its value is null and the
            // source field's value is not. Value-type fields are boxed and never null, so they are
            // never copied.
            foreach (var field in typeof(T).GetFields())
            {
                var t = field.GetValue(target);
                if (t != null) continue; //target not null

                var s = field.GetValue(source);
                if (s == null) continue;

                // The log entry names the field and its new value, with nameof(Merge) used as the
                // type name in the prefix.
                Log(nameof(Merge), field + " = " + s);
                field.SetValue(target, s);
            }
        }

        public static IEnumerable<(int index, T value)> WithIndex<T>(this IEnumerable<T> input, int start = 0)
        {
            // Evaluation is deferred: indices are assigned during enumeration, so enumerating
            // again restarts at start. For example, [x, y] with start 1 yields (1, x), then (2,
            // y).
            var idx = start;
            foreach (var x in input)
                yield return (idx++, x);
        }
    }
}
