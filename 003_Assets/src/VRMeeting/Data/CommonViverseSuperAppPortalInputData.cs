namespace VRMeeting.Data
{
    // Fields shared by the create and update requests of the Viverse portal service.
    [System.Serializable]
    public class CommonViverseSuperAppPortalInputData : CommonAltatroSuperAppPortalInputData
    {
    }
}
