using UnityEngine;

/// <summary>
/// 實現 多人同步的 封包訊息 結構物件
/// 
/// 參考 NetworkUtility.cs
/// 
/// 實現
/// 1. MultiplayerBaseMessage : 多人系統的封包結構資料 (Base)
/// X 2. MultiplayerSyncObjectTransformMessage 
/// X 3. MultiplayerHitTargetObjectMessage 
/// 4. MultiplayerObjectInteractionMessage 
/// 5. MultiplayerObjectOwnerChangedMessage
/// 6. MultiplayerMasterObjectChangedMessage 
/// </summary>

namespace CommonComponent.Multiplayer
{
    /// <summary>
    /// 多人系統 所使用的 封包傳送訊息結構
    /// （for network event call back)
    /// </summary>
    [System.Serializable]
    public class MultiplayerBaseMessage
    {
        /// <summary>
        /// Every derived message carries these two fields, because each subclass constructor passes
        /// them on to this base constructor.
        /// </summary>
        public string senderPlayerId;
        public int serialNum;

        public MultiplayerBaseMessage(string senderPlayerId, int serialNum)
        {
            this.senderPlayerId = senderPlayerId;
            this.serialNum = serialNum;
        }
    }

    /// <summary>
    /// 傳遞 objectinteraction event 的 封包資料
    /// </summary>
    [System.Serializable]
    public class MultiplayerObjectInteractionMessage : MultiplayerBaseMessage
    {
        public string objectId;
        public int interactionId;
        public object[] parameters;
        /// <summary>
        /// The parameters array reference is stored exactly as passed, so a null argument stays
        /// null.
        /// </summary>
        public MultiplayerObjectInteractionMessage(string senderPlayerId, int serialNum, string objectId, int interactionId, object[] parameters) : base(senderPlayerId, serialNum)
        {
            this.objectId = objectId;
            this.interactionId = interactionId;
            this.parameters = parameters;
        }
    }

    /// <summary>
    /// 傳遞 object owner changed 的 封包資料
    /// （for new owner -> update real object UserData)
    /// </summary>
    [System.Serializable]
    public class MultiplayerObjectOwnerChangedMessage : MultiplayerBaseMessage
    {
        public string objectId;
        public string newOwnerId;

        public MultiplayerObjectOwnerChangedMessage(string senderPlayerId, int serialNum, string objectId, string newOwnerId) : base(senderPlayerId, serialNum)
        {
            this.objectId = objectId;
            this.newOwnerId = newOwnerId;
        }
    }

    /// <summary>
    /// Besides the base sender and serial fields, this message carries only the id of the object
    /// that became master.
    /// </summary>
    [System.Serializable]
    public class MultiplayerMasterObjectChangedMessage : MultiplayerBaseMessage
    {
        public string objectId;

        public MultiplayerMasterObjectChangedMessage(string senderPlayerId, int serialNum, string objectId) : base(senderPlayerId, serialNum)
        {
            this.objectId = objectId;
        }
    }

    /// <summary>
    /// 傳遞 Force Leave Room 的 封包資料
    /// </summary>
    [System.Serializable]
    public class MultiplayerForceLeaveRoomMessage : MultiplayerBaseMessage
    {
        public string targetUserId;
        public ForceLeaveRoomReason reason;

        public MultiplayerForceLeaveRoomMessage(string senderPlayerId, int serialNum, string targetUserId, ForceLeaveRoomReason reason) : base(senderPlayerId, serialNum)
        {
            this.targetUserId = targetUserId;
            this.reason = reason;
        }

        /// <summary>
        /// This overload has no target user. It sets targetUserId to a non-null value, so readers
        /// never see null there.
        /// </summary>
        public MultiplayerForceLeaveRoomMessage(string senderPlayerId, int serialNum, ForceLeaveRoomReason reason) : base(senderPlayerId, serialNum)
        {
            this.targetUserId = "";
            this.reason = reason;
        }
    }
}
