/*
 * Demo that wires up an emotion actor in Start. It adds an AvatarEmotionActor to this object and
 * gives it a player that writes either straight to skinned-mesh blend shapes or to a preset
 * controller. It then initializes recognition from the assigned AudioSource and starts acting with
 * the Inspector profile. OnDestroy undoes this in reverse order, stopping before destroying the
 * recognizer.
 */
using UnityEngine;
using Kalagaan.BlendShapesPresetTool;

namespace AvatarEmotion.Demo
{
    public class AvatarEmotionActorDemo : MonoBehaviour
    {
        /// <summary>
        /// These blend shape names are looked up on the skinned mesh; a name the mesh lacks is
        /// skipped by that player.
        /// </summary>
        private string neutralBlendShapeName = "FacialExpression.Neutral";

        private string joyBlendShapeName = "FacialExpression.Smile";

        private string sadBlendShapeName = "FacialExpression.Sad";

        private string fearBlendShapeName = "FacialExpression.Fear";

        private string disgustBlendShapeName = "FacialExpression.Disgust";

        private string angerBlendShapeName = "FacialExpression.Anger";

        [SerializeField]
        private bool useSkinMesh;

        [SerializeField]
        private SkinnedMeshRenderer skinnedMeshRenderer;

        [SerializeField]
        private AudioSource audioSource;

        [SerializeField]
        private AvatarEmotionProfile profile;

        private AvatarEmotionActor actor;

        private void Start()
        {
            actor = gameObject.AddComponent<AvatarEmotionActor>();

            // Direct blend shapes need both the flag and a renderer. Otherwise the preset
            // controller found in children is used, and if there is none that player does nothing.
            if (useSkinMesh && skinnedMeshRenderer != null)
            {
                actor.SetPlayer(new SkinMeshRendererEmotionPlayer(skinnedMeshRenderer,
                    neutralBlendShapeName,
                    joyBlendShapeName,
                    sadBlendShapeName,
                    fearBlendShapeName,
                    disgustBlendShapeName,
                    angerBlendShapeName));
            }
            else
            {
                actor.SetPlayer(new BlendShapePresetEmotionPlayer(GetComponentInChildren<BlendShapesPresetControllerBase>()));
            }

            actor.InitRecognizer(audioSource);
            actor.StartActing(profile);
            Debug.Log($"[AvatarEmotionActorDemo] start");
        }

        private void OnDestroy()
        {
            actor.StopActing();
            actor.DestroyRecognizer();
            Debug.Log($"[AvatarEmotionActorDemo] destroy");
        }
    }
}
