// Stand-in for Malbers Animations (animal controller, AI, pick up, scriptables): components keep their settings and raise their parameter events; no locomotion is simulated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MalbersAnimations
{
    /// <summary>Animator parameter changes as the animal controller sends them (parameter hash, value).</summary>
    public interface IMAnimator
    {
        Animator Anim { get; }
        event Action<int, bool> SetBoolParameter;
        event Action<int, float> SetFloatParameter;
        event Action<int, int> SetIntParameter;
        event Action<int> SetTriggerParameter;
    }

    public static class StateEnum
    {
        public const int Idle = 0;
        public const int Locomotion = 1;
        public const int Jump = 2;
        public const int Fall = 3;
        public const int Swim = 4;
        public const int UnderWater = 5;
        public const int Fly = 6;
        public const int Climb = 7;
        public const int Death = 10;
    }

    public class IDs : ScriptableObject
    {
        public string DisplayName;
        public int ID;
        public static implicit operator int(IDs id) { return id != null ? id.ID : 0; }
    }

    public class ModeID : IDs { }
    public class StateID : IDs { }

    /// <summary>Listens to a bool value; setting it raises the true/false events.</summary>
    public class BoolVarListener : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent OnTrue = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent OnFalse = new UnityEngine.Events.UnityEvent();
        private bool value;

        public bool Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (value) OnTrue.Invoke(); else OnFalse.Invoke();
            }
        }
    }
}

namespace MalbersAnimations.Scriptables
{
    /// <summary>Makes a transform reference available to other components.</summary>
    public class TransformHook : MonoBehaviour
    {
        public Transform Reference;
        public Transform Hook;

        public void UpdateHook()
        {
            Hook = Reference;
        }
    }
}

namespace MalbersAnimations.Events
{
    internal static class MalbersEventsPlaceholder { }
}

namespace MalbersAnimations.Controller
{
    /// <summary>The animal controller: modes, states and speeds are kept; animator parameter changes go out through IMAnimator.</summary>
    public class MAnimal : MonoBehaviour, IMAnimator
    {
        public event Action<int, bool> SetBoolParameter;
        public event Action<int, float> SetFloatParameter;
        public event Action<int, int> SetIntParameter;
        public event Action<int> SetTriggerParameter;

        private Animator anim;
        public Animator Anim => anim != null ? anim : (anim = GetComponent<Animator>());

        public ModeID PinnedMode { get; private set; }
        public int ActiveModeAbility { get; private set; } = -1;
        public int ActiveStateID { get; private set; } = StateEnum.Idle;
        public int CurrentSpeedIndex { get; private set; } = 1;

        public void Mode_Pin(ModeID modeID) { PinnedMode = modeID; }

        public void Mode_Pin_AbilityActivate(int abilityIndex)
        {
            if (PinnedMode == null) return;
            ActiveModeAbility = abilityIndex;
            SendInt("Mode", PinnedMode.ID * 1000 + abilityIndex);
            SendTrigger("ModeOn");
        }

        public void State_Activate(int stateID)
        {
            ActiveStateID = stateID;
            SendInt("State", stateID);
            SendTrigger("StateOn");
        }

        public void State_Activate(StateID stateID) { if (stateID != null) State_Activate(stateID.ID); }

        public void SpeedDown() { if (CurrentSpeedIndex > 0) CurrentSpeedIndex--; }
        public void SpeedUp() { CurrentSpeedIndex++; }

        private void SendInt(string name, int value)
        {
            int hash = Animator.StringToHash(name);
            SetIntParameter?.Invoke(hash, value);
        }

        private void SendTrigger(string name)
        {
            SetTriggerParameter?.Invoke(Animator.StringToHash(name));
        }
    }

    public class Pickable : MonoBehaviour
    {
        public MPickUp Picker { get; internal set; }
        public bool PhysicsEnabled { get; private set; } = true;

        public void DisablePhysics() { PhysicsEnabled = false; }
        public void EnablePhysics() { PhysicsEnabled = true; }
    }

    public class MPickUp : MonoBehaviour
    {
        public Transform Holder;
        public Vector3 PosOffset;
        public Vector3 RotOffset;

        public Pickable Item { get; private set; }
        public bool Has_Item => Item != null;

        public void PickUpItem(Pickable item)
        {
            if (item == null || Has_Item) return;
            Item = item;
            item.Picker = this;
        }

        public void TryDrop()
        {
            if (Item == null) return;
            Item.Picker = null;
            Item = null;
        }
    }
}

namespace MalbersAnimations.Controller.AI
{
    using MalbersAnimations.Controller;

    public abstract class MTask : ScriptableObject
    {
        public string Description;
    }

    public class MoveStopTask : MTask
    {
        public enum MoveType { MoveToCurrentTarget, MoveToNextTarget, LockAnimalMovement, Stop, RotateInPlace, Flee, KeepDistance, CircleAround, MoveToLastKnownDestination }
        public MoveType task = MoveType.MoveToCurrentTarget;
    }

    public class MAIState : ScriptableObject
    {
        public MTask[] tasks = new MTask[0];
    }

    public class MAnimalBrain : MonoBehaviour
    {
        public MAIState currentState;

        public void Play(MAIState state) { currentState = state; }
    }

    /// <summary>Moves the animal towards targets; target and destination are kept (no navigation mesh here).</summary>
    public class MAnimalAIControl : MonoBehaviour
    {
        /// <summary>Navigation agent state as the controller reports it.</summary>
        public class AgentState
        {
            public UnityEngine.AI.NavMeshPathStatus pathStatus = UnityEngine.AI.NavMeshPathStatus.PathComplete;
            public bool isOnNavMesh;
        }

        public bool AutoNextTarget;
        public Transform Target { get; private set; }
        public Transform NextTarget { get; private set; }
        public Vector3 DestinationPosition { get; private set; }
        public bool IsWaiting { get; private set; }
        public bool ActiveAgent => Agent.isOnNavMesh;
        public AgentState Agent { get; } = new AgentState();

        public void SetTarget(Transform target, bool move = true)
        {
            Target = target;
            if (target != null) DestinationPosition = target.position;
            IsWaiting = !move;
        }

        public void SetDestination(Vector3 destination, bool move = true)
        {
            DestinationPosition = destination;
            IsWaiting = !move;
        }

        public void Stop() { IsWaiting = true; }

        public void MovetoNextTarget()
        {
            if (NextTarget != null) SetTarget(NextTarget, true);
        }
    }
}
