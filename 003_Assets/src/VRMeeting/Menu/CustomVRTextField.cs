using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A 3D text field of the login menu: the typed text or the place holder, and a border that highlights while it has focus.
    /// </summary>
    public class CustomVRTextField : MonoBehaviour
    {
        [SerializeField] private TMP_Text inputText = null;
        [SerializeField] private TMP_Text placeHolderText = null;
        [SerializeField] private Graphic border = null;
        [SerializeField] private Color defaultColor = Color.white;
        [SerializeField] private Color highlightColor = Color.white;
        [SerializeField] private Color disabledColor = Color.gray;
        [SerializeField] private Collider fieldCollider = null;

        private bool isEnable = true;
        private bool isAlwaysHighlight = false;

        /// <summary>
        /// Returns an empty string, not null, when no input text is assigned.
        /// </summary>
        public string Text
        {
            get { return null != inputText ? inputText.text : string.Empty; }
        }

        /// <summary>
        /// The place holder is shown only while the new text is null or empty.
        /// </summary>
        public void SetText(string text)
        {
            if (null != inputText)
            {
                inputText.text = text;
            }
            if (null != placeHolderText)
            {
                placeHolderText.gameObject.SetActive(string.IsNullOrEmpty(text));
            }
        }

        public void SetPlaceHolderText(string text)
        {
            if (null != placeHolderText)
            {
                placeHolderText.text = text;
            }
        }

        public void SetEnableTextField(bool enable)
        {
            isEnable = enable;
            if (null != fieldCollider)
            {
                fieldCollider.enabled = enable;
            }
            UpdateBorder();
        }

        /// <summary>
        /// Keeps the border in the highlight color until SetBorderNormal or a false call clears the
        /// flag.
        /// </summary>
        public void SetAlwaysHightligh(bool enable)
        {
            isAlwaysHighlight = enable;
            UpdateBorder();
        }

        public Color GetDefaultColor()
        {
            return defaultColor;
        }

        /// <summary>
        /// The border changes at once only if the field is enabled and not always highlighted.
        /// </summary>
        public void SetDefaultColor(Color color)
        {
            defaultColor = color;
            UpdateBorder();
        }

        public void SetBorderNormal()
        {
            isAlwaysHighlight = false;
            UpdateBorder();
        }

        /// <summary>
        /// Disabled wins over highlight, and highlight wins over the default color. Without a
        /// border nothing happens.
        /// </summary>
        private void UpdateBorder()
        {
            if (null == border)
            {
                return;
            }
            if (!isEnable)
            {
                border.color = disabledColor;
            }
            else
            {
                border.color = isAlwaysHighlight ? highlightColor : defaultColor;
            }
        }
    }
}
