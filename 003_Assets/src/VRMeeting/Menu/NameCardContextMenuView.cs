/*
 * Toggles a name card's context menu root and its private-talk button. The requested button state
 * is stored in isPrivateTalkBtnEnable, and OnEnable applies it again each time the menu is
 * enabled. Both setters skip the call when the target already matches the requested state.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu
{
    /// <summary>
    ///     短牌功能選單介面.
    /// </summary>
    public class NameCardContextMenuView : MonoBehaviour
    {
        [SerializeField]
        private GameObject menuRootObj;
        [SerializeField]
        private InteractButton privateTalkButton;


        [SerializeField]
        private Transform normalAnchorTransform;
        private Transform anchorTransform;

        #region unity functions
        private void Awake()
        {
            // The anchor starts as the normal anchor. Nothing in this class changes it afterwards.
            anchorTransform = normalAnchorTransform;

        }

        private void OnEnable()
        {
            // Re-applies the stored button state, so a change requested while the menu was
            // inactive takes effect when the menu appears.
            privateTalkButton.SetBtnEnable(isPrivateTalkBtnEnable);
        }

        #endregion

        public void SetMenuRootEnable(bool isEnable)
        {
            if (menuRootObj.activeSelf == isEnable) { return; }

            menuRootObj.SetActive(isEnable);
        }

        bool isPrivateTalkBtnEnable = true;
        public void SetPrivateTalkButtonEnable(bool isEnable)
        {
            // The flag is stored before the early return, so OnEnable always sees the latest
            // request even when the button already matched it.
            isPrivateTalkBtnEnable = isEnable;
            if (privateTalkButton.IsEnable == isEnable) { return; }

            privateTalkButton.SetBtnEnable(isEnable);
        }        
    }
}
