namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// View of the file browser panel: the blocker shown while the file list is loading.
    /// </summary>
    public class PDSPanelFileBrowserView : PDSUiStackObjView
    {
    }
}
