/*
 * Lets the user type a target page number on a shared virtual keyboard placed below a note window,
 * and moves that window to the page. SetPageText and SetTotalPageText cache the current and total
 * page counts that every later check uses. OnInputBtnClick records the starting page and opens the
 * keyboard with it. While the user types, OnKeyboardInputChange clamps numeric text into
 * 1..totalPage and puts back the last accepted text for anything that isn't a number. An OUTPUT
 * key checks the text and calls ShowSpecificPage, while ENTER only closes. Each close goes through
 * CloseKeyboard, keyed by the parent window's instance id.
 */
using System;
using TMPro;
using UnityEngine;
using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.FloatingUi;

namespace VRMeeting.PDS.UI
{
    public class PDSPresNoteBarInputPageBaseController : MonoBehaviour
    {
        #region UI Variables
        [SerializeField]
        private PDSFloatingUiPresentationNoteController parentWindow;
        [SerializeField]
        private TextMeshProUGUI curPageText;
        [SerializeField]
        private TextMeshProUGUI totalPageText;
        #endregion

        #region Public Variables
        #endregion

        #region Private Variables
        /// <summary>
        /// The last value from SetPageText; OnInputBtnClick copies it into originalPageNum when
        /// input begins.
        /// </summary>
        private int curPage;
        /// <summary>
        /// Upper bound for typed pages. It stays 0 until SetTotalPageText runs; in that case any
        /// positive input is clamped to "0", and OUTPUT never finds a valid page.
        /// </summary>
        private int totalPage;
        /// <summary>
        /// Fallback value used by OnKeyboardInputChange when no valid text has been accepted yet in
        /// the current keyboard session.
        /// </summary>
        private int originalPageNum;
        /// <summary>
        /// Last text accepted or forced by OnKeyboardInputChange. OnKeyboardClosed clears it, so
        /// each session starts again from originalPageNum.
        /// </summary>
        private string lastValidStr;
        #endregion

        #region Start & Destroy
        #endregion

        #region Update & FixedUpdate
        #endregion







        /// <summary>
        /// Only stores and displays the index; no range check is made here.
        /// </summary>
        public void SetPageText(int inPageIndex)
        {
            this.curPage = inPageIndex;
            this.curPageText.text = inPageIndex.ToString();
        }

        public void SetTotalPageText(int inTotalPageIndex)
        {
            this.totalPage = inTotalPageIndex;
            this.totalPageText.text = inTotalPageIndex.ToString();
        }

        public void OnInputBtnClick()
        {
            Debug.Log("[PDSPresNoteBarInputPageBaseController][OnInputBtnClick] curPage: " + this.curPage + ", totalPage : " + this.totalPage);
            // This snapshot stays fixed for the whole keyboard session, so the fallbacks return to
            // the page shown when input began even if SetPageText runs meanwhile.
            this.originalPageNum = this.curPage;
            ShowKeyboard(this.curPage.ToString());
        }

        /// <summary>
        /// Closes the keyboard opened for the parent window, so that the keyboard does not stay
        /// open after this bar is disabled.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log("[PDSPresNoteBarInputPageBaseController][OnDisable] Try to close keyboard");
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.parentWindow.gameObject.GetInstanceID());
        }






        /// <summary>
        /// Places the keyboard 0.5 units below the parent window and 0.3 units opposite its forward
        /// direction, scales it to 0.0005, and tilts it 50 degrees about x from the window's
        /// rotation. The parent window's instance id identifies this keyboard for every later
        /// CloseKeyboard call. Returns early if there is no parent window.
        /// </summary>
        private void ShowKeyboard(string inInitStr)
        {
            Debug.Log("[PDSPresNoteBarInputPageBaseController][ShowKeyboard][Enter]");
            if(null == this.parentWindow)
            {
                Debug.LogError("[PDSPresNoteBarInputPageBaseController][ShowKeyboard] No parentWindow");
                return;
            }
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                this.parentWindow.gameObject.GetInstanceID(),
                this.parentWindow.transform.position + new Vector3(0f, -0.5f, 0f) + (this.parentWindow.transform.forward * -0.3f), 
                Vector3.one * 0.0005f,
                this.parentWindow.transform.rotation.eulerAngles + new Vector3(50f, 0, 0),
                CurrentKeyboardPlace.Room, 
                false,
                new Action(this.OnKeyboardCloseBtnClicked),
                new Action<MultiLanguageKeyboardBaseController.KeyType, string>(this.OnEnterKeyPressed),
                new Action<bool>(this.OnInputDirty),
                new EventHandler(this.OnKeyboardOpened),
                new EventHandler(this.OnKeyboardClosed),
                true,
                this.parentWindow.transform);
            // The change callback is registered after the keyboard is created and before the
            // initial page text is set.
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetInputStringChangedCallback(new Action<string>(this.OnKeyboardInputChange));
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(inInitStr);
            Debug.Log("[PDSPresNoteBarInputPageBaseController][ShowKeyboard][Leave]");
        }

        private void OnKeyboardCloseBtnClicked()
        {
            Debug.Log("[PDSPresNoteBarInputPageBaseController][OnKeyboardCloseBtnClicked]");
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.parentWindow.gameObject.GetInstanceID());
        }

        /// <summary>
        /// ENTER closes without changing the page. OUTPUT parses the current keyboard text and
        /// tries to jump to that page.
        /// </summary>
        private void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            Debug.Log("[PDSPresNoteBarInputPageBaseController][OnEnterKeyPressed] enterString : " + enterString + " keyType : " + keyType);
            if(MultiLanguageKeyboardBaseController.KeyType.ENTER == keyType)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.parentWindow.gameObject.GetInstanceID());
            }
            else if (MultiLanguageKeyboardBaseController.KeyType.OUTPUT == keyType)
            {
                Debug.Log("[PDSPresNoteBarInputPageBaseController][OnEnterKeyPressed]");
                string tempCurKbText = ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetText();
                Debug.Log("[PDSPresNoteBarInputPageBaseController][OnEnterKeyPressed] tempCurKbText : " + tempCurKbText);
                // TryParse overwrites tempPageNum (with 0 on failure), so only tempIsPageNumValid
                // decides. Example with totalPage 12: "7" calls ShowSpecificPage(7), while "13" or
                // "abc" only log. The keyboard closes in every case.
                int tempPageNum = this.originalPageNum;
                bool tempIsPageNumValid = false;
                if (Int32.TryParse(tempCurKbText, out tempPageNum))
                {
                    if((tempPageNum > 0) && (tempPageNum <= this.totalPage))
                    {
                        tempIsPageNumValid = true;
                    }
                }
                if (tempIsPageNumValid)
                {
                    if (null != this.parentWindow)
                    {
                        this.parentWindow.ShowSpecificPage(tempPageNum);
                    }
                }
                else
                {
                    Debug.LogError("[PDSPresNoteBarInputPageBaseController][OnEnterKeyPressed] invalid input");
                }
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.parentWindow.gameObject.GetInstanceID());
            }
        }

        /// <summary>
        /// Example with totalPage 10: "0" or "-3" becomes "1"; "25" becomes "10"; "4" is kept and
        /// stored; "4a" then reverts to "4". If nothing valid was stored yet, the text reverts to
        /// originalPageNum. Empty text is ignored, so the user can delete every digit.
        /// </summary>
        private void OnKeyboardInputChange(string inStr)
        {
            Debug.Log("[PDSPresNoteBarInputPageBaseController][OnKeyboardInputChange] inStr : " + inStr);
            if (!String.IsNullOrEmpty(inStr))
            {
                int tempNewInput = 0;
                if (Int32.TryParse(inStr, out tempNewInput))
                {
                    if(tempNewInput <= 0)
                    {
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText((1).ToString());
                        this.lastValidStr = (1).ToString();
                    }
                    else if (tempNewInput > this.totalPage)
                    {
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(this.totalPage.ToString());
                        this.lastValidStr = this.totalPage.ToString();
                    }
                    else
                    {
                        this.lastValidStr = tempNewInput.ToString();
                    }
                }
                else
                {
                    if(String.IsNullOrEmpty(this.lastValidStr))
                    {
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(this.originalPageNum.ToString());
                        this.lastValidStr = this.originalPageNum.ToString();
                    }
                    else
                    {
                        ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(this.lastValidStr.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Empty handler passed as the keyboard's dirty-state callback.
        /// </summary>
        private void OnInputDirty(bool isDirty)
        {

        }

        /// <summary>
        /// Empty handler passed as the keyboard's opened event.
        /// </summary>
        private void OnKeyboardOpened(object sender, EventArgs args)
        {

        }

        /// <summary>
        /// Clears lastValidStr so the next session's non-numeric fallback uses originalPageNum,
        /// then closes the keyboard for the same parent window id.
        /// </summary>
        private void OnKeyboardClosed(object sender, EventArgs args)
        {
            Debug.Log("[PDSPresNoteBarInputPageBaseController][OnKeyboardClosed]");
            this.lastValidStr = "";
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(this.parentWindow.gameObject.GetInstanceID());
        }
    }
}
