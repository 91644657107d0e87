/*
 * Fires a set of reactions once when the VR headset comes within a radius of this object, and
 * stops them when the headset moves back out. Reactions are registered with AddReaction. Nothing
 * is checked until SetInit is called. From then on, Update compares the head camera's world
 * position with this transform on every frame. The isStart flag makes entry use radius and exit
 * use resetRadius, so each reaction gets OnExecute and OnStop in alternation.
 */
using System.Collections.Generic;
using UnityEngine;
using common = CommonComponent;

namespace VRMeeting.SpaceInteract
{
    public class SpaceAreaTriggerController : MonoBehaviour
    {
        public string id;

        private class Reaction
        {
            public SpaceInteractObjectBase rectionObj;
        }
        private List<Reaction> listReaction = new List<Reaction>();        
        /// <summary>
        /// Entry distance in world units. The check is inclusive, so a head exactly radius away
        /// starts the trigger.
        /// </summary>
        public float radius;
        /// <summary>
        /// Exit distance. A negative value means the trigger never resets once started. With radius
        /// 2 and resetRadius 3, a head at 2.5 after entering keeps it running, and only a distance
        /// above 3 stops it.
        /// </summary>
        public float resetRadius;
        public bool isInteractedMultiPlayer;

        private bool isInit = false;
        private bool isStart = false;
        /// <summary>
        /// Last seen head position. The distance is recomputed only when this changes, so a head
        /// that stays still causes no work. Because it starts at zero, a head sitting exactly at
        /// the origin is not evaluated until it moves.
        /// </summary>
        private Vector3 tempHMDPos = Vector3.zero;
        // Start is called before the first frame update
        void Start()
        {

        }

        void OnDestroy()
        {

        }

        public void AddReaction(SpaceInteractObjectBase obj)
        {
            // The multiplayer flag is read when the reaction is added, so changing
            // isInteractedMultiPlayer later does not reach reactions already in the list.
            if (isInteractedMultiPlayer)
            {
                obj.SetMultiPlayer(true);
            }

            var reaction = new SpaceAreaTriggerController.Reaction();
            reaction.rectionObj = obj;
            listReaction.Add(reaction);
            Debug.Log("[SpaceAreaTriggerController]:[AddReaction]: " + obj.gameObject.name);
        }

        public void SetInit()
        {
            Debug.Log("[SpaceAreaTriggerController]:[SetInit]");
            isInit = true;
        }

        private void Update()
        {
            if (isInit == false)
            {
                return;
            }
            if(tempHMDPos != common.VRSystem.instance.HmdManager.CameraHeadObj.transform.position)
            {
                tempHMDPos = common.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
                float fTemp = Vector3.Distance(this.transform.position, tempHMDPos);
                if (isStart == false)
                {
                    if (fTemp <= radius)
                    {
                        isStart = true;
                        Debug.Log("[SpaceAreaTriggerController]:[Update]: start trigger");
                        foreach (var reaction in listReaction)
                        {
                            reaction.rectionObj.OnExecute();
                        }
                    }
                }
                else
                {
                    if(resetRadius < 0.0f)
                    {
                        // always trigger
                    }
                    else if(fTemp > resetRadius)
                    {
                        // reset
                        isStart = false;
                        Debug.Log("[SpaceAreaTriggerController]:[Update]: stop trigger");

                        foreach (var reaction in listReaction)
                        {
                            reaction.rectionObj.OnStop();
                        }
                    }
                }
            }
        }
    }
}
