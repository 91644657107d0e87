/*
 * Manages one avatar's chair. The constructor creates a "ChairSlot" object, and the chair prefab
 * and its appear and disappear effect prefabs are cloned under it. Any VRAvatarChairController on
 * those clones is then set up with the slot, the pose modifier and a height. CreateChair copies
 * the avatar controller's chair index. An index that is negative or past the end of
 * VRAvatarManager's ChairPrefabSettings falls back to the manager's default prefabs. UpdateChair
 * rebuilds the chair when that index changes, SetForcedHidden removes or restores it, and
 * Deinitialize destroys both the chair and the slot.
 */
using UnityEngine;

namespace VRAvatar
{
    public class VRAvatarChairContainer
    {
        // Dependent Components
        private VRAvatarController avatarController;
        private VRAvatarPoseModifier poseModifier;

        // Data
        private GameObject chairObj;
        /// <summary>
        /// Parent of every chair and effect clone; it is created unparented in the constructor and
        /// destroyed only by Deinitialize.
        /// </summary>
        private Transform chairSlot;
        private VRAvatarChairController chairController;
        private float chairHeight;
        /// <summary>
        /// Index taken at the last CreateChair; UpdateChair compares it with the controller's
        /// current index to detect a change.
        /// </summary>
        private int curChairIndex;

        #region Properties
        public GameObject ChairObj { get { return chairObj; } }
        public Transform ChairSlot { get { return chairSlot; } }
        /// <summary>
        /// Resolved on every read, so it follows curChairIndex; for example, index 2 with a
        /// settings array of length 2 counts as default and returns the manager's ChairPrefab.
        /// </summary>
        private GameObject ChairPrefab{
            get{
                if(IsUseDefaultChair())
                    return VRAvatarManager.instance.ChairPrefab;
                else
                    return VRAvatarManager.instance.ChairPrefabSettings[curChairIndex].chairPrefab;
            }
        }
        private GameObject ChairAppearVFXPrefab{
            get{
                if(IsUseDefaultChair())
                    return VRAvatarManager.instance.ChairAppearVFXPrefab;
                else
                    return VRAvatarManager.instance.ChairPrefabSettings[curChairIndex].chairAppearVFXPrefab;
            }
        }
        private GameObject ChairDisappearVFXPrefab{
            get{
                if(IsUseDefaultChair())
                    return VRAvatarManager.instance.ChairDisappearVFXPrefab;
                else
                    return VRAvatarManager.instance.ChairPrefabSettings[curChairIndex].chairDisappearVFXPrefab;            
            }
        }
        #endregion
        #region Constructors

        #endregion
        #region Public Methods
        public VRAvatarChairContainer(VRAvatarController avatarController, VRAvatarPoseModifier poseModifier){
            this.avatarController = avatarController;
            this.poseModifier = poseModifier;
            GameObject ChairSlotObj = new GameObject("ChairSlot");
            chairSlot = ChairSlotObj.transform;
        }

        public void Deinitialize(){
            if(chairObj != null)
                UnityEngine.GameObject.Destroy(chairObj);

            if(chairSlot != null)
                UnityEngine.GameObject.Destroy(chairSlot.gameObject);
        }

        public void CreateChair(){
            // The index is recorded before the hidden check, so it is updated even when no chair
            // is spawned.
            curChairIndex = avatarController.ChairIndex;
            if (avatarController.IsChairForcedHidden)
                return;

            SpawnChair();
            SpawnChairAppearVFX();
        }

        public void UpdateChair(){
            // Only an existing chair that is not forced hidden is rebuilt; with no chairObj, an
            // index change is picked up at the next CreateChair.
            if(chairObj != null && !avatarController.IsChairForcedHidden && curChairIndex != avatarController.ChairIndex){
                DestroyChair();
                CreateChair();
            }
        }

        public void DestroyChair(){
            Debug.Log("[VRAvatarChairContainer::DestroyChair] " + (avatarController.IsLocal?"Self":"Remote") + ", avatar instance id: " + avatarController.gameObject.GetInstanceID());

            // No disappear effect is spawned while the pose modifier is being destroyed or while
            // the controller reports the chair as forced hidden.
            if(!poseModifier.IsOnDestroy && !avatarController.IsChairForcedHidden){
                SpawnChairDisappearVFX();
            }
            GameObject.Destroy(chairObj);
            // Clearing the field lets the null checks in UpdateChair and SetForcedHidden see that
            // no chair is present.
            chairObj = null;
        }
        #endregion
        #region Privatte Methods

        private void SpawnChair(){
            Debug.Log("[VRAvatarChairContainer::SpawnChair] " + (avatarController.IsLocal?"Self":"Remote") + ", avatar instance id: " + avatarController.gameObject.GetInstanceID());
            
            // chairObj is assigned only when a prefab resolves; otherwise it keeps its prior
            // value.
            if(ChairPrefab != null){
                chairObj = SpawnObjectIntoChairSlot(ChairPrefab);
                chairController  = chairObj.GetComponent<VRAvatarChairController>(); 
                if(chairController != null)
                    InitializeChair(chairController);
            }
        }

        /// <summary>
        /// The effect clone is parented to the slot but not stored in any field of this container.
        /// </summary>
        private void SpawnChairAppearVFX(){
            if(ChairAppearVFXPrefab != null){
                GameObject appearVFXObj = SpawnObjectIntoChairSlot(ChairAppearVFXPrefab);
                
                VRAvatarChairController appearController  = appearVFXObj.GetComponent<VRAvatarChairController>(); 
                if(appearController != null)
                    InitializeChair(appearController);
            }
        }

        private void SpawnChairDisappearVFX(){
            if(ChairDisappearVFXPrefab != null){
                GameObject clone = SpawnObjectIntoChairSlot(ChairDisappearVFXPrefab);
                
                VRAvatarChairController appearController  = clone.GetComponent<VRAvatarChairController>(); 
                if(appearController != null)
                    InitializeChair(appearController);
            }
        }

        /// <summary>
        /// A zero local position and identity local rotation place the clone exactly on the slot,
        /// so it follows the slot's transform.
        /// </summary>
        private GameObject SpawnObjectIntoChairSlot(GameObject prefab){
            GameObject objClone = GameObject.Instantiate(prefab);
            objClone.transform.parent = ChairSlot;
            objClone.transform.localPosition = Vector3.zero;
            objClone.transform.localRotation = Quaternion.identity;
        
            return objClone;
        }

        /// <summary>
        /// Slot and pose modifier are assigned before SetHeight and Initialize run on the
        /// controller.
        /// </summary>
        private void InitializeChair(VRAvatarChairController chairController){
            chairController.ChairSlot = ChairSlot;
            chairController.PoseModifier = poseModifier;
            chairController.SetHeight(chairHeight);
            chairController.Initialize();
        }

        /// <summary>
        /// Example: index -1, a null settings array, or index 3 with 3 entries all give true; index
        /// 0 with 1 entry gives false.
        /// </summary>
        private bool IsUseDefaultChair(){
            return curChairIndex < 0 || VRAvatarManager.instance.ChairPrefabSettings == null || VRAvatarManager.instance.ChairPrefabSettings.Length <= curChairIndex;
        }

        /// <summary>
        /// Hiding destroys a present chair; unhiding recreates one only if none exists and the pose
        /// state is SitIdleState or SitState.
        /// </summary>
        public void SetForcedHidden(bool isForceHidden){
            Debug.Log("SetForcedHidden: " + isForceHidden);
            if(isForceHidden){
                if(chairObj != null){
                    DestroyChair();
                }
            }
            else{
                if(chairObj == null){
                    // 앉아 있는 상태인 경우에 대해서만 의자 복구
                    AvatarPoseState curState = (AvatarPoseState)poseModifier.GetCurStateId();
                    if(curState == AvatarPoseState.SitIdleState || curState == AvatarPoseState.SitState){
                        CreateChair();
                    }                    
                }
            }
        }
        #endregion
    }
}
