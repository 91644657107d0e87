using System;

namespace VRMeeting.PlacedObjects
{
    // Texts (localization keys) and actions of the confirm dialog of the placed objects panel.
    public class PlacedObjectsPanelDialogPayload
    {
        public readonly string titleText;
        public readonly string contentText;
        public readonly string positiveButtonText;
        public readonly string negativeButtonText;
        public readonly Action positiveAction;
        public readonly Action negativeAction;

        public PlacedObjectsPanelDialogPayload(string inTitleText, string inContentText, string inPositiveButtonText, string inNegativeButtonText,
            Action inPositiveAction, Action inNegativeAction)
        {
            titleText = inTitleText;
            contentText = inContentText;
            positiveButtonText = inPositiveButtonText;
            negativeButtonText = inNegativeButtonText;
            positiveAction = inPositiveAction;
            negativeAction = inNegativeAction;
        }
    }
}
