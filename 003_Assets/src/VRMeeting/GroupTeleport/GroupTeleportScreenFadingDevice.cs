/*
 * Covers the screen with a fader when a host-controlled group teleport event or a summon teleport
 * event arrives, then fades back to the scene half a second later. Both handlers share one
 * pending-removal coroutine field: while it is non-null a fader is already shown, so a new event
 * only restarts the delay instead of adding a second fader. The coroutine clears the field when it
 * finishes, and disabling the component drops the delay and fades back at once.
 */
using System.Collections;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.HostControl;
using VRMeeting.GroupTeleportSummon;

namespace VRMeeting.GroupTeleport
{
    public class GroupTeleportScreenFadingDevice : MonoBehaviour
    {
        /// <summary>
        /// Zero fade-out makes the cover appear instantly; the 1-second value goes to
        /// AddScreenFader as the fade-in duration.
        /// </summary>
        private static readonly float FadeOutDuration = 0f;
        private static readonly float FadeInDuration = 1f;

        private static readonly float FadeInDelayTime = 0.5f;

        /// <summary>
        /// Set when a removal delay starts and cleared by RemoveScreenFaderCoroutine at its end;
        /// the handlers read it to tell whether a fader is already shown.
        /// </summary>
        private IEnumerator removeScreenFaderCoroutine;

        private void OnEnable()
        {
            Debug.Log("[GroupTeleportScreenFadingDevice::OnEnable]");
            EventBus.StartListeningEvent<HostControlBeRequestedToGroupTeleportEvent>(OnHostControlBeRequestedToGroupTeleportEvent);
            EventBus.StartListeningEvent<SummonToTeleportEvent>(OnBeRequestedToGroupTeleportSummonEvent);
        }
        
        private void OnDisable()
        {
            Debug.Log("[GroupTeleportScreenFadingDevice::OnDisable]");
            EventBus.StopListeningEvent<HostControlBeRequestedToGroupTeleportEvent>(OnHostControlBeRequestedToGroupTeleportEvent);
            EventBus.StopListeningEvent<SummonToTeleportEvent>(OnBeRequestedToGroupTeleportSummonEvent);
            // Listeners are removed first; then any pending delay is stopped and the fader is
            // removed right away instead of after the delay.
            if (removeScreenFaderCoroutine != null)
            {
                StopCoroutine(removeScreenFaderCoroutine);
                removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(FadeInDelayTime);
                VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
            }
        }

        private void OnHostControlBeRequestedToGroupTeleportEvent(HostControlBeRequestedToGroupTeleportEvent theEvent)
        {
            Debug.Log("[GroupTeleportScreenFadingDevice::OnHostControlBeRequestedToGroupTeleportEvent]");
            // A second event within 0.5 s restarts the wait from zero, so the fader stays until
            // 0.5 s after the last event.
            if (removeScreenFaderCoroutine != null)
            {
                StopCoroutine(removeScreenFaderCoroutine);
                removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(FadeInDelayTime);
                StartCoroutine(removeScreenFaderCoroutine);
            }
            else
            {
                VRMeetingScreenFaderManager.instance.AddScreenFader(this, FadeOutDuration, FadeInDuration, false);    
                removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(FadeInDelayTime);
                StartCoroutine(removeScreenFaderCoroutine);
            }
            
        }
        
        private void OnBeRequestedToGroupTeleportSummonEvent(SummonToTeleportEvent theEvent)
        {
            Debug.Log("[GroupTeleportScreenFadingDevice::OnBeRequestedToGroupTeleportSummonEvent]");
            if (removeScreenFaderCoroutine != null)
            {
                StopCoroutine(removeScreenFaderCoroutine);
                removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(FadeInDelayTime);
                StartCoroutine(removeScreenFaderCoroutine);
            }
            else
            {
                VRMeetingScreenFaderManager.instance.AddScreenFader(this, FadeOutDuration, FadeInDuration, false);    
                removeScreenFaderCoroutine = RemoveScreenFaderCoroutine(FadeInDelayTime);
                StartCoroutine(removeScreenFaderCoroutine);
            }
            
        }
        
        private IEnumerator RemoveScreenFaderCoroutine(float delayTime)
        {
            Debug.Log("[GroupTeleportScreenFadingDevice::RemoveScreenFaderCoroutine]");
            // WaitForSeconds uses scaled time, so the delay stretches if Time.timeScale is
            // lowered.
            yield return (new WaitForSeconds(delayTime));
            VRMeetingScreenFaderManager.instance.FadeFromTextureToScreen(this);
            removeScreenFaderCoroutine = null;
        }
    }
}
