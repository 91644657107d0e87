using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Altatro.Portal;
using VRMeeting.Menu;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// View of the business minimap: the floor map with the user's and the portals' marks, the floor list and the buttons.
    /// World x/z are placed on the map by the floor bounds that the controller passes.
    /// </summary>
    public class BusinessMinimapMenuView : MenuView
    {
        /// <summary>
        /// Seconds taken to slide the map so the user's mark is centered.
        /// </summary>
        private const float MoveToCenterDuration = 0.3f;

        [Header("Map")]
        [SerializeField] private RectTransform mapContent = null;
        [SerializeField] private RawImage mapImage = null;
        [SerializeField] private Vector2 mapSize = new Vector2(1000f, 1000f);
        [SerializeField] private RectTransform selfIndicator = null;
        [SerializeField] private RectTransform portalButtonRoot = null;
        [SerializeField] private GameObject portalButtonTemplate = null;

        [Header("Views")]
        [SerializeField] private GameObject oneMapViewRoot = null;
        [SerializeField] private GameObject gridViewRoot = null;
        [SerializeField] private Toggle gridViewToggle = null;
        [SerializeField] private GameObject tutorialHighlight = null;
        [SerializeField] private GameObject interactionBlocker = null;

        [Header("Floor drop down")]
        [SerializeField] private GameObject dropDownRoot = null;
        [SerializeField] private RectTransform dropDownItemRoot = null;
        [SerializeField] private GameObject dropDownItemTemplate = null;
        [SerializeField] private TextMeshProUGUI selectedFloorText = null;

        [Header("Panels and buttons")]
        [SerializeField] private TextMeshProUGUI roomNameText = null;
        [SerializeField] private GameObject sessionInfoPanel = null;
        [SerializeField] private GameObject searchBar = null;
        [SerializeField] private GameObject publicSpaceListButton = null;
        [SerializeField] private TextMeshProUGUI publicSpacesButtonText = null;
        [SerializeField] private GameObject switchBuildingButton = null;
        [SerializeField] private TextMeshProUGUI switchBuildingButtonText = null;

        private class PortalButtonItem
        {
            public GameObject buttonObj;
            public RectTransform rect;
            public Vector3 worldPosition;
        }

        private class FloorItem
        {
            public GameObject itemObj;
            public string floorName;
            public int floorIndex;
        }

        private readonly List<PortalButtonItem> portalButtons = new List<PortalButtonItem>();
        private readonly List<FloorItem> floorItems = new List<FloorItem>();

        /// <summary>
        /// True while the map slides to center. The controller ignores input while it is set.
        /// </summary>
        private bool isMapAutoAdjusting = false;
        public bool IsMapAutoAdjusting
        {
            get { return isMapAutoAdjusting; }
        }

        #region Buttons and panels
        public void ShowHidePublicSpaceListButton(bool isShow)
        {
            SetObjActive(publicSpaceListButton, isShow);
        }

        public void SetPublicSpacesButtonText(string text)
        {
            SetText(publicSpacesButtonText, text);
        }

        public void SetSwitchBuildingButtonText(string text)
        {
            SetText(switchBuildingButtonText, text);
        }

        public void ShowHideSwitchBuildingButton(bool isShow)
        {
            SetObjActive(switchBuildingButton, isShow);
        }

        public void ShowHideSearchBar(bool isShow)
        {
            SetObjActive(searchBar, isShow);
        }

        public void SetSessionInfoPanelObjActive(bool isActive)
        {
            SetObjActive(sessionInfoPanel, isActive);
        }

        public void SetRoomName(string roomName)
        {
            SetText(roomNameText, roomName);
        }

        public void BlockInteraction()
        {
            SetObjActive(interactionBlocker, true);
        }

        public void ShowTutorialHighlight(bool isEnable)
        {
            SetObjActive(tutorialHighlight, isEnable);
        }

        public void SwitchToGridToggle()
        {
            if (gridViewToggle != null)
            {
                gridViewToggle.SetIsOnWithoutNotify(true);
            }
        }
        #endregion

        #region Floor drop down
        public void ClearAllDropDownOptions()
        {
            foreach (var item in floorItems)
            {
                if (item.itemObj != null)
                {
                    Destroy(item.itemObj);
                }
            }
            floorItems.Clear();
            // The list is made visible again on every rebuild. The controller hides it afterwards
            // when there is at most one floor.
            SetDropDownListVisible(true);
        }

        public void AddFloorDropDownItem(string floorName, int floorIndex, int currentFloorIndex, BusinessMinimapMenuController controller)
        {
            FloorItem item = new FloorItem();
            item.floorName = floorName;
            item.floorIndex = floorIndex;

            if (dropDownItemTemplate != null)
            {
                item.itemObj = Instantiate(dropDownItemTemplate, dropDownItemRoot != null ? dropDownItemRoot : dropDownItemTemplate.transform.parent, false);
                item.itemObj.SetActive(true);
                SetText(item.itemObj.GetComponentInChildren<TextMeshProUGUI>(true), floorName);

                Button button = item.itemObj.GetComponentInChildren<Button>(true);
                if (button != null && controller != null)
                {
                    // The lambda captures this call's floorIndex, so each button keeps its own
                    // index.
                    button.onClick.AddListener(() => { controller.OnFloorButtonClicked(floorIndex); });
                }
            }

            // The item is kept even without a template, so SelectOnFloorDropDownItem can still
            // find its name.
            floorItems.Add(item);
            if (floorIndex == currentFloorIndex)
            {
                SetText(selectedFloorText, floorName);
            }
        }

        /// <summary>
        /// An index with no item, such as -1 without an "All" option, leaves the selected text
        /// unchanged.
        /// </summary>
        public void SelectOnFloorDropDownItem(int floorIndex)
        {
            foreach (var item in floorItems)
            {
                if (item.floorIndex == floorIndex)
                {
                    SetText(selectedFloorText, item.floorName);
                    return;
                }
            }
        }

        public void SetDropDownListVisible(bool isVisible)
        {
            SetObjActive(dropDownRoot, isVisible);
        }
        #endregion

        #region Map
        public void ShowOneMapView()
        {
            SetObjActive(oneMapViewRoot, true);
            SetObjActive(gridViewRoot, false);
        }

        public void ShowGridView(ViverseDeeplinkPosterUiHelper[] portalList, MinimapFloorData floorData, int currentFloorIndex, BusinessMinimapMenuController controller)
        {
            SetObjActive(oneMapViewRoot, false);
            SetObjActive(gridViewRoot, true);
        }

        public void SetMapImage(Texture2D mapTexture)
        {
            if (mapImage != null)
            {
                mapImage.texture = mapTexture;
            }
        }

        public void SetMapScale(float scale)
        {
            if (mapContent != null)
            {
                mapContent.localScale = new Vector3(scale, scale, 1f);
            }
        }

        public void AddMapOffset(Vector2 offset)
        {
            if (mapContent != null)
            {
                mapContent.anchoredPosition += offset;
            }
        }

        /// <summary>
        /// Moves the map so that the user's mark is at the center of the view.
        /// </summary>
        public IEnumerator MoveSelfIndicatorToCenterCoroutine()
        {
            if (mapContent == null || selfIndicator == null)
            {
                yield break;
            }

            isMapAutoAdjusting = true;
            Vector2 startPos = mapContent.anchoredPosition;
            // Content position is the negated mark position times the scale. A mark at (250, 100)
            // with scale 2 puts the content at (-500, -200).
            Vector2 targetPos = -Vector2.Scale(selfIndicator.anchoredPosition, new Vector2(mapContent.localScale.x, mapContent.localScale.y));
            float time = 0f;
            while (time < MoveToCenterDuration)
            {
                time += Time.deltaTime;
                mapContent.anchoredPosition = Vector2.Lerp(startPos, targetPos, Mathf.Clamp01(time / MoveToCenterDuration));
                yield return null;
            }
            // The last lerp step may stop short of the end, so the target is set exactly.
            mapContent.anchoredPosition = targetPos;
            isMapAutoAdjusting = false;
        }

        public void UpdateSelfIndicatorTransform(Transform headTransform, float floorCenterX, float floorCenterZ, float floorLengthX, float floorLengthZ, bool isActive)
        {
            if (selfIndicator == null || headTransform == null)
            {
                return;
            }

            SetObjActive(selfIndicator.gameObject, isActive);
            // Map x follows world x and map y follows world z.
            selfIndicator.anchoredPosition = WorldToMap(headTransform.position, floorCenterX, floorCenterZ, floorLengthX, floorLengthZ);
            // the mark points where the user looks
            selfIndicator.localEulerAngles = new Vector3(0f, 0f, -headTransform.eulerAngles.y);
        }
        #endregion

        #region Portals
        public void CleanPortalButtons()
        {
            foreach (var item in portalButtons)
            {
                if (item.buttonObj != null)
                {
                    Destroy(item.buttonObj);
                }
            }
            portalButtons.Clear();
        }

        public void CreatePortalButton(Vector3 portalPosition, float floorCenterX, float floorCenterZ, float floorLengthX, float floorLengthZ,
            string roomName, List<AltatroSuperAppPortalModel> portalData, BusinessMinimapMenuController controller)
        {
            if (portalButtonTemplate == null)
            {
                Debug.LogWarning("[BusinessMinimapMenuView][CreatePortalButton] portalButtonTemplate is null");
                return;
            }

            GameObject buttonObj = Instantiate(portalButtonTemplate, portalButtonRoot != null ? portalButtonRoot : portalButtonTemplate.transform.parent, false);
            buttonObj.SetActive(true);
            SetText(buttonObj.GetComponentInChildren<TextMeshProUGUI>(true), roomName);

            RectTransform rect = buttonObj.GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.anchoredPosition = WorldToMap(portalPosition, floorCenterX, floorCenterZ, floorLengthX, floorLengthZ);
            }

            PortalButtonItem item = new PortalButtonItem();
            item.buttonObj = buttonObj;
            item.rect = rect;
            // The world position is stored so UpdatePortalPosition can place the button again with
            // new bounds.
            item.worldPosition = portalPosition;
            portalButtons.Add(item);
        }

        /// <summary>
        /// Runs every frame. Buttons destroyed elsewhere are skipped.
        /// </summary>
        public void UpdatePortalPosition(float floorCenterX, float floorCenterZ, float floorLengthX, float floorLengthZ)
        {
            foreach (var item in portalButtons)
            {
                if (item.buttonObj == null)
                {
                    continue;
                }

                if (item.rect != null)
                {
                    item.rect.anchoredPosition = WorldToMap(item.worldPosition, floorCenterX, floorCenterZ, floorLengthX, floorLengthZ);
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps x/z to map units around the center. With center 10, length 40 and width 1000, world
        /// x 20 gives 250. A zero or negative length gives 0 on that axis, which avoids a division
        /// by zero.
        /// </summary>
        private Vector2 WorldToMap(Vector3 worldPosition, float floorCenterX, float floorCenterZ, float floorLengthX, float floorLengthZ)
        {
            float x = floorLengthX > 0f ? (worldPosition.x - floorCenterX) / floorLengthX * mapSize.x : 0f;
            float y = floorLengthZ > 0f ? (worldPosition.z - floorCenterZ) / floorLengthZ * mapSize.y : 0f;
            return new Vector2(x, y);
        }

        private static void SetObjActive(GameObject obj, bool isActive)
        {
            // Called every frame from Update, so SetActive is only called when the state actually
            // changes.
            if (obj != null && obj.activeSelf != isActive)
            {
                obj.SetActive(isActive);
            }
        }

        private static void SetText(TextMeshProUGUI textComp, string text)
        {
            if (textComp != null)
            {
                textComp.text = text;
            }
        }
    }
}
