/*
 * Keeps the rows of one file category inside a scrolling list of the file browser. Rows are taken
 * from the browser controller's pool, placed under the scroll content by AssignSingleFile and
 * handed back to the pool by ClearFiles. The caller then sizes the content with
 * ReCalculatePanelSize and ResetPanelVerticalPos. Rows reach the browser's preview through
 * ShowFileInPreviewSlot, and the header labels are refilled at Start and on each language change.
 * SetFileBrowserRef has to run before ClearFiles or ShowFileInPreviewSlot, since both use the
 * browser reference without a null check.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.Sketchfab;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Menu;
using VRMeeting.MVVM;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSPanelFileBrowserFileListSlot : MonoBehaviour
    {
        /// <summary>
        /// Rows currently shown by this slot, in assignment order; each one belongs to the
        /// browser's pool and goes back to it in ClearFiles.
        /// </summary>
        private List<PDSPanelFileBrowserSingleFileController> files = new List<PDSPanelFileBrowserSingleFileController>();

        /// <summary>
        /// Compared against "sketchfab" in OnEnable to hand that category over to the Sketchfab
        /// panel.
        /// </summary>
        [SerializeField]
        private string category;

        public string Category => category;

        [SerializeField]
        private RectTransform scrollRectRoot;

        [SerializeField]
        private IScrollBarHelper scrollBarHelper;

        [SerializeField]
        private Collider validArea;

        [SerializeField]
        private TextMeshProUGUI fileNameTitleText;

        [SerializeField]
        private TextMeshProUGUI fileTypeTitleText;

        [SerializeField]
        private TextMeshProUGUI fileDateTitleText;

        public PDSPointAtUiAndScrollHelper PointAtScrollHelper => pointAtScrollHelper;

        [SerializeField]
        private PDSPointAtUiAndScrollHelper pointAtScrollHelper;

        private PDSPanelFileBrowserController fileBrowserRef;

        /// <summary>
        /// Base row height in content units, before the spacing added in ReCalculatePanelSize.
        /// </summary>
        private const float oneSingleFileHeight = 50f;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            // For the sketchfab category, enabling the slot also raises the Sketchfab panel event,
            // followed by the file browser panel event carrying the right hand and this
            // GameObject.
            if ("sketchfab" == category)
            {
                UnityEngine.Debug.Log("[PDSPanelFileBrowserFileListSlot][OnEnable] It's sketchfab, open the sketchfab page and close file browser");
                EventBus.TriggerEvent(new OpenOrCloseSketchfabPanelEvent());

                // close filebrowser
                EventBus.TriggerEvent(new PDSOpenFileBrowserPanelEvent(Hand.RIGHT, gameObject));
            }
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            // Selection is dropped on disable so rows do not stay highlighted when the slot is
            // shown again.
            UnSelectedAll();
        }

        private void Start()
        {
            SetupL10NTexts();
        }

        public void SetFileBrowserRef(PDSPanelFileBrowserController inFileBrowser)
        {
            fileBrowserRef = inFileBrowser;
        }

        public void ClearFiles()
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserFileListSlot][ClearFiles][Enter]");

            for (int i = 0; i < files.Count; ++i)
            {
                // Rows are recycled rather than destroyed, so the same objects can be reassigned
                // on the next fill.
                fileBrowserRef.SingleFilePoolController.RecycleSingleFileTemplateGo(files[i]);
            }

            files.Clear();

            UnityEngine.Debug.Log("[PDSPanelFileBrowserFileListSlot][ClearFiles][Leave]");
        }

        public void AssignSingleFile(SingleFileData inData, PDSPanelFileBrowserSingleFileController inSingleFile)
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserFileListSlot][AssignSingleFile] slot category : " + this.category);

            inSingleFile.Setup(inData, this);

            inSingleFile.SetValidArea(validArea);

            // Pooled rows can carry the transform of an earlier parent, so scale, rotation and
            // position are reset after reparenting under the scroll content.
            var rTrans = inSingleFile.transform;
            rTrans.SetParent(scrollRectRoot);
            rTrans.localScale = Vector3.one;
            rTrans.localRotation = Quaternion.identity;
            rTrans.localPosition = Vector3.zero;
            rTrans.gameObject.SetActive(true);

            files.Add(inSingleFile);

            // The row starts with its visual disabled even though its GameObject has just been
            // activated.
            inSingleFile.SetEnableVisual(false);
        }

        public void ReCalculatePanelSize()
        {
            // 2 is the space between 2 items
            var singleFileHeight = oneSingleFileHeight + (2 * (files.Count / 10));
            // Row height grows by 2 for every full ten rows, using integer division. For example,
            // 5 rows give 50 × 5 = 250, 25 rows give (50 + 2 × 2) × 25 = 1350, and no rows give a
            // height of 0.
            scrollRectRoot.sizeDelta = new Vector2(scrollRectRoot.sizeDelta.x, singleFileHeight * files.Count);
        }

        public void ResetPanelVerticalPos()
        {
            // Moves the content down by half its height, so a height of 1350 puts its local y at
            // -675; call it after ReCalculatePanelSize so the new height is used.
            scrollRectRoot.localPosition = new Vector3(scrollRectRoot.localPosition.x, -scrollRectRoot.sizeDelta.y/2, scrollRectRoot.localPosition.z);
        }

        /// <summary>
        /// Does nothing when no scroll bar helper is assigned.
        /// </summary>
        public void SetScrollTo(float inValue)
        {
            if(null != scrollBarHelper)
            {
                scrollBarHelper.SetScrollValue(inValue);
            }
        }

        public void UnSelectedAll()
        {
            for(int i = 0; i < files.Count; ++i)
            {
                files[i].SetUnSelected();
            }
        }

        public void ShowFileInPreviewSlot(SingleFileData inData)
        {
            // The previous preview is hidden and cleared before the new file is shown.
            fileBrowserRef.HideAndClearPreview();
            fileBrowserRef.ShowFileInPreview(inData);
        }

        /// <summary>
        /// Unlike the other browser calls here, this one is skipped when no browser has been set.
        /// </summary>
        public void MakeParentWindowFocus()
        {
            if (null != fileBrowserRef)
            {
                fileBrowserRef.IsFocus = true;
            }
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            // Only language changes refresh the header labels; other settings and a null event are
            // ignored.
            if (null == inEvent || inEvent.settingItemId != SettingsItemId.Language)
            {
                return;
            }

            SetupL10NTexts();
        }

        /// <summary>
        /// Each header label is optional and is left alone when not assigned.
        /// </summary>
        private void SetupL10NTexts()
        {
            if (null != fileNameTitleText)
            {
                fileNameTitleText.text = LanguageManager.Instance.GetTextValue("STRING_FileBrowser_FileName");
            }

            if (null != fileTypeTitleText)
            {
                fileTypeTitleText.text = LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Type");
            }

            if (null != fileDateTitleText)
            {
                fileDateTitleText.text = LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Date");
            }
        }
    }
}
