/*
 * A test harness that fetches the current file room's file list two seconds after Start, keeps
 * only Windows asset bundles and zip files, and opens them in a loop by raising open-model events.
 * OnFileListComplete first merges blob URL arrays between paired Android and Windows bundles, then
 * filters the list. A button opens the first file. Each completion event for a model-type file
 * marks success and schedules the next file two seconds later, wrapping around the list. A request
 * error marks failure and stores the message, which OnGUI shows with the state and file name.
 * Event listeners are registered in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.UI;

public class TestLoadModel : MonoBehaviour
{
    private enum LoadingState
    {
        None,
        Loading,
        Success,
        Failed
    }

    /// <summary>
    /// Starts empty, so OnGUI hides the button until a file list arrives; each new list replaces
    /// the array completely.
    /// </summary>
    private FileOpUiEvents.SingleFileData[] modelFiles = new FileOpUiEvents.SingleFileData[0];
    /// <summary>
    /// Start Test always opens index 0 but does not reset this value, so LoadNextModel continues
    /// from wherever the index last was.
    /// </summary>
    private int currentModel;
    private string filename = string.Empty;
    private LoadingState loadingState;
    private string errorMsg = string.Empty;


    private void Start()
    {
        // Invoke by method name runs RequestFileList once, two seconds after Start.
        Invoke("RequestFileList", 2.0f);
    }

    private void OnEnable()
    {
        CommonComponent.EventBus.StartListeningEvent<OpenFileCompleteEvent>(OnOpenFileComplete);
        CommonComponent.EventBus.StartListeningEvent<FileRequestErrorEvent>(OnFileRequestError);
    }
    private void OnDisable()
    {
        CommonComponent.EventBus.StopListeningEvent<OpenFileCompleteEvent>(OnOpenFileComplete);
        CommonComponent.EventBus.StopListeningEvent<FileRequestErrorEvent>(OnFileRequestError);
    }

    private void Update()
    {
    }

    private void OnGUI()
    {
        string label = "State: " + loadingState.ToString() + " " + filename;
        GUI.Label(new Rect(10, 10, 450, 30), label);
        GUI.Label(new Rect(10, 40, 450, 30), errorMsg);

        // Button
        if (modelFiles.Length > 0)
        {
            int yPos = 80;
            if (GUI.Button(new Rect(10, yPos, 150, 30), "Start Test"))
            {
                LoadModel(modelFiles[0]);
            }
        }
    }

    private void OnOpenFileComplete(OpenFileCompleteEvent theEvent)
    {
        // Only these four file types count as success; a completion event for any other type
        // leaves the state unchanged.
        if (FileType.AssetBundle == theEvent.fileType ||
            FileType.Model_Fbx == theEvent.fileType ||
            FileType.Model_Obj == theEvent.fileType ||
            FileType.Model_glTF == theEvent.fileType)
        {
            loadingState = LoadingState.Success;
            // Each success schedules the next load, so the cycle continues while completions keep
            // arriving; a request error schedules nothing and the cycle stops there.
            Invoke("LoadNextModel", 2.0f);
        }
    }
    private void OnFileRequestError(FileRequestErrorEvent theEvent)
    {
        loadingState = LoadingState.Failed;
        errorMsg = theEvent.msg;

        Debug.Log("FileRequestErrorEvent failed: " + theEvent.msg);
    }

    private void LoadNextModel()
    {
        // With one file or none nothing advances. With three files, index 2 becomes 3 % 3 = 0 and
        // the loop starts over.
        if (modelFiles.Length > 1)
        {
            currentModel++;
            currentModel %= modelFiles.Length;
            LoadModel(modelFiles[currentModel]);
        }
    }
    private void LoadModel(FileOpUiEvents.SingleFileData _fd)
    {
        errorMsg = string.Empty;
        loadingState = LoadingState.Loading;
        filename = _fd.name;

        // The .ab and .zip branches raise identical events. A name with any other extension raises
        // nothing and stays in the Loading state.
        if (_fd.name.ToLower().EndsWith(".ab"))
        {
            CommonComponent.EventBus.TriggerEvent<Open3DModelFileEvent>(new Open3DModelFileEvent(_fd.name, _fd.underFolder, _fd.blobData, Vector3.zero, _fd.lastWriteTimeStamp, null, string.Empty, 0));
        }
        else if (_fd.name.ToLower().EndsWith(".zip"))
        {
            CommonComponent.EventBus.TriggerEvent<Open3DModelFileEvent>(new Open3DModelFileEvent(_fd.name, _fd.underFolder, _fd.blobData, Vector3.zero, _fd.lastWriteTimeStamp, null, string.Empty, 0));
        }
    }

    private void RequestFileList()
    {
        Debug.Log("FileBrowserController::RequestFileList");
        FileAndTokenData fileAndTokenData = new FileAndTokenData();
        fileAndTokenData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
        fileAndTokenData.filepath = "";
        fileAndTokenData.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

        var helper = new VrMeetingWebServiceHelper();
        helper.GetFileListRequest(fileAndTokenData, this.OnFileListComplete, this.OnRequestFileListError);
    }

    private void OnFileListComplete(FileOpUiEvents.ShowFileListEvent data)
    {
        // Runs before filtering because the Android entries are later dropped. The kept Windows
        // entries must already carry the Android URLs appended to their own arrays.
        ParseAssetBundleBlobUrl(data.files);

        FileOpUiEvents.SingleFileData[] allFiles = data.files;
        List<FileOpUiEvents.SingleFileData> allModelFiles = new List<FileOpUiEvents.SingleFileData>();
        foreach (var fileItem in allFiles)
        {
            // Unlike LoadModel, this check is case-sensitive, so "CHAIR_WINDOWS.AB" is skipped,
            // and every "_android.ab" entry is dropped.
            if (fileItem.name.EndsWith("_windows.ab"))
            {
                allModelFiles.Add(fileItem);
            }
            else if (fileItem.name.EndsWith(".zip"))
            {
                allModelFiles.Add(fileItem);
            }
        }

        modelFiles = allModelFiles.ToArray();
    }

    private void OnRequestFileListError(string str)
    {
        Debug.LogError("OnRequestFileListError:" + str);
    }


    private void ParseAssetBundleBlobUrl(FileOpUiEvents.SingleFileData[] _allfiles)
    {
        try
        {
            for (int idx = 0; idx < _allfiles.Length; ++idx)
            {
                FileOpUiEvents.SingleFileData actFile = _allfiles[idx];

                // Null entries, names whose extension is not exactly ".ab", and entries without
                // blob data or URLs are all skipped.
                if (null == actFile) continue;

                if (System.IO.Path.GetExtension(actFile.name) != ".ab") continue;

                if (null == actFile.blobData) continue;
                if (null == actFile.blobData.blobServiceURL) continue;

                // 如果此AB是windows版本，把android版本的資訊加上去。
                if (actFile.name.EndsWith("_windows.ab"))
                {
                    // "chair_windows.ab" looks for "chair_android.ab"; Replace swaps every
                    // occurrence of the suffix text in the name.
                    string androidFileName = actFile.name.Replace("_windows.ab", "_android.ab");

                    // 找下該檔名對應的Android版本
                    for (int anotherIdx = 0; anotherIdx < _allfiles.Length; ++anotherIdx)
                    {
                        if (_allfiles[anotherIdx].name == androidFileName)
                        {
                            if (null != _allfiles[anotherIdx].blobData)
                            {
                                if (null != _allfiles[anotherIdx].blobData.blobServiceURL)
                                {
                                    int actLength = actFile.blobData.blobServiceURL.Length;
                                    // Grows this entry's URL array in place and appends the
                                    // partner's URLs after its own: one own URL plus two from the
                                    // partner gives three, with the partner's at indexes 1 and 2.
                                    Array.Resize(ref actFile.blobData.blobServiceURL, actLength + _allfiles[anotherIdx].blobData.blobServiceURL.Length);
                                    Array.Copy(_allfiles[anotherIdx].blobData.blobServiceURL, 0, actFile.blobData.blobServiceURL, actLength, _allfiles[anotherIdx].blobData.blobServiceURL.Length);
                                }
                            }
                        }
                    }
                }
                // 如果此AB是android版本，把windows版本的資訊加上去。
                else if (actFile.name.EndsWith("_android.ab"))
                {
                    // Runs on the partner's array as it stands at that moment. If the Windows
                    // entry W = [w] comes before A = [a], W becomes [w, a] and then A becomes [a,
                    // w, a].
                    string windowsFileName = actFile.name.Replace("_android.ab", "_windows.ab");

                    // 找下該檔名對應的Windows版本
                    for (int anotherIdx = 0; anotherIdx < _allfiles.Length; ++anotherIdx)
                    {
                        if (_allfiles[anotherIdx].name == windowsFileName)
                        {
                            if (null != _allfiles[anotherIdx].blobData)
                            {
                                if (null != _allfiles[anotherIdx].blobData.blobServiceURL)
                                {
                                    int actLength = actFile.blobData.blobServiceURL.Length;
                                    Array.Resize(ref actFile.blobData.blobServiceURL, actLength + _allfiles[anotherIdx].blobData.blobServiceURL.Length);
                                    Array.Copy(_allfiles[anotherIdx].blobData.blobServiceURL, 0, actFile.blobData.blobServiceURL, actLength, _allfiles[anotherIdx].blobData.blobServiceURL.Length);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception stops the remaining merges; entries already merged keep their extended
            // arrays, and the filtering in OnFileListComplete still runs.
            Debug.LogError("[OnFileListComplete][Parse AssetBundle blob url] " + ex);
        }
    }
}
