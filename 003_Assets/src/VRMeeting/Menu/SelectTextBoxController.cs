using System.Collections.Generic;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Events.MultiLanguageKeyboard;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The candidate bar of the Chinese keyboards: shows the characters related to the typed phonetics, one a button.
    /// </summary>
    public class SelectTextBoxController : MonoBehaviour
    {
        [SerializeField] private GameObject selectTextBoxRoot = null;
        [SerializeField] private TextMeshProUGUI[] selectTexts = new TextMeshProUGUI[0];

        private readonly List<string> currentTexts = new List<string>();

        /// <summary>
        /// Clears the labels without changing whether the box itself is shown.
        /// </summary>
        public void InitSelectTextBox()
        {
            currentTexts.Clear();
            for (int i = 0; i < selectTexts.Length; i++)
            {
                SetSelectText(i, null);
            }
        }

        public void HideSelectTextBox()
        {
            SetActive(selectTextBoxRoot, false);
        }

        /// <summary>
        /// relatedChars is copied, so later changes to it do not show. Labels without a candidate
        /// are cleared and hidden, and the box hides when there are none. Candidates beyond the
        /// label count get no button.
        /// </summary>
        public void UpdateSelectText(List<string> relatedChars)
        {
            currentTexts.Clear();
            if (relatedChars != null)
            {
                currentTexts.AddRange(relatedChars);
            }

            for (int i = 0; i < selectTexts.Length; i++)
            {
                SetSelectText(i, i < currentTexts.Count ? currentTexts[i] : null);
            }
            SetActive(selectTextBoxRoot, currentTexts.Count > 0);
        }

        // Hooked to the candidate buttons.
        public void OnSelectTextClicked(int index)
        {
            // The index is checked against the stored candidates, so an index with no candidate
            // does nothing.
            if (index < 0 || index >= currentTexts.Count)
            {
                return;
            }
            EventBus.TriggerEvent(new OnRelatedCharacterSelectedEvent(currentTexts[index]));
        }

        private void SetSelectText(int index, string text)
        {
            TextMeshProUGUI label = selectTexts[index];
            if (label == null)
            {
                return;
            }
            label.text = text ?? string.Empty;
            SetActive(label.gameObject, !string.IsNullOrEmpty(text));
        }

        private void SetActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
