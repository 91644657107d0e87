/*
 * Reroutes each avatar's tracking origins through per-avatar proxy transforms rooted at that
 * avatar's own pose. Awake creates, for every avatar, a root object at the avatar's position and
 * rotation with HMD and controller children. ReplaceInputTransforms saves the current origins and
 * points each avatar at its proxies. From then on, Update copies the saved origins' world pose
 * into each proxy's local pose every frame. Every avatar therefore gets the same tracked motion,
 * offset by its own root, so avatars placed apart move alike. Awake must run before
 * ReplaceInputTransforms, which indexes inputTransforms by avatar index.
 */
using UnityEngine;
using VRAvatar;

namespace VRAvatarDevelop
{
    public class VRAvatarInputShifter : MonoBehaviour
    {
        private struct InputTransform
        {
            public Transform root;
            public Transform hmd;
            public Transform leftController;
            public Transform rightController;
        }
        /// <summary>
        /// One entry per avatar controller, matched to it by index.
        /// </summary>
        private InputTransform[] inputTransforms;

        private bool hasReplacedTransforms = false;

        /// <summary>
        /// Overwritten for each avatar inside ReplaceInputTransforms, so the last avatar's original
        /// origins remain and Update drives every proxy from them.
        /// </summary>
        private Transform originHmd, originLeftController, originRightController;

        private void Awake()
        {
            VRAvatarController[] avatarControllers = VRAvatarTestingManager.instance.AvatarControllers;
            if (avatarControllers != null)
            {
                inputTransforms = new InputTransform[avatarControllers.Length];
                for (int i = 0; i < avatarControllers.Length; i++)
                {
                    inputTransforms[i] = CreateInputTransform(
                        avatarControllers[i].name + " Input Transforms",
                        avatarControllers[i].transform.position,
                        avatarControllers[i].transform.rotation);
                }
            }
        }

        private void Update()
        {
            // The origin fields stay null until ReplaceInputTransforms has run, so nothing is
            // copied before then.
            if (hasReplacedTransforms)
            {
                foreach (InputTransform inputTransform in inputTransforms)
                {
                    // Because the proxy is a child of the avatar's root, an HMD at world (0, 1.6,
                    // 0) under an unrotated root at (2, 0, 0) ends up at world (2, 1.6, 0).
                    inputTransform.hmd.localPosition = originHmd.position;
                    inputTransform.hmd.localRotation = originHmd.rotation;

                    inputTransform.leftController.localPosition = originLeftController.position;
                    inputTransform.leftController.localRotation = originLeftController.rotation;

                    inputTransform.rightController.localPosition = originRightController.position;
                    inputTransform.rightController.localRotation = originRightController.rotation;
                }
            }
        }

        public void ReplaceInputTransforms()
        {
            VRAvatarController[] avatarControllers = VRAvatarTestingManager.instance.AvatarControllers;
            if (avatarControllers != null)
            {
                for (int i = 0; i < avatarControllers.Length; i++)
                {
                    originHmd = avatarControllers[i].OriginHmd;
                    originLeftController = avatarControllers[i].OriginLeftController;
                    originRightController = avatarControllers[i].OriginRightController;

                    // From here the avatar follows the proxy, not the tracked device directly.
                    avatarControllers[i].OriginHmd = inputTransforms[i].hmd;
                    avatarControllers[i].OriginLeftController = inputTransforms[i].leftController;
                    avatarControllers[i].OriginRightController = inputTransforms[i].rightController;
                }
            }

            hasReplacedTransforms = true;
        }

        private InputTransform CreateInputTransform(string name, Vector3 position, Quaternion rotation)
        {
            var inputTransform = new InputTransform();

            // The root takes the avatar's pose as it is at Awake; later movement of the avatar
            // does not move the root.
            inputTransform.root = new GameObject(name).transform;
            inputTransform.root.position = position;
            inputTransform.root.rotation = rotation;

            inputTransform.hmd = new GameObject("HMD").transform;
            inputTransform.hmd.parent = inputTransform.root;

            inputTransform.leftController = new GameObject("Left Controller").transform;
            inputTransform.leftController.parent = inputTransform.root;

            inputTransform.rightController = new GameObject("Right Controller").transform;
            inputTransform.rightController.parent = inputTransform.root;

            return inputTransform;
        }
    }
}
