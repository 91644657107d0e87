/*
 * Creates, tracks and destroys the colliders of one avatar, and routes touch events to listeners
 * keyed by collider-type pair. Initialize must come first, since every Create method reads the
 * stored avatar and isLocal flag. Body and dummy colliders are built only for non-local avatars.
 * Hand colliders are parented to the avatar's controllers once their transforms pass NaN and
 * infinity checks. Every created collider is stored by type in colliderMap, which
 * SetColliderEnabled, the debug GUI callback and Destroy walk. Hand touches reach
 * OnTouchOthersEvent, which invokes the event stored at touchEventMap[self][other].
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using VRAvatar;

namespace VRMeeting.AvatarCollider
{
    public class AvatarColliderManager
    {
        /// <summary>
        /// This is added to the avatar's height and sit height to give the body capsule's stand and
        /// sit heights; for example, a height of 1.6 gives 1.75.
        /// </summary>
        const float eyeToHeadTopOffset = 0.15f;
        private const float bodyColliderRadius = 0.2f;
        private const float handColliderRadius = 0.2f;

        /// <summary>
        /// Colliders are grouped by type, and one type may hold several colliders. Entries are
        /// added by AddToColliderList and removed only by Destroy.
        /// </summary>
        private Dictionary<AvatarColliderType, List<AvatarCollider>> colliderMap = new Dictionary<AvatarColliderType, List<AvatarCollider>>();

        /// <summary>
        /// Two-level lookup from this avatar's collider type, to the other collider's type, to the
        /// event fired for that pair. Entries are created on demand by RegisterCollideEvent and
        /// dropped only by Destroy's Clear.
        /// </summary>
        private Dictionary<AvatarColliderType, Dictionary<AvatarColliderType, AvatarCollider.OnTouchOthersEvent>> touchEventMap
            = new Dictionary<AvatarColliderType, Dictionary<AvatarColliderType, AvatarCollider.OnTouchOthersEvent>>();

        private VRMeetingAvatar meetingAvatar;
        private bool isLocal;

        public void Initialize(VRMeetingAvatar meetingAvatar, bool isLocal)
        {
            this.meetingAvatar = meetingAvatar;
            this.isLocal = isLocal;

            // The debug GUI menu is registered only for the local avatar, and Destroy unregisters
            // it under the same condition and name.
            if (isLocal)
            {
                DebugGUIMenuManager.RegisterGUIMenuFunc("AvatarCollider", UpdateGUIMenu);
            }
        }

        /// <summary>
        /// This toggles whole GameObjects rather than collider components, so the colliders' Update
        /// also stops while they are inactive. A type with no colliders is ignored.
        /// </summary>
        public void SetColliderEnabled(AvatarColliderType colliderType, bool enable)
        {
            if(colliderMap.ContainsKey(colliderType))
            {
                List<AvatarCollider> list = colliderMap[colliderType];
                for(int i = 0; i < list.Count; i++)
                {
                    list[i].gameObject.SetActive(enable);
                }
            }
        }

        /// <summary>
        /// It reads ColliderType, so it must be called after InitialCollider has set it. The list
        /// for that type is created on first use.
        /// </summary>
        private void AddToColliderList(AvatarCollider avatarCollider)
        {
            AvatarColliderType colliderType = avatarCollider.ColliderType;

            List<AvatarCollider> list;
            if (colliderMap.ContainsKey(colliderType))
            {
                list = colliderMap[colliderType];
            }
            else
            {
                list = new List<AvatarCollider>();
                colliderMap.Add(colliderType, list);
            }

            list.Add(avatarCollider);
        }

        /// <summary>
        /// Returns null for the local avatar. The capsule is parented to the avatar rig and starts
        /// at the height for the current pose, where any pose other than Sitting or Sofa counts as
        /// standing.
        /// </summary>
        public GameObject CreateBodyCollider(string colliderName, string layerName, float bodyRadius, Transform traceTrans = null)
        {
            if (isLocal)
                return null;

            int layerId = LayerMask.NameToLayer(layerName);

            AvatarPoseState poseState = meetingAvatar.avatarController.AvatarPoseState;

            Hashtable dataTable = new Hashtable();
            // The values must stay boxed as float and bool to match the unboxing casts in
            // AvatarBodyCollider.CreateCollider.
            dataTable.Add(AvatarBodyCollider.Key_Radius, bodyRadius);
            dataTable.Add(AvatarBodyCollider.Key_StandHeight, meetingAvatar.avatarController.AvatarData.Height + eyeToHeadTopOffset);
            dataTable.Add(AvatarBodyCollider.Key_SitHeight, meetingAvatar.avatarController.AvatarData.SitHeight + eyeToHeadTopOffset);
            dataTable.Add(AvatarBodyCollider.Key_IsStanding, poseState != AvatarPoseState.Sitting && poseState != AvatarPoseState.Sofa);

            AvatarBodyCollider bodyCollider = AvatarCollider.CreateColliderObj<AvatarBodyCollider>(colliderName, meetingAvatar.rig, layerId);
            bodyCollider.InitialCollider(meetingAvatar.userId, isLocal, AvatarColliderType.BodyCollider, dataTable);
            // A null traceTrans is allowed; the collider then stays at the rig's origin and moves
            // with the rig.
            bodyCollider.SetTraceTransform(traceTrans);

            AddToColliderList(bodyCollider);

            return bodyCollider.gameObject;
        }


        /// <summary>
        /// Works like CreateBodyCollider, but the capsule has a fixed height, so only the radius
        /// goes in the data table and the pose is not read.
        /// </summary>
        public GameObject CreateDummyCollider(string colliderName, string layerName, float bodyRadius, Transform traceTrans = null)
        {
            if (isLocal)
                return null;

            int layerId = LayerMask.NameToLayer(layerName);

            Hashtable dataTable = new Hashtable();
            dataTable.Add(AvatarDummyCollider.Key_Radius, bodyRadius);

            AvatarDummyCollider dummyCollider = AvatarCollider.CreateColliderObj<AvatarDummyCollider>(colliderName, meetingAvatar.rig, layerId);
            dummyCollider.InitialCollider(meetingAvatar.userId, isLocal, AvatarColliderType.DummyCollider, dataTable);
            dummyCollider.SetTraceTransform(traceTrans);

            AddToColliderList(dummyCollider);

            return dummyCollider.gameObject;
        }

        /// <summary>
        /// Logs an error and returns null if the left controller is missing, or if its position,
        /// rotation or scale has a NaN or infinite component. Otherwise the collider is parented to
        /// that controller.
        /// </summary>
        public GameObject CreateLeftHandCollider(string colliderName, string layerName, float handRadius, Transform traceTrans = null)
        {
            if(meetingAvatar.leftController == null)
            {
                Debug.LogError("[AvatarCollider::CreateLeftHandCollider] leftController is null");
                return null;
            }

            if(!IsTransformValid(meetingAvatar.leftController))
            {
                Debug.LogError("[AvatarCollider::CreateLeftHandCollider] leftController transform is invalid");
                return null;
            }

            AvatarHandCollider handCollider = CreateHandCollider(colliderName, layerName, AvatarColliderType.LeftHandCollider, handRadius, meetingAvatar.leftController);
            handCollider.SetTraceTransform(traceTrans);

            return handCollider.gameObject;
        }

        /// <summary>
        /// Mirrors CreateLeftHandCollider, using the right controller.
        /// </summary>
        public GameObject CreateRightHandCollider(string colliderName, string layerName, float handRadius, Transform traceTrans = null)
        {
            if (meetingAvatar.rightController == null)
            {
                Debug.LogError("[AvatarCollider::CreateRightHandCollider] rightController is null");
                return null;
            }

            if (!IsTransformValid(meetingAvatar.rightController))
            {
                Debug.LogError("[AvatarCollider::CreateRightHandCollider] rightController transform is invalid");
                return null;
            }

            AvatarHandCollider handCollider = CreateHandCollider(colliderName, layerName, AvatarColliderType.RightHandCollider, handRadius, meetingAvatar.rightController);
            handCollider.SetTraceTransform(traceTrans);

            return handCollider.gameObject;
        }

        /// <summary>
        /// Unlike body colliders, hand colliders are built for both local and non-local avatars.
        /// They are the only colliders here whose AddEventListener is called, so all routed touches
        /// start from them.
        /// </summary>
        private AvatarHandCollider CreateHandCollider(string colliderName,string layerName, AvatarColliderType colliderType, float handRadius, Transform parentTrans)
        {
            int layerId = LayerMask.NameToLayer(layerName);

            Hashtable dataTable = new Hashtable();
            dataTable.Add(AvatarHandCollider.Key_Radius, handRadius);

            AvatarHandCollider handCollider = AvatarCollider.CreateColliderObj<AvatarHandCollider>(colliderName, parentTrans, layerId);
            handCollider.InitialCollider(meetingAvatar.userId, isLocal, colliderType, dataTable);

            handCollider.AddEventListener(OnTouchOthersEvent);

            AddToColliderList(handCollider);

            return handCollider;
        }

        /// <summary>
        /// Clears the touch routes first, dropping every listener registered from outside. Then,
        /// for each stored collider that is still alive, it unsubscribes the handler and destroys
        /// the collider's GameObject. The null check skips colliders already destroyed, because
        /// Unity's overloaded comparison reports those as null.
        /// </summary>
        public void Destroy()
        {
            touchEventMap.Clear();

            foreach (KeyValuePair<AvatarColliderType, List<AvatarCollider>> kvp in colliderMap)
            {
                foreach (AvatarCollider avatarCollider in kvp.Value)
                {
                    if (null != avatarCollider)
                    {
                        avatarCollider.RemoveEventListener(OnTouchOthersEvent);

                        GameObject.Destroy(avatarCollider.gameObject);
                    }
                }
            }
            colliderMap.Clear();

            if (isLocal)
            {
                DebugGUIMenuManager.UnregisterGUIMenuFunc("AvatarCollider");
            }
        }

        /// <summary>
        /// Listeners for one ordered pair share one event, so registering the same action twice
        /// makes it run twice per touch. Pairs are directional: (LeftHandCollider, BodyCollider)
        /// and (BodyCollider, LeftHandCollider) are separate entries.
        /// </summary>
        public void RegisterCollideEvent(AvatarColliderType selfColliderType, AvatarColliderType otherColliderType, UnityAction<AvatarColliderType, string, AvatarColliderType, TouchState> unityAction)
        {
            Dictionary<AvatarColliderType, AvatarCollider.OnTouchOthersEvent> dict;
            if (touchEventMap.ContainsKey(selfColliderType))
            {
                dict = touchEventMap[selfColliderType];
            }
            else
            {
                dict = new Dictionary<AvatarColliderType, AvatarCollider.OnTouchOthersEvent>();
                touchEventMap.Add(selfColliderType, dict);
            }

            AvatarCollider.OnTouchOthersEvent touchEvent;
            if (dict.ContainsKey(otherColliderType))
            {
                touchEvent = dict[otherColliderType];
            }
            else
            {
                touchEvent = new AvatarCollider.OnTouchOthersEvent();
                dict.Add(otherColliderType, touchEvent);
            }

            touchEvent.AddListener(unityAction);

        }

        /// <summary>
        /// Does nothing if the pair was never registered.
        /// </summary>
        public void UnregisterCollideEvent(AvatarColliderType selfColliderType, AvatarColliderType otherColliderType, UnityAction<AvatarColliderType, string, AvatarColliderType, TouchState> unityAction)
        {
            AvatarCollider.OnTouchOthersEvent touchEvent = null;
            if (!FindTouchEvent(selfColliderType, otherColliderType, ref touchEvent))
                return;

            if (touchEvent == null)
                return;

            touchEvent.RemoveListener(unityAction);
        }


        /// <summary>
        /// Returns true and sets touchEvent only when both levels hold an entry; otherwise
        /// touchEvent keeps the caller's value.
        /// </summary>
        private bool FindTouchEvent(AvatarColliderType selfColliderType, AvatarColliderType otherColliderType, ref AvatarCollider.OnTouchOthersEvent touchEvent)
        {
            if (!touchEventMap.ContainsKey(selfColliderType))
                return false;

            Dictionary<AvatarColliderType, AvatarCollider.OnTouchOthersEvent> dict = touchEventMap[selfColliderType];
            if (!dict.ContainsKey(otherColliderType))
                return false;

            touchEvent = dict[otherColliderType];
            return true;
        }


        /// <summary>
        /// Each touch from this avatar's hand colliders is forwarded only to listeners registered
        /// for that exact self/other type pair. With no such registration, the touch is logged and
        /// dropped.
        /// </summary>
        private void OnTouchOthersEvent(AvatarColliderType selfColliderType, string otherUserId, AvatarColliderType otherColliderType, TouchState touchState)
        {
            Debug.Log("OnTouchOthersEvent selfColliderType:" + selfColliderType.ToString() + " otherUserId:" + otherUserId + " otherColliderType:" + otherColliderType.ToString() + " touchState:" + touchState.ToString());

            AvatarCollider.OnTouchOthersEvent touchEvent = null;
            if (!FindTouchEvent(selfColliderType, otherColliderType, ref touchEvent))
                return;

            if (touchEvent == null)
                return;

            touchEvent.Invoke(selfColliderType, otherUserId, otherColliderType, touchState);

        }


        private void UpdateGUIMenu()
        {
            foreach (KeyValuePair<AvatarColliderType, List<AvatarCollider>> kvp in colliderMap)
            {
                foreach (AvatarCollider avatarCollider in kvp.Value)
                {
                    if (null != avatarCollider)
                    {
                        avatarCollider.UpdateGUIMenu();
                    }
                }
            }
        }


        /// <summary>
        /// Checks position, rotation and scale one component at a time. The first NaN or infinite
        /// value logs which component failed and skips the rest.
        /// </summary>
        private bool IsTransformValid(Transform trans)
        {
            return IsVectorValid(trans.position) && IsQuaternionValid(trans.rotation) && IsVectorValid(trans.localScale);
        }


        private bool IsQuaternionValid(Quaternion qut)
        {
            try
            {
                if(!IsFloatValid(qut.x))
                {
                    Debug.LogError("[IsQuaternionValid] Quaternion X is invalid");
                    return false;
                }
                if (!IsFloatValid(qut.y))
                {
                    Debug.LogError("[IsQuaternionValid] Quaternion Y is invalid");
                    return false;
                }
                if (!IsFloatValid(qut.z))
                {
                    Debug.LogError("[IsQuaternionValid] Quaternion Z is invalid");
                    return false;
                }
                if (!IsFloatValid(qut.w))
                {
                    Debug.LogError("[IsQuaternionValid] Quaternion W is invalid");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[IsQuaternionValid] Exception: " + ex);
                return false;
            }
            return true;

        }

        private bool IsVectorValid(Vector3 vec)
        {
            try
            {
                if (!IsFloatValid(vec.x))
                {
                    Debug.LogError("[IsVectorValid] Vector X is invalid");
                    return false;
                }
                if (!IsFloatValid(vec.y))
                {
                    Debug.LogError("[IsVectorValid] Vector Y is invalid");
                    return false;
                }
                if (!IsFloatValid(vec.z))
                {
                    Debug.LogError("[IsVectorValid] Vector Z is invalid");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[IsVectorValid] Exception: " + ex);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Every finite value passes, including zero and very large numbers; only NaN and positive
        /// or negative infinity fail.
        /// </summary>
        private bool IsFloatValid(float v)
        {
            try
            {
                if (float.IsNaN(v))
                {
                    Debug.LogError("[IsFloatValid] Value is NaN");
                    return false;
                }
                if (float.IsInfinity(v))
                {
                    Debug.LogError("[IsFloatValid] Value is Infinity");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("[IsFloatValid] Exception: " + ex);
                return false;
            }
            return true;
        }
    }
}
