/*
 * AES helpers that encrypt and decrypt strings and byte arrays with a key and IV given as ASCII
 * strings. Each method builds its own provider, writes the input through a CryptoStream in write
 * mode into a MemoryStream, and calls FlushFinalBlock so the padded last block is written before
 * the buffer is read. The pairs that match are EncryptString with DecryptString2 (Base64 text),
 * and EncryptBinary or EncryptBinaryAsync with DecryptBinary (raw bytes). DecryptString takes hex
 * text instead. Encryption and decryption must use the same key and IV strings.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace VRMeeting.Security
{
    public class SecurityUtils
    {
        public static string DecryptString(string inStr, string inKey, string inIv)
        {
            // Hex decoding: each pair of characters becomes one byte, so "0aFF" gives { 0x0A, 0xFF
            // }. With an odd length the last character is ignored. A non-hex pair makes
            // Convert.ToInt32 throw a FormatException.
            byte[] cipherText = new byte[inStr.Length / 2];
            for (int i = 0; i < inStr.Length / 2; i++)
            {
                int tmp = System.Convert.ToInt32(inStr.Substring(i * 2, 2), 16);
                cipherText[i] = (byte)tmp;
            }
            using (var aesAlg = new AesCryptoServiceProvider())
            {
                // AES accepts only 16, 24 or 32 key bytes and a 16-byte IV, so a 16-character
                // ASCII key gives AES-128. Other lengths make these setters throw.
                aesAlg.Key = System.Text.Encoding.ASCII.GetBytes(inKey);
                aesAlg.IV = System.Text.Encoding.ASCII.GetBytes(inIv);

                using (var msDecrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(cipherText, 0, cipherText.Length);
                        // FlushFinalBlock checks and strips the padding, so a wrong key, IV or
                        // damaged input usually throws here rather than returning garbage.
                        csEncrypt.FlushFinalBlock();

                        // The buffer is read inside the using block, after the final block has
                        // been flushed into it.
                        return System.Text.Encoding.UTF8.GetString(msDecrypt.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// The output is Base64, so it decrypts with DecryptString2 and not with DecryptString,
        /// which expects hex.
        /// </summary>
        public static string EncryptString(string inSource, string inKey, string inIv)
        {
            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            //By default = CipherMode.CBC
            aesAlg.Mode = CipherMode.CBC;
            byte[] MyKey = System.Text.Encoding.ASCII.GetBytes(inKey);
            byte[] MyIV = System.Text.Encoding.ASCII.GetBytes(inIv);
            byte[] encrypted = System.Text.Encoding.UTF8.GetBytes(inSource);

            aesAlg.Key = MyKey;
            aesAlg.IV = MyIV;

            string str64Encode = "";
            // Create the streams used for encryption.
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    csEncrypt.Write(encrypted, 0, encrypted.Length);
                    csEncrypt.FlushFinalBlock();
                    // Encoded only after FlushFinalBlock so the padded final block is included.
                    str64Encode = System.Convert.ToBase64String(msEncrypt.ToArray());                    
                }
            }

            return str64Encode;
        }

        /// <summary>
        /// Does the same work as EncryptBinary, but on a thread-pool task so the caller can await
        /// it without blocking.
        /// </summary>
        public static async Task<byte[]> EncryptBinaryAsync(byte[] inSource, string inKey, string inIv)
        {
            return await Task.Run(() => {
                AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
                byte[] MyKey = System.Text.Encoding.ASCII.GetBytes(inKey);
                byte[] MyIV = System.Text.Encoding.ASCII.GetBytes(inIv);
                byte[] encrypted = inSource;

                aesAlg.Key = MyKey;
                aesAlg.IV = MyIV;

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(encrypted, 0, encrypted.Length);
                        csEncrypt.FlushFinalBlock();
                        return msEncrypt.ToArray();
                    }
                }
            });
        }

        /// <summary>
        /// The provider's default PKCS7 padding always adds 1 to 16 bytes, so 20 input bytes give
        /// 32 output bytes and 16 input bytes also give 32.
        /// </summary>
        public static byte[] EncryptBinary(byte[] inSource, string inKey, string inIv)
        {
            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            byte[] MyKey = System.Text.Encoding.ASCII.GetBytes(inKey);
            byte[] MyIV = System.Text.Encoding.ASCII.GetBytes(inIv);
            byte[] encrypted = inSource;

            aesAlg.Key = MyKey;
            aesAlg.IV = MyIV;

            // Create the streams used for encryption.
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, aesAlg.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    csEncrypt.Write(encrypted, 0, encrypted.Length);
                    csEncrypt.FlushFinalBlock();
                    return msEncrypt.ToArray();
                }
            }
        }

        /// <summary>
        /// Reverses EncryptBinary when given the same key and IV strings; the padding is removed,
        /// so the original length comes back.
        /// </summary>
        public static byte[] DecryptBinary(byte[] inSource, string inKey, string inIv)
        {
            AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider();
            byte[] MyKey = System.Text.Encoding.ASCII.GetBytes(inKey);
            byte[] MyIV = System.Text.Encoding.ASCII.GetBytes(inIv);

            aesAlg.Key = MyKey;
            aesAlg.IV = MyIV;

            using (MemoryStream msDecrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    csEncrypt.Write(inSource, 0, inSource.Length);
                    csEncrypt.FlushFinalBlock();
                    return msDecrypt.ToArray();
                }
            }
        }


        public static string DecryptString2(string inStr, string inKey, string inIv)
        {
            // Base64 input, matching EncryptString's output. Invalid Base64 makes FromBase64String
            // throw a FormatException.
            byte[] cipherText = System.Convert.FromBase64String(inStr);
            using (var aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = System.Text.Encoding.ASCII.GetBytes(inKey);
                aesAlg.IV = System.Text.Encoding.ASCII.GetBytes(inIv);

                using (var msDecrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(cipherText, 0, cipherText.Length);
                        csEncrypt.FlushFinalBlock();

                        return System.Text.Encoding.UTF8.GetString(msDecrypt.ToArray());
                    }
                }
            }
        }
    }
}
