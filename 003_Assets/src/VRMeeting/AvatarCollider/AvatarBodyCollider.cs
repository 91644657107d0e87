/*
 * Builds a trigger capsule around an avatar's body whose height follows that avatar's pose.
 * CreateCollider reads the radius, the stand and sit heights and the initial pose from the data
 * table. InitCollider then subscribes to pose-change events on the EventBus, and OnDestroy
 * unsubscribes. Each frame the capsule copies the traced transform's X and Z but keeps its own Y,
 * so it slides sideways with the target without rising or sinking.
 */
using System.Collections;
using UnityEngine;
using VRAvatar;
using CommonComponent;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.AvatarCollider
{
    public class AvatarBodyCollider : AvatarCollider
    {
        public const string Key_Radius = "Radius";
        public const string Key_StandHeight = "StandHeight";
        public const string Key_SitHeight = "SitHeight";
        public const string Key_IsStanding = "IsStanding";

        CapsuleCollider bodyCllider;
        float standHeight;
        float sitHeight;


        private void OnDestroy()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerAvatarPoseStateChangeEvent>(OnAvatarPoseStateChangeEvent);
        }

        private void Update()
        {
            if(traceTargetTrans == null)
            {
                return;
            }

            transform.position = new Vector3(traceTargetTrans.position.x, transform.position.y, traceTargetTrans.position.z);
        }

        protected override void InitCollider(bool isLocal, Collider collider)
        {
            collider.isTrigger = true;

            // The listener is added at initialization rather than in OnEnable, so it stays active
            // until OnDestroy.
            EventBus.StartListeningEvent<VRMeetingMultiplayerAvatarPoseStateChangeEvent>(OnAvatarPoseStateChangeEvent);
        }

        protected override Collider CreateCollider(Hashtable dataTable)
        {

            bodyCllider = gameObject.AddComponent<CapsuleCollider>();
            // These are unboxing casts, so each table value must be boxed as exactly float, or
            // bool for IsStanding. Another numeric type or a missing key makes the cast throw.
            bodyCllider.radius = (float)dataTable[Key_Radius];
            standHeight = (float)dataTable[Key_StandHeight];
            sitHeight = (float)dataTable[Key_SitHeight];
            float bodyHeight = (bool)dataTable[Key_IsStanding] ? standHeight : sitHeight;
            SwitchColliderMode(bodyHeight);
            bodyCllider.isTrigger = true;
            return bodyCllider;
        }

        private void OnAvatarPoseStateChangeEvent(VRMeetingMultiplayerAvatarPoseStateChangeEvent evt)
        {
            // Pose events arrive for every player, and only those whose sender id matches this
            // collider's userId resize it.
            if (!evt.senderPlayerId.Equals(userId))
            {
                return;
            }
            AvatarPoseState poseState = evt.avatarPoseState;
            // Laying uses the stand height, and a pose not listed here leaves the height
            // unchanged.
            switch (poseState)
            {
                case AvatarPoseState.Standing:
                case AvatarPoseState.Walking:
                case AvatarPoseState.Laying:
                    {
                        SwitchColliderMode(standHeight);
                        break;
                    }
                case AvatarPoseState.Sitting:
                case AvatarPoseState.Sofa:
                    {
                        SwitchColliderMode(sitHeight);
                        break;
                    }
            }
        }

        private void SwitchColliderMode(float bodyHeight)
        {
            bodyCllider.height = bodyHeight;
            // The centre is set at half the height so the capsule's bottom sits at the object's
            // local origin; for example, height 1.75 gives centre y 0.875 and spans 0 to 1.75.
            bodyCllider.center = new Vector3(0.0f, bodyHeight * 0.5f, 0.0f);
        }
    }
}
