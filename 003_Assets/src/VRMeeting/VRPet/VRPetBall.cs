/*
 * A networked ball that a player can drag by hand and a Malbers pet can carry. The pet's pick-up
 * callbacks claim ownership and broadcast OnPickedBy or OnDroppedBy through interactEventCallback.
 * OnReceiveCommand answers those by parenting the ball to the cached picker's holder, or by
 * restoring its original parent and physics. OnFocusedBy must run before an OnPickedBy command,
 * because that is where the picker is cached.
 */
using System.Collections;
using UnityEngine;
using CommonComponent;
using MalbersAnimations.Controller;
using MalbersAnimations;
using VRMeeting.ObjectInteraction;

namespace VRMeeting.VRPet {
    public class VRPetBall : DraggableObject {
        private static readonly string TAG = "VRPetBall";
        private BoolVarListener boolVarListener;
        private Pickable pickable;
        private MPickUp pickUp;

        public void Initialize(bool isMaster) {
            // Master instances reset after 20 seconds, and others get -1. This must be called
            // after Awake, which sets 20.
            secondsToReset = isMaster ? 20.0f : -1.0f;
        }

        public void SyncStartDragging() {
            Debug.Log($"[{TAG}::SyncStartDragging]");
            // Mirrors a remote pickup: it restarts the reset timer and raises the same event as
            // StartDragging.
            currentTimer = 0.0f;
            //Triggered event here
            EventBus.TriggerEvent(new PickPetBallEvent());
        }

        /// <summary>
        /// Components are fetched before base.Awake. The defaults are set after it so they replace
        /// anything base.Awake assigns.
        /// </summary>
        protected override void Awake() {
            pickable = GetComponent<Pickable>();
            boolVarListener = GetComponent<BoolVarListener>();
            base.Awake();
            density = 0.4f;
            distanceToHand = 0.08f;
            secondsToReset = 20.0f; 
        }

        /// <summary>
        /// Velocity is never measured while a picker holds the ball. Setting the property during
        /// that time stores false whatever value is given.
        /// </summary>
        public override bool DoMeasureVelocity {
            get {
                return pickable.Picker == null && doMeasureVelocity;
            }
            set {
                if (pickable.Picker != null) {
                    doMeasureVelocity = false;
                    return;
                }
                base.DoMeasureVelocity = value;
            }
        }

        public override void OnReceiveCommand(string commandOwner, string commandString, object value) {
            Debug.Log($"[{TAG}::OnReceiveCommand] commandOwner: {commandOwner} commandString: {commandString}");
            switch (commandString) {
            case "OnPickedBy":
                // If OnFocusedBy has not cached a picker, the command is ignored.
                if (pickUp != null) {
                    SetInteractionColliderEnable(false);
                    pickable.DisablePhysics();
                    transform.parent = pickUp.Holder;
                    transform.localPosition = pickUp.PosOffset;
                    transform.localEulerAngles = pickUp.RotOffset;
                    transform.localScale = Vector3.one;
                }
                break;
            case "OnDroppedBy":
                SetInteractionColliderEnable(true);
                // Passing true keeps the ball at its current world position when it leaves the
                // holder.
                transform.SetParent(originalParent, true);
                pickable.EnablePhysics();
                break;
            }
        }

        protected override void StartDragging(Hand hand) {
            Debug.Log($"[{TAG}::StartDragging]");
            base.StartDragging(hand);
            // The listener value follows whether a hand is holding the ball.
            boolVarListener.Value = true;
            //Triggered event here
            EventBus.TriggerEvent(new PickPetBallEvent());
        }

        protected override void StopDragging(Hand hand) {
            Debug.Log($"[{TAG}::StopDragging]");
            base.StopDragging(hand);
            boolVarListener.Value = false;
        }

        public void OnFocusedBy(GameObject target) {
            if (target != null) {
                Debug.Log($"[{TAG}::OnFocusedBy] target: {target.name}");
                pickUp = target.GetComponent<MPickUp>();
            }
            else {
                Debug.Log($"[{TAG}::OnFocusedBy] UnFocus");
                pickUp = null;
            }
        }

        /// <summary>
        /// Runs before the pet takes the ball. It turns the interaction collider off so hands stop
        /// grabbing it, makes the local user the owner, and tells other instances to attach the
        /// ball.
        /// </summary>
        public void OnPrePickedBy(GameObject target) {
            Debug.Log($"[{TAG}::OnPrePickedBy] target: {target.name}");
            SetInteractionColliderEnable(false);
            base.Owner = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            interactEventCallback?.Invoke("OnPickedBy", true);
        }

        public void OnPickedBy(GameObject target) {
            Debug.Log($"[{TAG}::OnPickedBy] target: {target.name}");
        }

        public void OnDroppedBy(GameObject target) {
            Debug.Log($"[{TAG}::OnDroppedBy] target: {target.name}");
            StartCoroutine(EnableInteractCollider());
        }

        /// <summary>
        /// Waits half a second before re-enabling interaction, then clears ownership and tells
        /// other instances to detach the ball.
        /// </summary>
        private IEnumerator EnableInteractCollider() {
            yield return new WaitForSeconds(0.5f);
            SetInteractionColliderEnable(true);
            base.Owner = null;
            interactEventCallback?.Invoke("OnDroppedBy", true);
        }
    }
}
