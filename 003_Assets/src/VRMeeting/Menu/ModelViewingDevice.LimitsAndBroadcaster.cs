/*
 * Sets the size and polygon limits for loading 3D models, and holds the network helpers that save
 * and announce a shared model. LimitationForMobile grades a file size, face count or texture size
 * as Pass, Warning or Error, with lower thresholds on mobile. Its Verify methods throw
 * TooManyPolygonsException or TextureSizeExceedException once a value reaches a warning threshold.
 * ModelBroadcaster stamps a SharedModel, posts its state to the content-room web service, and on
 * the reply stores the server ID, may raise a room-creator event, broadcasts a play message and
 * calls the caller's delegate. GetBytesPerPixel maps a GraphicsFormat to a per-pixel size and a
 * compression ratio, and CheckIsValidModelFile accepts files by extension.
 */
using System.Collections.Generic;
using UnityEngine;
using AOT;
using CommonComponent;
using CommonComponent.WebServices;
using TriLibCore;
using TriLibCore.Extensions;
using TriLibCore.General;
using TriLibCore.Interfaces;
using TriLibCore.Runtime;
using TriLibCore.SFB;
using TriLibCore.Utils;
using VRMeeting;
using System;
using UnityEngine.Networking;
using VRMeeting.Utils;
using VRMeeting.CrashReport;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Multiplayer;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
		/// <summary>
		/// Static, so every ModelViewingDevice shares one reference, along with the lock flag and
		/// the local player ID and name below.
		/// </summary>
		public static ModelViewingDevice instance = null;
        private static bool isHostLockedShare = false;
        private static string localPlayerID = string.Empty;
        private static string localPlayerName = string.Empty;

        /// <summary>
        /// File IDs are stored as long here, as in noOwnerModelsMap, which maps a long ID to a
        /// string.
        /// </summary>
        private List<long> ignoredFiles = new List<long>();
        private ModelPool modelPooling = new ModelPool();

		private Dictionary<long, string> noOwnerModelsMap = new Dictionary<long, string>();
		
        /// <summary>
        /// Carries the texture byte count that tripped the limit, so a handler can report the
        /// actual size and not just the fact of failure.
        /// </summary>
        public class TextureSizeExceedException : System.Exception
        {
            /// <summary>
            /// Raw bytes, not megabytes: this is the value passed to VerifyTextureLimit or
            /// VerifyTextureLimitPC.
            /// </summary>
            public uint sizeInBytes;

            public TextureSizeExceedException(uint sizeInBytes)
            {
                this.sizeInBytes = sizeInBytes;
            }
        }

        /// <summary>
        /// Carries the face count that tripped the limit, so whoever catches it can show the real
        /// number.
        /// </summary>
        public class TooManyPolygonsException : System.Exception
        {
            public uint numFaces;

            public TooManyPolygonsException(uint numFaces)
            {
                this.numFaces = numFaces;
            }
        }

        /// <summary>
        /// Despite its name, it also holds the PC thresholds: the Check methods pick a set by
        /// asking IsMobilePlatform, and the Verify methods come in mobile and PC pairs.
        /// </summary>
        public class LimitationForMobile
        {
            /// <summary>
            /// Ordered from least to most severe; the Check methods start at Pass and only move up.
            /// </summary>
            public enum Limitation
            {
                Pass,
                Warning,
                Error,
            }

            /// <summary>
            /// File-size thresholds apply on every platform, since CheckFileSize does not branch on
            /// the platform.
            /// </summary>
            private const int WarningFileSizeInMB = 64;
            private const int ErrorFileSizeInMB = 300;

            private const int WarningTextureSizeInMB = 128;
            private const int ErrorTextureSizeInMB = 256;

			/// <summary>
			/// On PC only this warning threshold is read by CheckTextureSize and
			/// VerifyTextureLimitPC; no PC texture check returns Error.
			/// </summary>
			private const int WarningTextureSizeInMB_PC = 256;
			private const int ErrorTextureSizeInMB_PC = 1024;
			
            private const uint WarningFaceCount = 200000;
            private const uint ErrorFaceCount = 400000;
			
			/// <summary>
			/// On PC only this warning threshold is read by CheckFaceCount and VerifyFaceLimitPC;
			/// no PC face check returns Error.
			/// </summary>
			private const uint WarningFaceCount_PC = 2000000;
			private const uint ErrorFaceCount_PC = 40000000;

            /// <summary>
            /// Grades a file size in bytes against the shared megabyte thresholds; both bounds are
            /// inclusive.
            /// </summary>
            public static Limitation CheckFileSize(long sizeInByte)
            {
                Limitation limit = Limitation.Pass;
                // Integer division rounds down to whole mebibytes. For example, 67,108,863 bytes
                // gives 63 and passes, exactly 64 × 1024 × 1024 bytes gives 64 and warns, and 300
                // MiB or more is an error. A negative size falls through to Pass.
                long fileSizeInMB = sizeInByte / (1024 * 1024);
                // Error is tested first so that a size past both thresholds is graded Error, not
                // Warning.
                if (fileSizeInMB >= ErrorFileSizeInMB)
                {
                    limit = Limitation.Error;
                }
                else if (fileSizeInMB >= WarningFileSizeInMB)
                {
                    limit = Limitation.Warning;
                }
                return limit;
            }

            /// <summary>
            /// Grades a face count. On mobile, 200,000 faces warns and 400,000 is an error. On PC,
            /// 2,000,000 or more only warns, so this method never returns Error there.
            /// </summary>
            public static Limitation CheckFaceCount(uint numFace)
            {
                Limitation limit = Limitation.Pass;
                if (ModelViewingDevice.IsMobilePlatform())
				{
					if (numFace >= ErrorFaceCount)
					{
						limit = Limitation.Error;
					}
					else if (numFace >= WarningFaceCount)
					{
						limit = Limitation.Warning;
					}
				}
				else
				{
					// Only the PC warning threshold is read here; for example, 50,000,000 faces on
					// PC still grades as Warning.
					if (numFace >= WarningFaceCount_PC)
					{
						limit = Limitation.Warning;
					}
				}
				
                return limit;
            }

            /// <summary>
            /// Grades a texture byte total by platform. On mobile, 128 MiB warns and 256 MiB is an
            /// error. On PC, 256 MiB or more only warns.
            /// </summary>
            public static Limitation CheckTextureSize(uint sizeInByte)
            {
                Limitation limit = Limitation.Pass;
                // The uint is divided before widening, so the quotient rounds down and tops out at
                // 4095 MiB for the largest uint. For example, 134,217,727 bytes gives 127 and
                // passes on mobile.
                long textureSizeInMB = sizeInByte / (1024 * 1024);
                if (ModelViewingDevice.IsMobilePlatform())
                {
					if (textureSizeInMB >= ErrorTextureSizeInMB)
					{
						limit = Limitation.Error;
					}
					else if (textureSizeInMB >= WarningTextureSizeInMB)
					{
						limit = Limitation.Warning;
					}
				}
				else
				{
					if (textureSizeInMB >= WarningTextureSizeInMB_PC)
					{
						limit = Limitation.Warning;
					}
				}
						
                return limit;
            }
			
			/// <summary>
			/// Uses the mobile thresholds and throws rather than returning a grade. The warning
			/// count is the lower of the two, so any count of 200,000 or more throws, and 199,999
			/// returns normally.
			/// </summary>
			public static void VerifyFaceLimit(uint numFace)
			{
				if ((numFace >= WarningFaceCount ) || (numFace >= ErrorFaceCount ))
				{
					Debug.Log($"[ModelViewingDevice][VerifyFaceLimit] face limit, face={numFace}");
					// The exception carries the face count, so the catch site can report how far
					// over the limit the model went.
					throw new TooManyPolygonsException(numFace);
				}
			}
			
			/// <summary>
			/// Mobile texture check by exception: the byte total is rounded down to MiB, and 128
			/// MiB or more throws. For example, 134,217,728 bytes gives 128 and throws.
			/// </summary>
			public static void VerifyTextureLimit(uint textureAccumulatedSize)
			{
				if ((textureAccumulatedSize/(1024 * 1024)) >= WarningTextureSizeInMB)
				{
					Debug.Log($"[ModelViewingDevice][VerifyFaceLimit] texture size limit, accumulated size={textureAccumulatedSize}");
					throw new TextureSizeExceedException(textureAccumulatedSize);
				}
			}

			/// <summary>
			/// PC face check by exception: throws at 2,000,000 faces or more, which matches where
			/// CheckFaceCount starts warning on PC.
			/// </summary>
			public static void VerifyFaceLimitPC(uint numFace)
			{
				if (numFace >= WarningFaceCount_PC)
				{
					Debug.Log(		$"[ModelViewingDevice][VerifyFaceLimitPC] face limit, face={numFace}");
					throw new TooManyPolygonsException(numFace);
				}
			}

			/// <summary>
			/// PC texture check by exception: throws once the rounded-down total reaches 256 MiB,
			/// which matches where CheckTextureSize starts warning on PC.
			/// </summary>
			public static void VerifyTextureLimitPC(uint textureAccumulatedSize)
			{
				if (textureAccumulatedSize / (1024 * 1024) >= WarningTextureSizeInMB_PC)
				{
					Debug.Log($"[ModelViewingDevice][VerifyTextureLimitPC] texture size limit, accumulated size={textureAccumulatedSize}");
					throw new TextureSizeExceedException(textureAccumulatedSize);
				}
			}
        }

        private List<SharedModel> sharedModels = new List<SharedModel>();

		/// <summary>
		/// Wraps one SharedModel and its blob info through a single save round trip.
		/// StartSaveModelState must run first, because it stores the delegates that the response
		/// handlers call.
		/// </summary>
		internal class ModelBroadcaster
        {
            internal SharedModel sharedModel;
            /// <summary>
            /// Passed unchanged into the VRMeeting3DModelState built in StartSaveModelState.
            /// </summary>
            private VRMeeting.Events.UI.FileOpUiEvents.FileBlobInfoData blobData;

            private SaveSuccessDelegate onSaveSuccess;
            private SaveErrorDelegate onSaveError;


            /// <summary>
            /// Only stores the two references. No stamping or network work happens until
            /// StartSaveModelState is called.
            /// </summary>
            internal ModelBroadcaster(SharedModel sharedModel,
                VRMeeting.Events.UI.FileOpUiEvents.FileBlobInfoData blobData)
            {
                this.sharedModel = sharedModel;
                this.blobData = blobData;
            }

            /// <summary>
            /// Stamps the metadata with the current time and the local user's name, marks the model
            /// as Saving, and keeps both delegates. It then serializes the model state and posts it
            /// with the room ID and token of the current file room. The reply arrives at
            /// OnSaveSuccessForMultipleModel or OnSaveError.
            /// </summary>
            internal void StartSaveModelState(SaveSuccessDelegate onSaveSuccess, SaveErrorDelegate onSaveError)
            {
                // These two fields are written before the state object is built below, so the
                // posted JSON carries the new timestamp and owner name.
                sharedModel.metadata.createTimeStamp = TimeUtils.TimeUtility.GetCurTimeStamp();
                sharedModel.metadata.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;

                Debug.Log("[ModelBroadcaster][StartSaveModelState] createTimeStamp " +
                          sharedModel.metadata.createTimeStamp);
                
                // The state is set before the request goes out, so other code can see the save in
                // progress while the reply is pending.
                sharedModel.CurrentState = SharedModel.State.Saving;
                this.onSaveSuccess = onSaveSuccess;
                this.onSaveError = onSaveError;
                
                // With no multiplayer manager, nothing is posted: the model stays in Saving and
                // neither delegate is called.
                if (VRMeetingMultiplayerManager.instance != null)
                {

                    // The argument order must match the VRMeeting3DModelState constructor. The
                    // first argument is the local user's profile ID, not the metadata owner name
                    // set above.
                    VRMeeting3DModelState modelState =
                        new VRMeeting3DModelState(
                            VRMeetingDataManager.instance.UsersData.Me.Profile.Id,
                            sharedModel.metadata.fileName,
                            sharedModel.metadata.underFolder,
                            sharedModel.metadata.objectName,
                            sharedModel.metadata.isOriginalModel,
                            blobData,
                            sharedModel.metadata.modelInitPosition,
                            sharedModel.metadata.lastWriteTimeStamp,
                            sharedModel.metadata.isLocked,
                            sharedModel.metadata.isAutoRotating,
                            sharedModel.metadata.createTimeStamp,
                            sharedModel.metadata.ownerName,
                            sharedModel.metadata.s3Key,
                            sharedModel.metadata.fileSize);

                    VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
                    
                    var updateData = new VRMeeting.Session.UpdateContentRoomData();
                    // Room ID and token both come from CurrentFileRoomData, so the save targets
                    // whichever file room the session is in at the moment of the call.
                    updateData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                    updateData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    // The whole model state travels as one JSON string in the data field of the
                    // request.
                    updateData.data = modelState.ToJsonString();
                    
                    Debug.Log(
                        "[ModelBroadcaster][StartSaveModelState] call AddContentRoomMultipleModelDataRequest()");
                    // The two handlers passed here are this broadcaster's private methods, which
                    // later call the delegates stored above.
                    helper.AddContentRoomMultipleModelDataRequest(updateData,
                        OnSaveSuccessForMultipleModel,
                        OnSaveError);
                }
            }

            /// <summary>
            /// Handles the service reply. It marks the model Saved, reads the server-assigned ID
            /// out of nested JSON, may publish a room-creator event, then broadcasts a play
            /// message. The caller's success delegate runs last.
            /// </summary>
            private void OnSaveSuccessForMultipleModel(string inData)
            {
                Debug.Log("[ModelBroadcaster][OnSaveSuccessForMultipleModel]");
             
                sharedModel.CurrentState = SharedModel.State.Saved;
            
                // The reply is unwrapped in layers. The outer JSON becomes a RequestRoomDataEvent,
                // its data string is parsed as a JSONObject, and element 0 of its "models" list is
                // parsed again into UpdateOrRemoveContentRoomModelInput.
                var event_data = JsonUtility.FromJson<VRMeeting.Events.RoomDataEvents.RequestRoomDataEvent>(inData);
                JSONObject jObject = new JSONObject(event_data.data);

                VRMeeting.Session.UpdateOrRemoveContentRoomModelInput output =
                    JsonUtility.FromJson<VRMeeting.Session.UpdateOrRemoveContentRoomModelInput>(
                        jObject.GetField("models").list[0].ToString());
                // The ID is assigned before the event below is built, so
                // PDSMakeModelIsRoomCreatorEvent carries the server's ID for this model.
                sharedModel.ID = output.id;

                // if it's container space, can only room owner to modify isPublishedByRoomCreator to true
                if (CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance == null)
                {
                    Debug.LogError("[ModelBroadcaster][OnSaveSuccessForMultipleModel] VRMeetingViverseForBusinessManager is null");
                }
                else if (CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(
                             VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)
                         && CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner())
                {
                    Debug.Log("[ModelBroadcaster][OnSaveSuccessForMultipleModel] It's container space, and self is space owner");
                    // All three checks must hold before the event is raised: the space is a
                    // container space for the current room token, the local user owns the room,
                    // and the model is the local user's.
                    if (sharedModel.IsMine())
                    {
                        Debug.Log("[ModelBroadcaster][OnSaveSuccessForMultipleModel] Model is owned by self, make this model's isPublishedByRoomCreator to true");
                        VRMeeting.Events.ModelInteraction.PDSMakeModelIsRoomCreatorEvent event_data1 =
                            new VRMeeting.Events.ModelInteraction.PDSMakeModelIsRoomCreatorEvent(
                                sharedModel.ID, true);
                        CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.ModelInteraction.PDSMakeModelIsRoomCreatorEvent>(
                            event_data1);
                    }
                }

                // The play message is built from the state echoed in the server reply
                // (output.data), not from the local metadata.
                VRMeeting3DModelState newModelState =
                    new VRMeeting3DModelState();
                newModelState.FromJson(output.data);

                // The broadcast goes out before the success delegate runs, so other clients are
                // told of the model before the local caller reacts.
                SendPlay3DModelMessage(newModelState);
                if (onSaveSuccess != null)
                {
                    onSaveSuccess(sharedModel);
                }
            }

            /// <summary>
            /// When the state holds blob info, copies each blob service entry's location and URL
            /// into two parallel arrays with matching indices. It then asks the multiplayer manager
            /// to send the play message.
            /// </summary>
            private void SendPlay3DModelMessage(VRMeeting3DModelState modelState)
            {
                string[] blobServiceLocation = null, blobServiceURL = null;
                if (modelState.AssetBundleBlobInfo != null &&
                    modelState.AssetBundleBlobInfo.blobServiceURL != null)
                {
                    blobServiceLocation = new string[modelState.AssetBundleBlobInfo.blobServiceURL.Length];
                    blobServiceURL = new string[modelState.AssetBundleBlobInfo.blobServiceURL.Length];
                    for (int i = 0; i < modelState.AssetBundleBlobInfo.blobServiceURL.Length; i++)
                    {
                        blobServiceLocation[i] = modelState.AssetBundleBlobInfo.blobServiceURL[i].location;
                        blobServiceURL[i] = modelState.AssetBundleBlobInfo.blobServiceURL[i].url;
                    }
                }

                if (null != VRMeetingMultiplayerManager.instance)
                {
                    // The message is addressed to NetworkTargets.ALL and takes no model data as an
                    // argument. It is skipped when there is no multiplayer manager.
                    VRMeetingMultiplayerManager.instance.SendPlay3DModelMessage(NetworkTargets.ALL);
                }
            }

            /// <summary>
            /// Marks the model SaveError and hands the raw error payload and the model to the
            /// caller's error delegate, if one was given.
            /// </summary>
            private void OnSaveError(string inData)
            {
                Debug.LogError("[ModelBroadcaster][OnSaveError] save model error");
                sharedModel.CurrentState = SharedModel.State.SaveError;
                if (onSaveError != null)
                {
                    onSaveError(inData, sharedModel);
                }
            }
        }

        /// <summary>
        /// Shapes for JsonUtility: public field names must match the JSON keys for values to fill
        /// in, and absent keys keep default values.
        /// </summary>
        [Serializable]
        internal class PolygonStreamingResp
        {
            public PolygonStreamingData data;
            public long error;
            public string version;
        }

        [Serializable]
        internal class PolygonStreamingData
        {
            /// <summary>
            /// The counts, sizes and times are long, so large values are not truncated during
            /// deserialization.
            /// </summary>
            public long createTime;
            public string downloadUrl;
            public long fileSize;
            public string id;
            public string status;
            public long triangleCount;
            public long updateTime;
        }

        internal partial class ModelDownloader
        {
            /// <summary>
            /// Each downloader is tied to one SharedModel and the play event that triggered its
            /// download.
            /// </summary>
            internal SharedModel sharedModel;
            private VRMeeting.Events.Multiplayer.VRMeetingMultiplayerPlay3DModelEvent playEvent;
            internal SharedModel sameSource;
            /// <summary>
            /// Starts as an empty string rather than null. The constructor then overwrites it with
            /// the value given.
            /// </summary>
            private string requestBy = string.Empty;
            private string workingPath;

            private DownloadSuccessDelegate OnDownloadSuccess;
            private DownloadErrorDelegate OnDownloadError;

            /// <summary>
            /// The running download coroutine is kept here, so the downloader holds a handle to it
            /// while it runs.
            /// </summary>
            private Coroutine currentDownloadingCoroutine;

            /// <summary>
            /// Only stores its arguments. No download starts here.
            /// </summary>
            internal ModelDownloader(SharedModel sharedModel,
                VRMeeting.Events.Multiplayer.VRMeetingMultiplayerPlay3DModelEvent playEvent, string requestBy)
            {
                this.sharedModel = sharedModel;
                this.playEvent = playEvent;
                this.requestBy = requestBy;
            }
        }

		/// <summary>
		/// Accepts a file by a case-insensitive suffix match. For example, "Scene.FBX" passes
		/// because it is lowercased first, while "scene.fbx.txt" fails because only the end of the
		/// name is checked. A null name throws when ToLower is called.
		/// </summary>
		internal bool CheckIsValidModelFile(string fileName)
        {
            string[] patterns =
            {
                ".ab",
                ".zip",
                ".obj",
                ".fbx",
                ".glb",
                ".gltf"
            }; // we allow files with these patterns

            // Returns on the first suffix that matches, so the order of the patterns does not
            // change the result.
            for (int i = 0; i < patterns.Length; ++i)
            {
                if (fileName.ToLower().EndsWith(patterns[i]))
                {
                    return true;
                }
            }

            return false;
        }

        //size is bytes per pixel
        static internal int GetBytesPerPixel(UnityEngine.Experimental.Rendering.GraphicsFormat fmt, out float compRatio)
        {
            // The defaults are used for any format not listed: size 0 and compRatio 1.
            int size = 0;
            compRatio = 1.0f;

            switch (fmt)
            {
                // Uncompressed formats set only the size. Packed 16- and 32-bit layouts count as 2
                // and 4 bytes whatever their channel split.
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8_SInt:
                    size = 1;
                    break;
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16_SFloat:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R4G4B4A4_UNormPack16:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B4G4R4A4_UNormPack16:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R5G6B5_UNormPack16:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B5G6R5_UNormPack16:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R5G5B5A1_UNormPack16:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B5G5R5A1_UNormPack16:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A1R5G5B5_UNormPack16:
                    size = 2;
                    break;
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8_SInt:
                    size = 3;
                    break;
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R8G8B8A8_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8A8_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8A8_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8A8_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8A8_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B8G8R8A8_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16_SFloat:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32_SFloat:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.E5B9G9R9_UFloatPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.B10G11R11_UFloatPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A2B10G10R10_UNormPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A2B10G10R10_UIntPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A2B10G10R10_SIntPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A2R10G10B10_UNormPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A2R10G10B10_UIntPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A2R10G10B10_SIntPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A2R10G10B10_XRSRGBPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A2R10G10B10_XRUNormPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R10G10B10_XRSRGBPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R10G10B10_XRUNormPack32:
                    size = 4;
                    break;
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16_SFloat:
                    size = 6;
                    break;
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16A16_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16A16_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16A16_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16A16_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R16G16B16A16_SFloat:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32_SFloat:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A10R10G10B10_XRSRGBPack32:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.A10R10G10B10_XRUNormPack32:
                    size = 8;
                    break;
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32B32_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32B32_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32B32_SFloat:
                    size = 12;
                    break;
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32B32A32_UInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32B32A32_SInt:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R32G32B32A32_SFloat:
                    size = 16;
                    break;

                // Block-compressed formats keep a nominal channel size and set compRatio to 4 × 1
                // / 16 = 0.25. For example, R_BC4 returns 1 and 0.25.
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R_BC4_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R_BC4_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R_EAC_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.R_EAC_SNorm:
                    size = 1;
                    compRatio = 4.0f * 1.0f / 16.0f;
                    break;

                case UnityEngine.Experimental.Rendering.GraphicsFormat.RG_BC5_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RG_BC5_SNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RG_EAC_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RG_EAC_SNorm:
                    size = 2;
                    compRatio = 4.0f * 1.0f / 16.0f;
                    break;

                // PVRTC 2bpp and 4bpp, BC6H and the ETC RGB variants all share size 3 and ratio
                // 0.25, so 3 × 0.25 gives 0.75.
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_BC6H_UFloat:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_BC6H_SFloat:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_PVRTC_2Bpp_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_PVRTC_2Bpp_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_PVRTC_4Bpp_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_PVRTC_4Bpp_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_ETC_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_ETC2_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_ETC2_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_A1_ETC2_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGB_A1_ETC2_UNorm:
                    size = 3;
                    compRatio = 4.0f * 1.0f / 16.0f;
                    break;

                // Every listed DXT, BC7, PVRTC, ETC2 and ASTC block size from 4x4 to 12x12 maps to
                // size 4 with ratio 0.25, so 4 × 0.25 gives 1.
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_DXT1_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_DXT1_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_DXT3_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_DXT3_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_DXT5_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_DXT5_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_BC7_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_BC7_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_PVRTC_2Bpp_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_PVRTC_2Bpp_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_PVRTC_4Bpp_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_PVRTC_4Bpp_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ETC2_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ETC2_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC4X4_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC4X4_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC5X5_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC5X5_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC6X6_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC6X6_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC8X8_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC8X8_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC10X10_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC10X10_UNorm:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC12X12_SRGB:
                case UnityEngine.Experimental.Rendering.GraphicsFormat.RGBA_ASTC12X12_UNorm:
                    size = 4;
                    compRatio = 4.0f * 1.0f / 16.0f;
                    break;
            }
            // Only size is returned; compRatio reaches the caller through the out parameter. It is
            // 1 for uncompressed formats and 0.25 for the compressed groups above.
            return size;
        }
    }
}
