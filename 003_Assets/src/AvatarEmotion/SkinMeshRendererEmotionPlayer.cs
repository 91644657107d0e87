/*
 * Emotion player that writes directly to blend shapes on a SkinnedMeshRenderer. The constructor
 * resolves each of the six expression names to a blend shape index once. PlayEmotion and
 * PlaySentiment then set weights by index through SetWeight, which scales factors by 100 and skips
 * indices the mesh does not have. Sentiment uses only the joy and sad shapes and resets the other
 * four to 0.
 */
using UnityEngine;

namespace AvatarEmotion
{
    public class SkinMeshRendererEmotionPlayer : EmotionPlayerBase
    {
        private SkinnedMeshRenderer skinnedMeshRenderer;

        private int neutralBlendShapeIndex;
        private int joyBlendShapeIndex;
        private int sadBlendShapeIndex;
        private int fearBlendShapeIndex;
        private int disgustBlendShapeIndex;
        private int angerBlendShapeIndex;

        /// <summary>
        /// Converts factor units into blend shape weight units, so 1 becomes 100.
        /// </summary>
        private float multiplier = 100f;

        /// <summary>
        /// The renderer must be non-null and have a shared mesh, since indices are read from it
        /// here. GetBlendShapeIndex returns -1 for a name the mesh lacks, and SetWeight then
        /// ignores that shape.
        /// </summary>
        public SkinMeshRendererEmotionPlayer(SkinnedMeshRenderer renderer,
            string neutralBlendShapeName, string joyBlendShapeName,
            string sadBlendShapeName, string fearBlendShapeName,
            string disgustBlendShapeName, string angerBlendShapeName)
        {
            skinnedMeshRenderer = renderer;
            neutralBlendShapeIndex = renderer.sharedMesh.GetBlendShapeIndex(neutralBlendShapeName);
            joyBlendShapeIndex = renderer.sharedMesh.GetBlendShapeIndex(joyBlendShapeName);
            sadBlendShapeIndex = renderer.sharedMesh.GetBlendShapeIndex(sadBlendShapeName);
            fearBlendShapeIndex = renderer.sharedMesh.GetBlendShapeIndex(fearBlendShapeName);
            disgustBlendShapeIndex = renderer.sharedMesh.GetBlendShapeIndex(disgustBlendShapeName);
            angerBlendShapeIndex = renderer.sharedMesh.GetBlendShapeIndex(angerBlendShapeName);
            Debug.LogFormat("[SkinMeshRendererEmotionPlayer] init, index: {0}, {1}, {2}, {3}, {4}, {5}",
                neutralBlendShapeIndex, joyBlendShapeIndex, sadBlendShapeIndex,
                fearBlendShapeIndex, disgustBlendShapeIndex, angerBlendShapeIndex);
        }

        public override void PlayEmotion(EmotionFactors emotionFactors)
        {
            // Unity's null comparison is also true for a destroyed renderer, so writes stop once
            // it is gone.
            if (skinnedMeshRenderer == null)
            {
                return;
            }

            SetWeight(joyBlendShapeIndex, emotionFactors.joy);
            SetWeight(angerBlendShapeIndex, emotionFactors.anger);
            SetWeight(sadBlendShapeIndex, emotionFactors.sadness);
            SetWeight(fearBlendShapeIndex, emotionFactors.fear);
            SetWeight(disgustBlendShapeIndex, emotionFactors.disgust);
            SetWeight(neutralBlendShapeIndex, emotionFactors.neutral);
        }

        public override void PlaySentiment(SentimentFactors sentimentFactors)
        {
            if (skinnedMeshRenderer == null)
            {
                return;
            }

            var positive = 0f;
            var negative = 0f;

            // Same split as the preset player: 0.7 gives joy 0.7 and sad 0, while -0.3 gives joy 0
            // and sad 0.3.
            if (sentimentFactors.score > 0f)
            {
                positive = sentimentFactors.score;
            }
            else
            {
                negative = sentimentFactors.score * -1f;
            }

            SetWeight(joyBlendShapeIndex, positive);
            SetWeight(angerBlendShapeIndex, 0f);
            SetWeight(sadBlendShapeIndex, negative);
            SetWeight(fearBlendShapeIndex, 0f);
            SetWeight(disgustBlendShapeIndex, 0f);
            SetWeight(neutralBlendShapeIndex, 0f);
        }

        /// <summary>
        /// Rejects -1 from an unknown name and any index at or past the mesh's current blend shape
        /// count. A factor of 0.35 is written as weight 35.
        /// </summary>
        private void SetWeight(int index, float weight)
        {
            if (index < 0 || index >= skinnedMeshRenderer.sharedMesh.blendShapeCount)
            {
                return;
            }

            skinnedMeshRenderer.SetBlendShapeWeight(index, weight * multiplier);
        }
    }
}
