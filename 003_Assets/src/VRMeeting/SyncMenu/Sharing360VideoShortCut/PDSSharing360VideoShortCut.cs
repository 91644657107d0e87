/*
 * Keeps a list of published content windows that are in 360 mode and drives a selection UI for
 * them. On enable it clears the list, subscribes to window create, destroy and return events, and
 * then asks for all published windows. Each reply is filtered into the list and the handler is
 * shown; only the first reply after an enable resets the handler's index. A window created by
 * another user triggers a fresh request unless its guid is already listed, and a destroyed window
 * is removed before the UI is refreshed.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.ContentWindow;
using CommonComponent;
using VRMeeting.PDS;

namespace VRMeeting.SyncMenu.Sharing360VideoShortCut
{
    public class PDSSharing360VideoShortCut : MonoBehaviour
    {
        /// <summary>
        /// Kept in arrival order; guids stay unique because Pickup360ModeWindows skips any guid
        /// already present.
        /// </summary>
        private List<PDSUiStackObj> has360ModeWindows = new List<PDSUiStackObj>();
        /// <summary>
        /// Used without null checks throughout, so it must be assigned in the Inspector.
        /// </summary>
        [SerializeField] private SyncMenuSharing360WindowHandler rejoin360ModeUiHandler;

        /// <summary>
        /// True from OnEnable until the first PDSReturnPublishedWindowEvent is handled, so only
        /// that reply resets the handler's index.
        /// </summary>
        bool isFirstTimeGetPublishWins = false;

        void OnEnable()
        {
            Debug.Log("[PDSSharing360VideoShortCut][OnEnable][Enter]");
            // Clearing here drops entries from a previous enable, since OnDisable leaves the list
            // as it was.
            this.has360ModeWindows.Clear();

            EventBus.StartListeningEvent<PDSCreatePublishedWindowFromOtherEvent>(this.OnPDSCreatePublishedWindowFromOtherEvent);
            EventBus.StartListeningEvent<PDSDestroyPublishedWindowEvent>(this.OnPDSDestroyPublishedWindowEvent);

            this.isFirstTimeGetPublishWins = true;
            // The return listener is registered before the retrieve request is raised, so a reply
            // is not missed even if the bus delivers it inside TriggerEvent.
            EventBus.StartListeningEvent<PDSReturnPublishedWindowEvent>(this.OnPDSReturnPublishedWindowEvent);
            EventBus.TriggerEvent(new PDSRetrievePublishedWindowEvent());
            Debug.Log("[PDSSharing360VideoShortCut][OnEnable][Leave]");
        }
        void OnDisable()
        {
            Debug.Log("[PDSSharing360VideoShortCut][OnDisable][Enter]");
            EventBus.StopListeningEvent<PDSCreatePublishedWindowFromOtherEvent>(this.OnPDSCreatePublishedWindowFromOtherEvent);
            EventBus.StopListeningEvent<PDSDestroyPublishedWindowEvent>(this.OnPDSDestroyPublishedWindowEvent);
            EventBus.StopListeningEvent<PDSReturnPublishedWindowEvent>(this.OnPDSReturnPublishedWindowEvent);
            this.isFirstTimeGetPublishWins = false;

            Debug.Log("[PDSSharing360VideoShortCut][OnDisable][Leave]");
        }

        /// <summary>
        /// Later replies, such as those requested after another user's window appears, add new
        /// entries but keep the handler's current index.
        /// </summary>
        private void OnPDSReturnPublishedWindowEvent(PDSReturnPublishedWindowEvent inEvent)
        {
            Debug.Log("[PDSSharing360VideoShortCut][OnPDSReturnPublishedWindowEvent][Enter]");
            this.Pickup360ModeWindows(inEvent.publishedUis);
            if (this.isFirstTimeGetPublishWins)
            {
                this.rejoin360ModeUiHandler.InitIndex();
                this.isFirstTimeGetPublishWins = false;
            }
            this.ShowSelect360WindowUi();
            Debug.Log("[PDSSharing360VideoShortCut][OnPDSReturnPublishedWindowEvent][Leave]");
        }

        /// <summary>
        /// Adds each published window that is in 360 mode and not yet listed. A picture window
        /// qualifies when its genericData parses as SingleFileData with blobData.is360Img true and
        /// the window is not flat. A movie window qualifies when its extraData parses as
        /// PDSContentWindowMovExtraData with hdData.is360Video true, with no flat check. Example: a
        /// 360 picture with isFlat false, a 360 picture with isFlat true and a 360 movie give two
        /// new entries.
        /// </summary>
        private void Pickup360ModeWindows(Dictionary<string, PDSUiStackObj> inAllPublishedWins)
        {
            foreach (var TraversalPair in inAllPublishedWins)
            {
                // A window already listed is logged and skipped, so repeated replies with the same
                // windows never create duplicates.
                PDSUiStackObj already360Obj = this.Find360WindowByGuid(TraversalPair.Value.MyPublishedContentWindowData.guid);
                if (null != already360Obj)
                {
                    Debug.LogError("[PDSSharing360VideoShortCut][Pickup360ModeWindows] This window is already in 360 wins list, guid : " + already360Obj.MyPublishedContentWindowData.guid);
                    continue;
                }
                // The as casts yield null for other window types, so windows that are neither
                // picture nor movie controllers are never added.
                PDSContentWindowPicMenuController contentPicObj = TraversalPair.Value as PDSContentWindowPicMenuController;
                if (null != contentPicObj)
                {
                    var fileData = JsonUtility.FromJson<SingleFileData>(contentPicObj.MyPublishedContentWindowData.genericData);
                    if (null != fileData)
                    {
                        if (null != fileData.blobData)
                        {
                            if (fileData.blobData.is360Img)
                            {
                                Debug.Log("[PDSSharing360VideoShortCut][Pickup360ModeWindows] Got a pic window which has 360 mode, guid : " + TraversalPair.Value.MyPublishedContentWindowData.guid);
                                if (!TraversalPair.Value.MyPublishedContentWindowData.isFlat)
                                {
                                    this.has360ModeWindows.Add(contentPicObj);
                                }
                            }
                        }
                    }
                }

                var contentMovObj = TraversalPair.Value as PDSContentWindowMovMenuController;
                if (null != contentMovObj)
                {
                    var extraData = JsonUtility.FromJson<PDSContentWindowMovExtraData>(contentMovObj.MyPublishedContentWindowData.extraData);
                    if (null != extraData)
                    {
                        if (null != extraData.hdData)
                        {
                            if (extraData.hdData.is360Video)
                            {
                                Debug.Log("[PDSSharing360VideoShortCut][Pickup360ModeWindows] Got a mov window which has 360 mode, guid : " + TraversalPair.Value.MyPublishedContentWindowData.guid);
                                this.has360ModeWindows.Add(contentMovObj);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When at least one 360 window exists, it passes this list to the handler and shows the
        /// current entry; with zero entries it hides the handler's GameObject instead.
        /// </summary>
        private void ShowSelect360WindowUi()
        {
            Debug.Log("[PDSSharing360VideoShortCut][ShowSelect360WindowUi][Enter]");
            if (this.has360ModeWindows.Count > 0)
            {
                this.rejoin360ModeUiHandler.gameObject.SetActive(true);
                this.rejoin360ModeUiHandler.Set360ModeWindows(this.has360ModeWindows);
                this.rejoin360ModeUiHandler.ShowCurWindowInfo();
            }
            else
            {
                this.rejoin360ModeUiHandler.gameObject.SetActive(false);
            }
            Debug.Log("[PDSSharing360VideoShortCut][ShowSelect360WindowUi][Leave]");
        }

        /// <summary>
        /// Rather than inspecting the new window here, it requests the full published set again and
        /// lets Pickup360ModeWindows decide, which also picks up any other window not yet seen.
        /// </summary>
        private void OnPDSCreatePublishedWindowFromOtherEvent(PDSCreatePublishedWindowFromOtherEvent inEvent)
        {
            Debug.Log("[PDSSharing360VideoShortCut][OnPDSCreatePublishedWindowFromOtherEvent][Enter]");
            PDSUiStackObj findInList = this.Find360WindowByGuid(inEvent.guid);
            if (null != findInList)
            {
                Debug.Log("[PDSSharing360VideoShortCut][OnPDSCreatePublishedWindowFromOtherEvent] The new published win is already in list, do nothing");
                return;
            }
            EventBus.TriggerEvent(new PDSRetrievePublishedWindowEvent());
            Debug.Log("[PDSSharing360VideoShortCut][OnPDSCreatePublishedWindowFromOtherEvent][Leave]");
        }

        /// <summary>
        /// Removing the last entry makes ShowSelect360WindowUi hide the handler.
        /// </summary>
        private void OnPDSDestroyPublishedWindowEvent(PDSDestroyPublishedWindowEvent inEvent)
        {
            Debug.Log("[PDSSharing360VideoShortCut][OnPDSDestroyPublishedWindowEvent][Enter]");
            PDSUiStackObj findInList = this.Find360WindowByGuid(inEvent.guid);
            if (null == findInList)
            {
                Debug.Log("[PDSSharing360VideoShortCut][OnPDSDestroyPublishedWindowEvent] The un-published window is not in list, do nothing");
                return;
            }
            this.has360ModeWindows.Remove(findInList);
            this.ShowSelect360WindowUi();
            Debug.Log("[PDSSharing360VideoShortCut][OnPDSDestroyPublishedWindowEvent][Leave]");
        }

        /// <summary>
        /// Linear search by ordinal string comparison on guid; it returns the first match, or null
        /// when there is none or the list is empty.
        /// </summary>
        private PDSUiStackObj Find360WindowByGuid(string inGuid)
        {
            for (int i = 0; i < has360ModeWindows.Count; ++i)
            {
                if (has360ModeWindows[i].MyPublishedContentWindowData.guid == inGuid)
                {
                    return has360ModeWindows[i];
                }
            }
            return null;
        }
    }
}
