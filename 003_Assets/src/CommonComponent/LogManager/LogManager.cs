using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CommonComponent;
using CommonComponent.MicrophoneRecording;
using CommonComponent.Utilities;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Threading;

using AiUnity.Common.Patterns;
using AiUnity.NLog.CSharpUnityWrapper.Handlers;
using AiUnity.NLog.Core;
using AiUnity.NLog.Core.Filters;
using AiUnity.NLog.Core.Targets;
using AiUnity.NLog.Core.Layouts;
using AiUnity.NLog.Core.Targets.Wrappers;
using AiUnity.NLog.Core.Config;
using VRMeeting.Events.Log;

namespace CommonComponent.LogManager
{
    public class LogManager : MonoBehaviour
    {
        public enum UploadLogErrorCode
        {
            Success                     =  0,
            TicketError                 = -1,
            FailedToZip                 = -2,
            FailedToGeneratePassword    = -3,
            LogFileNotFound             = -4,
            NetworkError                = -5,
            Exception                   = -6
	    }

        private struct UploadLogResult
        {
            public int ticketNumber;
            public UploadLogErrorCode errorCode;
        }

        
        private Queue<UploadLogResult> uploadLogResultQueue = new Queue<UploadLogResult>();

        [SerializeField]
        private bool autoUpload;
        private CancellationTokenSource uploadLogCancellationTokenSource;

        private bool hasErrorLog = false;

        private string logFolderPath;
        private string windowsLogShipperPath;

        private AudioClip micAudioClip;
        private int micPrevPos = 0;
        private int micLoopCnt = 0;
        private int readAbsPos = 0;
        private bool isRecording = false;
        private int bufferLength = 0;

        private List<float[]> voiceLogAudioData = new List<float[]>();
        private int voiceLogAudioDataLength = 0;
        private AudioClip voiceLogAudioClip = null;
        public AudioClip VoiceLogAudioClip { get { return voiceLogAudioClip; } }
        private int maxVoiceLogRecordingTime = 60;

        [SerializeField]
        private ILogParameter logParameter;

        private bool enableLogger = true;
        [SerializeField]
        private int logReservedData = 7;

        // NLog
        private AiUnity.NLog.Core.NLogger logger;
        private string output = "";

        // Log List
        private struct LogTypeMessage
        {
            public LogType logType;
            public string logString;
            public string stackTrace;

            public LogTypeMessage(string logString, string stackTrace, LogType logType)
            {
                this.logType = logType;
                this.logString = logString;
                this.stackTrace = stackTrace;
            }

        };
        private List<LogTypeMessage> logMessageList = new List<LogTypeMessage>();
        private List<string> manuallyUploadLogList = new List<string>();
        private readonly object manuallyUploadLogListLock = new object();

        private static LogManager logMgr;
        public static LogManager instance
        {
            get
            {
                if (!logMgr)
                {
                    logMgr = FindObjectOfType(typeof(LogManager)) as LogManager;

                    if (!logMgr)
                        Debug.LogWarning("[LogManager] There need to be one active LogManager script on a GameObject in your scene.");
                }
                return logMgr;
            }
        }

        [DllImport("CrashHandlerDll", EntryPoint = "InitCrashHandler")]
        public static extern void InitCrashHandler([MarshalAs(UnmanagedType.LPTStr)] string appName, [MarshalAs(UnmanagedType.LPTStr)] string roomId,
            [MarshalAs(UnmanagedType.LPTStr)] string platform, [MarshalAs(UnmanagedType.LPTStr)] string userId,
            [MarshalAs(UnmanagedType.LPTStr)] string logFolder, [MarshalAs(UnmanagedType.LPTStr)] string currentLog,
            [MarshalAs(UnmanagedType.Bool)] bool isAutoUpload);

        #region MonoBehaviour Functions
        void Start()
        {
            SetAutoUpload(false);
            windowsLogShipperPath = Path.GetFullPath(Path.Combine(Application.dataPath, "..", "LogShipper.exe"));

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsPlayer)
            {
#if NLOG_ALL
                Debug.Log("[LogManager] BUILD NUMBER is " + BuildNumber.BUILD_NUMBER);
                if (BuildNumber.BUILD_NUMBER != "LocalBuild")
                {
                    Debug.Log("[LogManager] BUILD NUMBER is not LocalBuild, set StackTraceLogType to None");
                    StackTraceLogType newType = StackTraceLogType.None;
                    Application.SetStackTraceLogType(LogType.Assert, newType);
                    Application.SetStackTraceLogType(LogType.Error, newType);
                    Application.SetStackTraceLogType(LogType.Log, newType);
                    Application.SetStackTraceLogType(LogType.Warning, newType);
                }
#endif
            }

            if (enableLogger)
            {
                if (logParameter != null)
                {
                    logParameter.RegisterOnLogParameterChangedEvent(OnLogParameterChanged);
                    logFolderPath = logParameter.GetLogFolderPath();
                }

                SetCrashHandler();

                if (IsAppKilled())
                {
                    Debug.Log("[LogManager][Start] App closed abnormally last time.");
                    BackupLastSessionLog();
                    UploadLastSessionLog();
                }
                SetAppStartInfo();
                SetAppKilled(1);
                new Thread(() =>
                {
                    CleanOldLogs(logFolderPath);
                }).Start();

                #region NLog
#if NLOG_ALL
                if (logger == null)
                {
                    logger = NLogManager.Instance.GetLogger(this);
                    if (logger != null)
                    {
                        foreach (LogTypeMessage logTypeMessage in logMessageList)
                        {
                            HandleLog(logTypeMessage.logString, logTypeMessage.stackTrace, logTypeMessage.logType);
                        }
                        logMessageList.Clear();
                    }
                }
#endif
                #endregion
            }
        }

        private void OnEnable()
        {
            if (enableLogger)
            {
                if (logParameter == null)
                {
                    enableLogger = false;
                    return;
                }
                logMessageList.Clear();
                Application.logMessageReceivedThreaded += HandleLog;
            }
        }
        private void OnDisable()
        {
            if (enableLogger)
                Application.logMessageReceivedThreaded -= HandleLog;
        }

        private void Update()
        {
            lock (uploadLogResultQueue)
            {
                if (uploadLogResultQueue.Count > 0)
                {
                    UploadLogResult result = uploadLogResultQueue.Dequeue();
                    LogUploadedStatusEvent logUploadedStatusEvent = new LogUploadedStatusEvent(result.ticketNumber, result.errorCode);
                    EventBus.TriggerEvent(logUploadedStatusEvent);

                    Debug.Log(string.Format("[LogManager][Update] Status of uploading log #{0} status: {1}", result.ticketNumber, result.errorCode));
                }
            }
            
        }
        public void StartLogger()
        {
            if (enableLogger)
            {
                if(logParameter != null)
                    logParameter.Init();
            }
        }
        public void SetCrashHandler()
        {
            if (enableLogger)
            {
                if (logParameter == null)
                {
                    Debug.LogError("[LogManager][SetCrashHandler] No logParameter for InitCrashHandler().");
                    return;
                }

                Debug.Log("[LogManager][SetCrashHandler] Platform: " + logParameter.GetPlatform() + ", identity: " + logParameter.GetUserIdentity());
                Debug.Log("[LogManager][SetCrashHandler] Not support.");
            }
        }

        private void OnDestroy()
        {
            if (enableLogger)
            {
                if (logParameter != null)
                {
                    if (autoUpload)
                    {
                        string appQuitLogName = logParameter.GetLogNameForAppQuit();
                        string srcLogPath = Path.Combine(logFolderPath, logParameter.GetLogName());
                        string destLogPath = Path.Combine(logFolderPath, appQuitLogName);
                        
                        if(File.Exists(srcLogPath) && !File.Exists(destLogPath))
                        {
                            File.Copy(srcLogPath, destLogPath);
                            List<string> quitLogPath = new List<string> { destLogPath };
                            UploadLog(quitLogPath, -1, false);
                        }
                    }

                    logParameter.UnregisterOnLogParameterChangedEvent(OnLogParameterChanged);
                }
                else
                {
                    if (autoUpload)
                    { 
                        List<string> quitLogPath = new List<string> { Path.Combine(logFolderPath, logParameter.GetLogName()) };
                        UploadLog(quitLogPath, -1, false);
                    }
                }
            }
            SetAppKilled(0);
        }

        private void OnApplicationPause(bool pauseStatus)
        {

            if (enableLogger)
            {

                if (pauseStatus && hasErrorLog && autoUpload)
                {
                    Debug.Log("[LogManager][OnApplicationPause] There is error in log, start to upload log.");
                    UploadCurrentLog(false);
                }

            }
        }

        private void OnLogParameterChanged()
        {
            Debug.Log("[LogManager][OnLogParameterChanged]");
            SetCrashHandler();
            SetAppStartInfo();
        }
        #endregion

        public void SetAutoUpload(bool isAutoUpload)
        {
            autoUpload = isAutoUpload;
        }

        public void PerformanceLog(string logString)
        {
#if NLOG_ALL
            HandleLog(logString, "", LogType.Log);
#endif
        }

        public string LogFolderPath()
        {
            if (logParameter == null)
                return string.Empty;

            return logParameter.GetLogFolderPath();
        }

        private void HandleLog(string logString, string stackTrace, LogType type)
        {
#if NLOG_ALL
            if (logger == null)
            {
                logMessageList.Add(new LogTypeMessage(logString, stackTrace, type));
                return;
            }
            output = logString + "\n" + stackTrace;

            switch (type)
            {
                case LogType.Assert:
                    logger.Assert(false, output);
                    break;
                case LogType.Exception:
                case LogType.Error:
                    hasErrorLog = true;
                    logger.Error(output);
                    break;
                case LogType.Log:
                    logger.Trace(output);
                    break;
                case LogType.Warning:
                    logger.Warn(output);
                    break;
                default:
                    logger.Trace(output);
                    break;
            }
#endif
        }

        public void OnFileArchived(string archiveFileName)
        {

            if (enableLogger)
            {
                Debug.Log("[LogManager][OnFileArchived] " + archiveFileName + " is archived.");
                if (autoUpload)
                {
                    List<string> logPath = new List<string> { archiveFileName };
                    UploadLog(logPath, -1, false);
                }
                else
                {
                    lock (manuallyUploadLogListLock)
                    {
                        //Check if archiveFileName is already in the manuallyUploadLogList
                        foreach (string filePath in manuallyUploadLogList)
                        {
                            if (IsSamePath(filePath, archiveFileName))
                            {
                                Debug.Log("[LogManager][OnFileArchived] Already in list");
                                return;
                            }
                        }
                        manuallyUploadLogList.Add(archiveFileName);
                    }
                }

            }
        }

        private List<string> backupManuallyUploadLogList = new List<string>();

        public int UploadCurrentLog(bool waitForResult = false)
        {
            int ticketNumber = -1;

            if (enableLogger)
            {
                StartUploadingCurrentLogEvent startUploadingCurrentLogEvent = new StartUploadingCurrentLogEvent();
                EventBus.TriggerEvent(startUploadingCurrentLogEvent);
                
                ticketNumber = GetTicketNumber();

                List<string> logPathList;
                lock (manuallyUploadLogListLock)
                {
                    logPathList = new List<string>(manuallyUploadLogList);
                    backupManuallyUploadLogList = new List<string>(manuallyUploadLogList);
                    manuallyUploadLogList.Clear();
                }

                if (logParameter != null)
                {
                    string destLogName = logParameter.GetLogNameForManual();
                    string srcLogPath = Path.Combine(logFolderPath, logParameter.GetLogName());
                    string destLogPath = Path.Combine(logFolderPath, destLogName);

                    if (File.Exists(srcLogPath) && !File.Exists(destLogPath))
                    {
                        File.Copy(srcLogPath, destLogPath);
                        logPathList.Add(destLogPath);
                    }

                    List<string> customLogPath = GetCustomLogPath();
                    foreach (string p in customLogPath)
                    {
                        bool isAlready = false;
                        foreach (string l in logPathList)
                        {
                            if (IsSamePath(p, l))
                            {
                                isAlready = true;
                            }
                        }
                        if (isAlready == false)
                        {
                            Debug.Log("[LogManager][UploadCurrentLog] Add custom log " + p);
                            logPathList.Add(p);
                        }
                    }

                    if (voiceLogAudioClip != null)
                    {
                        string outFileName = SaveVoiceLogAudioClipToFile(voiceLogAudioClip, ticketNumber);
                        if (!string.IsNullOrEmpty(outFileName))
                        {
                            logPathList.Add(outFileName);
                        }
                    }

                    if (logPathList.Count > 0)
                    {
                        if (!UploadLog(logPathList, ticketNumber, waitForResult))
                        { 
                            return -1;
                        }
                    }
                }
                else
                {
                    Debug.Log("[LogManager][UploadCurrentLog] Log parameter is null.");
                    return -1;
                }
                
            }
            return ticketNumber;
        }

        private bool UploadLog(List<string> logToBeUploaded, int ticketNumber = -1, bool waitForResult = true)
        {
            if (logParameter == null)
            {
                Debug.LogError("[LogManager][UploadLog] No logParameter.");
                return false;
            }

            Debug.Log("[LogManager][UploadLog] Start to upload log to server. Ticket num: " + ticketNumber);

            if (waitForResult)
            {
                if (logParameter.CreateParameters(logToBeUploaded))
                {
                    Task.Run(async () =>
                    {
                        try
                        {
                            uploadLogCancellationTokenSource = new CancellationTokenSource();
                            CancellationToken cancellationToken = uploadLogCancellationTokenSource.Token;
                            cancellationToken.ThrowIfCancellationRequested();

                            UploadLogErrorCode errorCode = UploadLogErrorCode.Success;

                            
                            errorCode = await UnityLogShipperManager.StartUploadLogsTask(logParameter.appName, logParameter.GetRoomIdentity(), logParameter.platform, logParameter.destLogPathOnServer,
                            logParameter.localLogPaths, cancellationToken, ticketNumber);

                            if (errorCode == UploadLogErrorCode.Success)
                            {
                                DeleteVoiceLogAudioClip();
                            }
                            else
                            {
                                Debug.LogError(string.Format("[LogManager][UploadLog] Failed to upload log, error code {0}.", errorCode));
                                if (backupManuallyUploadLogList != null)
                                {
                                    Debug.LogError("[LogManager][UploadLog] Recover manually upload log list.");
                                    manuallyUploadLogList.AddRange(backupManuallyUploadLogList);
                                }
                            }

                            if (backupManuallyUploadLogList != null)
                            {
                                backupManuallyUploadLogList.Clear();
                            }
                            
                            UploadLogCallback(ticketNumber, errorCode);
                        }
                        catch (OperationCanceledException operationCanceledException)
                        {
                            Console.WriteLine("[LogManager][UploadLog]" + $"OperationCanceledException thrown with message: {operationCanceledException.Message}");
                        }
                        finally
                        {
                            uploadLogCancellationTokenSource.Dispose();
                            uploadLogCancellationTokenSource = null;
                        }
                    });
                }
                else
                {
                    Debug.LogError("[LogManager][UploadLog] Can not create parameters.");
                    return false;
                }
            }
            else
            {
                if (logParameter.CreateParameters(logToBeUploaded))
                {
                    UnityLogShipperManager.StartUploadLogs(logParameter.appName, logParameter.GetRoomIdentity(), logParameter.platform, logParameter.destLogPathOnServer,
                    logParameter.localLogPaths, ticketNumber);
                }
                else
                {
                    Debug.LogError("[LogManager][UploadLog] Can not create parameters.");
                    return false;
                }
                DeleteVoiceLogAudioClip();
            }
            hasErrorLog = false;
            return true;
        }

        public void CancelUploadLog()
        {
            if (uploadLogCancellationTokenSource != null)
            {
                uploadLogCancellationTokenSource.Cancel();
            }
        }

        private void UploadLogCallback(int ticketNumber, UploadLogErrorCode errorCode)
        {
            lock (uploadLogResultQueue)
            {
                UploadLogResult result = new UploadLogResult();

                result.ticketNumber = ticketNumber;
                result.errorCode = errorCode;

                uploadLogResultQueue.Enqueue(result);
            }
        }

        #region Mobile Functions
        private void LaunchWindowsLogShipperProcess(string args)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();

            p.StartInfo.FileName = windowsLogShipperPath;
            p.StartInfo.Arguments = args;
            p.Start();
        }

        private void BackupLastSessionLog()
        {
            if (enableLogger)
            {
                string playerPrevLogPath = "";
                playerPrevLogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library/Logs", Application.companyName, Application.productName, "Player-prev.log");
                try
                {
                    if (!string.IsNullOrEmpty(playerPrevLogPath) && File.Exists(playerPrevLogPath))
                    {
                        DateTime dateTime = File.GetLastWriteTime(playerPrevLogPath);
                        String newName = Path.Combine(logFolderPath, logParameter.GetLogNamePrefix() + "UnityPrev_" + dateTime.ToString("yyyyMMdd-HH-mm-ss") + ".log");
                        Debug.Log("[LogManager][BackupLastSessionLog] Backup Player-prev.log to log folder.");
                        File.Copy(playerPrevLogPath, newName, true);
                        return;
                    }
                    Debug.Log("[LogManager][BackupLastSessionLog] Player-prev.log not found.");

                }
                catch (Exception e)
                {
                    Debug.LogError("[LogManager][BackupLastSessionLog] Failed to backup Player-prev.log. Exception message: " + e.Message + ".");
                }
            }
        }

        private void UploadLastSessionLog()
        {
            if (enableLogger)
            {
                if (!autoUpload)
                {
                    return;
                }
                bool isInvalidStartInfo = false;
                string appStartDate = PlayerPrefs.GetString("AppSessionStartDate");
                if (String.IsNullOrEmpty(appStartDate)) isInvalidStartInfo = true;
                string appStartTime = PlayerPrefs.GetString("AppSessionStartTime");
                if (String.IsNullOrEmpty(appStartTime)) isInvalidStartInfo = true;
                string platform = PlayerPrefs.GetString("Platform");
                if (String.IsNullOrEmpty(platform)) isInvalidStartInfo = true;
                string roomId = PlayerPrefs.GetString("RoomId");
                if (String.IsNullOrEmpty(roomId)) isInvalidStartInfo = true;
                string user = PlayerPrefs.GetString("User");
                if (String.IsNullOrEmpty(user)) isInvalidStartInfo = true;

                if (isInvalidStartInfo)
                {
                    Debug.LogError("[LogManager][UploadLastSessionLog] Invalid last session start info.");
                    return;
                }

                Debug.Log("[LogManager][UploadLastSessionLog] Start to upload last session log. Platform: " + platform + ", identity: " + user + ", session time: " + appStartDate + "_" + appStartTime);
                
                string srcLogPath = Path.Combine(logFolderPath, logParameter.GetLogName());
                string destLogPath = Path.Combine(logFolderPath, logParameter.GetLogNameForKilled());
                
                if(File.Exists(srcLogPath) && !File.Exists(destLogPath))
                {
                    File.Copy(srcLogPath, destLogPath);
                }

                new Thread(() =>
                {
                    UnityLogShipperManager.StartUploadLogs(logParameter.appName, roomId, platform,
                    Path.Combine(user + "_" + appStartDate + "_" + appStartTime, "Killed"),
                    new string[] { destLogPath } , -1);
                }).Start();
            }
        }

        private void SetAppStartInfo()
        {
            PlayerPrefs.SetString("AppSessionStartDate", logParameter.GetSessionStartDate());
            PlayerPrefs.SetString("AppSessionStartTime", logParameter.GetSessionStartTime());
            PlayerPrefs.SetString("Platform", logParameter.GetPlatform());
            PlayerPrefs.SetString("User", logParameter.GetUserIdentity());
            PlayerPrefs.SetString("RoomId", logParameter.GetRoomIdentity());
            PlayerPrefs.Save();
        }

        private void SetAppKilled(int IsKilled)
        {
            PlayerPrefs.SetInt("AppKilled", IsKilled);
            PlayerPrefs.Save();
        }

        private bool IsAppKilled()
        {
            if (PlayerPrefs.HasKey("AppKilled"))
            {
                if (PlayerPrefs.GetInt("AppKilled") != 1)
                    return false;
                else
                    return true;
            }
            return false;
        }

        private void CleanOldLogs(string logFolder)
        {
            try
            {
                DateTime thresholdDate = DateTime.Now.AddDays(-logReservedData);
                if (Directory.Exists(logFolder))
                {
                    DirectoryInfo directory = new DirectoryInfo(logFolder);
                    FileInfo[] files = directory.GetFiles();
                    foreach (FileInfo f in files)
                    {
                        if (f.Name.StartsWith(logParameter.GetLogNamePrefix()) || f.Name.StartsWith(logParameter.GetCustomLogNamePrefix()))
                        {
                            if (f.LastWriteTime < thresholdDate)
                            {
                                Debug.Log("[LogManager][CleanOldLogs] Delete old log files: " + f.Name);
                                f.Delete();
                            }
                            else if (!f.Name.EndsWith(logParameter.GetLogName()))
                            {
                                Debug.Log("[LogManager][CleanOldLogs] Add old log files: " + f.Name);
                                lock (manuallyUploadLogListLock)
                                {
                                    manuallyUploadLogList.Add(f.FullName);
                                }
                            }
                        }
                    }

                    DirectoryInfo[] dirs = directory.GetDirectories();
                    foreach (var d in dirs)
                    {
                        if (d.Name.StartsWith(logParameter.GetCrashLogFolderPrefix()))
                        {
                            if (d.LastWriteTime < thresholdDate)
                            {
                                Debug.Log("[LogManager][CleanOldLogs] Delete old crash folder: " + d.Name);
                                d.Delete(true);
                            }
                            else
                            {
                                lock (manuallyUploadLogListLock)
                                {
                                    manuallyUploadLogList.Add(d.FullName);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                Debug.LogError("[LogManager][CleanOldLogs] Can not delete olfer logs. Exception: " + e.Message);
            }
        }

        #endregion

        #region Others
        private List<string> GetCustomLogPath()
        {

            List<string> customLogPath = new List<string>();
            
            try
            {
                if (logParameter != null)
                {
                    logFolderPath = logParameter.GetLogFolderPath();
                    if (Directory.Exists(logFolderPath))
                    {
                        DirectoryInfo directory = new DirectoryInfo(logFolderPath);
                        FileInfo[] files = directory.GetFiles();
                        foreach (FileInfo f in files)
                        {
                            if (f.Name.StartsWith(logParameter.GetCustomLogNamePrefix()))
                            {
                                Debug.Log("[LogManager][GetCustomLogPath] Add custom log file: " + f.Name);
                                customLogPath.Add(f.FullName);
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                Debug.LogError(string.Format("[LogManager][GetCustomLogPath] Failed to get custom log path. Exception message: {0} and inner exception: {1}", e.Message, e.InnerException));
            }
            return customLogPath;
        }


        protected virtual int GetTicketNumber()
        {
            return UnityEngine.Random.Range(1000, 10000);
        }

        public string GetRoomIdentity()
        {
            return (logParameter != null) ? logParameter.GetRoomIdentity() : "";
        }
        #endregion

        #region Voice Log Function

        public bool IsRecordingVoiceLog()
        {
            return isRecording;
        }
        public void StartRecordingVoiceLog(Action recordCompletelyCallback)
        {
            Debug.Log("[LogManager][StartRecordingVoiceLog][Enter]");

            voiceLogAudioData.Clear();
            voiceLogAudioDataLength = 0;
            voiceLogAudioClip = null;

            MicrophoneRecordingManager.StartRecording("Log");
            micAudioClip = MicrophoneRecordingManager.GetRecordedClip();
            if (micAudioClip != null)
            {
                micPrevPos = 0;
                micLoopCnt = 0;
                readAbsPos = -1;
                bufferLength = micAudioClip.samples / 100;
                isRecording = true;
                StartCoroutine(RecordingVoiceLogCoroutine(recordCompletelyCallback));
            }
            else
            {
                Debug.Log("[LogManager][StartRecordingVoiceLog] micAudioClip is null");
                isRecording = false;
                if (recordCompletelyCallback != null)
                    recordCompletelyCallback();
            }
            
            Debug.Log("[LogManager][StartRecordingVoiceLog][Leave]");
        }
        public void StopRecordingVoiceLog()
        {
            Debug.Log("[LogManager][StopRecordingVoiceLog]");
            isRecording = false;
        }

        private IEnumerator RecordingVoiceLogCoroutine(Action recordCompletelyCallback)
        {
            Debug.Log("[LogManager][RecordingVoiceLogCoroutine][Enter]");
            
            int micPos = 0;
            int availableSamples = 0;
            float elapsedTime = 0f;

            while (isRecording)
            {
                micPos = MicrophoneRecordingManager.GetWritingPositionInSamples();

                if (micPos < micPrevPos)
                {
                    micLoopCnt++;
                }
                micPrevPos = micPos;

                availableSamples = micLoopCnt * micAudioClip.samples + micPos;

                if (readAbsPos == -1)
                {
                    readAbsPos = availableSamples;
                }

                int readEndPos = readAbsPos + bufferLength / micAudioClip.channels;

                if (readEndPos < availableSamples)
                {

                    float[] buffer = new float[bufferLength];
                    micAudioClip.GetData(buffer, readAbsPos % micAudioClip.samples);
                    voiceLogAudioData.Add(buffer);
                    voiceLogAudioDataLength += buffer.Length;
                    
                    readAbsPos = readEndPos;
                }

                elapsedTime += Time.deltaTime;

                if (elapsedTime >= maxVoiceLogRecordingTime)
                    isRecording = false;

                yield return null;
            }

            Debug.Log("[LogManager][RecordingVoiceLogCoroutine] isRecording ended");

            micPos = MicrophoneRecordingManager.GetWritingPositionInSamples();

            if (micPos < micPrevPos)
            {
                micLoopCnt++;
            }
            micPrevPos = micPos;

            availableSamples = micLoopCnt * micAudioClip.samples + micPos;

            float[] lastBuffer = new float[(availableSamples - readAbsPos) * micAudioClip.channels];
            micAudioClip.GetData(lastBuffer, readAbsPos % micAudioClip.samples);

            voiceLogAudioData.Add(lastBuffer);
            voiceLogAudioDataLength += lastBuffer.Length;
            voiceLogAudioClip = ConvertVoiceDataToClip(voiceLogAudioData, voiceLogAudioDataLength);

            if (recordCompletelyCallback != null)
                recordCompletelyCallback();

            Debug.Log("[LogManager][RecordingVoiceLogCoroutine][Leave]");
        }

        private AudioClip ConvertVoiceDataToClip(List<float[]> voiceData, int voiceDataTotalLength)
        {
            int offset = 0;

            if (voiceData != null && voiceDataTotalLength > 0)
            {
                float[] totalData = new float[voiceDataTotalLength];

                foreach (var data in voiceLogAudioData)
                {
                    data.CopyTo(totalData, offset);
                    offset += data.Length;
                }

                AudioClip outClip = AudioClip.Create("VoiceLogClip", voiceDataTotalLength / micAudioClip.channels, micAudioClip.channels, micAudioClip.frequency, false);

                outClip.SetData(totalData, 0);
                return outClip;
            }
            return null;

        }

        private string SaveVoiceLogAudioClipToFile(AudioClip inClip, int ticketNum)
        {
            string outFileName = "";

            if (inClip != null)
            {
                outFileName = Path.Combine(logParameter.GetLogFolderPath(), logParameter.GetLogNamePrefix() + "voice_" + ticketNum + ".wav");

                Debug.Log("[LogManager][SaveVoiceLogAudioClipToFile] Save voice log: " + outFileName);
                try
                {
                    if (File.Exists(outFileName))
                    {
                        Debug.Log("[LogManager][SaveVoiceLogAudioClipToFile] Voice log file " + outFileName + " exists. Try to delete.");
                        File.Delete(outFileName);
                    }
                        
                }
                catch (Exception e)
                {
                    Debug.LogError("[LogManager][SaveVoiceLogAudioClipToFile] Failed to delete voice log file. " + e.Message);
                    return outFileName;
                }
                AudioFileWriter.AudioClipToFile(inClip, outFileName, new WaveFormat(inClip.channels, inClip.frequency));
            }
            return outFileName;
        }

        public void DeleteVoiceLogAudioClip()
        {
            Debug.Log("[LogManager][DeleteVoiceLogAudioClip] Delete voice log audio clip.");

            voiceLogAudioData.Clear();
            voiceLogAudioDataLength = 0;
            voiceLogAudioClip = null;
        }


        #endregion

        private bool IsSamePath(string path1, string path2)
        {
            string fullPath1 = Path.GetFullPath(path1);
            string fullPath2 = Path.GetFullPath(path2);

            return fullPath1.Equals(fullPath2);
        }
    }
}
