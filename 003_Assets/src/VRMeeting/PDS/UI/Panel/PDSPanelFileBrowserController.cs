/*
 * Loads the current file room's file list from a web service and fills a file browser panel's
 * category slots with pooled per-file UI objects. On enable it wires each slot back to this
 * controller, shows an upload hint unless saved data marks it closed, blocks panel input and sends
 * the list request. The success callback rewrites the returned entries in place: it cross-links
 * platform variants of asset bundles and models, appends polygon streaming URLs, and merges
 * "_tmbnl" thumbnail entries into their target files before removing them. A coroutine then
 * spreads object creation over frames and unblocks input when it finishes, while the error
 * callback only logs and unblocks. Preview, scrolling and close actions are forwarded to the
 * preview slot, a collider and event bus events.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.UI;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Panel controller that owns the file list request and hands the results to the category, file
    /// list and preview slots. The slots receive a back reference to it in OnEnable, which lets
    /// them call the public methods at the end of this class.
    /// </summary>
    public class PDSPanelFileBrowserController : PDSPanelBaseController
    {
        /// <summary>
        /// Exposes the serialized pool, so other components reach the same pool that
        /// CreateFilesSmoothly draws file objects from.
        /// </summary>
        public PDSPanelFileBrowserSingleFileGoPoolController SingleFilePoolController
        {
            get
            {
                return singleFilePoolController;
            }
        }

        /// <summary>
        /// Supplies the input blocker that is raised while a request or file creation is in
        /// progress. It is lowered on completion, on an empty result and on error.
        /// </summary>
        [SerializeField]
        private PDSPanelFileBrowserView panelView;
        /// <summary>
        /// Used without a null check in OnEnable and after file creation, so it must be assigned in
        /// the inspector.
        /// </summary>
        [SerializeField]
        private PDSPanelFileBrowserCategorySlot categorySlot;
        /// <summary>
        /// Holds one slot per category, and null entries are skipped wherever the array is walked.
        /// A file goes to the first slot whose Category is a substring of the file's category, so
        /// slot order decides overlaps.
        /// </summary>
        [SerializeField]
        private PDSPanelFileBrowserFileListSlot[] filelistSlots;
        /// <summary>
        /// Used without a null check in OnEnable and in the preview methods, so it must be
        /// assigned.
        /// </summary>
        [SerializeField]
        private PDSPanelFileBrowserPreviewSlot previewSlot;
        /// <summary>
        /// This class only ever changes its enabled flag, through SetFileScrollingEnable.
        /// </summary>
        [SerializeField]
        private Collider fileScrollingArea;
        /// <summary>
        /// Pool that supplies one object per shown file and reports whether it had to create a new
        /// one.
        /// </summary>
        [SerializeField]
        private PDSPanelFileBrowserSingleFileGoPoolController singleFilePoolController;
        /// <summary>
        /// Optional: when it is null, OnEnable simply skips showing the hint.
        /// </summary>
        [SerializeField]
        private PDSPanelFileBrowserHintController hintController;
        

        /// <summary>
        /// Compared against the lowercased name without extension, so "_HD" and "_hd" both match.
        /// Its length is what gets cut off to rebuild the non-HD name.
        /// </summary>
        private const string videoHdFilePostFixInLowerCase = "_hd";
        /// <summary>
        /// Matched case-sensitively at the very end of the full name, extension included. For
        /// example, "report.pdf_tmbnl" is treated as the thumbnail of "report.pdf".
        /// </summary>
        private const string thumbnailPostFix = "_tmbnl";

        /// <summary>
        /// Handle to the running creation coroutine, kept so a newer list response can stop the
        /// older run before the slots are cleared again.
        /// </summary>
        private Coroutine createFilesCoroutine;
        /// <summary>
        /// Runs each time the panel is enabled, so every reopening re-wires the slots and requests
        /// a fresh list. The back references are set before the request is sent.
        /// </summary>
        protected override void OnEnable()
        {
            Debug.Log("[PDSPanelFileBrowserController][OnEnable]");
            if (this.filelistSlots != null)
            {
                for (int i = 0; i < this.filelistSlots.Length; ++i)
                {
                    if (null != this.filelistSlots[i])
                    {
                        this.filelistSlots[i].SetFileBrowserRef(this);
                    }
                }
            }

            this.previewSlot.SetFileBrowserRef(this);
            this.categorySlot.SetFileBrowserRef(this);

            if (null != this.hintController)
            {
                // The hint is shown exactly when the saved ClosedUploadFileHint flag is false.
                this.hintController.Show(!VRMeetingDataManager.instance.PersonalSavedData.TotalData.ClosedUploadFileHint);
            }

            this.SendGetFileListInfoWebRequest();
        }

        /// <summary>
        /// Builds the request from the session's current file room token and the local user's id,
        /// and the result arrives asynchronously in one of the two callbacks. The blocker raised
        /// here is lowered by the error callback, by the empty-result path or at the end of
        /// CreateFilesSmoothly.
        /// </summary>
        private void SendGetFileListInfoWebRequest()
        {
            Debug.Log("[PDSPanelFileBrowserController][SendGetFileListInfoWebRequest]");

            // block all user input to avoid duplicated web requeset.
            this.panelView.SetBlockerActive(true, true);

            FileAndTokenData inData = new FileAndTokenData();

            inData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            inData.filepath = "";
            inData.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            VrMeetingWebServiceHelper webHelper = new VrMeetingWebServiceHelper();
            webHelper.GetFileListRequest(
                inData,
                OnGetFileListRequestComplete,
                OnGetFileListRequestError);
        }

        /// <summary>
        /// Runs the preparation passes in a fixed order: platform URL linking and polygon URLs
        /// first, while thumbnail entries are still in the array, then thumbnail merging, which
        /// swaps in a shorter array. Each pass tolerates a null event or file array, which is why
        /// the null check can come after them.
        /// </summary>
        private void OnGetFileListRequestComplete(
            FileOpUiEvents.ShowFileListEvent inEvent)
        {
            Debug.Log("[PDSPanelFileBrowserController][OnGetFileListRequestComplete][Enter]");

            this.PrepareAssetBundleURLsForPlatforms(inEvent);

            this.PrepareOriginalModelURLsForPlatforms(inEvent);

            // Runs after the cross-platform pass, so a polygon URL lands after any sibling URLs
            // already appended to blobServiceURL.
            this.PreparePolygonStreamingUrl(inEvent);

            // Removes the thumbnail entries from inEvent.files, so the count logged and iterated
            // in CreateFilesSmoothly excludes them.
            this.PreProcessThumbnailData(ref inEvent);

            if (null == inEvent || null == inEvent.files)
            {
                Debug.Log("[PDSPanelFileBrowserController][OnGetFileListRequestComplete] no files, show the default category");
                // With no data, the default category is still shown and the blocker lowered, so
                // the panel stays usable.
                this.categorySlot.ShowDefaultCategory();
                this.categorySlot.SetDefaultTabBtns();
                this.panelView.SetBlockerActive(false, true);
            }
            else
            {
                // A previous run may still be filling slots from an older response. Stopping it
                // first keeps two runs from interleaving their assignments into the same slots.
                if(null != this.createFilesCoroutine)
                {
                    Debug.Log("[PDSPanelFileBrowserController][OnGetFileListRequestComplete] createFilesCoroutine is running, stop it");
                    this.StopCoroutine(this.createFilesCoroutine);
                    this.createFilesCoroutine = null;
                }

                this.createFilesCoroutine = this.StartCoroutine(this.CreateFilesSmoothly(inEvent));
            }
            Debug.Log("[PDSPanelFileBrowserController][OnGetFileListRequestComplete][Leave]");
        }

        /// <summary>
        /// Coroutine that clears every slot, then assigns one pooled object to each visible file,
        /// yielding a frame after every 5 newly created pool objects. Reused objects do not count,
        /// so a warmed pool fills in one frame. Example: 12 files that each need a new object yield
        /// after the 5th and 10th, so the work spans three frames.
        /// </summary>
        private System.Collections.IEnumerator CreateFilesSmoothly(
            FileOpUiEvents.ShowFileListEvent inEvent)
        {
            Debug.Log("[PDSPanelFileBrowserController][CreateFilesSmoothly][Enter] time : " + Time.realtimeSinceStartup);

            // need to clear all of the file go first
            if (this.filelistSlots != null)
            {
                for (int i = 0; i < this.filelistSlots.Length; ++i)
                {
                    if (null != this.filelistSlots[i])
                    {
                        this.filelistSlots[i].ClearFiles();
                    }
                }
            }

            Debug.Log("[PDSPanelFileBrowserController][CreateFilesSmoothly] inEvent.files : " + inEvent.files.Length);
            int i_createdTemplateGoCounter = 0;
            for (int i_fileIndex = 0; i_fileIndex < inEvent.files.Length; ++i_fileIndex)
            {
                // Names starting with this prefix are left out of the browser entirely and take no
                // pool object.
                if (inEvent.files[i_fileIndex].name.StartsWith("x2498BRARIBEX_"))
                {
                    Debug.Log("[PDSPanelFileBrowserController][CreateFilesSmoothly] File no need to show in file browser");
                    continue;
                }

                if (inEvent.files[i_fileIndex].isAzureMedia)
                {
                    // azure media is controlled by azure media service
                    Debug.Log("[PDSPanelFileBrowserController][CreateFilesSmoothly] File : " + inEvent.files[i_fileIndex].name + " is azure media, no need to show");
                    continue;
                }

                // A file counts as an HD variant only if two things hold: its base name ends with
                // the suffix in any case, and a file with the suffix removed and the same
                // extension exists under that exact name. Example: "tour_HD.mp4" is skipped when
                // "tour.mp4" is in the list, but shown when it is not.
                bool isHdFile = false;
                if (Path.GetFileNameWithoutExtension(inEvent.files[i_fileIndex].name).ToLower().EndsWith(videoHdFilePostFixInLowerCase))
                {
                    string origParsedName = Path.GetFileNameWithoutExtension(inEvent.files[i_fileIndex].name);
                    string ext = Path.GetExtension(inEvent.files[i_fileIndex].name);
                    // Cuts by length rather than by matching text, so the rest of the name keeps
                    // its original casing for the exact comparison below.
                    string tryToFindOriginalFileName = origParsedName.Substring(0, origParsedName.Length - videoHdFilePostFixInLowerCase.Length) + ext;

                    Debug.Log("[PDSPanelFileBrowserController][CreateFilesSmoothly] The file might be 360 movie HD file, try to find original file : " + tryToFindOriginalFileName.GetHideString(3));
                    for (int i_originalFileIndex = 0; i_originalFileIndex < inEvent.files.Length; ++i_originalFileIndex)
                    {
                        if (inEvent.files[i_originalFileIndex].name == tryToFindOriginalFileName)
                        {
                            Debug.Log("[PDSPanelFileBrowserController][CreateFilesSmoothly] It's 360 HD file");
                            isHdFile = true;
                            break;
                        }
                    }
                }

                if (isHdFile)
                {
                    continue;
                }

                // Files with an empty category fall back to "document" before slot matching. They
                // then go to the first slot whose Category is a substring of that word.
                if (string.IsNullOrEmpty(inEvent.files[i_fileIndex].category))
                {
                    inEvent.files[i_fileIndex].category = "document";
                }

                // Errors for one file are caught and logged, so the remaining files are still
                // processed.
                try
                {
                    bool newGoCreated = false;
                    // newGoCreated separates a freshly created object from a reused one, and only
                    // fresh ones count toward the per-frame budget.
                    PDSPanelFileBrowserSingleFileController processGO = this.singleFilePoolController.GetFreeSingleFileTemplateGo(out newGoCreated);

                    if (newGoCreated)
                    {
                        ++i_createdTemplateGoCounter;
                    }

                    if (null != processGO)
                    {
                        if (this.filelistSlots != null)
                        {
                            for (int i_slots = 0; i_slots < this.filelistSlots.Length; ++i_slots)
                            {
                                // Contains is a substring test, so, for example, a slot with
                                // Category "video" would also take a file whose category is
                                // "video360". The break stops at the first matching slot.
                                if (null != this.filelistSlots[i_slots] && inEvent.files[i_fileIndex].category.Contains(this.filelistSlots[i_slots].Category))
                                {
                                    this.filelistSlots[i_slots].AssignSingleFile(inEvent.files[i_fileIndex], processGO);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError("[PDSPanelFileBrowserFileListSlot][CreateFilesSmoothly] filelistSlots is null");
                        }

                        Debug.Log("[PDSPanelFileBrowserFileListSlot][CreateFilesSmoothly] Created single file, category : " + inEvent.files[i_fileIndex].category);
                    }
                    else
                    {
                        Debug.LogError("[PDSPanelFileBrowserFileListSlot][CreateFilesSmoothly] Unable to create file UI for file");
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogError("[PDSPanelFileBrowserFileListSlot][CreateFilesSmoothly] Exception : " + exception.Message + ", inner : " + exception.InnerException?.Message);
                }

                // Reached only for files that were not skipped above, including files whose
                // assignment threw.
                if (i_createdTemplateGoCounter >= 5)
                {
                    Debug.Log("[PDSPanelFileBrowserFileListSlot][CreateFilesSmoothly] Created 5 new file objects, need to wait a while to prevent frame stuck");
                    i_createdTemplateGoCounter = 0;
                    yield return null;
                }
            }

            // Once every file is assigned, each slot recomputes its size and scrolls back to the
            // top. Only then is the default category shown and input unblocked.
            if (this.filelistSlots != null)
            {
                for (int i = 0; i < this.filelistSlots.Length; ++i)
                {
                    if (null != this.filelistSlots[i])
                    {
                        this.filelistSlots[i].ReCalculatePanelSize();
                        this.filelistSlots[i].SetScrollTo(0.0f);
                        this.filelistSlots[i].ResetPanelVerticalPos();
                    }
                }
            }

            this.categorySlot.ShowDefaultCategory();
            this.categorySlot.SetDefaultTabBtns();
            this.panelView.SetBlockerActive(false, true);
            Debug.Log("[PDSPanelFileBrowserController][CreateFilesSmoothly][Leave] time : " + Time.realtimeSinceStartup);
        }

        private void PrepareFakeCDNForTesting(FileOpUiEvents.ShowFileListEvent inEvent)
        {
            for (int i = 0; i < inEvent.files.Length; ++i)
            {
                SingleFileData singleFileData = inEvent.files[i];
                if (null == singleFileData ||
                    null == singleFileData.blobData ||
                    null == singleFileData.blobData.blobServiceURL ||
                    0 == singleFileData.blobData.blobServiceURL.Length)
                {
                    continue;
                }

                // for original model fbx/zip or assetbundles, directly use the azure blob url
                if (Path.GetExtension(singleFileData.name) == ".ab" ||
                    Path.GetExtension(singleFileData.name) == ".zip")
                {
                    singleFileData.blobData.cdnServiceURL = singleFileData.blobData.blobServiceURL[0].url;
                    continue;
                }
            }
        }

        /// <summary>
        /// Links each platform variant of an ".ab" file to its two siblings, found by swapping in
        /// the other platform suffixes. A file with a CDN URL gets the siblings' CDN URLs appended
        /// to cdnURLForPlatforms; otherwise it gets their blob URLs appended to blobServiceURL.
        /// Example: "x_windows.ab" looks up "x_android.ab" then "x_ios.ab", ending as [android,
        /// ios] when both exist. A missing sibling adds nothing, so positions shift.
        /// </summary>
        private void PrepareAssetBundleURLsForPlatforms(FileOpUiEvents.ShowFileListEvent inEvent)
        {
            // One try block wraps the whole loop, so an exception stops the pass for all later
            // files. Earlier files keep the URLs already appended to them.
            try
            {
                if (null == inEvent)
                {
                    return;
                }

                if (null == inEvent.files)
                {
                    return;
                }

                for (int i = 0; i < inEvent.files.Length; ++i)
                {
                    SingleFileData singleFileData = inEvent.files[i];
                    if (null == singleFileData ||
                        Path.GetExtension(singleFileData.name) != ".ab" ||
                        null == singleFileData.blobData)
                    {
                        continue;
                    }

                    // The choice is made per file: a non-empty CDN URL means the blob URLs are
                    // left untouched, even if present.
                    if (!string.IsNullOrEmpty(singleFileData.blobData.cdnServiceURL))
                    {
                        if (singleFileData.name.EndsWith("_windows.ab"))
                        {
                            this.AppendOtherPlatformAssetbundleCDN(singleFileData, singleFileData.name.Replace("_windows.ab", "_android.ab"), inEvent.files);
                            this.AppendOtherPlatformAssetbundleCDN(singleFileData, singleFileData.name.Replace("_windows.ab", "_ios.ab"), inEvent.files);
                        }
                        else if (singleFileData.name.EndsWith("_android.ab"))
                        {
                            this.AppendOtherPlatformAssetbundleCDN(singleFileData, singleFileData.name.Replace("_android.ab", "_windows.ab"), inEvent.files);
                            this.AppendOtherPlatformAssetbundleCDN(singleFileData, singleFileData.name.Replace("_android.ab", "_ios.ab"), inEvent.files);
                        }
                        else if (singleFileData.name.EndsWith("_ios.ab"))
                        {
                            this.AppendOtherPlatformAssetbundleCDN(singleFileData, singleFileData.name.Replace("_ios.ab", "_windows.ab"), inEvent.files);
                            this.AppendOtherPlatformAssetbundleCDN(singleFileData, singleFileData.name.Replace("_ios.ab", "_android.ab"), inEvent.files);
                        }
                    }
                    else if (null != singleFileData.blobData.blobServiceURL)
                    {
                        // Captured before either sibling is appended, so both calls cap their copy
                        // at the file's own original count rather than at the grown array.
                        int originalSize = singleFileData.blobData.blobServiceURL.Length;

                        if (singleFileData.name.EndsWith("_windows.ab"))
                        {
                            this.AppendOtherPlatformBlobURL(singleFileData, originalSize, singleFileData.name.Replace("_windows.ab", "_android.ab"), inEvent.files);
                            this.AppendOtherPlatformBlobURL(singleFileData, originalSize, singleFileData.name.Replace("_windows.ab", "_ios.ab"), inEvent.files);
                        }
                        else if (singleFileData.name.EndsWith("_android.ab"))
                        {
                            this.AppendOtherPlatformBlobURL(singleFileData, originalSize, singleFileData.name.Replace("_android.ab", "_windows.ab"), inEvent.files);
                            this.AppendOtherPlatformBlobURL(singleFileData, originalSize, singleFileData.name.Replace("_android.ab", "_ios.ab"), inEvent.files);
                        }
                        else if (singleFileData.name.EndsWith("_ios.ab"))
                        {
                            this.AppendOtherPlatformBlobURL(singleFileData, originalSize, singleFileData.name.Replace("_ios.ab", "_windows.ab"), inEvent.files);
                            this.AppendOtherPlatformBlobURL(singleFileData, originalSize, singleFileData.name.Replace("_ios.ab", "_android.ab"), inEvent.files);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("[PrepareAssetBundleCDNForPlatforms][Parse AssetBundle cdn url] " + exception);
            }
        }

        /// <summary>
        /// Finds the first entry named exactly tryFindName and appends its CDN URL as one new
        /// element at the end of self's cdnURLForPlatforms, creating an empty array first if
        /// needed. The first name match ends the search whether or not it had a URL, and no match
        /// leaves self unchanged.
        /// </summary>
        private void AppendOtherPlatformAssetbundleCDN(SingleFileData self, string tryFindName, SingleFileData[] files)
        {
            for (int i = 0; i < files.Length; ++i)
            {
                SingleFileData singleFileData = files[i];
                if (singleFileData.name != tryFindName)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(singleFileData.blobData.cdnServiceURL))
                {
                    if (null == self.blobData.cdnURLForPlatforms)
                    {
                        self.blobData.cdnURLForPlatforms = new string[0];
                    }
                    int sizeIncrease = 1;
                    Array.Resize(ref self.blobData.cdnURLForPlatforms, self.blobData.cdnURLForPlatforms.Length + sizeIncrease);
                    self.blobData.cdnURLForPlatforms[self.blobData.cdnURLForPlatforms.Length - 1] = singleFileData.blobData.cdnServiceURL;
                    return;
                }
                else
                {
                    Debug.LogError("[AppendOtherPlatformAssetbundleCDN] file " + tryFindName + " missing cdn url.");
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike the CDN helper, it keeps scanning after a match, so every entry with that exact
        /// name contributes. For each match it appends the first min(originalSize, sibling count)
        /// blob URLs to self's array, and callers only call it when that array is non-null.
        /// Example: self starts with 2 URLs, one sibling has 3 and the other has 1; the first call
        /// adds 2 (total 4), the second adds 1 (total 5).
        /// </summary>
        private void AppendOtherPlatformBlobURL(SingleFileData self, int originalSize, string tryFindName, SingleFileData[] files)
        {
            for(int i = 0; i < files.Length; ++i)
            {
                SingleFileData singleFileData = files[i];

                if(singleFileData.name != tryFindName)
                {
                    continue;
                }

                if (null == singleFileData.blobData || null == singleFileData.blobData.blobServiceURL)
                {
                    continue;
                }

                // data size in blob data is same, have to get the min of the size
                int insertSize = originalSize > singleFileData.blobData.blobServiceURL.Length ? singleFileData.blobData.blobServiceURL.Length : originalSize;
                Array.Resize(ref self.blobData.blobServiceURL, self.blobData.blobServiceURL.Length + insertSize);
                // Copies into the newly added tail, so existing entries keep their indices.
                Array.Copy(singleFileData.blobData.blobServiceURL, 0, self.blobData.blobServiceURL, self.blobData.blobServiceURL.Length - insertSize, insertSize);
            }
        }

        /// <summary>
        /// Pairs each ".zip" model with its mobile counterpart: "m_mobile.zip" looks up "m.zip",
        /// and "m.zip" looks up "m_mobile.zip". It uses the same CDN-or-blob choice and helpers as
        /// the asset bundle pass, so the CDN branch adds at most one entry to cdnURLForPlatforms
        /// per file.
        /// </summary>
        private void PrepareOriginalModelURLsForPlatforms(FileOpUiEvents.ShowFileListEvent inEvent)
        {
            if(null == inEvent)
            {
                return;
            }

            if (null == inEvent.files)
            {
                return;
            }

            try
            {
                for (int i = 0; i < inEvent.files.Length; ++i)
                {
                    SingleFileData singleFileData = inEvent.files[i];
                    if (null == singleFileData ||
                        Path.GetExtension(singleFileData.name) != ".zip" ||
                        null == singleFileData.blobData)
                    {
                        continue;
                    }

                    if (!string.IsNullOrEmpty(singleFileData.blobData.cdnServiceURL))
                    {
                        if (singleFileData.name.EndsWith("_mobile.zip"))
                        {
                            this.AppendOtherPlatformAssetbundleCDN(singleFileData, singleFileData.name.Replace("_mobile.zip", ".zip"), inEvent.files);
                        }
                        else if (singleFileData.name.EndsWith(".zip"))
                        {
                            this.AppendOtherPlatformAssetbundleCDN(singleFileData, singleFileData.name.Replace(".zip", "_mobile.zip"), inEvent.files);
                        }
                    }
                    else if (null != singleFileData.blobData.blobServiceURL)
                    {
                        int originalSize = singleFileData.blobData.blobServiceURL.Length;

                        if (singleFileData.name.EndsWith("_mobile.zip"))
                        {
                            this.AppendOtherPlatformBlobURL(singleFileData, originalSize, singleFileData.name.Replace("_mobile.zip", ".zip"), inEvent.files);
                        }
                        else
                        {
                            this.AppendOtherPlatformBlobURL(singleFileData, originalSize, singleFileData.name.Replace(".zip", "_mobile.zip"), inEvent.files);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("[PrepareOriginalModelCDNForPlatforms][Parse Original Model cdn url] " + exception);
            }
        }

        /// <summary>
        /// For files whose pologonService has both fileId and fileUrl set, appends one BlobInfo
        /// carrying only fileUrl to the end of blobServiceURL, rebuilding the array through a list.
        /// Other files are untouched, and the shared try block ends the pass on the first
        /// exception.
        /// </summary>
        private void PreparePolygonStreamingUrl(FileOpUiEvents.ShowFileListEvent inEvent)
        {
            if (null == inEvent)
            {
                return;
            }

            if (null == inEvent.files)
            {
                return;
            }
            try
            {
                for (int i = 0; i < inEvent.files.Length; ++i)
                {
                    SingleFileData singleFileData = inEvent.files[i];
                    if (null != singleFileData &&
                        null != singleFileData.blobData &&
                        null != singleFileData.blobData.pologonService &&
                        !string.IsNullOrEmpty(singleFileData.blobData.pologonService.fileId) &&
                        !string.IsNullOrEmpty(singleFileData.blobData.pologonService.fileUrl))
                    {
                        Debug.Log("[PreparePolygonStreamingUrl] polygon streaming assigned to blobServiceURL");
                        var tmpBlobList = singleFileData.blobData.blobServiceURL.ToList();
                        var polygonServiceBlob = new BlobInfo() { url = singleFileData.blobData.pologonService.fileUrl };
                        tmpBlobList.Add(polygonServiceBlob);
                        singleFileData.blobData.blobServiceURL = tmpBlobList.ToArray();
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("[PreparePolygonStreamingUrl] " + exception);
            }
        }

        /// <summary>
        /// Works in three passes over the array. It collects entries ending with the thumbnail
        /// suffix, attaches each one to every entry whose name equals it minus the suffix, then
        /// replaces inEvent.files with the non-thumbnail entries only. The array is swapped on the
        /// same event object the caller goes on to use.
        /// </summary>
        private void PreProcessThumbnailData(ref FileOpUiEvents.ShowFileListEvent inEvent)
        {
            Debug.Log("[PDSPanelFileBrowserController][PreProcessThumbnailData][Enter]");

            if (null == inEvent || null == inEvent.files)
            {
                Debug.LogError("[PDSPanelFileBrowserController][PreProcessThumbnailData][Leave] inEvent is null");
                return;
            }

            List<SingleFileData> thumbnailFiles = new List<SingleFileData>();
            List<SingleFileData> nonThumbnailFiles = new List<SingleFileData>();

            // pick up thumbnail files
            Debug.Log("[PDSPanelFileBrowserController][PreProcessThumbnailData] Pick up thumbnail files");
            for (int i = 0; i < inEvent.files.Length; ++i)
            {
                if (inEvent.files[i].name.EndsWith(PDSPanelFileBrowserController.thumbnailPostFix))
                {
                    thumbnailFiles.Add(inEvent.files[i]);
                }
            }

            // assign thumbnail blob data to the related file
            Debug.Log("[PDSPanelFileBrowserController][PreProcessThumbnailData] Assign thumbnail blob data to the related file");
            for (int i = 0; i < thumbnailFiles.Count; ++i)
            {
                for (int ii = 0; ii < inEvent.files.Length; ++ii)
                {
                    // Replace removes every occurrence of the suffix, not only the trailing one.
                    string detectedFileName = thumbnailFiles[i].name.Replace(PDSPanelFileBrowserController.thumbnailPostFix, "");
                    if (inEvent.files[ii].name == detectedFileName)
                    {
                        // An S3 key on the thumbnail takes priority. Blob URLs are used only when
                        // the thumbnail has no key and both sides have blob data with at least one
                        // URL.
                        if(!string.IsNullOrEmpty(thumbnailFiles[i].s3Key))
                        {
                            inEvent.files[ii].thumbnailS3Key = thumbnailFiles[i].s3Key;
                        }
                        else if (null == inEvent.files[ii].blobData ||
                            null == thumbnailFiles[i].blobData ||
                            null == thumbnailFiles[i].blobData.blobServiceURL ||
                            0 == thumbnailFiles[i].blobData.blobServiceURL.Length)
                        {
                            Debug.Log("[PDSPanelFileBrowserController][PreProcessThumbnailData] This file has no blob data, assign the thumbnail file's S3 key");
                            inEvent.files[ii].thumbnailS3Key = thumbnailFiles[i].s3Key;
                        }
                        else
                        {
                            Debug.Log("[PDSPanelFileBrowserController][PreProcessThumbnailData] This file has blob data, assign the thumbnail file's blob data");
                            // The target gets a reference to the thumbnail's own array, not a
                            // copy.
                            inEvent.files[ii].blobData.thumbnailBlobServiceURL = thumbnailFiles[i].blobData.blobServiceURL;
                        }
                    }
                }
            }

            // pick up files which are not thumbnail files
            Debug.Log("[PDSPanelFileBrowserController][PreProcessThumbnailData] Pick up non-thumbnail files");
            for (int i = 0; i < inEvent.files.Length; ++i)
            {
                if (!inEvent.files[i].name.EndsWith(PDSPanelFileBrowserController.thumbnailPostFix))
                {
                    nonThumbnailFiles.Add(inEvent.files[i]);
                }
            }

            // Thumbnail entries are removed only after all of them have been matched, because the
            // matching loop scans the full array, thumbnails included.
            inEvent.files = nonThumbnailFiles.ToArray();

            Debug.Log("[PDSPanelFileBrowserController][PreProcessThumbnailData][Leave]");
        }

        private void AppendOtherPlatformOriginalModelCDN(SingleFileData self, string tryFindName, SingleFileData[] files)
        {
            for (int i = 0; i < files.Length; ++i)
            {
                SingleFileData singleFileData = files[i];
                if (singleFileData.name != tryFindName)
                {
                    continue;
                }

                if (!string.IsNullOrEmpty(singleFileData.blobData.cdnServiceURL))
                {
                    if (null == self.blobData.cdnURLForPlatforms)
                    {
                        self.blobData.cdnURLForPlatforms = new string[0];
                    }
                    int sizeIncrease = 1;
                    Array.Resize(ref self.blobData.cdnURLForPlatforms, self.blobData.cdnURLForPlatforms.Length + sizeIncrease);
                    self.blobData.cdnURLForPlatforms[self.blobData.cdnURLForPlatforms.Length - 1] = singleFileData.blobData.cdnServiceURL;
                    return;
                }
                else
                {
                    Debug.LogError("[AppendOtherPlatformOriginalModelCDN] file " + tryFindName + " missing cdn url.");
                    return;
                }
            }
        }

        /// <summary>
        /// Only logs and lowers the blocker; the slots keep whatever they showed before.
        /// </summary>
        private void OnGetFileListRequestError(string inErr)
        {
            Debug.LogError("[PDSPanelFileBrowserController][OnGetFileListRequestError] inErr : " + inErr);
            this.panelView.SetBlockerActive(false, true);
        }

        /// <summary>
        /// Raises two events in order. First comes a PDSOpenFileBrowserPanelEvent for the right
        /// hand with this panel's object and two null arguments, then a close event for the
        /// FileBrowser panel type.
        /// </summary>
        public void OnCloseBtnPressUp()
        {
            Debug.Log("[PDSPanelFileBrowserController][OnCloseBtnPressUp]");

            EventBus.TriggerEvent(new PDSOpenFileBrowserPanelEvent(Hand.RIGHT, this.gameObject, null, null));
            EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.FileBrowser));
        }

        /// <summary>
        /// Stops any preview that is still loading before hiding the displayers.
        /// </summary>
        public void HideAndClearPreview()
        {
            this.previewSlot.StopLoadingPreview();
            this.previewSlot.HideAllFileDisplayer();
        }

        /// <summary>
        /// Forwards the chosen file's data to the preview slot unchanged.
        /// </summary>
        public void ShowFileInPreview(FileOpUiEvents.SingleFileData inData)
        {
            this.previewSlot.ShowFilePreview(inData);
        }

        public void OnOpenPptFileContentWindowPressUp()
        {
            Debug.Log("[PDSPanelFileBrowserController][OnOpenPptFileContentWindowPressUp]");

            string tempData = "test";

            EventBus.TriggerEvent(new PDSCreatePptFileWindowEvent(Hand.RIGHT, this.gameObject, tempData));
        }

        public void OnOpenPdfFileContentWindowPressUp()
        {
            Debug.Log("[PDSPanelFileBrowserController][OnOpenPdfFileContentWindowPressUp]");

            string tempData = "test";

            EventBus.TriggerEvent(new PDSCreatePdfFileWindowEvent(Hand.RIGHT, this.gameObject, tempData));
        }

        public void OnOpenMovFileContentWindowPressUp()
        {
            Debug.Log("[PDSPanelFileBrowserController][OnOpenMovFileContentWindowPressUp]");

            string tempData = "test";

            EventBus.TriggerEvent(new PDSCreateMovFileWindowEvent(Hand.RIGHT, this.gameObject, tempData));
        }

        public void OnOpenModelFileContentWindowPressUp()
        {
            Debug.Log("[PDSPanelFileBrowserController][OnOpenModelFileContentWindowPressUp]");
            string tempData = "test";

            EventBus.TriggerEvent(new PDSCreateModelFileWindowEvent(Hand.RIGHT, this.gameObject, tempData));
        }

        /// <summary>
        /// Turns the scrolling collider on or off. The serialized collider is used without a null
        /// check, so it must be assigned.
        /// </summary>
        public void SetFileScrollingEnable(bool inEnable)
        {
            this.fileScrollingArea.enabled = inEnable;
        }
    }
}
