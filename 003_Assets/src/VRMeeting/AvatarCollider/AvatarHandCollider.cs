using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.AvatarCollider
{
    /// <summary>
    /// Sphere on a hand of the avatar: the local user's hands report when they touch (and stop touching) another user's colliders
    /// </summary>
    public class AvatarHandCollider : AvatarCollider
    {
        public const string Key_Radius = "Radius";

        SphereCollider handCollider;

        /// <summary>
        /// Follows position only; rotation still comes from the parent. With no trace target the
        /// collider stays where its parent puts it.
        /// </summary>
        private void Update()
        {
            if (traceTargetTrans == null)
            {
                return;
            }

            transform.position = traceTargetTrans.position;
        }

        /// <summary>
        /// The cast needs a boxed float. An int or double stored under Key_Radius throws
        /// InvalidCastException.
        /// </summary>
        protected override Collider CreateCollider(Hashtable dataTable)
        {
            handCollider = gameObject.AddComponent<SphereCollider>();
            handCollider.radius = (float)dataTable[Key_Radius];
            handCollider.isTrigger = true;
            return handCollider;
        }

        protected override void InitCollider(bool isLocal, Collider collider)
        {
            collider.isTrigger = true;
            if (isLocal)
            {
                // Trigger events need a rigidbody on one side
                Rigidbody body = gameObject.AddComponent<Rigidbody>();
                // Kinematic, so physics never moves it; Update still sets its position.
                body.isKinematic = true;
                body.useGravity = false;
            }
        }

        public override void AddEventListener(UnityAction<AvatarColliderType, string, AvatarColliderType, TouchState> eventAction)
        {
            onTouchOthersEvent.AddListener(eventAction);
        }

        public override void RemoveEventListener(UnityAction<AvatarColliderType, string, AvatarColliderType, TouchState> eventAction)
        {
            onTouchOthersEvent.RemoveListener(eventAction);
        }

        private void OnTriggerEnter(Collider other)
        {
            NotifyTouch(other, TouchState.TouchStart);
        }

        private void OnTriggerExit(Collider other)
        {
            NotifyTouch(other, TouchState.TouchEnd);
        }

        /// <summary>
        /// Only the local user's hands report. Touches of the same user's colliders and of
        /// colliders with no AvatarCollider are dropped.
        /// </summary>
        private void NotifyTouch(Collider other, TouchState touchState)
        {
            if (!isLocal || other == null)
            {
                return;
            }
            AvatarCollider otherCollider = other.GetComponent<AvatarCollider>();
            if (otherCollider == null || otherCollider.UserId == userId)
            {
                return;
            }
            onTouchOthersEvent.Invoke(colliderType, otherCollider.UserId, otherCollider.ColliderType, touchState);
        }
    }
}
