// Stand-in for uWindowCapture (desktop and window capture): no desktops or windows exist in process, so the lists stay empty.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace uWindowCapture
{
    public enum CapturePriority { High = 0, Middle = 1, Low = 2 }
    public enum CaptureMode { None = -1, PrintWindow = 0, BitBlt = 1, WindowsGraphicsCapture = 2, Auto = 3 }

    public struct Point
    {
        public int x;
        public int y;
        public Point(int x, int y) { this.x = x; this.y = y; }
    }

    public class UwcWindowAddedEvent : UnityEvent<UwcWindow> { }
    public class UwcWindowRemovedEvent : UnityEvent<UwcWindow> { }

    public class UwcWindow
    {
        public int id { get; }
        public UwcWindow parentWindow { get; internal set; }
        public bool isDesktop { get; internal set; }
        public bool isValid { get; internal set; } = true;
        public bool isVisible { get; internal set; } = true;
        public int rawX { get; internal set; }
        public int rawY { get; internal set; }
        public int rawWidth { get; internal set; }
        public int rawHeight { get; internal set; }
        public string title { get; internal set; } = "";
        public CaptureMode captureMode = CaptureMode.Auto;
        public CapturePriority LastRequestedPriority { get; private set; } = CapturePriority.Middle;
        public Texture2D texture { get; internal set; }

        public UwcWindow(int id) { this.id = id; }

        /// <summary>
        /// Only records the priority and nothing is captured, unlike the plugin, which captures the
        /// window.
        /// </summary>
        public void RequestCapture(CapturePriority priority = CapturePriority.High)
        {
            LastRequestedPriority = priority;
        }

        public void Dispose()
        {
            isValid = false;
        }
    }

    public class UwcWindowTexture : MonoBehaviour
    {
        public UwcWindow window { get; set; }
        public int desktopIndex;
        public CaptureMode captureMode = CaptureMode.Auto;
        public CapturePriority capturePriority = CapturePriority.High;
    }

    public class UwcManager : MonoBehaviour
    {
        public static UwcWindowAddedEvent onWindowAdded { get; } = new UwcWindowAddedEvent();
        public static UwcWindowRemovedEvent onWindowRemoved { get; } = new UwcWindowRemovedEvent();
        public static UwcWindowAddedEvent onDesktopAdded { get; } = new UwcWindowAddedEvent();
        public static UwcWindowRemovedEvent onDesktopRemoved { get; } = new UwcWindowRemovedEvent();
        public static UnityEvent onDesktopCapturedError { get; } = new UnityEvent();

        private static readonly Dictionary<int, UwcWindow> windowList = new Dictionary<int, UwcWindow>();
        private static readonly List<UwcWindow> desktops = new List<UwcWindow>();

        public static Dictionary<int, UwcWindow> windows => windowList;
        public static int desktopCount => desktops.Count;

        public static UwcWindow FindDesktop(int index)
        {
            return index >= 0 && index < desktops.Count ? desktops[index] : null;
        }

        public static UwcWindow Find(int id)
        {
            return windowList.TryGetValue(id, out var w) ? w : null;
        }

        /// <summary>
        /// Reads the mouse inside the game window, with y flipped to count from the top; the plugin
        /// reads the desktop cursor.
        /// </summary>
        public static Point GetCursorPosition()
        {
            var p = Input.mousePosition;
            return new Point((int)p.x, Screen.height - (int)p.y);
        }
    }
}
