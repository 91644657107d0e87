/*
 * Arranges floating panels (PDSUiStackObj) into stacks: one default stack anchored to the sync
 * menu, plus any number of dynamic stacks made where a dragged panel is dropped. A stack keeps a
 * world position, a rotation and an ordered list of panels. PositionStack lays that list out so
 * the last panel sits at the origin and earlier ones step outward by a fixed gap. Starting a drag
 * pulls the panel out of its stack and drops any dynamic stack that empties; ending the drag makes
 * a new dynamic stack at the drop pose. SetSyncMenuRef gives the default stack its origin, and
 * each teleport recomputes that origin twenty frames later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.SyncMenu;
using CommonComponent;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Users;

namespace VRMeeting.PDS.UI.Panel
{
    /**
     * 處理 UI 物件的堆疊邏輯
     * UI 物件須為 PDSUiStackObj.cs 的子類別
     */
    public class PDSUiObjStackHandler : MonoBehaviour
    {
        // 同步面板 的物件資料
        private GameObject syncMenuGo;
        /// <summary>
        /// Looked up from syncMenuGo only while still null, so a later SetSyncMenuRef with a
        /// different object keeps the first view found.
        /// </summary>
        private PDSSyncMenuView syncMenuView;
        // 同步面板預設的物件堆疊資料 (生成時會設定 yaw pitch roll 的資料)
        private PDSUiObjStackData syncMenuDefaultStack = new PDSUiObjStackData();
        /**
         * 除了同步面板預設堆疊外的其他動態堆疊 (在此組件的 OnPDSStopDraggingStackUiEvent 時新增堆疊)
         * 呼叫 PDSUiObjStackHandler.CreateNewStack 以新增堆疊
         * 呼叫 PDSUiObjStackHandler.RemoveStack 移除堆疊
         */
        private List<PDSUiObjStackData> syncMenuDynamicStacks = new List<PDSUiObjStackData>();
        // 堆疊間預設偏移值
        private readonly Vector3 positionGap = new Vector3(0f, 0.06f, 0.1f);
        // 拖曳單一 UI 時, 此 UI 要與面板保持的初始偏移值
        private readonly Vector3 initOffsetWithSyncMenu = new Vector3(0f, 0.47f, 0.0f);
        /// <summary>
        /// Drag and teleport events are handled only while this component is enabled.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSStartDraggingStackUiEvent>(OnPDSStartDraggingStackUiEvent);            
            EventBus.StartListeningEvent<PDSStopDraggingStackUiEvent>(OnPDSStopDraggingStackUiEvent);
            // 監聽瞬移開始的 Event 
            EventBus.StartListeningEvent<StartTeleportingEvent>(this.OnStartTeleport);
        }
        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSStartDraggingStackUiEvent>(OnPDSStartDraggingStackUiEvent);
            EventBus.StopListeningEvent<PDSStopDraggingStackUiEvent>(OnPDSStopDraggingStackUiEvent);
            // 停止監聽瞬移開始的 Event
            EventBus.StopListeningEvent<StartTeleportingEvent>(this.OnStartTeleport);
        }
        /// <summary>
        /// A dragged panel is taken out of its stack at once, so the panels left behind close the
        /// gap while it moves.
        /// </summary>
        private void OnPDSStartDraggingStackUiEvent(PDSStartDraggingStackUiEvent inEvent)
        {   
            Debug.Log("[PDSUiObjStackHandler][OnPDSStartDragginStackUiEvent]");

            if (inEvent == null) {
                Debug.LogError("[PDSUiObjStackHandler][OnPDSStartDragginStackUiEvent] inEvent is null");
                return;
            }

            if (inEvent != null && inEvent.parentUiObj != null) {
                Debug.Log("[PDSUiObjStackHandler][OnPDSStartDragginStackUiEvent] UI obj name : " + inEvent.parentUiObj.gameObject.name);
            }

            RemoveUiObjFromStack(inEvent.parentUiObj);
        }
        private void OnPDSStopDraggingStackUiEvent(PDSStopDraggingStackUiEvent inEvent)
        {
            // A drop with no event or no panel is logged and ignored, so no stack is made.
            if (inEvent == null || inEvent.uiObj == null) {
                Debug.LogError("[PDSUiObjStackHandler][OnPDSStopDraggingStackUiEvent] Input event is null or the UI is null");
                return;
            }

            // A drop always makes a new dynamic stack at the panel's current position and
            // rotation, even near an existing stack; CreateNewStack registers it first, so
            // AddUiToStack accepts it.
            Debug.Log("[PDSUiObjStackHandler][OnPDSStopDraggingStackUiEvent] Stop dragging, obj : " + inEvent.uiObj.gameObject.name);
            
            // 取得要放的 UI 物件
            PDSUiStackObj uiObjNeededToPutNewStack = inEvent.uiObj;
            // 建立新堆疊並加到堆疊的集合中
            PDSUiObjStackData createdNewStackData = CreateNewStack(inEvent.uiObj.transform.position, inEvent.uiObj.transform.rotation.eulerAngles);
            // 把 UI 加到新堆疊中
            AddUiToStack(createdNewStackData, uiObjNeededToPutNewStack);
        }
        // 設置同步面板物件的參考 (因為物件間會繼承 PDSUiStackObj.cs 而且此物件又要設置到該父類別的欄位內 所以就透過方法來設置這個值)
        public void SetSyncMenuRef(GameObject inSyncMenuGo)
        {
            Debug.Log("[PDSUiObjStackHandler][SetSyncMenuRef][Enter]");

            this.syncMenuGo = inSyncMenuGo;
            // A null menu leaves the default stack's previous origin in place.
            if (null != this.syncMenuGo)
            {
                if (null == this.syncMenuView)
                {
                    this.syncMenuView = syncMenuGo.GetComponent<PDSSyncMenuView>();
                }

                // Without a PDSSyncMenuView on the object, the origin is also left unchanged.
                if (null != this.syncMenuView)
                {
                    // 計算同步面板預設 stack 的初始點
                    Vector3 syncMenuInitLocalPosition = syncMenuView.GetDefaultPanelInitPivot().localPosition;
                    // 轉換相對於同步面板本地空間的座標到世界空間
                    // scale 不能為 0 不然會除 0
                    if (this.syncMenuView.transform.localScale.x != 0 && this.syncMenuView.transform.localScale.y != 0 && this.syncMenuView.transform.localScale.z != 0)
                    {
                        // Each axis of the pivot's localPosition is divided by the menu's
                        // localScale before TransformPoint applies the menu transform's scale
                        // again. For example, local y 0.5 at scale 2 becomes 0.25, which lands 0.5
                        // world units above the menu when it has no rotation and no scaled parent.
                        // The division is skipped if any scale axis is zero.
                        syncMenuInitLocalPosition = new Vector3(
                            syncMenuInitLocalPosition.x / this.syncMenuView.transform.localScale.x,
                            syncMenuInitLocalPosition.y / this.syncMenuView.transform.localScale.y,
                            syncMenuInitLocalPosition.z / this.syncMenuView.transform.localScale.z
                        );
                    }
                    syncMenuInitLocalPosition = this.syncMenuView.transform.TransformPoint(syncMenuInitLocalPosition);
                
                    // X is set to 0; only the pivot's world Y and Z Euler angles are kept.
                    this.syncMenuDefaultStack.InitWorldRot = new Vector3(
                         0,
                        syncMenuView.GetDefaultPanelInitPivot().rotation.eulerAngles.y,
                        syncMenuView.GetDefaultPanelInitPivot().rotation.eulerAngles.z
                    );
                    // Only the origin is stored; panels already in the default stack move only on
                    // the next PositionStack call for that stack.
                    this.syncMenuDefaultStack.InitWorldPos = syncMenuInitLocalPosition;

                    Debug.Log("[PDSUiObjStackHandler][SetSyncMenuRef] Set the default stack of sync menu init position : " + this.syncMenuDefaultStack.InitWorldPos.ToString() + ", rot : " + this.syncMenuDefaultStack.InitWorldRot.ToString());
                }
                else
                {
                    Debug.LogError("[PDSUiObjStackHandler][SetSyncMenuRef] Unable to get syncMenuView");
                }
            }
            else
            {
                Debug.Log("[PDSUiObjStackHandler][SetSyncMenuRef] Sync Menu Go is null");
            }
            
            Debug.Log("[PDSUiObjStackHandler][SetSyncMenuRef] Set the default stack of sync menu init position : " + this.syncMenuDefaultStack.InitWorldPos.ToString() + ", rot : " + this.syncMenuDefaultStack.InitWorldRot.ToString());
            Debug.Log("[PDSUiObjStackHandler][SetSyncMenuRef][Leave]");
        }
        
        private void OnStartTeleport(StartTeleportingEvent inEvent)
        {
            // Each teleport starts its own coroutine, so overlapping teleports each recompute the
            // origin.
            StartCoroutine(DelayUpdateSyncMenuDefaultStackInitPos());
        }
        IEnumerator DelayUpdateSyncMenuDefaultStackInitPos()
        {
            // Waits 20 frames after the teleport starts before reading the pivot, so the origin
            // comes from where the menu is then rather than where it was.
            for (int i = 0; i < 20; ++i)
            {
                yield return null;
            }
                        
            // Repeats the computation in SetSyncMenuRef, so a change to one must be made in the
            // other too; panels already stacked are not repositioned here.
            if (null != this.syncMenuGo)
            {
                if (null == this.syncMenuView)
                {
                    this.syncMenuView = syncMenuGo.GetComponent<PDSSyncMenuView>();
                }

                if (null != this.syncMenuView)
                {
                    // 計算同步面板預設 stack 的初始點
                    Vector3 syncMenuInitLocalPosition = syncMenuView.GetDefaultPanelInitPivot().localPosition;
                    // 轉換相對於同步面板本地空間的座標到世界空間
                    // scale 不能為 0 不然會除 0
                    if (this.syncMenuView.transform.localScale.x != 0 && this.syncMenuView.transform.localScale.y != 0 && this.syncMenuView.transform.localScale.z != 0)
                    {
                        syncMenuInitLocalPosition = new Vector3(
                            syncMenuInitLocalPosition.x / this.syncMenuView.transform.localScale.x,
                            syncMenuInitLocalPosition.y / this.syncMenuView.transform.localScale.y,
                            syncMenuInitLocalPosition.z / this.syncMenuView.transform.localScale.z
                        );
                    }
                    syncMenuInitLocalPosition = this.syncMenuView.transform.TransformPoint(syncMenuInitLocalPosition);
                
                    this.syncMenuDefaultStack.InitWorldRot = new Vector3(
                        0,
                        syncMenuView.GetDefaultPanelInitPivot().rotation.eulerAngles.y,
                        syncMenuView.GetDefaultPanelInitPivot().rotation.eulerAngles.z
                    );
                    this.syncMenuDefaultStack.InitWorldPos = syncMenuInitLocalPosition;

                    Debug.Log("[PDSUiObjStackHandler][DelayUpdateSyncMenuDefaultStackInitPos] Set the default stack of sync menu init position : " + this.syncMenuDefaultStack.InitWorldPos.ToString() + ", rot : " + this.syncMenuDefaultStack.InitWorldRot.ToString());
                }
                else
                {
                    Debug.LogError("[PDSUiObjStackHandler][DelayUpdateSyncMenuDefaultStackInitPos] Unable to get syncMenuView");
                }
            }        
        }
        /// <summary>
        /// Returns whatever SetSyncMenuRef last received, null included.
        /// </summary>
        public GameObject GetSyncMenuRef()
        {
            return this.syncMenuGo;
        }
        
        
        /**
         * 把第二個 UI 放到第一個物件所在的堆疊上
         * @parm inFromUiObj : 是要打開新面板的來源 ex: 面板 A 設定按鈕 -> 開啟面板 B -> 開啟面板 B 時透過來源就能知道要打開那個面板
         * @parm inTargetUiObj : 要放入第一個參數堆疊的物件
         */
        public void AddUiToOtherStackOfUi(PDSUiStackObj inFromUiObj, PDSUiStackObj inTargetUiObj)
        {
            Debug.Log("[PDSUiObjStackHandler][AddUiToOtherStackOfUi][Enter]");

            // A null target is rejected before any stack is touched.
            if (inTargetUiObj == null)
            {
                Debug.LogError("[PDSUiObjStackHandler][AddUiToOtherStackOfUi] No inTargetUiObj");
                return;
            }

            // With no source panel, the target joins the default stack.
            if (inFromUiObj == null)
            {
                Debug.Log("[PDSUiObjStackHandler][AddUiToOtherStackOfUi] No OpenFromUiObj, so put the UI to default stack, UI : " + inTargetUiObj.gameObject.GetInstanceID());
                syncMenuDefaultStack.UiStack.Add(inTargetUiObj);
                PositionStack(syncMenuDefaultStack);
            }
            else
            {
                Debug.Log("[PDSUiObjStackHandler][AddUiToOtherStackOfUi] Try to find the stack of OpenFromUiObj");
                PDSUiObjStackData stackOfOpenedFromUi = SearchUiInWhichStack(inFromUiObj);
                // If the source is in no stack, the target is not added anywhere and keeps its
                // current pose.
                if (stackOfOpenedFromUi == null)
                {
                    Debug.LogError("[PDSUiObjStackHandler][AddUiToOtherStackOfUi] Unable to find the stack of UI : " + inFromUiObj.gameObject.name);
                }
                else
                {
                    // Appended at the end, so the new panel takes the stack origin and each panel
                    // before it steps one gap further out.
                    stackOfOpenedFromUi.UiStack.Add(inTargetUiObj);
                    PositionStack(stackOfOpenedFromUi);
                }
            }
            
            Debug.Log("[PDSUiObjStackHandler][AddUiToOtherStackOfUi][Leave]");
        }
        // 把 UI 放到指定堆疊
        public void AddUiToStack(PDSUiObjStackData inStack, PDSUiStackObj inUi)
        {
            bool isExist = true;
            // Accepts only the default stack or a registered dynamic stack; a dynamic stack that
            // was already removed is rejected.
            if (!syncMenuDynamicStacks.Contains(inStack) && inStack != syncMenuDefaultStack)
            {
                isExist = false;
            }

            if (!isExist)
            {
                Debug.LogError("[PDSUiObjStackHandler][AddUiToStack] The input stack does not existed");
                return;
            }

            // The panel is appended without being taken out of any other stack.
            inStack.UiStack.Add(inUi);
            PositionStack(inStack);
        }
        // 把指定的 UI 在堆疊中移除並重排
        public void RemoveUiObjFromStack(PDSUiStackObj inTargetUiObj)
        {
            if (inTargetUiObj == null)
            {
                Debug.LogError("[PDSUiObjStackHandler][RemoveUiObjFromStack] inTargetUiObj is null");
                return;
            }

            Debug.Log("[PDSUiObjStackHandler][RemoveUiObjFromStack][Enter] inTargetUiObj : " + inTargetUiObj.gameObject.GetInstanceID());

            // SearchUiInWhichStack logs an error and returns null when the panel is in no stack,
            // and this call then does nothing.
            PDSUiObjStackData theTargetStack = SearchUiInWhichStack(inTargetUiObj);
            if (theTargetStack != null)
            {
                Debug.Log("[PDSUiObjStackHandler][RemoveUiObjFromStack] Found the stack, try to remove UI from stack");
                theTargetStack.UiStack.Remove(inTargetUiObj);
                PositionStack(theTargetStack);

                // 判斷堆疊是否有 UI 了 沒有的話就移除堆疊
                if (theTargetStack != this.syncMenuDefaultStack && theTargetStack.UiStack.Count <= 0)
                {
                    Debug.Log("[PDSUiObjStackHandler][RemoveUiObjFromStack] The stack is not the default stack and it's empty, remove it");
                    // Only an emptied dynamic stack reaches here; the default stack stays even
                    // when empty.
                    RemoveStack(theTargetStack);
                }
            }
            
            Debug.Log("[PDSUiObjStackHandler][RemoveUiObjFromStack][Leave]");
        }
        // 移除堆疊
        private void RemoveStack(PDSUiObjStackData inTargetStack)
        {
            Debug.Log("[PDSUiObjStackHandler][RemoveStack][Enter]");

            // Only dynamic stacks are removed; passing the default stack changes nothing.
            if (this.syncMenuDynamicStacks.Contains(inTargetStack))
            {
                this.syncMenuDynamicStacks.Remove(inTargetStack);
            }
            
            Debug.Log("[PDSUiObjStackHandler][RemoveStack][Leave]");
        }
        // 創建新堆疊
        private PDSUiObjStackData CreateNewStack(Vector3 inInitPos, Vector3 inInitRot)
        {
            Debug.Log("[PDSUiObjStackHandler][CreateNewStack][Enter]");

            PDSUiObjStackData andReturnObj = new PDSUiObjStackData();
            andReturnObj.InitWorldPos = inInitPos;
            andReturnObj.InitWorldRot = inInitRot;

            // Registered at once, so AddUiToStack accepts the new stack.
            syncMenuDynamicStacks.Add(andReturnObj);

            Debug.Log("[PDSUiObjStackHandler][CreateNewStack][Leave]");

            return andReturnObj;
        }
        /**
         * 把預設堆疊複製成新的動態堆疊後清空預設堆疊
         *   新增堆疊到 this.syncMenuDynamicStacks 並沿用預設堆疊的初始座標與角度 -> 把 this.syncMenuDefaultStack.UiStack 中的 UI 移到新堆疊 -> 清空預設堆疊
         */
        public void DuplicateSyncMenuDefaultStackAndClear()
        {
            Debug.Log("[PDSUiObjStackHandler][DuplicateSyncMenuDefaultStackAndClear][Enter]");

            // The new stack inherits the default origin, but PositionStack is not called, so the
            // moved panels keep their current poses. The next panel opened with no source then
            // starts the emptied default stack afresh.
            PDSUiObjStackData oldStackCloned = CreateNewStack(this.syncMenuDefaultStack.InitWorldPos, this.syncMenuDefaultStack.InitWorldRot); // 把 this.syncMenuDefaultStack.UiStack 複製到這個堆疊後清空
            // The list is copied before Clear, since the loop below would otherwise read an
            // emptied list.
            List<PDSUiStackObj> theUiList = new List<PDSUiStackObj>(this.syncMenuDefaultStack.UiStack);
            this.syncMenuDefaultStack.UiStack.Clear();
    
            Debug.Log("[PDSUiObjStackHandler][DuplicateSyncMenuDefaultStackAndClear] Count of UI in default stack : " + theUiList.Count.ToString());

            for (int i = 0; i < theUiList.Count; i++)
            {
                oldStackCloned.UiStack.Add(theUiList[i]);
            }

            Debug.Log("[PDSUiObjStackHandler][DuplicateSyncMenuDefaultStackAndClear][Leave]");
        }
        // 尋找某個 UI 物件存在那個堆疊中並返回這個堆疊 (傳入 null 時返回 null)
        public PDSUiObjStackData SearchUiInWhichStack(PDSUiStackObj inUi)
        {
            // Null input returns null without logging the not-found error.
            if (inUi == null)
            {
                return null;
            }

            Debug.Log("[PDSUiObjStackHandler][SearchUiInWhichStack] Try to find the UI in which stack, UI : " + inUi.gameObject.name);

            // 透過 stack 
            for (int i = 0; i < syncMenuDynamicStacks.Count; i++)
            {
                for (int j = 0; j < syncMenuDynamicStacks[i].UiStack.Count; j++)
                {
                    // Matches by GameObject instance id and checks dynamic stacks in creation
                    // order before the default stack, so a panel held by several stacks resolves
                    // to the first dynamic one.
                    if (syncMenuDynamicStacks[i].UiStack[j] != null && syncMenuDynamicStacks[i].UiStack[j].gameObject.GetInstanceID() == inUi.gameObject.GetInstanceID())
                    {
                        return syncMenuDynamicStacks[i];
                    }
                }
            }
            
            // 透過 deafult stack
            if (this.syncMenuDefaultStack != null && this.syncMenuDefaultStack.UiStack != null)
            {
                for (int i = 0; i < this.syncMenuDefaultStack.UiStack.Count; i++)
                {
                    if (this.syncMenuDefaultStack.UiStack[i] != null && this.syncMenuDefaultStack.UiStack[i].gameObject.GetInstanceID() == inUi.gameObject.GetInstanceID())
                    {
                        return this.syncMenuDefaultStack;
                    }
                }
            }

            Debug.LogError("[PDSUiObjStackHandler][SearchUiInWhichStack] Not found the UI in any stack");

            return null;
        }
        // 把指定堆疊上的 UI 根據堆疊初始座標位置排列 只要新增或排除堆疊的UI 就需要把 UI 重新排列
        private void PositionStack(PDSUiObjStackData inTargetStack)
        {
            Debug.Log("[PDSUiObjStackHandler][PositionStack][Enter]");

            if (inTargetStack == null)
            {
                return;
            }

            // Example with 3 panels: index 2 gets no offset, index 1 gets one positionGap (0,
            // 0.06, 0.1) and index 0 gets two gaps (0, 0.12, 0.2), along the stack rotation's
            // local axes because Translate uses Space.Self.
            for (int i = inTargetStack.UiStack.Count - 1; i >= 0; i--)
            {
                // Null entries are skipped but still count in the offsets, leaving an empty slot
                // in the layout.
                if (inTargetStack.UiStack[i] != null)
                {
                    // 設定基礎位置 : 堆疊初始座標
                    inTargetStack.UiStack[i].transform.position = inTargetStack.InitWorldPos;
                    // 設定角度 : 堆疊初始角度
                    inTargetStack.UiStack[i].transform.rotation= Quaternion.Euler(inTargetStack.InitWorldRot);
                    // 多個UI相對本地位置的平移 : 最後一個 UI 不移動 越前面的 UI 累加越多個 positionGap
                    inTargetStack.UiStack[i].transform.Translate(this.positionGap * (inTargetStack.UiStack.Count - 1 - i), Space.Self);
                }
            }
            
            Debug.Log("[PDSUiObjStackHandler][PositionStack][Leave]");
        }
    }
}
