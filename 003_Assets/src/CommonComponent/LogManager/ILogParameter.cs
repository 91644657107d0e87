using System;
using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent.LogManager
{
    /// <summary>
    /// Base for a component that supplies the identities, names and paths used to build and upload
    /// logs. Only device identity and change-callback registration are implemented here; the public
    /// fields are serialized by Unity and can be set in the Inspector.
    /// </summary>
    public abstract class ILogParameter : MonoBehaviour
    {
        /// <summary>
        /// Application name
        /// </summary>
        public string appName;

        /// <summary>
        /// Application platform
        /// </summary>
        public string platform;

        /// <summary>
        /// Destination of path of the log uploaded to the server
        /// </summary>
        public string destLogPathOnServer;

        /// <summary>
        /// Paths of local log to be uploaded
        /// </summary>
        public string[] localLogPaths;

        /// <summary>
        /// Callback to function when LogParameter had been changed
        /// </summary>
        protected Action OnLogParameterChangedCallback = null;

        /// <summary>
        /// Initialize log parameter
        /// </summary>
        public abstract void Init();
        

        /// <summary>
        /// Create log parameter for creating log folder and log name
        /// </summary>
        /// <param name="logList">List of logs</param>
        /// <returns>If create log parameter successfully</returns>
        public abstract bool CreateParameters(List<string> logList);

        /// <summary>
        /// Get user identity
        /// </summary>
        /// <returns>User identity</returns>
        public abstract string GetUserIdentity();

        /// <summary>
        /// Get room identity
        /// </summary>
        /// <returns>Room identity</returns>
        public abstract string GetRoomIdentity();

        /// <summary>
        /// Get platform like Android, iOS or Windows
        /// </summary>
        /// <returns>Platform</returns>
        public abstract string GetPlatform();

        /// <summary>
        /// Get session start time
        /// </summary>
        /// <returns>Session start time</returns>
        public abstract string GetSessionStartTime();

        /// <summary>
        /// Get session start date
        /// </summary>
        /// <returns>Session start date</returns>
        public abstract string GetSessionStartDate();

        /// <summary>
        /// Get parameters for Windows log server
        /// </summary>
        /// <param name="ticketNumber">Ticket number</param>
        /// <returns>Log parameter for Windows log server</returns>
        public abstract string GetWindowsCommandLineArgs(int ticketNumber);

        /// <summary>
        /// Get parameters for Windows log server
        /// </summary>
        /// <param name="platform">Platform of this application</param>
        /// <param name="roomId">Room identity</param>
        /// <param name="userId">User identity</param>
        /// <param name="sessionTime">Session start time</param>
        /// <param name="logFileName">Log name of the log uploaded to the server</param>
        /// <param name="category">Log category</param>
        /// <param name="ticketNum">Ticket number</param>
        /// <returns>Log parameter for Windows log server</returns>
        public abstract string GetWindowsCommandLineArgs(
            string platform,string roomId, string userId, string sessionTime, string logFileName,
            string category, int ticketNum);

        /// <summary>
        /// Get identifity for device
        /// </summary>
        /// <returns>Identifity for device</returns>
        public string GetDeviceIdendity()
        {
            // This method is not virtual, so a subclass method with the same name hides it instead
            // of overriding it. Calls made through an ILogParameter reference always run this body
            // and get an empty string.
            return "";
        }

        /// <summary>
        /// Get path of log folder on device
        /// </summary>
        /// <returns>Path of log folder</returns>
        public abstract string GetLogFolderPath();

        /// <summary>
        /// Get prefix of log name
        /// </summary>
        /// <returns>Prefix of log name</returns>
        public abstract string GetLogNamePrefix();

        /// <summary>
        /// Get prefix of custom log name
        /// </summary>
        /// <returns>Prefix of custom log name</returns>
        public abstract string GetCustomLogNamePrefix();

        /// <summary>
        /// Get prefic of crash log name
        /// </summary>
        /// <returns>Prefix of crash log name</returns>
        public abstract string GetCrashLogFolderPrefix();

        /// <summary>
        /// Get the log name while some logs of the session were uploaded
        /// </summary>
        /// <returns>Log name while some logs of the session were uploaded</returns>
        public abstract string GetLogName();

        /// <summary>
        /// Get the log name while the session was leaved
        /// </summary>
        /// <returns>Log name of the session was leaved</returns>
        public abstract string GetLogNameForAppQuit();

        /// <summary>
        /// Get the log name while some logs of the session were uploaded manually
        /// </summary>
        /// <returns>Log name while some logs of the session were uploaded manually</returns>
        public abstract string GetLogNameForManual();

        /// <summary>
        /// Get the log name while app was killed
        /// </summary>
        /// <returns>Log name while app was killed</returns>
        public abstract string GetLogNameForKilled();

        /// <summary>
        /// If LogParameter was created or not
        /// </summary>
        /// <returns>If LogParameter was created or not</returns>
        public abstract bool IsReady();

        /// <summary>
        /// Register the event while LogParameter was created
        /// </summary>
        /// <param name="onChangedFunc">The function which be registered</param>
        public void RegisterOnLogParameterChangedEvent(Action onChangedFunc)
        {
            // This is a multicast delegate. Registering the same function twice adds it twice, and
            // it is then called twice per change. Adding to a null delegate is valid and creates
            // the list.
            OnLogParameterChangedCallback += onChangedFunc;
        }

        /// <summary>
        /// Unregister the event while LogParameter was created
        /// </summary>
        /// <param name="onChangedFunc">The function which be unregistered</param>
        public void UnregisterOnLogParameterChangedEvent(Action onChangedFunc)
        {
            // Removal takes out the last matching registration. Removing a function that was never
            // added leaves the list unchanged, and removing the last one sets the field back to
            // null.
            if (OnLogParameterChangedCallback != null)
            OnLogParameterChangedCallback -= onChangedFunc;
        }
    }
}
