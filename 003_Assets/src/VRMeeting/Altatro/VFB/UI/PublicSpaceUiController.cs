using UnityEngine;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.Altatro.VFB.UI
{
    /// <summary>
    /// The public space list panel; remembers from which UI it was opened (dashboard, bulletin, user profile ...).
    /// </summary>
    public class PublicSpaceUiController : MonoBehaviour
    {
        private PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI openFromUi;

        public PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI OpenFromUi
        {
            get { return openFromUi; }
        }

        public void SetOpenFromUi(PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inOpenFromUi)
        {
            Debug.Log("[PublicSpaceUiController][SetOpenFromUi] " + inOpenFromUi);
            openFromUi = inOpenFromUi;
        }
    }
}
