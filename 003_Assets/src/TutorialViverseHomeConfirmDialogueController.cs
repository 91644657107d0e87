/*
 * Declares a component class with no fields or methods.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.PDS;
using VRMeeting.Altatro.Tutorial;

public class TutorialViverseHomeConfirmDialogueController : MonoBehaviour
{
}
