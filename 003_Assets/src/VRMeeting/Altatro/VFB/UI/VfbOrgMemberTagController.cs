using System;
using TMPro;
using UnityEngine;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.VFB.UI
{
    // A selected org member shown as a tag, with a button to cancel the selection.
    public class VfbOrgMemberTagController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private GameObject guestTagGo;
        [SerializeField] private GameObject externalTagGo;
        [SerializeField] private InteractButton cancelSelectBtn;

        private VfbOrgMember memberData;
        private Action<VfbUserInfoBasic> cancelCb;

        public VfbOrgMember OrgMemberData { get { return memberData; } }

        public VfbUserInfoBasic GetMemberData()
        {
            return memberData;
        }

        public void SetOrgMemberData(VfbOrgMember inData, Action<VfbUserInfoBasic> inCancelCb)
        {
            // The member and callback are stored before the null check. A null member therefore
            // also stops OnCancelSelectBtnClick from calling the callback.
            memberData = inData;
            cancelCb = inCancelCb;
            if (inData == null)
            {
                return;
            }

            if (nameText != null)
            {
                // Shows acc_id when the name is null or empty.
                nameText.text = string.IsNullOrEmpty(inData.name) ? inData.acc_id : inData.name;
            }
            if (guestTagGo != null)
            {
                guestTagGo.SetActive(inData.IsEnableTag1);
            }
            if (externalTagGo != null)
            {
                externalTagGo.SetActive(inData.IsEnableTag2);
            }
        }

        public void EnableCancelSelectButton(bool inEnable)
        {
            if (cancelSelectBtn != null)
            {
                cancelSelectBtn.gameObject.SetActive(inEnable);
            }
        }

        // Bound to the cancel button.
        public void OnCancelSelectBtnClick()
        {
            // The VfbOrgMember is passed as its VfbUserInfoBasic base. This is the same object
            // that OrgMemberData returns.
            if (cancelCb != null && memberData != null)
            {
                cancelCb(memberData);
            }
        }
    }
}
