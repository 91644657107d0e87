/*
 * Shows one icon per enabled color entry and reports clicks as a color and pattern id to a single
 * listener. Each icon carries its array index, so a click or a selection maps straight back to its
 * data. SelectShirtColor moves the highlight to the icon that matches a given color and falls back
 * to the first icon. Enabling and disabling the object raises focus and leave-focus events named
 * after the GameObject.
 */
using System;
using UnityEngine;

namespace VRMeeting.NewLobby
{
    public class NewLobbyColorSelectionMenuController : AvatarCategoryController
    {
        /// <summary>
        /// Inspector entry. The sprite and color drive the icon, and patternId tells apart entries
        /// that share a color.
        /// </summary>
        [Serializable]
        public class AvatarColorIconData : AvatarIconData
        {
            [SerializeField] public Sprite colorSprite;
            [SerializeField] public Color color;
            [SerializeField] public int patternId;
        }
        
        [SerializeField]
        private AvatarColorIconData[] avatarDataArray;
        private NewLobbyColorSelectionMenuView menuView;
        /// <summary>
        /// Only one listener is held; AddListener replaces it instead of adding to it.
        /// </summary>
        private Action<Color, int> onIconClickEvent; // Color; int pattern id

        private void OnEnable()
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuFocusEvent(gameObject.name));
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuLeaveFocusEvent(gameObject.name));
        }

        protected override void SetMenuView(Menu.MenuView view)
        {
            menuView = view as NewLobbyColorSelectionMenuView;
        }

        protected override void CreateMenuModel()
        {
            CreateAvatarIconItem();
        }

        private void CreateAvatarIconItem()
        {
            Vector2 middleCellSize = menuView.GetCellSize();
            for (int i = 0; i < avatarDataArray.Length; ++i)
            {
                // The array index is passed as the icon's index, not a running count. Disabled
                // entries are skipped, so indices can have gaps while OnIconClick and
                // SelectShirtColor still look up the right entry.
                int index = i;
                AvatarColorIconData data = avatarDataArray[index];
                if (data.isEnable == false)
                {
                    continue;
                }

                GameObject scrollViewIcon = Instantiate(iconItemPrefab, iconItemRoot);
                scrollViewIcon.transform.localScale = Vector3.one;
                AvatarIconController iconController = scrollViewIcon.GetComponent<AvatarIconController>();
                iconController.LoadColorIcon(data.colorSprite, index, middleCellSize, data.color);
                iconController.AddListener(OnIconClick);
                avatarIconControllerList.Add(iconController);
            }
        }
        
        /// <summary>
        /// AddListener has to run before the first icon click, because the stored action is invoked
        /// directly.
        /// </summary>
        private void OnIconClick(int avatarIdx)
        {
            AvatarColorIconData data = avatarDataArray[avatarIdx];
            onIconClickEvent.Invoke(data.color, data.patternId);
        }

        public void AddListener(Action<Color, int> actionEvent)
        {
            onIconClickEvent = actionEvent;
        }

        /// <summary>
        /// Clears the previous highlight, then picks the first icon whose color matches. A pattern
        /// id of 0 accepts any pattern with that color.
        /// </summary>
        public void SelectShirtColor(Color color, int patternId)
        {
            if(selectedIconController != null)
                selectedIconController.SetUnSelect();
            
            bool hasAssignColor = false;
            foreach (var controller in avatarIconControllerList)
            {
                int index = controller.AvatarIndex;
                AvatarColorIconData data = avatarDataArray[index];
                
                //如果patternId為0代表要找全部顏色，
                //因為本身有多種pattern顏色相同，因此patternId不會為0
                bool isSamePattern = patternId == 0 || (data.color == color && data.patternId == patternId);
                if (data.color == color && isSamePattern)
                {
                    selectedIconController = controller;
                    selectedIconController.SetSelect();
                    hasAssignColor = true;
                    break;
                }
            }

            // When no icon matches, the first created icon is selected, so the list must be
            // non-empty by this point.
            if (hasAssignColor == false)
            {
                selectedIconController = avatarIconControllerList[0];
                selectedIconController.SetSelect();
            }
        }
    }
}
