/*
 * Declares the payload classes for events exchanged between meeting participants. Each class
 * derives from VRMeetingMultiplayerBaseEvent and passes the sender's player id to that base
 * constructor. Each constructor only copies its arguments, or the matching fields of a message
 * object, into public fields, so an event is filled once and then read by whatever handles it. The
 * classes share no state and never call one another, and the only logic beyond plain assignment is
 * the element-by-element array copy in the picture-file event. Most fields are readonly, but eight
 * classes expose mutable public fields that a receiver could change after construction.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Annotation.NetworkView;
using VRMeeting.AvatarCollider;
using VRMeeting.Emoji;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.Notes;
using VRMeeting.PrivateTalk;
using VRMeeting.ScreenCapture.NetworkView;
using VRMeeting.Session;
using VRMeeting.Users;

namespace VRMeeting.Events.Multiplayer
{
    /// <summary>
    /// Only this class in the file carries [Serializable]. The attribute is not inherited, so
    /// subclasses of this event and the other events here do not get it through this declaration.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerChangeThemeMusicEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// Unlike most events in this file, these two fields are public and mutable rather than
        /// readonly, so any holder of the event can overwrite them after it is built.
        /// </summary>
        public int themeIndex;
        /// <summary>
        /// Stored exactly as passed; the constructor applies no range check, so any float, negative
        /// included, is carried unchanged.
        /// </summary>
        public float normalTime;
        public VRMeetingMultiplayerChangeThemeMusicEvent(string senderPlayerId, int themeIndex, float normalTime) : base(senderPlayerId)
        {
            this.themeIndex = themeIndex;
            this.normalTime = normalTime;
        }        
    }
    /// <summary>
    /// Both fields are mutable. Vector3 is a struct, so the constructor stores its own copy of the
    /// speed, and later changes to the caller's vector do not reach the event.
    /// </summary>
    public class VRMeetingMultiplayerCheckHighFiveSpeedEvent : VRMeetingMultiplayerBaseEvent
    {
        public Vector3 initiatorAvgHandSpeed;
        public bool otherHandSide;
        public VRMeetingMultiplayerCheckHighFiveSpeedEvent(string senderPlayerId, Vector3 initiatorAvgHandSpeed, bool otherHandSide) : base(senderPlayerId)
        {
            this.initiatorAvgHandSpeed = initiatorAvgHandSpeed;
            this.otherHandSide = otherHandSide;
        }
    }
    /// <summary>
    /// The constructor does not relate clearAll to id, so a sender may pass any id together with
    /// clearAll set to true. How the pair is read is left to the handler.
    /// </summary>
    public class VRMeetingMultiplayerClose3DModelEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool clearAll;
        public readonly long id;

        public VRMeetingMultiplayerClose3DModelEvent(string senderPlayerId, bool clearAll, long id) : base(senderPlayerId)
        {
            this.clearAll = clearAll;
            this.id = id;
        }        
    }
    
    public class VRMeetingMultiplayerCloseMovEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly int screenIdx;

        /// <summary>
        /// screenIdx defaults to 0. A call with only the sender and the file id therefore targets
        /// screen index 0.
        /// </summary>
        public VRMeetingMultiplayerCloseMovEvent(string senderPlayerId, string fileId,int screenIdx = 0) : base(senderPlayerId)
        {
            this.fileId = fileId;
            this.screenIdx = screenIdx;
        }
    }
    
    public class VRMeetingMultiplayerClosePicEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly int screenIndex;

        /// <summary>
        /// This has the same shape as the movie close event, but the field is named screenIndex
        /// instead of screenIdx. Leaving it out also gives 0.
        /// </summary>
        public VRMeetingMultiplayerClosePicEvent(string senderPlayerId, string fileId, int screenIndex = 0) : base(senderPlayerId)
        {
            this.fileId = fileId;
            this.screenIndex = screenIndex;
        }        
    }
    
    public class VRMeetingMultiplayerClosePptEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly int screenIndex;
        public readonly string fileId;

        /// <summary>
        /// Here the screen index comes before the file id and has no default, unlike the movie and
        /// picture close events. Because the int and string types differ, passing them in the other
        /// order does not compile.
        /// </summary>
        public VRMeetingMultiplayerClosePptEvent(string senderPlayerId, int screenIndex, string fileId) : base(senderPlayerId)
        {
            this.screenIndex = screenIndex;
            this.fileId = fileId;
        }
    }
    
    /// <summary>
    /// Carries nothing beyond the sender id held by the base class, so a receiver can tell it apart
    /// only by its type.
    /// </summary>
    public class VRMeetingMultiplayerCurrentStatusRequestEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerCurrentStatusRequestEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }

    public class VRMeetingMultiplayerCurrentStatusResponseEvent : VRMeetingMultiplayerBaseEvent
    {        
        public readonly string currentlyOpenedPptFileId;
        public readonly int currentlyOpenedPptPageIndex;

        /// <summary>
        /// Holds one presentation file id and one page index. The constructor accepts a null id and
        /// any page index, negative included, without checks.
        /// </summary>
        public VRMeetingMultiplayerCurrentStatusResponseEvent(string senderPlayerId, string currentlyOpenedPptFileId, int currentlyOpenedPptPageIndex) : base(senderPlayerId)
        {
            this.currentlyOpenedPptFileId = currentlyOpenedPptFileId;
            this.currentlyOpenedPptPageIndex = currentlyOpenedPptPageIndex;
        }
    }

    /// <summary>
    /// This event and the two that follow carry no data of their own besides the sender id, so
    /// handlers distinguish them by type alone.
    /// </summary>
    public class VRMeetingMultiplayerDesktopViewerEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerDesktopViewerEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
    
    public class VRMeetingMultiplayerDesktopViewerShareEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerDesktopViewerShareEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
    
    public class VRMeetingMultiplayerDesktopViewerUnShareEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerDesktopViewerUnShareEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
    
    /// <summary>
    /// Like the desktop-viewer events, this carries only the base sender id.
    /// </summary>
    public class VRMeetingMultiplayerDraw3DEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerDraw3DEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }

    public class VRMeetingMultiplayerExtraScreenCloseEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// Named screenId, unlike the screenIndex and screenIdx fields of the other close events.
        /// It is stored without any check.
        /// </summary>
        public readonly int screenId;

        public VRMeetingMultiplayerExtraScreenCloseEvent(string senderPlayerId, int screenId) : base(senderPlayerId)
        {
            this.screenId = screenId;
        }
    }
    
    public class VRMeetingMultiplayerHandshakeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly AvatarColliderType colliderType;
        public readonly string otherUserId;
        public readonly TouchState touchState;
        public readonly bool isMaster;

        /// <summary>
        /// Built from a VRMeetingAvatarHandshakeMessage instead of separate arguments. The sender
        /// id comes from message.senderPlayerId, and the four fields below are copied one for one.
        /// A field added to the message therefore needs a matching field and assignment here before
        /// it reaches the event.
        /// </summary>
        public VRMeetingMultiplayerHandshakeEvent(VRMeetingAvatarHandshakeMessage message) : base(message.senderPlayerId)
        {
            this.colliderType =  message.colliderType;
            this.otherUserId = message.otherUserId;
            this.touchState = message.touchState;
            this.isMaster = message.isMaster;
        }
    }
    
    public class VRMeetingMultiplayerSyncHandshakeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly AvatarColliderType colliderType;
        public readonly string masterUserId;
        public readonly string slaveUserId;
        public readonly TouchState touchState;

        /// <summary>
        /// Differs from the handshake event by naming both participants, masterUserId and
        /// slaveUserId, in place of otherUserId and isMaster. All four values are copied straight
        /// from the message.
        /// </summary>
        public VRMeetingMultiplayerSyncHandshakeEvent(VRMeetingAvatarSyncHandshakeMessage message) : base(message.senderPlayerId)
        {
            this.colliderType =  message.colliderType;
            this.masterUserId = message.masterUserId;
            this.slaveUserId = message.slaveUserId;
            this.touchState = message.touchState;
        }
    }
    
    public class VRMeetingMultiplayerLightAnimChangeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string animatorId;
        public readonly string animatorValue;
        
        /// <summary>
        /// Both the animator id and its value travel as strings. Any parsing of the value into a
        /// number or flag must happen in the handler, because the constructor does none.
        /// </summary>
        public VRMeetingMultiplayerLightAnimChangeEvent(string senderPlayerId, string animatorId, string animatorValue) : base(senderPlayerId)
        {
            this.animatorId = animatorId;
            this.animatorValue = animatorValue;
        }
    }
    
    public class VRMeetingMultiplayerMovieHlsPlayPauseEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly int screenIdx;
        public readonly bool isPlay;
        public readonly long currentTime;
        public readonly long movieStartTime;

        /// <summary>
        /// currentTime and movieStartTime are longs stored exactly as given. The constructor does
        /// not derive one from the other, so the sender has to supply both consistently.
        /// </summary>
        public VRMeetingMultiplayerMovieHlsPlayPauseEvent(string senderPlayerId, int screenIdx, bool isPlay, long currentTime, long movieStartTime ) : base(senderPlayerId)
        {
            this.screenIdx = screenIdx;
            this.isPlay = isPlay;
            this.currentTime = currentTime;
            this.movieStartTime = movieStartTime;
        }
    }
    
    public class VRMeetingMultiplayerMovieHlsVolumeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly int screenIdx;
        /// <summary>
        /// Volume is an int here, while the movie and web-view volume events further down use
        /// floats. The value is stored without clamping.
        /// </summary>
        public readonly int volume;

        public VRMeetingMultiplayerMovieHlsVolumeEvent(string senderPlayerId, int screenIdx, int volume) : base(senderPlayerId)
        {
            this.screenIdx = screenIdx;
            this.volume = volume;
        }
    }
    
    public class VRMeetingMultiplayerOtherPlayerMuteStateChangedEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool isMute;

        /// <summary>
        /// Carries a single flag alongside the base sender id; there are no other fields.
        /// </summary>
        public VRMeetingMultiplayerOtherPlayerMuteStateChangedEvent(string senderPlayerId, bool isMute) 
            : base(senderPlayerId)
        {
             this.isMute = isMute;
        }
    }
    
    public class VRMeetingMultiplayerOtherPlayerOnlineStatusChangedEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly UserStatus userStatus;

        /// <summary>
        /// Copies one UserStatus value, unchecked.
        /// </summary>
        public VRMeetingMultiplayerOtherPlayerOnlineStatusChangedEvent(string senderPlayerId, UserStatus userStatus) : base(senderPlayerId)
        {
            this.userStatus = userStatus;
        }
    }
    
    /// <summary>
    /// Collects everything needed to show one 3D model on another client: file and storage
    /// locations, blob info, transform, ownership and lock flags, timestamps and a display group.
    /// Every field is readonly, so a changed model state needs a new event.
    /// </summary>
    public class VRMeetingMultiplayerPlay3DModelEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly string underFolder;
        public readonly string objectName;
        public readonly bool isOriginalModel;
        public readonly FileOpUiEvents.FileBlobInfoData blobInfoData;
        public readonly string s3Key;
        public readonly long fileSize;
        public readonly bool isTransformChanged;
        /// <summary>
        /// Position, rotation and scale are structs copied by value at construction, so the event
        /// keeps the transform as it was when the event was built.
        /// </summary>
        public readonly Vector3 position;
        public readonly Quaternion rotation;
        public readonly Vector3 scale;
        /// <summary>
        /// areaKeys and urls keep the caller's array references; the picture event copies them
        /// instead. Later writes into those arrays are visible through this event, and null arrays
        /// stay null.
        /// </summary>
        public readonly string[] areaKeys;
        public readonly string[] urls;
        public readonly string cdnUrl;
        public readonly string coOwnerIds;
        public readonly long id;
        public readonly bool isPublishedByRoomCreator;
        public readonly long lastWriteTimeStamp;
        public readonly bool isLocked;
        public readonly bool isAutoRotating;
        public readonly long createTimeStamp;
        public readonly string ownerName;
        public readonly string displayGroup;
        /// <summary>
        /// Parameters prefixed with "in" map to the fields without the prefix, and
        /// assetBundleBlobInfo goes into blobInfoData. The last four parameters are optional: id
        /// and file size default to 0 and displayGroup defaults to null, so a caller that omits
        /// them produces an event whose id reads 0.
        /// </summary>
        public VRMeetingMultiplayerPlay3DModelEvent(string senderPlayerId, string fileId, 
            string underFolder, string objectName, bool isOriginalModel, FileOpUiEvents.FileBlobInfoData assetBundleBlobInfo, bool isTransformChanged, 
            Vector3 position, Quaternion rotation, Vector3 scale, 
            string[] inAreaKeys, string[] inUrls, string inCdnUrl, string coOwnerIds, 
            bool isPublishedByRoomCreator, bool isLocked, bool isAutoRotating, 
            long createTimeStamp, string ownerName, long lastWriteTimeStamp,
            long id = 0, string inS3key = "", long inFileSize = 0, string displayGroup = null) : base(senderPlayerId)
        {
            this.fileId = fileId;
            this.underFolder = underFolder;
            this.objectName = objectName;
            this.isOriginalModel = isOriginalModel;
            blobInfoData = assetBundleBlobInfo;
            this.isTransformChanged = isTransformChanged;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
            this.areaKeys = inAreaKeys;
            this.urls = inUrls;
            this.cdnUrl = inCdnUrl;
            this.coOwnerIds = coOwnerIds;
            this.lastWriteTimeStamp = lastWriteTimeStamp;
            this.id = id;
            this.isPublishedByRoomCreator = isPublishedByRoomCreator;
            this.isLocked = isLocked;
            this.isAutoRotating = isAutoRotating;
            this.createTimeStamp = createTimeStamp;
            this.ownerName = ownerName;
            this.s3Key = inS3key;
            this.fileSize = inFileSize;
            this.displayGroup = displayGroup;
        }
    }
    
    public class VRMeetingMultiplayerPlayMovieFileEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly string rtspUrl;
        public readonly string underFolder;

        /// <summary>
        /// The url parameter is stored in rtspUrl. Its place as the last argument matches neither
        /// the field name nor the field declaration order, so check call sites by position.
        /// </summary>
        public VRMeetingMultiplayerPlayMovieFileEvent(string senderPlayerId, string fileId, string underFolder, string url) : base(senderPlayerId)
        {
            this.fileId = fileId;
            this.rtspUrl = url;
            this.underFolder = underFolder;
        }
    }
    
    public class VRMeetingMultiplayerPlayMovieFileHlsEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string filename;
        public readonly string underFolder;
        public readonly string hlsUrl;
        public readonly string hlsFilePath;
        public readonly bool pauseForMonitor;
        public readonly int screenIndex;
        public readonly int volume;
        public readonly bool isPlay;
        public readonly long currentTime;
        public readonly long movieStartTime;

        /// <summary>
        /// screenIndex is the first parameter, ahead of senderPlayerId, unlike most constructors in
        /// this file. hlsFilePath and hlsUrl are separate strings, each stored as given with no
        /// check that they agree.
        /// </summary>
        public VRMeetingMultiplayerPlayMovieFileHlsEvent(int screenIndex, string senderPlayerId, string inFilename, string inUnderFolder,
                                                         string inHlsFilePath, string inHlsUrl, 
                                                         bool inPauseForMonitor, 
                                                         bool isPlay, int volume, long currentTime, long movieStartTime) : base(senderPlayerId)
        {
            this.screenIndex = screenIndex;
            this.filename = inFilename;
            this.hlsFilePath = inHlsFilePath;
            this.hlsUrl = inHlsUrl;
            this.underFolder = inUnderFolder;
            this.pauseForMonitor = inPauseForMonitor;
            this.isPlay = isPlay;
            this.volume = volume;
            this.currentTime = currentTime;
            this.movieStartTime = movieStartTime;
        }
    }
    
    public class VRMeetingMultiplayerPlayNew3DModelEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// Carries only the base sender id.
        /// </summary>
        public VRMeetingMultiplayerPlayNew3DModelEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
    
    public class VRMeetingMultiplayerPlayPicFileEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly string underFolder;
        public readonly string[] areaKeys;
        public readonly string[] urls;
        public readonly int screenIndex;
        public readonly string cdnUrl;

        /// <summary>
        /// As with the HLS movie event, the screen index comes before the sender id.
        /// </summary>
        public VRMeetingMultiplayerPlayPicFileEvent(int screenIndex, string senderPlayerId, string fileId, string underFolder, string[] areaKeys, string[] urls ,string cdnUrl) : base(senderPlayerId)
        {
            this.screenIndex = screenIndex;
            this.fileId = fileId;
            this.underFolder = underFolder;

            // A null areaKeys leaves the field null rather than creating an empty array, so
            // readers must check for null. A non-null input is copied into a new array of the same
            // length.
            if (areaKeys != null)
            {
                this.areaKeys = new string[areaKeys.Length];
                // Copying element by element produces a separate array holding the same string
                // references, so later writes into the caller's array do not change this event.
                // For a two-element input the loop runs with i = 0 and i = 1 and stops at 2.
                for (var i = 0; i < areaKeys.Length; i++)
                {
                    this.areaKeys[i] = areaKeys[i];
                }
            }
            
            // urls follows the same rule as areaKeys: null stays null, and otherwise the array is
            // copied into a new one of equal length.
            if (urls != null)
            {
                this.urls = new string[urls.Length];
                for (var i = 0; i < urls.Length; i++)
                {
                    this.urls[i] = urls[i];
                }
            }

            this.cdnUrl = cdnUrl;
        }
    }
    
    public class VRMeetingMultiplayerPlayPptSlideImageEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly string underFolder;
        public readonly int pageIndex;

        /// <summary>
        /// The page index is stored as passed; the constructor does not check it against the number
        /// of slides.
        /// </summary>
        public VRMeetingMultiplayerPlayPptSlideImageEvent(string senderPlayerId, string fileId, string underFolder, int pageIndex) : base(senderPlayerId)
        {
            this.fileId = fileId;
            this.underFolder = underFolder;
            this.pageIndex = pageIndex;
        }
    }
    
    public class VRMeetingMultiplayerPlayPptSlideRtspEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly string underFolder;
        public readonly string rtspUrl;

        /// <summary>
        /// As in the movie file event, the url parameter lands in rtspUrl.
        /// </summary>
        public VRMeetingMultiplayerPlayPptSlideRtspEvent(string senderPlayerId, string fileId, string underFolder, string url) : base(senderPlayerId)
        {
            this.fileId = fileId;
            this.underFolder = underFolder;
            this.rtspUrl = url;
        }
    }

    public class VRMeetingMultiplayerPlayPptSlideHlsEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly int screenIndex;
        public readonly string fileId;

        /// <summary>
        /// Carries only a screen index and a file id, with no url or folder, unlike the RTSP slide
        /// event.
        /// </summary>
        public VRMeetingMultiplayerPlayPptSlideHlsEvent(string senderPlayerId, int screenIndex, string fileId) : base(senderPlayerId)
        {
            this.screenIndex = screenIndex;
            this.fileId = fileId;
        }        
    }
    
    public class VRMeetingMultiplayerChangePptSlideRtspEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly string underFolder;
        public readonly string rtspUrl;
        public readonly int pageIndex;

        /// <summary>
        /// Holds the same three strings as the RTSP slide play event plus a page index. The url is
        /// again stored in rtspUrl.
        /// </summary>
        public VRMeetingMultiplayerChangePptSlideRtspEvent(string senderPlayerId, string fileId, string underFolder, string url, int pageIndex) : base(senderPlayerId)
        {
            this.fileId = fileId;
            this.underFolder = underFolder;
            this.rtspUrl = url;
            this.pageIndex = pageIndex;
        }
    }
    
    public class VRMeetingMultiplayerChangePptSlideHlsEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string fileId;
        public readonly string hlsUrl;
        public readonly int pageIndex;

        /// <summary>
        /// The url argument is stored in hlsUrl. There is no underFolder here, unlike the RTSP
        /// change event.
        /// </summary>
        public VRMeetingMultiplayerChangePptSlideHlsEvent(string senderPlayerId, string fileId, string url, int pageIndex) 
            : base(senderPlayerId)
        {
            this.fileId = fileId;
            this.hlsUrl = url;
            this.pageIndex = pageIndex;
        }
    }
    
    public class VRMeetingPrivateTalkInviteEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// Takes the whole invite message but keeps only its sender id; nothing else from the
        /// message reaches the event.
        /// </summary>
        public VRMeetingPrivateTalkInviteEvent(VRMeetingPrivateTalkInviteMessage message) : base(message.senderPlayerId)
        {
        }
    }
    
    public class VRMeetingPrivateTalkResponseEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool isAllowed;

        public VRMeetingPrivateTalkResponseEvent(VRMeetingPrivateTalkResponseMessage message) : base(message.senderPlayerId)
        {
            this.isAllowed = message.isAllowed;
        }
    }
    
    public class VRMeetingPrivateTalkEstablishEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// A byte, so it can hold only 0 through 255. It is copied from the message without
        /// conversion.
        /// </summary>
        public readonly byte voGroupId;

        public VRMeetingPrivateTalkEstablishEvent(VRMeetingPrivateTalkEstablishMessage message) : base(message.senderPlayerId)
        {
            this.voGroupId = message.voGroupId;
        }
    }
    
    public class VRMeetingPrivateTalkStatusEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly PrivateTalkStatus talkingStatus;

        /// <summary>
        /// Copies the status value from the message, so the event reflects the message at the
        /// moment of construction.
        /// </summary>
        public VRMeetingPrivateTalkStatusEvent(VRMeetingPrivateTalkStatusMessage message) : base(message.senderPlayerId)
        {
            this.talkingStatus = message.talkingStatus;
        }
    }
    
    /// <summary>
    /// Carries only the base sender id.
    /// </summary>
    public class VRMeetingMultiplayerPublicNoteEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerPublicNoteEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
    
    public class VRMeetingMultiplayerRejectRequestControl3DModelEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly long modelId;
        /// <summary>
        /// requesterId is kept separate from the base sender id, so the event can name a player
        /// other than the one who sent it.
        /// </summary>
        public readonly string requesterId;
        public readonly string reason;

        /// <summary>
        /// Model id, requester id and reason are stored unchecked; a null or empty reason passes
        /// straight through.
        /// </summary>
        public VRMeetingMultiplayerRejectRequestControl3DModelEvent(string senderPlayerId, long inModelId, string inRequesterId, string inReason) : base(senderPlayerId)
        {
            modelId = inModelId;
            requesterId = inRequesterId;
            reason = inReason;
        }
    }
    
    /// <summary>
    /// Carries only the base sender id.
    /// </summary>
    public class VRMeetingMultiplayerReplayMovieFileHlsEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerReplayMovieFileHlsEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
    
    public class VRMeetingMultiplayerRequestControl3DModelEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly long modelId;
        public readonly string requesterId;

        /// <summary>
        /// Holds the same model id and requester id pair as the rejection event, without a reason.
        /// </summary>
        public VRMeetingMultiplayerRequestControl3DModelEvent(string senderPlayerId, long inModelId, string inRequesterId) : base(senderPlayerId)
        {
            modelId = inModelId;
            requesterId = inRequesterId;
        }
    }
    
    /// <summary>
    /// This event and the two that follow it carry only the base sender id.
    /// </summary>
    public class VRMeetingMultiplayerRequestReloadBigScreenEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerRequestReloadBigScreenEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }

    public class VRMeetingMultiplayerRequestReloadWhiteboardEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerRequestReloadWhiteboardEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
    
    public class VRMeetingMultiplayerRequestSafeZoneEvent : VRMeetingMultiplayerBaseEvent
    {
        public VRMeetingMultiplayerRequestSafeZoneEvent(string senderPlayerId) : base(senderPlayerId)
        {
        }
    }
    
    public class VRMeetingMultiplayerSafeZoneEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool enabledSafeZone;
        public readonly float safeZoneRadius;

        /// <summary>
        /// The radius is a float stored without checks. It is carried even when enabledSafeZone is
        /// false.
        /// </summary>
        public VRMeetingMultiplayerSafeZoneEvent(string senderPlayerId, bool enabledSafeZone, float safeZoneRadius) : base(senderPlayerId)
        {
            this.enabledSafeZone = enabledSafeZone;
            this.safeZoneRadius = safeZoneRadius;
        }
    }

    public class VRMeetingMultiplayerScaledViewerChangeEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// MoveX, MoveY and Scale are mutable public fields. The PDF share event below declares the
        /// same three names.
        /// </summary>
        public float MoveX;
        public float MoveY;
        public float Scale;

        public VRMeetingMultiplayerScaledViewerChangeEvent(string senderPlayerId, float inMoveX, float inMoveY, float inScale) : base(senderPlayerId)
        {
            this.MoveX = inMoveX;
            this.MoveY = inMoveY;
            this.Scale = inScale;
        }
    }

    public class VRMeetingMultiplayerEnableScreenCaptureEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool isEnable;

        /// <summary>
        /// Carries one flag alongside the base sender id.
        /// </summary>
        public VRMeetingMultiplayerEnableScreenCaptureEvent(string senderPlayerId, bool isEnable) : base(senderPlayerId)
        {
            this.isEnable = isEnable;
        }
    }
    
    public class VRMeetingMultiplayerScreenCloseEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly int screenIndex;

        /// <summary>
        /// screenIndex defaults to -1, unlike the 0 default of the movie, picture and PDF close
        /// events. Callers that leave it out therefore produce a value outside the non-negative
        /// range those events use.
        /// </summary>
        public VRMeetingMultiplayerScreenCloseEvent(string senderPlayerId, int screenIndex = -1) : base(senderPlayerId)
        {
            this.screenIndex = screenIndex;
        }
    }
    
    public class VRMeetingMultiplayerSetMovieVolumeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly float movie01Volume;

        /// <summary>
        /// Stored as a float without clamping, so any value the sender passes arrives unchanged.
        /// </summary>
        public VRMeetingMultiplayerSetMovieVolumeEvent(string senderPlayerId, float movie01Volume) : base(senderPlayerId)
        {
            this.movie01Volume = movie01Volume;
        }
    }
    
    public class VRMeetingMultiplayerSetWebViewVolumeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly float webView01Volume;

        /// <summary>
        /// Stored the same way as the movie volume, with no clamping.
        /// </summary>
        public VRMeetingMultiplayerSetWebViewVolumeEvent(string senderPlayerId, float webView01Volume) : base(senderPlayerId)
        {
            this.webView01Volume = webView01Volume;
        }
    }

    public class VRMeetingMultiplayerSharePdfEvent : VRMeetingMultiplayerBaseEvent
    {
        public string Filename;
        public string UnderFolder;
        public int PageIndex;
        public float MoveX;
        public float MoveY;
        public float Scale;
        public string BlobUrl;
        public int screenIndex;

        /// <summary>
        /// The screen index is the second argument but the last assignment, and the field order,
        /// parameter order and assignment order all differ. Match arguments carefully when changing
        /// call sites. All fields are mutable.
        /// </summary>
        public VRMeetingMultiplayerSharePdfEvent(string senderPlayerId, int inScreenIndex, string inFilename,
                                                 string inUnderFolder, int inPageIndex, float inMoveX, float inMoveY,
                                                 float inScale, string inBlobUrl) : base(senderPlayerId)
        {
            Filename = inFilename;
            UnderFolder = inUnderFolder;
            PageIndex = inPageIndex;
            MoveX = inMoveX;
            MoveY = inMoveY;
            Scale = inScale;
            BlobUrl = inBlobUrl;
            screenIndex = inScreenIndex;
        }
    }

    public class VRMeetingMultiplayerShareWebViewEvent : VRMeetingMultiplayerBaseEvent
    {
        public string webviewId;
        public string Url;
        public string ContentProvider;
        public bool IsLive;
        public float playTime;

        /// <summary>
        /// playTime defaults to 0 when omitted. All five fields are mutable, so a receiver can
        /// adjust them after construction.
        /// </summary>
        public VRMeetingMultiplayerShareWebViewEvent(string senderPlayerId, string webviewId, string url, string contentProvider, bool isLive, float playTime=0) : base(senderPlayerId)
        {
            this.webviewId = webviewId;
            Url = url;
            ContentProvider = contentProvider;
            IsLive = isLive;
            this.playTime = playTime;
        }
    }
    
    public class VRMeetingMultiplayerSpawnEmojiEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool isSpawning;
        public readonly EmojiType emojiType;
        public readonly int spawnLocationIndex;

        /// <summary>
        /// The spawn location index is an int stored without a range check. The emoji type is
        /// carried whether isSpawning is true or false.
        /// </summary>
        public VRMeetingMultiplayerSpawnEmojiEvent(string senderPlayerId, bool isSpawning, EmojiType emojiType, int spawnLocationIndex) 
           : base(senderPlayerId)
        {
            this.isSpawning = isSpawning;
            this.emojiType = emojiType;
            this.spawnLocationIndex = spawnLocationIndex;
        }
    }
    
    public class VRMeetingMultiplayerSpawnEmojiOneShotEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly EmojiType emojiType;
        public readonly int spawnLocationIndex;

        /// <summary>
        /// Same data as the spawn event without the isSpawning flag.
        /// </summary>
        public VRMeetingMultiplayerSpawnEmojiOneShotEvent(string senderPlayerId, EmojiType emojiType, int spawnLocationIndex) 
            : base(senderPlayerId)
        {
            this.emojiType = emojiType;
            this.spawnLocationIndex = spawnLocationIndex;
        }
    }    

    public class VRMeetingMultiplayerTriggerGrabAnnotationEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly AnnotationNetworkViewStatus status;

        /// <summary>
        /// Copies one status value into a readonly field.
        /// </summary>
        public VRMeetingMultiplayerTriggerGrabAnnotationEvent(string senderPlayerId, AnnotationNetworkViewStatus status) : base(senderPlayerId)
        {
            this.status = status;
        }
    }

    public class VRMeetingMultiplayerTriggerHighFiveEvent : VRMeetingMultiplayerBaseEvent
    {
        public Vector3 effectPos;
        public Quaternion effectRot;
        public int effectSize;

        /// <summary>
        /// All three fields are mutable. The position and rotation are structs copied at
        /// construction, and effectSize is an int stored as given.
        /// </summary>
        public VRMeetingMultiplayerTriggerHighFiveEvent(string senderPlayerId, Vector3 effectPos, Quaternion effectRot, int effectSize) : base(senderPlayerId)
        {
            this.effectPos = effectPos;
            this.effectRot = effectRot;
            this.effectSize = effectSize;
        }
    }
    
    public class VRMeetingMultiplayerTriggerLaserPenEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool open;
        public readonly Hand handId;

        /// <summary>
        /// Carries an open flag together with the hand it applies to, both stored unchecked.
        /// </summary>
        public VRMeetingMultiplayerTriggerLaserPenEvent(string senderPlayerId, bool open, Hand handId) : base(senderPlayerId)
        {
            this.open = open;
            this.handId = handId;
        }
    }

    public class VRMeetingMultiplayerTriggerScreenCaptureEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly ScreenCaptureStatus status;

        /// <summary>
        /// Copies one status value into a readonly field.
        /// </summary>
        public VRMeetingMultiplayerTriggerScreenCaptureEvent(string senderPlayerId, ScreenCaptureStatus status) : base(senderPlayerId)
        {
            this.status = status;
        }
    }
    
    public class VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly int screenIndex;

        /// <summary>
        /// The screen index here has no default, unlike the PDF unshare event's 0 and the screen
        /// close event's -1.
        /// </summary>
        public VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexEvent(string senderPlayerId, int inScreenIndex ) : base(senderPlayerId)
        {
            this.screenIndex = inScreenIndex;
        }
    }
    
    public class VRMeetingMultiplayerUnderRequestingControl3DModelEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly long modelId;

        /// <summary>
        /// Carries only the model id besides the base sender id.
        /// </summary>
        public VRMeetingMultiplayerUnderRequestingControl3DModelEvent(string senderPlayerId, long inModelId) : base(senderPlayerId)
        {
            modelId = inModelId;
        }
    }
    
    public class VRMeetingMultiplayerUnRequestControl3DModelEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly long modelId;
        public readonly string requesterId;

        /// <summary>
        /// Holds the same model id and requester id pair as the request event.
        /// </summary>
        public VRMeetingMultiplayerUnRequestControl3DModelEvent(string senderPlayerId, long inModelId, string inRequesterId) : base(senderPlayerId)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
        }
    }
    
    public class VRMeetingMultiplayerUnSharePdfEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly int screenIndex;

        /// <summary>
        /// screenIndex defaults to 0 when omitted.
        /// </summary>
        public VRMeetingMultiplayerUnSharePdfEvent(string senderPlayerId, int screenIndex = 0) : base(senderPlayerId)
        {
            this.screenIndex = screenIndex;
        }
    }
    
    public class VRMeetingMultiplayerUnShareWebViewEvent : VRMeetingMultiplayerBaseEvent
    {
        /// <summary>
        /// Mutable field; the constructor stores any value, null included.
        /// </summary>
        public string webviewId;

        public VRMeetingMultiplayerUnShareWebViewEvent(string senderPlayerId, string webviewId) : base(senderPlayerId)
        {
            this.webviewId = webviewId;
        }
    }
    
    public class VRMeetingMultiplayerUpdateClosed3DModelEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly List<ModelRootData> urdList;

        /// <summary>
        /// Stores the caller's list reference, not a copy. readonly only stops the field from being
        /// reassigned, so items added to or removed from that list later show through this event,
        /// and a null list stays null.
        /// </summary>
        public VRMeetingMultiplayerUpdateClosed3DModelEvent(string senderPlayerId, List<ModelRootData> urdList) : base(senderPlayerId)
        {
            this.urdList = urdList;
        }
    }

    public class VRMeetingMultiplayerUpdateEmojiStatusEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool isRightHandSpawning;
        public readonly bool isLeftHandSpawning;
        public readonly EmojiType rightHandEmojiType;
        public readonly EmojiType leftHandEmojiType;

        /// <summary>
        /// Each hand has its own spawning flag and emoji type. The types are carried even when the
        /// matching flag is false.
        /// </summary>
        public VRMeetingMultiplayerUpdateEmojiStatusEvent(string senderPlayerId, bool isRightHandSpawning, bool isLeftHandSpawning, EmojiType rightHandEmojiType, EmojiType leftHandEmojiType) : base(senderPlayerId)
        {
            this.isRightHandSpawning = isRightHandSpawning;
            this.isLeftHandSpawning = isLeftHandSpawning;
            this.rightHandEmojiType = rightHandEmojiType;
            this.leftHandEmojiType = leftHandEmojiType;
        }
    }
    
    public class VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool permanent;

        /// <summary>
        /// Carries one flag, copied from the "in"-prefixed parameter.
        /// </summary>
        public VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent(string senderPlayerId, bool inPermanent) : base(senderPlayerId)
        {
            permanent = inPermanent;
        }
    }
    
    public class VRMeetingMultiplayerUseRecordingChangeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool isRecording;

        /// <summary>
        /// Carries one flag alongside the base sender id.
        /// </summary>
        public VRMeetingMultiplayerUseRecordingChangeEvent(string senderPlayerId, bool inIsRecording) : base(senderPlayerId)
        {
            isRecording = inIsRecording;
        }
    }

    public class VRMeetingMultiplayerUserIsHostChangeEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly bool isHost;

        /// <summary>
        /// Carries one flag alongside the base sender id.
        /// </summary>
        public VRMeetingMultiplayerUserIsHostChangeEvent(string senderPlayerId, bool inIsHost) : base(senderPlayerId)
        {
            isHost = inIsHost;
        }
    }
    
    public class VRMeetingMultiplayerUserJoinRoomRequestEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string userId;
        public readonly string userName;

        /// <summary>
        /// userId and userName are kept apart from the base sender id, so the event can describe a
        /// user other than its sender. Both strings are stored unchecked.
        /// </summary>
        public VRMeetingMultiplayerUserJoinRoomRequestEvent(string senderPlayerId, string userId, string userName) : base(senderPlayerId)
        {
            this.userId = userId;
            this.userName = userName;
        }    
    }    
    
    public class VRMeetingMultiplayerUserJoinRoomResponseEvent : VRMeetingMultiplayerBaseEvent
    {
        public readonly string userId;
        public readonly bool accept;

        /// <summary>
        /// Pairs a user id with an accept flag; the user id is again separate from the sender id.
        /// </summary>
        public VRMeetingMultiplayerUserJoinRoomResponseEvent(string senderPlayerId, string userId, bool accept) : base(senderPlayerId)
        {
            this.userId = userId;
            this.accept = accept;
        }
    }
    
    public class VRMeetingMultiplayerWebViewCursorPosEvent : VRMeetingMultiplayerBaseEvent
    {
        public string syncId;
        public float x;
        public float y;

        /// <summary>
        /// x and y are floats stored as passed, with no normalisation or range check. All three
        /// fields are mutable.
        /// </summary>
        public VRMeetingMultiplayerWebViewCursorPosEvent(string senderPlayerId, string syncId, float x ,float y) : base(senderPlayerId)
        {
            this.syncId = syncId;
            this.x = x;
            this.y = y;
        }
    }    
}
