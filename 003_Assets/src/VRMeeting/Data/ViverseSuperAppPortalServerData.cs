namespace VRMeeting.Data
{
    // Super app portal record as the Viverse portal service returns it.
    [System.Serializable]
    public class ViverseSuperAppPortalServerData : AltatroSuperAppPortalServerData
    {
    }
}
