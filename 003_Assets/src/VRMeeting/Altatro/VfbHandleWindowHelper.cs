/*
 * Clears or hands over the local user's shared windows and 3D models before a room is left, then
 * runs the caller's callback. The coroutine picks a path from the current room token's org type
 * (dynamic, persistent, container) and, within that, from a manager flag or from room ownership.
 * It raises EventBus events that ask for items to be cleared, handed to the room creator or
 * counted. It then polls this helper's public counters and flags once per frame. Nothing in this
 * class lowers them, so each wait ends only when they are changed through the setters or after 10
 * seconds of unscaled time. In every path the callback, if non-null, runs exactly once, even after
 * a timeout.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Managers;
using VRMeeting.ALTATRO_ForBusiness.ConnManager;
using VRMeeting.ALTATRO_ForBusiness.Manager;

namespace VRMeeting.Altatro
{
    public class VfbHandleWindowHelper
    {
        #region Private
        /// <summary>
        /// Raised just before the hand-over events, and the hand-over waits loop while it stays
        /// true; only an outside write through the setter ends them early.
        /// </summary>
        private bool isSendingWinPublishedByRoomCreator = false;
        private bool isSendingModelPublishedByRoomCreator = false;

        /// <summary>
        /// Together with self3DModelNum, keeps the clear-all waits running while either count is
        /// above zero.
        /// </summary>
        private int selfPublishedWinNum = 0;

        /// <summary>
        /// Polled by WaitUnpublishSelfStreamingWindow; if it is already zero, that wait is skipped.
        /// </summary>
        private int selfPublishedStreamingWinNum = 0;

        private int self3DModelNum = 0;
        #endregion//Private

        #region Public
        public bool IsSendingWinPublishedByRoomCreator { get { return isSendingWinPublishedByRoomCreator; } set { isSendingWinPublishedByRoomCreator = value; } }
        public bool IsSendingModelPublishedByRoomCreator { get { return isSendingModelPublishedByRoomCreator; } set { isSendingModelPublishedByRoomCreator = value; } }
        public int SelfPublishedWinNum { get { return selfPublishedWinNum; } set { selfPublishedWinNum = value; } }
        public int SelfPublishedStreamingWinNum { get { return selfPublishedStreamingWinNum; } set { selfPublishedStreamingWinNum = value; } }

        public int Self3DModelNum { get { return self3DModelNum; } set { self3DModelNum = value; } }

        /// <summary>
        /// Not assigned in this class; holds a started coroutine for whoever runs it.
        /// </summary>
        public Coroutine HandleWindowThenLeaveRoomCoroutine;
        #endregion//Public

        #region Coroutine
        /// <summary>
        /// Runs the callback once the selected cleanup has finished or timed out, so the caller can
        /// leave the room afterwards.
        /// </summary>
        public IEnumerator WaitHandleWindowThenLeaveRoomCoroutine(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine][Enter]");

            float tempTimer;
            // The type checks run in order dynamic, persistent, container, so if a token matched
            // more than one, the first match decides the path.
            if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] It's dynamic space");

                // True means the user chose to remove everything; false means windows and models
                // are kept by handing them to the room creator.
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.NeedToWaitUnPublishWindowThenTransit)
                {
                    Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] User asked to clear all self published windows and models");
                    EventBus.TriggerEvent(new PDSClearSelfPublishedWindowsEvent());

                    EventBus.TriggerEvent(new ClearSelfSharedModelsEvent(false));

                    EventBus.TriggerEvent(new PDSQuerySelfPublishedWindowNumEvent());
                    EventBus.TriggerEvent(new PDSQuerySelf3DModelNumEvent());

                    // One frame passes after the queries before the counters are first checked.
                    yield return null;

                    tempTimer = 0;
                    // Re-queries every frame. Using unscaled time keeps the 10-second limit
                    // running when Time.timeScale is zero; at 60 fps, 10 s is about 600 frames.
                    while (tempTimer < 10 && (selfPublishedWinNum > 0 || self3DModelNum > 0))
                    {
                        EventBus.TriggerEvent(new PDSQuerySelfPublishedWindowNumEvent());
                        EventBus.TriggerEvent(new PDSQuerySelf3DModelNumEvent());

                        tempTimer += Time.unscaledDeltaTime;
                        // Logged on the frame the timer crosses 10; the loop condition then fails
                        // and the callback still runs.
                        if (tempTimer >= 10)
                        {
                            Debug.LogError("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] wait un-publish windows timeout");
                        }

                        yield return null;
                    }

                    yield return null;

                    // Cleared only on this path, after the wait; the keep path and the container
                    // paths leave the manager flag untouched.
                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.NeedToWaitUnPublishWindowThenTransit = false;
                    if (inCb != null)
                    {
                        inCb();
                    }
                }
                else
                {
                    Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] User asked to keep windows, need to set isPublishedByCreator to true, then un-publish ppt/vd/web windows");
                    // Set before the events are raised so a reset made while they are handled is
                    // not overwritten.
                    isSendingWinPublishedByRoomCreator = true;
                    EventBus.TriggerEvent(new PDSMakeSelfPublishWindowIsRoomCreatorEvent(true));

                    EventBus.TriggerEvent(new PDSMakeSelfPublishModelIsRoomCreatorEvent(true));

                    tempTimer = 0;
                    // Only the window flag is waited on; the model hand-over event has no matching
                    // wait here.
                    while (isSendingWinPublishedByRoomCreator && tempTimer < 10)
                    {
                        tempTimer += Time.unscaledDeltaTime;
                        if (tempTimer >= 10)
                        {
                            Debug.LogError("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] wait make window to published by room creator timeout");
                        }

                        yield return null;
                    }

                    // Streaming windows are removed after the hand-over, so they are not kept with
                    // the room.
                    EventBus.TriggerEvent(new PDSClearSelfStremingPublishedWindowsEvent());

                    yield return null;

                    // Running the nested coroutine through yield makes this method finish only
                    // after that wait and its callback call.
                    yield return WaitUnpublishSelfStreamingWindow(inCb);
                }
            }
            else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] It's persistent space, un-publish ppt/vd/web windows");
                // Persistent spaces skip both the hand-over and the clear-all; only streaming
                // windows are removed.
                EventBus.TriggerEvent(new PDSClearSelfStremingPublishedWindowsEvent());

                yield return null;

                yield return WaitUnpublishSelfStreamingWindow(inCb);
            }
            else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] It's container space");
                // An owner follows the same steps as the keep path of a dynamic space.
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner())
                {
                    Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] User is container space owner");

                    isSendingWinPublishedByRoomCreator = true;
                    EventBus.TriggerEvent(new PDSMakeSelfPublishWindowIsRoomCreatorEvent(true));

                    EventBus.TriggerEvent(new PDSMakeSelfPublishModelIsRoomCreatorEvent(true));

                    tempTimer = 0;
                    while (isSendingWinPublishedByRoomCreator && tempTimer < 10)
                    {
                        tempTimer += Time.unscaledDeltaTime;
                        if (tempTimer >= 10)
                        {
                            Debug.LogError("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] wait make window to published by room creator timeout");
                        }

                        yield return null;
                    }

                    EventBus.TriggerEvent(new PDSClearSelfStremingPublishedWindowsEvent());

                    yield return null;

                    yield return WaitUnpublishSelfStreamingWindow(inCb);
                }
                else
                {
                    // Same steps as the dynamic clear-all path, except the manager flag is not
                    // reset.
                    Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] User is not container space owner, clear all self published windows and models");
                    EventBus.TriggerEvent(new PDSClearSelfPublishedWindowsEvent());

                    EventBus.TriggerEvent(new ClearSelfSharedModelsEvent(false));

                    EventBus.TriggerEvent(new PDSQuerySelfPublishedWindowNumEvent());
                    EventBus.TriggerEvent(new PDSQuerySelf3DModelNumEvent());

                    yield return null;

                    tempTimer = 0;
                    while (tempTimer < 10 && (selfPublishedWinNum > 0 || self3DModelNum > 0))
                    {
                        EventBus.TriggerEvent(new PDSQuerySelfPublishedWindowNumEvent());
                        EventBus.TriggerEvent(new PDSQuerySelf3DModelNumEvent());

                        tempTimer += Time.unscaledDeltaTime;
                        if (tempTimer >= 10)
                        {
                            Debug.LogError("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] wait un-publish windows timeout");
                        }

                        yield return null;
                    }

                    yield return null;

                    if (inCb != null)
                    {
                        inCb();
                    }
                }
            }
            else
            {
                // No yield comes before this, so the callback runs in the same frame the coroutine
                // first advances.
                Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine] Not dynamic, persistent, or container space");
                if (inCb != null)
                {
                    inCb();
                }
            }

            Debug.Log("[VfbHandleWindowHelper][WaitHandleWindowThenLeaveRoomCoroutine][Leave]");
        }

        /// <summary>
        /// Waits for the streaming-window count to reach zero, then after one more frame invokes
        /// the callback. The count is not re-queried before the first check, so its current value
        /// decides whether any polling happens.
        /// </summary>
        private IEnumerator WaitUnpublishSelfStreamingWindow(CallbackDefs.VoidDelegate inCb)
        {
            float tempTimer = 0;
            while (selfPublishedStreamingWinNum > 0 && tempTimer < 10)
            {
                // Asks for a fresh count each frame while the wait continues.
                EventBus.TriggerEvent(new PDSQuerySelfStreamingPublishedWindowNumEvent());
                tempTimer += Time.unscaledDeltaTime;
                if (tempTimer >= 10)
                {
                    Debug.LogError("[VfbHandleWindowHelper][WaitUnpublishSelfStreamingWindow] wait un-publish windows timeout");
                }

                yield return null;
            }

            // One frame passes after the loop ends, whether by count or by timeout, before the
            // callback runs.
            yield return null;

            if (inCb != null)
            {
                inCb();
            }
        }
        #endregion //Coroutine
    }
}
