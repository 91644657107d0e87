/*
 * Merges an avatar's four part meshes into one skinned mesh per LOD level, and does it only once.
 * It starts on an AvatarBodyCombineEvent from the event bus, on the C key, or when both
 * controllers' application-menu buttons are held. CombineAllLodsBody takes the avatar root two
 * levels above this object. For each LOD renderer in combinedLodSkinnedMeshRendererList, it looks
 * up the part renderers at the same LOD index and passes them to a shared
 * Wolf3DSkinnedMeshCombiner. That combiner keeps the combined material and textures, which
 * OnDestroy releases.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.AvatarEvents;

namespace VRAvatarDevelop.Wolf3D
{
    public class Wolf3DAvatarPartsCombiner : MonoBehaviour
    {
        public enum AvatarPart
        {
            UpperBody,
            LowerBody,
            Hand,
            Foot
        }

        [SerializeField]
        private Transform avatarRoot;

        public Transform AvatarRoot
        {
            get { return avatarRoot; }
            set { avatarRoot = value; }
        }

        [SerializeField]
        private SkinnedMeshRenderer upperBodyMeshRenderer;

        public SkinnedMeshRenderer UpperBodyMeshRenderer
        {
            get { return upperBodyMeshRenderer; }
            set { upperBodyMeshRenderer = value; }
        }

        [SerializeField]
        private SkinnedMeshRenderer lowerBodyMeshRenderer;
        [SerializeField]
        private SkinnedMeshRenderer handMeshRenderer;
        [SerializeField]
        private SkinnedMeshRenderer footMeshRenderer;
        [SerializeField]
        private SkinnedMeshRenderer[] combinedLodSkinnedMeshRendererList;

        private SkinnedMeshRenderer[] skinnedMeshRenderers;

        /// <summary>
        /// One combiner for all LOD levels, so the material it builds on the first LOD is reused
        /// for the rest.
        /// </summary>
        private Wolf3DSkinnedMeshCombiner combiner = new Wolf3DSkinnedMeshCombiner();
        private bool isCombined = false;

        public void OnEnable()
        {
            // The subscription lasts only while this component is enabled.
            EventBus.StartListeningEvent<AvatarBodyCombineEvent>(OnRequestBodyCombine);
        }

        public void OnDisable()
        {
            EventBus.StopListeningEvent<AvatarBodyCombineEvent>(OnRequestBodyCombine);
        }

        private void OnDestroy()
        {
            // Frees the material and atlas textures the combiner created.
            combiner?.Release();
        }

        private void OnRequestBodyCombine(AvatarBodyCombineEvent theEvent)
        {
            CombineAllLodsBody();
        }

        private void Update()
        {

            // Either trigger can fire on many frames, which is harmless because CombineAllLodsBody
            // returns early once isCombined is set.
            if (Input.GetKeyDown(KeyCode.C) || (VRSystem.instance.Input.GetPress(ButtonId.APPLICATION_MENU, Hand.RIGHT) && VRSystem.instance.Input.GetPress(ButtonId.APPLICATION_MENU, Hand.LEFT)))
            {
                CombineAllLodsBody();
            }
        }

        public void CombineAllLodsBody()
        {
            if (isCombined)
            {
                return;
            }

            float startTime = Time.realtimeSinceStartup;
            // Overwrites any serialized avatarRoot and requires this object to have a grandparent.
            avatarRoot = transform.parent.parent;
            for (int i = 0; i < combinedLodSkinnedMeshRendererList.Length; i++)
            {
                // InitReference must run first: it refills the four part renderer fields for LOD
                // i, and DoCombine reads them.
                InitReference(avatarRoot, i);
                DoCombine(combinedLodSkinnedMeshRendererList[i]);
            }
            float endTime = Time.realtimeSinceStartup;
            Debug.Log("MeshCombine Time: " + (endTime - startTime).ToString());
            // Set only after every LOD is combined; later calls return at the top.
            isCombined = true;
        }
        public void InitReference(Transform avatarRoot, int targetIndex)
        {
            // The parts are found under the root's second child, in groups named UpperBody,
            // LowerBody, Hand and Feet, taking the child at the LOD index; if a group is missing,
            // Find returns null.
            upperBodyMeshRenderer = avatarRoot.GetChild(1).Find("UpperBody").GetChild(targetIndex).GetComponent<SkinnedMeshRenderer>();
            lowerBodyMeshRenderer = avatarRoot.GetChild(1).Find("LowerBody").GetChild(targetIndex).GetComponent<SkinnedMeshRenderer>();
            handMeshRenderer = avatarRoot.GetChild(1).Find("Hand").GetChild(targetIndex).GetComponent<SkinnedMeshRenderer>();
            footMeshRenderer = avatarRoot.GetChild(1).Find("Feet").GetChild(targetIndex).GetComponent<SkinnedMeshRenderer>();
        }
        public void DoCombine(SkinnedMeshRenderer currentCombinedLodMeshRenderer)
        {

            // The order upper body, lower body, hand, foot fixes the order of the combined
            // vertices and of the texture lists. The first entry also supplies the shirt pattern,
            // colors and pattern scale.
            SkinnedMeshCombineData[] data = new SkinnedMeshCombineData[4];
            data[0] = new SkinnedMeshCombineData(upperBodyMeshRenderer, 0.5f, 0.5f, 0f, 0.5f);
            data[1] = new SkinnedMeshCombineData(lowerBodyMeshRenderer, 0.5f, 0.5f, 0f, 0f);
            data[2] = new SkinnedMeshCombineData(handMeshRenderer, 0.5f, 0.5f, 0.5f, 0.5f);
            data[3] = new SkinnedMeshCombineData(footMeshRenderer, 0.5f, 0.5f, 0.5f, 0f);
            float startTime = Time.realtimeSinceStartup;
            combiner.CombineMeshes(data, avatarRoot, currentCombinedLodMeshRenderer.transform, currentCombinedLodMeshRenderer);
            float endTime = Time.realtimeSinceStartup;
            Debug.Log("CombineMeshesDuration: " + (endTime - startTime).ToString());
        }
    }
}
