/*
 * Opens an in-world web page window as a timeline reaction. Executing raises a window-creation
 * event on the EventBus, and the created controller comes back through the OnWebWindowCreated
 * callback, where it is attached under webObj and given the stored URL. The reaction counts as
 * running while that controller is held, so a late joiner is told to run it too; with no
 * time-aware action, the joiner opens the window itself. Stopping destroys the window and clears
 * the controller.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.Interact
{
    public class InteractWeb : InteractReactionBase
    {
        public string sourceURL;
        public GameObject webObj;

        private PDSContentWindowWebPageMenuController webController = null;

        /// <summary>
        /// A held controller means the window exists; a zero playing time is reported because pages
        /// have no position to resume.
        /// </summary>
        protected override bool IsExecuting()
        {
            if (webController != null) return true;
            return false;
        }

        protected override double GetPlayingTime()
        {
            return 0;
        }

        public void SetupSource(GameObject webObj, string url)
        {
            Debug.Log($"[InteractWeb]:[SetupSource]: url: {url}");
            // A null holder leaves the actions unset, so OnExecute and OnStop on this reaction do
            // nothing.
            if (webObj == null)
            {
                Debug.LogError("[InteractWeb]:[SetupSource]: Can't find webObj");
                return;
            }

            this.webObj = webObj;
            sourceURL = url;
            SetActions(CreateWebWindow, null, CloseWebWindow);
        }

        private void CreateWebWindow()
        {
            Debug.Log("[InteractWeb]:[CreateWebWindow]");
            // A controller is already held, so this call returns without raising another creation
            // event.
            if (webController != null)
            {
                Debug.Log("[InteractWeb]:[CreateWebWindow] Web browser has been created, nothing to do");
                return;
            }

            // Creation completes later through the OnWebWindowCreated callback rather than here,
            // so webController stays null until that callback arrives.
            EventBus.TriggerEvent(new PDSCreateWebPageWindowAtFixedPointEvent(
                                                        CommonComponent.Hand.RIGHT,
                                                        null, Vector3.zero, Quaternion.identity,
                                                        OnWebWindowCreated, true, true));
        }

        private void OnWebWindowCreated(PDSContentWindowWebPageMenuController controller)
        {
            Debug.Log("[InteractWeb]:[OnWebWindowCreated]");
            webObj.SetActive(true);
            // The window is parented to webObj and its local position, rotation and scale are
            // reset, so it takes the holder's placement in the scene instead of the fixed point
            // passed at creation.
            controller.transform.SetParent(webObj.transform);
            controller.transform.localPosition = Vector3.zero;
            controller.transform.localEulerAngles = Vector3.zero;
            controller.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            webController = controller;
            webController.SetURL(sourceURL);
        }

        private void CloseWebWindow()
        {
            Debug.Log("[InteractWeb]:[CloseWebWindow]");
            if (webController != null)
            {
                Debug.Log("[InteractWeb]:[OnCloseWebEvent]: Destroy");
                // Destroying the window's GameObject and nulling the field make IsExecuting false
                // again and allow a later execute to create a new window.
                Destroy(webController.gameObject);
                webController = null;
            }
        }
    }
} // VRMeeting.Interact
