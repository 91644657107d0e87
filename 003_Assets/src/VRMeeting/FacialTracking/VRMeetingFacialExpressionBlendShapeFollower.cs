using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.FacialTracking
{
    /// <summary>
    /// Keeps the teeth and jaw meshes in step with the face: each of their blend shapes copies the face blend shape of the same name
    /// </summary>
    public class VRMeetingFacialExpressionBlendShapeFollower
    {
        private class FollowPair
        {
            public SkinnedMeshRenderer source;
            public SkinnedMeshRenderer target;
            /// <summary>
            /// Indexed by the target's blend shape index; each entry is the source index of the
            /// shape with the same name, or -1 when the source has no such shape.
            /// </summary>
            public int[] sourceIndexOfTarget;
        }

        private readonly List<FollowPair> pairs = new List<FollowPair>();

        public VRMeetingFacialExpressionBlendShapeFollower(SkinnedMeshRenderer headMesh, SkinnedMeshRenderer teethMesh, SkinnedMeshRenderer jawMesh, SkinnedMeshRenderer jawTeethMesh)
        {
            AddPair(headMesh, teethMesh);
            AddPair(headMesh, jawMesh);
            // The jaw teeth follow the jaw mesh when there is one, and otherwise the head.
            AddPair(jawMesh != null ? jawMesh : headMesh, jawTeethMesh);
        }

        private void AddPair(SkinnedMeshRenderer source, SkinnedMeshRenderer target)
        {
            // Missing renderers, missing meshes and a mesh paired with itself are skipped, so no
            // pair is ever added for them.
            if (source == null || target == null || source == target || source.sharedMesh == null || target.sharedMesh == null)
            {
                return;
            }
            Mesh targetMesh = target.sharedMesh;
            int[] indexes = new int[targetMesh.blendShapeCount];
            bool hasAny = false;
            for (int i = 0; i < indexes.Length; i++)
            {
                indexes[i] = source.sharedMesh.GetBlendShapeIndex(targetMesh.GetBlendShapeName(i));
                hasAny |= indexes[i] >= 0;
            }
            // A pair that shares no shape name is dropped, so the update never loops over it.
            if (hasAny)
            {
                pairs.Add(new FollowPair { source = source, target = target, sourceIndexOfTarget = indexes });
            }
        }

        public void UpdateBlendShapes()
        {
            foreach (FollowPair pair in pairs)
            {
                // Renderers can be destroyed after construction; Unity's null check catches that,
                // and the pair is then skipped.
                if (pair.source == null || pair.target == null)
                {
                    continue;
                }
                for (int i = 0; i < pair.sourceIndexOfTarget.Length; i++)
                {
                    int sourceIndex = pair.sourceIndexOfTarget[i];
                    if (sourceIndex >= 0)
                    {
                        pair.target.SetBlendShapeWeight(i, pair.source.GetBlendShapeWeight(sourceIndex));
                    }
                }
            }
        }
    }
}
