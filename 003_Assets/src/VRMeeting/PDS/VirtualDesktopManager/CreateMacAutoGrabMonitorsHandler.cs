/*
 * Periodically checks the displays reported by mcDesktopCapture. When the list changes, it builds
 * one GrabMonitorClass per display and publishes the list through OnGrabMonitorsUpdateEvent.
 * Handle starts the schedule: one check after warmupSeconds, then one every intervalSeconds, with
 * both subscriptions tied to this component's lifetime. The cached display list is what each check
 * compares against.
 */
using static PDSVirtualDesktopManager;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using SyncImage;

namespace VRMeeting.PDS.VirtualDesktopManager {
    public class CreateMacAutoGrabMonitorsHandler : MonoBehaviour
    {
        public UnityEvent<List<GrabMonitorClass>> OnGrabMonitorsUpdateEvent = new UnityEvent<List<GrabMonitorClass>>();
        private List<mcDesktopCapture.DisplayProperty> displayDataList = new List<mcDesktopCapture.DisplayProperty>();
        public float warmupSeconds = 0f;//fist detect
        public float intervalSeconds = 3f; // 偵測間隔
        AgoraEngineService service = new AgoraEngineService();
        public List<RenderTexture> rt = new List<RenderTexture>();

        public void Handle()
        {
            // 等待 warmup
            Observable.Timer(TimeSpan.FromSeconds(warmupSeconds))
                .Subscribe(_ =>
                {
                    // 第一次直接執行
                    CreateGrabMonitors();

                    // 接下來週期觸發
                    Observable.Interval(TimeSpan.FromSeconds(intervalSeconds))
                        .Subscribe(__ =>
                        {
                            CreateGrabMonitors();
                        })
                        .AddTo(this);
                })
                .AddTo(this);
        }

        private async void CreateGrabMonitors()
        {
            mcDesktopCapture.DisplayProperty[] displays = mcDesktopCapture.DesktopCapture.DisplayList;

            if (displays == null || displays.Length == 0)
            {
                Debug.Log("[CreateMacAutoGrabMonitorsHandler] displays NULL, return");
                return;
            }


            // Check the display data for changes - Stop & Check for new display
            if (displayDataList.Count != displays.Length)
            {
                Debug.Log("[CreateMacAutoGrabMonitorsHandler] displays NEW_DISPLAY_DETECTED");
            }
            else
            {
                // With equal counts, ids are compared position by position. A mismatch breaks out
                // to rebuild; reaching the last index with all ids equal returns early, and
                // nothing is published.
                for (int i = 0; i < displayDataList.Count; i++)
                {
                    if (displayDataList[i].id != displays[i].id)
                    {
                        Debug.Log($"[CreateMacAutoGrabMonitorsHandler] displays NEW_DISPLAY_DETECTED {i}");
                        break;
                    }

                    if (i == displayDataList.Count - 1)
                        return;
                }
            }

            // The cache is cleared before capturing, so if the rebuild leaves it empty, the next
            // tick sees a count mismatch and tries again.
            displayDataList.Clear();

            List<GrabMonitorClass> grabMonitors = new List<GrabMonitorClass>();
            bool anyTextureMissing = false;

            for (int i = 0; i < displays.Length; i++)
            {
                // Capture is restarted on each display in turn and one frame is awaited. A null
                // frame marks the run incomplete, and that display gets no monitor.
                mcDesktopCapture.DesktopCapture.StopCapture();

                mcDesktopCapture.DesktopCapture.StartCapture(displays[i].id);

                Debug.Log("[CreateMacAutoGrabMonitorsHandler] start GetTexture2DAsync");
                Texture2D t2d = await mcDesktopCapture.DesktopCapture.GetTexture2DAsync();
                Debug.Log("[CreateMacAutoGrabMonitorsHandler] End GetTexture2DAsync");

                if (t2d == null)
                {
                    Debug.Log($"[CreateMacAutoGrabMonitorsHandler] forloop display{i} t2d NULL, continue");
                    anyTextureMissing = true;
                    continue;
                }
                
                Debug.Log($"[CreateMacAutoGrabMonitorsHandler] forloop display{i} t2d width: {t2d.width} height: {t2d.height}");

                //Test service encode size setting
                int width = 720;
                int height = 720;
                // The render texture is sized from the service's encode size, not from the
                // captured frame's width and height.
                width = service.GetEncodeSize().x;
                height = service.GetEncodeSize().y;

                RenderTexture rT = mcDesktopCapture.DesktopCapture.CreateRawTexture(width, height);

                GrabMonitorClass grabMonitorClass = new GrabMonitorClass(rT, 0, false, null, false, null);
                grabMonitors.Add(grabMonitorClass);
            }

            // 儲存資料進入資料包之中
            if (!anyTextureMissing)
            foreach (var display in displays)
            {
                // Displays are cached only when every frame arrived. With two displays and a null
                // frame from the second, the cache stays empty, one monitor is published, and the
                // next tick rebuilds both.
                displayDataList.Add(display);
            }

            OnGrabMonitorsUpdateEvent?.Invoke(grabMonitors);
        }
    }
}
