// Stand-in for Kalagaan's Blend Shapes Preset Tool: presets are weighted by name (0..1); the weights are kept.
using System.Collections.Generic;
using UnityEngine;

namespace Kalagaan.BlendShapesPresetTool
{
    public class BlendShapesPresetControllerBase : MonoBehaviour
    {
        private readonly Dictionary<string, float> weights = new Dictionary<string, float>();

        public virtual void SetWeight(string presetName, float weight)
        {
            if (presetName == null) return;
            weights[presetName] = Mathf.Clamp01(weight);
        }

        public virtual float GetWeight(string presetName)
        {
            return presetName != null && weights.TryGetValue(presetName, out var w) ? w : 0f;
        }
    }
}
