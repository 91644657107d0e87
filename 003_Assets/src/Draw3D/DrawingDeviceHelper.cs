using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting;

namespace Draw3D
{
    /// <summary>
    /// Shows the drawing tools of the other users: a controller model with their pen (in their color)
    /// or eraser, while they have it in the hand.
    /// </summary>
    [Serializable]
    public class DrawingDeviceHelper
    {
        /// <summary>
        /// What is shown for one other user: the model built for one hand, plus the last tool state
        /// received.
        /// </summary>
        private class OtherDrawTool
        {
            public ControllerModel model;
            public Hand hand;
            public Color penColor;
            public bool isPenOpened;
            public bool isEraserOpened;
        }

        /// <summary>
        /// Keyed by player id. There is at most one tool per user.
        /// </summary>
        private readonly Dictionary<string, OtherDrawTool> otherDrawTools = new Dictionary<string, OtherDrawTool>();

        /// <summary>
        /// Handles each tool message from another user. With no tool in hand, the model is removed.
        /// A change of hand rebuilds the model on the other side. Otherwise mode and color are
        /// updated on the existing model.
        /// </summary>
        public void OnOtherDraw3DToolUpdate(string playerId, Hand activedHand, Color penColor, bool isPenOpened, bool isEraserOpened)
        {
            // Messages with a null or empty id are ignored.
            if (string.IsNullOrEmpty(playerId))
            {
                return;
            }

            if (!isPenOpened && !isEraserOpened)
            {
                RemoveOtherDraw3DTool(playerId);
                return;
            }

            OtherDrawTool drawTool;
            // A model belongs to one hand, so a hand change destroys it and starts over.
            if (otherDrawTools.TryGetValue(playerId, out drawTool) && drawTool.hand != activedHand)
            {
                RemoveOtherDraw3DTool(playerId);
                drawTool = null;
            }
            if (drawTool == null)
            {
                drawTool = new OtherDrawTool { hand = activedHand };
                otherDrawTools[playerId] = drawTool;
            }

            drawTool.penColor = penColor;
            drawTool.isPenOpened = isPenOpened;
            drawTool.isEraserOpened = isEraserOpened;

            ControllerModel.Mode mode = isEraserOpened ? ControllerModel.Mode.DrawingEraser : ControllerModel.Mode.DrawingPen;
            // The model is asked for only while there is none. If the manager gives none, the
            // entry stays and the next update asks again.
            if (drawTool.model == null && VRMeetingControllerModelManager.instance != null)
            {
                drawTool.model = VRMeetingControllerModelManager.instance.GetOtherUserControllerModelInstance(playerId, activedHand == Hand.RIGHT, mode);
            }
            if (drawTool.model == null)
            {
                return;
            }
            // The same model switches between pen and eraser through its mode.
            drawTool.model.mode = mode;
            Draw3DPenVRMeetingControllerModel pen = drawTool.model.GetComponentInChildren<Draw3DPenVRMeetingControllerModel>(true);
            if (pen != null)
            {
                pen.penColor = penColor;
            }
        }

        /// <summary> The controller model showing another user's tool, if the user has one in the hand. </summary>
        public bool TryGetOtherDraw3DTool(string playerId, out ControllerModel model, out Hand hand)
        {
            OtherDrawTool drawTool;
            if (!string.IsNullOrEmpty(playerId) && otherDrawTools.TryGetValue(playerId, out drawTool) && drawTool.model != null)
            {
                model = drawTool.model;
                hand = drawTool.hand;
                return true;
            }
            model = null;
            // hand is RIGHT when nothing is found, so go by the return value.
            hand = Hand.RIGHT;
            return false;
        }

        public void ClearOtherDraw3DTool()
        {
            foreach (OtherDrawTool drawTool in otherDrawTools.Values)
            {
                DestroyModel(drawTool);
            }
            // Models are destroyed first, then the entries are dropped.
            otherDrawTools.Clear();
        }

        private void RemoveOtherDraw3DTool(string playerId)
        {
            OtherDrawTool drawTool;
            if (otherDrawTools.TryGetValue(playerId, out drawTool))
            {
                DestroyModel(drawTool);
                otherDrawTools.Remove(playerId);
            }
        }

        private static void DestroyModel(OtherDrawTool drawTool)
        {
            if (drawTool != null && drawTool.model != null)
            {
                UnityEngine.Object.Destroy(drawTool.model.gameObject);
                // The reference is cleared so the same model isn't destroyed twice.
                drawTool.model = null;
            }
        }
    }
}
