using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Status bar of the web page window: updates and deletes the published window data on the server.
    /// The web page controller builds the generic/extra data and drives publishing.
    /// </summary>
    public class PDSStatusBarForWebPageController : PDSStatusBarBaseController
    {
        private PDSContentWindowWebPageMenuController webPageMenuController = null;

        /// <summary>
        /// Only one pending update's callbacks are kept. A new UpdateContentWindowDataToServer call
        /// replaces them.
        /// </summary>
        private CallbackDefs.VoidDelegate updateContentWindowCb = null;

        private CallbackDefs.StringDelegate updateContentWindowErrCb = null;

        /// <summary>
        /// Held until the delete request completes or fails, then cleared before it is invoked.
        /// </summary>
        private CallbackDefs.VoidDelegate unPublishContentWindowCb = null;

        protected override void Awake()
        {
            base.Awake();

            webPageMenuController = parentUiStackObj as PDSContentWindowWebPageMenuController;

            if (null == webPageMenuController)
            {
                Debug.LogError("[PDSStatusBarForWebPageController][Awake] Unable to get webPageMenuController");
            }
        }

        public void UpdateDataToServer(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            UpdateContentWindowDataToServer(inCb, inErrCb);
        }

        /// <summary>
        /// Returns false while the parent is gone or an unpublish is still in flight
        /// (IsUnPublishing), and true otherwise.
        /// </summary>
        public bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Debug.Log("[PDSStatusBarForWebPageController][CastToScreen] screen index : " + inScreenIndex);

            if (null == parentUiStackObj || parentUiStackObj.IsUnPublishing)
            {
                Debug.Log("[PDSStatusBarForWebPageController][CastToScreen] window is gone or being unpublished");
                return false;
            }
            return true;
        }

        override protected void UpdateContentWindowDataToServer(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            if (null == parentUiStackObj)
            {
                Debug.LogError("[PDSStatusBarForWebPageController][UpdateContentWindowDataToServer] parentUiStackObj is null");
                return;
            }

            base.UpdateContentWindowDataToServer(inCb, inErrCb);

            // Stored after the base call and before the request is sent, so the completion
            // handlers find them.
            updateContentWindowCb = inCb;
            updateContentWindowErrCb = inErrCb;

            // Resolved again here in case the cast in Awake found nothing.
            if (null == webPageMenuController)
            {
                webPageMenuController = parentUiStackObj as PDSContentWindowWebPageMenuController;
            }

            if (null == webPageMenuController)
            {
                Debug.LogError("[PDSStatusBarForWebPageController][UpdateContentWindowDataToServer] webPageMenuController is null");
                return;
            }

            UpdatePublishedContentWindowInputData updateData = webPageMenuController.MyPublishedContentWindowData;
            // Reported through the failure handler, which passes the message to the stored error
            // callback and clears both callbacks.
            if (updateData == null)
            {
                Debug.LogError("[PDSStatusBarForWebPageController][UpdateContentWindowDataToServer] no published content window data");
                OnUpdateContentWindowDataRequestFailed("no published content window data");
                return;
            }

            Debug.Log("[PDSStatusBarForWebPageController][UpdateContentWindowDataToServer] Try to update guid : " + updateData.guid);
            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.UpdateContentWindowDataRequest(updateData, OnUpdateContentWindowDataRequestComplete, OnUpdateContentWindowDataRequestFailed, false);
        }

        private void OnUpdateContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSStatusBarForWebPageController][OnUpdateContentWindowDataRequestComplete][Enter]");

            // When parsing gives null, the window keeps its current published data, but the
            // success callback below still runs.
            PublishedContentWindowData result = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
            if (result != null)
            {
                parentUiStackObj.SetupPublishedContentWindowData(result);
            }
            else
            {
                Debug.LogError("[PDSStatusBarForWebPageController][OnUpdateContentWindowDataRequestComplete] parse data error, raw str : " + inStr);
            }

            if (updateContentWindowCb != null)
            {
                // Both callbacks are cleared before invoking. This way a callback that starts a
                // new update keeps the callbacks it stores, instead of having them wiped
                // afterwards.
                CallbackDefs.VoidDelegate tempCb = updateContentWindowCb;
                updateContentWindowCb = null;
                updateContentWindowErrCb = null;
                tempCb();
            }
        }

        private void OnUpdateContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[PDSStatusBarForWebPageController][OnUpdateContentWindowDataRequestFailed] Err : " + inErr);

            // Both stored callbacks are cleared only when an error callback was given.
            if (updateContentWindowErrCb != null)
            {
                CallbackDefs.StringDelegate tempErrCb = updateContentWindowErrCb;
                updateContentWindowCb = null;
                updateContentWindowErrCb = null;
                tempErrCb(inErr);
            }
        }

        public override void OnUnPublishBtnClick()
        {
            Debug.Log("[PDSStatusBarForWebPageController][OnUnPublishBtnClick][Enter]");

            // A window without published data has nothing to delete on the server.
            if (null == parentUiStackObj || parentUiStackObj.MyPublishedContentWindowData == null)
            {
                Debug.LogError("[PDSStatusBarForWebPageController][OnUnPublishBtnClick] this window is not published");
                return;
            }

            // IsPublished and the laser pen collider change at once, before the server answers.
            parentUiStackObj.IsPublished = false;
            parentUiStackObj.SetLaserPenColliderActive(false);

            // The callback runs once the delete request finishes, whether it succeeded or failed,
            // since FinishUnPublish handles both.
            UnPublishContentWindowDataToServer(() =>
            {
                // The parent may be gone by the time the delete request returns.
                if (null == parentUiStackObj)
                {
                    return;
                }

                statusBarView.ShowLockTransformBtn(false);
                statusBarView.ShowUnlockTransformBtn(false);
                if (VRSystem.instance.IsNonVRMode)
                {
                    statusBarView.SetOpenTransformBarBtnEnable(true);
                }
                SetEnableDrag(true);

                // Others are told to delete the window by guid before the local data is cleared.
                // After SetupPublishedContentWindowData(null) the guid is no longer reachable from
                // here.
                if (parentUiStackObj.MyPublishedContentWindowData != null)
                {
                    VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, GetTimeStampInMiliSec());
                    EventBus.TriggerEvent(new PDSUnPublishSelfWindowEvent(parentUiStackObj.MyPublishedContentWindowData.guid));
                }

                parentUiStackObj.SetupPublishedContentWindowData(null);

                // The window count change is keyed by the parent's game object instance id.
                EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(parentUiStackObj.gameObject.GetInstanceID()));
            });

            Debug.Log("[PDSStatusBarForWebPageController][OnUnPublishBtnClick][Leave]");
        }

        protected override void UnPublishContentWindowDataToServer(CallbackDefs.VoidDelegate inCb)
        {
            base.UnPublishContentWindowDataToServer(inCb);

            // Only one pending unpublish callback is kept. A second call replaces the first.
            unPublishContentWindowCb = inCb;

            // Requires MyPublishedContentWindowData to be non-null, which OnUnPublishBtnClick
            // checks before calling.
            Debug.Log("[PDSStatusBarForWebPageController][UnPublishContentWindowDataToServer] try to unpublish window guid : " + parentUiStackObj.MyPublishedContentWindowData.guid);
            // Stays true until FinishUnPublish runs. Meanwhile CastToScreen returns false.
            parentUiStackObj.IsUnPublishing = true;
            VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
            webServiceHelper.DeleteContentWindowDataRequest(parentUiStackObj.MyPublishedContentWindowData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed, true);
        }

        private void OnDeleteContentWindowDataRequestComplete(string inStr)
        {
            Debug.Log("[PDSStatusBarForWebPageController][OnDeleteContentWindowDataRequestComplete] inStr : " + inStr);
            FinishUnPublish();
        }

        private void OnDeleteContentWindowDataRequestFailed(string inErr)
        {
            Debug.LogError("[PDSStatusBarForWebPageController][OnDeleteContentWindowDataRequestFailed] inErr : " + inErr);
            // A failed delete still finishes the unpublish locally and runs the stored callback.
            FinishUnPublish();
        }

        private void FinishUnPublish()
        {
            if (null != parentUiStackObj)
            {
                parentUiStackObj.IsUnPublishing = false;
            }

            if (unPublishContentWindowCb != null)
            {
                // Cleared before invoking, so the callback can start another unpublish and store a
                // new one.
                CallbackDefs.VoidDelegate tempCb = unPublishContentWindowCb;
                unPublishContentWindowCb = null;
                tempCb();
            }
        }
    }
}
