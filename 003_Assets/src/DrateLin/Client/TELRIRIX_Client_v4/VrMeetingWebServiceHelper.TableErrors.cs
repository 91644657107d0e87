using UnityEngine;
using VRMeeting.Table;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        private void OnCloseTableError(string inStr)
        {
            Debug.LogError("[VrMeetingWebServiceHelper][OnCloseTableError] " + inStr);

            TableRequestCallbackDef.TableSharingControlCode tempErrorCode =
                TableRequestCallbackDef.TableSharingControlCode.Others;
            switch (inStr)
            {
                case "Request timeout":
                    tempErrorCode = TableRequestCallbackDef.TableSharingControlCode.NetworkTimeOut;
                    break;
            }
            if (closeTableCb != null)
            {
                closeTableCb(false, tempErrorCode);
            }
        }
    }
}
