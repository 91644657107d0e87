using System;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// The state of one shared 3D model as it is kept on the server (the json in the model's data field).
    /// </summary>
    [Serializable]
    public class VRMeeting3DModelState
    {
        [SerializeField] private string ownerId = string.Empty;
        [SerializeField] private string fileName = string.Empty;
        [SerializeField] private string assetBundleFileFolder = string.Empty;
        [SerializeField] private string objectIdInBundle = string.Empty;
        [SerializeField] private bool isOriginalModel;
        [SerializeField] private FileOpUiEvents.FileBlobInfoData assetBundleBlobInfo;
        [SerializeField] private bool isTransformChanged;
        [SerializeField] private Vector3 position = Vector3.zero;
        [SerializeField] private Quaternion rotation = Quaternion.identity;
        [SerializeField] private Vector3 scale = Vector3.one;
        [SerializeField] private long lastWriteTimeStamp;
        [SerializeField] private bool isLocked;
        [SerializeField] private bool isAutoRotating;
        [SerializeField] private long createTimeStamp;
        [SerializeField] private string ownerName = string.Empty;
        [SerializeField] private string s3Key = string.Empty;
        [SerializeField] private long fileSize;

        /// <summary>
        /// Leaves every field at its initializer value: empty strings, zero position, identity
        /// rotation, unit scale and zero timestamps.
        /// </summary>
        public VRMeeting3DModelState()
        {
        }

        /// <summary>
        /// Starts with no transform change, identity rotation and unit scale. The chained
        /// constructor has no S3 key parameter, so the key is set after it returns.
        /// </summary>
        public VRMeeting3DModelState(string inOwnerId, string inFileName, string inAssetBundleFileFolder, string inObjectIdInBundle,
            bool inIsOriginalModel, FileOpUiEvents.FileBlobInfoData inBlobInfo, Vector3 inPosition, long inLastWriteTimeStamp,
            bool inIsLocked, bool inIsAutoRotating, long inCreateTimeStamp, string inOwnerName, string inS3Key, long inFileSize)
            : this(inOwnerId, inFileName, inAssetBundleFileFolder, inObjectIdInBundle, inIsOriginalModel, false, inPosition,
                  Quaternion.identity, Vector3.one, inBlobInfo, inLastWriteTimeStamp, inIsLocked, inIsAutoRotating, inCreateTimeStamp,
                  inOwnerName, inFileSize)
        {
            this.s3Key = inS3Key;
        }

        public VRMeeting3DModelState(string inOwnerId, string inFileName, string inAssetBundleFileFolder, string inObjectIdInBundle,
            bool inIsOriginalModel, bool inIsTransformChanged, Vector3 inPosition, Quaternion inRotation, Vector3 inScale,
            FileOpUiEvents.FileBlobInfoData inBlobInfo, long inLastWriteTimeStamp, bool inIsLocked, bool inIsAutoRotating,
            long inCreateTimeStamp, string inOwnerName, long inFileSize)
        {
            this.ownerId = inOwnerId;
            this.fileName = inFileName;
            this.assetBundleFileFolder = inAssetBundleFileFolder;
            this.objectIdInBundle = inObjectIdInBundle;
            this.isOriginalModel = inIsOriginalModel;
            this.isTransformChanged = inIsTransformChanged;
            this.position = inPosition;
            this.rotation = inRotation;
            this.scale = inScale;
            this.assetBundleBlobInfo = inBlobInfo;
            this.lastWriteTimeStamp = inLastWriteTimeStamp;
            this.isLocked = inIsLocked;
            this.isAutoRotating = inIsAutoRotating;
            this.createTimeStamp = inCreateTimeStamp;
            this.ownerName = inOwnerName;
            this.fileSize = inFileSize;
        }

        public string OwnerId { get { return ownerId; } set { ownerId = value; } }
        public string FileName { get { return fileName; } }
        public string AssetBundleFileFolder { get { return assetBundleFileFolder; } }
        public string ObjectIdInBundle { get { return objectIdInBundle; } }
        public bool IsOriginalModel { get { return isOriginalModel; } }
        public FileOpUiEvents.FileBlobInfoData AssetBundleBlobInfo { get { return assetBundleBlobInfo; } }
        public bool IsTransformChanged { get { return isTransformChanged; } set { isTransformChanged = value; } }
        public Vector3 Position { get { return position; } set { position = value; } }
        public Quaternion Rotation { get { return rotation; } set { rotation = value; } }
        public Vector3 Scale { get { return scale; } set { scale = value; } }
        public long LastWriteTimeStamp { get { return lastWriteTimeStamp; } set { lastWriteTimeStamp = value; } }
        public bool IsLocked { get { return isLocked; } set { isLocked = value; } }
        public bool IsAutoRotating { get { return isAutoRotating; } set { isAutoRotating = value; } }
        public long CreateTimeStamp { get { return createTimeStamp; } }
        public string OwnerName { get { return ownerName; } set { ownerName = value; } }
        public string S3Key { get { return s3Key; } }
        public long FileSize { get { return fileSize; } }

        /// <summary>
        /// Includes every serialized field, not only the ones ToString prints.
        /// </summary>
        public string ToJsonString()
        {
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// A null or empty input is logged and leaves the state unchanged. Otherwise
        /// FromJsonOverwrite replaces only the fields present in the json, and any missing field
        /// keeps its current value.
        /// </summary>
        public void FromJson(string inJson)
        {
            if (string.IsNullOrEmpty(inJson))
            {
                Debug.LogError("[VRMeeting3DModelState][FromJson] empty data");
                return;
            }
            // Overwrites this instance in place, so references already held to it see the new
            // values.
            JsonUtility.FromJsonOverwrite(inJson, this);
        }

        public override string ToString()
        {
            return String.Format("ownerId: {0}, fileName: {1}, folder: {2}, object: {3}, position: {4}, lastWriteTimeStamp: {5}",
                ownerId, fileName, assetBundleFileFolder, objectIdInBundle, position, lastWriteTimeStamp);
        }
    }
}
