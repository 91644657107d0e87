/*
 * Keeps a local registry of annotation note UI objects, creating them from a shared prefab,
 * finding them by guid or by game object instance id, and closing or destroying them.
 * UpdateAnnotationsBasedOnData reconciles the registry with a data snapshot in three passes. First
 * it updates or creates a note for each incoming item. Then it closes published local notes whose
 * guid is absent. Finally it hides everything if the host has locked control. One controller at a
 * time can be the "on hand" note, set by SetCurrentAnnotation and cleared by release, close or
 * destroy, and several operations skip it. Close requests also arrive as event bus events, which
 * are subscribed only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
// The NORVATEC notes run on the PDS note menu.
using NORVATECNewAnnotationMenuController = VRMeeting.PDS.Tool.Annotation.PDSNewAnnotationMenuController;

namespace VRMeeting.NORVATEC.Tool.Annotation
{
    /// <summary>
    /// A MonoBehaviour so that Unity's OnEnable, OnDisable and OnDestroy hooks manage the event
    /// subscriptions and tear down every tracked note together with this component.
    /// </summary>
    public class NORVATECNewAnnotationsLayoutHandler : MonoBehaviour
    {
        /// <summary>
        /// Only the two create methods add entries, in creation order, so every lookup returns the
        /// earliest match. CloseAnnotationUi removes single entries and ForceDestroyAllAnnotations
        /// clears the list. Most loops null-check entries because a destroyed Unity object compares
        /// equal to null.
        /// </summary>
        private List<NORVATECNewAnnotationMenuController> annotationUis = new List<NORVATECNewAnnotationMenuController>(); // a type of MenuController List

        /// <summary>
        /// Holds whatever controller was passed to SetCurrentAnnotation, which need not be in
        /// annotationUis. The absent-guid sweep and CloseAllLocalAnnotationsExcepCurrent both leave
        /// this note alone.
        /// </summary>
        private NORVATECNewAnnotationMenuController curOnHandAnnotation; // a type of MenuController

        private void OnEnable()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][OnEnable][Enter]");
            // Subscribed with the same method groups that OnDisable removes, so that enable and
            // disable cycles add and remove matching handlers.
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Annotation.CloseAnnotationEvent>(CloseAnnotationUi);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Annotation.CloseCurrentAnnotationEvent>(CloseCurrentAnnotation);
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][OnEnable][Leave]");
        }

        private void OnDisable()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][OnDisable][Enter]");
            // Unsubscribing here stops a disabled handler from closing notes in response to events
            // raised elsewhere.
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Annotation.CloseAnnotationEvent>(CloseAnnotationUi);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Annotation.CloseCurrentAnnotationEvent>(CloseCurrentAnnotation);
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][OnDisable][Leave]");
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that adds or removes entries
        /// changes the registry directly.
        /// </summary>
        public List<NORVATECNewAnnotationMenuController> GetAllAnnotationControllers()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetAllAnnotationControllers] ");
            return annotationUis;
        }

        /// <summary>
        /// Scans in creation order with ordinal string equality and returns the first controller
        /// whose GetGuid() equals inGuid. Returns null when nothing matches, which
        /// UpdateAnnotationsBasedOnData reads as "create a new note".
        /// </summary>
        public NORVATECNewAnnotationMenuController GetAnnotationControllerByGuid(string inGuid)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetAnnotationControllerByGuid] inGuid : " + inGuid);
            for(int i = 0; i < annotationUis.Count; i++)
            {
                if(annotationUis[i].GetGuid() == inGuid)
                {
                    return annotationUis[i];
                }
            }
            return null;
        }

        // For show or hide all annotations
        public void SetAllAnnotationsVisible(bool inEnable)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][SetAllAnnotationsVisible] inEnable : " + inEnable);
            for (int i = 0; i < annotationUis.Count; i++)
            {
                // Skips entries whose game object has already been destroyed.
                if(null!= annotationUis[i])
                {
                    annotationUis[i].SetVisible(inEnable);
                }
            }
        }

        /// <summary>
        /// Instantiates the shared annotation prefab and requires the menu controller component on
        /// its root. Only then is the controller registered. On either failure it logs and returns
        /// null, and the new controller is not added to annotationUis.
        /// </summary>
        public NORVATECNewAnnotationMenuController CreateAnnotation()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CreateAnnotation][Enter]");
            // Create an new Annotation UI instance
            GameObject newAnnotationGameObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.annotationUiPrefab);

            if(null == newAnnotationGameObject)
            {
                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][CreateAnnotation] Cannot find the annotationUiPrefab, did you forget to assign it?");
                return null;
            }

            NORVATECNewAnnotationMenuController newAnnotationMenuController = newAnnotationGameObject.GetComponent<NORVATECNewAnnotationMenuController>();
            if(null == newAnnotationMenuController)
            {
                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][CreateAnnotation] The created game object has no AnnotationMenuController script attached, please check the prefab");
                return null;
            }
            // Registration makes the note reachable by guid lookup, the show and hide loops, and
            // the reconcile sweep.
            annotationUis.Add(newAnnotationMenuController);

            return newAnnotationMenuController;
        }

        /// <summary>
        /// Follows the same prefab and component checks as CreateAnnotation, then places and sizes
        /// the note before registering it. inRot is read as Euler angles in degrees, so (0, 90, 0)
        /// turns the note a quarter turn about the Y axis.
        /// </summary>
        public NORVATECNewAnnotationMenuController CreateAnnotationByTextFile(string inFilename, string inOwnerName, Vector3 inPos, Vector3 inRot)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CreateAnnotationByTextFile][Enter]");
            // Create an new Annotation UI instance
            GameObject newAnnotationGameObject = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.annotationUiPrefab);

            if (null == newAnnotationGameObject)
            {
                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][CreateAnnotationByTextFile] Cannot find the annotationUiPrefab, did you forget to assign it?");
                return null;
            }

            NORVATECNewAnnotationMenuController newAnnotationMenuController = newAnnotationGameObject.GetComponent<NORVATECNewAnnotationMenuController>();
            if (null == newAnnotationMenuController)
            {
                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][CreateAnnotationByTextFile] The created game object has no AnnotationMenuController script attached, please check the prefab");
                return null;
            }

            // The record helper is removed and the transform is set before ShowInitSize, so the
            // note appears at its given pose and initial size.
            newAnnotationMenuController.DestroyRecordHelper();
            newAnnotationMenuController.transform.position = inPos;
            newAnnotationMenuController.transform.rotation = Quaternion.Euler(inRot);
            newAnnotationMenuController.ShowInitSize();

            annotationUis.Add(newAnnotationMenuController);

            return newAnnotationMenuController;
        }

        /// <summary>
        /// Replaces the current reference without resetting IsCurOnHand on the previous controller;
        /// only ReleaseCurrentAnnotation resets that flag. Passing null just clears the reference.
        /// </summary>
        public void SetCurrentAnnotation(NORVATECNewAnnotationMenuController inMenuController)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][SetCurrentAnnotation][Enter]");
            curOnHandAnnotation = inMenuController;
            if(null != curOnHandAnnotation)
            {
                curOnHandAnnotation.IsCurOnHand = true;
                Debug.Log("[NORVATECNewAnnotationsLayoutHandler][SetCurrentAnnotation] curOnHandAnnotation GOID : " + curOnHandAnnotation.GameObjId);
            }
            
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][SetCurrentAnnotation][Leave]");
        }

        /// <summary>
        /// Example: local notes have guids A, B and one empty guid, and inData holds B and C. Pass
        /// one updates B, unless the local user is dragging or scaling it, and creates C. Pass two
        /// closes A, unless A is the current note or is being dragged, and keeps the empty-guid
        /// note. Pass three hides all notes when isHostControlLock is true.
        /// </summary>
        public void UpdateAnnotationsBasedOnData(VRMeeting.Session.AnnotationsData inData, bool isHostControlLock, bool isAllowGrabForRightHand, bool isAllowGrabForLeftHand)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData][Enter] isHostControlLock : " + isHostControlLock + ", isAllowGrabForRightHand : , isAllowGrabForLeftHand : " + isAllowGrabForLeftHand);

            // A null snapshot or a null array stops the method before any note is touched, so
            // local notes survive a bad payload.
            if (null == inData)
            {
                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] The data is null");
                return;
            }

            if(null == inData.annotations)
            {
                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] inData.annotations is null");
                return;
            }
            
            #region ANNOTN Logic : Update or add annotations according to "inData"
            for (int i = 0; i < inData.annotations.Length; i++)
            {
                // Because each lookup sees notes created earlier in this loop, a guid that appears
                // twice in inData creates one note and then updates it with the later item.
                NORVATECNewAnnotationMenuController existingController = GetAnnotationControllerByGuid(inData.annotations[i].guid);
                Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] Note already existed, may need to update the data, guid : " + inData.annotations[i].guid);
                if (null != existingController)
                {
                    // Server data is skipped while the local user drags or scales this note, so
                    // the incoming pose does not overwrite the change in progress.
                    if (!existingController.IsDraggingBySelf && !existingController.IsScalingBySelf)
                    {
                        // Applies the incoming item, then marks the note as published and turns on
                        // its laser pen collider.
                        existingController.SetupData(inData.annotations[i]);

                        existingController.DestroyRecordHelper();
                        existingController.IsPublished = true;
                        existingController.SetEnableLaserPenCollider(true);
                    }
                    else
                    {
                        Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] this note GUID : " + existingController.GetGuid() + " is dragging or scaling by self, no need to update data from server");
                    }
                }
                else
                {
                    // Only newly created notes get grab permissions from the parameters. Existing
                    // notes keep theirs, which SetAllAnnotationAllowGrab changes.
                    existingController = CreateAnnotation();
                    if (null != existingController)
                    {
                        existingController.SetupData(inData.annotations[i]);
                        existingController.IsPublished = true;
                        existingController.SetAllowGrabForHand(CommonComponent.Hand.RIGHT, isAllowGrabForRightHand);
                        existingController.SetAllowGrabForHand(CommonComponent.Hand.LEFT, isAllowGrabForLeftHand);
                        Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] Create by data, go : " + existingController.GameObjId + ", guid : " + inData.annotations[i].guid);
                        existingController.DestroyRecordHelper();
                        existingController.IsPublished = true;
                        existingController.SetEnableLaserPenCollider(true);
                    }
                    else
                    {
                        Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] Create new annotation failed");
                    }
                }
            }
            #endregion

            #region ANNOTN Logic : Check whether there is any item does not exsited in the "inData" by comparing the local stored items and close it
            // If there is any item does not exsited in the "inData" by comparing the local stored items and close it
            List<int> needDeleteItems = new List<int>();
            // Instance ids are collected first and closed after the loop. CloseAnnotationUi
            // removes entries from annotationUis, which would shift the indices of this loop if it
            // ran inside it.
            for (int i = 0; i < annotationUis.Count; i++)
            {
                // The on-hand note is never closed by the sweep, even when its guid is missing
                // from inData.
                if(annotationUis[i] != curOnHandAnnotation)
                {
                    // A note with no guid has not been published yet, so its absence from server
                    // data is expected.
                    if(string.IsNullOrEmpty(annotationUis[i].GetGuid()))
                    {
                        Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] annotationUis[i] GUID is null or empty, should be an un-published one, no need to update data");
                    }
                    else
                    {
                        // A missing guid means the note was removed elsewhere.
                        VRMeeting.Session.SingleAnnotationData foundData = inData.GetDataByGuid(annotationUis[i].GetGuid());
                        if (null == foundData)
                        {
                            // A note under drag is kept even though its data is gone.
                            if (!annotationUis[i].IsDragging())
                            {
                                Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] GUID : " + annotationUis[i].GetGuid() + " is not found, close it");
                                needDeleteItems.Add(annotationUis[i].gameObject.GetInstanceID());
                            }
                            else
                            {
                                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] The annotation GUID : " + annotationUis[i].GetGuid() + " is not found, but it's under dagging, NO need to close it");
                            }
                        }
                    }
                }
            }

            // Calls the handler directly instead of going through the event bus, so each close
            // happens synchronously inside this call.
            for(int i = 0; i < needDeleteItems.Count; i++)
            {
                Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] Try to close annotation, GO ID : " + needDeleteItems[i]);
                CloseAnnotationUi(new VRMeeting.Events.Annotation.CloseAnnotationEvent(needDeleteItems[i]));
            }
            #endregion

            #region ANNOTN Logic : Make all annotations not visible if the host locked the control
            // Make all annotations not visible if the host locked the control
            if (isHostControlLock)
            {
                Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData] isHostControlLock : " + isHostControlLock);
                // Hiding runs after the update and create passes, so notes made or refreshed in
                // this call are hidden too. Nothing in this method shows notes again when the lock
                // is off; SetAllAnnotationsVisible does that.
                for (int i = 0; i < annotationUis.Count; i++)
                {
                    if (null != annotationUis[i])
                    {
                        annotationUis[i].SetVisible(false);
                    }
                }
            }
            #endregion

            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][UpdateAnnotationsBasedOnData][Leave]");
        }

        /// <summary>
        /// Stops any recording on the current note, clears its on-hand flag and drops the
        /// reference. The note stays registered in annotationUis. With no current note it only logs
        /// an error.
        /// </summary>
        public void ReleaseCurrentAnnotation(bool inNeedWaitStatus = true)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][ReleaseCurrentAnnotation]");
            if(null == curOnHandAnnotation)
            {
                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][ReleaseCurrentAnnotation] There is no current annotation");
                return;
            }

            curOnHandAnnotation.ForceStopRecording();
            curOnHandAnnotation.IsCurOnHand = false;
            curOnHandAnnotation = null;
        }
        
        /// <summary>
        /// Returns the first registered note, in creation order, whose IsPublished is false, or
        /// null if every note is published.
        /// </summary>
        public NORVATECNewAnnotationMenuController GetNonPublishedAnnotation()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetNonPublishedAnnotation]");
            for(int i = 0; i < annotationUis.Count; i++)
            {
                if(null != annotationUis[i])
                {
                    if(!annotationUis[i].IsPublished)
                    {
                        return annotationUis[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Cancels both the drag and the scale on every live note, so no gesture is left half
        /// applied.
        /// </summary>
        public void CancelAllDragAndScale()
        {
            for(int i = 0; i < annotationUis.Count; i ++)
            {
                if(null != annotationUis[i])
                {
                    annotationUis[i].ForceCancelDrag();
                    annotationUis[i].ForceCancelScale();
                }
            }
        }

        /// <summary>
        /// Turns drag and scale on for every live note.
        /// </summary>
        public void EnableAllDraggerAndScaler()
        {
            for (int i = 0; i < annotationUis.Count; i++)
            {
                if (null != annotationUis[i])
                {
                    annotationUis[i].SetEnableDragAndScale(true);
                }
            }
        }

        public NORVATECNewAnnotationMenuController GetCurrentOnHandAnnotation()
        {
            return curOnHandAnnotation;
        }

        // Close the indicated annotation ui by instance id
        private void CloseAnnotationUi(VRMeeting.Events.Annotation.CloseAnnotationEvent inEvent)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAnnotationUi] Target Game Object instance ID : " + inEvent.targetInstanceId);
            int targetIndex = -1;
            GameObject targetAnnotationToDelete = null;
            // Try to find the target
            for(int i = 0; i < annotationUis.Count; i ++)
            {
                // Not null 
                if (  null != annotationUis[i] && annotationUis[i].gameObject.GetInstanceID() == inEvent.targetInstanceId  )
                {
                    targetIndex = i;
                    targetAnnotationToDelete = annotationUis[i].gameObject;
                    Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAnnotationUi] Target Game Object found, index : " + targetIndex);
                    break;
                }
            }

            // If found the target
            if(null != targetAnnotationToDelete)
            {
                if ( null != curOnHandAnnotation && curOnHandAnnotation.gameObject == targetAnnotationToDelete )
                {
                    Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAnnotationUi] The target Game Object is also current annotation, set current to null");
                    curOnHandAnnotation = null;
                }
                annotationUis.RemoveAt(targetIndex);
                // Unity's Destroy is deferred to the end of the frame, but the entry is already
                // out of the list, so later lookups in this frame no longer see it.
                Destroy(targetAnnotationToDelete);
            }
        }

        // Close the indicated annotation ui by guid
        public void CloseAnnotationByGuid(string guid)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAnnotationByGuid] AnnotationGuid: " + guid);
            for(int i = 0; i < annotationUis.Count; i++)
            {
                if(annotationUis[i].GetGuid() == guid)
                {
                    annotationUis[i].Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Handles CloseCurrentAnnotationEvent; the event's contents are not read, only the current
        /// note is closed.
        /// </summary>
        private void CloseCurrentAnnotation(VRMeeting.Events.Annotation.CloseCurrentAnnotationEvent inEvent)
        {
            if (null != curOnHandAnnotation)
            {
                curOnHandAnnotation.Close();
            }
            else
            {
                Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][CloseCurrentAnnotation] No current annotation");
            }
        }

        /// <summary>
        /// Works on an array copy so the loop is unaffected if closing a note changes
        /// annotationUis. Each note except the current one is closed without informing the server.
        /// </summary>
        public void CloseAllLocalAnnotationsExcepCurrent()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAllLocalAnnotationsExcepCurrent] count : " + annotationUis.Count);
            NORVATECNewAnnotationMenuController[] annotationUisTemp = annotationUis.ToArray();

            for (int i = 0; i < annotationUisTemp.Length; i++)
            {
                bool isCloseAllowed = true;
                if (null != curOnHandAnnotation)
                {
                    if (annotationUisTemp[i] == curOnHandAnnotation)
                    {
                        Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAllLocalAnnotationsExcepCurrent] i : " + i + ", this is current one, cannot close");
                        isCloseAllowed = false;
                    }
                }

                if (null != annotationUisTemp[i] && isCloseAllowed)
                {
                    Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAllLocalAnnotationsExcepCurrent] Try to close GUID : " + annotationUisTemp[i].GetGuid());
                    annotationUisTemp[i].CloseWithoutInformServer();
                }
            }
        }

        /// <summary>
        /// Collects the data ids of notes whose ownerId equals the local user's profile id and
        /// sends them in one delete request with the current file room token. Local notes are not
        /// closed here. On success an annotation message goes to all network targets. If no note is
        /// owned locally, no request is sent.
        /// </summary>
        public void CloseAllSelfAnnotations()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAllSelfAnnotations][Enter]");
            List<long> selfIdsToDelete = new List<long>();
            for (int i = 0; i < annotationUis.Count; i++)
            {
                // If the annotation is created by self
                if (annotationUis[i].DataModel.GetData().ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAllSelfAnnotations] Self owned annotation, id : " + annotationUis[i].DataModel.GetData().id);
                    selfIdsToDelete.Add(annotationUis[i].DataModel.GetData().id);
                }
            }

            // Returns early so an empty id array is never sent to the service.
            if (selfIdsToDelete.Count <= 0)
            {
                Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAllSelfAnnotations][Leave] No self owned annotations");
                return;
            }

            VRMeeting.Session.DeleteAnnotationDatasInputModel inputData = new VRMeeting.Session.DeleteAnnotationDatasInputModel();
            inputData.ids = selfIdsToDelete.ToArray();
            inputData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            VrMeetingWebServiceHelperForAnnotation tempHelper = new VrMeetingWebServiceHelperForAnnotation();
            tempHelper.DeleteAnnotationDatasRequest(inputData, 
                (string inStr) =>
                {
                    Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAllSelfAnnotations] DeleteAnnotationDatasRequest complete");
                    // Runs only after the server confirms the delete; on failure nothing is
                    // broadcast and only the error is logged.
                    VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendAnnotationMessage(CommonComponent.NetworkTargets.ALL);
                },
                (string inErr) =>
                {
                    Debug.LogError("[NORVATECNewAnnotationsLayoutHandler][CloseAllSelfAnnotations] DeleteAnnotationDatasRequest failed, err : " + inErr);
                });

            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][CloseAllSelfAnnotations][Leave]");
        }

        /// <summary>
        /// Applies the grab permission for one hand to every live note, including notes created
        /// later by reconciliation only through its own parameters.
        /// </summary>
        public void SetAllAnnotationAllowGrab(CommonComponent.Hand inHand, bool inAllow)
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][SetAllAnnotationAllowGrab] inHand : " + inHand + ", allow : " + inAllow);
            for(int i = 0; i < annotationUis.Count; i ++)
            {
                if(null != annotationUis[i])
                {
                    annotationUis[i].SetAllowGrabForHand(inHand, inAllow);
                }
            }
        }

        /// <summary>
        /// Collects notes flagged as being edited by someone else whose editingUserId is non-empty
        /// and does not match any online user. Returns a new array that is empty when none qualify.
        /// </summary>
        public NORVATECNewAnnotationMenuController[] GetAnnotationsWhichEditorOffline()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetAnnotationsWhichEditorOffline][Enter]");
            List<NORVATECNewAnnotationMenuController> res = new List<NORVATECNewAnnotationMenuController>();
            res.Clear();
            for (int i = 0; i < annotationUis.Count; i++)
            {
                if ( null != annotationUis[i] && annotationUis[i].IsEditingByOther )
                {
                    string tempEditorId = annotationUis[i].DataModel.GetData().editingUserId;
                    if ( !string.IsNullOrEmpty(tempEditorId) && !IsOnlineUserId(tempEditorId) )
                    {
                        Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetAnnotationsWhichEditorOffline] tempEditorId : " + tempEditorId + " is offline, annotation id : " + annotationUis[i].DataModel.GetData().guid);
                        res.Add(annotationUis[i]);
                    }
                }
            }
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetAnnotationsWhichEditorOffline][Leave]");
            return res.ToArray();
        }

        /// <summary>
        /// An empty id is never online. Otherwise it matches when an online user's non-empty
        /// profile id appears anywhere inside inUserId. For example, "user-42" counts as online if
        /// a user with id "42" is online. A null online list means nobody is online.
        /// </summary>
        private bool IsOnlineUserId(string inUserId)
        {
            if(string.IsNullOrEmpty(inUserId))
            {
                return false;
            }

            VRMeeting.Users.User[] onlineUsers = VRMeetingDataManager.instance.UsersData.AllOnlineUsers;
            if(null != onlineUsers)
            {
                for(int i = 0; i < onlineUsers.Length; i ++)
                {
                    if(null != onlineUsers[i] && !string.IsNullOrEmpty(onlineUsers[i].Profile.Id) && inUserId.Contains(onlineUsers[i].Profile.Id))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #region Destroy
        /// <summary>
        /// Destroying this component also destroys every note it tracks.
        /// </summary>
        private void OnDestroy()
        {
            ForceDestroyAllAnnotations();
        }

        /// <summary>
        /// Destroys the current note first, because it may not be in annotationUis, then every
        /// listed note, then empties the list. Afterwards the registry and current reference are
        /// both empty.
        /// </summary>
        public void ForceDestroyAllAnnotations()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][ForceDestroyAllAnnotations][Enter]");
            if(null != curOnHandAnnotation )
            {
                Destroy(curOnHandAnnotation.gameObject);
                curOnHandAnnotation = null;
            }

            if(null != annotationUis)
            {
                for (int i = 0; i < annotationUis.Count; i++)
                {
                    if (null != annotationUis[i])
                    {
                        Destroy(annotationUis[i].gameObject);
                    }
                }
                annotationUis.Clear();
            }
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][ForceDestroyAllAnnotations][Leave]");
        }

        #endregion

        /// <summary>
        /// Counts notes whose ownerId equals the local user's profile id. IsPublished is not
        /// checked. Returns 0 when the list is empty.
        /// </summary>
        public int GetSelfPublishedAnnotationNum()
        {
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetSelfPublishedAnnotationNum][Enter]");
            int tempCounter = 0;
            for (int i = 0; i < annotationUis.Count; i++)
            {
                // If the annotation is created by self
                if (annotationUis[i].DataModel.GetData().ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetSelfPublishedAnnotationNum] Self owned annotation, id : " + annotationUis[i].DataModel.GetData().id);
                    tempCounter ++;
                }
            }
            Debug.Log("[NORVATECNewAnnotationsLayoutHandler][GetSelfPublishedAnnotationNum][Leave] tempCounter : " + tempCounter);
            return tempCounter;
        }
    }
}
