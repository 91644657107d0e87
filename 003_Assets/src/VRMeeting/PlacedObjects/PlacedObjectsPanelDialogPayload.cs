using System;
using SmartLocalization;

namespace VRMeeting.PlacedObjects
{
    // Texts (localization keys) and actions of the confirm dialog of the placed objects panel.
    public class PlacedObjectsPanelDialogPayload
    {
        /// <summary>
        /// Each text is localized once, here, so the dialog shows them as given.
        /// </summary>
        public readonly string titleText;
        public readonly string contentText;
        public readonly string positiveButtonText;
        public readonly string negativeButtonText;
        /// <summary>
        /// Only kept here. The view shows the texts but never invokes these actions.
        /// </summary>
        public readonly Action positiveAction;
        public readonly Action negativeAction;

        public PlacedObjectsPanelDialogPayload(string inTitleText, string inContentText, string inPositiveButtonText, string inNegativeButtonText,
            Action inPositiveAction, Action inNegativeAction)
        {
            titleText = Localized(inTitleText);
            contentText = Localized(inContentText);
            positiveButtonText = Localized(inPositiveButtonText);
            negativeButtonText = Localized(inNegativeButtonText);
            positiveAction = inPositiveAction;
            negativeAction = inNegativeAction;
        }

        // The text of a key of the language tables; a text already localized (the remove dialog's content, with its object's name) as it is.
        private static string Localized(string inText)
        {
            return LanguageManager.Instance.HasKey(inText) ? LanguageManager.Instance.GetTextValue(inText) : inText;
        }
    }
}
