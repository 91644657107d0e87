/*
 * On start, calls SetLayerMask on the laser pointer with the UI layer and true.
 */
using Caress.Logging;
using UnityEngine;
using CommonComponent;
using VRMeeting;
using VRMeeting.UI.Notification;

public class LobbyScene : MonoBehaviour
{
    void Start()
    {
        ILaserPointer.SetLayerMask("UI", true);
    }
}
