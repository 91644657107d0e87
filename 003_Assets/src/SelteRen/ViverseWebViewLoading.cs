/*
 * Hides a loading indicator. Each time it is enabled, it waits for a DisableWebViewLoadingEvent
 * and hides itself 1.5 s after one arrives, or after 10 s at the latest, whichever comes first.
 */
using CommonComponent;
using System.Collections;
using UnityEngine;

namespace SelteRen
{
    /// <summary>
    /// Carries no data. Its type alone is the signal on the event bus.
    /// </summary>
    [System.Serializable]
    public class DisableWebViewLoadingEvent
    {

    }

    public class ViverseWebViewLoading : MonoBehaviour
    {
        private void OnEnable() 
        {
            EventBus.StartListeningEvent<DisableWebViewLoadingEvent>(OnDisableWebViewLoadingEvent);
            Debug.Log("[ViverseWebViewLoading]:[OnEnable]: Protect for timeout");
            StartCoroutine(DisableForTimeout());
        }

        private void OnDisable()
        {
            // Unsubscribing and stopping the timers on disable means the next enable starts with
            // one subscription and a fresh 10 s timeout.
            EventBus.StopListeningEvent<DisableWebViewLoadingEvent>(OnDisableWebViewLoadingEvent);
            StopAllCoroutines();
        }

        private void OnDisableWebViewLoadingEvent(DisableWebViewLoadingEvent evt)
        {
            Debug.Log("[ViverseWebViewLoading]:[OnDisableWebViewLoadingEvent]");
            StartCoroutine(DelayToClose());
        }


        private IEnumerator DisableForTimeout()
        {    
            yield return new WaitForSeconds(10f);        
            this.gameObject.SetActive(false);
        }
        
        private IEnumerator DelayToClose()
        {            
            yield return new WaitForSeconds(1.5f);        
            this.gameObject.SetActive(false);
        }


    }
}
