/*
 * Holds one avatar choice in a picker: LoadAvatarIcon fits a sprite into a centred cell, and a
 * click reports the item's Id through callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    public class ViewerAvatarIconController : MenuController
    {
        // Related view on UI
        ViewerAvatarIconView avatarIconView;
        
        [SerializeField] private Image avatarIcon;
        [SerializeField] private Button itemButton;

        private ViewerAvatarIconType iconType;
        
        /// <summary>
        /// Both start at -1, so a click before Id is assigned reports -1.
        /// </summary>
        private int avatarIndex = -1;
        private int id = -1;

        public int Id { get => id; set => id = value; }
        public int AvatarIndex { get => avatarIndex; set => avatarIndex = value; }
        public ViewerAvatarIconType IconType { get => iconType; set => iconType = value; }
        
        public Action<int> callback;
        
        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            avatarIconView = view as ViewerAvatarIconView;
        }
        
        void OnEnable()
        {
            
        }

        /// <summary>
        /// Does nothing when the image reference or the sprite is null. Otherwise it anchors the
        /// icon to its parent's centre, sizes it to cellSize, zeroes its offset and resets its
        /// scale, so a 120x120 cell gives a centred 120x120 icon whatever the earlier layout was.
        /// </summary>
        public void LoadAvatarIcon(Sprite sprite, Vector2 cellSize)
        {
            if (avatarIcon == null || sprite == null)
                return;
            
            avatarIcon.sprite = sprite;
            RectTransform a = avatarIcon.gameObject.GetComponent<RectTransform>();
            a.anchorMax = new Vector2(0.5f, 0.5f);
            a.anchorMin = new Vector2(0.5f, 0.5f);
            a.sizeDelta = cellSize;
            a.anchoredPosition = Vector2.zero;
            a.localScale = new Vector3(1, 1, 1);
        }
        
        /// <summary>
        /// Changes only the size, keeping the anchors and position set by LoadAvatarIcon.
        /// </summary>
        public void UpdateIconRectSize(Vector2 targetSize)
        {
            if (avatarIcon == null)
                return;
            
            RectTransform a = avatarIcon.gameObject.GetComponent<RectTransform>();
            a.sizeDelta = targetSize;
        }
        
        public void OnAvatarItemClick()
        {
            Debug.Log($"[ViewerAvatarIconController::OnAvatarItemClick] id:{id}");
            callback?.Invoke(id);
        }

        /// <summary>
        /// Skipped without error when no button is assigned.
        /// </summary>
        public void SetItemInteractable(bool value)
        {
            if (itemButton != null)
            {
                itemButton.interactable = value;
            }
        }
    }
}
