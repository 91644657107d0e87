using UnityEngine;
using VRAvatar.AvatarCreator.AssetProvider;
using VRAvatar.AvatarCreator.Decorator;
using VRAvatar.AvatarCreator.Generator;
using VRAvatar.AvatarData;

namespace VRAvatar.AvatarCreator
{
    /// <summary>
    /// Entry of the avatar creator: owns the generator and the decorator, and hands them the asset providers
    /// </summary>
    public class AvatarCreatorManager : MonoBehaviour
    {
        private static AvatarCreatorManager instance;

        public static AvatarCreatorManager Instance
        {
            get
            {
                // Unity's bool operator also treats a destroyed manager as missing. If the scene
                // has none, a new one is created, so Instance never returns null.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(AvatarCreatorManager)) as AvatarCreatorManager;
                    if (!instance)
                    {
                        instance = new GameObject("AvatarCreatorManager").AddComponent<AvatarCreatorManager>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Rendering quality of the generated avatars
        /// </summary>
        public static RenderingQuality Quality { get; set; } = RenderingQuality.Standard;

        /// <summary>
        /// Keep the downloaded vrm files after the avatar is created (they are deleted otherwise)
        /// </summary>
        public static bool VrmCachingEnabled { get; set; } = false;

        private AvatarGenerator generator;
        private AvatarDecorator decorator;

        public AvatarGenerator Generator
        {
            get
            {
                // Initializing here lets the generator and decorator be used before this object's
                // Awake has run.
                Initialize();
                return generator;
            }
        }

        public AvatarDecorator Decorator
        {
            get
            {
                Initialize();
                return decorator;
            }
        }

        private void Awake()
        {
            // A second manager doesn't take over Instance but still builds its own generator and
            // decorator.
            if (instance == null)
            {
                instance = this;
            }
            Initialize();
        }

        private void OnDestroy()
        {
            // Only the registered instance clears the static, so destroying a second manager
            // leaves Instance intact.
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Initialize()
        {
            // Runs once; both must exist to skip, so a missing one rebuilds both with a new
            // provider.
            if (generator != null && decorator != null)
            {
                return;
            }

            // Only local assets ship with the app: the asset bundle and nft sources use them too
            AvatarAssetProvider localAssetProvider = new AvatarLocalAssetProvider();

            // The decorator is set up first because the generator is handed the initialized
            // decorator below.
            decorator = GetComponent<AvatarDecorator>();
            if (decorator == null)
            {
                decorator = gameObject.AddComponent<AvatarDecorator>();
            }
            decorator.InitializeAssetProvider(localAssetProvider, localAssetProvider, localAssetProvider);
            decorator.InitAvatarTypeDecorator();

            generator = GetComponent<AvatarGenerator>();
            if (generator == null)
            {
                generator = gameObject.AddComponent<AvatarGenerator>();
            }
            generator.InitializeAssetProvider(localAssetProvider, localAssetProvider, localAssetProvider);
            generator.InitializeDecorator(decorator);
        }
    }
}
