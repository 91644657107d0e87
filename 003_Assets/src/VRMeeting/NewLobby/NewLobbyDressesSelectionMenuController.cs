/*
 * Groups the outfit and feet selection sub-menus into one dresses menu. It forwards listener
 * registration, gender refresh and selection calls to them. It keeps no selection state of its
 * own; the inspector assigns both sub-controllers and the shared scrollbar helper.
 */
using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    public class NewLobbyDressesSelectionMenuController : MenuController
    {
        [SerializeField]
        NewLobbyOutfitSelectionMenuController outfitSelectionMenuController = default;
        [SerializeField]
        NewLobbyFeetSelectionMenuController feetSelectionMenuController = default;

        [SerializeField]
        MultipleContentRectScrollBarHelper multipleContentRectScrollBarHelper = default;

        NewLobbyDressesSelectionMenuView menuView;

        /// <summary>
        /// A focus event and a leave-focus event bracket the time this menu is enabled.
        /// </summary>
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
            this.menuView = view as NewLobbyDressesSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {
            // NothingToDo
        }

        /// <summary>
        /// Each sub-controller keeps a single listener, so a second call replaces the previous
        /// handler instead of adding one.
        /// </summary>
        public void AddOutfitListener(System.Action<AvatarOutfitUtils.OutfitType, AvatarOutfitUtils.OutfitColor> actionEvent)
        {
            outfitSelectionMenuController.AddListener(actionEvent);
        }

        public void AddFeetListener(System.Action<AvatarOutfitUtils.FeetType> actionEvent)
        {
            feetSelectionMenuController.AddListener(actionEvent);
        }

        /// <summary>
        /// genderIdx goes unchanged to both lists, and each list shows only the icons that match
        /// it. The scrollbar is refreshed last, after both lists have changed which icons are
        /// visible.
        /// </summary>
        public void RefreshAvatarDressesIcon(int genderIdx)
        {
            outfitSelectionMenuController.RefreshAvatarOutfitIcon(genderIdx);
            feetSelectionMenuController.RefreshAvatarFeetIcon(genderIdx);

            multipleContentRectScrollBarHelper.RefreshScrollBar();
        }

        public void SelectAvatarOutfit(AvatarOutfitUtils.OutfitType outfitType, AvatarOutfitUtils.OutfitColor outfitColor)
        {
            outfitSelectionMenuController.SelectAvatarOutfit(outfitType, outfitColor);
        }

        public void SelectAvatarFeet(AvatarOutfitUtils.FeetType feetType)
        {
            feetSelectionMenuController.SelectAvatarFeet(feetType);
        }
    }
}
