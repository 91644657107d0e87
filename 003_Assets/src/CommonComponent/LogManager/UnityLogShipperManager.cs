/*
 * Uploads local log files and folders to a log server over HTTPS from managed code, using
 * RestSharp for a multipart POST and SharpZipLib for password-protected AES-256 archives. Each
 * existing path is zipped with a password that GetPassword derives from destLogPathOnServer. The
 * zips are attached to one request together with form fields describing the app, room and
 * platform. After a successful response the original files and folders are deleted, and the
 * temporary zips are deleted once the request has been tried, whatever its outcome.
 * StartUploadLogsTask is the awaitable form, with cancellation, a 30 second timeout and an
 * UploadLogErrorCode result, while StartUploadLogs runs the same flow fire-and-forget and only
 * logs outcomes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RestSharp;
using ICSharpCode.SharpZipLib.Zip;
using LightBuzz.Jpeg;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.Networking;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.UI;

namespace CommonComponent.LogManager
{
    /// <summary>
    /// Every member is static, so callers use the type directly without creating an instance.
    /// </summary>
    public class UnityLogShipperManager
    {
        /// <summary>
        /// Sent as the ProtocolVersion form field on every upload request.
        /// </summary>
        public const string protocolVersion = "2";
 
        #region Windows Log Shipper
        /// <summary>
        /// Default base address, used whenever no configured address has been set.
        /// </summary>
        public const string serverUrl = "https://logshipper.example:8080/";

        // The address in use; the server config may set another one (empty keeps serverUrl).
        private static string configuredServerUrl;
        /// <summary>
        /// The getter re-checks on every read, so assigning null or an empty string later falls
        /// back to the default again.
        /// </summary>
        public static string ServerUrl
        {
            get { return string.IsNullOrEmpty(configuredServerUrl) ? serverUrl : configuredServerUrl; }
            set { configuredServerUrl = value; }
        }

        /// <summary>
        /// Accepts the server certificate only when it was validated without errors.
        /// Logs the validation error otherwise.
        /// </summary>
        /// <param name="sender">Sender of the SSL/TLS request.</param>
        /// <param name="certificate">Server certificate.</param>
        /// <param name="chain">Certificate chain of trust.</param>
        /// <param name="sslPolicyErrors">SSL package validation errors if any.</param>
        public static bool ValidateServerCertificate(
              object sender,
              System.Security.Cryptography.X509Certificates.X509Certificate certificate,
              System.Security.Cryptography.X509Certificates.X509Chain chain,
              System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None) return true;

            Debug.LogError(string.Format("[UnityLogShipperManager][ValidateServerCertificate] Certificate error: {0}",
                                         sslPolicyErrors));

            return false;
        }

        public static async Task<LogManager.UploadLogErrorCode> StartUploadLogsTask(string appName, string roomId, string platform, string destLogPathOnServer, string[] localLogPaths, CancellationToken ct, int ticketNumber = -1)
        {
            // Starts as Success and is overwritten by each failure met below, so the returned code
            // is the last failure recorded; for example, a zip failure on one path followed by a
            // successful upload of the others still returns FailedToZip.
            LogManager.UploadLogErrorCode result = LogManager.UploadLogErrorCode.Success;

            Debug.Log(string.Format("[UnityLogShipperManager][StartUploadLogs] Ticket: {0}", ticketNumber));
            // For example, roomId "R1" with ticketNumber 7 gives "R1_7"; zero or the default -1
            // leaves roomId unchanged.
            if (ticketNumber > 0)
            {
                roomId = roomId + "_" + ticketNumber;
            }
            // Sets SharpZipLib's process-wide code page, so entry names are encoded as UTF-8 for
            // every later zip and not only for this one.
            ZipStrings.CodePage = Encoding.UTF8.CodePage;

            // Tracks the temporary archives created for this request so they can be removed after
            // the upload attempt.
            List<string> zippedFilePathList = new List<string>();

            // Check the service endpoint and protocol.
            var client = new RestSharp.RestClient(ServerUrl);
            // Resolved against ServerUrl, so the request goes to the upload resource of whichever
            // address was active when the client was created.
            var request = new RestRequest("upload", Method.POST);

            // Create post request for the api end point.
            request.AddParameter("ProtocolVersion", protocolVersion);
            request.AddParameter("AppName", appName);
            request.AddParameter("RoomId", roomId);
            request.AddParameter("Platform", platform);
            request.AddParameter("DestPath", destLogPathOnServer);
            // Forces multipart form encoding so the text fields and the attached archives travel
            // in one body.
            request.AlwaysMultipartFormData = true;
            // 30 seconds expressed in milliseconds, i.e. 30000.
            request.Timeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
            // Add file on to upload.
            foreach (string path in localLogPaths)
            {
                // Checked once per path, before that path is zipped; the
                // OperationCanceledException thrown here leaves the method directly, outside the
                // try below.
                if (ct.IsCancellationRequested)
                {
                    ct.ThrowIfCancellationRequested();
                }

                // Null, empty or nonexistent paths are skipped without changing result.
                if (!string.IsNullOrEmpty(path) && (File.Exists(path) || Directory.Exists(path)))
                {
                    // Derived from destLogPathOnServer alone, so every path in one call gets the
                    // same password.
                    string pw = GetPassword(destLogPathOnServer);
                    if (!string.IsNullOrEmpty(pw))
                    {
                        string zippedFilePath = ZipFile(path, pw);

                        if (!string.IsNullOrEmpty(zippedFilePath))
                        {
                            // Every archive is attached under the same form field name,
                            // uploadfile.
                            request.AddFile("uploadfile", zippedFilePath);
                            zippedFilePathList.Add(zippedFilePath);
                        }
                        else
                        {
                            Debug.LogError(string.Format("[UnityLogShipperManager][StartUploadLogs] Failed to zip file."));
                            result = LogManager.UploadLogErrorCode.FailedToZip;
                        }
                    }
                    else
                    {
                        Debug.LogError(string.Format("[UnityLogShipperManager][StartUploadLogs] Failed to general pw."));
                        result = LogManager.UploadLogErrorCode.FailedToGeneratePassword;
                    }
                }
            }

            // Files and zippedFilePathList only ever grow together, so when no file was attached
            // there is no temporary zip to clean up; this also covers an empty localLogPaths
            // array.
            if (request.Files.Count == 0)
            {
                Debug.Log(string.Format("[UnityLogShipperManager][StartUploadLogs] No file to upload. Stop uploading."));
                result = LogManager.UploadLogErrorCode.LogFileNotFound;
                return result;
            }

            Debug.Log(string.Format("[UnityLogShipperManager][StartUploadLogs] Start to upload, file count: {0}",
                                    request.Files.Count));

            // Installed before executing, so the server certificate is judged by
            // ValidateServerCertificate, which accepts it only when there are no policy errors.
            client.RemoteCertificateValidationCallback = ValidateServerCertificate;

            try
            {
                // The token is also handed to the request itself, so cancellation can still take
                // effect after all paths have been zipped.
                IRestResponse response = await client.ExecuteTaskAsync(request, ct);

                // Check upload response.
                if (response.IsSuccessful)
                {
                    Debug.Log(string.Format("[UnityLogShipperManager][StartUploadLogs] Finish. Response: {0}",
                                            response.Content));

                    // Originals are removed only after a successful response, so a failed upload
                    // leaves them in place.
                    foreach (string path in localLogPaths)
                    {
                        if (!string.IsNullOrEmpty(path) && (File.Exists(path) || Directory.Exists(path)))
                        {
                            {
                                // The attributes decide between recursive folder deletion and
                                // single-file deletion, since the path may name either.
                                FileAttributes attr = File.GetAttributes(path);
                                if (attr.HasFlag(FileAttributes.Directory))
                                {
                                    try
                                    {
                                        // Deletes the folder and everything under it; a failure is
                                        // only logged and does not change result.
                                        Directory.Delete(path, true);
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.LogError(
                                            string.Format(
                                                "[UnityLogShipperManager][StartUploadLogs] Can not delete folder: {0}, ex: {1}",
                                                path, e.Message));
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        File.Delete(path);
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.LogError(
                                            string.Format(
                                                "[UnityLogShipperManager][StartUploadLogs] Can not delete file: {0}, ex: {1}",
                                                path, e.Message));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError(string.Format(
                                       "[UnityLogShipperManager][StartUploadLogs] Failed to upload. Code: {0}, message: {1}",
                                       response.StatusCode, response.ErrorMessage));
                    // Non-success responses map to NetworkError, and the originals are kept.
                    result = LogManager.UploadLogErrorCode.NetworkError;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("[UnityLogShipperManager][StartUploadLogs] Failed to upload: {0}",
                                             ex.Message));
                // Any exception from executing the request lands here and is reported as
                // Exception.
                result = LogManager.UploadLogErrorCode.Exception;
            }

            // Runs after both success and failure, so the temporary archives are removed whether
            // or not the upload worked; a failed delete is only logged.
            foreach (var path in zippedFilePathList)
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(
                            $"[UnityLogShipperManager][StartUploadLogs] Can not delete {path}, ex: {ex.Message}");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Fire-and-forget form of StartUploadLogsTask: the same zip, upload and cleanup steps, but
        /// with no cancellation token, no timeout assignment and no result code. Callers cannot
        /// await it and learn the outcome only through the log.
        /// </summary>
        public static async void StartUploadLogs(string appName, string roomId, string platform, string destLogPathOnServer, string[] localLogPaths, int ticketNumber = -1)
        {
            Debug.Log(string.Format("[UnityLogShipperManager][StartUploadLogs] Ticket: {0}", ticketNumber));
            if (ticketNumber > 0)
            {
                roomId = roomId + "_" + ticketNumber;
            }
            ZipStrings.CodePage = Encoding.UTF8.CodePage;

            List<string> zippedFilePathList = new List<string>();

            // Check the service endpoint and protocol.
            var client = new RestClient(ServerUrl);
            var request = new RestRequest("upload", Method.POST);

            // Create post request for the api end point.
            request.AddParameter("ProtocolVersion", protocolVersion);
            request.AddParameter("AppName", appName);
            request.AddParameter("RoomId", roomId);
            request.AddParameter("Platform", platform);
            request.AddParameter("DestPath", destLogPathOnServer);
            // No Timeout is assigned here, so the RestRequest default applies.
            request.AlwaysMultipartFormData = true;

            // Add file on to upload.
            foreach (string path in localLogPaths)
            {
                if (!string.IsNullOrEmpty(path) && (File.Exists(path) || Directory.Exists(path)))
                {
                    string pw = GetPassword(destLogPathOnServer);
                    if (!string.IsNullOrEmpty(pw))
                    {
                        string zippedFilePath = ZipFile(path, pw);

                        if (!string.IsNullOrEmpty(zippedFilePath))
                        {
                            request.AddFile("uploadfile", zippedFilePath);
                            zippedFilePathList.Add(zippedFilePath);
                        }
                        else
                        {
                            Debug.LogError(string.Format("[UnityLogShipperManager][StartUploadLogs] Failed to zip file."));
                        }
                    }
                    else
                    {
                        Debug.LogError(string.Format("[UnityLogShipperManager][StartUploadLogs] Failed to general pw."));
                    }
                }
            }

            if (request.Files.Count == 0)
            {
                Debug.Log(string.Format("[UnityLogShipperManager][StartUploadLogs] No file to upload. Stop uploading."));
                return;
            }

            Debug.Log(string.Format("[UnityLogShipperManager][StartUploadLogs] Start to upload, file count: {0}",
                                    request.Files.Count));

            client.RemoteCertificateValidationCallback = ValidateServerCertificate;

            try
            {
                // Awaited without a cancellation token, so once started the request cannot be
                // stopped from outside.
                IRestResponse response = await client.ExecuteTaskAsync(request);

                // Check upload response.
                if (response.IsSuccessful)
                {
                    Debug.Log(string.Format("[UnityLogShipperManager][StartUploadLogs] Finish. Response: {0}",
                                            response.Content));

                    // As in StartUploadLogsTask, originals are deleted only after a successful
                    // response.
                    foreach (string path in localLogPaths)
                    {
                        if (!string.IsNullOrEmpty(path) && (File.Exists(path) || Directory.Exists(path)))
                        {
                            {
                                FileAttributes attr = File.GetAttributes(path);
                                if (attr.HasFlag(FileAttributes.Directory))
                                {
                                    try
                                    {
                                        Directory.Delete(path, true);
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.LogError(
                                            string.Format(
                                                "[UnityLogShipperManager][StartUploadLogs] Can not delete folder: {0}, ex: {1}",
                                                path, e.Message));
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        File.Delete(path);
                                    }
                                    catch (Exception e)
                                    {
                                        Debug.LogError(
                                            string.Format(
                                                "[UnityLogShipperManager][StartUploadLogs] Can not delete file: {0}, ex: {1}",
                                                path, e.Message));
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError(string.Format(
                                       "[UnityLogShipperManager][StartUploadLogs] Failed to upload: {0}",
                                       response.ErrorMessage));
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("[UnityLogShipperManager][StartUploadLogs] Failed to upload: {0}",
                                             ex.Message));
            }

            // Archive cleanup happens after every attempt that reached the request, successful or
            // not.
            foreach (var path in zippedFilePathList)
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(
                            $"[UnityLogShipperManager][StartUploadLogs] Can not delete {path}, ex: {ex.Message}");
                    }
                }
            }
        }

        #endregion

        #region help functions

        /// <summary>
        /// Builds the archive password from the first segment of input. Of that segment's last
        /// eight characters, the ones at zero-based positions 1, 4 and 7 are joined, hashed with
        /// MD5 and Base64-encoded; for a ten-character segment this picks characters 3, 6 and 9. A
        /// segment shorter than eight characters yields an empty string, which callers treat as a
        /// password failure.
        /// </summary>
        private static string GetPassword(string input)
        {
            string password = string.Empty;
            try
            {
                // Path.DirectorySeparatorChar is a backslash on Windows and a forward slash
                // elsewhere, so the same input can split differently per platform; input without a
                // separator forms a single segment.
                string[] strSplit_password = input.Split(Path.DirectorySeparatorChar);
                if (strSplit_password.Length > 0 && strSplit_password[0].Length >= 8)
                {
                    string last_8chars = strSplit_password[0].Substring(strSplit_password[0].Length - 8); //abcdefghi -> cfi
                    string str_pw = last_8chars[1].ToString() + last_8chars[4].ToString() +
                                    last_8chars[7].ToString();
                    MD5 md5 = MD5.Create();
                    byte[] data = Encoding.UTF8.GetBytes(str_pw);
                    // A 16-byte MD5 digest always Base64-encodes to 24 characters ending in two
                    // padding signs.
                    password = Convert.ToBase64String(md5.ComputeHash(data));
                }
            }
            catch (Exception e)
            {
                // A null input makes Split throw and ends up here, returning the empty password.
                Debug.LogError("[UnityLogShipperManager][GetPassword] Failed to generate password: " + e.Message);
                return password;
            }

            return password;
        }

        private static string ZipFile(string logFilePath, string password)
        {
            string zippedFilePath = "";
            if (string.IsNullOrEmpty(logFilePath))
            {
                return zippedFilePath;
            }

            // Called outside the try, so a missing path throws to the caller; both upload methods
            // check existence before calling.
            FileAttributes attributes = File.GetAttributes(logFilePath);
            if (attributes.HasFlag(FileAttributes.Directory))
            {
                try
                {
                    zippedFilePath = logFilePath + ".zip";
                    FastZip zipper = new FastZip();
                    // Every entry in the folder archive is set for AES-256 encryption, and the
                    // password is set only when one was given.
                    zipper.EntryEncryptionMethod = ZipEncryptionMethod.AES256;
                    zipper.UseUnicode = true;
                    if (!string.IsNullOrEmpty(password))
                    {
                        zipper.Password = password;
                    }

                    // Recurses into subfolders and writes the archive beside the folder, not
                    // inside it.
                    zipper.CreateZip(zippedFilePath, logFilePath, true, "");
                }
                catch (Exception e)
                {
                    Debug.LogError("[UnityLogShipperManager][ZipFile] Failed to zip folder: " + e.Message);
                    zippedFilePath = "";
                }
            }
            else
            {
                try
                {
                    // A file that cannot be opened exclusively is copied first, so the zip reads
                    // the copy instead of the file another handle holds.
                    if (IsFileOccupied(new FileInfo(logFilePath)))
                    {
                        Debug.LogWarning("[UnityLogShipperManager][ZipFile] " + logFilePath +
                                         " is in used. Make a copy for zip.");
                        string logFileCopyPath = logFilePath + ".copy";
                        // An existing copy is reused rather than overwritten, since File.Copy
                        // without overwrite would throw.
                        if (File.Exists(logFilePath) && !File.Exists(logFileCopyPath))
                        {
                            File.Copy(logFilePath, logFileCopyPath);
                        }

                        // From here on logFilePath names the copy, so both the archive name and
                        // the entry name carry the .copy suffix; for example, app.log becomes
                        // app.log.copy.zip.
                        logFilePath = logFileCopyPath;
                    }

                    zippedFilePath = logFilePath + ".zip";
                    // The file is streamed in 4 KB chunks instead of being read into memory whole.
                    var buffer = new byte[4096];
                    using (
                        ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(zippedFilePath))
                       )
                    {
                        using (FileStream fileStream = File.OpenRead(logFilePath))
                        {
                            if (!string.IsNullOrEmpty(password))
                            {
                                zipOutputStream.Password = password;
                            }

                            // The entry stores only the file name, not its directory, and is
                            // marked for a 256-bit AES key, which takes effect when a password was
                            // set.
                            var entry = new ZipEntry(Path.GetFileName(logFilePath))
                            {
                                IsUnicodeText = true, AESKeySize = 256, DateTime = DateTime.Now
                            };
                            zipOutputStream.PutNextEntry(entry);
                            int sourceBytes;
                            // Copies until Read returns 0, which marks the end of the file.
                            do
                            {
                                sourceBytes = fileStream.Read(buffer, 0, buffer.Length);
                                if (sourceBytes > 0)
                                {
                                    zipOutputStream.Write(buffer, 0, sourceBytes);
                                }
                            } while (sourceBytes > 0);

                            fileStream.Close();
                            fileStream.Dispose();
                        }
                    }

                    // Removes the temporary copy after its archive is written; the original stays
                    // until a successful upload deletes it.
                    if (logFilePath.EndsWith(".copy"))
                    {
                        Debug.Log("[UnityLogShipperManager][ZipFile] Delete copied log: " + logFilePath + " ");
                        File.Delete(logFilePath);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[UnityLogShipperManager][ZipFile] Failed to zip file: " + e.Message);
                    zippedFilePath = "";
                }
            }

            return zippedFilePath;
        }

        /// <summary>
        /// Reports whether the file cannot be opened for reading with no sharing allowed; any
        /// IOException, including one for a missing file, counts as occupied.
        /// </summary>
        public static bool IsFileOccupied(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                // FileShare.None fails while any other handle on the file is open, which is what
                // makes this an exclusive-use probe.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // Closes the probe handle at once, so the check itself does not keep the file
                // locked.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        #endregion
    }
}
