/*
 * Defines the payloads that players in a shared meeting send to one another. They cover 3D model
 * control and locking, host commands aimed at one user, group teleports, PDF, web view and screen
 * sharing, 3D drawing, clock cards, and status, acknowledgement and liveness signals. Every class
 * derives from VRMeetingMultiplayerBaseMessage, either directly or through
 * VRMeetingMultiplayerClockCardRespondMessage. Every constructor first hands the sender id and
 * serial number to its base, then copies its own arguments into public fields. No constructor
 * validates, clamps or deep-copies its input, and classes without fields carry their meaning in
 * their runtime type alone.
 */
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;
using Photon.Pun;
using System;

namespace VRMeeting.Multiplayer
{
    /// <summary>
    /// Pairs a model id with the requesting player's id and a free-text reason. The constructor
    /// takes the model id before the requester id, and because one is long and the other string, a
    /// swapped call fails to compile instead of silently mixing them up.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelRejectRequestControlMessage : VRMeetingMultiplayerBaseMessage
    {
        public string requesterId;
        public long modelId;
        /// <summary>
        /// Stored exactly as passed; nothing here substitutes a default when the reason is null.
        /// </summary>
        public string reason;
        public VRMeetingMultiplayer3DModelRejectRequestControlMessage(string senderPlayerId, int serialNum, long inModelId, string inRequesterId, string inReason) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
            this.reason = inReason;
        }
    }

    /// <summary>
    /// Same fields and constructor order as the reject message, minus the reason, so a receiver
    /// tells acceptance from refusal only by which type arrives.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3dModelAcceptRequestControlMessage : VRMeetingMultiplayerBaseMessage
    {
        public string requesterId;
        public long modelId;
        public VRMeetingMultiplayer3dModelAcceptRequestControlMessage(string senderPlayerId, int serialNum, long inModelId, string inRequesterId) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
        }
    }

    /// <summary>
    /// The field is named unRequesterId rather than requesterId, so code reading this payload
    /// cannot use the same field access as the sibling request messages.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelUnRequestControlMessage : VRMeetingMultiplayerBaseMessage
    {
        public string unRequesterId;
        public long modelId;
        /// <summary>
        /// The parameter unRequesterId has the same name as the field, so the this. qualifier is
        /// what makes the assignment reach the field; without it the parameter would be assigned to
        /// itself and the field would stay null.
        /// </summary>
        public VRMeetingMultiplayer3DModelUnRequestControlMessage(string senderPlayerId, int serialNum, long inModelId, string unRequesterId) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.unRequesterId = unRequesterId;
        }
    }

    /// <summary>
    /// Carries only a model id; the only player identity it holds is the sender id passed to the
    /// base constructor.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerUnderRequestingControl3DModelMessage : VRMeetingMultiplayerBaseMessage
    {
        public long modelId;
        public VRMeetingMultiplayerUnderRequestingControl3DModelMessage(string senderPlayerId, int serialNum, long inModelId) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
        }
    }



    /// <summary>
    /// Has no payload of its own, so a receiver learns what is asked purely from the runtime type
    /// plus the sender id and serial number passed to the base.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelAskToRefreshDataMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayer3DModelAskToRefreshDataMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }


    /// <summary>
    /// Same fields and constructor order as the accept message: model id first, then requester id.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelCancelRequestControlMessage : VRMeetingMultiplayerBaseMessage
    {
        public string requesterId;
        public long modelId;
        public VRMeetingMultiplayer3DModelCancelRequestControlMessage(string senderPlayerId, int serialNum, long inModelId, string inRequesterId) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
        }
    }

    /// <summary>
    /// The lock and unlock payloads have identical fields, so the direction of the change is
    /// encoded only by which of the two types is sent.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelLockMessage : VRMeetingMultiplayerBaseMessage
    {
        public string requesterId;
        public long modelId;
        public VRMeetingMultiplayer3DModelLockMessage(string senderPlayerId, int serialNum, long inModelId, string inRequesterId) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
        }
    }

    [Serializable]
    public class VRMeetingMultiplayer3DModelUnLockMessage : VRMeetingMultiplayerBaseMessage
    {
        public string requesterId;
        public long modelId;
        public VRMeetingMultiplayer3DModelUnLockMessage(string senderPlayerId, int serialNum, long inModelId, string inRequesterId) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
        }
    }

    /// <summary>
    /// isAutoRotating carries the new state explicitly, so one type covers both switching on and
    /// switching off, unlike the separate lock and unlock types above.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelSetAutoRotateMessage : VRMeetingMultiplayerBaseMessage
    {
        public string requesterId;
        public long modelId;
        public bool isAutoRotating;
        public VRMeetingMultiplayer3DModelSetAutoRotateMessage(string senderPlayerId, int serialNum, long inModelId, string inRequesterId, bool inIsAutoRotating) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
            this.isAutoRotating = inIsAutoRotating;
        }
    }

    /// <summary>
    /// Carries no transform values itself, only the model id and requester id.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelAskTransformMessage : VRMeetingMultiplayerBaseMessage
    {
        public string requesterId;
        public long modelId;
        public VRMeetingMultiplayer3DModelAskTransformMessage(string senderPlayerId, int serialNum, long inModelId, string inRequesterId) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.requesterId = inRequesterId;
        }
    }

    /// <summary>
    /// The only message here that uses a UnityEngine type; Vector3 is a struct, so the scale is
    /// copied into the field and later changes to the caller's variable do not alter the message.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayer3DModelSetInitScaleMessage : VRMeetingMultiplayerBaseMessage
    {
        public long modelId;
        public Vector3 scale;
        public VRMeetingMultiplayer3DModelSetInitScaleMessage(string senderPlayerId, int serialNum, long inModelId, Vector3 inScale) : base(senderPlayerId, serialNum)
        {
            this.modelId = inModelId;
            this.scale = inScale;
        }
    }

    /// <summary>
    /// Names its target by SlaveUserId and encodes the requested state in one boolean, so a single
    /// type serves both true and false settings, as do the host lock messages below.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlMuteUserMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Mute;
        public string SlaveUserId;

        /// <summary>
        /// The constructor takes the target id before the flag, the reverse of the field
        /// declaration order; positional callers must follow the constructor, not the fields.
        /// </summary>
        public VRMeetingMultiplayerHostControlMuteUserMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inMute) : base(senderPlayerId, serialNum)
        {
            this.Mute = inMute;
            SlaveUserId = inSlaveUserId;
        }
    }

    /// <summary>
    /// Same bool-plus-target shape as the mute message; Lock true and Lock false are sent with this
    /// one type.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlLockTeleportUserMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        public VRMeetingMultiplayerHostControlLockTeleportUserMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.Lock = inLock;
            this.SlaveUserId = inSlaveUserId;
        }
    }

    [Serializable]
    public class VRMeetingMultiplayerHostControlLockShareUserMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        /// <summary>
        /// Assigns SlaveUserId before Lock, the reverse of its siblings; the order has no effect
        /// because the two assignments are independent.
        /// </summary>
        public VRMeetingMultiplayerHostControlLockShareUserMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.SlaveUserId = inSlaveUserId;
            this.Lock = inLock;
        }
    }

    [Serializable]
    public class VRMeetingMultiplayerHostControlLockToSeatUserMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        public VRMeetingMultiplayerHostControlLockToSeatUserMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.SlaveUserId = inSlaveUserId;
            this.Lock = inLock;
        }
    }

    /// <summary>
    /// Unlike the boolean lock messages, there is no Lock flag here; the payload is the target user
    /// id and two integer indices.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlLockToSpecificSeatUserMessage : VRMeetingMultiplayerBaseMessage
    {
        public string SlaveUserId;
        public int TableIndex;
        public int SeatIndex;

        /// <summary>
        /// TableIndex and SeatIndex are both int and adjacent, so swapping them at a call site
        /// compiles and sends the wrong seat; neither value is range-checked, so negative or
        /// out-of-range indices pass through unchanged.
        /// </summary>
        public VRMeetingMultiplayerHostControlLockToSpecificSeatUserMessage(string senderPlayerId, int serialNum, string inSlaveUserId, int inTableIndex, int inSeatIndex) : base(senderPlayerId, serialNum)
        {
            this.SlaveUserId = inSlaveUserId;
            this.TableIndex = inTableIndex;
            this.SeatIndex = inSeatIndex;
        }
    }

    /// <summary>
    /// Holds a multi-user teleport as parallel arrays, one entry per id in TargetUserIds, plus an
    /// IsSeparateGroup flag. The constructor checks neither lengths nor nulls, so keeping all seven
    /// arrays the same length rests with the code that builds the message.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerGroupTeleportSummonUserMessage : VRMeetingMultiplayerBaseMessage
    {
        /// <summary>
        /// Example: for two targets, TargetUserIds holds two ids, and PosXs, PosYs, PosZs, RotXs,
        /// RotYs and RotZs each hold two floats, giving each user one position triple and one
        /// rotation triple at the same index.
        /// </summary>
        public float[] PosXs;
        public float[] PosYs;
        public float[] PosZs;
        public float[] RotXs;
        public float[] RotYs;
        public float[] RotZs;
        public string[] TargetUserIds;
        public bool IsSeparateGroup;

        /// <summary>
        /// The target ids come first in the parameter list even though their field is declared
        /// last, and the six float arrays follow in X, Y, Z order for position, then rotation. All
        /// six have the same type, so a transposed pair still compiles.
        /// </summary>
        public VRMeetingMultiplayerGroupTeleportSummonUserMessage(string senderPlayerId, int serialNum
        , string[] inTargetUserIds
        , float[] inPosXs, float[] inPosYs, float[] inPosZs
        , float[] inRotXs, float[] inRotYs, float[] inRotZs
        , bool isSeparateGroup
        ) : base(senderPlayerId, serialNum)
        {
            // Arrays are reference types, so these assignments store the caller's arrays, not
            // copies; changing an array after construction changes the message too.
            PosXs = inPosXs;
            PosYs = inPosYs;
            PosZs = inPosZs;
            RotXs = inRotXs;
            RotYs = inRotYs;
            RotZs = inRotZs;
            TargetUserIds = inTargetUserIds;
            IsSeparateGroup = isSeparateGroup;
        }
    }

    /// <summary>
    /// Carries only a RoomToken string and, unlike the single-user host messages, has no user id
    /// field.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlGroupTeleportToSpaceMessage : VRMeetingMultiplayerBaseMessage
    {
        public string RoomToken;

        public VRMeetingMultiplayerHostControlGroupTeleportToSpaceMessage(string senderPlayerId, int serialNum, string roomToken) : base(senderPlayerId, serialNum)
        {
            this.RoomToken = roomToken;
        }
    }

    /// <summary>
    /// Single-user counterpart of the group summon. It holds one position and one rotation as six
    /// scalar floats, the target id, and a RegionName string.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlGroupTeleportUserMessage : VRMeetingMultiplayerBaseMessage
    {
        public float PosX;
        public float PosY;
        public float PosZ;
        public float RotX;
        public float RotY;
        public float RotZ;
        public string SlaveUserId;
        public string RegionName;

        /// <summary>
        /// The target id is the first custom parameter and the region name the last, with six
        /// floats between them; both are strings, so a caller who swaps them still compiles.
        /// </summary>
        public VRMeetingMultiplayerHostControlGroupTeleportUserMessage(string senderPlayerId, int serialNum, string inSlaveUserId
        , float inPosX, float inPosY, float inPosZ
        , float inRotX, float inRotY, float inRotZ
        , string inRegionName) : base(senderPlayerId, serialNum)
        {
            this.PosX = inPosX;
            this.PosY = inPosY;
            this.PosZ = inPosZ;
            this.RotX = inRotX;
            this.RotY = inRotY;
            this.RotZ = inRotZ;
            this.SlaveUserId = inSlaveUserId;
            this.RegionName = inRegionName;
        }
    }

    /// <summary>
    /// The laser, team note, 3D draw, snapshot and emoji lock messages that follow share one
    /// layout, a Lock flag and a SlaveUserId, and differ only in type, so a receiver can tell the
    /// feature apart only by the runtime type.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlLockLaserRoomMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        public VRMeetingMultiplayerHostControlLockLaserRoomMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.Lock = inLock;
            this.SlaveUserId = inSlaveUserId;
        }
    }

    [Serializable]
    public class VRMeetingMultiplayerHostControlLockTeamNoteRoomMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        public VRMeetingMultiplayerHostControlLockTeamNoteRoomMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.Lock = inLock;
            this.SlaveUserId = inSlaveUserId;
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerHostControlLock3dDrawRoomMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        public VRMeetingMultiplayerHostControlLock3dDrawRoomMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.Lock = inLock;
            this.SlaveUserId = inSlaveUserId;
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerHostControlLockSnapshotRoomMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        public VRMeetingMultiplayerHostControlLockSnapshotRoomMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.Lock = inLock;
            this.SlaveUserId = inSlaveUserId;
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerHostControlLockEmojiRoomMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        public VRMeetingMultiplayerHostControlLockEmojiRoomMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.Lock = inLock;
            this.SlaveUserId = inSlaveUserId;
        }
    }

    /// <summary>
    /// Carries a HostCode string and no target user field, while the unassign message below carries
    /// nothing at all, so the two payloads are not symmetric.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlAssignCoHostMessage : VRMeetingMultiplayerBaseMessage
    {
        public string HostCode;

        public VRMeetingMultiplayerHostControlAssignCoHostMessage(string senderPlayerId, int serialNum, string inHostCode) : base(senderPlayerId, serialNum)
        {
            this.HostCode = inHostCode;
        }
    }

    [Serializable]
    public class VRMeetingMultiplayerHostControlUnAssignCoHostMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerHostControlUnAssignCoHostMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }

    /// <summary>
    /// The clear-room-data and kick-all-guests messages carry no fields; the action is named by the
    /// type and attributed by the sender id passed to the base.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlClearRoomDataMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerHostControlClearRoomDataMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }

    [Serializable]
    public class VRMeetingMultiplayerHostControlKickAllGuestsMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerHostControlKickAllGuestsMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }

    /// <summary>
    /// Same layout as the per-feature lock messages, applying one Lock flag to a single SlaveUserId
    /// rather than to a list of users.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerHostControlLockAllMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool Lock;
        public string SlaveUserId;

        public VRMeetingMultiplayerHostControlLockAllMessage(string senderPlayerId, int serialNum, string inSlaveUserId, bool inLock) : base(senderPlayerId, serialNum)
        {
            this.Lock = inLock;
            this.SlaveUserId = inSlaveUserId;
        }
    }

    /// <summary>
    /// Start and stop recording are two payload-free types, so the state change is given by which
    /// type is sent, not by a flag.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerStartRecordingMeetingMinutesMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerStartRecordingMeetingMinutesMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }

    [Serializable]
    public class VRMeetingMultiplayerStopRecordingMeetingMinutesMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerStopRecordingMeetingMinutesMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }

    /// <summary>
    /// Share and unshare for the desktop viewer follow the same two-type pattern and carry no
    /// content field.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerDesktopViewerShareMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerDesktopViewerShareMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }
    [Serializable]
    public class VRMeetingMultiplayerDesktopViewerUnShareMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerDesktopViewerUnShareMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }

    /// <summary>
    /// Describes a shared PDF view: a file name and its folder, a page index, two move offsets with
    /// a scale, and a blob URL string.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerSharePdfMessage : VRMeetingMultiplayerBaseMessage
    {
        public string filename, underFolder;
        public int pageIndex;
        public float moveX, moveY, scale;
        public string blobUrl;
        /// <summary>
        /// Parameters run filename, underFolder, pageIndex, moveX, moveY, scale, blobUrl. The two
        /// leading strings and the three floats are each adjacent and same-typed, so transposing
        /// them compiles, and call sites must follow this order exactly.
        /// </summary>
        public VRMeetingMultiplayerSharePdfMessage(string senderPlayerId, int serialNum, string inFilename, string inUnderFolder, int inPageIndex, float inMoveX, float inMoveY, float inScale, string inBlobUrl) : base(senderPlayerId, serialNum)
        {
            this.filename = inFilename;
            this.underFolder = inUnderFolder;
            this.pageIndex = inPageIndex;
            this.moveX = inMoveX;
            this.moveY = inMoveY;
            this.scale = inScale;
            this.blobUrl = inBlobUrl;
        }
    }

    /// <summary>
    /// Same fields as the plain PDF message plus screenIndex, so one message can name a specific
    /// screen.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerSharePdfWithScreenIndexMessage : VRMeetingMultiplayerBaseMessage
    {
        public string filename, underFolder;
        public int pageIndex;
        public float moveX, moveY, scale;
        public string blobUrl;
        public int screenIndex;
        /// <summary>
        /// screenIndex is the first custom parameter, before filename, although its field is
        /// declared last; it and inPageIndex are both int, so mixing them up compiles.
        /// </summary>
        public VRMeetingMultiplayerSharePdfWithScreenIndexMessage(string senderPlayerId, int serialNum, int inScreenIndex, string inFilename, string inUnderFolder, int inPageIndex, float inMoveX, float inMoveY, float inScale, string inBlobUrl) : base(senderPlayerId, serialNum)
        {
            this.filename = inFilename;
            this.underFolder = inUnderFolder;
            this.pageIndex = inPageIndex;
            this.moveX = inMoveX;
            this.moveY = inMoveY;
            this.scale = inScale;
            this.blobUrl = inBlobUrl;
            this.screenIndex = inScreenIndex;
        }
    }

    /// <summary>
    /// Carries nothing, so it cannot name a screen; the indexed form below adds only screenIndex.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerUnSharePdfMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerUnSharePdfMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }
    [Serializable]
    public class VRMeetingMultiplayerUnSharePdfWithScreenIndexMessage : VRMeetingMultiplayerBaseMessage
    {
        public int screenIndex;
        /// <summary>
        /// The parameter shares the field's name, so the this. qualifier is required for the value
        /// to land in the field.
        /// </summary>
        public VRMeetingMultiplayerUnSharePdfWithScreenIndexMessage(string senderPlayerId, int serialNum, int screenIndex) : base(senderPlayerId, serialNum)
        {
            this.screenIndex = screenIndex;
        }
    }
    /// <summary>
    /// Carries only the move and scale triple from the PDF messages, without the file, folder, page
    /// or URL fields.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerScaledViewerChangeMessage : VRMeetingMultiplayerBaseMessage
    {
        public float moveX, moveY, scale;
        public VRMeetingMultiplayerScaledViewerChangeMessage(string senderPlayerId, int serialNum, float inMoveX, float inMoveY, float inScale) : base(senderPlayerId, serialNum)
        {
            this.moveX = inMoveX;
            this.moveY = inMoveY;
            this.scale = inScale;
        }
    }

    /// <summary>
    /// The string payload lives in a field named inData, the same name as the constructor
    /// parameter; hence the this. on both assignments, and readers access it as message.inData.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerDraw3DSetDataMessage : VRMeetingMultiplayerBaseMessage
    {
        public string inData;
        /// <summary>
        /// A ulong holds no negative values; the constructor stores the caller's value as is and
        /// reads no clock itself.
        /// </summary>
        public ulong utcTime;
        public VRMeetingMultiplayerDraw3DSetDataMessage(string senderPlayerId, int serialNum, string inData, ulong utcTime) : base(senderPlayerId, serialNum)
        {
            this.inData = inData;
            this.utcTime = utcTime;
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerDraw3DClearDataMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerDraw3DClearDataMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }
    /// <summary>
    /// Identifies a single line by its lineId string, whereas the clear message above carries no id
    /// at all.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerDraw3DDeleteDataMessage : VRMeetingMultiplayerBaseMessage
    {
        public string lineId;
        public VRMeetingMultiplayerDraw3DDeleteDataMessage(string senderPlayerId, int serialNum, string lineId) : base(senderPlayerId, serialNum)
        {
            this.lineId = lineId;
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerDraw3DLocalErasedRequestMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerDraw3DLocalErasedRequestMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }
    /// <summary>
    /// The constructor does not set lineIds, so the field is null after construction and stays so
    /// unless the caller assigns it before the message is used; it is a single string, not an
    /// array.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerDraw3DLocalErasedRespondMessage : VRMeetingMultiplayerBaseMessage
    {
        public string lineIds;
        public VRMeetingMultiplayerDraw3DLocalErasedRespondMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }
    [Serializable]
    public class VRMeetingMultiplayerRequestReloadDraw3DMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerRequestReloadDraw3DMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }
    /// <summary>
    /// The constructor leaves every pen field at its default (false, 0 or 0f), so isPenOpened,
    /// isEraserOpened, the colour parts and activedHand hold real values only once assigned after
    /// construction.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerDraw3DPenMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool isPenOpened;
        public bool isEraserOpened;
        /// <summary>
        /// The colour is kept as four separate floats, one per R, G, B and A channel, rather than
        /// as a Unity Color, and no range is enforced on any of them.
        /// </summary>
        public float penColorR;
        public float penColorG;
        public float penColorB;
        public float penColorA;
        /// <summary>
        /// A plain int whose values the constructor does not constrain.
        /// </summary>
        public int activedHand;
        public VRMeetingMultiplayerDraw3DPenMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerDraw3DPenRequestMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerDraw3DPenRequestMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }

    /// <summary>
    /// The request carries no fields; its respond counterpart below holds the clock data.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerClockCardRequestMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerClockCardRequestMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }
    /// <summary>
    /// The constructor leaves countryName null and utcOffset 0, while showTimeInfo starts true
    /// through its field initializer, which C# runs before the base constructor call; a false value
    /// must be assigned explicitly.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerClockCardRespondMessage : VRMeetingMultiplayerBaseMessage
    {
        public string countryName;
        public int utcOffset;
        public bool showTimeInfo = true;
        public VRMeetingMultiplayerClockCardRespondMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
    /// <summary>
    /// Extends the clock-card response, inheriting countryName, utcOffset and showTimeInfo (true by
    /// default), and adds longitude and latitude, which its constructor also leaves at 0.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerWorldMapClockCardRespondMessage : VRMeetingMultiplayerClockCardRespondMessage
    {
        public float longitude;
        public float latitude;
        /// <summary>
        /// Chains to the clock-card response constructor, which in turn chains to
        /// VRMeetingMultiplayerBaseMessage, so the inherited initializer still sets showTimeInfo to
        /// true for this type.
        /// </summary>
        public VRMeetingMultiplayerWorldMapClockCardRespondMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerClockCardRemoveMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerClockCardRemoveMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }

    [Serializable]
    public class VRMeetingMultiplayerClearAllMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerClearAllMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {
        }
    }

    /// <summary>
    /// The plain version has no fields, so it cannot name a screen; the indexed version below adds
    /// screenIndex for that.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerClearBigScreenContentMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerClearBigScreenContentMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        { }
    }

    [Serializable]
    public class VRMeetingMultiplayerClearBigScreenContentWithScreenIndexMessage : VRMeetingMultiplayerBaseMessage
    {
        public int screenIndex;
        public VRMeetingMultiplayerClearBigScreenContentWithScreenIndexMessage(string senderPlayerId, int serialNum, int screenIndex) : base(senderPlayerId, serialNum)
        {
            this.screenIndex = screenIndex;
        }
    }   

    [Serializable]
    public class VRMeetingMultiplayerRequestReloadBigScreenMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerRequestReloadBigScreenMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        { }
    }

    /// <summary>
    /// Payload-free request, paired with the response below, which carries the currently opened
    /// presentation file id and page index.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerCurrentStatusRequestMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerCurrentStatusRequestMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        { }
    }
    [Serializable]
    public class VRMeetingMultiplayerCurrentStatusResponseMessage : VRMeetingMultiplayerBaseMessage
    {
        public string currentlyOpenedPptFileId;
        public int currentlyOpenedPptPageIndex;
        /// <summary>
        /// Both parameters share their field names, so the this. qualifiers are what copy them into
        /// the fields.
        /// </summary>
        public VRMeetingMultiplayerCurrentStatusResponseMessage(string senderPlayerId, int serialNum, string currentlyOpenedPptFileId, int currentlyOpenedPptPageIndex) : base(senderPlayerId, serialNum)
        {
            this.currentlyOpenedPptFileId = currentlyOpenedPptFileId;
            this.currentlyOpenedPptPageIndex = currentlyOpenedPptPageIndex;
        }
    }
    /// <summary>
    /// An int passed straight through; no set of allowed pose values is enforced here.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerAvatarPoseStateChangeMessage : VRMeetingMultiplayerBaseMessage
    {
        public int avatarPoseState;
        public VRMeetingMultiplayerAvatarPoseStateChangeMessage(string senderPlayerId, int serialNum, int avatarPoseState) : base(senderPlayerId, serialNum)
        {
            this.avatarPoseState = avatarPoseState;
        }
    }
    /// <summary>
    /// The plain close message has no index, while the indexed form below adds screenIndex.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerCloseScreenMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerCloseScreenMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        { }
    }

    [Serializable]
    public class VRMeetingMultiplayerCloseScreenWithScreenIndexMessage : VRMeetingMultiplayerBaseMessage
    {
        public int screenIndex;
        public VRMeetingMultiplayerCloseScreenWithScreenIndexMessage(string senderPlayerId, int serialNum, int screenIndex) : base(senderPlayerId, serialNum)
        {
            this.screenIndex = screenIndex;
        }
    }

    /// <summary>
    /// Uses screenId where the neighbouring indexed messages use screenIndex, so code reading these
    /// payloads must use the correct field name for each type.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerCloseExtraScreenMessage : VRMeetingMultiplayerBaseMessage
    {
        public int screenId;
        public VRMeetingMultiplayerCloseExtraScreenMessage(string senderPlayerId, int serialNum, int screenId) : base(senderPlayerId, serialNum)
        {
            this.screenId = screenId;
        }
    }

    /// <summary>
    /// isOccupiedByRoomCreator is the only extra field compared with the uncast form below, which
    /// carries screenIndex alone.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerCastPDSScreenWithScreenIndexMessage : VRMeetingMultiplayerBaseMessage
    {
        public int screenIndex;
        public bool isOccupiedByRoomCreator;
        /// <summary>
        /// screenIndex keeps its parameter name and so needs this., while the flag arrives as
        /// inIsOccupiedByRoomCreator; both are copied as passed.
        /// </summary>
        public VRMeetingMultiplayerCastPDSScreenWithScreenIndexMessage(string senderPlayerId, int serialNum, int screenIndex, bool inIsOccupiedByRoomCreator) : base(senderPlayerId, serialNum)
        {
            this.screenIndex = screenIndex;
            this.isOccupiedByRoomCreator = inIsOccupiedByRoomCreator;
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexMessage : VRMeetingMultiplayerBaseMessage
    {
        public int screenIndex;
        public VRMeetingMultiplayerUnCastPDSScreenWithScreenIndexMessage(string senderPlayerId, int serialNum, int screenIndex) : base(senderPlayerId, serialNum)
        {
            this.screenIndex = screenIndex;
        }
    }

    /// <summary>
    /// A single float stored as given; the constructor does not clamp it to any range.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerSetMovieVolumeMessage : VRMeetingMultiplayerBaseMessage
    {
        public float movie01Volume;
        public VRMeetingMultiplayerSetMovieVolumeMessage(string senderPlayerId, int serialNum, float movie01Volume) : base(senderPlayerId, serialNum)
        {
            this.movie01Volume = movie01Volume;
        }
    }

    /// <summary>
    /// Same pattern as the movie volume message, for webView01Volume, again without clamping.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerSetWebViewVolumeMessage : VRMeetingMultiplayerBaseMessage
    {
        public float webView01Volume;
        public VRMeetingMultiplayerSetWebViewVolumeMessage(string senderPlayerId, int serialNum, float webView01Volume) : base(senderPlayerId, serialNum)
        {
            this.webView01Volume = webView01Volume;
        }
    }

    /// <summary>
    /// Shares the syncId field with the cursor type message below, so both carry the same key
    /// alongside either an x, y position or a type value.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerWebViewCursorPosMessage : VRMeetingMultiplayerBaseMessage
    {
        public string syncId;
        public float x;
        public float y;
        public VRMeetingMultiplayerWebViewCursorPosMessage(string senderPlayerId, int serialNum, string syncId, float x, float y) : base(senderPlayerId, serialNum)
        {
            this.syncId = syncId;
            this.x = x;
            this.y = y;
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerWebViewCursorTypeMessage : VRMeetingMultiplayerBaseMessage
    {
        public string syncId;
        /// <summary>
        /// A raw int rather than an enum, so any integer passes through unchanged.
        /// </summary>
        public int type;
        public VRMeetingMultiplayerWebViewCursorTypeMessage(string senderPlayerId, int serialNum, string syncId, int type) : base(senderPlayerId, serialNum)
        {
            this.syncId = syncId;
            this.type = type;
        }
    }

    /// <summary>
    /// Carries only a scene name string, stored as passed; nothing here checks the name against any
    /// scene list.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerChangeEnvironmentMessage : VRMeetingMultiplayerBaseMessage
    {
        public string sceneName;
        public VRMeetingMultiplayerChangeEnvironmentMessage(string senderPlayerId, int serialNum, string sceneName) : base(senderPlayerId, serialNum)
        {
            this.sceneName = sceneName;
        }
    }

    /// <summary>
    /// The pair originalSenderId and originalSerialNum has the same types as the sender id and
    /// serial number every message here hands to its base, so an ack can point at one earlier
    /// message while its own base values describe the ack itself. Example: a message from player A
    /// with serial 7 is answered by an ack holding A and 7.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerAckMessage : VRMeetingMultiplayerBaseMessage
    {
        public string originalSenderId;
        public int originalSerialNum;
        public VRMeetingMultiplayerAckMessage(string senderPlayerId, int serialNum, string originalSenderId, int originalSerialNum) : base(senderPlayerId, serialNum)
        {
            this.originalSenderId = originalSenderId;
            this.originalSerialNum = originalSerialNum;
        }
    }


    /// <summary>
    /// Holds an animator id and a value, both kept as unparsed strings.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerLightAnimChangeMessage : VRMeetingMultiplayerBaseMessage
    {
        public string animatorId;
        public string animatorValue;
        public VRMeetingMultiplayerLightAnimChangeMessage(string senderPlayerId, int serialNum, string animatorId, string animatorValue) : base(senderPlayerId, serialNum)
        {
            this.animatorId = animatorId;
            this.animatorValue = animatorValue;
        }
    }


    /// <summary>
    /// The constructor sets only turnOnAppearanceKey; animatorValue stays null unless it is
    /// assigned after construction.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerChangeRoomAppearanceMessage : VRMeetingMultiplayerBaseMessage
    {
        public bool turnOnAppearanceKey;
        public string animatorValue;
        public VRMeetingMultiplayerChangeRoomAppearanceMessage(string senderPlayerId, int serialNum, bool turnOnAppearanceKey) : base(senderPlayerId, serialNum)
        {
            this.turnOnAppearanceKey = turnOnAppearanceKey;
        }
    }

    /// <summary>
    /// Carries no fields; its type, together with the sender id and serial number passed to the
    /// base, is all it conveys.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerAliveMessage : VRMeetingMultiplayerBaseMessage
    {
        public VRMeetingMultiplayerAliveMessage(string senderPlayerId, int serialNum) : base(senderPlayerId, serialNum)
        {

        }
    }

    /// <summary>
    /// Shares a web view by id, URL, content provider, live flag and play time; the unshare message
    /// below identifies the same view by WebviewId only.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerShareWebViewMessage : VRMeetingMultiplayerBaseMessage
    {
        public string WebviewId;
        public string Url;
        public string ContentProvider;
        public bool IsLive;
        /// <summary>
        /// A float stored as given; nothing here checks for negative values or ties it to IsLive.
        /// </summary>
        public float PlayTime;

        /// <summary>
        /// The parameters differ from the fields only in case, such as webviewId and WebviewId; the
        /// order runs id, url, provider, isLive, playTime, so the three strings are adjacent and a
        /// swap among them compiles.
        /// </summary>
        public VRMeetingMultiplayerShareWebViewMessage(string senderPlayerId, int serialNum, string webviewId, string url, string contentProvider, bool isLive, float playTime) : base(senderPlayerId, serialNum)
        {
            this.WebviewId = webviewId;
            this.Url = url;
            this.ContentProvider = contentProvider;
            this.IsLive = isLive;
            this.PlayTime = playTime;
        }
    }
    [Serializable]
    public class VRMeetingMultiplayerUnShareWebViewMessage : VRMeetingMultiplayerBaseMessage
    {
        public string WebviewId;
        public VRMeetingMultiplayerUnShareWebViewMessage(string senderPlayerId, int serialNum, string webviewId) : base(senderPlayerId, serialNum)
        {
            this.WebviewId = webviewId;
        }
    }

    /// <summary>
    /// Carries one subregion id string; the parameter shares the field's name, so this. is needed
    /// for the value to reach the field.
    /// </summary>
    [Serializable]
    public class VRMeetingMultiplayerEnterSubregionMessage : VRMeetingMultiplayerBaseMessage
    {
        public string enterSubregionId;

        public VRMeetingMultiplayerEnterSubregionMessage(string senderPlayerId, int serialNum, string enterSubregionId) : base(senderPlayerId, serialNum)
        {
            this.enterSubregionId = enterSubregionId;
        }
    }
}   
