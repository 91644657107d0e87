using System;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// One icon of an avatar category menu. Reports its index when clicked.
    /// </summary>
    public class AvatarIconController : MonoBehaviour
    {
        [SerializeField] private InteractButton iconButton = default;
        [SerializeField] private Image iconImage = default;
        [SerializeField] private RawImage customIconImage = default;
        [SerializeField] private Image colorImage = default;
        [SerializeField] private GameObject selectedObj = default;
        [SerializeField] private GameObject editableObj = default;
        [SerializeField] private GameObject fullBodyObj = default;
        [SerializeField] private RectTransform iconRect = default;

        /// <summary>
        /// Stays -1 until LoadAvatarIcon sets an index, so a click before loading reports -1.
        /// </summary>
        private int avatarIndex = -1;
        private bool isSelected;
        private Action<int> onClickEvent;
        private SingleContentRectScrollBarHelper scrollBarHelper;

        public int AvatarIndex => avatarIndex;
        public bool IsSelected => isSelected;
        public SingleContentRectScrollBarHelper ScrollBarHelper => scrollBarHelper;

        /// <summary>
        /// Awake runs once per object, so the click handler is added once; OnDestroy removes it
        /// again.
        /// </summary>
        private void Awake()
        {
            if (iconButton != null)
            {
                iconButton.pressedEvent.AddListener(OnIconClick);
            }
        }

        private void OnDestroy()
        {
            if (iconButton != null)
            {
                iconButton.pressedEvent.RemoveListener(OnIconClick);
            }
        }

        public void InitializeItem(SingleContentRectScrollBarHelper inScrollBarHelper)
        {
            scrollBarHelper = inScrollBarHelper;
        }

        /// <summary>
        /// Resets the icon for reuse: sets its index and size, shows the sprite icon, hides the
        /// custom texture and clears the selection. LoadCustomAvatarIcon changes what is shown, so
        /// call it after this.
        /// </summary>
        public void LoadAvatarIcon(Sprite icon, int index, Vector2 cellSize)
        {
            avatarIndex = index;
            SetCellSize(cellSize);
            if (iconImage != null)
            {
                iconImage.sprite = icon;
                iconImage.gameObject.SetActive(true);
            }
            if (customIconImage != null)
            {
                customIconImage.gameObject.SetActive(false);
            }
            SetUnSelect();
        }

        /// <summary>
        /// Tints colorImage when the prefab has one; otherwise the icon sprite itself is tinted.
        /// </summary>
        public void LoadColorIcon(Sprite icon, int index, Vector2 cellSize, Color color)
        {
            LoadAvatarIcon(icon, index, cellSize);
            if (colorImage != null)
            {
                colorImage.color = color;
            }
            else if (iconImage != null)
            {
                iconImage.color = color;
            }
        }

        /// <summary>
        /// Shows the custom texture only when asked to and a texture exists; the sprite icon is
        /// shown in every other case, so with both images set exactly one is visible. Index and
        /// selection are left unchanged.
        /// </summary>
        public void LoadCustomAvatarIcon(Texture2D texture, int genderIdx, bool isFullbody, bool isShowCustomIcon)
        {
            if (customIconImage != null)
            {
                customIconImage.texture = texture;
                customIconImage.gameObject.SetActive(isShowCustomIcon && texture != null);
            }
            if (iconImage != null)
            {
                iconImage.gameObject.SetActive(!isShowCustomIcon || texture == null);
            }
            if (fullBodyObj != null)
            {
                fullBodyObj.SetActive(isFullbody);
            }
        }

        public void SetItemEditable(bool isEditable)
        {
            if (editableObj != null)
            {
                editableObj.SetActive(isEditable);
            }
        }

        /// <summary>
        /// Replaces any earlier listener instead of adding to it; only the last one given is
        /// called.
        /// </summary>
        public void AddListener(Action<int> actionEvent)
        {
            onClickEvent = actionEvent;
        }

        public void SetSelect()
        {
            isSelected = true;
            if (selectedObj != null)
            {
                selectedObj.SetActive(true);
            }
        }

        public void SetUnSelect()
        {
            isSelected = false;
            if (selectedObj != null)
            {
                selectedObj.SetActive(false);
            }
        }

        public void OnIconClick()
        {
            // Reports the index given at load, not the icon's position in any list.
            onClickEvent?.Invoke(avatarIndex);
        }

        private void SetCellSize(Vector2 cellSize)
        {
            if (iconRect != null)
            {
                iconRect.sizeDelta = cellSize;
            }
        }
    }
}
