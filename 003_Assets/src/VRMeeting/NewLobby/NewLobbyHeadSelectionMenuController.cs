/*
 * Shows built-in head icons from an inspector array plus custom avatars added at runtime, and
 * reports the clicked choice as a built-in index or a custom avatar id. Built-in icons carry their
 * array index. Custom icons get indexes that continue after the array, and OnIconClick and
 * SelectedAvatarHeadId map those indexes back to avatar ids through customHeadIconDataList.
 * SetCurrentAvatar switches the grid between built-in icons and custom icons, and SelectAvatarHead
 * marks one icon. A negative id selects the separate customAvatarIconController.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using CommonComponent;
using System.Linq;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    public class NewLobbyHeadSelectionMenuController : AvatarCategoryController
    {
        [Serializable]
        public class AvatarHeadIconData : AvatarIconData
        {
            public Sprite headIcon;
        }

        /// <summary>
        /// AddCustomAvatar creates these at runtime. Each one pairs a saved avatar id with the icon
        /// shown for it.
        /// </summary>
        public class AvatarCustomHeadIconData : AvatarHeadIconData
        {
            public int id;
            public AvatarIconController avatarIconController;

            /// <summary>
            /// The snapshot load finishes through callbacks. On success the icon switches from the
            /// placeholder to the snapshot texture; on failure the placeholder stays and an error
            /// is logged.
            /// </summary>
            public void LoadIcon(VRAvatar.AvatarData.VRAvatarData avatarData)
            {
                VRMeetingAvatarSnapshotManager.instance.LoadSelfAvatarSnapshot(avatarData,
                (Texture2D texture, int genderIdx, bool isFullbody) =>
                {
                    avatarIconController.LoadCustomAvatarIcon(texture, genderIdx, isFullbody, true);
                }, (string errorMsg) =>
                {
                    Debug.LogError("AvatarCustomHeadIconData::OnLoadedAvatarFailed:" + errorMsg);
                });
            }
        }

        [SerializeField]
        AvatarIconController customAvatarIconController = default;

        [SerializeField]
        private AvatarHeadIconData[] avatarDataArray = default;

        private NewLobbyHeadSelectionMenuView menuView;
        
        /// <summary>
        /// Entries are kept in the order they were added, so each entry's icon index is
        /// avatarDataArray.Length plus its position in this list.
        /// </summary>
        private List<AvatarCustomHeadIconData> customHeadIconDataList = new List<AvatarCustomHeadIconData>();

        private Action<int> onIconClickEvent;

        /// <summary>
        /// This placeholder shows on custom icons until their snapshot loads.
        /// </summary>
        [SerializeField]
        Sprite defaultHeadIcon;

        void OnEnable()
        {
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        protected override void SetMenuView(MenuView view)
        {
            this.menuView = view as NewLobbyHeadSelectionMenuView;
        }

        /// <summary>
        /// The extra customAvatarIconController uses the same OnIconClick handler as the generated
        /// icons.
        /// </summary>
        protected override void CreateMenuModel()
        {
            CreateAvatarIconItem();
            customAvatarIconController.AddListener(OnIconClick);
        }

        public void OpenMenu()
        {
            menuView.OpenMenu();
        }

        public void CloseMenu()
        {
            menuView.CloseMenu();
        }

        private void CreateAvatarIconItem()
        {
            // Unlike the feet grid, head icons use the full cell size.
            var cellSize = menuView.GetCellSize();

            for (int i = 0; i < avatarDataArray.Length; i++)
            {
                var avatarIdx = i;
                var data = avatarDataArray[avatarIdx];

                if (data.isEnable)
                {
                    GameObject iconItem = GameObject.Instantiate(iconItemPrefab, iconItemRoot);
                    iconItem.transform.localScale = Vector3.one;

                    var iconItemController = iconItem.GetComponent<AvatarIconController>();
                    iconItemController.LoadAvatarIcon(data.headIcon, avatarIdx, cellSize);
                    iconItemController.InitializeItem(contentRectScrollBarHelper);
                    iconItemController.AddListener(OnIconClick);
                    avatarIconControllerList.Add(iconItemController);
                }
            }
        }

        /// <summary>
        /// An index at or above the built-in icon count is looked up among the custom icons and
        /// reported as that avatar's id. Any other index, or an index with no match, is reported as
        /// it is. For example, with 5 enabled built-in entries, clicking index 6 reports the id of
        /// the second custom avatar.
        /// </summary>
        private void OnIconClick(int avatarIdx)
        {
            if (avatarIdx >= avatarIconControllerList.Count)
            {
                foreach (var item in customHeadIconDataList)
                {
                    if (item.avatarIconController.AvatarIndex == avatarIdx)
                    {
                        onIconClickEvent(item.id);
                        return;
                    }
                }
            }
            onIconClickEvent(avatarIdx);
        }

        public void AddListener(Action<int> actionEvent)
        {
            onIconClickEvent = actionEvent;
        }

        /// <summary>
        /// Destroys the custom icon objects and empties the list, so the next AddCustomAvatar
        /// numbers from avatarDataArray.Length again.
        /// </summary>
        public void ClearCustomAvatar()
        {
            foreach (var item in customHeadIconDataList)
            {
                GameObject.Destroy(item.avatarIconController.gameObject);
            }
            customHeadIconDataList.Clear();
        }

        public void AddCustomAvatar(VRAvatar.AvatarData.VRAvatarData avatarData, bool isEditable)
        {
            var cellSize = menuView.GetCellSize();
            // Example: with 5 array entries and 2 custom avatars already added, the new icon gets
            // index 7.
            var avatarIdx = avatarDataArray.Length + customHeadIconDataList.Count;

            GameObject iconItem = GameObject.Instantiate(iconItemPrefab, iconItemRoot);
            iconItem.transform.localScale = Vector3.one;

            var avatarIconController = iconItem.GetComponent<AvatarIconController>();
            avatarIconController.LoadAvatarIcon(defaultHeadIcon, avatarIdx, cellSize);
            avatarIconController.InitializeItem(contentRectScrollBarHelper);
            avatarIconController.SetItemEditable(isEditable);
            avatarIconController.AddListener(OnIconClick);

            var data = new AvatarCustomHeadIconData();
            data.id = (int)avatarData.Id.Value;
            // Customization gender 0 maps to Gender value 0, and any other value maps to 1.
            data.gender = (Gender)(avatarData.ModelData.CustomizationData.gender == 0 ? 0 : 1);
            data.avatarIconController = avatarIconController;
            // Starts the asynchronous snapshot load; the icon keeps defaultHeadIcon until the load
            // finishes.
            data.LoadIcon(avatarData);
            customHeadIconDataList.Add(data);
        }

        /// <summary>
        /// In custom mode the built-in icons and customAvatarIconController are hidden and every
        /// custom icon is shown; otherwise it is the reverse. Each icon whose id or index equals id
        /// gets selected, because the loops do not stop at the first match.
        /// </summary>
        public void SetCurrentAvatar(int id, bool isCumstomAvatar)
        {
            if (selectedIconController != null)
            {
                selectedIconController.SetUnSelect();
            }

            int rowCount;
            if (isCumstomAvatar)
            {
                foreach (var item in avatarIconControllerList)
                {
                    item.gameObject.SetActive(false);
                }

                foreach (var item in customHeadIconDataList)
                {
                    item.avatarIconController.gameObject.SetActive(true);
                    if (item.id == id)
                    {
                        this.selectedIconController = item.avatarIconController;
                        selectedIconController.SetSelect();
                    }
                }
                rowCount = customHeadIconDataList.Count + 1;
            }
            else
            {
                foreach (var item in avatarIconControllerList)
                {
                    item.gameObject.SetActive(true);
                    if (item.AvatarIndex == id)
                    {
                        this.selectedIconController = item;
                        selectedIconController.SetSelect();
                    }
                }

                foreach (var item in customHeadIconDataList)
                {
                    item.avatarIconController.gameObject.SetActive(false);
                }
                rowCount = avatarIconControllerList.Count + 1;
            }

            customAvatarIconController.gameObject.SetActive(!isCumstomAvatar);

            menuView.RefreshView(rowCount);
            // Runs after the view refresh, so it works on the updated row count.
            contentRectScrollBarHelper.RefreshScrollBar();
        }

        /// <summary>
        /// A negative avatarId selects customAvatarIconController. Otherwise isDefaultAvatar
        /// decides whether avatarId is matched against built-in array indexes or custom avatar ids.
        /// With no match, no icon is selected.
        /// </summary>
        public void SelectAvatarHead(int avatarId, bool isDefaultAvatar)
        {
            if (selectedIconController != null)
            {
                selectedIconController.SetUnSelect();
            }

            if (avatarId < 0)
            {
                this.selectedIconController = customAvatarIconController;
                selectedIconController.SetSelect();
                return;
            }

            if (isDefaultAvatar)
            {
                foreach (var item in avatarIconControllerList)
                {
                    if (item.AvatarIndex == avatarId)
                    {
                        this.selectedIconController = item;
                        selectedIconController.SetSelect();
                        return;
                    }
                }
            }
            else
            {
                foreach (var item in customHeadIconDataList)
                {
                    if (item.id == avatarId)
                    {
                        this.selectedIconController = item.avatarIconController;
                        selectedIconController.SetSelect();
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// Returns -1 with no selection. If the selected index falls past the built-in icons and
        /// matches a custom entry, it returns that avatar's id. Otherwise it returns the icon's
        /// index.
        /// </summary>
        public int SelectedAvatarHeadId
        {
            get
            {
                if (selectedIconController != null)
                {
                    var avatarIdx = selectedIconController.AvatarIndex;
                    if (avatarIdx >= avatarIconControllerList.Count)
                    {
                        foreach (var item in customHeadIconDataList)
                        {
                            if (item.avatarIconController.AvatarIndex == avatarIdx)
                            {
                                return item.id;
                            }
                        }
                    }

                    return selectedIconController.AvatarIndex;
                }
                return -1;
            }
        }
    }
}
