/*
 * Holds the boot-up screen's mesh, its two materials and the loading indicator objects. It exposes
 * small setters that the controller calls: pick a material and fit the mesh width to the image
 * aspect, show or hide the mesh, and show or hide the loading indicator.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Menu;

namespace VRMeeting.Menu
{
    #region MenuView

    public class BootUpScreenMenuView : MenuView
    {
        #region Unity Inspector Variables

        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private Material bootUpMaterial;
        [SerializeField] private Material intentBootUpMaterial;
        
        [SerializeField] private GameObject viverseLoading;
        [SerializeField] private GameObject viverseVFBLoading;

        #endregion
        
        
        #region FallBack Properties

        public void LoadBootUpImageFromStreamingAssets(bool isIntent)
        {
            if (isIntent) 
                meshRenderer.material = intentBootUpMaterial;
            else
                meshRenderer.material = bootUpMaterial;

            // The scale comes from the "_01" texture of bootUpMaterial whichever material was
            // assigned. A 1920×1080 texture gives x scale ≈1.78 with height 1. Without that
            // texture, the scale is left unchanged.
            var texture = bootUpMaterial.GetTexture("_01");
            if (texture == null)
                return;

            float width = texture.width;
            float height = texture.height;
            meshRenderer.gameObject.transform.localScale = new Vector3(width / height, 1, 1);
        }

        public void SetRendererEnabled(bool enabled)
        {
            if (meshRenderer != null)
                meshRenderer.enabled = enabled;
        }

        public void SetViverseLoadingEnable(bool enabled)
        {
            // Toggled by the controller after its one-second delay; a missing reference is
            // ignored.
            if (viverseVFBLoading != null)
                viverseVFBLoading.SetActive(enabled);
        }


        #endregion
    }

    #endregion
}
