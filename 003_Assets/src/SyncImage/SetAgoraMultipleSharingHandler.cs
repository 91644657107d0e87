using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Agora;

namespace SyncImage
{
    /// <summary>
    /// Asks the service whether the organization may share several screens at once and tells the engine setup.
    /// </summary>
    public class SetAgoraMultipleSharingHandler
    {
        private readonly AgoraEngineService service;

        public SetAgoraMultipleSharingHandler(AgoraEngineService service)
        {
            this.service = service;
        }

        public async void Handle()
        {
            // With no service the question is never asked and multiple sharing is reported off;
            // the event fires once the answer arrives.
            bool isOn = service != null && await service.GetShouldMultipleSharingAsync();
            Debug.Log($"[SetAgoraMultipleSharingHandler][Handle] isOn: {isOn}");
            EventBus.TriggerEvent(new SetMultipleSharingEvent(isOn));
        }
    }
}
