using UnityEngine;

namespace SyncImage
{
    /// <summary>
    /// Source of the image to share: a render texture that SyncImageCapture reads from.
    /// </summary>
    public class SyncImageRenderTexture : MonoBehaviour
    {
        /// <summary>
        /// Protected so subclasses can set the texture directly as well as through the property.
        /// </summary>
        protected RenderTexture _renderTex;

        private bool isInited = false;

        public RenderTexture RenderTexture
        {
            get { return _renderTex; }
            set { _renderTex = value; }
        }

        public bool IsInited => isInited;

        public virtual void Init()
        {
            isInited = true;
        }

        public virtual void UnInit()
        {
            isInited = false;
        }

        /// <summary>
        /// This is null until a render texture is assigned; subclasses override it to hand out
        /// another source.
        /// </summary>
        public virtual Texture GetTexture()
        {
            return _renderTex;
        }
    }
}
