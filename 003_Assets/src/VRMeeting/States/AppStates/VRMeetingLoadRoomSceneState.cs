/*
 * Loads the room scene through the base scene-loading state, which this class points at RoomScene
 * and then PostLoadRoomSceneState. On entry it logs the room's custom scene and UGC scene id and
 * stops microphone recording. If the custom scene is the personal office, this state loads no
 * scene: it requests PostLoadRoomSceneState directly and prints quality info.
 */
using UnityEngine;
using CommonComponent;
using CommonComponent.MicrophoneRecording;
using VRMeeting.Events.AppEvents;

namespace VRMeeting.States.AppStates
{
    public class VRMeetingLoadRoomSceneState : ILoadSceneState
    {
        protected override VRMeetingScene TargetScene
        {
            get { return VRMeetingScene.RoomScene; }
        }

        protected override VRMeetingStateEnum NextState
        {
            get
            {
                return VRMeetingStateEnum.PostLoadRoomSceneState;
            }
        }

        public override void EnterState()
        {
            Debug.Log($"[VRMeetingLoadRoomSceneState]" +
                $"[EnterState] customScene : {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene}");
            Debug.Log($"[VRMeetingLoadRoomSceneState]" +
                $"[EnterState] ugcSceneId : {VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId.ToString()}");

            // Recording stops before any branch, so it also stops on the personal office path.
            MicrophoneRecordingManager.StopRecording();

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene == ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene)
            {
                EventBus.TriggerEvent(new StateToChangeEvent((int)NextState));
                PrintQualityInfo();
                return;
            }

            // A positive ugcSceneId only adds a log line, and both branches load through
            // base.EnterState.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.ugcSceneId > 0)
            {
                Debug.Log($"[VRMeetingLoadRoomSceneState][EnterState] Try to load UGC custom scene");
                base.EnterState();
            }
            else
            {
                base.EnterState();
            }
        }
    }
}
