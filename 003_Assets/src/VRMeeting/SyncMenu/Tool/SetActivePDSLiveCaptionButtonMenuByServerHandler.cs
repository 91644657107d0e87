/*
 * Hides the live caption button when a server query reports it off. Handle starts the cycle only
 * if liveCaption is assigned: one request runs at once, then one every refreshSeconds through a
 * UniRx interval tied to this object's lifetime by AddTo.
 */
using System;
using UniRx;
using UnityEngine;
using VRMeeting.LiveCaption;
using VRMeeting.SyncMenu.Tool;

namespace VRMeeting.SyncMenu.Tool
{
    public class SetActivePDSLiveCaptionButtonMenuByServerHandler : MonoBehaviour
    {
        [SerializeField]
        private PDSLiveCaptionButtonMenuController liveCaption;
        PDSLiveCaptionButtonMenuService service = new PDSLiveCaptionButtonMenuService();
        [SerializeField]
        private int refreshSeconds = 30;

        private bool IsValid()
        {
            if (liveCaption == null)
            {
                Debug.Log($"[{nameof(SetActivePDSLiveCaptionButtonMenuByServerHandler)}][{nameof(IsValid)}] liveCaption == null, return false");
                return false;
            }
            return true;
        }
        private void StartAutoSetActive()
        {
            Debug.Log($"[{nameof(SetActivePDSLiveCaptionButtonMenuByServerHandler)}][{nameof(StartAutoSetActive)}]");
            RequestThenSetActive();
            Observable.Interval(TimeSpan.FromSeconds(refreshSeconds)).Subscribe(_  =>
            {
                RequestThenSetActive();
            }).AddTo(this);
        }

        private async void RequestThenSetActive()
        {
            var state = await service.GetLiveCaptionActiveState();
            // Checked again after the await, so the reference is tested when it is used rather
            // than only before the request.
            if (!IsValid())
            {
                return;
            }
            // Only off deactivates the button; any other state leaves it as it is, so nothing here
            // turns it back on.
            if (state == PDSLiveCaptionButtonMenuService.ActiveState.off)
            {
                Debug.Log($"[{nameof(SetActivePDSLiveCaptionButtonMenuByServerHandler)}][{nameof(RequestThenSetActive)}] ActiveState.off");
                liveCaption.SetActive(false);
            }
        }
        public void Handle()
        {
            if (!IsValid())
            {
                return;
            }
            // Each call adds its own interval subscription.
            StartAutoSetActive();
        }
    }

}
