/*
 * Base component for typing a target page number on a status bar. A subclass's click handler sets
 * originalPageNum and totalPageNum and then calls ShowKeyboard. ShowKeyboard opens the shared
 * keyboard, keyed by the parent window's instance ID, and routes its callbacks back into this
 * object. While the user types, OnKeyboardInputChange clamps numeric text into 1..totalPageNum and
 * rolls non-numeric text back to the last accepted value. The close button, the closed event and
 * OnDestroy all close the keyboard by that same instance ID.
 */
using UnityEngine;
using VRMeeting;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using TMPro;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Multiplayer;
namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// For handling keyboard input
    /// </summary>
    public class PDSStatusBarInputPageController : MonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI pageText;
        
        [SerializeField]
        protected InteractButton inputBtn;

        [SerializeField]
        protected PDSUiStackObj parentWindow;

        /// <summary>
        /// Page shown when the keyboard was opened. It is the fallback text when input is
        /// non-numeric and nothing valid has been recorded yet, so subclasses set it before calling
        /// ShowKeyboard.
        /// </summary>
        protected int originalPageNum;

        /// <summary>
        /// Upper bound for clamping typed numbers; subclasses set it before the keyboard opens.
        /// </summary>
        protected int totalPageNum;
        /// <summary>
        /// Last numeric text accepted or clamped in the current keyboard session; empty means none
        /// yet.
        /// </summary>
        protected string lastValidStr = "";
        
        #region Virtual Methods
        /// <summary>
        /// Empty hook; subclasses override it to read the page counts and open the keyboard.
        /// </summary>
        public virtual void OnInputBtnClick()
        { 
        }

        #endregion

        #region Keyboard

        /// <summary>
        /// 展示键盘，并做键盘 event 的绑定
        /// </summary>
        protected void ShowKeyboard(string inInitStr)
        {
            Debug.Log("[PDSStatusBarInputPageController][ShowKeyboard][Enter]");
          
            // The keyboard is both identified and positioned by parentWindow, so without it
            // nothing opens.
            if (null == parentWindow)
            {
                Debug.LogError("[PDSStatusBarInputPageController][ShowKeyboard] No parentWindow");
                return;
            }
            
            MultiLanguageKeyboardManager.Instance.SetPrivate(false);
            // The keyboard is placed 0.5 units below the window and 0.3 units back along its
            // forward axis, tilted 50 degrees about X, at 0.0005 scale. Every later CloseKeyboard
            // call uses this instance ID to find it.
            MultiLanguageKeyboardManager.Instance.CreateOrReOpenKeyboard(parentWindow.gameObject.GetInstanceID(),
                parentWindow.transform.position + new Vector3(0,-0.5f,0) + parentWindow.transform.forward * -0.3f,
                Vector3.one * 0.0005f,
                parentWindow.transform.rotation.eulerAngles + new Vector3(50f, 0f, 0f),
                CurrentKeyboardPlace.Room,
                false,
                OnKeyboardCloseBtnClicked,
                OnEnterKeyPressed,
                OnInputDirty,
                OnKeyboardOpened,
                OnKeyboardClosed,
                true,
                parentWindow.transform);

            // Registered after creation so the initial SetText and every later edit pass through
            // the range check.
            MultiLanguageKeyboardManager.Instance.SetInputStringChangedCallback(OnKeyboardInputChange);
            MultiLanguageKeyboardManager.Instance.SetText(inInitStr);
            
            Debug.Log("[PDSStatusBarInputPageController][ShowKeyboard][Leave]");
        }

        

        /// <summary>
        /// Closes the keyboard tied to the parent window so it does not outlive this component.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (null != parentWindow &&
                null != parentWindow.gameObject)
            {
                MultiLanguageKeyboardManager.Instance.CloseKeyboard(parentWindow.gameObject.GetInstanceID());
            }
        }

                 
        protected virtual void OnKeyboardCloseBtnClicked()
        {
            Debug.Log("[PDSStatusBarInputPageController][OnKeyboardCloseBtnClicked]");
            MultiLanguageKeyboardManager.Instance.CloseKeyboard(parentWindow.gameObject.GetInstanceID());
        }
        
        protected virtual void OnEnterKeyPressed(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
        }
        
        /// <summary>
        /// input changed
        /// </summary>
        /// <param name="inStr"></param>
        protected virtual void OnKeyboardInputChange(string inStr)
        {
            Debug.Log("[PDSStatusBarInputPageController][OnKeyboardInputChange] inStr : " + inStr);
            // Empty text is left untouched, which lets the user clear the field before typing a
            // new number.
            if (string.IsNullOrEmpty(inStr) == false)
            {
                //整数没问题
                int tempInt;
                if (int.TryParse(inStr, out tempInt))
                {
                    // Example with totalPageNum 20: "0" or "-3" becomes "1", "25" becomes "20",
                    // and "7" is kept and recorded.
                    if (tempInt <= 0)
                    {
                        MultiLanguageKeyboardManager.Instance.SetText("1");
                        lastValidStr = "1";
                        return;
                    }
                    
                    if (tempInt > totalPageNum)
                    {
                        MultiLanguageKeyboardManager.Instance.SetText(totalPageNum.ToString());
                        lastValidStr = totalPageNum.ToString();
                        return;
                    }
                    // Stores the normalized form, so "007" is recorded as "7" while the keyboard
                    // text is not rewritten.
                    lastValidStr = tempInt.ToString();
                    return;
                }

                //加入该字串有用过整数
                if (string.IsNullOrEmpty(lastValidStr) == false)
                {
                    MultiLanguageKeyboardManager.Instance.SetText(lastValidStr);
                }
                else
                {
                    MultiLanguageKeyboardManager.Instance.SetText(originalPageNum.ToString());
                    lastValidStr = originalPageNum.ToString();
                }
            }
        }
        
        protected virtual void OnInputDirty(bool isDirty)
        {
        }

        protected virtual void OnKeyboardOpened(object sender, System.EventArgs args) {
        }        

        protected virtual void OnKeyboardClosed(object sender, System.EventArgs args) {
            Debug.Log("[PDSStatusBarInputPageController][OnKeyboardClosed]");
            // Cleared so the next session cannot revert to a value left over from this one.
            lastValidStr = "";
            MultiLanguageKeyboardManager.Instance.CloseKeyboard(parentWindow.gameObject.GetInstanceID());
        }
        
        #endregion
    }
}
