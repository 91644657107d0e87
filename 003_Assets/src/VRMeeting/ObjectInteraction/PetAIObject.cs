/*
 * Base for AI-driven pet objects. It marks the interaction type as PetAI and exposes a moving
 * flag, a velocity and start and stop movement callbacks for subclasses to drive; nothing here
 * sets or raises them.
 */
using UnityEngine;
using UnityEngine.Events;


namespace VRMeeting.ObjectInteraction
{
    public class PetAIObject : VRInteractionBase
    {
        protected Vector3 velocity;
        protected bool isMoving;
        protected UnityAction startMovingCallback;
        protected UnityAction stopMovingCallback;

        protected override void Awake()
        {
            base.Awake();
            interactionType = InteractionType.PetAI;
        }

        #region Getters and Setters
        virtual public bool IsMoving { get { return isMoving; } }
        virtual public Vector3 Velocity { get => velocity; set => velocity = value; }
        public UnityAction StartMovingCallback
        {
            get => startMovingCallback;
            set => startMovingCallback = value;
        }
        public UnityAction StopMovingCallback
        {
            get => stopMovingCallback;
            set => stopMovingCallback = value;
        }
        #endregion
    }
}
