/*
 * Wraps one published content window in the PDS UI stack. It holds the window's
 * PublishedContentWindowData record, copies the GameObject transform into that record, and keeps
 * the status bar and view in step with the publish, focus, lock and scale state. Lock, flat and
 * lock-transform changes go to the web service through VrMeetingWebServiceHelper. Control requests
 * go out as multiplayer messages and are answered through request-control child UIs that are
 * created the first time they are needed. Until SetupPublishedContentWindowData supplies the
 * record, the record-dependent methods skip their work or report an error. Owner names are kept
 * current by two user-name events, which are handled only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using CommonComponent;
using VRMeeting.Users;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using VRMeeting.PDSBigScreen;
using VRMeeting.Data;
using VRMeeting.Events.UserName;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// Base behaviour for a stacked PDS window. The virtual members with empty bodies, such as
    /// GenerateFlatUi and UpdateContentImageZoomAndMovement, are hooks that do nothing at this
    /// level.
    /// </summary>
    public class PDSUiStackObj : MonoBehaviour
    {
        /// <summary>
        /// Serialized reference to the bar that shows the owner name and scale selector, carries
        /// the publish styling and handles dragging. Scaling, dragging, lock and owner-name updates
        /// all reach it directly.
        /// </summary>
        [SerializeField]
        protected PDSStatusBarBaseController statusBar;
        /// <summary>
        /// Serialized view that holds the focus frame, blocker, mirror camera, curved background
        /// and laser-pen collider. Every wrapper further down does nothing, or returns null, while
        /// this is unassigned.
        /// </summary>
        [SerializeField]
        protected PDSUiStackObjView uiView;

        /// <summary>
        /// Assigned by SetupDeviceRef. SearchUiInWhichStack returns null until it is set.
        /// </summary>
        private PDSStackUiDevice stackUiDeviceRef = null;

        /// <summary>
        /// Both request-control UIs are created the first time they must be shown, then reused.
        /// They are parented to this window, so they move and scale with it.
        /// </summary>
        private PDSRequestWindowControlUiController requestControlUi = null;
        private PDSWaitingRequestWindowControlUiController waitingRequestControllerUi = null;

        public PDSStatusBarBaseController StatusBar
        {
            get { return statusBar; }
        }

        private bool isPublished = false;
        public bool IsPublished
        {
            set {
                isPublished = value;

                // The restyling of the status bar is skipped while uiView is unassigned, but the
                // flag is stored either way.
                if (null != uiView)
                {
                    if (isPublished)
                    {
                        statusBar.StatusBarView.ChangeBgToPublishedStyle();
                        statusBar.StatusBarView.ChangeBtnToPublishedStyle();
                    }
                    else
                    {
                        statusBar.StatusBarView.ChangeBgToPrivateStyle();
                        statusBar.StatusBarView.ChangeBtnToPrivateStyle();
                    }
                }
            }
            get { return isPublished; }
        }

        /// <summary>
        /// Server-side record for this window. The class writes transform, lock, flat and
        /// owner-name values into this object in place, so any other holder of the same reference
        /// sees those changes.
        /// </summary>
        protected PublishedContentWindowData myPublishedContentWindowData = null;

        public PublishedContentWindowData MyPublishedContentWindowData
        {
            get { return myPublishedContentWindowData; }
        }

        private bool isFocus = false;
        public bool IsFocus
        {
            // Order of steps: the focus frame and the tutorial-card button update first, then the
            // focus event fires (only when gaining focus), and the registered callback runs last
            // for both true and false. Assigning the same value again repeats every step.
            set {
                isFocus = value;

                if (null != uiView)
                {
                    uiView.SetFocusFrameActive(isFocus);
                }

                if (null != statusBar)
                {
                    statusBar.ShowOpenTutorialCardBtn(isFocus);
                }

                if (isFocus)
                {
                    // Focus changed, notify so the old focus can be cleared
                    EventBus.TriggerEvent(new PDSSetFocusUiEvent(this));
                }

                // The callback runs after the focus event, so it sees listeners already updated.
                if(null != setFocusCallback)
                {
                    setFocusCallback(isFocus);
                }
            }
            get { return isFocus; }
        }

        /// <summary>
        /// Plain flag; setting it triggers nothing in this class.
        /// </summary>
        private bool isUnPublishing = false;
        public bool IsUnPublishing
        {
            set
            {
                isUnPublishing = value;
            }
            get { return isUnPublishing; }
        }

        /// <summary>
        /// Single slot. RegisterSetFocusCallback replaces any earlier callback, and registering
        /// null stops the notifications.
        /// </summary>
        private UnityEngine.Events.UnityAction<bool> setFocusCallback = null;

        /// <summary>
        /// The name handlers are active only while the object is enabled. A disabled window keeps
        /// its old owner name until SetupStatusBar refreshes it from the online user list.
        /// </summary>
        protected virtual void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateUserNameEvent>(OnVRMeetingMultiplayerUpdateUserNameEvent);
            EventBus.StartListeningEvent<UpdateUserNameEvent>(OnUpdateUserNameEvent);
        }

        /// <summary>
        /// Removes the same two handlers that OnEnable added, so a disabled window no longer reacts
        /// to renames.
        /// </summary>
        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateUserNameEvent>(OnVRMeetingMultiplayerUpdateUserNameEvent);
            EventBus.StopListeningEvent<UpdateUserNameEvent>(OnUpdateUserNameEvent);
        }

        public void RegisterSetFocusCallback(UnityEngine.Events.UnityAction<bool> inCb)
        {
            setFocusCallback = inCb;
        }

        /// <summary>
        /// Only stores the reference. The owner name, scale selector and buttons are refreshed
        /// later by SetupStatusBar.
        /// </summary>
        public virtual void SetupPublishedContentWindowData(PublishedContentWindowData inData)
        {
            myPublishedContentWindowData = inData;
        }


        /// <summary>
        /// Copies world position, world rotation as Euler angles and local scale into the record.
        /// Position and rotation are world values, while scale is local. Example: a window at world
        /// (1,2,3) with local scale 2 stores posX..posZ = 1,2,3 and scaleX..scaleZ = 2. Does
        /// nothing while there is no record.
        /// </summary>
        public virtual void RecordTransformAndUpdateToPublishedContentWindowData()
        {
            if (myPublishedContentWindowData != null)
            {
                myPublishedContentWindowData.posX = transform.position.x;
                myPublishedContentWindowData.posY = transform.position.y;
                myPublishedContentWindowData.posZ = transform.position.z;
                myPublishedContentWindowData.rotEulerX = transform.rotation.eulerAngles.x;
                myPublishedContentWindowData.rotEulerY = transform.rotation.eulerAngles.y;
                myPublishedContentWindowData.rotEulerZ = transform.rotation.eulerAngles.z;
                myPublishedContentWindowData.scaleX = transform.localScale.x;
                myPublishedContentWindowData.scaleY = transform.localScale.y;
                myPublishedContentWindowData.scaleZ = transform.localScale.z;
            }
        }


        /// <summary>
        /// Moves and rotates the window without touching the record.
        /// RecordTransformAndUpdateToPublishedContentWindowData must run afterwards if the record
        /// is to follow.
        /// </summary>
        public virtual void UpdateTransform(Vector3 inPos, Quaternion inRot)
        {
            transform.position = inPos;
            transform.rotation = inRot;
        }


        /// <summary>
        /// Same as UpdateTransform, but also sets local scale. The record is left unchanged here
        /// too.
        /// </summary>
        public virtual void UpdateTransformWithScale(Vector3 inPos, Quaternion inRot, Vector3 inScale)
        {
            transform.position = inPos;
            transform.rotation = inRot;
            transform.localScale = inScale;
        }


        /// <summary>
        /// Applies the local scale, which the record does not receive.
        /// PDSOtherUserChangeUiScaleEvent is raised only when the window has an owner id that
        /// differs from the local user's id. The event carries the guid, the world (lossy) scale
        /// and the local scale. A window with no owner, or one owned locally, raises nothing.
        /// </summary>
        public virtual void UpdateScale(Vector3 inScale)
        {
            transform.localScale = inScale;
            if (null != myPublishedContentWindowData
                && !string.IsNullOrEmpty(myPublishedContentWindowData.ownerId)
                && myPublishedContentWindowData.ownerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                // Report this change if the obj is not owned by me
                EventBus.TriggerEvent(new PDSOtherUserChangeUiScaleEvent(myPublishedContentWindowData.guid, transform.lossyScale, transform.localScale));
            }
        }


        /// <summary>
        /// Changes only the local record. SetEnableDrag reads this flag. The server copy is changed
        /// through LockTransform and UnlockTransform, which do not call this.
        /// </summary>
        public virtual void UpdateLockTransformData(bool inLockTransform)
        {
            if (null != myPublishedContentWindowData)
            {
                myPublishedContentWindowData.isLockTransform = inLockTransform;
            }
        }

        /// <summary>
        /// Virtual so that subclasses can choose another button layout. The base class uses the
        /// big-screen ownership setup.
        /// </summary>
        public virtual void SetupOwnerButtons()
        {
            // Buttons should be fine for big screen cases...
            statusBar.SetupBtnsBasedOnOwnershipBigScrn();
        }

        /// <summary>
        /// Sends the lock change to the server. On success, isLocked is copied from the returned
        /// JSON rather than from inLocked, so the record holds what the server reports. inCb still
        /// runs when FromJson yields null, and then only the error log marks the problem. With no
        /// record, no request is made and inErrCb gets a fixed message.
        /// </summary>
        public virtual void SetDecoLocked(bool inLocked, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[PDSUiStackObj][SetDecoLocked][Enter]");

            if (null != myPublishedContentWindowData)
            {
                var tempData = new UpdateContentWindowLockedInputData();
                tempData.guid = myPublishedContentWindowData.guid;
                tempData.isLocked = inLocked;

                var tempWebServiceHelper = new VrMeetingWebServiceHelper();
                tempWebServiceHelper.UpdateContentWindowLockedRequest(tempData,
                    (string inStr) =>
                    {
                        Debug.Log("[PDSUiStackObj][SetDecoLocked] UpdateContentWindowLockedRequest complete");
                        // Only isLocked is taken from the reply; every other field of the record
                        // keeps its current value.
                        var tempWinData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
                        if (null != tempWinData)
                        {
                            Debug.Log("[PDSUiStackObj][SetDecoLocked] Set isLocked from : " + myPublishedContentWindowData.isLocked.ToString() + " to : " + tempWinData.isLocked.ToString());
                            myPublishedContentWindowData.isLocked = tempWinData.isLocked;
                        }
                        else
                        {
                            Debug.LogError("[PDSUiStackObj][SetDecoLocked] tempWinData is null, raw string : " + inStr);
                        }

                        if (null != inCb)
                        {
                            inCb();
                        }
                    },
                    (string inErr) =>
                    {
                        Debug.Log("[PDSUiStackObj][SetDecoLocked] UpdateContentWindowFlatRequest failed, inErr : " + inErr);
                        if (null != inErrCb)
                        {
                            inErrCb(inErr);
                        }
                    }
                    , false
                );
            }
            else
            {
                Debug.LogError("[PDSUiStackObj][SetDecoLocked] myPublishedContentWindowData is null");
                if (null != inErrCb)
                {
                    inErrCb("myPublishedContentWindowData is null");
                }
            }

            Debug.Log("[PDSUiStackObj][SetDecoLocked][Leave]");
        }

        /// <summary>
        /// Same request-and-copy pattern as SetDecoLocked, applied to isFlat. The stored value is
        /// the one the server returns. Without a record, no request is sent and inErrCb gets a
        /// fixed message.
        /// </summary>
        public virtual void SetFlat(bool inFlat, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[PDSUiStackObj][SetFlat][Enter]");

            if (null != myPublishedContentWindowData)
            {
                var tempData = new UpdateContentWindowFlatInputData();
                tempData.guid = myPublishedContentWindowData.guid;
                tempData.isFlat = inFlat;

                var tempWebServiceHelper = new VrMeetingWebServiceHelper();
                tempWebServiceHelper.UpdateContentWindowFlatRequest(tempData,
                    (string inStr) =>
                    {
                        Debug.Log("[PDSUiStackObj][SetFlat] UpdateContentWindowFlatRequest complete");
                        // Only isFlat is copied from the reply; the rest of the parsed object is
                        // discarded.
                        var tempWinData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
                        if (null != tempWinData)
                        {
                            Debug.Log("[PDSUiStackObj][SetFlat] Set isFlat from : " + myPublishedContentWindowData.isFlat.ToString() + " to : " + tempWinData.isFlat.ToString());
                            myPublishedContentWindowData.isFlat = tempWinData.isFlat;
                        }
                        else
                        {
                            Debug.LogError("[PDSUiStackObj][SetFlat] tempWinData is null, raw string : " + inStr);
                        }
                        if (null != inCb)
                        {
                            inCb();
                        }
                    },
                    (string inErr) =>
                    {
                        Debug.Log("[PDSUiStackObj][SetFlat] UpdateContentWindowFlatRequest failed, inErr : " + inErr);
                        if (null != inErrCb)
                        {
                            inErrCb(inErr);
                        }
                    }
                    , false
                );
            }
            else
            {
                Debug.LogError("[PDSUiStackObj][SetFlat] myPublishedContentWindowData is null");
                if (null != inErrCb)
                {
                    inErrCb("myPublishedContentWindowData is null");
                }
            }

            Debug.Log("[PDSUiStackObj][SetFlat][Leave]");
        }

        /// <summary>
        /// Refreshes the owner name and the scale selector from the record, then calls
        /// SetupOwnerButtons on every path. If the owner is found in the online user list, that
        /// name overwrites the stored ownerName. With no record or no owner id, the selector falls
        /// back to ONE.
        /// </summary>
        public virtual void SetupStatusBar()
        {
            Debug.Log("[PDSUiStackObj][SetupStatusBar][Enter]");

            if (null != myPublishedContentWindowData
                && !string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))
            {
                if (null != statusBar)
                {
                    // Update owner's name when open the big window, in case the user rename
                    if (!string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))
                    {
                        // If no online user matches the owner id, the stored ownerName is shown
                        // unchanged.
                        var tempUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(myPublishedContentWindowData.ownerId);
                        if (null != tempUser)
                        {
                            Debug.Log("[PDSUiStackObj][SetupStatusBar] Use online user name");
                            myPublishedContentWindowData.ownerName = tempUser.Profile.Name;
                        }
                    }
                    statusBar.StatusBarView.SetOwnerName(myPublishedContentWindowData.ownerName);

                    // Only scaleX is read, because ScaleUiSize sets all three axes to the same
                    // value. Example: scaleX 4 selects FOUR. A value outside the listed set, such
                    // as 3, falls through to ONE.
                    var tempUiScale = myPublishedContentWindowData.scaleX;

                    // Since this field only has 0.5, 1, 2, 4, 8 and 8 is probably not possible
                    // We can trivially use if-else here for all cases
                    if (tempUiScale == 0.5f)
                    {
                        statusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.ZERO_POINT_FIVE);
                    }
                    else if (tempUiScale == 1f)
                    {
                        statusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.ONE);
                    }
                    else if (tempUiScale == 2f)
                    {
                        statusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.TWO);
                    }
                    else if (tempUiScale == 4f)
                    {
                        statusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.FOUR);
                    }
                    else if (tempUiScale == 8f)
                    {
                        statusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.EIGHT);
                    }
                    else
                    {
                        statusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.ONE);
                    }
                }
                else
                {
                    Debug.LogError("[PDSUiStackObj][SetupStatusBar] This UI has no status bar! UI : " + gameObject.name);
                }
            }
            else
            {
                Debug.Log("[PDSUiStackObj][SetupStatusBar] No myPublishedContentWindowData");
                statusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.ONE);
            }

            SetupOwnerButtons();

            Debug.Log("[PDSUiStackObj][SetupStatusBar][Leave]");
        }

        /// <summary>
        /// Pure pass-through to the status bar; this object keeps no copy of the flag.
        /// </summary>
        public bool IsDraggingByOther
        {
            set { statusBar.IsDraggingByOther = value; }
            get {
                return statusBar.IsDraggingByOther;
            }
        }

        /// <summary>
        /// A transform lock on the record overrides the request. When isLockTransform is true,
        /// dragging is turned off whatever inEnable says, and the method returns before the Leave
        /// log. Without a record, inEnable is applied as given.
        /// </summary>
        public void SetEnableDrag(bool inEnable)
        {
            Debug.Log("[PDSUiStackObj][SetEnableDrag][Enter] inEnable : " + inEnable.ToString());

            if (null != myPublishedContentWindowData && myPublishedContentWindowData.isLockTransform)
            {
                Debug.Log("[PDSUiStackObj][SetEnableDrag] isLockTransform is true");
                statusBar.SetEnableDrag(false);
                return;
            }
            else
            {
                statusBar.SetEnableDrag(inEnable);
            }

            Debug.Log("[PDSUiStackObj][SetEnableDrag][Leave]");
        }

        /// <summary>
        /// inWithLoadingCircle defaults to true, so passing only inActive shows the loading circle
        /// along with the blocker.
        /// </summary>
        public void SetBlockerActive(bool inActive, bool inWithLoadingCircle = true)
        {
            if (null != uiView)
            {
                uiView.SetBlockerActive(inActive, inWithLoadingCircle);
            }
        }

        public void SetupDeviceRef(PDSStackUiDevice inDevice)
        {
            stackUiDeviceRef = inDevice;
        }

        /// <summary>
        /// Asks the owning device's stack handler which stack holds this window. Returns null when
        /// no device has been set.
        /// </summary>
        public PDSUiObjStackData SearchUiInWhichStack()
        {
            if (null != stackUiDeviceRef)
            {
                return stackUiDeviceRef.StackUiHandler.SearchUiInWhichStack(this);
            }

            return null;
        }

        /// <summary>
        /// Maps the enum onto the float overload. Unknown values share the ONE branch through
        /// default, so they scale to 1.
        /// </summary>
        public virtual void ScaleUiSize(PDSStatusBarBaseView.UiScaleRatio inScale)
        {
            Debug.Log("[PDSUiStackObj][ScaleUiSize] Set to Scale : " + inScale.ToString());

            switch (inScale)
            {
                case PDSStatusBarBaseView.UiScaleRatio.ZERO_POINT_FIVE:
                {
                    ScaleUiSize(0.5f);
                }
                break;
                case PDSStatusBarBaseView.UiScaleRatio.ONE:
                default:
                {
                    ScaleUiSize(1f);
                }
                break;
                case PDSStatusBarBaseView.UiScaleRatio.TWO:
                {
                    ScaleUiSize(2f);
                }
                break;
                case PDSStatusBarBaseView.UiScaleRatio.FOUR:
                {
                    ScaleUiSize(4f);
                }
                break;
                case PDSStatusBarBaseView.UiScaleRatio.EIGHT:
                {
                    ScaleUiSize(8f);
                }
                break;
            }
        }

        /// <summary>
        /// Rescales uniformly about the status bar so that the bar keeps its world position. Worked
        /// example (not dragging): the window is at (0,0,0), the bar at (0,1,0), the old scale is 1
        /// and the new scale is 2. The window first jumps to (0,1,0) and takes scale 2. It then
        /// moves back by (0,1,0)*2/1 to (0,-1,0). A bar that is a child of the window, now twice as
        /// far out, lands again at (0,1,0).
        /// </summary>
        public virtual void ScaleUiSize(float changedScale)
        {
            Debug.Log("[PDSUiStackObj][ScaleUiSize] Set to Scale : " + changedScale.ToString());

            var tempOriginalScale = transform.localScale;

            Debug.Log("[PDSUiStackObj][ScaleUiSize] Original scale : " + tempOriginalScale.ToString());

            // Direction from the window to the bar, measured before anything moves. The correction
            // below scales it by the ratio of new to old scale.
            var tempUiToBarDir = statusBar.transform.position - transform.position;

            Debug.Log("[PDSUiStackObj][ScaleUiSize] status bar world pos : " + statusBar.transform.position.ToString() + ", ui world pos : " + transform.position.ToString() + ", tempUiToBarDir : " + tempUiToBarDir.ToString());

            var tempIsDragging = statusBar.IsDragging();

            Debug.Log("[PDSUiStackObj][ScaleUiSize] tempIsDragging : " + tempIsDragging.ToString());

            // If the ui is being dragged, we want to re-arrange its position and modify the local dragging position accordingly
            // This is because we don't want to disturb the positioning with dragging.
            if(tempIsDragging)
            {

                // While dragging, the grab offset is applied to the position and also used as the
                // direction. The later subtraction therefore rescales the grab offset by the same
                // ratio.
                transform.position += statusBar.GetDragGrabPositionOffset();
                tempUiToBarDir = statusBar.GetDragGrabPositionOffset();
            }
            // If not dragging, just align the position with the status bar
            else
            {
                transform.position = statusBar.transform.position;
            }

            // Uniform scale. The correction below reads only the x axis, which is valid because
            // all three axes are equal.
            transform.localScale = new Vector3(changedScale, changedScale, changedScale);

            // Adjust position to match
            transform.position -= tempUiToBarDir* (transform.localScale.x / tempOriginalScale.x);

            // Hands the rescaled grab offset back to the status bar, so the ongoing drag continues
            // from the new geometry. Example: a grab offset of (0,0.5,0) with the scale going from
            // 1 to 2 becomes (0,1,0).
            if (tempIsDragging)
            {
                statusBar.ReAssignDragOffset(tempUiToBarDir * (transform.localScale.x / tempOriginalScale.x));
            }

            // Update the transform record in the published window data
            RecordTransformAndUpdateToPublishedContentWindowData();
        }

        /// <summary>
        /// Casts one ray straight down, up to 100 units from the status bar, against the Teleport
        /// layer only. Returns the single hit the one-slot buffer holds. With no hit, it returns
        /// the bar position unchanged.
        /// </summary>
        private Vector3 StatusBarProjectedToGround()
        {
            var tempHits = new RaycastHit[1];
            // Bit mask with only the Teleport layer's bit set.
            int layerMask = 1 << LayerMask.NameToLayer("Teleport");
            var tempNumOfHits = Physics.RaycastNonAlloc(statusBar.transform.position, -Vector3.up, tempHits, 100f, layerMask);

            if(tempNumOfHits > 0)
            {
                return tempHits[0].point;
            }

            return statusBar.transform.position;
        }

        /// <summary>
        /// Goes through the IsFocus setter, so the focus event and the callback fire even if this
        /// window already had focus.
        /// </summary>
        public virtual void OnBtnClickToMakeFocus()
        {
            IsFocus = true;
        }

        public virtual void SetLaserPenColliderActive(bool inActive)
        {
            if (null != uiView)
            {
                uiView.SetLaserPenColliderActive(inActive);
            }
        }

        public virtual void UpdateContentImageZoomAndMovement(float inX, float inY, float inScaleX, float inScaleY)
        {
            // Does nothing in basic UI
        }

        /// <summary>
        /// Returns null while the view is unassigned. The same holds for GetMirrorCamera and
        /// GetCurvedBgGameObject.
        /// </summary>
        public virtual Transform GetViewerModeCamPivot()
        {
            if (null != uiView)
            {
                return uiView.GetViewerModeCamPivot();
            }

            return null;
        }

        public virtual Camera GetMirrorCamera()
        {
            if (null != uiView)
            {
                return uiView.GetMirrorCamera();
            }

            return null;
        }

        public virtual void SetMirrorCameraActive(bool inActive)
        {
            if (null != uiView)
            {
                uiView.SetMirrorCameraActive(inActive);
            }
        }

        public virtual GameObject GetCurvedBgGameObject()
        {
            if (null != uiView)
            {
                return uiView.GetCurvedBgGameObject();
            }
            return null;
        }

        public virtual void ShowFocusFrame(bool inShow)
        {
            if (null != uiView)
            {
                uiView.ShowFocusFrame(inShow);
            }
        }

        public virtual void SetAllowInnerContentDragging(bool inAllow)
        {
            // Does nothing for basic UI
        }

        /// <summary>
        /// Sends a control request that names this window's guid, its owner and the local user as
        /// requester. Nothing is sent unless the record exists and both guid and ownerId are
        /// non-empty.
        /// </summary>
        public virtual void SendRequestControlMessage()
        {
            Debug.Log("[PDSUiStackObj][SendRequestControlMessage][Enter]");
            if (null != MyPublishedContentWindowData
                && !string.IsNullOrEmpty(MyPublishedContentWindowData.guid)
                && !string.IsNullOrEmpty(MyPublishedContentWindowData.ownerId))
            {
                Debug.Log("[PDSUiStackObj][SendRequestControlMessage] Window guid : " + MyPublishedContentWindowData.guid + ", owner : " + MyPublishedContentWindowData.ownerId + ", requester id : " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                VRMeetingMultiplayerManager.instance.SendPDSRequestControlContentWindowMessage(MyPublishedContentWindowData.guid, MyPublishedContentWindowData.ownerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            }
            else
            {
                Debug.LogError("[PDSUiStackObj][SendRequestControlMessage] MyPublishedContentWindowData is null, or guid or owner id is empty");
            }
            Debug.Log("[PDSUiStackObj][SendRequestControlMessage][Leave]");
        }

        /// <summary>
        /// Withdraws a request made by SendRequestControlMessage. It uses the same guard and sends
        /// the same three ids.
        /// </summary>
        public virtual void SendUnrequestControlMessage()
        {
            Debug.Log("[PDSUiStackObj][SendUnrequestControlMessage][Enter]");
            if (null != MyPublishedContentWindowData
                && !string.IsNullOrEmpty(MyPublishedContentWindowData.guid)
                && !string.IsNullOrEmpty(MyPublishedContentWindowData.ownerId))
            {
                Debug.Log("[PDSUiStackObj][SendUnrequestControlMessage] Window guid : " + MyPublishedContentWindowData.guid + ", owner : " + MyPublishedContentWindowData.ownerId + ", requester id : " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
                VRMeetingMultiplayerManager.instance.SendPDSUnrequestControlContentWindowMessage(MyPublishedContentWindowData.guid, MyPublishedContentWindowData.ownerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            }
            else
            {
                Debug.LogError("[PDSUiStackObj][SendUnrequestControlMessage] MyPublishedContentWindowData is null, or guid or owner id is empty");
            }
            Debug.Log("[PDSUiStackObj][SendUnrequestControlMessage][Leave]");
        }

        public virtual void UpdateRequesterDataToServer(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Does nothing in basic UI
        }

        /// <summary>
        /// Returns false when the waiting UI was never created. Otherwise it reflects the UI's own
        /// active flag, whatever the state of its parents.
        /// </summary>
        public virtual bool IsShowingWaitingRequestControlUi()
        {
            Debug.Log("[PDSUiStackObj][IsShowingWaitingRequestControlUi][Enter]");
            if (null != waitingRequestControllerUi)
            {
                Debug.Log("[PDSUiStackObj][IsShowingWaitingRequestControlUi][Leave] showing : " + waitingRequestControllerUi.gameObject.activeSelf.ToString());
                return waitingRequestControllerUi.gameObject.activeSelf;
            }

            Debug.Log("[PDSUiStackObj][IsShowingWaitingRequestControlUi][Enter] showing : false");
            return false;
        }

        /// <summary>
        /// Calls the waiting UI's cancel handler, so the effect matches the user pressing Cancel.
        /// Does nothing when the UI was never created.
        /// </summary>
        public void ForceCancelWaitingRequestControl()
        {
            if(null != waitingRequestControllerUi)
            {
                Debug.Log("[PDSUiStackObj][ForceCancelWaitingRequestControl]");
                waitingRequestControllerUi.OnCancelBtnClick();
            }
        }

        /// <summary>
        /// The waiting UI is instantiated only when it must be shown and does not yet exist, so a
        /// hide request never creates anything. The parent reference is passed on every call, not
        /// only at creation.
        /// </summary>
        public virtual void ShowWaitingRequestControlUi(bool inShow)
        {
            Debug.Log("[PDSUiStackObj][ShowWaitingRequestControlUi][Enter] inShow : " + inShow.ToString());

            if (inShow && null == waitingRequestControllerUi)
            {
                var tempGo = Object.Instantiate<GameObject>(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.waitingRequestWindowControlUiPrefab, Vector3.zero, Quaternion.identity);
                if (null != tempGo)
                {
                    waitingRequestControllerUi = tempGo.GetComponent<PDSWaitingRequestWindowControlUiController>();
                    // SetParent keeps world values by default, so the local transform is reset
                    // right after. The reset places the UI at the window's origin, with identity
                    // rotation and the window's scale.
                    tempGo.transform.SetParent(transform);
                    tempGo.transform.localPosition = Vector3.zero;
                    tempGo.transform.localRotation = Quaternion.identity;
                    tempGo.transform.localScale = Vector3.one;
                }
                else
                {
                    Debug.LogError("[PDSUiStackObj][ShowWaitingRequestControlUi] Create PDSWaitingRequestWindowControlUiController UI failed");
                }
            }

            if (null != waitingRequestControllerUi)
            {
                waitingRequestControllerUi.SetParentUiRef(this);
                waitingRequestControllerUi.Show(inShow);
            }
            Debug.Log("[PDSUiStackObj][ShowWaitingRequestControlUi][Leave]");
        }

        /// <summary>
        /// Owner-side prompt, created the same lazy way as the waiting UI. Here the parent
        /// reference is set once at creation. The requester id is passed on every call, hide
        /// requests included, before Show.
        /// </summary>
        public virtual void ShowSomeoneRequestControlUi(bool inShow, string inRequesterId)
        {
            Debug.Log("[PDSUiStackObj][ShowSomeoneRequestControlUi][Enter] inShow : " + inShow.ToString() + ", inRequesterId : " + inRequesterId);

            if (inShow && null == requestControlUi)
            {
                var tempGo = Object.Instantiate<GameObject>(VRMeetingPrefabManager.instance.MenuPrefabsCategory.requestWindowControlUiPrefab, Vector3.zero, Quaternion.identity);
                if (null != tempGo)
                {
                    requestControlUi = tempGo.GetComponent<PDSRequestWindowControlUiController>();
                    tempGo.transform.SetParent(transform);
                    tempGo.transform.localPosition = Vector3.zero;
                    tempGo.transform.localRotation = Quaternion.identity;
                    tempGo.transform.localScale = Vector3.one;
                    requestControlUi.SetParentUiRef(this);
                }
                else
                {
                    Debug.LogError("[PDSUiStackObj][ShowSomeoneRequestControlUi] Create PDSRequestWindowControlUiController UI failed");
                }
            }

            if (null != requestControlUi)
            {
                requestControlUi.SetRequesterIdAndShowInfo(inRequesterId);
                requestControlUi.Show(inShow);
            }
            Debug.Log("[PDSUiStackObj][ShowSomeoneRequestControlUi][Leave]");
        }

        /// <summary>
        /// True only when the prompt exists and its own GameObject is active.
        /// </summary>
        public virtual bool IsRequestControlUiShowing()
        {
            if(null != requestControlUi && requestControlUi.gameObject.activeSelf)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares this window's local scale with each big-screen slot's local scale, using
        /// Unity's approximate Vector3 equality. Returns true at the first match, and slots with no
        /// transform are skipped. With zero big screens, it returns false.
        /// </summary>
        public bool IsSizeAsBigScreen()
        {
            var tempNumOfBigScrn = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();

            for(int i = 0; i < tempNumOfBigScrn; i++)
            {
                var tempTrans = VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(i);
                if(null != tempTrans)
                {
                    if(transform.localScale == tempTrans.localScale)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Set in OnDestroy, so code that still holds a reference can check it before using the
        /// object.
        /// </summary>
        private bool isDestroyed = false;
        public bool IsDestroyed { get { return isDestroyed; } }

        protected virtual void OnDestroy()
        {
            Debug.Log("[PDSUiStackObj][OnDestroy] go : " + gameObject.name + " go id : " + gameObject.GetInstanceID().ToString());
            isDestroyed = true;
        }

        /// <summary>
        /// Acts as if the owner pressed Reject, but only while the prompt exists and is showing.
        /// </summary>
        public void ForceRejectRequestPermissionControl()
        {
            Debug.Log("[PDSUiStackObj][ForceRejectRequestPermissionControl][Enter]");
            if (null != requestControlUi && requestControlUi.gameObject.activeSelf)
            {
                requestControlUi.OnRejectBtnClick();
            }
            Debug.Log("[PDSUiStackObj][ForceRejectRequestPermissionControl][Leave]");
        }

        /// <summary>
        /// Calls the status bar only when the record lists co-owners. coOwnerIds is checked as a
        /// single string, not as a collection.
        /// </summary>
        public void ForceRemoveCoOwner()
        {
            if(!string.IsNullOrEmpty(myPublishedContentWindowData.coOwnerIds))
            {
                statusBar.ForceRemoveCoOwner();
            }
        }

        public void EnableBgInteractBtn(bool inEnable)
        {
            if (null != uiView)
            {
                uiView.EnableBgInteractBtn(inEnable);
            }
        }

        /// <summary>
        /// This and the flat, deco and align hooks that follow are empty in the base class.
        /// </summary>
        public virtual void GenerateFlatUi()
        {
            // Does nothing here
        }

        public virtual void DestroyFlatUi()
        {
            // Does nothing here
        }

        public virtual void SwitchToDecoLock()
        {
            // Does nothing here
        }

        public virtual void SwitchToDecoUnlock()
        {
            // Does nothing here
        }

        public virtual void MakeTransformAlignWithFlatUi()
        {
            // Does nothing here
        }

        /// <summary>
        /// Checks that the record and guid exist, then asks the server to lock the transform.
        /// Unlike SetDecoLocked, the raw reply goes straight to the caller's callbacks. The local
        /// isLockTransform is not changed here; that is left to UpdateLockTransformData. Each
        /// failed check reports through inErrCb with its own message and returns before the Leave
        /// log.
        /// </summary>
        public virtual void LockTransform(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[PDSUiStackObj][LockTransform][Enter]");

            if (null == myPublishedContentWindowData)
            {
                Debug.LogError("[PDSUiStackObj][LockTransform] myPublishedContentWindowData is null");
                if (null != inErrCb)
                {
                    inErrCb("No myPublishedContentWindowData");
                }
                return;
            }
            else if (string.IsNullOrEmpty(myPublishedContentWindowData.guid))
            {
                Debug.LogError("[PDSUiStackObj][LockTransform] guid is null or empty");
                if (null != inErrCb)
                {
                    inErrCb("No window guid");
                }
                return;
            }
            else
            {
                var tempData = new UpdateContentWindowLockTransformInputData();
                tempData.guid = myPublishedContentWindowData.guid;
                tempData.lockTransform = true;

                var tempWebServiceHelper = new VrMeetingWebServiceHelper();
                tempWebServiceHelper.UpdateContentWindowLockTransformRequest(tempData, inCb, inErrCb, false);
            }
            Debug.Log("[PDSUiStackObj][LockTransform][Leave]");
        }

        /// <summary>
        /// Mirrors LockTransform, with the same checks and messages, but sends lockTransform false.
        /// </summary>
        public virtual void UnlockTransform(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[PDSUiStackObj][UnlockTransform][Enter]");

            if (null == myPublishedContentWindowData)
            {
                Debug.LogError("[PDSUiStackObj][UnlockTransform] myPublishedContentWindowData is null");
                if (null != inErrCb)
                {
                    inErrCb("No myPublishedContentWindowData");
                }
                return;
            }
            else if (string.IsNullOrEmpty(myPublishedContentWindowData.guid))
            {
                Debug.LogError("[PDSUiStackObj][UnlockTransform] guid is null or empty");
                if (null != inErrCb)
                {
                    inErrCb("No window guid");
                }
                return;
            }
            else
            {
                var tempData = new UpdateContentWindowLockTransformInputData();
                tempData.guid = myPublishedContentWindowData.guid;
                tempData.lockTransform = false;

                var tempWebServiceHelper = new VrMeetingWebServiceHelper();
                tempWebServiceHelper.UpdateContentWindowLockTransformRequest(tempData, inCb, inErrCb, false);
            }

            Debug.Log("[PDSContentWindowBaseController][UnlockTransform][Leave]");
        }

        /// <summary>
        /// Handles a rename received over multiplayer. It applies only when the sender is this
        /// window's owner, and updates both the record and the status bar label.
        /// </summary>
        private void OnVRMeetingMultiplayerUpdateUserNameEvent(VRMeetingMultiplayerUpdateUserNameEvent inEvent)
        {
            Debug.Log("[PDSUiStackObj][OnVRMeetingMultiplayerUpdateUserNameEvent][Enter]");
            if(null != MyPublishedContentWindowData
                && !string.IsNullOrEmpty(MyPublishedContentWindowData.ownerId)
                && inEvent.senderPlayerId == MyPublishedContentWindowData.ownerId)
            {
                MyPublishedContentWindowData.ownerName = inEvent.userName;
                statusBar.StatusBarView.SetOwnerName(MyPublishedContentWindowData.ownerName);
            }
            Debug.Log("[PDSUiStackObj][OnVRMeetingMultiplayerUpdateUserNameEvent][Leave]");
        }

        /// <summary>
        /// Handles a rename of the local user. Only windows whose owner id equals the local user's
        /// id take the new name, in the record and on the status bar.
        /// </summary>
        private void OnUpdateUserNameEvent(UpdateUserNameEvent inEvent)
        {
            Debug.Log("[PDSUiStackObj][OnUpdateUserNameEvent][Enter]");
            if (null != MyPublishedContentWindowData
                && !string.IsNullOrEmpty(MyPublishedContentWindowData.ownerId)
                && VRMeetingDataManager.instance.UsersData.Me.Profile.Id == MyPublishedContentWindowData.ownerId)
            {
                Debug.Log("[PDSUiStackObj][OnUpdateUserNameEvent] Window owner is self, need to update the window owner name");
                MyPublishedContentWindowData.ownerName = inEvent.userName;
                statusBar.StatusBarView.SetOwnerName(MyPublishedContentWindowData.ownerName);
            }
            Debug.Log("[PDSUiStackObj][OnUpdateUserNameEvent][Leave]");
        }
    }
}
