/*
 * Routes VR controller and hand-tracking input from a screen surface to a WebView, and adds
 * extension methods that forward URL, display-mode and video calls to a WebView's video action
 * handlers. Hovering a hand over the screen registers that hand's grip, trigger and pinch commands
 * with VRMeetingControllerHotKeyManager, and leaving the screen unregisters them. Cursor moves and
 * clicks turn the raycast hit into a normalized screen position kept in nowMousePos. The trigger
 * commands read that position on every press callback to tell a click, a long-press drag and a
 * move apart. Only the hand held in nowHand drives the cursor, and OnClicked must choose the
 * current commands before the grip zoom or long-press checks can report true.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using System;
using UnityEngine;
using CommonComponent.Util;
using VRMeeting;
using VRMeeting.VRDebugging;
using VRMeeting.Commands;
using UnityEngine.Events;

namespace SelteRen
{
	/// <summary>
	/// Uses one grip command and two trigger commands per hand, one trigger command for the
	/// controller trigger and one for the hand pinch, so the two input sources keep separate press
	/// state.
	/// </summary>
	public class WebViewActionsController : MonoBehaviour
	{
        [SerializeField]
        private GameObject closeBtn = null;

        [SerializeField]
        private GameObject titleBarObj = null;
        [SerializeField]
        private bool isCurveScreen = false;
        [SerializeField]
        private Mesh curveMesh = null;
        [SerializeField]
        private Mesh planeMesh = null;
        [SerializeField]
        private CursorPresenter cursorPresenter = null;
        
        [SerializeField]
        private WebView webView = null;
        /// <summary>
        /// Shared by every controller instance, so the last controller that handled a cursor move,
        /// click or move wins. SetActiveWebView can also set or clear it directly.
        /// </summary>
        private static WebView nowActiveWebView;

        [SerializeField]
        private BoxCollider boxCollider = null;
        [SerializeField]
        private MeshCollider meshCollider = null;
        /// <summary>
        /// Number of consecutive ExecutePress calls with the cursor near its press-down point
        /// before a trigger hold becomes a long press. With the default of 60, the 59th still call
        /// sends PressDown to the page.
        /// </summary>
        private int reachLongPressedCount = 60;

        [SerializeField]
        private MonoBehaviour[] showToggleComponents = null;

        private WebViewActionGripCommand gripCommandL;
        private WebViewActionGripCommand gripCommandR;
        private WebViewActionTriggerCommand triggerCommandL;
        private WebViewActionTriggerCommand triggerCommandR;

        private WebViewActionTriggerCommand handTriggerCommandL;
        private WebViewActionTriggerCommand handTriggerCommandR;

        /// <summary>
        /// Stays null until the first OnClicked, so the grip, press-down and long-press properties
        /// all read false before any click on this screen.
        /// </summary>
        private WebViewActionGripCommand currentGripCommand;
        private WebViewActionTriggerCommand currentTriggerCommand;
        private WebViewActionTriggerCommand handCurrentTriggerCommand;

        /// <summary>
        /// Starts on the right hand. When the other hand clicks, the first click only switches
        /// hands and is not passed on as input.
        /// </summary>
        private Hand nowHand = Hand.RIGHT;

        private float test = 0;
        /// <summary>
        /// A normalized screen position, roughly 0..1 on each axis. Only GetNowMousePosByHand
        /// writes it, so it keeps its last value when a ray misses.
        /// </summary>
        private Vector2 nowMousePos;
        /// <summary>
        /// Set in OnDestroy so that a later Show call can return early instead of touching
        /// destroyed components.
        /// </summary>
        private bool isDestroyed = false;

        public EventHandler webViewClicked;
        public static WebView ActiveWebView { get { return nowActiveWebView; } }

        /// <summary>
        /// With no argument, this clears the shared active web view.
        /// </summary>
        public static void SetActiveWebView(WebView nowWebView = null)
        {
            nowActiveWebView = nowWebView;
        }
        /// <summary>
        /// The trigger commands call back through actionController.webView when they press, release
        /// or click, so a later SetWebView also redirects their page input. OnPressUp is attached
        /// to every trigger command as its press-up listener.
        /// </summary>
        void Awake()
        {
            screenContentInteractable = GetComponent<ScreenContentInteractable>();

            gripCommandL = new WebViewActionGripCommand();
            gripCommandL.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.LeftOnly;
            gripCommandR = new WebViewActionGripCommand();
            gripCommandR.CurrentTriggerHand = VRMeeting.Commands.Command.TriggerHand.RightOnly;

            triggerCommandL = new WebViewActionTriggerCommand(this, webView, OnPressUp);
            triggerCommandR = new WebViewActionTriggerCommand(this, webView, OnPressUp);


            handTriggerCommandL = new WebViewActionTriggerCommand(this, webView, OnPressUp);
            handTriggerCommandR = new WebViewActionTriggerCommand(this, webView, OnPressUp);
        }

        void OnDestroy()
		{
			Debug.Log("[WebViewActionsController::OnDestroy]");
            isDestroyed = true;
        }

        public void SetWebView(WebView webView)
		{
			this.webView = webView;
        }

        public WebView GetWebView() { return webView; }
        /// <summary>
        /// True only while the grip of the hand last chosen by OnClicked is held. The zoom-by-grip
        /// methods depend on it.
        /// </summary>
        private bool nowHandGripPress
        {
			get
			{
                if (currentGripCommand == null)
                    return false;
                return currentGripCommand.press;
            }
        }

        /// <summary>
        /// Combines the controller trigger and the hand pinch with OR. pressDown stays true from
        /// press down until press up, not just for the first callback.
        /// </summary>
        private bool nowHandTriggerPressDown
        {
            get
            {
                bool result = false;
                if (currentTriggerCommand != null)
					result |= currentTriggerCommand.pressDown;
				if (handCurrentTriggerCommand != null)
					result |= handCurrentTriggerCommand.pressDown;
                return result;
            }
        }

        /// <summary>
        /// True once either the trigger or the pinch command has reached the long-press count, at
        /// which point PressDown has already been sent to the page.
        /// </summary>
        private bool nowHandTriggerLongPressDown
        {
            get
            {
                bool result = false;
                if (currentTriggerCommand != null)
                    result |= currentTriggerCommand.isLongPressDown;
                if (handCurrentTriggerCommand != null)
                    result |= handCurrentTriggerCommand.isLongPressDown;
                return result;
            }
        }

        public void ShowCloseBtn(bool bShow)
		{
            LayerUtils.SetLayerRecursively(closeBtn, 0); //CloseButton 只給Controller射線打到，這個是為了處理UGUI 遮擋單雷射打到webview 的問題
			closeBtn.SetActive(bShow);


        }

        public void ShowTitleBar(bool bShow)
		{
			Debug.Log("[WebViewActionsController::ShowTitleBar] " + bShow.ToString());
            // Sets the title bar to layer 0 (Default) before its visibility changes.
            LayerUtils.SetLayerRecursively(titleBarObj, 0);

			if (titleBarObj)
				titleBarObj.SetActive(bShow);
        }

        /// <summary>
        /// Destroys the whole GameObject. Unity then calls OnDestroy, which sets isDestroyed.
        /// </summary>
        public void Close()
		{
            Destroy(this.gameObject);
		}

        /// <summary>
        /// A swipe from a hand other than nowHand is ignored. During a long press the page is being
        /// dragged by cursor moves, so a swipe must not also scroll it.
        /// </summary>
        public void OnSwipe(Hand hand, float deltaX, float deltaY)
        {
            if (hand != nowHand)
                return;
            if (nowHandTriggerLongPressDown)
                return;
            webView.Move(deltaX, deltaY, nowMousePos);
        }


		private ScreenContentInteractable screenContentInteractable;
		private bool isRegisterCommandL = false;
		private bool isRegisterCommandR = false;
		/// <summary>
		/// Registers the hand's three commands at most once. The per-hand flags stop a repeated
		/// hover enter from registering duplicates. Each enter has to be matched by
		/// OnScreenEverySingleHoverExit so that the manager releases them again.
		/// </summary>
		public void OnScreenEverySingleHoverEnter(Hand hand, InputInfo inputInfo)
		{
            if ((hand == Hand.LEFT && isRegisterCommandL) ||
					(hand == Hand.RIGHT && isRegisterCommandR))
			{
				Debug.Log($"[{nameof(WebViewActionsController)}][{nameof(OnScreenEverySingleHoverEnter)}]" +
                    $" {hand} is already register command return");

                return;
			}
			// Turns the Hand value into the manager's TriggerHand value so that each command only
			// reacts to the hand that hovered.
			VRMeeting.Commands.Command.TriggerHand triggerHand = hand == Hand.RIGHT ? VRMeeting.Commands.Command.TriggerHand.RightOnly : VRMeeting.Commands.Command.TriggerHand.LeftOnly;
            WebViewActionGripCommand gripCommand = hand == Hand.RIGHT ? gripCommandR : gripCommandL;
            VRMeetingControllerHotKeyManager.instance.RegisterGripButtonCommand(gripCommand, triggerHand);

            WebViewActionTriggerCommand triggerCommand = hand == Hand.RIGHT ? triggerCommandR : triggerCommandL;
            VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(triggerCommand, triggerHand);


            WebViewActionTriggerCommand handPinchCommand = hand == Hand.RIGHT ? handTriggerCommandR : handTriggerCommandL;

            VRMeetingControllerHotKeyManager.instance.RegisterHandPinchCommand(handPinchCommand, triggerHand);

			if (hand == Hand.LEFT)
            {
				Debug.Log($"[{nameof(WebViewActionsController)}][{nameof(OnScreenEverySingleHoverEnter)}]" +
                    $" {hand} register command");
				isRegisterCommandL = true;
			}
            if (hand == Hand.RIGHT)
            {
				Debug.Log($"[{nameof(WebViewActionsController)}][{nameof(OnScreenEverySingleHoverEnter)}]" +
                    $" {hand} register command");
				isRegisterCommandR = true;
			}
		}

		/// <summary>
		/// Mirrors the hover enter. An exit for a hand that was never registered only logs and
		/// returns, so unmatched exits do nothing.
		/// </summary>
		public void OnScreenEverySingleHoverExit(Hand hand, InputInfo inputInfo)
		{
			if ((hand == Hand.LEFT && !isRegisterCommandL) ||
					(hand == Hand.RIGHT && !isRegisterCommandR))
			{
				Debug.Log($"[{nameof(WebViewActionsController)}][{nameof(OnScreenEverySingleHoverExit)}]" +
                    $" {hand} is not register command return");
				return;
			}
			VRMeeting.Commands.Command.TriggerHand triggerHand = hand == Hand.RIGHT ? VRMeeting.Commands.Command.TriggerHand.RightOnly : VRMeeting.Commands.Command.TriggerHand.LeftOnly;
            WebViewActionGripCommand gripCommand = hand == Hand.RIGHT ? gripCommandR : gripCommandL;
            VRMeetingControllerHotKeyManager.instance.UnregisterGripButtonCommand(gripCommand, triggerHand);

            WebViewActionTriggerCommand triggerCommand = hand == Hand.RIGHT ? triggerCommandR : triggerCommandL;
            VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(triggerCommand, triggerHand);

            WebViewActionTriggerCommand handPinchCommand = hand == Hand.RIGHT ? handTriggerCommandR : handTriggerCommandL;

            VRMeetingControllerHotKeyManager.instance.UnregisterHandPinchCommand(handPinchCommand, triggerHand);
			if (hand == Hand.LEFT)
			{
				Debug.Log($"[{nameof(WebViewActionsController)}][{nameof(OnScreenEverySingleHoverExit)}]" +
					$" {hand} unregister command");
				isRegisterCommandL = false;
			}
			if (hand == Hand.RIGHT)
			{
				Debug.Log($"[{nameof(WebViewActionsController)}][{nameof(OnScreenEverySingleHoverExit)}]" +
					$" {hand} unregister command");
				isRegisterCommandR = false;
			}
		}
        /// <summary>
        /// nowMousePos is refreshed before the trigger check, so the trigger command still sees the
        /// pointer move. While the trigger is held short of a long press, the cursor is not
        /// forwarded to the page. Once a long press starts, cursor moves go through and act as a
        /// drag between PressDown and PressUp.
        /// </summary>
        public void OnCursorMove(Hand hand, InputInfo inputInfo)
		{          
            if (hand != nowHand)
                return;

			if (!GetNowMousePosByHand(hand, inputInfo))
				return;
            if (nowHandTriggerPressDown && !nowHandTriggerLongPressDown)
                return;
            nowActiveWebView = webView;
            webView.CursorMove(nowMousePos);
		}

        public Vector2 GetMousePos()
		{
            return nowMousePos;
		}
        /// <summary>
        /// The current commands switch to the clicking hand before the hand check, so grip zoom and
        /// long press follow that hand right away. The page click itself is sent by the trigger
        /// command on press up. This method only marks the web view active and raises
        /// webViewClicked.
        /// </summary>
        public void OnClicked(Hand hand, InputInfo inputInfo)
		{
            currentGripCommand = hand == Hand.RIGHT ? gripCommandR : gripCommandL;
            currentTriggerCommand = hand == Hand.RIGHT ? triggerCommandR : triggerCommandL;
            handCurrentTriggerCommand = hand == Hand.RIGHT ? handTriggerCommandR : handTriggerCommandL;
            if (hand != nowHand)
			{
                nowHand = hand;
				if (cursorPresenter)
				{
                    cursorPresenter.SetHand(nowHand);
                }
                return;
			}
            if (!GetNowMousePosByHand(hand, inputInfo))
                return;
            nowActiveWebView = webView;
            Debug.Log("[WebViewActionsController::OnClicked] " + hand.ToString() + ", " + nowMousePos.ToString());
            if (webViewClicked != null)
			{
                webViewClicked.Invoke(this, EventArgs.Empty);
            }
        }

		/// <summary>
		/// Every trigger command calls this on press up, before it decides between PressUp and
		/// Click.
		/// </summary>
		public void OnPressUp(Hand hand)
		{
            Hand a = hand;
            if (a == nowHand)
            {
                return;
            }
        }

		/// <summary>
		/// Callers only get here after checking that hand equals nowHand, so the hit check and the
		/// nowHand-based read use the same controller. A flat screen converts the world hit point.
		/// A curved screen uses the hit's textureCoord, which Unity fills in for MeshCollider hits.
		/// On a miss it returns false and leaves nowMousePos unchanged.
		/// </summary>
		private bool GetNowMousePosByHand(Hand hand, InputInfo inputInfo)
		{
            if (hand == Hand.RIGHT && !inputInfo.RightControl.raycastHit.HasValue)
                return false;
            if (hand == Hand.LEFT && !inputInfo.LeftControl.raycastHit.HasValue)
                return false;
            if (nowHand == Hand.RIGHT)
            {
                if (!isCurveScreen)
                {
                    nowMousePos = _convertToScreenPosition(inputInfo.RightControl.raycastHit.Value.point);
                }
                else
                {
                    nowMousePos = inputInfo.RightControl.raycastHit.Value.textureCoord;
                }
            }
            else
            {
                if (!isCurveScreen)
                {
                    nowMousePos = _convertToScreenPosition(inputInfo.LeftControl.raycastHit.Value.point);
                }
                else
                {
                    nowMousePos = inputInfo.LeftControl.raycastHit.Value.textureCoord;
                }
            }
            return true;
        }

        /// <summary>
        /// While the grip, trigger or pinch is held, the deltas are multiplied by 5. With nothing
        /// held, a phone-type controller moves by the raw deltas. Any other controller moves only
        /// when one axis is zero: for example (0.3, 0) scrolls, but (0.3, 0.1) is dropped.
        /// </summary>
        public void MoveByHoldTouchPad(float deltaX, float deltaY)
		{
            var moveDistance = 5;
            if (VRSystem.instance.Input.GetPress(ButtonId.GRIP, nowHand) ||
                VRSystem.instance.Input.GetPress(ButtonId.TRIGGER, nowHand) ||
                HandTrackingSystem.instance.Input.GetPinch(nowHand))
            {
                if(HandTrackingSystem.instance.Input.GetPinch(nowHand) ||
                    VRSystem.instance.Input.OneOfControllerIsType(VRControllerRenderModelType.Phone))
                {
                    Move(deltaX * moveDistance, deltaY * moveDistance);
                }
                else
                {
                    Move(deltaX * moveDistance, deltaY * moveDistance);
                }
            }
			else
			{
				if (VRSystem.instance.Input.OneOfControllerIsType(VRControllerRenderModelType.Phone))
				{
                    Move(deltaX, deltaY);
                }
                else
                {
                    if(deltaX == 0 || deltaY == 0)
                        Move(deltaX, deltaY);
                }
			}

        }

        /// <summary>
        /// Does nothing during a long press so that a drag is not also a scroll. Otherwise it marks
        /// this web view active and scrolls at the current cursor position.
        /// </summary>
        public void Move(float deltaX, float deltaY)
        {
            if (nowHandTriggerLongPressDown)
                return;
            nowActiveWebView = webView;
            webView.Move(deltaX, deltaY, nowMousePos);
        }

        /// <summary>
        /// 碰撞點到Screen 座標換算
        /// </summary>
        /// <param name="worldPosition"></param>
        /// <returns></returns>
        protected Vector2 _convertToScreenPosition(Vector3 worldPosition)
        {
            // Maps a world hit point into the collider's local space and divides by its size, then
            // adds 0.5 so the center becomes 0.5. Example: a box 2 wide with a local x of -0.5
            // gives -0.25 + 0.5 = 0.25. The box center offset is not applied, and the result is
            // not clamped. A point outside the box gives values below 0 or above 1.
            var result = Vector3.zero;
            float x = 0;
            float y = 0;
            if (!isCurveScreen)
            {
                Vector3 localPos = boxCollider.transform.InverseTransformPoint(worldPosition);
                x = (localPos.x / boxCollider.size.x) + 0.5f;
                y = (localPos.y / boxCollider.size.y) + 0.5f;
            }
            else
            {
                Vector3 localPos = meshCollider.transform.InverseTransformPoint(worldPosition);
                var size = curveMesh.bounds.size;
                // On the curved mesh, local x is negated, so the mesh's +x side maps toward 0
                // horizontally. The width comes from curveMesh bounds, not from the collider.
                x = (-localPos.x / size.x) + 0.5f;
                y = (localPos.y / size.y) + 0.5f;
            }
            return new Vector2(x, y);
        }

        /// <summary>
        /// Swaps the render mesh and the cursor presenter's mode. It does not change the colliders.
        /// The collider that matches isCurveScreen is chosen the next time SetColliderOn or Show
        /// runs.
        /// </summary>
        public void SetIsCurveScreen(bool isCurveScreen)
        {
            this.isCurveScreen = isCurveScreen;
            if(!isCurveScreen)
            {
                webView.SetRenderMesh(planeMesh);
                if(cursorPresenter)
                {
                    cursorPresenter.SetWebView(webView);
                    cursorPresenter.SetMesh(GetComponent<MeshFilter>().mesh);
                    cursorPresenter.SetisCurveScreen(false);
                }
            }
            else
            {
                webView.SetRenderMesh(curveMesh);
                if (cursorPresenter)
                {
                    cursorPresenter.SetWebView(webView);
                    cursorPresenter.SetMesh(GetComponent<MeshFilter>().mesh);
                    cursorPresenter.SetisCurveScreen(true);
                }
            }
            
        }

        /// <summary>
        /// Zooms only while the current hand's grip is held. Before any OnClicked this never zooms.
        /// </summary>
        public void SetScaleRatioByHoldGrip(float scaleRatio)
        {
            if (nowHandGripPress)
                SetScaleRatio(scaleRatio);
        }

        public void SetScaleRatio(float scaleRatio)
        {
            webView.Zoom(scaleRatio);
        }

        public void SetScaleRatioByHoldGrip(float scaleRatio, Vector2 center)
        {
            if (nowHandGripPress)
                SetScaleRatio(scaleRatio, center);
        }

        public void SetScaleRatio(float scaleRatio, Vector2 center)
        {
            webView.ZoomByPoint(scaleRatio, center);
        }

        /// <summary>
        /// Zero or a negative layer becomes layer 0 (Default). The same layer goes to both
        /// colliders whichever one is enabled.
        /// </summary>
        public void SetColliderLayer(int colliderLayer)
		{
            int tempLayer = colliderLayer;
            if (colliderLayer <= 0)
            {
                tempLayer = 0; //Default
                Debug.Log("[WebViewActionsController::SetColliderLayer] layer set default");
            }
            boxCollider.gameObject.layer = tempLayer;
            meshCollider.gameObject.layer = tempLayer;
        }

        /// <summary>
        /// Every call resets the local scale to 1 and toggles the listed components before the web
        /// view itself is shown or hidden. Hiding always turns both colliders off, whatever
        /// isEnableCollider is.
        /// </summary>
        public void Show(bool bShow, bool isEnableCollider = true)
        {
            Debug.Log("[WebViewActionsController::Show] bShow - " + bShow.ToString());

            if (isDestroyed)
            {
                Debug.LogError("[WebViewActionsController::Show] gameobject is destroyed return");
                return;
            }

            for (var i = 0; i < showToggleComponents.Length; i++)
            {
                if (showToggleComponents[i] != null)
                    showToggleComponents[i].enabled = bShow;
            }

            if (bShow == true)
            {
                SetColliderOn(isEnableCollider);
            }
            else
            {
                SetColliderOn(false);
            }

            this.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            webView.Show(bShow);
        }

		/// <summary>
		/// When enabling, only the collider that matches the screen shape is turned on: the box
		/// collider for flat screens, the mesh collider for curved ones. The other is turned off.
		/// Disabling turns both off. A null collider is skipped.
		/// </summary>
		public void SetColliderOn(bool isEnableCollider)
		{
			Debug.Log("[WebViewActionsController::Show] SetColliderOn isEnableCollider:"+ isEnableCollider.ToString() +", isCurveScreen:"+ isCurveScreen.ToString());
			if (isEnableCollider == true)
			{
				if (isCurveScreen == false)
				{
					if (boxCollider != null)
						boxCollider.enabled = isEnableCollider;
					if (meshCollider != null)
						meshCollider.enabled = !isEnableCollider;
				}
				else
				{
					if (meshCollider != null)
						meshCollider.enabled = isEnableCollider;
					if (boxCollider != null)
						boxCollider.enabled = !isEnableCollider;
				}
			}
			else
			{

				if (meshCollider != null)
					meshCollider.enabled = false;
				if (boxCollider != null)
					boxCollider.enabled = false;
			}
		}

        /// <summary>
        /// Trigger commands read this value on each callback, so a change affects holds already in
        /// progress.
        /// </summary>
        public void SetReachLongPressedCount(int reachLongPressedCount)
        {
            this.reachLongPressedCount = reachLongPressedCount;
        }

        /// <summary>
        /// Enables or disables only the mesh collider, independently of the collider choice made in
        /// SetColliderOn.
        /// </summary>
        public void SetMeshColliderEnable(bool inEnable)
        {
            Debug.Log("[WebViewActionsController][SetMeshColliderEnable] inEnable : " + inEnable);
            if (null != meshCollider)
            {
                meshCollider.enabled = inEnable;
            }

        }

        /// <summary>
        /// The press flag is set on press down and cleared on press up, and nowHandGripPress reads
        /// it for the current hand.
        /// </summary>
        private class WebViewActionGripCommand : Command
        {
            public bool press;
            public override string HintNameKey => "STRING_Command_SelectAndGrab"; //直接拿到UI 物件經常因自身有點怪怪的而不好操作 所以直接通用名字一樣

            public override void ExecutePress(Hand handId)
            {

            }

            public override void ExecutePressDown(Hand handId)
            {
              
                press = true;
            }

            public override void ExecutePressUp(Hand handId)
            {
               
                press = false;
            }
        }

        /// <summary>
        /// Event carrying the releasing hand to its press-up listeners.
        /// </summary>
        public class OnTriggerPressUpEvent : UnityEvent<Hand>
        { }

        /// <summary>
        /// A per-press state machine. Press down records the starting cursor position. Each press
        /// callback measures the squared offset of the current position from that fixed start.
        /// Press up ends the drag, or sends a click if the pointer barely moved.
        /// </summary>
        private class WebViewActionTriggerCommand : Command
        {
            private WebViewActionsController actionController;
            private WebView webView;

            public OnTriggerPressUpEvent onPressUp;
            bool justPressedDown = false;
            Vector2 preMousePos = Vector2.zero;
            int pressedCount = 0;
            float totalDistance = 0;
            public override string HintNameKey => "Empty";

            public bool pressDown { get { return justPressedDown; } }
            /// <summary>
            /// Compares with == against the live count. pressedCount stops rising at
            /// reachLongPressedCount, so this stays true until press up resets the count.
            /// </summary>
            public bool isLongPressDown { get { return pressedCount == actionController.reachLongPressedCount; } }

            public WebViewActionTriggerCommand(WebViewActionsController controller, WebView webView, UnityAction<Hand> action = null)
            {
                actionController = controller;
                this.webView = webView; 
                onPressUp = new OnTriggerPressUpEvent();
                onPressUp.AddListener(action);
            }
            /// <summary>
            /// Ignored until a press down has been seen. The offset is always measured from the
            /// start point, which is not updated as the pointer moves.
            /// </summary>
            public override void ExecutePress(Hand handId)
            {
                if (!justPressedDown)
                    return;
                var distance = preMousePos - actionController.GetMousePos();
                // Adds up the squared offset from the start on every callback. A pointer held
                // slightly off the start therefore accumulates over time.
                totalDistance += distance.sqrMagnitude;

                // A squared offset of at most 0.002, about 0.045 normalized units, counts as
                // still. Moving further resets the count to zero, unless the long press has
                // already started.
                if (distance.sqrMagnitude <= 0.002f && pressedCount < actionController.reachLongPressedCount)
                    pressedCount += 1;
                else if(isLongPressDown == false)
                {
                    pressedCount = 0;
                }

                // With a count of 60, the 59th still callback sends PressDown at the start point
                // and bumps the count to 60, which makes isLongPressDown true.
                if (pressedCount == actionController.reachLongPressedCount - 1)
                {
                    Debug.Log("[WebViewActionTriggerCommand::isLongPressDown]");
                    actionController.webView.PressDown(preMousePos);
                    pressedCount += 1;
                }  
            }

            public override void ExecutePressDown(Hand handId)
            {
                preMousePos = actionController.GetMousePos();
                justPressedDown = true;
                totalDistance = 0;
                Debug.Log("[WebViewActionTriggerCommand::ExecutePressDown] justPressedDown true");
            }

            /// <summary>
            /// A long press ends with PressUp at the current cursor. A short press clicks only if
            /// totalDistance is at most 0.05. Example: holding a squared offset of 0.001 gives 0.05
            /// after 50 callbacks, which still clicks. After 51 callbacks it exceeds 0.05 and no
            /// click is sent.
            /// </summary>
            public override void ExecutePressUp(Hand handId)
            {
                if (onPressUp != null)
                    onPressUp.Invoke(handId);
                if (isLongPressDown)
                    actionController.webView.PressUp(actionController.GetMousePos());
                if (totalDistance <= 0.05f && isLongPressDown == false)
                    actionController.webView.Click(actionController.GetMousePos());
                // Clears the press state so that ExecutePress ignores further calls until the next
                // press down. totalDistance is reset at the next press down instead.
                justPressedDown = false;
                pressedCount = 0;
            }

        }
    }

    public static class WebViewActionsUtil
    {
        /// <summary>
        /// 給URL 給在系統內建立的webview 去做有特殊browser action 判斷(VV3D、VV video)
        /// </summary>
        /// <param name="webView"></param>
        /// <param name="data"></param>
        /// <param name="onLoaded"></param>
        public static void OpenUrlByAction(this WebView webView, WebViewContentHandler.WebViewData data, Action<bool> onLoaded = null)
		{
            // If the URL's handler is a video handler, the URL it returns is loaded with the flag
            // set to true. Otherwise the raw URL is loaded with the flag set to false. Either way
            // the zoom resets to 1. With no video handler and an empty URL, nothing loads and
            // onLoaded is never called.
            var actionHandler = webView.GetActionHandler(data.Url);
			if (actionHandler != null && actionHandler is IVVideoWebViewActionHandler)
            {
                var url = (actionHandler as IVVideoWebViewActionHandler).GetHandledUrl(data);
                webView.SetUrl(url, true, onLoaded);
                webView.Zoom(1);
            }
            else
            {
				if (!string.IsNullOrEmpty(data.Url))
				{
                    webView.SetUrl(data.Url, false, onLoaded);
                    webView.Zoom(1);
                }
            }
        }

        /// <summary>
        /// Checks the URL from the data. If that URL is null, the overload below falls back to the
        /// web view's current URL.
        /// </summary>
        public static bool IsVideoUrl(this WebView webView, WebViewContentHandler.WebViewData data)
        {
            return IsVideoUrl(webView, data.Url);
        }

        public static bool IsVideoUrl(this WebView webView, string url = null, bool checkOnlyIsHandleUrl = false)
		{
            // The null check on webView comes first, so a null url falls back to the current URL
            // only when a web view exists.
            if (url == null && null != webView)
				url = webView.CurrentSetUrl;

            if (null == webView)
			{
                Debug.LogError("[WebViewActionsUtil][IsVideoUrl] webView is null");
                return false;
            }

            var actionHandler = webView.GetActionHandler(url);

            if (actionHandler == null)
                return false;
            // Any video handler counts as a match unless checkOnlyIsHandleUrl is set. In that case
            // the handler must also report that it handles this exact URL.
            if (actionHandler is IVVideoWebViewActionHandler)
            {
                if (!checkOnlyIsHandleUrl)
                    return true;
                else
                {
                    if (actionHandler.IsHandledUrl(url))
                        return true;
                    else
                        return false;
                }
            }
            return false;
        }
        //設置是預覽
        public static void SetWebViewToPreviewMode(this WebView webView, bool bPreviewMode)
        {
            // Applies the preview flag to every video handler attached to the web view, not just
            // the first one.
            var lstHandlers = webView.GetAllActionsHandlers();
            foreach (var handler in lstHandlers)
            {
                if (handler is IVVideoWebViewActionHandler)
                {
                    (handler as IVVideoWebViewActionHandler).SetPreviewMode(bPreviewMode);
                }
            }
        }
        //轉換影片大小 全屏<->預覽 / 2d3d 自由模式
        public static void SetWebViewToFreedomMode(this WebView webView, bool bFreedomMode)
        {
            if (null == webView)
            {
                Debug.LogError("[WebViewActionsUtil][SetWebViewToFreedomMode] webView is null");
                return;
            }

            // Sets the mode on every video handler first, then on the UI spawner and on its first
            // child web view. The child gets the same call in turn, so the mode passes down a
            // chain of nested web views.
            var lstHandlers = webView.GetAllActionsHandlers();
            foreach (var handler in lstHandlers)
            {
                if (handler is IVVideoWebViewActionHandler)
                {
                    (handler as IVVideoWebViewActionHandler).SetFreedomMode(bFreedomMode);
                }
            }

            var newWebViewUISpawner = webView.GetComponent<VRMeetingNewWebViewUISpawner>();
            if(newWebViewUISpawner != null)
            {
                //set new webview ui spawner freedom mode
                newWebViewUISpawner.SetFreedomMode(bFreedomMode);

                //set webview in new webview ui spawner 
                var firstChildWebView = newWebViewUISpawner.GetFirstChildWebView();
                if (firstChildWebView != null)
                {
                    firstChildWebView.SetWebViewToFreedomMode(bFreedomMode);
                }
            }
        }

        //自由模式
        public static bool GetWebViewIsFreedomMode(this WebView webView)
        {
            // Reports the state of the first video handler found, and false when there is none.
            var lstHandlers = webView.GetAllActionsHandlers();
            foreach (var handler in lstHandlers)
            {
                if (handler is IVVideoWebViewActionHandler)
                {
                    return (handler as IVVideoWebViewActionHandler).IsFreedomMode();
                }
            }

            return false;
        }

        public static void SetWebViewVideoPlayTime(this WebView webView, float playTime)
        {
            // Uses the handler the web view returns with no URL argument. A handler that is not a
            // video handler is ignored without a warning.
            var actionHandler = webView.GetActionHandler();

            if (actionHandler == null)
            {
                Debug.LogWarning($"WebViewActionsUtil::SetWebViewVideoPlayTime nto find fit action handler");
                return;
            }
            if (actionHandler is IVVideoWebViewActionHandler)
            {
                (actionHandler as IVVideoWebViewActionHandler).SetPlayTime(playTime);
            }
        }

        public static void SetWebViewVideoPlayOrPause(this WebView webView, bool isPlay, bool force = false)
        {
            var actionHandler = webView.GetActionHandler();

            if(actionHandler == null)
            {
                Debug.LogWarning($"WebViewActionsUtil::SetWebViewVideoPlayOrPause nto find fit action handler");
                return;
            }
            if (actionHandler is IVVideoWebViewActionHandler)
            {
                var vvActionHandler = actionHandler as IVVideoWebViewActionHandler;
                // A true value plays and a false value pauses, with force passed through either
                // way.
                switch (isPlay)
                {
                    case true:
                        vvActionHandler.Play(force);
                        break;
                    case false:
                        vvActionHandler.Pause(force);
                        break;
                }
            }
        }

        public static void SetWebViewVideoAutoPlay(this WebView webView, bool isAutoPlay)
        {
            // Sets autoplay on every attached video handler.
            var lstHandlers = webView.GetAllActionsHandlers();
            foreach (var handler in lstHandlers)
            {
                if (handler is IVVideoWebViewActionHandler)
                {
                    (handler as IVVideoWebViewActionHandler).SetAutoPlay(isAutoPlay);
                }
            }
        }

        public static void SetWebViewVideoVolume(this WebView webView, int volume)
        {
            // With no handler, or a handler that is not a video handler, the volume is left
            // unchanged.
            var actionHandler = webView.GetActionHandler();

            if (actionHandler == null)
            {
                Debug.LogWarning($"WebViewActionsUtil::SetWebViewVideoVolume nto find fit action handler");
                return;
            }
            if (actionHandler is IVVideoWebViewActionHandler)
            {
                (actionHandler as IVVideoWebViewActionHandler).SetVolume(volume);
            }
        }

        public static void GetWebViewVideoVolume(this WebView webView, Action<string> resultCallback, Action failCallback = null)
		{
            // The volume comes back as a string through resultCallback. With no handler it only
            // logs a warning and calls neither callback, so a caller waiting on one gets no
            // answer.
            var actionHandler = webView.GetActionHandler();

            if (actionHandler == null)
            {
                Debug.LogWarning($"WebViewActionsUtil::GetWebViewVideoVolume nto find fit action handler");
                return;
            }
            if (actionHandler is IVVideoWebViewActionHandler)
            {
                (actionHandler as IVVideoWebViewActionHandler).GetVolume(resultCallback, failCallback);
            }
        }

        public static void GetWebViewCurrentVideoTime(this WebView webView, Action<string> resultCallback, Action failCallback = null)
		{
            // Same lookup as the volume query: no handler means neither callback runs.
            var actionHandler = webView.GetActionHandler();

            if (actionHandler == null)
            {
                Debug.LogWarning($"WebViewActionsUtil::GetWebViewCurrentVideoTime nto find fit action handler");
                return;
            }
            if (actionHandler is IVVideoWebViewActionHandler)
            {
                (actionHandler as IVVideoWebViewActionHandler).GetCurrentVideoTime(resultCallback, failCallback);
            }
        }

        public static void GetWebViewVideoDuration(this WebView webView, Action<string> resultCallback, Action failCallback = null)
        {
            // The duration comes back as a string through the callbacks. No handler, or a handler
            // that is not a video handler, calls neither callback.
            var actionHandler = webView.GetActionHandler();

            if (actionHandler == null)
            {
                Debug.LogWarning($"WebViewActionsUtil::GetWebViewVideoDuration nto find fit action handler");
                return;
            }
            if (actionHandler is IVVideoWebViewActionHandler)
            {
                (actionHandler as IVVideoWebViewActionHandler).GetVideoDuration(resultCallback, failCallback);
            }
        }

		public static void GetWebViewCurrentVideoTimeByNativeSite(this WebView webView, Action<string> resultCallback, Action failCallback = null)
        {
            // Follows the same pattern but asks the video handler for the native-site variant of
            // the current time.
            var actionHandler = webView.GetActionHandler();

            if (actionHandler == null)
            {
                Debug.LogWarning($"WebViewActionsUtil::GetWebViewCurrentVideoTimeByNativeSite nto find fit action handler");
                return;
            }
            if (actionHandler is IVVideoWebViewActionHandler)
            {
                (actionHandler as IVVideoWebViewActionHandler).GetCurrentVideoTimeByNativeSite(resultCallback, failCallback);
            }
        }
    }
}
