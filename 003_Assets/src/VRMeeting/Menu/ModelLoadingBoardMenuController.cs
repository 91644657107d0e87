using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Places the model loading board on the floor, keeps it facing a target (the user's head) and forwards its states to the view.
    /// </summary>
    public class ModelLoadingBoardMenuController : MenuController
    {
        private ModelLoadingBoardMenuView boardView;
        private Transform facingTarget;

        /// <summary>
        /// Looked up once, inactive children included, then cached. While no view is found the
        /// lookup repeats, and every setter below does nothing.
        /// </summary>
        private ModelLoadingBoardMenuView BoardView
        {
            get
            {
                if (null == boardView)
                {
                    boardView = GetComponentInChildren<ModelLoadingBoardMenuView>(true);
                }
                return boardView;
            }
        }

        public void SetFloorPosition(Vector3 inFloorPosition)
        {
            transform.position = inFloorPosition;
            // Turns at once, so the board doesn't show its old heading until the next LateUpdate.
            FaceTarget();
        }

        public void SetFacingTarget(Transform inTarget)
        {
            facingTarget = inTarget;
            // Passing null stops the turning and keeps the last rotation.
            FaceTarget();
        }

        public void SetRequestByName(string inName)
        {
            if (null != BoardView)
            {
                BoardView.SetRequestByName(inName);
            }
        }

        public void ChangeProgress(float inProgress)
        {
            if (null != BoardView)
            {
                BoardView.SetProgress(inProgress);
            }
        }

        public void SetValidPositionState()
        {
            if (null != BoardView)
            {
                BoardView.SetPositionValid(true);
            }
        }

        public void SetInvalidPositionState()
        {
            if (null != BoardView)
            {
                BoardView.SetPositionValid(false);
            }
        }

        public void StartLoadingAnimation()
        {
            if (null != BoardView)
            {
                BoardView.SetLoadingAnimation(true);
            }
        }

        public void StopLoadingAnimation()
        {
            if (null != BoardView)
            {
                BoardView.SetLoadingAnimation(false);
            }
        }

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so a target moved during Update is
        /// faced in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            FaceTarget();
        }

        // turn around the up axis only, so the board stays upright
        private void FaceTarget()
        {
            if (null == facingTarget)
            {
                return;
            }
            Vector3 direction = facingTarget.position - transform.position;
            direction.y = 0f;
            // With the target straight above or on the board point, the flattened direction is
            // near zero and has no heading. The last rotation is kept then. 0.0001 is 1 cm
            // squared.
            if (direction.sqrMagnitude > 0.0001f)
            {
                transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }
    }
}
