/*
 * Drives a floating mirror window. It lazily creates one fixed-size render texture that a caller
 * can render into, shows a given texture on a renderer's material, toggles a loading blocker and
 * sets a title that falls back to a localized default. Its one button hint is localized in Awake,
 * and again whenever a language setting change arrives through the EventBus while the object is
 * enabled. Localization happens in two phases: the texts are blanked at once, then filled by a
 * coroutine on the next frame. The render texture lives until OnDestroy, which destroys it.
 */
using CommonComponent;
using SmartLocalization;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.PDS;

namespace VRMeeting.PDS.UI.FloatingUi
{
    public class PDSFloatingUiMirrorWindowView : MonoBehaviour
    {
        [SerializeField]
        private Renderer displayRenderer;

        [SerializeField]
        private GameObject blocker;

        [SerializeField]
        private TextMeshProUGUI titleText;
        
        [SerializeField]
        private TextMeshProUGUI closeBtnHintText;
        /// <summary>
        /// Created on the first CreateRenderTexture call and returned by every later call; freed in
        /// OnDestroy.
        /// </summary>
        private RenderTexture selfRenderTexture;

        public RenderTexture CreateRenderTexture()
        {
            // Lazy creation means repeated calls return the same 1226x720 texture instead of
            // allocating a new GPU buffer each time.
            if (null == selfRenderTexture)
            {
                selfRenderTexture = new RenderTexture(1226, 720, 16, RenderTextureFormat.ARGB32);
                selfRenderTexture.useMipMap = false;
                selfRenderTexture.name = typeof(PDSFloatingUiMirrorWindowView).Name + ".selfRenderTexture";
                // Create allocates the GPU resource now, so the returned texture is ready before
                // the first render into it.
                selfRenderTexture.Create();
            }
            
            return selfRenderTexture;
        }

        private void Awake()
        {
            SetupL10NStrings();
        }

        private void OnEnable()
        {
            // This subscription is paired with the unsubscribe in OnDisable, so a disabled window
            // ignores language changes.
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
            // Reading .material gives this renderer its own material instance, so the texture
            // change does not affect other renderers that share the material asset.
            displayRenderer.material.mainTexture = inTex;
        }

        public void SetTitleText(string inText)
        {
            if (null != titleText)
            {
                // Null, empty or a single space all count as no title. For example " " shows the
                // localized default, while "  " (two spaces) is shown as given.
                if (string.IsNullOrEmpty(inText) || " " == inText)
                {
                    titleText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Mirror_Title");
                }
                else
                {
                    titleText.text = inText;
                }
            }
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            // Only a language change re-runs localization; other setting items are ignored.
            if (inEvent.settingItemId == SettingsItemId.Language)
            {
                SetupL10NStrings();
            }
        }

        private void SetupL10NStrings()
        {
            // The hint components and their strings are built as parallel lists: entry i of one
            // belongs with entry i of the other.
            List<TextMeshProUGUI> tempTmPro = new List<TextMeshProUGUI>();
            tempTmPro.Clear();
            tempTmPro.Add(closeBtnHintText);

            List<string> tempTmProTaxt = new List<string>();
            tempTmProTaxt.Clear();
            tempTmProTaxt.Add(LanguageManager.Instance.GetTextValue("STRING_BtnHint_Close"));
            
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
                        // Blanking first removes the old-language text immediately; the real text
                        // arrives one frame later in DelayUpdateTexts.
                        inTargetStrings[i].text = "";
                    }
                }
                StartCoroutine(DelayUpdateTexts(inTargetStrings, inStrs));
            }
        }

        private IEnumerator DelayUpdateTexts(TextMeshProUGUI[] inTargetStrings, string[] inStrs)
        {
            // Waits one frame before writing the localized strings.
            yield return null;
            for (int i = 0; i < inTargetStrings.Length; i++)
            {
                if (null != inTargetStrings[i])
                {
                    // Disabling, setting the text, forcing a mesh rebuild and re-enabling makes
                    // the new string render with its new glyphs right away.
                    inTargetStrings[i].enabled = false;
                    inTargetStrings[i].text = inStrs[i];
                    inTargetStrings[i].ForceMeshUpdate(true);
                    inTargetStrings[i].enabled = true;
                }
            }
        }

        private void OnDestroy()
        {
            if (null != selfRenderTexture)
            {
                // DestroyImmediate frees the texture at once instead of at the end of the frame.
                DestroyImmediate(selfRenderTexture);
                selfRenderTexture = null;
            }
        }
    }
}
