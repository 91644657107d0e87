/*
 * Message classes for the saved-contents panel; one carries a panel GameObject set once in its
 * constructor, the others carry no data.
 */
using UnityEngine;

namespace VRMeeting.Events.SavedContents
{
    public class InformViewerOpenSavedContentsPanelEvent
    {
        public readonly GameObject savedContentsPanel;

        public InformViewerOpenSavedContentsPanelEvent(GameObject inSavedContentsPanel)
        {
            savedContentsPanel = inSavedContentsPanel;
        }
    }

    public class InformViewerCloseSavedContentsPanelEvent {}

    public class AskCloseAll3DModelsEvent {}

    public class AskCloseAllPublishedWindowEvent {}
}
