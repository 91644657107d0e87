using UnityEngine;

namespace VRMeeting.NoneVR.UICanvas
{
    // An item of the "my share" list of the viewer's content window panel.
    public class ViewerMyShareItemController : MonoBehaviour
    {
    }
}
