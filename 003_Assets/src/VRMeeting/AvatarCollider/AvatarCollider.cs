/*
 * Abstract base for the avatar collider types, holding the owner's user id, the locality flag, the
 * collider type and a transform to follow. A caller first gets a component from CreateColliderObj,
 * then calls InitialCollider. InitialCollider stores those values and runs the subclass hooks
 * CreateCollider and then InitCollider. It keeps the returned collider for SetColliderEnable. The
 * listener, GUI and collider hooks are empty here and do something only where a subclass overrides
 * them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.AvatarCollider
{
    public abstract class AvatarCollider : MonoBehaviour
    {
        /// <summary>
        /// Its arguments are this collider's type, the other user's id, the other collider's type
        /// and the touch state.
        /// </summary>
        public class OnTouchOthersEvent : UnityEvent<AvatarColliderType, string, AvatarColliderType, TouchState> { }
        public OnTouchOthersEvent onTouchOthersEvent = new OnTouchOthersEvent();

        protected string userId;
        protected bool isLocal;
        protected AvatarColliderType colliderType;
        protected Transform traceTargetTrans;

        protected Collider _collider;

        /// <summary>
        /// Creates a new GameObject on the given layer and parents it with zero local position and
        /// identity rotation, so it starts at the parent's origin. It then adds T, and the caller
        /// must still call InitialCollider.
        /// </summary>
        public static T CreateColliderObj<T>(string name, Transform parentTransform, int layer) where T : AvatarCollider
        {
            GameObject colliderObj = new GameObject(name)
            {
                layer = layer
            };
            Transform trans = colliderObj.transform;
            trans.SetParent(parentTransform);
            trans.localPosition = Vector3.zero;
            trans.localRotation = Quaternion.identity;

            return colliderObj.AddComponent<T>();
        }

        public string UserId
        {
            get { return userId; }
        }

        public AvatarColliderType ColliderType
        {
            get { return colliderType; }
        }

        public void InitialCollider(string userId,bool isLocal, AvatarColliderType colliderType, Hashtable dataTable)
        {
            this.userId = userId;
            this.isLocal = isLocal;
            this.colliderType = colliderType;
            // CreateCollider must run before InitCollider because InitCollider receives the
            // collider it returns.
            this._collider = CreateCollider(dataTable);
            InitCollider(isLocal, this._collider);
        }


        public void SetColliderEnable(bool enable)
        {
            _collider.enabled = enable;
        }

        public void SetTraceTransform(Transform trans)
        {
            traceTargetTrans = trans;
        }

        public virtual void AddEventListener(UnityAction<AvatarColliderType, string, AvatarColliderType, TouchState> eventAction)
        {
            
        }

        public virtual void RemoveEventListener(UnityAction<AvatarColliderType, string, AvatarColliderType, TouchState> eventAction)
        {
            
        }

        public virtual void UpdateGUIMenu()
        {
            
        }



        protected virtual Collider CreateCollider(Hashtable dataTable)
        {
            return null;

        }

        protected virtual void InitCollider(bool isLocal,Collider collider)
        {
            
        }
    }
}
