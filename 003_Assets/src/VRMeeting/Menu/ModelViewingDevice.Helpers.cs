using System;
using System.Collections.Generic;
using System.Runtime;
using System.Linq;
using UnityEngine;
using VRMeeting.Common;
using VRMeeting.Events.UI;
using VRMeeting.GameModes;
using VRMeeting.Users;
using VRMeeting.Gizmo3D;
using System.IO;
using Caress;
using TriLibCore.TriLib1_8Utils;
using UnityEngine.UI;
using VRMeeting.Dialog;
using UnityEngine.SceneManagement;
using static VRMeeting.VRMeetingDataManager;
using CommonComponent;

using UnityEngine.Windows;
#if DEF_NBLog
#if NumberBlock
using NuberBlockLog = VRMeeting.NextBlock.Log;
#elif DEF_NBLog2
using NuberBlockLog = VRMeeting.NextBlock.Log2;
#endif
#endif

#if UNITY_ANDROID
using UnityEngine.Android;
#endif

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        private bool IsAbleToClearIfOwnerOffline(bool inPublishByRoomCreator)
        {
            Debug.Log("[ModelViewingDevice][IsAbleToClearIfOwnerOffline][Enter] permanent : " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows.ToString() + ", is personal office : " + VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice.ToString());

            if (VRMeetingViverseForBusinessManager.Instance == null)
            {
                Debug.Log("[ModelViewingDevice][IsAbleToClearIfOwnerOffline][Leave] VRMeetingViverseForBusinessManager is null");
                return false;
            }

            bool tempIsRoomDynamic = VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeDynamic(
                 VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);

            bool tempIsRoomPersistent = VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypePersistent(
                 VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);

            bool tempIsRoomContainer = VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeContainer(
                 VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);

            Debug.Log("[ModelViewingDevice][IsAbleToClearIfOwnerOffline] tempIsRoomPersistent : " + tempIsRoomPersistent.ToString());

            if (tempIsRoomPersistent || tempIsRoomDynamic)
            {
                Debug.Log("[ModelViewingDevice][IsAbleToClearIfOwnerOffline][Leave] It's Persistent or Dynamic, no need to clear it");
                return false;
            }

            // Special rules for personal office and "container space" rooms.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice
                || tempIsRoomContainer)
            {
                if (inPublishByRoomCreator)
                {
                    Debug.Log("[ModelViewingDevice][IsAbleToClearIfOwnerOffline][Leave] It's personal office or dynamic space, and model belongs to room creator, unable to clear it");
                    return false;
                }
            }
            else if(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows)
            {
                if (inPublishByRoomCreator)
                {
                    Debug.Log("[ModelViewingDevice][IsAbleToClearIfOwnerOffline][Leave] Permanent is on and model belongs to room creator, unable to clear it");
                    return false;
                }
            }

            Debug.Log("[ModelViewingDevice][IsAbleToClearIfOwnerOffline][Leave] Able to clear it");
            return true;
        }

        private SharedModel PrepareSharedModel(string owner, VRMeeting.Events.UI.Open3DModelFileEvent theEvent)
        {
            string tempFilename = theEvent.filename;

            if (tempFilename.EndsWith(".ab"))
            {
                RemoveAssetbundlePlatformSuffix(ref tempFilename);
            }


            Debug.Log("[SharedModel][PrepareSharedModel]");

            bool tempIsRoomCreator = SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);

            SharedModel sharedModel = new SharedModel(
                owner,
                tempFilename,
                theEvent.underFolder,
                theEvent.loadingBoardMenu,
                theEvent.blobData,
                theEvent.modelPosition,
                theEvent.lastWriteTimeStamp,
                tempIsRoomCreator,
                true,
                theEvent.s3Key,
                theEvent.fileSize,
                "All");

            sharedModels.Add(sharedModel);

            sharedModel.Open3DLoadingUI(GetLocalPlayerName(), theEvent.modelPosition);

            return sharedModel;
        }

        private List<SharedModel> GetAllSharedModels()
        {
            Debug.Log("[SharedModel][GetAllSharedModels]");

            return this.sharedModels;
        }

        private SharedModel FindSharedModel(long id)
        {
            Debug.Log("[SharedModel][FindSharedModel] id " + id.ToString());

            SharedModel ret = null;

            foreach (SharedModel sharedModel in sharedModels)
            {
                if (id != 0 && id == sharedModel.ID)
                {
                    ret = sharedModel;
                    break;
                }
            }

            return ret;
        }

        private bool isModelWaitForDownload(long id)
        {
            SharedModel sharedModel = FindSharedModel(id);
            
            return sharedModel == null 
                || (sharedModel.CurrentState == SharedModel.State.Saved || 
                    sharedModel.CurrentState == SharedModel.State.WaitForRetryDownload);
        }

        private SharedModel GetSharedModelByState(SharedModel.State targetState)
        {
            foreach (SharedModel sharedModel in sharedModels)
            {
                if (targetState == sharedModel.CurrentState)
                {
                    return sharedModel;
                }
            }

            return null;
        }

        private SharedModel FindAlivedSameSourceModel(SharedModel myself)
        {
            foreach (SharedModel sharedModel in sharedModels)
            {
                if (sharedModel != myself
                    && sharedModel.IsAlivedState
                    && sharedModel.metadata.IsSameFileSource(myself.metadata)
                    )
                {
                    return sharedModel;
                }
            }

            return null;
        }

        private bool isAnyModelExist()
        {
            bool ret = false;

            foreach (SharedModel sharedModel in sharedModels)
            {
                if (SharedModel.State.Using == sharedModel.CurrentState)
                {
                    return true;
                }
            }

            return ret;
        }

        // using shared model owner list
        private string[] GetModelOwners()
        {
            List<string> ret = new List<string>() { };

            foreach (SharedModel sharedModel in sharedModels)
            {
                if (SharedModel.State.Using == sharedModel.CurrentState
                    && !ret.Contains(sharedModel.metadata.modelControlOwner))
                {
                    ret.Add(sharedModel.metadata.modelControlOwner);
                }
            }

            if (ret.Count > 0)
            {
                return ret.ToArray();
            }

            return null;
        }

        // using shared model number
        private int GetUsingModelNumber()
        {
            int ret = 0;

            foreach (SharedModel sharedModel in sharedModels)
            {
                if (SharedModel.State.Using == sharedModel.CurrentState)
                {
                    ret++;
                }
            }

            return ret;
        }

        private int GetUsingModelNumberByOwner(string owner)
        {
            int ret = 0;

            foreach (SharedModel sharedModel in sharedModels)
            {
                if (SharedModel.State.Using == sharedModel.CurrentState
                    && string.Equals(sharedModel.metadata.modelControlOwner, owner))
                {
                    ret++;
                }
            }

            return ret;
        }

        private int GetMyOwnedModelNumber()
        {
            int ret = 0;

            string myUserId = GetLocalPlayerID();

            foreach (SharedModel sharedModel in sharedModels)
            {
                switch (sharedModel.CurrentState)
                {
                    case SharedModel.State.None:
                        {
                            continue;
                        }
                    case SharedModel.State.CancelDownload:
                        {
                            continue;
                        }
                    case SharedModel.State.AbortLoad:
                        {
                            continue;
                        }
                    case SharedModel.State.Closed:
                        {
                            continue;
                        }
                }

                string tempName = (sharedModel.Model == null) ? sharedModel.ID.ToString()
                : sharedModel.Model.name;

                Debug.Log("GetMyOwnedModelNumber Name/ID:" + tempName + " CurrentState:" +  sharedModel.CurrentState.ToString());

                // all model owner of shared model in this room is me
                if (sharedModel.IsMine())
                {
                    ret++;
                }

            }

            return ret;
        }

        #region debug purpose
        // used for debug
        public static void SetDebugLocalPlayerID(string id)
        {
            localPlayerID = id;
        }

        // used for debug
        public static void SetDebugLocalPlayerName(string name)
        {
            localPlayerName = name;
        }
        #endregion
        private static string GetLocalPlayerID()
        {
            return VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        }

        private static string GetLocalPlayerName()
        {
            return VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
        }

        private static Transform GetHMDTransform()
        {
            return CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform;
        }

        private static bool IsOwnerValid(string modelControlOwner)
        {
            if (String.Equals(modelControlOwner, GetLocalPlayerID()))
            {
                return true;
            }

            User tempOwner = VRMeetingDataManager.instance.UsersData.GetOnlineUser(modelControlOwner);
            if (tempOwner != null)
            {
                return true;
            }

            Debug.LogWarning("modelControlOwner: " + modelControlOwner + "is no longer online.");
            return false;
        }

        private static string PathProcess(string p_path)
        {
            return p_path.Replace('\\', '/');
        }

        public static string GetProperFileExtendName()
        {
            #if UNITY_IOS || UNITY_IPHONE
            return "_ios.ab";
            #elif UNITY_MAC
            return "_macos.ab";
            #elif UNITY_ANDROID
            return "_android.ab";
            #elif UNITY_STANDALONE_WIN
            return "_windows.ab";
            #endif

            return "_macos.ab";
        }

        private static string GetProperFileID(string fileID)
        {
            return fileID.Replace(".ab", GetProperFileExtendName());
        }

        public static void RemoveAssetbundlePlatformSuffix(ref string filename) {
            filename = filename.Replace("_windows", "");
            filename = filename.Replace("_android", "");
            filename = filename.Replace("_ios", "");
            filename = filename.Replace("_macos", "");
        }

        private static void GCwithLOH()
        {
            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, false);
        }

        #region UnityEvents

        private void OnLowMemory()
        {
            Debug.Log("[ModelViewingDevice][OnLowMemory][Enter]");

            ModelPooling.ClearAll();

            Debug.Log("[ModelViewingDevice][OnLowMemory][Leave]");
        }

        private bool IsAppLowMemory
        {
            get { return MemoryStatusManager.Instance.IsAppLowMemory; }
        }

        private static void SetupCollider(GameObject obj)
        {
            Collider[] mColliderList = obj.GetComponentsInChildren<Collider>();
            if (mColliderList == null || mColliderList.Length == 0)
            {
                Mesh tempCombinedMesh;
                if (!CreateCombinedMesh(obj, out tempCombinedMesh))
                {
                    Debug.Log("[ModelViewingDevice::SetupCollider] fail to setup collider");
                    return;
                }

                MeshCollider comp = obj.AddComponent<MeshCollider>();
                comp.sharedMesh = tempCombinedMesh;
                comp.convex = true;

                mColliderList = new Collider[] { comp };
            }
        }

        private static bool CreateCombinedMesh(GameObject obj, out Mesh combinedMesh)
        {
            MeshFilter[] mFilterList = obj.GetComponentsInChildren<MeshFilter>();

            // get all mesh filters, combine meshes
            if (mFilterList == null || mFilterList.Length == 0)
            {
                Debug.Log("[ModelViewingDevice::CreateCombinedMesh] fail to combine meshes");
                combinedMesh = null;
                return false;
            }

            CombineInstance[] combine = new CombineInstance[mFilterList.Length];
            for (int i = 0; i < combine.Length; i++)
            {
                combine[i].mesh = mFilterList[i].sharedMesh;
                combine[i].transform = obj.transform.worldToLocalMatrix * mFilterList[i].transform.localToWorldMatrix;
            }

            combinedMesh = new Mesh();
            combinedMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            combinedMesh.CombineMeshes(combine);
            
            return true;
        }
        #endregion

        public static string GenerateObjectId(string objName)
        {
            DateTime cur = DateTime.Now;

            return objName + cur.Millisecond;
        }

        /**
         * Check if out of memory before load model, if out , then dequeue old model.
         * @param filePath Model file url
         * @param multiplier Model file size * multiplier = estimated model memory size
        */

        public void CheckOutOfMemoryBeforeLoadModel(string filePath, float multiplier)
        {
            Debug.Log("[ModelViewingDevice][CheckOutOfMemoryBeforeLoadModel][Enter]");

            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                int estimatedModelMemorySize = (int)(fileInfo.Length * multiplier);

                while (MemoryStatusManager.Instance.IsAlmostOutOfMemory(estimatedModelMemorySize) && ModelPooling.Count() > 0 )
                {
                    ModelPooling.Dequeue();
                }
            }


            Debug.Log("[ModelViewingDevice][CheckOutOfMemoryBeforeLoadModel][Leave]");
            fileInfo = null;
        }

        // set game object to material control, step 2
        private GameObject PrepareModelControl(GameObject model, ModelMetadata metadata, long id)
        {
            Debug.Log("[ModelViewingDevice][PrepareModelControl][Enter]");

            Vector3 initialPos = model.transform.position;

            Bounds bounds;
            float boundRadius;

            GameObject modelControlGameObject;
            ModelControl modelControl;

            if (metadata.modelInitScale == Vector3.one && metadata.isFirstTimeCreated == true)
            {
                // Normalize
                bounds = model.transform.EncapsulateBounds();

                boundRadius = bounds.extents.magnitude;
                float scaleFactor = 1.0f;
                if (boundRadius > Gizmo3DParamsSettings.Instance.modelControlSettings.scaleNormalizeIfLargeThen / 2.0f ||
                    boundRadius < Gizmo3DParamsSettings.Instance.modelControlSettings.scaleNormalizeIfLessThen / 2.0f)
                {
                    scaleFactor = boundRadius == 0 ? 1.0f : 1.0f / boundRadius;
                }

                model.transform.localScale = metadata.modelInitScale * scaleFactor;

                Debug.Log("[ModelViewingDevice][PrepareModelControl] boundRadius: " + boundRadius.ToString() + " scaleFactor: " + scaleFactor.ToString()
                    + " modelInitScale:(" + metadata.modelInitScale.x.ToString() + "," + metadata.modelInitScale.y.ToString() + "," + metadata.modelInitScale.z.ToString() + ")");
            }
            else
            {
                model.transform.localScale = metadata.modelInitScale;

                Debug.Log("[ModelViewingDevice][PrepareModelControl] modelInitScale:(" + metadata.modelInitScale.x.ToString() + "," + metadata.modelInitScale.y.ToString() + "," + metadata.modelInitScale.z.ToString() + ")");
            }



            modelControlGameObject = Instantiate(modelControlHelper.modelControlPrefab);
            modelControlGameObject.name = model.name;

            modelControl = modelControlGameObject.GetComponent<ModelControl>();
            modelControl.modelName = metadata.objectName;
            modelControl.modelControlOwner = metadata.modelControlOwner;
            modelControl.modelCoOwnerData = metadata.modelCoOwnerData;
            modelControl.isPublishedByRoomCreator = metadata.isPublishedByRoomCreator;
            modelControl.fileType = metadata.fileType;
            modelControl.AttachModel(model);
            modelControl.ObjectId = id;
            modelControl.LastWriteTimeStamp = metadata.lastWriteTimeStamp;
            modelControl.IsLocked = metadata.isLocked;
            modelControl.SetAutoRotate(metadata.isAutoRotating);
            modelControl.CreateTimeStamp = metadata.createTimeStamp;// needed when updated
            modelControl.OwnerName = metadata.ownerName;
            modelControl.IsPolygonStreaming = metadata.IsPolygonStreaming;
            modelControl.FileSize = metadata.fileSize;

            modelControlGameObject.transform.position = initialPos;
            modelControl.RecordResetInfo();

            Debug.Log("[ModelViewingDevice][PrepareModelControl][Leave]");

            return modelControlGameObject;
        }

        private static bool IsMobilePlatform()
        {
            return (RuntimePlatform.Android == Application.platform
                || RuntimePlatform.IPhonePlayer == Application.platform);
        }

        private void ShowConfirmDialogBox(string title,
            string msgKey,
            string msgPrefix,
            System.Action confirmedCallback,
            System.Action canceledCallback
            )
        {
            string dialogId = "Model3DConfirmDialogBox_" + msgPrefix + msgKey;

            VRMeetingDialogManager.instance.OpenDialog(dialogId,
                VRMeetingDialogManager.DialogPriority.Warning,
                VRMeetingDialogManager.DialogType.ViverseConfirmCancel,
                title,
                msgKey,
                "STRING_MessageMenu_Btn_OK",
                "STRING_MessageMenu_Btn_Cancel",
                confirmedCallback,
                canceledCallback,
                true,
                true,
                new string[] { msgPrefix });
        }

        private void ShowLoadErrorDialog(SharedModel sharedModel,
            string msgParam,
            System.Action confirmButtonCallback)
        {
            string dialogId = "Model3DConfirmDialogBox_" + sharedModel.metadata.fileName + msgParam;

            VRMeetingDialogManager.instance.OpenDialog(dialogId,
                VRMeetingDialogManager.DialogPriority.Warning,
                VRMeetingDialogManager.DialogType.ViverseConfirm,
                "STRING_MessageMenu_Title_Model_LoadFail",
                "STRING_MessageMenu_Message_Model_LoadFail",
                "STRING_MessageMenu_Btn_OK",
                "STRING_MessageMenu_Btn_Cancel",
                confirmButtonCallback,
                null,
                true,
                true,
                new string[] { sharedModel.metadata.fileName, msgParam });
        }

        internal static void GetAllTexturesOfObject(GameObject obj, List<Texture> textureList)
        {
            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
            {
                if (null != renderer)
                {
                    Texture texture = null;
                    foreach (Material mat in renderer.sharedMaterials)
                    {
                        if (mat == null)
                        {
                            Debug.LogWarning("No shared material in renderer, skip it! renderer:" + renderer.name + " type:" + renderer.GetType().Name);
                            continue;
                        }

                        if (mat.HasProperty("_MainTex"))
                        {
                            texture = mat.GetTexture("_MainTex");
                            if (null != texture && textureList.Contains(texture) == false)
                            {
                                textureList.Add(texture);
                            }
                        }

                        if (mat.HasProperty("_BumpMap"))
                        {
                            texture = mat.GetTexture("_BumpMap");
                            if (null != texture && textureList.Contains(texture) == false)
                            {
                                textureList.Add(texture);
                            }
                        }
                        if (mat.HasProperty("_MetallicGlossMap"))
                        {
                            texture = mat.GetTexture("_MetallicGlossMap");
                            if (null != texture && textureList.Contains(texture) == false)
                            {
                                textureList.Add(texture);
                            }
                        }
                    }
                }
            }
        }

        internal static void DumpTextures(List<Texture> textureList)
        {
            int i = 0;
            foreach (Texture tex in textureList)
            {
                Debug.Log("(" + i.ToString() + ")" + tex.name
                    + " w=" + tex.width.ToString()
                    + " h=" + tex.height.ToString()
                    + " format=" + tex.graphicsFormat.ToString()
                    + " mipmaps=" + tex.mipmapCount.ToString());

                i++;
            }
        }

        internal static int GetTextureSizeInBytes(Texture texture)
        {
            int size = 0;

            int width = texture.width;
            int height = texture.height;

            float bitsPerPixelFraction = 1.0f;
            int bytesPerPixel = GetBytesPerPixel(texture.graphicsFormat, out bitsPerPixelFraction);

            for (int i = 0; i < texture.mipmapCount; i++)
            {
                size += (int)(width * height * bytesPerPixel * bitsPerPixelFraction);

                width /= 2;
                height /= 2;
            }
            return size;
        }
    }
}
