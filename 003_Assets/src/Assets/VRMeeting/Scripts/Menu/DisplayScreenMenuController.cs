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
            displayScreenMenuView = view as DisplayScreenMenuView;
        }

        private Texture2D GetDisplayTexture2D()
        {
            return null != displayScreenMenuView ? displayScreenMenuView.DisplayTexture as Texture2D : null;
        }

        public virtual Color GetScreenPixelColor(int x, int y)
        {
            Texture2D texture = GetDisplayTexture2D();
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
