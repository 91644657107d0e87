using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Agora;

namespace SyncImage
{
    /// <summary>
    /// Asks the service whether the organization shares in 1080p and tells the engine setup.
    /// </summary>
    public class SetAgora1080PHandler
    {
        private readonly AgoraEngineService service;

        public SetAgora1080PHandler(AgoraEngineService service)
        {
            this.service = service;
        }

        public async void Handle()
        {
            // A missing service counts as off. The event is raised in every case, once any await
            // has finished.
            bool isOn = service != null && await service.GetShould1080PAsync();
            Debug.Log($"[SetAgora1080PHandler][Handle] isOn: {isOn}");
            EventBus.TriggerEvent(new Set1080PEvent(isOn));
        }
    }
}
