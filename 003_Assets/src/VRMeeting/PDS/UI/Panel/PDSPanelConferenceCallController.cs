/*
 * Lets the user start a Teams or Zoom conference call from a panel and picks a monitor to host it.
 * On enable it copies the call type already held by the conference call manager. It also
 * subscribes to virtual desktop close and desktop capture events, and counts available monitors to
 * decide whether the call buttons start enabled. A button click stores the call type and looks for
 * an available monitor that is not public. If it finds one, it opens a private virtual desktop
 * window there and launches the call at that monitor's top-left position. Otherwise a warning
 * dialog appears, and its Yes path switches the first available monitor to the conference call
 * window. The stored type is reset to None after a failed launch, a dismissed dialog or a closed
 * conference-call window, which re-enables the buttons.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.ConferenceCall;
using VRMeeting.Events;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.VirtualDesktop;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelConferenceCallController : MonoBehaviour
    {
        [SerializeField]
        private PDSPanelConferenceCallView panelView;
        [SerializeField]
        private PDSPanelVirtualDesktopController virtualDesktopController;

        /// <summary>
        /// None means no call is in progress, and only then are the call buttons enabled, through
        /// SetConferenceCallType.
        /// </summary>
        private ConferenceType currentConCallType = ConferenceType.None;
        /// <summary>
        /// Starts true and is set false only by DetectAvailableMonitor. OnDesktopCaptured uses it
        /// as a gate, so monitors are checked again only while it is false.
        /// </summary>
        private bool isConCallAvailable = true;

        /// <summary>
        /// SetConferenceCallType runs before DetectAvailableMonitor, so an OnEnable with no
        /// available monitor leaves the buttons disabled even when no call is active.
        /// </summary>
        private void OnEnable()
        {
            ConferenceType conCallType = VRMeetingConferenceCallManager.instance.CurrentConCall;
            SetConferenceCallType(conCallType);

            EventBus.StartListeningEvent<PDSCloseVirtualDesktopWindowEvent>(OnCloseVirtualDesktopWindowEvent);
            PDSVirtualDesktopManager.instance.ListenDesktopCapturedEvent(OnDesktopCaptured);

            DetectAvailableMonitor();
        }

        /// <summary>
        /// Mirrors both subscriptions from OnEnable so neither handler runs while the panel is
        /// inactive.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSCloseVirtualDesktopWindowEvent>(OnCloseVirtualDesktopWindowEvent);
            PDSVirtualDesktopManager.instance.RemoveDesktopCapturedEvent(OnDesktopCaptured);
        }

        /// <summary>
        /// Counts monitors that report available. With two monitors that both report unavailable,
        /// the count stays 0 and the buttons are disabled. This method never enables them again;
        /// OnDesktopCaptured does that.
        /// </summary>
        private void DetectAvailableMonitor()
        {
            if (null == PDSVirtualDesktopManager.instance)
            {
                Debug.LogError($"[DetectAvailableMonitor] PDSVirtualDesktopManager is null!!");
                return;
            }

            int monitorCount = PDSVirtualDesktopManager.instance.GetMonitorsCount();
            int availableMonitorCount = 0;
            for (int monitorId = 0; monitorId < monitorCount; monitorId++)
            {
                if (null == PDSVirtualDesktopManager.instance)
                {
                    continue;
                }

                if (PDSVirtualDesktopManager.instance.isMonitorAvailable(monitorId))
                {
                    availableMonitorCount++;
                }
            }

            if (availableMonitorCount <= 0)
            {
                Debug.LogWarning($"[InitialConferenceCall] No available monitor!!");
                isConCallAvailable = false;
                panelView.SetConCallButtonEnable(false);
            }
        }

        /// <summary>
        /// The type is stored before the launch attempt, so the buttons are already disabled while
        /// a monitor is being chosen or the dialog is shown.
        /// </summary>
        public void OnTeamsBtnClick()
        {
            SetConferenceCallType(ConferenceType.Teams);
            InitialConferenceCall();
        }

        public void OnZoomBtnClick()
        {
            SetConferenceCallType(ConferenceType.Zoom);
            InitialConferenceCall();
        }

        /// <summary>
        /// Reached from the warning dialog shown when every available monitor is public. The dialog
        /// is hidden first, so it closes even when a check below returns early.
        /// </summary>
        public void OnDialogYesBtnClick()
        {
            panelView.ShowWarningDialog(false);

            if (null == PDSVirtualDesktopManager.instance)
            {
                Debug.LogError($"[OnDialogYesBtnClick] PDSVirtualDesktopManager is null!!");
                return;
            }

            if (currentConCallType == ConferenceType.None)
            {
                Debug.LogError($"[OnDialogYesBtnClick] No conference call found!");
                return;
            }

            if (null == PDSVirtualDesktopManager.instance)
            {
                Debug.LogError($"[OnDialogYesBtnClick] PDSVirtualDesktopManager.instance is null");
                return;
            }

            // Takes the first available monitor whether or not it is public.
            int monitorCount = PDSVirtualDesktopManager.instance.GetMonitorsCount();
            List<int> availableMonitorList = new List<int>();
            for (int monitorId = 0; monitorId < monitorCount; monitorId++)
            {
                if (PDSVirtualDesktopManager.instance.isMonitorAvailable(monitorId))
                {
                    availableMonitorList.Add(monitorId);
                }
            }

            if (availableMonitorList.Count <= 0)
            {
                Debug.LogError($"[OnDialogYesBtnClick] No available monitor!!");
                return;
            }

            // open the virtual desktop first.
            EventBus.TriggerEvent<PDSSwitchToConCallWindowEvent>(new PDSSwitchToConCallWindowEvent(availableMonitorList[0]));

            // No monitor position is looked up on this path, so the call launches at Vector2.zero.
            // OnConferenceCallLaunchDone resets the type if the launch fails.
            VRMeetingConferenceCallManager.instance.InitialConferenceCall(Vector2.zero, currentConCallType, OnConferenceCallLaunchDone);

            CloseVirtualDesktopPanel();
        }

        /// <summary>
        /// Resetting the type to None re-enables the call buttons after the user declines the
        /// dialog.
        /// </summary>
        public void OnDialogNotRightNowBtnClick()
        {
            SetConferenceCallType(ConferenceType.None);
            panelView.ShowWarningDialog(false);
        }

        /// <summary>
        /// Builds the list of available monitors, then takes the first one that is not public. For
        /// example, with available monitors [0, 1, 2] where 0 is public and 1 is not,
        /// bestMonitorIndex becomes 1. The variable holds a monitor id, not a list index. If every
        /// available monitor is public, it stays -1 and the warning dialog is shown instead.
        /// </summary>
        private void InitialConferenceCall()
        {
            if (null == PDSVirtualDesktopManager.instance)
            {
                Debug.LogError($"[InitialConferenceCall] PDSVirtualDesktopManager is null!!");
                return;
            }

            ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPrivateVirDesktopWindowNumber();
            ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.GetPublishedVirDesktopWindowNumber();

            int monitorCount = PDSVirtualDesktopManager.instance.GetMonitorsCount();
            List<int> availableMonitorList = new List<int>();
            for (int monitorId = 0; monitorId < monitorCount; monitorId++)
            {
                if (PDSVirtualDesktopManager.instance.isMonitorAvailable(monitorId))
                {
                    availableMonitorList.Add(monitorId);
                }        
            }

            if (availableMonitorList.Count <= 0)
            {
                Debug.LogError($"[InitialConferenceCall] No available monitor!!");
                return;
            }

            // try to find the no virtual dektop open monitor
            int bestMonitorIndex = -1;
            int availableMonitorCount = availableMonitorList.Count;
            for (int i = 0; i < availableMonitorCount; i++)
            {
                int monitorId = availableMonitorList[i];

                if (PDSVirtualDesktopManager.instance.GetIsPublicByMonitorId(monitorId))
                {
                    continue;
                }

                bestMonitorIndex = monitorId;
                break;
            }

            // Stays zero unless a non-public monitor was found.
            Vector2 monitorTopLeftPos = Vector2.zero;
            if (bestMonitorIndex >= 0)
            {
                // try to help user open webview
                monitorTopLeftPos = PDSVirtualDesktopManager.instance.GetMonitorTopLeftPositionByMonitorId(bestMonitorIndex);

                // Unity runs a coroutine synchronously until its first yield. If no private window
                // is open on that monitor, window creation and closing the panel both happen
                // before the conference call is launched on the next line.
                StartCoroutine(CoroutineOpenVirtualDesktopWindow(bestMonitorIndex));
                VRMeetingConferenceCallManager.instance.InitialConferenceCall(monitorTopLeftPos, currentConCallType, OnConferenceCallLaunchDone);
            }
            else
            {
                // Show dialog to confirm whether to continue initial
                // It effect virutal desktop window behavior, however, it also chould use webview
                panelView.ShowWarningDialog(true);
            }            
        }

        /// <summary>
        /// A private window already open on the monitor is closed, and the coroutine waits one
        /// frame before the new window is created. The new window is parented to the virtual
        /// desktop controller's object, and the panel closes afterwards.
        /// </summary>
        private IEnumerator CoroutineOpenVirtualDesktopWindow(int monitorId)
        {
            if (null == PDSVirtualDesktopManager.instance)
            {
                Debug.LogError($"[CoroutineOpenVirtualDesktopWindow] PDSVirtualDesktopManager is null!!");
                yield break;
            }

            if (PDSVirtualDesktopManager.instance.IsPrivateWindowOpened(monitorId))
            {
                EventBus.TriggerEvent(new CloseVirtualDesktopContentWindowEvent(monitorId));
                // wait one frame to create new virtual desktop wnd
                yield return null;
            }

            // open virtual desktop window
            Hand hand = Hand.Left;
            GameObject parentGameObject = virtualDesktopController.gameObject;
            // The fourth and seventh constructor arguments are true, and isConferenceCall is what
            // OnCloseVirtualDesktopWindowEvent checks when this window later closes.
            VirtualDesktopDataPackage dataPackage = new VirtualDesktopDataPackage(0, 0, monitorId, true, false, false, true, null);
            EventBus.TriggerEvent(new PDSCreateVirtualDesktopWindowEvent(hand, parentGameObject, dataPackage));

            // close the virutal desktop panel
            CloseVirtualDesktopPanel();
        }

        /// <summary>
        /// Both launch paths end here. If virtualDesktopController is not assigned, only an error
        /// is logged and the panel stays open.
        /// </summary>
        private void CloseVirtualDesktopPanel()
        {
            if (null != virtualDesktopController)
            {
                Debug.Log($"[InitialConferenceCall] Try to close virtual dekstop when open a content window");
                virtualDesktopController.OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError($"[InitialConferenceCall] parentPanelGameObject is not a virtual desktop");
            }
        }

        /// <summary>
        /// Only failure changes state. After a success the type stays set and the buttons stay
        /// disabled until a conference-call window close event arrives.
        /// </summary>
        private void OnConferenceCallLaunchDone(bool bSucc)
        {
            Debug.Log($"OnConferenceCallLaunchDone bSucc:{bSucc}");

            if (false == bSucc)
            {
                Debug.LogError("Launch Conference Call failed!");

                SetConferenceCallType(ConferenceType.None);
            }
        }

        /// <summary>
        /// Ignores close events whose OtherInfo is not a VirtualDesktopDataPackage flagged as a
        /// conference call, and close events that arrive when no call is active.
        /// </summary>
        private void OnCloseVirtualDesktopWindowEvent(PDSCloseVirtualDesktopWindowEvent inEvent)
        {
            VirtualDesktopDataPackage closeData = inEvent.OtherInfo as VirtualDesktopDataPackage;

            if (closeData == null || closeData.isConferenceCall == false)
                return;

            if (currentConCallType == ConferenceType.None)
            {
                return;
            }

            Debug.Log("Close Conference Call");

            SetConferenceCallType(ConferenceType.None);
        }

        /// <summary>
        /// Keeps the button state tied to the stored type: the buttons are enabled exactly when the
        /// new type is None.
        /// </summary>
        private void SetConferenceCallType(ConferenceType conferenceType)
        {
            currentConCallType = conferenceType;
            panelView.SetConCallButtonEnable(conferenceType == ConferenceType.None);
        }

        /// <summary>
        /// Acts only while isConCallAvailable is false. The first captured desktop that reports
        /// available sets it true and enables the buttons. This handler never sets it back to
        /// false.
        /// </summary>
        private void OnDesktopCaptured(int desktopIndex)
        {
            // available monitor find already
            if (isConCallAvailable)
            {
                return;
            }

            if (null == PDSVirtualDesktopManager.instance)
            {
                return;
            }

            if (PDSVirtualDesktopManager.instance.GetMonitorsCount() <= 0)
            {
                return;
            }

            if (PDSVirtualDesktopManager.instance.isMonitorAvailable(desktopIndex))
            {
                Debug.LogWarning($"[InitialConferenceCall] Monitor available!! desktopIndex:{desktopIndex}");
                isConCallAvailable = true;
                panelView.SetConCallButtonEnable(true);
            }
        }
    }
}
