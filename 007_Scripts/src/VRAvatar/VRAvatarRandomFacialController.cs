using System.Collections.Generic;
using UnityEngine;

namespace VRAvatar
{
    /// <summary>
    /// 隨機表情控制器: while the user is silent the head mesh shows a random expression now and then (blend shapes of the head)
    /// </summary>
    public class VRAvatarRandomFacialController : VRAvatarFacialController
    {
        /// <summary>
        /// Index 0 is always the neutral state. Expressions take indices 1 to Expressions.Length.
        /// </summary>
        private const int NoFacialStateIndex = 0;

        // Expressions as blend shape weights (0-100) of the ARKit names the head meshes use
        private static readonly Dictionary<string, float>[] Expressions = new Dictionary<string, float>[]
        {
            new Dictionary<string, float> { { "mouthSmileLeft", 60f }, { "mouthSmileRight", 60f }, { "cheekSquintLeft", 30f }, { "cheekSquintRight", 30f } },
            new Dictionary<string, float> { { "mouthSmileLeft", 30f }, { "mouthSmileRight", 30f } },
            new Dictionary<string, float> { { "browInnerUp", 50f }, { "eyeWideLeft", 30f }, { "eyeWideRight", 30f } },
            new Dictionary<string, float> { { "mouthPressLeft", 30f }, { "mouthPressRight", 30f }, { "browDownLeft", 20f }, { "browDownRight", 20f } },
        };

        private SkinnedMeshRenderer headSkinnedMesh;
        private readonly List<VRAvatarFacialBaseState> states = new List<VRAvatarFacialBaseState>();
        private VRAvatarFacialBaseState curState;
        private bool isSpeaking = false;

        public bool IsSpeaking { get { return isSpeaking; } }
        public SkinnedMeshRenderer HeadSkinnedMesh { get { return headSkinnedMesh; } }

        public override void Initialize(VRAvatarController avatarController)
        {
            headSkinnedMesh = avatarController.HeadSkinnedMesh;
            states.Clear();
            // The neutral state is added first so it sits at NoFacialStateIndex.
            states.Add(new VRAvatarNoFacialState(this, NoFacialStateIndex));

            // Without a head mesh only the neutral state exists, and random picks fall back to it.
            if (headSkinnedMesh != null && headSkinnedMesh.sharedMesh != null)
            {
                // Each blend shape name is looked up once and shared by all expressions.
                // GetBlendShapeIndex gives -1 for a name the mesh lacks.
                Dictionary<string, int> indexTable = new Dictionary<string, int>();
                foreach (Dictionary<string, float> expression in Expressions)
                {
                    foreach (string blendShapeName in expression.Keys)
                    {
                        if (!indexTable.ContainsKey(blendShapeName))
                        {
                            indexTable.Add(blendShapeName, headSkinnedMesh.sharedMesh.GetBlendShapeIndex(blendShapeName));
                        }
                    }
                }
                for (int i = 0; i < Expressions.Length; i++)
                {
                    // states.Count before the Add makes expression i land at index i + 1.
                    states.Add(new VRAvatarStaticFacialState(this, states.Count, Expressions[i], indexTable));
                }
            }

            SetState(NoFacialStateIndex);
        }

        public override void Deinitialize()
        {
            // The current state exits before the list is cleared. Calling this twice is harmless,
            // since curState is then null.
            curState?.ExitState();
            curState = null;
            states.Clear();
        }

        public override void StartSpeaking()
        {
            isSpeaking = true;
        }

        public override void StopSpeaking()
        {
            isSpeaking = false;
        }

        public override void UpdateController()
        {
            curState?.UpdateState();
        }

        public void SetNoFacialState()
        {
            SetState(NoFacialStateIndex);
        }

        public void SetRandomFacialState()
        {
            if (states.Count <= 1)
            {
                SetState(NoFacialStateIndex);
                return;
            }
            // The int Range excludes its max, so with 4 expressions it picks 1 to 4 and never the
            // neutral state.
            SetState(Random.Range(1, states.Count));
        }

        private void SetState(int index)
        {
            // An index out of range is ignored and the current state keeps running.
            if (index < 0 || index >= states.Count)
            {
                return;
            }
            // The old state exits before the new one enters. Setting the same index again
            // re-enters it and restarts its timers.
            curState?.ExitState();
            curState = states[index];
            curState.EnterState();
        }
    }
}
