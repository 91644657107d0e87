/*
 * A Unity view for a floating annotation note. SetBgCorner clamps two corner points, given in
 * background grid units, and builds a nine-piece background from them; it then places the text,
 * effects, detector collider, buttons and lock icon relative to that background. Speech-to-text
 * results flow in through the content-text methods, and each change is written back to the menu
 * model through GetData and SetData. Hover callbacks decide whether the button row shows, and a
 * five-second unscaled timer hides it once neither hand is hovering. Awake subscribes to the
 * highlight events on the EventBus, and OnDestroy removes the same two handlers.
 */
using HighlightPlus;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting.Session;
using CommonComponent;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRMeeting.Events.Annotation;
using VRUGC;
using VRMeeting.Events.UGC;
// The NORVATEC notes run on the PDS note menu.
using NORVATECNewAnnotationMenuController = VRMeeting.PDS.Tool.Annotation.PDSNewAnnotationMenuController;
using NORVATECNewAnnotationMenuModel = VRMeeting.PDS.Tool.Annotation.PDSNewAnnotationMenuModel;


namespace VRMeeting.NORVATEC.Tool.Annotation {
    /// <summary>
    /// Most decisions depend on state read from menuController, such as IsPublished, IsCurOnHand,
    /// and the dragging, scaling and editing flags. The view itself keeps only the layout corners,
    /// the committed text and the hover flags.
    /// </summary>
    public class NORVATECNewAnnotationMenuView : MonoBehaviour {
        [SerializeField]
        private NORVATECNewAnnotationMenuController menuController;
        [SerializeField]
        private NORVATECNewAnnotationMenuModel menuModel;

        [Header("Root Objs")]
        [SerializeField]
        private Vector2 initSizeUpperLeftCorner = new Vector2(-5, 5);
        [SerializeField]
        private Vector2 initSizeBottomRightCorner = new Vector2(5, -5);
        [SerializeField]
        private GameObject backgroundGo;
        [SerializeField]
        private GameObject canvasRootGo;

        [Header("Components")]
        [SerializeField]
        private Transform bgUpperLeft;
        [SerializeField]
        private Transform bgUpper;
        [SerializeField]
        private Transform bgUpperRight;
        [SerializeField]
        private Transform bgLeft;
        [SerializeField]
        private Transform bgCenter;
        [SerializeField]
        private Transform bgRight;
        [SerializeField]
        private Transform bgBottomLeft;
        [SerializeField]
        private Transform bgBottom;
        [SerializeField]
        private Transform bgBottomRight;

        [SerializeField]
        private TextMeshProUGUI contentText;
        [SerializeField]
        private TextMeshProUGUI ownerNameText;
        [SerializeField]
        private TextMeshProUGUI statusText;
        [SerializeField]
        private RectTransform closeBtn;
        [SerializeField]
        private Transform buttonsRoot;

        [SerializeField]
        private GameObject effectRoot;
        [SerializeField]
        private GameObject draggingEffectRoot;
        [SerializeField]
        private RectTransform draggingEffectLine;
        [SerializeField]
        private GameObject scalingEffectRoot;
        [SerializeField]
        private RectTransform scalingEffectLine;

        [SerializeField]
        private GameObject recordingEffectGo;
        [SerializeField]
        private GameObject errorEffectGo;

        [SerializeField]
        private HighlightEffect highlightEffect;

        [SerializeField]
        private GameObject colliderForLaserPen;

        [SerializeField]
        private Color textNormalColor;
        [SerializeField]
        private Color textDraggingColor;

        /// <summary>
        /// Converts a background local position into a text RectTransform local position. For
        /// example, a bottom edge at y -0.6 puts the owner name at y -150.
        /// </summary>
        private const float ContentTextPosRatioToBg = 250;
        /// <summary>
        /// Converts a background piece scale in grid units into a text rect size. For example, a
        /// center scale of 9 gives a content rect 270 wide.
        /// </summary>
        private const float ContentTextScaleRatioToBg = 30;

        [SerializeField]
        protected IVRWidget[] draggerWidgets = null;
        [SerializeField]
        protected GameObject customCursorForDragging = null;
        [SerializeField]
        protected TextMeshProUGUI customCursorHintText = null;
        [SerializeField]
        protected float customCursorZOffset = -0.006f;

        [SerializeField]
        private GameObject[] blackBlockers = null;
        [SerializeField]
        private GameObject loadingCircleGo = null;
        [SerializeField]
        private GameObject loadingCompleteCheckGo = null;
        [SerializeField]
        private GameObject[] operationBtns = null;
        [SerializeField]
        private GameObject lockIconGo = null;

        [SerializeField]
        private BoxCollider arObjIntersectDetectorCollider;

        /// <summary>
        /// The local-space length of one grid unit. Corner coordinates are multiplied by it to
        /// place pieces, so a corner x of -5 sits at -0.6.
        /// </summary>
        public readonly float BgOneUnit = 0.12f;
        /// <summary>
        /// The committed text. Partial recognition results are shown after it but are not added to
        /// it, so each new partial replaces the previous one rather than piling up.
        /// </summary>
        private string latestWholeResultStr = "";

        /// <summary>
        /// The corners currently in use. They always hold the values after clamping in SetBgCorner,
        /// which the getters below return.
        /// </summary>
        private Vector2 bgUpperLeftCorner = new Vector2(-5, 5);
        private Vector2 bgBottomRightCorner = new Vector2(5, -5);

        /// <summary>
        /// The smallest allowed size. The upper-left x can be at most -3 and y at least 3, and the
        /// bottom-right is mirrored, so the background spans at least 6 units each way.
        /// </summary>
        private Vector2 minBgUpperLeft = new Vector2(-3.0f, 3.0f);
        private Vector2 minBgBottomRight = new Vector2(3.0f, -3.0f);
        /// <summary>
        /// The largest allowed size. Each coordinate stays within 20 units of the origin, so the
        /// background spans at most 40 units each way.
        /// </summary>
        private Vector2 maxBgUpperLeft = new Vector2(-20.0f, 20.0f);
        private Vector2 maxBgBottomRight = new Vector2(20.0f, -20.0f);

        private Transform cachedTrans;


        /// <summary>
        /// One hover flag per hand. The hide timer starts only after both flags have been cleared,
        /// so one hand leaving while the other still hovers keeps the buttons up.
        /// </summary>
        private bool isRightHandHoverStay = false;
        private bool isLeftHandHoverStay = false;

        /// <summary>
        /// The handle of the running hide timer. It is kept so that a new hover enter, or a later
        /// exit, can stop it before it hides the buttons.
        /// </summary>
        private Coroutine delayDisableButtonsCoroutine = null;
        private const float delayDisableButtonsTime = 5.0f;

        /// <summary>
        /// Caches the transform before anything else, because SetupByData relies on cachedTrans.
        /// The cursor hint wording depends on whether the app runs in non-VR mode.
        /// </summary>
        void Awake() {
            cachedTrans = transform;

            if (null != customCursorHintText) {
                if (VRSystem.instance.IsNonVRMode) {
                    customCursorHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_TransformBarMoveBtn_HintText");
                }
                else {
                    customCursorHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_CursorHint_MoveOrRotate");
                }
            }

            EventBus.StartListeningEvent<NORVATECNewAnnotationShowHighlightEffectEvent>(OnNORVATECNewAnnotationShowHighlightEffectEvent);
            EventBus.StartListeningEvent<NORVATECNewAnnotationHideHighlightEffectEvent>(OnNORVATECNewAnnotationHideHighlightEffectEvent);
        }


        /// <summary>
        /// Resets the background to the inspector's starting size. Through SetBgCorner this also
        /// re-lays out all the attached UI.
        /// </summary>
        public void ShowInitSize() {
            SetBgCorner(initSizeUpperLeftCorner, initSizeBottomRightCorner);
        }

        /// <summary>
        /// The recording and error effects exclude each other: showing one hides the other. The
        /// nested call always passes false, which does not call back again, so the two methods
        /// cannot recurse endlessly.
        /// </summary>
        public void ShowRecordingEffect(bool inShow) {
            Debug.Log("[NORVATECNewAnnotationMenuView][ShowRecordingEffect][Enter]");

            if (null != recordingEffectGo) {
                recordingEffectGo.SetActive(inShow);

                if (inShow) {
                    ShowErrorEffect(!inShow);
                }
            }

            Debug.Log("[NORVATECNewAnnotationMenuView][ShowRecordingEffect][Leave]");
        }

        public void ShowErrorEffect(bool inShow) {
            Debug.Log("[NORVATECNewAnnotationMenuView][ShowErrorEffect][Enter]");

            if (null != errorEffectGo) {
                errorEffectGo.SetActive(inShow);

                if (inShow) {
                    ShowRecordingEffect(!inShow);
                }
            }

            Debug.Log("[NORVATECNewAnnotationMenuView][ShowErrorEffect][Leave]");
        }

        /// <summary>
        /// Only toggles the drag outline. Its size is kept up to date by SetBgCorner.
        /// </summary>
        public void ShowDragEffect(bool inShow) {
            Debug.Log("[NORVATECNewAnnotationMenuView][ShowDragEffect][Enter] inShow : " + inShow);

            if (null != draggingEffectRoot) {
                draggingEffectRoot.SetActive(inShow);
            }

            Debug.Log("[NORVATECNewAnnotationMenuView][ShowDragEffect][Leave]");
        }

        public void ShowScalingEffect(bool inShow) {
            Debug.Log("[NORVATECNewAnnotationMenuView][ShowScalingEffect][Enter] inShow : " + inShow);

            if (null != scalingEffectRoot) {
                scalingEffectRoot.SetActive(inShow);
            }

            Debug.Log("[NORVATECNewAnnotationMenuView][ShowScalingEffect][Leave]");
        }

        /// <summary>
        /// Commits a final recognition result. It is joined with one space unless nothing is
        /// committed yet; for example, "Hello" plus "world" gives "Hello world".
        /// </summary>
        public void AppendContentText(string inStr) {
            if(string.IsNullOrEmpty(latestWholeResultStr)) {
                contentText.text = latestWholeResultStr + inStr;
            } else {
                contentText.text = latestWholeResultStr + " " + inStr;
            }

            // The model data is fetched, changed and stored back, so the content field is the only
            // thing this step updates.
            SingleAnnotationData tempData = menuModel.GetData();
            tempData.content = contentText.text;
            menuModel.SetData(tempData);

            // Committing after the model update makes the next partial or final result continue
            // from this text.
            latestWholeResultStr = contentText.text;
        }

        /// <summary>
        /// Shows committed text plus the live partial result, with no separator added.
        /// latestWholeResultStr is left alone, so the next call overwrites this partial instead of
        /// extending it.
        /// </summary>
        public void ReplaceContentTextWhenRecording(string inStr) {
            contentText.text = latestWholeResultStr + inStr;

            SingleAnnotationData tempData = menuModel.GetData();
            tempData.content = contentText.text;
            menuModel.SetData(tempData);
        }

        /// <summary>
        /// Overwrites the whole content and commits it. Later appends therefore build on the new
        /// text, not on anything recognized earlier.
        /// </summary>
        public void ReplaceContentText(string inStr) {
            contentText.text = inStr;
            latestWholeResultStr = contentText.text;

            SingleAnnotationData tempData = menuModel.GetData();
            tempData.content = contentText.text;
            menuModel.SetData(tempData);
        }

        /// <summary>
        /// Returns an empty string instead of failing when the text component is not assigned.
        /// </summary>
        public string GetContentText() {
            if(null != contentText) {
                return contentText.text;
            }

            return string.Empty;
        }

        /// <summary>
        /// Turns a speech-to-text status into a localized status line and the matching effect. The
        /// label and the effect are chosen separately: the label may be remapped, but the switch
        /// below still uses the original status.
        /// </summary>
        public void ShowRecordingStatus(SpeechToTextHandlerProcessingStatus inStatus) {
            Debug.Log(string.Format("[NORVATECNewAnnotationMenuView][ShowRecordingStatus][Enter] inStatus : {0}, GO : {1}", inStatus, menuController.GameObjId));

            string tempStatusStr;

            // A default response with only reason set is built just to get the localization key
            // for this status from ToL10NString.
            SpeechToTextHandlerProcessingResponse tempProcessingResponse = default(SpeechToTextHandlerProcessingResponse);
            tempProcessingResponse.reason = inStatus;
            tempStatusStr = tempProcessingResponse.ToL10NString();

            // 在測試後得知用戶說非常長的句子來辨識時，太久沒發現到聲音會直接觸發這個Error訊息，但結果卻可以正確的被Callback
            if (inStatus == SpeechToTextHandlerProcessingStatus.NotEnoughAudioToProcess) {
                tempProcessingResponse = default(SpeechToTextHandlerProcessingResponse);
                tempProcessingResponse.reason = SpeechToTextHandlerProcessingStatus.Recognizing;
                tempStatusStr = tempProcessingResponse.ToL10NString();
            }

            statusText.text = SmartLocalization.LanguageManager.Instance.GetTextValue(tempStatusStr);
            statusText.gameObject.SetActive(true);

            Debug.Log("[NORVATECNewAnnotationMenuView][ShowRecordingStatus][Leave]");

            // In-progress statuses show the recording effect, failure statuses show the error
            // effect, and any other status clears both. NotEnoughAudioToProcess counts as in
            // progress, which matches its relabelling above.
            switch (inStatus) {
                case SpeechToTextHandlerProcessingStatus.Silence:
                case SpeechToTextHandlerProcessingStatus.VoiceDetected:
                case SpeechToTextHandlerProcessingStatus.Recognizing:
                case SpeechToTextHandlerProcessingStatus.RecognizingPartial:
                case SpeechToTextHandlerProcessingStatus.NotEnoughAudioToProcess:
                    ShowRecordingEffect(true);
                    break;
                case SpeechToTextHandlerProcessingStatus.RecognizingNoResult:
                case SpeechToTextHandlerProcessingStatus.RecognizingError:
                case SpeechToTextHandlerProcessingStatus.MissingRecognitionCallback:
                case SpeechToTextHandlerProcessingStatus.LastMessageNotSupport:
                    ShowErrorEffect(true);
                    break;
                default:
                    ShowRecordingEffect(false);
                    ShowErrorEffect(false);
                    break;
            }
        }

        /// <summary>
        /// Clears the text as well as hiding it, so an old status cannot flash when the object is
        /// shown again.
        /// </summary>
        public void HideRecordingStatus() {
            Debug.Log("[NORVATECNewAnnotationMenuView][HideRecordingStatus][Enter]");

            statusText.text = "";
            statusText.gameObject.SetActive(false);

            Debug.Log("[NORVATECNewAnnotationMenuView][HideRecordingStatus][Leave]");
        }

        /// <summary>
        /// Rebuilds the note from stored data. The saved content becomes the committed text, so
        /// speech appended later continues after it. Both effects are cleared and the corners are
        /// clamped through SetBgCorner.
        /// </summary>
        public void SetupByData(SingleAnnotationData inData) {
            Debug.Log("[NORVATECNewAnnotationMenuView][SetupByData][Enter]");

            // Position and rotation are applied in world space, while scale is applied as local
            // scale.
            cachedTrans.position = new Vector3(inData.posX, inData.posY, inData.posZ);
            cachedTrans.eulerAngles = new Vector3(inData.rotEulerX, inData.rotEulerY, inData.rotEulerZ);
            cachedTrans.localScale = new Vector3(inData.scaleX, inData.scaleY, inData.scaleZ);

            contentText.text = inData.content;
            latestWholeResultStr = contentText.text;
            ownerNameText.text = inData.ownerName;

            ShowRecordingEffect(false);
            ShowErrorEffect(false);

            Vector2 tempUpperLeft = new Vector2(inData.upperLeftCornerX, inData.upperLeftCornerY);
            Vector2 tempBottomRight = new Vector2(inData.bottomRightCornerX, inData.bottomRightCornerY);
            SetBgCorner(tempUpperLeft, tempBottomRight);

            // A non-empty editingUserId locks the note. The lock icon shows, the buttons are
            // hidden, dragging and scaling are disabled, the blockers cover the note and the
            // operation buttons are turned off. Only then is the editor sorted into self or other.
            if (!string.IsNullOrEmpty(inData.editingUserId)) {
                Debug.Log("[NORVATECNewAnnotationMenuView][SetupByData] This annotation is editing, inData.editingUserId: " + inData.editingUserId + ", self id : " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);

                this.ShowLockIconGo(true);

                this.ShowCloseBtn(false);                    
                this.menuController.SetEnableDragAndScale(false);
                this.ShowBlackBlockers(true);
                this.SetOperationBtnsActivate(false);

                // A match is a substring test against the local user's id, and it needs that id to
                // be non-empty. This method only ever sets these two flags to true; it never
                // clears them.
                if (!string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.Id) &&
                    inData.editingUserId.Contains(VRMeetingDataManager.instance.UsersData.Me.Profile.Id)) {

                    this.menuController.IsEditingBySelf = true;
                }
                else {
                    this.menuController.IsEditingByOther = true;
                }                
            }

            Debug.Log("[NORVATECNewAnnotationMenuView][SetupByData][Leave]");
        }

        /// <summary>
        /// Reacts only to a published note that is not currently held. It cancels any pending hide,
        /// so a quick exit followed by a re-enter keeps the buttons, and then broadcasts the hover
        /// to other listeners.
        /// </summary>
        public void OnSingleHandHoverEnter(Hand inHand, InputInfo inInfo) {
            if (null != menuController && menuController.IsPublished && !menuController.IsCurOnHand) {
                if(null != delayDisableButtonsCoroutine) {
                    StopCoroutine(delayDisableButtonsCoroutine);
                    delayDisableButtonsCoroutine = null;
                }

                EventBus.TriggerEvent(new NORVATECNewAnnotationHoverEnterEvent(inHand, inInfo));
            }
        }

        /// <summary>
        /// While another user is editing, hovering does nothing. Otherwise it records the hovering
        /// hand and shows the buttons, but only when no drag or scale by anyone is in progress.
        /// </summary>
        public void OnSingleHandHoverStay(Hand inHand, InputInfo inInfo) {
            if (null != menuController) {
                if(menuController.IsEditingByOther) {
                    // Do nothing
                    return;
                }

                if (menuController.IsPublished && !menuController.IsCurOnHand) {
                    if (Hand.RIGHT == inHand) {
                        isRightHandHoverStay = true;
                    }
                    if (Hand.LEFT == inHand) {
                        isLeftHandHoverStay = true;
                    }

                    if(!menuController.IsDraggingByOther && !menuController.IsScalingByOther && !menuController.IsDraggingBySelf && !menuController.IsScalingBySelf) {
                        ShowCloseBtn(true);
                    }                    
                }
            }
        }



        /// <summary>
        /// Moves the custom drag cursor to the point where the hovering controller's ray hits. Any
        /// hand value other than RIGHT reads the left controller.
        /// </summary>
        public void OnSingleHandHoverStayForDraggingCursor(Hand inHand, InputInfo inInfo) {
            if (menuController.IsDraggingBySelf && customCursorForDragging.activeSelf) {
                ControllerInfo tempInfo;

                if (inHand == Hand.RIGHT) {
                    tempInfo = inInfo.RightControl;
                }
                else {
                    tempInfo = inInfo.LeftControl;
                }

                if(tempInfo.raycastHit.HasValue){
                    // The world hit point is set first. The local z is then forced to
                    // customCursorZOffset, -0.006 by default, so the cursor always sits at a fixed
                    // depth in its parent's local space.
                    customCursorForDragging.transform.position = tempInfo.raycastHit.Value.point;
                    customCursorForDragging.transform.localPosition = new Vector3(customCursorForDragging.transform.localPosition.x, customCursorForDragging.transform.localPosition.y, customCursorZOffset);
                }
            }
        }

        /// <summary>
        /// Clears the flag for the hand that left. When no hand is left hovering, the hide timer
        /// restarts from zero, so only the last exit starts the five-second countdown.
        /// </summary>
        public void OnSingleHandHoverExit(Hand inHand, InputInfo inInfo) {
            if (null != menuController) {
                if (Hand.RIGHT == inHand) {
                    isRightHandHoverStay = false;
                }
                if (Hand.LEFT == inHand) {
                    isLeftHandHoverStay = false;
                }

                if (!isRightHandHoverStay && !isLeftHandHoverStay) {
                    if(null != delayDisableButtonsCoroutine) {
                        StopCoroutine(delayDisableButtonsCoroutine);
                        delayDisableButtonsCoroutine = null;
                    }

                    delayDisableButtonsCoroutine = StartCoroutine(DelayDisableButtons(delayDisableButtonsTime));
                }
            }
        }

        /// <summary>
        /// Counts with unscaled delta time, so the delay still runs when Time.timeScale is 0. It
        /// then asks ShowCloseBtn to hide, which is ignored if the view has become hidden or the
        /// note is held.
        /// </summary>
        private IEnumerator DelayDisableButtons(float inDelay) {
            float tempTimer = 0.0f;

            while (tempTimer < inDelay) {
                tempTimer += Time.unscaledDeltaTime;

                yield return null;
            }

            ShowCloseBtn(false);
        }

        /// <summary>
        /// Toggles the whole buttonsRoot, not only the close button. An unpublished or held note
        /// always hides the row, whatever isShow says, and SetActive is called only when the state
        /// actually changes.
        /// </summary>
        public void ShowCloseBtn(bool isShow) {
            if(null == buttonsRoot) {
                Debug.LogError("[NORVATECNewAnnotationMenuView][ShowCloseBtn] buttonsRoot is null");
                return;
            }

            if (!menuController.IsPublished || menuController.IsCurOnHand) {
                buttonsRoot.gameObject.SetActive(false);
                return;
            }

            if (buttonsRoot.gameObject.activeSelf != isShow) {
                buttonsRoot.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// Clamps the corners and lays out everything tied to the background size. For example,
        /// (-1, 25) and (30, -2) become (-3, 20) and (20, -3). Callers should read the result back
        /// through the getters, not assume their input was kept.
        /// </summary>
        public void SetBgCorner(Vector2 inUpperLeft, Vector2 inBottomRight) {
            Debug.Log("[NORVATECNewAnnotationMenuView][SetBgCorner] inUpperLeft : " + inUpperLeft + ", inBottomRight : " + inBottomRight);

            bgUpperLeftCorner = inUpperLeft;
            bgBottomRightCorner = inBottomRight;

            // The first four checks enforce the minimum size and the next four enforce the
            // maximum. A coordinate can only be moved by one of the two sets, because the limits
            // never overlap.
            if (bgUpperLeftCorner.x > minBgUpperLeft.x) {
                bgUpperLeftCorner.x = minBgUpperLeft.x;
            }
            if (bgUpperLeftCorner.y < minBgUpperLeft.y) {
                bgUpperLeftCorner.y = minBgUpperLeft.y;
            }

            if (bgBottomRightCorner.x < minBgBottomRight.x) {
                bgBottomRightCorner.x = minBgBottomRight.x;
            }
            if (bgBottomRightCorner.y > minBgBottomRight.y) {
                bgBottomRightCorner.y = minBgBottomRight.y;
            }

            if (bgUpperLeftCorner.x < maxBgUpperLeft.x) {
                bgUpperLeftCorner.x = maxBgUpperLeft.x;
            }
            if (bgUpperLeftCorner.y > maxBgUpperLeft.y) {
                bgUpperLeftCorner.y = maxBgUpperLeft.y;
            }

            if (bgBottomRightCorner.x > maxBgBottomRight.x) {
                bgBottomRightCorner.x = maxBgBottomRight.x;
            }
            if (bgBottomRightCorner.y < maxBgBottomRight.y) {
                bgBottomRightCorner.y = maxBgBottomRight.y;
            }

            // 由於BottomRight右下角多減掉與目前的UpperLeft(位置)，並單位換算後，比較BottomRight的Size, 但左上角本身不該被此影響，故要加回原有的長寬均為1個單位
            bgUpperLeft.localPosition = new Vector3(bgUpperLeftCorner.x * BgOneUnit, bgUpperLeftCorner.y * BgOneUnit, 0);
            // Edge and center pieces sit at the midpoint between the corners and are stretched to
            // the span minus one unit. For corners (-5, 5) and (5, -5), bgUpper sits at (0, 0.6)
            // with x scale 9, and bgCenter has scale (9, 9).
            bgUpper.localPosition = new Vector3((bgUpperLeftCorner.x + bgBottomRightCorner.x) * BgOneUnit / 2.0f, bgUpperLeftCorner.y * BgOneUnit, 0);
            bgUpper.localScale = new Vector3(bgBottomRightCorner.x - bgUpperLeftCorner.x - 1, 1, 1);
            bgUpperRight.localPosition = new Vector3(bgBottomRightCorner.x * BgOneUnit, bgUpperLeftCorner.y * BgOneUnit, 0);

            bgLeft.localPosition = new Vector3(bgUpperLeftCorner.x * BgOneUnit, (bgUpperLeftCorner.y + bgBottomRightCorner.y) * BgOneUnit / 2.0f, 0);
            bgLeft.localScale = new Vector3(bgUpperLeftCorner.y - bgBottomRightCorner.y - 1, 1, 1);
            bgCenter.localPosition = new Vector3((bgUpperLeftCorner.x + bgBottomRightCorner.x) * BgOneUnit / 2.0f, (bgUpperLeftCorner.y + bgBottomRightCorner.y) * BgOneUnit / 2.0f, 0);
            bgCenter.localScale = new Vector3(bgBottomRightCorner.x - bgUpperLeftCorner.x - 1, bgUpperLeftCorner.y - bgBottomRightCorner.y - 1, 1);
            bgRight.localPosition = new Vector3(bgBottomRightCorner.x * BgOneUnit, (bgUpperLeftCorner.y + bgBottomRightCorner.y) * BgOneUnit / 2.0f, 0);
            bgRight.localScale = new Vector3(bgUpperLeftCorner.y - bgBottomRightCorner.y - 1, 1, 1);

            bgBottomLeft.localPosition = new Vector3(bgUpperLeftCorner.x * BgOneUnit, bgBottomRightCorner.y * BgOneUnit, 0);
            bgBottom.localPosition = new Vector3((bgUpperLeftCorner.x + bgBottomRightCorner.x) * BgOneUnit / 2.0f, bgBottomRightCorner.y * BgOneUnit, 0);
            bgBottom.localScale = new Vector3(bgBottomRightCorner.x - bgUpperLeftCorner.x - 1, 1, 1);
            bgBottomRight.localPosition = new Vector3(bgBottomRightCorner.x * BgOneUnit, bgBottomRightCorner.y * BgOneUnit, 0);


            // 用於被拿起的過程中，讓從天空垂下的Ray可以與ARObj相交的範圍
            arObjIntersectDetectorCollider.center = new Vector3((bgUpperLeftCorner.x + bgBottomRightCorner.x) * BgOneUnit / 2.0f, (bgUpperLeftCorner.y + bgBottomRightCorner.y) * BgOneUnit / 2.0f, 0);
            arObjIntersectDetectorCollider.size = new Vector3(bgBottomRightCorner.x - bgUpperLeftCorner.x - 1, bgUpperLeftCorner.y - bgBottomRightCorner.y - 1, 1) * 0.15f;

            // The content text fills the center piece. A center scale of 9 by 9 gives a 270 by 270
            // rect, centered at the center position times 250.
            contentText.rectTransform.sizeDelta = new Vector2(bgCenter.localScale.x * ContentTextScaleRatioToBg, bgCenter.localScale.y * ContentTextScaleRatioToBg);
            contentText.rectTransform.localPosition = new Vector3(bgCenter.localPosition.x * ContentTextPosRatioToBg, bgCenter.localPosition.y * ContentTextPosRatioToBg, contentText.rectTransform.localPosition.z);
            // The owner name and status text share the bottom edge position. The status rect
            // copies the owner name's height and z, so both lines overlap there.
            ownerNameText.rectTransform.sizeDelta = new Vector2(bgCenter.localScale.x * ContentTextScaleRatioToBg, ownerNameText.rectTransform.sizeDelta.y);
            ownerNameText.rectTransform.localPosition = new Vector3(bgBottom.localPosition.x * ContentTextPosRatioToBg, bgBottom.localPosition.y * ContentTextPosRatioToBg, ownerNameText.rectTransform.localPosition.z);
            statusText.rectTransform.sizeDelta = new Vector2(bgCenter.localScale.x * ContentTextScaleRatioToBg, ownerNameText.rectTransform.sizeDelta.y);
            statusText.rectTransform.localPosition = new Vector3(bgBottom.localPosition.x * ContentTextPosRatioToBg, bgBottom.localPosition.y * ContentTextPosRatioToBg, ownerNameText.rectTransform.localPosition.z);

            // The effect root is placed at bgCenter's position in background units, without the
            // text ratio, because it is positioned in the background's own space.
            effectRoot.transform.localPosition = new Vector3(bgCenter.localPosition.x, bgCenter.localPosition.y, bgCenter.localPosition.z);

            // The outline is the full span, not span minus one, times 30 plus a 60 margin. For a
            // span of 10 that gives 360 by 360.
            draggingEffectLine.sizeDelta = new Vector2((bgBottomRightCorner.x - bgUpperLeftCorner.x) * ContentTextScaleRatioToBg + 60, (bgUpperLeftCorner.y - bgBottomRightCorner.y) * ContentTextScaleRatioToBg + 60);
            scalingEffectLine.sizeDelta = new Vector2((bgBottomRightCorner.x - bgUpperLeftCorner.x) * ContentTextScaleRatioToBg + 60, (bgUpperLeftCorner.y - bgBottomRightCorner.y) * ContentTextScaleRatioToBg + 60);

            // The effect scale comes from the bottom-right x and upper-left y, each minus 0.24.
            // For corners (-5, 5) and (5, -5) that gives 4.76 by 4.76.
            recordingEffectGo.transform.localScale = new Vector3(bgBottomRightCorner.x - BgOneUnit * 2, bgUpperLeftCorner.y - BgOneUnit * 2, recordingEffectGo.transform.localScale.z);
            errorEffectGo.transform.localScale = new Vector3(bgBottomRightCorner.x - BgOneUnit * 2, bgUpperLeftCorner.y - BgOneUnit * 2, errorEffectGo.transform.localScale.z);

            // The button row sits 80 units below the owner-name position and keeps the close
            // button's z.
            buttonsRoot.localPosition = new Vector3(bgBottom.localPosition.x * ContentTextPosRatioToBg, bgBottom.localPosition.y * ContentTextPosRatioToBg - 80, closeBtn.localPosition.z);

            // The lock icon sits at the top edge's center, using background units directly, like
            // effectRoot.
            lockIconGo.transform.localPosition = new Vector3(bgUpper.localPosition.x, bgUpper.localPosition.y, lockIconGo.transform.localPosition.z);
        }

        /// <summary>
        /// Returns the clamped corner, which can differ from the value last passed to SetBgCorner.
        /// </summary>
        public Vector2 GetBgUpperLeftCorner() {
            return bgUpperLeftCorner;
        }

        public Vector2 GetBgBottomRightCorner() {
            return bgBottomRightCorner;
        }

        /// <summary>
        /// Returns the smallest-size limit for the upper-left corner, (-3, 3) unless changed in
        /// code.
        /// </summary>
        public Vector2 GetMinBgUpperLeft() {
            return minBgUpperLeft;
        }

        /// <summary>
        /// Returns the smallest-size limit for the bottom-right corner, the mirror of the
        /// upper-left limit.
        /// </summary>
        public Vector2 GetMinBgBottomRight() {
            return minBgBottomRight;
        }

        /// <summary>
        /// Both roots are toggled together. Each is skipped on its own if it is not assigned.
        /// </summary>
        public void SetVisible(bool inVisible) {
            if (null != backgroundGo) {
                backgroundGo.SetActive(inVisible);
            }

            if (null != canvasRootGo) {
                canvasRootGo.SetActive(inVisible);
            }
        }

        /// <summary>
        /// Visibility is judged from backgroundGo alone, and it is read without a null check.
        /// </summary>
        public bool IsVisible() {
            return backgroundGo.activeSelf;
        }

        /// <summary>
        /// Toggles the separate object whose collider the laser pen uses.
        /// </summary>
        public void SetLaserPenColliderEnable(bool inEnable) {
            if(null != colliderForLaserPen) {
                colliderForLaserPen.SetActive(inEnable);
            }
        }

        /// <summary>
        /// The normal and dragging colors apply to the content and owner-name text only. The status
        /// text keeps its color.
        /// </summary>
        public void SetTextToNormalColor() {
            contentText.color = textNormalColor;
            ownerNameText.color = textNormalColor;
        }

        public void SetTextToDraggingColor() {
            contentText.color = textDraggingColor;
            ownerNameText.color = textDraggingColor;
        }

        /// <summary>
        /// Passes the same flag to every assigned dragger widget's SetHideCursor and toggles the
        /// custom cursor to match. Null widgets are skipped.
        /// </summary>
        public void ShowDraggingCursor(bool inShow) {
            Debug.Log("[NORVATECNewAnnotationMenuView][ShowDraggingCursor] inShow : " + inShow);

            if (null != draggerWidgets) {
                for (int i = 0; i < draggerWidgets.Length; i++) {
                    if (null != draggerWidgets[i]) {
                        draggerWidgets[i].SetHideCursor(inShow);
                    }
                }
            }

            if (null != customCursorForDragging) {
                customCursorForDragging.SetActive(inShow);
            }
        }

        /// <summary>
        /// Shows or hides every blocker; SetGosActive skips a null array or null entries.
        /// </summary>
        public void ShowBlackBlockers(bool inShow) {
            Debug.Log("[NORVATECNewAnnotationMenuView][ShowBlackBlockers] inShow : " + inShow);

            SetGosActive(ref blackBlockers, inShow);
        }

        /// <summary>
        /// Turns every operation button on or off through the same SetGosActive helper.
        /// </summary>
        public void SetOperationBtnsActivate(bool inActive) {
            Debug.Log("[NORVATECNewAnnotationMenuView][SetOperationBtnsActivate] inShow : " + inActive);

            SetGosActive(ref operationBtns, inActive);
        }

        /// <summary>
        /// Calls SetActive only on entries whose state differs from the requested one.
        /// </summary>
        private void SetGosActive(ref GameObject[] inGos, bool inActive) {
            if (null != inGos) {
                for (int i = 0; i < inGos.Length; i++) {
                    if(null != inGos[i]) {
                        if (inGos[i].activeSelf != inActive) {
                            inGos[i].SetActive(inActive);
                        }
                    }                    
                }
            }
        }


        /// <summary>
        /// Like the check and lock helpers below, this does nothing when the object is not assigned
        /// and calls SetActive only on an actual change.
        /// </summary>
        public void ShowCircleGo(bool inShow) {
            if(null != loadingCircleGo) {
                if(loadingCircleGo.activeSelf != inShow) {
                    loadingCircleGo.SetActive(inShow);
                }
            }
        }

        public void ShowCheckGo(bool inShow) {
            if (null != loadingCompleteCheckGo) {
                if (loadingCompleteCheckGo.activeSelf != inShow) {
                    loadingCompleteCheckGo.SetActive(inShow);
                }
            }
        }

        public void ShowLockIconGo(bool inShow) {
            if (null != lockIconGo) {
                if (lockIconGo.activeSelf != inShow) {
                    lockIconGo.SetActive(inShow);
                }
            }
        }



        /// <summary>
        /// Removes exactly the two handlers added in Awake, so a destroyed view no longer receives
        /// highlight events.
        /// </summary>
        void OnDestroy() {
            EventBus.StopListeningEvent<NORVATECNewAnnotationShowHighlightEffectEvent>(OnNORVATECNewAnnotationShowHighlightEffectEvent);
            EventBus.StopListeningEvent<NORVATECNewAnnotationHideHighlightEffectEvent>(OnNORVATECNewAnnotationHideHighlightEffectEvent);
        }

        /// <summary>
        /// The event payload is not read, so every view that is listening enables its highlight on
        /// every broadcast of this event.
        /// </summary>
        private void OnNORVATECNewAnnotationShowHighlightEffectEvent(NORVATECNewAnnotationShowHighlightEffectEvent inEvent) {
            Debug.Log("[NORVATECNewAnnotationMenuView][OnNORVATECNewAnnotationShowHighlightEffectEvent][Enter]");

            if (null != highlightEffect) {
                highlightEffect.enabled = true;
            }

            Debug.Log("[NORVATECNewAnnotationMenuView][OnNORVATECNewAnnotationShowHighlightEffectEvent][Leave]");
        }

        /// <summary>
        /// Like the show handler, this reacts to every broadcast and only disables the
        /// HighlightEffect component.
        /// </summary>
        private void OnNORVATECNewAnnotationHideHighlightEffectEvent(NORVATECNewAnnotationHideHighlightEffectEvent inEvent) {
            Debug.Log("[NORVATECNewAnnotationMenuView][OnNORVATECNewAnnotationHideHighlightEffectEvent][Enter]");

            if (null != highlightEffect) {
                highlightEffect.enabled = false;
            }

            Debug.Log("[NORVATECNewAnnotationMenuView][OnNORVATECNewAnnotationHideHighlightEffectEvent][Leave]");
        }
    }
}
