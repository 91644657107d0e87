using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Events.Annotation;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Annotation
{
    /// <summary>
    /// View of the annotation option panel: the list of speech to text languages, the chosen one shown on top.
    /// </summary>
    public class AnnotationPdsOptionMenuView : MonoBehaviour
    {
        /// <summary>
        /// Null entries are allowed and skipped wherever the items are walked.
        /// </summary>
        [SerializeField]
        private AnnotationPdsOptionMenuSingleLanguageItem[] languageItems = new AnnotationPdsOptionMenuSingleLanguageItem[0];

        // Items are clickable only inside this area of the scroll list.
        [SerializeField]
        private Collider validArea;

        [SerializeField]
        private TextMeshProUGUI selectedLanguageText;

        private AnnotationPdsOptionMenuSingleLanguageItem selectedItem;

        private void Awake()
        {
            // Every item gets the same area, so a click on an item scrolled outside the list is
            // ignored.
            foreach (AnnotationPdsOptionMenuSingleLanguageItem item in languageItems)
            {
                if (null != item)
                {
                    item.SetValidArea(validArea);
                }
            }
        }

        /// <summary> Shows the language the annotations use now, without changing it. </summary>
        public void SetupDefaultLanguage(LanguageCode inLangCode)
        {
            // The first item with a matching code wins. If none matches, the text on top keeps its
            // old value and no event is raised.
            foreach (AnnotationPdsOptionMenuSingleLanguageItem item in languageItems)
            {
                if (null != item && item.GetLanguageCode() == inLangCode)
                {
                    ShowSelected(item);
                    return;
                }
            }
            Debug.LogWarning("[AnnotationPdsOptionMenuView][SetupDefaultLanguage] No item for lang code : " + inLangCode);
        }

        /// <summary> The user picked a language: the annotations speech to text uses it from now on. </summary>
        public void SelectLanguage(AnnotationPdsOptionMenuSingleLanguageItem inItem)
        {
            // A null item is ignored without a log or an event.
            if (null == inItem)
            {
                return;
            }
            Debug.Log("[AnnotationPdsOptionMenuView][SelectLanguage] lang code : " + inItem.GetLanguageCode());
            ShowSelected(inItem);
            // The view is updated before the event, so listeners see the new choice already on
            // screen.
            EventBus.TriggerEvent(new AnnotationSelectLanguageEvent(inItem.GetLanguageCode()));
        }

        private void ShowSelected(AnnotationPdsOptionMenuSingleLanguageItem inItem)
        {
            selectedItem = inItem;
            // With no text assigned, only the selection is recorded.
            if (null != selectedLanguageText)
            {
                selectedLanguageText.text = inItem.GetLanguageText();
            }
        }
    }
}
