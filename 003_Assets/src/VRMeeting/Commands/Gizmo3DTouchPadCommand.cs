using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Gizmo3D;

namespace VRMeeting.Commands
{
    /// <summary> Moves, turns or scales the gizmo's object with the touchpad while it is held. </summary>
    public class Gizmo3DTouchPadCommand : Command
    {
        /// <summary> What the touchpad changes now. </summary>
        public GizmoManager.DragType CurrentDragType { get; set; }

        public event Action<Vector2> OnPress;

        public override void ExecutePress(Hand handId)
        {
            // Fired on every Press call while held, with the axis read without a press check;
            // press down and up fire nothing.
            OnPress?.Invoke(VRSystem.instance.Input.GetTouchPadAxisWithoutPressCheck(handId));
        }
    }
}
