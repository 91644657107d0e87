/*
 * Turns per-hand tracking reports into hover and pinch events for the GameObject it sits on. It
 * covers laser raycast hits, collider touches, or both, as chosen by userControlWay.
 * GetRaycastMessage and GetColliderMessage mark which hands target this object and count them, and
 * the raycast message also checks pinches. Update compares those marks with the previous frame and
 * raises per-hand enter, stay and exit events, plus first/last and single/both variants, then
 * clears the marks. Touch presses come from two TouchDetector objects created in Start.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace CommonComponent.HandTracking
{
    
	public sealed class HandTrackingInteractable : MonoBehaviour
	{
		#region Custom Newly-Defined Enum: UserSelectedControlWay

		/// <summary>
		/// Selects which message path is accepted; Both lets raycast and touch each keep their own
		/// separate hover state.
		/// </summary>
		public enum UserSelectedControlWay
		{
			Raycast,
			Touch,
			Both
		}
		#endregion
		#region Hand Info
		[System.Serializable]
		public class HandInfo
		{
			public bool enabled = true;
		}
		#endregion
		public UserSelectedControlWay userControlWay = UserSelectedControlWay.Both;

		public HandInfo leftInfo = new HandInfo();
		public HandInfo rightInfo = new HandInfo();

		public HoverInteractable pairedHoverInteractable;

		public ButtonPressWithControllerInfoEvent buttonPressDownEvents;
		public ButtonPressWithControllerInfoEvent buttonPressEvents;
		public ButtonPressWithControllerInfoEvent buttonPressUpEvents;
		public ButtonPressEvent buttonPressNoMatterHoveringEvents;
		public ButtonPressEvent buttonPressUpNoMatterHoveringEvents;

		public ButtonBothPressWithControllerInfoEvent buttonBothPressDownEvents;
		public ButtonBothPressWithControllerInfoEvent buttonBothPressEvents;
		public ButtonBothPressWithControllerInfoEvent buttonBothPressUpEvents;

		public HoverEvent everySingleHandHoverEnterEvents;
		public HoverEvent everySingleHandHoverStayEvents;
		public HoverEvent everySingleHandHoverExitEvents;

		public HoverEvent firstHandHoverEnterEvents;
		public HoverEvent lastHandHoverEnterEvents;

		public HoverEvent singleHandHoverStayEvents;
		public BothHoverEvent bothHandHoverStayEvents;

		public HoverEvent firstHandHoverExitEvents;
		public HoverEvent lastHandHoverExitEvents;

		// variables for collider touch hover
		private bool leftColliderHovered = false;
		/// <summary>
		/// The Previous flags keep the state seen at the last Update. The plain flags are reset by
		/// every Update, so a hover lasts only while messages keep re-marking the hand between
		/// updates.
		/// </summary>
		private bool leftColliderPreviousHovered = false;
		private bool rightColliderHovered = false;
		private bool rightColliderPreviousHovered = false;
		/// <summary>
		/// Number of hands marked by collider messages since the last Update; with one message per
		/// frame it is 0, 1 or 2. UpdateHoverEvents uses it to choose first, last or single events.
		/// </summary>
		private int colliderHoveredNumber = 0;

		// variables for raycast hover
		private bool leftRaycastHovered = false;
		private bool leftRaycastPreviousHovered = false;
		private bool rightRaycastHovered = false;
		private bool rightRayCastPreviousHovered = false;
		/// <summary>
		/// Raycast counterpart of colliderHoveredNumber, cleared in HandleRaycastHoverEvent.
		/// </summary>
		private int raycastHoveredNumber = 0;

		// store the information, get from the hand tracking system
		private InputInfo inputInfo;
		/// <summary>
		/// Set by a raycast pinch-down while hovering and cleared by pinch-up, so hold and release
		/// events keep firing after the ray leaves the object.
		/// </summary>
		private bool isLeftControllerButtonsPressedDown = false;
		private bool isRightControllerButtonsPressedDown = false;


			// variables for touch detection
		private TouchDetector leftTouchDetector;
		private TouchDetector rightTouchDetector;
		public bool isShowTouchDebugObj = false;
		/// <summary>
		/// Creates one TouchDetector per hand, passing each the single-hand button events, and
		/// subscribes both detectors to the every-single-hand hover events. Each detector therefore
		/// receives callbacks for either hand, with the Hand value passed along. Those hover events
		/// are raised by the raycast path as well as the touch path.
		/// </summary>
		void Start()
		{
			//left
			leftTouchDetector = new TouchDetector(this.gameObject, Hand.LEFT, buttonPressDownEvents, buttonPressEvents, buttonPressUpEvents);
			AddListener(ref everySingleHandHoverEnterEvents, leftTouchDetector.OnHoverEnter);
			AddListener(ref everySingleHandHoverStayEvents, leftTouchDetector.OnHoverStay);
			AddListener(ref everySingleHandHoverExitEvents, leftTouchDetector.OnHoverExit);
			//right
			rightTouchDetector = new TouchDetector(this.gameObject, Hand.RIGHT, buttonPressDownEvents, buttonPressEvents, buttonPressUpEvents);
			AddListener(ref everySingleHandHoverEnterEvents, rightTouchDetector.OnHoverEnter);
			AddListener(ref everySingleHandHoverStayEvents, rightTouchDetector.OnHoverStay);
			AddListener(ref everySingleHandHoverExitEvents, rightTouchDetector.OnHoverExit);

		}

		/// <summary>
		/// Creates the event when the serialized field is null, so adding a listener does not fail
		/// on an unset field.
		/// </summary>
		void AddListener(ref HoverEvent hoverEvent, UnityAction<Hand, InputInfo> callback)
		{
			if (hoverEvent == null)
			{
				hoverEvent = new HoverEvent();
			}
			hoverEvent.AddListener(callback);
		}

		void OnDisable()
		{
			ForceHoverExit();
		}

		/// <summary>
		/// Acts only on paths that were hovering at the last Update. It clears the current marks
		/// and count, then runs the normal handler, so every, first and last exit events fire for
		/// each such hand before the component stops updating.
		/// </summary>
		void ForceHoverExit()
		{
			if (leftRaycastPreviousHovered || rightRayCastPreviousHovered)
			{
				leftRaycastHovered = false;
				rightRaycastHovered = false;
				raycastHoveredNumber = 0;
				HandleRaycastHoverEvent();
			}

			if (leftColliderPreviousHovered || rightColliderPreviousHovered)
			{
				leftColliderHovered = false;
				rightColliderHovered = false;
				colliderHoveredNumber = 0;
				HandleCollideHoverEvent();
			}
		}

		/// <summary>
		/// Stores the info for events raised later in Update, marks the right and then the left
		/// hand if its ray hits this object, and then checks pinches. The pinch check must come
		/// after the marking, because it acts only on hands marked in this call.
		/// </summary>
		public void GetRaycastMessage(InputInfo info)
		{
			if (userControlWay == UserSelectedControlWay.Raycast || userControlWay == UserSelectedControlWay.Both)
			{
				inputInfo = info;
				CheckSingleHandRaycastHovering(rightInfo.enabled, info.RightControl, ref rightRaycastHovered);
				CheckSingleHandRaycastHovering(leftInfo.enabled, info.LeftControl, ref leftRaycastHovered);
				CheckRaycastPinch(info);
			}
		}

		/// <summary>
		/// Touch counterpart of GetRaycastMessage; touch presses are read from the TouchDetectors
		/// in HandleCollideHoverEvent rather than here.
		/// </summary>
		public void GetColliderMessage(InputInfo info)
		{
			if (userControlWay == UserSelectedControlWay.Touch || userControlWay == UserSelectedControlWay.Both)
			{
				inputInfo = info;
				CheckSingleHandColliderHovering(rightInfo.enabled, info.RightControl, ref rightColliderHovered);
				CheckSingleHandColliderHovering(leftInfo.enabled, info.LeftControl, ref leftColliderHovered);
			}
		}

		#region Raise Events
		private void OnEverySingleHandHoverEnter(Hand hand, InputInfo info)
		{
			if (everySingleHandHoverEnterEvents != null)
			{
				everySingleHandHoverEnterEvents.Invoke(hand, info);
			}
		}

		private void OnEverySingleHandHoverStay(Hand hand, InputInfo info)
		{
			if (everySingleHandHoverStayEvents != null)
			{
				everySingleHandHoverStayEvents.Invoke(hand, info);
			}
		}

		private void OnEverySingleHandHoverExit(Hand hand, InputInfo info)
		{
			if (everySingleHandHoverExitEvents != null)
			{
				everySingleHandHoverExitEvents.Invoke(hand, info);
			}
		}

		private void OnFirstHandHoverEnter(Hand hand, InputInfo info)
		{
			if (firstHandHoverEnterEvents != null)
			{
				firstHandHoverEnterEvents.Invoke(hand, info);
			}
		}

		private void OnLastHandHoverEnter(Hand hand, InputInfo info)
		{
			if (lastHandHoverEnterEvents != null)
			{
				lastHandHoverEnterEvents.Invoke(hand, info);
			}
		}

		private void OnSingleHandHoverStay(Hand hand, InputInfo info)
		{
			if (singleHandHoverStayEvents != null)
			{
				singleHandHoverStayEvents.Invoke(hand, info);
			}
		}

		private void OnBothHandHoverStay(InputInfo info)
		{
			if (bothHandHoverStayEvents != null)
			{
				bothHandHoverStayEvents.Invoke(info);
			}
		}

		private void OnFirstHandHoverExit(Hand hand, InputInfo info)
		{
			if (firstHandHoverExitEvents != null)
			{
				firstHandHoverExitEvents.Invoke(hand, info);
			}
		}

		private void OnLastHandHoverExit(Hand hand, InputInfo info)
		{
			if (lastHandHoverExitEvents != null)
			{
				lastHandHoverExitEvents.Invoke(hand, info);
			}
		}
		#endregion

		/// <summary>
		/// Raises two-hand events from per-hand down, held and up flags. Both-down needs one hand
		/// going down while the other is going down or held; for example, left held and right down
		/// qualifies. Both-up mirrors this with the up flags, and both-held needs both held flags.
		/// </summary>
		private void CheckBothButtonPressEvents(InputInfo info,
			bool leftPressDown, bool leftPress, bool leftPressUp,
			bool rightPressDown, bool rightPress, bool rightPressUp)
		{
			if ((leftPressDown && rightPressDown) || (leftPressDown && rightPress) || (leftPress && rightPressDown))
			{
				if (buttonBothPressDownEvents != null)
					buttonBothPressDownEvents.Invoke(info);
			}

			if (leftPress && rightPress)
			{
				if (buttonBothPressEvents != null)
					buttonBothPressEvents.Invoke(info);
			}

			if ((leftPressUp && rightPressUp) || (leftPressUp && rightPress) || (leftPress && rightPressUp))
			{
				if (buttonBothPressUpEvents != null)
					buttonBothPressUpEvents.Invoke(info);
			}
		}

		/// <summary>
		/// Only hands marked as raycast-hovering in this message get pinch events. A pinch-down
		/// also sets the hand's latch, so Update can keep following the press after hovering ends.
		/// The collected flags then feed the two-hand events.
		/// </summary>
		private void CheckRaycastPinch(InputInfo info)
		{
			bool leftRaycastPinchDown = false;
			bool leftRaycastPinch = false;
			bool leftRaycastPinchUp = false;
			bool rightRaycastPinchDown = false;
			bool rightRaycastPinch = false;
			bool rightRaycastPinchUp = false;

			if (leftRaycastHovered)
			{
				if (HandTrackingSystem.instance.Input.GetPinchDown(Hand.LEFT))
				{
					leftRaycastPinchDown = true;
					if (buttonPressDownEvents != null)
						buttonPressDownEvents.Invoke(Hand.LEFT, info);
					isLeftControllerButtonsPressedDown = true;
				}
				if (HandTrackingSystem.instance.Input.GetPinch(Hand.LEFT))
				{
					leftRaycastPinch = true;
					if (buttonPressEvents != null)
						buttonPressEvents.Invoke(Hand.LEFT, info);
				}
				if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
				{
					leftRaycastPinchUp = true;
					if (buttonPressUpEvents != null)
						buttonPressUpEvents.Invoke(Hand.LEFT, info);
				}

			}
			if (rightRaycastHovered)
			{
				if (HandTrackingSystem.instance.Input.GetPinchDown(Hand.RIGHT))
				{
					rightRaycastPinchDown = true;
					if (buttonPressDownEvents != null)
						buttonPressDownEvents.Invoke(Hand.RIGHT, info);
					isRightControllerButtonsPressedDown = true;
				}
				if (HandTrackingSystem.instance.Input.GetPinch(Hand.RIGHT))
				{
					rightRaycastPinch = true;
					if (buttonPressEvents != null)
						buttonPressEvents.Invoke(Hand.RIGHT, info);
				}
				if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
				{
					rightRaycastPinchUp = true;
					if (buttonPressUpEvents != null)
						buttonPressUpEvents.Invoke(Hand.RIGHT, info);
				}
			}

			CheckBothButtonPressEvents(info,
				leftRaycastPinchDown, leftRaycastPinch, leftRaycastPinchUp,
				rightRaycastPinchDown, rightRaycastPinch, rightRaycastPinchUp);
		}

		/// <summary>
		/// Marks and counts the hand only if it is enabled and has a hand manager, its ray hit this
		/// object's collider, and it is in raycast control.
		/// </summary>
		private void CheckSingleHandRaycastHovering(bool handEnabled, ControllerInfo controllerInfo, ref bool hovered)
		{
			if (handEnabled)
			{
				if (controllerInfo.handManager != null)
				{
					if (controllerInfo.raycastHit != null)
					{
						if (controllerInfo.raycastHit.Value.collider.gameObject == this.gameObject)
						{
							if (controllerInfo.controlWay == Control.RAYCAST)
							{
								if (userControlWay == UserSelectedControlWay.Raycast || userControlWay == UserSelectedControlWay.Both)
								{
									hovered = true;
									raycastHoveredNumber += 1;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A touch counts only when the hand is enabled, has a hand manager, has no raycast hit, is
		/// in collider control, and its collider is this object.
		/// </summary>
		private void CheckSingleHandColliderHovering(bool handEnabled, ControllerInfo controllerInfo, ref bool hovered)
		{
			if (handEnabled && controllerInfo.handManager != null && controllerInfo.raycastHit == null && controllerInfo.controlWay == Control.COLLIDER)
			{
				if (controllerInfo.collider != null)
				{
					if (controllerInfo.collider.gameObject == this.gameObject)
					{
						if (userControlWay == UserSelectedControlWay.Touch || userControlWay == UserSelectedControlWay.Both)
						{
							hovered = true;
							colliderHoveredNumber += 1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Compares the current mark with previousHovered, fires the per-hand transition, then
		/// stores the mark. anotherHandHoverEnter means the other hand was not hovering;
		/// anotherHandHoverExit means it was. When both hands enter in one frame the count is 2:
		/// left sees right not hovering and gets first-enter. Left's previous flag is already
		/// updated when right is processed, so right gets last-enter. A hand entering alone gets
		/// only first-enter.
		/// </summary>
		private void UpdateHoverEvents(Hand hand, bool hovererd, ref bool previousHovered, int hoverCount, ref bool hoverEnter, ref bool hoverExit, bool anotherHandHoverEnter, bool anotherHandHoverExit)
		{
			if (hovererd == true)
			{
				if (previousHovered == false)
				{
					OnEverySingleHandHoverEnter(hand, inputInfo);
					if (hoverCount == 1 || (hoverCount == 2 && anotherHandHoverEnter == true))
					{
						OnFirstHandHoverEnter(hand, inputInfo);
					}
					else if (hoverCount == 2)
					{
						OnLastHandHoverEnter(hand, inputInfo);
					}
					hoverEnter = true;
				}
				else
				{
					OnEverySingleHandHoverStay(hand, inputInfo);
					if (hoverCount == 1)
					{
						OnSingleHandHoverStay(hand, inputInfo);
					}
				}
			}
			else if (previousHovered == true)
			{
				OnEverySingleHandHoverExit(hand, inputInfo);
				// A count of 1 means the other hand still hovers, so this hand is the first to
				// leave. A count of 0 with the other hand hovering before means both leave now,
				// and the hand handled first is reported as first. A hand leaving alone gets only
				// last-exit.
				if (hoverCount == 1 || (hoverCount == 0 && anotherHandHoverExit == true))
				{
					OnFirstHandHoverExit(hand, inputInfo);
				}
				else if (hoverCount == 0)
				{
					OnLastHandHoverExit(hand, inputInfo);
				}
				hoverExit = true;
			}
			previousHovered = hovererd;
		}

		/// <summary>
		/// Runs the raycast handler before the collider handler; each one consumes the marks set by
		/// messages since the previous Update.
		/// </summary>
		void Update()
		{
			HandleRaycastHoverEvent();
			HandleCollideHoverEvent();
		}

		private void HandleCollideHoverEvent()
		{
			bool leftColliderHoverEnter = false;
			bool leftColliderHoverExit = false;
			bool rightColliderHoverEnter = false;
			bool rightColliderHoverExit = false;

			// Left is processed before right, so when both change in the same frame the left hand
			// is reported as first.
			UpdateHoverEvents(Hand.LEFT, leftColliderHovered, ref leftColliderPreviousHovered, colliderHoveredNumber, ref leftColliderHoverEnter, ref leftColliderHoverExit, !rightColliderPreviousHovered, rightColliderPreviousHovered);
			UpdateHoverEvents(Hand.RIGHT, rightColliderHovered, ref rightColliderPreviousHovered, colliderHoveredNumber, ref rightColliderHoverEnter, ref rightColliderHoverExit, !leftColliderPreviousHovered, leftColliderPreviousHovered);
			// Both-hand stay fires on any Update where both hands are marked, including the frame
			// they enter; the raycast handler raises it separately for its own path.
			if (leftColliderHovered && rightColliderHovered)
			{
				OnBothHandHoverStay(inputInfo);
			}

			// Clears the marks, so a hand that is not marked again before the next Update reads as
			// exited.
			rightColliderHovered = false;
			leftColliderHovered = false;
			colliderHoveredNumber = 0;

			// perform touch pinch in the end
			CheckBothButtonPressEvents(inputInfo, 
				leftTouchDetector.IsTouchDown, leftTouchDetector.IsTouch, leftTouchDetector.IsTouchUp,
				rightTouchDetector.IsTouchDown, rightTouchDetector.IsTouch, rightTouchDetector.IsTouchUp);
		}

		private void HandleRaycastHoverEvent()
		{
			bool leftRaycastHoverEnter = false;
			bool leftRaycastHoverExit = false;
			bool rightRaycastHoverEnter = false;
			bool rightRaycastHoverExit = false;

			UpdateHoverEvents(Hand.LEFT, leftRaycastHovered, ref leftRaycastPreviousHovered, raycastHoveredNumber, ref leftRaycastHoverEnter, ref leftRaycastHoverExit, !rightRayCastPreviousHovered, rightRayCastPreviousHovered);
			UpdateHoverEvents(Hand.RIGHT, rightRaycastHovered, ref rightRayCastPreviousHovered, raycastHoveredNumber, ref rightRaycastHoverEnter, ref rightRaycastHoverExit, !leftRaycastPreviousHovered, leftRaycastPreviousHovered);

			if (leftRaycastHovered && rightRaycastHovered)
			{
				OnBothHandHoverStay(inputInfo);
			}

			rightRaycastHovered = false;
			leftRaycastHovered = false;
			raycastHoveredNumber = 0;

			// perform pinch press no matter hovering or not
			if (isLeftControllerButtonsPressedDown)
			{
				// While the latch is set, held pinch and release are reported whether or not the
				// ray is still on this object; the release also clears the latch.
				if (HandTrackingSystem.instance.Input.GetPinch(Hand.LEFT))
				{
					if (buttonPressNoMatterHoveringEvents != null)
						buttonPressNoMatterHoveringEvents.Invoke(Hand.LEFT);
				}
				if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
				{
					if (buttonPressUpNoMatterHoveringEvents != null)
						buttonPressUpNoMatterHoveringEvents.Invoke(Hand.LEFT);
					isLeftControllerButtonsPressedDown = false;
				}
			}
			if (isRightControllerButtonsPressedDown)
			{
				if (HandTrackingSystem.instance.Input.GetPinch(Hand.RIGHT))
				{
					if (buttonPressNoMatterHoveringEvents != null)
						buttonPressNoMatterHoveringEvents.Invoke(Hand.RIGHT);
				}
				if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
				{
					if (buttonPressUpNoMatterHoveringEvents != null)
						buttonPressUpNoMatterHoveringEvents.Invoke(Hand.RIGHT);
					isRightControllerButtonsPressedDown = false;
				}
			}
		}
	}
}
