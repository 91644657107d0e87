/*
 * Hides avatar meshes by switching renderers to shadows-only or disabling them, with three levels:
 * hide nothing of the body, hide the head, or hide everything. The constructor gathers renderers
 * under the given transforms once and subscribes to the avatar's pose-state event. Each pose
 * change, and each change of the force flag, picks a level through OnAvatarPoseStateChanged and
 * SetMeshCulling. RenderAllMesh and RestoreCulling show everything for a moment and then reapply
 * the stored level, so they are meant to be called as a pair. Deinitialize removes the event
 * subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace VRAvatar
{
    public class AvatarMeshCullingController
    {
        /// <summary>
        /// None shows the whole body but keeps effect renderers culled, Head culls the head and
        /// effects, and All culls the whole body and effects.
        /// </summary>
        private enum CullingType
        {
            None,
            Head,
            All
        }

        /// <summary>
        /// One group of renderers found under a single transform. The first renderer's shadow mode
        /// stands for the whole group when SwitchCulling decides how to hide it.
        /// </summary>
        private struct RendererData
        {
            public Renderer[] renderers;

            public ShadowCastingMode originalShadowCastingMode;

            public RendererData(Renderer[] renderers, ShadowCastingMode originalShadowCastingMode)
            {
                this.renderers = renderers;
                this.originalShadowCastingMode = originalShadowCastingMode;
            }
        }

        private VRAvatarController avatarController;

        private List<RendererData> allAvatarRendererData = new List<RendererData>();

        private List<RendererData> headRendererData = new List<RendererData>();

        private List<RendererData> vfxRendererData = new List<RendererData>();

        /// <summary>
        /// Starts at the enum default None, so the constructor's first SetMeshCulling call with
        /// Head is never skipped.
        /// </summary>
        private CullingType cullingType;

        private bool isForceCullingAllMeshes = false;

        public bool IsForceCullingAllMeshes
        {
            get { return isForceCullingAllMeshes; }
            // Reapplies culling at once for the current pose: true forces All, and false goes back
            // to the pose-based choice.
            set
            {
                isForceCullingAllMeshes = value;
                OnAvatarPoseStateChanged(avatarController.AvatarPoseState);
            }
        }

        public AvatarMeshCullingController(VRAvatarController avatarController, List<Transform> allAvatarRendererTransforms, List<Transform> headRendererTransforms)
        {
            for (int i = 0; i < headRendererTransforms.Count; i++)
            {
                var renderers = headRendererTransforms[i].GetComponentsInChildren<Renderer>();

                // Transforms with no renderers beneath them are skipped, so renderers[0] exists
                // when the shadow mode is read.
                if (renderers.Length != 0 && null != renderers[0])
                {
                    headRendererData.Add(
                        new RendererData(renderers, renderers[0].shadowCastingMode));
                }
            }

            for (int i = 0; i < allAvatarRendererTransforms.Count; i++)
            {
                var renderers = allAvatarRendererTransforms[i].GetComponentsInChildren<Renderer>();

                if (renderers.Length != 0 && null != renderers[0])
                {
                    allAvatarRendererData.Add(new RendererData(renderers, renderers[0].shadowCastingMode));
                }
            }

            this.avatarController = avatarController;

            avatarController.StartListeningAvatarPoseStateChangedEvent(OnAvatarPoseStateChanged);

            // isForceCullingAllMeshes is still false at this point, so this always applies Head.
            SetMeshCulling(isForceCullingAllMeshes ? CullingType.All : CullingType.Head);
        }

        public void Deinitialize()
        {
            avatarController.StopListeningAvatarPoseStateChangedEvent(OnAvatarPoseStateChanged);
        }

        public void AddVfxRenderData(List<Transform> vfxRendererTransforms)
        {
            for (int i = 0; i < vfxRendererTransforms.Count; i++)
            {
                // Effect groups are recorded as On whatever their real mode is, so SwitchCulling
                // toggles them between ShadowsOnly and On and never disables them.
                vfxRendererData.Add(
                    new RendererData(vfxRendererTransforms[i].GetComponentsInChildren<Renderer>(),
                                                           ShadowCastingMode.On));
            }
            SwitchCulling(vfxRendererData, true);
        }

        public void RenderAllMesh()
        {
            // Leaves cullingType untouched so that RestoreCulling can reapply the same level
            // afterwards.
            SwitchCulling(allAvatarRendererData, false);
            SwitchCulling(vfxRendererData, false);
        }

        public void RestoreCulling()
        {
            // Uses the forced path because SetMeshCulling would return early when the level has
            // not changed.
            ForceSetMeshCulling(cullingType);
        }

        private void SetMeshCulling(CullingType type)
        {
            if (type == cullingType)
            {
                return;
            }

            ForceSetMeshCulling(type);

        }

        private void ForceSetMeshCulling(CullingType type)
        {
            switch (type)
            {
                case CullingType.None:
                    SwitchCulling(allAvatarRendererData, false);
                    SwitchCulling(vfxRendererData, true);
                    break;
                case CullingType.Head:
                    // The body is shown first and the head culled after it; if head renderers are
                    // also in the body list, reversing the two calls would leave the head visible.
                    SwitchCulling(allAvatarRendererData, false);
                    SwitchCulling(headRendererData, true);
                    SwitchCulling(vfxRendererData, true);
                    break;
                case CullingType.All:
                    SwitchCulling(allAvatarRendererData, true);
                    SwitchCulling(vfxRendererData, true);
                    break;
            }

            cullingType = type;
        }

        /// <summary>
        /// Per group, a recorded Off mode toggles renderer.enabled, a recorded ShadowsOnly mode is
        /// left alone, and any other mode becomes ShadowsOnly when culling and On when not. For
        /// example, a group first recorded as TwoSided comes back as On. Null renderers, such as
        /// destroyed ones, are skipped.
        /// </summary>
        private void SwitchCulling(List<RendererData> rendererData, bool isCulling)
        {
            for (int i = 0; i < rendererData.Count; i++)
            {
                var originalShadowMode = rendererData[i].originalShadowCastingMode;
                var renderers = rendererData[i].renderers;

                foreach (var renderer in renderers)
                {
                    if (null != renderer)
                    {
                        if (originalShadowMode == ShadowCastingMode.Off)
                        {
                            renderer.enabled = !isCulling;
                        }
                        else if (ShadowCastingMode.ShadowsOnly != originalShadowMode)
                        {
                            renderer.shadowCastingMode = ((isCulling) ? ShadowCastingMode.ShadowsOnly : ShadowCastingMode.On);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The force flag wins, so the result is All. Otherwise standing idle or sitting idle culls
        /// everything and any other pose culls only the head.
        /// </summary>
        private void OnAvatarPoseStateChanged(AvatarPoseState state)
        {
            if (isForceCullingAllMeshes)
            {
                SetMeshCulling(CullingType.All);
                return;
            }
            else if (state == AvatarPoseState.StandIdleState || state == AvatarPoseState.SitIdleState)
            {
                SetMeshCulling(CullingType.All);
                return;
            }

            SetMeshCulling(CullingType.Head);
        }
    }
}
