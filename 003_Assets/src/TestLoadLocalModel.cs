/*
 * Copies a local model file to a temporary name in the same folder, loads it with TriLib, and
 * removes the temporary copy whether the load succeeds or fails. Start builds the temporary path
 * from the model's extension, deletes any earlier copy, copies the file and calls
 * OnOriginalWrDownloadComplete directly. That method normalizes slashes, configures the loader
 * options and picks the zip loader or the plain-file loader by extension. On success the temporary
 * file is deleted and a garbage collection with one-time large-object-heap compaction follows. On
 * error the inner exception is sorted into a log message, and a coroutine retries the deletion
 * every 0.1 s. workingPath is the shared state that links loading to cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime;
using TriLibCore;
using TriLibCore.Extensions;
using TriLibCore.General;
using TriLibCore.Mappers;
using TriLibCore.Utils;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
public class TestLoadLocalModel : MonoBehaviour
{

    /// <summary>
    /// Joined to file names with plain string concatenation, so the path needs its trailing
    /// separator.
    /// </summary>
    [SerializeField] private string path = "D:/data/Sync3DModel/TestModels/cat/";                                                //1. path of the load file
    [SerializeField] private string modelname = "cat.zip";                                                                        //path of the load file
    private string tempname = "temp";                                                                                              //set the temp name of file
    [SerializeField] private MaterialMapper materialMapper;
    
    private string workingPath = null;
    private AssetLoaderContext assetLoaderContext;

    private void Start()
    {
        // 使用temp，等轉優化完才轉成真的檔名（cache）
        string extension = modelname.Split('.')[modelname.Split('.').Length - 1];
        // The extension is the text after the last dot: "cat.zip" gives "zip", so the copy is path
        // + "temp.zip". A name with no dot yields the whole name, so "cat" gives "temp.cat".
        string localFullPath = path + tempname + "." + extension;
        string modelPath = path + modelname;
        // File.Copy without the overwrite flag throws if the destination exists, so an earlier
        // temporary copy is removed first.
        if (File.Exists(localFullPath))
        {
            File.Delete(localFullPath);
        }
        //開始讀檔到temp資料夾
        File.Copy(modelPath, localFullPath);
        // Called synchronously, with the temporary copy standing in for a completed download.
        OnOriginalWrDownloadComplete(localFullPath);
    }

    // https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/large-object-heap#configuration-knobs
    // 暫存下來
    void GCwithLOH()
    {
        // CompactOnce applies to the next blocking full collection and then reverts to the
        // default, so the GC.Collect that follows compacts the large object heap once.
        GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
        GC.Collect();
    }

    /// <summary>
    /// Process the path
    /// </summary>
    /// <param name="localFullPath"></param>
    /// <returns></returns>
    private string PathProcess(string localFullPath)//路徑調整為U-C
    {
        // Replaces every backslash, for example "D:\a\b.zip" becomes "D:/a/b.zip".
        return localFullPath.Replace('\\', '/');
    }

    private void OnOriginalWrDownloadComplete(string inLandingPath)//讀檔Callback
    {
        // Stored so that DeleteTempFile later removes this temporary copy, not the source file.
        workingPath = PathProcess(inLandingPath);
        string filename = Path.GetFileName(workingPath);
        Debug.Log("OnDownloadOriginalFileLadingComplete filepath: " + workingPath);

        // 讀檔設定
        AssetLoaderOptions assetLoaderOptions = AssetLoader.CreateDefaultLoaderOptions(false, false);
        assetLoaderOptions.ImportCameras = false;
        assetLoaderOptions.ImportLights = false;
        assetLoaderOptions.AddAssetUnloader = true;
        assetLoaderOptions.AutomaticallyPlayLegacyAnimations = true;
        //2. set the shader according to the alpha mode
        assetLoaderOptions.AlphaMaterialMode = AlphaMaterialMode.None;
        if (materialMapper != null)
        {
            // Replaces only the first entry, so MaterialMappers must already have at least one
            // slot.
            assetLoaderOptions.MaterialMappers[0] = materialMapper;
        }
        assetLoaderOptions.DiscardUnusedTextures = true;
        assetLoaderOptions.ForceGCCollectionWhileLoading = false;

        // Lower-cased, so ".ZIP" also takes the zip loader path.
        var extension = FileUtils.GetFileExtension(workingPath, true).ToLowerInvariant();
        if (extension == ".zip")
        {
            // Both branches use the same callbacks. GCwithLOH runs after OnObjectLoadedHandle, so
            // the collection happens after the temporary file has been deleted.
            assetLoaderContext = AssetLoaderZip.LoadModelFromZipFile(
                workingPath,
                null,
                (assetLoaderContext) => { OnObjectLoadedHandle(assetLoaderContext, workingPath, filename); GCwithLOH(); },
                null,
                OnError,
                null,
                assetLoaderOptions);
        }
        else
        {
            assetLoaderContext = AssetLoader.LoadModelFromFile(
                workingPath,
                null,
                (assetLoaderContext) => { OnObjectLoadedHandle(assetLoaderContext, workingPath, filename); GCwithLOH(); },
                null,
                OnError,
                null,
                assetLoaderOptions);
        }
    }
    

    private void OnObjectLoadedHandle(AssetLoaderContext assetLoaderContext, string workingPath, string filename)
    {
        Debug.Log("[OnObjectLoadedHandle]");

        // The return value is ignored here; the error path instead retries until deletion
        // succeeds.
        DeleteTempFile();


    }
    

    private void OnError(IContextualizedError obj)//錯誤處理
    {
        Debug.LogError($"An error occurred while loading your Model: {obj.GetInnerException()}");
        // Only the inner exception is passed on; ErrorHandle classifies it by type.
        Exception innerException = obj.GetInnerException();
        ErrorHandle(innerException);
    }

    private void ErrorHandle(Exception e)
    {
        // Stays empty unless the exception is a LoadFailedException; that branch sets a string key
        // for the error message.
        string strError = string.Empty;
        if (e is StackOverflowException)//超出UNITY的C#可以運作的記憶體空間(1GB)
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] memory limit " + e);
        }
        else if (e is IndexOutOfRangeException)//使用過量的記憶體空間
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] large texture " + e);
        }
        else if (e is MissingFieldException)//解壓縮檔案時發生錯誤
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] uncompress zip failed " + e);
        }
        else if (e is ModelViewingDevice.TooManyPolygonsException)//模型面數過高
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] too many polygons " + e);
        }
        else if (e is ModelInteraction.LoadFailedException)//讀取模型失敗
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] load model failed " + e);
            var lfe = e as ModelInteraction.LoadFailedException;
            // The glTF compression reason maps to its own key, and every other reason maps to the
            // no-model key.
            if (lfe.reason == ModelInteraction.LoadFailedException.Reason.gltfNotSupportedCompression)
                strError = "STRING_gltfNotSupportedCompression";
            else
                strError = "STRING_NoModel";
        }
        else//找不到物件或是解壓縮有破損
        {
            Debug.LogError("[OnDownloadOriginalFileLadingComplete] object null or zip broken " + e);
        }

        // Every branch reaches this call, so the cleanup coroutine always starts after an error.
        StartCoroutine(LoadErrorCoroutine(strError));
    }

    private IEnumerator LoadErrorCoroutine(string stringKey)
    {
        int tryDeleteFileCount = 0;
        bool isDeleted = false;
        // Repeats until DeleteTempFile returns true, which it does whenever workingPath is set. An
        // exception from a failed delete is logged and counted, and the next try comes after 0.1
        // s. While workingPath is empty the method returns false and the loop keeps polling.
        while (!isDeleted)
        {
            try
            {
                isDeleted = DeleteTempFile();
            }
            catch (System.Exception ex)
            {
                Debug.Log("[TestLoadLocalModel] " + ex.Message + " tryDeleteFileCount: " + tryDeleteFileCount);
                ++tryDeleteFileCount;
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Logged only after the temporary file has been removed.
        Debug.Log("OnLoadError " + stringKey);
    }

    //移除選到本機檔案時複製代檔
    internal bool DeleteTempFile()
    {
        // Returns true whenever workingPath is set, even if the file is already gone, so a second
        // call after a successful delete is harmless.
        if (!string.IsNullOrEmpty(workingPath))
        {
            if (File.Exists(workingPath))
            {
                Debug.Log("[TestLoadLocalModel][DeleteTempFile] file: " + workingPath);
                File.Delete(workingPath);
            }
            return true;
        }
        return false;
    }
}
