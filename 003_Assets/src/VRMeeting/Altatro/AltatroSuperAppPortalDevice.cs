/*
 * Keeps one reusable super-app portal object for the scene and drives it from event-bus messages
 * that open, close, hide or move it to another room. Start instantiates the portal prefab once and
 * hides it, and CreateAltatroPortal reuses that instance, or builds a new one when the field is
 * null, before activating it and handing it the model and session data. OnEnable subscribes the
 * handlers and registers a pause callback, and OnDisable undoes the same set. OnEnable also loads
 * a local deeplink config from streaming assets, and only inside that load's callback requests the
 * server deeplink settings, so the merge step already sees the local values. The server result,
 * merged with local overrides, is published as an update event, and when the reply can't be used
 * the local data is published instead if it loaded.
 */
using System;
using UnityEngine;


using VRMeeting.Data;
using VRMeeting.Multiplayer;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.DynamicSession;

using VRMeeting.Altatro.Events;

namespace VRMeeting.Altatro
{
    public class AltatroSuperAppPortalDevice : MonoBehaviour
    {
        /// <summary>
        /// Name of the streaming-assets text file passed to LoadStreamingAssetsTextConfig; its text
        /// is parsed with JsonUtility as an AltatroHomeDeeplinkSettingsModel.
        /// </summary>
        private const string LOCAL_DEEPLINK_CONFIG_FILENAME = "PosterDeepLinkConfig.txt";

        /// <summary>
        /// The single portal controller this device drives. It is set in Start or lazily in
        /// CreateAltatroPortal, and the get-portals callbacks deactivate it and set it to null,
        /// which makes the next CreateAltatroPortal instantiate a fresh object.
        /// </summary>
        private AltatroSuperAppPortalController currentPortal = null;
        /// <summary>
        /// Parsed local deeplink config. It is reset to null at the start of every load and stays
        /// null when the file is empty or the JSON fails to parse, so both deeplink callbacks check
        /// for null before falling back to it or merging it.
        /// </summary>
        private AltatroHomeDeeplinkSettingsModel localDeeplinkConfigData = null;

        private void Start()
        {
            // Instantiating here means a later open only has to activate and configure the
            // existing object; the template is hidden straight away below.
            GameObject tempPortalObj = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.AltatrorelatedPrefabsCategory.altatroSuperAppPortalTemplate);
            if (null != tempPortalObj)
            {
                currentPortal = tempPortalObj.GetComponent<AltatroSuperAppPortalController>();
                if (null != currentPortal)
                {
                    Debug.Log("[AltatroSuperAppPortalDevice][Start]: create portal template");
                    // Stays hidden until CreateAltatroPortal sets it active.
                    currentPortal.gameObject.SetActive(false);
                }
                else
                {
                    Debug.LogError("[AltatroSuperAppPortalDevice][Start]: unable to get AltatroSuperAppPortalController from portal template");
                    // A prefab without the controller is destroyed rather than left in the scene;
                    // currentPortal stays null, so CreateAltatroPortal retries the instantiation
                    // on the first open.
                    UnityEngine.Object.Destroy(tempPortalObj);
                }
            }
            else
            {
                Debug.LogError("[AltatroSuperAppPortalDevice][Start]: unable to create portal template");
            }

        }
        private void OnEnable()
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnEnable]");

            // Every subscription made in OnEnable has a matching StopListeningEvent in OnDisable.
            // Adding a listener in one place without the other would leave a handler attached
            // while the component is disabled.
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Altatro.Events.AltatroOpenSuperAppPortalEvent>(OnAltatroOpenSuperAppPortalEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Altatro.Events.AltatroCloseSuperAppPortalEvent>(OnAltatroCloseSuperAppPortalEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Altatro.Events.AltatroHideSuperAppPortalEvent>(OnAltatroHideSuperAppPortalEvent);

            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerRequestToGetPortalDataEvent>(OnVRMeetingMultiplayerRequestToGetPortalDataEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);

            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Altatro.Events.AltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent>(OnAltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent);

            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                // The same priority value and delegate are passed to
                // UnregisterApplicationPauseCallback in OnDisable, so both must change together.
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.SelfPDSContentWindow, OnAppPause);
            }

            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                Debug.Log("[AltatroSuperAppPortalDevice][OnEnable] Personal office room creator join the room, need to delete existed portal");
            }

            #region transit to other room
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Altatro.Events.AltatroUseSuperAppPortalTransitToOtherRoomEvent>(OnAltatroUseSuperAppPortalTransitToOtherRoomEvent);
            
            // The server request is issued from inside the load callback, so
            // localDeeplinkConfigData is already set, or known to be null, before
            // OnGetDeeplinkSettingsRequestComplete merges it. This runs on every enable, so
            // re-enabling the component reloads the file and fetches the settings again.
            LoadLocalDeeplinkSettings(() => {
                GetDeeplinkSettingsRequest();
            });
            #endregion
        }
        private void OnDisable()
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnDisable]");

            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Altatro.Events.AltatroOpenSuperAppPortalEvent>(OnAltatroOpenSuperAppPortalEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Altatro.Events.AltatroCloseSuperAppPortalEvent>(OnAltatroCloseSuperAppPortalEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Altatro.Events.AltatroHideSuperAppPortalEvent>(OnAltatroHideSuperAppPortalEvent);

            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerRequestToGetPortalDataEvent>(OnVRMeetingMultiplayerRequestToGetPortalDataEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent>(OnPlayerReJoinedRoomEvent);

            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Altatro.Events.AltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent>(OnAltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent);

            if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.SelfPDSContentWindow, OnAppPause);
            }

            #region transit to other room
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Altatro.Events.AltatroUseSuperAppPortalTransitToOtherRoomEvent>(OnAltatroUseSuperAppPortalTransitToOtherRoomEvent);
            #endregion
        }
        #region Deep Link
        /// <summary>
        /// Opens a portal from the event's model and session data, with auto transit off and the
        /// event's telemetry index passed through.
        /// </summary>
        private void OnAltatroOpenSuperAppPortalEvent(VRMeeting.Altatro.Events.AltatroOpenSuperAppPortalEvent inEvent)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnAltatroOpenSuperAppPortalEvent][Enter]");

            OpenSuperAppPortal(inEvent.data, false, inEvent.telemetryIndex, inEvent.sessionData);

            Debug.Log("[AltatroSuperAppPortalDevice][OnAltatroOpenSuperAppPortalEvent][Leave]");
        }
        #endregion


        /// <summary>
        /// Closes any visible portal, then configures the controller through CreateAltatroPortal
        /// with the new data. Only the transit handler passes isAutoTransit as true.
        /// </summary>
        private void OpenSuperAppPortal(AltatroSuperAppPortalModel inData, bool isAutoTransit, string inTelemetryIndex, DynamicSessionData inSessionData = null)
        {
            #region close current portal
            // Close is called only for a portal that is active and not already closing. A hidden
            // template from Start, or a portal that is mid-close, is left as it is.
            if (null != currentPortal && !currentPortal.IsClosing && currentPortal.gameObject.activeSelf)
            {
                if (null == currentPortal || string.IsNullOrEmpty(currentPortal.WebGuid))
                {
                    Debug.LogError("[AltatroSuperAppPortalDevice][OpenSuperAppPortal] No current portal or portal has no GUID");
                }

                // CreateAltatroPortal reuses this same controller when the field is set, so Close
                // is issued before SetupData replaces its data.
                currentPortal.Close();
            }
            #endregion

            // inData must not be null, because its Password is read right after this call.
            CreateAltatroPortal(inData, isAutoTransit, inTelemetryIndex, inSessionData);

            if (!string.IsNullOrEmpty(inData.Password))
            {
                Debug.Log("[AltatroSuperAppPortalDevice][OpenSuperAppPortal] The portal has passwprd, others need to see it, so need to save data to server");
            }

        }

        /// <summary>
        /// Reuses currentPortal when it is set and otherwise instantiates the template. If the
        /// prefab or its controller is missing, the method returns early with currentPortal left
        /// null and nothing configured. The default arguments let OnGetPortalsInRoomRequestComplete
        /// pass only the model.
        /// </summary>
        private void CreateAltatroPortal(AltatroSuperAppPortalModel inData, bool inIsAutoTransit = false, string inTelemetryIndex = "", DynamicSessionData inSessionData = null)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][CreateAltatroPortal][Enter]");

            if (null == currentPortal)
            {
                Debug.Log("[AltatroSuperAppPortalDevice][CreateAltatroPortal] altatroPortal is null, create it");

                GameObject tempPortalObj = UnityEngine.Object.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.AltatrorelatedPrefabsCategory.altatroSuperAppPortalTemplate);
                if (null == tempPortalObj)
                {
                    Debug.LogError("[AltatroSuperAppPortalDevice][CreateAltatroPortal] Unable to create game object from prefab settings, please check AltatrorelatedPrefabsCategory");
                    return;
                }

                currentPortal = tempPortalObj.GetComponent<AltatroSuperAppPortalController>();
                if (null == currentPortal)
                {
                    Debug.LogError("[AltatroSuperAppPortalDevice][CreateAltatroPortal] Unable to get AltatroSuperAppPortalController, please check the prefab");
                    UnityEngine.Object.Destroy(tempPortalObj);
                    return;
                }
            }

            // Detaches the portal to the scene root and resets its local scale to one, so the size
            // no longer depends on any former parent's transform.
            currentPortal.gameObject.transform.SetParent(null);
            currentPortal.gameObject.transform.localScale = Vector3.one;

            // Activation comes before SetupData and the telemetry index, so a template that Start
            // left hidden becomes visible here and receives its data while active.
            currentPortal.gameObject.SetActive(true);

            if (null == inSessionData)
            {
                // A null session only logs a warning, and SetupData still receives the null.
                Debug.LogWarning("[AltatroSuperAppPortalDevice][CreateAltatroPortal] inSessionData == null");
            }
            currentPortal.SetupData(inData, inIsAutoTransit, inSessionData);
            // Set after SetupData. Transit opens pass an empty string, and server-loaded portals
            // get the default empty string as well.
            currentPortal.TelemetryIndex = inTelemetryIndex;

            Debug.Log("[AltatroSuperAppPortalDevice][CreateAltatroPortal][Leave]");
        }
        /// <summary>
        /// Also called directly by the rejoin and pause handlers. Closes the portal if one exists
        /// and isn't already closing, then raises the closed notification in every case, even when
        /// there is no portal.
        /// </summary>
        private void OnAltatroCloseSuperAppPortalEvent(VRMeeting.Altatro.Events.AltatroCloseSuperAppPortalEvent inEvent)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnAltatroCloseSuperAppPortalEvent]");

            if (null != currentPortal && !currentPortal.IsClosing)
            {
                currentPortal.Close();
            }

            // Raised whether or not a portal existed or Close was called, so listeners get the
            // notification in every case.
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Altatro.Events.AltatroInformBtnsPortalClosedEvent());

            if (null == currentPortal || string.IsNullOrEmpty(currentPortal.WebGuid))
            {
                Debug.LogError("[AltatroSuperAppPortalDevice][OnAltatroCloseSuperAppPortalEvent] No current portal or portal has no GUID");
            }
        }
        /// <summary>
        /// Hides the portal by moving it to y = -9999 while keeping its x and z, rather than
        /// deactivating it. For example, (2, 1.5, 4) becomes (2, -9999, 4), and the object stays
        /// active.
        /// </summary>
        private void OnAltatroHideSuperAppPortalEvent(VRMeeting.Altatro.Events.AltatroHideSuperAppPortalEvent inEvent)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnAltatroHideSuperAppPortalEvent]");

            if (null != currentPortal)
            {
                currentPortal.transform.position = new Vector3(currentPortal.transform.position.x, -9999.0f, currentPortal.transform.position.z);
            }
        }

        #region transit to other room
#pragma warning disable CS0618 // Type or member is obsolete
        private void OnAltatroUseSuperAppPortalTransitToOtherRoomEvent(AltatroUseSuperAppPortalTransitToOtherRoomEvent inEvent)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnAltatroUseSuperAppPortalTransitToOtherRoomEvent][Enter]");

            OpenSuperAppPortal(inEvent.data, true, "", inEvent.dynamicSessionData);
            
            Debug.Log("[AltatroSuperAppPortalDevice][OnAltatroUseSuperAppPortalTransitToOtherRoomEvent][Leave]");
        }

        
#pragma warning restore CS0618 // Type or member is obsolete
        #endregion

        #region Create portal in current room
        /// <summary>
        /// Parses the server reply into portal server data and hands it to the current portal.
        /// Nothing is stored when there is no current portal, and the raw text is logged when
        /// parsing gives no object.
        /// </summary>
        private void OnCreatePortalInRoomRequestComplete(string inStr)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnCreatePortalInRoomRequestComplete][Enter]");

            AltatroSuperAppPortalServerData tempData = JsonUtility.FromJson<AltatroSuperAppPortalServerData>(inStr);

            if (null != tempData)
            {
                if (null != currentPortal)
                {
                    currentPortal.SetServerData(tempData);

                    // The multiplayer request is sent only after the server data is stored on the
                    // controller.
                    VRMeetingMultiplayerManager.instance.SendRequestToGetAltatroPortalDataMessage();
                }
            }
            else
            {
                Debug.LogError("[AltatroSuperAppPortalDevice][OnCreatePortalInRoomRequestComplete] Unable to convert json str to AltatroSuperAppPortalServerData, raw str : " + inStr);
            }

            Debug.Log("[AltatroSuperAppPortalDevice][OnCreatePortalInRoomRequestComplete][Leave]");
        }
        private void OnCreatePortalInRoomRequestError(string inErr)
        {
            Debug.LogError("[AltatroSuperAppPortalDevice][OnCreatePortalInRoomRequestError][Enter] inErr : " + inErr);

            if (null != currentPortal)
            {
                // Only deactivates the portal. The reference is kept, so a later open reuses this
                // object.
                currentPortal.gameObject.SetActive(false);
            }

            Debug.Log("[AltatroSuperAppPortalDevice][OnCreatePortalInRoomRequestError][Leave]");
        }
        #endregion


        #region Delete portal in current room
        /// <summary>
        /// A successful delete sends the same multiplayer portal-data request as a successful
        /// create, without parsing the reply.
        /// </summary>
        private void OnDeletePortalInRoomRequestComplete(string inStr)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnDeletePortalInRoomRequestComplete][Enter] inStr : " + inStr);

            VRMeetingMultiplayerManager.instance.SendRequestToGetAltatroPortalDataMessage();

            Debug.Log("[AltatroSuperAppPortalDevice][OnDeletePortalInRoomRequestComplete][Leave]");
        }
        private void OnDeletePortalInRoomRequestError(string inErr)
        {
            Debug.LogError("[AltatroSuperAppPortalDevice][OnDeletePortalInRoomRequestError][Enter] inErr : " + inErr);

            Debug.Log("[AltatroSuperAppPortalDevice][OnDeletePortalInRoomRequestError][Leave]");
        }
        #endregion

        /// <summary>
        /// Deactivates the local portal and drops the reference without destroying the object, so
        /// the next open instantiates a new one. The first server portal's guid is logged only when
        /// the array, its first element and the guid are all present.
        /// </summary>
        private void OnGetPortalsWhenJoinRoomRequestComplete(string inStr)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnGetPortalsWhenJoinRoomRequestComplete][Enter]");

            GetAltatroSuperAppPortalsReturnData tempData = JsonUtility.FromJson<GetAltatroSuperAppPortalsReturnData>(inStr);

            if (null != tempData)
            {
                if (null != currentPortal)
                {
                    currentPortal.gameObject.SetActive(false);
                    currentPortal = null;
                }

                if (null != tempData.portals && tempData.portals.Length > 0 && null != tempData.portals[0] && !string.IsNullOrEmpty(tempData.portals[0].guid))
                {
                    Debug.Log("[AltatroSuperAppPortalDevice][OnGetPortalsWhenJoinRoomRequestComplete] Try to delete portal : " + tempData.portals[0].guid);
                }
            }
            else
            {
                Debug.LogError("[AltatroSuperAppPortalDevice][OnGetPortalsWhenJoinRoomRequestComplete] Convert json string to GetAltatroSuperAppPortalsReturnData failed, raw str : " + inStr);
            }

            Debug.Log("[AltatroSuperAppPortalDevice][OnGetPortalsWhenJoinRoomRequestComplete][Leave]");
        }
        /// <summary>
        /// Replaces the local portal with the first portal in the server list and ignores any
        /// others.
        /// </summary>
        private void OnGetPortalsInRoomRequestComplete(string inStr)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnGetPortalsInRoomRequestComplete][Enter]");

            GetAltatroSuperAppPortalsReturnData tempData = JsonUtility.FromJson<GetAltatroSuperAppPortalsReturnData>(inStr);

            if (null != tempData)
            {
                if (null != currentPortal)
                {
                    currentPortal.gameObject.SetActive(false);
                    // Clearing the field makes CreateAltatroPortal instantiate a new object
                    // instead of reusing this one; the old object stays in the scene, inactive.
                    currentPortal = null;
                }

                if (null != tempData.portals && tempData.portals.Length > 0)
                {
                    // Called with only the model, so auto transit is off, the telemetry index is
                    // empty, and the null session triggers the warning in CreateAltatroPortal.
                    CreateAltatroPortal(tempData.portals[0].ConvertToPortalModel());
                    // CreateAltatroPortal leaves currentPortal null when the prefab or its
                    // controller is missing, which is the case logged below.
                    if (null != currentPortal)
                    {
                        // The server data is applied after SetupData, and the same element's
                        // openedByUi flag is then broadcast.
                        currentPortal.SetServerData(tempData.portals[0]);

                        CommonComponent.EventBus.TriggerEvent(new AltatroGotServerOpenPortalByUiEvent(tempData.portals[0].openedByUi));
                    }
                    else
                    {
                        Debug.LogError("[AltatroSuperAppPortalDevice][OnGetPortalsInRoomRequestComplete] currentPortal is null, might be create portal failed");
                    }
                }
                else
                {
                    Debug.Log("[AltatroSuperAppPortalDevice][OnGetPortalsInRoomRequestComplete] No portal data in this room");
                }
            }
            else
            {
                Debug.LogError("[AltatroSuperAppPortalDevice][OnGetPortalsInRoomRequestComplete] Convert json string to GetAltatroSuperAppPortalsReturnData failed, raw str : " + inStr);
            }

            Debug.Log("[AltatroSuperAppPortalDevice][OnGetPortalsInRoomRequestComplete][Leave]");
        }
        private void OnGetPortalsInRoomRequestError(string inErr)
        {
            Debug.LogError("[AltatroSuperAppPortalDevice][OnGetPortalsInRoomRequestError] inErr : " + inErr);
        }

        #region get deeplink settings
        /// <summary>
        /// Creates a new helper for each request. The result arrives later through the two
        /// callbacks below.
        /// </summary>
        private void GetDeeplinkSettingsRequest()
        {
            Debug.Log("[AltatroSuperAppPortalDevice][GetDeeplinkSettingsRequest][Enter]");

            VrMeetingWebServiceHelperForAltatroPortal tempInstance = new VrMeetingWebServiceHelperForAltatroPortal();
            tempInstance.GetDeeplinkSettingsRequest(OnGetDeeplinkSettingsRequestComplete, OnGetDeeplinkSettingsRequestError);

            Debug.Log("[AltatroSuperAppPortalDevice][GetDeeplinkSettingsRequest][Leave]");
        }
        /// <summary>
        /// Publishes the server settings with local overrides merged in. If the reply parses to
        /// null, it publishes the local settings instead, or nothing when no local file loaded.
        /// </summary>
        private void OnGetDeeplinkSettingsRequestComplete(string inStr)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnGetDeeplinkSettingsRequestComplete][Enter]");

            AltatroHomeDeeplinkSettingsModel tempSettingsData = JsonUtility.FromJson<AltatroHomeDeeplinkSettingsModel>(inStr);
            if (null == tempSettingsData)
            {
                Debug.LogError("[AltatroSuperAppPortalDevice][OnGetDeeplinkSettingsRequestComplete] tempSettingsData is null, raw str : " + inStr);

                #region Use local data
                if(null != localDeeplinkConfigData)
                {
                    Debug.Log("[AltatroSuperAppPortalDevice][OnGetDeeplinkSettingsRequestComplete] Use local data");
                    CommonComponent.EventBus.TriggerEvent(new AltatroRequestUpdateDeeplinkSettingsEvent(localDeeplinkConfigData));
                }
                #endregion
            }
            else
            {
                #region merge from local data
                // For each non-null local entry whose OpenByUiTag the server data already
                // contains, the local values replace the server entry when the local Uri, Password
                // or IntentPackage is non-empty. For example, local {tag A, Uri "x"} with A on the
                // server is assigned; local {tag B} with all three empty leaves the server's B
                // unchanged; a local tag C that the server lacks is not added.
                if (null != localDeeplinkConfigData)
                {
                    for(int i = 0; i < localDeeplinkConfigData.Settings.Length; ++i)
                    {
                        if (null != localDeeplinkConfigData.Settings[i])
                        {
                            AltatroHomeDeeplinkSettingModel tempDeeplink = tempSettingsData.FindByUiTag(localDeeplinkConfigData.Settings[i].OpenByUiTag);
                            if (null != tempDeeplink)
                            {

                                if (!string.IsNullOrEmpty(localDeeplinkConfigData.Settings[i].Uri) || !string.IsNullOrEmpty(localDeeplinkConfigData.Settings[i].Password) || !string.IsNullOrEmpty(localDeeplinkConfigData.Settings[i].IntentPackage))
                                {
                                    tempSettingsData.AssignDataByUiTag(localDeeplinkConfigData.Settings[i]);
                                }
                            }
                        }
                    }
                }
                #endregion

                // Published both when a merge happened and when no local data was loaded.
                CommonComponent.EventBus.TriggerEvent(new AltatroRequestUpdateDeeplinkSettingsEvent(tempSettingsData));
            }

            Debug.Log("[AltatroSuperAppPortalDevice][OnGetDeeplinkSettingsRequestComplete][Leave]");
        }
        /// <summary>
        /// When the request fails, the local settings are published if they loaded. Otherwise no
        /// update event is raised at all.
        /// </summary>
        private void OnGetDeeplinkSettingsRequestError(string inErr)
        {
            Debug.LogError("[AltatroSuperAppPortalDevice][OnGetDeeplinkSettingsRequestError] inErr : " + inErr);

            #region Use local data
            if (null != localDeeplinkConfigData)
            {
                Debug.Log("[AltatroSuperAppPortalDevice][OnGetDeeplinkSettingsRequestError] Use local data");
                CommonComponent.EventBus.TriggerEvent(new AltatroRequestUpdateDeeplinkSettingsEvent(localDeeplinkConfigData));
            }
            #endregion
        }
        #endregion


        private void OnVRMeetingMultiplayerRequestToGetPortalDataEvent(VRMeeting.Events.Multiplayer.VRMeetingMultiplayerRequestToGetPortalDataEvent inEvent)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnVRMeetingMultiplayerRequestToGetPortalDataEvent][Enter]");

            Debug.Log("[AltatroSuperAppPortalDevice][OnVRMeetingMultiplayerRequestToGetPortalDataEvent][Leave]");
        }

        /// <summary>
        /// On rejoin, if the room is a personal office and the signed-in account is its creator,
        /// closes the portal through the close-event handler, which also raises the closed
        /// notification.
        /// </summary>
        private void OnPlayerReJoinedRoomEvent(VRMeeting.Events.Multiplayer.PlayerReJoinedRoomEvent inEvent)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnPlayerReJoinedRoomEvent][Enter]");
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
            {
                OnAltatroCloseSuperAppPortalEvent(new VRMeeting.Altatro.Events.AltatroCloseSuperAppPortalEvent());
            }
            Debug.Log("[AltatroSuperAppPortalDevice][OnPlayerReJoinedRoomEvent][Leave]");
        }

        /// <summary>
        /// Only a pause (true) acts, using the same personal-office creator check as rejoin. A
        /// resume (false) does nothing.
        /// </summary>
        private void OnAppPause(bool inPause)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnAppPause] inPause : " + inPause);

            if (inPause)
            {
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator))
                {
                    OnAltatroCloseSuperAppPortalEvent(new VRMeeting.Altatro.Events.AltatroCloseSuperAppPortalEvent());
                }
            }
        }

        #region load local data
        /// <summary>
        /// Clears the previous config first, so an empty file or a failed parse leaves null rather
        /// than stale settings. inCb runs inside the loader's callback after every outcome of the
        /// parse, so the server request follows once the loader calls back.
        /// </summary>
        private void LoadLocalDeeplinkSettings(CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][LoadLocalDeeplinkSettings][Enter]");

            localDeeplinkConfigData = null;

            VRMeetingDataManager.instance.LoadStreamingAssetsTextConfig(LOCAL_DEEPLINK_CONFIG_FILENAME, (string inStr) => {

                if (!string.IsNullOrEmpty(inStr))
                {
                    try
                    {
                        // If JsonUtility throws, the message and raw text are logged and the field
                        // stays null, so the null branch below logs as well.
                        localDeeplinkConfigData = JsonUtility.FromJson<AltatroHomeDeeplinkSettingsModel>(inStr);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[AltatroSuperAppPortalDevice][LoadLocalDeeplinkSettings] Exception : " + e.Message + ", raw string : " + inStr);
                    }

                    if (null != localDeeplinkConfigData && null != localDeeplinkConfigData.Settings)
                    {
                        for(int i = 0; i < localDeeplinkConfigData.Settings.Length; ++i)
                        {
                            if(null != localDeeplinkConfigData.Settings[i])
                            {
                                Debug.Log("[AltatroSuperAppPortalDevice][LoadLocalDeeplinkSettings] Settings : " + localDeeplinkConfigData.Settings[i].OpenByUiTag + ", uri : " + localDeeplinkConfigData.Settings[i].Uri);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("[AltatroSuperAppPortalDevice][LoadLocalDeeplinkSettings] localDeeplinkConfigData or localDeeplinkConfigData.Settings is null, raw str : " + inStr);
                    }
                }
                else
                {
                    Debug.Log("[AltatroSuperAppPortalDevice][LoadLocalDeeplinkSettings] No local poster deep link config file");
                }

                // Invoked after an empty file, a parse failure or a success alike, so the chained
                // server request is not skipped because of local data.
                if (null != inCb)
                {
                    inCb();
                }
            });

            Debug.Log("[AltatroSuperAppPortalDevice][LoadLocalDeeplinkSettings][Leave");
        }
        #endregion
        /// <summary>
        /// Moves the portal far out of view to (10000, -10000, 10000), then asks the controller to
        /// check CCU and transit to another room. Without a current portal it only logs and
        /// returns.
        /// </summary>
        private void OnAltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent(VRMeeting.Altatro.Events.AltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent inEvent)
        {
            Debug.Log("[AltatroSuperAppPortalDevice][OnAltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent][Enter]");

            if (null == currentPortal)
            {
                Debug.LogError("[AltatroSuperAppPortalDevice][OnAltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent] no current portal");
                return;
            }

            currentPortal.transform.position = new Vector3(10000.0f, -10000.0f, 10000.0f);

            currentPortal.CheckCcuThenTransitToOtherRoom();

            Debug.Log("[AltatroSuperAppPortalDevice][OnAltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent][Leave]");
        }
    }
}
