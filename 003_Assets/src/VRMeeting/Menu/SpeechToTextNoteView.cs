using System;
using System.Collections;
using TMPro;
using UnityEngine;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the speech to text note: the recognized text, the recording / processing lines and status, the private /
    /// public switch, the language selection, the confirm panels (clear, create new), the loading cover and the dragging.
    /// </summary>
    public class SpeechToTextNoteView : NoteView
    {
        [SerializeField] private TMP_Text innerText = null;
        [SerializeField] private TMP_Text statusText = null;
        [SerializeField] private TMP_Text languageText = null;
        [SerializeField] private TMP_Text loadingText = null;
        /// <summary>
        /// Upper limit of characters for the note. It is only exposed through TextNumMax; this view
        /// does not cut the text itself.
        /// </summary>
        [SerializeField] private int textNumMax = 500;

        [SerializeField] private GameObject recordingRedline = null;
        [SerializeField] private GameObject processingBlueline = null;
        [SerializeField] private GameObject loadingRoot = null;
        [SerializeField] private GameObject draggingIndicators = null;

        [SerializeField] private GameObject privateSelectedObj = null;
        [SerializeField] private GameObject privateUnselectedObj = null;
        [SerializeField] private GameObject publicSelectedObj = null;
        [SerializeField] private GameObject publicUnselectedObj = null;
        [SerializeField] private GameObject othersPublicObj = null;

        [SerializeField] private GameObject languageSelectionUi = null;
        [SerializeField] private GameObject clearBtn = null;
        [SerializeField] private GameObject closeBtn = null;
        [SerializeField] private GameObject createNewBtn = null;
        [SerializeField] private GameObject languageSelectionBtn = null;

        private CommonConfirmMessageMenuController createNewConfirmDialog;
        private CommonConfirmMessageMenuController clearConfirmDialog;

        private Action<object> startDraggingCb;
        private Action<object> endDraggingCb;
        /// <summary>
        /// isDragging is true only between start and end of a drag. isDragged stays true once set,
        /// because nothing in this class clears it.
        /// </summary>
        private bool isDragging = false;
        private bool isDragged = false;
        /// <summary>
        /// Handle of the pending delayed show or hide, kept so that a newer call can cancel it.
        /// </summary>
        private Coroutine languageSelectionCoroutine;
        private string innerString = string.Empty;

        public string InnerString
        {
            get { return innerString; }
            set
            {
                // A null value is stored as empty, so the getter never returns null. The label is
                // updated only when it is bound.
                innerString = value ?? string.Empty;
                if (innerText != null)
                {
                    innerText.text = innerString;
                }
            }
        }

        public int TextNumMax
        {
            get { return textNumMax; }
        }

        public string StatusText
        {
            // With no bound text, the getter reads empty and the setter drops the value.
            get { return statusText != null ? statusText.text : string.Empty; }
            set
            {
                if (statusText != null)
                {
                    statusText.text = value;
                }
            }
        }

        public void ClearStatusText()
        {
            StatusText = string.Empty;
        }

        #region Recording lines
        /// <summary>
        /// The red and the blue line are mutually exclusive, so each of these calls sets both of
        /// them.
        /// </summary>
        public void ShowRecordingRedline()
        {
            SetActive(recordingRedline, true);
            SetActive(processingBlueline, false);
        }

        public void ShowProcessingBlueLine()
        {
            SetActive(recordingRedline, false);
            SetActive(processingBlueline, true);
        }

        /// <summary>
        /// Turns off both the red and the blue line.
        /// </summary>
        public void HideRecordinRedline()
        {
            SetActive(recordingRedline, false);
            SetActive(processingBlueline, false);
        }
        #endregion

        #region Private / public
        /// <summary>
        /// Each state sets all five privacy objects, so no mark from the previous state stays
        /// visible.
        /// </summary>
        public void SetAsPrivateSelected()
        {
            SetPrivacyObjs(true, false, false, true, false);
        }

        public void SetAsPrivateUnSelected()
        {
            SetPrivacyObjs(false, true, false, true, false);
        }

        public void SetAsPublicSelected()
        {
            SetPrivacyObjs(false, true, true, false, false);
        }

        public void SetAsPublicUnSelected()
        {
            SetPrivacyObjs(true, false, false, true, false);
        }

        // A public note of someone else: no switch, only the public mark.
        public void SetAsOthersPublic()
        {
            SetPrivacyObjs(false, false, false, false, true);
        }

        /// <summary>
        /// Exactly the flags passed as true are shown; all the others are hidden.
        /// </summary>
        private void SetPrivacyObjs(bool privateSelected, bool privateUnselected, bool publicSelected, bool publicUnselected, bool othersPublic)
        {
            SetActive(privateSelectedObj, privateSelected);
            SetActive(privateUnselectedObj, privateUnselected);
            SetActive(publicSelectedObj, publicSelected);
            SetActive(publicUnselectedObj, publicUnselected);
            SetActive(othersPublicObj, othersPublic);
        }
        #endregion

        #region Language selection
        /// <summary>
        /// The label shows the enum member name as it is, not a localized text.
        /// </summary>
        public void SelectLanguage(LanguageCode inLangCode)
        {
            if (languageText != null)
            {
                languageText.text = inLangCode.ToString();
            }
        }

        public bool IsLanguageSelectionUiShow()
        {
            // Uses activeSelf, so it reports the list's own flag even while a parent is hidden.
            return languageSelectionUi != null && languageSelectionUi.activeSelf;
        }

        // Shows the language list at once, or hides it after the delay (the time of the button animation).
        public void ShowLanguageSelectionUi(bool show, float delay)
        {
            if (languageSelectionUi == null)
            {
                return;
            }
            // A pending delayed change is cancelled first, so an older hide cannot undo a newer
            // show.
            if (languageSelectionCoroutine != null)
            {
                StopCoroutine(languageSelectionCoroutine);
                languageSelectionCoroutine = null;
            }
            // A coroutine cannot be started on an inactive object, so in that case the change is
            // applied at once. A zero or negative delay is also applied at once.
            if (delay <= 0f || !gameObject.activeInHierarchy)
            {
                languageSelectionUi.SetActive(show);
                return;
            }
            languageSelectionCoroutine = StartCoroutine(SetActiveAfter(languageSelectionUi, show, delay));
        }

        /// <summary>
        /// Clears the stored handle when done, so a later call does not try to stop a finished
        /// coroutine.
        /// </summary>
        private IEnumerator SetActiveAfter(GameObject target, bool active, float delay)
        {
            yield return new WaitForSeconds(delay);
            target.SetActive(active);
            languageSelectionCoroutine = null;
        }
        #endregion

        #region Confirm dialogs
        /// <summary>
        /// A newly set dialog always starts hidden.
        /// </summary>
        public void SetCreateNewConfirmDialog(CommonConfirmMessageMenuController inDialog)
        {
            createNewConfirmDialog = inDialog;
            ShowCreateNewConfirmUi(false);
        }

        public void SetClearConfirmDialog(CommonConfirmMessageMenuController inDialog)
        {
            clearConfirmDialog = inDialog;
            ShowClearConfirmUi(false);
        }

        public bool IsCreateNewConfirmUiShow()
        {
            return createNewConfirmDialog != null && createNewConfirmDialog.gameObject.activeSelf;
        }

        public bool IsClearConfirmUiShow()
        {
            return clearConfirmDialog != null && clearConfirmDialog.gameObject.activeSelf;
        }

        public void ShowCreateNewConfirmUi(bool show)
        {
            if (createNewConfirmDialog != null)
            {
                createNewConfirmDialog.gameObject.SetActive(show);
            }
        }

        public void ShowClearConfirmUi(bool show)
        {
            if (clearConfirmDialog != null)
            {
                clearConfirmDialog.gameObject.SetActive(show);
            }
        }
        #endregion

        #region Buttons and loading
        public void SetClearBtnEnable(bool enable)
        {
            SetActive(clearBtn, enable);
        }

        public void SetCloseBtnEnable(bool enable)
        {
            SetActive(closeBtn, enable);
        }

        public void SetCreateNewBtnEnable(bool enable)
        {
            SetActive(createNewBtn, enable);
        }

        public void SetLanguageSelectionBtnEnable(bool enable)
        {
            SetActive(languageSelectionBtn, enable);
        }

        public void SetLoadingText(string inText)
        {
            if (loadingText != null)
            {
                loadingText.text = inText;
            }
        }

        public void ShowLoading(bool show)
        {
            SetActive(loadingRoot, show);
        }
        #endregion

        #region Dragging
        /// <summary>
        /// These are multicast delegates. Registering the same callback twice makes it fire twice,
        /// and each removal takes off one copy.
        /// </summary>
        public void RegStartDraggingCb(Action<object> inCb)
        {
            startDraggingCb += inCb;
        }

        public void UnRegStartDraggingCb(Action<object> inCb)
        {
            startDraggingCb -= inCb;
        }

        public void RegEndDraggingCb(Action<object> inCb)
        {
            endDraggingCb += inCb;
        }

        public void UnRegEndDraggingCb(Action<object> inCb)
        {
            endDraggingCb -= inCb;
        }

        // Called by the drag handle of the note with the dragging hand.
        public void OnStartDragging(object inHand)
        {
            isDragging = true;
            isDragged = true;
            startDraggingCb?.Invoke(inHand);
        }

        /// <summary>
        /// Only isDragging is cleared, so the note still counts as dragged after the drag ends.
        /// </summary>
        public void OnEndDragging(object inHand)
        {
            isDragging = false;
            endDraggingCb?.Invoke(inHand);
        }

        public bool IsDragging()
        {
            return isDragging;
        }

        // A dragged note stays where it was put instead of following the genie menu.
        public bool IsDragged()
        {
            return isDragged;
        }

        /// <summary>
        /// Sets the dragged flag without any drag, so the note stops following the genie menu. No
        /// dragging callback fires.
        /// </summary>
        public void ForceSetDraggedAndNotFollowGenie()
        {
            isDragged = true;
        }

        public void ShowDraggingIndicators()
        {
            SetActive(draggingIndicators, true);
        }

        public void HideDraggingIndicators()
        {
            SetActive(draggingIndicators, false);
        }
        #endregion

        /// <summary>
        /// Unset references are skipped, so a prefab may leave any of these objects empty.
        /// </summary>
        private static void SetActive(GameObject target, bool active)
        {
            if (target != null)
            {
                target.SetActive(active);
            }
        }
    }
}
