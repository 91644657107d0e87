using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using uWindowCapture;

namespace VRMeeting.PDS.VirtualDesktopManager
{
    // Keeps one CustomUwcWindowTexture for each captured desktop window and tells when one is added or removed.
    public class CustomUwcWindowTextureManager : MonoBehaviour
    {
        [SerializeField] private CustomUwcWindowTexture windowTexturePrefab = null;

        public UnityEvent<CustomUwcWindowTexture> onWindowTextureAdded = new UnityEvent<CustomUwcWindowTexture>();
        public UnityEvent<CustomUwcWindowTexture> onWindowTextureRemoved = new UnityEvent<CustomUwcWindowTexture>();

        private readonly List<CustomUwcWindowTexture> windowTextures = new List<CustomUwcWindowTexture>();

        public IList<CustomUwcWindowTexture> WindowTextures => windowTextures;

        /// <summary>
        /// Returns null for a null window. For a window already tracked, it returns the existing
        /// entry and raises no added event.
        /// </summary>
        public CustomUwcWindowTexture AddWindowTexture(UwcWindow window)
        {
            if (window == null)
            {
                return null;
            }

            CustomUwcWindowTexture existing = Find(window);
            if (existing != null)
            {
                return existing;
            }

            CustomUwcWindowTexture windowTexture;
            if (windowTexturePrefab != null)
            {
                windowTexture = Instantiate(windowTexturePrefab, transform);
            }
            else
            {
                GameObject obj = new GameObject("WindowTexture_" + window.id);
                obj.transform.SetParent(transform, false);
                windowTexture = obj.AddComponent<CustomUwcWindowTexture>();
            }

            windowTexture.window = window;
            // desktopIndex is the position in windowTextures and is kept in step on removal.
            windowTexture.desktopIndex = windowTextures.Count;
            // Re-applies the mode serialized on the instance (prefab or default) to the newly
            // assigned window.
            windowTexture.SetCaptureMode(windowTexture.captureMode);
            windowTexture.SetWireframeVisible(false);
            windowTextures.Add(windowTexture);

            // Raised only after the entry is in the list, so listeners can look it up.
            onWindowTextureAdded.Invoke(windowTexture);
            return windowTexture;
        }

        public void RemoveWindowTexture(UwcWindow window)
        {
            CustomUwcWindowTexture windowTexture = Find(window);
            if (windowTexture == null)
            {
                return;
            }

            windowTextures.Remove(windowTexture);
            // Indices after the removed entry shift down. Removing index 1 from three entries
            // turns the old index 2 into 1.
            for (int i = 0; i < windowTextures.Count; i++)
            {
                windowTextures[i].desktopIndex = i;
            }

            // Raised before Destroy so listeners still get a live component.
            onWindowTextureRemoved.Invoke(windowTexture);
            Destroy(windowTexture.gameObject);
        }

        // Falls back to BitBlt capture when the desktop capture reports an error.
        public void UpdateAllWindowTexturesCaptureModeBitBlt()
        {
            foreach (CustomUwcWindowTexture windowTexture in windowTextures)
            {
                if (windowTexture != null)
                {
                    windowTexture.SetCaptureMode(CaptureMode.BitBlt);
                }
            }
        }

        public void EnableWireframe(int desktopIndex)
        {
            SetWireframe(desktopIndex, true);
        }

        public void DisableWireframe(int desktopIndex)
        {
            SetWireframe(desktopIndex, false);
        }

        private void SetWireframe(int desktopIndex, bool visible)
        {
            // Out-of-range or destroyed entries are ignored.
            if (desktopIndex < 0 || desktopIndex >= windowTextures.Count || windowTextures[desktopIndex] == null)
            {
                return;
            }
            windowTextures[desktopIndex].SetWireframeVisible(visible);
        }

        /// <summary>
        /// Matches by window reference and skips destroyed entries.
        /// </summary>
        private CustomUwcWindowTexture Find(UwcWindow window)
        {
            foreach (CustomUwcWindowTexture windowTexture in windowTextures)
            {
                if (windowTexture != null && windowTexture.window == window)
                {
                    return windowTexture;
                }
            }
            return null;
        }
    }
}
