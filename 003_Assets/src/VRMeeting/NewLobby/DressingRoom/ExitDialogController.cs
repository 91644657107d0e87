/*
 * Runs a one-button dialog. SetLocalization fills the title, content and button label from
 * SmartLocalization keys, and Open sets the icon and then resizes the button's collider one frame
 * later. Clicks are forwarded to whatever OnBtnClickCallback holds at that moment.
 */
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby.DressingRoom
{
    public class ExitDialogController : MonoBehaviour
    {
        #region Inspector properties

        [SerializeField] private TextMeshProUGUI titleText;

        [SerializeField] private TextMeshProUGUI contentText;

        [SerializeField] private InteractButton button;

        [SerializeField] private GameObject iconObj;

        #endregion Inspector properties

        private System.Action onBtnClickCallback;

        #region Public 

        public System.Action OnBtnClickCallback
        {
            get{return onBtnClickCallback;}
            set{onBtnClickCallback = value;}
        }

        #endregion Public

        #region Public API

        /// <summary>
        /// The icon visibility is applied on every open; the collider resize is deferred by a frame
        /// in UpdateBtnCollider.
        /// </summary>
        public void Open(bool isShowIcon = false)
        {
            iconObj.SetActive(isShowIcon);
            StartCoroutine(UpdateBtnCollider());
        }

        /// <summary>
        /// A null or empty key hides that text object, while a key whose lookup returns empty
        /// leaves the current text in place. The button label has no hide branch; it is only looked
        /// up and set.
        /// </summary>
        public void SetLocalization(string titleKey, string contentKey, string btnTextKey)
        {
            if(string.IsNullOrEmpty(titleKey) == true)
            {
                titleText.gameObject.SetActive(false);
            }
            else
            {
                string title = SmartLocalization.LanguageManager.Instance.GetTextValue(titleKey);

                if(string.IsNullOrEmpty(title) == false)
                {
                    titleText.text = title;
                }
            }

            if(string.IsNullOrEmpty(contentKey) == true)
            {
                contentText.gameObject.SetActive(false);
            }
            else
            {
                string content = SmartLocalization.LanguageManager.Instance.GetTextValue(contentKey);

                if(string.IsNullOrEmpty(content) == false)
                {
                    contentText.text = content;
                }
            }

            string btnText = SmartLocalization.LanguageManager.Instance.GetTextValue(btnTextKey);

            if(string.IsNullOrEmpty(btnText) == false)
            {
                button.SetText(btnText);
            }
        }

        #endregion

        #region Private method

        /// <summary>
        /// Waits one frame so the button's RectTransform can take its new size after SetText, then
        /// copies that width to the first child BoxCollider. A width of 320 gives a collider of 320
        /// by the old y and z.
        /// </summary>
        private System.Collections.IEnumerator UpdateBtnCollider()
        {
            yield return null;

            float width = button.GetComponent<RectTransform>().sizeDelta.x;

            BoxCollider btnCollider = button.GetComponentInChildren<BoxCollider>();

            Vector3 size = btnCollider.size;

            btnCollider.size = new Vector3(width, size.y, size.z);
        }

        #endregion

        #region UI event

        /// <summary>
        /// Wired to the button's click; it does nothing when no callback is set.
        /// </summary>
        public void OnBtnClick()
        {
            onBtnClickCallback?.Invoke();
        }

        #endregion UI event
    }
}
