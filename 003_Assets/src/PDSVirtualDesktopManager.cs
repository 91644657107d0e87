using System;
using System.Collections.Generic;
using UnityEngine;
using SyncImage;
using uWindowCapture;
using VRMeeting.PDS.VirtualDesktopManager;


public class PDSVirtualDesktopManager : MonoBehaviour
{
    private static PDSVirtualDesktopManager mgr;
    public static PDSVirtualDesktopManager instance
    {
        get
        {
            if (null == mgr)
            {
                mgr = FindObjectOfType(typeof(PDSVirtualDesktopManager)) as PDSVirtualDesktopManager;
 
                if (null == mgr)
                {
                    Debug.LogError("There need to be one active PDSVirtualDesktopManager script on a GameObject in your scene.");
                }
            }
 
            return mgr;
        }
    }

    public class GrabMonitorClass
    {
        public RenderTexture renderTexture;
        public int usedCount;
        public bool isOpenPrivateWindow = false;
        public GameObject rootObj = null;
        
        public bool isGrabTexture;
        public bool isPublished;

        public CustomUwcWindowTexture windowTexture;

        public GrabMonitorClass(RenderTexture renderTexture, int usedCount, bool isOpenPrivateWindow, GameObject rootObj, bool isPublished, CustomUwcWindowTexture windowTexture)
        {
            this.renderTexture = renderTexture;
            this.usedCount = usedCount;
            this.isOpenPrivateWindow = isOpenPrivateWindow;
            this.rootObj = rootObj;
            this.isPublished = isPublished;
            this.windowTexture = windowTexture;
        }
    }

    private List<GrabMonitorClass> grabMonitors = new List<PDSVirtualDesktopManager.GrabMonitorClass>();
    
    [SerializeField]
    private CustomUwcWindowTextureManager customUwcWindowTextureManager;

    [SerializeField]
    private Material blitTextureMaterial;
    
    private Action<int> OnDesktopTextureCapturedEvent;

    private float timer;

    [SerializeField] 
    private CreateMacAutoGrabMonitorsHandler createMacAutoGrabMonitorsHandler;

    private void Start()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            createMacAutoGrabMonitorsHandler = gameObject.AddComponent<CreateMacAutoGrabMonitorsHandler>();
            createMacAutoGrabMonitorsHandler.OnGrabMonitorsUpdateEvent.AddListener(OnGrabMonitorsUpdated);
            createMacAutoGrabMonitorsHandler.Handle();

            return;
        }
        
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            UwcManager.onDesktopCapturedError.AddListener(this.OnDesktopCapturedError);
            UwcManager.onDesktopAdded.AddListener(OnDesktopAdded);
            UwcManager.onDesktopRemoved.AddListener(OnDesktopRemoved);

            customUwcWindowTextureManager.onWindowTextureAdded.AddListener(OnWindowTextureAdded);
            customUwcWindowTextureManager.onWindowTextureRemoved.AddListener(OnWindowTextureRemoved);
        }
    }

    private void OnDestroy()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            createMacAutoGrabMonitorsHandler.OnGrabMonitorsUpdateEvent.RemoveListener(OnGrabMonitorsUpdated);
            
            return;
        }
        
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            UwcManager.onDesktopCapturedError.RemoveListener(this.OnDesktopCapturedError);
            UwcManager.onDesktopAdded.RemoveListener(OnDesktopAdded);
            UwcManager.onDesktopRemoved.RemoveListener(OnDesktopRemoved);
            customUwcWindowTextureManager.onWindowTextureAdded.RemoveListener(OnWindowTextureAdded);
            customUwcWindowTextureManager.onWindowTextureRemoved.RemoveListener(OnWindowTextureRemoved);
        }
    }

    private void OnDesktopCapturedError()
    {
        Debug.Log("[PDSVirtualDesktopManager][OnDesktopCapturedError]");
        var windows = UwcManager.windows;
        if (windows == null || windows.Count == 0)
        {
            Debug.Log("[PDSVirtualDesktopManager][OnDesktopCapturedError] windows == null || Count == 0, return");
            return;
        }
        customUwcWindowTextureManager.UpdateAllWindowTexturesCaptureModeBitBlt();
    }

    private void OnDesktopAdded(UwcWindow window)
    {
        if (window.parentWindow != null) return;
        if (!window.isVisible || !window.isDesktop) return;
        Debug.Log("[PDSVirtualDesktop] : Detect monitor window with id " + window.id);

        window.RequestCapture(CapturePriority.High);
        customUwcWindowTextureManager.AddWindowTexture(window);
    }

    private void OnDesktopRemoved(UwcWindow window)
    {
        customUwcWindowTextureManager.RemoveWindowTexture(window);
        window.Dispose();
    }

    private void OnWindowTextureAdded(CustomUwcWindowTexture customUwcWindowTexture)
    {
        int encodeWidth = 1280;
        int encodeHeight = 720;
        AgoraEngineService agoraEngineService = new AgoraEngineService();
        encodeWidth = agoraEngineService.GetEncodeSize().x;
        encodeHeight = agoraEngineService.GetEncodeSize().y;
        var height = Mathf.FloorToInt(Mathf.Sqrt(encodeWidth * encodeHeight / (customUwcWindowTexture.window.rawWidth / (float)customUwcWindowTexture.window.rawHeight)));
        RenderTexture renderTexture = new RenderTexture(Mathf.RoundToInt(customUwcWindowTexture.window.rawWidth / (float)customUwcWindowTexture.window.rawHeight * height), height, 0, RenderTextureFormat.ARGB32);
        renderTexture.name = "PDSVirtualDesktopManager-renderTex";
        renderTexture.autoGenerateMips = false;
        renderTexture.useMipMap = true;
        renderTexture.anisoLevel = 4;
        renderTexture.Create();
        Debug.LogFormat("[PDSVirtualDesktopManager] : Create pubished texture for monitor {0}, width - {1}, height - {2}", customUwcWindowTexture.desktopIndex, renderTexture.width, renderTexture.height);

        var grab = new GrabMonitorClass(renderTexture,
            0,
            false,
            null,
            false,
            customUwcWindowTexture);

        grabMonitors.Add(grab);
        OnDesktopTextureCapturedEvent?.Invoke(customUwcWindowTexture.desktopIndex);
    }

    private void OnWindowTextureRemoved(CustomUwcWindowTexture customUwcWindowTexture)
    {
        for (int i = 0; i < grabMonitors.Count; i++)
        {
            if (grabMonitors[i].windowTexture == customUwcWindowTexture)
            {
                if (grabMonitors[i].windowTexture != customUwcWindowTexture) continue;
                RenderTextureDestroy(ref grabMonitors[i].renderTexture);
                grabMonitors.RemoveAt(i);

                break;
            }
        }
    }

    private void OnGrabMonitorsUpdated(List<PDSVirtualDesktopManager.GrabMonitorClass> monitors)
    {
        Debug.Log("[PDSVirtualDesktopManager][OnGrabMonitorsUpdated]");

        grabMonitors.Clear();
        for (var i = 0; i < monitors.Count; i++)
        {
            grabMonitors.Add(monitors[i]);
            OnDesktopTextureCapturedEvent?.Invoke(i);
        }
    }

    private void Update()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            int displayID = mcDesktopCapture.DesktopCapture.NowDisplayId;
            if (displayID <= 0) return;
            
            Texture2D texture2D = mcDesktopCapture.DesktopCapture.GetTexture2D();
            if (texture2D == null) return;
            
            mcDesktopCapture.DisplayProperty[] displayProperties = mcDesktopCapture.DesktopCapture.DisplayList;
            if (displayProperties == null || displayProperties.Length == 0) return;
            for (int i = 0; i < displayProperties.Length; i++)
            {
                if (displayProperties[i].id != displayID) continue;
                if (grabMonitors.Count == 0) return;
                if (grabMonitors[i].renderTexture == null) return;
                Graphics.Blit(texture2D, grabMonitors[i].renderTexture, blitTextureMaterial);
            }

            return;
        }

        for (int i = 0; i < grabMonitors.Count; i++)
        {
            if (i > 4)
                break;
            if (!grabMonitors[i].windowTexture.isValid)
                continue;
            if (grabMonitors[i].usedCount <= 0)
                continue;
            Graphics.Blit(grabMonitors[i].windowTexture.getTexture, grabMonitors[i].renderTexture, blitTextureMaterial);
            grabMonitors[i].renderTexture.GenerateMips();
        }
    }

    private bool IsCursorInDesktop(int index, Point cursorPoint)
    {
        var xMin = grabMonitors[index].windowTexture.window.rawX;
        var yMin = grabMonitors[index].windowTexture.window.rawY;
        var xMax = grabMonitors[index].windowTexture.window.rawX + grabMonitors[index].windowTexture.window.rawWidth;
        var yMax = grabMonitors[index].windowTexture.window.rawY + grabMonitors[index].windowTexture.window.rawHeight;
        if (cursorPoint.x < xMin || cursorPoint.x > xMax || cursorPoint.y < yMin || cursorPoint.y > yMax)
        {
            return false;
        }

        return true;
    }

    public void ListenDesktopCapturedEvent(Action<int> callback)
    {
        OnDesktopTextureCapturedEvent += callback;
    }

    public void RemoveDesktopCapturedEvent(Action<int> callback)
    {
        OnDesktopTextureCapturedEvent -= callback;
    }
    
    public bool isMonitorAvailable(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return false;
        var window = UwcManager.FindDesktop(monitorId);
        if (window == null)
        {
            Debug.LogError(string.Format("[PDSVirtualDesktopManager][isMonitorAvailable] monitor {0} NULL, return", monitorId));
            return false;
        }
        else
        {
            return window.isValid;
        }
    }

    public RenderTexture GetMonitorRenderTexture(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return null;

        return grabMonitors[monitorId].renderTexture;
    }
    
    public RenderTexture GetSelfMonitorRenderTexture(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return null;

        return grabMonitors[monitorId].renderTexture;
    }

    public int GetMonitorWidth(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return -1;

        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return grabMonitors[monitorId].renderTexture.width;
        }
        
        return grabMonitors[monitorId].windowTexture.window.rawWidth;
    }
    
    public int GetMonitorHeight(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return -1;
        
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            return grabMonitors[monitorId].renderTexture.height;
        }
        
        return grabMonitors[monitorId].windowTexture.window.rawHeight;
    }
    
    public void DisplayMonitor(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        grabMonitors[monitorId].isGrabTexture = true;
        grabMonitors[monitorId].usedCount = grabMonitors[monitorId].usedCount + 1;
    }
    
    public void UnDisplayMonitor(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;
        if (!grabMonitors[monitorId].isGrabTexture) return;

        grabMonitors[monitorId].usedCount = grabMonitors[monitorId].usedCount - 1;

        if (grabMonitors[monitorId].usedCount == 0)
        {
            grabMonitors[monitorId].isGrabTexture = false;
        }
    }

    public int GetMonitorsCount()
    {
        if (grabMonitors.Count >= 4)
        {
            return 4;
        }
        
        return grabMonitors.Count;
    }
    
    public bool IsPrivateWindowOpened(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return false;

        return grabMonitors[monitorId].isOpenPrivateWindow;
    }

    public void SetPrivateWindow(int monitorId, bool isOpen)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        grabMonitors[monitorId].isOpenPrivateWindow = isOpen;
    }
    
    public void SetMonitorPublish(int monitorId, bool isPublished)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        grabMonitors[monitorId].isPublished = isPublished;
    }
    
    public bool GetIsPublicByMonitorId(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return false;

        return grabMonitors[monitorId].isPublished;
    }
    
    public Vector2 GetCursorPositionByMonitorId(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return Vector2.zero;

        Point cursorPoint = UwcManager.GetCursorPosition();
        if (IsCursorInDesktop(monitorId, cursorPoint))
        {
            return new Vector2(cursorPoint.x - grabMonitors[monitorId].windowTexture.window.rawX, cursorPoint.y - grabMonitors[monitorId].windowTexture.window.rawY);
        }
        return Vector2.zero;
    }
    
    public void SetCursorPositionByMonitorId(int monitorId, int x, int y)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        var absoluteX = x + grabMonitors[monitorId].windowTexture.window.rawX;
        var absoluteY = y + grabMonitors[monitorId].windowTexture.window.rawY;
        uDesktopDuplication.Utility.setCursorPos(absoluteX, absoluteY);
    }
    
    public void SetMouseLeftDownByMonitorId(int monitorId, int x, int y)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        var absoluteX = x + grabMonitors[monitorId].windowTexture.window.rawX;
        var absoluteY = y + grabMonitors[monitorId].windowTexture.window.rawY;
        uDesktopDuplication.Utility.sendMouseLeftDown(absoluteX, absoluteY);
    }
    
    public void SetMouseLeftUpByMonitorId(int monitorId, int x, int y)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        var absoluteX = x + grabMonitors[monitorId].windowTexture.window.rawX;
        var absoluteY = y + grabMonitors[monitorId].windowTexture.window.rawY;
        uDesktopDuplication.Utility.sendMouseLeftUp(absoluteX, absoluteY);
    }
    
    public void SetMouseRightDownByMonitorId(int monitorId, int x, int y)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        var absoluteX = x + grabMonitors[monitorId].windowTexture.window.rawX;
        var absoluteY = y + grabMonitors[monitorId].windowTexture.window.rawY;
        uDesktopDuplication.Utility.sendMouseRightDown(absoluteX, absoluteY);
    }
    
    public void SetMouseRightUpByMonitorId(int monitorId, int x, int y)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        var absoluteX = x + grabMonitors[monitorId].windowTexture.window.rawX;
        var absoluteY = y + grabMonitors[monitorId].windowTexture.window.rawY;
        uDesktopDuplication.Utility.sendMouseRightUp(absoluteX, absoluteY);
    }
    
    public void SetMouseWheelUpByMonitorId(int monitorId, int x, int y)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        var absoluteX = x + grabMonitors[monitorId].windowTexture.window.rawX;
        var absoluteY = y + grabMonitors[monitorId].windowTexture.window.rawY;
        uDesktopDuplication.Utility.sendMouseWheelUp(absoluteX, absoluteY);
    }
    
    public void SetMouseWheelDownByMonitorId(int monitorId, int x, int y)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        var absoluteX = x + grabMonitors[monitorId].windowTexture.window.rawX;
        var absoluteY = y + grabMonitors[monitorId].windowTexture.window.rawY;
        uDesktopDuplication.Utility.sendMouseWheelDown(absoluteX, absoluteY);
    }

    public void SetContentWindowObj(int monitorId, GameObject obj)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return;

        grabMonitors[monitorId].rootObj = obj;
    }

    public int GetMonitorInstanceIdByMonitorId(int monitorId)
    {
        if (monitorId >= grabMonitors.Count || monitorId < 0) return -1;

        if (grabMonitors[monitorId].rootObj != null)
        {
            return grabMonitors[monitorId].rootObj.GetInstanceID();
        }

        return -1;
    }
    
    public Vector2 GetMonitorTopLeftPositionByMonitorId(int monitorId)
    {
        return new Vector2(grabMonitors[monitorId].windowTexture.window.rawX, grabMonitors[monitorId].windowTexture.window.rawY);
    }
    
    public void EnableWireframeByMonitorId(int monitorId)
    {
        customUwcWindowTextureManager.EnableWireframe(monitorId);
    }
    
    public void DisableWireframeByMonitorId(int monitorId)
    {
        customUwcWindowTextureManager.DisableWireframe(monitorId);
    }
    
    internal static void RenderTextureDestroy(ref RenderTexture rt)
    {
        if (!rt) return;
        rt.Release();
        Destroy(rt);
        rt = null;
    }
}
