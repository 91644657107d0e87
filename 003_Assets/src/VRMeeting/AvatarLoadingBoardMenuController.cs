using TMPro;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Board shown where a remote user's avatar is still loading: the user's name, standing on the floor and facing the viewer
    /// </summary>
    public class AvatarLoadingBoardMenuController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI nameText;

        [SerializeField]
        private Vector3 floorOffset = Vector3.zero;

        private Transform facingTarget;

        public void SetName(string userName)
        {
            if (nameText != null)
            {
                nameText.text = userName;
            }
        }

        public void SetFacingTarget(Transform target)
        {
            facingTarget = target;
            FaceTarget();
        }

        public void SetFloorPosition(Vector3 floorPosition)
        {
            transform.position = floorPosition + floorOffset;
        }

        /// <summary>
        /// LateUpdate runs after every Update call, so the board aims at where the viewer ended up
        /// this frame.
        /// </summary>
        private void LateUpdate()
        {
            FaceTarget();
        }

        private void FaceTarget()
        {
            if (facingTarget == null)
            {
                return;
            }
            Vector3 toTarget = facingTarget.position - transform.position;
            // Flattened so the board only turns about the vertical axis and stays upright.
            toTarget.y = 0f;
            // With the viewer straight above, the direction is near zero, so the board keeps its
            // last rotation.
            if (toTarget.sqrMagnitude > 1e-6f)
            {
                // the board's front (its -forward, as UI) looks at the viewer
                transform.rotation = Quaternion.LookRotation(-toTarget.normalized, Vector3.up);
            }
        }
    }
}
