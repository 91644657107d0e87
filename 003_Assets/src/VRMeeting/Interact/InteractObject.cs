/*
 * Shows or hides one GameObject as a timeline reaction and keeps its visibility matched across
 * players. SetupSource stores the object and registers show and hide as the execute and stop
 * actions, which InteractReactionBase invokes. When another player joins, the master client sends
 * that player the object's current active flag. An activating event carrying this id then applies
 * the flag locally.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;

namespace VRMeeting.Interact
{
    public class InteractObject : InteractReactionBase
    {
        public GameObject theObject;

        private void Start()
        {
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<InteractObjectActivatingEvent>(OnInteractObjectActivatingEvent);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<InteractObjectActivatingEvent>(OnInteractObjectActivatingEvent);
        }

        /// <summary>
        /// Only the master client answers a join, so the newcomer receives one active flag per
        /// object, addressed to that newcomer's user id.
        /// </summary>
        private void OnOtherPlayerJoinedRoomEvent(OtherPlayerJoinedRoomEvent evt)
        {
            if (!isMultiPlayer) return;

            // Objects with an empty id are skipped because receivers match the message by id.
            if (NetworkManager.instance.IsMasterClient() && !string.IsNullOrEmpty(id))
            {
                Debug.Log($"[InteractObject]:[OnOtherPlayerJoinedRoomEvent]: theObject: {id} : active: {theObject.activeSelf}");
                VRMeetingMultiplayerManager.instance.SendInteractObjectExecutingMessage(evt.userId, id, theObject.activeSelf);
            }
        }

        private void OnInteractObjectActivatingEvent(InteractObjectActivatingEvent evt)
        {
            // Events for other ids are ignored, since every InteractObject in the scene receives
            // every activating event.
            if (id == evt.id)
            {
                Debug.Log($"[InteractObject]:[OnInteractReactionExecutingEvent]: evt.id: {evt.id} active: {evt.active}");
                if (theObject == null) return;

                theObject.SetActive(evt.active);
            }
        }

        /// <summary>
        /// Returning false means the base join check, which requires IsExecuting, never sends a
        /// playing-time message for this type; visibility travels in the activating message
        /// instead.
        /// </summary>
        protected override bool IsExecuting()
        {
            return false;
        }

        protected override double GetPlayingTime()
        {
            return 0;
        }

        public void SetupSource(GameObject obj)
        {
            Debug.Log("[InteractObject]:[SetupSource]");
            theObject = obj;
            // No time-based action is given, so the base class falls back to ShowObject both for
            // local execution and for a remote executing event.
            SetActions(ShowObject, null, HideObject);
        }

        private void ShowObject()
        {
            Debug.Log("[InteractObject]:[ShowObject]");
            if (theObject == null) return;

            theObject.SetActive(true);
        }

        private void HideObject()
        {
            Debug.Log("[InteractObject]:[HideObject]");
            if (theObject == null) return;

            theObject.SetActive(false);
        }
    }
} // namespace VRMeeting.Interact
