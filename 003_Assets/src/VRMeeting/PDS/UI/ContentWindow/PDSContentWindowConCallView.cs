/*
 * Controls what a conference-call panel shows: its button, a mute warning dialog, a mic warning
 * dialog, a virtual webcam icon and a spotlight. Enabling the component resets the panel to button
 * shown with dialogs and icon hidden, while disabling hides the button and dialogs but leaves the
 * icon as it was. The two warning dialogs share one auto-close coroutine handle, so showing or
 * hiding either one cancels any timer that is still pending. Showing the mic dialog also hides the
 * mute dialog, so the mic warning takes priority.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowConCallView : MonoBehaviour
    {
        [SerializeField]
        private Transform virtualWebcamInitTransform = null;
        [SerializeField]
        private GameObject muteWarningDialogRoot = null;
        [SerializeField]
        private GameObject buttonRoot = null;
        [SerializeField]
        private GameObject micWarningDialogRoot = null;
        [SerializeField]
        private GameObject virtualWebcamIcon = null;
        [SerializeField]
        private Light spotLight = null;
        [SerializeField]
        private float autoCloseDialogTime = 10f;

        /// <summary>
        /// One handle shared by both dialogs; each show method stops it before starting a new one,
        /// so only the most recent auto-close timer can fire.
        /// </summary>
        private Coroutine coroutineAutoCloseDialog = null;

        public Transform VirtualWebcamAnchorTransform
        {
            get { return virtualWebcamInitTransform; }
        }

        private void OnEnable()
        {
            ShowConCallButton(true);
            ShowMuteWarningDialog(false);
            ShowMicWarningDialog(false);
            ShowVirtualWebcamIcon(false);
        }

        private void OnDisable()
        {
            ShowConCallButton(false);
            ShowMuteWarningDialog(false);
            ShowMicWarningDialog(false);
        }

        public void ShowConCallButton(bool isShow)
        {
            // SetActive is only called when the state actually changes; the other show methods
            // follow the same rule.
            if (buttonRoot.activeSelf != isShow)
            {
                buttonRoot.SetActive(isShow);
            }
        }

        public void ShowVirtualWebcamIcon(bool isShow)
        {
            if (virtualWebcamIcon.activeSelf != isShow)
            {
                virtualWebcamIcon.SetActive(isShow);
            }
        }

        public void ShowMuteWarningDialog(bool isShow)
        {
            if (muteWarningDialogRoot.activeSelf != isShow)
            {
                muteWarningDialogRoot.SetActive(isShow);
            }

            // Runs for hide as well as show, so hiding either dialog also cancels a timer started
            // for the other one.
            if(coroutineAutoCloseDialog != null)
            {
                StopCoroutine(coroutineAutoCloseDialog);
                coroutineAutoCloseDialog = null;
            }

            if(isShow)
            {
                // Started after SetActive, because the coroutine checks activeSelf before its
                // first yield and would otherwise exit at once.
                coroutineAutoCloseDialog = StartCoroutine(AutoCloseMuteWarningDialog());
            }
        }

        public void ShowMicWarningDialog(bool isShow)
        {
            if (micWarningDialogRoot.activeSelf != isShow)
            {
                micWarningDialogRoot.SetActive(isShow);
            }

            if (coroutineAutoCloseDialog != null)
            {
                StopCoroutine(coroutineAutoCloseDialog);
                coroutineAutoCloseDialog = null;
            }

            if (isShow)
            {
                // Its timer was already stopped above, so hiding the mute dialog here leaves no
                // auto-close pending for it.
                if (muteWarningDialogRoot.activeSelf)
                {
                    muteWarningDialogRoot.SetActive(false);
                }
                coroutineAutoCloseDialog = StartCoroutine(AutoCloseMicWarningDialog());
            }
        }

        private IEnumerator AutoCloseMuteWarningDialog()
        {
            // If the dialog did not end up active, the coroutine ends without waiting.
            if (!muteWarningDialogRoot.activeSelf)
            {
                yield break;
            }
            // Waits autoCloseDialogTime seconds (10 by default) of scaled game time before hiding
            // the dialog.
            yield return new WaitForSeconds(autoCloseDialogTime);
            muteWarningDialogRoot.SetActive(false);
        }

        private IEnumerator AutoCloseMicWarningDialog()
        {
            if (!micWarningDialogRoot.activeSelf)
            {
                yield break;
            }
            yield return new WaitForSeconds(autoCloseDialogTime);
            micWarningDialogRoot.SetActive(false);
        }

        public void SetSpotLightEnable(bool isEnable)
        {
            // The spotlight is switched through its GameObject, not through Light.enabled.
            if (spotLight.gameObject.activeSelf != isEnable)
            {
                spotLight.gameObject.SetActive(isEnable);
            }
        }

        public void SetSpotLightIntensity(float intensity)
        {
            // Applied even while the light is inactive, so the value holds when it is enabled
            // later.
            spotLight.intensity = intensity;
        }
    }
}
