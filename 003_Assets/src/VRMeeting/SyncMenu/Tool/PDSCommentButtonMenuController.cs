using CommonComponent;
using VRMeeting.Events.Annotation;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu;

namespace VRMeeting.SyncMenu.Tool
{
    /// <summary>
    /// The comment (sticky note) tool of the sync menu: puts the annotation tool on a hand and opens its option menu.
    /// </summary>
    public class PDSCommentButtonMenuController : PDSIToolButtonMenuController
    {
        /// <summary>
        /// Empty override: this tool has no menu model.
        /// </summary>
        protected override void CreateMenuModel()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            optionMenuName = PDSCloseOptionMenuEvent.CommentOptionMenuName;
        }

        /// <summary>
        /// The comment tool subscribes to no host control lock event, so no lock handler here ever
        /// sets it prohibited.
        /// </summary>
        public override void StartListeningHostControlLockEvent()
        {
            // Do nothing
        }

        public override void StopListeningHostControlLockEvent()
        {
            // Do nothing
        }

        protected override void OpenTool(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSCommentButtonMenuController)}::{nameof(OpenTool)}] hand: {hand.ToString()}");
            EventBus.TriggerEvent(new PDSCreateAnnotationToolEvent(hand, true));
        }

        protected override void CloseTool(Hand hand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSCommentButtonMenuController)}::{nameof(CloseTool)}] hand: {hand.ToString()}");
            // Closing sends the same event as opening, with false as the second argument instead
            // of true.
            EventBus.TriggerEvent(new PDSCreateAnnotationToolEvent(hand, false));
        }

        protected override void OpenOptionMenu(Hand menuSelectedHand, Hand toolHand, UnityEngine.Vector3 spawnPosition, UnityEngine.Quaternion spawnRotation, UnityEngine.Vector3 spawnScale)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSCommentButtonMenuController)}::{nameof(OpenOptionMenu)}] tool on {toolHand.ToString()}, click menu hand: {menuSelectedHand.ToString()}");
            // Both hands go to the annotation option menu, so it knows which hand holds the tool
            // and which hand clicked.
            EventBus.TriggerEvent(new PDSOpenAnnotationOptionMenuEvent(toolHand, menuSelectedHand, spawnPosition, spawnRotation, spawnScale));
        }

        protected override void CloseOptionMenu(Hand menuSelectedHand)
        {
            UnityEngine.Debug.Log($"[{nameof(PDSCommentButtonMenuController)}::{nameof(CloseOptionMenu)}] hand: {menuSelectedHand.ToString()}");
            EventBus.TriggerEvent(new PDSCloseAnnotationOptionMenuEvent(menuSelectedHand));
        }
    }
}
