// Stand-in for mcDesktopCapture (macOS desktop capture plugin): no displays exist in process, so the list stays empty and nothing is captured.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace mcDesktopCapture
{
    public struct DisplayProperty
    {
        public int id;
        public int width;
        public int height;
    }

    public static class DesktopCapture
    {
        private static DisplayProperty[] displayList = Array.Empty<DisplayProperty>();

        public static DisplayProperty[] DisplayList => displayList;

        // 0 while nothing is being captured.
        public static int NowDisplayId { get; private set; }

        public static void StartCapture(int displayId)
        {
            foreach (var d in displayList)
            {
                if (d.id == displayId) { NowDisplayId = displayId; return; }
            }
            NowDisplayId = 0;
        }

        public static void StopCapture() => NowDisplayId = 0;

        // No frames without a display.
        public static Texture2D GetTexture2D() => null;

        public static Task<Texture2D> GetTexture2DAsync() => Task.FromResult<Texture2D>(null);

        public static RenderTexture CreateRawTexture(int width, int height) => new RenderTexture(width, height, 0);
    }
}
