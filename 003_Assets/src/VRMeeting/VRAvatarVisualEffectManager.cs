using System;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.AvatarEvents;

namespace VRMeeting
{
    /// <summary>
    /// Keeps which features (private talk, 360 video ...) ask for a visual effect on each user's avatar,
    /// and which effect each feature uses. A user shows the effect of the latest feature that enabled it.
    /// </summary>
    public class VRAvatarVisualEffectManager : MonoBehaviour
    {
        // The features that put an effect on the avatars
        public enum ControllerType
        {
            Private,
            Video360,
        }

        public enum VisualEffectType
        {
            None,
            GhostAlpha,
        }

        #region singleton
        private static VRAvatarVisualEffectManager _instance;
        /// <summary>
        /// This is a lazy singleton. It uses an existing instance in the scene or creates one on a
        /// new GameObject. Unity's bool check also replaces a destroyed instance.
        /// </summary>
        public static VRAvatarVisualEffectManager instance
        {
            get
            {
                if (!_instance)
                {
                    _instance = FindObjectOfType(typeof(VRAvatarVisualEffectManager)) as VRAvatarVisualEffectManager;
                    if (!_instance)
                    {
                        GameObject obj = new GameObject("VRAvatarVisualEffectManager");
                        _instance = obj.AddComponent<VRAvatarVisualEffectManager>();
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Maps each feature to its effect. The debug event can change these at runtime.
        /// </summary>
        private readonly Dictionary<ControllerType, VisualEffectType> controllerEffects = new Dictionary<ControllerType, VisualEffectType>()
        {
            { ControllerType.Private, VisualEffectType.GhostAlpha },
            { ControllerType.Video360, VisualEffectType.GhostAlpha },
        };

        // user id -> the features that enabled an effect on the user, the latest last
        private readonly Dictionary<string, List<ControllerType>> userControllers = new Dictionary<string, List<ControllerType>>();

        void OnEnable()
        {
            EventBus.StartListeningEvent<DebugSwitchAvatarVisualEffectEvent>(OnDebugSwitchAvatarVisualEffect);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<DebugSwitchAvatarVisualEffectEvent>(OnDebugSwitchAvatarVisualEffect);
        }

        public void SetVisualEffectEnable(VRMeetingAvatar avatar, ControllerType controllerType, bool isEnable)
        {
            // Avatars without a user id are ignored with a warning.
            if (null == avatar || string.IsNullOrEmpty(avatar.userId))
            {
                Debug.LogWarning("[VRAvatarVisualEffectManager][SetVisualEffectEnable] No avatar");
                return;
            }

            List<ControllerType> controllers;
            if (!userControllers.TryGetValue(avatar.userId, out controllers))
            {
                controllers = new List<ControllerType>();
                userControllers.Add(avatar.userId, controllers);
            }

            // Removing before adding moves the feature to the end, so the latest enable wins and a
            // repeat enable never duplicates it. Disabling the last feature drops the user's
            // entry.
            controllers.Remove(controllerType);
            if (isEnable)
            {
                controllers.Add(controllerType);
            }
            else if (controllers.Count == 0)
            {
                userControllers.Remove(avatar.userId);
            }
        }

        /// <summary>
        /// Returns the effect of the most recently enabled feature. An empty or unknown user, or
        /// one with no features, gets None.
        /// </summary>
        public VisualEffectType GetUserVisualEffect(string userId)
        {
            List<ControllerType> controllers;
            if (string.IsNullOrEmpty(userId) || !userControllers.TryGetValue(userId, out controllers) || controllers.Count == 0)
            {
                return VisualEffectType.None;
            }
            return GetVisualEffectByControllerType(controllers[controllers.Count - 1]);
        }

        public VisualEffectType GetVisualEffectByControllerType(ControllerType controllerType)
        {
            VisualEffectType effectType;
            return controllerEffects.TryGetValue(controllerType, out effectType) ? effectType : VisualEffectType.None;
        }

        private void OnDebugSwitchAvatarVisualEffect(DebugSwitchAvatarVisualEffectEvent inEvent)
        {
            VisualEffectType current = GetVisualEffectByControllerType(inEvent.controllerType);
            int count = Enum.GetValues(typeof(VisualEffectType)).Length;
            // Cycles through the effect values. With two values, None goes to GhostAlpha and back
            // to None. A feature without an entry starts from None, and the indexer adds it.
            controllerEffects[inEvent.controllerType] = (VisualEffectType)(((int)current + 1) % count);
            Debug.Log("[VRAvatarVisualEffectManager][OnDebugSwitchAvatarVisualEffect] " + inEvent.controllerType + ": " + controllerEffects[inEvent.controllerType]);
        }
    }
}
