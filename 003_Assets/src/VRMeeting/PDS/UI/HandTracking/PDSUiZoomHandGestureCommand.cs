using System;
using System.Collections.Generic;
using CommonComponent;
using VRMeeting.Commands;

namespace VRMeeting.PDS.UI.HandTracking
{
    /// <summary>
    /// Gesture command (e.g. a fist) that tells its listeners when the gesture starts, goes on and ends,
    /// to zoom or drag a window by hand.
    /// </summary>
    public class PDSUiZoomHandGestureCommand : GestureCommand
    {
        private readonly List<Action> onGestureDetectStartCbs = new List<Action>();
        private readonly List<Action> onGestureDetectUpdateCbs = new List<Action>();
        private readonly List<Action> onGestureDetectEndCbs = new List<Action>();

        public void AddCbOnGestureDetectStart(Action inCb)
        {
            AddCb(onGestureDetectStartCbs, inCb);
        }

        public void AddCbOnGestureDetectUpdate(Action inCb)
        {
            AddCb(onGestureDetectUpdateCbs, inCb);
        }

        public void AddCbOnGestureDetectEnd(Action inCb)
        {
            AddCb(onGestureDetectEndCbs, inCb);
        }

        /// <summary>
        /// Removes the listeners of all three phases at once; there is no way to remove a single
        /// one.
        /// </summary>
        public void ClearAllCbs()
        {
            onGestureDetectStartCbs.Clear();
            onGestureDetectUpdateCbs.Clear();
            onGestureDetectEndCbs.Clear();
        }

        public override void ExecutePressDown(Hand handId)
        {
            // Base runs first, so its state is set before the start listeners run.
            base.ExecutePressDown(handId);
            Invoke(onGestureDetectStartCbs);
        }

        public override void ExecutePress(Hand handId)
        {
            Invoke(onGestureDetectUpdateCbs);
        }

        public override void ExecutePressUp(Hand handId)
        {
            Invoke(onGestureDetectEndCbs);
        }

        private static void AddCb(List<Action> inCbs, Action inCb)
        {
            // Null and duplicate callbacks are ignored, so a listener registered twice still runs
            // only once per event.
            if (null != inCb && !inCbs.Contains(inCb))
            {
                inCbs.Add(inCb);
            }
        }

        private static void Invoke(List<Action> inCbs)
        {
            // Copy, a callback may change the list.
            Action[] cbs = inCbs.ToArray();
            for (int i = 0; i < cbs.Length; ++i)
            {
                cbs[i]();
            }
        }
    }
}
