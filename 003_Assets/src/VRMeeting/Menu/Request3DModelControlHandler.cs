/*
 * Handles the multiplayer messages that let another participant request, receive, cancel or give
 * up shared control (co-ownership) of a 3D model. Each handler resolves the model through
 * deviceRef.FindSharedModel, updates the model's co-owner data and its ModelControl UI, and raises
 * ModelRequestControlStatusChangedEvent so request buttons refresh. The owner's client decides on
 * requests: it rejects them, reports that a request is already pending, or shows an accept/reject
 * prompt, and it removes a co-owner when they give up control. The requester's client reacts to
 * accept, reject and already-pending replies by hiding its waiting UI and clearing requestingUser.
 * A request is only offered to the owner while the co-owner set is empty, so requests from anyone
 * else are refused while a co-owner exists.
 */
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.ModelInteraction;
using VRMeeting.Multiplayer;
using static VRMeeting.Menu.ModelViewingDevice;
using VRMeeting.Menu.MenuInterface;
using VRMeeting.Users;
using VRMeeting.Gizmo3D;
using UnityEngine.SceneManagement;
using CommonComponent;

namespace VRMeeting.Menu
{
    public partial class ModelViewingDevice : MonoBehaviour
    {
        /// <summary>
        /// This class is used to handle the request 3D model control event.
        /// </summary>
        internal partial class Request3DModelControlHandler {
            
            /// <summary>
            /// I received a request to control a 3d model, and check if I am the owner, if yes, show UI to accept or reject. 
            /// <VRMeetingMultiplayerRequestControl3dModelEvent>
            /// </summary>
            /// <param name="inEvent">inEvent.modelId is tghe model id that I can re-create the model</param>
            private void OnVRMeetingMultiplayerRequestControl3DModelEvent(VRMeetingMultiplayerRequestControl3DModelEvent inEvent)
            {
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent][Enter]");
                // A null event is ignored without any reply.
                if (null == inEvent)
                {
                    Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent][Leave]");
                    return;
                }

                // Every later branch depends on this lookup; an unknown id is answered with a
                // rejection at the end.
                SharedModel model = deviceRef.FindSharedModel(inEvent.modelId);
                if (model != null)
                {
                    ///Handle the request if I am the owner
                    if (model.metadata.modelControlOwner == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        // The prompt path is only reached while there is no co-owner; otherwise
                        // the else branch below handles the request.
                        if (model.metadata.modelCoOwnerData.IsCoOwnerEmpty())
                        {
                            Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent]" +
                                      " I am the owner, and no co-owner now, show UI to select accept or reject");
                            // The requester must be an online user; if they are not found, only an
                            // error is logged and no reply is sent.
                            VRMeeting.Users.User requestUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(inEvent.requesterId);
                            
                            if(requestUser != null)
                            {
                                // When the local setting disallows permission requests, the owner
                                // replies with the reason "NotAllow" and no prompt is shown.
                                bool tempAllowPermissionRequest = PDSSettingsUtils.GetAllowPermissionRequest();
                                if(!tempAllowPermissionRequest)
                                {
                                    VRMeetingMultiplayerManager.instance.Send3DModelRejectRequestControlMessage(inEvent.modelId, model.metadata.modelControlOwner, inEvent.requesterId, "NotAllow");
                                    Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent][Leave] tempAllowPermissionRequest : " + tempAllowPermissionRequest);
                                    return;
                                }

                                // If the model has no ModelControl, only an error is logged; the
                                // requester receives no reply from this branch.
                                if (null == model.ModelControlRef)
                                {
                                    Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] ModelControl not found! modelID: " + model.ID);
                                }
                                else if (model.ModelControlRef.IsRequestControlUiShowing())
                                {
                                    Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] Already showing the request control UI, igore the following request");
                                    // Only one prompt is shown at a time. A second requester is
                                    // told a request is already pending; the one being shown is
                                    // not replaced.
                                    VRMeetingMultiplayerManager.instance.SendUnderRequestingControl3DModelMessage(model.ID, inEvent.requesterId);
                                }
                                else
                                {
                                    // 這個時間點上要悄悄記錄著，是誰正在請求
                                    model.ModelControlRef.ShowSomeoneRequestControlUi(true, requestUser.Profile.Id);
                                }
                            }
                            else
                            {
                                Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] Unable to find the user data of the requester, id : " + inEvent.requesterId);
                            }
                        }
                        else
                        {
                            // With a co-owner already set, a repeat request from that same
                            // co-owner only logs a warning. Any other requester is rejected with
                            // the reason "hasOtherCoOwner".
                            Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] Current co-owner : " +  model.metadata.modelCoOwnerData.coOwnerIds);
                            if (model.metadata.modelCoOwnerData.HasCoOwnerId(inEvent.requesterId))
                            {
                                Debug.LogWarning("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] Requester is already a co-owner, but got his/her request again!");
                            }
                            else
                            {
                                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] There is another co-owner already, reject the request");
                                VRMeetingMultiplayerManager.instance.Send3DModelRejectRequestControlMessage(inEvent.modelId, model.metadata.modelControlOwner, inEvent.requesterId, "hasOtherCoOwner");
                            }
                        }
                    }
                    ///If I am not the owner
                    else
                    {
                        // Non-owner clients record who is requesting so their own request buttons
                        // can reflect the pending request after the status event.
                        Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] Not model owner, disable the \"request btn\"");
                        model.metadata.modelCoOwnerData.requestingUser = inEvent.requesterId;
                        EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(model.ID));
                    }
                }
                else
                {
                    Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] SharedModel not found, model id : " + inEvent.modelId );
                    // An unknown model id is answered with a rejection that carries an empty owner
                    // id and the reason "hasOtherCoOwner".
                    VRMeetingMultiplayerManager.instance.Send3DModelRejectRequestControlMessage(inEvent.modelId, "", inEvent.requesterId, "hasOtherCoOwner");
                }
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent][Leave]");
            }
            
            /// <summary>
            /// 跟 Server 詢問是否有 3d model 的 control 被授權給被做為 co-owner 的 user(以removeCoOwnerById() 實作)，
            /// 有的話，對 model 取得控制，取得之後，就會發現 該 user 不再是 co-owner 也不再是 owner ，但可以在 isModelCoOwnerEmpty flag 看到他是空的， 用這樣重新讓下一個人可以成為 co-owner ，但不覆差掉 owner 的權限
            /// <VRMeetingMultiplayerUnRequestControl3dModelEvent>
            /// </summary>
            /// <param name="inEvent">inEvent.modelId is tghe model id that I can re-create the model</param>
            private void OnVRMeetingMultiplayerUnRequestControl3DModelEvent(VRMeetingMultiplayerUnRequestControl3DModelEvent inEvent)
            {
                // Runs on the owner's client when a co-owner gives up control: it removes that
                // co-owner locally, updates sync, and persists the change to the server.
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControl3DModelEvent][Enter]");
                if (null == inEvent)
                {
                    Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControlContentWindowEvent][Leave]");
                    return;
                }
                SharedModel model = deviceRef.FindSharedModel(inEvent.modelId);
                if (model != null)
                {
                    // 原本是自己，或甚至是主動取消的話，就進入“取消分享”流程
                    if (model.metadata.modelControlOwner == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControl3DModelEvent] I am owner, co-owner gives up the control");
                        // An empty requester id is logged as an error, and the co-owner data is
                        // left unchanged.
                        if (!string.IsNullOrEmpty(inEvent.requesterId))
                        {
                            if ( model.metadata.modelCoOwnerData.HasCoOwnerId(inEvent.requesterId))
                            {

                                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControl3DModelEvent] 3D Model id : " + inEvent.modelId + ", remove co-owner : " + inEvent.requesterId);
                                // Order matters: remove locally, then tell the sync manager
                                // whether the co-owner set is now empty, then push the data to the
                                // server. Only a successful save raises the status event and asks
                                // other clients to refresh; a failure is only logged, and the
                                // local removal stays in place.
                                model.metadata.modelCoOwnerData.RemoveCoOwnerId(inEvent.requesterId);
                                
                                // 委託給上傳 side 去執行
                                VRMeetingMultiplayerTransformSyncManager.instance.UpdateCoOwner(model.ID.ToString(), model.metadata.modelCoOwnerData.IsCoOwnerEmpty());
                                model.UpdateRequesterDataToServer(delegate (string inStr)
                                {
                                    Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControl3DModelEvent] UpdateRequesterDataToServer complete");
                                    EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(model.ID));
                                    VRMeetingMultiplayerManager.instance.SendAskToRefresh3DModelDataMessage();
                                }, delegate (string inErr)
                                {
                                    Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControl3DModelEvent] Remove co-owner failed, err : " + inErr);
                                });
                                
                            }
                            else
                            {
                                Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControl3DModelEvent] modelCoOwnerData has no CoOwnerId: " + inEvent.requesterId);
                            }
                        }
                        else
                        {
                            Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControl3DModelEvent] Requester id is null or empty");
                        }
                    }
                    else
                    {
                        // Messages about models owned by someone else are logged and ignored.
                        Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] model id : " + inEvent.modelId + " is not Mine.");
                    }
                }
                else
                {
                    Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerRequestControl3DModelEvent] SharedModel not found, model id : " + inEvent.modelId);
                }
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnRequestControlContentWindowEvent][Leave]");
            }

            /// <summary>
            /// The owner accept my request
            /// </summary>
            /// <param name="inEvent"></param>
            private void OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent(VRMeetingMultiplayerAcceptRequestControl3dModelEvent inEvent)
            {
                // Runs on the requester's client. It hides the waiting UI, clears the pending
                // requester and adds the requester id as co-owner. There is no ownership check
                // here, and a missing model returns right after logging.
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent]");
                SharedModel model = deviceRef.FindSharedModel(inEvent.modelId);
                if (null == model)
                {
                    Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent] SharedModel not found, model id : " + inEvent.modelId);
                    return;
                }
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent] Set CoOwner: " + inEvent.requesterId);
                ShowWaitingRequestControlUi(false, model);
                model.metadata.modelCoOwnerData.requestingUser = string.Empty;
                model.metadata.modelCoOwnerData.AddCoOwnerId(inEvent.requesterId);
                EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(model.ID));
            }
            
            /// <summary>
            /// The requester cancels the request
            /// </summary>
            /// <param name="inEvent"></param>
            private void OnVRMeetingMultiplayerCancelRequestControl3DModelEvent(VRMeetingMultiplayerCancelRequestControl3DModelEvent inEvent)
            {
                // The owner hides the accept/reject prompt for that requester. Every client with
                // the model, owner or not, then clears requestingUser and raises the status event.
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerCancelRequestControl3DModelEvent][Enter]");
                SharedModel model = deviceRef.FindSharedModel(inEvent.modelId);
                if (null == model)
                {
                    Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent][Leave] SharedModel not found, model id : " + inEvent.modelId);
                    return;
                }

                if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == model.metadata.modelControlOwner)
                {
                    Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent] I am the owner, requester cancel the request");
                    if (null == model.ModelControlRef)
                    {
                        Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerAcceptRequestControl3dModelEvent] ModelControl not found! modelID: " + model.ID);
                    }
                    else
                    {
                        model.ModelControlRef.ShowSomeoneRequestControlUi(false, inEvent.requesterId);
                    }

                }
                else
                {
                    Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerCancelRequestControl3DModelEvent] Not model owner, requester cancel the request");
                }
                // Clearing this for owners and non-owners alike re-enables request buttons once
                // the status event is handled.
                model.metadata.modelCoOwnerData.requestingUser = string.Empty;

                EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(model.ID));
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerCancelRequestControl3DModelEvent][Leave]");
            }

            /// <summary>
            /// The owner reject my request to co-own the 3d model control, usually because he already has a co-owner
            /// </summary>
            /// <param name="inEvent"></param>
            private void OnVRMeetingMultiplayerRejecRequestControl3dModelEvent(VRMeetingMultiplayerRejectRequestControl3DModelEvent inEvent)
            {
                // The rejection reason is only logged; the requester side returns to its idle
                // state the same way whatever the reason.
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRejecRequestControl3dModelEvent][Enter] reason: " + inEvent.reason);
                SharedModel model = deviceRef.FindSharedModel(inEvent.modelId);
                if (null == model)
                {
                    Debug.LogError("[Request3DModelControlHandler][OnVRMeetingMultiplayerRejecRequestControl3dModelEvent][Leave] SharedModel not found, model id : " + inEvent.modelId);
                    return;
                }
                ShowWaitingRequestControlUi(false, model);
                model.metadata.modelCoOwnerData.requestingUser = string.Empty;
                EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(model.ID));

                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerRejecRequestControl3dModelEvent][Leave]");
            }

            #region Context Menu Under Request For Control 3D Model UI
            /// <summary>
            /// Resolves the model's ModelControl and hides its waiting-for-approval UI. It returns
            /// quietly when the shared model or its control is missing.
            /// </summary>
            void ShowWaitingRequestControlUi(bool inShow, SharedModel sharedModel)
            {
                if (null == sharedModel)
                {
                    Debug.Log("[Request3DModelControlHandler][ShowWaitingRequestControlUi] sharedModel is null");
                    return;
                }

               ModelControl modelControl = sharedModel.ModelControlRef;
                if (null == modelControl)
                {
                    Debug.Log("[Request3DModelControlHandler][ShowWaitingRequestControlUi] modelControl is null");
                    return;
                }

                modelControl.ShowWaitingRequestControlUi(false);
            }

            /// <summary>
            /// The owner tell me the co-owner is under requesting the control, the request btn need to be diables
            /// </summary>
            /// <param name="inEvent"></param>
            private void OnVRMeetingMultiplayerUnderRequestingControl3DModelEvent(VRMeetingMultiplayerUnderRequestingControl3DModelEvent inEvent)
            {
                // Runs on the requester's client when the owner reports that another request is
                // already pending. It hides the waiting UI and clears requestingUser, and an
                // unknown model id is ignored.
                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnderRequestingControl3DModelEvent][Enter] modelId : " + inEvent.modelId);
                SharedModel model = deviceRef.FindSharedModel(inEvent.modelId);
                if (model != null)
                {
                    ShowWaitingRequestControlUi(false, model);
                    model.metadata.modelCoOwnerData.requestingUser = string.Empty;
                    EventBus.TriggerEvent(new ModelRequestControlStatusChangedEvent(model.ID));
                }

                Debug.Log("[Request3DModelControlHandler][OnVRMeetingMultiplayerUnderRequestingControl3DModelEvent][Leave]");
            }
            #endregion
        }
    }
}
