// Stand-in for TriLib's TriLib1_8Utils helpers kept from TriLib 1.8: the bounds of a transform's renderers.
using UnityEngine;

namespace TriLibCore.TriLib1_8Utils
{
    public static class TransformExtensions
    {
        // The world bounds of every renderer under the transform; empty bounds at its position when it has none.
        public static Bounds EncapsulateBounds(this Transform transform)
        {
            Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
            if (renderers == null || renderers.Length == 0)
            {
                return new Bounds(transform.position, Vector3.zero);
            }
            Bounds bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            return bounds;
        }
    }
}
