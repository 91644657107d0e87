namespace VRMeeting.Data
{
    /// <summary>
    /// Creating ties a portal to a room and an owner. Update and delete identify an existing portal
    /// by guid instead.
    /// </summary>
    [System.Serializable]
    public class CreateViverseSuperAppPortalInputData : CommonViverseSuperAppPortalInputData
    {
        public string roomToken;
        public string ownerId;
        public string ownerName;
    }

    [System.Serializable]
    public class UpdateViverseSuperAppPortalInputData : CommonViverseSuperAppPortalInputData
    {
        public string guid;
    }

    [System.Serializable]
    public class DeleteViverseSuperAppPortalInputData
    {
        public string guid;
    }

    [System.Serializable]
    public class GetViverseSuperAppPortalsInputData
    {
        public string roomToken;
    }

    [System.Serializable]
    public class GetViverseSuperAppPortalsReturnData
    {
        public ViverseSuperAppPortalServerData[] portals;
    }

    [System.Serializable]
    public class AddSignageObjectInputModel
    {
        public string signageObjId;                // The objId of the signage (Image or Video)
        public string roomToken;                   // The id of a room
        public string mediaUrl;                    // Image url or video url
        public string extraData;                   // Custom signage properties
    }

    /// <summary>
    /// Removal needs only the numeric instance id, not the objId or the room.
    /// </summary>
    [System.Serializable]
    public class RemoveSignageObjectInputModel
    {
        public long id;                            // The id of a signage instance
    }

    [System.Serializable]
    public class RetrieveSignageObjectInputModel
    {
        public string roomToken;                   // The id of a room
    }

    /// <summary>
    /// An update resends every Add field, plus the id of the instance being changed.
    /// </summary>
    [System.Serializable]
    public class UpdateSignageObjectInputModel : AddSignageObjectInputModel
    {
        public long id;                            // The id of a signage instance
    }
}
