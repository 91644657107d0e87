using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    // The extended arguments the app is started with (command line "-name" / "name=value", or a mobile deep link's query).
    public static class ExtendArgumentUtils
    {
        public class RoomInfo
        {
            public string RoomId = string.Empty;
            public string GuestCode = string.Empty;
            public string HostCode = string.Empty;
            // the room token to search the room by
            public string SearchKey = string.Empty;
            public bool IsRecurrent = false;
        }

        private const string ARG_FAST_PASS_TICKET = "fastpassticket";
        private const string ARG_FORCE_JOIN_PERSONAL_SPACE = "forcejoinpersonalspace";
        private const string ARG_FORCE_JOIN_PERSONAL_SPACE_ASAP = "forcejoinpersonalspaceasap";
        private const string ARG_ROOM_ID = "roomid";
        private const string ARG_GUEST_CODE = "guestcode";
        private const string ARG_HOST_CODE = "hostcode";
        private const string ARG_ROOM_TOKEN = "roomtoken";
        private const string ARG_RECURRENT = "recurrent";

        private static Dictionary<string, string> arguments;

        public static RoomInfo LoginRoom = new RoomInfo();
        public static bool BParseRoomInfo = false;
        public static bool BHasFastPassTicket = false;
        public static bool BForceJoinPersonalSpace = false;
        public static bool BForceJoinPersonalSpaceASAP = false;
        // the personal space scene to join at once
        public static string TargetPersonalSpaceASAP = string.Empty;

        /// <summary>
        /// Runs once, on first use of the class. The first command line element, the program path,
        /// is added as a key like the others.
        /// </summary>
        static ExtendArgumentUtils()
        {
            LoadArguments(Environment.GetCommandLineArgs());
        }

        public static void LoadArguments(string[] args)
        {
            // Each call starts a new table, so arguments loaded earlier are dropped.
            arguments = new Dictionary<string, string>();
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    AddArgument(args[i]);
                }
            }
            ApplyArguments();
        }

        public static bool IsContainArgument(string argument)
        {
            if (string.IsNullOrEmpty(argument) || arguments == null)
            {
                return false;
            }
            // Keys are stored lowercased, so lookup ignores case.
            return arguments.ContainsKey(argument.ToLowerInvariant());
        }

        public static bool IsContainArgument(Enum argument)
        {
            // Enum ToString gives the member name, so ExtendArgument.ViewerDebug looks up
            // "viewerdebug".
            return argument != null && IsContainArgument(argument.ToString());
        }

        /// <summary>
        /// Only the parsed result is reset. The room keys stay in the table, so the next
        /// ApplyArguments fills LoginRoom from them again.
        /// </summary>
        public static void ClearRoomInfoCache()
        {
            LoginRoom = new RoomInfo();
            BParseRoomInfo = false;
        }

        // A mobile app gets its room through the deep link that opened it.
        public static void LoadMobileDeepLink()
        {
            string url = Application.absoluteURL;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            Debug.Log("[ExtendArgumentUtils][LoadMobileDeepLink] " + SyncStringUtils.GetHideString(url, 10));
            int queryIndex = url.IndexOf('?');
            // With no query, or a '?' at the very end, the command line arguments stay as they
            // were.
            if (queryIndex < 0 || queryIndex == url.Length - 1)
            {
                return;
            }

            // Old room keys go first, so a link with only some of them does not mix with the
            // command line room. Example: roomid=A and hostcode=H, then a link ?roomid=B; without
            // this the result is room B with host code H. Other keys are kept and merged.
            foreach (string roomKey in new[] { ARG_ROOM_ID, ARG_GUEST_CODE, ARG_HOST_CODE, ARG_ROOM_TOKEN, ARG_RECURRENT })
            {
                arguments.Remove(roomKey);
            }
            string[] pairs = url.Substring(queryIndex + 1).Split('&');
            for (int i = 0; i < pairs.Length; i++)
            {
                // Each pair is decoded whole, then split at its first '='. For example,
                // roomid=ab%3Dc gives the value "ab=c".
                AddArgument(Uri.UnescapeDataString(pairs[i]));
            }
            ApplyArguments();
        }

        private static void AddArgument(string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                return;
            }

            // "-roomid=1" and "--roomid=1" give the same key. A lone "-" trims to nothing and is
            // dropped.
            string trimmed = arg.Trim().TrimStart('-');
            if (trimmed.Length == 0)
            {
                return;
            }

            string key = trimmed;
            string value = string.Empty;
            int separator = trimmed.IndexOf('=');
            // An '=' at index 0 is not taken as a separator, so "=x" becomes a key with an empty
            // value. "roomid=" gives an empty value.
            if (separator > 0)
            {
                key = trimmed.Substring(0, separator);
                value = trimmed.Substring(separator + 1);
            }
            // Only the key is lowercased. A repeated key keeps the value given last.
            arguments[key.ToLowerInvariant()] = value;
        }

        private static void ApplyArguments()
        {
            string value;

            // These switches only need to be present; any value counts.
            BHasFastPassTicket = arguments.ContainsKey(ARG_FAST_PASS_TICKET);
            BForceJoinPersonalSpace = arguments.ContainsKey(ARG_FORCE_JOIN_PERSONAL_SPACE);
            // "-forcejoinpersonalspaceasap" with no value sets the flag, and the target becomes
            // "".
            BForceJoinPersonalSpaceASAP = arguments.TryGetValue(ARG_FORCE_JOIN_PERSONAL_SPACE_ASAP, out value);
            TargetPersonalSpaceASAP = BForceJoinPersonalSpaceASAP ? value : string.Empty;

            // Built fresh, so a field absent this time stays empty instead of keeping an old
            // value.
            RoomInfo room = new RoomInfo();
            bool hasRoomInfo = false;
            // Empty values are ignored: "roomid=" sets nothing.
            if (arguments.TryGetValue(ARG_ROOM_ID, out value) && !string.IsNullOrEmpty(value))
            {
                room.RoomId = value;
                hasRoomInfo = true;
            }
            if (arguments.TryGetValue(ARG_GUEST_CODE, out value) && !string.IsNullOrEmpty(value))
            {
                room.GuestCode = value;
                hasRoomInfo = true;
            }
            if (arguments.TryGetValue(ARG_HOST_CODE, out value) && !string.IsNullOrEmpty(value))
            {
                room.HostCode = value;
                hasRoomInfo = true;
            }
            if (arguments.TryGetValue(ARG_ROOM_TOKEN, out value) && !string.IsNullOrEmpty(value))
            {
                room.SearchKey = value;
                hasRoomInfo = true;
            }
            // A bare switch, "1" or any casing of "true" gives true; "yes" gives false. This key
            // alone does not set hasRoomInfo.
            if (arguments.TryGetValue(ARG_RECURRENT, out value))
            {
                room.IsRecurrent = string.IsNullOrEmpty(value) || value == "1" || value.ToLowerInvariant() == "true";
            }

            // Without any room key, LoginRoom and BParseRoomInfo keep their earlier values.
            if (hasRoomInfo)
            {
                LoginRoom = room;
                BParseRoomInfo = true;
            }
        }
    }
}
