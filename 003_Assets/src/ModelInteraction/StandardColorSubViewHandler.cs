/*
 * Shows interaction states by recolouring a private copy of a material used by a set of mesh
 * renderers. SubViewInit clones the assigned material, puts the clone on every listed renderer and
 * applies the idle colours. After that, each Show method writes that state's colour into the
 * shader property of every settings entry. SubViewInit must run before any Show call, because the
 * clone is created there.
 */
using UnityEngine;

namespace ModelInteraction
{
    [System.Serializable]
    public class StandardColorSubViewHandler : SubInteractionViewHandlerBase
    {

        [SerializeField]
        private Material viewMaterial;
        [SerializeField]
        private MeshRenderer[] viewMeshRenderers;

        /// <summary>
        /// Each entry names one shader colour property together with its idle, hover and
        /// interacting colours. The default entry targets the emission colour.
        /// </summary>
        [SerializeField]
        private ColorViewSettings[] colorViewSettings = new ColorViewSettings[]
        {
            new ColorViewSettings()
            {
                colorShaderProperty = "_EmissionColor"
            }
        };

        private Material clonedMaterial;

        [System.Serializable]
        private struct ColorViewSettings
        {
            [SerializeField]
            public string colorShaderProperty;
            [SerializeField]
            public Color idleColor;
            [SerializeField]
            public Color hoverColor;
            [SerializeField]
            public Color interactingColor;
        }

        private void InitRenders()
        {
            if (viewMeshRenderers == null || viewMeshRenderers.Length == 0)
            {
                Debug.LogWarning("[StandardColorViewComponent::InitRenders] viewMeshRenderer not assigned, cloned material wont'be assigned to any");
                return;
            }
            for (int i = 0; i < viewMeshRenderers.Length; i++)
            {
                viewMeshRenderers[i].sharedMaterial = clonedMaterial;
            }
        }

        public override void SubViewInit()
        {
            // Cloning keeps colour changes off the shared material asset and off other objects
            // that use it.
            clonedMaterial = Instantiate(viewMaterial);
            InitRenders();
            ShowSubViewIdle();
        }

        /// <summary>
        /// Both showing and hiding only reset the idle colours. Visibility itself is left to other
        /// handlers.
        /// </summary>
        public override void ShowSubViewActive(bool onoff)
        {
            ShowSubViewIdle();
        }

        public override void ShowSubViewHover()
        {
            for (int i = 0; i < colorViewSettings.Length; i++)
            {
                SetColor(colorViewSettings[i].colorShaderProperty, colorViewSettings[i].hoverColor);
            }

        }

        public override void ShowSubViewIdle()
        {
            for (int i = 0; i < colorViewSettings.Length; i++)
            {
                SetColor(colorViewSettings[i].colorShaderProperty, colorViewSettings[i].idleColor);
            }
        }

        public override void ShowSubViewInteracting()
        {
            for (int i = 0; i < colorViewSettings.Length; i++)
            {
                SetColor(colorViewSettings[i].colorShaderProperty, colorViewSettings[i].interactingColor);
            }
        }

        private void SetColor(string propertyName, Color color)
        {
            clonedMaterial.SetColor(propertyName, color);
        }
    }
}
