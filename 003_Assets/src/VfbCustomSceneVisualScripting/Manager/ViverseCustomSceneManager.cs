/*
 * Turns marker objects placed in a custom scene into working runtime features. While enabled, the
 * component subscribes to eighteen EventBus event types. Each handler reads the event's game
 * object and returns if it is null. Otherwise it adds components to that object, creates objects
 * beside or under it, or replaces it with a prefab instance loaded from Resources or taken from
 * VRMeetingPrefabManager. Four counters persist across events: one caps the number of big screens,
 * and three give portal, deep-link and transfer buttons sequential indices. The time-line,
 * area-trigger and interact-button handlers share SetInteractReaction, which maps each reaction
 * description to a component stored on the target object's parent through
 * GetOrAddReactionComponent.
 */
using CommonComponent;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using VfbCustomSceneVisualScripting.Events;
using VfbCustomSceneVisualScripting.Models;
using VfbCustomSceneVisualScripting.Scripts;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.ExpressiveAvatar;
using VRMeeting.Interact;
using VRMeeting.PDSBigScreen;
using VRMeeting.RoomSubregion;
using VRMeeting.Table;
using VRMeeting.Table.FixedChair;
using VRMeeting.Teleport;
using VRMeeting.Altatro.Bulletin;
using VRMeeting.Altatro.CustomScene;
using VRMeeting.Altatro.Portal;

namespace VfbCustomSceneVisualScripting.Manager
{
    /// <summary>
    /// Every handler is private and is reached only through the EventBus subscriptions below; the
    /// static GetOrAddReactionComponent is the one member other types in the assembly can call.
    /// </summary>
    public class ViverseCustomSceneManager : ManagerComponent<ViverseCustomSceneManager>
    {
        /// <summary>
        /// Counts big screens whose prefab carried a PDSBigScreenController; OnAddBigScreen stops
        /// at 3. Nothing in this class lowers it, so the cap covers every screen this instance has
        /// handled.
        /// </summary>
        private int bigScreenCount = 0;

        /// <summary>
        /// Next index passed to SetIndex on a portal button's normal helper. It advances only after
        /// all required components of the instantiated prefab are found, and no early return
        /// follows, so successful portal buttons get contiguous indices 0, 1, 2 and so on.
        /// </summary>
        private int portalBtnCount = 0;

        /// <summary>
        /// Next CustomSceneDirectLinkData.index. It is taken right after the null check on the
        /// event object, before the prefab is loaded, so an event that returns early afterwards
        /// still consumes an index.
        /// </summary>
        private int deeplinkBtnCount = 0;

        /// <summary>
        /// Next CustomSceneTransferData.index. It is incremented only as the last step of
        /// OnAddTransferButton, so only fully set-up transfer buttons consume an index.
        /// </summary>
        private int transferBtnCount = 0;

        /// <summary>
        /// Subscribes one handler per event type. Each subscription has a matching
        /// StopListeningEvent call in OnDisable with the same method group, so disabling the
        /// component detaches all eighteen handlers.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<AddTeleportArea>(OnAddTeleportArea);
            EventBus.StartListeningEvent<AddNonTeleportArea>(OnAddNonTeleportArea);
            EventBus.StartListeningEvent<AddSpawLocation>(OnAddSpawLocation);
            EventBus.StartListeningEvent<AddBigScreen>(OnAddBigScreen);
            EventBus.StartListeningEvent<AddSeat>(OnAddSeat);
            EventBus.StartListeningEvent<AddChairStyle>(OnAddChairStyle);
            EventBus.StartListeningEvent<AddSubRegion>(OnAddSubRegion);
            EventBus.StartListeningEvent<AddRoomSoundSetting>(OnAddRoomSoundSetting);
            EventBus.StartListeningEvent<AddPortalButton>(OnAddPortalButton);
            EventBus.StartListeningEvent<AddDeepLinkButton>(OnAddDeepLinkButton);
            EventBus.StartListeningEvent<AddTransferButton>(OnAddTransferButton);
            EventBus.StartListeningEvent<AddBulletin>(OnAddBulletin);
            EventBus.StartListeningEvent<AddDecoWall>(OnAddDecoWall);
            EventBus.StartListeningEvent<AddTimeLineEvent>(OnAddTimeLineEvent);
            EventBus.StartListeningEvent<AddAreaTrigger>(OnAddAreaTrigger);
            EventBus.StartListeningEvent<AddInteractButton>(OnAddInteractButton);
            EventBus.StartListeningEvent<AddPolygonStreamModel>(OnAddPolygonStreamModel);
            EventBus.StartListeningEvent<AddMiniMapFloor>(OnAddMiniMapFloor);
        }

        /// <summary>
        /// Keep these calls in step with OnEnable; each removal names the same handler method that
        /// was added there.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<AddTeleportArea>(OnAddTeleportArea);
            EventBus.StopListeningEvent<AddNonTeleportArea>(OnAddNonTeleportArea);
            EventBus.StopListeningEvent<AddSpawLocation>(OnAddSpawLocation);
            EventBus.StopListeningEvent<AddBigScreen>(OnAddBigScreen);
            EventBus.StopListeningEvent<AddSeat>(OnAddSeat);
            EventBus.StopListeningEvent<AddChairStyle>(OnAddChairStyle);
            EventBus.StopListeningEvent<AddSubRegion>(OnAddSubRegion);
            EventBus.StopListeningEvent<AddRoomSoundSetting>(OnAddRoomSoundSetting);
            EventBus.StopListeningEvent<AddPortalButton>(OnAddPortalButton);
            EventBus.StopListeningEvent<AddDeepLinkButton>(OnAddDeepLinkButton);
            EventBus.StopListeningEvent<AddTransferButton>(OnAddTransferButton);
            EventBus.StopListeningEvent<AddBulletin>(OnAddBulletin);
            EventBus.StopListeningEvent<AddDecoWall>(OnAddDecoWall);
            EventBus.StopListeningEvent<AddTimeLineEvent>(OnAddTimeLineEvent);
            EventBus.StopListeningEvent<AddAreaTrigger>(OnAddAreaTrigger);
            EventBus.StopListeningEvent<AddInteractButton>(OnAddInteractButton);
            EventBus.StopListeningEvent<AddPolygonStreamModel>(OnAddPolygonStreamModel);
            EventBus.StopListeningEvent<AddMiniMapFloor>(OnAddMiniMapFloor);
        }

        /// <summary>
        /// Marks the event object as a place avatars can teleport to by adding a TeleportableObject
        /// tagged Valid. A new component is added on every call, so raising the event twice for one
        /// object gives it two TeleportableObject components.
        /// </summary>
        private void OnAddTeleportArea(AddTeleportArea theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddTeleportArea]");
            var go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddTeleportArea]: go: null");
                return;
            }

            var tpObj = go.AddComponent<TeleportableObject>();
            if (null != tpObj)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddTeleportArea]: Add teleportable component");
                tpObj.CurrentTeleportingTag = TeleportingTag.Valid;
                // LayerMask.GetMask returns 0 when no layer is named Teleport, so the object's
                // layer changes only when the project defines that layer. Without this guard,
                // NameToLayer would return -1, which is not a valid layer to assign.
                if (LayerMask.GetMask("Teleport") > 0)
                {
                    go.layer = LayerMask.NameToLayer("Teleport");
                }
            }
        }

        /// <summary>
        /// Same steps as OnAddTeleportArea, except the tag is Invalid. The object is still moved to
        /// the Teleport layer when that layer exists, but it is marked as not a valid destination.
        /// </summary>
        private void OnAddNonTeleportArea(AddNonTeleportArea theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddNonTeleportArea]");
            var go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddNonTeleportArea]: go: null");
                return;
            }

            var tpObj = go.AddComponent<TeleportableObject>();
            if (null != tpObj)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddNonTeleportArea]: Add non teleportable component");
                tpObj.CurrentTeleportingTag = TeleportingTag.Invalid;
                if (LayerMask.GetMask("Teleport") > 0)
                {
                    go.layer = LayerMask.NameToLayer("Teleport");
                }
            }
        }

        /// <summary>
        /// Adds one VRMeetingAvatarSpawnLocations to the event object, then one
        /// VRMeetingAvatarSpawnInfo for each listed entry whose go is set. All spawn-info
        /// components sit on the event object itself; the listed objects only supply a world
        /// position and rotation. A null list leaves the object with just the locations component.
        /// </summary>
        private void OnAddSpawLocation(AddSpawLocation theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddSpawLocation]");
            var go = theEvent.theGameobject;
            if (go == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddSpawLocation]: go: null");
                return;
            }

            go.AddComponent<VRMeetingAvatarSpawnLocations>();

            if (theEvent.listSpawInfo != null)
            {
                foreach (var info in theEvent.listSpawInfo)
                {
                    if (null != info.go)
                    {
                        Debug.Log("[ViverseCustomSceneManager]:[OnAddSpawLocation]: spawInfo: " + info.go.name);
                        // Each qualifying entry adds a separate component, so three listed spawn
                        // points give the event object three VRMeetingAvatarSpawnInfo components,
                        // in list order.
                        var spawInfoComponent = go.AddComponent<VRMeetingAvatarSpawnInfo>();
                        if (null != spawInfoComponent)
                        {

                            Debug.Log("[SpawnLocation]:[AddSpawInfoComponent]: " + go.name);
                            spawInfoComponent.avatarSpawnPosition = info.go.transform.position;
                            spawInfoComponent.avatarSpawnRotation = info.go.transform.rotation;

                            // Negative radii are clamped to zero: a radius of -2 is stored as 0,
                            // while 1.5 is kept as 1.5.
                            float radius = info.radius;
                            if (radius < 0.0f)
                            {
                                radius = 0.0f;
                            }
                            spawInfoComponent.avatarSpawnRadius = radius;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Replaces the placeholder with an instance of the BigScreenRoot prefab loaded from
        /// Resources, for at most three counted screens over this component's life.
        /// </summary>
        private void OnAddBigScreen(AddBigScreen theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddBigScreen]");
            // The cap is checked before the null check. Once three screens are counted, further
            // placeholders are left in the scene untouched rather than destroyed.
            if (bigScreenCount >= 3)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddBigScreen]: max limit");
                return;
            }

            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddBigScreen]: go: null");
                return;
            }

            var tempBigScreenObj = Resources.Load("BigScreen/BigScreenRoot");
            if (null == tempBigScreenObj)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddBigScreen]: tempBigScreenObj: null");
                return;
            }

            // Instantiate returns a plain Object here. The as-cast yields null if the loaded asset
            // is not a GameObject, and in that case the placeholder stays.
            var go = Instantiate(tempBigScreenObj) as GameObject;
            if (null != go)
            {
                var bigScreenCtrl = go.GetComponent<PDSBigScreenController>();
                // The counter rises only when the prefab carries a PDSBigScreenController. A
                // prefab without one still replaces the placeholder but does not count toward the
                // cap.
                if (null != bigScreenCtrl)
                {
                    bigScreenCtrl.SetScreenIndex(theEvent.screenIndex);
                    Debug.Log("[ViverseCustomSceneManager]:[OnAddBigScreen]: index : " + theEvent.screenIndex.ToString());
                    ++bigScreenCount;
                }

                // The copy is put under the placeholder's parent before the local scale, position
                // and rotation are copied, so it takes the placeholder's exact pose. Copying the
                // local values first would let SetParent reinterpret them, because SetParent keeps
                // the world pose by default.
                go.transform.SetParent(theEvent.theGameobject.transform.parent);
                go.transform.localScale = theEvent.theGameobject.transform.localScale;
                go.transform.localPosition = theEvent.theGameobject.transform.localPosition;
                go.transform.localRotation = theEvent.theGameobject.transform.localRotation;

                // Destroy takes effect at the end of the frame, after the placeholder's transform
                // values have been read above.
                Destroy(theEvent.theGameobject);
            }
        }

        /// <summary>
        /// Turns the event object into a custom-shaped Table. Its seats are SeatTarget prefab
        /// instances placed at each listed seat object, and each seat object is marked with a
        /// ChairHelper.
        /// </summary>
        private void OnAddSeat(AddSeat theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddSeat]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddSeat]: go: null");
                return;
            }

            var tableObj = theEvent.theGameobject.AddComponent<Table>();
            if (null != tableObj)
            {
                tableObj.ForceSetShapeAndSizeToCustom();
                var listSeats = new List<TeleportableSeat>();
                // If the list is null or empty, or the SeatTarget prefab fails to load, the loop
                // is skipped. The table is then still set up, with an empty seat array.
                if (theEvent.listSeat != null && theEvent.listSeat.Count > 0)
                {
                    var tempSeatTarget = Resources.Load("Table/SeatTarget") as GameObject;
                    if (tempSeatTarget != null)
                    {
                        for (int n = 0; n < theEvent.listSeat.Count; ++n)
                        {
                            if (theEvent.listSeat[n] == null)
                            {
                                Debug.LogError("[ViverseCustomSceneManager]:[OnAddSeat]: theEvent.listSeat[n]: null");
                                continue;
                            }

                            if (theEvent.listSeat[n].seatObj == null)
                            {
                                Debug.LogError("[ViverseCustomSceneManager]:[OnAddSeat]: theEvent.listSeat[n].seatObj: null");
                                continue;
                            }

                            // The ChairHelper on the seat object and the TeleportableSeat on its
                            // target are given the same index, so each chair can be matched to its
                            // target by index.
                            var seatHelper = theEvent.listSeat[n].seatObj.AddComponent<ChairHelper>();
                            seatHelper.SeatIndex = theEvent.listSeat[n].index;

                            // The target is parented to the table and then moved to the seat's
                            // world position. Its scale and rotation are set in local space.
                            // Example: a seat at world (2, 0, 5) gets a target at that same world
                            // point, scaled 0.1 relative to the table and aligned with the table's
                            // rotation.
                            var chairTarget = Instantiate(tempSeatTarget, tableObj.transform);

                            var viMoverTrans = chairTarget.transform;
                            viMoverTrans.position = theEvent.listSeat[n].seatObj.transform.position;
                            viMoverTrans.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                            viMoverTrans.localRotation = Quaternion.identity;

                            var seat = chairTarget.GetComponent<TeleportableSeat>();
                            if (seat == null)
                            {
                                Debug.LogError("[ViverseCustomSceneManager]:[OnAddSeat]: teleportableSeat: null");
                                continue;
                            }

                            Debug.Log("[ViverseCustomSceneManager]:[OnAddSeat]: Add Seat");
                            seat.SeatIndex = theEvent.listSeat[n].index;
                            seat.CurrentTeleportingTag = TeleportingTag.Valid;
                            listSeats.Add(seat);
                        }
                    }
                }
                // Seats are assigned before SetupSeats is called. Skipped entries are absent from
                // the array, so its SeatIndex values can have gaps: listed indices 0, 1 and 2 with
                // entry 1 null yield seats 0 and 2.
                tableObj.AssignSeats(listSeats.ToArray());
                tableObj.SetupSeats();

                tableObj.gameObject.AddComponent<AlwaysOnTableHandler>();
            }
        }

        /// <summary>
        /// Collects chair-style assignments per sub-region and hands them, in one array, to a
        /// single AvatarChairStyleDevice in the scene.
        /// </summary>
        private void OnAddChairStyle(AddChairStyle theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddChairStyle]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddChairStyle]: go: null");
                return;
            }

            // FindObjectOfType reuses any existing device, so several chair-style events feed the
            // same device. Only the first creates it, on a new object placed beside the event
            // object under the same parent.
            var chairStyleDevice = FindObjectOfType<AvatarChairStyleDevice>();
            if (null == chairStyleDevice)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddChairStyle]: Create Chair Style Device");

                GameObject obj = new GameObject("ChairStyleDevice");
                obj.transform.parent = theEvent.theGameobject.transform.parent;
                chairStyleDevice = obj.AddComponent<AvatarChairStyleDevice>();
            }

            if (null != chairStyleDevice)
            {
                var listData = new List<CustomSceneAvatarChairStyleData>();

                // default                
                var defaultData = new CustomSceneAvatarChairStyleData();
                // The default entry is always first in the array and uses the fixed region id
                // DefaultRegion. Chair ids are the enum values' names, produced by ToString.
                defaultData.regionId = "DefaultRegion";
                defaultData.chairId = theEvent.defaultChairStyle.ToString();
                listData.Add(defaultData);
                Debug.Log("[ViverseCustomSceneManager]:[OnAddChairStyle]: Default Chair Style: " + theEvent.defaultChairStyle.ToString());

                // other style
                if (theEvent.listChairStyle != null)
                {                    
                    // Entries are skipped when the element is null, its subRegion is null, or the
                    // subRegion has no ISubregion component. Example: a default style plus three
                    // entries, one without a subRegion, produce an array of three items:
                    // DefaultRegion followed by the two valid sub-regions in list order.
                    for (int i = 0; i < theEvent.listChairStyle.Count; ++i)
                    {
                        if (theEvent.listChairStyle[i] != null)
                        {
                            if (theEvent.listChairStyle[i].subRegion == null)
                            {
                                Debug.Log("[ViverseCustomSceneManager]:[OnAddChairStyle]: theEvent.listChairStyle[i].subRegion: null");
                                continue;
                            }

                            var subRegionInfo = theEvent.listChairStyle[i].subRegion.GetComponent<ISubregion>();
                            if (null != subRegionInfo)
                            {
                                Debug.Log("[ViverseCustomSceneManager]:[OnAddChairStyle]: Add Chair Style: " + subRegionInfo.SubregionId + " " + theEvent.listChairStyle[i].chairStyleType.ToString());
                                var data = new CustomSceneAvatarChairStyleData();
                                data.regionId = subRegionInfo.SubregionId;
                                data.chairId = theEvent.listChairStyle[i].chairStyleType.ToString();
                                listData.Add(data);
                            }
                            else
                            {
                                Debug.Log("[ViverseCustomSceneManager]:[OnAddChairStyle]: subRegionInfo: null");
                            }
                        }
                    }
                }
                else
                {
                    Debug.Log("[ViverseCustomSceneManager]:[OnAddChairStyle]: theEvent.listChairStyle is null");
                }

                // Called once per event with the whole array. This includes the case of a null
                // list, where only the default entry is present.
                chairStyleDevice.AddChairStyle(listData.ToArray());
            }
        }

        /// <summary>
        /// Only ensures that a SubregionDevice exists. If one is found anywhere in the scene
        /// nothing happens; otherwise the device is added to the event object. No other event field
        /// is read.
        /// </summary>
        private void OnAddSubRegion(AddSubRegion theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddSubRegion]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddSubRegion]: go: null");
                return;
            }

            var subregionDevice = FindObjectOfType<SubregionDevice>();
            if (null == subregionDevice)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddSubRegion]: Add Sub Region Device");
                theEvent.theGameobject.AddComponent<SubregionDevice>();
            }
        }

        /// <summary>
        /// Finds a RoomSoundSettingDevice in the scene, or adds one to the event object. It then
        /// hands the device the default audio plus a list of pairs, each a sub-region id with an
        /// AudioSource.
        /// </summary>
        private void OnAddRoomSoundSetting(AddRoomSoundSetting theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[AddRoomSoundSetting]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[AddRoomSoundSetting]: go: null");
                return;
            }

            var roomSoundSettingDevice = FindObjectOfType<RoomSoundSettingDevice>();
            if (null == roomSoundSettingDevice)
            {
                Debug.Log("[ViverseCustomSceneManager]:[AddRoomSoundSetting]: Create RoomSoundSetting Device");
                roomSoundSettingDevice = theEvent.theGameobject.AddComponent<RoomSoundSettingDevice>();
            }

            if (null != roomSoundSettingDevice)
            {
                List<KeyValuePair<string, AudioSource>> listCustomSceneAudioSourceData = new List<KeyValuePair<string, AudioSource>>();
                // An entry adds a pair only when it has a voice AudioSource and its subRegion
                // carries an ISubregion. Example: three entries, one lacking an AudioSource, yield
                // two pairs in list order. Because a list is used, two entries for the same
                // sub-region id stay as two separate pairs.
                foreach (var data in theEvent.listAudioRegionSetting)
                {
                    if (null != data.voiceAudioSourceSetting)
                    {
                        var subregionInfo = data.subRegion.GetComponent<ISubregion>();
                        if (null != subregionInfo)
                        {
                            Debug.Log("[ViverseCustomSceneManager]:[AddRoomSoundSetting]: " + subregionInfo.SubregionId);
                            listCustomSceneAudioSourceData.Add(new KeyValuePair<string, AudioSource>(subregionInfo.SubregionId, data.voiceAudioSourceSetting));
                        }
                    }
                }
                // The call is made even when no entry qualifies, passing an empty list.
                roomSoundSettingDevice.SetCustomSceneDataByVisualScripting(theEvent.theDefaultAudio, listCustomSceneAudioSourceData);
            }
        }

        /// <summary>
        /// Builds a portal button from the CustomSceneOpenPortalSwitcherObj prefab, placed beside
        /// the event object with the same local pose. It wires the button's closed and opened
        /// visuals and the portal's pose into the prefab's deep-link helper.
        /// </summary>
        private void OnAddPortalButton(AddPortalButton theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddPortalButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddPortalButton]: go: null");
                return;
            }

            var tempPortalBtnObj = Resources.Load("CustomScenePrefabs/CustomSceneOpenPortalSwitcherObj");
            if (null == tempPortalBtnObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPortalButton]: portalPrefab is null");
                return;
            }

            var portalObj = Instantiate(tempPortalBtnObj) as GameObject;
            if (null == portalObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPortalButton]: portalObj is null");
                return;
            }
            Debug.Log("[ViverseCustomSceneManager]:[OnAddPortalButton]: setup portalObj");

            // The instance is reparented first and only then given the event object's local scale,
            // position and rotation, so it ends up with the same pose as the event object.
            portalObj.transform.SetParent(theEvent.theGameobject.transform.parent);
            portalObj.transform.localScale = theEvent.theGameobject.transform.localScale;
            portalObj.transform.localPosition = theEvent.theGameobject.transform.localPosition;
            portalObj.transform.localRotation = theEvent.theGameobject.transform.localRotation;

            var hepler = portalObj.GetComponent<ViverseDeeplinkPosterUiHelper>();
            if (null == hepler)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPortalButton]: deeplinkPosterUiHelper is null");
                return;
            }

            var portalInteractObj = portalObj.GetComponent<ViverseOpenSuperAppPortalBtnSwitcher>();
            if (null == portalInteractObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPortalButton]: portalBtn is null");
                return;
            }

            // The switcher exposes two buttons, normal and pressed, each with its own
            // ViverseCustomSceneOpenPortalUiHelper. Both must be present before any index is used
            // or any visual is configured.
            var portalSwtichNormalBtnHelper = portalInteractObj.normalBtn.gameObject.GetComponent<ViverseCustomSceneOpenPortalUiHelper>();
            var portalSwitchPressedBtnHelper = portalInteractObj.pressedBtn.gameObject.GetComponent<ViverseCustomSceneOpenPortalUiHelper>();
            if (null == portalSwtichNormalBtnHelper || null == portalSwitchPressedBtnHelper)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPortalButton]: PortalUiHelper is null");
                return;
            }
            Debug.Log("[ViverseCustomSceneManager]:[OnAddPortalButton]: Setup Button");

            // Only the normal-state helper receives the sequential index and, further down, the
            // delay time.
            portalSwtichNormalBtnHelper.SetIndex(portalBtnCount);
            ++portalBtnCount;

            // Sets the start state of the supplied visuals: normal shown, hover and pressed
            // hidden. Any of the three may be null and is then skipped.
            if (theEvent.normalButton != null)
            {
                theEvent.normalButton.SetActive(true);
            }
            if (theEvent.hoverButton != null)
            {
                theEvent.hoverButton.SetActive(false);
            }
            if (theEvent.pressedButton != null)
            {
                theEvent.pressedButton.SetActive(false);
            }

            // The normal helper gets the closed-state visuals and the pressed helper gets the
            // opened-state visuals. Both are given the event object's transform.
            portalSwtichNormalBtnHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton,
                theEvent.pressedButton, theEvent.theGameobject.transform);
            portalSwitchPressedBtnHelper.SetupInteractBtn(theEvent.openedNormalButton, theEvent.openedHoverButton,
                theEvent.openedPressedButton, theEvent.theGameobject.transform);

            portalSwtichNormalBtnHelper.DelayTime = theEvent.delayTime;

            // The portal pose defaults to the button's own world position and Euler angles. When a
            // portalObject is supplied, its pose is used instead and that object is deactivated.
            Vector3 thePortalPosition = theEvent.theGameobject.transform.position;
            Vector3 thePortalRotation = theEvent.theGameobject.transform.eulerAngles;
            if (theEvent.portalObject == null)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPortalButton]: theEvent.portalObject is null");
            }
            else
            {
                thePortalPosition = theEvent.portalObject.transform.position;
                thePortalRotation = theEvent.portalObject.transform.eulerAngles;

                theEvent.portalObject.SetActive(false);
            }

            Debug.Log("[ViverseCustomSceneManager]:[OnAddPortalButton]: portal link tag: " + theEvent.portalLinkTag);
            // The deep-link helper receives both button helpers, the chosen pose, the link tag and
            // the event transform in one call, after both helpers have been set up.
            hepler.SetCustomSceneDeepLink(portalSwtichNormalBtnHelper, portalSwitchPressedBtnHelper, thePortalPosition,
                thePortalRotation, theEvent.portalLinkTag, null, null, theEvent.theGameobject.transform);
        }

        /// <summary>
        /// Attaches a CustomSceneDirectLinkObj instance to the event object, or to its given
        /// collider, and gives it link data that points either to an app package or to a URL.
        /// </summary>
        private void OnAddDeepLinkButton(AddDeepLinkButton theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: go: null");
                return;
            }

            var thelinkData = new CustomSceneDirectLinkData();
            thelinkData.index = deeplinkBtnCount;
            ++deeplinkBtnCount;
            // The package name wins over the URL. With both set, only intentPackage is filled;
            // with both null or empty, neither field is set and the link data carries only its
            // index.
            if (!string.IsNullOrEmpty(theEvent.packageName))
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: packageName: " + theEvent.packageName);
                thelinkData.intentPackage = theEvent.packageName;
            }
            else if (!string.IsNullOrEmpty(theEvent.url))
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: url: " + theEvent.url);
                thelinkData.Uri = theEvent.url;
            }

            var tempLinkBtnObj = Resources.Load("CustomScenePrefabs/CustomSceneDirectLinkObj");
            if (null == tempLinkBtnObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: linkTemplate is null");
                return;
            }

            var linkBtnObj = Instantiate(tempLinkBtnObj) as GameObject;
            if (null == linkBtnObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: linkBtn is null");
                return;
            }
            Debug.Log("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: Setup Button Collider");
            // SetupButtonCollider parents the instance and moves click detection onto it before
            // any UI helper is looked up; see that method for the two placement cases.
            SetupButtonCollider(linkBtnObj, theEvent.theGameobject, theEvent.btnCollider);

            var btnUiHelper = linkBtnObj.GetComponent<ViverseCustomSceneInteractButtonUiHelper>();
            if (null == btnUiHelper)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: btnUiHelper is null");
                return;
            }

            Debug.Log("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: Setup Button Hover");
            // Sets the start state of the supplied visuals, as in the other button handlers:
            // normal shown, hover and pressed hidden, with null visuals skipped.
            if (theEvent.normalButton != null)
            {
                theEvent.normalButton.SetActive(true);
            }
            if (theEvent.hoverButton != null)
            {
                theEvent.hoverButton.SetActive(false);
            }
            if (theEvent.pressedButton != null)
            {
                theEvent.pressedButton.SetActive(false);
            }
            btnUiHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);

            var linkUiHelper = linkBtnObj.GetComponent<ViverseOpenSuperAppPortalUiHelper>();
            if (null == linkUiHelper)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: portalUiHelper is null");
                return;
            }

            Debug.Log("[ViverseCustomSceneManager]:[OnAddDeepLinkButton]: Setup Link Data");
            // The delay time is set on the link helper before the link data is handed over.
            linkUiHelper.DelayTime = theEvent.delayTime;
            linkUiHelper.SetupCustomSceneDirectLinkData(thelinkData);
        }

        /// <summary>
        /// Moves the button instance to the origin of the given collider's object, or of the source
        /// object when no collider is given. It then moves click detection onto the button by
        /// copying the BoxCollider's size and center and disabling the original.
        /// </summary>
        private void SetupButtonCollider(GameObject btnObj, GameObject sourObj, BoxCollider sourCollider)
        {
            if (sourCollider != null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[SetupButtonCollider]");

                // Zero local position, unit scale and identity rotation make the button's local
                // space equal to its parent's, so the copied size and center cover the same
                // volume. Example: a source box of size (2, 1, 0.2) centered at (0, 0.5, 0)
                // becomes an identical box on the button, and only the button's box stays enabled.
                btnObj.transform.SetParent(sourCollider.transform);
                btnObj.transform.localPosition = Vector3.zero;
                btnObj.transform.localScale = Vector3.one;
                btnObj.transform.localRotation = Quaternion.identity;

                var btnCollider = btnObj.AddComponent<BoxCollider>();
                btnCollider.size = sourCollider.size;
                btnCollider.center = sourCollider.center;

                sourCollider.enabled = false;
                btnCollider.enabled = true;
            }
            else
            {
                Debug.Log("[ViverseCustomSceneManager]:[SetupButtonCollider]: theEvent.btnCollider is null");

                btnObj.transform.SetParent(sourObj.transform);
                btnObj.transform.localPosition = Vector3.zero;
                btnObj.transform.localScale = Vector3.one;
                btnObj.transform.localRotation = Quaternion.identity;
                // In this branch a BoxCollider is copied only when the source object has one on
                // itself. Otherwise the button is parented and no collider is added here.
                var boxCollider = sourObj.GetComponent<BoxCollider>();
                if (boxCollider != null)
                {
                    var btnCollider = btnObj.AddComponent<BoxCollider>();
                    btnCollider.size = boxCollider.size;
                    btnCollider.center = boxCollider.center;

                    boxCollider.enabled = false;
                    btnCollider.enabled = true;
                }
            }
        }

        /// <summary>
        /// Creates a CustomSceneTransferObj button on the event object and stores the destination
        /// object's transform values in its transfer data.
        /// </summary>
        private void OnAddTransferButton(AddTransferButton theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddTransferButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddTransferButton]: go: null");
                return;
            }

            // Unlike the other button handlers, this one requires a destination object. The check
            // runs before any prefab is loaded, so a missing destination creates nothing.
            if (null == theEvent.destinationObject)
            {
                Debug.LogError("[ViverseCustomSceneManager][OnAddTransferButton] destinationObject is null");
                return;
            }

            var tempTransferBtnObj = Resources.Load("CustomScenePrefabs/CustomSceneTransferObj");
            if (null == tempTransferBtnObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddTransferButton]: transferBtnObj is null");
                return;
            }

            var transferBtnObj = Instantiate(tempTransferBtnObj) as GameObject;
            if (null == transferBtnObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddTransferButton]: transferBtn is null");
                return;
            }
            Debug.Log("[ViverseCustomSceneManager]:[OnAddTransferButton]: Set Button");

            SetupButtonCollider(transferBtnObj, theEvent.theGameobject, theEvent.btnCollider);
            var btnUiHelper = transferBtnObj.GetComponent<ViverseCustomSceneTransferUiHelper>();
            if (null == btnUiHelper)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddTransferButton]: transferHelper is null");
                return;
            }

            Debug.Log("[ViverseCustomSceneManager]:[OnAddTransferButton]: Set Transfer Button");
            // Sets the start state of the supplied visuals: normal shown, hover and pressed
            // hidden, with null visuals skipped.
            if (theEvent.normalButton != null)
            {
                theEvent.normalButton.SetActive(true);
            }
            if (theEvent.hoverButton != null)
            {
                theEvent.hoverButton.SetActive(false);
            }
            if (theEvent.pressedButton != null)
            {
                theEvent.pressedButton.SetActive(false);
            }
            btnUiHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);

            var data = new CustomSceneTransferData();
            // Position values are world-space and are copied at the moment the event is handled;
            // moving the destination afterwards does not change the stored numbers.
            data.destPositionX = theEvent.destinationObject.transform.position.x;
            data.destPositionY = theEvent.destinationObject.transform.position.y;
            data.destPositionZ = theEvent.destinationObject.transform.position.z;
            data.destRotationX = theEvent.destinationObject.transform.rotation.x;
            data.destRotationY = theEvent.destinationObject.transform.rotation.y;
            data.destRotationZ = theEvent.destinationObject.transform.rotation.z;
            data.index = transferBtnCount;
            // Setup receives the data before DelayTime is assigned.
            btnUiHelper.Setup(data);
            btnUiHelper.DelayTime = theEvent.delayTime;

            ++transferBtnCount;
        }

        /// <summary>
        /// Creates a child object named Bulletin under the event object, holding a
        /// ViverseBulletinUIHelper with the event's tag and UI transform. After parenting, the
        /// child is reset to zero local position, identity rotation and unit scale, so it matches
        /// the event object's pose exactly.
        /// </summary>
        private void OnAddBulletin(AddBulletin theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddBulletin]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddBulletin]: go: null");
                return;
            }

            var go = new GameObject("Bulletin");
            Debug.Log("[ViverseCustomSceneManager]:[OnAddBulletin]: Set Bulletin: tag: " + theEvent.bulletinTag);

            var helper = go.AddComponent<ViverseBulletinUIHelper>();
            helper.SetUITag(theEvent.bulletinTag);
            helper.uiTransform = theEvent.bulletinTransform;

            go.transform.SetParent(theEvent.theGameobject.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Replaces the placeholder with an instance of the deco-wall template taken from
        /// VRMeetingPrefabManager.
        /// </summary>
        private void OnAddDecoWall(AddDecoWall theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddDecoWall]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddDecoWall]: go: null");
                return;
            }

            var tempWall = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viverseDecoWallTemplate);
            if (null == tempWall)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddDecoWall]: decoWall is null");
                // The placeholder is destroyed in this branch as well, so once past the null check
                // the handler removes it whether or not a wall was created.
                Destroy(theEvent.theGameobject);
                return;
            }

            Debug.Log("[ViverseCustomSceneManager]:[OnAddDecoWall]: Set Deco Wall");
            tempWall.transform.SetParent(theEvent.theGameobject.transform.parent);
            tempWall.transform.position = theEvent.theGameobject.transform.position;
            // The wall is turned half a turn about Y relative to the placeholder: Euler angles
            // (10, 90, 0) become (10, 270, 0), and X and Z are kept.
            tempWall.transform.eulerAngles = new Vector3(theEvent.theGameobject.transform.eulerAngles.x, theEvent.theGameobject.transform.eulerAngles.y + 180.0f, theEvent.theGameobject.transform.eulerAngles.z);
            // Local scale is copied after SetParent to the placeholder's parent, so the wall's
            // scale matches the placeholder's own local scale.
            tempWall.transform.localScale = theEvent.theGameobject.transform.localScale;

            Destroy(theEvent.theGameobject);
        }

        /// <summary>
        /// Fills a TimeLineEventController on the event object, reusing one that is already there,
        /// with reactions that each carry a start time, and then sorts them.
        /// </summary>
        private void OnAddTimeLineEvent(AddTimeLineEvent theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddTimeLineEvent]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddTimeLineEvent]: go: null");
                return;
            }

            var timeLine = theEvent.theGameobject.GetComponent<TimeLineEventController>();
            if (timeLine == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddTimeLineEvent]: Add TimeLineEventController");
                timeLine = theEvent.theGameobject.AddComponent<TimeLineEventController>();
            }

            if (timeLine == null)
            {
                return;
            }

            timeLine.id = theEvent.uniqueID;
            foreach (var reaction in theEvent.listReaction)
            {
                if (reaction == null)
                {
                    Debug.LogError("[ViverseCustomSceneManager]:[OnAddTimeLineEvent]: reaction: null");
                    continue;
                }

                Debug.Log("[ViverseCustomSceneManager]:[OnAddTimeLineEvent]: " + reaction.interactType.ToString());

                var startTime = 0.0f;
                // Start times live on the concrete time-line reaction classes, so each case casts
                // through object to the class for its type. A reaction whose type is not listed
                // keeps a start time of 0. The cast throws if an object's class does not match its
                // interactType.
                switch (reaction.interactType)
                {
                    case InteractType.PlayVideo:
                        var playVideoReaction = (TimeLinePlayVideo)(object)reaction;
                        startTime = playVideoReaction.startTime;
                        break;
                    case InteractType.StopVideo:
                        var stopVideoReaction = (TimeLineCloseVideo)(object)reaction;
                        startTime = stopVideoReaction.startTime;
                        break;
                    case InteractType.PlayAudio:
                        var playAudioReaction = (TimeLinePlayAudio)(object)reaction;
                        startTime = playAudioReaction.startTime;
                        break;
                    case InteractType.StopAudio:
                        var stopAudioReaction = (TimeLineStopAudio)(object)reaction;
                        startTime = stopAudioReaction.startTime;
                        break;
                    case InteractType.CreateWeb:
                        var createWebReaction = (TimeLineCreateWeb)(object)reaction;
                        startTime = createWebReaction.startTime;
                        break;
                    case InteractType.CloseWeb:
                        var closeWebReaction = (TimeLineCloseWeb)(object)reaction;
                        startTime = closeWebReaction.startTime;
                        break;
                    case InteractType.ShowObject:
                        var showObject = (TimeLineShowObject)(object)reaction;
                        startTime = showObject.startTime;
                        break;
                    case InteractType.HideObject:
                        var hideObject = (TimeLineHideObject)(object)reaction;
                        startTime = hideObject.startTime;
                        break;
                    case InteractType.PlayAnimatior:
                        var animatiorPlay = (TimeLinePlayAnimatior)(object)reaction;
                        startTime = animatiorPlay.startTime;
                        break;
                    case InteractType.StopAnimatior:
                        var animatiorStop = (TimeLineStopAnimatior)(object)reaction;
                        startTime = animatiorStop.startTime;
                        break;
                }

                var executeReaction = false;
                // SetInteractReaction returns the shared reaction component and reports whether
                // this entry starts (true) or stops (false) its target. Both values go to the
                // controller together with the start time.
                var instactReaction = SetInteractReaction(reaction, out executeReaction);
                if (instactReaction == null)
                {
                    Debug.LogError("[ViverseCustomSceneManager]:[OnAddTimeLineEvent]: interactReaction: null");
                    continue;
                }

                timeLine.AddReaction(instactReaction, executeReaction, startTime);
            }
            // SortReaction is called only after the loop, so it sees every reaction added for this
            // event.
            timeLine.SortReaction();
        }

        /// <summary>
        /// Configures an AreaTriggerController on the event object, reusing one that is already
        /// there. It sets the id, whether the trigger stays active outside, the radius, the
        /// reactions and the time-line events, and calls SetInit last.
        /// </summary>
        private void OnAddAreaTrigger(AddAreaTrigger theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddAreaTrigger]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddAreaTrigger]: go: null");
                return;
            }

            var areaTrigger = theEvent.theGameobject.GetComponent<AreaTriggerController>();
            if (areaTrigger == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddAreaTrigger]: Add AreaTrigger");
                areaTrigger = theEvent.theGameobject.AddComponent<AreaTriggerController>();
            }

            if (areaTrigger == null)
            {
                return;
            }

            areaTrigger.id = theEvent.uniqueID;
            Debug.Log("[ViverseCustomSceneManager]:[OnAddAreaTrigger]: id: " + areaTrigger.id);
            areaTrigger.keepActiveWhenGoOutside = theEvent.keepActiveWhenGoOutside;
            areaTrigger.SetRadius(theEvent.triggerRadius);
            
            foreach (var reaction in theEvent.listReaction)
            {
                if (reaction == null)
                {
                    Debug.LogError("[ViverseCustomSceneManager]:[OnAddAreaTrigger]: reaction: null");
                    continue;
                }

                var executeReaction = false;
                var instactReaction = SetInteractReaction(reaction, out executeReaction);
                if (instactReaction == null)
                {
                    Debug.LogError("[ViverseCustomSceneManager]:[OnAddAreaTrigger]: interactReaction: null");
                    continue;
                }

                // Unlike in the time-line handler, area-trigger reactions are added without a
                // start time.
                areaTrigger.AddReaction(instactReaction, executeReaction);
                Debug.Log("[ViverseCustomSceneManager]:[OnAddAreaTrigger]: " + reaction.interactType.ToString());
            }

            // Entries without a time-line object are skipped; each remaining one is added with its
            // startEvent value.
            foreach (var timeLineEvt in theEvent.listTimeLineEvent)
            {
                if (timeLineEvt == null)
                {
                    continue;
                }

                if (timeLineEvt.timeLineObject == null)
                {
                    continue;
                }

                areaTrigger.AddTimeLineEvent(timeLineEvt.timeLineObject, timeLineEvt.startEvent);
                Debug.Log("[ViverseCustomSceneManager]:[OnAddAreaTrigger]: timeLineEvt: " + timeLineEvt.timeLineObject.name + " start: " + timeLineEvt.startEvent.ToString());
            }

            // SetInit is called after all reactions and time-line events have been added.
            areaTrigger.SetInit();
        }

        /// <summary>
        /// Creates a CustomSceneInteractButton instance on the event object and ties it to a
        /// ButtonTriggerController, which holds the button's reactions and time-line events.
        /// </summary>
        private void OnAddInteractButton(AddInteractButton theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddInteractButton]");
            if (theEvent.theGameobject == null)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddInteractButton]: go: null");
                return;
            }

            var tempInteractObj = Resources.Load("CustomScenePrefabs/CustomSceneInteractButton");
            if (null == tempInteractObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddInteractButton]: tempInteractBtn is null");
                return;
            }

            var interactBtnObj = Instantiate(tempInteractObj) as GameObject;
            if (null == interactBtnObj)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddInteractButton]: btnObj is null");
                return;
            }

            SetupButtonCollider(interactBtnObj, theEvent.theGameobject, theEvent.boxCollider);
            var interactButtonUiHelper = interactBtnObj.GetComponent<ViverseCustomSceneInteractButtonUiHelper>();
            if (null == interactButtonUiHelper)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddInteractButton]: interactButtonUiHelper is null");
                return;
            }
            // Sets the start state of the supplied visuals: normal shown, hover and pressed
            // hidden, with null visuals skipped.
            if (theEvent.normalButton != null)
            {
                theEvent.normalButton.SetActive(true);
            }
            if (theEvent.hoverButton != null)
            {
                theEvent.hoverButton.SetActive(false);
            }
            if (theEvent.pressedButton != null)
            {
                theEvent.pressedButton.SetActive(false);
            }
            interactButtonUiHelper.SetupInteractBtn(theEvent.normalButton, theEvent.hoverButton, theEvent.pressedButton);

            // SetupButton is called only when the controller is created here. A controller already
            // on the object keeps the button it was set up with, and the new instance is not
            // passed to it.
            var btnTrigger = theEvent.theGameobject.GetComponent<ButtonTriggerController>();
            if (null == btnTrigger)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddInteractButton]: add button trigger");
                btnTrigger = theEvent.theGameobject.AddComponent<ButtonTriggerController>();
                btnTrigger.SetupButton(interactBtnObj);
            }

            if (null == btnTrigger)
            {
                return;
            }

            btnTrigger.id = theEvent.uniqueID;
            Debug.Log("[ViverseCustomSceneManager]:[OnAddInteractButton]: id: " + btnTrigger.id);
            btnTrigger.isMultiPlayer = theEvent.enableMultiPlayer;
            foreach (var reaction in theEvent.listReaction)
            {
                if (reaction == null)
                {
                    Debug.LogError("[ViverseCustomSceneManager]:[OnAddInteractButton]: reaction: null");
                    continue;
                }

                var executeReaction = false;
                var instactReaction = SetInteractReaction(reaction, out executeReaction);
                if (instactReaction == null)
                {
                    Debug.LogError("[ViverseCustomSceneManager]:[OnAddInteractButton]: interactReaction: null");
                    continue;
                }
                // The multiplayer flag is written to the trigger and to every reaction it
                // receives. Reaction components are shared per target object name and parent, so
                // the last button to use a given component decides that component's flag.
                instactReaction.isMultiPlayer = theEvent.enableMultiPlayer;
                btnTrigger.AddReaction(instactReaction, executeReaction);
                Debug.Log("[ViverseCustomSceneManager]:[OnAddInteractButton]: " + reaction.interactType.ToString());
            }

            foreach (var timeLineEvt in theEvent.listTimeLineEvent)
            {
                if (timeLineEvt == null)
                {
                    continue;
                }

                if (timeLineEvt.timeLineObject == null)
                {
                    continue;
                }

                // Time-line entries without an object are skipped, as in the area-trigger handler.
                btnTrigger.AddTimeLineEvent(timeLineEvt.timeLineObject, timeLineEvt.startEvent);
                Debug.Log("[ViverseCustomSceneManager]:[OnAddInteractButton]: timeLineEvt: " + timeLineEvt.timeLineObject.name + " start: " + timeLineEvt.startEvent.ToString());
            }
        }

        /// <summary>
        /// Reaction components live on the parent of the target object and are keyed by id, which
        /// is set to the target object's name. The target must have a parent. The first request for
        /// a name adds a component; later requests for that name return the same one.
        /// </summary>
        internal static T GetOrAddReactionComponent<T>(GameObject sourceObject) where T : Component
        {
            // Example: for a VideoPlayer on Screen under Hall, the first call adds an
            // InteractVideo to Hall with id Screen, and a later call for Screen returns that
            // component. A call for Banner under Hall adds a second InteractVideo with id Banner.
            // Siblings that share a name also share one component.
            T[] ary = sourceObject.transform.parent.gameObject.GetComponents<T>();
            // GetComponents returns an empty array when none are present, so in practice the
            // Length test decides this case.
            if (ary == null || ary.Length == 0)
            {
                var myAddObject = sourceObject.transform.parent.gameObject.AddComponent<T>();
                (myAddObject as InteractReactionBase).id = sourceObject.name;
                return myAddObject;
            }

            foreach (var v in ary)
            {
                if ((v as InteractReactionBase).id == sourceObject.name)
                {
                    return v;
                }
            }

            var addObject = sourceObject.transform.parent.gameObject.AddComponent<T>();
            (addObject as InteractReactionBase).id = sourceObject.name;
            return addObject;
        }

        /// <summary>
        /// Maps a reaction description to the component that performs it. Each start and stop pair
        /// uses one component type on the same target, so a play and a stop for one object resolve
        /// to the same component. The out flag tells the caller which direction this entry means.
        /// </summary>
        private InteractReactionBase SetInteractReaction(InteractReaction reaction, out bool execute)
        {
            Debug.Log("[ViverseCustomSceneManager]:[SetInteractReaction]");
            if (reaction == null)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[SetInteractReaction]: reaction: null");
                execute = false;
                return null;
            }

            InteractReactionBase ret = null;
            Debug.Log("[ViverseCustomSceneManager]:[SetInteractReaction]: type: " + reaction.interactType.ToString());
            switch (reaction.interactType)
            {
                case InteractType.PlayVideo:
                case InteractType.StopVideo:
                    // execute is true for PlayVideo and false for StopVideo, and the video player
                    // is read from whichever concrete class matches the type. The audio, web and
                    // object cases follow the same pattern.
                    execute = (reaction.interactType == InteractType.PlayVideo);
                    VideoPlayer videoPlayer = (reaction.interactType == InteractType.PlayVideo) ? (reaction as PlayVideo).videoPlayer : (reaction as StopVideo).videoPlayer;
                    var interactVideo = GetOrAddReactionComponent<InteractVideo>(videoPlayer.gameObject);
                    interactVideo.SetupSource(videoPlayer);
                    ret = interactVideo;
                    break;
                case InteractType.PlayAudio:
                case InteractType.StopAudio:
                    execute = (reaction.interactType == InteractType.PlayAudio);
                    AudioSource audioSource = (reaction.interactType == InteractType.PlayAudio) ? (reaction as PlayAudio).audioSource : (reaction as StopAudio).audioSource;
                    var interactAudio = GetOrAddReactionComponent<InteractAudio>(audioSource.gameObject);
                    interactAudio.SetupSource(audioSource);
                    ret = interactAudio;
                    break;
                case InteractType.CreateWeb:
                case InteractType.CloseWeb:
                    execute = (reaction.interactType == InteractType.CreateWeb);
                    GameObject webObj = (reaction.interactType == InteractType.CreateWeb) ? (reaction as CreateWeb).webObject : (reaction as CloseWeb).webObject;
                    // Only CreateWeb carries a URL; CloseWeb passes an empty string.
                    string webUrl = (reaction.interactType == InteractType.CreateWeb) ? (reaction as CreateWeb).url : "";
                    var interactWeb = GetOrAddReactionComponent<InteractWeb>(webObj);
                    interactWeb.SetupSource(webObj, webUrl);
                    ret = interactWeb;
                    break;
                case InteractType.ShowObject:
                case InteractType.HideObject:
                    execute = (reaction.interactType == InteractType.ShowObject);
                    GameObject theObject = reaction.interactType == InteractType.ShowObject ? (reaction as ShowObject).theObject : (reaction as HideObject).theObject;
                    var interactObject = GetOrAddReactionComponent<InteractObject>(theObject);
                    interactObject.SetupSource(theObject);
                    ret = interactObject;
                    break;
                case InteractType.PlayAnimatior:
                    // Play and stop animator reactions are separate cases because only the play
                    // reaction supplies a play state.
                    execute = true;

                    var playAnimatorReaction = (reaction as PlayAnimatior);
                    Animator aniPlay = playAnimatorReaction.animator;
                    string defaultState = playAnimatorReaction.stateDefault;
                    string playState = playAnimatorReaction.statePlay;
                    var interactAniPlay = GetOrAddReactionComponent<InteractAnimator>(aniPlay.gameObject);
                    interactAniPlay.SetupSource(aniPlay, defaultState, playState);
                    ret = interactAniPlay;
                    break;
                case InteractType.StopAnimatior:
                    execute = false;

                    var stopAnimatorReaction = (reaction as StopAnimatior);
                    Animator aniStop = stopAnimatorReaction.animator;
                    var interactAniStop = GetOrAddReactionComponent<InteractAnimator>(aniStop.gameObject);
                    // Stopping passes the default state and an empty play state.
                    interactAniStop.SetupSource(aniStop, (reaction as StopAnimatior).stateDefault, "");
                    ret = interactAniStop;
                    break;
                // An unlisted type returns null with execute false; each caller logs this and
                // skips the reaction.
                default:
                    execute = false;
                    break;
            }

            return ret;
        }

        #region PolygonStream
        /// <summary>
        /// Requires a PolygonStreamingModelData on the event object and builds a streaming setup
        /// under it. A controller and a model are instantiated as children from the prefab manager,
        /// the model is linked to the controller, and all settings are copied from the data.
        /// </summary>
        private void OnAddPolygonStreamModel(AddPolygonStreamModel theEvent)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddPolygonStreamModel]");
            if (theEvent.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddPolygonStreamModel]: go: null");
                return;
            }

            var data = theEvent.theGameobject.GetComponent<PolygonStreamingModelData>();
            if (data == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddPolygonStreamModel]: data == null");
                return;
            }

            // The controller is created first so that the model can be given a reference to it.
            // Each missing prefab or component stops the handler at that point.
            var sContrllerGo = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamControllerPrefab, theEvent.theGameobject.transform);
            if (sContrllerGo == null)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPolygonStreamModel]: streamControllerGo == null");
                return;
            }

            var sController = sContrllerGo.GetComponent<StreamController>();
            if (sController == null)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPolygonStreamModel]: streamController == null");
                return;
            }

            var sModelGo = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.streamModelPrefab, theEvent.theGameobject.transform);
            if (sModelGo == null)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPolygonStreamModel]: streamModelGo == null");
                return;
            }

            var sModel = sModelGo.GetComponent<StreamingModel>();
            if (sModel == null)
            {
                Debug.LogError("[ViverseCustomSceneManager]:[OnAddPolygonStreamModel]: streamModel == null");
                return;
            }

            // Model settings copied here: controller link, source URL, normals, quality priority
            // and light-probe usage.
            sModel.streamController = sController;
            sModel.sourceUrl = data.sourceURL;
            sModel.normals = data.normalOption;
            sModel.StreamingRuntimeOptionsSettings.qualityPriority = data.qualityPriority;
            sModel.lightProbeUsage = data.lightProbeUsage;

            // Controller init options and runtime configuration are copied field by field; no
            // value is checked or converted here.
            sController.streamControllerInitOptions.TriangleBudget = data.triangleBudget;
            sController.streamControllerInitOptions.DistanceFactor = data.distanceFactor;
            sController.streamControllerInitOptions.CloseUpDistance = data.closeUpDistance;
            sController.streamControllerInitOptions.CloseUpDistanceFactor = data.closeUpDistanceFactor;
            sController.streamControllerInitOptions.DistanceTo = data.distanceTo;
            sController.streamControllerInitOptions.MaxDownloadSizeInMB = data.maxDownloadSizeInMB;
            sController.streamControllerInitOptions.MaximumQuality = data.maximumQuality;

            sController.streamControllerMonobehaviourConfiguration.occlusionCulling = data.occlusionCulling;
            sController.streamControllerMonobehaviourConfiguration.timeSlicing = data.timeSlicing;
            sController.streamControllerMonobehaviourConfiguration.raysPerFrame = data.raysPerFrame;
        }

        /// <summary>
        /// Converts a MiniMapFloorDrawer into a MinimapFloorData on the same object and then
        /// removes the drawer. Objects without a drawer are left unchanged.
        /// </summary>
        private void OnAddMiniMapFloor(AddMiniMapFloor evt)
        {
            Debug.Log("[ViverseCustomSceneManager]:[OnAddMiniMapFloor]");
            if (evt.theGameobject == null)
            {
                Debug.Log("[ViverseCustomSceneManager]:[OnAddMiniMapFloor]: go: null");
                return;
            }

            var drawer = evt.theGameobject.GetComponent<MiniMapFloorDrawer>();
            if (null != drawer)
            {
                var cmp = evt.theGameobject.AddComponent<VRMeeting.Minimap.MinimapFloorData>();
                cmp.MinX = drawer.minX;
                cmp.MaxX = drawer.maxX;
                cmp.MinZ = drawer.minZ;
                cmp.MaxZ = drawer.maxZ;
                // Creates one FloorData per drawer floor, copying the name and vertical range.
                // Example: a drawer with floors Ground (0 to 4) and Upper (4 to 8) produces a
                // two-element array with the same names and ranges.
                cmp.Floors = new VRMeeting.Minimap.MinimapFloorData.FloorData[drawer.floors.Length];
                for (int i = 0; i < drawer.floors.Length; i++)
                {
                    cmp.Floors[i] = new VRMeeting.Minimap.MinimapFloorData.FloorData();
                    cmp.Floors[i].FloorName = drawer.floors[i].FloorName;
                    cmp.Floors[i].MinY = drawer.floors[i].MinY;
                    cmp.Floors[i].MaxY = drawer.floors[i].MaxY;
                }

                // The drawer is destroyed only after all its values have been copied; Destroy
                // removes the component at the end of the frame.
                Destroy(drawer);
            }
        }
        #endregion
    }
}
