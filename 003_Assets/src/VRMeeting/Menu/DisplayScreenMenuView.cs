using CommonComponent;
using JalveVik;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base view of the menus that show their content on the big display screen (pdf pages, movies, mirrored pages).
    /// </summary>
    public class DisplayScreenMenuView : MenuView
    {
        [SerializeField]
        protected Renderer displayScreen = null;
        [SerializeField]
        protected TMPro.TextMeshPro movieTextureDebugText = null;

        private Texture displayTexture;

        /// <summary> The texture shown on the screen now (null when none). </summary>
        public Texture DisplayTexture
        {
            get { return displayTexture; }
        }

        /// <summary> Shows the texture on the display screen. </summary>
        public void SetTexture(Texture texture)
        {
            // Stored even without a renderer, so DisplayTexture always holds the last texture set.
            displayTexture = texture;
            if (null != displayScreen)
            {
                // Renderer.material gives this renderer its own material instance, so the shared
                // material is not changed.
                displayScreen.material.mainTexture = texture;
            }
        }

        /// <summary> Gives the display screen the shape (mesh) of the big screen it is shown on. </summary>
        public void SetScreenMesh(Mesh mesh)
        {
            MeshFilter meshFilter = null != displayScreen ? displayScreen.GetComponent<MeshFilter>() : null;
            if (null != meshFilter)
            {
                // The mesh is assigned, not copied, so later edits to it show on this screen too.
                meshFilter.sharedMesh = mesh;
            }
        }

        /// <summary> Writes which movie texture feeds the screen, for the debug label. </summary>
        protected void setMovieTextureDebugText()
        {
            if (null == movieTextureDebugText)
            {
                return;
            }
            var movieTexture = ManagerComponent<MovieTextureManager>.Instance != null ?
                ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen) : null;
            // Only the BigScreen slot is checked.
            movieTextureDebugText.text = movieTexture != null ? "MovieTexture: " + MovieTextureDefRestricted.BigScreen : "MovieTexture: none";
        }

        protected virtual void OnDestroy()
        {
            // Only the reference is dropped; the texture is destroyed by its owner, such as the
            // controller's imageTexture.
            displayTexture = null;
        }
    }
}
