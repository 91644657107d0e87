/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using CommonComponent;
using CommonComponent.SocketIO;
using UnityEngine;
using VRMeeting.PlacedObjects;

public class TransferDestination : MonoBehaviour
{
   
}
