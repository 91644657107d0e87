/*
 * Drives facial presets of a BlendShapesPresetTool controller by preset name. PlayEmotion copies
 * each of the six emotion factors to the preset of that emotion, with joy going to "Joy" and
 * sadness to "Sad". PlaySentiment maps a signed score onto only the Joy and Sad presets and zeroes
 * the rest. Both return early when the controller given to the constructor is null, leaving the
 * face unchanged.
 */
using Kalagaan.BlendShapesPresetTool;
using UnityEngine;

namespace AvatarEmotion
{
    public class BlendShapePresetEmotionPlayer : EmotionPlayerBase
    {
        private BlendShapesPresetControllerBase blendShapeController;

        private string neutralPresetName = "Neutral";
        private string joyPresetName = "Joy";
        private string sadPresetName = "Sad";
        private string fearPresetName = "Fear";
        private string disgustPresetName = "Disgust";
        private string angerPresetName = "Anger";

        public BlendShapePresetEmotionPlayer(BlendShapesPresetControllerBase controller)
        {
            blendShapeController = controller;
        }

        public override void PlayEmotion(EmotionFactors emotionFactors)
        {
            if (blendShapeController == null)
            {
                return;
            }

            blendShapeController.SetWeight(joyPresetName, emotionFactors.joy);
            blendShapeController.SetWeight(angerPresetName, emotionFactors.anger);
            blendShapeController.SetWeight(sadPresetName, emotionFactors.sadness);
            blendShapeController.SetWeight(fearPresetName, emotionFactors.fear);
            blendShapeController.SetWeight(disgustPresetName, emotionFactors.disgust);
            blendShapeController.SetWeight(neutralPresetName, emotionFactors.neutral);
        }

        public override void PlaySentiment(SentimentFactors sentimentFactors)
        {
            if (blendShapeController == null)
            {
                return;
            }

            // A score of 0.6 gives Joy 0.6 and Sad 0, and -0.4 gives Joy 0 and Sad 0.4. A score of
            // 0 falls into the else branch and sets both to 0.
            var positive = 0f;
            var negative = 0f;

            if (sentimentFactors.score > 0f)
            {
                positive = sentimentFactors.score;
            }
            else
            {
                negative = sentimentFactors.score * -1f;
            }

            blendShapeController.SetWeight(joyPresetName, positive);
            // The other presets are zeroed so that weights left by an earlier PlayEmotion do not
            // stay mixed in.
            blendShapeController.SetWeight(angerPresetName, 0f);
            blendShapeController.SetWeight(sadPresetName, negative);
            blendShapeController.SetWeight(fearPresetName, 0f);
            blendShapeController.SetWeight(disgustPresetName, 0f);
            blendShapeController.SetWeight(neutralPresetName, 0f);
        }
    }
}
