using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.SyncUiObj;

namespace VRMeeting.Altatro.VFB.UI
{
    // One org member in a member list: name, email, head icon, status text, guest / external tags and a check box.
    public class VfbOrgMemberItemController : IUGUIPoolScrollItemController
    {
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private TextMeshProUGUI emailText;
        [SerializeField] private TextMeshProUGUI statusText;
        [SerializeField] private GameObject headIconGo;
        [SerializeField] private GameObject guestTagGo;
        [SerializeField] private GameObject externalTagGo;
        [SerializeField] private GameObject checkBoxGo;
        [SerializeField] private GameObject checkedIconGo;
        [SerializeField] private InteractButton checkBoxBtn;
        [SerializeField] private Collider itemCollider;

        private VfbUserInfoBasic memberData;
        private List<VfbOrgInfoBasic> orgList;
        private bool isChecked = false;

        /// <summary>
        /// Only acc_id, name and email are copied into a new VfbUserInfoBasic. A null input returns
        /// before any change, so the previous member and texts stay.
        /// </summary>
        public void SetOrgMemberData(VfbUserInfo inData)
        {
            if (inData == null)
            {
                return;
            }

            VfbUserInfoBasic tempData = new VfbUserInfoBasic();
            tempData.acc_id = inData.acc_id;
            tempData.name = inData.name;
            tempData.email = inData.email;
            SetOrgMemberData(tempData);
        }

        public void SetOrgMemberData(VfbUserInfoBasic inData)
        {
            // Stored before the null check, so null clears the stored member but leaves the old
            // name and email texts on screen.
            memberData = inData;
            if (inData == null)
            {
                return;
            }

            if (nameText != null)
            {
                nameText.text = inData.name;
            }
            if (emailText != null)
            {
                emailText.text = inData.email;
            }
        }

        public VfbUserInfoBasic GetOrgMemberData()
        {
            return memberData;
        }

        public void SetOrgList(List<VfbOrgInfoBasic> inOrgList)
        {
            orgList = inOrgList;
        }

        public List<VfbOrgInfoBasic> GetOrgList()
        {
            return orgList;
        }

        public void SetStatusText(string inStr)
        {
            if (statusText != null)
            {
                statusText.text = inStr;
            }
        }

        public void EnableStatusText(bool inEnable)
        {
            if (statusText != null)
            {
                statusText.gameObject.SetActive(inEnable);
            }
        }

        public void EnableCheckBox(bool inEnable)
        {
            if (checkBoxGo != null)
            {
                checkBoxGo.SetActive(inEnable);
            }
        }

        public void EnableGuestTag(bool inEnable)
        {
            if (guestTagGo != null)
            {
                guestTagGo.SetActive(inEnable);
            }
        }

        public void EnableExternalTag(bool inEnable)
        {
            if (externalTagGo != null)
            {
                externalTagGo.SetActive(inEnable);
            }
        }

        public void DisplayHeadIcon(bool inDisplay)
        {
            if (headIconGo != null)
            {
                headIconGo.SetActive(inDisplay);
            }
        }

        /// <summary>
        /// Turns the item collider and the check box button's collider on or off together.
        /// </summary>
        public void EnableCollider(bool inEnable)
        {
            if (itemCollider != null)
            {
                itemCollider.enabled = inEnable;
            }
            if (checkBoxBtn != null)
            {
                checkBoxBtn.SetColliderEnable(inEnable);
            }
        }

        // Bound to the check box button.
        public void OnCheckBoxClick()
        {
            // Flips the state last set by ShowChecked. Nothing in this class changes isChecked
            // except ShowChecked.
            OnCheckedByUser(!isChecked);
        }

        protected override void OnItemDataChanged(IUGUIPoolScrollItemData inData)
        {
            if (inData == null)
            {
                return;
            }

            // RawData is tried first, then the item data itself. The VfbOrgMember reference is
            // kept as is, not copied into a new object.
            VfbOrgMember tempMember = inData.RawData as VfbOrgMember;
            if (tempMember == null)
            {
                tempMember = inData as VfbOrgMember;
            }

            if (tempMember != null)
            {
                SetOrgMemberData(tempMember);
                SetOrgList(tempMember.org);
            }
            else
            {
                // Without a VfbOrgMember, only the texts come from the item data. memberData and
                // orgList are left untouched.
                if (nameText != null)
                {
                    nameText.text = inData.Name;
                }
                if (emailText != null)
                {
                    emailText.text = inData.Email;
                }
            }

            EnableGuestTag(inData.IsEnableTag1);
            EnableExternalTag(inData.IsEnableTag2);
            if (checkBoxBtn != null)
            {
                // An always-checked item gets a disabled check box button, so the user cannot
                // uncheck it. Its checked state is still shown.
                checkBoxBtn.SetBtnEnable(!inData.IsAlwaysChecked);
            }
            // This runs last, so isChecked matches the data before any click flips it.
            ShowChecked(inData.IsChecked);
        }

        /// <summary>
        /// Sets only the local state and the icon. It does not go through OnCheckedByUser.
        /// </summary>
        protected override void ShowChecked(bool inChecked)
        {
            isChecked = inChecked;
            if (checkedIconGo != null)
            {
                checkedIconGo.SetActive(inChecked);
            }
        }
    }
}
