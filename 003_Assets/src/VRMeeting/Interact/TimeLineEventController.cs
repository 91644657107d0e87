/*
 * Runs a list of reactions on a clock: each entry names a reaction, whether to execute or stop it,
 * and a start time in seconds. Callers add entries, sort them by start time, then start the
 * timeline; Update then advances a timer by the frame time and fires entries in order. When
 * another player joins, the master client sends that player the current entry index and elapsed
 * time. Receivers apply these values through TimeLineEvtExecutingEvent and continue from that
 * point. The multiplayer flag is set on the controller and on every listed reaction together.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;

namespace VRMeeting.Interact
{
    public class TimeLineEvent
    {
        public bool startEvent;
        public GameObject timeLineObject;
        public TimeLineEventController timeLineController;
    }

    public class TimeLineEvtExecutingEvent
    {
        public readonly string id;
        public readonly int index;
        public readonly float time;

        public TimeLineEvtExecutingEvent(string id, int index, float time)
        {
            this.id = id;
            this.index = index;
            this.time = time;
        }
    }

    public class TimeLineEventController : MonoBehaviour
    {
        public string id = "";
        public bool isMultiPlayer = false;

        /// <summary>
        /// Each entry fires once: bExecute chooses between OnExecute and OnStop, and startTime is
        /// seconds since the timeline started.
        /// </summary>
        private class Reaction
        {
            public InteractReactionBase reaction;
            public bool bExecute;
            public float startTime;
        }

        private List<Reaction> listReaction = new List<Reaction>();
        private bool startEvents = false;
        /// <summary>
        /// evtTime holds the seconds elapsed on the timeline, and evtIndex points at the next entry
        /// waiting to fire; both are shared with late joiners.
        /// </summary>
        private float evtTime = 0;
        private int evtIndex = 0;

        private void Start()
        {
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<TimeLineEvtExecutingEvent>(OnTimeLineEvtExecutingEvent);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<TimeLineEvtExecutingEvent>(OnTimeLineEvtExecutingEvent);
        }

        private void OnOtherPlayerJoinedRoomEvent(OtherPlayerJoinedRoomEvent evt)
        {
            if (!isMultiPlayer) return;

            // Only a running timeline is reported, and only by the master client.
            if (startEvents && CommonComponent.NetworkManager.instance.IsMasterClient())
            {
                Debug.Log($"[TimeLineEventController]:[OnOtherPlayerJoinedRoomEvent]: id: {id}");
                VRMeetingMultiplayerManager.instance.SendTimeLineEvtExecutingMessage(evt.userId, id.ToString(), evtIndex, evtTime);
            }
        }

        private void OnTimeLineEvtExecutingEvent(TimeLineEvtExecutingEvent evt)
        {
            if (id == evt.id)
            {
                Debug.Log($"[TimeLineEventController]:[OnTimeLineEvtExecutingEvent]: id: {evt.id} index: {evt.index} time: {evt.time}");
                // The received time and index overwrite the local ones and the timeline starts
                // running. Entries before the index are not replayed here; each reaction reports
                // its own running state through its own join handler.
                evtTime = evt.time;
                evtIndex = evt.index;
                startEvents = true;
            }
        }

        public void AddReaction(InteractReactionBase reaction, bool bExecute, float recStartTime)
        {
            Debug.Log("[TimeLineEventController]:[AddReaction]");
            Reaction rec = new Reaction();
            rec.reaction = reaction;
            rec.bExecute = bExecute;
            rec.startTime = recStartTime;
            listReaction.Add(rec);
        }

        /// <summary>
        /// Sorting is needed after the last AddReaction, because Update only ever checks the entry
        /// at evtIndex and assumes start times ascend. Entries added unsorted could wait behind a
        /// later one.
        /// </summary>
        public void SortReaction()
        {
            Debug.Log("[TimeLineEventController]:[SortReaction]");
            listReaction.Sort((Reaction a, Reaction b)
                => { return a.startTime.CompareTo(b.startTime); });
        }

        public void SetAllReactionsForMultiPlayer(bool bMultiPlayer)
        {
            Debug.Log($"[TimeLineEventController]:[SetAllReactionsForMultiPlayer]: {bMultiPlayer}");
            this.isMultiPlayer = bMultiPlayer;
            // Reactions are updated in the list as it stands, so entries added after this call
            // keep their own flag.
            foreach (var rec in listReaction)
            {
                rec.reaction.isMultiPlayer = bMultiPlayer;
            }
        }

        public void StartTimeLineEvents()
        {
            Debug.Log("[TimeLineEventController]:[StartTimeLineEvents]");
            evtTime = 0;
            evtIndex = 0;
            startEvents = true;
        }

        public void StopTimeLineEvents(bool skipOnStop = false)
        {
            Debug.Log("[TimeLineEventController]:[StopTimeLineEvents]");
            startEvents = false;
            evtTime = 0;
            evtIndex = 0;

            // With skipOnStop, the timeline is only reset, and reactions that are already running
            // are left as they are.
            if (skipOnStop) return;

            // Stop all events
            foreach (var reaction in listReaction)
            {
                if (reaction.reaction != null)
                {
                    reaction.reaction.OnStop();
                }
            }
        }

        private void Update()
        {
            if (startEvents)
            {
                // Running past the last entry ends the timeline, so an empty list finishes on its
                // first frame.
                if (evtIndex >= listReaction.Count)
                {
                    Debug.Log("[TimeLineEventController]:[Update]: Finished");
                    startEvents = false;
                    return;
                }

                // Elapsed time grows by the frame's deltaTime. An entry fires once the total
                // reaches its startTime.
                evtTime += Time.deltaTime;
                // The guard checks the entry at evtIndex; if the entry or its reaction is null,
                // the index does not advance.
                if (listReaction[evtIndex] != null
                    && evtTime >= listReaction[evtIndex].startTime
                    && listReaction[evtIndex].reaction != null)
                {
                    if (listReaction[evtIndex].bExecute)
                    {
                        Debug.Log($"[TimeLineEventController]:[Update]: execute: {listReaction[evtIndex].reaction.id}");
                        listReaction[evtIndex].reaction.OnExecute();
                    }
                    else
                    {
                        Debug.Log($"[TimeLineEventController]:[Update]: stop: {listReaction[evtIndex].reaction.id}");
                        listReaction[evtIndex].reaction.OnStop();
                    }
                    // The index advances by at most one per frame. For example, entries at 1.0 s
                    // and 1.0 s fire on two consecutive frames once evtTime reaches 1.0.
                    evtIndex++;
                }
            }
        }
    }
} // VRMeeting.Interact
