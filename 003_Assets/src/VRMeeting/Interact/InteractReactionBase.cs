/*
 * Provides the shared plumbing for timeline reactions: subclasses register up to three callbacks
 * through SetActions, and the timeline calls OnExecute and OnStop. In multiplayer, when another
 * player joins while a reaction is running, the master client sends that player the reaction id
 * and current playing time. Receivers turn that message into an InteractReactionExecutingEvent and
 * resume the reaction from that time. Subclasses report their running state and position through
 * IsExecuting and GetPlayingTime.
 */
using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Interact
{
    /// <summary>
    /// Carries a reaction id and the playing time, in seconds for video, at which a receiver should
    /// resume that reaction.
    /// </summary>
    public class InteractReactionExecutingEvent
    {
        public readonly string id;
        public readonly double time;

        public InteractReactionExecutingEvent(string id, double time)
        {
            this.id = id;
            this.time = time;
        }
    }

    public abstract class InteractReactionBase : MonoBehaviour
    {
        public string id = "";
        public bool isMultiPlayer = false;

        /// <summary>
        /// Only one of executeAction or executingAction is normally set, because each subclass
        /// passes null for the other in SetActions.
        /// </summary>
        private Action executeAction;
        private Action<double> executingAction;
        private Action stopAction;

        protected abstract bool IsExecuting();
        protected abstract double GetPlayingTime();

        private void Start()
        {
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<InteractReactionExecutingEvent>(OnInteractReactionExecutingEvent);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<InteractReactionExecutingEvent>(OnInteractReactionExecutingEvent);
        }

        protected void OnOtherPlayerJoinedRoomEvent(VRMeeting.Events.Multiplayer.OtherPlayerJoinedRoomEvent evt)
        {
            if (!isMultiPlayer) return;

            // All three conditions must hold: the local client is the master, the id is non-empty
            // so it can be matched, and the reaction is currently running; otherwise the joiner
            // receives nothing.
            if (CommonComponent.NetworkManager.instance.IsMasterClient() && !string.IsNullOrEmpty(id) && IsExecuting())
            {
                double playingTime = GetPlayingTime();
                Debug.Log($"[InteractReactionBase]:[OnOtherPlayerJoinedRoomEvent]: MasterClient: executing: playingTime: {playingTime} controllerId: {id}");
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendInteractReactionExecutingMessage(evt.userId, id, playingTime);
            }
        }

        protected void OnInteractReactionExecutingEvent(InteractReactionExecutingEvent evt)
        {
            if (id == evt.id)
            {
                Debug.Log($"[InteractReactionBase]:[OnInteractReactionExecutingEvent]: evt.id: {evt.id}");
                // A remote resume prefers the time-aware action so playback can continue mid-way.
                // For example, a video at 12.5 s on the master starts at 12.5 s for the joiner.
                // Reactions with no time-aware action simply run their plain execute action.
                if (executingAction != null)
                {
                    Debug.Log("[InteractReactionBase]:[OnInteractReactionExecutingEvent]: executing action");
                    executingAction(evt.time);
                }
                else if (executeAction != null)
                {
                    Debug.Log("[InteractReactionBase]:[OnInteractReactionExecutingEvent]: execute action");
                    executeAction();
                }
            }
        }

        /// <summary>
        /// Local execution prefers the plain action and otherwise starts the time-aware one at 0,
        /// which is the opposite preference to the remote handler above.
        /// </summary>
        public void OnExecute()
        {
            if (executeAction != null)
            {
                Debug.Log($"[InteractReactionBase]:[OnExecute]: executeAction.Invoke(): controllerId: {id}");
                executeAction();
            }
            else if (executingAction != null)
            {
                Debug.Log($"[InteractReactionBase]:[OnExecute]: executingAction.Invoke(0): controllerId: {id}");
                executingAction(0);
            }
        }

        /// <summary>
        /// If no stop action was registered, the call does nothing.
        /// </summary>
        public void OnStop()
        {
            if (stopAction != null)
            {
                Debug.Log($"[InteractReactionBase]:[OnStop]: controllerId: {id}");
                stopAction();
            }
        }

        /// <summary>
        /// Each call replaces all three callbacks, so a null argument clears any action set
        /// earlier.
        /// </summary>
        protected void SetActions(Action act, Action<double> acting, Action stop)
        {
            Debug.Log("[InteractReaction]:[SetActions]");
            executeAction = act;
            executingAction = acting;
            stopAction = stop;
        }
    }
} // VRMeeting.Interact
