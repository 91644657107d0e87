/*
 * Holds this Unity component's inspector-assigned panel factory, content-window factory and stack
 * handler, exposing the handler read-only. It also keeps coroutine handles, a request-control
 * handler and flags about window fetching, room joining, destruction, host sharing locks and
 * big-screen data.
 */
using PhotonStreaming.BigscreenCast;
using SimpleJSON;
using UnityEngine;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.Panel;

namespace VRMeeting.PDS
{
    public partial class PDSStackUiDevice : MonoBehaviour
    {
        [SerializeField]
        private PDSUiObjPanelFactory panelFactory;
        [SerializeField]
        private PDSUiObjContentWinFactory contentWinFactory;
        [SerializeField]
        private PDSUiObjStackHandler stackUiHandler;
        public PDSUiObjStackHandler StackUiHandler => stackUiHandler;

        private Coroutine searchNoOwnerPublishedWindowsCoroutine;
        private Coroutine searchNoOwnerCastedBigScreensAndClearCoroutine;
        private PDSRequestContentWindowControlHandler requestControlHandler;
        private bool isFirstTimeGetWindowData;
        private bool isDestroy;
        private bool selfPlayerJoinedRoom;
        private bool isGettingAndCreatingPublishedWins;
        private bool hostControlLockSharing;
        /// <summary> 是否收到 Large screen id 對應的資料 </summary>
        private bool isGettingBigScreenDataComplete;
		/// <summary>
		/// A time in seconds. Because it is const, it cannot be tuned in the inspector the way the
		/// serialized fields can.
		/// </summary>
		const float waitToForceCloseWinTime = 3.0f;
        private Coroutine showContentWindowsBlockerCoroutine;
    }
}
