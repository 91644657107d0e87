using System;
using System.Security.Cryptography;
using System.Text;

namespace Braribex.Magnet.Apis.Crypto
{
    /// <summary>SHA-1 hashes of strings, in lower case hex.</summary>
    public class Sha1
    {
        /// <summary>
        /// Holds no state: each hash call creates and disposes its own SHA1 object.
        /// </summary>
        private static readonly Sha1 Instance = new Sha1();

        public static Sha1 GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Null hashes like an empty string. The result is always 40 lower case hex digits, two per
        /// byte.
        /// </summary>
        public string GenerateInHex(string data)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(data ?? string.Empty));
                StringBuilder builder = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        public bool ValidateInHex(string data, string hashInHex)
        {
            if (string.IsNullOrEmpty(hashInHex))
            {
                return false;
            }
            return string.Equals(GenerateInHex(data), hashInHex, StringComparison.OrdinalIgnoreCase);
        }
    }
}
