/*
 * Runs a mixed-reality tutorial that places two samples, a file browser panel near a scanned wall
 * and an annotation above a scanned desk, then waits for the user to hover each one and confirm an
 * instruction dialog beside it. StartTutorial resets every flag, subscribes to the close and
 * annotation-id events and starts a coroutine that polls the AR manager for room planes up to five
 * times, one second apart. Once planes arrive, GenerateSample publishes the open and create
 * events, and a second later highlight effects are shown and the hover listeners are registered.
 * Each frame, UpdateTutorial spawns an instruction dialog when the head is within 2 m of a sample.
 * StopTutorial and OnDisable unsubscribe, using the isWaiting flags to remove only the hover
 * listeners that are still registered.
 */
using System;
using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.AR;
using VRMeeting.AR.ScenePerception;
using VRMeeting.Events;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Altatro.Events;

namespace VRMeeting.Tutorial.MixedReality
{
    public class MixedRealityAttachObjectTutorial : ITutorial
    {
        /// <summary>
        /// Instantiated once for each instruction dialog; the prefab must carry an
        /// MRDialogController, because the GetComponent result is used without a null check.
        /// </summary>
        [SerializeField] private GameObject dialogPrefab;
        /// <summary>
        /// Set by GenerateFileBrowser and GenerateAnnotation; UpdateTutorial ignores a sample until
        /// its created flag is true.
        /// </summary>
        private bool isFileBrowserSampleCreated;
        private bool isAnnotationSampleCreated;
        /// <summary>
        /// Set by the close handlers; after a sample is closed, UpdateTutorial no longer spawns its
        /// dialog.
        /// </summary>
        private bool isFileBrowserSampleClosed;
        private bool isAnnotationSampleClosed;
        /// <summary>
        /// Set once by the one-shot hover handlers; both are required by IsTutorialDone.
        /// </summary>
        private bool isFileBrowserHovered;
        private bool isAnnotationHovered;
        /// <summary>
        /// True only while the matching hover listener is registered, so unsubscribing never
        /// targets a listener that was not added or was already removed.
        /// </summary>
        private bool isWaitingFileBrowserHovered;
        private bool isWaitingAnnotationHovered;
        /// <summary>
        /// Non-null while a dialog instance exists; UpdateTutorial treats null as permission to
        /// spawn one.
        /// </summary>
        private MRDialogController annotationDialogController;
        private MRDialogController browserDialogController;
        /// <summary>
        /// Set by the dialog confirm buttons; besides counting toward completion, it stops
        /// UpdateTutorial from spawning that dialog again.
        /// </summary>
        private bool isFileBrowserInstructionClosed;
        private bool isAnnotationInstructionClosed;
        /// <summary>
        /// Positions where the samples were placed, used for the 2 m proximity test and for placing
        /// the dialogs.
        /// </summary>
        private Vector3 fileBrowserPosition;
        private Vector3 annotationPosition;
        /// <summary>
        /// Id reported for the sample annotation; it is 0 until OnAnnotationSampleCreated stores
        /// the reported value, and it is compared against close events.
        /// </summary>
        private int annotationSampleGoId;

        /// <summary>
        /// Mirrors the hover cleanup in StopTutorial, so a disabled tutorial leaves no pending
        /// hover handler on the bus.
        /// </summary>
        private void OnDisable()
        {
            if (isWaitingFileBrowserHovered)
            {
                EventBus.StopListeningEvent<PDSFileBrowserHoverEnterEvent>(OnFileBrowserHoveredEnter);
            }

            if (isWaitingAnnotationHovered)
            {
                EventBus.StopListeningEvent<PDSNewAnnotationHoverEnterEvent>(OnAnnotationHoveredEnter);
            }
        }

        public override string TutorialName()
        {
            return "MR - MR Attach Object Tutorial";
        }

        /// <summary>
        /// Closing a sample does not count toward completion; only both hovers plus both confirmed
        /// dialogs do. If the coroutine never finds planes, no hover listeners are added and this
        /// stays false.
        /// </summary>
        public override bool IsTutorialDone()
        {
            return isFileBrowserHovered && 
                   isAnnotationHovered && 
                   isFileBrowserInstructionClosed && 
                   isAnnotationInstructionClosed;
        }

        public override void StartTutorial()
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::StartTutorial]");

            // Every flag is cleared so that a second StartTutorial begins from the same state as
            // the first.
            isFileBrowserSampleCreated = false;
            isAnnotationSampleCreated = false;
            isFileBrowserSampleClosed = false;
            isAnnotationSampleClosed = false;
            isFileBrowserHovered = false;
            isAnnotationHovered = false;
            isWaitingFileBrowserHovered = false;
            isWaitingAnnotationHovered = false;
            isFileBrowserInstructionClosed = false;
            isAnnotationInstructionClosed = false;
            annotationSampleGoId = 0;
            
            // These three listeners live for the whole tutorial, while the hover listeners are
            // added later by the coroutine, once samples exist.
            EventBus.StartListeningEvent<PDSCloseFileBrowserPanelEvent>(OnFileBrowserClosed);
            EventBus.StartListeningEvent<CloseAnnotationEvent>(OnAnnotationClosed);
            EventBus.StartListeningEvent<ViverseInformArSampleAnnotationGoIdEvent>(OnAnnotationSampleCreated);
            
            // Scanning and sample creation run asynchronously, so StartTutorial returns before any
            // sample exists.
            StartCoroutine(AnalyzeSceneObjectAndGenerateSamples());
        }

        public override void UpdateTutorial()
        {
            // The head position is read every frame, because both the proximity test and the
            // dialog placement depend on where the user currently stands.
            Vector3 headPosition = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;

            // A dialog spawns only when its sample exists, is still open, has no live dialog and
            // has not been confirmed; since the controller is non-null after spawning, this fires
            // once rather than every frame.
            if (isFileBrowserSampleCreated && 
                !isFileBrowserSampleClosed && 
                browserDialogController == null && 
                !isFileBrowserInstructionClosed &&
                Vector3.Distance(headPosition, fileBrowserPosition) < 2.0f)
            {
                // The dialog is placed 80% of the way from head to sample, then pushed 0.5 m along
                // dir rotated 90° about world Y. Example: head (0,1.6,0) and sample (0,1.4,1.5)
                // give a distance of about 1.51 m, dir ≈ (0,-0.13,0.99), upVec ≈ (0.99,-0.13,0),
                // and a position of about (0.50,1.37,1.2).
                Vector3 dir = (fileBrowserPosition - headPosition).normalized;
                Vector3 upVec = Quaternion.Euler(0f, 90f, 0f) * dir;
                ShowBrowserInstructionDialog(fileBrowserPosition * 0.8f + headPosition * 0.2f + upVec * 0.5f);
            }
            
            // Same spawn rule and placement as the file browser block, applied to the annotation
            // sample.
            if (isAnnotationSampleCreated && 
                !isAnnotationSampleClosed && 
                annotationDialogController == null && 
                !isAnnotationInstructionClosed &&
                Vector3.Distance(headPosition, annotationPosition) < 2.0f)
            {
                Vector3 dir = (annotationPosition - headPosition).normalized;
                Vector3 upVec = Quaternion.Euler(0f, 90f, 0f) * dir;
                ShowAnnotationInstructionDialog(annotationPosition * 0.8f + headPosition * 0.2f + upVec * 0.5f);
            }
        }

        /// <summary>
        /// Hover listeners are removed only when the isWaiting flags show they are still
        /// registered; the other three were always added by StartTutorial.
        /// </summary>
        public override void StopTutorial()
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::StopTutorial]");
            
            if (isWaitingFileBrowserHovered)
            {
                EventBus.StopListeningEvent<PDSFileBrowserHoverEnterEvent>(OnFileBrowserHoveredEnter);
            }

            if (isWaitingAnnotationHovered)
            {
                EventBus.StopListeningEvent<PDSNewAnnotationHoverEnterEvent>(OnAnnotationHoveredEnter);
            }
            
            EventBus.StopListeningEvent<PDSCloseFileBrowserPanelEvent>(OnFileBrowserClosed);
            EventBus.StopListeningEvent<CloseAnnotationEvent>(OnAnnotationClosed);
            EventBus.StopListeningEvent<ViverseInformArSampleAnnotationGoIdEvent>(OnAnnotationSampleCreated);
        }

        /// <summary>
        /// Stores the id so OnAnnotationClosed can tell the sample apart from other annotations.
        /// </summary>
        private void OnAnnotationSampleCreated(ViverseInformArSampleAnnotationGoIdEvent theEvent)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::OnAnnotationSampleCreated]");
            annotationSampleGoId = theEvent.goId;
        }

        /// <summary>
        /// Any file-browser close event counts here; no id is compared, unlike annotations.
        /// </summary>
        private void OnFileBrowserClosed(PDSCloseFileBrowserPanelEvent theEvent)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::OnFileBrowserClosed]");
            isFileBrowserSampleClosed = true;
        }

        private void OnAnnotationClosed(CloseAnnotationEvent theEvent)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::OnAnnotationClosed]");

            // Closes of other annotations are ignored; only the one whose id matches the stored
            // sample id marks the sample closed.
            if (theEvent.targetInstanceId == annotationSampleGoId)
            {
                Debug.Log("[MixedRealityAttachObjectTutorial::OnAnnotationClosed] Yes the sample is closed!");
                isAnnotationSampleClosed = true;
            }
        }

        private IEnumerator AnalyzeSceneObjectAndGenerateSamples()
        {
            // 不知道在場景初始化的時候掃到牆壁時，有沒有真的開始掃平面。
            // 這邊設定為最多等待5秒。

            int tryCountThreshold = 5;
            // Each failed attempt waits one second before retrying, and the whole loop gives up
            // after five attempts.
            int tryCount = 0;
            while (tryCount < tryCountThreshold)
            {
                ScenePlane[] scenePlanes = VRMeetingARManager.instance.GetRoomObjects();
                if (scenePlanes == null)
                {
                    Debug.Log("[MixedRealityAttachObjectTutorial::WaitForScenePerceptionObjectToLaunchMRRoomSetup] scenePlanes list is null.");
                }
                else
                {
                    Debug.Log("[MixedRealityAttachObjectTutorial::WaitForScenePerceptionObjectToLaunchMRRoomSetup] scenePlanes number is " + scenePlanes.Length);
                }

                // A null array and an empty array both count as not ready, so the loop retries in
                // either case.
                if (scenePlanes != null && scenePlanes.Length > 0)
                {
                    Debug.Log("[MixedRealityAttachObjectTutorial::WaitForScenePerceptionObjectToLaunchMRRoomSetup] scenePlanes number is " + scenePlanes.Length + ".");
                    
                    GenerateSample(scenePlanes);

                    // The highlight events and hover listeners come one second after the samples
                    // were requested, not in the same frame.
                    yield return new WaitForSeconds(1);
                    
                    EventBus.TriggerEvent(new PDSShowPanelFileBrowserHighLightEffectEvent());
                    EventBus.TriggerEvent(new PDSNewAnnotationShowHighlightEffectEvent());
                    EventBus.StartListeningEvent<PDSFileBrowserHoverEnterEvent>(OnFileBrowserHoveredEnter);
                    EventBus.StartListeningEvent<PDSNewAnnotationHoverEnterEvent>(OnAnnotationHoveredEnter);
                    // These flags are set right after subscribing, so StopTutorial and OnDisable
                    // remove exactly these listeners.
                    isWaitingFileBrowserHovered = true;
                    isWaitingAnnotationHovered = true;
                    
                    // Ends the coroutine after the first successful scan, so samples are generated
                    // only once per start.
                    yield break;
                }

                yield return new WaitForSeconds(1);
                tryCount = tryCount + 1;
            }

            // Reached only after five empty polls; no samples, highlights or hover listeners are
            // created, so the tutorial cannot complete.
            Debug.Log("[MixedRealityAttachObjectTutorial::WaitForScenePerceptionObjectToLaunchMRRoomSetup] scenePlanes number is 0. Do nothing.");
        }

        /// <summary>
        /// One-shot handler: it records the hover, hides the highlight and unsubscribes itself,
        /// clearing the waiting flag so later cleanup skips it.
        /// </summary>
        private void OnFileBrowserHoveredEnter(PDSFileBrowserHoverEnterEvent theEvent)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::OnFileBrowserHoveredEnter]");
            isFileBrowserHovered = true;
            EventBus.TriggerEvent(new PDSHidePanelFileBrowserHighLightEffectEvent());
            EventBus.StopListeningEvent<PDSFileBrowserHoverEnterEvent>(OnFileBrowserHoveredEnter);
            isWaitingFileBrowserHovered = false;
        }

        /// <summary>
        /// One-shot handler, the annotation counterpart of OnFileBrowserHoveredEnter.
        /// </summary>
        private void OnAnnotationHoveredEnter(PDSNewAnnotationHoverEnterEvent theEvent)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::OnAnnotationHoveredEnter]");
            isAnnotationHovered = true;
            EventBus.TriggerEvent(new PDSNewAnnotationHideHighlightEffectEvent());
            EventBus.StopListeningEvent<PDSNewAnnotationHoverEnterEvent>(OnAnnotationHoveredEnter);
            isWaitingAnnotationHovered = false;
        }

        /// <summary>
        /// Uses only the first Wall plane and the first Desk plane in array order; if one of these
        /// labels is missing, that sample is never created and its dialog never appears.
        /// </summary>
        private void GenerateSample(ScenePlane[] scenePlanes)
        {
            bool bWallGenerated = false;
            bool bDeskGenerated = false;
            for (int i = 0; i < scenePlanes.Length; i++)
            {
                if (scenePlanes[i].planeLabel == PlaneLabel.Wall && bWallGenerated == false)
                {
                    // The wall position is scaled by 0.8 toward the world origin, not toward the
                    // user, and its height is forced to 1.4 m; for example, a wall at (0,1.2,3)
                    // gives (0,1.4,2.4). The rotation is copied from the plane pose.
                    Vector3 position = scenePlanes[i].pose.position * 0.8f;
                    position.y = 1.4f;
                    Vector3 euler = scenePlanes[i].pose.rotation.eulerAngles;
                    GenerateFileBrowser(position, euler);
                    bWallGenerated = true;
                }

                if (scenePlanes[i].planeLabel == PlaneLabel.Desk && bDeskGenerated == false)
                {
                    // The annotation sits 0.1 m above the desk plane.
                    Vector3 position = scenePlanes[i].pose.position;
                    position.y = position.y + 0.1f;
                    
                    GameObject temp = new GameObject("Temp")
                    {
                        transform =
                        {
                            position = position
                        }
                    };
                    // The target position*2 - head equals position + (position - head), a point
                    // beyond the desk along the head-to-desk line, so the temporary object's
                    // forward points away from the user; only its rotation is kept before it is
                    // destroyed.
                    temp.transform.LookAt(position * 2.0f - VRSystem.instance.HmdManager.CameraHeadObj.transform.position);
                    Vector3 euler = temp.transform.rotation.eulerAngles;
                    UnityEngine.Object.Destroy(temp);
                    
                    // Pitch is fixed at 45 degrees whatever the head height, while yaw still comes
                    // from the head-to-desk direction.
                    euler.x = 45;
                    GenerateAnnotation(position, euler);
                    bDeskGenerated = true;
                }
            }
        }

        private void GenerateFileBrowser(Vector3 position, Vector3 euler)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::GenerateFileBrowser]");
            // The flag and position are stored before publishing, so UpdateTutorial can start its
            // distance checks as soon as the request is sent.
            isFileBrowserSampleCreated = true;
            fileBrowserPosition = position;

            EventBus.TriggerEvent(new PDSOpenFileBrowserPanelEvent(Hand.RIGHT, null, position, euler));
        }

        private void GenerateAnnotation(Vector3 position, Vector3 euler)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::GenerateAnnotation]");
            isAnnotationSampleCreated = true;
            annotationPosition = position;

            // The sample annotation's id arrives later through the
            // ViverseInformArSampleAnnotationGoIdEvent, which is handled by
            // OnAnnotationSampleCreated.
            EventBus.TriggerEvent(new ViverseCreateArSampleAnnotationEvent("Grab me", position, euler));
        }

        /// <summary>
        /// Creates the dialog only if none exists; otherwise it reconfigures the existing one. It
        /// uses the same LookAt trick as the desk sample, so the dialog's forward points away from
        /// the head. Texts are localization keys, and SetAlwaysMoveInFrontOfPlayer(false) is passed
        /// here, whereas the explore tutorials pass true.
        /// </summary>
        private void ShowAnnotationInstructionDialog(Vector3 position)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::ShowAnnotationInstructionDialog]");
            if (annotationDialogController == null)
            {
                var instance = UnityEngine.Object.Instantiate(dialogPrefab);
                instance.transform.position = position;
                instance.transform.LookAt(position * 2.0f - VRSystem.instance.HmdManager.CameraHeadObj.transform.position);
                annotationDialogController = instance.GetComponent<MRDialogController>();    
            }
            
            annotationDialogController.TitleKey = "STRING_ARSpace_Instruction_DockOnTheTable_Title";
            annotationDialogController.ContentKey = "STRING_ARSpace_Instruction_DockOnTheTable_Content";
            annotationDialogController.ConfirmButtonKey = "STRING_MessageMenu_Btn_OK";
            annotationDialogController.ConfirmButtonClickedCallback = OnAnnotationDialogConfirmButtonClicked;
            annotationDialogController.SetAlwaysMoveInFrontOfPlayer(false);
        }

        /// <summary>
        /// Destroys the dialog and nulls the field, then sets the confirmed flag that both counts
        /// toward completion and blocks UpdateTutorial from spawning the dialog again. The
        /// highlight is hidden even if the sample has not been hovered yet.
        /// </summary>
        private void OnAnnotationDialogConfirmButtonClicked()
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::OnAnnotationDialogConfirmButtonClicked]");

            if (annotationDialogController != null)
            {
                UnityEngine.Object.Destroy(annotationDialogController.gameObject);
                annotationDialogController = null;
            }
            isAnnotationInstructionClosed = true;
            EventBus.TriggerEvent(new PDSNewAnnotationHideHighlightEffectEvent());
        }
        
        /// <summary>
        /// File-browser counterpart of ShowAnnotationInstructionDialog, using the wall instruction
        /// keys.
        /// </summary>
        private void ShowBrowserInstructionDialog(Vector3 position)
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::ShowBrowserInstructionDialog]");
            if (browserDialogController == null)
            {
                var instance = UnityEngine.Object.Instantiate(dialogPrefab);
                instance.transform.position = position;
                instance.transform.LookAt(position * 2.0f - VRSystem.instance.HmdManager.CameraHeadObj.transform.position);
                browserDialogController = instance.GetComponent<MRDialogController>();    
            }
            
            browserDialogController.TitleKey = "STRING_ARSpace_Instruction_DockOnTheWall_Title";
            browserDialogController.ContentKey = "STRING_ARSpace_Instruction_DockOnTheWall_Content";
            browserDialogController.ConfirmButtonKey = "STRING_MessageMenu_Btn_OK";
            browserDialogController.ConfirmButtonClickedCallback = OnBrowserDialogConfirmButtonClicked;
            browserDialogController.SetAlwaysMoveInFrontOfPlayer(false);
        }

        /// <summary>
        /// File-browser counterpart of OnAnnotationDialogConfirmButtonClicked.
        /// </summary>
        private void OnBrowserDialogConfirmButtonClicked()
        {
            Debug.Log("[MixedRealityAttachObjectTutorial::OnBrowserDialogConfirmButtonClicked]");

            if (browserDialogController != null)
            {
                UnityEngine.Object.Destroy(browserDialogController.gameObject);
                browserDialogController = null;
            }
            isFileBrowserInstructionClosed = true;
            EventBus.TriggerEvent(new PDSHidePanelFileBrowserHighLightEffectEvent());
        }
    }
}
