/*
 * Holds the status drop-down's header text, status icons, list root, arrow buttons, user id row
 * and input button, and applies the controller's show, hide and text changes to them. Each
 * activation setter returns early when its reference is unassigned or already in the requested
 * state, so repeated calls with the same value do nothing.
 */
using VRMeeting.Menu.InteractionMenu;
using TMPro;
using UnityEngine;

namespace VRMeeting.UsersProfile
{
    public class UserStatusDropDownView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI selectedStatusText;
        /// <summary>
        /// These are five separate status icons. The controller activates one per status and uses
        /// the away icon for BeRightBack.
        /// </summary>
        [SerializeField] private GameObject statusOnlineIconObj;
        [SerializeField] private GameObject statusAwayIconObj;
        [SerializeField] private GameObject statusBusyIconObj;
        [SerializeField] private GameObject statusDoNotDisturbIconObj;
        [SerializeField] private GameObject statusOfflineIconObj;
        [SerializeField] private GameObject dropDownRootObj;
        /// <summary>
        /// The arrow buttons are switched through their GameObjects; the controller shows exactly
        /// one of the two at a time.
        /// </summary>
        [SerializeField] private InteractButton dropDownUpBtn;
        [SerializeField] private InteractButton dropDownDownBtn;
        /// <summary>
        /// This row is hidden while the list is open.
        /// </summary>
        [SerializeField] private GameObject idRootObj;
        [SerializeField] private InteractButton inputBtn;

        /// <summary>
        /// Does nothing when the text reference is unassigned.
        /// </summary>
        public void SetSelectedStatus(string strContent)
        {
            if (selectedStatusText != null)
            {
                selectedStatusText.text = strContent;
            }
        }

        public void SetStatusOnlineIconActive(bool isActive)
        {
            if(statusOnlineIconObj == null || statusOnlineIconObj.activeSelf == isActive)
            {
                return;
            }
            statusOnlineIconObj.SetActive(isActive);
        }

        public void SetStatusAwayIconActive(bool isActive)
        {
            if (statusAwayIconObj == null || statusAwayIconObj.activeSelf == isActive)
            {
                return;
            }
            statusAwayIconObj.SetActive(isActive);
        }

        public void SetStatusBusyIconActive(bool isActive)
        {
            if (statusBusyIconObj == null || statusBusyIconObj.activeSelf == isActive)
            {
                return;
            }
            statusBusyIconObj.SetActive(isActive);
        }

        public void SetStatusDoNotDisturbIconActive(bool isActive)
        {
            if (statusDoNotDisturbIconObj == null || statusDoNotDisturbIconObj.activeSelf == isActive)
            {
                return;
            }
            statusDoNotDisturbIconObj.SetActive(isActive);
        }

        public void SetStatusOfflineIconActive(bool isActive)
        {
            if (statusOfflineIconObj == null || statusOfflineIconObj.activeSelf == isActive)
            {
                return;
            }
            statusOfflineIconObj.SetActive(isActive);
        }

        public void SetDropDownObjActive(bool isActive)
        {
            if(dropDownRootObj == null || dropDownRootObj.activeSelf == isActive)
            {
                return;
            }
            dropDownRootObj.SetActive(isActive);
        }

        public void SetDropDownUpBtnActive(bool isActive)
        {
            if(dropDownUpBtn == null || dropDownUpBtn.gameObject.activeSelf == isActive)
            {
                return;
            }
            dropDownUpBtn.gameObject.SetActive(isActive);
        }

        public void SetDropDownDownBtnActive(bool isActive)
        {
            if (dropDownDownBtn == null || dropDownDownBtn.gameObject.activeSelf == isActive)
            {
                return;
            }
            dropDownDownBtn.gameObject.SetActive( isActive);
        }

        public void SetUserIdRootActive(bool isActive)
        {
            if(idRootObj == null || idRootObj.activeSelf == isActive)
            {
                return;
            }
            idRootObj.SetActive( isActive);
        }

        /// <summary>
        /// DisableBtnStateToHover and ForceBtnStateToPressed receive the same flag, so passing true
        /// holds the button pressed with hover turned off, and passing false releases both.
        /// ForceTextColorFollowBtnState is passed true in both cases.
        /// </summary>
        public void SetInputBtnForcePressed(bool isPressed)
        {
            if(inputBtn != null)
            {
                inputBtn.DisableBtnStateToHover(isPressed);
                inputBtn.ForceTextColorFollowBtnState(true);
                inputBtn.ForceBtnStateToPressed(isPressed);
            }
        }
    }
}
