using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Braribex.Magnet.Apis.Runtime
{
    /// <summary>Facts about the machine and runtime the api runs on.</summary>
    public static class Platform
    {
        public static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        /// <summary>
        /// Mono is recognised by its Mono.Runtime type being loadable.
        /// </summary>
        public static bool IsMono => Type.GetType("Mono.Runtime") != null;

        /// <summary>A stable id of this machine (hash of the machine and user names).</summary>
        public static string GetMachineId()
        {
            // The same machine and user names give the same id on every run. Another user on the
            // same machine gets another id.
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                // The 20-byte SHA-1 hash becomes 40 lowercase hex characters.
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
