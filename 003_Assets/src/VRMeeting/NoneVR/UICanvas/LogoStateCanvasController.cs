/*
 * Logs a debug message when the component starts and when it is destroyed; it has no other
 * behaviour.
 */
using UnityEngine;
using VRMeeting;
using TMPro;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class LogoStateCanvasController : MonoBehaviour
    {
        void Start()
        {
            Debug.Log("[LogoStateCanvasController::Start]");
        }

        void OnDestroy()
        {
            Debug.Log("[LogoStateCanvasController::OnDestroy]");
        }
    }
}
