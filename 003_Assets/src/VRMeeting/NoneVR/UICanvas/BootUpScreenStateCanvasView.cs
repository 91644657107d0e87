/*
 * Exposes two calls for the boot screen, toggling the UIRoot object and swapping the texture shown
 * by the raw image; both need their public fields assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class BootUpScreenStateCanvasView : MenuView
    {
        public GameObject UIRoot;
        public RawImage rawImage;

        public void SetUIRootActive(bool active)
        {
            UIRoot.SetActive(active);
        }

        public void SetUIImage(Texture2D tex)
        {
            rawImage.texture = tex;
        }
    }
}
