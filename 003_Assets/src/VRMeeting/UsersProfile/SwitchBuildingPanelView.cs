/*
 * Wraps the switch-building panel's serialized UI objects behind setters that the controller
 * calls. Most setters change active state only when it differs from the requested one, and the
 * loading, org-name, canvas and button setters do nothing when their reference is unassigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.UsersProfile
{
    public class SwitchBuildingPanelView : MonoBehaviour
    {
        [SerializeField] private Canvas canvas = null;
        [SerializeField] private GameObject loadingObj = null;
        [SerializeField] private RectTransform contentRect = null;

        [SerializeField] private GameObject orgMenuRoot = null;
        [SerializeField] private GridLayoutGroup layoutGroup = null;
        [SerializeField] private TextMeshProUGUI orgNameText = null;
        
        [SerializeField] private InteractButton backBtn = null;
        [SerializeField] private InteractButton signOutBtn = null;
        [SerializeField] private InteractButton closeBtn = null;
        [SerializeField] private InteractButton mobileCloseBtn = null;

        public void SetRootScale(Vector3 scale)
        {
            gameObject.transform.localScale = scale;
        }
        
        public void SetCanvasScale(Vector3 scale)
        {
            if (canvas != null)
            {
                canvas.transform.localScale = scale;
            }
        }

        /// <summary>
        /// Turns this view's own GameObject on or off; the controller uses it to show the panel
        /// once a list is built.
        /// </summary>
        public void SetDialogEnable(bool isEnable)
        {
            if (gameObject.activeSelf != isEnable)
            {
                gameObject.SetActive(isEnable);
            }
        }
        
        public void SetLoadingObjEnable(bool isEnable)
        {
            if (loadingObj == null)
            {
                return;
            }
            
            if (loadingObj.activeSelf != isEnable)
            {
                loadingObj.SetActive(isEnable);
            }
        }

        /// <summary>
        /// Only the y components change: UpperCenter sets anchors and pivot to 1 so content grows
        /// down from the top, MiddleCenter sets them to 0.5 so it stays centred; any other anchor
        /// leaves the rect as it is.
        /// </summary>
        public void UpdateScrollViewAlignment(TextAnchor textAnchor)
        {
            if (textAnchor == TextAnchor.UpperCenter)
            {
                contentRect.anchorMax = new Vector2(contentRect.anchorMax.x, 1);
                contentRect.anchorMin = new Vector2(contentRect.anchorMin.x, 1);
                contentRect.pivot = new Vector2(contentRect.pivot.x, 1);
            }
            else if (textAnchor == TextAnchor.MiddleCenter)
            {
                contentRect.anchorMax = new Vector2(contentRect.anchorMax.x, 0.5f);
                contentRect.anchorMin = new Vector2(contentRect.anchorMin.x, 0.5f);
                contentRect.pivot = new Vector2(contentRect.pivot.x, 0.5f);
            }
        }

        /// <summary>
        /// Unlike the button setters this one assumes orgMenuRoot is assigned.
        /// </summary>
        public void SetOrgMenuEnable(bool isEnable)
        {
            if (orgMenuRoot.activeSelf != isEnable)
            {
                orgMenuRoot.SetActive(isEnable);
            }
        }
        
        /// <summary>
        /// The grid constraint is capped at 4: 2 orgs give 2, 7 orgs give 4.
        /// </summary>
        public void UpdateOrgMenuLayout(int orgCount)
        {
            const int constraintMaxCount = 4;
            layoutGroup.constraintCount = orgCount < constraintMaxCount ? orgCount : constraintMaxCount;
        }
        
        public void SetOrgName(string orgName)
        {
            if (null != orgNameText)
            {
                orgNameText.text = orgName;
            }
        }
        
        /// <summary>
        /// An unassigned button or one already in the requested state is left alone; the other
        /// three button setters follow the same rule.
        /// </summary>
        public void SetBackBtnActive(bool isActive)
        {
            if (backBtn == null || backBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            backBtn.gameObject.SetActive(isActive);
        }

        public void SetSignOutBtnActive(bool isActive)
        {
            if (signOutBtn == null || signOutBtn.gameObject.activeSelf == isActive)
            {
                return;
            }

            signOutBtn.gameObject.SetActive(isActive);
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
    }
}
