/*
 * Whiteboard pen events: a pen request from a player, another player's pen state, drawing enabled
 * on a board for a hand, the eraser toggled, a pen color picked, and a touch starting or ending on
 * a board. Fields are readonly and set once in each constructor.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.Whiteboard
{
    public class RequestWhiteboardPenEvent
    {
        public readonly string senderPlayerId;

        public RequestWhiteboardPenEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }

    /// <summary>
    /// Holds another player's pen state; the hand arrives as an int and is cast to Hand.
    /// </summary>
    public class OtherWhiteboardPenEvent
    {
        public readonly string playerId;
        public readonly bool isPenOpened;
        public readonly Color penColor;
        public readonly bool isEraserOpened;
        public readonly Hand activedHand;

        /// <summary>
        /// The cast does no range check: an int with no matching Hand member is kept as an unnamed
        /// Hand value, so a switch on activedHand can match none of its named cases.
        /// </summary>
        public OtherWhiteboardPenEvent(string senderPlayerId, bool isPenOpened, Color penColor, bool isEraserOpened, int activedHand)
        {
            this.playerId = senderPlayerId;
            this.isPenOpened = isPenOpened;
            this.penColor = penColor;
            this.isEraserOpened = isEraserOpened;
            this.activedHand = (Hand)activedHand;
        }
    }

    /// <summary>
    /// boardId names the board that drawing is enabled or disabled for, and hand names the hand
    /// that draws.
    /// </summary>
    public class WhiteboardDrawingEnableEvent
    {
        public readonly long boardId;
        public readonly Hand hand;
        public readonly bool isEnable;

        public WhiteboardDrawingEnableEvent(long boardId, Hand hand, bool isEnable)
        {
            this.boardId = boardId;
            this.hand = hand;
            this.isEnable = isEnable;
        }
    }

    public class WhiteboardEraserEnableEvent
    {
        public readonly bool isEnable;

        public WhiteboardEraserEnableEvent(bool isEnable)
        {
            this.isEnable = isEnable;
        }
    }

    public class SelectWhiteboardPenColorEvent
    {
        public readonly Color color;

        public SelectWhiteboardPenColorEvent(Color color)
        {
            this.color = color;
        }
    }

    /// <summary>
    /// isAutoDraw is stored as passed, alongside the touch start or end on boardId and the touching
    /// hand.
    /// </summary>
    public class WhiteboardTouchEvent
    {
        public readonly long boardId;
        public readonly bool isTouchStart;
        public readonly Hand touchedHand;
        public readonly bool isAutoDraw;

        public WhiteboardTouchEvent(long boardId, bool isTouchStart, Hand hand, bool isAutoDraw)
        {
            this.boardId = boardId;
            this.isTouchStart = isTouchStart;
            this.touchedHand = hand;
            this.isAutoDraw = isAutoDraw;
        }
    }
}
