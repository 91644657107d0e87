/*
 * Keeps track of the presenter's floating windows (note panels and mirror windows), driven by the
 * shared event bus. While the component is enabled it listens for open, close and query events.
 * Each open handler asks floatingUiFactory for a controller of the needed type, attaches it to the
 * event's parent UI, shows it level with the headset and records it in floatingUis. Close handlers
 * drop the target from that list and destroy its GameObject, and a query is answered by publishing
 * the list in a return event. OnDestroy destroys whatever windows are still listed.
 */
using System.Collections.Generic;
using VRMeeting.PDS.UI.FloatingUi;
using VRMeeting.Events.PDS.UI.FloatingUi;
using UnityEngine;

namespace VRMeeting.PDS
{
    public class PDSFloatingUiDevice : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the Inspector; every open handler calls it, so without it the first open
        /// event throws.
        /// </summary>
        [SerializeField] private PDSUiObjFloatingFactory floatingUiFactory;

        /// <summary>
        /// Windows this component created and has not yet closed; OnDestroy destroys whatever
        /// remains here, and the query handler hands this list to other listeners.
        /// </summary>
        private List<PDSFloatingUiBaseController> floatingUis = new List<PDSFloatingUiBaseController>();

        /// <summary>
        /// Subscriptions are paired one for one with the unsubscriptions in OnDisable; adding an
        /// event here without removing it there leaves the bus holding a handler of a disabled or
        /// destroyed component.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log($"[PDSFloatingUiDevice][OnEnable][Enter]");

            CommonComponent.EventBus.StartListeningEvent<PDSOpenPresentationWindowEvent>(OnPDSOpenPresentationWindowEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSClosePresentationWindowEvent>(OnPDSClosePresentationWindowEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSOpenPresentationWindowPdfEvent>(OnPDSOpenPresentationWindowPdfEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSClosePresentationWindowPdfEvent>(OnPDSClosePresentationWindowPdfEvent);

            CommonComponent.EventBus.StartListeningEvent<PDSOpenMirrorWindowForPdfEvent>(OnPDSOpenMirrorWindowForPdfEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSOpenMirrorWindowForPptEvent>(OnPDSOpenMirrorWindowForPptEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSOpenMirrorWindowForPicEvent>(OnPDSOpenMirrorWindowForPicEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSOpenMirrorWindowForMovEvent>(OnPDSOpenMirrorWindowForMovEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSOpenMirrorWindowForWebPageEvent>(OnPDSOpenMirrorWindowForWebPageEvent);
            CommonComponent.EventBus.StartListeningEvent<PDSOpenMirrorWindowForVdEvent>(OnPDSOpenMirrorWindowForVdEvent);
            
            CommonComponent.EventBus.StartListeningEvent<PDSCloseMirrorWindowForPdfEvent>(OnPDSCloseMirrorWindowForPdfEvent);

            CommonComponent.EventBus.StartListeningEvent<PDSQueryFloatingWindowsEvent>(OnPDSQueryFloatingWindowsEvent);

            Debug.Log($"[PDSFloatingUiDevice][OnEnable][Leave]");
        }

        /// <summary>
        /// Unity calls OnDisable before OnDestroy, so once the remaining windows are destroyed no
        /// further open event can add to the list.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log($"[PDSFloatingUiDevice][OnDisable][Enter]");

            CommonComponent.EventBus.StopListeningEvent<PDSOpenPresentationWindowEvent>(OnPDSOpenPresentationWindowEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSClosePresentationWindowEvent>(OnPDSClosePresentationWindowEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSOpenPresentationWindowPdfEvent>(OnPDSOpenPresentationWindowPdfEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSClosePresentationWindowPdfEvent>(OnPDSClosePresentationWindowPdfEvent);

            CommonComponent.EventBus.StopListeningEvent<PDSOpenMirrorWindowForPdfEvent>(OnPDSOpenMirrorWindowForPdfEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSOpenMirrorWindowForPptEvent>(OnPDSOpenMirrorWindowForPptEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSOpenMirrorWindowForPicEvent>(OnPDSOpenMirrorWindowForPicEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSOpenMirrorWindowForMovEvent>(OnPDSOpenMirrorWindowForMovEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSOpenMirrorWindowForWebPageEvent>(OnPDSOpenMirrorWindowForWebPageEvent);
            CommonComponent.EventBus.StopListeningEvent<PDSOpenMirrorWindowForVdEvent>(OnPDSOpenMirrorWindowForVdEvent);

            CommonComponent.EventBus.StopListeningEvent<PDSCloseMirrorWindowForPdfEvent>(OnPDSCloseMirrorWindowForPdfEvent);

            CommonComponent.EventBus.StopListeningEvent<PDSQueryFloatingWindowsEvent>(OnPDSQueryFloatingWindowsEvent);
            
            Debug.Log($"[PDSFloatingUiDevice][OnDisable][Leave]");
        }

        private void OnPDSOpenPresentationWindowEvent(PDSOpenPresentationWindowEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenPresentationWindowEvent][Enter]");

            // Created by type; if the factory returns null, nothing is parented, shown or tracked,
            // and no error is raised here.
            var tmpUi = floatingUiFactory.CreateFloatingUi<PDSFloatingUiPresentationNoteController>();
            if (null != tmpUi)
            {
                tmpUi.SetParentUi(inEvent.parentUi);
                tmpUi.ShowSameHeightWithHmd();
                // Recorded only after it is attached and shown.
                floatingUis.Add(tmpUi);
            }
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenPresentationWindowEvent][Leave]");
        }

        private void OnPDSClosePresentationWindowEvent(PDSClosePresentationWindowEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSClosePresentationWindowEvent][Enter]");
            // A null target is logged as an error and ignored rather than thrown on.
            if (null == inEvent.targetUi)
            {
                Debug.LogError($"[PDSFloatingUiDevice][OnPDSClosePresentationWindowEvent][Leave] input target UI is null");
                return;
            }
            // A target that is not in the list is still destroyed below; only the list bookkeeping
            // is skipped.
            if (floatingUis.Contains(inEvent.targetUi))
            {
                floatingUis.Remove(inEvent.targetUi);
            }
            // Removed from the list first, so a query later in the same frame does not report it;
            // Destroy only takes effect at the end of the frame.
            Destroy(inEvent.targetUi.gameObject);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSClosePresentationWindowEvent][Leave]");
        }

        private void OnPDSOpenPresentationWindowPdfEvent(PDSOpenPresentationWindowPdfEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenPresentationWindowPdfEvent][Enter]");

            // Same steps as the plain presentation window, but with the PDF note controller type.
            var tmpUi = floatingUiFactory.CreateFloatingUi<PDSFloatingUiPresNoteForPdfController>();
            if (null != tmpUi)
            {
                tmpUi.SetParentUi(inEvent.parentUi);
                tmpUi.ShowSameHeightWithHmd();
                floatingUis.Add(tmpUi);
            }
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenPresentationWindowPdfEvent][Leave]");
        }

        private void OnPDSClosePresentationWindowPdfEvent(PDSClosePresentationWindowPdfEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSClosePresentationWindowPdfEvent][Enter]");
            if (null == inEvent.targetUi)
            {
                Debug.LogError($"[PDSFloatingUiDevice][OnPDSClosePresentationWindowPdfEvent][Leave] input target UI is null");
                return;
            }
            if (floatingUis.Contains(inEvent.targetUi))
            {
                floatingUis.Remove(inEvent.targetUi);
            }
            Destroy(inEvent.targetUi.gameObject);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSClosePresentationWindowPdfEvent][Leave]");
        }

        private void OnPDSOpenMirrorWindowForPdfEvent(PDSOpenMirrorWindowForPdfEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForPdfEvent][Enter]");
            // All six mirror open events (PDF, PPT, pictures, movies, web pages and Vd) route here
            // and get the same mirror controller; the event type only changes which handler logs.
            CreateCommonMirrorUi(inEvent.parentUi);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForPdfEvent][Leave]");
        }

        private void OnPDSOpenMirrorWindowForPptEvent(PDSOpenMirrorWindowForPptEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForPptEvent][Enter]");
            CreateCommonMirrorUi(inEvent.parentUi);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForPptEvent][Leave]");
        }

        private void OnPDSOpenMirrorWindowForPicEvent(PDSOpenMirrorWindowForPicEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForPicEvent][Enter]");
            CreateCommonMirrorUi(inEvent.parentUi);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForPicEvent][Leave]");
        }

        private void OnPDSOpenMirrorWindowForMovEvent(PDSOpenMirrorWindowForMovEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForMovEvent][Enter]");
            CreateCommonMirrorUi(inEvent.parentUi);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForMovEvent][Leave]");
        }

        private void OnPDSOpenMirrorWindowForWebPageEvent(PDSOpenMirrorWindowForWebPageEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForWebPageEvent][Enter]");
            CreateCommonMirrorUi(inEvent.parentUi);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForWebPageEvent][Leave]");
        }

        private void OnPDSOpenMirrorWindowForVdEvent(PDSOpenMirrorWindowForVdEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForVdEvent][Enter]");
            CreateCommonMirrorUi(inEvent.parentUi);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSOpenMirrorWindowForVdEvent][Leave]");
        }

        /// <summary>
        /// Shared creation path for mirror windows: create, attach to inParentUi, show at headset
        /// height, then record; a null result from the factory leaves nothing tracked.
        /// </summary>
        private void CreateCommonMirrorUi(UI.PDSUiStackObj inParentUi)
        {
            Debug.Log($"[PDSFloatingUiDevice][CreateCommonMirrorUi][Enter]");
            var tmpUi = floatingUiFactory.CreateFloatingUi<PDSFloatingUiMirrorWindowController>();
            if (null != tmpUi)
            {
                tmpUi.SetParentUi(inParentUi);
                tmpUi.ShowSameHeightWithHmd();
                floatingUis.Add(tmpUi);
            }
            Debug.Log($"[PDSFloatingUiDevice][CreateCommonMirrorUi][Leave]");
        }

        private void OnPDSCloseMirrorWindowForPdfEvent(PDSCloseMirrorWindowForPdfEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSCloseMirrorWindowForPdfEvent][Enter]");
            // This is the only mirror close event subscribed here; it handles any target the same
            // way, whichever mirror open event created it.
            if (null == inEvent.targetUi)
            {
                Debug.LogError($"[PDSFloatingUiDevice][OnPDSCloseMirrorWindowForPdfEvent][Leave] input target UI is null");
                return;
            }
            if (floatingUis.Contains(inEvent.targetUi))
            {
                floatingUis.Remove(inEvent.targetUi);
            }
            Destroy(inEvent.targetUi.gameObject);
            Debug.Log($"[PDSFloatingUiDevice][OnPDSCloseMirrorWindowForPdfEvent][Leave]");
        }

        private void OnPDSQueryFloatingWindowsEvent(PDSQueryFloatingWindowsEvent inEvent)
        {
            Debug.Log($"[PDSFloatingUiDevice][OnPDSQueryFloatingWindowsEvent][Enter]");
            // Answers by publishing a new event that carries floatingUis instead of returning a
            // value, so whoever asks must listen for PDSReturnFloatingWindowsEvent to receive the
            // list.
            CommonComponent.EventBus.TriggerEvent(new PDSReturnFloatingWindowsEvent(floatingUis));
            Debug.Log($"[PDSFloatingUiDevice][OnPDSQueryFloatingWindowsEvent][Leave]");
        }

        private void OnDestroy()
        {
            Debug.Log($"[PDSFloatingUiDevice][OnDestroy][Enter]");
            // Windows still listed are destroyed along with this component, so they do not outlive
            // the device that tracks them.
            if (null != floatingUis && floatingUis.Count > 0)
            {
                for (int i = 0; i < floatingUis.Count; ++i)
                {
                    if (null != floatingUis[i])
                    {
                        Destroy(floatingUis[i].gameObject);
                        // Entries that are already null are skipped; Count stays fixed during the
                        // loop because nothing is removed inside it, and the Clear below then
                        // leaves an empty list.
                        floatingUis[i] = null;
                    }
                }
            }
            floatingUis.Clear();
            Debug.Log($"[PDSFloatingUiDevice][OnDestroy][Leave]");
        }
    }
}
