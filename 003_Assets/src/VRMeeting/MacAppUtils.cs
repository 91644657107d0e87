/*
 * Runs an external program with its standard output and error redirected. It hands the whole
 * output text to one callback, and any non-empty error text to another. The error stream is read
 * in the background while the output stream is read to its end, so neither pipe fills up and
 * stalls the child. It returns true whenever it completes without throwing.
 */
using System.Diagnostics;
using UnityEngine;

namespace VRMeeting
{
    public static class MacAppUtils
    {
        public static bool ExecuteCommand(string command, string arguments, CallbackDefs.StringDelegate outputCb, CallbackDefs.StringDelegate errorCb)
        {
            var processStartInfo = new ProcessStartInfo
            {
                FileName = command,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (Process process = Process.Start(processStartInfo))
            {
                // Starting the error read before the blocking output read matters: if the child
                // filled the error pipe while only output was being drained, both sides would wait
                // forever.
                var errorTask = process.StandardError.ReadToEndAsync();
                using (System.IO.StreamReader reader = process.StandardOutput)
                {
                    string output = reader.ReadToEnd();
                    outputCb?.Invoke(output);
                }

                using (System.IO.StreamReader reader = process.StandardError)
                {
                    string error = errorTask.Result;
                    if (!string.IsNullOrEmpty(error))
                        errorCb?.Invoke(error);
                }
            }

            return true;
        }
    }
}
