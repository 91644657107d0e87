/*
 * Base class that links an interaction button to a controller's actions and keeps them in step
 * across players. A subclass's SetSource first calls SetControllerActions to store an id together
 * with an execute action, a time-taking executing action and a stop action. It then calls
 * SetBtnClickListener, which reads the button id and the multiplayer flag and hooks the press. A
 * local press may send a click message and then runs OnExecute. Remote clicks arrive as
 * SpaceInteractBtnClickEvent, matched by button id. Sync for late joiners arrives as
 * SpaceInteractObjExecutingEvent, matched by controller id. When another player joins, the master
 * client asks the subclass whether it is executing and, if so, sends the controller id and playing
 * time.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Multiplayer;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.SpaceInteract
{
    /// <summary>
    /// Bus event naming a button; every controller whose buttonId equals this id runs OnExecute.
    /// </summary>
    public class SpaceInteractBtnClickEvent
    {
        public readonly string id;
        public SpaceInteractBtnClickEvent(string nId)
        {
            id = nId;
        }
    }

    /// <summary>
    /// Bus event carrying a controller id and the playing time reported by GetPlayingTime on the
    /// sender's side.
    /// </summary>
    public class SpaceInteractObjExecutingEvent
    {
        public readonly string id;
        public readonly double time;
        public SpaceInteractObjExecutingEvent(string id, double time)
        {
            this.id = id;
            this.time = time;
        }
    }

    public abstract class SpaceInteractObjectBase : MonoBehaviour
    {
        /// <summary>
        /// Stays empty until SetBtnClickListener finds a SpaceInteractBtnController. While it is
        /// empty, OnExecuteClick does nothing.
        /// </summary>
        private string buttonId = "";
        protected string controllerId = "";

        /// <summary>
        /// SetBtnClickListener overwrites this from the button, replacing any earlier
        /// SetMultiPlayer value. It gates both sending click messages and answering joins.
        /// </summary>
        private bool isMultiPlayer = false;
        /// <summary>
        /// OnExecute prefers executeAction, while OnSpaceInteractObjExecutingEvent prefers
        /// executingAction; a null action disables that route.
        /// </summary>
        private System.Action executeAction;
        private System.Action<double> executingAction;
        private System.Action stopAction;

        /// <summary>
        /// The subscriptions last from Start to OnDestroy, so they stay active while the object is
        /// disabled.
        /// </summary>
        private void Start()
        {
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<SpaceInteractObjExecutingEvent>(OnSpaceInteractObjExecutingEvent);
            EventBus.StartListeningEvent<SpaceInteractBtnClickEvent>(OnSpaceInteractBtnClickEvent);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<SpaceInteractObjExecutingEvent>(OnSpaceInteractObjExecutingEvent);
            EventBus.StopListeningEvent<SpaceInteractBtnClickEvent>(OnSpaceInteractBtnClickEvent);
        }

        /// <summary>
        /// Only the master client replies, with one message per executing controller, addressed to
        /// evt.userId. The message is skipped when multiplayer is off, when no controller id is
        /// set, or when IsExecuting is false.
        /// </summary>
        protected void OnOtherPlayerJoinedRoomEvent(OtherPlayerJoinedRoomEvent evt)
        {
            if (isMultiPlayer == false)
            {
                Debug.Log("[SpaceInteractObjectBase]:[OnOtherPlayerJoinedRoomEvent]: isInteractedMultiPlayer = false");
                return;
            }

            if (NetworkManager.instance.IsMasterClient())
            {
                Debug.Log("[SpaceInteractObjectBase]:[OnOtherPlayerJoinedRoomEvent]: MasterClient");

                if (string.IsNullOrEmpty(controllerId) == false)
                {
                    Debug.Log("[SpaceInteractObjectBase]:[OnOtherPlayerJoinedRoomEvent]: got controllerId");

                    if (IsExecuting())
                    {
                        double time = GetPlayingTime();

                        Debug.Log("[SpaceInteractObjectBase]:[OnOtherPlayerJoinedRoomEvent]: " +
                                                            "executing: controllerId: " + controllerId + " PlayingTime: " + time);

                        VRMeetingMultiplayerManager.instance.SendInteractObjExecutingMessage(evt.userId, controllerId, time);
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the time-taking action so playback resumes at the sender's position. For
        /// example, a video at 12.5 on the master becomes OnPlayVideo(12.5) on the joiner.
        /// Controllers that only have an execute action just run it.
        /// </summary>
        protected void OnSpaceInteractObjExecutingEvent(SpaceInteractObjExecutingEvent evt)
        {
            if (controllerId == evt.id)
            {
                Debug.Log("[SpaceInteractObjectBase]:[OnSpaceInteractObjExecutingEvent]: evt.id: " + evt.id);

                if (executingAction != null)
                {
                    Debug.Log("[SpaceInteractObjectBase]:[OnSpaceInteractObjExecutingEvent]: executing action");
                    executingAction(evt.time);
                    return;
                }

                if (executeAction != null)
                {
                    Debug.Log("[SpaceInteractObjectBase]:[OnSpaceInteractObjExecutingEvent]: execute action");
                    executeAction();
                }
            }
        }

        /// <summary>
        /// Runs OnExecute without sending another message, so a remote click is handled only
        /// locally.
        /// </summary>
        protected void OnSpaceInteractBtnClickEvent(SpaceInteractBtnClickEvent evt)
        {
            if (buttonId == evt.id)
            {
                Debug.Log("[SpaceInteractObjectBase]:[OnSpaceInteractObjExecutingEvent]: buttonId: " + buttonId);
                OnExecute();
            }
        }

        /// <summary>
        /// Both local and remote clicks land here. When there is no plain execute action, the
        /// time-taking action starts from 0.
        /// </summary>
        public void OnExecute()
        {
            Debug.Log("[SpaceInteractObjectBase]:[OnExecute]: controllerId: " + controllerId);

            if (executeAction != null)
            {
                executeAction();
                return;
            }

            if (executingAction != null)
            {
                executingAction(0);
            }
        }

        /// <summary>
        /// Runs the stop action if one is set. No member of this class calls it.
        /// </summary>
        public void OnStop()
        {
            if (stopAction != null)
            {
                stopAction();
            }
        }

        /// <summary>
        /// Each call replaces the id and all three actions.
        /// </summary>
        protected void SetControllerActions(string nControllerId, System.Action act, System.Action<double> acting, System.Action stop)
        {
            Debug.Log("[SpaceInteractObjectBase]:[SetControllerActions]: controllerId: " + nControllerId);

            controllerId = nControllerId;

            executeAction = act;
            executingAction = acting;
            stopAction = stop;
        }

        protected abstract bool IsExecuting();

        protected abstract double GetPlayingTime();

        public void SetMultiPlayer(bool bSet)
        {
            isMultiPlayer = bSet;
        }

        /// <summary>
        /// Each call adds another press listener to the InteractButton, and a null button is
        /// ignored.
        /// </summary>
        protected void SetBtnClickListener(GameObject goBtn)
        {
            Debug.Log("[SpaceInteractObjectBase]:[SetBtnClickListener]");

            if (goBtn == null)
            {
                return;
            }

            // The button id and the multiplayer flag come only from a SpaceInteractBtnController.
            // Without that component the press listener may still be added, but buttonId stays
            // empty.
            if (goBtn.GetComponent<SpaceInteractBtnController>())
            {
                string nButtonId = goBtn.GetComponent<SpaceInteractBtnController>().Id;

                Debug.Log("[SpaceInteractObjectBase]:[SetBtnClickListener]: button Id: " + nButtonId);

                buttonId = nButtonId;

                isMultiPlayer = goBtn.GetComponent<SpaceInteractBtnController>().isInteractedMultiPlayer;

                Debug.Log("[SpaceInteractObjectBase]:[SetBtnClickListener]: isMultiPlayer = " + isMultiPlayer);
            }

            InteractButton btn = goBtn.GetComponent<InteractButton>();

            if (btn != null)
            {
                Debug.Log("[SpaceInteractObjectBase]:[SetBtnClickListener]: AddListener");
                btn.OnPressedUpEvent.AddListener(OnExecuteClick);
            }
        }

        private void OnExecuteClick()
        {
            // Runs only after both SetBtnClickListener and SetControllerActions have set their
            // ids.
            if (string.IsNullOrEmpty(buttonId) == false && string.IsNullOrEmpty(controllerId) == false)
            {
                Debug.Log("[SpaceInteractObjectBase]:[OnExecuteClick]: controller Id: " + controllerId);

                if (isMultiPlayer)
                {
                    Debug.Log("[SpaceInteractObjectBase]:[OnExecuteClick]: send message for multi player");
                    // The message is sent before the local run; OnExecute does not wait for it.
                    VRMeetingMultiplayerManager.instance.SendInteractBtnClickMessage(buttonId);
                }

                OnExecute();
            }
        }
    }
}
