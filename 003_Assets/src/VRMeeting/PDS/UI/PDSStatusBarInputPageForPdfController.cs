/*
 * PDF page-jump variant of the status-bar input. On click it casts parentWindow to the PDF menu
 * controller, captures its current and total page, and opens the keyboard showing the current
 * page. The ENTER key only closes the keyboard. The OUTPUT key re-reads the keyboard text, checks
 * that it is within 1..totalPageNum, updates the status bar, and shows that page. For published
 * windows, once the page is shown it broadcasts the new page and the inner image move/zoom state.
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
    public class PDSStatusBarInputPageForPdfController : PDSStatusBarInputPageController
    {
        
        /// <summary>
        /// Cached by the last OnInputBtnClick; it stays null when parentWindow is not a PDF menu
        /// controller.
        /// </summary>
        private PDSContentWindowPdfMenuController pdfWindowController = null;
        #region Virtual Methods

        public override void OnInputBtnClick()
        {
            Debug.Log("[PDSStatusBarInputPageForPdfController][OnInputBtnClick]");
            base.OnInputBtnClick();

            //打開keyboard
            pdfWindowController = parentWindow as PDSContentWindowPdfMenuController;
            // When the cast fails, no keyboard opens and no page counts are captured.
            if (null != pdfWindowController)
            {
                originalPageNum = pdfWindowController.CurrentPage;
                totalPageNum = pdfWindowController.TotalPage;
                Debug.Log("[PDSStatusBarInputPageForPdfController][OnInputBtnClick] originalPageNum: " + originalPageNum + ", totalPageNum : " + totalPageNum);
                ShowKeyboard(pdfWindowController.CurrentPage.ToString());
            }
        }
        
        protected override void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            Debug.Log("[PDSStatusBarInputPageForPdfController] [OnEnterKeyPressed] enterString : " + enterString + " keyType : " + keyType);
            base.OnEnterKeyPressed(keyType, enterString);
            // ENTER closes the keyboard without navigating; only OUTPUT changes the page.
            if (MultiLanguageKeyboardBaseController.KeyType.ENTER == keyType)
            {
                MultiLanguageKeyboardManager.Instance.CloseKeyboard(parentWindow.gameObject.GetInstanceID());
                return;
            }    
            
            // 黏貼或跳頁 換頁
            if (MultiLanguageKeyboardBaseController.KeyType.OUTPUT == keyType)
            {
                // Reads the live keyboard text rather than enterString, so the value is the one
                // OnKeyboardInputChange clamped.
                var tempCurKbText = MultiLanguageKeyboardManager.Instance.GetText();
                Debug.Log($"[PDSStatusBarInputPageForPdfController][OnEnterKeyPressed] tempCurKbText : " + tempCurKbText); 
                int tempInt = originalPageNum;
                bool isValueValid = false;
                // TryParse overwrites tempInt, with 0 on failure, so only isValueValid decides.
                // Example with total 12: "5" is valid, while "0", "13" and "abc" are not.
                if (int.TryParse( tempCurKbText, out tempInt))
                {
                    if (tempInt > 0 && tempInt <= totalPageNum)
                    { 
                        isValueValid = true;
                    }
                }

                if (isValueValid)
                {
                    if (null != pdfWindowController)
                    {
                        // The status text is set to the target page before the page finishes
                        // showing.
                        pdfWindowController.StatusBar.StatusBarView.SetPageText(tempInt, totalPageNum);
                        pdfWindowController.ShowSpecificPage(tempInt, () =>
                        {
                            // Runs as the ShowSpecificPage callback, so the CurrentPage sent is
                            // the new page. Only published windows send the page change followed
                            // by the image move/zoom info.
                            if (pdfWindowController.IsPublished)
                            {
                                VRMeetingMultiplayerManager.instance.SendPdfContentWindowChangePageMessage(
                                    pdfWindowController.MyPublishedContentWindowData.guid,
                                    pdfWindowController.CurrentPage);
                                pdfWindowController.SendInnerImageMoveZoomInfoToOthers();
                            }
                        }); 
                    }
                }
                else
                {
                    Debug.LogError($"[PDSStatusBarInputPageForPdfController][OnEnterKeyPressed] invalid input");
                }
                
                // Closes the keyboard whether or not the input was valid.
                MultiLanguageKeyboardManager.Instance.CloseKeyboard(parentWindow.gameObject.GetInstanceID());
            }
        }
        

        #endregion
    }
}
