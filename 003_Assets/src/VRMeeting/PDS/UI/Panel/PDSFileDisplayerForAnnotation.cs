/*
 * Previews a text file for annotation. Show fills the base file labels, then requests the file's
 * private annotation text from the web service by room token and file name, and shows the contents
 * in previewText when the reply arrives. While enabled it follows team-note lock events and asks
 * for the current lock state, disabling the open button while locked. The open button raises
 * PDSCreateAnnotationFromTextFileEvent with a position and rotation and then closes the parent
 * file browser panel.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using VRMeeting;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.HostControl;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Session;
using VRMeeting.UI;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSFileDisplayerForAnnotation : PDSFileDisplayerBase
    {
        [SerializeField] TextMeshProUGUI previewText = null;

        /// <summary>
        /// Handle of the running previewText refresh, kept so that a new reply can stop the
        /// previous refresh and OnDestroy can stop it.
        /// </summary>
        Coroutine reEnableTextCoroutine = null;

        protected override void OnEnable()
        {
            base.OnEnable();
            EventBus.StartListeningEvent<HostControlBeRequestedToLockTeamNoteEvent>(OnHostControlBeRequestedToLockTeamNoteEvent);
            EventBus.StartListeningEvent<AnnotationDeviceReturnLockStateEvent>(OnAnnotationDeviceReturnLockStateEvent);
            // Subscribes before querying, so a reply to this query reaches the lock-state handler
            // registered above.
            EventBus.TriggerEvent<AnnotationDisplayerQueryLockStateEvent>(new AnnotationDisplayerQueryLockStateEvent());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            EventBus.StopListeningEvent<HostControlBeRequestedToLockTeamNoteEvent>(OnHostControlBeRequestedToLockTeamNoteEvent);
            EventBus.StopListeningEvent<AnnotationDeviceReturnLockStateEvent>(OnAnnotationDeviceReturnLockStateEvent);
        }

        public override void Show(SingleFileData inFileData,
            object inOtherParam, CallbackDefs.ObjDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            Debug.Log("[PDSFileDisplayerForAnnotation][Show][Enter]");
            // The callbacks and thumbnail flag are not passed on to the base.
            base.Show(inFileData, inOtherParam, null, null, false);

            if (null != inFileData && !string.IsNullOrEmpty(inFileData.name))
            {
                GetAnnotationTxtInputData inputData = new GetAnnotationTxtInputData();
                // The request is keyed by the current file room token and the file name; the reply
                // arrives on one of the two handlers below.
                inputData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                inputData.filename = inFileData.name;
                VrMeetingWebServiceHelperForAnnotation webSvc = new VrMeetingWebServiceHelperForAnnotation();
                webSvc.GetPrivateAnnotationTxtRequest(inputData,
                    OnGetPrivateAnnotationTxtRequestComplete,
                    OnGetPrivateAnnotationTxtRequestError);
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForAnnotation][Show] inFileData is null or file name is empty");
            }
            Debug.Log("[PDSFileDisplayerForAnnotation][Show][Leave]");
        }

        public override void Hide()
        {
            Debug.Log("[PDSFileDisplayerForAnnotation][Hide]");
            base.Hide();
        }

        private void OnGetPrivateAnnotationTxtRequestComplete(string inStr)
        {
            Debug.Log("[PDSFileDisplayerForAnnotation][OnGetPrivateAnnotationTxtRequestComplete][Enter]");
            // The response is parsed as JSON into AnnotationTxtData; a null result clears the
            // preview rather than leaving older text.
            AnnotationTxtData data = JsonUtility.FromJson<AnnotationTxtData>(inStr);
            if (null != data)
            {
                previewText.text = data.contents;
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForAnnotation][OnGetPrivateAnnotationTxtRequestComplete] Parse AnnotationTxtData failed, raw string : " + inStr);
                previewText.text = "";
            }

            // Force updating UI
            if (reEnableTextCoroutine != null)
            {
                // Stops any earlier refresh so that only one toggle of previewText runs at a time.
                StopCoroutine(reEnableTextCoroutine);
                reEnableTextCoroutine = null;
            }
            reEnableTextCoroutine = StartCoroutine(ReEnableTextCoroutine());
            Debug.Log("[PDSFileDisplayerForAnnotation][OnGetPrivateAnnotationTxtRequestComplete][Leave]");
        }

        private void OnGetPrivateAnnotationTxtRequestError(string inErr)
        {
            Debug.LogError("[PDSFileDisplayerForAnnotation][OnGetPrivateAnnotationTxtRequestError] Err : " + inErr);
            // On error the preview is cleared and refreshed the same way as on success.
            previewText.text = "";

            // Force updating UI
            if (reEnableTextCoroutine != null)
            {
                StopCoroutine(reEnableTextCoroutine);
                reEnableTextCoroutine = null;
            }
            reEnableTextCoroutine = StartCoroutine(ReEnableTextCoroutine());
        }

        public void OnOpenBtnClick()
        {
            Debug.Log("[PDSFileDisplayerForAnnotation][OnOpenBtnClick][Enter] fileData.name : " + fileData.name);
            // Pop up parent panel
            PDSPanelFileBrowserController parentPanelScript = null;
            // Without a parent panel there is no pose to use and no panel to close, so the click
            // is dropped.
            if (null != parentPanelGameObject)
            {
                parentPanelScript = parentPanelGameObject.GetComponent<PDSPanelFileBrowserController>();
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForAnnotation][OnOpenBtnClick] No parentPanelGameObject");
                return;
            }
            
            // In non-VR mode the annotation is placed at a new GameObject moved 1.0 in front of
            // the player; in VR it takes the parent panel's position and rotation.
            if (VRSystem.instance.IsNonVRMode)
            {
                Debug.Log("[PDSFileDisplayerForAnnotation][OnOpenBtnClick] Create object in specific transform in viewer mode.");
                var target = new GameObject();
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerImmediately(target.transform, 1.0f);
                EventBus.TriggerEvent(new PDSCreateAnnotationFromTextFileEvent(
                    fileData.name,
                    target.transform.position,
                    target.transform.rotation.eulerAngles
                ));
            }
            else
            {
                EventBus.TriggerEvent(new PDSCreateAnnotationFromTextFileEvent(
                    fileData.name,
                    parentPanelScript.transform.position,
                    parentPanelScript.transform.rotation.eulerAngles
                ));
            }

            // Close the panel
            if (null != parentPanelScript)
            {
                // The file browser panel is closed only after the create event has been raised.
                parentPanelScript.OnCloseBtnPressUp();
            }
        }

        private void OnHostControlBeRequestedToLockTeamNoteEvent(HostControlBeRequestedToLockTeamNoteEvent inEvent)
        {
            Debug.Log("[PDSFileDisplayerForAnnotation][OnHostControlBeRequestedToLockTeamNoteEvent] lock : " + inEvent.isLock);
            // The open button is enabled exactly when the team note is not locked.
            EnableOpenBtn(!inEvent.isLock);
        }

        private void OnAnnotationDeviceReturnLockStateEvent(AnnotationDeviceReturnLockStateEvent inEvent)
        {
            Debug.Log("[PDSFileDisplayerForAnnotation][OnAnnotationDeviceReturnLockStateEvent] lock : " + inEvent.isLock);
            // The same rule applies to the lock state returned for the query made in OnEnable.
            EnableOpenBtn(!inEvent.isLock);
        }

        /// <summary>
        /// Hides previewText for one frame and shows it again so the new text is redrawn.
        /// </summary>
        private IEnumerator ReEnableTextCoroutine()
        {
            previewText.gameObject.SetActive(false);
            yield return null;
            previewText.gameObject.SetActive(true);
        }

        private void OnDestroy()
        {
            // Stops the refresh if the object is destroyed mid-toggle.
            if (reEnableTextCoroutine != null)
            {
                StopCoroutine(reEnableTextCoroutine);
                reEnableTextCoroutine = null;
            }
        }
    }
}
