/*
 * Creates, tracks and tears down pod and portal objects in response to event-bus messages. On
 * enable it subscribes its handlers, collects the ViversePodPositioner objects in the scene and
 * raises one pod-show event per positioner, then deactivates everything it tracks if the PDS pod
 * setting is off. Pods and portals live in two dictionaries keyed by the instance id of the
 * spawned GameObject: show events add entries, hide events look them up by that id, and the PDS
 * setting event toggles the active state of every tracked entry. OnDisable drops the
 * subscriptions, and OnDestroy destroys the tracked objects and the positioner objects.
 */
using System.Collections.Generic;
using UnityEngine;
using CommonComponent.Logging;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.UI;
using VRMeeting.ViverseHomeUI.Events;
using VRMeeting.Events.PDS;
using CommonComponent;

namespace VRMeeting.Altatro
{
    public class ViversePortalDevice : MonoBehaviour
    {
        /// <summary>
        /// Spawned pods keyed by the pod clone's own instance id; HidePod and the status query
        /// expect callers to pass that same id.
        /// </summary>
        private Dictionary<int, ViversePodController> goIdVsPodControllerMap = new Dictionary<int, ViversePodController>();
        /// <summary>
        /// Spawned portals keyed by the portal clone's instance id, which is the goId a closing
        /// ViversePortalShowEvent must carry.
        /// </summary>
        private Dictionary<int, ViversePortalTransitionHelper> goIdVsPortalControllerMap =
            new Dictionary<int, ViversePortalTransitionHelper>();
        /// <summary>
        /// Positioners gathered on enable; null before FindPositoiners runs and again after
        /// OnDestroy.
        /// </summary>
        private ViversePodPositioner[] podPositioners;

        private void OnEnable()
        {
            Debug.Log("[ViversePortalDevice][OnEnable]");

            // Register event
            EventBus.StartListeningEvent<ViversePodShowEvent>(OnViversePodShowEvent);
            EventBus.StartListeningEvent<ViversePortalShowEvent>(OnViversePortalShowEvent);
            EventBus.StartListeningEvent<ViverseQueryPodStatusEvent>(OnViverseQueryPodStatusEvent);

            // PDS
            EventBus.StartListeningEvent<PDSPodOnOffSettingChangedEvent>(OnPDSPodOnOffSettingChangedEvent);
            
            // Must run before CreatePodsBasedOnPositioners, which reads podPositioners; the
            // subscriptions above come first so the pod-show events raised there can reach
            // OnViversePodShowEvent.
            FindPositoiners();

            // 默认生成Pod
            CreatePodsBasedOnPositioners();

            Debug.Log($"[ViversePortalDevice][OnEnable] PDSSettingsUtils.GetPod() : {PDSSettingsUtils.GetPod()}");
            // With the pod setting off, the pods just created and any tracked portals are
            // deactivated rather than destroyed, so a later PDSPodOnOffSettingChangedEvent with
            // isOn true can reactivate them.
            if (!PDSSettingsUtils.GetPod())
            {
                ForceShowAllPods(false);
                ForceShowAllPortals(false);
            }
        }

        /// <summary>
        /// Only unsubscribes; tracked pods and portals stay alive and stay in both dictionaries.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log("[ViversePortalDevice][OnDisable]");

            // Unregister event
            EventBus.StopListeningEvent<ViversePodShowEvent>(OnViversePodShowEvent);
            EventBus.StopListeningEvent<ViversePortalShowEvent>(OnViversePortalShowEvent);
            EventBus.StopListeningEvent<ViverseQueryPodStatusEvent>(OnViverseQueryPodStatusEvent);

            // PDS
            EventBus.StopListeningEvent<PDSPodOnOffSettingChangedEvent>(OnPDSPodOnOffSettingChangedEvent);
        }

        private void OnDestroy()
        {
            Debug.Log("[ViversePortalDevice][OnDestroy]");

            // Destroy devices
            var podEnumerator = goIdVsPodControllerMap.GetEnumerator();
            while (podEnumerator.MoveNext())
            {
                // Unity's overloaded null comparison also reports already destroyed objects as
                // null, so entries whose object was destroyed elsewhere are skipped.
                if (null != podEnumerator.Current.Value)
                {
                    // DestroyImmediate removes the object at once instead of at the end of the
                    // frame.
                    DestroyImmediate(podEnumerator.Current.Value.gameObject);
                }
            }

            goIdVsPodControllerMap.Clear();

            var portalEnumerator = goIdVsPortalControllerMap.GetEnumerator();
            while (portalEnumerator.MoveNext())
            {
                if (null != portalEnumerator.Current.Value)
                {
                    DestroyImmediate(portalEnumerator.Current.Value.gameObject);
                }
            }

            goIdVsPortalControllerMap.Clear();

            // Clear position
            if (null != podPositioners)
            {
                // Destroys the GameObject of each positioner gathered on enable, not only objects
                // this component spawned, then clears the slots and the array.
                for (int i = 0; i < podPositioners.Length; i++)
                {
                    DestroyImmediate(podPositioners[i].gameObject);
                    podPositioners[i] = null;
                }

                podPositioners = null;
            }
        }

        #region Events

        /// <summary>
        /// Detect viverse portal event
        /// </summary>
        /// <param name="inEvent"></param>
        private void OnViversePortalShowEvent(ViversePortalShowEvent inEvent)
        {
            Debug.Log($"[ViversePortalDevice][OnViversePortalShowEvent] show : {inEvent.show}");

            // Prefab, position, rotation and scale are used only when show is true; goId is used
            // only when show is false.
            ShowPortalEffect(inEvent.portalPerfab, inEvent.show, inEvent.showPos, inEvent.showRot, inEvent.showScale,
                inEvent.parentPodPositioner, inEvent.goId);
        }

        /// <summary>
        /// Detect viverse pod event
        /// </summary>
        /// <param name="inEvent"></param>
        private void OnViversePodShowEvent(ViversePodShowEvent inEvent)
        {
            Debug.Log($"[ViversePortalDevice][OnViversePodShowEvent] show : {inEvent.show}");

            // A show event places a new pod at the event's positioner and ignores goId; a hide
            // event uses only goId.
            if (inEvent.show)
            {
                // Show device
                ShowPod(inEvent.positioner);
            }
            else
            {
                // Hide device
                HidePod(inEvent.goId);
            }
        }

        private void OnViverseQueryPodStatusEvent(ViverseQueryPodStatusEvent inEvent)
        {
            bool isPodExist = false;
            if (goIdVsPodControllerMap.ContainsKey(inEvent.goId))
            {
                // A key whose controller was destroyed counts as absent, because the Unity null
                // comparison reports it as null.
                isPodExist = null != goIdVsPodControllerMap[inEvent.goId];
            }

            // The answer goes back as a separate event rather than a return value, and it is
            // raised whether or not the pod exists.
            EventBus.TriggerEvent(new ViverseReturnPodStatusEvent(isPodExist));
        }

        #endregion //Events

        #region Private functions
        /// <summary>
        /// 根据事件生产display entry effect
        /// </summary>
        /// <param name="inShow"></param>
        /// <param name="inPos"></param>
        /// <param name="inRot"></param>
        /// <param name="inPositioner"></param>
        private void ShowPortalEffect(GameObject portalPrefab, bool inShow, Vector3 inPos, Vector3 inRot, Vector3 inScale, ViversePodPositioner inPositioner, int inGoId)
        {
            Debug.Log($"[ViversePortalDevice][ShowPortalEffect] inShow : {inShow}, pos : {inPos}, rot : {inRot}, scale : {inScale}");

            if (inShow)
            {
                // Each show event clones the prefab anew, so showing twice yields two portals
                // under two different ids.
                var tempPortal = Instantiate(portalPrefab);
                if (null != tempPortal)
                {
                    var newPortalController = tempPortal.GetComponent<ViversePortalTransitionHelper>();
                    if (null != newPortalController)
                    {
                        // The parent positioner is set before the portal is registered and placed.
                        newPortalController.ParentPodPositioner = inPositioner;

                        // The key is the new clone's instance id, so the closing path needs that
                        // id, not the prefab's.
                        if (goIdVsPortalControllerMap.ContainsKey(tempPortal.GetInstanceID()))
                        {
                            // Destroy the controller, since the hash table should only contain the latest one.
                            DestroyImmediate(goIdVsPortalControllerMap[tempPortal.GetInstanceID()].gameObject);
                            goIdVsPortalControllerMap.Remove(tempPortal.GetInstanceID());
                        }

                        Debug.Log($"[ViversePortalDevice][ShowPortalEffect] Add portal id : {tempPortal.GetInstanceID()} to portal map");
                        // For example, a clone with instance id 1234 is stored under 1234, and a
                        // later event with show false and goId 1234 destroys it.
                        goIdVsPortalControllerMap.Add(tempPortal.GetInstanceID(), newPortalController);

                        tempPortal.transform.position = inPos;
                        // The rotation arrives as Euler angles in degrees and is converted to a
                        // quaternion; position is in world space, scale is local.
                        tempPortal.transform.rotation = Quaternion.Euler(inRot);
                        tempPortal.transform.localScale = inScale;

                    }
                    else
                    {
                        // A clone without the transition helper is never registered; Destroy
                        // removes it at the end of the frame.
                        Destroy(tempPortal);
                        Debug.LogError("[ViversePortalDevice][ShowPortalEffect] Create portal failed, please check the prefab viversePortalTemplate linking");
                    }
                }
                else
                {
                    Debug.LogError("[ViversePortalDevice][ShowPortalEffect] Create portal failed, please check the prefab viversePortalTemplate linking");
                }
            }
            else
            {
                Debug.Log($"[ViversePortalDevice][ShowPortalEffect] Try to close portal go id : {inGoId}");

                // Unknown ids are ignored silently, whereas HidePod logs an error for them.
                if (goIdVsPortalControllerMap.ContainsKey(inGoId))
                {
                    // Uses deferred Destroy here, unlike the DestroyImmediate used on creation and
                    // teardown.
                    Destroy(goIdVsPortalControllerMap[inGoId].gameObject);
                    goIdVsPortalControllerMap.Remove(inGoId);
                }
            }
        }

        /// <summary>
        /// Show the pod at certain positions
        /// </summary>
        /// <param name="inPositioner"></param>
        private void ShowPod(ViversePodPositioner inPositioner)
        {
            // Without a positioner no pod is created; the agenda is asked to show instead.
            if (null == inPositioner)
            {
                EventBus.TriggerEvent(new ShowOrHideAgendaEvent(true));
                return;
            }

            Debug.Log($"[ViversePortalDevice][ShowPod][Enter] inPositioner, pos : {inPositioner.transform.position}, rot : {inPositioner.transform.rotation.eulerAngles}");

            // The pod comes from the template held by VRMeetingPrefabManager, so that instance
            // must exist when a pod is shown.
            var tempPod = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viversePodTemplate);
            if (null != tempPod)
            {
                var tempPodController = tempPod.GetComponent<ViversePodController>();
                if (null != tempPodController)
                {
                    if (goIdVsPodControllerMap.ContainsKey(tempPod.GetInstanceID()))
                    {
                        // Destroy the controller, since the hash table should only contain the latest one.
                        Destroy(goIdVsPodControllerMap[tempPod.GetInstanceID()]);
                        goIdVsPodControllerMap.Remove(tempPod.GetInstanceID());
                    } 
                    // Registered under the clone's instance id before it is placed.
                    goIdVsPodControllerMap.Add(tempPod.GetInstanceID(),  tempPodController);

                    // Show and update the location
                    tempPodController.ShowAtPositioner(inPositioner);
                }
                else
                {
                    Destroy(tempPod);
                    Debug.LogError("[ViversePortalDevice][ShowPod] Create pod failed, is the pod prefab setup correctly?");
                }
            }
            else
            {
                Debug.LogError("[ViversePortalDevice][ShowPod] Create pod failed, is the pod prefab setup correctly?");
            }

            Debug.Log($"[ViversePortalDevice][ShowPod][Leave]");
        }

        /// <summary>
        /// Hide the pod based on the instance id
        /// </summary>
        /// <param name="inGoId"></param>
        private void HidePod(int inGoId)
        {
            Debug.Log($"[ViversePortalDevice][HidePod][Enter]");

            if (goIdVsPodControllerMap.ContainsKey(inGoId))
            {
                // Hiding is left to the controller; this method does not destroy the pod object,
                // it only forgets it, so ForceShowAllPods and OnDestroy no longer reach it
                // afterwards.
                goIdVsPodControllerMap[inGoId].Hide();
                goIdVsPodControllerMap.Remove(inGoId);
            }
            else
            {
                // Also reached when a show event's placeholder goId of 0 is sent back as a hide
                // request, since no pod is stored under 0.
                Debug.LogError($"[ViversePortalDevice][HidePod] Unable to find the pod, goid : {inGoId}");
            }

            Debug.Log($"[ViversePortalDevice][HidePod][Leave]");
        }


        /// <summary>
        /// FindObjectsOfType returns only active positioners and yields an empty array when none
        /// exist, in which case no pods are created; the loop merely logs each position.
        /// </summary>
        private void FindPositoiners()
        {
            Debug.Log($"[ViversePortalDevice][FindPositoiners][Enter]");

            // Find positioners
            podPositioners = FindObjectsOfType<ViversePodPositioner>();
            if (null != podPositioners)
            {
                for (int i = 0; i < podPositioners.Length; i++)
                {
                    Debug.Log(
                        $"[ViversePortalDevice][FindPositoiners] pod positioner : {podPositioners[i].transform.position.x}, {podPositioners[i].transform.position.y}, {podPositioners[i].transform.position.z}");
                }
            }

            Debug.Log($"[ViversePortalDevice][FindPositoiners][Leave]");
        }

        /// <summary>
        /// Create the pod based on the available positioners
        /// </summary>
        private void CreatePodsBasedOnPositioners()
        {
            Debug.Log($"[ViversePortalDevice][CreatePodsBasedOnPositioners][Enter]");

            if (null != podPositioners)
            {
                for (int i = 0; i < podPositioners.Length; i++)
                {
                    // The goId of 0 is a placeholder, as show events ignore it; with three
                    // positioners this raises three events and yields three pods.
                    EventBus.TriggerEvent(new ViversePodShowEvent(true, podPositioners[i], 0));
                }
            }

            Debug.Log($"[ViversePortalDevice][CreatePodsBasedOnPositioners][Leave]");
        }

        private void ForceShowAllPods(bool inShow)
        {
            Debug.Log($"[ViversePortalDevice][ForceShowAllPods][Enter] inShow : {inShow}");

            // Show or hide pods
            var podEnumerator = goIdVsPodControllerMap.GetEnumerator();
            // Only entries already in the map are affected; pods shown after this call are not
            // toggled by it.
            while (podEnumerator.MoveNext())
            {
                if (null != podEnumerator.Current.Value)
                {
                    podEnumerator.Current.Value.gameObject.SetActive(inShow);
                }
            }
            Debug.Log($"[ViversePortalDevice][ForceShowAllPods][Leave]");
        }

        private void ForceShowAllPortals(bool inShow)
        {
            Debug.Log($"[ViversePortalDevice][ForceShowAllPortals] inShow : {inShow}");
            // Show or hide portals
            var portalEnumerator = goIdVsPortalControllerMap.GetEnumerator();
            // Like the pod loop, destroyed entries are skipped by the Unity null comparison, and
            // portals opened later keep their own state.
            while (portalEnumerator.MoveNext())
            {
                if (null != portalEnumerator.Current.Value)
                {
                    portalEnumerator.Current.Value.gameObject.SetActive(inShow);
                }
            }
            Debug.Log($"[ViversePortalDevice][ForceShowAllPortals][Leave]");
        }

        private void OnPDSPodOnOffSettingChangedEvent(PDSPodOnOffSettingChangedEvent inEvent)
        {
            Debug.Log($"[ViversePortalDevice][OnPDSPodOnOffSettingChangedEvent] isOn : {inEvent.isOn}");
            // The same flag drives both maps, so pods and portals are always switched together.
            ForceShowAllPods(inEvent.isOn);
            ForceShowAllPortals(inEvent.isOn);
        }

        #endregion //Private functions
    }
}
