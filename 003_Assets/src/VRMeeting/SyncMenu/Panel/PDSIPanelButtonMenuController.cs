/*
 * Shared base for sync menu panel buttons. SelectionOnPanelButton toggles by asking the subclass
 * IsPanelOpened and routing to SelectPanel or DeselectPanel. Those call the subclass OpenPanel or
 * ClosePanel and set the board highlight. Opening also announces the button on the bus and
 * re-selects the tool held on the same hand. Right wedge events turn the button on when the wedge
 * opens and disable its hit target when it closes.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu;
using VRMeeting.SyncMenu.Tool;

namespace VRMeeting.SyncMenu.Panel
{
    public abstract class PDSIPanelButtonMenuController : MenuController
    {
        private PDSIPanelButtonMenuView panelButtonMenuView;
        /// <summary>
        /// Static and found once: the first instance to wake looks up the PDSSyncMenuController
        /// object and later instances reuse it. Unity's == null treats a destroyed object as null,
        /// so the object is looked up again after that.
        /// </summary>
        protected static GameObject syncMenuRootObject = null;
        protected bool isProhibited = false;

        protected abstract bool IsPanelOpened();

        protected abstract void OpenPanel(Hand hand);

        protected abstract void ClosePanel(Hand hand);

        protected override void Awake()
        {
            base.Awake();

            if (syncMenuRootObject == null)
            {
                // Throws if no PDSSyncMenuController exists in the scene, because FindObjectOfType
                // then returns null.
                syncMenuRootObject = FindObjectOfType<PDSSyncMenuController>().gameObject;
            }

            EventBus.StartListeningEvent<PDSOpenRightWedgeEvent>(OnRightWedgeOpened);
            EventBus.StartListeningEvent<PDSCloseRightWedgeEvent>(OnRightWedgeClosed);
        }

        /// <summary>
        /// Subclasses override this and must call base.OnDestroy so the wedge listeners are removed
        /// as well.
        /// </summary>
        protected virtual void OnDestroy()
        {
            EventBus.StopListeningEvent<PDSOpenRightWedgeEvent>(OnRightWedgeOpened);
            EventBus.StopListeningEvent<PDSCloseRightWedgeEvent>(OnRightWedgeClosed);
        }

        #region Override

        protected virtual void OnRightWedgeOpened(PDSOpenRightWedgeEvent theEvent)
        {
            panelButtonMenuView.SetPanelEnabled(true);
            // Reapplies the current isProhibited value each time the wedge opens.
            panelButtonMenuView.SetPanelProhibited(isProhibited);
        }

        private void OnRightWedgeClosed(PDSCloseRightWedgeEvent theEvent)
        {
            panelButtonMenuView.SetPanelHitTargetEnabled(false);
        }

        protected override void SetMenuView(MenuView view)
        {
            panelButtonMenuView = view as PDSIPanelButtonMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        #endregion

        #region Button Click

        public void OnFirstHoverEnter(Hand hand, InputInfo inputInfo)
        {
        }

        public void OnLastHoverExit(Hand hand, InputInfo inputInfo)
        {
        }

        public void SelectionOnPanelButton(Hand hand, InputInfo inputInfo)
        {
            if (IsPanelOpened())
            {
                DeselectPanel(hand);
            }
            else
            {
                SelectPanel(hand);
            }
        }

        private void SelectPanel(Hand hand)
        {
            // Raised before the panel opens, with this controller as the payload.
            EventBus.TriggerEvent(new PDSPanelButtonSelectedEvent(this));
            OpenPanel(hand);
            panelButtonMenuView.SetBoardSelected(true);
            if (PDSSyncMenuPocDevice.AutoHideSyncMenu)
            {
                PDSSyncMenuPocDevice.WaitRightWedgeToHideSyncMenu = true;
            }

            // Only LEFT and RIGHT are handled; for either, SelectOnTool is called on that hand's
            // selected tool unless none is selected or it is prohibited.
            switch (hand)
            {
                case Hand.LEFT:
                    if (PDSIToolButtonMenuController.leftSelectedToolMenuController != null && !PDSIToolButtonMenuController.leftSelectedToolMenuController.IsProhibited)
                    {
                        PDSIToolButtonMenuController.leftSelectedToolMenuController.SelectOnTool(hand);
                    }

                    break;
                case Hand.RIGHT:
                    if (PDSIToolButtonMenuController.rightSelectedToolMenuController != null && !PDSIToolButtonMenuController.rightSelectedToolMenuController.IsProhibited)
                    {
                        PDSIToolButtonMenuController.rightSelectedToolMenuController.SelectOnTool(hand);
                    }

                    break;
            }
        }

        private void DeselectPanel(Hand hand)
        {
            ClosePanel(hand);
            panelButtonMenuView.SetBoardSelected(false);
        }

        #endregion
    }
}
