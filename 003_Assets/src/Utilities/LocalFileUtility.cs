using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace Utilities
{
    /// <summary>
    /// Saves and reads small data files in the app's own folder under the persistent data path.
    /// Objects are written as json with their type name; encrypted files use AES with a key made from the device id.
    /// </summary>
    public class LocalFileUtility
    {
        /// <summary>
        /// The assembly-qualified type name lets DeSerialize rebuild the same type without the
        /// caller naming it.
        /// </summary>
        [Serializable]
        private class FileEnvelope
        {
            public string TypeName;
            public string Json;
        }

        private readonly string m_FolderName;

        public LocalFileUtility(string folderName)
        {
            // A null name becomes empty, so the default folder is then the persistent data path
            // itself.
            m_FolderName = string.IsNullOrEmpty(folderName) ? string.Empty : folderName;
        }

        public string GetDefaultFolder()
        {
            string folder = Path.Combine(Application.persistentDataPath, m_FolderName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>
        /// The folder is used exactly as given and created if missing. Unlike ReadFile, an empty
        /// folder is not replaced by the default one.
        /// </summary>
        public void SaveFile(string folder, string fileName, object data, bool bEncrypt, eAESKeySize keySize)
        {
            byte[] bytes = Serialize(data);
            if (bEncrypt)
            {
                bytes = Encrypt(bytes, keySize);
            }
            WriteAllBytes(folder, fileName, bytes);
        }

        public async Task SaveFileAsync(string folder, string fileName, object data, bool bEncrypt, eAESKeySize keySize)
        {
            // Does the same work as SaveFile on a thread pool thread.
            await Task.Run(() => SaveFile(folder, fileName, data, bEncrypt, keySize));
        }

        /// <summary> The file's bytes (decrypted when bEncrypt), or null if it is missing or unreadable. </summary>
        public byte[] ReadFile(string folder, string fileName, bool bEncrypt)
        {
            // An empty folder means the default folder, created if needed.
            string path = Path.Combine(string.IsNullOrEmpty(folder) ? GetDefaultFolder() : folder, fileName);
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                byte[] bytes = File.ReadAllBytes(path);
                // Decrypt gives null for data shorter than its header. Decryption errors raise an
                // exception, which is caught below and turned into null.
                return bEncrypt ? Decrypt(bytes) : bytes;
            }
            catch (Exception ex)
            {
                Debug.LogWarningFormat("[LocalFileUtility:ReadFile] {0}: {1}", fileName, ex.Message);
                return null;
            }
        }

        public byte[] Serialize(object data)
        {
            FileEnvelope envelope = new FileEnvelope
            {
                TypeName = data == null ? string.Empty : data.GetType().AssemblyQualifiedName,
                Json = data == null ? "null" : JsonConvert.SerializeObject(data),
            };
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(envelope));
        }

        /// <summary> The object that Serialize wrote, or null. </summary>
        public object DeSerialize(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            try
            {
                FileEnvelope envelope = JsonConvert.DeserializeObject<FileEnvelope>(Encoding.UTF8.GetString(bytes));
                if (envelope == null || string.IsNullOrEmpty(envelope.TypeName))
                {
                    return null;
                }
                // With false, a type that can no longer be loaded yields null instead of throwing.
                Type type = Type.GetType(envelope.TypeName, false);
                return type == null ? null : JsonConvert.DeserializeObject(envelope.Json, type);
            }
            catch (Exception ex)
            {
                Debug.LogWarningFormat("[LocalFileUtility:DeSerialize] {0}", ex.Message);
                return null;
            }
        }

        public bool DeleteFile(string fileName)
        {
            // Only files in the default folder can be deleted here.
            string path = Path.Combine(GetDefaultFolder(), fileName);
            if (!File.Exists(path))
            {
                return false;
            }
            File.Delete(path);
            return true;
        }

        /// <summary> Reads a json text file of the default folder; null if it is missing or empty. </summary>
        public JSONObject ReadJsonTxtFile(string fileName, int maxDepth)
        {
            string path = Path.Combine(GetDefaultFolder(), fileName);
            if (!File.Exists(path))
            {
                return null;
            }

            string text = File.ReadAllText(path);
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return new JSONObject(text, maxDepth);
        }

        private static void WriteAllBytes(string folder, string fileName, byte[] bytes)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllBytes(Path.Combine(folder, fileName), bytes);
        }

        /// <summary>
        /// The key is the first keyBits/8 bytes of SHA-256 over device id, "/" and folder name; 192
        /// bits gives 24 of the 32 hash bytes. Files encrypted on one device or under one folder
        /// name need the same pair to decrypt.
        /// </summary>
        private byte[] MakeKey(int keyBits)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier + "/" + m_FolderName));
                byte[] key = new byte[keyBits / 8];
                Array.Copy(hash, key, key.Length);
                return key;
            }
        }

        // Layout: 1 byte key size / 64, 16 bytes IV, cipher text.
        private byte[] Encrypt(byte[] plain, eAESKeySize keySize)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = MakeKey((int)keySize);
                aes.GenerateIV();
                // EncryptCbc pads with PKCS7 by default, so the cipher length is a multiple of 16.
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);
                byte[] result = new byte[1 + aes.IV.Length + cipher.Length];
                // The key size fits in one byte as a multiple of 64: 128 gives 2, 192 gives 3, 256
                // gives 4. Decrypt multiplies it back.
                result[0] = (byte)((int)keySize / 64);
                Buffer.BlockCopy(aes.IV, 0, result, 1, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, 1 + aes.IV.Length, cipher.Length);
                return result;
            }
        }

        private byte[] Decrypt(byte[] data)
        {
            // 17 bytes is 1 key-size byte plus 16 IV bytes. Anything shorter cannot hold the
            // header.
            if (data == null || data.Length < 17)
            {
                return null;
            }

            using (Aes aes = Aes.Create())
            {
                aes.Key = MakeKey(data[0] * 64);
                byte[] iv = new byte[16];
                Buffer.BlockCopy(data, 1, iv, 0, 16);
                byte[] cipher = new byte[data.Length - 17];
                Buffer.BlockCopy(data, 17, cipher, 0, cipher.Length);
                return aes.DecryptCbc(cipher, iv);
            }
        }
    }
}
