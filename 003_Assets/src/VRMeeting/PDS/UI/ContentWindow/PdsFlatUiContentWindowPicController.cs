/*
 * Shows a picture in a flat content window and lets permitted users move, rotate, scale, lock or
 * remove it while keeping other participants and the web service in sync. SetPicDataPackage fills
 * the displayer from a cached texture, a blob request or an S3-key download. Start decides
 * manipulation rights: an owner or co-owner match grants them at once, otherwise
 * CheckUserOrgMeetingOwner asks asynchronously whether the user owns the building or space. Every
 * permission path ends in CheckThenGenerateTransformManupulater, which either builds the transform
 * manipulator and wires its nine callbacks or removes it and hides the option buttons. Drag
 * callbacks copy the window's world pose into myPublishedContentWindowData before each broadcast
 * or save, throttle mid-drag updates, and snap the window to a detected AR plane when the drag
 * ends.
 */
using System;
using CommonComponent.HandTracking;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using TMPro;
using VRMeeting.PDS;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.UI;
using VRMeeting.Data;
using VRMeeting.Multiplayer;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Events;
using VRMeeting.AR.ScenePerception;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PdsFlatUiContentWindowPicController : PdsFlatUiContentWindowBaseController
    {
        #region private const var
        /// <summary>
        /// Minimum seconds between pose broadcasts while a drag, rotate or scale is in progress.
        /// The update handlers add Time.deltaTime to updateDraggingTimer and send only once the
        /// total is strictly greater than this value. At a steady 60 fps (about 0.0167 s per frame)
        /// that is roughly every 15 or 16 frames, so about four messages per second instead of
        /// sixty.
        /// </summary>
        private readonly float draggingSendOutInfoPeriod = 0.25f;
        #endregion

        #region public

        /// <summary>
        /// Loads and shows the picture. SetPicDataPackage either hands it an existing texture or
        /// asks it to fetch the file, and it reads CurrentTexture back after a download completes.
        /// </summary>
        [SerializeField] PDSFileDisplayerForPic displayer;
        /// <summary>
        /// Root of the lock, unlock, remove and unflat buttons. GenerateTransformManipulater
        /// reparents it under the manipulator so the buttons follow the gizmo.
        /// CheckThenGenerateTransformManupulater deactivates it when the user has no manipulation
        /// rights.
        /// </summary>
        [SerializeField] Transform optionBtnsTransform;
        /// <summary>
        /// Hint label for the switch-panel button. Its text is refilled by SetupL10nHintTexts on
        /// enable and on each language change, and it is skipped there when it is not assigned.
        /// </summary>
        [SerializeField] TextMeshProUGUI switchToCurvedUiBtnHint;
        [SerializeField] TextMeshProUGUI lockBtnHint;
        [SerializeField] TextMeshProUGUI unlockBtnHint;
        [SerializeField] TextMeshProUGUI removeBtnHint;

        [Header("Thumbnail setup")]
        public GameObject thumbnailPrimaryObject;
        public GameObject[] thumbnailAccessoryObjects;
        public Transform thumbnailCamPivot;

        /// <summary>
        /// Stores the package and picks one of three sources. An existing texture2d is copied
        /// straight to the displayer. Otherwise the file is requested as a blob when its S3 key is
        /// null or empty, or downloaded by that key when it is set. Both download callbacks pass
        /// the raw data to the displayer and then write the displayer's CurrentTexture back into
        /// the package, so a later call with the same package takes the first branch and does not
        /// download again. In the download branches, fileData must be non-null because it is
        /// dereferenced.
        /// </summary>
        public void SetPicDataPackage(PDSPicDataPackage inData)
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][SetPicDataPackage][Enter]");
            picDataPackage = inData;
            // A texture kept from an earlier load short-circuits any network or blob access.
            if (null != picDataPackage.texture2d)
            {
                Debug.Log("[PdsFlatUiContentWindowPicController][SetPicDataPackage] Has texture, just use it");
                displayer.CopyTextureAndShowOnDisplayImg(picDataPackage.texture2d);
            }
            else
            {
                Debug.Log("[PdsFlatUiContentWindowPicController][SetPicDataPackage] No texture, download it again");
                // Only a null or empty S3 key routes to the blob request; any other key value goes
                // through RequestPicByS3Key.
                if (string.IsNullOrEmpty(picDataPackage.fileData.s3Key))
                {
                    Debug.Log("[PdsFlatUiContentWindowPicController][SetPicDataPackage] No S3 key, should use blob");
                    displayer.RequestOpenPicFile(picDataPackage.fileData.name
                                                                      , picDataPackage.fileData.underFolder
                                                                      , picDataPackage.fileData.blobData
                                                                      , (inRawData, inPath) =>
                                                                      {
                                                                          Debug.Log("[PdsFlatUiContentWindowPicController][SetPicDataPackage] RequestOpenPicFile complete");
                                                                          // OnDownloadPicComplete runs first so that
                                                                          // CurrentTexture holds the new picture on the next
                                                                          // line.
                                                                          displayer.OnDownloadPicComplete(inRawData, inPath);
                                                                          // Caching the texture back into the package is what
                                                                          // lets a later SetPicDataPackage with the same
                                                                          // package skip the download.
                                                                          picDataPackage.texture2d = displayer.CurrentTexture;
                                                                      }
                                                                      , false);
                }
                else
                {
                    Debug.Log("[PdsFlatUiContentWindowPicController][SetPicDataPackage] Use S3 key");
                    displayer.RequestPicByS3Key(picDataPackage.fileData.name
                                                                      , picDataPackage.fileData.s3Key
                                                                      , (inRawData, inPath) =>
                                                                      {
                                                                          Debug.Log("[PdsFlatUiContentWindowPicController][SetPicDataPackage] RequestPicByS3Key complete");
                                                                          displayer.OnDownloadPicComplete(inRawData, inPath);
                                                                          // Same caching step as the blob branch, applied
                                                                          // after an S3-key download.
                                                                          picDataPackage.texture2d = displayer.CurrentTexture;
                                                                      });
                }
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][SetPicDataPackage][Leave]");
        }

        #endregion

        #region private var
        /// <summary>
        /// Set by SetPicDataPackage and read by GetFileName. It stays null until the first
        /// SetPicDataPackage call, and GetFileName returns an empty string in that state.
        /// </summary>
        private PDSPicDataPackage picDataPackage;
        /// <summary>
        /// Shared by the move, rotate and scale update handlers. It is set to zero after each
        /// throttled send and at the end of every drag, so each drag starts its throttle fresh.
        /// </summary>
        private float updateDraggingTimer = 0.0f;
        /// <summary>
        /// The Unix epoch in UTC. GetTimeStampInMiliSec measures from this instant.
        /// </summary>
        private readonly System.DateTime timeOf1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        /// <summary>
        /// Set only in Start, when the local profile id equals the window's ownerId or appears in
        /// its co-owner list.
        /// </summary>
        private bool isOwnerOrCoOwner = false;
        /// <summary>
        /// Set only from the building or space lookups in CheckUserOrgMeetingOwner. It stays false
        /// when a lookup fails or returns no info.
        /// </summary>
        private bool isBuildingOrSpaceOwner = false;
        /// <summary>
        /// Docking preview created the first time ShowIntersectArPlaneDockingHint runs with a
        /// detector present. It is created unparented, so OnDestroy must destroy it explicitly.
        /// </summary>
        private GameObject arPlaneDockingHint = null;
        #endregion

        #region private func

        /// <summary>
        /// Runs the permission check. If the window data is present and the local user is its owner
        /// or a co-owner, the manipulator is built right away. Otherwise, including when the window
        /// data is null, the organisation-level ownership check runs instead. Either way,
        /// CheckThenGenerateTransformManupulater is reached once.
        /// </summary>
        void Start()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][Start][Enter]");

            // check if user is owner or co-owner
            if (null != myPublishedContentWindowData)
            {
                // Both comparisons use the same local profile id from the data manager's current
                // user.
                if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                    || myPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
                {
                    Debug.Log("[PdsFlatUiContentWindowPicController][Start] user is owner or co-owner");
                    isOwnerOrCoOwner = true;
                    CheckThenGenerateTransformManupulater();
                }
            }

            // Reached when the owner test failed or was skipped because the window data is null.
            if (false == isOwnerOrCoOwner)
            {
                Debug.Log("[PdsFlatUiContentWindowPicController][Start] user is NOT owner or co-owner, check if space or building(container) owner");
                CheckUserOrgMeetingOwner();
            }

            Debug.Log("[PdsFlatUiContentWindowPicController][Start][Leave]");
        }

        /// <summary>
        /// Looks up the current file room token's meeting type and asks whether the user owns what
        /// it belongs to. A container token is checked with GetBuildingInfo on that token, and a
        /// persistent token with GetSpaceInfo. A dynamic token is checked with GetBuildingInfo on
        /// the meeting's belongToContainer. Each branch, including missing data, an unknown type
        /// and request failures, finishes with one call to CheckThenGenerateTransformManupulater.
        /// In the request branches that call happens in a callback, possibly after Start has
        /// returned.
        /// </summary>
        private void CheckUserOrgMeetingOwner()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner][Enter]");

            var tempOrgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);

            if (null != tempOrgMeetingData)
            {
                if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                {
                    Debug.Log("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] It's container, check if building owner");
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token, (inBuildingInfo) =>
                    {
                        Debug.Log("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] GetBuildingInfo complete");
                        // A null response or a null building_info leaves isBuildingOrSpaceOwner
                        // false, so the following call removes any manipulator.
                        if (null != inBuildingInfo && null != inBuildingInfo.building_info)
                        {
                            isBuildingOrSpaceOwner = inBuildingInfo.building_info.is_owner;
                        }
                        CheckThenGenerateTransformManupulater();
                    }, (inErr) =>
                    {
                        // On a failed request the flag is left unchanged, which here means false.
                        // The generate call still runs so the option buttons get hidden.
                        Debug.LogError("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] GetBuildingInfo failed, err : " + inErr.Msg);
                        CheckThenGenerateTransformManupulater();
                    }, true);
                }
                else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                {
                    Debug.Log("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] It's persistent space, check if space owner");
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token, (inSpaceInfo) =>
                    {
                        Debug.Log("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] GetSpaceInfo complete");
                        // The same null handling as the building case, using the space object's
                        // is_owner flag.
                        if (null != inSpaceInfo && null != inSpaceInfo.space)
                        {
                            isBuildingOrSpaceOwner = inSpaceInfo.space.is_owner;
                        }
                        CheckThenGenerateTransformManupulater();
                    }, (inErr) =>
                    {
                        Debug.LogError("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] GetSpaceInfo failed, err : " + inErr.Msg);
                        CheckThenGenerateTransformManupulater();
                    }, true);
                }
                else if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                {
                    Debug.Log("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] It's dynamic space, check if parent building owner");
                    // For a dynamic space, ownership is judged on the parent building, so
                    // belongToContainer is read from the meeting data.
                    var tempDynamicMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token);
                    if (null != tempDynamicMeetingData)
                    {
                        ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingInfo(tempDynamicMeetingData.belongToContainer, (inBuildingInfo) =>
                        {
                            Debug.Log("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] GetBuildingInfo complete");
                            if (null != inBuildingInfo && null != inBuildingInfo.building_info)
                            {
                                isBuildingOrSpaceOwner = inBuildingInfo.building_info.is_owner;
                            }
                            CheckThenGenerateTransformManupulater();
                        }, (inErr) =>
                        {
                            Debug.LogError("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] GetBuildingInfo failed, err : " + inErr.Msg);
                            CheckThenGenerateTransformManupulater();
                        }, true);
                    }
                    else
                    {
                        Debug.LogError("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] tempDynamicMeetingData is null");
                        CheckThenGenerateTransformManupulater();
                    }
                }
                else
                {
                    // For an unrecognised meeting type no lookup is made and the flag stays false.
                    Debug.LogError("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] This meeting room is not container, dynamic, nor persistent space");
                    CheckThenGenerateTransformManupulater();
                }
            }
            else
            {
                // Without org meeting data, the user is treated as having no building or space
                // ownership.
                Debug.LogError("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner] tempOrgMeetingData is null");
                CheckThenGenerateTransformManupulater();
            }

            Debug.Log("[PdsFlatUiContentWindowPicController][CheckUserOrgMeetingOwner][Leave]");
        }

        /// <summary>
        /// Single decision point for manipulation rights. If either ownership flag is true, it
        /// builds the manipulator, registers the view's hover enter and exit handlers on it, and
        /// hands it to the view. A locked window then hides its lock, unflat and remove buttons and
        /// the gizmo visual. Without rights, any existing manipulator is destroyed and the option
        /// buttons are deactivated. The grant path reads myPublishedContentWindowData.isLocked, so
        /// that data must be set there.
        /// </summary>
        private void CheckThenGenerateTransformManupulater()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][CheckThenGenerateTransformManupulater][Enter]"
                        + " isOwnerOrCoOwner : " + isOwnerOrCoOwner.ToString()
                        + ", isBuildingOrSpaceOwner : " + isBuildingOrSpaceOwner.ToString()
                        );
            if ((true == isOwnerOrCoOwner) || (true == isBuildingOrSpaceOwner))
            {
                GenerateTransformManipulater();
                // The first-hand-enter and last-hand-exit registrations let the view show and hide
                // its buttons as hands approach the gizmo.
                this.transformManipulater.RegOnFirstHandHoverEnter(view.OnFirstHandHoverEnterForTransformManipulator);
                this.transformManipulater.RegOnLastHandHoverExit(view.OnLastHandHoverExitForTransformManipulator);
                view.SetTransformManipulator(this.transformManipulater);
                Debug.Log("[PdsFlatUiContentWindowPicController][CheckThenGenerateTransformManupulater] myPublishedContentWindowData.isLocked : " + myPublishedContentWindowData.isLocked.ToString());
                // A window already locked when rights are granted starts in the locked look, with
                // the hover collider left enabled.
                if (true == myPublishedContentWindowData.isLocked)
                {
                    view.ShowLockBtn(false);
                    view.ShowUnFlatBtn(false);
                    view.ShowRemoveBtn(false);
                    view.SetEnableHoverCollider(true);
                    if (null != this.transformManipulater)
                    {
                        transformManipulater.ShowVisual(false);
                    }
                }
            }
            else
            {
                // Destroying here clears any earlier gizmo as well, so a user without rights has
                // none.
                DestroyTransformManipulater();
                this.optionBtnsTransform.gameObject.SetActive(false);
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][CheckThenGenerateTransformManupulater][Leave]");
        }

        /// <summary>
        /// Subscribes to settings changes and refreshes the hint texts immediately. This way a
        /// language change made while the window was disabled still shows correctly on re-enable.
        /// </summary>
        void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            SetupL10nHintTexts();
        }

        /// <summary>
        /// Unsubscribing mirrors OnEnable, so a disabled window ignores language changes until it
        /// is enabled again.
        /// </summary>
        void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /// <summary>
        /// The manipulator and the docking hint live at the scene root rather than under this
        /// object, so destroying the window would not remove them. Both are destroyed explicitly
        /// here. Because the option buttons were reparented under the manipulator, they are
        /// destroyed along with it.
        /// </summary>
        void OnDestroy()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][OnDestroy][Enter]");
            DestroyTransformManipulater();
            if (null != arPlaneDockingHint)
            {
                GameObject.Destroy(arPlaneDockingHint);
                arPlaneDockingHint = null;
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][OnDestroy][Leave]");
        }

        /// <summary>
        /// Instantiates the manipulator prefab at this window's world position and rotation with
        /// unit scale, unparented. It targets this transform and registers start, update and end
        /// callbacks for move, rotate and scale. It then moves the option buttons under the
        /// manipulator's button root with an identity local pose so they ride with the gizmo.
        /// Either failure check returns early and leaves the option buttons where they were.
        /// </summary>
        void GenerateTransformManipulater()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][GenerateTransformManipulater][Enter]");
            GameObject tempObj = GameObject.Instantiate<GameObject>(VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsTransformManipulater);
            if (null == tempObj)
            {
                Debug.LogError("[PdsFlatUiContentWindowPicController][GenerateTransformManipulater] Instantiate pdsTransformManipulater failed, please check prefab settings");
                return;
            }
            // Keeping the gizmo at the scene root means it is not scaled or moved through this
            // window's hierarchy. It is positioned from this transform instead.
            tempObj.transform.SetParent(null);
            tempObj.transform.position = this.transform.position;
            tempObj.transform.rotation = this.transform.rotation;
            tempObj.transform.localScale = Vector3.one;

            transformManipulater = tempObj.GetComponent<PDSTransformManipulater>();
            if (null == transformManipulater)
            {
                Debug.LogError("[PdsFlatUiContentWindowPicController][GenerateTransformManipulater] transformManipulater is null, please check prefab has the script or not");
                return;
            }
            // From here on the manipulator drives this window's transform, and the callbacks below
            // react to its drag phases.
            transformManipulater.SetTargetTransform(this.transform);
            transformManipulater.SetStartMoveCallback(OnStartMove);
            transformManipulater.SetStartRotateCallback(OnStartRotate);
            transformManipulater.SetStartScaleCallback(OnStartScale);
            transformManipulater.SetUpdateMovingCallback(OnUpdateMoving);
            transformManipulater.SetUpdateRotatingCallback(OnUpdateRotating);
            transformManipulater.SetUpdateScalingCallback(OnUpdateScaling);
            transformManipulater.SetEndMoveCallback(OnEndMove);
            transformManipulater.SetEndRotateCallback(OnEndRotate);
            transformManipulater.SetEndScaleCallback(OnEndScale);

            // After this, the option buttons belong to the manipulator's hierarchy, not the
            // window's.
            optionBtnsTransform.SetParent(transformManipulater.GetOptoinBtnRootTransform());
            optionBtnsTransform.localPosition = Vector3.zero;
            optionBtnsTransform.localRotation = Quaternion.identity;
            optionBtnsTransform.localScale = Vector3.one;
            Debug.Log("[PdsFlatUiContentWindowPicController][GenerateTransformManipulater][Leave]");
        }

        /// <summary>
        /// Unregisters all nine callbacks before destroying the manipulator's object. Unity defers
        /// Destroy to the end of the frame, and clearing the callbacks first keeps the gizmo from
        /// calling back into this controller during that time. Does nothing when no manipulator
        /// exists.
        /// </summary>
        void DestroyTransformManipulater()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][DestroyTransformManipulater][Enter]");
            if (null != transformManipulater)
            {
                transformManipulater.ClearStartMoveCallback();
                transformManipulater.ClearStartRotateCallback();
                transformManipulater.ClearStartScaleCallback();
                transformManipulater.ClearUpdateMovingCallback();
                transformManipulater.ClearUpdateRotatingCallback();
                transformManipulater.ClearUpdateScalingCallback();
                transformManipulater.ClearEndMoveCallback();
                transformManipulater.ClearEndRotateCallback();
                transformManipulater.ClearEndScaleCallback();
                GameObject.Destroy(transformManipulater.gameObject);
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][DestroyTransformManipulater][Leave]");
        }

        /// <summary>
        /// Start of a move. Tells sticky objects that the parent window is being dragged by this
        /// hand, marks isDragging, records and broadcasts the start pose through OnStartDrag, and
        /// hides the lock, remove and unflat buttons while the gizmo is held. inHand must hold a
        /// Hand value, because it is cast directly.
        /// </summary>
        void OnStartMove(object inHand)
        {
            EventBus.TriggerEvent(new PDSStartDraggingInformStickyObjEvent(this.parentWindow.gameObject, (Hand)inHand));
            isDragging = true;
            OnStartDrag(inHand);
            view.ShowLockBtn(false);
            view.ShowRemoveBtn(false);
            view.ShowUnFlatBtn(false);
        }

        /// <summary>
        /// Rotation start runs the same sequence as OnStartMove, so all three gestures look
        /// identical to listeners.
        /// </summary>
        void OnStartRotate(object inHand)
        {
            EventBus.TriggerEvent(new PDSStartDraggingInformStickyObjEvent(this.parentWindow.gameObject, (Hand)inHand));
            isDragging = true;
            OnStartDrag(inHand);
            view.ShowLockBtn(false);
            view.ShowRemoveBtn(false);
            view.ShowUnFlatBtn(false);
        }

        /// <summary>
        /// Scale start runs the same sequence as OnStartMove.
        /// </summary>
        void OnStartScale(object inHand)
        {
            EventBus.TriggerEvent(new PDSStartDraggingInformStickyObjEvent(this.parentWindow.gameObject, (Hand)inHand));
            isDragging = true;
            OnStartDrag(inHand);
            view.ShowLockBtn(false);
            view.ShowRemoveBtn(false);
            view.ShowUnFlatBtn(false);
        }

        /// <summary>
        /// Called per frame while moving. Pose messages are throttled by updateDraggingTimer, but
        /// the docking hint is refreshed every call. For example, with deltaTime 0.1, the third
        /// call brings the timer to 0.3, which exceeds 0.25, so a message is sent and the timer
        /// drops to 0; the 0.05 overshoot is discarded.
        /// </summary>
        void OnUpdateMoving(object inHand)
        {
            updateDraggingTimer += Time.deltaTime;
            if (updateDraggingTimer > draggingSendOutInfoPeriod)
            {
                OnUpdateDragging(inHand);
                updateDraggingTimer = 0.0f;
            }
            ShowIntersectArPlaneDockingHint(inHand);
        }

        /// <summary>
        /// Rotation updates share the same timer and throttle as moving.
        /// </summary>
        void OnUpdateRotating(object inHand)
        {
            updateDraggingTimer += Time.deltaTime;
            if (updateDraggingTimer > draggingSendOutInfoPeriod)
            {
                OnUpdateDragging(inHand);
                updateDraggingTimer = 0.0f;
            }
            ShowIntersectArPlaneDockingHint(inHand);
        }

        /// <summary>
        /// Scaling updates share the same timer and throttle as moving.
        /// </summary>
        void OnUpdateScaling(object inHand)
        {
            updateDraggingTimer += Time.deltaTime;
            if (updateDraggingTimer > draggingSendOutInfoPeriod)
            {
                OnUpdateDragging(inHand);
                updateDraggingTimer = 0.0f;
            }
            ShowIntersectArPlaneDockingHint(inHand);
        }

        /// <summary>
        /// End of a move. Tells sticky objects that dragging stopped, clears isDragging, resets the
        /// throttle timer, then snaps, saves and broadcasts in OnEndDrag before showing the lock,
        /// remove and unflat buttons again.
        /// </summary>
        void OnEndMove(object inHand)
        {
            EventBus.TriggerEvent(new PDSStopDraggingInformStickyObjEvent(this.parentWindow.gameObject, (Hand)inHand));
            isDragging = false;
            updateDraggingTimer = 0.0f;
            OnEndDrag(inHand);
            view.ShowLockBtn(true);
            view.ShowRemoveBtn(true);
            view.ShowUnFlatBtn(true);
        }

        /// <summary>
        /// Rotation end runs the same sequence as OnEndMove.
        /// </summary>
        void OnEndRotate(object inHand)
        {
            EventBus.TriggerEvent(new PDSStopDraggingInformStickyObjEvent(this.parentWindow.gameObject, (Hand)inHand));
            isDragging = false;
            updateDraggingTimer = 0.0f;
            OnEndDrag(inHand);
            view.ShowLockBtn(true);
            view.ShowRemoveBtn(true);
            view.ShowUnFlatBtn(true);
        }

        /// <summary>
        /// Scale end runs the same sequence as OnEndMove.
        /// </summary>
        void OnEndScale(object inHand)
        {
            EventBus.TriggerEvent(new PDSStopDraggingInformStickyObjEvent(this.parentWindow.gameObject, (Hand)inHand));
            isDragging = false;
            updateDraggingTimer = 0.0f;
            OnEndDrag(inHand);
            view.ShowLockBtn(true);
            view.ShowRemoveBtn(true);
            view.ShowUnFlatBtn(true);
        }

        /// <summary>
        /// Acts only when the window data exists and has a non-empty guid, because the guid
        /// identifies the window in multiplayer messages. The pose is recorded before sending so
        /// the stored data matches the moment the drag began. The start message carries a
        /// millisecond UTC timestamp and the dragging hand, and UiStartDragEvent is then raised
        /// locally.
        /// </summary>
        void OnStartDrag(object inHand)
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][OnStartDrag][Enter]");
            if (null != myPublishedContentWindowData)
            {
                if (false == string.IsNullOrEmpty(myPublishedContentWindowData.guid))
                {
                    Hand tempDraggingHand = (Hand)inHand;
                    // record to myPublishedContentWindowData
                    RecordTransformAndUpdateToPublishedContentWindowData();
                    // create a message and send it
                    VRMeetingMultiplayerManager.instance.SendStartDragContentWindowMessage(myPublishedContentWindowData.guid, GetTimeStampInMiliSec(), tempDraggingHand);
                    EventBus.TriggerEvent(new UiStartDragEvent(this.gameObject, tempDraggingHand));
                }
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][OnStartDrag][Leave]");
        }

        /// <summary>
        /// Under the same guid guard, copies the live world pose into the window data and sends all
        /// nine position, rotation and scale components. This runs only when the throttle in the
        /// update handlers fires.
        /// </summary>
        void OnUpdateDragging(object inHand)
        {
            if (null != myPublishedContentWindowData)
            {
                if (false == string.IsNullOrEmpty(myPublishedContentWindowData.guid))
                {
                    // record to myPublishedContentWindowData
                    RecordTransformAndUpdateToPublishedContentWindowData();
                    // create a message and send it
                    VRMeetingMultiplayerManager.instance.SendDraggingAndScalingContentWindowMessage(myPublishedContentWindowData.guid
                                                                                                                                                            , myPublishedContentWindowData.posX
                                                                                                                                                            , myPublishedContentWindowData.posY
                                                                                                                                                            , myPublishedContentWindowData.posZ
                                                                                                                                                            , myPublishedContentWindowData.rotEulerX
                                                                                                                                                            , myPublishedContentWindowData.rotEulerY
                                                                                                                                                            , myPublishedContentWindowData.rotEulerZ
                                                                                                                                                            , myPublishedContentWindowData.scaleX
                                                                                                                                                            , myPublishedContentWindowData.scaleY
                                                                                                                                                            , myPublishedContentWindowData.scaleZ);
                }
            }
        }

        /// <summary>
        /// Hides the docking preview first. With a valid guid, it raises UiStopDragEvent and, if an
        /// AR intersect detector is present, snaps the window to the plane found from the pointer
        /// position. It then records the final pose and sends it to the web service. Only after a
        /// successful update does it broadcast the pose and the end-drag message; on failure it
        /// only logs, and the local pose stays where it was moved.
        /// </summary>
        void OnEndDrag(object inHand)
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag][Enter]");
            HideIntersectArPlaneDockingHint();
            if (null != myPublishedContentWindowData)
            {
                if (false == string.IsNullOrEmpty(myPublishedContentWindowData.guid))
                {
                    Hand tempDraggingHand = (Hand)inHand;
                    EventBus.TriggerEvent(new UiStopDragEvent(this.gameObject, tempDraggingHand));
                    if (null != arObjIntersectDetector)
                    {
                        Vector3 tempUserPos = Vector3.zero;
                        // With hand tracking, the pointer position is the hand ray object of the
                        // dragging hand; otherwise it is the controller object. Any hand value
                        // other than RIGHT is treated as left.
                        if (true == HandTrackingSystem.instance.IsDetectedHandTracking)
                        {
                            if (Hand.RIGHT == tempDraggingHand)
                            {
                                tempUserPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                            }
                            else
                            {
                                tempUserPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                            }
                        }
                        else
                        {
                            if (Hand.RIGHT == tempDraggingHand)
                            {
                                tempUserPos = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                            }
                            else
                            {
                                tempUserPos = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                            }
                        }
                        Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] tempUserPos : " + tempUserPos);
                        Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] Original UI pos : " + this.transform.position.ToString()
                                    + " rot : " + this.transform.rotation.eulerAngles.ToString()
                                    );
                        // Align UI to AR plane
                        Vector3 tempArPlanePos = Vector3.zero;
                        Vector3 tempArPlaneNormal = Vector3.zero;
                        PlaneLabel tempHitPlaneLabel = PlaneLabel.Unknown;
                        // Returns true when a plane is found, giving a position on it, its normal
                        // and its label. On false, the window keeps the pose the user left it in.
                        if (arObjIntersectDetector.CalcUiTransformAlignWithArScenePlaneObjects(tempUserPos, this.transform
                                                                                                                                        , out tempArPlanePos, out tempArPlaneNormal, out tempHitPlaneLabel))
                        {
                            Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] Align UI to AR plane, normal : " + tempArPlaneNormal.ToString() + ", closet pos : " + tempArPlanePos.ToString());

                            // Desk and floor labels keep the window lying flat. The position moves
                            // to the plane point, and pitch is set to 90 unless it already reads
                            // 90 or -90, with yaw and roll kept. For example, a window at euler
                            // (10, 45, 0) becomes (90, 45, 0).
                            if (PlaneLabel.Desk == tempHitPlaneLabel || PlaneLabel.Floor == tempHitPlaneLabel)
                            {
                                this.transform.position = tempArPlanePos;
                                // rotation x is 90/ 0/ -90 (ignore y because that is up/ down direction, z is roll rotation for something like board)
                                if (90.0f != this.transform.rotation.eulerAngles.x)
                                {
                                    if (-90.0f != this.transform.rotation.eulerAngles.x)
                                    {
                                        this.transform.eulerAngles = new Vector3(90.0f, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
                                    }
                                }
                            }
                            else
                            {
                                // Other planes get the window standing against them. LookRotation
                                // with the negated normal points the window's forward into the
                                // plane; for example, a normal of (1, 0, 0) gives forward (-1, 0,
                                // 0), a yaw of 270.
                                this.transform.position = tempArPlanePos;
                                this.transform.rotation = Quaternion.LookRotation(-1 * tempArPlaneNormal, Vector3.up);
                            }

                            // The manipulator is not a child of this window, so it has to be moved
                            // to the snapped pose by hand, or the gizmo would stay at the pre-snap
                            // spot.
                            if (null != this.transformManipulater)
                            {
                                this.transformManipulater.transform.position = this.transform.position;
                                this.transformManipulater.transform.rotation = this.transform.rotation;
                            }
                            Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] Aligned with AR plane, UI pos : " + this.transform.position.ToString()
                                            + " rot : " + this.transform.rotation.eulerAngles.ToString()
                                            );
                        }
                    }
                    // record to myPublishedContentWindowData
                    RecordTransformAndUpdateToPublishedContentWindowData();
                    // update to web service
                    Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] Try to update window guid : " + myPublishedContentWindowData.guid);
                    Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] Window pos : " + myPublishedContentWindowData.posX.ToString()
                                    + ", " + myPublishedContentWindowData.posY.ToString() + ", " + myPublishedContentWindowData.posZ.ToString());
                    Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] Window rot : " + myPublishedContentWindowData.rotEulerX.ToString()
                                    + ", " + myPublishedContentWindowData.rotEulerY.ToString() + ", " + myPublishedContentWindowData.rotEulerZ.ToString());
                    Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] Window scl : " + myPublishedContentWindowData.scaleX.ToString()
                                    + ", " + myPublishedContentWindowData.scaleY.ToString() + ", " + myPublishedContentWindowData.scaleZ.ToString());
                    // A new helper is created for each save; the final false argument is passed
                    // through as-is.
                    VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
                    tempHelper.UpdateContentWindowDataRequest(myPublishedContentWindowData
                                                                                            , (inStr) =>
                                                                                            {
                                                                                                Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag] UpdateContentWindowDataRequest complete");
                                                                                            // The callback reads myPublishedContentWindowData
                                                                                            // when it runs, so it sends whatever pose is stored
                                                                                            // at that time. It sends the full pose first, then
                                                                                            // the end-drag message with the same pose, a fresh
                                                                                            // timestamp and the hand captured before the
                                                                                            // request.
                                                                                            VRMeetingMultiplayerManager.instance.SendDraggingAndScalingContentWindowMessage(myPublishedContentWindowData.guid
                                                                                                                                                                                                                                        , myPublishedContentWindowData.posX
                                                                                                                                                                                                                                        , myPublishedContentWindowData.posY
                                                                                                                                                                                                                                        , myPublishedContentWindowData.posZ
                                                                                                                                                                                                                                        , myPublishedContentWindowData.rotEulerX
                                                                                                                                                                                                                                        , myPublishedContentWindowData.rotEulerY
                                                                                                                                                                                                                                        , myPublishedContentWindowData.rotEulerZ
                                                                                                                                                                                                                                        , myPublishedContentWindowData.scaleX
                                                                                                                                                                                                                                        , myPublishedContentWindowData.scaleY
                                                                                                                                                                                                                                        , myPublishedContentWindowData.scaleZ);
                                                                                                VRMeetingMultiplayerManager.instance.SendEndDragContentWindowScaleMessage(myPublishedContentWindowData.guid
                                                                                                                                                                                                                                , GetTimeStampInMiliSec()
                                                                                                                                                                                                                                , tempDraggingHand
                                                                                                                                                                                                                                , myPublishedContentWindowData.posX
                                                                                                                                                                                                                                , myPublishedContentWindowData.posY
                                                                                                                                                                                                                                , myPublishedContentWindowData.posZ
                                                                                                                                                                                                                                , myPublishedContentWindowData.rotEulerX
                                                                                                                                                                                                                                , myPublishedContentWindowData.rotEulerY
                                                                                                                                                                                                                                , myPublishedContentWindowData.rotEulerZ
                                                                                                                                                                                                                                , myPublishedContentWindowData.scaleX
                                                                                                                                                                                                                                , myPublishedContentWindowData.scaleY
                                                                                                                                                                                                                                , myPublishedContentWindowData.scaleZ);
                                                                                            }
                                                                                            , (inErr) =>
                                                                                            {
                                                                                                // On failure nothing is broadcast and the local pose
                                                                                                // is not rolled back.
                                                                                                Debug.LogError("[PdsFlatUiContentWindowPicController][OnEndDrag] Error : " + inErr);
                                                                                            }
                                                                                            , false);
                }
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][OnEndDrag][Leave]");
        }

        /// <summary>
        /// Removal goes through the parent window's status bar close action. This controller sends
        /// no remove message itself; without a parent window or status bar it only logs an error.
        /// </summary>
        public void OnDeleteBtnClick()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][OnDeleteBtnClick][Enter]");
            if (null != parentWindow && null != parentWindow.StatusBar)
            {
                // send remove message
                parentWindow.StatusBar.OnCloseBtnClick();
            }
            else
            {
                Debug.LogError("[PdsFlatUiContentWindowPicController][OnDeleteBtnClick] parentWindow or statusBar is null");
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][OnDeleteBtnClick][Leave]");
        }

        /// <summary>
        /// Hides the lock, unflat and remove buttons before the request, then asks the parent
        /// window to set the locked state. On success it shows the unlock button, keeps the hover
        /// collider on, shows the manipulator outline lines instead of its visual, and broadcasts
        /// the lock with the window guid. On failure it brings back the three hidden buttons. The
        /// success path dereferences transformManipulater and the window data without checks.
        /// </summary>
        public void OnLockBtnClick()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][OnLockBtnClick][Enter]");
            view.ShowLockBtn(false);
            view.ShowUnFlatBtn(false);
            view.ShowRemoveBtn(false);
            this.parentWindow.SetDecoLocked(true, () =>
            {
                Debug.Log("[PdsFlatUiContentWindowPicController][OnLockBtnClick] Set lock complete");
                view.ShowUnlockBtn(true);
                view.SetEnableHoverCollider(true);
                transformManipulater.ShowLines(true);
                transformManipulater.ShowVisual(false);
                VRMeetingMultiplayerManager.instance.SendSetDecoLockContentWindowMessage(myPublishedContentWindowData.guid, true);
            }, (inErr) =>
            {
                Debug.LogError("[PdsFlatUiContentWindowPicController][OnLockBtnClick] Set lock failed, err : " + inErr);
                // fail, show all btn
                view.ShowLockBtn(true);
                view.ShowUnFlatBtn(true);
                view.ShowRemoveBtn(true);
            });
            Debug.Log("[PdsFlatUiContentWindowPicController][OnLockBtnClick][Leave]");
        }

        /// <summary>
        /// Mirror of OnLockBtnClick. It hides the unlock button, and once unlocking succeeds it
        /// restores the lock, unflat and remove buttons, swaps the lines back for the gizmo visual,
        /// and broadcasts the unlocked state. On failure only the unlock button comes back.
        /// </summary>
        public void OnUnlockBtnClick()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][OnUnlockBtnClick][Enter]");
            view.ShowUnlockBtn(false);
            this.parentWindow.SetDecoLocked(false, () =>
            {
                Debug.Log("[PdsFlatUiContentWindowPicController][OnUnlockBtnClick] Set unlock complete");
                view.ShowLockBtn(true);
                view.ShowUnFlatBtn(true);
                view.ShowRemoveBtn(true);
                view.SetEnableHoverCollider(true);
                transformManipulater.ShowLines(false);
                transformManipulater.ShowVisual(true);
                VRMeetingMultiplayerManager.instance.SendSetDecoLockContentWindowMessage(myPublishedContentWindowData.guid, false);
            }, (inErr) =>
            {
                Debug.LogError("[PdsFlatUiContentWindowPicController][OnUnlockBtnClick] Set unlock failed");
                view.ShowUnlockBtn(true);
            });
            Debug.Log("[PdsFlatUiContentWindowPicController][OnUnlockBtnClick][Leave]");
        }

        /// <summary>
        /// Forwards to the status bar's unflat action, and logs when the parent window or its
        /// status bar is missing.
        /// </summary>
        public void OnUnFlatBtnClick()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][OnUnFlatBtnClick][Enter]");
            if (null != parentWindow && null != parentWindow.StatusBar)
            {
                parentWindow.StatusBar.OnSetUnFlatBtnClick();
            }
            else
            {
                Debug.LogError("[PdsFlatUiContentWindowPicController][OnUnFlatBtnClick] parentWindow or statusBar is null");
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][OnUnFlatBtnClick][Leave]");
        }

        /// <summary>
        /// Live preview of where OnEndDrag would snap the window. It returns at once without a
        /// detector, and activates the detector's object if it is inactive. The hint object is
        /// created lazily and unparented; if instantiation yields null, this call gives up and the
        /// next call tries again. The pointer position is chosen as in OnEndDrag. On a hit, the
        /// hint takes the window's world scale and a pose using the same desk/floor versus
        /// other-plane rules, and is activated. On a miss, it is hidden.
        /// </summary>
        void ShowIntersectArPlaneDockingHint(object inHand)
        {
            if (null == arObjIntersectDetector)
            {
                return;
            }
            Hand tempCheckHand = (Hand)inHand;
            if (false == arObjIntersectDetector.gameObject.activeSelf)
            {
                arObjIntersectDetector.gameObject.SetActive(true);
            }
            if (null == arPlaneDockingHint)
            {
                arPlaneDockingHint = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.IndicatorPrefabsCategory.fileBrowserIntersectArPlaneHintPrefab);
                if (null != arPlaneDockingHint)
                {
                    arPlaneDockingHint.transform.SetParent(null);
                }
                else
                {
                    return;
                }
            }
            Vector3 tempUserPos = Vector3.zero;
            if (true == HandTrackingSystem.instance.IsDetectedHandTracking)
            {
                if (Hand.RIGHT == tempCheckHand)
                {
                    tempUserPos = HandTrackingSystem.instance.RightHandManager.HandRayObj.transform.position;
                }
                else
                {
                    tempUserPos = HandTrackingSystem.instance.LeftHandManager.HandRayObj.transform.position;
                }
            }
            else
            {
                if (Hand.RIGHT == tempCheckHand)
                {
                    tempUserPos = VRSystem.instance.RightControllerManager.ControllerObj.transform.position;
                }
                else
                {
                    tempUserPos = VRSystem.instance.LeftControllerManager.ControllerObj.transform.position;
                }
            }

            Vector3 tempArPlanePos = Vector3.zero;
            Vector3 tempArPlaneNormal = Vector3.zero;
            PlaneLabel tempHitPlaneLabel = PlaneLabel.Unknown;
            if (arObjIntersectDetector.CalcUiTransformAlignWithArScenePlaneObjects(tempUserPos, this.transform, out tempArPlanePos, out tempArPlaneNormal, out tempHitPlaneLabel))
            {
                // The hint has no parent, so its localScale is its world scale, and copying
                // lossyScale makes the preview match the window's on-screen size.
                arPlaneDockingHint.transform.localScale = this.transform.lossyScale;
                if (PlaneLabel.Desk == tempHitPlaneLabel || PlaneLabel.Floor == tempHitPlaneLabel)
                {
                    arPlaneDockingHint.transform.position = tempArPlanePos;
                    // rotation x is 90/ 0/ -90 (ignore y because that is up/ down direction, z is roll rotation for something like board)
                    if (90.0f != arPlaneDockingHint.transform.rotation.eulerAngles.x)
                    {
                        if (-90.0f != arPlaneDockingHint.transform.rotation.eulerAngles.x)
                        {
                            arPlaneDockingHint.transform.eulerAngles = new Vector3(90.0f, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
                        }
                    }
                }
                else
                {
                    arPlaneDockingHint.transform.position = tempArPlanePos;
                    // Same wall-facing rotation as the final snap in OnEndDrag, so the preview
                    // matches the result.
                    arPlaneDockingHint.transform.rotation = Quaternion.LookRotation(-1 * tempArPlaneNormal, Vector3.up);
                }
                if (false == arPlaneDockingHint.gameObject.activeSelf)
                {
                    arPlaneDockingHint.gameObject.SetActive(true);
                }
            }
            else
            {
                HideIntersectArPlaneDockingHint();
            }
        }

        /// <summary>
        /// Deactivates the hint only when it exists and is active, so repeated calls while it is
        /// already hidden do nothing.
        /// </summary>
        void HideIntersectArPlaneDockingHint()
        {
            if (null != arPlaneDockingHint && arPlaneDockingHint.gameObject.activeSelf)
            {
                arPlaneDockingHint.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Copies the window's world position, its euler rotation as Unity reports it (each angle
        /// from 0 to 360), and its lossyScale (world scale, not local) into the shared window data.
        /// Every broadcast and the web-service save read these fields, so this must run before each
        /// of them. It does nothing when the data is null.
        /// </summary>
        void RecordTransformAndUpdateToPublishedContentWindowData()
        {
            if (null != myPublishedContentWindowData)
            {
                myPublishedContentWindowData.posX = this.transform.position.x;
                myPublishedContentWindowData.posY = this.transform.position.y;
                myPublishedContentWindowData.posZ = this.transform.position.z;
                myPublishedContentWindowData.rotEulerX = this.transform.rotation.eulerAngles.x;
                myPublishedContentWindowData.rotEulerY = this.transform.rotation.eulerAngles.y;
                myPublishedContentWindowData.rotEulerZ = this.transform.rotation.eulerAngles.z;
                myPublishedContentWindowData.scaleX = this.transform.lossyScale.x;
                myPublishedContentWindowData.scaleY = this.transform.lossyScale.y;
                myPublishedContentWindowData.scaleZ = this.transform.lossyScale.z;
            }
        }

        /// <summary>
        /// Only a Language change refreshes the hint labels; other settings items and a null event
        /// are ignored.
        /// </summary>
        void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][OnPDSSettingsChangedEvent][Enter]");
            if (null != inEvent)
            {
                if (SettingsItemId.Language == inEvent.settingItemId)
                {
                    SetupL10nHintTexts();
                }
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][OnPDSSettingsChangedEvent][Leave]");
        }

        /// <summary>
        /// Takes no action; hover enter is handled by the view through the manipulator registration
        /// in CheckThenGenerateTransformManupulater.
        /// </summary>
        public void OnFirstHandHoverEnter(Hand inHand, InputInfo inInputInfo)
        {
        }

        /// <summary>
        /// Takes no action; hover exit is handled by the view through the manipulator registration.
        /// </summary>
        public void OnLastHandHoverExit(Hand inHand, InputInfo inInputInfo)
        {
        }

        /// <summary>
        /// Applies the same locked look as a successful OnLockBtnClick, but calls neither
        /// SetDecoLocked nor any multiplayer send, so only local visuals change. The manipulator
        /// calls are skipped when there is no manipulator.
        /// </summary>
        public void SwitchToDecoLockVisual()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][SwitchToDecoLockVisual][Enter]");
            view.ShowLockBtn(false);
            view.ShowUnFlatBtn(false);
            view.ShowRemoveBtn(false);
            view.ShowUnlockBtn(true);
            view.SetEnableHoverCollider(true);
            if (null != this.transformManipulater)
            {
                transformManipulater.ShowLines(true);
                transformManipulater.ShowVisual(false);
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][SwitchToDecoLockVisual][Leave]");
        }

        /// <summary>
        /// Applies the unlocked look, the reverse of SwitchToDecoLockVisual, again without any lock
        /// request or broadcast.
        /// </summary>
        public void SwitchToDecoUnlockVisual()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][SwitchToDecoLockVisual][Enter]");
            view.ShowLockBtn(true);
            view.ShowUnFlatBtn(true);
            view.ShowRemoveBtn(true);
            view.ShowUnlockBtn(false);
            view.SetEnableHoverCollider(true);
            if (null != this.transformManipulater)
            {
                transformManipulater.ShowLines(false);
                transformManipulater.ShowVisual(true);
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][SwitchToDecoLockVisual][Leave]");
        }

        /// <summary>
        /// Passes the stop request to the manipulator, and does nothing for users without one.
        /// </summary>
        public void ForceStopTransformManipulaterDragging()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][ForceStopTransformManipulaterDragging][Enter]");
            if (null != this.transformManipulater)
            {
                transformManipulater.ForceStopDragging();
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][ForceStopTransformManipulaterDragging][Leave]");
        }

        /// <summary>
        /// Cancels any pending delayed hide in the view before hiding immediately, so the buttons
        /// and gizmo disappear now rather than after the delay.
        /// </summary>
        public void ForceHideTransformManipulater()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][ForceHideTransformManipulater][Enter]");
            if (null != view)
            {
                view.StopDelayHideBtnsAndTransformManipulatorCoroutine();
                view.HideBtnsAndTransformManipulator();
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][ForceHideTransformManipulater][Leave]");
        }

        /// <summary>
        /// Fills each assigned hint label from LanguageManager by its string key using the current
        /// language. Labels left unassigned are skipped, so any subset can be wired in the
        /// inspector.
        /// </summary>
        void SetupL10nHintTexts()
        {
            Debug.Log("[PdsFlatUiContentWindowPicController][SetupL10nHintTexts][Enter]");
            if (null != switchToCurvedUiBtnHint)
            {
                switchToCurvedUiBtnHint.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_SwitchPanelBtn_Hint");
            }
            if (null != lockBtnHint)
            {
                lockBtnHint.text = LanguageManager.Instance.GetTextValue("STRING_RolesPermission_BtnHint_Lock");
            }
            if (null != unlockBtnHint)
            {
                unlockBtnHint.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_Model_UnLock");
            }
            if (null != removeBtnHint)
            {
                removeBtnHint.text = LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Remove");
            }
            Debug.Log("[PdsFlatUiContentWindowPicController][SetupL10nHintTexts][Leave]");
        }

        /// <summary>
        /// Milliseconds since the Unix epoch in UTC, with the fraction truncated by the cast. For
        /// example, 1.5 seconds after the epoch gives 1500. Start-drag and end-drag messages are
        /// stamped with this value.
        /// </summary>
        long GetTimeStampInMiliSec()
        {
            return (long)(System.DateTime.UtcNow - timeOf1970).TotalMilliseconds;
        }

        #endregion

        #region public func

        /// <summary>
        /// Returns the owner name from the window data, or an empty string with an error log when
        /// no data is set.
        /// </summary>
        public string GetOwnerName()
        {
            if (null != myPublishedContentWindowData)
            {
                return myPublishedContentWindowData.ownerName;
            }
            Debug.LogError("[PDSContentWindowPicMenuController][GetOwnerName] myPublishedContentWindowData is null");
            return string.Empty;
        }

        /// <summary>
        /// Returns the file name from the picture package, or an empty string with an error log
        /// when SetPicDataPackage has not supplied a package with file data.
        /// </summary>
        public string GetFileName()
        {
            if (null != picDataPackage && null != picDataPackage.fileData)
            {
                return picDataPackage.fileData.name;
            }
            Debug.LogError("[PDSContentWindowPicMenuController][GetFileName] pictureData or pictureData.fileData is null");
            return "";
        }

        #endregion
    }
}
