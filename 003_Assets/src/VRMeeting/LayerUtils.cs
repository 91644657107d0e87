using UnityEngine;

namespace VRMeeting
{
    public static class LayerUtils
    {
        public static void SetLayerRecursively(Transform root, string layerName)
        {
            // NameToLayer returns -1 for an unknown name, and the int overload treats -1 as a
            // no-op.
            SetLayerRecursively(root, LayerMask.NameToLayer(layerName));
        }

        public static void SetLayerRecursively(Transform root, int layer)
        {
            // A null root or a negative layer changes nothing. Otherwise the whole subtree is
            // walked depth first.
            if (root == null || layer < 0)
            {
                return;
            }

            root.gameObject.layer = layer;
            for (int i = 0; i < root.childCount; i++)
            {
                SetLayerRecursively(root.GetChild(i), layer);
            }
        }

        public static void SetLayerRecursively(GameObject root, string layerName)
        {
            if (root == null)
            {
                return;
            }
            SetLayerRecursively(root.transform, layerName);
        }

        public static void SetLayerRecursively(GameObject root, int layer)
        {
            if (root == null)
            {
                return;
            }
            SetLayerRecursively(root.transform, layer);
        }
    }
}
