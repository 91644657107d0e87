/*
 * Builds the minimap's grid of room portals for one floor or for all floors, split into
 * open-space, persistent and dynamic sections. A floor dropdown event or an outside call to
 * CreateAllItems starts a coroutine. The coroutine tears down the previous grid, then walks
 * portalList frame by frame, waiting for each portal's data and its org meeting info, and creates
 * at most one item per portal under a temporary root. After the walk, each non-empty section gets
 * a title and a group cloned from templates, and its items are moved into that group. portalList
 * must be set before a rebuild, and mapFloorData too unless the floor index is -1.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using VRMeeting.Events.Minimap;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Minimap

{
    public class MinimapGridView : MonoBehaviour
    {
        [SerializeField] private GameObject         gridViewRootObj;
        /// <summary>
        /// Heading template: each section title is a clone placed under this template's parent.
        /// </summary>
        [SerializeField] private GameObject         gridTitleTemplateObj;
        /// <summary>
        /// Item template for persistent and dynamic rooms; clones copy its local position, rotation
        /// and scale, both when created and again after moving into their group.
        /// </summary>
        [SerializeField] private GameObject         gridItemTemplateObj;
        /// <summary>
        /// Item template for open-space (container) rooms, used the same way as
        /// gridItemTemplateObj.
        /// </summary>
        [SerializeField] private GameObject         openSpaceGridItemTemplateObj;
        /// <summary>
        /// Group template shared by the persistent and dynamic sections; its parent also hosts the
        /// temporary item root.
        /// </summary>
        [SerializeField] private GameObject         gridGroupTemplateObj;
        /// <summary>
        /// Group template used only for the open-space section.
        /// </summary>
        [SerializeField] private GameObject         openSpaceGridGroupTemplateObj;

        /// <summary>
        /// Handed to every created item through SetRoomInformation.
        /// </summary>
        private BusinessMinimapMenuController           mapMenuController                   = null;
        /// <summary>
        /// Supplies floor names by index; only read when a specific floor is shown, not for index
        /// -1.
        /// </summary>
        private MinimapFloorData                        mapFloorData                        = null;
        /// <summary>
        /// Walked in array order; each portal's NormalBtn.Data must become non-empty before the
        /// rebuild moves past it.
        /// </summary>
        private ViverseDeeplinkPosterUiHelper[]         portalList                          = null;

        /// <summary>
        /// Name of the floor being shown, or "All" for index -1; compared against values from
        /// MinimapDevice.PortalToFloorDict.
        /// </summary>
        private string                                  currentFloorName                    = null;

        /// <summary>
        /// Handle to the running rebuild, kept so a new CreateAllItems call can stop it before
        /// starting another.
        /// </summary>
        private IEnumerator                             createAllItemsCoroutine             = null;

        /// <summary>
        /// Open space
        /// </summary>
        private GameObject                          openSpaceGridGroupObject            = null;
        /// <summary>
        /// Each section's group object exists only while that section has items, and is destroyed
        /// at the start of every rebuild.
        /// </summary>
        private GameObject                          persistentSpaceGridGroupObject      = null;
        private GameObject                          dynamicSpaceGridGroupObject         = null;

        /// <summary>
        /// Section headings, created together with their group and destroyed alongside it.
        /// </summary>
        private GameObject                          openSpaceGridTitleObject            = null;
        private GameObject                          persistentSpaceGridTitleObject      = null;
        private GameObject                          dynamicSpaceGridTitleObject         = null;

        /// <summary>
        /// Holding parent for items created before their section group exists; created once and
        /// reused across rebuilds.
        /// </summary>
        private GameObject                          tempGridItemRootObject              = null;

        /// <summary>
        /// Every item made by CreateOpenSpaceGridItem or CreateGridItem, so the next rebuild can
        /// destroy them whichever section they ended up in.
        /// </summary>
        private List<GameObject>                    currentGridItemObjList              = new List<GameObject>();
        /// <summary>
        /// Per-section lists filled during the portal walk and read when groups are built; a
        /// rebuild only clears them, since their objects are destroyed through
        /// currentGridItemObjList.
        /// </summary>
        private List<GameObject>                    openSpaceGridItemList               = new List<GameObject>();
        private List<GameObject>                    persistentSpaceGridItemList         = new List<GameObject>();
        private List<GameObject>                    dynamicSpaceGridItemList            = new List<GameObject>();

        // GameObject State Methods:
        private void OnEnable()                                 
        {
            // Each dropdown selection triggers a full rebuild; the handler is removed in
            // OnDisable, so the view stops reacting while disabled.
            EventBus.StartListeningEvent<FloorDropDownSelectedEvent>(OnFloorChanged);
        }

        private void OnDisable()                                
        {
            EventBus.StopListeningEvent<FloorDropDownSelectedEvent>(OnFloorChanged);
        }

        // Event Methods:
        private void OnFloorChanged(FloorDropDownSelectedEvent theEvent)
        {
            Debug.Log("[MinimapGridView::OnFloorChanged]");

            // FloorIndex -1 means all floors; any other value indexes mapFloorData.Floors.
            CreateAllItems(theEvent.FloorIndex);
        }

        // Non-Event Methods:
        public  void    SetMapFloorData(MinimapFloorData mapFloorData)
        {
            this.mapFloorData = mapFloorData;
        }

        public void SetPortalList(ViverseDeeplinkPosterUiHelper[] portalList)
        {
            this.portalList = portalList;
        }

        public  void    SetMapMenuController(BusinessMinimapMenuController mapMenuController)
        {
            this.mapMenuController  = mapMenuController;
        }

        public void CreateAllItems(int currentShowFloorIndex)
        {
            // Only one rebuild runs at a time: a half-finished run is stopped, and the new run
            // begins by destroying whatever the old one had created.
            if (createAllItemsCoroutine != null)
            {
                StopCoroutine(createAllItemsCoroutine);
            }

            createAllItemsCoroutine = CreateAllItemsCoroutine(currentShowFloorIndex);
            StartCoroutine(createAllItemsCoroutine);
        }

        private IEnumerator CreateAllItemsCoroutine(int currentShowFloorIndex)
        {
            Debug.Log("[MiniimapGridView::CreateAllItemsCoroutine]");

            foreach (var item in currentGridItemObjList)
            {
                if (item != null)
                {
                    Destroy(item);
                }
            }
            currentGridItemObjList.Clear();

            if (openSpaceGridGroupObject != null)
            {
                Destroy(openSpaceGridGroupObject);
            }
            if (persistentSpaceGridGroupObject != null)
            {
                Destroy(persistentSpaceGridGroupObject);
            }
            if (dynamicSpaceGridGroupObject != null)
            {
                Destroy(dynamicSpaceGridGroupObject);
            }

            if (openSpaceGridTitleObject != null)
            {
                Destroy(openSpaceGridTitleObject);
            }
            if (persistentSpaceGridTitleObject != null)
            {
                Destroy(persistentSpaceGridTitleObject);
            }
            if (dynamicSpaceGridTitleObject != null)
            {
                Destroy(dynamicSpaceGridTitleObject);
            }

            openSpaceGridItemList.Clear();
            persistentSpaceGridItemList.Clear();
            dynamicSpaceGridItemList.Clear();

            // Items are parented here first, because their section group is only created after the
            // whole portal list has been walked.
            if (tempGridItemRootObject == null)
            {
                tempGridItemRootObject = new GameObject("TempGridItemRoot");
                tempGridItemRootObject.transform.SetParent(gridGroupTemplateObj.transform.parent);
            }

            // For example, index 2 takes Floors[2].FloorName, while -1 takes "All"; the floor
            // check below also tests the index, so "All" never has to match a portal's floor.
            currentFloorName = (currentShowFloorIndex == -1) ? "All" : mapFloorData.Floors[currentShowFloorIndex].FloorName;

            int i = 0;
            // i is advanced by hand on every path, including each continue, so each portal is
            // visited once.
            while (i < portalList.Length)
            {
                // Polls once per frame until the portal's data list has entries, then waits one
                // more frame before reading it.
                while (portalList[i].NormalBtn.Data.Count == 0)
                {
                    yield return null;
                }
                yield return null;

                List<ViverseSuperAppPortalModel> portalVersionMeetingDataList = new List<ViverseSuperAppPortalModel>();

                // Entries without a RoomToken are dropped, and entries that are not already
                // ViverseSuperAppPortalModel are wrapped in a new one.
                foreach (var portalVersionData in portalList[i].NormalBtn.Data)
                {
                    if (!string.IsNullOrEmpty(portalVersionData.RoomToken))
                    {
                        portalVersionMeetingDataList.Add(portalVersionData as ViverseSuperAppPortalModel ?? new ViverseSuperAppPortalModel(portalVersionData));
                        
                        // When the manager has no org meeting data for this token yet, the data is
                        // requested and the coroutine yields each frame until the callback clears
                        // waiting, so the sort and type lookup below can read it.
                        if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(portalVersionData.RoomToken) == null)
                        {
                            bool waiting = true;
                            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.RetrieveOrgMeetingTypeByRoomToken(portalVersionData.RoomToken, () => 
                            {
                                waiting = false;
                            });

                            while (waiting) 
                            { 
                                yield return null;
                            }
                        }
                    }
                }

                // A portal with no tokened entries produces no item.
                if (portalVersionMeetingDataList.Count == 0)
                {
                    i++;
                    continue;
                }

                // Orders entries by the versionInfo of their org meeting data. For example, token
                // A with versionInfo 2 and token B with versionInfo 1 sort to [B, A]; each entry
                // is then ranked by its token's index in that list, so the portal entries also
                // become [B, A].
                var sortedPortalVersionMeetingDataList  = portalVersionMeetingDataList.Select(portalVersionData => ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(portalVersionData.RoomToken)).OrderBy(data => data.versionInfo).ToList();
                portalVersionMeetingDataList            = portalVersionMeetingDataList.OrderBy(portalVersionData => sortedPortalVersionMeetingDataList.FindIndex(portalVersionMeetingData => portalVersionData.RoomToken == portalVersionMeetingData.roomToken)).ToList();

                if (portalVersionMeetingDataList.Count == 0)
                {
                    i++;
                    continue;
                }

                int     j           = 0;
                bool    isHighest   = false;

                // Only the first entry after sorting, the one ordered lowest by versionInfo,
                // becomes this portal's grid item.
                var     curPortalVersionMeetingData = portalVersionMeetingDataList[j];

                string          roomToken       = curPortalVersionMeetingData.RoomToken;
                if (string.IsNullOrEmpty(roomToken))
                {
                    Debug.LogError($"[MinimapGridView::CreateAllItemsCoroutine] The portal {i}'s roomToken is null. Ignore this.");
                    i++;
                    continue;
                }

                // A token missing from PortalToFloorDict gets an empty floor name, so it passes
                // the floor filter only when all floors are shown or the selected floor's name is
                // itself empty.
                string          portalRoomFloor = string.Empty;
                if (MinimapDevice.PortalToFloorDict.ContainsKey(roomToken))
                {
                    portalRoomFloor = MinimapDevice.PortalToFloorDict[roomToken];
                }

                // When a specific floor is selected, portals on other floors are skipped; with -1
                // every portal passes.
                if (currentFloorName != portalRoomFloor && currentShowFloorIndex != -1)
                {
                    i++;
                    continue;
                }

                // The org meeting type selects both the template and the section: container rooms
                // use the open-space template, persistent and dynamic rooms use the regular one,
                // and any other type creates no item.
                string roomType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingType(roomToken);
                if (roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
                {
                    // open space
                    var item = CreateOpenSpaceGridItem(tempGridItemRootObject.transform, curPortalVersionMeetingData, mapMenuController, !isHighest);
                    openSpaceGridItemList.Add(item);
                }
                else if (roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
                {
                    var item = CreateGridItem(tempGridItemRootObject.transform, curPortalVersionMeetingData, mapMenuController, !isHighest);
                    persistentSpaceGridItemList.Add(item);
                }
                else if (roomType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
                {
                    var item = CreateGridItem(tempGridItemRootObject.transform, curPortalVersionMeetingData, mapMenuController, !isHighest);
                    dynamicSpaceGridItemList.Add(item);
                }

                i++;
            }

            // Create open space groups:
            if (openSpaceGridItemList.Count > 0)
            {
                string titleKey = "STRING_Map_RoomInfoPanel_RoomType_Container";
                string hintKey  = "STRING_Map_GridView_Tips_Container";
                // Sections are built in the order open space, persistent, dynamic, and each title
                // is created before its group; because SetParent adds both after their parent's
                // existing children, this fixes their order there.
                openSpaceGridTitleObject = CreateGridGroupTitle(titleKey, hintKey);
                openSpaceGridGroupObject = CreateGridGroupObject(openSpaceGridGroupTemplateObj);

                for (int k = 0; k < openSpaceGridItemList.Count; k++)
                {
                    // SetParent keeps world position by default, so local position, rotation and
                    // scale are reset from the item template after each item moves into the group.
                    openSpaceGridItemList[k].transform.SetParent(openSpaceGridGroupObject.transform);
                    openSpaceGridItemList[k].transform.localPosition = openSpaceGridItemTemplateObj.transform.localPosition;
                    openSpaceGridItemList[k].transform.localRotation = openSpaceGridItemTemplateObj.transform.localRotation;
                    openSpaceGridItemList[k].transform.localScale = openSpaceGridItemTemplateObj.transform.localScale;
                }
            }

            // Create persistent groups:
            if (persistentSpaceGridItemList.Count > 0)
            {
                string titleKey = "STRING_Map_RoomInfoPanel_RoomType_Persistent";
                string hintKey  = "STRING_Map_GridView_Tips_Persistent";
                persistentSpaceGridTitleObject = CreateGridGroupTitle(titleKey, hintKey);
                persistentSpaceGridGroupObject = CreateGridGroupObject(gridGroupTemplateObj);

                // Same move as for the open-space section, but the local transform is taken from
                // the regular item template.
                for (int k = 0; k < persistentSpaceGridItemList.Count; k++)
                {
                    persistentSpaceGridItemList[k].transform.SetParent(persistentSpaceGridGroupObject.transform);
                    persistentSpaceGridItemList[k].transform.localPosition = gridItemTemplateObj.transform.localPosition;
                    persistentSpaceGridItemList[k].transform.localRotation = gridItemTemplateObj.transform.localRotation;
                    persistentSpaceGridItemList[k].transform.localScale = gridItemTemplateObj.transform.localScale;
                }
            }

            // Create dynamic groups:
            if (dynamicSpaceGridItemList.Count > 0)
            {
                string titleKey = "STRING_Map_RoomInfoPanel_RoomType_Dynamic";
                string hintKey  = "STRING_Map_GridView_Tips_Dynamic";
                dynamicSpaceGridTitleObject = CreateGridGroupTitle(titleKey, hintKey);
                dynamicSpaceGridGroupObject = CreateGridGroupObject(gridGroupTemplateObj);

                for (int k = 0; k < dynamicSpaceGridItemList.Count; k++)
                {
                    dynamicSpaceGridItemList[k].transform.SetParent(dynamicSpaceGridGroupObject.transform);
                    dynamicSpaceGridItemList[k].transform.localPosition = gridItemTemplateObj.transform.localPosition;
                    dynamicSpaceGridItemList[k].transform.localRotation = gridItemTemplateObj.transform.localRotation;
                    dynamicSpaceGridItemList[k].transform.localScale = gridItemTemplateObj.transform.localScale;
                }
            }
        }

        /// <summary>
        /// Clones the heading template next to it and activates the clone. It then hands the clone
        /// the localization keys, which MinimapGridViewGroupTitle resolves at once and again
        /// whenever the language setting changes.
        /// </summary>
        private GameObject CreateGridGroupTitle(string titleKey, string hintKey)
        {
            var titleObject = GameObject.Instantiate(gridTitleTemplateObj);
            titleObject.transform.SetParent(gridTitleTemplateObj.transform.parent);
            titleObject.transform.localPosition = gridTitleTemplateObj.transform.localPosition;
            titleObject.transform.localRotation = gridTitleTemplateObj.transform.localRotation;
            titleObject.transform.localScale    = gridTitleTemplateObj.transform.localScale;
            titleObject.SetActive(true);

            var minimapTitle = titleObject.GetComponent<MinimapGridViewGroupTitle>();
            minimapTitle.SetTitleKey(titleKey);
            minimapTitle.SetHintKey(hintKey);

            return titleObject;
        }

        /// <summary>
        /// Clones a group template next to the template itself, with the same local transform, and
        /// activates it; items are moved in afterwards.
        /// </summary>
        private GameObject CreateGridGroupObject(GameObject templateObj)
        {
            var groupObject = GameObject.Instantiate(templateObj);
            groupObject.transform.SetParent(templateObj.transform.parent);
            groupObject.transform.localPosition = templateObj.transform.localPosition;
            groupObject.transform.localRotation = templateObj.transform.localRotation;
            groupObject.transform.localScale    = templateObj.transform.localScale;
            groupObject.SetActive(true);

            return groupObject;
        }

        /// <summary>
        /// Creates an open-space item under parentTransform, or under the template's parent when
        /// that is null, and fills it with the portal data and menu controller. It records the item
        /// in currentGridItemObjList so the next rebuild destroys it.
        /// </summary>
        private GameObject  CreateOpenSpaceGridItem(Transform parentTransform, ViverseSuperAppPortalModel portalData, BusinessMinimapMenuController mapMenuController, bool hideVersionText)
        {
            GameObject  newGridItemObj  = UnityEngine.Object.Instantiate(openSpaceGridItemTemplateObj);
            newGridItemObj.transform.SetParent(parentTransform == null ? openSpaceGridItemTemplateObj.transform.parent : parentTransform);
            newGridItemObj.transform.localPosition  = openSpaceGridItemTemplateObj.transform.localPosition;
            newGridItemObj.transform.localRotation  = openSpaceGridItemTemplateObj.transform.localRotation;
            newGridItemObj.transform.localScale     = openSpaceGridItemTemplateObj.transform.localScale;
            newGridItemObj.SetActive(true);

            var newGridItem = newGridItemObj.GetComponent<MinimapGridItem>();
            newGridItem.SetRoomInformation(portalData, mapMenuController, hideVersionText);

            newGridItem.SetPreviewImage();

            currentGridItemObjList.Add(newGridItemObj);

            return newGridItemObj;
        }

        /// <summary>
        /// Works like CreateOpenSpaceGridItem but clones the regular item template; used for
        /// persistent and dynamic rooms.
        /// </summary>
        private GameObject CreateGridItem(Transform parentTransform, ViverseSuperAppPortalModel portalData, BusinessMinimapMenuController mapMenuController, bool hideVersionText)
        {
            GameObject newGridItemObj = UnityEngine.Object.Instantiate(gridItemTemplateObj);
            newGridItemObj.transform.SetParent(parentTransform == null ? gridItemTemplateObj.transform.parent : parentTransform);
            newGridItemObj.transform.localPosition  = gridItemTemplateObj.transform.localPosition;
            newGridItemObj.transform.localRotation  = gridItemTemplateObj.transform.localRotation;
            newGridItemObj.transform.localScale     = gridItemTemplateObj.transform.localScale;
            newGridItemObj.SetActive(true);

            var newGridItem = newGridItemObj.GetComponent<MinimapGridItem>();
            newGridItem.SetRoomInformation(portalData, mapMenuController, hideVersionText);

            newGridItem.SetPreviewImage();

            currentGridItemObjList.Add(newGridItemObj);

            return newGridItemObj;
        }
    }
}
