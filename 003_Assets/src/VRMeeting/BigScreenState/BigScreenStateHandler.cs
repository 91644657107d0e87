/*
 * Tracks who is sharing to the big screen by switching between three state components. Transitions
 * are never made directly: OnBigScreenMenuClosed, OnOtherShare and OnMeShare publish a
 * BigScreenStateChangeEvent on the EventBus, and TriggerStateChange, subscribed in Awake, receives
 * it and calls SetState. Awake must run InitStates before the first SetState to NoSharing.
 */
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.BigScreenState
{
    //控制共享大屏
    public class BigScreenStateHandler : CommonComponent.IStateManager
    {
        /// <summary>
        /// OnBigScreenMenuClosed dereferences this unconditionally, so it must be assigned through
        /// the property before the menu can close.
        /// </summary>
        private ScreenControlMenuController screenControlMenuController;
        public ScreenControlMenuController ScreenControlMenuController { get => screenControlMenuController; set => screenControlMenuController = value; }

        public override void InitStates()
        {
            // States are looked up by casting BigScreenStateEnum members to indices, so each
            // component's position must equal the integer value of the enum member it stands for.
            states = new CommonComponent.IState[] {
                gameObject.AddComponent<BigScreenIMSharingState>(),
                gameObject.AddComponent<BigScreenOtherSharingState>(),
                gameObject.AddComponent<BigScreenNoSharingState>(),
            };
        }

        public void OnBigScreenMenuClosed()
        {
            Debug.Log("[BigScreenStateHandler][OnBigScreenMenuClosed]");
            // The check only logs; the presenter is still cleared and the NoSharing event still
            // fires.
            if (curState != states[(int)BigScreenStateEnum.MeSharing] && curState != states[(int)BigScreenStateEnum.OtherSharing])
            {
                Debug.LogError("[BigScreenState][OnBigScreenMenuClosed] curState is not sharing");
            }
            screenControlMenuController.SetPresenterId(string.Empty, "");
            CommonComponent.EventBus.TriggerEvent(new BigScreenStateChangeEvent((int)BigScreenStateEnum.NoSharing));
        }
        
        public void OnOtherShare()
        {
            // Only a warning; the switch to OtherSharing still goes ahead over our own share.
            if(curState == states[(int)BigScreenStateEnum.MeSharing])
            {
                Debug.LogWarning("[BigScreenStateHandler][OnOtherShare] curState is MeSharing");
            }
            CommonComponent.EventBus.TriggerEvent(new BigScreenStateChangeEvent((int)BigScreenStateEnum.OtherSharing));
        }

        private void OnMeShare(ShareFileEvent theEvent)
        {
            // Document, file, image and IM shares take the big screen; video, audio, model and web
            // shares leave the state unchanged, and any other type only logs an error.
            switch (theEvent.fileType)
            {
                case FileType.Document:
                case FileType.File:
                case FileType.Image:
                case FileType.IM:
                    {
                        Debug.Log("[BigScreenStateHandler][OnMeShare]");
                        if (curState == states[(int)BigScreenStateEnum.OtherSharing])
                        {
                            Debug.LogWarning("[BigScreenStateHandler][OnMeShare] curState is OtherSharing");
                        }
                        CommonComponent.EventBus.TriggerEvent(new BigScreenStateChangeEvent((int)BigScreenStateEnum.MeSharing));
                        break;
                    }
                case FileType.Video:
                case FileType.Audio:
                case FileType.Model:
                case FileType.Web:
                    break;
                default: Debug.LogError("[BigScreenStateHandler][OnMeShare] " + theEvent.fileType.ToString() + "is not handled"); break;
            }
        }
        private void Awake()
        {
            CommonComponent.EventBus.StartListeningEvent<BigScreenStateChangeEvent>(TriggerStateChange);
            CommonComponent.EventBus.StartListeningEvent<ShareFileEvent>(OnMeShare);
            InitStates();
            SetState((int)BigScreenStateEnum.NoSharing);
        }

        private void OnDestroy()
        {
            CommonComponent.EventBus.StopListeningEvent<BigScreenStateChangeEvent>(TriggerStateChange);
            CommonComponent.EventBus.StopListeningEvent<ShareFileEvent>(OnMeShare);

            // Drops the handler's references; the state components added in InitStates are not
            // removed from the GameObject here.
            curState = null;
            for (int i = 0; i < states.Length; i++)
            {
                states[i] = null;
            }
        }

        private void TriggerStateChange(BigScreenStateChangeEvent bigScreenStateToChangeEvent)
        {
            // The enum cast only shapes the log text; SetState receives the raw integer.
            Debug.Log("[BigScreenStateHandler][TriggerStateChange] curState is " + ((BigScreenStateEnum)bigScreenStateToChangeEvent.stateToTransit).ToString());
            SetState(bigScreenStateToChangeEvent.stateToTransit);
        }


    }
}
