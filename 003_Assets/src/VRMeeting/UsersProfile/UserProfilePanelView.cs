/*
 * Passive view for the user profile panel: it holds the serialized labels, buttons and content
 * roots, and the controller drives it through these setters. Each setter returns silently when its
 * reference is unassigned, and activation setters call SetActive only when the state actually
 * changes. Two content roots hold different layouts, one for name, email, organisation and
 * buildings and one for name plus id, and the SetUserInfo overloads choose which is visible.
 */
namespace VRMeeting.UsersProfile
{
    using UnityEngine;
    using TMPro;
    using Users;
    using Altatro.VFB.OMC;
    using Menu.InteractionMenu;
    using FriendGraph;

    public class UserProfilePanelView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI vfbUsernameText;
        [SerializeField]
        private TextMeshProUGUI emailText;
        [SerializeField]
        private TextMeshProUGUI jobText;
        [SerializeField]
        private TextMeshProUGUI orgText;
        [SerializeField]
        private TextMeshProUGUI ownerBuildingText;
        [SerializeField]
        private TextMeshProUGUI memberBuildingText;
        [SerializeField]
        private TextMeshProUGUI vvhUsernameText;
        [SerializeField]
        private TextMeshProUGUI idText;
        [SerializeField]
        private GameObject userProfilePanelRoot;
        [SerializeField]
        private InteractButton switchBuildBtn;
        [SerializeField]
        private GameObject loadingObj;
        [SerializeField]
        private InteractButton vfbEditNameBtn;
        [SerializeField]
        private InteractButton vvhEditNameBtn;
        [SerializeField]
        private InteractButton calibrateBtn;
        [SerializeField]
        private GameObject vfbContentRoot;
        [SerializeField]
        private GameObject contentRoot;
        [SerializeField]
        private InteractButton closeBtn;
        [SerializeField]
        private InteractButton mobileCloseBtn;
        [SerializeField]
        private Canvas uiCanvas;
        [SerializeField]
        private GameObject backgroundObj;

        /// <summary>
        /// Blanks the text fields before the controller fills them, so any text stored in the
        /// prefab does not show while data loads.
        /// </summary>
        void Awake()
        {
            SetUserName(string.Empty);
            SetEmail(string.Empty);
            SetOrganization(string.Empty);
            SetOwnerBuilding(string.Empty);
            SetMemberBuilding(string.Empty);
        }

        public void SetUserProfilePanelActive(bool isActive)
        {
            if (userProfilePanelRoot == null)
            {
                return;
            }
            if (userProfilePanelRoot.activeSelf != isActive)
            {
                userProfilePanelRoot.SetActive(isActive);
            }
        }

        public void SetLoadingObjActive(bool isActive)
        {
            if (loadingObj == null)
            {
                return;
            }
            if (loadingObj.activeSelf != isActive)
            {
                loadingObj.SetActive(isActive);
            }
        }

        /// <summary>
        /// VFB layout: name and email come from the info, and the building labels read "-" until
        /// org data replaces them. Organisation and job title are not set here; the controller sets
        /// the organisation separately.
        /// </summary>
        public void SetUserInfo(VfbUserInfo vfbUserInfo)
        {
            SetVfbContentRootActive(true);
            SetContentRootActive(false);
            SetUserName(vfbUserInfo.name);
            SetEmail(vfbUserInfo.email);
            SetOwnerBuilding("-");
            SetMemberBuilding("-");
        }

        /// <summary>
        /// Name-plus-id layout: shows contentRoot, hides the VFB root, and uses PreferredUsername
        /// as the id.
        /// </summary>
        public void SetUserInfo(IUser iUser)
        {
            SetVfbContentRootActive(false);
            SetContentRootActive(true);
            SetUserName(iUser.Name);
            SetId(iUser.PreferredUsername);
        }

        /// <summary>
        /// For a user without VFB info: keeps the VFB layout, sets the profile name, and fills
        /// email, organisation and both building labels with "-".
        /// </summary>
        public void SetUserInfo(User user)
        {
            SetUserName(user.Profile.Name);
            SetVfbContentRootActive(true);
            SetContentRootActive(false);
            SetEmail("-");
            SetOrganization("-");
            SetOwnerBuilding("-");
            SetMemberBuilding("-");
        }

        /// <summary>
        /// Writes only the VFB layout's name label.
        /// </summary>
        public void SetUserName(string userName)
        {
            if (vfbUsernameText == null)
            {
                return;
            }
            vfbUsernameText.text = userName;
        }

        public void SetEmail(string email)
        {
            if (emailText == null)
            {
                return;
            }
            emailText.text = email;
        }

        public void SetJobTitle(string job)
        {
            if (jobText == null)
            {
                return;
            }
            jobText.text = job;
        }

        public void SetOrganization(string org)
        {
            if (orgText == null)
            {
                return;
            }
            orgText.text = org;
        }

        /// <summary>
        /// Receives either a comma-separated list from the controller or "-" as a placeholder.
        /// </summary>
        public void SetOwnerBuilding(string buildings)
        {
            if (ownerBuildingText == null)
            {
                return;
            }
            ownerBuildingText.text = buildings;
        }

        public void SetMemberBuilding(string buildings)
        {
            if (memberBuildingText == null)
            {
                return;
            }
            memberBuildingText.text = buildings;
        }

        public void SetId(string id)
        {
            if (idText == null)
            {
                return;
            }
            idText.text = id;
        }

        /// <summary>
        /// Hidden at Start and shown once org meeting data arrives.
        /// </summary>
        public void SetSwitchBuildBtnActive(bool isActive)
        {
            if (switchBuildBtn == null)
            {
                return;
            }
            if (switchBuildBtn.gameObject.activeSelf != isActive)
            {
                switchBuildBtn.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Controls only the VFB edit-name button.
        /// </summary>
        public void SetEditNameBtnActive(bool isActive)
        {
            if (vfbEditNameBtn == null)
            {
                return;
            }
            if (vfbEditNameBtn.gameObject.activeSelf != isActive)
            {
                vfbEditNameBtn.gameObject.SetActive(isActive);
            }
        }
        public void SetCalibrateBtnActive(bool isActive)
        {
            if (calibrateBtn == null)
            {
                return;
            }
            if (calibrateBtn.gameObject.activeSelf != isActive)
            {
                calibrateBtn.gameObject.SetActive(isActive);
            }
        }

        public void SetVfbContentRootActive(bool isActive)
        {
            if (vfbContentRoot == null)
            {
                return;
            }
            if (vfbContentRoot.activeSelf != isActive)
            {
                vfbContentRoot.SetActive(isActive);
            }
        }

        public void SetContentRootActive(bool isActive)
        {
            if (contentRoot == null)
            {
                return;
            }
            if (contentRoot.activeSelf != isActive)
            {
                contentRoot.SetActive(isActive);
            }
        }
        
        /// <summary>
        /// Uses the same null and no-change guard as the other toggles, written as a single
        /// condition.
        /// </summary>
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

        /// <summary>
        /// Hides the whole canvas GameObject; together with SetBackgroundObjActive, this lets the
        /// controller hide the panel without destroying it.
        /// </summary>
        public void SetUiCanvasActive(bool isActive)
        {
            if (uiCanvas == null)
            {
                return;
            }
            if (uiCanvas.gameObject.activeSelf != isActive)
            {
                uiCanvas.gameObject.SetActive(isActive);
            }
        }

        public void SetBackgroundObjActive(bool isActive)
        {
            if (backgroundObj == null)
            {
                return;
            }
            if (backgroundObj.activeSelf != isActive)
            {
                backgroundObj.SetActive(isActive);
            }
        }
    }
}
