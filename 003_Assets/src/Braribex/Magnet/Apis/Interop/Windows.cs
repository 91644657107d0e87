using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Braribex.Magnet.Apis.Interop
{
    // Calls into the Windows system libraries (with the matching .NET value on other systems).
    public static class Windows
    {
        [DllImport("kernel32.dll", EntryPoint = "GetSystemDefaultLCID")]
        private static extern uint GetSystemDefaultLCIDNative();

        // Locale id of the system's default locale.
        public static uint GetSystemDefaultLCID()
        {
            // The native call exists only on Windows. Elsewhere, or if it throws, the installed UI
            // culture's LCID is used.
            if (OperatingSystem.IsWindows())
            {
                try
                {
                    return GetSystemDefaultLCIDNative();
                }
                catch (Exception)
                {
                    // fall back to .NET's view of the system locale
                }
            }
            // CultureInfo.LCID is an int; it is cast to match the native unsigned type.
            return (uint)CultureInfo.InstalledUICulture.LCID;
        }
    }
}
