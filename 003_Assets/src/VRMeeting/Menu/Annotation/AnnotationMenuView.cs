/*
 * Drives the visible part of a floating speech-to-text note. It lays out a nine-piece background
 * and an eight-piece outline from two corner points. It keeps a measured hidden copy of the text
 * in step with a displayed copy, and places the title, status, owner name and hint around the
 * background. Content and status arrive as EventBus events filtered by this GameObject's instance
 * id; each text change resets and measures the dummy text a frame later, can resize the frame to
 * fit, and two frames later copies the dummy into the shown text. The stored corners are shared
 * state: SetBgCorner and SetOutlineFrameCorner check them against min and max rectangles, and the
 * outline animations (DOTween edge tweens, frame-stepped corner scaling, corner clips) start from
 * them. Placement follows either a followed transform or a fixed offset from the camera rig root,
 * and hover callbacks show or hide the close and language buttons.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using DG.Tweening;
using CommonComponent;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.TeleportEvents;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRMeeting.Menu.Annotation
{
    /// <summary>
    /// The serialized references below must be assigned in the inspector; most members use them
    /// without null checks, and only backgroundGo, closeBtnGo, laserPenCollider, langSelectionUiGo
    /// and menuController are checked in some places.
    /// </summary>
    public class AnnotationMenuView : MonoBehaviour
    {
        #region inspector value
        /// <summary>
        /// Local-space length of one corner unit: every corner coordinate is multiplied by it when
        /// placed, so the init upper-left corner (-10, 3.7) lands at (-0.8, 0.296).
        /// </summary>
        public readonly float BgOneUnit = 0.08f;

        //original value of bg frame corner
        [SerializeField]
        private Vector2 initBgUpperLeftCorner = new Vector2(-10f, 3.7f);

        /// <summary>
        /// With the upper-left corner above, the init rectangle is 20 by 7.4 units, area 148, which
        /// ExecuteResizeBgLogic uses as its threshold when the note isn't released.
        /// </summary>
        [SerializeField]
        private Vector2 initBgBottomRightCorner = new Vector2(10f, -3.7f);

        //original value of outline frame corner
        [SerializeField]
        private Vector2 initOutlineUpperLeftCorner = new Vector2(-10f, 3.7f);

        [SerializeField]
        private Vector2 initOutlineBottomRightCorner = new Vector2(10f, -3.7f);

        //small value of bg frame corner
        [SerializeField]
        private Vector2 smallBgUpperLeftCorner = new Vector2(-5f, 1.85f);

        /// <summary>
        /// The small rectangle is 10 by 3.7 units, area 37, the threshold ExecuteResizeBgLogic uses
        /// when the note is released.
        /// </summary>
        [SerializeField]
        private Vector2 smallBgBottomRightCorner = new Vector2(5f, -1.85f);

        //small value of outline frame corner
        [SerializeField]
        private Vector2 smallOutlineUpperLeftCorner = new Vector2(-5f, 1.85f);

        /// <summary>
        /// Applied together with the small bg corners when a released note's content is small
        /// enough.
        /// </summary>
        [SerializeField]
        private Vector2 smallOutlineBottomRightCorner = new Vector2(5f, -1.85f);

        //optional value of bg frame corner
        [SerializeField]
        private Vector2 bigBgUpperLeftCorner = new Vector2(-15f, 7.4f);

        /// <summary>
        /// The big rectangle (30 by 14.8, area 444) feeds only its width-to-height ratio of about
        /// 2.03 into the free-size computation and a log line; its corners are never applied
        /// directly.
        /// </summary>
        [SerializeField]
        private Vector2 bigBgBottomRightCorner = new Vector2(15f, -7.4f);

        //optional value of outline frame corner
        [SerializeField]
        private Vector2 bigOutlineUpperLeftCorner = new Vector2(-15f, 7.4f);

        [SerializeField]
        private Vector2 bigOutlineBottomRightCorner = new Vector2(15f, -7.4f);

        //offset of outline dragging scaling
        [SerializeField]
        private Vector2 outlineCanDragScalingOffsetUl = new Vector2(-0.5f, 0.5f);

        /// <summary>
        /// Together with the Ul offset above, added to the bg corners by
        /// PlayOutlineFrameScaleUpAnim, so the outline grows half a unit beyond the background on
        /// every side.
        /// </summary>
        [SerializeField]
        private Vector2 outlineCanDragScalingOffsetBr = new Vector2(0.5f, -0.5f);

        /// <summary>
        /// Supplies the control mode (GetIsControlledByPds), the publish state and the dragging and
        /// scaling flags that decide placement and button visibility.
        /// </summary>
        [SerializeField]
        private AnnotationMenuController menuController = null;

        [SerializeField]
        private GameObject bgGo = null;

        /// <summary>
        /// Hidden working copy of the note text: GetContentText returns it, the data model stores
        /// it, it is measured and resized, and contentText copies it once layout has settled.
        /// </summary>
        [SerializeField]
        private TextMeshPro dummyContentText = null;

        /// <summary>
        /// Displayed copy, written only by SetupRealContentTextCoroutine and
        /// AdjustContentTextPosAndSizeBaseOnBg.
        /// </summary>
        [SerializeField]
        private TextMeshPro contentText = null;

        [SerializeField]
        private TextMeshPro statusText = null;

        [SerializeField]
        private TextMeshPro titleText = null;

        [SerializeField]
        private TextMeshPro ownerName = null;

        [SerializeField]
        private GameObject closeBtnGo = null;

        [SerializeField]
        private GameObject selectLangBtnGo = null;

        [SerializeField]
        private GameObject backgroundGo = null;

        /// <summary>
        /// Nine background pieces: the four corners are only moved, the four edges are moved and
        /// stretched along their local x, and bgCenter is stretched on x and z by SetBgCorner.
        /// </summary>
        [SerializeField]
        private Transform bgUpperLeft = null;

        [SerializeField]
        private Transform bgUpper = null;

        [SerializeField]
        private Transform bgUpperRight = null;

        [SerializeField]
        private Transform bgLeft = null;

        [SerializeField]
        private Transform bgCenter = null;

        [SerializeField]
        private Transform bgRight = null;

        [SerializeField]
        private Transform bgBottomLeft = null;

        [SerializeField]
        private Transform bgBottom = null;

        [SerializeField]
        private Transform bgBottomRight = null;

        /// <summary>
        /// Its scale is captured in Awake and restored by SetOutlineToNormalColor after the
        /// recording animation stops.
        /// </summary>
        [SerializeField]
        private Transform outlineRootTrans = null;

        /// <summary>
        /// Eight outline pieces laid out by SetOutlineFrameCorner with the same formulas as the
        /// background; the four corner pieces also carry the Animation components fetched in Awake.
        /// </summary>
        [SerializeField]
        private Transform outlineFrameUpperLeft = null;

        [SerializeField]
        private Transform outlineFrameUpper = null;

        [SerializeField]
        private Transform outlineFrameUpperRight = null;

        [SerializeField]
        private Transform outlineFrameLeft = null;

        [SerializeField]
        private Transform outlineFrameRight = null;

        [SerializeField]
        private Transform outlineFrameBottomLeft = null;

        [SerializeField]
        private Transform outlineFrameBottom = null;

        [SerializeField]
        private Transform outlineFrameBottomRight = null;

        /// <summary>
        /// Played while recording and stopped by SetOutlineToNormalColor.
        /// </summary>
        [SerializeField]
        private Animation outlineRecordingAnim = null;

        [SerializeField]
        private Material recordingOutlineMat = null;

        [SerializeField]
        private Material normalOutlineMat = null;

        /// <summary>
        /// Two alternative language selection UIs; OnEnable copies one of them into
        /// langSelectionUiGo based on the IP country code or, without one, the profile location.
        /// </summary>
        [SerializeField]
        private GameObject langSelectionUiGoogle = null;

        [SerializeField]
        private GameObject langSelectionUiBaidu = null;

        [SerializeField]
        private GameObject laserPenCollider = null;

        /// <summary>
        /// Repositioned and rescaled by SetBgCorner each time it accepts new corners, so it covers
        /// the current background.
        /// </summary>
        [SerializeField]
        private Collider colliderForSelectionRay = null;

        /// <summary>
        /// Shown while the note has no text, carrying a localized hint that depends on the
        /// controller model.
        /// </summary>
        [SerializeField]
        private TextMeshPro hintText = null;
        #endregion

        #region local variables
        /// <summary>
        /// Found in the chosen language UI during OnEnable; SelectLanguage relies on it being set.
        /// </summary>
        private SpchToTextSingleSelectionBtnGroup languageSelectionBtnGroup = null;

        /// <summary>
        /// Factor from background scale units to text rect sizes: a 19-unit wide center gives 1.9
        /// before the 0.825 margin. SetMinBgSize also reuses it as the smallest allowed width and
        /// height.
        /// </summary>
        private const float bgToContentTextFactor = 0.1f;

        /// <summary>
        /// Fetched from the same GameObject in OnEnable; every content write mirrors the text into
        /// GetData().content.
        /// </summary>
        private AnnotationMenuModel dataModel = null;

        /// <summary>
        /// Cached in Awake from the four outline corner transforms.
        /// </summary>
        private Animation outlineFrameUpperLeftAnim = null;

        private Animation outlineFrameUpperRightAnim = null;

        private Animation outlineFrameBottomLeftAnim = null;

        private Animation outlineFrameBottomRightAnim = null;

        [SerializeField]
        private Animation outlineMoveIndicatorUpperAnim = null;

        [SerializeField]
        private Animation outlineMoveIndicatorLeftAnim = null;

        [SerializeField]
        private Animation outlineMoveIndicatorRightAnim = null;

        [SerializeField]
        private Animation outlineMoveIndicatorBottomAnim = null;

        /// <summary>
        /// Clip names for the corner and move-indicator Animation components; the two pairs share
        /// the same strings but play on different components.
        /// </summary>
        private const string outlineCornerShrinkOutAnimName = "Take 001";

        private const string outlineCornerShowUpAnimName = "Take 002";

        private const string pointToArrowAnimName = "Take 001";

        private const string arrowToPointAnimName = "Take 002";

        /// <summary>
        /// Measures the dummy text for the current LanguageCode; created in Awake.
        /// </summary>
        private ContentTextSizeHelper contentSizeHelper = null;

        /// <summary>
        /// Whichever language UI OnEnable picked; it is null before the first OnEnable, which
        /// ShowLanguageSelectionUi and IsLanguageSelectionUiShow tolerate.
        /// </summary>
        private GameObject langSelectionUiGo = null;

        /// <summary>
        /// Difference between this note's world position and the camera rig root's, recorded by
        /// SetupOffsetWithGenie and added back to the rig position in Update while following.
        /// </summary>
        private Vector3 offsetWithCameraRig = Vector3.zero; //local space
        private readonly Vector3 offsetWithHand = new Vector3(0f, 0f, -1f);
        #endregion

        #region setter/getter/instance variables
        /// <summary>
        /// Chooses the resize threshold: true lets ExecuteResizeBgLogic shrink to the small
        /// rectangle, false keeps at least the init rectangle.
        /// </summary>
        public bool IsReleased { get; set; } = false;

        /// <summary>
        /// When true and the note isn't Pds-controlled, Update pins the note at offsetWithCameraRig
        /// from the camera rig root, and rotating teleports swing that offset.
        /// </summary>
        private bool canFollowGenie = false;
        public bool CanFollowGenie
        {
            get
            {
                return canFollowGenie;
            }
            set
            {
                canFollowGenie = value;
            }
        }

        /// <summary>
        /// Passed to the text measurer and to the language button group; changed through
        /// SelectLanguage.
        /// </summary>
        public LanguageCode LanguageCode = LanguageCode.UNIVERSAL;

        /// <summary>
        /// Current background and outline corners in corner units. They change only when
        /// SetBgCorner or SetOutlineFrameCorner accepts new values, and the outline animations
        /// start from them.
        /// </summary>
        private Vector2 bgUpperLeftCorner = new Vector2(-8f, 4.5f);
        private Vector2 bgBottomRightCorner = new Vector2(8f, -4.5f);
        private Vector2 outlineUpperLeftCorner = new Vector2(-8f, 4.5f);
        private Vector2 outlineBottomRightCorner = new Vector2(8f, -4.5f);
        /// <summary>
        /// Width and height the dummy text rect is reset to before each measurement.
        /// </summary>
        private Vector2 contentTextOrigSize = new Vector2(30, 1f);
        /// <summary>
        /// Minimum rectangle the corner setters refuse to shrink past; replaced by RecordMinBgSize
        /// and SetMinBgSize.
        /// </summary>
        private Vector2 minBgUpperLeft = new Vector2(-2f, 1f);
        private Vector2 minBgBottomRight = new Vector2(2f, -1f);
        /// <summary>
        /// Maximum rectangle, 40 by 40 units; corners outside it are rejected.
        /// </summary>
        private Vector2 maxBgUpperLeft = new Vector2(-20f, 20f);
        private Vector2 maxBgBottomRight = new Vector2(20f, -20f);

        /// <summary>
        /// Width-to-height ratio of the init background, set in Awake.
        /// </summary>
        private float initRatio = 1f;

        /// <summary>
        /// Transform followed in Update while Pds-controlled; null disables following.
        /// </summary>
        private Transform followingTransform = null;

        private Vector3 outlineInitScale = new Vector3(1f, 1f, 1f);

        /// <summary>
        /// Text built up by AppendContentText; ReplaceContentText shows it followed by a tail that
        /// the next call replaces.
        /// </summary>
        private string latestWholeResultStr = "";

        #endregion

        #region delegate
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// Runs before the first OnEnable, so the corner Animation components, the measurer and the
        /// outline's starting scale exist before any animation or text change uses them.
        /// </summary>
        void Awake()
        {
            outlineFrameUpperLeftAnim = outlineFrameUpperLeft.GetComponent<Animation>();
            outlineFrameUpperRightAnim = outlineFrameUpperRight.GetComponent<Animation>();
            outlineFrameBottomLeftAnim = outlineFrameBottomLeft.GetComponent<Animation>();
            outlineFrameBottomRightAnim = outlineFrameBottomRight.GetComponent<Animation>();

            contentSizeHelper = new ContentTextSizeHelper();

            // For the default init corners: 20 / 7.4 ≈ 2.70.
            initRatio = (initBgBottomRightCorner.x - initBgUpperLeftCorner.x) / (initBgUpperLeftCorner.y - initBgBottomRightCorner.y);

            // Recorded before any recording animation can change the root scale.
            outlineInitScale = outlineRootTrans.localScale;
        }

        /// <summary>
        /// Each time the view is enabled, resets the frame to the init rectangle, subscribes to the
        /// content, status, visibility and teleport events, picks a language UI and refreshes the
        /// title and hint.
        /// </summary>
        void OnEnable()
        {
            // Both setters still check the current min rectangle, so after RecordMinBgSize or
            // SetMinBgSize has raised it past the init corners these resets are rejected and the
            // previous layout stays.
            SetBgCorner(initBgUpperLeftCorner, initBgBottomRightCorner);
            SetOutlineFrameCorner(initOutlineUpperLeftCorner, initOutlineBottomRightCorner, true);
            // Positions the texts two frames later, reading the bgCenter and bgBottom transforms
            // set just above.
            this.AdjustContentTextPosAndSizeBaseOnBgWithDelay();
            // The event handlers subscribed below write to the model, so it is fetched before they
            // can fire.
            dataModel = this.gameObject.GetComponent<AnnotationMenuModel>();
            EventBus.StartListeningEvent<UpdateAnnotationContentEvent>(OnUpdateAnnotationContent);
            EventBus.StartListeningEvent<AppendAnnotationContentEvent>(OnAppendAnnotationContent);
            EventBus.StartListeningEvent<ReplaceAnnotationContentEvent>(OnReplaceAnnotationContent);
            EventBus.StartListeningEvent<UpdateAnnotationStatusEvent>(OnUpdateAnnotationStatus);
            EventBus.StartListeningEvent<UpdateAnnotationCloseBtnEvent>(OnUpdateCloseBtn);
            EventBus.StartListeningEvent<SetAnnotationUiVisibleEvent>(OnSetVisible);
            EventBus.StartListeningEvent<StartTeleportingEvent>(OnStartTeleport);

            // The country code is compared case-insensitively; when it is missing, the user's
            // profile location decides, and any other code selects langSelectionUiGoogle.
            if (("cn" == VRMeeting.VRMeetingDataManager.instance.IPData.CountryCode?.ToLower()))
            {
                Debug.Log("[AnnotationMenuView][OnEnable] User is from china");
                langSelectionUiGo = langSelectionUiBaidu;
            }
            else if (string.IsNullOrEmpty(VRMeeting.VRMeetingDataManager.instance.IPData.CountryCode))
            {
                if (VRMeeting.VRMeetingDataManager.instance.UsersData.Me.Profile.IsLocationChina())
                {
                    Debug.Log("[AnnotationMenuView][OnEnable] User is from china");
                    langSelectionUiGo = langSelectionUiBaidu;
                }
                else
                {
                    langSelectionUiGo = langSelectionUiGoogle;
                }
            }
            else
            {
                langSelectionUiGo = langSelectionUiGoogle;
            }
            languageSelectionBtnGroup = langSelectionUiGo.GetComponentInChildren<SpchToTextSingleSelectionBtnGroup>();
            // Highlights the button for the current LanguageCode so the UI matches the stored
            // choice.
            languageSelectionBtnGroup.SelectButton(this.LanguageCode);

            titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_TeamNote_Title");

            // The hint reflects whatever text the dummy already holds when the view is re-enabled.
            if(string.IsNullOrEmpty(GetContentText()))
            {
                ShowHintText(true);
            }
            else
            {
                ShowHintText(false);
            }
        }

        /// <summary>
        /// Removes every handler added in OnEnable, so a disabled view receives none of these
        /// events.
        /// </summary>
        void OnDisable()
        {
            EventBus.StopListeningEvent<UpdateAnnotationContentEvent>(OnUpdateAnnotationContent);
            EventBus.StopListeningEvent<AppendAnnotationContentEvent>(OnAppendAnnotationContent);
            EventBus.StopListeningEvent<ReplaceAnnotationContentEvent>(OnReplaceAnnotationContent);
            EventBus.StopListeningEvent<UpdateAnnotationStatusEvent>(OnUpdateAnnotationStatus);
            EventBus.StopListeningEvent<UpdateAnnotationCloseBtnEvent>(OnUpdateCloseBtn);
            EventBus.StopListeningEvent<SetAnnotationUiVisibleEvent>(OnSetVisible);
            EventBus.StopListeningEvent<StartTeleportingEvent>(OnStartTeleport);
        }

        /// <summary>
        /// Runs every frame and chooses placement by control mode: a Pds-controlled note rides the
        /// followed transform, and any other note can keep a fixed offset from the camera rig.
        /// </summary>
        void Update()
        {
            if (menuController.GetIsControlledByPds())
            {
                if (null != followingTransform)
                {
                    this.transform.rotation = followingTransform.rotation;
                    // Placed 0.15 along the followed transform's forward; the 60 degree tilt about
                    // local x comes after the rotation copy, so it is relative to the followed
                    // orientation.
                    this.transform.position = followingTransform.position + followingTransform.forward * 0.15f;
                    this.transform.Rotate(new Vector3(60f, 0f, 0f));
                }
            }
            else
            {
                if (canFollowGenie)
                {
                    // Position only: the note keeps its own rotation while the rig moves.
                    this.transform.position = offsetWithCameraRig + VRSystem.instance.CameraRigRoot.transform.position;
                }
            }
        }
        #endregion

        #region public functions
        /// <summary>
        /// Records the current world offset from the camera rig root. Call it after placing the
        /// note and before enabling CanFollowGenie, because Update reuses this offset.
        /// </summary>
        public void SetupOffsetWithGenie()
        {
            Debug.Log("[AnnotationMenuView][SetupOffsetWithGenie]");
            offsetWithCameraRig = this.transform.position - VRSystem.instance.CameraRigRoot.transform.position;
        }
        #endregion

        #region private functions
        /// <summary>
        /// On a rotating teleport while following, swings the stored offset by the same angle about
        /// world up, moves the note there and turns it to face the HMD.
        /// </summary>
        private void OnStartTeleport(StartTeleportingEvent inEvent)
        {
            if (canFollowGenie && inEvent.isRotation)
            {
                // Example: an offset of (0, 0, 1) rotated by 90 degrees becomes (1, 0, 0), so the
                // note turns with the rig.
                offsetWithCameraRig = Quaternion.AngleAxis(inEvent.rotationAngle, Vector3.up) * offsetWithCameraRig;
                this.transform.position = offsetWithCameraRig + VRSystem.instance.CameraRigRoot.transform.position;
                MenuUtil.FaceHmd(this.transform, Vector3.up);
            }

            // Runs for every teleport and re-records the offset from where the note now stands.
            // For a following note after a rotation this reproduces the rotated offset, since the
            // rig hasn't moved yet.
            SetupOffsetWithGenie();
        }

        /// <summary>
        /// Handles a full content replacement addressed to this view: events carry the target
        /// GameObject's instance id, and events for other views are ignored.
        /// </summary>
        private void OnUpdateAnnotationContent(UpdateAnnotationContentEvent inEvent)
        {
            if (null == inEvent)
            {
                return;
            }

            if (this.gameObject.GetInstanceID() != inEvent.instanceId)
            {
                return;
            }

            //update annotation content
            if (dummyContentText.text != inEvent.contentString)
            {
                // Sets the text and model, then starts measurement and the delayed copy to
                // contentText; no callback is passed, so the background frame keeps its size on
                // this path.
                SetContentText(inEvent.contentString);
                ResizeContentTextAfterOneFrame();
                SetupRealContentTextAfter2Frames();
                // Owner name is read from the data model on each content update.
                SetupOwnerName();

                //show hint if content is null
                if (string.IsNullOrEmpty(GetContentText()))
                {
                    ShowHintText(true);
                }
                else
                {
                    ShowHintText(false);
                }
            }
            else
            {
                Debug.Log("[AnnotationMenuView][OnUpdateAnnotationContent] Update the same content text, ignore it");
            }
        }

        /// <summary>
        /// Appends a segment: the text grows from latestWholeResultStr, and the language controls
        /// hide once anything has been added. After measurement the frame resizes to fit before the
        /// visible text is copied.
        /// </summary>
        private void OnAppendAnnotationContent(AppendAnnotationContentEvent inEvent)
        {
            if (null == inEvent)
            {
                return;
            }

            if (this.gameObject.GetInstanceID() != inEvent.instanceId)
            {
                return;
            }

            //append annotation content
            dummyContentText.rectTransform.sizeDelta = new Vector2(30f, 1f);
            // The dummy rect was just reset to 30 by 1, the same as contentTextOrigSize, so the
            // measurement starts from the full width.
            AppendContentText(inEvent.contentString);

            if (string.IsNullOrEmpty(GetContentText()))
            {
                ShowHintText(true);
            }
            else
            {
                ShowHintText(false);
            }

            //hide selection btn
            if (!string.IsNullOrEmpty(inEvent.contentString))
            {
                // Only a non-empty segment hides the language controls; an empty one leaves them
                // as they were.
                ShowSelectLanguageBtn(false);
                ShowLanguageSelectionUi(false);
            }

            // The callback runs one frame after the measured size is applied. When the width is
            // under 29, the resize coroutine finishes synchronously inside the callback before the
            // copy is scheduled; otherwise it is still re-measuring while the copy waits its two
            // frames.
            ResizeContentTextAfterOneFrame(() =>
            {
                if (this.IsReleased)
                {
                    ResizeFrameBgBasedOnContentText(true);
                }
                else
                {
                    ResizeFrameBgBasedOnContentText(false);
                }
                SetupRealContentTextAfter2Frames();
            });
        }

        /// <summary>
        /// Shows a replaceable tail after latestWholeResultStr; empty strings are ignored, so a
        /// replace never clears the note.
        /// </summary>
        private void OnReplaceAnnotationContent(ReplaceAnnotationContentEvent inEvent)
        {
            Debug.Log("[AnnotationMenuView][OnReplaceAnnotationContent][Enter]");
            if (null == inEvent)
            {
                return;
            }

            if (this.gameObject.GetInstanceID() != inEvent.instanceId)
            {
                return;
            }

            //replace annotation content
            if (!string.IsNullOrEmpty(inEvent.contentString))
            {
                dummyContentText.rectTransform.sizeDelta = new Vector2(30f, 1f);
                // latestWholeResultStr is left unchanged, so the next append or replace discards
                // this tail.
                ReplaceContentText(inEvent.contentString);

                if (string.IsNullOrEmpty(GetContentText()))
                {
                    ShowHintText(true);
                }
                else
                {
                    ShowHintText(false);
                }

                ResizeContentTextAfterOneFrame(() =>
                {
                    if (this.IsReleased)
                    {
                        ResizeFrameBgBasedOnContentText(true);
                    }
                    else
                    {
                        ResizeFrameBgBasedOnContentText(false);
                    }
                    SetupRealContentTextAfter2Frames();
                });
            }
            else
            {
                Debug.Log("[AnnotationMenuView][OnReplaceAnnotationContent] No string to update");
            }
            Debug.Log("[AnnotationMenuView][OnReplaceAnnotationContent][Leave]");
        }

        /// <summary>
        /// Swaps every outline piece to the recording material and starts the recording animation;
        /// SetOutlineToNormalColor reverses both.
        /// </summary>
        public void SetOutlineToRecordingColor()
        {
            SetOutlineColor(this.recordingOutlineMat);
            outlineRecordingAnim.Play();
        }

        public void SetOutlineToNormalColor()
        {
            SetOutlineColor(this.normalOutlineMat);
            outlineRecordingAnim.Stop();
            // Restores the root scale captured in Awake, so the outline ends at its starting scale
            // whatever frame the animation stopped on.
            outlineRootTrans.localScale = outlineInitScale;
        }

        /// <summary>
        /// Assigns the same material to each of the eight outline pieces' Renderer; every piece
        /// needs one.
        /// </summary>
        private void SetOutlineColor(Material inMat)
        {
            outlineFrameUpperLeft.GetComponent<Renderer>().material = inMat;
            outlineFrameUpper.GetComponent<Renderer>().material = inMat;
            outlineFrameUpperRight.GetComponent<Renderer>().material = inMat;
            outlineFrameLeft.GetComponent<Renderer>().material = inMat;
            outlineFrameRight.GetComponent<Renderer>().material = inMat;
            outlineFrameBottomLeft.GetComponent<Renderer>().material = inMat;
            outlineFrameBottom.GetComponent<Renderer>().material = inMat;
            outlineFrameBottomRight.GetComponent<Renderer>().material = inMat;
        }

        /// <summary>
        /// The delayed operations below keep at most one coroutine of each kind: every start first
        /// stops the stored one, so only the newest request takes effect.
        /// </summary>
        private Coroutine setupRealContentTextCoroutine = null;
        private void SetupRealContentTextAfter2Frames()
        {
            if (null != setupRealContentTextCoroutine)
            {
                this.StopCoroutine(setupRealContentTextCoroutine);
                setupRealContentTextCoroutine = null;
            }
            setupRealContentTextCoroutine = this.StartCoroutine(SetupRealContentTextCoroutine());
        }
        /// <summary>
        /// Started alongside or just after a measurement, so the visible text takes over the
        /// dummy's text, position and size as they stand two frames later.
        /// </summary>
        private IEnumerator SetupRealContentTextCoroutine()
        {
            yield return null;
            //wait one more frame in order to let content text mesh update yielded result from replacing text
            yield return null;
            //copy the dummy text into the real content text and move it to where we expect it to show up
            contentText.text = dummyContentText.text;
            // This subtracts the offset that AdjustContentTextPosAndSizeBaseOnBg adds to the
            // dummy; with dummyTextYOffset at 0 the position is copied unchanged.
            contentText.rectTransform.localPosition = dummyContentText.rectTransform.localPosition + new Vector3(0, -dummyTextYOffset, 0);
            contentText.rectTransform.sizeDelta = dummyContentText.rectTransform.sizeDelta;
        }

        /// <summary>
        /// Vertical shift applied to the dummy text and removed again when copying to contentText;
        /// at 0 both texts share one position.
        /// </summary>
        private const float dummyTextYOffset = 0f;
        /// <summary>
        /// Restarts the measurement coroutine; the optional callback runs one frame after the new
        /// size is applied.
        /// </summary>
        public void ResizeContentTextAfterOneFrame(CallbackDefs.VoidDelegate inCb = null)
        {
            Debug.Log("[AnnotationMenuView::ResizeContentTextAfterOneFrame]");
            if (null != resizeContentTextCoroutine)
            {
                this.StopCoroutine(resizeContentTextCoroutine);
                resizeContentTextCoroutine = null;
            }
            resizeContentTextCoroutine = this.StartCoroutine(ResizeContentTextCoroutine(inCb));
        }
        private Coroutine resizeContentTextCoroutine = null;
        /// <summary>
        /// Frame 1 resets the dummy rect to contentTextOrigSize; frame 2 measures with the current
        /// LanguageCode and applies width and height; frame 3 runs the callback if one was given.
        /// </summary>
        private IEnumerator ResizeContentTextCoroutine(CallbackDefs.VoidDelegate inCb = null)
        {
            Debug.Log("[AnnotationMenuView::ResizeContentTextCoroutine]");
            //reset size of dummy text
            yield return null;
            dummyContentText.rectTransform.sizeDelta = contentTextOrigSize;
            // The extra frame lets the text mesh lay out again at the reset width before it is
            // measured.
            yield return null;

            var contentSize = contentSizeHelper.CalculateContentTextSize(dummyContentText, LanguageCode);
            dummyContentText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentSize.x);
            dummyContentText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentSize.y);
            // Pushes the new size through the rect transforms at once instead of waiting for the
            // next layout pass.
            dummyContentText.rectTransform.ForceUpdateRectTransforms();
            if (null != inCb)
            {
                yield return null;
                inCb();
            }
        }

        /// <summary>
        /// Restarts the background resize coroutine: true allows sizes down to the small rectangle,
        /// false keeps at least the init rectangle.
        /// </summary>
        public void ResizeFrameBgBasedOnContentText(bool inIsNeedToResizeSmallerThanInitSize)
        {
            Debug.Log("[AnnotationMenuView::ResizeFrameBgBasedOnContentText] Content text rect : " + dummyContentText.rectTransform.sizeDelta);

            if (null != executeResizeBgLogicCoroutine)
            {
                this.StopCoroutine(executeResizeBgLogicCoroutine);
                executeResizeBgLogicCoroutine = null;
            }
            executeResizeBgLogicCoroutine = this.StartCoroutine(ExecuteResizeBgLogic(inIsNeedToResizeSmallerThanInitSize));
        }

        private Coroutine executeResizeBgLogicCoroutine = null;
        /// <summary>
        /// Converts the measured dummy text size into background half extents in corner units. It
        /// then picks a preset or computes a centered rectangle with the big preset's aspect, and
        /// finally lays the texts out again around it.
        /// </summary>
        private IEnumerator ExecuteResizeBgLogic(bool inIsNeedToResizeSmallerThanInitSize)
        {
            Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic]");

            //workaround for sometime we get wrong content text size
            for (int i = 0; i < 3; ++i)
            {
                // 29 is just under the 30 reset width, so a width this large is treated as a
                // failed measurement: each pass re-measures and waits two frames, at most three
                // passes.
                if (dummyContentText.rectTransform.sizeDelta.x >= 29f)
                {
                    Debug.LogError("[AnnotationMenuView::ExecuteResizeBgLogic] The content text size is too big, resize again");
                    dummyContentText.rectTransform.sizeDelta = contentSizeHelper.CalculateContentTextSize(dummyContentText, LanguageCode);
                    yield return null;
                    yield return null;
                }
            }

            // Half extents in corner units: width / 0.1 / 2, and height / 0.1 plus a 2-unit
            // margin, halved. Example: a 2 by 0.5 text gives tempX 10 and tempY (5 + 2) / 2 = 3.5.
            float tempXFromOrigSize = dummyContentText.rectTransform.sizeDelta.x / bgToContentTextFactor / 2f;
            float tempYFromOrigSize = (dummyContentText.rectTransform.sizeDelta.y / bgToContentTextFactor + 2f) / 2f;
            Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] Original content size: x:" + dummyContentText.rectTransform.sizeDelta.x + ", y:" + dummyContentText.rectTransform.sizeDelta.y);
            Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] First calculated bg corner x: " + tempXFromOrigSize + " ,y: " + tempYFromOrigSize + ", small corner :" + smallBgUpperLeftCorner + ", init corner : " + initBgUpperLeftCorner + ", big corner : " + bigBgUpperLeftCorner);

            // Full area from the half extents; in the example, 20 * 7 = 140.
            float tempAreaFromOrigSize = (tempXFromOrigSize * 2) * (tempYFromOrigSize * 2);
            // Preset areas for the default corners: small 10 * 3.7 = 37, init 20 * 7.4 = 148, big
            // 30 * 14.8 = 444; the big one is only logged.
            float tempSmallArea = (smallBgBottomRightCorner.x - smallBgUpperLeftCorner.x) * (smallBgUpperLeftCorner.y - smallBgBottomRightCorner.y);
            float tempInitArea = (initBgBottomRightCorner.x - initBgUpperLeftCorner.x) * (initBgUpperLeftCorner.y - initBgBottomRightCorner.y);
            float tempBigArea = (bigBgBottomRightCorner.x - bigBgUpperLeftCorner.x) * (bigBgUpperLeftCorner.y - bigBgBottomRightCorner.y);

            Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] Calculated area : " + tempAreaFromOrigSize + " , small : " + tempSmallArea + ", init : " + tempInitArea + ", big : " + tempBigArea);

            // Released notes may shrink to the small preset; other notes never go below the init
            // preset.
            if (inIsNeedToResizeSmallerThanInitSize)
            {
                // Example: area 140 exceeds 37, so a released note with the 2 by 0.5 text takes
                // the free-size branch.
                if (tempAreaFromOrigSize <= tempSmallArea)
                {
                    Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] Use small size");
                    SetBgCorner(smallBgUpperLeftCorner, smallBgBottomRightCorner);
                    SetOutlineFrameCorner(smallOutlineUpperLeftCorner, smallOutlineBottomRightCorner, true);
                    this.AdjustContentTextPosAndSizeBaseOnBg();
                    this.AdjustOwnerNameTextPosBaseOnBg();
                    this.AdjustHintTextPosBaseOnBg();
                }
                else
                {
                    Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] Use max(free) size");
                    // The free size keeps the content extents and grows the shorter side until
                    // width over height equals the big preset's ratio, 30 / 14.8 ≈ 2.03.
                    float tempBigBgRatio = (bigBgBottomRightCorner.x - bigBgUpperLeftCorner.x) / (bigBgUpperLeftCorner.y - bigBgBottomRightCorner.y);
                    float tempCalcRatio = tempXFromOrigSize / tempYFromOrigSize;

                    Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] tempBigBgRatio : " + tempBigBgRatio + ", calc ratio : " + tempCalcRatio);

                    // When the big ratio exceeds the content's ratio, the width grows; otherwise
                    // the height grows. Example: 10 / 3.5 ≈ 2.86 is above 2.03, so the else branch
                    // runs.
                    if (tempBigBgRatio > tempCalcRatio)
                    {
                        // Extra half width needed to reach the big ratio: half extents 5 by 2.5
                        // (ratio 2) give 2.03 * 2.5 - 5 ≈ 0.07, so x becomes about 5.07.
                        float tempYNeedToAdd = tempBigBgRatio * tempYFromOrigSize - tempXFromOrigSize;
                        Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] new x : " + (tempXFromOrigSize + tempYNeedToAdd) + ", new y : " + tempYFromOrigSize);
                        // Both setters still enforce the min and max rectangles; a computed half
                        // extent beyond the 20-unit maximum is rejected and the previous frame
                        // stays.
                        SetBgCorner(new Vector2(-(tempXFromOrigSize + tempYNeedToAdd), tempYFromOrigSize), new Vector2(tempXFromOrigSize + tempYNeedToAdd, -tempYFromOrigSize));
                        SetOutlineFrameCorner(new Vector2(-(tempXFromOrigSize + tempYNeedToAdd), tempYFromOrigSize), new Vector2(tempXFromOrigSize + tempYNeedToAdd, -tempYFromOrigSize), true);
                    }
                    else
                    {
                        // Extra half height: half extents 10 by 3.5 give 10 / 2.03 - 3.5 ≈ 1.43,
                        // producing corners (-10, 4.93) and (10, -4.93).
                        float tempXNeedToAdd = 1f / tempBigBgRatio * tempXFromOrigSize - tempYFromOrigSize;
                        Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] new x : " + tempXFromOrigSize + ", new y : " + (tempYFromOrigSize + tempXNeedToAdd));
                        SetBgCorner(new Vector2(-tempXFromOrigSize, tempYFromOrigSize + tempXNeedToAdd), new Vector2(tempXFromOrigSize, -(tempYFromOrigSize + tempXNeedToAdd)));
                        SetOutlineFrameCorner(new Vector2(-tempXFromOrigSize, tempYFromOrigSize + tempXNeedToAdd), new Vector2(tempXFromOrigSize, -(tempYFromOrigSize + tempXNeedToAdd)), true);
                    }
                    // The texts are laid out from bgCenter and bgBottom, which hold the new
                    // corners, or the previous ones if the setter refused.
                    this.AdjustContentTextPosAndSizeBaseOnBg();
                    this.AdjustOwnerNameTextPosBaseOnBg();
                    this.AdjustHintTextPosBaseOnBg();
                }
            }
            else
            {
                // Example: the 2 by 0.5 text's area of 140 fits within 148, so an unreleased note
                // uses the init preset.
                if (tempAreaFromOrigSize <= tempInitArea)
                {
                    Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] Use init size");
                    SetBgCorner(initBgUpperLeftCorner, initBgBottomRightCorner);
                    SetOutlineFrameCorner(initOutlineUpperLeftCorner, initOutlineBottomRightCorner, true);
                    this.AdjustContentTextPosAndSizeBaseOnBg();
                    this.AdjustOwnerNameTextPosBaseOnBg();
                    this.AdjustHintTextPosBaseOnBg();
                }
                else
                {
                    // Same free-size computation as in the released branch above.
                    Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] Use max(free) size");
                    float tempBigBgRatio = (bigBgBottomRightCorner.x - bigBgUpperLeftCorner.x) / (bigBgUpperLeftCorner.y - bigBgBottomRightCorner.y);
                    float tempCalcRatio = tempXFromOrigSize / tempYFromOrigSize;

                    Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] tempBigBgRatio : " + tempBigBgRatio + ", calc ratio : " + tempCalcRatio);

                    if (tempBigBgRatio > tempCalcRatio)
                    {
                        float tempYNeedToAdd = tempBigBgRatio * tempYFromOrigSize - tempXFromOrigSize;
                        Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] new x : " + (tempXFromOrigSize + tempYNeedToAdd) + ", new y : " + tempYFromOrigSize);
                        SetBgCorner(new Vector2(-(tempXFromOrigSize + tempYNeedToAdd), tempYFromOrigSize), new Vector2(tempXFromOrigSize + tempYNeedToAdd, -tempYFromOrigSize));
                        SetOutlineFrameCorner(new Vector2(-(tempXFromOrigSize + tempYNeedToAdd), tempYFromOrigSize), new Vector2(tempXFromOrigSize + tempYNeedToAdd, -tempYFromOrigSize), true);
                    }
                    else
                    {
                        float tempXNeedToAdd = 1f / tempBigBgRatio * tempXFromOrigSize - tempYFromOrigSize;
                        Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] new x : " + tempXFromOrigSize + ", new y : " + (tempYFromOrigSize + tempXNeedToAdd));
                        SetBgCorner(new Vector2(-tempXFromOrigSize, tempYFromOrigSize + tempXNeedToAdd), new Vector2(tempXFromOrigSize, -(tempYFromOrigSize + tempXNeedToAdd)));
                        SetOutlineFrameCorner(new Vector2(-tempXFromOrigSize, tempYFromOrigSize + tempXNeedToAdd), new Vector2(tempXFromOrigSize, -(tempYFromOrigSize + tempXNeedToAdd)), true);
                    }
                    this.AdjustContentTextPosAndSizeBaseOnBg();
                    this.AdjustOwnerNameTextPosBaseOnBg();
                    this.AdjustHintTextPosBaseOnBg();
                }
            }

            Debug.Log("[AnnotationMenuView::ExecuteResizeBgLogic] content size x : " + dummyContentText.rectTransform.sizeDelta.x + ", y : " + dummyContentText.rectTransform.sizeDelta.y);
        }

        /// <summary>
        /// Shows a localized status line for this view; the final-success status, given either as a
        /// bare name or as its localization key, clears the line instead.
        /// </summary>
        private void OnUpdateAnnotationStatus(UpdateAnnotationStatusEvent inEvent)
        {
            if (null == inEvent)
            {
                return;
            }

            if (this.gameObject.GetInstanceID() != inEvent.instanceId)
            {
                return;
            }

            Debug.Log("[AnnotationMenuView][OnUpdateAnnotationStatus] Status : " + inEvent.statusString);

            if ("RecognizingFinalAndSuccess" == inEvent.statusString || "STRING_SpeechToTextHandlerProcessingStatus_RecognizingFinalAndSuccess" == inEvent.statusString)
            {
                SetStatusText("");
            }
            else
            {
                // Any other status string is treated as a localization key.
                SetStatusText(SmartLocalization.LanguageManager.Instance.GetTextValue(inEvent.statusString));
            }
        }

        /// <summary>
        /// Not filtered by instance id, so every enabled view applies the request, still subject to
        /// ShowCloseBtn's content and publish rules.
        /// </summary>
        private void OnUpdateCloseBtn(UpdateAnnotationCloseBtnEvent inEvent)
        {
            ShowCloseBtn(inEvent.isShow);
        }

        /// <summary>
        /// Toggles only backgroundGo and leaves the close button as it is, unlike OnSetVisible.
        /// </summary>
        public void SetVisible(bool inVisible)
        {
            if(null != backgroundGo)
            {
                backgroundGo.SetActive(inVisible);
            }
        }

        /// <summary>
        /// Reads backgroundGo's own active flag, not whether it is active in the hierarchy.
        /// </summary>
        public bool IsVisible()
        {
            return backgroundGo.activeSelf;
        }

        /// <summary>
        /// For this view only, toggles backgroundGo and requests a matching close button. A hide
        /// always hides the button; a show succeeds only when text exists and the note is
        /// published.
        /// </summary>
        private void OnSetVisible(SetAnnotationUiVisibleEvent inData)
        {
            if (this.gameObject.GetInstanceID() == inData.instanceId)
            {
                if(null != backgroundGo)
                {
                    backgroundGo.SetActive(inData.isVisible);
                }
                ShowCloseBtn(inData.isVisible);
            }
        }

        /// <summary>
        /// Toggles the dummy text object, not the displayed contentText.
        /// </summary>
        public void SetContentTextActive(bool inActive)
        {
            dummyContentText.gameObject.SetActive(inActive);
        }

        public void SetStatusTextActive(bool inActive)
        {
            statusText.gameObject.SetActive(inActive);
        }

        /// <summary>
        /// Replaces the whole text without touching latestWholeResultStr, mirrors it into the data
        /// model, and hides the language controls once text exists.
        /// </summary>
        public void SetContentText(string inStr)
        {
            dummyContentText.text = inStr;
            dataModel.GetData().content = dummyContentText.text;
            if (!string.IsNullOrEmpty(dummyContentText.text))
            {
                ShowLanguageSelectionUi(false);
                ShowSelectLanguageBtn(false);
            }
        }

        /// <summary>
        /// The dummy holds the current content; contentText may still be waiting up to two frames
        /// for its delayed copy.
        /// </summary>
        public string GetContentText()
        {
            return dummyContentText.text;
        }

        /// <summary>
        /// Copies the owner name from the data model; called on each content update.
        /// </summary>
        public void SetupOwnerName()
        {
            ownerName.text = dataModel.GetData().ownerName;
        }

        /// <summary>
        /// Builds the text from latestWholeResultStr rather than the current text, so a pending
        /// replace tail is dropped, and adds a space unless the text is empty. Example: latest
        /// "hello" with tail "wor" shown, Append("world") gives "hello world", which becomes the
        /// new latest.
        /// </summary>
        public void AppendContentText(string inStr)
        {
            if (string.IsNullOrEmpty(dummyContentText.text))
            {
                dummyContentText.text = latestWholeResultStr + inStr;
            }
            else
            {
                //append with space
                dummyContentText.text = latestWholeResultStr + " " + inStr;
            }
            dataModel.GetData().content = dummyContentText.text;
            latestWholeResultStr = dummyContentText.text;
        }

        /// <summary>
        /// Shows latestWholeResultStr with inStr appended directly, without a space, and each call
        /// overwrites the previous tail: "hello" then Replace("wor") gives "hellowor", and
        /// Replace("world") then gives "helloworld".
        /// </summary>
        public void ReplaceContentText(string inStr)
        {
            dummyContentText.text = latestWholeResultStr + inStr;
            dataModel.GetData().content = dummyContentText.text;
        }

        public void SetStatusText(string inStr)
        {
            Debug.Log("[AnnotationMenuView][SetStatusText] inStr : " + inStr);
            statusText.text = inStr;
        }

        /// <summary>
        /// The corner getters return the values last accepted by SetBgCorner.
        /// </summary>
        public Vector2 GetBgUpperLeftCorner()
        {
            return bgUpperLeftCorner;
        }

        public Vector2 GetBgBottomRightCorner()
        {
            return bgBottomRightCorner;
        }

        public Vector2 GetMinBgUpperLeft()
        {
            return minBgUpperLeft;
        }

        public Vector2 GetMinBgBottomRight()
        {
            return minBgBottomRight;
        }

        /// <summary>
        /// Freezes the current background as the minimum. Later SetBgCorner and
        /// SetOutlineFrameCorner calls, including OnEnable's reset and the preset sizes, can't
        /// shrink past it.
        /// </summary>
        public void RecordMinBgSize()
        {
            minBgUpperLeft = bgUpperLeftCorner;
            minBgBottomRight = bgBottomRightCorner;
        }

        /// <summary>
        /// Accepts a new minimum unless it is narrower or shorter than 0.1 units, in which case it
        /// picks a size by text length.
        /// </summary>
        public void SetMinBgSize(Vector2 inUpperLeft, Vector2 inBottomRight)
        {
            Debug.Log("[AnnotationMenuView][SetMinBgSize] inUpperLeft : " + inUpperLeft.x + "," + inUpperLeft.y + ", inBottomRight : " + inBottomRight.x + "," + inBottomRight.y);
            // bgToContentTextFactor doubles as the threshold here: a width or height under 0.1
            // units triggers the length-based fallback.
            if ((inBottomRight.x - inUpperLeft.x) < bgToContentTextFactor || (inUpperLeft.y - inBottomRight.y) < bgToContentTextFactor)
            {
                //use smaller size for short context
                //(-2, 1) in bg in order to fit 1 line on screen
                if (dummyContentText.text.Length < 10)
                {
                    // Example: "Hello" has 5 characters, so the minimum becomes 4 by 2 units; 10
                    // to 29 characters give 6 by 3, and 30 or more give 10 by 5.
                    minBgUpperLeft = new Vector2(-2f, 1f);
                    minBgBottomRight = new Vector2(2f, -1f);
                }
                else if (dummyContentText.text.Length >= 10 && dummyContentText.text.Length < 30)
                {
                    minBgUpperLeft = new Vector2(-3f, 1.5f);
                    minBgBottomRight = new Vector2(3f, -1.5f);
                }
                else
                {
                    minBgUpperLeft = new Vector2(-5f, 2.5f);
                    minBgBottomRight = new Vector2(5f, -2.5f);
                }
                Debug.LogError("[AnnotationMenuView][SetMinBgSize] Too small, set the min size to a proper size based on length of content");
            }
            else
            {
                minBgUpperLeft = inUpperLeft;
                minBgBottomRight = inBottomRight;
            }

            Debug.Log("[AnnotationMenuView][SetMinBgSize] minBgUpperLeft : " + minBgUpperLeft + ", minBgBottomRight : " + minBgBottomRight);
        }

        /// <summary>
        /// Lays out the eight outline pieces from two corners in corner units, checked against the
        /// background's min and max rectangles. An out-of-range corner rejects the whole call and
        /// leaves every piece and the stored corners unchanged; with isScale false only positions
        /// move.
        /// </summary>
        public void SetOutlineFrameCorner(Vector2 inUpperLeft, Vector2 inBottomRight, bool isScale)
        {
            // The upper-left must lie at or outside the min corner: with min (-2, 1), x = -1.5 or
            // y = 0.5 is rejected.
            if (inUpperLeft.x > minBgUpperLeft.x || inUpperLeft.y < minBgUpperLeft.y)
            {
                Debug.LogWarning("[AnnotationMenuView::SetOutlineFrameCorner] Cannot set size smaller than min size, user tries to set inUpperLeft: " + inUpperLeft + " ,min : " + minBgUpperLeft);
                return;
            }

            if (inBottomRight.x < minBgBottomRight.x || inBottomRight.y > minBgBottomRight.y)
            {
                Debug.LogWarning("[AnnotationMenuView::SetOutlineFrameCorner] Cannot set size smaller than min size, user tries to set inBottomRight: " + inBottomRight + " ,min : " + minBgBottomRight);
                return;
            }

            // The corners must also lie at or inside the max corners, (-20, 20) and (20, -20) by
            // default.
            if (inUpperLeft.x < maxBgUpperLeft.x || inUpperLeft.y > maxBgUpperLeft.y)
            {
                Debug.LogWarning("[AnnotationMenuView::SetOutlineFrameCorner] Cannot set size bigger than max size, user tries to set inUpperLeft: " + inUpperLeft + " ,max : " + maxBgUpperLeft);
                return;
            }

            if (inBottomRight.x > maxBgBottomRight.x || inBottomRight.y < maxBgBottomRight.y)
            {
                Debug.LogWarning("[AnnotationMenuView::SetOutlineFrameCorner] Cannot set size bigger than max size, user tries to set inBottomRight: " + inBottomRight + " ,max : " + maxBgBottomRight);
                return;
            }

            outlineUpperLeftCorner = inUpperLeft;
            outlineBottomRightCorner = inBottomRight;

            // Each corner unit becomes BgOneUnit local units, and each edge sits at the midpoint
            // between its two corners.
            outlineFrameUpperLeft.transform.localPosition = new Vector3(inUpperLeft.x * BgOneUnit, inUpperLeft.y * BgOneUnit, 0f);

            outlineFrameUpper.transform.localPosition = new Vector3((inUpperLeft.x + inBottomRight.x) * BgOneUnit / 2, inUpperLeft.y * BgOneUnit, 0f);
            if (isScale)
            {
                // Edge length is the span minus one corner unit, e.g. 20 - 1 = 19 for the init
                // width. Edges are scaled along their own x, so the side edges take the height
                // span.
                outlineFrameUpper.transform.localScale = new Vector3((inBottomRight.x - inUpperLeft.x) - 1f, 1f, 1f);
            }

            outlineFrameUpperRight.transform.localPosition = new Vector3(inBottomRight.x * BgOneUnit, inUpperLeft.y * BgOneUnit, 0f);

            outlineFrameLeft.transform.localPosition = new Vector3(inUpperLeft.x * BgOneUnit, (inUpperLeft.y + inBottomRight.y) * BgOneUnit / 2, 0f);
            if (isScale)
            {
                outlineFrameLeft.transform.localScale = new Vector3((inUpperLeft.y - inBottomRight.y) - 1f, 1f, 1f);
            }

            outlineFrameRight.transform.localPosition = new Vector3(inBottomRight.x * BgOneUnit, (inUpperLeft.y + inBottomRight.y) * BgOneUnit / 2, 0f);
            if (isScale)
            {
                outlineFrameRight.transform.localScale = new Vector3((inUpperLeft.y - inBottomRight.y) - 1f, 1f, 1f);
            }

            outlineFrameBottomLeft.transform.localPosition = new Vector3(inUpperLeft.x * BgOneUnit, inBottomRight.y * BgOneUnit, 0f);

            outlineFrameBottom.transform.localPosition = new Vector3((inUpperLeft.x + inBottomRight.x) * BgOneUnit / 2, inBottomRight.y * BgOneUnit, 0f);
            if (isScale)
            {
                outlineFrameBottom.transform.localScale = new Vector3((inBottomRight.x - inUpperLeft.x) - 1f, 1f, 1f);
            }

            outlineFrameBottomRight.transform.localPosition = new Vector3(inBottomRight.x * BgOneUnit, inBottomRight.y * BgOneUnit, 0f);
        }

        /// <summary>
        /// Applies the same min and max checks as the outline, then places all nine background
        /// pieces and re-anchors the status text, title and selection collider; an out-of-range
        /// corner leaves everything unchanged.
        /// </summary>
        public void SetBgCorner(Vector2 inUpperLeft, Vector2 inBottomRight)
        {
            Debug.Log("[AnnotationMenuView][SetBgCorner] inUpperLeft : " + inUpperLeft + ", inBottomRight : " + inBottomRight);
            if (inUpperLeft.x > minBgUpperLeft.x || inUpperLeft.y < minBgUpperLeft.y)
            {
                Debug.LogWarning("[AnnotationMenuView::SetBgCorner] Cannot set size smaller than min size, user tries to set inUpperLeft: " + inUpperLeft + " ,min : " + minBgUpperLeft);
                return;
            }

            if (inBottomRight.x < minBgBottomRight.x || inBottomRight.y > minBgBottomRight.y)
            {
                Debug.LogWarning("[AnnotationMenuView::SetBgCorner] Cannot set size smaller than min size, user tries to set inBottomRight: " + inBottomRight + " ,min : " + minBgBottomRight);
                return;
            }

            if (inUpperLeft.x < maxBgUpperLeft.x || inUpperLeft.y > maxBgUpperLeft.y)
            {
                Debug.LogWarning("[AnnotationMenuView::SetBgCorner] Cannot set size bigger than max size, user tries to set inUpperLeft: " + inUpperLeft + " ,max : " + maxBgUpperLeft);
                return;
            }

            if(inBottomRight.x > maxBgBottomRight.x || inBottomRight.y < maxBgBottomRight.y)
            {
                Debug.LogWarning("[AnnotationMenuView::SetBgCorner] Cannot set size bigger than max size, user tries to set inBottomRight: " + inBottomRight + " ,max : " + maxBgBottomRight);
                return;
            }

            // Stored before layout, so the getters and outline animations see only accepted
            // corners.
            bgUpperLeftCorner = inUpperLeft;
            bgBottomRightCorner = inBottomRight;

            bgUpperLeft.localPosition = new Vector3(inUpperLeft.x * BgOneUnit, inUpperLeft.y * BgOneUnit, 0f);

            bgUpper.localPosition = new Vector3((inUpperLeft.x + inBottomRight.x) * BgOneUnit / 2, inUpperLeft.y * BgOneUnit, 0f);
            bgUpper.localScale = new Vector3((inBottomRight.x - inUpperLeft.x) - 1f, 1f, 1f);

            bgUpperRight.localPosition = new Vector3(inBottomRight.x * BgOneUnit, inUpperLeft.y * BgOneUnit, 0f);

            bgLeft.localPosition = new Vector3(inUpperLeft.x * BgOneUnit, (inUpperLeft.y + inBottomRight.y) * BgOneUnit / 2, 0f);
            bgLeft.localScale = new Vector3((inUpperLeft.y - inBottomRight.y) - 1f, 1f, 1f);

            bgCenter.localPosition = new Vector3((inUpperLeft.x + inBottomRight.x) * BgOneUnit / 2, (inUpperLeft.y + inBottomRight.y) * BgOneUnit / 2, 0f);
            // The center scales on x by the width span and on z by the height span, both minus
            // one: 19 by 6.4 for the init corners. The text layout reads these scales back.
            bgCenter.localScale = new Vector3((inBottomRight.x - inUpperLeft.x) - 1f, 1f, (inUpperLeft.y - inBottomRight.y) - 1f);

            bgRight.localPosition = new Vector3(inBottomRight.x * BgOneUnit, (inUpperLeft.y + inBottomRight.y) * BgOneUnit / 2, 0f);
            bgRight.localScale = new Vector3((inUpperLeft.y - inBottomRight.y) - 1f, 1f, 1f);

            bgBottomLeft.localPosition = new Vector3(inUpperLeft.x * BgOneUnit, inBottomRight.y * BgOneUnit, 0f);

            bgBottom.localPosition = new Vector3((inUpperLeft.x + inBottomRight.x) * BgOneUnit / 2, inBottomRight.y * BgOneUnit, 0f);
            bgBottom.localScale = new Vector3((inBottomRight.x - inUpperLeft.x) - 1f, 1f, 1f);

            bgBottomRight.localPosition = new Vector3(inBottomRight.x * BgOneUnit, inBottomRight.y * BgOneUnit, 0f);

            // Status and title follow the top edge, shifted 0.16 right, with the title a further
            // 0.05 up; their width is the top edge's length times 0.1, e.g. 19 * 0.1 = 1.9 at init
            // size.
            statusText.transform.localPosition = new Vector3(bgUpper.localPosition.x + 0.16f, bgUpper.localPosition.y, statusText.transform.localPosition.z);
            statusText.rectTransform.sizeDelta = new Vector2(bgUpper.localScale.x * bgToContentTextFactor, 1f);

            titleText.transform.localPosition = new Vector3(bgUpper.localPosition.x + 0.16f, (bgUpper.localPosition.y + 0.05f), titleText.transform.localPosition.z);
            titleText.rectTransform.sizeDelta = new Vector2(bgUpper.localScale.x * bgToContentTextFactor, 1f);

            // The collider is centered on the background and shifted up by 0.9 units (0.072
            // local); it is scaled to the width plus 1 on x and the height plus 3.2 on z.
            colliderForSelectionRay.transform.localPosition = new Vector3((inUpperLeft.x + inBottomRight.x) * BgOneUnit / 2, (inUpperLeft.y + inBottomRight.y) * BgOneUnit / 2 + (BgOneUnit * 0.9f), 0f);
            colliderForSelectionRay.transform.localScale = new Vector3(inBottomRight.x - inUpperLeft.x + 1, 1f, (inUpperLeft.y - inBottomRight.y) + BgOneUnit * 40f);
        }

        /// <summary>
        /// Places both texts at the center piece, shifted 0.16 right, sized to 82.5% of the center
        /// width and 80% of its height times 0.1: 1.5675 by 0.512 at init size. This overwrites the
        /// dummy's measured size with one derived from the frame.
        /// </summary>
        public void AdjustContentTextPosAndSizeBaseOnBg()
        {
            dummyContentText.transform.localPosition = new Vector3(bgCenter.localPosition.x + 0.16f, bgCenter.localPosition.y + dummyTextYOffset, dummyContentText.transform.localPosition.z);
            dummyContentText.rectTransform.sizeDelta = new Vector2(bgCenter.localScale.x * bgToContentTextFactor * 0.825f, bgCenter.localScale.z * bgToContentTextFactor * 0.8f);

            // z comes from the dummy text, keeping both texts at one depth.
            contentText.transform.localPosition = new Vector3(bgCenter.localPosition.x + 0.16f, bgCenter.localPosition.y + 0, dummyContentText.transform.localPosition.z);
            contentText.rectTransform.sizeDelta = new Vector2(bgCenter.localScale.x * bgToContentTextFactor * 0.825f, bgCenter.localScale.z * bgToContentTextFactor * 0.8f);
        }

        /// <summary>
        /// The owner name sits 0.03 above the bottom edge, aligned horizontally with the content.
        /// </summary>
        public void AdjustOwnerNameTextPosBaseOnBg()
        {
            ownerName.transform.localPosition = new Vector3(bgCenter.localPosition.x + 0.16f, bgBottom.localPosition.y + 0.03f, ownerName.transform.localPosition.z);
            ownerName.rectTransform.sizeDelta = new Vector2(bgCenter.localScale.x * bgToContentTextFactor * 0.825f, bgCenter.localScale.z * bgToContentTextFactor * 0.8f);
        }

        /// <summary>
        /// Same placement as the content, but it uses the full center height (factor 1 instead of
        /// 0.8).
        /// </summary>
        public void AdjustHintTextPosBaseOnBg()
        {
            hintText.transform.localPosition = new Vector3(bgCenter.localPosition.x + 0.16f, bgCenter.localPosition.y, dummyContentText.transform.localPosition.z);
            hintText.rectTransform.sizeDelta = new Vector2(bgCenter.localScale.x * bgToContentTextFactor * 0.825f, bgCenter.localScale.z * bgToContentTextFactor * 1f);
        }

        private Coroutine adjustContentTextPosAndSizeBaseOnBgCoroutine = null;
        /// <summary>
        /// Two-frame delayed, restartable version of the three text layout calls; OnEnable uses it
        /// after resetting the frame.
        /// </summary>
        public void AdjustContentTextPosAndSizeBaseOnBgWithDelay()
        {
            if(null != adjustContentTextPosAndSizeBaseOnBgCoroutine)
            {
                this.StopCoroutine(adjustContentTextPosAndSizeBaseOnBgCoroutine);
                adjustContentTextPosAndSizeBaseOnBgCoroutine = null;
            }
            adjustContentTextPosAndSizeBaseOnBgCoroutine = this.StartCoroutine(DelayAdjustContentTextPosAndSizeBaseOnBg());
        }
        private IEnumerator DelayAdjustContentTextPosAndSizeBaseOnBg()
        {
            yield return null;
            yield return null;
            AdjustContentTextPosAndSizeBaseOnBg();
            AdjustOwnerNameTextPosBaseOnBg();

            AdjustHintTextPosBaseOnBg();
        }

        public void PlayPointToArrowAnim()
        {
            Debug.Log("[AnnotationMenuView::PlayPointToArrowAnim]");
            PlayPointAnim(pointToArrowAnimName);
        }

        public void PlayArrowToPointAnim()
        {
            Debug.Log("[AnnotationMenuView::PlayArrowToPointAnim]");
            PlayPointAnim(arrowToPointAnimName);
        }

        /// <summary>
        /// Plays the named clip on all four move indicators at once.
        /// </summary>
        private void PlayPointAnim(string inAnimName)
        {
            outlineMoveIndicatorUpperAnim.Play(inAnimName);
            outlineMoveIndicatorLeftAnim.Play(inAnimName);
            outlineMoveIndicatorRightAnim.Play(inAnimName);
            outlineMoveIndicatorBottomAnim.Play(inAnimName);
        }

        /// <summary>
        /// Toggles only the four corner pieces; ShowOutlineEdges handles the other four.
        /// </summary>
        public void ShowOutlineCorners(bool isShow)
        {
            outlineFrameUpperLeft.gameObject.SetActive(isShow);
            outlineFrameUpperRight.gameObject.SetActive(isShow);
            outlineFrameBottomLeft.gameObject.SetActive(isShow);
            outlineFrameBottomRight.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Plays each corner's default clip and shrinks the edges; inCb is passed on to the edge
        /// shrink, whose rules decide whether it runs.
        /// </summary>
        public void PlayOutlineAllFrameShrinkOut(float inPeriod, CallbackDefs.VoidDelegate inCb)
        {
            outlineFrameUpperLeftAnim.Play();
            outlineFrameUpperRightAnim.Play();
            outlineFrameBottomLeftAnim.Play();
            outlineFrameBottomRightAnim.Play();

            PlayOutlineEdgeFrameShrinkOut(inPeriod, inCb);
        }

        /// <summary>
        /// Replays the show-up clip on all four corners; PlayOutlineEdgeFrameShowUp handles the
        /// edges.
        /// </summary>
        public void PlayOutlineCornerShowUpAnim()
        {
            outlineFrameUpperLeftAnim.Play(outlineCornerShowUpAnimName);
            outlineFrameUpperRightAnim.Play(outlineCornerShowUpAnimName);
            outlineFrameBottomLeftAnim.Play(outlineCornerShowUpAnimName);
            outlineFrameBottomRightAnim.Play(outlineCornerShowUpAnimName);
        }

        /// <summary>
        /// Shrink tweens per edge; a non-null value means a shrink was started and not yet cleared
        /// by PlayOutlineEdgeFrameShowUp.
        /// </summary>
        private DG.Tweening.Tweener outlineFrameLeftShrinkOutTweener = null;
        private DG.Tweening.Tweener outlineFrameUpperShrinkOutTweener = null;
        private DG.Tweening.Tweener outlineFrameRightShrinkOutTweener = null;
        private DG.Tweening.Tweener outlineFrameBottomShrinkOutTweener = null;
        /// <summary>
        /// True while a shrink started on the upper edge is running; PlayOutlineFrameScaleUpAnim
        /// refuses to start while it is set.
        /// </summary>
        private bool isShrinkingEdgeOut = false;

        /// <summary>
        /// Grow-back tweens, killed whenever a new shrink starts.
        /// </summary>
        private DG.Tweening.Tweener outlineFrameLeftShowUpTweener = null;
        private DG.Tweening.Tweener outlineFrameUpperShowUpTweener = null;
        private DG.Tweening.Tweener outlineFrameRightShowUpTweener = null;
        private DG.Tweening.Tweener outlineFrameBottomShowUpTweener = null;
        /// <summary>
        /// Cancels any grow-back tweens, then scales each edge's x to 0 over inPeriod and
        /// deactivates the edge at the end. An edge whose previous shrink is still running keeps
        /// that shrink, so repeated calls don't restart it.
        /// </summary>
        public void PlayOutlineEdgeFrameShrinkOut(float inPeriod, CallbackDefs.VoidDelegate inCb = null)
        {
            if (null != this.outlineFrameUpperShowUpTweener)
            {
                this.outlineFrameUpperShowUpTweener.Kill();
                this.outlineFrameUpperShowUpTweener = null;
            }

            if (null != this.outlineFrameBottomShowUpTweener)
            {
                this.outlineFrameBottomShowUpTweener.Kill();
                this.outlineFrameBottomShowUpTweener = null;
            }

            if (null != this.outlineFrameLeftShowUpTweener)
            {
                this.outlineFrameLeftShowUpTweener.Kill();
                this.outlineFrameLeftShowUpTweener = null;
            }

            if (null != this.outlineFrameRightShowUpTweener)
            {
                this.outlineFrameRightShowUpTweener.Kill();
                this.outlineFrameRightShowUpTweener = null;
            }

            // inCb and the flag reset are attached to the upper edge's tween. inCb is attached
            // only when that tween is created from null, not when a completed tween is replaced,
            // and not at all while the upper shrink is still running.
            if (null == this.outlineFrameUpperShrinkOutTweener)
            {
                isShrinkingEdgeOut = true;
                this.outlineFrameUpperShrinkOutTweener = this.outlineFrameUpper.transform.DOScaleX(0f, inPeriod).OnComplete(() =>
                {
                    this.outlineFrameUpper.gameObject.SetActive(false);
                    isShrinkingEdgeOut = false;
                    if (null != inCb)
                    {
                        inCb();
                    }
                });
            }
            else if (this.outlineFrameUpperShrinkOutTweener.IsComplete())
            {
                isShrinkingEdgeOut = true;
                this.outlineFrameUpperShrinkOutTweener = this.outlineFrameUpper.transform.DOScaleX(0f, inPeriod).OnComplete(() =>
                {
                    this.outlineFrameUpper.gameObject.SetActive(false);
                    isShrinkingEdgeOut = false;
                });
            }

            if (null == this.outlineFrameBottomShrinkOutTweener)
            {
                this.outlineFrameBottomShrinkOutTweener = this.outlineFrameBottom.transform.DOScaleX(0f, inPeriod).OnComplete(() =>
                {
                    this.outlineFrameBottom.gameObject.SetActive(false);
                });
            }
            else if (this.outlineFrameBottomShrinkOutTweener.IsComplete())
            {
                this.outlineFrameBottomShrinkOutTweener = this.outlineFrameBottom.transform.DOScaleX(0f, inPeriod).OnComplete(() =>
                {
                    this.outlineFrameBottom.gameObject.SetActive(false);
                });
            }

            if (null == this.outlineFrameLeftShrinkOutTweener)
            {
                this.outlineFrameLeftShrinkOutTweener = this.outlineFrameLeft.transform.DOScaleX(0f, inPeriod).OnComplete(() =>
                {
                    this.outlineFrameLeft.gameObject.SetActive(false);
                });
            }
            else if (this.outlineFrameLeftShrinkOutTweener.IsComplete())
            {
                this.outlineFrameLeftShrinkOutTweener = this.outlineFrameLeft.transform.DOScaleX(0f, inPeriod).OnComplete(() =>
                {
                    this.outlineFrameLeft.gameObject.SetActive(false);
                });
            }

            if (null == this.outlineFrameRightShrinkOutTweener)
            {
                this.outlineFrameRightShrinkOutTweener = this.outlineFrameRight.transform.DOScaleX(0f, inPeriod).OnComplete(() =>
                {
                    this.outlineFrameRight.gameObject.SetActive(false);
                });
            }
            else if (this.outlineFrameRightShrinkOutTweener.IsComplete())
            {
                this.outlineFrameRightShrinkOutTweener = this.outlineFrameRight.transform.DOScaleX(0f, inPeriod).OnComplete(() =>
                {
                    this.outlineFrameRight.gameObject.SetActive(false);
                });
            }
        }

        /// <summary>
        /// Completes and drops the shrink tweens, reactivates the edges and tweens their length
        /// back to the background spans. Kill(true) completes each tween and fires its OnComplete,
        /// which deactivates the edge, clears isShrinkingEdgeOut and may run the stored callback,
        /// so reactivation has to come afterwards.
        /// </summary>
        public void PlayOutlineEdgeFrameShowUp(float inPeriod)
        {
            this.outlineFrameUpperShrinkOutTweener.Kill(true);
            this.outlineFrameBottomShrinkOutTweener.Kill(true);
            this.outlineFrameLeftShrinkOutTweener.Kill(true);
            this.outlineFrameRightShrinkOutTweener.Kill(true);
            this.outlineFrameUpperShrinkOutTweener = null;
            this.outlineFrameBottomShrinkOutTweener = null;
            this.outlineFrameLeftShrinkOutTweener = null;
            this.outlineFrameRightShrinkOutTweener = null;

            this.outlineFrameUpper.gameObject.SetActive(true);
            this.outlineFrameBottom.gameObject.SetActive(true);
            this.outlineFrameLeft.gameObject.SetActive(true);
            this.outlineFrameRight.gameObject.SetActive(true);

            // Target lengths come from the background corners minus one, e.g. 19 and 6.4 at init
            // size, not from the outline corners.
            this.outlineFrameUpperShowUpTweener = this.outlineFrameUpper.transform.DOScaleX(bgBottomRightCorner.x - bgUpperLeftCorner.x- 1, inPeriod);
            this.outlineFrameBottomShowUpTweener = this.outlineFrameBottom.transform.DOScaleX(bgBottomRightCorner.x - bgUpperLeftCorner.x - 1, inPeriod);
            this.outlineFrameLeftShowUpTweener = this.outlineFrameLeft.transform.DOScaleX(bgUpperLeftCorner.y - bgBottomRightCorner.y - 1, inPeriod);
            this.outlineFrameRightShowUpTweener = this.outlineFrameRight.transform.DOScaleX(bgUpperLeftCorner.y - bgBottomRightCorner.y - 1, inPeriod);
        }

        /// <summary>
        /// One scaling run at a time: both scale calls stop the previous run, which leaves the
        /// outline where it had reached, and that becomes the new start.
        /// </summary>
        private Coroutine outlineFrameScalingCoroutine = null;
        /// <summary>
        /// Grows the outline from its current corners to the background corners plus the drag
        /// offsets, e.g. init (-10, 3.7) goes to (-10.5, 4.2). While an edge shrink runs, the call
        /// returns at once and inCb never fires.
        /// </summary>
        public void PlayOutlineFrameScaleUpAnim(float inPeriod, CallbackDefs.VoidDelegate inCb)
        {
            //HACK: won't play scaling animation during shrinking edge out
            if (isShrinkingEdgeOut)
            {
                return;
            }

            if(null != outlineFrameScalingCoroutine)
            {
                StopCoroutine(outlineFrameScalingCoroutine);
                outlineFrameScalingCoroutine = null;
            }
            outlineFrameScalingCoroutine = StartCoroutine(OutlineFrameScaling(outlineUpperLeftCorner, outlineBottomRightCorner, 
                bgUpperLeftCorner + outlineCanDragScalingOffsetUl, bgBottomRightCorner + outlineCanDragScalingOffsetBr, inPeriod, true, inCb));
        }

        /// <summary>
        /// Shrinks the outline back onto the background corners, replacing any running scaling.
        /// </summary>
        public void PlayOutlineFrameScaleDownAnim(float inPeriod)
        {
            if (null != outlineFrameScalingCoroutine)
            {
                StopCoroutine(outlineFrameScalingCoroutine);
                outlineFrameScalingCoroutine = null;
            }
            outlineFrameScalingCoroutine = StartCoroutine(OutlineFrameScaling(outlineUpperLeftCorner, outlineBottomRightCorner,
                bgUpperLeftCorner, bgBottomRightCorner, inPeriod, true, null));
        }

        public void ShowOutlineEdges(bool isShow)
        {
            outlineFrameUpper.gameObject.SetActive(isShow);
            outlineFrameLeft.gameObject.SetActive(isShow);
            outlineFrameRight.gameObject.SetActive(isShow);
            outlineFrameBottom.gameObject.SetActive(isShow);
        }

        /// <summary>
        /// Tolerates a null langSelectionUiGo, as before the first OnEnable.
        /// </summary>
        public void ShowLanguageSelectionUi(bool isShow)
        {
            if(null != langSelectionUiGo)
            {
                langSelectionUiGo.SetActive(isShow);
            }
        }

        public bool IsLanguageSelectionUiShow()
        {
            return (null != langSelectionUiGo && langSelectionUiGo.activeSelf);
        }

        /// <summary>
        /// Stores the code used for the next measurement and highlights its button; requires
        /// OnEnable to have found the button group.
        /// </summary>
        public void SelectLanguage(LanguageCode inLangCode)
        {
            Debug.Log("[SpeechToTextNoteView][SelectLanguage] inLangCode : " + inLangCode);
            this.LanguageCode = inLangCode;
            languageSelectionBtnGroup.SelectButton(inLangCode);
        }

        private Coroutine delayTimerCoroutine = null;

        /// <summary>
        /// Interpolates linearly over a step count fixed at the start from the current unscaled
        /// frame time, calling SetOutlineFrameCorner once per frame, then snaps to the target and
        /// runs the callback.
        /// </summary>
        private IEnumerator OutlineFrameScaling(Vector2 inFromULCorner, Vector2 inFromBRCorner, Vector2 inToULCorner, Vector2 inToBRCorner, float inPeriod, bool isScaleEdges, CallbackDefs.VoidDelegate inCb)
        {
            // Example: 0.2 s at 0.011 s per frame gives floor(18.18) = 18 steps. A period shorter
            // than one frame gives 0 steps, so the loop is skipped and only the final snap runs.
            int tempSteps = Mathf.FloorToInt((float)inPeriod / Time.unscaledDeltaTime);
            Debug.Log("[AnnotationMenuView::OutlineFrameScaling] steps : " + tempSteps + ", inFromULCorner : " + inFromULCorner + " inToULCorner:" + inToULCorner);

            Vector2 tempStepULCorner = (inToULCorner - inFromULCorner) / tempSteps;
            Vector2 tempStepBRCorner = (inToBRCorner - inFromBRCorner) / tempSteps;

            for (int i = 0; i < tempSteps; ++i)
            {
                // i runs from 0 to steps - 1, so the loop never reaches the target itself; the
                // call after the loop does.
                Vector2 tempULCorner = inFromULCorner + tempStepULCorner * i;
                Vector2 tempBRCorner = inFromBRCorner + tempStepBRCorner * i;
                // Each intermediate corner pair is still checked against min and max; a rejected
                // step leaves the previous pair on screen for that frame.
                SetOutlineFrameCorner(tempULCorner, tempBRCorner, isScaleEdges);
                yield return null;
            }

            SetOutlineFrameCorner(inToULCorner, inToBRCorner, isScaleEdges);
            if (null != inCb)
            {
                inCb();
            }
        }

        /// <summary>
        /// One pending timer at a time: starting a new one cancels the old callback.
        /// </summary>
        public void DelayTimer(float inDelay, CallbackDefs.VoidDelegate inCb)
        {
            StopDelayTimer();
            delayTimerCoroutine = this.StartCoroutine(DelayTimerCoroutine(inDelay, inCb));
        }

        public void StopDelayTimer()
        {
            if (null != delayTimerCoroutine)
            {
                this.StopCoroutine(delayTimerCoroutine);
                delayTimerCoroutine = null;
            }
        }

        /// <summary>
        /// Counts unscaled time, so Time.timeScale doesn't affect it; a delay of 0 or less calls
        /// inCb at once, inside the StartCoroutine call.
        /// </summary>
        private IEnumerator DelayTimerCoroutine(float inDelay, CallbackDefs.VoidDelegate inCb)
        {
            float tempTimer = 0f;
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            if (null != inCb)
            {
                inCb();
            }
        }


        /// <summary>
        /// Only for notes that aren't Pds-controlled: cancels a pending button hide and broadcasts
        /// a hover-start event with the hand and publish state.
        /// </summary>
        public void OnSingleHandHoverEnter(Hand inHand, InputInfo inInfo)
        {
            if (null != menuController && this.menuController.GetIsControlledByPds() == false)
            {
                if (null != delayDisableButtonsCoroutine)
                {
                    this.StopCoroutine(delayDisableButtonsCoroutine);
                    delayDisableButtonsCoroutine = null;
                }
                EventBus.TriggerEvent(new AnnotationHoverEvent(true, inHand, menuController.IsPublished));
            }
        }

        /// <summary>
        /// Per-hand hover flags; the hide timer starts only when both are false.
        /// </summary>
        private bool isRightHandHoverStay = false;
        private bool isLeftHandHoverStay = false;
        /// <summary>
        /// Records which hand hovers and, while nobody drags or scales the note, requests the close
        /// and language buttons on each stay callback; the buttons' own rules still apply.
        /// </summary>
        public void OnSingleHandHoverStay(Hand inHand, InputInfo inInfo)
        {
            if (null != menuController && this.menuController.GetIsControlledByPds() == false)
            {
                if (Hand.RIGHT == inHand)
                {
                    isRightHandHoverStay = true;
                }

                if (Hand.LEFT == inHand)
                {
                    isLeftHandHoverStay = true;
                }

                if (false == menuController.IsDraggingByOther && false == menuController.IsScalingByOther &&
                        false == menuController.IsDraggingBySelf && false == menuController.IsScalingBySelf)
                {
                    this.ShowCloseBtn(true);
                    this.ShowSelectLanguageBtn(true);
                }
            }
        }

        private Coroutine delayDisableButtonsCoroutine = null;
        /// <summary>
        /// Seconds of unscaled time before the hover buttons hide.
        /// </summary>
        private const float delayDisableButtonsTime = 5f;
        /// <summary>
        /// The 5-second hide starts only once neither hand hovers, while the hover-end event is
        /// broadcast on every exit.
        /// </summary>
        public void OnSingleHandHoverExit(Hand inHand, InputInfo inInfo)
        {
            if (null != menuController && this.menuController.GetIsControlledByPds() == false)
            {
                if (Hand.RIGHT == inHand)
                {
                    isRightHandHoverStay = false;
                }

                if (Hand.LEFT == inHand)
                {
                    isLeftHandHoverStay = false;
                }

                if (false == isRightHandHoverStay && false == isLeftHandHoverStay)
                {
                    if(null != delayDisableButtonsCoroutine)
                    {
                        this.StopCoroutine(delayDisableButtonsCoroutine);
                        delayDisableButtonsCoroutine = null;
                    }
                    delayDisableButtonsCoroutine = this.StartCoroutine(DelayDisableButtons(delayDisableButtonsTime));
                }
                EventBus.TriggerEvent(new AnnotationHoverEvent(false, inHand, menuController.IsPublished));
            }
        }

        /// <summary>
        /// Hides both buttons after inDelay seconds of unscaled time unless a hover enter or a new
        /// exit cancels it first.
        /// </summary>
        private IEnumerator DelayDisableButtons(float inDelay)
        {
            float tempTimer = 0f;
            while (tempTimer < inDelay)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }
            this.ShowCloseBtn(false);
            this.ShowSelectLanguageBtn(false);
        }

        /// <summary>
        /// Forces the close button off when there is no text or the note isn't published; otherwise
        /// sets it only if the state differs. Logs and returns if no button is assigned.
        /// </summary>
        private void ShowCloseBtn(bool isShow)
        {
            if (null == closeBtnGo)
            {
                Debug.LogError("[AnnotationMenuView][ShowCloseBtn] closeBtnGo is null");
                return;
            }

            //do not show close btn if there's no content text
            if (string.IsNullOrEmpty(dummyContentText.text))
            {
                closeBtnGo.SetActive(false);
            }
            //do not show close btn if it is not published
            else if(false == menuController.IsPublished)
            {
                closeBtnGo.SetActive(false);
            }
            else if(closeBtnGo.activeSelf != isShow)
            {
                closeBtnGo.SetActive(isShow);
            }
        }

        /// <summary>
        /// The language button shows only on an empty note; any text forces it off regardless of
        /// isShow.
        /// </summary>
        public void ShowSelectLanguageBtn(bool isShow)
        {
            //do not show select language btn if it has a content text
            if (!string.IsNullOrEmpty(dummyContentText.text))
            {
                selectLangBtnGo.SetActive(false);
                return;
            }

            if (selectLangBtnGo.activeSelf != isShow)
            {
                selectLangBtnGo.SetActive(isShow);
            }
        }

        /// <summary>
        /// Toggles bgGo, which is separate from the backgroundGo used by SetVisible.
        /// </summary>
        public void ShowBgGo(bool inShow)
        {
            bgGo.SetActive(inShow);
        }

        /// <summary>
        /// Toggles the laser pen collider, or logs an error when none is assigned.
        /// </summary>
        public void EnableLaserPen(bool inEnable)
        {
            if (null != laserPenCollider)
            {
                laserPenCollider.SetActive(inEnable);
            }
            else
            {
                Debug.LogError("[AnnotationMenuView][EnableLaserPen] Unable to find laserPenCollider, please assign it");
            }
        }

        /// <summary>
        /// Shows the hint with a localized text chosen by the right controller's render model type,
        /// or hides it and clears its text.
        /// </summary>
        private void ShowHintText(bool inIsShow)
        {
            Debug.Log("[AnnotationMenuView][ShowHintText][Enter] inIsShow : " + inIsShow);
            if (inIsShow)
            {
                if (!hintText.gameObject.activeSelf)
                {
                    hintText.gameObject.SetActive(true);
                }

                var tempRenderModelType = VRSystem.instance.RightControllerManager.GetRenderModelType();
                // The four listed render model types share one hint key; every other type gets the
                // default key.
                if (VRControllerRenderModelType.Horus == tempRenderModelType
                    || VRControllerRenderModelType.Oculus == tempRenderModelType
                    || VRControllerRenderModelType.OculusQuest == tempRenderModelType
                    || VRControllerRenderModelType.Index == tempRenderModelType)
                {
                    hintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_PersonalNote_OpHint_Cosmos");
                }
                else
                {
                    hintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_PersonalNote_OpHint");
                }
            }
            else
            {
                if (hintText.gameObject.activeSelf)
                {
                    hintText.gameObject.SetActive(false);
                }

                hintText.text = "";
            }
            Debug.Log("[AnnotationMenuView][ShowHintText][Leave]");
        }

        /// <summary>
        /// Sets the transform that Update follows while Pds-controlled; null stops following, and
        /// the note stays where it is.
        /// </summary>
        public void SetFollowingTransform(Transform inTrans)
        {
            if (null != inTrans)
            {
                Debug.Log("[AnnotationMenuView][SetFollowingTransform] inTrans : " + inTrans.name);
            }
            else
            {
                Debug.Log("[AnnotationMenuView][SetFollowingTransform] set following transform to null");
            }
            followingTransform = inTrans;
        }
        #endregion
    }
}
