/*
 * Shows a multi-page legal text by swapping textures on a board renderer's material. The page up
 * and page down buttons are shown only when a neighbouring page exists. The close button moves to
 * one of two local positions depending on whether there is one page or several. SetPages replaces
 * the page set, and PageUp and PageDown step through it; all of them draw through SetPageToCurIdx.
 */
using UnityEngine;
using TMPro;
using CommonComponent;

namespace VRMeeting.Menu
{
    public class ThirdPartyLegalInfoMenuView : MenuView
    {
		[SerializeField]
		private string closeBtnTextLocalizationKey = "STRING_MessageMenu_Btn_Close";

        [SerializeField]
        TMP_Text title = null;
        
        [SerializeField]
        Renderer boardRenderer = null;
        [SerializeField]
        Texture[] pages = null;
        /// <summary>
        /// Set once in Awake from the renderer's material. If it stays null, page changes still
        /// update the buttons but never change the board texture.
        /// </summary>
        Material pageMaterial = null;
        /// <summary>
        /// Kept across SetPages calls and only clamped down, never reset. Example: on index 3 with
        /// a new set of 2 pages, the index becomes 1, the last page.
        /// </summary>
        int curPageIdx = 0;

        [SerializeField]
        GameObject pageUpBtn = null;
        [SerializeField]
        GameObject pageDownBtn = null;

        [SerializeField]
        GameObject closeBtn = null;

        [SerializeField]
        Vector3 closeBtnMultiplePageLocalPos = new Vector3(0.514f, 0.29f, 0f);
        [SerializeField]
        Vector3 closeBtnOnePageLocalPos = new Vector3(-0.33f, 0.29f, 0f);

        [SerializeField]
        TMP_Text closeBtnText = null;

        private void Awake()
        {
            if (boardRenderer == null || boardRenderer.material == null)
            {
                Debug.LogError("boardRenderer for pageMaterial is null");
                return;
            }
            pageMaterial = boardRenderer.material;
        }

        public void ChangeLanguage()
        {
            closeBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(closeBtnTextLocalizationKey);
        }

        public void SetTitleText(string text)
        {
            title.text = text;
        }

        /// <summary>
        /// A null or empty array is rejected and the previous pages stay shown. A single texture
        /// selects the one-page close button position.
        /// </summary>
        public void SetPages(Texture[] textures)
        {
            if (textures == null || textures.Length == 0)
            {
                Debug.LogError("[ThirdPartyLegalInfoMenuView] the input texture array is empty");
                return;
            }
            pages = textures;
            bool usePageArea = textures.Length > 1;

            if (closeBtn != null)
            {
                closeBtn.transform.localPosition = usePageArea ? closeBtnMultiplePageLocalPos : closeBtnOnePageLocalPos;
            }

            curPageIdx = curPageIdx <= textures.Length-1 ? curPageIdx : textures.Length-1;
            SetPageToCurIdx();
        }

        /// <summary>
        /// Stops at the first page, so the index never drops below 0.
        /// </summary>
        public void PageUp()
        { 
            if( curPageIdx == 0){  return; } // top already
            curPageIdx--;
            SetPageToCurIdx();
        }

        /// <summary>
        /// Stops at the last page. This relies on pages being assigned, either in the inspector or
        /// through SetPages.
        /// </summary>
        public void PageDown()
        {
            if(curPageIdx == pages.Length -1){ return; } // last page already
            curPageIdx++;
            SetPageToCurIdx();
        }

        /// <summary>
        /// Writes the current page into the material's _MainTex. With one page, the index is both
        /// first and last, so both page buttons are hidden.
        /// </summary>
        public void SetPageToCurIdx()
        {
            if (pageMaterial != null)
            {
                pageMaterial.SetTexture("_MainTex", pages[curPageIdx]);
            }
            if (pageUpBtn != null)
            {
                pageUpBtn.SetActive(curPageIdx != 0);
            }
            if (pageDownBtn != null)
            {
                pageDownBtn.SetActive(curPageIdx != (pages.Length - 1));
            }
        }
    }
}
