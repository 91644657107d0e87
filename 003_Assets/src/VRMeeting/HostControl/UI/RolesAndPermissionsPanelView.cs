/*
 * Holds the serialized widget references of the roles-and-permissions panel. Callers use its
 * setters to show or hide parts, fill counts and the space name, and read or write the search
 * field. Most setters return quietly when their reference is unassigned and call SetActive only
 * when the state actually changes. User rows are built elsewhere and passed in to be reparented
 * under one of two list roots.
 */
using UnityEngine;
using TMPro;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.GroupTeleportSummon;

namespace VRMeeting.HostControl.UI {
    public class RolesAndPermissionsPanelView : MonoBehaviour
    {
        [SerializeField]
        private GameObject loadingObj;
        [SerializeField]
        private InteractButton closeBtn;
        [SerializeField]
        private RectTransform userItemRoot;
        [SerializeField]
        private TextMeshProUGUI inRoomUserNumberText;
        [SerializeField]
        private RectTransform invitedUserItemRoot;
        [SerializeField]
        private TextMeshProUGUI invitedUserNumberText;
        [SerializeField]
        private TextMeshProUGUI spaceNameText;
        [SerializeField]
        private InteractButton removeAllBtn;
        [SerializeField]
        private InteractButton mobileCloseBtn;
        [SerializeField]
        private GameObject optionMenuBtnRootObj;
        [SerializeField]
        private GameObject optionMenuRootObj;
        [SerializeField]
        private GameObject separateGroupObj;
        [Space]
        [Header("Search Function")]
        [SerializeField]
        private TMP_InputField searchFieldText;
        [SerializeField]
        private InteractButton searchBtn;
        [SerializeField]
        private InteractButton stopSearchBtn;
        [SerializeField]
        private GameObject noSearchResultObj;

        /// <summary>
        /// Returns early if unassigned or already in the requested state, so repeated calls skip
        /// redundant SetActive calls and the enable or disable callbacks they trigger; the other
        /// toggles follow the same pattern.
        /// </summary>
        public void SetLoadingObjActive(bool isActive)
        {
            if (null == loadingObj)
            {
                return;
            }
            if (loadingObj.activeSelf == isActive)
            {
                return;
            }

            loadingObj.SetActive(isActive);
        }
        public void SetCloseBtnActive(bool isActive)
        {
            if (null == closeBtn)
            {
                return;
            }
            if (closeBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            closeBtn.gameObject.SetActive(isActive);
        }
        public void SetRemoveAllBtnActive(bool isActive)
        {
            if (null == removeAllBtn)
            {
                return;
            }
            if (removeAllBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            removeAllBtn.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// SetParent keeps the world transform by default, so the local scale, rotation and
        /// position are reset afterwards to make the item take the root's frame. Assumes itemObj
        /// and userItemRoot are assigned.
        /// </summary>
        public void AddUserItemObj(GameObject itemObj)
        {
            itemObj.transform.SetParent(userItemRoot);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localEulerAngles = Vector3.zero;
            itemObj.transform.localPosition = Vector3.zero;
        }
        /// <summary>
        /// Example: ("In room", 3, 10) shows "In room (3/10)"; the overload without a capacity
        /// shows "In room (3)".
        /// </summary>
        public void SetRoomUserNumber(string strContent, int number, int roomCapacityNum)
        {
            if(null != inRoomUserNumberText)
            {
                inRoomUserNumberText.text = string.Format(string.Format("{0} ({1}/{2})", strContent, number, roomCapacityNum));
            }
        }
        public void SetRoomUserNumber(string strContent, int number)
        {
            if (null != inRoomUserNumberText)
            {
                inRoomUserNumberText.text = string.Format(string.Format("{0} ({1})", strContent, number));
            }
        }
        /// <summary>
        /// Same reset as AddUserItemObj, but under the invited list root.
        /// </summary>
        public void AddInvitedUserItemObj(GameObject itemObj)
        {
            itemObj.transform.SetParent(invitedUserItemRoot);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localEulerAngles = Vector3.zero;
            itemObj.transform.localPosition = Vector3.zero;
        }
        public void SetInvitedUserNumber(string strContent, int number)
        {
            if (null != invitedUserNumberText)
            {
                invitedUserNumberText.text = string.Format(string.Format("{0} ({1})", strContent, number));
            }
        }
        public void SetSpaceName(string name)
        {
            if(null != spaceNameText)
            {
                spaceNameText.text = name;
            }
        }
        /// <summary>
        /// Hides the whole invited list, together with every row under it, by toggling its root.
        /// </summary>
        public void SetInvitedUserListRootActive(bool isActive)
        {
            if (null == invitedUserItemRoot)
            {
                return;
            }
            if (invitedUserItemRoot.gameObject.activeSelf == isActive)
            {
                return;
            }

            invitedUserItemRoot.gameObject.SetActive(isActive);
        }
        public void SetMobileCloseBtnActive(bool isActive) 
        {
            if (null == mobileCloseBtn)
            {
                return;
            }
            if (mobileCloseBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            mobileCloseBtn.gameObject.SetActive(isActive);
        }
        public void SetOptionMenuBtnRootActive(bool isActive)
        {
            if(null == optionMenuBtnRootObj)
            {
                return;
            }
            if(optionMenuBtnRootObj.activeSelf == isActive)
            {
                return;
            }

            optionMenuBtnRootObj.SetActive(isActive);
        }
        public void SetOptionMenuRootActive(bool isActive)
        {
            if (null == optionMenuRootObj)
            {
                return;
            }
            if (optionMenuRootObj.activeSelf == isActive)
            {
                return;
            }

            optionMenuRootObj.SetActive(isActive);
        }
        /// <summary>
        /// Reports false when the menu object is unassigned, so callers need no null check.
        /// </summary>
        public bool IsOptionMenuActive
        {
            get { return optionMenuRootObj != null && optionMenuRootObj.activeSelf;  }
        }

        /// <summary>
        /// Returns the raw reference, which is null if the field was never assigned.
        /// </summary>
        public TMP_InputField GetSearchField()
        {            
            return this.searchFieldText;
        }
        /// <summary>
        /// Returns an empty string when the field is unassigned, so callers never get null.
        /// </summary>
        public string GetSearchFieldText()
        {
            if(null == searchFieldText)
            {
                return "";
            }
            return searchFieldText.text;
        }
        /// <summary>
        /// SetTextWithoutNotify changes the text without raising the field's value-changed event,
        /// so listeners that react to typing are not triggered by code-driven updates.
        /// </summary>
        public void SetSearchFieldText(string text)
        {
            if(null != searchFieldText)
            {
                searchFieldText.SetTextWithoutNotify(text);
            }
        }
        public void SetSearchBtnActive(bool isActive)
        {
            if (null == searchBtn)
            {
                return;
            }
            if (searchBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            searchBtn.gameObject.SetActive(isActive);
        }
        public void SetStopSearchBtnActive(bool isActive)
        {
            if (null == stopSearchBtn)
            {
                return;
            }
            if (stopSearchBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            stopSearchBtn.gameObject.SetActive(isActive);
        }
        public void SetNoSearchResultObjActive(bool isActive)
        {
            if (null == noSearchResultObj)
            {
                return;
            }
            if (noSearchResultObj.activeSelf == isActive)
            {
                return;
            }

            noSearchResultObj.SetActive(isActive);
        }        

        /// <summary>
        /// Reads the static permission check on every call and writes the result straight to the
        /// group object, without the null or change guard the other setters use.
        /// </summary>
        public void EnableSeparateGroupIfAllowed()
        {
            bool enableFlag = GroupTeleportSummonDevice.IsSeparateGroupAllowed() ? true : false;
            separateGroupObj.SetActive(enableFlag);
        }
    }
}
