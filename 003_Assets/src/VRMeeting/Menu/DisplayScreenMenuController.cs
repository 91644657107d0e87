using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base controller of the menus that show their content on the big display screen: gives the pixels and the size of
    /// the shown texture (e.g. for the laser pen cursor color).
    /// </summary>
    public class DisplayScreenMenuController : SubMenuController
    {
        private DisplayScreenMenuView displayScreenMenuView;

        protected override void SetMenuView(MenuView view)
        {
            // Any other view type leaves this null, so the screen calls do nothing and GetTexture
            // returns null.
            displayScreenMenuView = view as DisplayScreenMenuView;
        }

        private Texture2D imageTexture;

        private Texture2D GetDisplayTexture2D()
        {
            // Only a Texture2D gives pixels; any other texture type gives black pixels and a size
            // of 0.
            return GetTexture() as Texture2D;
        }

        /// <summary> The texture shown on the screen now (null when none). </summary>
        public virtual Texture GetTexture()
        {
            return null != displayScreenMenuView ? displayScreenMenuView.DisplayTexture : null;
        }

        /// <summary> True when the shown texture is a playing stream (RTSP/HLS video), false for a still image. </summary>
        public virtual bool GetRTSPMode()
        {
            return false;
        }

        /// <summary> Shapes the display screen like the big screen it is shown on. </summary>
        public void SetScreenMesh(Mesh mesh)
        {
            if (null != displayScreenMenuView)
            {
                displayScreenMenuView.SetScreenMesh(mesh);
            }
        }

        /// <summary> Shows a downloaded image file (png/jpg bytes) on the screen. </summary>
        protected void ShowImageData(byte[] data)
        {
            if (null == imageTexture)
            {
                // The 2x2 size is a placeholder because LoadImage resizes the texture to the
                // image. One texture is reused for every image and destroyed in OnDestroy.
                imageTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            }
            // Passing false keeps the pixels readable, which GetScreenPixelColor needs.
            imageTexture.LoadImage(data, false);
            if (null != displayScreenMenuView)
            {
                displayScreenMenuView.SetTexture(imageTexture);
            }
        }

        /// <summary> The big screen's movie texture; made with the given protocol when asked and there is none. </summary>
        protected static JalveVik.MovieTexture GetBigScreenMovieTexture(bool create, JalveVik.IMediaPlayer.StreamProtocol protocol)
        {
            JalveVik.MovieTextureManager manager = CommonComponent.ManagerComponent<JalveVik.MovieTextureManager>.Instance;
            // Without the manager this returns null even when create is true.
            if (null == manager)
            {
                return null;
            }
            JalveVik.MovieTexture movieTexture = manager.Get(JalveVik.MovieTextureDefRestricted.BigScreen);
            // An existing texture is returned whatever protocol it was made with.
            if (null == movieTexture && create)
            {
                movieTexture = manager.Create(JalveVik.MovieTextureDefRestricted.BigScreen, protocol, true);
            }
            return movieTexture;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (null != imageTexture)
            {
                Destroy(imageTexture);
                imageTexture = null;
            }
        }

        public virtual Color GetScreenPixelColor(int x, int y)
        {
            Texture2D texture = GetDisplayTexture2D();
            // Coordinates out of range give black instead of a wrapped or clamped pixel.
            if (null == texture || x < 0 || y < 0 || x >= texture.width || y >= texture.height)
            {
                return Color.black;
            }
            return texture.GetPixel(x, y);
        }

        public virtual int GetScreenTextureWidth()
        {
            Texture2D texture = GetDisplayTexture2D();
            return null != texture ? texture.width : 0;
        }

        public virtual int GetScreenTextureHeight()
        {
            Texture2D texture = GetDisplayTexture2D();
            return null != texture ? texture.height : 0;
        }
    }
}
