/*
 * Presents the model-placement pointer and the floating loading board that marks where the model
 * will appear. Each frame, unless paused, it aims a parabola pointer from the chosen hand's ray or
 * controller, hides it while that hand's controller is in the microphone pose, and moves the board
 * to the valid target or the invalid hint position. A validity hook rejects targets near other
 * players' avatars. The controller creates the board through ShowLoadingPlaceHolder and releases
 * it to the model loader through StartLoadingAnimation.
 */
using C = CommonComponent;
using Events = VRMeeting.Events;
using UnityEngine;
using BRARIBEX.UnityPlugin.PoseTracker;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

using CommonComponent;
using static VRMeeting.Events.UI.FileOpUiEvents;
using UnityEngine.UI;
using VRMeeting.TransformPose;

namespace VRMeeting.Menu
{
    public class ModelPlacingMenuView : MenuView
    {
        private ParabolaPositionPointer pointer;
        [System.NonSerialized]
        public CommonComponent.Hand handID = CommonComponent.Hand.RIGHT;
        private GameObject loadingBoardMenu;
        private ModelLoadingBoardMenuController modelLoadingBoardMenuController;

        /// <summary>
        /// Found lazily on the hand's controller object and kept once found; while that lookup
        /// yields null it is retried every frame.
        /// </summary>
        private TransformPoseDetector handPoseDetector;
        private const string micPose = "MicPose";

        private bool isPaused = false;

        public ParabolaPositionPointer Pointer { get { return pointer; } }
        public GameObject LoadingBoardMenu { get { return loadingBoardMenu; } }

        private void Awake()
        {
            this.pointer = this.gameObject.GetComponent<ParabolaPositionPointer>();
        }

        private void OnEnable()
        {
            this.pointer.postPositionValidCheckingHandler += this.CheckAvatarOverlap;
        }

        private void OnDisable()
        {
            this.pointer.postPositionValidCheckingHandler -= this.CheckAvatarOverlap;
        }

        private void Update()
        {
            if (isPaused)
            {
                return;
            }

            // The pose detector is taken only from the controller object, not from the
            // tracked-hand ray.
            if (null == handPoseDetector)
            {
                if (CommonComponent.Hand.RIGHT == handID)
                {
                    handPoseDetector = (null == CommonComponent.VRSystem.instance.RightControllerManager.ControllerObj) ? null : CommonComponent.VRSystem.instance.RightControllerManager.ControllerObj.GetComponent<TransformPoseDetector>();
                }
                else if (CommonComponent.Hand.LEFT == handID)
                {
                    handPoseDetector = (null == CommonComponent.VRSystem.instance.LeftControllerManager.ControllerObj) ? null : CommonComponent.VRSystem.instance.LeftControllerManager.ControllerObj.GetComponent<TransformPoseDetector>();
                }
            }

            if (null != handPoseDetector && handPoseDetector.GetCurrentPose() == micPose)
            {
                this.pointer.HidePointer();
            }
            else
            {
                this.pointer.ShowPointer();
            }

            // The view's own transform is the aim origin when the chosen hand has no ray or
            // controller object.
            Transform trans = transform;
            var controller = GetControllerObject(this.handID);
            if (null != controller)
            {
                trans = controller.transform;
            }
            this.pointer.UpdateTransform(trans, CommonComponent.VRSystem.instance.CameraRigRoot.transform.position.y);

            if (null != modelLoadingBoardMenuController)
            {
                // The board follows the pointer in both states, so the user sees where a placement
                // would land and whether it is allowed.
                Vector3 position = this.pointer.CanPlace ? this.pointer.TargetPosition : this.pointer.InvalidHintPosition;
                Vector3 floorPosition = new Vector3(position.x, position.y, position.z);
                modelLoadingBoardMenuController.SetFloorPosition(floorPosition);

                if (pointer.CanPlace)
                {
                    modelLoadingBoardMenuController.SetValidPositionState();
                }
                else
                {
                    modelLoadingBoardMenuController.SetInvalidPositionState();
                }
            }

        }

        /// <summary>
        /// A detected tracked hand supplies its ray object; otherwise that side's controller object
        /// is used. Any other hand value gives null.
        /// </summary>
        GameObject GetControllerObject(CommonComponent.Hand handId)
        {
            GameObject obj = null;

            if (CommonComponent.Hand.LEFT == handId)
            {
                if (CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.IsHandDetected)
                {
                    obj = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager.HandRayObj;
                }
                else
                {
                    obj = CommonComponent.VRSystem.instance.LeftControllerManager.ControllerObj;
                }
            }
            else if (CommonComponent.Hand.RIGHT == handId)
            {
                if (CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.IsHandDetected)
                {
                    obj = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager.HandRayObj;
                }
                else
                {
                    obj = CommonComponent.VRSystem.instance.RightControllerManager.ControllerObj;
                }
            }
            return obj;

        }

        /// <summary>
        /// The board is created only once per placement. The MaintainSize component is added at
        /// creation and not again on reuse.
        /// </summary>
        public void ShowLoadingPlaceHolder()
        {
            isPaused = false;

            if (null == loadingBoardMenu)
            {
                loadingBoardMenu = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.modelLoadingMenuPrefab);

                modelLoadingBoardMenuController = loadingBoardMenu.GetComponent<ModelLoadingBoardMenuController>();
                modelLoadingBoardMenuController.SetFacingTarget(CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform);

                MaintainSize ms = loadingBoardMenu.AddComponent<MaintainSize>();
                ms.fixedSize = 0.0025f;
                ms.minSize = 0.9f;
                ms.maxSize = 2.5f;
            }

            modelLoadingBoardMenuController.StopLoadingAnimation();
            if (false == loadingBoardMenu.activeSelf)
            {
                loadingBoardMenu.SetActive(true);
            }
        }

        /// <summary>
        /// The board now belongs to the model being loaded, so both references are dropped and the
        /// next ShowLoadingPlaceHolder creates a fresh board.
        /// </summary>
        public void StartLoadingAnimation()
        {
            isPaused = false;

            this.modelLoadingBoardMenuController.StartLoadingAnimation();

            this.loadingBoardMenu = null;
            this.modelLoadingBoardMenuController = null;
        }

        /// <summary>
        /// Pause, Resume and ForceClose use the board directly, so they expect it to exist, i.e. a
        /// call between ShowLoadingPlaceHolder and StartLoadingAnimation.
        /// </summary>
        public void Pause()
        {
            if (loadingBoardMenu.activeSelf)
            {
                loadingBoardMenu.SetActive(false);
            }

            this.pointer.HidePointer();
            this.pointer.HideHub();

            isPaused = true;
        }

        public void Resume()
        {
            if (!loadingBoardMenu.activeSelf)
            {
                loadingBoardMenu.SetActive(true);
            }

            this.pointer.ShowPointer();
            this.pointer.ShowHub();

            isPaused = false;
        }

        public void ForceClose()
        {
            if (loadingBoardMenu.activeSelf)
            {
                loadingBoardMenu.SetActive(false);
            }

            this.pointer.HidePointer();
            this.pointer.HideHub();

            isPaused = false;
        }

        /// <summary>
        /// Runs after the pointer's own check and can only turn a valid target invalid. An avatar
        /// blocks the target when it is within 1 m vertically and within 0.6 m horizontally.
        /// Example: target (0, 0, 0) and avatar (0.5, 0.2, 0.3): the height gap of 0.2 is under 1,
        /// and the horizontal squared distance 0.25 + 0.09 = 0.34 is under 0.36, so the target is
        /// rejected.
        /// </summary>
        private bool CheckAvatarOverlap(ParabolaPositionPointer pointer)
        {
            bool result = pointer.CanPlace;

            if (null != VRMeetingAvatarManager.instance)
            {
                foreach (var pair in VRMeetingAvatarManager.instance.OtherPlayersAvatars)
                {
                    Vector3 avatarTargetPosition = pair.Value.avatarObj.transform.position;
                    if (Mathf.Abs(pointer.TargetPosition.y - avatarTargetPosition.y) < 1.0f)
                    {
                        Vector3 delta = pointer.TargetPosition - avatarTargetPosition;
                        delta.y = 0.0f;
                        if (delta.sqrMagnitude < 0.6f * 0.6f)
                        {
                            result = false;
                            break;
                        }
                    }
                }

            }
            return result;
        }
    }

}
