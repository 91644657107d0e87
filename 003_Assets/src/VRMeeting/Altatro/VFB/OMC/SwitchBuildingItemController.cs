using TMPro;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB.OMC
{
    // One item of the switch building / select org lists: a building with its user count, or an org.
    public class SwitchBuildingItemController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI displayNameText;
        [SerializeField]
        private TextMeshProUGUI ccuText;
        [SerializeField]
        private GameObject checkedMark;

        private string id;
        private string buildingId;
        private string displayName;

        // Room id of the building, or id of the org.
        public string Id { get { return id; } }
        // Room token of the building, the id that the OMC server knows the building by.
        public string BuildingId { get { return buildingId; } }
        public string DisplayName { get { return displayName; } }

        /// <summary>
        /// A null building leaves the item untouched, keeping any earlier values.
        /// </summary>
        public void Initialize(OrgMeetingAndTypeModel inBuilding, int inCurrentCcu, int inMaxCcu)
        {
            if (null == inBuilding)
            {
                return;
            }
            id = inBuilding.roomId;
            buildingId = inBuilding.roomToken;
            SetDisplayName(inBuilding.name);
            if (null != ccuText)
            {
                // int.MaxValue means there is no limit. For example, 5 with a max of 20 shows
                // "5/20", and 5 with int.MaxValue shows just "5".
                ccuText.text = inMaxCcu == int.MaxValue ? inCurrentCcu.ToString() : inCurrentCcu + "/" + inMaxCcu;
            }
        }

        public void Initialize(VfbOrgInfoBasic inOrg)
        {
            if (null == inOrg)
            {
                return;
            }
            id = inOrg.org_id;
            // Orgs have no building id. It is set to empty so an item that is reused drops the old
            // id.
            buildingId = "";
            SetDisplayName(inOrg.name);
            if (null != ccuText)
            {
                // Orgs carry no user count, so the count text is hidden. The building overload
                // does not show it again.
                ccuText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// A null checkedMark makes this do nothing.
        /// </summary>
        public void SetChecked(bool inChecked)
        {
            if (null != checkedMark)
            {
                checkedMark.SetActive(inChecked);
            }
        }

        private void SetDisplayName(string inName)
        {
            // Stored even when there is no text field, so DisplayName still answers.
            displayName = inName;
            if (null != displayNameText)
            {
                displayNameText.text = inName;
            }
        }
    }
}
