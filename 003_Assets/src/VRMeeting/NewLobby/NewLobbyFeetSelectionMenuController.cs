/*
 * Builds the feet icon grid from an inspector array, filters it by gender and reports the feet
 * type of the clicked icon to one listener. CreateMenuModel creates the icons once, for enabled
 * entries only. Each icon remembers its array index, which OnIconClick and the refresh and select
 * methods use to look up its data. A gender refresh clears any selection made before it.
 */
using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    public class NewLobbyFeetSelectionMenuController : AvatarCategoryController
    {
        /// <summary>
        /// Icons are drawn at 90% of the view's cell size.
        /// </summary>
        private float iconScale = 0.9f;

        [Serializable]
        public class AvatarFeetIconData : AvatarIconData
        {
            public Sprite feetIcon;
            public AvatarOutfitUtils.FeetType feetType;
        }

        [SerializeField]
        private AvatarFeetIconData[] avatarDataArray = default;

        private NewLobbyFeetSelectionMenuView menuView;

        private Action<AvatarOutfitUtils.FeetType> onIconClickEvent;

        protected override void SetMenuView(MenuView view)
        {
            this.menuView = view as NewLobbyFeetSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {
            CreateAvatarIconItem();
            int rowCount = avatarIconControllerList.Count;
            menuView.RefreshView(rowCount);
        }

        private void CreateAvatarIconItem()
        {
            var cellSize = menuView.GetCellSize() * iconScale;

            for (int i = 0; i < avatarDataArray.Length; i++)
            {
                // The icon stores its array index, not its list position. With entry 1 disabled in
                // a three-entry array, the list holds icons with indexes 0 and 2.
                var avatarIdx = i;
                var data = avatarDataArray[avatarIdx];

                if (data.isEnable)
                {
                    GameObject iconItem = GameObject.Instantiate(iconItemPrefab, iconItemRoot);
                    iconItem.transform.localScale = Vector3.one;

                    var iconItemController = iconItem.GetComponent<AvatarIconController>();
                    iconItemController.LoadAvatarIcon(data.feetIcon, avatarIdx, cellSize);
                    iconItemController.InitializeItem(contentRectScrollBarHelper);
                    iconItemController.AddListener(OnIconClick);
                    avatarIconControllerList.Add(iconItemController);
                }
            }
        }

        private void OnIconClick(int avatarIdx)
        {
            var data = avatarDataArray[avatarIdx];
            onIconClickEvent(data.feetType);
        }

        /// <summary>
        /// Only the latest handler is kept; a new call replaces the earlier one.
        /// </summary>
        public void AddListener(Action<AvatarOutfitUtils.FeetType> actionEvent)
        {
            onIconClickEvent = actionEvent;
        }

        public void RefreshAvatarFeetIcon(int genderIdx)
        {
            Gender gender = (Gender)genderIdx;
            var rowCount = 0;
            foreach (var item in avatarIconControllerList)
            {
                var data = avatarDataArray[item.AvatarIndex];
                // Entries marked Gender.All show for every gender. rowCount counts only the shown
                // icons and is used to size the view.
                bool isActive = data.gender == gender || data.gender == Gender.All;
                if (isActive)
                {
                    rowCount++;
                }
                item.SetUnSelect();
                item.gameObject.SetActive(isActive);
            }

            // Every icon was just unselected, so the stored selection is dropped too.
            this.selectedIconController = null;
            menuView.RefreshView(rowCount);
        }

        public void SelectAvatarFeet(AvatarOutfitUtils.FeetType feetType)
        {
            if (selectedIconController != null)
            {
                selectedIconController.SetUnSelect();
            }

            // The first icon with a matching feet type is selected, whether or not it is shown. If
            // no icon matches, nothing is selected on screen.
            foreach (var item in avatarIconControllerList)
            {
                var avatarIdx = item.AvatarIndex;
                if (avatarDataArray[avatarIdx].feetType == feetType)
                {
                    this.selectedIconController = item;
                    selectedIconController.SetSelect();
                    break;
                }
            }
        }
    }
}
