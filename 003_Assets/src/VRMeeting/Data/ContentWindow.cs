/*
 * Serializable request and response models for the client's server calls: content windows, dynamic
 * sessions and reminders, deep links, saved meetings, custom scene configuration, org meetings,
 * public spaces, room lock status and portals. Most types are plain field bags whose field names
 * are the payload keys, so renaming a field changes the key. The real logic sits in two places.
 * UpdatePublishedContentWindowInputData keeps its co-owner list as one comma-separated string, and
 * its helpers read and rewrite that string in place. PublishedContentWindowData maps its
 * contentType text to a FileType value. AltatroSuperAppPortalServerData copies its destination and
 * transform into a new portal model.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VRMeeting.Data
{
    /// <summary>
    /// Describes one published content window: its identity, owner, content type, transform, two
    /// free-form data strings, co-owners and the lock and flat flags. The co-owner helpers below
    /// change coOwnerIds on this instance directly, so a caller must send the object again for the
    /// server to see the change.
    /// </summary>
    [System.Serializable]
    public class UpdatePublishedContentWindowInputData : ClientVersionData
    {
        //system arrtibutes
        public string guid;
        public string belongRoomToken;
        public string ownerId;
        public string ownerName;

        //visual arrtibutes
        public string contentType;

        //transform arrtibutes
        public float posX;
        public float posY;
        public float posZ;

        public float rotEulerX;
        public float rotEulerY;
        public float rotEulerZ;

        public float scaleX;
        public float scaleY;
        public float scaleZ;

        //data
        public string genericData;
        public string extraData;

        /// <summary>
        /// Comma-separated co-owner ids, each followed by a comma when written by AddCoOwnerId, so
        /// adding "a" and then "b" to an empty list gives "a,b,". It can also be null, and every
        /// helper checks for that.
        /// </summary>
        public string coOwnerIds;

        public bool isLocked;
        public bool isFlat;
        public bool isLockTransform;
        public long fileSize;

        /// <summary>
        /// Builds a one-line debug string from position and rotation only; scale is not included.
        /// float.ToString() follows the current culture, so the decimal separator can vary between
        /// machines.
        /// </summary>
        public string PrintTransformInfo()
        {
            return ("x : " + posX.ToString() + ", y : " + posY.ToString() + ", z : " + posZ.ToString()
                + ", rotX : " + rotEulerX.ToString() + ", rotY : " + rotEulerY.ToString() + ", rotZ : " + rotEulerZ.ToString());
        }

        /// <summary>
        /// Splits coOwnerIds on commas and looks for an entry exactly equal to the argument, with
        /// case and whitespace significant. For example "a,b," splits to ["a","b",""], so "b"
        /// returns true and "B" returns false. A null or empty argument returns false before the
        /// split, so the empty piece after the trailing comma is never matched.
        /// </summary>
        public bool HasCoOwnerId(string inCoOwnerId)
        {
            if (string.IsNullOrEmpty(inCoOwnerId))
                return false;

            // A window that has never had a co-owner can carry a null list, and calling Split on
            // it would throw.
            if (coOwnerIds == null)
                return false;
            return System.Array.IndexOf(coOwnerIds.Split(','), inCoOwnerId) >= 0;
        }

        /// <summary>
        /// Removes every entry equal to the argument, including repeated ones, by rebuilding the
        /// string from the entries that remain. Each kept entry is appended with a comma after it.
        /// A null list is left null.
        /// </summary>
        public void RemoveCoOwnerId(string inCoOwnerId)
        {
            if (coOwnerIds == null)
                return;
            string[] coOwnerIdArray = coOwnerIds.Split(',');
            // The string is reset before the rebuild loop, so after this call the list is never
            // null, even when nothing was kept.
            coOwnerIds = "";
            for (int i = 0; i < coOwnerIdArray.Length; i++)
            {
                if (coOwnerIdArray[i] != inCoOwnerId)
                    coOwnerIds += (coOwnerIdArray[i] + ",");
            }
        }

        /// <summary>
        /// Appends the id and a trailing comma unless HasCoOwnerId already finds it, which keeps
        /// ids unique. Starting from null, adding "x" gives "x,", because string concatenation
        /// treats null as empty.
        /// </summary>
        public void AddCoOwnerId(string inCoOwnerId)
        {
            if (HasCoOwnerId(inCoOwnerId))
                return;

            coOwnerIds += (inCoOwnerId + ",");
        }

        /// <summary>
        /// Strips every comma and tests what is left, so null, "" and "," all count as empty, while
        /// "a," does not. A list that has only separators left after removals therefore still
        /// counts as empty.
        /// </summary>
        public bool IsCoOwnerEmpty()
        {
            return string.IsNullOrEmpty(coOwnerIds?.Replace(",", ""));
        }
    }

    /// <summary>
    /// Window record as returned by the server. It adds a numeric id, the last update time, the
    /// room-creator flag, a display group and the file id and URL to the editable fields it
    /// inherits.
    /// </summary>
    [System.Serializable]
    public class PublishedContentWindowData : UpdatePublishedContentWindowInputData
    {
        public long id;
        public long lastUpdateTimeStamp;

        public bool isPublishedByRoomCreator;

        public string displayGroup;

        public string fileId;
        public string fileUrl;

        // Kind of file shown in the window, from its content type.
        [Newtonsoft.Json.JsonIgnore]
        public VRMeeting.Events.UI.FileType fileType
        {
            get
            {
                // The match is exact and case-sensitive, so "PDF" or a null contentType falls to
                // the default and yields Unknown. Because the property carries JsonIgnore, it is
                // derived again on each read and is never written to JSON.
                switch (contentType)
                {
                    case "mov": return VRMeeting.Events.UI.FileType.Movie;
                    case "pdf": return VRMeeting.Events.UI.FileType.Pdf;
                    case "pic": return VRMeeting.Events.UI.FileType.Picture;
                    case "ppt": return VRMeeting.Events.UI.FileType.PowerPoint;
                    case "virtualdesktop": return VRMeeting.Events.UI.FileType.VirtualDesktop;
                    case "webpage": return VRMeeting.Events.UI.FileType.Webpage;
                    case "whiteboard": return VRMeeting.Events.UI.FileType.Whiteboard;
                    default: return VRMeeting.Events.UI.FileType.Unknown;
                }
            }
        }
    }

    /// <summary>
    /// Request carrying a single token, used to fetch content windows.
    /// </summary>
    [System.Serializable]
    public class GetContentWindowsInputData : ClientVersionData 
    {
        public string token;
    }

    /// <summary>
    /// Wrapper for the server's array of windows in a room; the array can be null when the payload
    /// omits it.
    /// </summary>
    [System.Serializable]
    public class ContentWindowsInRoom
    {
        public PublishedContentWindowData[] contentWindows;

        /// <summary>
        /// Scans the array in order and returns true at the first guid that is an exact string
        /// match. A null array returns false instead of throwing.
        /// </summary>
        public bool HasContentWindowWithGuid(string inGuid)
        {
            if(contentWindows != null)
            {
                for (int i = 0; i < contentWindows.Length; i++)
                {
                    if (contentWindows[i].guid == inGuid)
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Looks up one window by the room token it belongs to and its guid.
    /// </summary>
    [System.Serializable]
    public class GetSpecificContentWindowInputData : ClientVersionData 
    {
        public string belongRoomToken;
        public string guid;
    }

    /// <summary>
    /// Changes the owner of the window with this guid.
    /// </summary>
    [System.Serializable]
    public class UpdateContentWindowOwnerIdInputData : ClientVersionData
    {
        public string guid;
        public string ownerId;
    }

    /// <summary>
    /// Record of when a user published a file, keyed by owner, file type, file name and room token.
    /// </summary>
    [System.Serializable]
    public class RecordUserFilePublishTimeInputData
    {
        public string ownerId;
        public string fileType;
        public string fileName;
        public string roomToken;
    }

    /// <summary>
    /// Has no fields of its own; it sends the same four keys as the record request, and only the
    /// type differs.
    /// </summary>
    [System.Serializable]
    public class RemoveUserFilePublishTimeInputData : RecordUserFilePublishTimeInputData
    {
    }

    /// <summary>
    /// guid is an array, so one request sets isPublishedByRoomCreator on several windows of the
    /// same room at once.
    /// </summary>
    [System.Serializable]
    public class ForceUpdateIsPublishByRoomCreatorInputData : ClientVersionData
    {
        public string[] guid;
        public string belongRoomToken;
        public bool isPublishedByRoomCreator;
    }

    /// <summary>
    /// Carries only the new owner name; nothing here names the windows it applies to.
    /// </summary>
    [System.Serializable]
    public class UpdateSelfContentWindowOwnerNameInputData : ClientVersionData
    {
        public string ownerName;
    }

    /// <summary>
    /// File metadata: name, path, parent folder, creation and last-write timestamps, and size.
    /// </summary>
    [System.Serializable]
    public class GenericDataModel
    {
        public string name;
        public string path;
        public string underFolder;
        public long createTimeStamp;
        public long lastWriteTimeStamp;
        public long size;
    }

    /// <summary>
    /// Movie metadata. The duration is a double, and the start time and current time are longs that
    /// default to 0 until set.
    /// </summary>
    [System.Serializable]
    public class GenericMovDataModel
    {
        public string filename;
        public string underFolder;
        public double totalVideoDuration = 0;
        public string hlsFilePath;
        public string mediaServiceURL;
        public string hlsUrl;
        public string assetInfoId;

        public long movieStartTime = 0;
        public long currentTime = 0;
    }

    /// <summary>
    /// Each of these small requests carries a window guid plus the one value it changes, so a
    /// single flag can be updated without sending the whole window.
    /// </summary>
    [System.Serializable]
    public class UpdateContentWindowFlatInputData
    {
        public string guid;
        public bool isFlat;
    }

    [System.Serializable]
    public class UpdateContentWindowLockedInputData
    {
        public string guid;
        public bool isLocked;
    }

    [System.Serializable]
    public class UpdateContentWindowLockTransformInputData
    {
        /// <summary>
        /// The key here is lockTransform, while the window data calls the same flag
        /// isLockTransform, so the two payloads use different names.
        /// </summary>
        public string guid;
        public bool lockTransform;
    }

    [System.Serializable]
    public class UpdateContentWindowDisplayGroupInputData
    {
        public string guid;
        public string displayGroup;
    }

    #region DynamicContent
    /// <summary>
    /// Fields for creating a dynamic session: topic, scene, room codes, time span, recurrence,
    /// reminder lead time, visibility flags and the org and building it belongs to.
    /// </summary>
    [System.Serializable]
    public class AddDynamicSessionInputData
    {
        public string topic;
        public string description;
        public string customScene;
        public string token;
        public string roomId;
        public string hostCode;
        public string partCode;
        public long startTimestamp;
        public long endTimestamp;
        public string recurringType;
        public long recurringLength;
        public string creatorName;
        public long remindBeforeStart;
        public bool needShowSessionCode;
        public bool allowGuestToContainer;

        public string orgId;
        public string orgName;
        
        public string meetingRoomName;
        public string buildingToken;
        public string buildingName;
        
    }

    /// <summary>
    /// Extends the creation fields with the full multi-day start and end, plus flags for
    /// single-day, agenda-origin and multi-version sessions. Unlike its base class, it is not
    /// marked [Serializable].
    /// </summary>
    public class DynamicSessionDataWithMultiDay : AddDynamicSessionInputData
    {
        public long multiDayStartTimestamp;
        public long multiDayEndTimestamp;
        public bool isSingleDay;
        public bool isFromSpaceAgenda; //給延續性會議用的
        public bool isMultiVersion; //是否是舊版
    }

    [System.Serializable]
    public class RemoveDynamicSessionInputModel
    {
        public long id;
    }

    /// <summary>
    /// Edit request addressed by session id. It uses names such as sessionStartTime and
    /// dynamicRoomToken, which differ from the creation request's fields.
    /// </summary>
    [System.Serializable]
    public class UpdateDynamicSessionInputModel
    {
        public long id;
        public string dynamicRoomToken;
        public string dynamicRoomId;
        public string dynamicRoomHostCode;
        public string dynamicRoomPartCode;
        public string customScene;
        public string topic;
        public string description;
        public long sessionStartTime;
        public long sessionEndTime;
        public long remindBeforeStart;
        public bool needShowSessionCode;
        public bool allowGuestToContainer;
    }

    [System.Serializable]
    public class RetrieveDynamicSessionInputModel
    {
        public string token;
        public bool isFilterUserInvited;
    }

    [System.Serializable]
    public class RetrieveDynamicSessionByIdInputModel
    {
        public long id;
    }

    /// <summary>
    /// Inherits token and isFilterUserInvited and adds a start and end timestamp to bound the
    /// query.
    /// </summary>
    [System.Serializable]
    public class RetrieveDynamicSessionTimePreiodInputModel : RetrieveDynamicSessionInputModel
    {
        public long startTimestamp;
        public long endTimestamp;
    }

    /// <summary>
    /// The same time window without the token or filter fields.
    /// </summary>
    [System.Serializable]
    public class RetrieveDynamicSessionTimePreiodWithouTokenInputModel
    {
        public long startTimestamp;
        public long endTimestamp;
    }

    /// <summary>
    /// Registers several accounts to one session in a single call. The flag marks a registration
    /// made while the session is being created.
    /// </summary>
    [System.Serializable]
    public class RegisterUserValidationToDynamicSessionInputModel
    {
        public long sessionId;
        public string[] accountIds;
        public string creatorName;
        public long remindBeforeStart;
        public bool isRegWhenCreateSession; // 是否是在創建session的時候直接註冊
    }

    /// <summary>
    /// The reverse of the registration request, with a flag for whether removal should send a
    /// notice.
    /// </summary>
    [System.Serializable]
    public class UnRegisterUserValidationToDynamicSessionInputModel
    {
        public long sessionId;
        public string[] accountIds;
        public bool needInformCs; // 刪除registeration時是否需要通知
    }

    [System.Serializable]
    public class RetrieveValidateUserOfDynamicSessionInputModel
    {
        public long sessionId;
    }

    [System.Serializable]
    public class RetrieveUserValidationStatusInputModel
    {
        public long sessionId;
    }

    [System.Serializable]
    public class ValidateSessionIdAndCodeInputModel
    {
        /// <summary>
        /// Here the session id is a string, while the other session requests use long ids.
        /// </summary>
        public string sessionId;
        public string sessionCode;
    }

    [System.Serializable]
    public class CheckUserValidationOfCurrentDynamicSessionInputModel
    {
        public string token;
    }

    [System.Serializable]
    public class RetrieveValidateUserOfDynamicSessionResponseValidAccountData
    {
        public long id;
        public long sessionId;
        public string accountId;
    }

    /// <summary>
    /// The list starts out empty, so a freshly built instance can be iterated without a null check.
    /// </summary>
    [System.Serializable]
    public class RetrieveValidateUserOfDynamicSessionResponseModel
    {
        public List<RetrieveValidateUserOfDynamicSessionResponseValidAccountData> validAccounts = new List<RetrieveValidateUserOfDynamicSessionResponseValidAccountData>();
    }
    #endregion

    #region OrgHallDeepLink
    /// <summary>
    /// One deep-link entry stored for a room: intent package, activity and extras, a URI, a display
    /// name and an image stored under an S3 key.
    /// </summary>
    [System.Serializable]
    public class OrgMeetingDeepLinkData
    {
        public long id;
        public string roomToken;
        public string deepLinkTag;
        public string intentPackage;
        public string intentActivity;
        public string intentExtraKey;
        public string intentExtraMsg;
        public string uri;
        public string displayName;
        public string imgS3Key;
    }

    /// <summary>
    /// Wrapper so the array of deep links is read from a named key.
    /// </summary>
    [System.Serializable]
    public class OrgMeetingDeepLinkDatas 
    {
        public OrgMeetingDeepLinkData[] deepLinks;
    }

    [System.Serializable]
    public class RetrieveDeepLinkInputData
    {
        public string roomToken;
    }

    /// <summary>
    /// Resolves the deep link's image S3 key into a URL.
    /// </summary>
    [System.Serializable]
    public class RetrieveDeepLinkImageUrlByS3KeyInputData
    {
        public string s3Key;
    }

    #endregion

    #region SavedMeeting
    /// <summary>
    /// The saved-meeting requests identify a room by token for create and list, and a saved entry
    /// by numeric id for delete and load.
    /// </summary>
    [System.Serializable]
    public class CreateSavedMeetingRoomContentsInputData : ClientVersionData
    {
        public string roomToken;
        public string name;
    }

    [System.Serializable]
    public class DeleteSavedMeetingRoomContentInputData : ClientVersionData
    {
        public long id;
    }

    [System.Serializable]
    public class LoadSavedMeetingRoomContentInputData : ClientVersionData
    {
        public long id;
    }

    [System.Serializable]
    public class RetrieveSavedMeetingRoomContentListInputData : ClientVersionData
    {
        public string roomToken;
    }
    #endregion

    #region UserSelectedOrgMeetingAndContainer
    /// <summary>
    /// Stores the user's chosen org and container; the response adds the row id and the account id.
    /// </summary>
    [System.Serializable]
    public class SetUserSelectedOrgAndContainerInputData
    {
        public string orgId;
        public string containerToken;
    }

    [System.Serializable]
    public class UserSelectedOrgAndContainerData
    {
        public long id;
        public string accountId;
        public string orgId;
        public string containerToken;
    }
    #endregion

    #region RetrieveCustomScene
    [System.Serializable]
    public class RetrieveCustomSceneInputData
    {
        public long id;
    }

    /// <summary>
    /// Custom scene record. It holds a URL, an asset bundle S3 key and a CRC string for each of PC,
    /// Android, iOS and Mac, plus configJson, cover image, package and Unity scene locations.
    /// </summary>
    [System.Serializable]
    public class CustomSceneModel
    {
        public long id;
        public string creatorId;
        public string uniqueId;
        public string urlPc;
        public string urlAndroid;
        public string urlIos;
        public string urlMac;
        public string abS3KeyPc;
        public string abS3KeyAndroid;
        public string abS3KeyIos;
        public string abS3KeyMac;
        public string configJson;
        public long createTime;
        public long updateTime;
        public string description;
        public string coverImgUrl;
        public string coverImgS3Key;
        public string assetBundlePcCrc;
        public string assetBundleAndroidCrc;
        public string assetBundleIosCrc;
        public string assetBundleMacCrc;
        public string name;
        public string orgId;
        public string packageUrl;
        public string packageS3Key;
        public string unitySceneUrl;
        public string unitySceneS3Key;
    }

    [System.Serializable]
    public class RetrieveUrlByS3KeyInputData
    {
        public string s3Key;
    }

    /// <summary>
    /// Key and Url are capitalized, so these payload keys differ in case from the rest of the
    /// models.
    /// </summary>
    [System.Serializable]
    public class S3KeyAndUrlData
    {
        public string Key;
        public string Url;
    }

    /// <summary>
    /// Batch result pairing S3 keys with URLs, along with a message and a status code.
    /// </summary>
    [System.Serializable]
    public class UrlsData
    {
        public S3KeyAndUrlData[] Urls;
        public string Message;
        public int StatusCode;
    }

    /// <summary>
    /// Scene configuration split into scene geometry, interactive logic and a separate list of
    /// asset bundle info for each platform.
    /// </summary>
    [System.Serializable]
    public class CustomSceneConfigData
    {
        public CustomSceneAndAbData customSceneData;
        public CustomSceneConfigAssetBundleInfoData[] assetBundleInfoForPc;
        public CustomSceneConfigAssetBundleInfoData[] assetBundleInfoForAndroid;
        public CustomSceneConfigAssetBundleInfoData[] assetBundleInfoForIos;
        public CustomSceneConfigAssetBundleInfoData[] assetBundleInfoForMac;

    }

    [System.Serializable]
    public class CustomSceneAndAbData
    {
        public CustomSceneConfigDataScene scene;
        public CustomSceneConfigDataLogic logic;
    }

    [System.Serializable]
    public class CustomSceneConfigDataScene
    {
        public long id;                          // mysql的id
        public string name;                      // 場景名稱
        public string description;               // 場景描述
        /// <summary>
        /// Teleport and non-teleport areas use the same type: a transform name and an isValid flag.
        /// </summary>
        public CustomSceneConfigTeleportAreaData[] teleportAreas;
        public CustomSceneConfigTeleportAreaData[] nonTeleportAreas;
        public CustomSceneConfigPolygonStreamingModelData[] polygonStreamingModels;
    }

    [System.Serializable]
    public class CustomSceneConfigTeleportAreaData
    {
        public string transformName;
        public bool isValid;
    }

    /// <summary>
    /// Links a named transform to polygon streaming settings, given as a source model plus
    /// controller limits.
    /// </summary>
    [System.Serializable]
    public class CustomSceneConfigPolygonStreamingModelData
    {
        public string transformName;
        public int index;
        public CustomSceneStreamingModelData streamingModel;
        public CustomSceneStreamControllerData streamController;
    }

    [System.Serializable]
    public class CustomSceneStreamingModelData
    {
        public string sourceUrl;
        public Sos.NormalsMode normals;
        public bool lightProbeUsage;
        public int qualityPriority;
    }

    /// <summary>
    /// Streaming controller limits: triangle budget, distance factors, close-up range, maximum
    /// download size in MB, maximum quality, occlusion culling, time slicing and rays per frame.
    /// </summary>
    [System.Serializable]
    public class CustomSceneStreamControllerData
    {
        public int triangleBudget;
        public float distanceFactor;
        public float closeUpDistance;
        public float closeUpDistanceFactor;
        public string distanceTo;
        public float maxDownloadSizeInMB;
        public float maximumQuality;
        public bool occlusionCulling;
        public int timeSlicing;
        public int raysPerFrame;
    }

    /// <summary>
    /// Every interactive feature is an array of entries that point to scene objects by transform
    /// name and index. roomSoundSetting is the one single object.
    /// </summary>
    [System.Serializable]
    public class CustomSceneConfigDataLogic
    {
        public CustomSceneConfigSpawnLocationData[] spawnLocations;
        public CustomSceneConfigBigScreenData[] bigScreens;
        public CustomSceneConfigSeatData[] seats;
        public CustomSceneConfigPortalData[] openPortalBtns;
        public CustomSceneTransferData[] transferBtns;
        public CustomSceneDirectLinkData[] directLinkBtns;
        public CustomSceneAvatarChairStyleData[] chairStyles;
        public CustomSceneRoomSoundSettingData roomSoundSetting;
        public CustomSceneBulletinData[] bulletins;
        public CustomSceneDecoWallData[] decoWalls;
        public CustomSceneInteractBtnData[] interactBtns;
        public CustomSceneTimeLineEventData[] timeLineEvents;
        public CustomSceneAreaTriggerData[] areaTriggers;
    }

    /// <summary>
    /// Spawn point: a transform name and index, with a radius around it.
    /// </summary>
    [System.Serializable]
    public class CustomSceneConfigSpawnLocationData
    {
        public string transformName;
        public int index;
        public float radius;
    }

    [System.Serializable]
    public class CustomSceneConfigBigScreenData
    {
        public string transformName;
        public int index;
    }

    [System.Serializable]
    public class CustomSceneConfigSeatData
    {
        public string transformName;             // 自己場景中的transform名子
        public int index;                        // 座位的index
        public float radius;                     // 同上
        public string chairTransformName;
    }

    /// <summary>
    /// Button that opens a portal to another room. The portal position and rotation are given as
    /// separate floats, and the normal, hover and pressed button states have both a closed and an
    /// opened set of transform names.
    /// </summary>
    [System.Serializable]
    public class CustomSceneConfigPortalData
    {
        public string transformName;             // 座標的transform
        public int index;
        public string roomId;                    // 要前往的roomId
        public string password;                  // 要前往room的密碼
        public float portalPositionX;            // Portal要被spawn出來的位置
        public float portalPositionY;
        public float portalPositionZ;
        public float portalRotationX;            // 同上
        public float portalRotationY;
        public float portalRotationZ;
        public string normalBtnTransName;
        public string hoverBtnTransName;
        public string pressedBtnTransName;
        public string openedNormalBtnTransName;
        public string openedHoverBtnTransName;
        public string openedPressedBtnTransName;
        public string tag;
        public string[] posterRendererTransNames;
        public string[] posterTitleTransNames;
    }
    /// <summary>
    /// Button that moves the user within this scene, to the named destination transform and the
    /// given position and rotation.
    /// </summary>
    [System.Serializable]
    public class CustomSceneTransferData
    {
        public string transformName;             // 座標的transform
        public int index;
        public string destName;                  // 本場景要傳送點的transform名子
        public float destPositionX;
        public float destPositionY;
        public float destPositionZ;
        public float destRotationX;
        public float destRotationY;
        public float destRotationZ;
        public string normalBtnTransName;
        public string hoverBtnTransName;
        public string pressedBtnTransName;

    }

    /// <summary>
    /// Button that opens an outside target through a package, an activity and a URI.
    /// </summary>
    [System.Serializable]
    public class CustomSceneDirectLinkData
    {
        public string transformName;            // 座標的transform
        public int index;
        public string intentPackage;            // 要跳去的package
        public string intentActivity;           // 要跳去的Activity
        public string Uri;					    // 要開的方式
        public string normalBtnTransName;
        public string hoverBtnTransName;
        public string pressedBtnTransName;
        public string Tag;
    }

    /// <summary>
    /// Button whose click runs the listed reactions. It can be hidden by default and can be marked
    /// as shared with other players.
    /// </summary>
    [System.Serializable]
    public class CustomSceneInteractBtnData
    {
        public string transformName;            // 按鈕的transform名子
        public int index;
        public string normalBtnTransName;
        public string hoverBtnTransName;
        public string pressedBtnTransName;
        public bool isHideDefault;
        public bool isInteractedMultiPlayer;
        public CustomSceneInteractBtnClickReaction[] interactBtnClickReactions;
    }

    /// <summary>
    /// One reaction. clickReactionType is free text, parameters come both as one string and as an
    /// array, and the local position, rotation and scale are Vector3 values.
    /// </summary>
    [System.Serializable]
    public class CustomSceneInteractBtnClickReaction
    {
        public string clickReactionType;
        public string parameters;
        public string[] parameterArray;
        public Vector3 localPosition;
        public Vector3 localRotation;
        public Vector3 localScale;
    }

    [System.Serializable]
    public class CustomSceneTimeLineEventData
    {
        public string transformName;            // 觸發事件的transform名子
        public int index;
        public bool isAutoStart;               // 是否自動啟動
        public bool isLoop;                    // 是否循環啟動
        public bool isInteractedMultiPlayer;   // 是否多人互動
        public TimeLineEventReactionModel[] timeLineEventReactions;
    }

    /// <summary>
    /// Timeline reaction: the same shape as a click reaction, plus startTime for when it fires in
    /// the timeline.
    /// </summary>
    [System.Serializable]
    public class TimeLineEventReactionModel
    {
        public string reactionType;
        public string parameters;
        public string[] parameterArray;
        public Vector3 localPosition;
        public Vector3 localRotation;
        public Vector3 localScale;
        public float startTime;
    }

    /// <summary>
    /// Trigger area centered on a position. It has both a trigger radius and a separate reset
    /// radius, and it runs its reactions on entry.
    /// </summary>
    [System.Serializable]
    public class CustomSceneAreaTriggerData
    {
        public string transformName;            // 觸發事件的transform名子
        public int index;
        public float radius;
        public float resetRadius;
        public bool isInteractedMultiPlayer;
        public Vector3 position;               
        public CustomSceneInteractBtnClickReaction[] triggerReactions;
    }

    /// <summary>
    /// Chair style chosen for each region, given as a region id and chair id pair.
    /// </summary>
    [System.Serializable]
    public class CustomSceneAvatarChairStyleData
    {
        public string regionId;
        public string chairId;
    }

    [System.Serializable]
    public class RegionTransNamePair
    {
        public string regionId;
        public string voiceAudioSourceSettingTransName;
    }

    ///<summary>
    ///負責一個場內 region id的設定, 舞台與空間區域化音訊設定.
    ///</summary>
    [System.Serializable]
    public class CustomSceneRoomSoundSettingData
    {
        /// <summary>
        /// The region definitions are arrays of strings. Region-specific voice settings are given
        /// as region-to-transform pairs, and regions without one fall back to the default transform
        /// name.
        /// </summary>
        public string[] castScreenRegionDefinitions;
        public string[] spatialVoiceRegionDefinitions;
        public RegionTransNamePair[] spatialVoiceRegionSettings;
        public string defaultVoiceAudioSourceSettingTransName;

    }

    [System.Serializable]
    public class CustomSceneBulletinData
    {
        public string transformName;            // 按鈕的transform名子
        public int index;
        public string uiTag;
    }

    [System.Serializable]
    public class CustomSceneDecoWallData
    {
        public string transformName;            // 按鈕的transform名子
        public int index;
        public string uiTag;
    }

    /// <summary>
    /// Bundle info. Size is a string, not a number, and one bundle can list several scene names.
    /// </summary>
    [System.Serializable]
    public class CustomSceneConfigAssetBundleInfoData
    {
        public string AssetBundleName;
        public string Hash;
        public string Crc;
        public string Size;
        public string[] SceneName;
    }
    #endregion

    #region RetrieveAllOrgMeetings
    [System.Serializable]
    public class RetrieveAllOrgMeetingsInputData
    {
        public string orgId;
    }

    /// <summary>
    /// Plural form of the query, taking several org ids in one request.
    /// </summary>
    [System.Serializable]
    public class RetrieveMultipleOrgMeetingsInputData
    {
        public string[] orgIds;
    }
    #endregion

    #region RetrieveOrgMeetingsByOrgType
    [System.Serializable]
    public class RetrieveOrgMeetingsByOrgTypeInputData
    {
        public string orgId;
        public string orgMeetingType; //Follow VRMeeting.Context.OrgMeetingRoomType
    }

    /// <summary>
    /// Adds a container filter to the org and type query.
    /// </summary>
    [System.Serializable]
    public class RetrieveOrgMeetingsByOrgTypeAndBelongInputData
    {
        public string orgId;
        public string orgMeetingType; //Follow VRMeeting.Context.OrgMeetingRoomType
        public string belongToContainer;
    }
    #endregion

    #region RetrieveOrgMeetingType
    [System.Serializable]
    public class RetrieveOrgMeetingTypeInputData
    {
        public string roomToken;
        public string orgId;
    }

    /// <summary>
    /// Org meeting row: room token, meeting type, room id, host and participant codes, UGC scene
    /// id, name, custom scene, container, region and version info.
    /// </summary>
    [System.Serializable]
    public class OrgMeetingAndTypeModel
    {
        public long id;
        public string roomToken;

        public string orgId;
        public string orgMeetingType; //Follow VRMeeting.Context.OrgMeetingRoomType

        public string roomId;
        public string hostCode;
        public string partCode;
        public long ugcSceneId;
        public string name;
        public string customScene;

        public string belongToContainer;
        public string regionName;

        public string versionInfo;

    }

    [System.Serializable]
    public class OrgMeetingAndTypeModels
    {
        public OrgMeetingAndTypeModel[] meetings;

    }


    [System.Serializable]
    public class RetrieveUserValidationInOrgMeetingInputData
    {
        public string roomToken;
    }

    [System.Serializable]
    public class RetrieveOrgMeetingTypeByRoomTokenInputData
    {
        public string roomToken;
    }
    [System.Serializable]
    public class RetrieveOrgMeetingTypeByRoomIdInputData
    {
        public string roomId;
    }

    /// <summary>
    /// Maps a portal button tag to a custom scene and a meeting room type; the plural type wraps
    /// the mapping array.
    /// </summary>
    [System.Serializable]
    public class OpenPortalBtnTagVsCustomSceneData
    {
        public long id;

        public string btnTag;

        public string customScene;

        public string orgMeetingRoomType;

    }

    [System.Serializable]
    public class OpenPortalBtnTagVsCustomSceneDatas
    {
        public OpenPortalBtnTagVsCustomSceneData[] btnTagMap;

    }
    #endregion

    #region DynamicSessionReminder
    [System.Serializable]
    public class RemoveMyReminderRequestInputData
    {
        public long reminderId;
    }

    [System.Serializable]
    public class DynamicSessionRemindersData
    {
        public DynamicSessionReminderData[] reminders;
    }

    /// <summary>
    /// A reminder sent to one receiver for one session. It copies the session times and the
    /// session's update time.
    /// </summary>
    [System.Serializable]
    public class DynamicSessionReminderData
    {
        public long id;
        public string creatorAccountId;
        public string creatorName;
        public string recieverAccountId;
        public long sessionId;
        public long sessionStartTime;
        public long sessionEndTime;
        public long remindBeforeStart;
        public long sessionUpdateTime; // updated時間，是session更新的時間，不是dynamicSessionRemiderReminder本身的時間
    }
    
    /// <summary>
    /// Local status only, not marked [Serializable]. Both flags start false, so a new entry counts
    /// as never shown until it is set.
    /// </summary>
    public class DynamicSessionReminderShownStatusData // 用來讓動態會議按鈕判斷是否提醒過
    {
        public long id;
        public bool hasShownBefore = false; // 是否顯示過beforestart
        public bool hasShownStart = false; // 是否顯示過start
    }
    #endregion

    #region PublicSpace
    
    /// <summary>
    /// Base for requests that carry only a room token. The empty subclasses send the same single
    /// key, and each type stands for a different call.
    /// </summary>
    [System.Serializable]
    public class PublicSpaceRoomTokenData
    {
        public string roomToken;
    }

    /// <summary>
    /// Queries public spaces that fall within a start and end time.
    /// </summary>
    [System.Serializable]
    public class RetrievePublicSpaceByTimeInputData
    {
        public long startTime;
        public long endTime;
    }

    [System.Serializable]
    public class RetrievePublicSpaceByTokenInputData : PublicSpaceRoomTokenData
    {
        
    }

    [System.Serializable]
    public class RetrievePublicSpaceByOrgInputData
    {
        public string orgId;
    }

    [System.Serializable]
    public class RetrievePublicSpaceVisitedInputData : PublicSpaceRoomTokenData
    {
        
    }

    [System.Serializable]
    public class AddUserLikedPublicSpaceInputData : PublicSpaceRoomTokenData
    {
        
    }

    [System.Serializable]
    public class RemoveUserLikedPublicSpaceInputData : PublicSpaceRoomTokenData
    {
        
    }

    [System.Serializable]
    public class AddUserVisitedPublicSpaceInputData : PublicSpaceRoomTokenData
    {
        
    }
    #endregion

    #region MeetingRoomLockStatus

    /// <summary>
    /// Lock status is sent as free text; the existing note lists its values.
    /// </summary>
    [System.Serializable]
    public class SetMeetingRoomLockStatusInputData
    {
        public string roomToken;
        public string lockStatus; // key,time,blocked
    }

    [System.Serializable]
    public class RemoveMeetingRoomLockStatusInputData
    {
        public string roomToken;
    }

    [System.Serializable]
    public class RetrieveMeetingRoomLockStatusInputData
    {
        public string roomToken;
    }
    #endregion

    #region AltatroSuperAppPortal

    /// <summary>
    /// Portal record as stored on the server: owner, room, transform, destination room and URI, the
    /// UI that opened it, and timestamps.
    /// </summary>
    [System.Serializable]
    public class AltatroSuperAppPortalServerData
    {
        public long id;
        public string guid;
        public string belongRoomToken;
        public string ownerId;
        public string ownerName;

        public float posX;
        public float posY;
        public float posZ;

        public float rotEulerX;
        public float rotEulerY;
        public float rotEulerZ;

        public string toGoRoomId;
        public string toGoRoomToken;
        public string toGoRoomPassword;
        public string toGoUri;
        public string openedByUi;

        public bool isPublishedByRoomCreator;

        public long createdTime;
        public long updateTime;

        /// <summary>
        /// Builds a new portal model from the destination and transform. LanuncherScene is always
        /// set to an empty string. The id, guid, owner, creator flag and timestamps are not copied
        /// across.
        /// </summary>
        public Altatro.Portal.AltatroSuperAppPortalModel ConvertToPortalModel() 
        {
            Altatro.Portal.AltatroSuperAppPortalModel m = new Altatro.Portal.AltatroSuperAppPortalModel();

            m.RoomId = toGoRoomId;
            m.RoomToken = toGoRoomToken;
            m.Password = toGoRoomPassword;
            m.LanuncherScene = "";
            m.OpenOnPosition = new UnityEngine.Vector3(posX, posY, posZ);
            m.OpenOnRotation = new UnityEngine.Vector3(rotEulerX, rotEulerY, rotEulerZ);
            m.Uri = toGoUri;
            m.OpenByUi = openedByUi;

            return m;
        }
    }

    /// <summary>
    /// Input for creating a portal. It has the transform and destination fields but no guid, owner
    /// or toGoUri.
    /// </summary>
    [System.Serializable]
    public class CommonAltatroSuperAppPortalInputData
    {
        //transform arrtibutes
        public float posX;
        public float posY;
        public float posZ;

        public float rotEulerX;
        public float rotEulerY;
        public float rotEulerZ;

        public string toGoRoomId;
        public string toGoRoomToken;
        public string toGoRoomPassword;
        public string openedByUi;

    }
    #endregion
}
