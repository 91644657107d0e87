using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using UnityEngine;

namespace VRAvatar.Networking
{
    /// <summary>
    /// Encrypted avatar files (AES-CBC): the IV comes with the download response header, the key is given by the application
    /// </summary>
    public static class AvatarEncryptUtility
    {
        public const string ResponseHeader = "x-avatar-iv";

        /// <summary>
        /// Base64 AES key of the avatar files; set by the application at start
        /// </summary>
        public static string KeyBase64 { get; set; }

        /// <summary>
        /// Returns null, with an error logged, for missing input, bad Base64, a key or IV of the
        /// wrong size, or bad padding from a wrong key. Other exceptions propagate.
        /// </summary>
        public static byte[] DecryptBinaryData(byte[] data, string strIv)
        {
            if (data == null || string.IsNullOrEmpty(strIv) || string.IsNullOrEmpty(KeyBase64))
            {
                Debug.LogError("[AvatarEncryptUtility::DecryptBinaryData] missing data, iv or key");
                return null;
            }
            try
            {
                using (Aes aes = Aes.Create())
                {
                    // The key is read on each call, so it must be set before the first file is
                    // decrypted.
                    aes.Key = Convert.FromBase64String(KeyBase64);
                    aes.IV = Convert.FromBase64String(strIv);
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(data, 0, data.Length);
                    }
                }
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException)
            {
                Debug.LogError("[AvatarEncryptUtility::DecryptBinaryData] " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Decrypt off the main thread; the callback runs back on the caller's context
        /// </summary>
        public static async void AsyncDecryptBinaryData(byte[] data, string strIv, Action<byte[]> callback)
        {
            // KeyBase64 is read on the worker thread. The callback still runs on failure and then
            // receives null.
            byte[] result = await Task.Run(() => DecryptBinaryData(data, strIv));
            callback?.Invoke(result);
        }
    }
}
