using System;
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// Settings shared by all avatars of the scene: chairs and appear effects, and which body features are on
    /// </summary>
    public class VRAvatarManager : MonoBehaviour
    {
        [Serializable]
        public class ChairPrefabSetting
        {
            public GameObject chairPrefab;
            public GameObject chairAppearVFXPrefab;
            public GameObject chairDisappearVFXPrefab;
        }

        /// <summary>
        /// Set by the first Awake or by the first access to instance, whichever comes first, and
        /// cleared when that object is destroyed.
        /// </summary>
        private static VRAvatarManager _instance;

        public static VRAvatarManager instance
        {
            get
            {
                if (_instance == null)
                {
                    // FindObjectOfType finds only active objects, so a manager on an inactive
                    // object is passed over and a new one is created.
                    _instance = FindObjectOfType<VRAvatarManager>();
                    if (_instance == null)
                    {
                        // The created manager has no prefabs, only the field defaults, and is not
                        // kept across scene loads.
                        _instance = new GameObject("VRAvatarManager").AddComponent<VRAvatarManager>();
                    }
                }
                return _instance;
            }
        }

        [SerializeField] private GameObject chairPrefab;
        [SerializeField] private GameObject avatarAppearVFXPrefab;
        [SerializeField] private GameObject chairAppearVFXPrefab;
        [SerializeField] private GameObject chairDisappearVFXPrefab;
        /// <summary>
        /// Starts as an empty array and the setter maps null to empty, so readers never get null
        /// here.
        /// </summary>
        [SerializeField] private ChairPrefabSetting[] chairPrefabSettings = new ChairPrefabSetting[0];

        /// <summary>
        /// Defaults: controller constraints and sitting pose are on, and all other features are
        /// off.
        /// </summary>
        [SerializeField] private bool isEnableLocalControllerConstraints = true;
        [SerializeField] private bool isEnableArmStretching = false;
        [SerializeField] private bool isEnableSittingPose = true;
        [SerializeField] private bool isEnableSelfAvatarFacial = false;
        [SerializeField] private bool isAutoEnableSRanipal = false;
        [SerializeField] private bool isEnableSRanipalEyeTracking = false;
        [SerializeField] private bool isEnableSRanipalFacialTracking = false;

        /// <summary>
        /// One storage per manager. A manager created on demand gets its own storage.
        /// </summary>
        private readonly VRAvatarStorage storage = new VRAvatarStorage();
        public VRAvatarStorage Storage { get { return storage; } }

        public GameObject ChairPrefab { get { return chairPrefab; } set { chairPrefab = value; } }
        public GameObject AvatarAppearVFXPrefab { get { return avatarAppearVFXPrefab; } set { avatarAppearVFXPrefab = value; } }
        public GameObject ChairAppearVFXPrefab { get { return chairAppearVFXPrefab; } set { chairAppearVFXPrefab = value; } }
        public GameObject ChairDisappearVFXPrefab { get { return chairDisappearVFXPrefab; } set { chairDisappearVFXPrefab = value; } }
        public ChairPrefabSetting[] ChairPrefabSettings { get { return chairPrefabSettings; } set { chairPrefabSettings = value ?? new ChairPrefabSetting[0]; } }

        public bool IsEnableLocalControllerConstraints { get { return isEnableLocalControllerConstraints; } set { isEnableLocalControllerConstraints = value; } }
        public bool IsEnableArmStretching { get { return isEnableArmStretching; } set { isEnableArmStretching = value; } }
        public bool IsEnableSittingPose { get { return isEnableSittingPose; } set { isEnableSittingPose = value; } }
        public bool IsEnableSelfAvatarFacial { get { return isEnableSelfAvatarFacial; } set { isEnableSelfAvatarFacial = value; } }
        public bool IsAutoEnableSRanipal { get { return isAutoEnableSRanipal; } set { isAutoEnableSRanipal = value; } }
        public bool IsEnableSRanipalEyeTracking { get { return isEnableSRanipalEyeTracking; } set { isEnableSRanipalEyeTracking = value; } }
        public bool IsEnableSRanipalFacialTracking { get { return isEnableSRanipalFacialTracking; } set { isEnableSRanipalFacialTracking = value; } }

        protected virtual void Awake()
        {
            // If instance was read before this Awake, it already holds this object and nothing
            // changes.
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            {
                // The later manager stays alive with its own settings, but instance keeps
                // returning the first one.
                Debug.LogWarning("[VRAvatarManager::Awake] another instance exists, keep the first one");
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                // Clearing lets the next access search the scene again or create a new manager.
                _instance = null;
            }
        }
    }
}
