using UnityEngine;

namespace VRMeeting
{
    // The app's version: [MajorVersion].[MinorVersion].[BuildVersion], e.g. 1.2.335, as set in the player settings.
    public static class Version
    {
        private static bool isParsed = false;
        private static uint major = 0;
        private static uint minor = 0;
        private static uint build = 0;

        // The China build of the app (its own servers and stores).
        public static bool IsChinaSku = false;

        // A production build talks to the production servers.
        public static bool IsProduction = true;

        public static uint majorVersion
        {
            get
            {
                Parse();
                return major;
            }
        }

        public static uint minorVersion
        {
            get
            {
                Parse();
                return minor;
            }
        }

        public static uint buildVersion
        {
            get
            {
                Parse();
                return build;
            }
        }

        public static string GetFullVersion()
        {
            Parse();
            return major + "." + minor + "." + build;
        }

        /// <summary>
        /// Parses Application.version once. Parts that are missing or not numbers stay 0, so "1.2"
        /// gives 1.2.0 and "1.x.3" gives 1.0.3. Parts after the third are ignored.
        /// </summary>
        private static void Parse()
        {
            if (isParsed)
            {
                return;
            }
            // Set before parsing, so an empty version is not read again.
            isParsed = true;

            string version = Application.version;
            if (string.IsNullOrEmpty(version))
            {
                return;
            }

            string[] parts = version.Trim().Split('.');
            if (parts.Length > 0)
            {
                uint.TryParse(parts[0], out major);
            }
            if (parts.Length > 1)
            {
                uint.TryParse(parts[1], out minor);
            }
            if (parts.Length > 2)
            {
                uint.TryParse(parts[2], out build);
            }
        }
    }
}
