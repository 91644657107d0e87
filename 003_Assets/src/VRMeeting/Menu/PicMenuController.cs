using UnityEngine;
using static VRMeeting.Events.UI.FileOpUiEvents;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Shows a shared picture on the big screen: the model downloads the picture file, the view shows it.
    /// </summary>
    public class PicMenuController : DisplayScreenMenuController
    {
        private PicMenuModel picMenuModel;

        protected override void CreateMenuModel()
        {
            picMenuModel = new PicMenuModel();
        }

        public void ShowPic(string filename, string underFolder, FileBlobInfoData blobInfoData, string senderId)
        {
            Debug.Log("[PicMenuController][ShowPic] " + filename + " shared by " + senderId);
            // senderId is only logged. The model remembers the file, folder and blob info of this
            // latest request.
            picMenuModel.ShowPic(filename, underFolder, blobInfoData, OnPicDownloaded);
        }

        private void OnPicDownloaded(byte[] data, string landingPath)
        {
            // The download finishes later, so the controller may have been destroyed by then.
            // Unity's overloaded == reports a destroyed object as null, and showing the image on
            // it would touch a dead component.
            if (this == null)
            {
                return;
            }
            ShowImageData(data);
        }
    }
}
