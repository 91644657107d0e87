/*
 * Presentation-note view for PDF content. It adds page-navigation button state and a lazily built
 * render texture sized to the source image, but never smaller than a base window of 850x500. The
 * texture is made only once, so only the size passed to the first CreateRenderTexture call counts.
 * It is released and destroyed in OnDestroy.
 */
using CommonComponent;
using SmartLocalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.FloatingUi
{
    public class PDSFloatingUiPresNoteForPdfView : PDSFloatingUiPresentationNoteView
    {
        [SerializeField]
        private InteractButton prevBtn;

        [SerializeField]
        private InteractButton nextBtn;

        private const float windowWidth = 850f;
        private const float windowHeight = 500f;
        private const float mipmapBias = 0.0f;
        private const int anisotropicLevel = 16;

        /// <summary>
        /// Built on the first CreateRenderTexture call and reused afterwards; arguments passed to
        /// later calls are ignored.
        /// </summary>
        private RenderTexture selfRenderTexture;

        public RenderTexture CreateRenderTexture(int inOrigTextureWidth, int inOrigTextureHeight)
        {
            Debug.Log("["+this.GetType().Name+"]["+MethodBase.GetCurrentMethod().Name+"][Enter] inOrigTextureWidth : " + inOrigTextureWidth + ", inOrigTextureHeight : " + inOrigTextureHeight);
            if (null == selfRenderTexture)
            {

                // Scale on each axis relative to the base window. An int divided by a float gives
                // a float ratio, not a truncated integer.
                float tempXPulbicScale = inOrigTextureWidth / windowWidth;
                float tempYPulbicScale = inOrigTextureHeight / windowHeight;


                // Taking the larger ratio keeps the 850:500 aspect while covering the source on
                // both axes. For example, 1920x1080 gives 2.26 and 2.16, so 2.26 is used and the
                // texture comes out about 1920x1129. A 400x300 source gives at most 0.6, which is
                // clamped to 1, so the texture is 850x500.
                float tempScale = tempXPulbicScale > tempYPulbicScale ? tempXPulbicScale : tempYPulbicScale;
                if (tempScale < 1f)
                {
                    tempScale = 1f;
                }

                Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "] tempScale : " + tempScale);
                selfRenderTexture = new RenderTexture((int)(windowWidth * tempScale), (int)(windowHeight * tempScale), anisotropicLevel, RenderTextureFormat.ARGB32);
                selfRenderTexture.name = this.GetType().Name + "-" + "selfRenderTexture";
                selfRenderTexture.useMipMap = false;
                selfRenderTexture.Create();
            }
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Leave]");
            return selfRenderTexture;
        }

        private void OnDestroy()
        {
            if (null != selfRenderTexture)
            {
                // Release frees the GPU memory before the texture object itself is destroyed.
                selfRenderTexture.Release();
                Destroy(selfRenderTexture);
                selfRenderTexture = null;
            }
        }

        public override void SetupPrevNextBtnByPageIndex(int inCurPage, int inTotalPage)
        {
            // Both buttons are enabled first and then disabled at each end. So page 1 of 1 ends
            // with both disabled, and page 3 of 5 leaves both enabled.
            prevBtn.SetBtnEnable(true);
            nextBtn.SetBtnEnable(true);
            if (inCurPage <= 1)      //第1頁
            {
                //按鈕前往上一頁disable
                prevBtn.SetBtnEnable(false);
            }
            if (inCurPage >= inTotalPage) //最後1頁
            {
                //按鈕前往下一頁disable
                nextBtn.SetBtnEnable(false);
            }
        }
    }
}
