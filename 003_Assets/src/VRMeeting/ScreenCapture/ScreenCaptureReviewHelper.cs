/*
 * Keeps the texture for a capture review viewer that pages through snapshots from a remote file
 * list, plus the newest local capture while it is not yet in that list. Capture events from the
 * EventBus become a Texture2D, and in selfie mode each row is mirrored by a Burst parallel job.
 * The cloud list is fetched, filtered and sorted by creation time. The cloud and local last
 * filenames and the focus offset are combined, sampled every 3 frames, and used to pick the shown
 * texture and the prev/next flags. Texture changes reach subscribers each Update. Delete and
 * publish act on the focused slot through web service requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonComponent;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using UniRx;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.UI;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.PDS.UI.ContentWindow;
using UnityEngine;
using UnityEngine.Rendering;

namespace VRMeeting.ScreenCapture
{
	public class ScreenCaptureReviewHelper : MonoBehaviour
	{
		/// <summary>
		/// Fed by polling currentReviewImage every Update in BindReacts, so subscribers get the new
		/// reference, which may be null, whenever it changes.
		/// </summary>
		public IObservable<Texture2D> textureChangedAsObserable { get { return textureChanged; } }

		/// <summary>
		/// Owned here and destroyed when a new capture arrives, when its file is deleted, or in
		/// Dispose. currentReviewImage can point to this same object, which is why the destroy
		/// paths compare the two first.
		/// </summary>
		Texture2D lastCapturedImageAtLocal = null;
		Texture2D currentReviewImage = null;
		/// <summary>
		/// Set by DetermineLastImageFilename. Delete and publish use it when the newest slot is
		/// focused.
		/// </summary>
		string lastImageFilename = null;
		/// <summary>
		/// Sorted by ascending createTime, so index 0 is the oldest cloud image and the last entry
		/// is the newest.
		/// </summary>
		List<ImageInfo> imageInfosOnCloud = new List<ImageInfo>();
		/// <summary>
		/// Name of the newest cloud entry, or "". When it equals the local name, the local capture
		/// counts as uploaded and not as an extra slot.
		/// </summary>
		StringReactiveProperty lastImageFilenameOnCloud = new StringReactiveProperty();
		StringReactiveProperty lastImageFilenameAtLocal = new StringReactiveProperty();
		[HideInInspector]
		public BoolReactiveProperty isCanNavigatePrevReviewImage = new BoolReactiveProperty();
		[HideInInspector]
		public BoolReactiveProperty isCanNavigateNextReviewImage = new BoolReactiveProperty();
		[HideInInspector]
		public BoolReactiveProperty isCloudImageLoading = new BoolReactiveProperty();
		// -1:prev 0:focus 1:next -2:prev of prev...
		int focusedReviewImageIndexOffset = 0;

		// Event
		Subject<Texture2D> textureChanged = new Subject<Texture2D>();
		/// <summary>
		/// Wraps EventBus listening as an observable. The handler is registered on subscribe and
		/// removed when the subscription is disposed.
		/// </summary>
		IObservable<ScreenCaptureEvent> onScreenCapture = Observable.FromEvent<Callback<ScreenCaptureEvent>, ScreenCaptureEvent>(
			h => new Callback<ScreenCaptureEvent>(h.Invoke),
			h => EventBus.StartListeningEvent(h),
			h => EventBus.StopListeningEvent(h)
		);
		IObservable<ScreenCaptureFilenameCreatedEvent> onScreenCaptureFilenameCreated = Observable.FromEvent<Callback<ScreenCaptureFilenameCreatedEvent>, ScreenCaptureFilenameCreatedEvent>(
			h => new Callback<ScreenCaptureFilenameCreatedEvent>(h.Invoke),
			h => EventBus.StartListeningEvent(h),
			h => EventBus.StopListeningEvent(h)
		);

        /// <summary>
        /// The first fetch is asynchronous, and its callback picks a texture once the list arrives.
        /// The CombineLatest pipeline set up in BindReacts emits only after all three sources have
        /// produced a value.
        /// </summary>
        private void Start()
		{
			RegistDisposables();
			UpdateImageInfosOnCloud(delegate() { DetermineReviewImageTexture(); });
			BindReacts();
		}

        private void OnDestroy()
        {
            Dispose();
		}

        /// <summary>
        /// Releases both textures and clears the references so later null checks see nothing held.
        /// </summary>
        private void Dispose()
        {
			if (lastCapturedImageAtLocal != null)
				Destroy(lastCapturedImageAtLocal);
			if (currentReviewImage != null)
				Destroy(currentReviewImage);
			lastCapturedImageAtLocal = null;
			currentReviewImage = null;
		}
 
		void RegistDisposables()
        {
			// AddTo ties each subject and reactive property to this GameObject, so they are
			// disposed when it is destroyed.
			textureChanged.AddTo(this);
			lastImageFilenameOnCloud.AddTo(this);
			lastImageFilenameAtLocal.AddTo(this);
			isCanNavigatePrevReviewImage.AddTo(this);
			isCanNavigateNextReviewImage.AddTo(this);
			isCloudImageLoading.AddTo(this);
        }

        void BindReacts()
		{
			onScreenCapture.Subscribe(x => OnScreenCapture(x)).AddTo(this);
			onScreenCaptureFilenameCreated.Subscribe(x => OnLastFilenameCreated(x)).AddTo(this);
			// Polling runs in Update, and only a changed reference is forwarded into
			// textureChanged.
			this.ObserveEveryValueChanged(x => x.currentReviewImage, FrameCountType.Update).Subscribe(textureChanged).AddTo(this);

			// Any change to the cloud name, the local name or the focus offset reruns selection.
			// SampleFrame(3) delivers only the latest combined value once every 3 frames, so
			// several quick navigation calls collapse into one selection.
			lastImageFilenameOnCloud.CombineLatest(lastImageFilenameAtLocal, this.ObserveEveryValueChanged(x => x.focusedReviewImageIndexOffset), (onCloud, atLocal, focusedImgIdx) => (onCloud, atLocal, focusedImgIdx))
				.SampleFrame(3)
				.Subscribe(x => { DetermineLastImageFilename(x.onCloud, x.atLocal); DetermineReviewImageTexture(); CheckAbilityForReviewImageNavigation(); });
		}

		/// <summary>
		/// The texture comes from this event, but the matching local filename arrives separately
		/// through ScreenCaptureFilenameCreatedEvent. After conversion, focus jumps to the newest
		/// slot (offset 0) and the cloud list is fetched again.
		/// </summary>
		async void OnScreenCapture(ScreenCaptureEvent theEvent)
        {
			print("[ScreenCaptureReviewHelper][OnScreenCapture]");
			if (lastCapturedImageAtLocal != null)
				Destroy(lastCapturedImageAtLocal);
			lastCapturedImageAtLocal = await ConvertToTexture2D(theEvent.renderTexture, theEvent.screenCaptureMode);
			NavigateToLastReviewImage();
			UpdateImageInfosOnCloud();
        }

		/// <summary>
		/// Selfie mode reads the render texture back asynchronously and mirrors it on worker
		/// threads, yielding a frame at a time while waiting. Normal mode copies synchronously with
		/// ReadPixels. Apply uploads the CPU pixels to the GPU in both cases.
		/// </summary>
		async Task<Texture2D> ConvertToTexture2D(RenderTexture rt, ScreenCaptureMode mode)
		{
			int width = rt.width;
			int height = rt.height;
			Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
			if (mode == ScreenCaptureMode.SelfieMode)
			{
				print("[ScreenCaptureReviewHelper] SelfieMode to flip horizontal begin");
				// Persistent allocation is used because the array must live across many awaited
				// frames; it is disposed once the pixels are copied.
				NativeArray<Color32> pixelsData = new NativeArray<Color32>(width * height, Allocator.Persistent);
				var req = AsyncGPUReadback.RequestIntoNativeArray(ref pixelsData, rt);
				while (!req.done)
				{
					await Task.Yield();
				}
				JobHandle flipJobHandle = StartFlipJob(rt.width, rt.height, pixelsData);
				while (!flipJobHandle.IsCompleted)
				{
					await Task.Yield();
				}
				// Complete is still required after IsCompleted: it hands the array back to the
				// main thread before it is read.
				flipJobHandle.Complete();
				tex.SetPixels32(pixelsData.ToArray());
				pixelsData.Dispose();
				print("[ScreenCaptureReviewHelper] SelfieMode to flip horizontal done");
			}
			else
			{
				print("[ScreenCaptureReviewHelper] NormalMode no need to flip");
				// ReadPixels reads from RenderTexture.active, and rt stays the active target
				// afterwards.
				RenderTexture.active = rt;
				tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
			}
			tex.Apply();
			return tex;
		}

		/// <summary>
		/// Runs one Execute per row (height iterations), with rows handed out to workers in batches
		/// of 4.
		/// </summary>
		JobHandle StartFlipJob(int width, int height, NativeArray<Color32> pixelsData)
		{
			FlipJob job = new FlipJob
			{
				width = width,
				height = height,
				colors = pixelsData
			};
			return job.Schedule(height, 4);
		}

		void OnLastFilenameCreated(ScreenCaptureFilenameCreatedEvent theEvent)
		{
			lastImageFilenameAtLocal.Value = theEvent.fileName;
		}

		/// <summary>
		/// Local wins over cloud. For example, local "a.png" and cloud "b.png" give "a.png"; a
		/// blank local name and cloud "b.png" give "b.png"; two blank names give "".
		/// </summary>
		void DetermineLastImageFilename(string filenameOnCloud, string filenameAtLocal)
        {
			bool isFilenameAtLocalHasValue = !string.IsNullOrWhiteSpace(filenameAtLocal);
			bool isFilenameOnCloudHasValue = !string.IsNullOrWhiteSpace(filenameOnCloud);
			lastImageFilename = isFilenameAtLocalHasValue ? filenameAtLocal : isFilenameOnCloudHasValue ? filenameOnCloud : string.Empty;
		}

		/// <summary>
		/// The offset is only moved here. Its range is enforced later by the clamp in
		/// DetermineReviewImageTexture and by the navigation flags.
		/// </summary>
		public void NavigateToPrevReviewImage()
		{
			print("[ScreenCaptureReviewHelper][NavigateToPrevReviewImage]");
			focusedReviewImageIndexOffset--;
		}

		public void NavigateToNextReviewImage()
		{
			print("[ScreenCaptureReviewHelper][NavigateToNextReviewImage]");
			focusedReviewImageIndexOffset++;
        }

		public void NavigateToLastReviewImage()
		{
			print("[ScreenCaptureReviewHelper][NavigateToLastReviewImage]");
			focusedReviewImageIndexOffset = 0;
		}

		/// <summary>
		/// The absolute index is lastImgIdx plus the offset, with the offset clamped to
		/// [-lastImgIdx, 0]. Example: 3 cloud images plus a local capture not yet uploaded give
		/// total 4 and lastImgIdx 3. An offset of -5 clamps to -3, giving index 0, the oldest cloud
		/// image. An offset of 0 gives index 3, which is at least Count 3, so the local texture is
		/// shown.
		/// </summary>
		void DetermineReviewImageTexture()
        {
			bool isLastImageInitalized = !string.IsNullOrWhiteSpace(lastImageFilenameAtLocal.Value);
			bool isLastImageOnCloudInitalized = !string.IsNullOrWhiteSpace(lastImageFilenameOnCloud.Value);
			int totalImgCount = CalcTotalImageCount();
			int lastImgIdx = (totalImgCount == 0 ? 0 : totalImgCount - 1);
			focusedReviewImageIndexOffset = Mathf.Clamp(focusedReviewImageIndexOffset, (-lastImgIdx), 0);
			int targetReviewImageIndex = lastImgIdx + focusedReviewImageIndexOffset;
			// An index past the cloud list can only be the extra local slot. Once the local
			// capture is uploaded, the total equals Count and the newest image is loaded from the
			// cloud instead.
			if (targetReviewImageIndex >= imageInfosOnCloud.Count && isLastImageInitalized)
			{
				print("[ScreenCaptureReviewHelper][DetermineReviewImageTexture] a targetReviewImageIndex:" + targetReviewImageIndex);
				// Keeps the local capture texture alive when it is already the one shown.
				if (currentReviewImage != null && currentReviewImage != lastCapturedImageAtLocal)
					Destroy(currentReviewImage);
				currentReviewImage = lastCapturedImageAtLocal;
			}
            else if (imageInfosOnCloud.Count > 0 && targetReviewImageIndex < imageInfosOnCloud.Count)
            {
				print("[ScreenCaptureReviewHelper][DetermineReviewImageTexture] b targetReviewImageIndex:" + targetReviewImageIndex);
				LoadImageOnCloud(targetReviewImageIndex);
            }
			else
            {
				print("[ScreenCaptureReviewHelper][DetermineReviewImageTexture] c targetReviewImageIndex:" + targetReviewImageIndex);
				if (currentReviewImage != null)
					Destroy(currentReviewImage);
            }
        }

		/// <summary>
		/// Prev is allowed when the focused index is above 0, and next when focus is not on the
		/// newest slot. Example: total 4 and offset -1 give index 2, so both flags are true. A
		/// total of 0 sets both to false.
		/// </summary>
		void CheckAbilityForReviewImageNavigation()
        {
			int totalImgCount = CalcTotalImageCount();
			int lastImgIdx = (totalImgCount == 0 ? 0 : totalImgCount - 1);
			int focusedReviewImageIndex = lastImgIdx + focusedReviewImageIndexOffset;
			isCanNavigatePrevReviewImage.Value = (totalImgCount > 0 && (focusedReviewImageIndex - 1) >= 0);
			isCanNavigateNextReviewImage.Value = (totalImgCount > 0 && (focusedReviewImageIndexOffset < 0));
        }

		/// <summary>
		/// The local capture adds a slot only if it has a name that differs from the newest cloud
		/// entry. Example: 3 cloud entries, newest "x"; local "x" gives 3, local "y" gives 4.
		/// </summary>
		int CalcTotalImageCount()
        {
			bool isLastImageInitalized = !string.IsNullOrWhiteSpace(lastImageFilenameAtLocal.Value);
			bool isLastImageUploaded = (isLastImageInitalized && lastImageFilenameOnCloud.Value == lastImageFilenameAtLocal.Value);
			if (!isLastImageInitalized || isLastImageUploaded)
				return imageInfosOnCloud.Count;
			return imageInfosOnCloud.Count + 1;
        }

        /// <summary>
        /// onCbAction runs on both success and error, so follow-up work always happens. Assigning
        /// lastImageFilenameOnCloud notifies the pipeline only when the value actually changes.
        /// </summary>
        void UpdateImageInfosOnCloud(Action onCbAction = null)
		{
			print("[ScreenCaptureReviewHelper][UpdateImageInfosOnCloud]");
			RequestGetFileList(
			(ShowFileListEvent data) => {
				var webRequestMng = CommonComponent.ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
				string publicKey = "";
				string privateKey = "";
				publicKey = webRequestMng.GetFastAreaKey();

				// The category must match exactly, names ending in "_tmbnl" are excluded, and the
				// result is sorted oldest first.
				imageInfosOnCloud = data.files.Where(x => x.category.Equals("screenshot|snapshot") && !x.name.EndsWith("_tmbnl")).Select(x => new ImageInfo { fileName = x.name, createTime = x.createTimeStamp, category = x.category, underFolder = x.underFolder, blobData = x.blobData}).OrderBy(x=>x.createTime).ToList();
				lastImageFilenameOnCloud.Value = (imageInfosOnCloud.Count > 0 ? imageInfosOnCloud.Last().fileName : "");
				onCbAction?.Invoke();
			},
			(string err) => {
				Debug.LogError($"[ScreenCaptureReviewHelper][RequestGetFileList] err : " + err);
				onCbAction?.Invoke();
			});
		}

		/// <summary>
		/// The index is clamped into the list. The loading flag is cleared on every exit of the
		/// download: empty data, success and error. The 2x2 texture is resized by LoadImage to the
		/// decoded image, and the previous texture is released unless it is the local capture.
		/// </summary>
		void LoadImageOnCloud(int index)
		{
			Debug.Log("[ScreenCaptureReviewHelper][LoadImageOnCloud]");
			if (imageInfosOnCloud == null || imageInfosOnCloud.Count == 0)
				return;
			index = Mathf.Clamp(index, 0, imageInfosOnCloud.Count - 1);
			var image = imageInfosOnCloud[index];
			this.isCloudImageLoading.Value = true;
			RequestOpenPicFile(image.fileName, image.underFolder, image.blobData,
			(byte[] inData, string inPath) =>
			{
				if (inData == null || inData.Length == 0)
				{
					this.isCloudImageLoading.Value = false;
					return;
				}
				DestroyCurrentReviewImageTextureIfExisted();
				currentReviewImage = new Texture2D(2, 2, TextureFormat.ARGB32, true);
				currentReviewImage.mipMapBias = 0.0f;
				currentReviewImage.anisoLevel = 16;
				currentReviewImage.LoadImage(inData);
				currentReviewImage.name = "SnapshotReviewImage_" + inPath;
				this.isCloudImageLoading.Value = false;
			},
			(string err) => {
				this.isCloudImageLoading.Value = false;
			});
		}

		/// <summary>
		/// Uses the same index math as DetermineReviewImageTexture. Example: 3 cloud entries plus a
		/// local capture not yet uploaded. Offset 0 gives index 3, which equals lastImgIdx, so
		/// lastImageFilename is deleted. Offset -1 gives index 2, so imageInfosOnCloud[2] is
		/// deleted.
		/// </summary>
		public void DeleteFocusedImage()
        {
			Debug.Log("[ScreenCaptureReviewHelper][DeleteFocusedImage]");
			int totalImgCount = CalcTotalImageCount();
			int lastImgIdx = (totalImgCount == 0 ? 0 : totalImgCount - 1);
			focusedReviewImageIndexOffset = Mathf.Clamp(focusedReviewImageIndexOffset, (-lastImgIdx), 0);
			int focusedReviewImageIndex = lastImgIdx + focusedReviewImageIndexOffset;
			Debug.Log($"[ScreenCaptureReviewHelper][DeleteFocusedImage] totalImgCount:{totalImgCount} lastImgIdx:{lastImgIdx} focusedReviewImageIndex:{focusedReviewImageIndex}");
			bool isLastImageInitalized = !string.IsNullOrWhiteSpace(lastImageFilename);
			string filenameForDelete = string.Empty;
            if (focusedReviewImageIndex == lastImgIdx && isLastImageInitalized)
            {
                filenameForDelete = lastImageFilename;
				print("[ScreenCaptureReviewHelper][DeleteFocusedImage] a filenameForDelete:"+ filenameForDelete);
			}
            else if (imageInfosOnCloud.Count > 0 && focusedReviewImageIndex < imageInfosOnCloud.Count)
            {
				filenameForDelete = imageInfosOnCloud[focusedReviewImageIndex].fileName;
				print("[ScreenCaptureReviewHelper][DeleteFocusedImage] b filenameForDelete:" + filenameForDelete);
			}
            else
            {
				filenameForDelete = "";
				print("[ScreenCaptureReviewHelper][DeleteFocusedImage] c filenameForDelete:" + filenameForDelete);
			}
			if (string.IsNullOrWhiteSpace(filenameForDelete))
				return;
				// On success, focus resets to the newest slot and the list is fetched again. If
				// the deleted name was the local capture, the local name and texture are cleared
				// at once, before the refetch returns, so the extra slot leaves the count.
				RequestDeleteFile(filenameForDelete, (string msg) => {
				NavigateToLastReviewImage();
				UpdateImageInfosOnCloud(delegate () { DetermineReviewImageTexture(); });
				if (filenameForDelete == lastImageFilenameAtLocal.Value)
                {
					lastImageFilenameAtLocal.Value = "";
					if (lastCapturedImageAtLocal != null)
						Destroy(lastCapturedImageAtLocal);
					lastCapturedImageAtLocal = null;
				}
			}, (string ex) => { Debug.Log($"[ScreenCaptureReviewHelper][DeleteFocusedImage] err:{ex} Delete file:" + lastImageFilename); });
		}

		/// <summary>
		/// Picks a filename exactly as DeleteFocusedImage does. It then searches the unfiltered
		/// file list for an exact name match, and the first match opens a picture window for the
		/// right hand at this transform's pose. onComplate runs when a match is found;
		/// onNoOpreation runs on a blank selection, no match, or a request error.
		/// </summary>
		public void PublicFocusedImage(Action onComplate, Action onNoOpreation)
        {
			Debug.Log("[ScreenCaptureReviewHelper][PublicFocusedImage]");
			int totalImgCount = CalcTotalImageCount();
			int lastImgIdx = (totalImgCount == 0 ? 0 : totalImgCount - 1);
			focusedReviewImageIndexOffset = Mathf.Clamp(focusedReviewImageIndexOffset, (-lastImgIdx), 0);
			int focusedReviewImageIndex = lastImgIdx + focusedReviewImageIndexOffset;
			Debug.Log($"[ScreenCaptureReviewHelper][PublicFocusedImage] totalImgCount:{totalImgCount} lastImgIdx:{lastImgIdx} focusedReviewImageIndex:{focusedReviewImageIndex}");
			bool isLastImageInitalized = !string.IsNullOrWhiteSpace(lastImageFilename);
			string filenameForPublic = string.Empty;
			if (focusedReviewImageIndex == lastImgIdx && isLastImageInitalized)
			{
				filenameForPublic = lastImageFilename;
				print("[ScreenCaptureReviewHelper][PublicFocusedImage] a filenameForDelete:" + filenameForPublic);
			}
			else if (imageInfosOnCloud.Count > 0 && focusedReviewImageIndex < imageInfosOnCloud.Count)
			{
				filenameForPublic = imageInfosOnCloud[focusedReviewImageIndex].fileName;
				print("[ScreenCaptureReviewHelper][PublicFocusedImage] b filenameForDelete:" + filenameForPublic);
			}
			else
			{
				filenameForPublic = "";
				print("[ScreenCaptureReviewHelper][PublicFocusedImage] c filenameForDelete:" + filenameForPublic);
			}
			if (string.IsNullOrWhiteSpace(filenameForPublic))
            {
				onNoOpreation?.Invoke();
				return;
			}
			RequestGetFileList((ShowFileListEvent data)=> {
				bool isFoundFile = false;
				for (int i=0;i< data.files.Length;i++)
                {
					var file = data.files[i];
                    if (file.name == filenameForPublic)
					{
						PDSPicDataPackage pic = new PDSPicDataPackage(file);
						EventBus.TriggerEvent(new PDSCreatePicFileWindowEvent(Hand.RIGHT, pic, transform.position, transform.rotation));
						isFoundFile = true;
						break;
                    }
				}
				if (isFoundFile)
                {
					onComplate?.Invoke();
				}
				else
                {
					onNoOpreation?.Invoke();
				}
			}, (string err) => { 
				Debug.LogError($"[ScreenCaptureReviewHelper][RequestGetFileList] err : " + err); onNoOpreation?.Invoke(); 
			});
		}

        /// <summary>
        /// Builds the request from the current file room token and the user's id in the data
        /// manager, with an empty file path. A new helper is created for each request.
        /// </summary>
        void RequestGetFileList(VrMeetingWebServiceHelper.GetFileListRequestCb inCb, CallbackDefs.StringDelegate inErr)
		{
			UnityEngine.Debug.Log("[ScreenCaptureReviewHelper::RequestGetFileList][Enter]");
			var data = new FileAndTokenData();
			data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
			data.filepath = "";
			data.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

			VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
			helper.GetFileListRequest(data, inCb, inErr);
			UnityEngine.Debug.Log("[ScreenCaptureReviewHelper::RequestGetFileList][Leave]");
		}

		void RequestDeleteFile(string filename, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
		{
			Debug.Log($"[ScreenCaptureReviewHelper][RequestDeleteFile] Try to delete file: {filename}");
			var data = new DeleteFileInputData { filename = filename };
			VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
			helper.DeleteFile(data, inCb, inErrorCb);
		}

		/// <summary>
		/// The URL is chosen in this order: the CDN URL if present, else a blob URL built from the
		/// fast area key when the blob URL and the key are both non-empty, else empty, which
		/// selects the token download. The landing path is persistentDataPath/temp/filename. Names
		/// that are empty or resolve outside temp are rejected through inErrCb. Any subfolders in
		/// the name are created first.
		/// </summary>
		void RequestOpenPicFile(string inFilename, string inUnderFolder, VRMeeting.Events.UI.FileOpUiEvents.FileBlobInfoData inBlobInfoData, WebRequestDownloadComplete inCb, CallbackDefs.StringDelegate inErrCb)
		{
			string curfastAreaKey = "";
			string downloadUrl = "";
			var webRequestMng = CommonComponent.ManagerComponent<WebRequestManager>.Instance as VRMeetingWebRequestManager;
			if (null != webRequestMng)
			{
				curfastAreaKey = webRequestMng.GetFastAreaKey();
			}
			if (null != inBlobInfoData)
			{
				bool bCdnUrlEmpty = string.IsNullOrEmpty(inBlobInfoData.cdnServiceURL);
				bool bBlobUrlEmpty = (null == inBlobInfoData.blobServiceURL) || (0 == inBlobInfoData.blobServiceURL.Length);
				bool bCurKeyEmpty = string.IsNullOrEmpty(curfastAreaKey);
				if (!bCdnUrlEmpty)
				{
					downloadUrl = inBlobInfoData.cdnServiceURL;
				}
				else if (!bBlobUrlEmpty && !bCurKeyEmpty)
				{
					downloadUrl = inBlobInfoData.GetBlobUrl(curfastAreaKey);
				}
			}
			VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
			var cb = new VRMeeting.Events.UI.FileOpUiEvents.DownloadFileBtnClickEvent();
			string _fileName = inFilename;
			string tempFolder = Path.Combine(Application.persistentDataPath, "temp");
			string combinedPath = Path.Combine(tempFolder, _fileName ?? string.Empty);
			if (string.IsNullOrEmpty(_fileName) || !IsPathUnderFolder(tempFolder, combinedPath))
			{
				UnityEngine.Debug.Log($"[ScreenCaptureReviewHelper][RequestOpenPicFile] Err: invalid file name {_fileName}");
				if (null != inErrCb) inErrCb("invalid file name");
				return;
			}
            string savePath = combinedPath.Replace('\\', '/');
            string dirPath = Path.GetDirectoryName(savePath);
            Directory.CreateDirectory(dirPath);
			cb.landingPath = savePath;
			cb.filename = _fileName;
			cb.underFolder = inUnderFolder;
            if (string.IsNullOrEmpty(downloadUrl))
            {
				var fileInfo = new FileAndTokenData();
				fileInfo.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
				fileInfo.filepath = inFilename;
				fileInfo.underFolder = inUnderFolder;
				helper.DownloadFileWithTokenRequestEx(fileInfo
					, cb
					, null // no transform data
					, inCb
					, (string err) =>
					{
						UnityEngine.Debug.Log($"[ScreenCaptureReviewHelper][RequestOpenPicFile] Err:{err}");
						if (null != inErrCb) inErrCb(err);
					});
			}
			else
            {
				UnityEngine.Debug.Log($"[ScreenCaptureReviewHelper][RequestOpenPicFile] Download from blob URL");
				helper.DownloadFromUrl(downloadUrl,cb, null // no transform data
										, inCb
										, (string err) =>
										{
											UnityEngine.Debug.Log($"[ScreenCaptureReviewHelper][RequestOpenPicFile] Err:{err}");
											if (null != inErrCb) inErrCb(err);
										});
			}
		}

		/// <summary>
		/// Both paths are normalised with GetFullPath, and the base gets exactly one trailing
		/// separator, so ".../temp2/a" does not match ".../temp". Example: ".../temp/../x.png"
		/// resolves to ".../x.png" and returns false. The comparison is ordinal.
		/// </summary>
		private static bool IsPathUnderFolder(string baseFolder, string path)
		{
			string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
		}

		/// <summary>
		/// Holds the copied fields of one cloud file entry that are needed to download it again.
		/// </summary>
		[Serializable]
		public struct ImageInfo
		{
			public string fileName;
			public long createTime;
			public string category;
			public string underFolder;
			public VRMeeting.Events.UI.FileOpUiEvents.FileBlobInfoData blobData;
		}

		#region ===== SELFIE FLIP JOB =====
		/// <summary>
		/// Execute(h) mirrors row h by swapping pixels from both ends inward until they meet. With
		/// width 5 it swaps 0 with 4 and 1 with 3, and the middle pixel stays. The parallel-for
		/// restriction is disabled because each call writes a whole row, not just index h; rows do
		/// not overlap.
		/// </summary>
		[Unity.Burst.BurstCompile]
		struct FlipJob : IJobParallelFor
		{
			[NativeDisableParallelForRestriction]
			public NativeArray<Color32> colors;

			public int width;
			public int height;
			public void Execute(int h)
			{
				int rowOffset = h * width;
				for (int w = 0, l = width - 1; w < l; w++, l--)
				{
					var wIndex = rowOffset + w;
					var lIndex = rowOffset + l;
					var a = colors[wIndex];
					colors[wIndex] = colors[lIndex];
					colors[lIndex] = a;
				}
			}
		}
        #endregion

        #region ===== DESTROy CURRENT REVIEW IMAGE =====
        /// <summary>
        /// The local capture texture is spared because lastCapturedImageAtLocal owns it; the
        /// reference is cleared in every case.
        /// </summary>
        void DestroyCurrentReviewImageTextureIfExisted()
        {
			if (currentReviewImage == null)
				return;
			bool isNoNeedDestroy = (currentReviewImage == lastCapturedImageAtLocal);
			if (!isNoNeedDestroy)
				Destroy(currentReviewImage);
			currentReviewImage = null;
		}
        #endregion
    }
}
