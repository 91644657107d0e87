/*
 * Carries one TableSharingControlCode, nested in TableRequestCallbackDef, stored once by the
 * constructor with no other failure detail.
 */
using VRMeeting.Table;

namespace VRMeeting.Events.TableEvents
{
    public class RequestShareTableFailEvent
    {
        public readonly TableRequestCallbackDef.TableSharingControlCode controlCode;

        public RequestShareTableFailEvent(TableRequestCallbackDef.TableSharingControlCode controlCode)
        {
            this.controlCode = controlCode;
        }
    }
}
