/*
 * Shows or hides a loading spinner and sets its message whenever a WaitForRequestEvent arrives on
 * the event bus, listening only while enabled. Each event also sets the message font size to 0.3.
 */
using UnityEngine;

public class WaitForRequestReceiver : MonoBehaviour
{
    [SerializeField] GameObject loadingCircle;
    [SerializeField] TMPro.TextMeshPro loadingTextMsg;
    void OnEnable()
    {
        CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UI.WaitForRequestEvent>(OnWaitForRequest);
    }

    void OnDisable()
    {
        CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UI.WaitForRequestEvent>(OnWaitForRequest);
    }

    void OnWaitForRequest(VRMeeting.Events.UI.WaitForRequestEvent theEvent)
    {
        loadingCircle.SetActive(theEvent.startWaiting);
        loadingTextMsg.text = theEvent.msg;
        loadingTextMsg.fontSize = 0.3f;
    }
}
