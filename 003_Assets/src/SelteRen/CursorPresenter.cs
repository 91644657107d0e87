/*
 * Draws the cursor for a web view in two ways: per-hand laser cursors held in the base class's
 * cursorOfHand, and a fake cursor placed on the screen mesh by mapping the web view's UV cursor
 * position to world space through uvWorldHelper. With sync on and a sync id set, a sender whose
 * web view is initialized sends the raw UV position every 0.2 s and each cursor-type change
 * through VRMeetingMultiplayerManager. A receiver listens on EventBus for messages matching its id
 * and moves its own fake cursor. SetSyncId must come before sending, because sends are skipped
 * while the id is empty.
 */
using SelteRen;

using CommonComponent;
using CommonComponent.Events.Multiplayer;
using VRMeeting.Multiplayer;
using VRMeeting.Events.Multiplayer;

using UnityEngine;
using UnityEngine.Events;

using Vuplex.WebView;


namespace SelteRen
{
    public class CursorPresenter : VRButton
    {
        public const float defaultCursorX = 0.15f;
        public const float defaultCursorY = 0.15f;
        /// <summary>
        /// Multiplier on the 0.15 base cursor scale used by UpdateCursorSize.
        /// </summary>
        public float cursorSize = 1f;
        [SerializeField]
        GameObject fakeCursorObj;

        public WebView webView = null;

        bool isCurveScreen = false;
        private Hand nowHand = Hand.RIGHT;

        private bool isNeedSyncCursor = false;
        private string syncCursorId = string.Empty;

        [SerializeField]
        MeshFilter reveivedMeshFilter;

        [SerializeField]
        UVWorldHelper uvWorldHelper;
        /// <summary>
        /// Offset added to UV positions before mapping them to world space; SetCursorByType resets
        /// it to zero for every cursor type.
        /// </summary>
        private Vector2 nowCursorShift = Vector2.zero;

        /// <summary>
        /// Only x and y are filled from oriCursorPos, so z stays 0.
        /// </summary>
        private Vector3 cursorPosForSend = Vector3.zero;
        /// <summary>
        /// Last raw UV position reported by the web view; this is what SendCursorPos transmits,
        /// even while the fake cursor is hidden.
        /// </summary>
        private Vector2 oriCursorPos = Vector2.zero;

        private Vector3 nowPos = Vector3.zero;
        private Vector3 nowNormal = Vector3.zero;
        private Vector2 nowReceiveCursorPos = Vector2.zero;
        private CursorType nowCurType;

        /// <summary>
        /// The listeners are removed only while sync is on, matching the case where SetStartSync
        /// subscribed them.
        /// </summary>
        private void OnDestroy()
        {
            if(isNeedSyncCursor)
            {
                EventBus.StopListeningEvent<MultiplayerObjectLatestTransformEvent>(OnReceiveCursorPos);
                EventBus.StopListeningEvent<VRMeetingMultiplayerWebViewCursorTypeEvent>(OnReceiveCursorType);
            }
        }

        /// <summary>
        /// Only cursor-type and editable handlers are attached here; cursorMoved is hooked up by
        /// SetWebView.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            if(webView == null)
            {
                return;
            }

            webView.initialized += (sender, e) => {
                this.webView.AddCursorChanged(this.OnCursorChagned);
                this.webView.AddEditableChanged(this.OnEditableChagned);
            };
        }

        /// <summary>
        /// Detaches handlers from the previous view so callbacks are not doubled. The argument must
        /// be non-null, because it is dereferenced right away.
        /// </summary>
        public void SetWebView(WebView webView)
        {
            if(this.webView != null)
            {
                this.webView.cursorMoved -= OnCursorMoved;   
                this.webView.RemoveCursorChanged(this.OnCursorChagned);
                this.webView.RemoveEditableChanged(this.OnEditableChagned);
            }
            this.webView = webView;
            webView.cursorMoved += OnCursorMoved;
            
            webView.AddCursorChanged(this.OnCursorChagned);
            webView.AddEditableChanged(this.OnEditableChagned);
        }

        public void SetMesh(Mesh mesh)
        {
            this.uvWorldHelper.SetMesh(mesh);
        }

        void OnCursorMoved(object sender, Vector2 pos)
        {
            oriCursorPos = pos;
            if(fakeCursorObj == null)
            {   
                return;
            }

            // A non-positive coordinate means the cursor is off the page, for example the (-1,-1)
            // sent on hover exit, so the fake cursor is hidden.
            if(pos.x <= 0.0f || pos.y <= 0.0f)
            {
                fakeCursorObj.SetActive(false);
                return;
            }

            // While either hand has a live cursor, the fake cursor is left where it is and not
            // repositioned.
            if ((cursorOfHand.ContainsKey(Hand.RIGHT) && cursorOfHand[Hand.RIGHT] != null) || (cursorOfHand.ContainsKey(Hand.LEFT) && cursorOfHand[Hand.LEFT] != null))
            {
                return;
            }

            fakeCursorObj.SetActive(true);

            pos += this.nowCursorShift;
            // Example: pos (0.5, 0.25) maps to a point on the mesh and its normal, and the cursor
            // is lifted cursorOffset along that normal.
            this.uvWorldHelper.World(pos, out nowPos, out nowNormal);

            fakeCursorObj.transform.position = nowPos + nowNormal * cursorOffset;
            fakeCursorObj.transform.forward = nowNormal;
        }

        /// <summary>
        /// Moves the page cursor to (-1,-1), stops the 0.2 s repeating send, and sends one last
        /// position.
        /// </summary>
        public void OnLastHandHoverExitForFakeCursor(Hand hand, InputInfo info)
        {
            webView.CursorMove(new Vector3(-1.0f, -1.0f));

            CancelInvoke();
            SendCursorPos();
        }

        /// <summary>
        /// Any hand-driven move hides the fake cursor. The hand's cursor is then set on the raycast
        /// hit, pushed out by cursorOffset and turned to face into the surface.
        /// </summary>
        protected override void MoveCursor(Hand hand, InputInfo info)
        {
            if(fakeCursorObj != null)
            {
                fakeCursorObj.SetActive(false);
            }
            base.MoveCursor(hand, info);
            ControllerInfo controller = GetControlOfHand(hand, info);
            if (cursorPrefab && (IsControllerLaserPointerEnabled(controller) || IsHandLaserPointerEnabled(controller)))
            {
                if (controller.raycastHit.HasValue)
                {
                    if(!cursorOfHand.ContainsKey(hand))
                    {
                        return;
                    }
                    if(cursorOfHand[hand] != null)
                    {
                        cursorOfHand[hand].transform.position = controller.raycastHit.Value.point + controller.raycastHit.Value.normal * cursorOffset;
                        cursorOfHand[hand].transform.forward = -controller.raycastHit.Value.normal;

                    }
                }
            }
        }

        /// <summary>
        /// The other hand's cursor is shrunk to zero scale rather than destroyed, so it can
        /// reappear when selected again.
        /// </summary>
        public void SetHand(Hand nowHand) 
        {
            this.nowHand = nowHand;
            Hand noUseHand = GetNoUseHand();
            if(cursorOfHand.ContainsKey(nowHand) && cursorOfHand[nowHand] != null)
            {
                SetCursorImage(CursorType.Pointer);
                UpdateCursorSize();
            }
            LetCursorInvisiableByHand(noUseHand);
        }

        Hand GetNoUseHand() 
        {
            Hand noUserHand = Hand.LEFT;
            if(nowHand == Hand.RIGHT) 
            {
                noUserHand = Hand.LEFT;
            }
            else 
            {
                noUserHand = Hand.RIGHT;
            }

            return noUserHand;
        }
        void LetCursorInvisiableByHand(Hand hand) // remove no use cursor
        {
            if(cursorOfHand.ContainsKey(hand) && cursorOfHand[hand] != null)
            {
                cursorOfHand[hand].transform.localScale = Vector3.zero;
            }
        }

        public void SetisCurveScreen(bool isCurveScreen)
        {
            this.isCurveScreen = isCurveScreen;
        }

        /// <summary>
        /// Hover from the non-active hand only hides that hand's cursor. For the active hand,
        /// CancelInvoke first prevents stacked repeats before sending starts immediately and
        /// repeats every 0.2 s.
        /// </summary>
        public void OnEverySingleHandHoverEnterSpecial(Hand hand, InputInfo info)
        {
            Debug.Log("OnEverySingleHandHoverEnterSpecial:" +hand.ToString());
            if (!webView) 
            {
                return;
            }

            if (!webView.IsShow()) 
            {
                return;
            }


            if(hand != nowHand)
            {
                LetCursorInvisiableByHand(hand);
                return;
            }
            Debug.Log("OnEverySingleHandHoverEnterSpecial:" +hand.ToString() + " , UpdateCursorSize");
            UpdateCursorSize();

            SetCursorImage(CursorType.Pointer);
            CancelInvoke();
            InvokeRepeating("SendCursorPos", 0, 0.2f);
        }

        public void SetCursorSize(float size)
        {
            this.cursorSize = size;
            UpdateCursorSize();
        }

        /// <summary>
        /// Example: cursorSize 2 gives the hand cursor (0.3, 0.3, 1) and the fake cursor (-0.3,
        /// 0.3, -1). Negating x and z equals a 180° turn about local Y, which matches the fake
        /// cursor facing +normal while hand cursors face -normal.
        /// </summary>
        void UpdateCursorSize()
        {
            if(fakeCursorObj != null)
            {
                fakeCursorObj.transform.localScale = new Vector3(-0.15f * cursorSize, 0.15f * cursorSize, -1f);
            }
            
            if(!cursorOfHand.ContainsKey(nowHand))
            {
                return;
            }
            if(cursorOfHand[nowHand] == null)
            {
                return;
            }
            cursorOfHand[nowHand].transform.localScale = new Vector3(0.15f * cursorSize, 0.15f * cursorSize, 1f);

        }

        /// <summary>
        /// The type is sent to peers as an int, which OnReceiveCursorType casts back. The fake
        /// cursor is updated only while it is active in the hierarchy.
        /// </summary>
        void SetCursorImage(CursorType type)
        {
            if(syncCursorId != string.Empty && isNeedSyncCursor)
            {
                VRMeetingMultiplayerManager.instance.SendWebViewCursorTypeMessage(syncCursorId, (int)type);
            }

            if(fakeCursorObj != null && fakeCursorObj.activeInHierarchy)
            {
                SetCursorByType(type, fakeCursorObj);
            }

            if(!cursorOfHand.ContainsKey(nowHand))
            {
                return;
            }
            if(cursorOfHand[nowHand] == null)
            {
                return;
            }
            SetCursorByType(type, cursorOfHand[nowHand]);
        }

        /// <summary>
        /// IBeam maps to Typing, Hand to Point, and every other type to Arrow. cursorObj must carry
        /// a VRCursorWebViewOmni3 component.
        /// </summary>
        private void SetCursorByType(CursorType type, GameObject cursorObj)
        {
            VRCursorWebViewOmni3 cursor = cursorObj.GetComponent<VRCursorWebViewOmni3>();
            this.nowCurType = type;
            if (type == CursorType.IBeam)
            {
                cursor.SetCursorType(CursorWebViewType.Typing);
                nowCursorShift = Vector2.zero;
            }
            else if (type == CursorType.Hand)
            {
                cursor.SetCursorType(CursorWebViewType.Point);
                nowCursorShift = Vector2.zero;

            }
            else
            {
                cursor.SetCursorType(CursorWebViewType.Arrow);
                nowCursorShift = Vector2.zero;
            }
        }

        void OnCursorChagned(CursorType type)
        {
            Debug.Log("CursorPresenter WebView onCursorChagned:" + type);
            SetCursorImage(type);
        }

        void OnEditableChagned(string name, bool editable, bool isPassword)
        {
            Debug.Log("CursorPresenter WebView onEditableChagned:" + name + ", " + editable + ", " + isPassword);
        }

        /// <summary>
        /// An instance with an initialized web view acts as the sender and only starts the
        /// repeating send. Otherwise it becomes a receiver: it maps UVs onto reveivedMeshFilter's
        /// mesh and subscribes to position and type events. Turning sync off hides the fake cursor,
        /// stops sending and unsubscribes.
        /// </summary>
        public void SetStartSync(bool isSync)
        {
            this.isNeedSyncCursor = isSync;
            if(isNeedSyncCursor)
            {
                if(webView != null && webView.IsInitialized())
                {
                    InvokeRepeating("SendCursorPos", 0, 0.2f);
                    return;
                }
                Debug.Log("[CursorPresenter::SetStartSync]");
                this.uvWorldHelper.SetMesh(this.reveivedMeshFilter.mesh);
                EventBus.StartListeningEvent<MultiplayerObjectLatestTransformEvent>(OnReceiveCursorPos);
                EventBus.StartListeningEvent<VRMeetingMultiplayerWebViewCursorTypeEvent>(OnReceiveCursorType);
            }
            else
            {
                fakeCursorObj.SetActive(false);
                CancelInvoke();
                EventBus.StopListeningEvent<MultiplayerObjectLatestTransformEvent>(OnReceiveCursorPos);
                EventBus.StopListeningEvent<VRMeetingMultiplayerWebViewCursorTypeEvent>(OnReceiveCursorType);
            }
        }

        public void SetSyncId(string syncId)
        {
            this.syncCursorId = syncId;
        }

        void SendCursorPos()
        {
            if(syncCursorId != string.Empty && isNeedSyncCursor)
            {
                cursorPosForSend.x = this.oriCursorPos.x;
                cursorPosForSend.y = this.oriCursorPos.y;

                // Identity rotation, zero scale and an empty string accompany the position, so
                // only x and y carry data.
                VRMeetingMultiplayerManager.instance.SendObjectLatestTransform(syncCursorId, cursorPosForSend, Quaternion.identity, Vector3.zero, "");
            }
        }

        /// <summary>
        /// Mirrors OnCursorMoved for a remote sender's position, filtered by objectId, but skips
        /// the hand-cursor check.
        /// </summary>
        void OnReceiveCursorPos(MultiplayerObjectLatestTransformEvent nowEvent)
        {
            if(syncCursorId != nowEvent.objectId)
            {
                return;
            }

            if(fakeCursorObj == null)
            {
                return;
            }

            if(nowEvent.transformData.position.x <= 0.0f || nowEvent.transformData.position.y <= 0.0f)
            {
                fakeCursorObj.SetActive(false);
                return;
            }
            
            fakeCursorObj.SetActive(true);
            
            nowReceiveCursorPos.x = nowEvent.transformData.position.x + this.nowCursorShift.x;
            nowReceiveCursorPos.y = nowEvent.transformData.position.y + this.nowCursorShift.y;
            this.uvWorldHelper.World(nowReceiveCursorPos, out nowPos, out nowNormal);
            fakeCursorObj.transform.position = nowPos + nowNormal * cursorOffset;
            fakeCursorObj.transform.forward = nowNormal;
        }

        void OnReceiveCursorType(VRMeetingMultiplayerWebViewCursorTypeEvent nowEvent)
        {
            if(syncCursorId != nowEvent.syncId)
            {
                return;
            }

            if(fakeCursorObj == null)
            {
                return;
            }

            // Applied directly to the fake cursor, even if it is inactive, and without
            // re-broadcasting.
            SetCursorByType((CursorType)nowEvent.type, fakeCursorObj);
        }
    }
}
