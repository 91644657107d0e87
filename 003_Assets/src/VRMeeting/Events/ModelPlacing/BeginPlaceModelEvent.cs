/*
 * Starts placing a model by pairing the hand doing the placing with the
 * FileOpUiEvents.SingleFileData to place. Both fields are readonly after construction.
 */
using VRMeeting.Events.UI;

namespace VRMeeting.Events.ModelPlacing
{
    public class BeginPlaceModelEvent
    {
        public readonly FileOpUiEvents.SingleFileData fileData;
        public readonly CommonComponent.Hand handId;

        public BeginPlaceModelEvent(CommonComponent.Hand handId, FileOpUiEvents.SingleFileData fileData)
        {
            this.handId = handId;
            this.fileData = fileData;
        }
    }
}
