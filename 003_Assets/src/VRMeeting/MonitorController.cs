using System;
using UnityEngine;

namespace VRMeeting
{
    // The main big screen's monitor arm: folded down or unfolded (raised, or raised 30 degrees and turned).
    public class MonitorController : MonoBehaviour
    {
        public enum Status
        {
            Fold,
            UnFold,
            Arm_RC30_Raise,
            Arm_Turn_RC30,
            Arm_RC30_Down
        }

        [SerializeField]
        private GameObject screenRoot = null;

        private Status curStatus = Status.Fold;

        public Status CurStatus { get { return curStatus; } }

        public bool IsUnfolded
        {
            // Arm_RC30_Down counts as folded, the same as Fold.
            get { return curStatus == Status.UnFold || curStatus == Status.Arm_RC30_Raise || curStatus == Status.Arm_Turn_RC30; }
        }

        public void Unfold(Action unfoldCallback = null)
        {
            // The callback runs synchronously, after the screen's active state already matches the
            // new status.
            SetStatus(Status.UnFold);
            unfoldCallback?.Invoke();
        }

        public void Fold(Action foldCallback = null)
        {
            SetStatus(Status.Fold);
            foldCallback?.Invoke();
        }

        public void SetStatus(Status status)
        {
            curStatus = status;
            // Without a screenRoot the status is still recorded, but nothing is shown or hidden.
            if (screenRoot != null)
            {
                screenRoot.SetActive(IsUnfolded);
            }
        }
    }
}
