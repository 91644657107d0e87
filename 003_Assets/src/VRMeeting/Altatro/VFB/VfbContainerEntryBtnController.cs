using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro.VFB
{
    // Base of the entries (buttons, doors) that take the user into a container of an org.
    public abstract class VfbContainerEntryBtnController : MonoBehaviour
    {
        protected OrgMeetingAndTypeModel data;

        public OrgMeetingAndTypeModel Data
        {
            get { return data; }
        }

        /// <summary>
        /// Overrides must call the base so that Data stays current. A null model is stored as
        /// given.
        /// </summary>
        public virtual void SetData(OrgMeetingAndTypeModel inData)
        {
            data = inData;
        }
    }
}
