using VRMeeting.Menu.Annotation;
using VRMeeting.Session;

namespace VRMeeting.PDS.Tool.Annotation
{
    public class PDSNewAnnotationMenuModel : AnnotationMenuModel
    {
        /// <summary>
        /// Clears the editor of the current data; does nothing when GetData gives null.
        /// </summary>
        public void ClearEditorData()
        {
            SingleAnnotationData data = GetData();
            if (null != data)
            {
                data.editingUserId = "";
            }
        }
    }
}
