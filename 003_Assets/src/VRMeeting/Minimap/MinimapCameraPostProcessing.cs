using UnityEngine;

namespace VRMeeting.Minimap
{
    // Sits on the minimap camera and draws the camera's image through the map shader (e.g. to flatten colors for the map).
    // Without a shader the image is copied as it is.
    public class MinimapCameraPostProcessing : MonoBehaviour
    {
        private Material mapMaterial;

        /// <summary>
        /// The material is created from the shader and owned here. Each call destroys the previous
        /// material first. A null shader leaves no material, so frames are copied unchanged.
        /// </summary>
        public void SetMapShader(Shader inShader)
        {
            if (mapMaterial != null)
            {
                Destroy(mapMaterial);
                mapMaterial = null;
            }

            if (inShader != null)
            {
                mapMaterial = new Material(inShader);
            }
        }

        private void OnRenderImage(RenderTexture inSource, RenderTexture inDestination)
        {
            if (mapMaterial != null)
            {
                Graphics.Blit(inSource, inDestination, mapMaterial);
            }
            else
            {
                Graphics.Blit(inSource, inDestination);
            }
        }

        /// <summary>
        /// The material was created with new, so it has to be destroyed along with this component.
        /// </summary>
        private void OnDestroy()
        {
            if (mapMaterial != null)
            {
                Destroy(mapMaterial);
            }
        }
    }
}
