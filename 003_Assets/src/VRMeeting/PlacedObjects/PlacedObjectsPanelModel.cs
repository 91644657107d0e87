/*
 * Keeps the data behind a panel that lists the objects placed in a meeting room, and the actions
 * the panel's presenter can call on them. Start sets up all subscriptions first and then, one
 * frame later, sends the retrieve requests and asks for thumbnails, so the replies are heard when
 * they arrive. Each reply replaces one of nine per-type lists. Any reply, sampled over 3 frames,
 * rebuilds publicInfos and privateInfos from those lists and then fires
 * onPlacedObjectInfosRedistributed. Removal goes through dialogPayload: an Ask method stores a
 * payload, and the presenter confirms by calling ExcuteDialogPositiveAction, which must prune the
 * same info instance from both the type lists and the public/private lists.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using UniRx;
using SmartLocalization;

using VRMeeting.ObjectThumbnail;
using VRMeeting.Session;
using VRMeeting.Events.PlacedObjects;
using VRMeeting.Events.ObjectThumbnail;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.ContextMenu;
using System;


namespace VRMeeting.PlacedObjects {
    /// <summary>
    /// Is a MonoBehaviour, so every subscription is tied to this component with AddTo(this) and
    /// ends when its GameObject is destroyed.
    /// </summary>
    public class PlacedObjectsPanelModel : MonoBehaviour {
        #region Presenter Accessor
        /// <summary>
        /// Exposes the subjects only as IObservable, so the presenter can subscribe but cannot push
        /// values itself.
        /// </summary>
        internal IObservable<Unit> onThumbnailsCapturedAsObservable => onThumbnailsCaptured;
        internal IObservable<Unit> onPlacedObjectInfosRedistributedAsObservable => onPlacedObjectInfosRedistributed;
        #endregion

        #region Backing Stage Property
        /// <summary>
        /// Fires right after CaptureThumbnails sends its request, even when no capturable object
        /// was found.
        /// </summary>
        private Subject<Unit> onThumbnailsCaptured = new(); 
        /// <summary>
        /// Fires after the public/private lists are rebuilt, and after any removal has pruned them.
        /// </summary>
        private Subject<Unit> onPlacedObjectInfosRedistributed = new();

        // any type placed object info list update 
        private Subject<Unit> onAnyTypePlacedObjectInfoListUpdate = new();
        #endregion


        #region Backing System Property
        /// <summary>
        /// The currently selected info; the removal paths move it to a neighbour or to null before
        /// the item leaves the lists.
        /// </summary>
        internal ReactiveProperty<PlacedObjectInfo> focusedPlacedObjectInfo = new();
        /// <summary>
        /// True while either publicInfos or privateInfos is non-empty; it is set with forced
        /// notify, so an unchanged value is still pushed again.
        /// </summary>
        internal ReactiveProperty<bool> hasAnyPlacedObjectInfos = new();
        /// <summary>
        /// The pending confirmation dialog; null means no dialog, and both dialog actions reset it
        /// to null after running.
        /// </summary>
        internal ReactiveProperty<PlacedObjectsPanelDialogPayload> dialogPayload = new();

        /// <summary>
        /// These lists are replaced with new List instances on every redistribution, so a reference
        /// held from an earlier read will not see later changes.
        /// </summary>
        internal List<PlacedObjectInfo> publicInfos = new();
        internal List<PlacedObjectInfo> privateInfos = new();

        /// <summary>
        /// Each per-type list is replaced wholesale by the latest reply of its type, sorted by
        /// objectName.
        /// </summary>
        private List<PlacedObjectInfo> documentInfos = new();
        private List<PlacedObjectInfo> videoInfos = new();
        private List<PlacedObjectInfo> sharedModelInfos = new();
        private List<PlacedObjectInfo> imageInfos = new();
        private List<PlacedObjectInfo> webBrowserInfos = new();
        private List<PlacedObjectInfo> whiteboardInfos = new();
        private List<PlacedObjectInfo> drawlineInfos = new();
        private List<PlacedObjectInfo> annotationInfos = new();
        private List<PlacedObjectInfo> sharedScreenInfos = new();

        /// <summary>
        /// FromEvent registers a new EventBus listener per subscription, so each reply type here
        /// gets two listeners: one that stores the list and one that raises the update signal.
        /// </summary>
        private IObservable<ReturnDocumentPlacedInfosEvent> onReturnDocumentPlacedInfos =
            Observable.FromEvent<Callback<ReturnDocumentPlacedInfosEvent>, ReturnDocumentPlacedInfosEvent>(
                h => (ReturnDocumentPlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnDocumentPlacedInfosEvent>,
                EventBus.StopListeningEvent<ReturnDocumentPlacedInfosEvent>
                );
        private IObservable<ReturnVideoPlacedInfosEvent> onReturnVideoPlacedInfos =
            Observable.FromEvent<Callback<ReturnVideoPlacedInfosEvent>, ReturnVideoPlacedInfosEvent>(
                h => (ReturnVideoPlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnVideoPlacedInfosEvent>,
                EventBus.StopListeningEvent<ReturnVideoPlacedInfosEvent>
                );
        private IObservable<ReturnSharedModelPlacedInfosEvent> onReturnSharedModelPlacedInfos =
            Observable.FromEvent<Callback<ReturnSharedModelPlacedInfosEvent>, ReturnSharedModelPlacedInfosEvent>(
                h => (ReturnSharedModelPlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnSharedModelPlacedInfosEvent>,
                EventBus.StopListeningEvent<ReturnSharedModelPlacedInfosEvent>
                );
        private IObservable<ReturnImagePlacedInfosEvent> onReturnImagePlacedInfos =
            Observable.FromEvent<Callback<ReturnImagePlacedInfosEvent>, ReturnImagePlacedInfosEvent>(
                h => (ReturnImagePlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnImagePlacedInfosEvent>,
                EventBus.StopListeningEvent<ReturnImagePlacedInfosEvent>
                );
        private IObservable<ReturnWebBrowserPlacedInfosEvent> onReturnWebBrowserPlacedInfos =
            Observable.FromEvent<Callback<ReturnWebBrowserPlacedInfosEvent>, ReturnWebBrowserPlacedInfosEvent>(
                h => (ReturnWebBrowserPlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnWebBrowserPlacedInfosEvent>,
                EventBus.StopListeningEvent<ReturnWebBrowserPlacedInfosEvent>
                );
        private IObservable<ReturnWhiteboardPlacedInfosEvent> onReturnWhiteboardPlacedInfos =
            Observable.FromEvent<Callback<ReturnWhiteboardPlacedInfosEvent>, ReturnWhiteboardPlacedInfosEvent>(
                h => (ReturnWhiteboardPlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnWhiteboardPlacedInfosEvent>,
                EventBus.StopListeningEvent<ReturnWhiteboardPlacedInfosEvent>
                );
         private IObservable<ReturnDrawlinePlacedInfosEvent> onReturnDrawlinePlacedInfos =
            Observable.FromEvent<Callback<ReturnDrawlinePlacedInfosEvent>, ReturnDrawlinePlacedInfosEvent>(
                h => (ReturnDrawlinePlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnDrawlinePlacedInfosEvent>,
                EventBus.StopListeningEvent<ReturnDrawlinePlacedInfosEvent>
                );
        private IObservable<ReturnAnnotationPlacedInfosEvent> onReturnAnnotationPlacedInfos =
            Observable.FromEvent<Callback<ReturnAnnotationPlacedInfosEvent>, ReturnAnnotationPlacedInfosEvent>(
                h => (ReturnAnnotationPlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnAnnotationPlacedInfosEvent>,
                EventBus.StopListeningEvent<ReturnAnnotationPlacedInfosEvent>
                );
        private IObservable<ReturnSharedScreenPlacedInfosEvent> onReturnSharedScreenPlacedInfos =
            Observable.FromEvent<Callback<ReturnSharedScreenPlacedInfosEvent>, ReturnSharedScreenPlacedInfosEvent>(
                h => (ReturnSharedScreenPlacedInfosEvent x) => h(x),
                EventBus.StartListeningEvent<ReturnSharedScreenPlacedInfosEvent>, 		
                EventBus.StopListeningEvent<ReturnSharedScreenPlacedInfosEvent>
                );
        #endregion


        #region Backing Logic

        /// <summary>
        /// Order matters: subscriptions must exist before RetrieveAllTypePlacedObjects triggers
        /// requests, or replies raised during the trigger would be missed.
        /// </summary>
        private void Start() {
            RegisterDisposables();
            BindInfoCollectReacts();
            BindRedistributeReacts();
            // Deferring one frame lets the Start methods of other objects in the scene run before
            // the requests are sent.
            Observable.NextFrame().Subscribe(_ => {
                RetrieveAllTypePlacedObjects();
                CaptureThumbnails();
            });
        }

        /// <summary>
        /// Ties the subjects and reactive properties to this component's lifetime so they are
        /// disposed with it.
        /// </summary>
        private void RegisterDisposables() {
            onThumbnailsCaptured.AddTo(this);
            onAnyTypePlacedObjectInfoListUpdate.AddTo(this);
            onPlacedObjectInfosRedistributed.AddTo(this);
            focusedPlacedObjectInfo.AddTo(this);
            hasAnyPlacedObjectInfos.AddTo(this);
            dialogPayload.AddTo(this);
        }

        #region Broadcast
        /// <summary>
        /// Each handler replaces its list, so an empty reply clears that type, and a later reply of
        /// the same type overwrites the earlier one.
        /// </summary>
        private void BindInfoCollectReacts() {
            // DocumentPlacedInfo
            onReturnDocumentPlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnDocumentPlacedInfos]");
                // OrderBy is a stable sort, so infos with equal objectName keep the order they had
                // in the reply.
                documentInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);


            // VideoPlacedInfo
            onReturnVideoPlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnVideoPlacedInfos]");
                videoInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);


            // SharedModelPlacedInfo
            onReturnSharedModelPlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnSharedModelPlacedInfos]");
                sharedModelInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);


            // ImagePlacedInfo
            onReturnImagePlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnImagePlacedInfos]");
                imageInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);


            // WebBrowserPlacedInfo
            onReturnWebBrowserPlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnWebBrowserPlacedInfos]");
                webBrowserInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);


            // WhiteboardPlacedInfo
            onReturnWhiteboardPlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnWhiteboardPlacedInfos]");
                whiteboardInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);


            // DrawlinePlacedInfo
            onReturnDrawlinePlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnDrawlinePlacedInfos]");
                drawlineInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);

            // AnnotationPlacedInfo
            onReturnAnnotationPlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnAnnotationPlacedInfos]");
                annotationInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);

            // SharedScreenPlacedInfo
            onReturnSharedScreenPlacedInfos.Subscribe(e => {
                print("[PlacedObjectsPanelModel][onReturnSharedScreenPlacedInfos]");
                sharedScreenInfos = e.infos.OrderBy(x => x.objectName).ToList();
            })
            .AddTo(this);
        }
        #endregion


        #region Classify public private slice

        /// <summary>
        /// Splits the work in two stages so that the list assignments in BindInfoCollectReacts have
        /// already run before the rebuild reads the lists, whatever order the EventBus calls its
        /// handlers in.
        /// </summary>
        private void BindRedistributeReacts() {
            // when every uncertain points tips sync
            // "onAnyTypePlacedObjectInfoListUpdate" will "OnNext" (= emit "uncertain" signal)
            Observable.Merge(
                onReturnDocumentPlacedInfos.AsUnitObservable(),
                onReturnVideoPlacedInfos.AsUnitObservable(),
                onReturnSharedModelPlacedInfos.AsUnitObservable(),
                onReturnImagePlacedInfos.AsUnitObservable(),
                onReturnWebBrowserPlacedInfos.AsUnitObservable(),
                onReturnWhiteboardPlacedInfos.AsUnitObservable(),
                onReturnDrawlinePlacedInfos.AsUnitObservable(),
                onReturnAnnotationPlacedInfos.AsUnitObservable(),
                onReturnSharedScreenPlacedInfos.AsUnitObservable()
            )
            .Subscribe(_ => {
                // Raised for every reply; a burst of replies collapses into one rebuild through
                // SampleFrame below.
                onAnyTypePlacedObjectInfoListUpdate.OnNext(new Unit());
            })
            .AddTo(this);


            // when every uncertain points tips sync in "onAnyTypePlacedObjectInfoListUpdate"
            // a bool value will "eventually" emit,
            // notify presenter show button mode or info mode

            // "receive signal -> sample 3 frame -> emit data" to ensure every uncertain points tips sync
            onAnyTypePlacedObjectInfoListUpdate
            .SampleFrame(3)
            .Subscribe(_ => {
                // SampleFrame(3) emits at most once per 3-frame window and only when a signal
                // arrived in it, so nine replies in the same frames cause a single rebuild.
                print("[PlacedObjectsPanelModel][Redistribute]");
                // everyType is a lazy query that is walked twice, once for each Where; order is by
                // type (document first, shared screen last) and then by name inside each type.
                var everyType = GetEveryTypeInfos().SelectMany(x => x);
                // Each info lands in exactly one list by isPublic; for example documents [A
                // public, B private] and videos [C public] give public [A, C] and private [B].
                publicInfos = everyType.Where(x => x.isPublic).ToList();
                privateInfos = everyType.Where(x => !x.isPublic).ToList();

                // Tells the presenter to redraw from the freshly assigned lists.
                onPlacedObjectInfosRedistributed.OnNext(new Unit());
            })
            .AddTo(this);


            // ObserveEveryValueChanged polls both counts every frame and emits only when a count
            // changes; CombineLatest starts emitting once both have produced a value, e.g. public
            // 0 and private 2 gives true.
            Observable.CombineLatest(
                this.ObserveEveryValueChanged(x => x.publicInfos.Count),
                this.ObserveEveryValueChanged(x => x.privateInfos.Count),
                (publicCount, privateCount) =>
                {
                    // Both counts must be zero for false, which is the case where the presenter is
                    // told nothing is placed.
                    return publicCount > 0 || privateCount > 0;
                }
            )
            .Subscribe(hasAnyPlacedObjectInfos.SetValueAndForceNotify)
            .AddTo(this);
        }

        #endregion

        /// <summary>
        /// Sends five retrieve requests over the EventBus; the answers come back through the Return
        /// events subscribed in BindInfoCollectReacts.
        /// </summary>
        private void RetrieveAllTypePlacedObjects() {
            print("[PlacedObjectsPanelModel][RetrieveAllTypePlacedObjects]");
            EventBus.TriggerEvent(new RetrieveContentWindowPlacedInfosEvent());
            EventBus.TriggerEvent(new RetrieveSharedModelPlacedInfosEvent());
            EventBus.TriggerEvent(new RetrieveWhiteboardPlacedInfosEvent());
            EventBus.TriggerEvent(new RetrieveDrawlinePlacedInfosEvent());
            EventBus.TriggerEvent(new RetrieveAnnotationPlacedInfosEvent());
        }

        #region Capture Thumbnails
        /// <summary>
        /// The ContextMenu attribute also lets this run by hand from the component's menu in the
        /// Unity editor.
        /// </summary>
        [ContextMenu("CaptureThumbnails")]
        internal void CaptureThumbnails() {
            print("[PlacedObjectsPanelModel][CaptureThumbnails]");
            // Only infos that are IGameObjectRef, whose gameObject passes Unity's != null check
            // (which also excludes destroyed objects), and that carry an IThumbnailCapturable
            // component are sent for thumbnail generation.
            EventBus.TriggerEvent(new GenerateObjectThumbnailsEvent(
                GetEveryTypeInfos().SelectMany(x => x)
                .Select(x => x as IGameObjectRef)
                .Where(goRef => goRef != null)
                .Select(x => x.gameObject)
                .Where(go => go != null)
                .Select(x => x.GetComponent<IThumbnailCapturable>())
                .Where(thumbnailCapturable => thumbnailCapturable != null)
                .ToList()
            ));
            // Raised right after the request is triggered, without waiting for any thumbnail
            // result.
            onThumbnailsCaptured.OnNext(new Unit());
        }
        #endregion

        #region PlacedObjectsDialog Func

        #region Dialog
        /// <summary>
        /// Runs the stored confirm action, if any, and then clears the payload so the dialog
        /// closes; an action that stored a new payload would have it cleared here.
        /// </summary>
        internal void ExcuteDialogPositiveAction() {
            dialogPayload.Value?.positiveAction?.Invoke();
            dialogPayload.Value = null;
        }

        /// <summary>
        /// Same as the positive path, but with the cancel action; both Ask methods pass null for
        /// it, so cancelling only clears the payload.
        /// </summary>
        internal void ExcuteDialogNegativeAction() {
            dialogPayload.Value?.negativeAction?.Invoke();
            dialogPayload.Value = null;

        }
        #endregion

        #region Remove Func
        /// <summary>
        /// Stores a confirmation dialog whose title, content and button texts are passed as
        /// localization keys; nothing is removed until the presenter confirms.
        /// </summary>
        internal void AskToRemoveAllPublicObjects() {
            this.dialogPayload.Value = new PlacedObjectsPanelDialogPayload(
                "STRING_PlacedObjects_DialogTitle_RemoveAllPublicObjects",
                "STRING_PlacedObjects_DialogContent_RemoveAllPublicObjects",
                "STRING_PlacedObjects_Button_RemoveAll",
                "STRING_BtnHint_Cancel",
                () => {

                    // Remove events are emitted while publicInfos still holds every item, before
                    // the records are pruned below.
                    publicInfos.ForEach(x => {
                        x.EmitRemoveEvent();
                    });
                    // if has private infos, focus to the first private one
                    // otherwise, focus to null
                    focusedPlacedObjectInfo.Value = privateInfos.Count > 0 ? privateInfos[0] : null;


                    // remove item by item from the tail
                    // (avoid always moving memory)
                    int count = publicInfos.Count;
                    // Walking from the tail keeps each index valid, because
                    // RemoveRecordAndResourcesInEveryTypeOfPlacedObject also removes the item from
                    // publicInfos itself; with 3 items, i = 2, 1, 0 each reads an item that still
                    // exists.
                    for (int i = count - 1; i >= 0; --i) {
                        // Also prunes the per-type lists, so the next 3-frame rebuild does not
                        // bring these infos back.
                        RemoveRecordAndResourcesInEveryTypeOfPlacedObject(publicInfos[i]);
                    }


                    // disappear the button
                    onPlacedObjectInfosRedistributed.OnNext(new Unit());


                    #region Send "ClearContentRoomDataRequest" to Service Manager
                    {
                        // Only the public removal clears the room's content on the web service;
                        // the private path below has no such request.
                        print("[PlacedObjectsPanelModel][SendClearContentRoomDataRequest]");
                        // Room id and token come from the current session's file room data; the
                        // reply is only logged, and the local records are already removed whatever
                        // the service answers.
                        var tWebAPIHelper = new VrMeetingWebServiceHelper();
                        var req = new RetrieveContentRoomData();
                        req.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
                        req.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                        tWebAPIHelper.ClearContentRoomDataRequest(
                            req,
                            resp => {
                                print("[PlacedObjectsPanelModel][SendClearContentRoomDataRequest] Done");
                            },
                            err => {
                                print($"[PlacedObjectsPanelModel][SendClearContentRoomDataRequest] Err: {err}");
                            }
                        );
                    }
                    #endregion
                },
                null);
        }

        /// <summary>
        /// Mirrors the public removal for private infos, focusing the first public info afterwards,
        /// without any web service request.
        /// </summary>
        internal void AskToRemoveAllPrivateObjects() {
            this.dialogPayload.Value = new PlacedObjectsPanelDialogPayload(
                "STRING_PlacedObjects_DialogTitle_RemoveAllPrivateObjects",
                "STRING_PlacedObjects_DialogContent_RemoveAllPrivateObjects",
                "STRING_PlacedObjects_Button_RemoveAll",
                "STRING_BtnHint_Cancel",
                () => {

                    privateInfos.ForEach(x => {
                        x.EmitRemoveEvent();
                    });
                    // if has public infos, focus to the first public one
                    // otherwise, focus to null
                    focusedPlacedObjectInfo.Value = publicInfos.Count > 0 ? publicInfos[0] : null;

                    // remove item by item from the tail
                    // (avoid always moving memory)
                    int count = privateInfos.Count;
                    // Iterates from the tail for the same reason as the public loop, since each
                    // call shrinks privateInfos.
                    for (int i = count - 1; i >= 0; --i) {
                        RemoveRecordAndResourcesInEveryTypeOfPlacedObject(privateInfos[i]);
                    }


                    // disappear the button
                    onPlacedObjectInfosRedistributed.OnNext(new Unit());

                },
                null);
        }

        /// <summary>
        /// The content is formatted now, so the dialog shows the name focused when it was opened; a
        /// null focus fills the {0} placeholder with an empty string.
        /// </summary>
        internal void AskToRemoveFocusedPlacedObject() {
            var focusedInfoName = focusedPlacedObjectInfo.Value?.objectName;
            var formattedContent = string.Format(
                LanguageManager.Instance.GetTextValue("STRING_PlacedObjects_DialogContent_RemoveObject"),
                focusedInfoName);

            this.dialogPayload.Value = new PlacedObjectsPanelDialogPayload(
                "STRING_PlacedObjects_DialogTitle_RemoveObject",
                formattedContent,
                "STRING_AddressBook_Common_Remove_Button",
                "STRING_BtnHint_Cancel",
                () => {
                    // The confirm action reads the focus again when it runs, so it removes
                    // whatever is focused at confirm time, and does nothing if the focus became
                    // null.
                    if (focusedPlacedObjectInfo.Value != null) {
                        RemoveTargetInfoAndRelatedObject(focusedPlacedObjectInfo.Value);
                    }
                },
                null);
        }

        /// <summary>
        /// Emits the object's remove event, moves the focus, prunes all records and then tells the
        /// presenter to redraw.
        /// </summary>
        private void RemoveTargetInfoAndRelatedObject(PlacedObjectInfo info) {
            // emit remove event to remove related Game object
            info.EmitRemoveEvent();


            // specify the next info to be focused
            PlacedObjectInfo FindNextInfoToBeFocused(PlacedObjectInfo willRemoved) {
                // Runs before the item is removed, so the index refers to the list still holding
                // it.
                PlacedObjectInfo nextInfoToBeFocused = null;
                // variable for cache count
                int publicCount = publicInfos.Count;
                int privateCount = privateInfos.Count;

                // Prefers the right neighbour, then the left, then the first item of the other
                // list; e.g. public [A, B, C]: removing B picks C, removing C picks B, and
                // removing A when it is alone picks privateInfos[0] or null.
                if (publicInfos.Contains(willRemoved)) {
                    var i = publicInfos.IndexOf(willRemoved);
                    // try right
                    var hasRight = (i + 1) < publicCount;
                    // try left
                    var hasLeft = (i - 1) >= 0;

                    nextInfoToBeFocused = hasRight
                        ? publicInfos[i + 1]
                        : hasLeft ? publicInfos[i - 1] : null;

                    // switch to next list
                    if (nextInfoToBeFocused == null && privateCount > 0) {
                        nextInfoToBeFocused = privateInfos[0];
                    }
                }
                else if (privateInfos.Contains(willRemoved)) {
                    // Same search inside privateInfos, falling back to the first public info.
                    var i = privateInfos.IndexOf(willRemoved);
                    // try right
                    var hasRight = (i + 1) < privateCount;
                    // try left
                    var hasLeft = (i - 1) >= 0;

                    nextInfoToBeFocused = hasRight
                        ? privateInfos[i + 1]
                        : hasLeft ? privateInfos[i - 1] : null;

                    // switch to next list
                    if (nextInfoToBeFocused == null && publicCount > 0) {
                        nextInfoToBeFocused = publicInfos[0];
                    }
                }

                // Null when the removed info was the last one in both lists, or when it was in
                // neither list.
                return nextInfoToBeFocused;
            }

            // The focus is set before pruning, so the new selection is never the removed item.
            focusedPlacedObjectInfo.Value = FindNextInfoToBeFocused(info);
            RemoveRecordAndResourcesInEveryTypeOfPlacedObject(info);
            onPlacedObjectInfosRedistributed.OnNext(new Unit());
        }

        /// <summary>
        /// Removes one info from every list it is recorded in and asks for its thumbnail to be
        /// disposed.
        /// </summary>
        private void RemoveRecordAndResourcesInEveryTypeOfPlacedObject(PlacedObjectInfo info) {
            // 1. remove the given item from records (every type infos & public/private infos)
            #region Records
            void RemoveInfoInSingleList(List<PlacedObjectInfo> list) {
                // RemoveAll drops every entry that compares equal to info with ==, so a duplicated
                // entry is removed as well.
                if (list.Contains(info)) {
                    list.RemoveAll(x => x == info);
                }
            }

            RemoveInfoInSingleList(publicInfos);
            RemoveInfoInSingleList(privateInfos);

            // ToObservable over a plain list emits synchronously, so all nine type lists are
            // pruned before this method continues.
            GetEveryTypeInfos()
            .ToObservable()
            .Subscribe(RemoveInfoInSingleList);
            #endregion

            // 2. check resources and ask to remove
            if (info is IGameObjectRef goRef) {
                // Only an info that is an IGameObjectRef with an IThumbnailCapturable component
                // has a thumbnail to dispose; otherwise the method just returns.
                var thumbnailCapturable = goRef.gameObject.GetComponent<IThumbnailCapturable>();
                if (thumbnailCapturable == null)
                    return;
                EventBus.TriggerEvent(new DisposeObjectThumbnailsEvent(new List<IThumbnailCapturable> { thumbnailCapturable }));
            }

        }

        /// <summary>
        /// The outer list is new on each call, but the inner lists are the live fields, so removing
        /// through them changes this model's state; this order sets the order of publicInfos and
        /// privateInfos.
        /// </summary>
        private List<List<PlacedObjectInfo>> GetEveryTypeInfos() {
            return new List<List<PlacedObjectInfo>>()
            {
                documentInfos,
                videoInfos,
                sharedModelInfos,
                imageInfos,
                webBrowserInfos,
                whiteboardInfos,
                drawlineInfos,
                annotationInfos,
                sharedScreenInfos
            };
        }
        #endregion

        #region Navigation Func
        /// <summary>
        /// Opens the roles and permission panel first, then destroys this panel through Close.
        /// </summary>
        internal void BackToRolesAndPermissionPanel() {
            EventBus.TriggerEvent(new OpenRolesAndPermissionPanelEvent());
            Close();
        }

        /// <summary>
        /// Only triggers the destroy event; the panel's removal is carried out by whoever listens
        /// for it.
        /// </summary>
        internal void Close() {
            EventBus.TriggerEvent(new DestroyPlacedObjectsListPanelEvent());
        }
        #endregion

        #region Model Transform Func

        /// <summary>
        /// Only a focused SharedModelPlacedInfo opens the model transform menu on its gameObject
        /// and then destroys this panel; any other focus, including null, only logs an error.
        /// </summary>
        internal void ExcuteModelTransformAction() {
            Debug.Log($"[PlacedObjectsPanelModel][ExcuteModelTransformAction][Enter]");
            if (this.focusedPlacedObjectInfo.Value is SharedModelPlacedInfo info) {
                Debug.Log($"[PlacedObjectsPanelModel][ExcuteModelTransformAction] focusedPlacedObjectInfo is SharedModelPlacedInfo");
                EventBus.TriggerEvent(new OpenModelTransformMenuEvent(info.gameObject));
                EventBus.TriggerEvent(new DestroyPlacedObjectsListPanelEvent());
            }
            else {
                Debug.LogError($"[PlacedObjectsPanelModel][ExcuteModelTransformAction] focusedPlacedObjectInfo is not SharedModelPlacedInfo");
            }
            Debug.Log($"[PlacedObjectsPanelModel][ExcuteModelTransformAction][Leave]");
        }
        #endregion



        #endregion
        #endregion
    }
}
