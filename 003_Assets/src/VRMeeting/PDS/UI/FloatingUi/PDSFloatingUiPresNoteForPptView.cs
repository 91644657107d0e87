/*
 * View for the PPT presentation-note window. On top of the base view's title, display, blocker and
 * localized hints, it shows the current slide's comments with an adjustable font size, switches
 * between comment and no-comment layouts, and sets the state of the page buttons. Its render
 * texture is built once, scaled to cover the source size at the base window's 850:500 aspect, and
 * released in OnDestroy. The comment layout and the visibility of the show/hide buttons are
 * switched by separate methods.
 */
using CommonComponent;
using SmartLocalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.PDS;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.FloatingUi
{
    public class PDSFloatingUiPresNoteForPptView : PDSFloatingUiPresentationNoteView
    {
        [SerializeField]
        private GameObject commentModeBackground;

        [SerializeField]
        private GameObject noCommentModeBackground;

        [SerializeField]
        private GameObject commentsUiRoot;

        [SerializeField]
        private GameObject showCommentsBtnGo;
        
        [SerializeField]
        private GameObject hideCommentsBtnGo;

        [SerializeField]
        private TextMeshProUGUI commentsText;

        [SerializeField]
        private InteractButton prevBtn;

        [SerializeField]
        private InteractButton nextBtn;

        /// <summary>
        /// Created on the first CreateRenderTexture call only; later calls return it whatever size
        /// they pass.
        /// </summary>
        private RenderTexture selfRenderTexture;
        //設定解析度與小視窗比例相同的基礎值
        private const float windowWidth = 850f;
        private const float windowHeight = 500f;
        private const float mipmapBias = 0.0f;
        private const int anisotropicLevel = 16;

        public RenderTexture CreateRenderTexture(int inOrigTextureWidth, int inOrigTextureHeight)
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Enter] inOrigTextureWidth : " + inOrigTextureWidth + ", inOrigTextureHeight : " + inOrigTextureHeight);
            if (null == selfRenderTexture)
            {

                // Scale per axis against the 850x500 base. An int divided by a float gives a float
                // ratio.
                float tempXPulbicScale = inOrigTextureWidth / windowWidth;
                float tempYPulbicScale = inOrigTextureHeight / windowHeight;


                // Uses the larger ratio, but at least 1. For example, 1920x1080 gives 2.26 over
                // 2.16, so about 1920x1129. A 640x360 source gives 0.75 and 0.72, clamped to 1, so
                // 850x500.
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
                // Release frees the GPU memory; Destroy then removes the texture object.
                selfRenderTexture.Release();
                Destroy(selfRenderTexture);
                selfRenderTexture = null;
            }
        }

        public void SetCommentsText(string inStr)
        {
            // Strips carriage returns so CRLF line endings become single line breaks; for example
            // "a\r\nb" becomes "a\nb".
            commentsText.text = inStr.Replace("\r", "");
        }

        /// <summary>
        /// 根據是否有需要顯示評論區UI切換按鈕的樣子
        /// </summary>
        public void ShowCommentsUi(bool inShow)
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Enter] inShow : " + inShow);
            // Exactly one of the two backgrounds is active at a time, and the comments root is
            // shown or hidden together with the comment-mode background.
            if (inShow)
            {
                commentModeBackground.SetActive(true);
                noCommentModeBackground.SetActive(false);
                commentsUiRoot.SetActive(true);
            }
            else
            {
                commentModeBackground.SetActive(false);
                noCommentModeBackground.SetActive(true);
                commentsUiRoot.SetActive(false);
            }
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Leave]");
        }

        public void OnShowCommentsBtnClick()
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Enter]");
            // Swaps which of the two buttons is visible. It does nothing unless both are assigned,
            // so one button is never hidden without the other appearing.
            if (null != showCommentsBtnGo && null != hideCommentsBtnGo)
            {
                showCommentsBtnGo.SetActive(false);
                hideCommentsBtnGo.SetActive(true);
            }
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Leave]");
        }

        public void OnHideCommentsBtnClick()
        {
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Enter]");
            if (null != showCommentsBtnGo && null != hideCommentsBtnGo)
            {
                showCommentsBtnGo.SetActive(true);
                hideCommentsBtnGo.SetActive(false);
            }
            Debug.Log("[" + this.GetType().Name + "][" + MethodBase.GetCurrentMethod().Name + "][Leave]");
        }

        public void OnCommentZoomInBtnClick()
        {
            // Steps up one point per click, capped at 100; for example 99.5 becomes 100.5 and is
            // then clamped to 100.
            commentsText.fontSize = commentsText.fontSize + 1;
            if (commentsText.fontSize >= 100f)
            {
                commentsText.fontSize = 100;
            }
        }

        public void OnCommentZoomOutBtnClick()
        {
            // Steps down one point, with a floor of 1 so the size never reaches zero or goes
            // negative.
            commentsText.fontSize = commentsText.fontSize - 1;
            if (commentsText.fontSize <= 1)
            {
                commentsText.fontSize = 1;
            }
        }


        public override void SetupPrevNextBtnByPageIndex(int inCurPage, int inTotalPage)
        {
            // Both buttons are enabled, then disabled at each edge. Page 1 of 5 disables only
            // prev, 5 of 5 disables only next, and 1 of 1 disables both.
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
