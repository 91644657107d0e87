/*
 * Keeps the scene's annotation menu instances in line with shared AnnotationsData. Existing notes
 * are matched by GUID and updated, missing ones are created, and ones absent from the data are
 * closed. It tracks one current annotation, which the removal pass and close-all skip. The current
 * annotation can be placed at a position, set to follow the camera head through a
 * FaceTransformPositioner, or offset from a transform. Close requests arrive as event-bus events
 * while the component is enabled: by game object instance id, or for the current annotation.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.Annotation;
using VRMeeting.Menu.Annotation;
using VRMeeting.Session;
using VRMeeting;
using CommonComponent;
using VRMeeting.Helper;


namespace VRMeeting.Annotation
{
    public class AnnotationsLayoutHandler : MonoBehaviour
    {
        /// <summary>
        /// Set by SetCurrentAnnotation and cleared by ReleaseCurrentAnnotation or when that
        /// annotation is closed through CloseAnnotationUi.
        /// </summary>
        private AnnotationMenuController currentAnnotation;

        /// <summary>
        /// Positioner currently aimed at the camera head; releasing it clears this reference but
        /// leaves the component on the annotation.
        /// </summary>
        private FaceTransformPositioner currentAnnotFaceHelper;

        /// <summary>
        /// Applied in the target transform's local space by
        /// OffsetCurrentAnnotationPosBaseOnTransform: 0.3 units along its negative z.
        /// </summary>
        private Vector3 newCreatedAnnotationOffset = new Vector3(0, 0, -0.3f);

        /// <summary>
        /// Every instance made by CreateAnnotation is added here, and CloseAnnotationUi is the only
        /// place one is removed.
        /// </summary>
        private List<AnnotationMenuController> annotationUis = new List<AnnotationMenuController>();

        /// <summary>
        /// Subscribed only while enabled, so close events sent while this component is disabled are
        /// not handled.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<CloseAnnotationEvent>(this.CloseAnnotationUi);
            EventBus.StartListeningEvent<CloseCurrentAnnotationEvent>(this.CloseCurrentAnnotation);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CloseAnnotationEvent>(this.CloseAnnotationUi);
            EventBus.StopListeningEvent<CloseCurrentAnnotationEvent>(this.CloseCurrentAnnotation);
        }

        public void UpdateAnnotationsBasedOnData(AnnotationsData inData, bool isHostControlLock = false)
        {
            Debug.Log("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData]");

            if(null == inData)
            {
                Debug.LogError("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData] The data is null");
                return;
            }

            // First pass: for each entry in the data, update the matching local note or create
            // one.
            for(int i = 0; i < inData.annotations.Length; i++)
            {
                AnnotationMenuController menuController = this.GetAnnotationControllerByGuid(inData.annotations[i].guid);

                Debug.Log("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData] note already existed, may need to update the data");
                if(null != menuController)
                {
                    // A note the local user is dragging or scaling is not overwritten, so incoming
                    // data does not pull it away mid-edit.
                    if(!menuController.IsDraggingBySelf &&
                        !menuController.IsScalingBySelf)
                    {
                        menuController.SetupData(inData.annotations[i]);
                        menuController.AdjustContentTextPosAndSizeBaseOnBg();
                    }
                    else
                    {
                        Debug.Log("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData] this note GUID : " + menuController.GetGuid() + " is dragging or scaling by self, no need to update data from server");
                    }
                    
                }
                else
                {
                    
                    // Notes created from the data are marked published, lose their recording
                    // helper and get the laser pen collider, because they already exist in the
                    // shared data.
                    menuController = this.CreateAnnotation();
                    if(null != menuController)
                    {
                        menuController.SetupData(inData.annotations[i]);
                        menuController.AdjustContentTextPosAndSizeBaseOnBg();
                        Debug.Log("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData] Create by data, go : " + menuController.gameObject.GetInstanceID());
                        menuController.DestroyRecordHelper();
                        menuController.IsPublished = true;
                        menuController.EnableLaserPenCollider(true);
                    }
                    else
                    {
                        Debug.LogError("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData] Create annotation failed");
                    }
                }
            }

            // Remove those annotations which has been deleted by others in your local
            for(int i = 0; i < annotationUis.Count; i++)
            {
                // Second pass: close local notes that the data no longer contains, skipping the
                // current one.
                if(this.currentAnnotation == annotationUis[i])
                {
                    continue;
                }

                // An empty GUID marks a note that has not been published yet, so it cannot be
                // missing from the data.
                if(string.IsNullOrEmpty(annotationUis[i].GetGuid()))
                {
                    Debug.Log("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData] annotationUis[i] GUID is null or empty, should be an un-published one, no need to update data");
                    continue;
                }

                SingleAnnotationData annotationData = inData.GetDataByGuid(annotationUis[i].GetGuid());
                if(null == annotationData)
                {
                    // A note being dragged is kept even though it is missing from the data.
                    if(!annotationUis[i].IsDragging())
                    {
                        Debug.Log("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData] GUID : " + annotationUis[i].GetGuid() + " is not found, close it");
                        // CloseAnnotationUi removes the entry, so the loop steps back to avoid
                        // skipping the next one; with [A, B, C] and B closed at i = 1, i becomes 0
                        // and then 1 again, which is now C.
                        int countBeforeClose = annotationUis.Count;
                        this.CloseAnnotationUi(new CloseAnnotationEvent(annotationUis[i].gameObject.GetInstanceID()));
                        if(annotationUis.Count < countBeforeClose)
                        {
                            i--;
                        }
                    }
                    else
                    {
                        Debug.LogError("[AnnotationsLayoutHandler::UpdateAnnotationsBasedOnData] The annotation GUID : " + annotationUis[i].GetGuid() + " is not found, but it's under dagging, NO need to close it");
                    }
                }
            }

            // Applied after syncing, so under host lock every note is hidden, including ones just
            // created and the current one.
            if(isHostControlLock)
            {
                for(int i = 0; i < annotationUis.Count; i++)
                {
                    if(null != annotationUis[i])
                    {
                        annotationUis[i].SetVisible(false);
                    }
                }
            }
        }

        public AnnotationMenuController GetAnnotationControllerByGuid(string inGuid)
        {
            for(int i = 0; i < annotationUis.Count; i++)
            {
                // Compares strings by value and returns the first match; a null GUID matches a
                // null argument.
                if(annotationUis[i].GetGuid() == inGuid)
                {
                    return annotationUis[i];
                }
            }

            return null;
        }

        public AnnotationMenuController CreateAnnotation()
        {
            Debug.Log("[AnnotationsLayoutHandler::CreateAnnotation]");
            // The new instance is not parented and starts at the prefab's own pose.
            GameObject instantiatedPrefab = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.annotationUiPrefab);
            if(null == instantiatedPrefab)
            {
                Debug.LogError("[AnnotationsLayoutHandler::CreateAnnotation] Cannot find the annotationUiPrefab, did you forget to assign it?");
                return null;
            }

            AnnotationMenuController returnMenuController = instantiatedPrefab.GetComponent<AnnotationMenuController>();

            if(null == returnMenuController)
            {
                Debug.LogError("[AnnotationsLayoutHandler::CreateAnnotation] The created game object has no AnnotationMenuController script attached, please check the prefab");
                return null;
            }

            // Only instances that have the controller are tracked.
            this.annotationUis.Add(returnMenuController);
            return returnMenuController;
        }

        public void LayoutCurrentAnnotationFollowCameraRig()
        {
            Debug.Log("[AnnotationsLayoutHandler::LayoutCurrentAnnotationFollowCameraRig]");
            if(null == currentAnnotation)
            {
                Debug.LogError("[AnnotationsLayoutHandler::LayoutCurrentAnnotationFollowCameraRig] Current annotation is null");
                return;
            }

            // Any earlier positioner stops targeting first, and an existing positioner on the
            // annotation is reused rather than added twice.
            this.ReleaseCurrentAnnotationPositioner();
            currentAnnotFaceHelper = currentAnnotation.gameObject.GetComponent<FaceTransformPositioner>();
            if(null == currentAnnotFaceHelper)
            {
                currentAnnotFaceHelper = currentAnnotation.gameObject.AddComponent<FaceTransformPositioner>();
            }
            currentAnnotFaceHelper.SetBackFace(true);
            // The target is the camera head object of the local HMD.
            currentAnnotFaceHelper.SetTargetTransform(VRSystem.instance.HmdManager.CameraHeadObj.transform);
        }

        public void LayoutCurrentAnnotationToPos(Vector3 inWorldPos, Vector3 inWorldRot)
        {
            Debug.Log("[AnnotationsLayoutHandler::LayoutCurrentAnnotationToPos]");
            if(null == currentAnnotation)
            {
                Debug.LogError("[AnnotationsLayoutHandler::LayoutCurrentAnnotationToPos] Current annotation is null");
                return;
            }

            // Clears the positioner's target before the explicit pose is written.
            this.ReleaseCurrentAnnotationPositioner();
            currentAnnotation.transform.position = inWorldPos;
            // The Euler angles are in degrees, applied in Unity's Z, X, Y order.
            currentAnnotation.transform.rotation = Quaternion.Euler(inWorldRot.x, inWorldRot.y, inWorldRot.z);
        }

        public void OffsetCurrentAnnotationPosBaseOnTransform(Transform inTrans)
        {
            if(null != currentAnnotation)
            {
                // World pose is kept while parenting, the offset is added in the target's local
                // space, and SetParent(null) keeps the world result; with the default offset, the
                // note moves 0.3 units along the target's negative z.
                currentAnnotation.transform.SetParent(inTrans, true);
                currentAnnotation.transform.localPosition += newCreatedAnnotationOffset;
                currentAnnotation.transform.SetParent(null);
            }
        }

        public void ReleaseCurrentAnnotationPositioner()
        {
            Debug.Log("[AnnotationsLayoutHandler::ReleaseCurrentAnnotationPositioner]");
            if(null == currentAnnotFaceHelper)
            {
                Debug.Log("[AnnotationsLayoutHandler::ReleaseCurrentAnnotationPositioner] No current face helper");
                return;
            }

            // Only the target is cleared; the component itself stays on the annotation.
            currentAnnotFaceHelper.SetTargetTransform(null);
            currentAnnotFaceHelper = null;
        }

        public void ReleaseCurrentAnnotation(bool inNeedWaitStatus = true)
        {
            Debug.Log("[AnnotationsLayoutHandler::ReleaseCurrentAnnotation]");
            if(null == currentAnnotation)
            {
                Debug.LogError("[AnnotationsLayoutHandler::ReleaseCurrentAnnotation] There is no current annotation");
                return;
            }
            // The positioner is not released here; call ReleaseCurrentAnnotationPositioner as well
            // if one is active.
            this.currentAnnotation.IsCurrent = false;
            this.currentAnnotation.SetReleased(inNeedWaitStatus);
            this.currentAnnotation = null;
        }

        public void SetCurrentAnnotation(AnnotationMenuController inMenuController)
        {
            // Expects a non-null controller; the previous current annotation keeps IsCurrent true
            // unless ReleaseCurrentAnnotation ran first.
            this.currentAnnotation = inMenuController;
            this.currentAnnotation.IsCurrent = true;
        }

        private void CloseAnnotationUi(CloseAnnotationEvent inEvent)
        {
            Debug.Log("[AnnotationsLayoutHandler::CloseAnnotationUi] Target Game Object instance ID : " + inEvent.targetInstanceId);
            int targetIndex = -1;
            GameObject foundGameObject = null;
            // Linear search by instance id that skips destroyed entries; the first match wins.
            for(int i = 0; i < annotationUis.Count; i++)
            {
                if(null != annotationUis[i])
                {
                    if(annotationUis[i].gameObject.GetInstanceID() == inEvent.targetInstanceId)
                    {
                        targetIndex = i;
                        foundGameObject = annotationUis[i].gameObject;
                        Debug.Log("[AnnotationsLayoutHandler::CloseAnnotationUi] Target Game Object found, index : " + targetIndex);
                        break;
                    }
                }
            }

            if(null != foundGameObject)
            {
                // If the closed note is the current one, both references are cleared so later
                // calls do not reach the destroyed object.
                if(null != currentAnnotation
                    && currentAnnotation.gameObject == foundGameObject)
                {
                    Debug.Log("[AnnotationsLayoutHandler::CloseAnnotationUi] The target Game Object is also current annotation, set current to null");
                    this.currentAnnotation = null;
                    this.currentAnnotFaceHelper = null;
                }
                // Removed from the list before destruction, which Unity carries out at the end of
                // the frame.
                annotationUis.RemoveAt(targetIndex);
                GameObject.Destroy(foundGameObject);
            }
        }

        private void CloseCurrentAnnotation(CloseCurrentAnnotationEvent inEvent)
        {
            if(null != currentAnnotation)
            {
                currentAnnotation.Close();
            }
            else
            {
                Debug.LogError("[AnnotationsLayoutHandler][CloseCurrentAnnotation] No current annotation");
            }
            
        }

        public AnnotationMenuController GetCurrentAnnotation()
        {
            return this.currentAnnotation;
        }

        public void CloseAllLocalAnnotationsExcepCurrent()
        {
            Debug.Log("[AnnotationsLayoutHandler][CloseAllLocalAnnotationsExcepCurrent] count : " + annotationUis.Count);
            // Iterates over a copy, so changes to the list during the close calls do not disturb
            // the loop.
            var tempAnnotationUis = annotationUis.ToArray();
            for(int i = 0; i < tempAnnotationUis.Length; i++)
            {
                var canCloseThis = true;
                if(null != currentAnnotation)
                {
                    if (tempAnnotationUis[i] == currentAnnotation)
                    {
                        Debug.Log("[AnnotationsLayoutHandler][CloseAllLocalAnnotationsExcepCurrent] i : " + i + ", this is current one, cannot close");
                        canCloseThis = false;
                    }
                }
                if(null != tempAnnotationUis[i] &&
                    canCloseThis)
                {
                    Debug.Log("[AnnotationsLayoutHandler][CloseAllLocalAnnotationsExcepCurrent] Try to close GUID : " + tempAnnotationUis[i].GetGuid());
                    // Unlike the removal pass, unpublished notes are closed here too.
                    tempAnnotationUis[i].CloseWithoutInformServer();
                }
            }
        }

        public void SetAllAnnotationsVisible(bool inEnable)
        {
            for(int i = 0; i < annotationUis.Count; i++)
            {
                if(null != annotationUis[i])
                {
                    annotationUis[i].SetVisible(inEnable);
                }
            }
        }

        public void CancelAllDragAndScale()
        {
            for(int i = 0; i < annotationUis.Count; i++)
            {
                if(null != annotationUis[i])
                {
                    annotationUis[i].ForceCancelDrag();
                    annotationUis[i].ForceCancelScale();
                }
            }
        }

        public void EnableAllDraggerAndScaler()
        {
            for(int i = 0; i < annotationUis.Count; i++)
            {
                if(null != annotationUis[i])
                {
                    annotationUis[i].SetEnableDragAndScale(true);
                }
            }
        }

        /// <summary>
        /// Returns the first unpublished note in creation order, or null if every tracked note is
        /// published.
        /// </summary>
        public AnnotationMenuController GetNonPublishedAnnotation()
        {
            Debug.Log("[AnnotationsLayoutHandler][GetNonPublishedAnnotation]");
            for(int i = 0; i < annotationUis.Count; i++)
            {
                if(null != annotationUis[i] &&
                    !annotationUis[i].IsPublished)
                {
                    return annotationUis[i];
                }
            }

            return null;
        }
    }
}
