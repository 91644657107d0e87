/*
 * Drives a networked pet built on the Malbers animal controller and AI, where one instance is
 * master and the others mirror it. Initialize must run first, because it caches the brain, AI
 * control, pick-up and Animator components that most other methods use. On the master, IMAnimator
 * parameter changes pass through the SetAnimParameter overloads and go to interactEventCallback.
 * AI callbacks report target positions and arrivals the same way. On other instances,
 * OnReceiveCommand applies those named values directly to the Animator and AI control. A fetch
 * loop runs from PickBall through OnFinishFetch to StopFetching, and the chance of ending rises as
 * fetchCount grows.
 */
using UnityEngine;
using MalbersAnimations.Controller.AI;
using MalbersAnimations;
using MalbersAnimations.Controller;
using VRMeeting.ObjectInteraction;
using MalbersAnimations.Events;
using NaughtyAttributes;

namespace VRMeeting.VRPet {
    public class MalbersPetController : PetAIObject {
        private static readonly string TAG = "MalbersPetController";
        [SerializeField]
        private MAnimal animal;
        [SerializeField]
        private ModeID action;
        [SerializeField]
        private MAIState brainState;
        [SerializeField]
        private Transform target;
        [SerializeField]
        private bool isMaster;
        [SerializeField]
        private bool fetching;
        [SerializeField]
        private float lerpSpeed = 0.2f;
        private bool enableDebug = true;

        private MAnimalBrain animalBrain;
        private MAnimalAIControl aiControl;
        private MPickUp pickUp;
        private Animator animator;

        /// <summary>
        /// Smoothed copy of velocity that UpdateVelocity writes into the Animator.
        /// </summary>
        private Vector3 curVelocity;
        /// <summary>
        /// Fetches completed since PickBall. OnFinishFetch uses it to set the stop chance.
        /// </summary>
        private int fetchCount;

        public bool IsFetching => fetching;

        protected override void Awake() {
            Debug.Log($"[{TAG}::Awake]");
            base.Awake();
        }

        /// <summary>
        /// Caches components from the animal hierarchy. On the master it also claims ownership with
        /// the local user's profile id, gives the AI its target with automatic advance to following
        /// targets, and subscribes all four SetAnimParameter overloads to IMAnimator so parameter
        /// changes get broadcast.
        /// </summary>
        public void Initialize(Transform target, bool isMaster) {
            Debug.Log($"[{TAG}::Initialize]");
            this.target = target;
            this.isMaster = isMaster;
            animalBrain = animal.GetComponentInChildren<MAnimalBrain>();
            aiControl = animal.GetComponentInChildren<MAnimalAIControl>();
            pickUp = animal.GetComponentInChildren<MPickUp>();
            animator = animal.GetComponent<Animator>();

            if (isMaster) {
                Owner = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                aiControl.SetTarget(target, true);
                aiControl.AutoNextTarget = true;
                var imAnimator = animal.GetComponent<IMAnimator>();
                imAnimator.SetBoolParameter += SetAnimParameter;
                imAnimator.SetIntParameter += SetAnimParameter;
                imAnimator.SetFloatParameter += SetAnimParameter;
                imAnimator.SetTriggerParameter += SetAnimParameter;
            }
        }

        /// <summary>
        /// Resumes roaming. It restores the stored target if the AI has none, enables AI control if
        /// Sleep or Sit turned it off, then tells the base class that movement started.
        /// </summary>
        public void Wander() {
            Debug.Log($"[{TAG}::Wander]");
            if (aiControl.Target == null) {
                aiControl.SetTarget(target, true);
            }
            if (!aiControl.enabled) {
                aiControl.enabled = true;
            }
            startMovingCallback();
        }

        [Button(enabledMode: EButtonEnableMode.Always)]
        public void Pet() {
            Debug.Log($"[{TAG}::Pet]");
            animal.Mode_Pin(action);
            animal.Mode_Pin_AbilityActivate(3);
        }

        [Button(enabledMode: EButtonEnableMode.Always)]
        public void Jump() {
            Debug.Log($"[{TAG}::Jump]");
            animal.State_Activate(StateEnum.Jump);
        }

        [Button(enabledMode: EButtonEnableMode.Always)]
        public void PickBall() {
            Debug.Log($"[{TAG}::PickBall]");
            if (!isMaster) {
                return;
            }

            if (!aiControl.enabled) {
                aiControl.enabled = true;
            }
            if (!animalBrain.enabled) {
                animalBrain.enabled = true;
            }
            animalBrain.Play(brainState);
            fetching = true;
            fetchCount = 0;
        }

        /// <summary>
        /// Master only. It is called directly, or 0.1 s after OnFinishFetch decides to stop. It
        /// drops any carried item, clears and disables the brain so its state stops running, points
        /// the AI back at the wander target with automatic advance, and slows the animal.
        /// </summary>
        public void StopFetching() {
            Debug.Log($"[{TAG}::StopFetching]");
            if (!isMaster) {
                return;
            }

            if (pickUp.Has_Item) {
                pickUp.TryDrop();
            }
            animalBrain.currentState = null;
            animalBrain.enabled = false;
            aiControl.SetTarget(target, true);
            aiControl.AutoNextTarget = true;
            animal.SpeedDown();
            fetching = false;
            fetchCount = 0;
        }

        /// <summary>
        /// Turns AI control off and plays ability 6 of the pinned mode. With isAutoAwake,
        /// ReturnToWander re-enables the AI after a whole number of seconds from 30 to 59, and
        /// stopMovingCallback is skipped. Otherwise the AI stays off until another call, such as
        /// Wander, enables it.
        /// </summary>
        public void Sleep(bool isAutoAwake) {
            Debug.Log($"[{TAG}::Sleep]");
            aiControl.enabled = false;
            animal.Mode_Pin(action);
            animal.Mode_Pin_AbilityActivate(6);

            if (isAutoAwake) {
                Invoke("ReturnToWander", Random.Range(30, 60));
                return;
            }

            stopMovingCallback();
        }

        /// <summary>
        /// Works like Sleep with auto-wake, but plays ability 8 and waits 15 to 29 whole seconds.
        /// stopMovingCallback is never called here.
        /// </summary>
        public void Sit() {
            Debug.Log($"[{TAG}::Sit]");
            aiControl.enabled = false;
            animal.Mode_Pin(action);
            animal.Mode_Pin_AbilityActivate(8);
            Invoke("ReturnToWander", Random.Range(15, 30));
        }

        /// <summary>
        /// Moves curVelocity toward velocity and writes its x, y and z to Vertical, Horizontal and
        /// DeltaAngle. This matches how the float SetAnimParameter overload packs those three
        /// values.
        /// </summary>
        private void UpdateVelocity() {
            curVelocity = Vector3.Lerp(curVelocity, velocity, lerpSpeed);
            animator.SetFloat("Vertical", curVelocity.x);
            animator.SetFloat("Horizontal", curVelocity.y);
            animator.SetFloat("DeltaAngle", curVelocity.z);
        }

        /// <summary>
        /// Prints "[TAG::func]" alone when msg is null or empty, and adds the message otherwise.
        /// Nothing is printed when enableDebug is false.
        /// </summary>
        private void Log(string func, string msg = "") {
            if (!enableDebug) {
                return;
            }
            if(string.IsNullOrEmpty(msg)) {
                Debug.Log($"[{TAG}::{func}]");
                return;
            }
            Debug.Log($"[{TAG}::{func}] {msg}");
        }

        /// <summary>
        /// Runs after each completed fetch. rand is 0 to 99, so the stop chance is fetchCount
        /// squared percent: 1% after the first fetch, 25% after the fifth, and certain from the
        /// tenth, since 100 exceeds every possible rand.
        /// </summary>
        void OnFinishFetch() {
            Debug.Log($"[{TAG}::OnFinishFetch]");
            ++fetchCount;
            int rand = Random.Range(0, 100);
            if (rand < fetchCount * fetchCount) {
                Debug.Log($"[{TAG}::OnFinishFetch] StopFetching fetchCount: {fetchCount} rand: {rand}");
                Invoke("StopFetching", 0.1f);
            }
        }

        /// <summary>
        /// Applies a value broadcast by the master. Each cast must match the parameter kind (int,
        /// float or bool), or it throws InvalidCastException. Unknown command strings are ignored,
        /// and trigger commands ignore value.
        /// </summary>
        public override void OnReceiveCommand(string commandOwner, string commandString, object value) {
            switch (commandString) {
            case "Mode":
            case "ModeStatus":
            case "State":
            case "StateStatus":
            case "LastState":
            case "Stance":
            case "Random":
                animator.SetInteger(commandString, (int)value);
                break;
            case "Vertical":
            case "Horizontal":
            case "StateFloat":
            case "ModePower":
            case "SpeedMultiplier":
            case "DeltaAngle":
            case "Slope":
                animator.SetFloat(commandString, (float)value);
                break;
            case "IsBallGrabbed":
            case "Grounded":
                animator.SetBool(commandString, (bool)value);
                break;
            case "Movement":
                Debug.Log($"[{TAG}::OnReceiveCommand] commandString: {commandString} value: {(bool)value}");
                animator.SetBool(commandString, (bool)value);
                // Movement also updates the base isMoving flag, as the master's bool handler does.
                isMoving = (bool)value;
                break;
            case "ModeOn":
            case "StateOn":
                animator.SetTrigger(commandString);
                break;
            case "TargetPos":
                var setTarget = (Vector3)value;
                Debug.Log($"[{TAG}::OnReceiveCommand] commandString: {commandString} pos: ({setTarget.x},{setTarget.y},{setTarget.z})");
                // Sends this instance's own AI to the destination the master reported.
                aiControl.SetDestination(setTarget);
                break;
            case "TargetArrived":
                Debug.Log($"[{TAG}::OnReceiveCommand] commandString: {commandString}");
                aiControl.Stop();
                break;
            }
        }

        /// <summary>
        /// Exposes the packed vector whose x, y and z hold Vertical, Horizontal and DeltaAngle, as
        /// written by the float SetAnimParameter overload.
        /// </summary>
        public override Vector3 Velocity { get => velocity; set => velocity = value; }

        /// <summary>
        /// Reports arrival unless fetching. It also cancels the ResetTarget timeout that
        /// OnNewTargetSet started.
        /// </summary>
        public void OnTargetArrived(Transform target) {
            Debug.Log($"[{TAG}::OnTargetArrived]");
            if (!fetching) {
                interactEventCallback?.Invoke("TargetArrived", "");
            }
            CancelInvoke("ResetTarget");
        }

        /// <summary>
        /// If the NavMesh path to the new target is not complete, it skips straight to the next
        /// target. Either way it schedules ResetTarget for 20 seconds later, and OnTargetArrived
        /// cancels that. So a target that is not reached in time is abandoned.
        /// </summary>
        public void OnNewTargetSet(Transform newTarget) {
            Debug.Log($"[{TAG}::OnNewTargetSet]");
            var pathStatus = aiControl.Agent.pathStatus;
            if (pathStatus != UnityEngine.AI.NavMeshPathStatus.PathComplete) {
                Debug.Log($"[{TAG}::OnNewTargetSet] MovetoNextTarget pathStatus: {pathStatus}");
                aiControl.MovetoNextTarget();
            }

            Invoke("ResetTarget", 20.0f);
        }

        /// <summary>
        /// stateId is not read; the brain's current state is inspected instead. Each MoveStopTask
        /// in that state is reported: Stop as TargetArrived, and MoveToCurrentTarget as TargetPos
        /// with the AI target's current position. Nothing is sent when the brain has no state or
        /// the AI has no target.
        /// </summary>
        public void OnAIStateChanged(int stateId) {
            if (animalBrain.currentState != null) {
                foreach (var task in animalBrain.currentState.tasks) {
                    if (task is MoveStopTask) {
                        var moveStopTask = (MoveStopTask)task;
                        Debug.Log($"[{TAG}::OnAIStateChanged] task: {moveStopTask.Description} type: {moveStopTask.task}");
                        if (aiControl.Target != null) {
                            if (moveStopTask.task == MoveStopTask.MoveType.Stop) {
                                Debug.Log($"[{TAG}::OnAIStateChanged] TargetArrived Target: {aiControl.Target.name}");
                                interactEventCallback?.Invoke("TargetArrived", "");
                            }
                            else if (moveStopTask.task == MoveStopTask.MoveType.MoveToCurrentTarget) {
                                Vector3 pos = aiControl.Target.position;
                                Debug.Log($"[{TAG}::OnAIStateChanged] MoveToCurrentTarget Target: {aiControl.Target.name} TargetPos: ({pos.x},{pos.y},{pos.z})");
                                interactEventCallback?.Invoke("TargetPos",  pos);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances only when the AI is enabled, its agent is active and on the NavMesh, and it is
        /// not waiting. A pet whose AI was turned off by Sleep or Sit therefore keeps its target.
        /// </summary>
        private void ResetTarget() {
            Debug.Log($"[{TAG}::ResetTarget] AIControl enabled: {aiControl.enabled} ActiveAgent: {aiControl.ActiveAgent} isOnNavMesh: {aiControl.Agent.isOnNavMesh} IsWaiting: {aiControl.IsWaiting}");
            if (aiControl.enabled && aiControl.ActiveAgent && aiControl.Agent.isOnNavMesh && !aiControl.IsWaiting) {
                aiControl.MovetoNextTarget();
            }
        }

        /// <summary>
        /// Invoked by name from Sleep and Sit. Unlike Wander, it only re-enables AI control and
        /// does not call startMovingCallback.
        /// </summary>
        private void ReturnToWander() {
            Debug.Log($"[{TAG}::ReturnToWander]");
            aiControl.enabled = true;
        }

        /// <summary>
        /// Master-side handler for integer animator changes. Each known hash is compared with
        /// Animator.StringToHash of a name and forwarded under that name, which OnReceiveCommand
        /// turns back into SetInteger. Other hashes are dropped.
        /// </summary>
        public void SetAnimParameter(int hash, int value) {
            if (Animator.StringToHash("ModeStatus") == hash) {
                interactEventCallback?.Invoke("ModeStatus", value);
            }
            else if (Animator.StringToHash("Mode") == hash) {
                interactEventCallback?.Invoke("Mode", value);
            }
            else if (Animator.StringToHash("State") == hash) {
                interactEventCallback?.Invoke("State", value);
            }
            else if (Animator.StringToHash("Stance") == hash) {
                interactEventCallback?.Invoke("Stance", value);
            }
            else if (Animator.StringToHash("LastState") == hash) {
                interactEventCallback?.Invoke("LastState", value);
            }
            else if (Animator.StringToHash("StateStatus") == hash) {
                interactEventCallback?.Invoke("StateStatus", value);
            }
            else if (Animator.StringToHash("Random") == hash) {
                interactEventCallback?.Invoke("Random", value);
            }
        }

        /// <summary>
        /// For float changes, Vertical, Horizontal and DeltaAngle are packed into velocity's x, y
        /// and z instead of being forwarded. ModePower is forwarded. StateFloat, SpeedMultiplier
        /// and Slope are matched but do nothing.
        /// </summary>
        public void SetAnimParameter(int hash, float value) {
            if (Animator.StringToHash("Vertical") == hash) {
                velocity = new Vector3(value, velocity.y, velocity.z);
            }
            else if (Animator.StringToHash("Horizontal") == hash) {
                velocity = new Vector3(velocity.x, value, velocity.z);
            }
            else if (Animator.StringToHash("StateFloat") == hash) {
            }
            else if (Animator.StringToHash("ModePower") == hash) {
                interactEventCallback?.Invoke("ModePower", value);
            }
            else if (Animator.StringToHash("SpeedMultiplier") == hash) {
            }
            else if (Animator.StringToHash("DeltaAngle") == hash) {
                velocity = new Vector3(velocity.x, velocity.y, value);
            }
            else if (Animator.StringToHash("Slope") == hash) {
            }
        }

        /// <summary>
        /// The ModeOn and StateOn triggers are forwarded with an empty value, which
        /// OnReceiveCommand ignores when it fires SetTrigger.
        /// </summary>
        public void SetAnimParameter(int hash) {
            if (Animator.StringToHash("ModeOn") == hash) {
                interactEventCallback?.Invoke("ModeOn", "");
            }
            else if (Animator.StringToHash("StateOn") == hash) {
                interactEventCallback?.Invoke("StateOn", "");
            }
        }

        /// <summary>
        /// Bool changes are logged and forwarded. Movement also updates isMoving. When movement
        /// starts outside a fetch, it also sends the AI destination as TargetPos so other instances
        /// head to the same spot.
        /// </summary>
        public void SetAnimParameter(int hash, bool value) {
            if (Animator.StringToHash("IsBallGrabbed") == hash) {
                Log("SetAnimParameter", $"IsBallGrabbed bool value: {value}");
                interactEventCallback?.Invoke("IsBallGrabbed", value);
            }
            else if (Animator.StringToHash("Grounded") == hash) {
                Log("SetAnimParameter", $"Grounded bool value: {value}");
                interactEventCallback?.Invoke("Grounded", value);
            }
            else if (Animator.StringToHash("Movement") == hash) {
                Log("SetAnimParameter", $"Movement bool value: {value}");
                interactEventCallback?.Invoke("Movement", value);
                isMoving = value;
                if (isMoving && !fetching) {
                    Vector3 pos = aiControl.DestinationPosition;
                    Debug.Log($"[{TAG}::SyncTargetPos] TargetPos: ({pos.x},{pos.y},{pos.z})");
                    interactEventCallback?.Invoke("TargetPos", pos);
                }
            }
        }
    }
}
