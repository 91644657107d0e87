/*
 * On a client that receives a published web page window, checks every five seconds whether the
 * renderer has lost its texture, and if so asks the page controller to refresh its receiver. The
 * UniRx interval is bound to this component's lifetime, and IsValid gates each tick.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using SyncImage;
namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// 定時檢查、偵測白畫面、嘗試自行恢復
    /// </summary>
    public class PDSContentWindowWebPageAutoRefreshReceiverWhitescreenHandler : MonoBehaviour
    {
        [Header("AutoRefreshReceiverInput")]
        [SerializeField] Renderer renderer;
        [SerializeField] AgoraDecodeReceiver receiver;

        const int refreshSeconds = 5;

        [Header("AutoRefreshReceiverInputOutput")]
        [SerializeField] PDSContentWindowWebPageMenuController webpage;

        void Start()
        {
            StartAutoRefresh();
        }

        void StartAutoRefresh()
        {
            // AddTo disposes the interval subscription when this component is destroyed, so ticks
            // stop with it.
            Observable
               .Interval(TimeSpan.FromSeconds(refreshSeconds))
               .Subscribe(_ => Refresh())
               .AddTo(this);
        }

        void Refresh()
        {
            if (!IsValid())
            {
               return;
            }

            CheckWhitescreenThenHandle();
        }

        /// <summary>
        /// Returns false when a reference is missing (logged), when the window is unpublished or
        /// has no data, when this user is the owner, or when the receiver is not ready.
        /// </summary>
        bool IsValid()
        {
            if (renderer == null || receiver == null || webpage == null)
            {
                Debug.LogError($"[PDSContentWindowWebPageAutoRefreshReceiverWhitescreenHandler][IsValid] renderer == null || receiver == null || webpage == null, return");
                return false;
            }

            if (!webpage.IsPublished)
            {
                return false;
            }

            if (webpage.MyPublishedContentWindowData == null)
            {
                Debug.LogError($"[PDSContentWindowWebPageAutoRefreshReceiverWhitescreenHandler][IsValid] MyPublishedContentWindowData == null, return");
                return false;
            }

            //非接收端
            if (webpage.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                return false;
            }

            if (!receiver.IsResdy)
            {
                return false;
            }

            return true;
        }

        void CheckWhitescreenThenHandle()
        {
            // A null main texture is treated as the white screen; any texture present counts as
            // healthy.
            if(renderer.material.mainTexture == null)
            {
                Debug.Log($"[PDSContentWindowWebPageAutoRefreshReceiverWhitescreenHandler][CheckWhitescreenThenHandle] whitescreen, RefreshReceiver");
                webpage.RefreshReceiver();
            }
        }
    }
}
