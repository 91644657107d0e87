/*
 * A dropdown item for one organization. Given an org id-and-name as data, it looks up that
 * organization in the signed-in user's org list, shows a default icon, and starts downloading the
 * org image when a URL is present. It also sets the user's role text for that org. A successful
 * download replaces the default icon with the image, scaled to keep its aspect ratio. Clicking
 * clears the check marks through the parent controller, checks this item and runs the callback.
 */
using UnityEngine;
using TMPro;

using VRMeeting.Data;
using VRMeeting.Altatro.VFB.Events.UI;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDropDownItemViewForOrg : VfbDropDownItemView
    {
        [SerializeField]
        private GameObject defaultIconGo;
        [SerializeField]
        private UnityEngine.UI.RawImage icon;
        [SerializeField]
        private TextMeshProUGUI userRoleText;
        [SerializeField]
        private VRMeeting.UsersProfile.RoleTypeLocalizationHelper roleL10nHelper;
        [SerializeField]
        private GameObject checkIcon;

        /// <summary>
        /// Optional. It is used on click to clear the sibling items' check marks before this one is
        /// checked.
        /// </summary>
        private VfbDropDownItemListControllerForOrg parentController;

        public override void SetData(object inData)
        {
            Debug.Log("[VfbDropDownItemViewForOrg][SetData][Enter]");
            base.SetData(inData);

            // Data that is not an OrgIdAndName only logs an error. The base class has still stored
            // it.
            OrgIdAndName tempData = data as OrgIdAndName;
            if (null != tempData)
            {
                VRMeeting.Altatro.VFB.OMC.VfbOrgInfoBasic tempOrgInfo = null;
                // A linear search of the signed-in user's orgs by id. The first match wins.
                for (int i = 0; i < VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org.Count; i++)
                {
                    if (tempData.orgId == VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i].org_id)
                    {
                        tempOrgInfo = VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo.org[i];
                        break;
                    }
                }

                // The default icon is shown first and is hidden only after a download delivers
                // non-empty bytes.
                defaultIconGo.SetActive(true);
                if (null != tempOrgInfo)
                {
                    if (!string.IsNullOrEmpty(tempOrgInfo.image))
                    {
                        VrMeetingWebServiceHelper tempVrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
                        // The two handlers share a name. Each parameter takes the overload whose
                        // signature matches its delegate type, and the string overload only logs.
                        tempVrMeetingWebServiceHelper.DownloadFromUrl(tempOrgInfo.image, null, OnDownloadFromUrlComplete, OnDownloadFromUrlComplete, OnDownloadPosterTextureError);
                    }

                    roleL10nHelper.SetOrgRole(VRMeetingDataManager.instance.UsersData.Me.MyVfbUserInfo, tempData.orgId);
                }
                else
                {
                    Debug.LogError("[VfbDropDownItemViewForOrg][SetData] tempOrgInfo is null");
                }
            }
            else
            {
                Debug.LogError("[VfbDropDownItemViewForOrg][SetData] tempData is null");
            }

            Debug.Log("[VfbDropDownItemViewForOrg][SetData][Leave]");
        }

        public void SetParentController(VfbDropDownItemListControllerForOrg inParentController)
        {
            parentController = inParentController;
        }

        private void OnDownloadFromUrlComplete(string inStr)
        {
            Debug.Log("[VfbDropDownItemViewForOrg][OnDownloadFromUrlComplete] inStr : " + inStr);
        }

        private void OnDownloadFromUrlComplete(byte[] inBytes, string inPath)
        {
            Debug.Log("[VfbDropDownItemViewForOrg][OnDownloadFromUrlComplete] bytes : " + inBytes.Length.ToString());

            if (null != inBytes && 0 < inBytes.Length)
            {
                // A 2x2 placeholder. LoadImage resizes it to the decoded image, and true marks it
                // non-readable once uploaded.
                Texture2D tempTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tempTexture.LoadImage(inBytes, true);
                Debug.Log("[VfbDropDownItemViewForOrg][OnDownloadFromUrlComplete] width : " + tempTexture.width.ToString() + ", height : " + tempTexture.height.ToString());
                icon.texture = tempTexture;

                //scale icon to keep ratio
                RectTransform tempRectTransform = icon.GetComponent<RectTransform>();
                if (null != tempRectTransform)
                {
                    // The longer side fills the frame. For example, 200x100 gives a scale of (1,
                    // 0.5, 1) and 100x200 gives (0.5, 1, 1).
                    if (tempTexture.width >= tempTexture.height)
                    {
                        tempRectTransform.localScale = new Vector3(1f, tempTexture.height / (float)tempTexture.width, 1f);
                    }
                    else
                    {
                        tempRectTransform.localScale = new Vector3(tempTexture.width / (float)tempTexture.height, 1f, 1f);
                    }
                }

                icon.gameObject.SetActive(true);
                defaultIconGo.SetActive(false);
            }
            else
            {
                Debug.LogError("[VfbDropDownItemViewForOrg][OnDownloadFromUrlComplete] Downloaded image is corrupted");
            }
        }

        private void OnDownloadPosterTextureError(string inErr)
        {
            Debug.LogError("[VfbDropDownItemViewForOrg][OnDownloadPosterTextureError] inErr : " + inErr);
        }

        public void SetCheckIconShow(bool inShow)
        {
            // The null-conditional call lets items without a check icon accept this call.
            checkIcon?.SetActive(inShow);
        }

        public bool GetCheckIconShow()
        {
            return (null != checkIcon && checkIcon.activeSelf);
        }

        /// <summary>
        /// Unlike the base class, this does not clear the callback, so every click runs it again.
        /// </summary>
        public override void OnDropDownItemBtnClick()
        {
            parentController?.SetAllCheckIcons(false);
            SetCheckIconShow(true);
            if (null != callback)
            {
                callback(data);
            }
        }
    }
}
