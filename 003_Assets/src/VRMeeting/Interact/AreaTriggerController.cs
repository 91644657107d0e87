/*
 * Starts a set of reactions and timeline events when the headset camera comes within radius of
 * this object, and stops them when it leaves again. Callers fill the lists with AddReaction and
 * AddTimeLineEvent, set the radius, and then call SetInit; until then Update does nothing. Update
 * measures the distance only on frames where the head has moved. isStart records whether the head
 * is inside, so actions run once per crossing rather than every frame. On leaving,
 * keepActiveWhenGoOutside chooses between stopping only the timelines, with a true argument, and
 * stopping reactions and timelines alike.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Multiplayer;

namespace VRMeeting.Interact
{
    public class AreaTriggerController : MonoBehaviour
    {
        public string id;
        public float radius = 0f;
        public bool keepActiveWhenGoOutside = false;
        private bool isInit = false;
        private bool isStart = false;
        /// <summary>
        /// Last head position seen. It starts at zero, so a head sitting exactly at the world
        /// origin is not measured until it first moves.
        /// </summary>
        private Vector3 tempHMDPos = Vector3.zero;

        private List<Reaction> listReaction = new List<Reaction>();
        private List<TimeLineEvent> listTimeLineEvent = new List<TimeLineEvent>();

        /// <summary>
        /// Negative values are clamped to 0, e.g. -1.5 becomes 0. A radius of 0 only triggers when
        /// the head is at exactly this object's position.
        /// </summary>
        public void SetRadius(float fRadius)
        {
            if (fRadius < 0)
            {
                fRadius = 0;
            }
            this.radius = fRadius;
        }

        /// <summary>
        /// Duplicates are kept, so adding the same reaction twice runs it twice on entry. bExecute
        /// picks OnExecute (true) or OnStop (false) for the moment the head enters.
        /// </summary>
        public void AddReaction(InteractReactionBase reaction, bool bExecute)
        {
            Reaction temp = new Reaction();
            temp.reaction = reaction;
            temp.bExecute = bExecute;
            listReaction.Add(temp);

            Debug.Log("[AreaTriggerController]:[AddReaction]: " + reaction.gameObject.name);
        }

        public void AddTimeLineEvent(GameObject timeLineObj, bool bStart)
        {
            TimeLineEvent timelineEvt = new TimeLineEvent();
            timelineEvt.timeLineObject = timeLineObj;
            timelineEvt.startEvent = bStart;
            listTimeLineEvent.Add(timelineEvt);

            Debug.Log("[AreaTriggerController]:[AddTimeLineEvent]: " + timeLineObj.name);
        }

        /// <summary>
        /// Enables the distance check in Update; nothing in this class turns it back off.
        /// </summary>
        public void SetInit()
        {
            Debug.Log("[AreaTriggerController]:[SetInit]");
            isInit = true;
        }


        // Update is called once per frame
        void Update()
        {
            if (!isInit)
                return;
            
            // Unity's Vector3 inequality treats positions closer than about 1e-5 as equal, so a
            // still or nearly still head skips the whole check for that frame.
            if (tempHMDPos != VRSystem.instance.HmdManager.CameraHeadObj.transform.position)
            {
                tempHMDPos = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                // Distance in world units from this object's own position to the head, recomputed
                // only when the head moves.
                float distance = Vector3.Distance(this.transform.position, tempHMDPos);

                if (!isStart)
                {
                    // Entry uses <=, so with radius 2 a distance of exactly 2.0 counts as inside.
                    // Exit below uses >, so the boundary itself stays inside and does not flip
                    // state back and forth.
                    if (distance <= radius)
                    {
                        isStart = true;

                        Debug.Log("[InteractAreaTrigger]:[Update]: start trigger");
                        // Reactions run in the order they were added, and all of them run before
                        // any timeline event.
                        foreach (Reaction temp in listReaction)
                        {
                            if (temp == null) continue;
                            if (temp.reaction == null) continue;
                            if (temp.bExecute)
                            {
                                Debug.Log("[InteractAreaTrigger]:[Update]: " + temp.reaction.id + " : OnExecute");
                                temp.reaction.OnExecute();
                            }
                            else
                            {
                                Debug.Log("[InteractAreaTrigger]:[Update]: " + temp.reaction.id + " : OnStop");
                                temp.reaction.OnStop();
                            }
                        }

                        foreach (TimeLineEvent timelineEvt in listTimeLineEvent)
                        {
                            if (timelineEvt == null) continue;
                            if (timelineEvt.timeLineObject == null) continue;
                            // The controller is looked up once and cached on the entry. An object
                            // without a TimeLineEventController is skipped and looked up again on
                            // the next entry.
                            if (timelineEvt.timeLineController == null)
                            {
                                timelineEvt.timeLineController = timelineEvt.timeLineObject.GetComponent<TimeLineEventController>();
                                if (timelineEvt.timeLineController == null) continue;
                            }

                            if (timelineEvt.startEvent)
                            {
                                Debug.Log("[InteractAreaTrigger]:[Update]: timeLineEvt: " + timelineEvt.timeLineObject.name + " : start");
                                
                                timelineEvt.timeLineController.StartTimeLineEvents();
                            }
                            else
                            {
                                Debug.Log("[InteractAreaTrigger]:[Update]: timeLineEvt: " + timelineEvt.timeLineObject.name + " : stop");
                                timelineEvt.timeLineController.StopTimeLineEvents();
                            }
                        }
                    }
                }
                else
                {
                    if (distance > radius)
                    {
                        isStart = false;

                        // With this flag set, reactions keep running outside the area. Only
                        // timeline controllers are told to stop, with true as the argument.
                        if (keepActiveWhenGoOutside)
                        {
                            Debug.Log("[InteractAreaTrigger]:[Update]: stop trigger, keepActiveWhenGoOutside = true");
                            foreach (TimeLineEvent timelineEvt in listTimeLineEvent)
                            {
                                // Only controllers cached during an earlier entry are stopped;
                                // entries whose object never had one are passed over.
                                if (timelineEvt.timeLineController != null)
                                {
                                    timelineEvt.timeLineController.StopTimeLineEvents(true);
                                }
                            }
                        }
                        else
                        {
                            Debug.Log("[InteractAreaTrigger]:[Update]: stop trigger");
                            // Every non-null reaction is stopped here, including those that entry
                            // stopped rather than executed.
                            foreach (Reaction temp in listReaction)
                            {
                                if (temp == null) continue;
                                if (temp.reaction != null)
                                {
                                    temp.reaction.OnStop();
                                }
                            }

                            foreach (TimeLineEvent timelineEvt in listTimeLineEvent)
                            {
                                if (timelineEvt.timeLineController != null)
                                {
                                    timelineEvt.timeLineController.StopTimeLineEvents();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a reaction with the choice made on entry: OnExecute when bExecute is true,
        /// otherwise OnStop.
        /// </summary>
        private class Reaction
        {
            public InteractReactionBase reaction;
            public bool bExecute;
        }
    }
}
