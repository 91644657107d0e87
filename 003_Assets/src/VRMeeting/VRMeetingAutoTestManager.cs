/*
 * Runs a scripted test of file sharing from the keyboard. Space starts AutoTestCoroutine,
 * restarting it if a run is already going, and Ctrl+C stops it. The coroutine raises UI events on
 * CommonComponent.EventBus to open the tablet and file browser, share a PDF image, PDF text and a
 * video, close a screen, and send PPT page changes, with fixed pauses between steps. After each
 * share it waits until OnMonitorReady clears waitingForMonitor. After each page change it waits
 * for a PptStatusCompleteEvent, through a listener that is added just before the wait and removes
 * itself when the event fires.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting
{
    public class VRMeetingAutoTestManager : MonoBehaviour
    {
        /// <summary>
        /// Backing field for instance, cached after the first scene search.
        /// </summary>
        private static VRMeetingAutoTestManager autoTestMgr;

        // Static singleton property.
        public static VRMeetingAutoTestManager instance
        {
            // Searches the scene on first use and caches the result. While no manager exists, it
            // logs an error and returns null.
            get
            {
                if (autoTestMgr == null)
                {
                    autoTestMgr = (VRMeetingAutoTestManager)FindObjectOfType(typeof(VRMeetingAutoTestManager));
                    if (autoTestMgr == null)
                    {
                        Debug.LogError("There need to be one active VRMeetingAutoTestManager script on a GameObject in your scene.");
                    }
                }
                return autoTestMgr;
            }
        }

        [SerializeField]
        private int fileIdx = 18;

        /// <summary>
        /// Set true just before each share command and cleared by OnMonitorReady. The coroutine
        /// checks it every frame.
        /// </summary>
        private bool waitingForMonitor = false;
        /// <summary>
        /// Starts true, so nothing blocks before the first page change.
        /// WaitForPptStatusCompleteEvent sets it false and OnPptStatusComplete sets it back to
        /// true.
        /// </summary>
        private bool isPptReady = true;
        private bool isPdfReady = true;
        /// <summary>
        /// Holds the running enumerator, so StopCoroutine cancels exactly this run.
        /// </summary>
        private IEnumerator autoTestCoroutine;

        void OnEnable()
        {
            // The subscription lasts only while the component is enabled, matching the removal in
            // OnDisable.
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.MonitorReadyEvent>(OnMonitorReady);
        }

        void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.MonitorReadyEvent>(OnMonitorReady);
        }

        protected virtual void OnMonitorReady(VRMeeting.Events.MonitorReadyEvent theEvent)
        {
            waitingForMonitor = false;
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Stops any earlier run first, so two sequences never drive the UI at once.
                if (autoTestCoroutine != null)
                {
                    StopCoroutine(autoTestCoroutine);
                }
                autoTestCoroutine = AutoTestCoroutine();
                StartCoroutine(autoTestCoroutine);
            }
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.C))
            {
                // Ctrl+C only stops the coroutine. The reference and flags such as
                // waitingForMonitor keep their current values.
                if (autoTestCoroutine != null)
                {
                    StopCoroutine(autoTestCoroutine);
                }
            }
        }

        protected IEnumerator AutoTestCoroutine()
        {
            Debug.LogError("[VRMeetingAutoTestManager]AutoTestCoroutine");
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.OpenTabletEvent());
            yield return new WaitForSeconds(1f);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.FileBrowserOpenCommandEvent());
            yield return new WaitForSeconds(3f);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.OpenTargetFileEvent((int)VRMeeting.Events.UI.OpenTargetFileEvent.EnumFileType.PdfImage));
            yield return new WaitForSeconds(3f);
            // Set before the share command, so a MonitorReadyEvent raised during the trigger call
            // still clears it.
            waitingForMonitor = true;
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.ShareFileCommandEvent());
            // There is no timeout, so if no MonitorReadyEvent arrives the sequence waits here
            // indefinitely.
            while (waitingForMonitor)
            {
                yield return null;
            }
            yield return new WaitForSeconds(5f);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.OpenTargetFileEvent((int)VRMeeting.Events.UI.OpenTargetFileEvent.EnumFileType.PdfText));
            yield return new WaitForSeconds(3f);
            waitingForMonitor = true;
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.ShareFileCommandEvent());
            while (waitingForMonitor)
            {
                yield return null;
            }
            yield return new WaitForSeconds(3f);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.ClosedScreenCommandEvent(false));
            yield return new WaitForSeconds(3f);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.OpenTargetFileEvent((int)VRMeeting.Events.UI.OpenTargetFileEvent.EnumFileType.Video));
            yield return new WaitForSeconds(3f);
            waitingForMonitor = true;
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.ShareFileCommandEvent());
            while (waitingForMonitor)
            {
                yield return null;
            }
            yield return new WaitForSeconds(3f);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.PptPageChangeEvent(PptMenuModel.PageAct.PageNext));
            // Sets isPptReady false and subscribes. The WaitUntil below resumes once
            // OnPptStatusComplete sets it true again.
            WaitForPptStatusCompleteEvent();
            yield return new WaitUntil(() => isPptReady == true);
            yield return new WaitForSeconds(3f);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.PptPageChangeEvent(PptMenuModel.PageAct.PageReplay));
            WaitForPptStatusCompleteEvent();
            yield return new WaitUntil(() => isPptReady == true);
            yield return new WaitForSeconds(3f);
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.PptPageChangeEvent(PptMenuModel.PageAct.PagePrev));
            // Three more next-page steps (i = 0, 1, 2), each waiting for its completion event and
            // then 3 seconds.
            for(int i = 0;i < 3; ++i)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.PptPageChangeEvent(PptMenuModel.PageAct.PageNext));
                WaitForPptStatusCompleteEvent();
                yield return new WaitUntil(() => isPptReady == true);
                yield return new WaitForSeconds(3f);
            }
        }

        /// <summary>
        /// Pairs with OnPptStatusComplete: one subscription per wait, removed by the handler so
        /// repeated waits don't stack listeners.
        /// </summary>
        void WaitForPptStatusCompleteEvent()
        {
            isPptReady = false;
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UI.PptStatusCompleteEvent>(OnPptStatusComplete);
        }

        void OnPptStatusComplete(VRMeeting.Events.UI.PptStatusCompleteEvent theEvent)
        {
            isPptReady = true;
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UI.PptStatusCompleteEvent>(OnPptStatusComplete);
        }

        /// <summary>
        /// The same one-shot pattern for PDF completion, driving isPdfReady.
        /// </summary>
        void WaitForPdfStatusCompleteEvent()
        {
            isPdfReady = false;
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UI.PdfStatusCompleteEvent>(OnPdfStatusComplete);
        }

        void OnPdfStatusComplete(VRMeeting.Events.UI.PdfStatusCompleteEvent theEvent)
        {
            isPdfReady = true;
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UI.PdfStatusCompleteEvent>(OnPdfStatusComplete);
        }
    }
}
