using CommonComponent;
using UnityEngine;
using VRMeeting.AR.ScenePerception;
using VRMeeting.Events.AR;

namespace VRMeeting.AR
{
    /// <summary>
    /// Entry to the AR functions of the headset (pass through, planes of the real room and the objects made for them);
    /// the work is done by the headset's BaseARHandler.
    /// </summary>
    public class VRMeetingARManager : MonoBehaviour
    {
        /// <summary>
        /// The last Awake wins. It is cleared on destroy only while it still points here, so a
        /// newer instance stays registered.
        /// </summary>
        public static VRMeetingARManager instance;

        [SerializeField]
        private BaseARHandler arHandler;
        [SerializeField]
        private Material wallMat;
        [SerializeField]
        private Material windowMat;
        [SerializeField]
        private Material doorMat;
        [SerializeField]
        private Material tableMat;
        [SerializeField]
        private Material chairMat;
        [SerializeField]
        private Material ceilingMat;
        [SerializeField]
        private Material floorMat;
        [SerializeField]
        private Material unknownMat;

        private GameObject arRoomRootObj;

        private void Awake()
        {
            instance = this;
            if (arHandler == null)
            {
                // Falls back to the first active handler on this object or its children. If there
                // is none, every call below logs an error and returns Fail.
                arHandler = GetComponentInChildren<BaseARHandler>();
            }
        }

        private void OnDestroy()
        {
            // The room root is created at scene level, not under this object, so it has to be
            // destroyed here.
            DestroyRoomRoot();
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Starts again from nothing: the room objects made before are removed and the handler forgets its state.
        /// </summary>
        public void ResetARHandler()
        {
            Debug.Log("[VRMeetingARManager::ResetARHandler]");
            DestroyRoomRoot();
            if (arHandler != null)
            {
                arHandler.ResetHandler();
            }
        }

        public ARResult EnablePassThrough()
        {
            if (arHandler == null)
            {
                Debug.LogError("[VRMeetingARManager::EnablePassThrough] No AR handler.");
                return ARResult.Fail;
            }
            ARResult result = arHandler.EnablePassThrough();
            // The event is raised only on Succeed, so listeners never hear of a failed switch.
            if (result == ARResult.Succeed)
            {
                EventBus.TriggerEvent(new EnablePassThroughEvent());
            }
            return result;
        }

        public ARResult DisablePassThrough()
        {
            if (arHandler == null)
            {
                Debug.LogError("[VRMeetingARManager::DisablePassThrough] No AR handler.");
                return ARResult.Fail;
            }
            ARResult result = arHandler.DisablePassThrough();
            if (result == ARResult.Succeed)
            {
                EventBus.TriggerEvent(new DisablePassThroughEvent());
            }
            return result;
        }

        /// <summary>
        /// Makes the objects of the room's planes under a new room root.
        /// </summary>
        public ARResult Generate3DObjects()
        {
            if (arHandler == null)
            {
                Debug.LogError("[VRMeetingARManager::Generate3DObjects] No AR handler.");
                return ARResult.Fail;
            }

            // Each call replaces the earlier room objects instead of adding to them. Destroy is
            // deferred, so the old root remains until the end of the frame.
            DestroyRoomRoot();
            arRoomRootObj = new GameObject("ARRoomRoot");
            return arHandler.Generate3DObject(arRoomRootObj.transform, wallMat, windowMat, doorMat, tableMat, chairMat, ceilingMat, floorMat, unknownMat);
        }

        public ScenePlane[] GetRoomObjects()
        {
            // Null when there is no handler, the same as when the handler has found no planes yet.
            return arHandler != null ? arHandler.GetRoomObjects() : null;
        }

        public Transform GetRoomRootTransform()
        {
            // Null before the first Generate3DObjects and right after a reset or destroy.
            return arRoomRootObj != null ? arRoomRootObj.transform : null;
        }

        private void DestroyRoomRoot()
        {
            if (arRoomRootObj != null)
            {
                Destroy(arRoomRootObj);
                arRoomRootObj = null;
            }
        }
    }
}
