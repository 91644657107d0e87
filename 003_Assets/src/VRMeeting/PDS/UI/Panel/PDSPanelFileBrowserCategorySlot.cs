/*
 * Controls a file browser panel's category tabs, the file list shown for each category, and the
 * localized category labels. On enable it destroys any tab whose category is "sketchfab" and
 * listens for settings changes. Start, and any later language change, apply the localized strings.
 * Tabs come in two parallel sets: plain tabs are shown for every category except the selected one,
 * and activated tabs only for the selected one. defaultCategory drives the default file list and
 * tab state, and SetFileBrowserRef must be called before HideFilePreview.
 */
using UnityEngine;
using TMPro;
using VRMeeting.PDS.UI;
using VRMeeting.Events;
using CommonComponent;
using VRMeeting.Events.Settings;
using SmartLocalization;
using VRMeeting.Events.PDS;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelFileBrowserCategorySlot : MonoBehaviour
    {
        /// <summary>
        /// Plain tab buttons. ShowTabBtnsOfCategory hides the one whose Category matches the
        /// selection and shows the rest.
        /// </summary>
        [SerializeField]
        private PDSFileCategoryTabBtn[] tabBtns;

        /// <summary>
        /// Highlighted counterparts of tabBtns. Only the one matching the selected category is
        /// shown.
        /// </summary>
        [SerializeField]
        private PDSFileCategoryTabBtn[] activatedTabBtns;

        /// <summary>
        /// Matched by their Category string. Exactly the slots equal to the requested category are
        /// active.
        /// </summary>
        [SerializeField]
        private PDSPanelFileBrowserFileListSlot[] filelistSlots;

        /// <summary>
        /// If left empty, ShowDefaultCategory and SetDefaultTabBtns only log an error and change
        /// nothing.
        /// </summary>
        [SerializeField]
        private string defaultCategory;

        [Header("L10n Texts")]
        [SerializeField]
        private TextMeshProUGUI categoryTitleText;
        [SerializeField]
        private TextMeshProUGUI[] categoryDocumentsTexts;
        [SerializeField]
        private TextMeshProUGUI[] categoryMovieTexts;
        [SerializeField]
        private TextMeshProUGUI[] categoryModelsTexts;
        [SerializeField]
        private TextMeshProUGUI[] categoryImageTexts;
        [SerializeField]
        private TextMeshProUGUI[] categorySnapshotsTexts;
        [SerializeField]
        private TextMeshProUGUI[] categoryAnnotationTexts;

        /// <summary>
        /// Set through SetFileBrowserRef. HideFilePreview uses it directly, so it must be assigned
        /// before that call.
        /// </summary>
        private PDSPanelFileBrowserController fileBrowserRef;

        private const string SKETCHFAB_CATEGORY = "sketchfab";

        /// <summary>
        /// Matching entries are nulled right after Destroy, because Unity destroys objects at the
        /// end of the frame. The null checks in every later loop then skip them. On a second
        /// OnEnable there is nothing left to destroy.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            if (tabBtns != null)
            {
                for (int i = 0; i < tabBtns.Length; i++)
                {
                    if (null != tabBtns[i] && tabBtns[i].Category == SKETCHFAB_CATEGORY)
                    {
                        Destroy(tabBtns[i].gameObject);
                        tabBtns[i] = null;
                    }
                }
            }

            if (activatedTabBtns != null)
            {
                for (int i = 0; i < activatedTabBtns.Length; i++)
                {
                    if (null != activatedTabBtns[i] && activatedTabBtns[i].Category == SKETCHFAB_CATEGORY)
                    {
                        Destroy(activatedTabBtns[i].gameObject);
                        activatedTabBtns[i] = null;
                    }
                }
            }
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void Start()
        {
            SetupL10NTexts();
        }

        public void SetFileBrowserRef(PDSPanelFileBrowserController inFileBrowser)
        {
            fileBrowserRef = inFileBrowser;
        }

        /// <summary>
        /// For example, with slots for "documents" and "videos" and inCategory "videos", the
        /// documents slot is deactivated and the videos slot activated. A category no slot has
        /// hides every slot.
        /// </summary>
        public void ShowFileListOfCategory(string inCategory)
        {
            if (string.IsNullOrEmpty(inCategory))
            {
                Debug.LogError("[PDSPanelFileBrowserCategorySlot][ShowFileListOfCategory] inCategory is null or empty");
                return;
            }

            Debug.Log($"[PDSPanelFileBrowserCategorySlot][ShowFileListOfCategory] inCategory : {inCategory}");

            if (filelistSlots != null)
            {
                for (int i = 0; i < filelistSlots.Length; i++)
                {
                    if (null != filelistSlots[i])
                    {
                        filelistSlots[i].gameObject.SetActive(filelistSlots[i].Category == inCategory);
                    }
                }
            }
        }

        /// <summary>
        /// Each category's plain tab and activated tab get opposite states, so the selected
        /// category appears only in its activated form.
        /// </summary>
        public void ShowTabBtnsOfCategory(string inCategory)
        {
            if (string.IsNullOrEmpty(inCategory))
            {
                Debug.LogError("[PDSPanelFileBrowserCategorySlot][ShowTabBtnsOfCategory] inCategory is null or empty");
                return;
            }

            Debug.Log($"[PDSPanelFileBrowserCategorySlot][ShowTabBtnsOfCategory] inCategory : {inCategory}");

            if (tabBtns != null)
            {
                for (int i = 0; i < tabBtns.Length; i++)
                {
                    if (null != tabBtns[i])
                    {
                        if (tabBtns[i].Category == inCategory)
                        {
                            tabBtns[i].gameObject.SetActive(false);
                        }
                        else
                        {
                            tabBtns[i].gameObject.SetActive(true);
                        }
                    }
                }
            }

            if (activatedTabBtns != null)
            {
                for (int i = 0; i < activatedTabBtns.Length; i++)
                {
                    if (null != activatedTabBtns[i])
                    {
                        if (activatedTabBtns[i].Category == inCategory)
                        {
                            activatedTabBtns[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            activatedTabBtns[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        public void ShowDefaultCategory()
        {
            Debug.Log($"[PDSPanelFileBrowserCategorySlot][ShowDefaultCategory]");
            ShowFileListOfCategory(defaultCategory);
        }

        public void SetDefaultTabBtns()
        {
            Debug.Log($"[PDSPanelFileBrowserCategorySlot][SetDefaultTabBtns]");
            ShowTabBtnsOfCategory(defaultCategory);
        }

        public void HideFilePreview()
        {
            Debug.Log($"[PDSPanelFileBrowserCategorySlot][HideFilePreview]");
            fileBrowserRef.HideAndClearPreview();
        }

        /// <summary>
        /// Only the Language setting triggers a refresh; other settings changes are ignored.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (null == inEvent)
                return;

            if (inEvent.settingItemId == SettingsItemId.Language)
            {
                SetupL10NTexts();
            }
        }

        /// <summary>
        /// Each label is disabled, given its new text, forced to rebuild its mesh and then enabled
        /// again, so the new string is drawn at once. Unlike the category labels, the title does
        /// not fall back to its key when the lookup is empty.
        /// </summary>
        private void SetupL10NTexts()
        {
            if (null != categoryTitleText)
            {
                // Update the slot info.
                categoryTitleText.enabled = false;
                categoryTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Category_Title");
                categoryTitleText.ForceMeshUpdate();
                categoryTitleText.enabled = true;
            }

            SetCategoryTexts(categoryDocumentsTexts, "STRING_FileBrowser_Category_MyDocuments");
            SetCategoryTexts(categoryMovieTexts, "STRING_FileBrowser_Category_Videos");
            SetCategoryTexts(categoryModelsTexts, "STRING_FileBrowser_Category_3DModels");
            SetCategoryTexts(categoryImageTexts, "STRING_FileBrowser_Category_Images");
            SetCategoryTexts(categorySnapshotsTexts, "STRING_FileBrowser_Category_Screenshots");
            SetCategoryTexts(categoryAnnotationTexts, "STRING_FileBrowser_Category_Notes");
        }

        /// <summary>
        /// The key is looked up again for each element. A null or empty result is replaced by the
        /// key itself, so the label shows the key rather than a blank. A null array or null entries
        /// are skipped.
        /// </summary>
        private void SetCategoryTexts(TextMeshProUGUI[] inTexts, string inL10nKey)
        {
            if (inTexts != null)
            {
                for (int i = 0; i < inTexts.Length; i++)
                {
                    if(null != inTexts[i])
                    {
                        inTexts[i].enabled = false;
                        string l10nText = LanguageManager.Instance.GetTextValue(inL10nKey);
                        if(string.IsNullOrEmpty(l10nText))
                        {
                            l10nText = inL10nKey;
                        }
                        inTexts[i].text = l10nText;
                        inTexts[i].ForceMeshUpdate();
                        inTexts[i].enabled = true;
                    }
                }
            }
        }
    }
}
