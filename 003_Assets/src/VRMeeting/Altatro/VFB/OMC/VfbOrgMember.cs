using System;
using System.Collections.Generic;
using VRMeeting.SyncUiObj;

namespace VRMeeting.Altatro.VFB.OMC
{
    // A member of an org, also used as an item of the member lists.
    [Serializable]
    public class VfbOrgMember : VfbUserInfoBasic, IUGUIPoolScrollItemData
    {
        public string user_id;
        public string job_title;
        public string phone;
        public string status;
        public bool agree_legal;
        public List<VfbOrgInfoBasic> org;
        public List<VfbBuildingInfoOwner> buildings;

        /// <summary>
        /// ItemIndex through RawData serve the scroll list. Name, Email and HeadIconUrl read and
        /// write the base fields, so both views stay in step.
        /// </summary>
        public int ItemIndex { get; set; }
        public string Name { get { return name; } set { name = value; } }
        public string Email { get { return email; } set { email = value; } }
        public string HeadIconUrl { get { return headIconDataUrl; } set { headIconDataUrl = value; } }
        public bool IsChecked { get; set; }
        public bool IsAlwaysChecked { get; set; }
        public bool IsEnableTag1 { get; set; }
        public bool IsEnableTag2 { get; set; }
        /// <summary>
        /// Typed as object, so readers must cast it to what the list put there.
        /// </summary>
        public object RawData { get; set; }
    }
}
