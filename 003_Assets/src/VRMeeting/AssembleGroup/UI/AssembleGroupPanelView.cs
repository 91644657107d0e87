/*
 * Passive view for the assemble-group panel. It holds the loading indicator, the close buttons,
 * the user and tag lists, the count labels, the search controls and the assemble button, and a
 * controller drives it through setters. Each Set...Active method returns early when its object is
 * unassigned or already in the requested state, so it calls SetActive only on a real change. Item
 * objects built elsewhere are reparented under one of two list roots with their local transform
 * reset. The view keeps no state beyond its serialized references.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.AssembleGroup.UI
{
    public class AssembleGroupPanelView : MonoBehaviour
    {

        [SerializeField] private GameObject loadingObj;

        [SerializeField] private InteractButton closeBtn;

        [SerializeField] private InteractButton mobileCloseBtn;

        /// <summary>
        /// Parent for user rows added through AddUserItemObj; tagItemRoot plays the same role for
        /// tag items.
        /// </summary>
        [SerializeField] private RectTransform userItemRoot;

        [SerializeField] private RectTransform tagItemRoot;

        /// <summary>
        /// Shows the in-room user count against room capacity; filled by SetRoomUserNumber.
        /// </summary>
        [SerializeField] private TextMeshProUGUI inRoomUserNumberText;

        [SerializeField] private TextMeshProUGUI selectedUserNumberText;

        [SerializeField] private GameObject noSelectedUserObj;

        [SerializeField] private InteractButton clearAllBtn;


        [SerializeField] private InteractButton selectAllBtn;

        [SerializeField] private InteractButton deselectAllBtn;

        /// <summary>
        /// The assemble button is enabled or disabled in place rather than shown or hidden, unlike
        /// the other buttons here.
        /// </summary>
        [SerializeField] private InteractButton assembleBtn;

        /// <summary>
        /// The text component whose contents GetSearchFieldText reads and SetSearchFieldText
        /// writes.
        /// </summary>
        [SerializeField] private TextMeshProUGUI searchFieldText;


        [SerializeField] private InteractButton searchBtn;

        [SerializeField] private InteractButton stopSearchBtn;

        [SerializeField] private GameObject noSearchResultObj;

        public void SetLoadingObjActive(bool isActive)
        {
            if (loadingObj == null || loadingObj.activeSelf == isActive)
            {
                return;
            }

            loadingObj.SetActive(isActive);
        }

        public void SetCloseBtnActive(bool isActive)
        {
            if (closeBtn == null || closeBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            closeBtn.gameObject.SetActive(isActive);
        }

        public void SetMobileCloseBtnActive(bool isActive)
        {
            if (mobileCloseBtn == null || mobileCloseBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            mobileCloseBtn.gameObject.SetActive(isActive);
        }

        public void SetRoomUserNumber(string strContent, int number, int roomCapacityNum)
        {
            if (inRoomUserNumberText != null)
            {
                // Formats the label and the two numbers, so "Members", 5 and 20 give "Members
                // (5/20)".
                inRoomUserNumberText.text = string.Format(
                    string.Format("{0} ({1}/{2})", strContent, number, roomCapacityNum));
            }
        }

        public void SetSelectedUserNumber(string strContent, int number)
        {
            if (selectedUserNumberText != null)
            {
                // Formats the label with the count, so "Selected" and 3 give "Selected (3)".
                selectedUserNumberText.text = string.Format(
                    string.Format("{0} ({1})", strContent, number));
            }
        }

        public void AddUserItemObj(GameObject itemObj)
        {
            // SetParent keeps the world transform by default, so the three resets below are needed
            // to place the item at the root's origin with unit scale and no rotation.
            itemObj.transform.SetParent(userItemRoot);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localEulerAngles = Vector3.zero;
            itemObj.transform.localPosition = Vector3.zero;
        }

        public void AddTagItemObj(GameObject itemObj)
        {
            // Same reparenting and local reset as AddUserItemObj, but under the tag list root.
            itemObj.transform.SetParent(tagItemRoot);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localEulerAngles = Vector3.zero;
            itemObj.transform.localPosition = Vector3.zero;
        }

        public void SetNoSelectedUserObjActive(bool isActive)
        {
            if (noSelectedUserObj == null || noSelectedUserObj.activeSelf == isActive)
            {
                return;
            }

            noSelectedUserObj.SetActive(isActive);
        }


        public void SetClearAllBtnActive(bool isActive)
        {
            if (clearAllBtn == null || clearAllBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            clearAllBtn.gameObject.SetActive(isActive);
        }

        public void SetSelectAllBtnActive(bool isActive)
        {
            if (selectAllBtn == null || selectAllBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            selectAllBtn.gameObject.SetActive(isActive);
        }

        public void SetDeselectAllBtnActive(bool isActive)
        {
            if (deselectAllBtn == null || deselectAllBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            deselectAllBtn.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Skips the call when IsEnable already matches; otherwise the button's enabled state and
        /// its collider change together.
        /// </summary>
        public void SetAssembleBtnEnable(bool isEnable)
        {
            if (assembleBtn == null || assembleBtn.IsEnable == isEnable)
            {
                return;
            }

            // The button state and the collider are switched together, so a disabled button also
            // stops responding through its collider.
            assembleBtn.SetBtnEnable(isEnable);
            assembleBtn.SetColliderEnable(isEnable);
        }

        /// <summary>
        /// Returns an empty string when no search text component is assigned, so callers never
        /// receive null from this method.
        /// </summary>
        public string GetSearchFieldText()
        {
            if (searchFieldText != null)
            {
                return searchFieldText.text;
            }

            return "";
        }


        public void SetSearchFieldText(string text)
        {
            if (searchFieldText != null)
            {
                searchFieldText.text = text;
            }
        }

        public void SetSearchBtnActive(bool isActive)
        {
            if (searchBtn == null || searchBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            searchBtn.gameObject.SetActive(isActive);
        }

        public void SetStopSearchBtnActive(bool isActive)
        {
            if (stopSearchBtn == null || stopSearchBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            stopSearchBtn.gameObject.SetActive(isActive);
        }

        public void SetNoSearchResultObjActive(bool isActive)
        {
            if (noSearchResultObj == null || noSearchResultObj.activeSelf == isActive)
            {
                return;
            }

            noSearchResultObj.SetActive(isActive);
        }
    }
}
