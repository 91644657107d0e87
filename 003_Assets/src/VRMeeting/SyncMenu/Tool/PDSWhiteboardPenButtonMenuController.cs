/*
 * Drives the whiteboard drawing pen as a sync menu tool that is switched by whiteboard bus events
 * rather than by its own button. A toggle-pen event records which board the pen belongs to and
 * calls the base SelectOnTool. The OpenTool and CloseTool overrides raise
 * WhiteboardDrawingEnableEvent for the stored board and a hand. A toggle-option-menu event goes
 * through SelectOnOptionButton, and it is ignored when it names a different board. boardId is the
 * state these paths share.
 */
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.UI;
using VRMeeting.Events.Whiteboard;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    public class PDSWhiteboardPenButtonMenuController : PDSIToolButtonMenuController
    {
        /// <summary>
        /// Marks that no board has been recorded yet; boardId starts at this value.
        /// </summary>
        private const int InvalidId = -1;

        /// <summary>
        /// Replaced on every toggle-pen event and never set back to InvalidId here, so CloseTool
        /// uses the board from the latest toggle.
        /// </summary>
        private long boardId = InvalidId;

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
        }

        protected override void CreateMenuModel()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            EventBus.StartListeningEvent<PDSCloseOptionMenuEvent>(OnOptionMenuClosedByOtherComponent);
            EventBus.StartListeningEvent<PDSWhiteboardTogglePenToolEvent>(OnTogglePenToolEvent);
            EventBus.StartListeningEvent<PDSWhiteboardToggleOptionMenuEvent>(OnToggleOptionMenuEvent);
            // Set after base.Awake; OnOptionMenuClosedByOtherComponent compares incoming close
            // requests with this name.
            optionMenuName = PDSCloseOptionMenuEvent.WhiteboardPenOptionMenuName;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            EventBus.StopListeningEvent<PDSCloseOptionMenuEvent>(OnOptionMenuClosedByOtherComponent);
            EventBus.StopListeningEvent<PDSWhiteboardTogglePenToolEvent>(OnTogglePenToolEvent);
            EventBus.StopListeningEvent<PDSWhiteboardToggleOptionMenuEvent>(OnToggleOptionMenuEvent);
        }

        #region Override 

        /// <summary>
        /// Empty override, so the pen subscribes to no host control lock events.
        /// </summary>
        public override void StartListeningHostControlLockEvent()
        {
            // Do nothing
        }

        public override void StopListeningHostControlLockEvent()
        {
            // Do nothing
        }

        public override void OnToolButtonClicked(Hand hand, InputInfo inputInfo)
        {
            // A click on the pen's button only logs; the tool is switched through
            // OnTogglePenToolEvent instead.
            UnityEngine.Debug.LogWarning($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(OnToolButtonClicked)}] Should not happened!");
        }

        protected override void OpenTool(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(OpenTool)}] Drawing pen: {hand.ToString()} BoardId:{boardId.ToString()}");
            EventBus.TriggerEvent(new WhiteboardDrawingEnableEvent(boardId, hand, true));
        }

        protected override void CloseTool(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(CloseTool)}] Drawing pen: {hand.ToString()} BoardId:{boardId.ToString()}");
            EventBus.TriggerEvent(new WhiteboardDrawingEnableEvent(boardId, hand, false));
        }

        protected override void OpenOptionMenu(Hand menuSelectedHand, Hand toolHand, UnityEngine.Vector3 spawnPosition, UnityEngine.Quaternion spawnRotation, UnityEngine.Vector3 spawnScale)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(OpenOptionMenu)}] Drawing pen on {toolHand.ToString()}, click menu hand: {menuSelectedHand.ToString()}");

            // Opens the menu at the pose the caller passes, then raises
            // PDSOpenToolOptionMenuSeEvent; CloseOptionMenu mirrors both steps.
            EventBus.TriggerEvent(new PDSWhiteboardOptionMenuEnableEvent(true, spawnPosition, spawnRotation, spawnScale));
            EventBus.TriggerEvent(new PDSOpenToolOptionMenuSeEvent());
        }

        protected override void CloseOptionMenu(Hand menuSelectedHand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(CloseOptionMenu)}] Drawing pen: {menuSelectedHand.ToString()}");

            EventBus.TriggerEvent(new PDSWhiteboardOptionMenuEnableEvent(false));
            EventBus.TriggerEvent(new PDSCloseToolOptionMenuSeEvent());
        }

        #endregion

        #region EventBus

        private void OnOptionMenuClosedByOtherComponent(PDSCloseOptionMenuEvent theEvent)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(OnOptionMenuClosedByOtherComponent)}] Drawing pen");

            // Only hides the whiteboard option menu; unlike CloseOptionMenu, it raises no
            // PDSCloseToolOptionMenuSeEvent.
            if (theEvent.targetOptionMenuName == optionMenuName)
            {
                EventBus.TriggerEvent(new PDSWhiteboardOptionMenuEnableEvent(false));
            }
        }

        private void OnTogglePenToolEvent(PDSWhiteboardTogglePenToolEvent theEvent)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(OnTogglePenToolEvent)}] Hand: {theEvent.OpenHand.ToString()}");

            // The bus event carries no input data, so a fresh InputInfo fills the parameter.
            var dummy = new InputInfo();

            // Close opening pen if boardId changed
            if (boardId != InvalidId && boardId != theEvent.boardId)
            {
                // Example: the pen is held on the left for board 5 and an event arrives for board
                // 7. SelectOnTool(Hand.LEFT) runs first, then boardId becomes 7 and SelectOnTool
                // runs for the event's hand. Any other CurrentHoldHand value skips the first call.
                switch (CurrentHoldHand)
                {
                    case ToolOnHand.LeftHand:
                        SelectOnTool(Hand.LEFT, dummy);
                        break;
                    case ToolOnHand.RightHand:
                        SelectOnTool(Hand.RIGHT, dummy);
                        break;
                }
            }

            boardId = theEvent.boardId;
            SelectOnTool(theEvent.OpenHand, dummy);
        }

        private void OnToggleOptionMenuEvent(PDSWhiteboardToggleOptionMenuEvent theEvent)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(OnToggleOptionMenuEvent)}] Hand: {theEvent.OpenHand.ToString()}");

            // While boardId is still InvalidId any board passes, and boardId is not updated here.
            // Once it is set, an event for board 7 while boardId is 5 is logged and dropped.
            if (boardId != InvalidId && boardId != theEvent.boardId)
            {
                UnityEngine.Debug.LogWarning($"[{nameof(PDSWhiteboardPenButtonMenuController)}::{nameof(OnToggleOptionMenuEvent)}] BoardId not match! {nameof(boardId)}:{boardId.ToString()} event.boardId:{theEvent.boardId.ToString()}");
                return;
            }

            var dummy = new InputInfo();
            SelectOnOptionButton(theEvent.OpenHand, dummy);
        }

        #endregion
    }
}
