/*
 * PPT page-jump variant, which follows the same flow as the PDF one. On click it captures the PPT
 * window's current and total page and opens the keyboard with the current page. ENTER just closes
 * the keyboard. OUTPUT validates the keyboard text against 1..totalPageNum, updates the status bar
 * and calls ShowSpecificPage. No multiplayer message is sent after the page change, and the
 * keyboard is closed afterwards either way.
 */
using UnityEngine;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Multiplayer;
namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// For handling keyboard input
    /// </summary>
    public class PDSStatusBarInputPageForPptController : PDSStatusBarInputPageController
    {
        /// <summary>
        /// Cached by the last OnInputBtnClick; it stays null when parentWindow is not a PPT menu
        /// controller.
        /// </summary>
        private PDSContentWindowPptMenuController pptWindowController = null;

        #region Virtual Methods

        public override void OnInputBtnClick()
        {
            Debug.Log("[PDSStatusBarInputPageForPptController][OnInputBtnClick]");
            base.OnInputBtnClick();

            //打開keyboard
            pptWindowController = parentWindow as PDSContentWindowPptMenuController;
            // When the cast fails, no keyboard opens and the page counts keep their previous
            // values.
            if (null != pptWindowController)
            {
                originalPageNum = pptWindowController.CurrentPage;
                totalPageNum = pptWindowController.TotalPage;
                Debug.Log("[PDSStatusBarInputPageForPptController][OnInputBtnClick] originalPageNum: " + originalPageNum + ", totalPageNum : " + totalPageNum);

                ShowKeyboard(pptWindowController.CurrentPage.ToString());
            }
        }
        
        
        
        protected override void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            Debug.Log("[PDSStatusBarInputPageForPptController][OnEnterKeyPressed] enterString : " + enterString + " keyType : " + keyType);
            base.OnEnterKeyPressed(keyType, enterString);

            // ENTER closes the keyboard without changing the page.
            if (MultiLanguageKeyboardBaseController.KeyType.ENTER == keyType)
            {
                MultiLanguageKeyboardManager.Instance.CloseKeyboard(parentWindow.gameObject.GetInstanceID());
                return;
            }

            // 黏貼或跳頁 換頁
            if (MultiLanguageKeyboardBaseController.KeyType.OUTPUT == keyType)
            {
                Debug.Log("[PDSStatusBarInputPageForPptController][OnEnterKeyPressed]"); 
                var tempCurKbText = MultiLanguageKeyboardManager.Instance.GetText();
                Debug.Log($"[PDSStatusBarInputPageForPptController][OnEnterKeyPressed] tempCurKbText : " + tempCurKbText);
                int tempInt = originalPageNum;
                bool isValueValid = false;
                // tempInt becomes 0 if parsing fails, so validity rests on isValueValid alone.
                // Example with 8 slides: "3" is valid, while "9" or "x" only logs an error.
                if (int.TryParse( tempCurKbText, out tempInt))
                {
                    if (tempInt > 0 && tempInt <= totalPageNum)
                    { 
                        isValueValid = true;
                    }
                }
                
                if (isValueValid)
                {
                    if (null != pptWindowController)
                    {
                        // Updates the status text and then jumps to the page, with no completion
                        // callback.
                        pptWindowController.StatusBar.StatusBarView.SetPageText(tempInt, totalPageNum);
                        pptWindowController.ShowSpecificPage(tempInt);
                    } 
                }
                else
                {
                    Debug.LogError($"[PDSStatusBarInputPageForPdfController][OnEnterKeyPressed] invalid input");
                }
                
                // Closes the keyboard after any OUTPUT press, valid or not.
                MultiLanguageKeyboardManager.Instance.CloseKeyboard(parentWindow.gameObject.GetInstanceID());
            }
        }
        

        #endregion
    }
}
