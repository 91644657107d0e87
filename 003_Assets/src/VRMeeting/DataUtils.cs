using System.Security.Cryptography;
using System.Text;

namespace VRMeeting
{
    public static class DataUtils
    {
        // Short hash of an id, to tell ids apart in logs without writing them out.
        public static string GetValidHash(string inData)
        {
            // Null and empty ids get a fixed marker, so the log line stays readable.
            if (string.IsNullOrEmpty(inData))
            {
                return "(empty)";
            }

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(inData));
                StringBuilder sb = new StringBuilder();
                // Only the first 4 of the 32 digest bytes are kept, at two hex digits each, so the
                // result is always 8 characters and different ids can share it.
                for (int i = 0; i < 4; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
