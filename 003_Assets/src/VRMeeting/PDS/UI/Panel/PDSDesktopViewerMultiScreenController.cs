/*
 * Shows up to four captured local desktop monitors as UI items, taking their textures and sizes
 * from PDSVirtualDesktopManager. CreateMultiScreen makes sure the manager exists, then takes one
 * of two paths. If monitors are already known, it builds them all at once and lays them out. If
 * none are known yet, it subscribes to capture events and adds an item for each monitor as it is
 * captured. DestroyMultiScreen undoes either path. The viewer-mode subclass builds items with a
 * different controller, gives them localised titles and open/close callbacks, and reports every
 * change through monitorsChangeCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Common;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// This class is pds/dailog's screen controller.
    /// </summary>
    public class PDSDesktopViewerMultiScreenController : MonoBehaviour {
        /// <summary>
        /// Holds one entry per spawned item, in spawn order. Layout indexes into it by position,
        /// and Monitors exposes the same list.
        /// </summary>
        private List<MonitorClass> monitors = new List<MonitorClass>();

        [Tooltip("Create monitors using this prefab.")]
        public GameObject monitorDisplayPrefab;

        /// <summary>
        /// Given to each monitor controller as its parentRoot.
        /// </summary>
        public GameObject parentTransform;

        public List<MonitorClass> Monitors {
            get {
                return monitors;
            }
        }

        /// <summary>
        /// Bundles a spawned item's object, the manager's render texture for that monitor, its
        /// RectTransform and its controller.
        /// </summary>
        public class MonitorClass {
            public GameObject monitor;
            public RenderTexture renderTex;
            public RectTransform rectTransform;
            public PDSContentWindowMonitorController monitorController;

            public MonitorClass(GameObject monitor, RenderTexture renderTex, RectTransform rectTransform,
                PDSContentWindowMonitorController monitorController) {
                this.monitor = monitor;
                this.renderTex = renderTex;
                this.rectTransform = rectTransform;
                this.monitorController = monitorController;
            }
        }

        /// <summary>
        /// Passes a background hover on to every monitor that currently exists.
        /// </summary>
        public void OnBackGroundImageFirstHovered() {
            for (int i = 0; i < monitors.Count; ++i) {
                monitors[i].monitorController.OnBackgroundHovered();
            }
        }

        public void CreateMultiScreen() {
            // The event is raised to create the manager. The second check then stops if there is
            // still no instance after it.
            if (null == PDSVirtualDesktopManager.instance) {
                Debug.LogError("[PDSDesktopViewerMultiScreenController][CreateMultiScreen] Manager instance is null, try to create it");
                CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.VirtualDesktop.InstantiatePdsVirtualDesktopManagerEvent>(
                    new VRMeeting.Events.VirtualDesktop.InstantiatePdsVirtualDesktopManagerEvent());
            }

            if (null == PDSVirtualDesktopManager.instance) {
                Debug.LogError("[PDSDesktopViewerMultiScreenController][CreateMultiScreen] Unexpected case, manager instance is null.");
                return;
            }

            // With zero monitors, items are added one at a time by OnDesktopCaptured, and that
            // path applies no layout positions. Otherwise all monitors are built and placed at
            // once.
            if (PDSVirtualDesktopManager.instance.GetMonitorsCount() == 0) {
                PDSVirtualDesktopManager.instance.ListenDesktopCapturedEvent(OnDesktopCaptured);
            } else {
                CreateMultiScreenObject();
            }
        }

        /// <summary>
        /// Returns null if there is no manager or the prefab has no monitor controller.
        /// </summary>
        protected virtual MonitorClass SpawnMonitorItem(int monitorIndex) {
            if (PDSVirtualDesktopManager.instance == null) {
                Debug.LogError("[PDSDesktopViewerMultiScreenController][SpawnMonitorItem] Unexpected case, manager is null.");
                return null;
            }

            var monitor = Instantiate(monitorDisplayPrefab, transform);
            var rectTransform = monitor.GetComponent<RectTransform>();
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, rectTransform.localPosition.z);
            rectTransform.localRotation = Quaternion.identity;

            if (null == PDSVirtualDesktopManager.instance) {
                Debug.LogError("[PDSDesktopViewerMultiScreenController][SpawnMonitorItem] PDSVirtualDesktopManager.instance is null");
                return null;
            }

            var controller = monitor.GetComponent<PDSContentWindowMonitorController>();
            if (null == controller) {
                Debug.LogError("[PDSDesktopViewerMultiScreenController][SpawnMonitorItem] monitorController is null");
                return null;
            }

            // set monitor ui content
            controller.SetRawTexture(PDSVirtualDesktopManager.instance.GetMonitorRenderTexture(monitorIndex));
            // The float cast forces real division, so 1920 and 1080 give about 1.78; integer
            // division would give 1.
            controller.SetAspectRatio(
                PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorIndex) /
                (float)PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorIndex));
            controller.parentRoot = parentTransform;
            controller.SetMonitorId(monitorIndex);

            controller.Init();

            return new MonitorClass(monitor, PDSVirtualDesktopManager.instance.GetMonitorRenderTexture(monitorIndex), rectTransform, controller);
        }

        protected virtual void OnDesktopCaptured(int desktopIndex) {
            // Once four monitors exist, further captures are ignored.
            if (monitors.Count >= 4) {
                return;
            }

            var monitor = SpawnMonitorItem(desktopIndex);
            if (null != monitor) {
                monitors.Add(monitor);
            } else {
                // A null from SpawnMonitorItem is logged and not added to the list.
                Debug.LogError(string.Format("[PDSDesktopViewerMultiScreenController][OnDesktopCaptured] index:{0}, Create monitor fail.", desktopIndex));
            }
        }

        protected virtual void CreateMultiScreenObject() {
            if (null == PDSVirtualDesktopManager.instance) {
                Debug.LogError("[PDSDesktopViewerMultiScreenController][CreateMultiScreenObject] Unexpected case, manager is null.");
                return;
            }

            var monitorsCount = PDSVirtualDesktopManager.instance.GetMonitorsCount();
            for (int i = 0; i < monitorsCount; ++i) {
                // Caps creation at four items even when the manager reports more.
                if (i >= 4) {
                    break;
                }
                monitors.Add(SpawnMonitorItem(i));
            }

            // The switch uses the manager's count, so a count above four falls to default and
            // items keep their spawned positions. One item is centred. Two sit at x = -140 and
            // 140. Three form a row with index 0 in the centre, index 1 at x = 280 and index 2 at
            // x = -280. Four form a 2×2 grid at x = ±140, y = ±105. The z value is kept in every
            // case.
            switch (PDSVirtualDesktopManager.instance.GetMonitorsCount()) {
                case 1:
                    monitors[0].rectTransform.localPosition = new Vector3(0.0f, 0.0f, monitors[0].rectTransform.localPosition.z);
                    break;
                case 2:
                    monitors[0].rectTransform.localPosition = new Vector3(-140.0f, 0.0f, monitors[0].rectTransform.localPosition.z);
                    monitors[1].rectTransform.localPosition = new Vector3(140.0f, 0.0f, monitors[1].rectTransform.localPosition.z);
                    break;
                case 3:
                    monitors[0].rectTransform.localPosition = new Vector3(0.0f, 0.0f, monitors[0].rectTransform.localPosition.z);
                    monitors[1].rectTransform.localPosition = new Vector3(280.0f, 0.0f, monitors[1].rectTransform.localPosition.z);
                    monitors[2].rectTransform.localPosition = new Vector3(-280.0f, 0.0f, monitors[2].rectTransform.localPosition.z);
                    break;
                case 4:
                    monitors[0].rectTransform.localPosition = new Vector3(-140.0f, 105.0f, monitors[0].rectTransform.localPosition.z);
                    monitors[1].rectTransform.localPosition = new Vector3(140.0f, 105.0f, monitors[1].rectTransform.localPosition.z);
                    monitors[2].rectTransform.localPosition = new Vector3(-140.0f, -105.0f, monitors[2].rectTransform.localPosition.z);
                    monitors[3].rectTransform.localPosition = new Vector3(140.0f, -105.0f, monitors[3].rectTransform.localPosition.z);
                    break;
                default:
                    break;
            }
        }

        public virtual void DestroyMultiScreen() {
            for (int i = 0; i < monitors.Count; ++i) {
                Destroy(monitors[i].monitor);
            }

            if (null != PDSVirtualDesktopManager.instance) {
                // Unsubscribing stops later captures from spawning items into the cleared list.
                PDSVirtualDesktopManager.instance.RemoveDesktopCapturedEvent(OnDesktopCaptured);
            }

            monitors.Clear();
        }
    }

    /// <summary>
    /// A viewer-mode version whose items use the viewer-mode controller, carry a numbered localised
    /// title and forward open and close to the callbacks below.
    /// </summary>
    public class PDSDesktopViewerMultiScreenViewerModeController : PDSDesktopViewerMultiScreenController {
        [SerializeField]
        private ToggleGroup theToggleGroup;
        /// <summary>
        /// Called after each capture, bulk creation or destroy. The open and close callbacks are
        /// copied into each item when it spawns, so they must be assigned before items are created.
        /// </summary>
        public Action monitorsChangeCallback;
        public Action<int> monitorOpenCallback;
        public Action<int> monitorCloseCallback;

        protected override MonitorClass SpawnMonitorItem(int monitorIndex) {
            if (PDSVirtualDesktopManager.instance == null) {
                Debug.LogError("[PDSDesktopViewerMultiScreenViewerModeController][SpawnMonitorItem] Unexpected case, manager is null.");
                return null;
            }

            var monitor = Instantiate(monitorDisplayPrefab, transform);
            var rectTransform = monitor.GetComponent<RectTransform>();
            rectTransform.localScale = Vector3.one;
            rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, rectTransform.localPosition.z);
            rectTransform.localRotation = Quaternion.identity;

            var controller = monitor.GetComponent<PDSContentWindowMonitorControllerForViewerMode>();
            // set monitor ui content
            controller.SetRawTexture(PDSVirtualDesktopManager.instance.GetMonitorRenderTexture(monitorIndex));

            controller.SetAspectRatio(
                PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorIndex) /
                (float)PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorIndex));

            controller.parentRoot = parentTransform;
            controller.openCallback = monitorOpenCallback;
            controller.closeCallback = monitorCloseCallback;
            controller.SetMonitorId(monitorIndex);
            // The localised title gets a 1-based number, so monitor index 0 is shown as 1.
            string nameText = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_DesktopScreen_Title"),
                monitorIndex + 1);
            controller.SetItemNameText(nameText);
            controller.Init();

            return new MonitorClass(monitor, PDSVirtualDesktopManager.instance.GetMonitorRenderTexture(monitorIndex), rectTransform, controller);
        }

        protected override void OnDesktopCaptured(int desktopIndex) {
            // The base runs first, so the callback sees the updated list. The callback still fires
            // when the base ignored the capture because of the four-monitor cap.
            base.OnDesktopCaptured(desktopIndex);
            monitorsChangeCallback?.Invoke();
        }

        protected override void CreateMultiScreenObject() {
            base.CreateMultiScreenObject();
            // Invoked after layout, so listeners see the final set of items.
            monitorsChangeCallback?.Invoke();
        }

        public override void DestroyMultiScreen() {
            base.DestroyMultiScreen();
            monitorsChangeCallback?.Invoke();
        }
    }
}
