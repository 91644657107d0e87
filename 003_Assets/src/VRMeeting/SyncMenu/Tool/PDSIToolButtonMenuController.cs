using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    /// <summary>
    /// Base of the tool buttons on the left wedge of the sync menu (drawing pen, laser pen, camera, emote ...).
    /// A tool is held by one hand at a time; the static fields keep which tool each hand holds.
    /// </summary>
    public abstract class PDSIToolButtonMenuController : MenuController
    {
        public enum ToolOnHand
        {
            None,
            LeftHand,
            RightHand
        }

        /// <summary>
        /// These records are shared by all tool controllers. Each hand has at most one selected
        /// controller and its type. The "previous" fields hold the last controller that hand put
        /// down.
        /// </summary>
        public static PDSIToolButtonMenuController leftSelectedToolMenuController = null;
        public static PDSIToolButtonMenuController rightSelectedToolMenuController = null;
        public static Type leftSelectedToolMenuControllerType = null;
        public static Type rightSelectedToolMenuControllerType = null;
        public static PDSIToolButtonMenuController leftPreviousToolMenuController = null;
        public static PDSIToolButtonMenuController rightPreviousToolMenuController = null;

        protected readonly float toolSelectedHapticPulseTime = 0.05f;

        private PDSIToolButtonMenuView toolButtonMenuView;
        protected string optionMenuName = string.Empty;
        protected bool isProhibited = false;
        private bool isOptionMenuOpened = false;

        public bool IsProhibited => isProhibited;

        public ToolOnHand CurrentHoldHand { get; protected set; } = ToolOnHand.None;

        protected abstract void OpenTool(Hand hand);

        protected abstract void CloseTool(Hand hand);

        protected abstract void OpenOptionMenu(Hand menuSelectedHand, Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale);

        protected abstract void CloseOptionMenu(Hand menuSelectedHand);

        // The sync menu starts and stops listening to the host control locks of its tools.
        public abstract void StartListeningHostControlLockEvent();

        public abstract void StopListeningHostControlLockEvent();

        protected override void Awake()
        {
            base.Awake();
            EventBus.StartListeningEvent<PDSOpenLeftWedgeEvent>(OnLeftWedgeOpened);
            EventBus.StartListeningEvent<PDSCloseLeftWedgeEvent>(OnLeftWedgeClosed);
        }

        /// <summary>
        /// Subclasses must call base, so no static record keeps pointing at a destroyed controller.
        /// </summary>
        protected virtual void OnDestroy()
        {
            EventBus.StopListeningEvent<PDSOpenLeftWedgeEvent>(OnLeftWedgeOpened);
            EventBus.StopListeningEvent<PDSCloseLeftWedgeEvent>(OnLeftWedgeClosed);

            ClearHandRecords(Hand.LEFT);
            ClearHandRecords(Hand.RIGHT);
            if (leftPreviousToolMenuController == this)
            {
                leftPreviousToolMenuController = null;
            }
            if (rightPreviousToolMenuController == this)
            {
                rightPreviousToolMenuController = null;
            }
        }

        protected override void SetMenuView(MenuView view)
        {
            toolButtonMenuView = view as PDSIToolButtonMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        #region Select tool

        public bool IsToolOpened()
        {
            return CurrentHoldHand != ToolOnHand.None;
        }

        // Lets the tool button be pressed or not.
        public void SetToolEnabled(bool inEnabled)
        {
            if (null != toolButtonMenuView)
            {
                toolButtonMenuView.SetToolHitTargetEnabled(inEnabled);
            }
        }

        public void SetToolProhibited(bool inProhibited)
        {
            isProhibited = inProhibited;
            if (null != toolButtonMenuView)
            {
                toolButtonMenuView.SetToolProhibited(inProhibited);
            }
        }

        public virtual void OnToolButtonClicked(Hand hand, InputInfo inputInfo)
        {
            SelectOnTool(hand, inputInfo);
        }

        public void SelectOnTool(Hand hand)
        {
            SelectOnTool(hand, null);
        }

        /// <summary> Takes the tool into the hand, or puts it down when the hand already holds it. </summary>
        public void SelectOnTool(Hand hand, InputInfo inputInfo)
        {
            // Any Hand value other than LEFT or RIGHT is ignored, so ToToolOnHand only ever sees
            // those two.
            if (hand != Hand.LEFT && hand != Hand.RIGHT)
            {
                return;
            }

            // Clicking with the hand that already holds this tool puts the tool down. Its option
            // menu is closed first. This branch ignores isProhibited, so a locked tool can still
            // be put down.
            if (CurrentHoldHand == ToToolOnHand(hand))
            {
                if (isOptionMenuOpened)
                {
                    CloseOptionMenu(hand);
                    isOptionMenuOpened = false;
                }
                CloseTool(hand);
                CurrentHoldHand = ToolOnHand.None;
                ClearHandRecords(hand);
                SetPreviousTool(hand, this);
                SetBoardSelected(false);
                EventBus.TriggerEvent(new PDSToolButtonSelectedEvent());
                return;
            }

            // Picking up is refused while prohibited; putting down is handled above.
            if (isProhibited)
            {
                Debug.Log($"[PDSIToolButtonMenuController][SelectOnTool] {GetType().Name} is prohibited");
                return;
            }

            // The tool moves from the other hand to this one.
            if (CurrentHoldHand != ToolOnHand.None)
            {
                // No previous-tool record and no PDSToolButtonSelectedEvent are set for the hand
                // that lets go here.
                Hand otherHand = CurrentHoldHand == ToolOnHand.LeftHand ? Hand.LEFT : Hand.RIGHT;
                CloseTool(otherHand);
                ClearHandRecords(otherHand);
                CurrentHoldHand = ToolOnHand.None;
            }

            // The hand puts down the tool it holds.
            PDSIToolButtonMenuController holding = GetSelectedTool(hand);
            // The other controller gets the same hand, so its put-down branch runs and clears its
            // record before this controller writes its own below. The holding != this check guards
            // against calling back into this controller.
            if (null != holding && holding != this)
            {
                holding.SelectOnTool(hand, inputInfo);
            }

            // The tool is opened first; the hand state and records are updated after it.
            OpenTool(hand);
            CurrentHoldHand = ToToolOnHand(hand);
            if (hand == Hand.LEFT)
            {
                leftSelectedToolMenuController = this;
                leftSelectedToolMenuControllerType = GetType();
            }
            else
            {
                rightSelectedToolMenuController = this;
                rightSelectedToolMenuControllerType = GetType();
            }
            SetBoardSelected(true);
            EventBus.TriggerEvent(new PDSToolButtonSelectedEvent());
        }

        /// <summary> Opens or closes the option menu of the tool, beside the button. </summary>
        public void SelectOnOptionButton(Hand hand, InputInfo inputInfo)
        {
            // A second click closes the menu with whichever hand clicks, not necessarily the hand
            // that opened it.
            if (isOptionMenuOpened)
            {
                CloseOptionMenu(hand);
                isOptionMenuOpened = false;
                return;
            }

            // The menu belongs to the hand that holds the tool; when nothing is held, the clicking
            // hand is used. Example: tool in LEFT, RIGHT clicks, so toolHand is LEFT and
            // menuSelectedHand is RIGHT.
            Hand toolHand = CurrentHoldHand == ToolOnHand.LeftHand ? Hand.LEFT :
                            CurrentHoldHand == ToolOnHand.RightHand ? Hand.RIGHT : hand;

            // Without a view, the menu spawns at this controller's pose with unit scale.
            Vector3 spawnPosition = transform.position;
            Quaternion spawnRotation = transform.rotation;
            Vector3 spawnScale = Vector3.one;
            if (null != toolButtonMenuView)
            {
                toolButtonMenuView.GetOptionMenuSpawnPose(out spawnPosition, out spawnRotation, out spawnScale);
            }

            OpenOptionMenu(hand, toolHand, spawnPosition, spawnRotation, spawnScale);
            isOptionMenuOpened = true;
        }

        #endregion

        #region Wedge

        /// <summary>
        /// Each time the wedge opens, the prohibited mark is set again from isProhibited and the
        /// button becomes pressable. Closing the wedge makes it unpressable.
        /// </summary>
        protected virtual void OnLeftWedgeOpened(PDSOpenLeftWedgeEvent theEvent)
        {
            if (null != toolButtonMenuView)
            {
                toolButtonMenuView.SetToolProhibited(isProhibited);
                toolButtonMenuView.SetToolHitTargetEnabled(true);
            }
        }

        protected virtual void OnLeftWedgeClosed(PDSCloseLeftWedgeEvent theEvent)
        {
            if (null != toolButtonMenuView)
            {
                toolButtonMenuView.SetToolHitTargetEnabled(false);
            }
        }

        #endregion

        private void SetBoardSelected(bool inSelected)
        {
            if (null != toolButtonMenuView)
            {
                toolButtonMenuView.SetBoardSelected(inSelected);
            }
        }

        private static ToolOnHand ToToolOnHand(Hand hand)
        {
            // Every value other than LEFT maps to RightHand, so callers must filter out other
            // hands first.
            return hand == Hand.LEFT ? ToolOnHand.LeftHand : ToolOnHand.RightHand;
        }

        private static PDSIToolButtonMenuController GetSelectedTool(Hand hand)
        {
            return hand == Hand.LEFT ? leftSelectedToolMenuController : rightSelectedToolMenuController;
        }

        private static void SetPreviousTool(Hand hand, PDSIToolButtonMenuController tool)
        {
            if (hand == Hand.LEFT)
            {
                leftPreviousToolMenuController = tool;
            }
            else
            {
                rightPreviousToolMenuController = tool;
            }
        }

        private void ClearHandRecords(Hand hand)
        {
            // A record is cleared only when it points at this instance, so another tool's record
            // for the same hand stays.
            if (hand == Hand.LEFT && leftSelectedToolMenuController == this)
            {
                leftSelectedToolMenuController = null;
                leftSelectedToolMenuControllerType = null;
            }
            else if (hand == Hand.RIGHT && rightSelectedToolMenuController == this)
            {
                rightSelectedToolMenuController = null;
                rightSelectedToolMenuControllerType = null;
            }
        }
    }
}
