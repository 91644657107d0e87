using UnityEngine;

namespace VRMeeting.SpaceInteract
{
    /// <summary>
    /// One-shot item that stops the timelines with the given ids. It never reports executing.
    /// </summary>
    public class StopTimeLineEventController : SpaceInteractObjectBase
    {
        private string[] timeLineEventIds = new string[0];

        protected override bool IsExecuting()
        {
            return false;
        }

        protected override double GetPlayingTime()
        {
            return 0.0;
        }

        public void SetSource(int nId, Transform parent, GameObject goBtn, string[] eventIdArray)
        {
            Debug.Log("[StopTimeLineEventController]:[SetSource]");
            SetControllerActions(nId.ToString(), StopTimeLineEvents, null, null);
            SetBtnClickListener(goBtn);
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            // With null ids the earlier array is kept, empty at first, so a click stops nothing.
            if (eventIdArray == null)
            {
                Debug.LogError("[StopTimeLineEventController]:[SetSource]: time line event ids are null");
                return;
            }
            timeLineEventIds = eventIdArray;
        }

        public void StopTimeLineEvents()
        {
            Debug.Log("[StopTimeLineEventController]:[StopTimeLineEvents]");
            // Controllers are looked up by id on each click. Every matching controller calls
            // OnStop on all of its reactions.
            foreach (var controller in SpaceTimeLineEventController.FindByIds(timeLineEventIds))
            {
                controller.StopTimeLineEvents();
            }
        }
    }
}
