using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.SpaceInteract
{
    /// <summary>
    /// Runs its reactions in order of start time once started, and optionally loops. The id is what
    /// Start/StopTimeLineEventController look it up by.
    /// </summary>
    public class SpaceTimeLineEventController : MonoBehaviour
    {
        public string id = "";
        public bool isAutoStart = false;
        public bool isLoop = false;
        public bool isInteractedMultiPlayer = false;

        private class Reaction
        {
            public SpaceInteractObjectBase reaction;
            public float startTime;
        }

        private List<Reaction> listReaction = new List<Reaction>();
        private bool isPlaying = false;
        private float evtTime = 0;
        private int evtIndex = 0;

        private void Start()
        {
            if (isAutoStart)
            {
                StartTimeLineEvents();
            }
        }

        public void AddReaction(SpaceInteractObjectBase reaction, float startTime)
        {
            if (reaction == null)
            {
                Debug.LogError("[SpaceTimeLineEventController]:[AddReaction]: reaction is null, id: " + id);
                return;
            }

            // The multiplayer flag is copied when the reaction is added, so later changes to
            // isInteractedMultiPlayer do not reach it.
            reaction.SetMultiPlayer(isInteractedMultiPlayer);
            listReaction.Add(new Reaction { reaction = reaction, startTime = startTime });
        }

        public void StartTimeLineEvents()
        {
            Debug.Log("[SpaceTimeLineEventController]:[StartTimeLineEvents]: id: " + id);
            // Sorting here means AddReaction order does not matter. List.Sort is not stable, so
            // reactions with equal start times may run in either order.
            listReaction.Sort((Reaction a, Reaction b) => a.startTime.CompareTo(b.startTime));
            evtTime = 0;
            evtIndex = 0;
            isPlaying = true;
        }

        public void StopTimeLineEvents()
        {
            Debug.Log("[SpaceTimeLineEventController]:[StopTimeLineEvents]: id: " + id);
            isPlaying = false;
            evtTime = 0;
            evtIndex = 0;

            // Every reaction is stopped, including ones not executed yet in this run.
            foreach (var rec in listReaction)
            {
                if (rec.reaction != null)
                {
                    rec.reaction.OnStop();
                }
            }
        }

        private void Update()
        {
            if (!isPlaying)
            {
                return;
            }

            if (evtIndex >= listReaction.Count)
            {
                // An empty list stops the run even when isLoop is set. A loop restarts on the
                // frame after the last reaction and adds no time on that frame.
                if (isLoop && listReaction.Count > 0)
                {
                    evtTime = 0;
                    evtIndex = 0;
                }
                else
                {
                    isPlaying = false;
                }
                return;
            }

            evtTime += Time.deltaTime;
            // A long frame can fire several reactions at once. For reactions at 0, 1 and 2 s, one
            // 1.5 s frame fires the first two.
            while (evtIndex < listReaction.Count && evtTime >= listReaction[evtIndex].startTime)
            {
                if (listReaction[evtIndex].reaction != null)
                {
                    listReaction[evtIndex].reaction.OnExecute();
                }
                evtIndex++;
            }
        }

        // Finds the time line event controllers in the scene with the given ids.
        public static List<SpaceTimeLineEventController> FindByIds(string[] ids)
        {
            List<SpaceTimeLineEventController> result = new List<SpaceTimeLineEventController>();
            if (ids == null)
            {
                return result;
            }

            // FindObjectsOfType skips inactive objects. All controllers sharing a listed id are
            // returned.
            foreach (var controller in FindObjectsOfType<SpaceTimeLineEventController>())
            {
                if (System.Array.IndexOf(ids, controller.id) >= 0)
                {
                    result.Add(controller);
                }
            }
            return result;
        }
    }
}
