/*
 * Displays a model's name card and keeps its buttons in step with what a ModelControl allows.
 * RefreshButtonStatus runs a fixed sequence of private refresh steps, each showing or hiding one
 * button or menu from the model's permission and lock state. Setting the name starts a coroutine
 * that waits until the end of the frame, then widens and recentres the card's box colliders to fit
 * the laid-out text. UpdateViewTransform turns the card on the horizontal plane relative to the
 * target stored by SetFacingTarget.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.AvatarSDKCharacterCreation;
using VRMeeting.Gizmo3D;
using VRMeeting.Menu.ContextMenu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Menu.MenuRoot;
using VRMeeting.Network.RoomState;
using VRMeeting.Network.UI;
using VRMeeting.UIMenu;
using TMPro;
using VRMeeting.Log;
using VRMeeting.Network.Manager;
using VRMeeting.Network.ModelControl;

namespace VRMeeting.Menu.NameCard
{
    public class ModelNameCardView : MenuView
    {
        public TextMeshProUGUI modelNameText;
        public GameObject ToggleContextMenuBtn;
        
        /// <summary>
        /// With the default empty array, ResizeCollider still measures the layout but changes no
        /// collider.
        /// </summary>
        [SerializeField] private BoxCollider[] collidersToResize = new BoxCollider[] { };
        [SerializeField] public GameObject RequestControlBtn;
        [SerializeField] public GameObject ReleaseCoOwnerBtn;
        [SerializeField] public GameObject AdvanceLockRemoveMenu;
        [SerializeField] public GameObject UnLockBtn;
        [SerializeField] private GameObject polygonStreamingIcon;
        [SerializeField] private LayoutElement layoutElement;
        [SerializeField] private RectTransform modelNameTextTransform;
        [SerializeField] private RectTransform contextMenuButtonTransform;
        [SerializeField] private RectTransform releaseCoOwnerTransform;

        /// <summary>
        /// While this stays null, UpdateViewTransform leaves the rotation untouched.
        /// </summary>
        private Transform faceTarget = null;
        
        public void SetModelNameText(string modelName)
        {
            modelNameText.text = modelName;
            // Each call starts its own coroutine, so several quick renames each resize once when
            // the frame ends.
            StartCoroutine(ResizeCollider());
        }

        public void SetFacingTarget(Transform faceTarget)
        {
            this.faceTarget = faceTarget;
        }

        public void UpdateViewTransform()
        {
            if (faceTarget != null)
            {
                // The vector runs from the target to the card, so the card's forward axis points
                // away from the target.
                Vector3 lookDirection = this.transform.position - faceTarget.position;
                // Zeroing y keeps the card upright: card (0,1,2) and target (0,1.7,0) give (0,0,2)
                // instead of a tilted (0,-0.7,2).
                lookDirection.y = 0f;
                this.transform.forward = lookDirection;
            }
        }

        public void OnWaitingForNetworkResponse()
        {
            //disable
            if (null == UnLockBtn)
            {
                Debug.LogError(
                    "[ModelNameCardView][OnWaitingForResponse] UnLockBtn is null");
                return;
            }
            Debug.Log("[ModelNameCardView][OnWaitingForResponse] disable UnLockBtn");
            // The button stays hidden until RefreshButtonStatus recomputes it from the model's
            // state.
            UnLockBtn.SetActive(false);
        }

     
        public void RefreshButtonStatus(ModelControl modelControl)
        {
            Debug.Log("[ModelNameCardView][RefreshButtonStatus]");

            if (null == modelControl)
            {
                return;
            }

            RefreshLayoutStatus(modelControl);
            
            var isMyOwnModel = modelControl.IsMyOwnModel();
            // This runs before the ellipsis refresh, so a menu closed here is already inactive
            // when the pressed state reads its activeSelf.
            RefreshAdvanceLockRemoveMenu(modelControl);
            RefreshEllipsisBtnStatus(modelControl, isMyOwnModel);
            RefreshUnLockBtnStatus(modelControl, isMyOwnModel);
            RefreshRequestControlStatus(modelControl, isMyOwnModel);
            RefreshReleaseCoOwnerBtnStatus(modelControl);
            RefreshPolygonStreamingIcon(modelControl);
        }

        private void RefreshLayoutStatus(ModelControl modelControl)
        {
            // The layout element is switched on whatever the model's state.
            layoutElement.gameObject.SetActive(true);
        }

    private void RefreshEllipsisBtnStatus(ModelControl modelControl, bool isMyOwnModel)
        {
            var ellipsisBtnVisible = modelControl.CanUseGizmo();
                
            ToggleContextMenuBtn.SetActive(ellipsisBtnVisible);
            RefreshEllipsisBtnPressedState(modelControl, isMyOwnModel);
        }

        private void RefreshEllipsisBtnPressedState(ModelControl modelControl, bool isMyOwnModel)
        {
            var pressed = VRMeetingModelContextMenuManager.Instance.IsContextMenuOpened(modelControl.gameObject);

            // For removable models, the pressed look follows this menu's visibility rather than
            // the context menu manager's record.
            if (modelControl.CanRemoveModel() && null != AdvanceLockRemoveMenu)
            {
                pressed = AdvanceLockRemoveMenu.activeSelf;
            }
            
            SetButtonPressedState(ToggleContextMenuBtn, pressed);
        }
        
        private void RefreshAdvanceLockRemoveMenu(ModelControl modelControl)
        {
            Debug.Log("[ModelNameCardView][RefreshAdvanceLockRemoveMenu][Enter]");

            if (null == AdvanceLockRemoveMenu)
            {
                Debug.LogError("[ModelNameCardView][RefreshAdvanceLockRemoveMenu] AdvanceLockRemoveMenu is null");
                return;
            }

            // This step can only close an open menu when removal rights are gone; it never opens
            // one.
            if (AdvanceLockRemoveMenu.activeSelf)
            {
                if (false == modelControl.CanRemoveModel())
                {
                    Debug.Log("[ModelNameCardView][RefreshAdvanceLockRemoveMenu] deactive AdvanceLockRemoveMenu");
                    AdvanceLockRemoveMenu.SetActive(false);
                }   
            }

            Debug.Log("[ModelNameCardView][RefreshAdvanceLockRemoveMenu][Leave]");
        }

        private void RefreshUnLockBtnStatus(ModelControl modelControl, bool isMyOwnModel)
        {
            var unlockBtnVisible = false;

            // Visible only when the model is both removable and locked.
            unlockBtnVisible = modelControl.CanRemoveModel() && modelControl.IsLocked;
            UnLockBtn.SetActive(unlockBtnVisible);
        }

        private void RefreshPolygonStreamingIcon(ModelControl modelControl)
        {
            if (null == polygonStreamingIcon)
            {
                Debug.LogError("[ModelNameCardView][RefreshPolygonStreamingIcon] polygonStreamingIcon is null");
                return;
            }
            polygonStreamingIcon.SetActive(modelControl.IsPolygonStreaming);
        }

        private void RefreshRequestControlStatus(ModelControl modelControl, bool isMyOwnModel)
        {
                // Always hidden, whatever the arguments.
                RequestControlBtn.SetActive(false);
            

        }
        
        private void RefreshReleaseCoOwnerBtnStatus(ModelControl modelControl)
        {
            ReleaseCoOwnerBtn.SetActive(false);
        }

        private void SetButtonPressedState(GameObject btn, bool pressed)
        {
            // The button must carry an InteractButton component, or GetComponent returns null.
            btn.GetComponent<InteractButton>().ForceBtnStateToPressed(pressed);
        }

        private IEnumerator ResizeCollider()
        {
            // Waiting for the end of the frame lets the text's layout settle, so its rect width
            // reflects the new name.
            yield return new WaitForEndOfFrame();

            var textWidth = modelNameTextTransform.rect.width;
            if (textWidth < layoutElement.minWidth)
            {
                textWidth = layoutElement.minWidth;
            }
            // Example: text 80 raised to minWidth 120, and the two buttons each at x 10 with width
            // 40, give 120+10+40+10+40 = 220.
            var localWidth = textWidth
                             + contextMenuButtonTransform.anchoredPosition.x
                             + contextMenuButtonTransform.rect.width
                             + releaseCoOwnerTransform.anchoredPosition.x
                             + releaseCoOwnerTransform.rect.width;
            // The centre is shifted by half of the width added beyond the text: (220-120)/2 = 50.
            var localCenterX = (localWidth - textWidth) / 2f;
            var scaleFactor = 1000f;
            // Both values are divided by 1000, so 220 and 50 become a size of 0.22 and a centre of
            // 0.05 on the collider.
            var worldWidth = localWidth / scaleFactor;
            var worldCenterX = localCenterX / scaleFactor;
            foreach (var collider in collidersToResize)
            {
                //根據文字長度調整膠囊的大小
                collider.size = new Vector3(worldWidth, collider.size.y, collider.size.z);
                //根據調整過後的大小調整膠囊的位置，使得膠囊的中心點對準文字的中心點
                collider.center = new Vector3(worldCenterX, collider.center.y, collider.center.z);
            }

        }
    }
}
