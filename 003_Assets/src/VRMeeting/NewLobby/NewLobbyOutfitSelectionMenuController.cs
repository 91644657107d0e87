using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Icon grid for outfits. Each icon's AvatarIndex points into avatarDataArray, disabled entries
    /// included, so the array order must stay fixed once CreateMenuModel has run.
    /// </summary>
    public class NewLobbyOutfitSelectionMenuController : AvatarCategoryController
    {
        /// <summary>
        /// Icons fill 90% of a grid cell, e.g. a 100-unit cell gives 90-unit icons.
        /// </summary>
        private float iconScale = 0.9f;

        [Serializable]
        public class AvatarOutfitIconData : AvatarIconData
        {
            public Sprite outfitIcon;
            public AvatarOutfitUtils.OutfitType outfitType;
            public AvatarOutfitUtils.OutfitColor outfitColor;
        }

        [SerializeField]
        private AvatarOutfitIconData[] avatarDataArray = default;

        private NewLobbyAvatarGridMenuView menuView;

        private Action<AvatarOutfitUtils.OutfitType, AvatarOutfitUtils.OutfitColor> onIconClickEvent;

        protected override void SetMenuView(MenuView view)
        {
            this.menuView = view as NewLobbyAvatarGridMenuView;
        }

        protected override void CreateMenuModel()
        {
            CreateAvatarIconItem();
            int rowCount = avatarIconControllerList.Count;
            // This count is every enabled entry, before any gender filter is applied.
            menuView.RefreshView(rowCount);
        }

        private void CreateAvatarIconItem()
        {
            var cellSize = menuView.GetCellSize() * iconScale;

            for (int i = 0; i < avatarDataArray.Length; i++)
            {
                // A copy of i, so each icon keeps its own array index. Disabled entries are
                // skipped but still use up an index.
                var avatarIdx = i;
                var data = avatarDataArray[avatarIdx];

                if (data.isEnable)
                {
                    GameObject iconItem = GameObject.Instantiate(iconItemPrefab, iconItemRoot);
                    iconItem.transform.localScale = Vector3.one;

                    var iconItemController = iconItem.GetComponent<AvatarIconController>();
                    iconItemController.LoadAvatarIcon(data.outfitIcon, avatarIdx, cellSize);
                    iconItemController.InitializeItem(contentRectScrollBarHelper);
                    iconItemController.AddListener(OnIconClick);
                    avatarIconControllerList.Add(iconItemController);
                }
            }
        }

        private void OnIconClick(int avatarIdx)
        {
            var data = avatarDataArray[avatarIdx];
            onIconClickEvent?.Invoke(data.outfitType, data.outfitColor);
        }

        public void AddListener(Action<AvatarOutfitUtils.OutfitType, AvatarOutfitUtils.OutfitColor> actionEvent)
        {
            // Replaces any earlier listener, so only one receives clicks.
            onIconClickEvent = actionEvent;
        }

        public void RefreshAvatarOutfitIcon(int genderIdx)
        {
            Gender gender = (Gender)genderIdx;
            var rowCount = 0;
            foreach (var item in avatarIconControllerList)
            {
                var data = avatarDataArray[item.AvatarIndex];
                // Gender.All entries show for every gender.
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

        public void SelectAvatarOutfit(AvatarOutfitUtils.OutfitType outfitType, AvatarOutfitUtils.OutfitColor outfitColor)
        {
            if (selectedIconController != null)
            {
                selectedIconController.SetUnSelect();
            }

            foreach (var item in avatarIconControllerList)
            {
                var data = avatarDataArray[item.AvatarIndex];
                // The first matching entry wins. With no match, nothing stays selected.
                if (data.outfitType == outfitType && data.outfitColor == outfitColor)
                {
                    this.selectedIconController = item;
                    selectedIconController.SetSelect();
                    break;
                }
            }
        }
    }
}
