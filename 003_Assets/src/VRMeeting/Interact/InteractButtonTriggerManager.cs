/*
 * Runs a list of reactions and timeline events when a button is pressed, or when an
 * InteractButtonTriggerEvent carrying this controller's id arrives on the EventBus. SetupButton
 * connects the button's pressed-up event to OnClick. A local click first copies isMultiPlayer onto
 * every reaction and timeline controller, then runs Execute, and in multiplayer sends the id
 * through VRMeetingMultiplayerManager. An id arriving through the bus runs Execute alone, without
 * copying the flag or sending anything on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CommonComponent;
using VRMeeting.Multiplayer;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Message carrying only an id. Each ButtonTriggerController compares it with its own id and
    /// ignores events with other ids.
    /// </summary>
    public class InteractButtonTriggerEvent
    {
        public readonly string id;

        public InteractButtonTriggerEvent(string id)
        {
            this.id = id;
        }
    }

    public class ButtonTriggerController : MonoBehaviour
    {
        /// <summary>
        /// Defaults to empty, so every controller left without an id reacts to an event whose id is
        /// empty.
        /// </summary>
        public string id = "";

        public GameObject button;
        private List<Reaction> listReaction = new List<Reaction>();
        private List<TimeLineEvent> listTimeLineEvent = new List<TimeLineEvent>();

        public bool isMultiPlayer = false;

        // Start is called before the first frame update
        void Start()
        {
            // Subscribed in Start and removed only in OnDestroy. A disabled controller therefore
            // still reacts, and events sent before Start are missed.
            EventBus.StartListeningEvent<InteractButtonTriggerEvent>(OnInteractButtonTriggerEvent);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<InteractButtonTriggerEvent>(OnInteractButtonTriggerEvent);
        }

        private void OnInteractButtonTriggerEvent(InteractButtonTriggerEvent evt)
        {
            if (evt == null) return;
            // Ordinal, case-sensitive comparison.
            if (evt.id != this.id) return;
            Execute();
        }

        /// <summary>
        /// A null object is logged and ignored. An object without InteractButton is stored, but no
        /// click is wired. Calling this twice adds OnClick twice, so each press then runs it twice.
        /// </summary>
        public void SetupButton(GameObject go)
        {
            if (go == null)
            {
                Debug.Log("[ButtonTriggerController]:[SetupButton]: go is null");
                return;
            }

            Debug.Log("[ButtonTriggerController]:[SetupButton]");
            button = go;

            InteractButton interactButton = go.GetComponent<InteractButton>();
            if (interactButton != null)
            {
                interactButton.OnPressedUpEvent.AddListener(OnClick);
            }
        }

        public void AddReaction(InteractReactionBase reaction, bool execute)
        {
            Debug.Log("[ButtonTriggerController]:[AddReaction]");
            Reaction temp = new Reaction();
            temp.reaction = reaction;
            temp.bExecute = execute;
            listReaction.Add(temp);
        }

        public void AddTimeLineEvent(GameObject timeLineObj, bool bStart)
        {
            TimeLineEvent timelineEvt = new TimeLineEvent();
            timelineEvt.timeLineObject = timeLineObj;
            timelineEvt.startEvent = bStart;
            listTimeLineEvent.Add(timelineEvt);

            Debug.Log("[ButtonTriggerController]:[AddTimeLineEvent]: " + timeLineObj.name + " : start: " + bStart);
        }

        /// <summary>
        /// Resolves and caches each timeline controller the same way Execute does, so either call
        /// can be the first to look it up.
        /// </summary>
        private void SetReactionsForMultiPlayer()
        {
            foreach (Reaction temp in listReaction)
            {
                if (temp == null) continue;
                if (temp.reaction == null) continue;

                temp.reaction.isMultiPlayer = isMultiPlayer;
            }

            foreach (TimeLineEvent timelineEvt in listTimeLineEvent)
            {
                if (timelineEvt == null) continue;
                if (timelineEvt.timeLineObject == null) continue;
                if (timelineEvt.timeLineController == null)
                {
                    timelineEvt.timeLineController = timelineEvt.timeLineObject.GetComponent<TimeLineEventController>();
                    if (timelineEvt.timeLineController == null) continue;
                }

                timelineEvt.timeLineController.SetAllReactionsForMultiPlayer(isMultiPlayer);
            }
        }

        private void OnClick()
        {
            Debug.Log("[ButtonTriggerController]:[OnClick]: " + id);
            // The flag is copied before Execute, so reactions and timelines already see it while
            // they run.
            SetReactionsForMultiPlayer();
            Execute();

            // The message is sent only after this client's reactions and timelines have been
            // triggered.
            if (isMultiPlayer)
            {
                Debug.Log("[ButtonTriggerController]:[OnClick]: multi-player");
                VRMeetingMultiplayerManager.instance.SendInteractButtonTriggerMessage(id);
            }            
        }

        /// <summary>
        /// Reactions go first, in the order they were added, then timeline events. Timeline objects
        /// without a controller are skipped and looked up again on the next call.
        /// </summary>
        private void Execute()
        {
            Debug.Log("[ButtonTriggerController]:[Execute]");
            foreach (Reaction temp in listReaction)
            {
                if (temp == null) continue;
                if (temp.reaction == null) continue;
                if (temp.bExecute)
                {
                    Debug.Log("[ButtonTriggerController]:[OnClick]: " + temp.reaction.id + " : OnExecute");
                    temp.reaction.OnExecute();
                }
                else
                {
                    Debug.Log("[ButtonTriggerController]:[OnClick]: " + temp.reaction.id + " : OnStop");
                    temp.reaction.OnStop();

                }
            }

            foreach (TimeLineEvent timelineEvt in listTimeLineEvent)
            {
                if (timelineEvt == null) continue;
                if (timelineEvt.timeLineObject == null) continue;
                if (timelineEvt.timeLineController == null)
                {
                    timelineEvt.timeLineController = timelineEvt.timeLineObject.GetComponent<TimeLineEventController>();
                    if (timelineEvt.timeLineController == null) continue;
                }

                if (timelineEvt.startEvent)
                {
                    Debug.Log("[ButtonTriggerController]:[OnClick]: timeLineEvt: " + timelineEvt.timeLineObject.name + " : start");
                    timelineEvt.timeLineController.StartTimeLineEvents();
                }
                else
                {
                    Debug.Log("[ButtonTriggerController]:[OnClick]: timeLineEvt: " + timelineEvt.timeLineObject.name + " : stop");
                    timelineEvt.timeLineController.StopTimeLineEvents();
                }
            }
        }

        /// <summary>
        /// Pairs a reaction with whether Execute runs it (true) or stops it (false).
        /// </summary>
        private class Reaction
        {
            public InteractReactionBase reaction;
            public bool bExecute;
        }
    }
}
