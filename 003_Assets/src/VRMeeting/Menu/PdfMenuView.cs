/*
 * Shows PDF page images on the display screen. Each byte array is decoded into one reused RGBA32
 * texture, which is passed to the base SetTexture. The texture is created lazily on the first call
 * and destroyed in OnDestroy, after the base cleanup runs.
 */
using CommonComponent;
using UnityEngine;

/// <summary>
///     播放pdf檔文件所需要的View元件
/// </summary>
namespace VRMeeting.Menu
{
    /// <summary>
    ///     播放pdf檔的介面view.
    /// </summary>
    public class PdfMenuView : DisplayScreenMenuView
    {
        private Texture2D tempTex2d;

        /// <summary>
        /// 設定螢幕上所要顯示的texture
        /// </summary>
        /// <param name="inData"> pdf image源 </param>        
        public void SetDisplayTexture(byte[] inData)
        {
            Debug.Log("[PdfMenuView::SetDisplayTexture]");
            if (tempTex2d == null)
            {
                // The 2×2 size is only a starting size. Texture2D.LoadImage resizes the texture to
                // the decoded image's dimensions.
                tempTex2d = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tempTex2d.name = "PDFDownloadTex";
            }
            // With markNonReadable set to false, the pixel data stays readable on the CPU after
            // the upload.
            tempTex2d.LoadImage(inData, false);            
            SetTexture(tempTex2d);
        }

        /// <summary>
        /// 停止播放pdf
        /// </summary>
        public void StopPdf()
        {
            Debug.Log("[PdfMenuView::StopPdf]");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Debug.Log("PdfMenuView::OnDestroy");            
            // The texture is created with new, so it is not freed with the scene. It is destroyed
            // here, and the field is cleared.
            if(tempTex2d)
            {
                Destroy(tempTex2d);
                tempTex2d = null;
            }            
        }
    }
}
