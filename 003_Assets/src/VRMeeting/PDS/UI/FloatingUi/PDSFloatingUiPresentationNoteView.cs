/*
 * Base view for floating presentation-note windows. It shows a texture on a renderer, toggles a
 * loading blocker, sets the title and keeps seven button hint texts localized. The hints are
 * localized in Awake, and again on each language setting change received through the EventBus
 * while enabled. Localization runs in two phases: the texts are blanked at once, then filled by a
 * coroutine one frame later. Page-button handling is a virtual no-op that the PDF and PPT views
 * override.
 */
using CommonComponent;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;

namespace VRMeeting.PDS.UI.FloatingUi
{
    public class PDSFloatingUiPresentationNoteView : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI titleText;

        [SerializeField]
        Renderer displayRenderer;

        [SerializeField]
        private GameObject blocker;

        /// <summary>
        /// Hint components are paired by position with the localization keys in SetupL10NStrings;
        /// unassigned ones are skipped.
        /// </summary>
        [SerializeField]
        TextMeshProUGUI closeBtnHintText;
        [SerializeField]
        TextMeshProUGUI switchModeToMinBtnHintText;
        [SerializeField]
        TextMeshProUGUI switchModeToNormalBtnHintText;
        [SerializeField]
        TextMeshProUGUI prevPageBtnHintText;
        [SerializeField]
        TextMeshProUGUI nextPageBtnHintText;
        [SerializeField]
        TextMeshProUGUI commentsZoomInBtnHintText;
        [SerializeField]
        TextMeshProUGUI commentsZoomOutBtnHintText;

        private void Awake()
        {
            SetupL10NStrings();
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        public void ShowLoadingBlocker(bool inShow)
        {
            if (null != blocker)
            {
                blocker.SetActive(inShow);
            }
        }

        public void SetDisplayTexture(Texture inTex)
        {
            // Reading .material gives this renderer its own material instance, so other renderers
            // sharing the material are not affected.
            displayRenderer.material.mainTexture = inTex;
        }

        /// <summary>
        /// Virtual so a derived view can change how titles are shown. Here the text is set exactly
        /// as given, and nothing happens when no title component is assigned.
        /// </summary>
        public virtual void SetTitleText(string inText)
        {
            if (null != titleText)
            {
                titleText.text = inText;
            }
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            // Only a language change triggers re-localization.
            if (inEvent.settingItemId == SettingsItemId.Language)
            {
                SetupL10NStrings();
            }
        }

        private void SetupL10NStrings()
        {
            // The seven components and seven keys are added in the same order. A new hint has to
            // go into both lists at the same position, or its text lands on the wrong component.
            List<TextMeshProUGUI> tempTmPro = new List<TextMeshProUGUI>();
            tempTmPro.Clear();
            tempTmPro.Add(closeBtnHintText);
            tempTmPro.Add(switchModeToMinBtnHintText);
            tempTmPro.Add(switchModeToNormalBtnHintText);
            tempTmPro.Add(prevPageBtnHintText);
            tempTmPro.Add(nextPageBtnHintText);
            tempTmPro.Add(commentsZoomInBtnHintText);
            tempTmPro.Add(commentsZoomOutBtnHintText);

            List<string> tempTmProTaxt = new List<string>();
            tempTmProTaxt.Clear();
            tempTmProTaxt.Add(LanguageManager.Instance.GetTextValue("STRING_BtnHint_Close"));
            tempTmProTaxt.Add(LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PresenterWindow_Min_BtnHint"));
            tempTmProTaxt.Add(LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PresenterWindow_Max_BtnHint"));
            tempTmProTaxt.Add(LanguageManager.Instance.GetTextValue("STRING_BtnHint_PrevPage"));
            tempTmProTaxt.Add(LanguageManager.Instance.GetTextValue("STRING_BtnHint_NextPage"));
            tempTmProTaxt.Add(LanguageManager.Instance.GetTextValue("STRING_ContentWindow_ZoomInBtn_HintText"));
            tempTmProTaxt.Add(LanguageManager.Instance.GetTextValue("STRING_ContentWindow_ZoomOutBtn_HintText"));


            RefreshL10nStrings(tempTmPro.ToArray(), tempTmProTaxt.ToArray());
        }

        private void RefreshL10nStrings(TextMeshProUGUI[] inTargetStrings, string[] inStrs)
        {
            if (inTargetStrings != null)
            {
                for (int i = 0; i < inTargetStrings.Length; i++)
                {
                    if (null != inTargetStrings[i])
                    {
                        // Immediate blanking hides the old language during the one-frame wait.
                        inTargetStrings[i].text = "";
                    }
                }
                // The coroutine runs on this MonoBehaviour, so it stops if the object is
                // deactivated or destroyed before the next frame.
                StartCoroutine(DelayUpdateTexts(inTargetStrings, inStrs));
            }
        }

        private IEnumerator DelayUpdateTexts(TextMeshProUGUI[] inTargetStrings, string[] inStrs)
        {
            yield return null;
            for (int i = 0; i < inTargetStrings.Length; i++)
            {
                if (null != inTargetStrings[i])
                {
                    // Disabling, setting the text, forcing a mesh rebuild and re-enabling makes
                    // the new glyphs render immediately.
                    inTargetStrings[i].enabled = false;
                    inTargetStrings[i].text = inStrs[i];
                    inTargetStrings[i].ForceMeshUpdate(true);
                    inTargetStrings[i].enabled = true;
                }
            }
        }

        public virtual void SetupPrevNextBtnByPageIndex(int inCurPage, int inTotalPage)
        {
            // 讓子物件，像是pdf或是ppt去顯示。
        }

    } 
}
