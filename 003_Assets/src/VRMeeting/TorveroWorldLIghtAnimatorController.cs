/*
 * Plays light animations on one Animator and keeps them matched across players by id. On the host,
 * each of four keys sets a fixed trigger, remembers it and sends it with this controller's
 * animatorId. Incoming change messages play the trigger only when their animatorId equals this
 * one, so several controllers can share the same messages. When a player joins, the last trigger
 * set through a key is sent to that player alone.
 */
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using CommonComponent;

namespace VRMeeting
{
    public class TorveroWorldLIghtAnimatorController : MonoBehaviour
    {
        /// <summary>
        /// Must be unique among controllers in the scene; controllers sharing an id all react to
        /// the same messages.
        /// </summary>
        [SerializeField]
        private string animatorId = "defaultId";

        [SerializeField]
        private Animator targetAnimator;

        [SerializeField]
        private KeyCode keySet0 = KeyCode.Alpha4;

        [SerializeField]
        private KeyCode keySet1 = KeyCode.F1;

        [SerializeField]
        private KeyCode keySet2 = KeyCode.F2;

        [SerializeField]
        private KeyCode keySet3 = KeyCode.F3;

        readonly string AnimatorTrigger0 = "Type_00";
        readonly string AnimatorTrigger1 = "Type_01";
        readonly string AnimatorTrigger2 = "Type_02";
        readonly string AnimatorTrigger3 = "Type_03";

        /// <summary>
        /// Last trigger set through a key on this host, sent to players who join. It stays null
        /// until the first key press, and then nothing is sent.
        /// </summary>
        private string lastAnimatorTrigger;

        /// <summary>
        /// Position in the animator's parameter list, used only by NextAnimator.
        /// </summary>
        int currentIndex = 0;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeetingMultiplayerLightAnimChangeEvent>(OnLightAnimChange);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerLightAnimChangeEvent>(OnLightAnimChange);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
        }

        void OnLightAnimChange(VRMeetingMultiplayerLightAnimChangeEvent inEvent)
        {
            Debug.Log($"[TorveroWorldLIghtAnimatorController][OnLightAnimChange][Enter] animatorId: " + inEvent.animatorId);
            if(this.animatorId == inEvent.animatorId)
            {
                Debug.Log($"[TorveroWorldLIghtAnimatorController][OnLightAnimChange] animatorId matched. animatorValue: " + inEvent.animatorValue);
                SetAnimatorTrigger(inEvent.animatorValue);
            }
            Debug.Log($"[TorveroWorldLIghtAnimatorController][OnLightAnimChange][Leave]");
        }

        void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent inEvent)
        {
            Debug.Log($"[TorveroWorldLIghtAnimatorController][OnOtherPlayerJoinedRoom][Enter]");

            // Both a multiplayer manager and a stored trigger are needed. Before any key press
            // there is nothing to send.
            if (VRMeetingMultiplayerManager.instance && !string.IsNullOrEmpty(lastAnimatorTrigger))
            {
                VRMeetingMultiplayerManager.instance.SendLightAnimChangeMessage(this.animatorId, lastAnimatorTrigger, inEvent.userId);
            }

            Debug.Log($"[TorveroWorldLIghtAnimatorController][OnOtherPlayerJoinedRoom][Leave]");
        }

        void Update()
        {
            // The else-if chain handles one key per frame; if several go down together, the first
            // one in this order wins.
            if (Input.GetKeyDown(keySet0))
            {
                SetLightAnimChange(AnimatorTrigger0);
            }
            else if (Input.GetKeyDown(keySet1))
            {
                SetLightAnimChange(AnimatorTrigger1);
            }
            else if (Input.GetKeyDown(keySet2))
            {
                SetLightAnimChange(AnimatorTrigger2);
            }
            else if (Input.GetKeyDown(keySet3))
            {
                SetLightAnimChange(AnimatorTrigger3);
            }
        }

        void NextAnimator()
        {
            // Stops when the animator is missing or has no parameters, so the wrap-around below
            // never divides into an empty list.
            if (targetAnimator == null || targetAnimator.parameters.Length == 0)
            {
                Debug.LogError("[NextAnimator] Unexpect type, no animator or no parameters.");
                return;
            }

            int paramLength = targetAnimator.parameters.Length;
            // Moves to the next parameter and wraps to 0 after the last. With 4 parameters, index
            // 3 goes to 0. Since currentIndex starts at 0, the first call lands on index 1.
            currentIndex = (currentIndex + 1 >= paramLength) ? 0 : (currentIndex + 1);
            // Only Trigger parameters are fired; any other type is logged and skipped, and the
            // index still moves on.
            if (targetAnimator.parameters[currentIndex].type == AnimatorControllerParameterType.Trigger)
            {
                targetAnimator.SetTrigger(targetAnimator.parameters[currentIndex].name);
            }
            else
            {
                Debug.LogError($"Unexpect type. {targetAnimator.parameters[currentIndex].type}");
            }
        }

        void SetAnimatorTrigger(string value)
        {
            Debug.Log($"[TorveroWorldLIghtAnimatorController][SetAnimatorTrigger][Enter] animatorId: " + animatorId + " " + value);

            // Guards against a missing animator or one with no parameters. It does not check that
            // a parameter with this name exists.
            if (targetAnimator == null || targetAnimator.parameters.Length == 0)
            {
                Debug.LogError("[SetAnimatorTrigger][Leave] Unexpect type, no animator or no parameters.");
                return;
            }

            targetAnimator.SetTrigger(value);

            Debug.Log($"[TorveroWorldLIghtAnimatorController][SetAnimatorTrigger][Leave] animatorId: " + animatorId + " " + value);
        }

        void SetLightAnimChange(string value)
        {
            Debug.Log($"[TorveroWorldLIghtAnimatorController][SetLightAnimChange][Enter] animatorId: " + animatorId + " " + value);

            // Only the host starts animation changes; with no host helper, or on a non-host, the
            // key press does nothing.
            if(DORVIMEXDemoHostHelper.Instance == null)
            {
                Debug.LogError($"[TorveroWorldLIghtAnimatorController][SetLightAnimChange][Leave] cannot check if I am host");
                return;
            }
            if(!DORVIMEXDemoHostHelper.Instance.IsHost())
            {
                Debug.LogWarning($"[TorveroWorldLIghtAnimatorController][SetLightAnimChange][Leave] I am not host");
                return;
            }

            // Applied locally before sending, and remembered after it is applied, so late joiners
            // get the trigger the host is showing.
            SetAnimatorTrigger(value);
            this.lastAnimatorTrigger = value;

            if (VRMeetingMultiplayerManager.instance)
            {
                VRMeetingMultiplayerManager.instance.SendLightAnimChangeMessage(animatorId, value);
            }

            Debug.Log($"[TorveroWorldLIghtAnimatorController][SetLightAnimChange][Leave] animatorId: " + animatorId + " " + value);
        }
    }
}
